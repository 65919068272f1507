/*
 * Loads one voucher from Oracle for viewing and returns it as a two-table DataSet: "Table" holds
 * the header lines and "Table1" holds the detail lines. A voucher number beginning with "JE"
 * selects type '001'; any other number selects '002'. The type decides the filters and the detail
 * columns. Firm code and voucher number are bound by name, and the financial year comes from
 * loLdcommon. Failures leave a message in loLdcommon.gcErrormessage, write a log entry and return
 * null. The finally block disposes the adapter and the shared connection after every return, so
 * the caller needs a new gcConn for the next call.
 */
using System;
using System.Linq;
using System.Data;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// tcVoucherNo must be at least two characters long, or Substring throws and the catch
        /// returns null.
        /// </summary>
        public System.Data.DataSet getCashbankrecpayzoom(string tcVoucherNo, Ldcommon.ldclasslibrary loLdcommon, LdAddon.ldclasslibrary loLdAddon)
        {
            string lcsql = string.Empty;
            // Filter fragments start empty and each gets one firm-code clause. lcclmn1 filters
            // alias b and lcclmncls filters alias t. lcclmn2 filters alias a, which is tfirm in
            // the header query but taccount in the detail query.
            string lcclmn1 = string.Empty;
            string lcclmn2 = string.Empty;
            string lcclmncls = string.Empty;
            string lcltype;
            // loDt receives the header query and laDt the detail query.
            System.Data.DataTable loDt = new System.Data.DataTable();
            System.Data.DataTable laDt = new System.Data.DataTable();
            System.Data.DataSet loRetds = new System.Data.DataSet();


            // Reassigned for each detail row in the loop below, then written back trimmed.
            string lcActivitycode;
            string lcActivityname;
            string lcActivityobjectcode;
            string lcActivityobjectname;

            try
            {

                // The caller must open the connection first. This early return still reaches the
                // finally block, which disposes it.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Lxresx.LDXRES_MSG_DB_ERROR;
                    return null;
                }

                // A 32-bit process on 64-bit Windows is rejected before any query runs.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)//x86 process in 64 windows env
                    {
                        loLdcommon.gcErrormessage = Lxresx.STRING_WRONG_CONFIGURATION;
                        if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        return null;
                    }
                }


                // For example, "JE0012" gives '001' and "CB0012" gives '002'. The quoted literal
                // is pasted directly into both SQL texts.
                if (tcVoucherNo.Substring(0, 2) == "JE")
                    lcltype = "'001'";
                else
                    lcltype = "'002'";

                lcclmn1 = lcclmn1 + " and   b.lcfirmcode=:firmcode";
                lcclmncls = lcclmncls + " and   t.lcfirmcode=:firmcode";
                lcclmn2 = lcclmn2 + " and   a.lcfirmcode=:firmcode";

                // The header query joins firm, branch, voucher, voucher detail and account. The
                // (+) outer joins keep rows that have no activity or activity object.
                lcsql = " select c.lcCashbankNo lcVoucherNo,c.ldCashbankDate ldVoucherDate,c.lnTotAmount lnTotAmount, ";
                lcsql = lcsql + " Streetadress strStreetAddress,Companyname strCompanyName ,b.lcLocation lcLocation, ";
                lcsql = lcsql + " b.LCPNNO lcPNNo,b.LCCSTNO lcCstNo,c.lcAccountcode lcAccountCode,";
                lcsql = lcsql + " d.lcCashbookrefno lcCashbookRefNo,d.ldCashbookrefdate ldCashbookRefDate,";
                lcsql = lcsql + " d.lnAmount lnAmount,c.lndrcamount lnAmountLineItem, c.lccrccode lcCRCCode,";
                lcsql = lcsql + " e.lcAccdesc lcAccDescription, f.lcActivityname lcActivityName,";
                lcsql = lcsql + " g.lcactivityobjectname lcActivityObjectName,c.lnSrno lnSrNo from  ";
                lcsql = lcsql + " tfirm a,tbranch b,tcashbank c,tcashbankdetail d,taccount e,tactivity f,tactivityobject g ";
                lcsql = lcsql + " where a.lcfirmcode=b.lcfirmcode and a.lcbrnchid=b.lcbrnchid and c.lcFirmcode=a.lcFirmcode ";
                lcsql = lcsql + " and c.lcBrnchid=a.lcBrnchid and a.lcFirmcode=c.lcFirmcode and a.lcHomebranchid=c.lcBrnchid ";

                lcsql = lcsql + " and (UPPER(c.lnSrno)=A.lnSrno or UPPER(c.lnSrno)=A.lncode) and c.lcaccountcode=e.lcAccountcode and e.lcFirmcode=c.lcFirmcode ";
                lcsql = lcsql + " and a.lcactivitycode=f.lcactivitycode(+)";
                lcsql = lcsql + " and a.lcactivityobjcode=g.lcactivityobjcode(+)";
                lcsql = lcsql + " and c.lcCashbankno=d.lCcashbankno and   c.lcFirmcode=d.lcFirmcode and   c.lcBrnchid=d.lcBrnchid ";
                lcsql = lcsql + " and   c.ldCashbankdate=d.ldCashbankDate and   c.lcCashbankno=:voucherno";
                lcsql = lcsql + " and   c.lctype=" + lcltype + " ";
                // The financial year is concatenated as text, unlike firm code and voucher number,
                // which are bound.
                lcsql = lcsql + " and   c.lnfinancialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
                lcsql = lcsql + lcclmn1 + lcclmn2;

                // BindByName lets :firmcode match every occurrence in the text with a single
                // parameter, independent of the order in which parameters are added.
                var loAdapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcsql, loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("firmcode", loLdcommon.gcFirmnumber));
                loAdapter.SelectCommand.Parameters.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("voucherno", tcVoucherNo));
                // The adapter is kept on loLdcommon so the finally block can dispose it.
                loLdcommon.moDataadapter = loAdapter;
                loLdcommon.moDataadapter.Fill(loDt);
                loDt.TableName = "Table";

                lcsql = "";
                // The detail query returns one row per voucher detail line, keyed by lnsrno as
                // lnId.
                lcsql = lcsql + " select ";
                lcsql = lcsql + " cd.lnsrno lnId,";
                lcsql = lcsql + " lccrccode lcCRCCode,";
                lcsql = lcsql + " (select lccrcname from tcrccode";
                lcsql = lcsql + " where lccrccode = t.lccrccode) lcCRCName,";
                lcsql = lcsql + " cd.lcaccountcode lcAccountCode,";
                lcsql = lcsql + " cd.lcAccountCode || ' [' || lcaccdesc";
                lcsql = lcsql + " || ']' lcAccDescription,";
                lcsql = lcsql + " a.lcactivitycode lcActivityCode,";
                lcsql = lcsql + " lcactivityname lcActivityName,";
                lcsql = lcsql + " a.lcactivityobjcode lcActivityObjectCode,";
                lcsql = lcsql + " lcactivityobjectname lcActivityObjectName,";
                // Journal vouchers have no head or subhead, so empty varchar2(1) columns keep the
                // same column names in Table1 for both types.
                if (lcltype == "'001'") // For 001 return String.Empty column name
                {
                    lcsql = lcsql + " cast('' as varchar2(1)) lcHeadCODE,";
                    lcsql = lcsql + " cast('' as varchar2(1)) lcHeadName, cast('' as varchar2(1)) lcSubHeadCode,";
                    lcsql = lcsql + " cast('' as varchar2(1)) lcSubHeadName ";
                }
                else
                {
                    lcsql = lcsql + " lcheadcode lcHeadCode,";
                    lcsql = lcsql + " lcheadname lcHeadName, lcsubheadcode lcSubHeadCode,";
                    lcsql = lcsql + " lcsubheadname lcSubHeadName ";
                }

                lcsql = lcsql + " from tcashbankdetail cd,tcashbank t,";
                // Only type '001' adds this one-row Dual subquery; it is outer-joined on b.lcName
                // further down.
                if (lcltype == "'001'")
                {
                    lcsql = lcsql + "(select null lcName from Dual) b, ";
                }

                lcsql = lcsql + "taccount a,tactivity r,tactivityobject s where t.lcCashbankno=cd.lCcashbankno and a.lcaccountcode=cd.lcaccountcode";
                lcsql = lcsql + " and   t.lcFirmcode=cd.lcFirmcode and   t.lcBrnchid=cd.lcBrnchid and   t.ldCashbankdate=cd.ldCashbankDate";
                lcsql = lcsql + " and   r.lcActivitycode(+)=a.lcActivitycode and   s.lcActivityobjcode(+)=a.lcActivityobjcode and   t.lccashbankno=:voucherno";
                lcsql = lcsql + " and   t.lctype=" + lcltype + " ";
                lcsql = lcsql + " and   t.lnfinancialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
                // Limits detail rows to the firm's home branch.
                lcsql = lcsql + " and   t.lcBrnchid in (select lcHomebranchid from tfirm where lcFirmcode=t.lcFirmcode)";
                lcsql = lcsql + lcclmncls + lcclmn2;
                if (lcltype == "'001'")
                {
                    lcsql = lcsql + " and   ''=b.lcName(+)";
                    lcsql = lcsql + " order by cast(cd.lnsrno as int)";
                }

                loAdapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcsql, loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("firmcode", loLdcommon.gcFirmnumber));
                loAdapter.SelectCommand.Parameters.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("voucherno", tcVoucherNo));
                loLdcommon.moDataadapter = loAdapter;
                loLdcommon.moDataadapter.Fill(laDt);

                // A null lnId makes Convert.ToInt32 throw, which sends the call to the catch
                // block.
                for (int i2 = 0; i2 <= laDt.Rows.Count - 1; i2++)
                {
                    // Only the row with lnId 1 has its activity fields passed through
                    // replacespecialcharacters with mode 1. Other rows use Convert.ToString, which
                    // turns DBNull into an empty string.
                    if (Convert.ToInt32(laDt.Rows[i2]["lnId"]) == 1)
                    {
                        lcActivitycode = replacespecialcharacters(laDt.Rows[i2]["lcActivityCode"].ToString(), 1, loLdcommon);
                        lcActivityname = replacespecialcharacters(laDt.Rows[i2]["lcActivityName"].ToString(), 1, loLdcommon);
                        lcActivityobjectcode = replacespecialcharacters(laDt.Rows[i2]["lcActivityObjectCode"].ToString(), 1, loLdcommon);
                        lcActivityobjectname = replacespecialcharacters(laDt.Rows[i2]["lcActivityObjectName"].ToString(), 1, loLdcommon);
                    }
                    else
                    {
                        lcActivitycode = System.Convert.ToString(laDt.Rows[i2]["lcActivityCode"]);
                        lcActivityname = System.Convert.ToString(laDt.Rows[i2]["lcActivityName"]);
                        lcActivityobjectcode = System.Convert.ToString(laDt.Rows[i2]["lcActivityObjectCode"]);
                        lcActivityobjectname = System.Convert.ToString(laDt.Rows[i2]["lcActivityObjectName"]);
                    }
                    // Writing the trimmed strings back replaces DBNull in these four columns with
                    // strings.
                    laDt.Rows[i2]["lcActivityCode"] = lcActivitycode.Trim();
                    laDt.Rows[i2]["lcActivityName"] = lcActivityname.Trim();
                    laDt.Rows[i2]["lcActivityObjectCode"] = lcActivityobjectcode.Trim();
                    laDt.Rows[i2]["lcActivityObjectName"] = lcActivityobjectname.Trim();
                }

                laDt.TableName = "Table1";
                // On success gcErrormessage carries the detail row count; for example, three rows
                // give "Returns 3".
                loLdcommon.gcErrormessage = "Returns " + laDt.Rows.Count.ToString();
                // Header goes in at index 0 and detail at index 1.
                loRetds.Tables.Add(loDt);
                loRetds.Tables.Add(laDt);
                // From here on the catch block would log no SQL. Before this point it logs the
                // statement last built.
                lcsql = null;

                return loRetds;

            }
            catch (Exception ex)
            {
                string lcLineno = string.Empty;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "cs:line"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "cs:line").Index > 0)
                        lcLineno = ex.StackTrace.Substring(ex.StackTrace.IndexOf("cs:line", 0) + 6);
                }
                loLdcommon.gcErrormessage = "Error!!! " + ex.Message + Environment.NewLine + "Exception in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "  FileLocation==>" + lcLineno;
                // Passes lcsql, the query text current when the exception occurred, so the failing
                // statement appears in the log.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "001", lcsql);

                // Closes the connection before the finally block disposes it.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                    loLdcommon.gcConn.Close();

                return null;
            }
            finally
            {
                // Runs after every return, including the early ones. The ?. covers failures that
                // happen before an adapter was stored. Setting gcConn to null means later callers
                // must assign a fresh connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }


        }
    }
}
