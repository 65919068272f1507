/*
 * Builds and runs two Oracle queries about subscription charges for one firm and returns their
 * combined rows as a single DataTable. On failure it returns null and leaves the reason in
 * loLdcommon.gcErrormessage. First it builds branch-dependent SQL fragments from the shared
 * loLdcommon settings and splices them into both statements. The first statement lists CONSECTION
 * rows matched to one marked 'PRODUCT', with empty monthly target columns. The second counts
 * 'SUBSC' sales-register rows per branch and appends them as TargetQty. The connection and adapter
 * held on loLdcommon are disposed and set to null on every path, so each call needs a freshly
 * opened connection.
 */
using System;
using System.Data;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using Microsoft.VisualBasic;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {        
        /// <summary>
        /// Reads the connection, firm, financial year, branch lists and filter flags from
        /// loLdcommon and writes the adapter and message back to it. tdTransactiondate caps the
        /// second statement's subscription dates. tnDatasessionid is not read here.
        /// </summary>
        public DataTable Subscriptionchargesstatus(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid)
        {
            // Declared outside the try so the catch block can log whichever statement was being
            // built or run when the failure happened.
            string lcSqlstring = string.Empty;
            try
            {
                // Both statements fill this one table, so it ends with the first statement's
                // columns plus TargetQty.
                DataTable loTable = new DataTable();
                // The connection must already be open. Note that even this early return runs the
                // finally block, which disposes the connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "E" + "Database open fialed";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is refused before any SQL is built, and the
                // connection is closed first.
                if ((Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess))
                {
                    loLdcommon.gcErrormessage = "E" + "Platform target should be x64..";
                    if ((loLdcommon.gcConn.State == ConnectionState.Open))
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // All four fragments start empty. Branch ids that don't start with H, and the id
                // HO001, leave them empty, so nothing extra is spliced into the SQL.
                string lcSubbranch = "";
                string lcSubbranchname = "";
                string lcSubbranchselect = "";
                string lcSubbranchfilter = "";
                // An empty gcBranchid makes Substring throw, which lands in the catch block and
                // yields null.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
                {
                    if (loLdcommon.gcBranchid != "HO001")
                    {
                        if ((loLdcommon.gnSubho == 1))
                        {
                            var lnSub = 0;
                            // With 75 or fewer sub-branch entries, or an individual login, one NVL
                            // piece is emitted per entry. Otherwise the DECODE pieces in the else
                            // branch are used instead.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcSubbranchname = "";
                                lcSubbranch = "";
                                lcSubbranchselect = "";
                                lnSub = 0;
                                // A blank entry ends the list. For entries {"A","B"," "}, the
                                // select becomes ", NVL(qA , , NVL(qB , END ". The last entry adds
                                // no separator when nothing follows it.
                                for (lnSub = 0; lnSub <= loLdcommon.gaSubbranchho.Length - 1; lnSub++)
                                {
                                    lcSubbranchselect = lcSubbranchselect + ", NVL(q" + loLdcommon.gaSubbranchho[lnSub] + " ";
                                    lcSubbranch = lcSubbranch + ", NVL(q" + loLdcommon.gaSubbranchho[lnSub] + " ";
                                    if (lnSub + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if ((loLdcommon.gaSubbranchho[lnSub + 1].Trim() != string.Empty))
                                        {
                                            // lcSubbranchname receives only the separators, never
                                            // a NVL piece.
                                            lcSubbranchname += ", ";
                                            lcSubbranch += ", ";
                                            lcSubbranchselect += ", ";
                                        }
                                        else
                                        {
                                            lcSubbranchname += ", END ";
                                            lcSubbranch += ", END ";
                                            lcSubbranchselect += ", END ";
                                            break;
                                        }
                                    }
                                }
                                // The filter fragment is built only when at least one of the eight
                                // filter flags equals 1.
                                if ((loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1))
                                {
                                    lnSub = 0;
                                    lcSubbranchfilter += "";
                                    lnSub = 0;
                                    // The prefix comes from the first flag set, in the chain's
                                    // order: F, SF, D, CD, cross dealer, TL, NE. This order
                                    // differs from the condition above. The final else is reached
                                    // only when gnRelationshipfilter alone is set.
                                    for (lnSub = 0; lnSub <= loLdcommon.gaSubbranchcode.Length - 1; lnSub++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qF" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qSF" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qD" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qCD" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer piece uses the sub-branch code
                                            // twice, for example qDXCX for code X.
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qD" + loLdcommon.gaSubbranchcode[lnSub] + "C" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qTL" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qNE" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        else
                                        {
                                            lcSubbranchfilter = lcSubbranchfilter + ", NVL(qRET" + loLdcommon.gaSubbranchcode[lnSub] + " ";
                                        }
                                        // This uses the same terminating rule as the sub-branch
                                        // loop: a blank next code appends ", END " and stops the
                                        // loop.
                                        if (lnSub + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if ((loLdcommon.gaSubbranchcode[lnSub + 1].Trim() != string.Empty))
                                            {
                                                lcSubbranchfilter += ", ";
                                            }
                                            else
                                            {
                                                lcSubbranchfilter += ", END ";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // lcSubbranch and lcSubbranchselect share the SALESTEAM DECODE but
                                // differ in the first piece: a USERS column versus a MAX of
                                // TARGETQTY.
                                lcSubbranch = ",	DECODE(SUM(q1.USERS), 1, SUM(q11.QTY),'MANAGERWISE')  USERS ";
                                // The firm number and user id are concatenated straight into the
                                // SQL text around the summed BRANCHHID.
                                lcSubbranch = lcSubbranch + ",	DECODE(SUM(q1.USERS),1,'" + loLdcommon.gcFirmnumber + "' || SUM(q1.BRANCHHID) ||" + loLdcommon.gcUserid + " ";
                                lcSubbranch += ", MIN(q1.SALESTEAM))  SALESTEAM ";
                                lcSubbranchselect = ", MAX( TARGETQTY) TARGETQTY ";
                                lcSubbranchselect = lcSubbranchselect + ",	DECODE(SUM(q1.USERS),1,'" + loLdcommon.gcFirmnumber + "' || SUM(q1.BRANCHHID) ||" + loLdcommon.gcUserid + " ";
                                lcSubbranchselect += ", MIN(q1.SALESTEAM))  SALESTEAM ";
                            }
                        }
                        else
                        {
                            // When gnSubho isn't 1, only the user's own gcBranchcode contributes a
                            // single NVL piece.
                            lcSubbranchselect = "  , NVL(q" + loLdcommon.gcBranchcode + " ";
                            lcSubbranch = "  ,  NVL(q" + loLdcommon.gcBranchcode + " ";
                        }
                    }
                }

                // The first statement: an outer select over subquery Q, which itself wraps the
                // CONSE subquery.
                lcSqlstring += "SELECT  TARGETTYPE,    SORTORDER,  ";
                lcSqlstring += "FIRMNO,  ";
                lcSqlstring += "JOURNALTYPE, ";
                lcSqlstring += "LEDGERNAME, ";
                lcSqlstring += "MILESTONENO, ";
                lcSqlstring += "MILESTONEDETAIL, ";
                lcSqlstring += "PRODUCTCODE, ";
                lcSqlstring += "PRODUCTNAME ";
                // lcSubbranchselect is spliced here after the firm literal and again inside CONSE,
                // so both selects carry the same extra pieces.
                lcSqlstring = lcSqlstring + ",'" + loLdcommon.gcFirmnumber + "' " + lcSubbranchselect;
                lcSqlstring = lcSqlstring + ", " + loLdcommon.gnFinancialyear.ToString() + " ";
                // With "dd-MMM-yyyy", 5 March 2024 becomes '05-Mar-2024'. The month text follows
                // the current culture and is parsed by Oracle's 'dd-mon-yyyy'.
                lcSqlstring = lcSqlstring + ",	TO_DATE('" + tdTransactiondate.ToString(("dd-MMM-yyyy")) + "', 'dd-mon-yyyy') gdTransactiondate ";
                lcSqlstring += "  ,	TARGET_REPORT1 ";
                lcSqlstring += "  ,	TARGET_REPORT2 ";
                lcSqlstring += "  ,	TARGET_REPORT3 ";
                lcSqlstring += "  ,	TARGET_REPORT4 ";
                lcSqlstring += "  ,	TARGET_REPORT5 ";
                lcSqlstring += "  ,	TARGET_REPORT6 ";
                lcSqlstring += "  ,	TARGET_REPORT7 ";
                lcSqlstring += "  ,	TARGET_REPORT8 ";
                lcSqlstring += "  ,	TARGET_REPORT9 ";
                lcSqlstring += "  ,	TARGET_REPORT10 ";
                lcSqlstring += "  ,	TARGET_REPORT11 ";
                lcSqlstring += "  ,	TARGET_REPORT12 ";
                lcSqlstring += "  ,	TARGET_REPORTSUM ";
                lcSqlstring = lcSqlstring + "     FROM( ";
                lcSqlstring += "   SELECT ";
                lcSqlstring += " 'SUBSC' TARGETTYPE, ";
                lcSqlstring += "  CONSE.CONSESECTIONCODE SORTORDER,  ";
                // Every row gets the firm number as FIRMNO, and the outer ORDER BY puts FIRMNO
                // second.
                lcSqlstring = lcSqlstring + "'" + loLdcommon.gcFirmnumber + "'  FIRMNO  ";
                lcSqlstring = lcSqlstring + ",  'SUBSC'  JOURNALTYPE  ";
                lcSqlstring = lcSqlstring + ",  CONSE.CONSESECTIONNAME  LEDGERNAME  ";
                lcSqlstring = lcSqlstring + ",  CONSE.CONSESECTIONCODE  MILESTONENO  ";
                lcSqlstring = lcSqlstring + ",  CONSE.CONSESECTIONNAME  MILESTONEDETAIL  ";
                lcSqlstring = lcSqlstring + ",  CONSE.CONSESECTIONCODE  PRODUCTCODE  ";
                lcSqlstring = lcSqlstring + ",  CONSE.CONSESECTIONNAME  PRODUCTNAME  ";
                // The thirteen TARGET_REPORT columns are NULL in every row of this statement.
                lcSqlstring += "  ,	NULL TARGET_REPORT1 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT2 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT3 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT4 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT5 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT6 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT7 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT8 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT9 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT10 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT11 ";
                lcSqlstring += "  ,	NULL TARGET_REPORT12 ";
                lcSqlstring += "  ,	NULL TARGET_REPORTSUM ";
                lcSqlstring += " FROM ( ";
                // Each CONSE row repeats the firm number, financial year and transaction date
                // alongside the consection code and name.
                lcSqlstring = lcSqlstring + "   SELECT    '" + loLdcommon.gcFirmnumber + "'  FIRMNO  " + lcSubbranchselect;
                lcSqlstring = lcSqlstring + ", " + loLdcommon.gnFinancialyear.ToString() + " ";
                lcSqlstring = lcSqlstring + ",	TO_DATE('" + tdTransactiondate.ToString(("dd-MMM-yyyy")) + "', 'dd-mon-yyyy') gdTransactiondate ";
                lcSqlstring = lcSqlstring + ",  'PRODUCT'  JOURNALTYPE  ";
                lcSqlstring = lcSqlstring + ",  CP.CONSESECTIONCODE  LEDGERNAME  ";
                lcSqlstring = lcSqlstring + ",  CP.CONSESECTIONCODE  MILESTONENO  ";
                lcSqlstring = lcSqlstring + ",  CP.CONSESECTIONNAME  MILESTONEDETAIL  ";
                lcSqlstring = lcSqlstring + ",  CP.CONSESECTIONCODE  PRODUCTCODE  ";
                lcSqlstring = lcSqlstring + ",  CP.CONSESECTIONNAME  PRODUCTNAME, CP.CONSESECTIONCODE, CP.CONSESECTIONNAME  ";
                // CONSECTION is joined to itself on CONSECTIONHID, and only pairs whose CS side
                // has IDENTIFICATION 'PRODUCT' survive.
                lcSqlstring = lcSqlstring + "        FROM CONSECTION CP  ";
                lcSqlstring = lcSqlstring + "        INNER JOIN CONSECTION CS   ON CP.CONSECTIONHID = CS.CONSECTIONHID     ";
                lcSqlstring = lcSqlstring + "       AND CS.IDENTIFICATION = 'PRODUCT' ";
                lcSqlstring += " ) CONSE  ";
                lcSqlstring += " ) Q";
                // Sorting by SORTORDER, which holds the consection code, orders the product rows
                // by code.
                lcSqlstring += " ORDER BY  SORTORDER, FIRMNO, ";
                lcSqlstring += " JOURNALTYPE, LEDGERNAME, MILESTONENO, MILESTONEDETAIL, PRODUCTCODE, PRODUCTNAME ";
                // The per-branch target quantities are a second statement, filled into the same table.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                // This first Fill creates the table's columns from the select list.
                loLdcommon.moDataadapter.Fill(loTable);
                // The second statement returns one TargetQty per branch: the number of matching
                // SUBSC rows summed over that branch's departments.
                lcSqlstring = "select query as TargetQty from  ( ";
                lcSqlstring = lcSqlstring + "select BRANCHCODE, SUM(QQTY) query from ";
                lcSqlstring = lcSqlstring + "(Select  d001.branchhid BRANCHCODE,D001.DEPARTCODE DEPARTCODE,TARGETTYPE,(SUM(CASE WHEN TARGETTYPE ='SUBSC' THEN 1 ELSE 0 end) )qqty   ";
                lcSqlstring = lcSqlstring + "FROM  ";
                lcSqlstring = lcSqlstring + "(  ";
                // Both UNION ALL branches require PERFORMINVOICE<3 and SERVICETYPE 'SUBSC'. A row
                // that meets both branches is counted once per branch.
                lcSqlstring = lcSqlstring + "SELECT RECPAYHID VOUCHERHID,SERVICETYPE TARGETTYPE,SUBSECCONSESECTIONS CONSECTIONHID  FROM FSALESREGISTER WHERE PERFORMINVOICE<3   AND SERVICETYPE='SUBSC' AND (FINMONTH <9 OR FINMONTH>3) ";
                lcSqlstring = lcSqlstring + "	AND (EXTRACT(YEAR FROM SUBSCFROMDATE)  = :pNextyear)  ";
                // With gnFinancialyear 2023, this branch keeps start dates from 2023-04-01 to
                // 2024-03-31 whose year is also 2024.
                lcSqlstring = lcSqlstring + "AND SUBSCFROMDATE  >=TO_DATE(:pYear || '-04-01','yyyy-mm-dd') AND subscfromdate <=TO_DATE(:pNextyear || '-03-31','yyyy-mm-dd')  ";
                lcSqlstring = lcSqlstring + "UNION ALL ";
                lcSqlstring = lcSqlstring + "SELECT RECPAYHID VOUCHERHID,SERVICETYPE TARGETTYPE,SUBSECCONSESECTIONS CONSECTIONHID  FROM FSALESREGISTER WHERE PERFORMINVOICE<3    AND SERVICETYPE='SUBSC' AND (FINMONTH <9 OR FINMONTH>3)	  ";
                lcSqlstring = lcSqlstring + "AND (EXTRACT(YEAR FROM SUBSCFROMDATE)) = :pNextyear    ";
                // The second branch keeps start dates in the year :pNextyear on or before
                // tdTransactiondate.
                lcSqlstring = lcSqlstring + "AND SUBSCFROMDATE  <= TO_DATE('" + tdTransactiondate.ToString(("dd-MMM-yyyy")) + "', 'dd-mon-yyyy') ";
                lcSqlstring = lcSqlstring + ") A ";
                lcSqlstring = lcSqlstring + "INNER JOIN ";
                lcSqlstring = lcSqlstring + "( ";
                // Lists the branch and department of the default, active books for the current
                // firm, and links sales rows through their consection id to the department id.
                lcSqlstring = lcSqlstring + "SELECT D.BRANCHHID,B.DEPARTHID,B.DEPARTCODE FROM SBOOKS	 A             ";
                lcSqlstring = lcSqlstring + "LEFT OUTER JOIN FFIRMBRANCHDEPART B ON A.BRANCHHID=B.BRANCHHID   INNER JOIN FFIRMBRANCH C ON A.BRANCHHID=C.BRANCHHID ";
                lcSqlstring = lcSqlstring + "LEFT OUTER JOIN FFIRM D ON C.FIRMNUMBER=D.FIRMNUMBER ";
                lcSqlstring = lcSqlstring + "WHERE A.DEFAULTBOOK=1 AND A.ACTIVEBOOK=1 AND B.ACTIVEFIRM<=1 AND D.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "' ";
                lcSqlstring = lcSqlstring + "GROUP BY D.BRANCHHID,B.DEPARTHID,B.DEPARTCODE ";
                lcSqlstring = lcSqlstring + ")D001 ON A.CONSECTIONHID=D001.DEPARTHID ";
                lcSqlstring = lcSqlstring + "GROUP BY D001.BRANCHHID  ,D001.DEPARTCODE ,TARGETTYPE ";
                // The sub-branch and filter fragments are appended directly after the DEPT alias,
                // ahead of the outer GROUP BY.
                lcSqlstring = lcSqlstring + ")DEPT " + lcSubbranch + lcSubbranchname + lcSubbranchfilter;
                lcSqlstring += " group by BRANCHCODE) ";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                // :pNextyear appears several times, so parameters are bound by name rather than by
                // position.
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                // For financial year 2023, pYear is 2023 and pNextyear is 2024.
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pYear", loLdcommon.gnFinancialyear);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add("pNextyear", loLdcommon.gnFinancialyear + 1);
                // Filling the existing table adds a TargetQty column and appends these rows. Their
                // other columns stay null, and the first fill's rows leave TargetQty null.
                loLdcommon.moDataadapter.Fill(loTable);
                // The count covers rows from both statements. The table is returned as null only
                // when both came back empty.
                if (loTable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "E" + "M10124: No Records Found";
                    if ((loLdcommon.gcConn.State == ConnectionState.Open))
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loTable?.Dispose();
                    return null;
                }
                else
                {
                    // The table name is set only on the success path.
                    loTable.TableName = "PivotdatasubescriptionChart";
                }
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                lcSqlstring = null;
                // The success message carries the combined row count from both fills.
                loLdcommon.gcErrormessage = "I" + "Total No of Records " + loTable.Rows.Count.ToString();
                // The caller receives a new DataTable copied through the default view, which has
                // no sort or filter, so its rows keep the fill order.
                return loTable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string cErrorProjectName = string.Empty;
                // The regex looks for a run of non-whitespace ending just before "m." in the stack
                // trace. Only when that run doesn't start the trace is a source name cut from six
                // characters past the first "m.".
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"\S+(?=m\.)"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"\S+(?=m\.)").Index > 0)
                    {
                        cErrorProjectName = ex.StackTrace.Substring(ex.StackTrace.IndexOf("m.", 0) + 6);
                    }
                }
                // The message names this method, found through reflection, plus whatever source
                // name was cut out above.
                loLdcommon.gcErrormessage = "E" + "Source Error: " + ex.Message + Environment.NewLine + ",Procedure Name : " + MethodBase.GetCurrentMethod().Name + ".from :" + cErrorProjectName;
                // The last SQL text is logged with the stack trace, so the failing statement can
                // be read from the error log.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", " ", lcSqlstring);
                if ((loLdcommon.gcConn.State == ConnectionState.Open))
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally
            {
                // This runs after every return and exception. The adapter and connection are
                // disposed and nulled, so a caller reusing loLdcommon must set a new gcConn first.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
