/*
 * Reads invoice balances from Oracle for one firm, financial year and invoice/delivery date
 * window, and builds one in-memory digital-statement row per invoice that points to a per-invoice
 * PDF path. Session values carried by loLdcommon (connection, branch id, sub-branch arrays, filter
 * flags, firm and year) decide which branch or relationship restriction is added. Caller-supplied
 * filter text (branch, zone, region, main and sub strings) is also joined into the query. Named
 * Oracle parameters are gathered in one list while the SQL is assembled, then bound together to a
 * single command. The connection in loLdcommon is closed and disposed on every exit, so each call
 * needs a freshly opened one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Oracle.ManagedDataAccess.Client;
using System.Runtime.InteropServices;


namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// Returns the invoice rows ordered by branch and invoice and hands back the statement rows
        /// through tblDigitaldat. On any early exit or exception it returns null, leaves
        /// tblDigitaldat null and sets loLdcommon.gcErrormessage. tlDebitnote changes only the PDF
        /// file-name prefix. tnAngleselection, tnDatasessionid and tcDigitalprovider are not read
        /// in this method.
        /// </summary>
        public System.Data.DataTable getInvoicenumber(int tnAngleselection, string tcMainstring, string tcSubstring, DateTime tdStartdate, DateTime tdEnddate, Int64 tnStartinvoicenumber, Int64 tnEndinvoicenumber, int tnParticularbranch, string tcBranchfilter, int tnDatasessionid, int tnEntireZone, string tcZonefilter, int tnEntireregion, string tcRegionfilter, Ldcommon.ldclasslibrary loLdcommon, string tcServicestate, out DataTable tblDigitaldat, string tcDigitalprovider, string tcFilepath, bool tlDebitnote)
        {            
            string SQRY = String.Empty;
            // The out parameter must be assigned before any return, so null is the value callers
            // see on every failure path; it is replaced only after all statement rows are built.
            tblDigitaldat = null;
            string SSUBBRANCH;
            DataTable LDTBL;
            string P_CDATEFILTER;
            string p_CBRANCHFILTER;
            string P_CREGIONFILTER;
            DataTable LDTBLDIGITAL;
            // Collects every named parameter while the SQL text grows, so each placeholder written
            // into the text has its value added here; they are all bound to the command at once.
            List<OracleParameter> loParameters = new List<OracleParameter>();

            try
            {
                // Rejects only a 32-bit process on a 64-bit OS. On a 32-bit OS this check passes.
                // Because this return is inside the try, the finally block still disposes the
                // connection.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "1 This Application required to run on 64 Bit Operating System";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // A closed connection ends the call here with an error message. The finally block
                // then disposes and nulls gcConn, so the caller must open a new one before
                // retrying.
                if ((loLdcommon.gcConn.State != System.Data.ConnectionState.Open))
                {
                    loLdcommon.gcErrormessage = "122 CONNECTION TO SERVER NOT OPENED.PLEASE TRY AGAIN.";
                    return null;
                }
                SSUBBRANCH = string.Empty;
                // The session branch restriction applies only when the branch id starts with "H"
                // and is not "H0". For any other id SSUBBRANCH stays empty, and the query is
                // limited only by the caller's filters.
                if ((loLdcommon.gcBranchid.Substring(0, 1) == "H"))
                {
                    if ((loLdcommon.gcBranchid != "H0"))
                    {
                        // With gnSubho set to 1, access comes from the sub-branch arrays or the
                        // branch-summary view. Otherwise the query is pinned to the session's own
                        // gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int X = 0;
                            // Up to 75 sub-branch entries, or an individual login, are bound one
                            // by one as parameters. Longer lists switch to a subquery on
                            // VIEW_BRANCH_SUMMARY keyed by firm and user.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin == 1))
                            {
                                // Each entry becomes its own placeholder. Example: {"B1","B2",""}
                                // gives " AND (INVDATA.BRANCHCODE IN (:SUBHO0,:SUBHO1))" with
                                // SUBHO0=B1 and SUBHO1=B2. The blank third entry closes the list
                                // and ends the loop.
                                SSUBBRANCH = " AND (INVDATA.BRANCHCODE IN (";
                                for (X = 0; (X <= (loLdcommon.gaSubbranchho.Length - 1)); X++)
                                {
                                    SSUBBRANCH = (SSUBBRANCH 
                                                + (":SUBHO" + X.ToString()));
                                    loParameters.Add(new OracleParameter("SUBHO" + X.ToString(), loLdcommon.gaSubbranchho[X]));
                                    // Looking ahead one element decides the separator. A non-blank
                                    // next entry adds a comma, and a blank one closes both
                                    // brackets and stops, so trailing blank slots are never bound.
                                    if (((X + 1) <= (loLdcommon.gaSubbranchho.Length - 1)))
                                    {
                                        if ((loLdcommon.gaSubbranchho[(X + 1)].Trim() != string.Empty))
                                        {
                                            SSUBBRANCH = SSUBBRANCH + ",";
                                        }
                                        else
                                        {
                                            SSUBBRANCH = SSUBBRANCH + "))";
                                            break;
                                        }
                                    }
                                }
                                // The relationship-style restriction is added on top of the branch
                                // list when at least one of the eight filter flags is 1. Only one
                                // column test is used per entry, chosen by the fixed precedence in
                                // the nested checks below.
                                if (((loLdcommon.gnFamilyfilter == 1) 
                                            || ((loLdcommon.gnSubFamilyfilter == 1) 
                                            || ((loLdcommon.gnDealerfilter == 1) 
                                            || ((loLdcommon.gnTeamleaderfilter == 1) 
                                            || ((loLdcommon.gnIntroducerfilter == 1) 
                                            || ((loLdcommon.gnRelationshipfilter == 1) 
                                            || ((loLdcommon.gnCurDealerfilter == 1) || (loLdcommon.gnCrossdealerfilter == 1)))))))))
                                {
                                    X = 0;
                                    SSUBBRANCH = (SSUBBRANCH + " AND  (  (");
                                    // The entries of gaSubbranchcode are OR-ed inside " AND  (  ("
                                    // and closed with ") )" at the first blank entry after the
                                    // current one, the same look-ahead rule as the branch list.
                                    for (X = 0; (X <= (loLdcommon.gaSubbranchcode.Length - 1)); X++)
                                    {
                                        // Precedence is family, sub-family, dealer, current
                                        // dealer, cross dealer, team leader, introducer, then
                                        // relationship. When several flags are 1, only the first
                                        // one in this order takes effect.
                                        if ((loLdcommon.gnFamilyfilter == 1))
                                        {
                                            SSUBBRANCH = (SSUBBRANCH 
                                                        + ("INVDATA.FAMILYCODE1  = :SUBCODE" + X.ToString()));
                                        }
                                        else
                                        {
                                            if ((loLdcommon.gnSubFamilyfilter == 1))
                                            {
                                                SSUBBRANCH = (SSUBBRANCH 
                                                            + ("INVDATA.SUBFAMILYCODE1 = :SUBCODE" + X.ToString()));
                                            }
                                            else
                                            {
                                                if ((loLdcommon.gnDealerfilter == 1))
                                                {
                                                    SSUBBRANCH = (SSUBBRANCH 
                                                                + ("INVDATA.DEALERCODE =  :SUBCODE" + X.ToString()));
                                                }
                                                else
                                                {
                                                    if ((loLdcommon.gnCurDealerfilter == 1))
                                                    {
                                                        SSUBBRANCH = (SSUBBRANCH 
                                                                    + ("INVDATA.CURRENTDEALERCODE = :SUBCODE" + X.ToString()));
                                                    }
                                                    else
                                                    {
                                                        // Cross-dealer matches either the original or the
                                                        // current dealer. Both tests share :SUBCODEn, which
                                                        // works because the command binds by name.
                                                        if ((loLdcommon.gnCrossdealerfilter == 1))
                                                        {
                                                            SSUBBRANCH = (SSUBBRANCH 
                                                                        + ("INVDATA.DEALERCODE =  :SUBCODE" + X.ToString()
                                                                        + (" OR INVDATA.CURRENTDEALERCODE = :SUBCODE" + X.ToString())));
                                                        }
                                                        else
                                                        {
                                                            if ((loLdcommon.gnTeamleaderfilter == 1))
                                                            {
                                                                SSUBBRANCH = (SSUBBRANCH 
                                                                            + ("INVDATA.TL_CODE   = :SUBCODE" + X.ToString()));
                                                            }
                                                            else
                                                            {
                                                                if ((loLdcommon.gnIntroducerfilter == 1))
                                                                {
                                                                    SSUBBRANCH = (SSUBBRANCH 
                                                                                + ("INVDATA.INT_CODE  =  :SUBCODE" + X.ToString()));
                                                                }
                                                                else
                                                                {
                                                                    // This final branch runs only when none of the
                                                                    // earlier seven flags is 1. The outer condition then
                                                                    // guarantees that gnRelationshipfilter is 1.
                                                                    SSUBBRANCH = (SSUBBRANCH 
                                                                                + ("INVDATA.RELATIONSHIPCODE  = :SUBCODE" + X.ToString()));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // One SUBCODEn value per entry, bound by name to the
                                        // placeholder written just above. Cross-dealer uses it
                                        // twice.
                                        loParameters.Add(new OracleParameter("SUBCODE" + X.ToString(), loLdcommon.gaSubbranchcode[X]));
                                        if (((X + 1) <= (loLdcommon.gaSubbranchcode.Length - 1)))
                                        {
                                            if ((loLdcommon.gaSubbranchcode[(X + 1)].Trim() != string.Empty))
                                            {
                                                SSUBBRANCH = SSUBBRANCH + " OR ";
                                            }
                                            else
                                            {
                                                SSUBBRANCH = SSUBBRANCH + ") )";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This subquery uses :FIRMNUMBER, which is added to the parameter
                                // list further down for every query. Only USERID has to be added
                                // here.
                                SSUBBRANCH = " AND INVDATA.BRANCHCODE IN (SELECT BRANCHCODE FROM VIEW_BRANCH_SUMMARY";
                                SSUBBRANCH = SSUBBRANCH + " WHERE INVDATA.FIRMNUMBER = :FIRMNUMBER AND USERID = :USERID";
                                SSUBBRANCH = SSUBBRANCH + " AND VIEW_BRANCH_SUMMARY.BRANCH_ID = 'L')";
                                loParameters.Add(new OracleParameter("USERID", loLdcommon.gcUserid));
                            }
                        }
                        else
                        {
                            // Without sub-branch access, an H-prefixed user other than H0 sees
                            // only the single branch in gcBranchcode.
                            SSUBBRANCH = " AND (INVDATA.BRANCHCODE = :BRANCHCODE)";
                            loParameters.Add(new OracleParameter("BRANCHCODE", loLdcommon.gcBranchcode));
                        }
                    }
                }
                LDTBL = new DataTable();
                P_CDATEFILTER = String.Empty;
                p_CBRANCHFILTER = String.Empty;
                // Both the invoice date and the delivery date must fall within the start and end
                // dates. The dates are written into the SQL as dd-MMM-yyyy text literals, not as
                // bound parameters.
                P_CDATEFILTER = (" AND  INVDATA.INVOICEDATE  BETWEEN \' " 
                            + (tdStartdate.ToString("dd-MMM-yyyy") + ( "\' AND \'" 
                            + (tdEnddate.ToString("dd-MMM-yyyy") + ( "\' AND  INVDATA.DELIVERYDATE  BETWEEN \' " 
                            + (tdStartdate.ToString("dd-MMM-yyyy") + ( "\' AND \'" 
                            + (tdEnddate.ToString("dd-MMM-yyyy") + "\' "))))))));
                // tcBranchfilter is placed inside IN ( ... ) as given, so the caller must supply a
                // ready comma-separated list in SQL syntax. A value of 1 turns the filter on.
                if ((tnParticularbranch == 1))
                {
                    p_CBRANCHFILTER = (" AND  ( INVDATA.BRANCHCODE IN (" 
                                + (tcBranchfilter + ( ")  ) " + string.Empty)));
                }
                string P_CZONEFILTER;
                P_CZONEFILTER = String.Empty;
                P_CREGIONFILTER = String.Empty;
                // The zone and region filters are added when their "entire" flags are 0, the
                // opposite sense to tnParticularbranch. tcZonefilter and tcRegionfilter are
                // inserted as raw IN-list text.
                if ((tnEntireZone == 0))
                {
                    P_CZONEFILTER = " AND  ( INVDATA.ZONE IN (" + (tcZonefilter + ")  ) " );
                }
                if (tnEntireregion == 0)
                {
                    P_CREGIONFILTER = " AND ( INVDATA.REGION IN (" + (tcRegionfilter + (") )" + string.Empty));
                }
                SQRY = string.Empty;
                // FIRMNUMBER is added once but used several times (ledger subquery, join/where,
                // and the branch-summary subquery). Binding by name lets this one parameter serve
                // every occurrence.
                loParameters.Add(new OracleParameter("FIRMNUMBER", loLdcommon.gcFirmnumber));
                if (string.IsNullOrEmpty(tcServicestate) == false)
                {
                    loParameters.Add(new OracleParameter("SERVICESTATE", tcServicestate));
                }
                // Both branches assemble the same statement apart from whitespace, so any change
                // to the columns, joins or filters must be made in both.
                if ((tlDebitnote == true))
                {
                    SQRY = (SQRY 
                                + "SELECT A.COMPANYCODE, A.INVOICE, A.INVOICEDATE, A.BRANCHCODE,");
                    SQRY = (SQRY 
                                + " A.PARTYCODE, B.PARTYNAME, A.CLUSTER, A.SECTOR,  A.DEPARTMENTCODE,");
                    SQRY = (SQRY 
                                + " A.CATEGORYCODE,  A.BINNO, A.AGEMTHS,  A.SCHEMECODE, A.CUSTOMERCODE,");
                    SQRY = (SQRY 
                                + " A.DEALERCODE,  A.CURRENTDEALERCODE,  A.ACCMONTH");
                    SQRY = (SQRY 
                                + ", A.BANKCODE");
                    SQRY = (SQRY 
                                + ", A.DEBITNOTEAMOUNT");
                    // The balance treats nulls as zero: invoice plus debit note, minus principal,
                    // interest and ledger credit adjustment. Example: 100000 + 500 − 40000 − 6000
                    // − 1500 = 53000.
                    SQRY = (SQRY 
                                + ", (COALESCE(A.INVOICEAMOUNT,0) + COALESCE(A.DEBITNOTEAMOUNT,0) - COALESCE(A.TO_DATE_PRINCIPAL,0) -  COALESCE(A.TO_DATE_INTEREST,0) - COALESCE(CREDITADJUSMENT,0)) ");
                    SQRY = (SQRY 
                                + "AS BALANCEAMOUNT");
                    SQRY = (SQRY 
                                + ", A.UNEARNEDINTEREST, A.INVOICEAMOUNT, A.FUNDINGAMOUNT, A.REALISEDINT");
                    SQRY = (SQRY 
                                + ", UNREALISEDINT, CRADJ_INT, TRANSFERADJUST, REBATEINTEREST");
                    SQRY = (SQRY 
                                + ", A.SUBSIDIESRECD,   A.COMPANYSUBSIDIES");
                    SQRY = (SQRY 
                                + ", A.TO_DATE_INSURANCE, A.CHQBOUNCES");
                    SQRY = (SQRY 
                                + ", A.SERVICETAX, A.FEBTAXAMT, A.EXCISETAX");
                    SQRY = (SQRY 
                                + ", A.OTHERCHARGES, A.INSTALLMENTNUMBER, A.MATDATE");
                    SQRY = (SQRY 
                                + ", A.LOCATIONCODE, A.FUNDINGDATE, A.PERIOD, A.INSTALLMENTDUE, A.DUEDATE");
                    SQRY = (SQRY 
                                + ", A.RENEWALDUEDATE, A.RENEWALSERVICETAX");
                    SQRY = (SQRY 
                                + ", A.RENEWALROADTAX, A.RENEWALREGTAX");
                    SQRY = (SQRY 
                                + ", A.TO_DATE_CASH, A.TO_DATE_INTEREST, A.CASH, A.INST_ADJUSTED");
                    SQRY = (SQRY 
                                + ", A.JOURNAL, A.TO_DATE_ADJUST, A.RECD_CD, A.RECD_CR, A.RECD_CR_INT");
                    SQRY = (SQRY 
                                + ", A.RECD_BY_TRANSF, A.TO_DATE_PRINCIPAL, A.BOUNCES, A.RECORD_DATE");
                    SQRY = (SQRY 
                                + ", A.GROSS_DEMAND, A.SERVICE, A.REMINDERS, A.TO_DATE_CHARGES");
                    SQRY = (SQRY 
                                + ", A.TO_DATE_BOUNCE, A.TO_DATE_SERVICE, A.TO_DATE_SERVICE_TAX");
                    SQRY = (SQRY 
                                + ", A.FEB_TAX_DUE, A.TO_DATE_CURRINT, A.TRA_TYPE, A.REALISATIONDATE");
                    SQRY = (SQRY 
                                + ", A.BOUNCEDATE");
                    SQRY = (SQRY 
                                + ", A.OPPOSITECODE");
                    SQRY = (SQRY 
                                + ", A.OPPOSITEDESC");
                    SQRY = (SQRY 
                                + ", A.INSURANCEINCLUDED");
                    SQRY = (SQRY 
                                + ", A.CHQDATE");
                    SQRY = (SQRY 
                                + ", A.CHQREGNO");
                    SQRY = (SQRY 
                                + ", A.INSTRUMENTNUMBER ");
                    // With a service state, the bound value is returned as a constant SERVICESTATE
                    // column. Without one, a literal empty value keeps the column present, so the
                    // result shape does not change.
                    if (string.IsNullOrEmpty(tcServicestate))
                    {
                        SQRY = (SQRY + ", '' AS SERVICESTATE");
                    }
                    else
                    {
                        SQRY = (SQRY + ", :SERVICESTATE AS SERVICESTATE");
                    }
                    // The inner query A takes every invoice column plus the summed ledger credit
                    // adjustment. The left join keeps invoices without ledger rows, and their null
                    // adjustment becomes 0 in the balance.
                    SQRY = (SQRY + " FROM (SELECT INVDATA.*, LEDGER.CREDITADJUSMENT");
                    SQRY = (SQRY + " FROM NBFC_FIXEDASSET_INVOICE INVDATA");
                    SQRY = (SQRY + " LEFT OUTER JOIN (SELECT B.FIRMNUMBER, B.BRANCHCODE, B.INVOICE");
                    SQRY = (SQRY + ", SUM(COALESCE(B.CREDIT_PICKUP_CHARGES, 0) + COALESCE(B.CREDIT_ADJUSTMENT, 0)) AS CREDITADJUSMENT");
                    SQRY = (SQRY + " FROM NBFC_FIXEDASSET_LEDGER B");
                    // The ledger rows are limited to DEBIT >= 0 and, when given, to the same
                    // service state, then summed per firm, branch and invoice.
                    if (string.IsNullOrEmpty(tcServicestate))
                    {
                        SQRY = (SQRY + " WHERE B.DEBIT >= 0");
                    }
                    else
                    {
                        SQRY = (SQRY + " WHERE B.SERVICESTATE = :SERVICESTATE");
                        SQRY = (SQRY + " AND B.DEBIT >= 0");
                    }
                    SQRY = (SQRY + " AND B.FIRMNUMBER = :FIRMNUMBER");
                    SQRY = (SQRY + " GROUP BY B.FIRMNUMBER, B.BRANCHCODE, B.INVOICE) LEDGER");
                    // With a service state, the join also requires the invoice's service state to
                    // match. The outer WHERE repeats that test, so only matching invoices remain
                    // either way.
                    if (string.IsNullOrEmpty(tcServicestate))
                    {
                        SQRY = (SQRY + " ON LEDGER.FIRMNUMBER = INVDATA.FIRMNUMBER");
                    }
                    else
                    {
                        SQRY = (SQRY + " ON INVDATA.SERVICESTATE = :SERVICESTATE");
                        SQRY = (SQRY + " AND LEDGER.FIRMNUMBER = INVDATA.FIRMNUMBER");
                    }
                    SQRY = (SQRY + " AND LEDGER.BRANCHCODE = INVDATA.BRANCHCODE");
                    SQRY = (SQRY + " AND LEDGER.INVOICE = INVDATA.INVOICE");
                    // The financial year comes from gnFinancialyear as number text in the SQL. The
                    // statement rows later use gcFinancialyear instead.
                    SQRY = (SQRY + " WHERE INVDATA.FIRMNUMBER = :FIRMNUMBER");
                    SQRY = SQRY + (string.IsNullOrEmpty(tcServicestate) ? "" : " AND INVDATA.SERVICESTATE = :SERVICESTATE");
                    SQRY = (SQRY + P_CDATEFILTER);
                    SQRY = (SQRY + " AND INVDATA.FINANCIALYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ");
                    // The caller's branch list, the session branch/relationship restriction,
                    // region and zone are appended in this order. Each one is either empty or
                    // starts with " AND", so any combination stays valid.
                    SQRY = SQRY + p_CBRANCHFILTER + SSUBBRANCH + P_CREGIONFILTER + P_CZONEFILTER;
                    // The invoice-number range applies only when both bounds are nonzero. The
                    // invoice text is converted through DONOSTRI and TO_NUMBER before the numeric
                    // BETWEEN test.
                    if ((tnStartinvoicenumber != 0) 
                                && (tnEndinvoicenumber != 0))
                    {
                        SQRY = (SQRY + " AND TO_NUMBER(DONOSTRI(INVDATA.INVOICE), \'99999999999\') BETWEEN " + tnStartinvoicenumber.ToString() + " ");
                        SQRY = (SQRY + "AND " + tnEndinvoicenumber.ToString() + " ");
                    }
                    SQRY = (SQRY + ") A");
                    // Party names come from a trimmed left join, so invoices without a party row
                    // are still returned with a null PARTYNAME. "WHERE 1 = 1" lets tcMainstring
                    // and tcSubstring be appended as raw conditions.
                    SQRY = (SQRY + " LEFT OUTER JOIN (SELECT PARTYCODE, LTRIM(RTRIM(PARTYNAME)) AS PARTYNAME FROM NBFC_MASTER_PARTY ) B ON B.PARTYCODE = A.PARTYCODE WHERE 1 = 1");
                    // tcMainstring and tcSubstring are inserted as given and must be empty or
                    // begin with a connector such as AND.
                    SQRY = (SQRY + " " + tcMainstring + " " + tcSubstring + " ");
                    SQRY = (SQRY + "ORDER BY A.BRANCHCODE, A.INVOICE ");
                }
                else
                {
                    // Same statement as the debit-note branch; keep the two in step.
                    SQRY = SQRY 
                                + "SELECT A.COMPANYCODE, A.INVOICE, A.INVOICEDATE, A.BRANCHCODE,";
                    SQRY = (SQRY 
                                + " A.PARTYCODE, B.PARTYNAME, A.CLUSTER, A.SECTOR,  A.DEPARTMENTCODE,");
                    SQRY = (SQRY 
                                + " A.CATEGORYCODE,  A.BINNO, A.AGEMTHS,  A.SCHEMECODE, A.CUSTOMERCODE,");
                    SQRY = (SQRY 
                                + " A.DEALERCODE,  A.CURRENTDEALERCODE,  A.ACCMONTH");
                    SQRY = (SQRY 
                                + ", A.BANKCODE");
                    SQRY = (SQRY 
                                + ", A.DEBITNOTEAMOUNT");
                    SQRY = (SQRY 
                                + ", (COALESCE(A.INVOICEAMOUNT,0) + COALESCE(A.DEBITNOTEAMOUNT,0) - COALESCE(A.TO_DATE_PRINCIPAL,0) -  COALESCE(A.TO_DATE_INTEREST,0) - COALESCE(CREDITADJUSMENT,0)) ");
                    SQRY = (SQRY 
                                + "AS BALANCEAMOUNT");
                    SQRY = (SQRY 
                                + ", A.UNEARNEDINTEREST, A.INVOICEAMOUNT, A.FUNDINGAMOUNT, A.REALISEDINT");
                    SQRY = (SQRY 
                                + ", UNREALISEDINT, CRADJ_INT, TRANSFERADJUST, REBATEINTEREST");
                    SQRY = (SQRY 
                                + ", A.SUBSIDIESRECD, A.COMPANYSUBSIDIES");
                    SQRY = (SQRY 
                                + ", A.TO_DATE_INSURANCE, A.CHQBOUNCES");
                    SQRY = (SQRY 
                                + ", A.SERVICETAX, A.FEBTAXAMT, A.EXCISETAX");
                    SQRY = (SQRY 
                                + ", A.OTHERCHARGES, A.INSTALLMENTNUMBER, A.MATDATE");
                    SQRY = (SQRY 
                                + ", A.LOCATIONCODE, A.FUNDINGDATE, A.PERIOD, A.INSTALLMENTDUE, A.DUEDATE");
                    SQRY = (SQRY 
                                + ", A.RENEWALDUEDATE, A.RENEWALSERVICETAX");
                    SQRY = (SQRY 
                                + ", A.RENEWALROADTAX, A.RENEWALREGTAX");
                    SQRY = (SQRY 
                                + ", A.TO_DATE_CASH, A.TO_DATE_INTEREST, A.CASH, A.INST_ADJUSTED");
                    SQRY = (SQRY 
                                + ", A.JOURNAL, A.TO_DATE_ADJUST, A.RECD_CD, A.RECD_CR, A.RECD_CR_INT");
                    SQRY = (SQRY 
                                + ", A.RECD_BY_TRANSF, A.TO_DATE_PRINCIPAL, A.BOUNCES, A.RECORD_DATE");
                    SQRY = (SQRY 
                                + ", A.GROSS_DEMAND, A.SERVICE, A.REMINDERS, A.TO_DATE_CHARGES");
                    SQRY = (SQRY 
                                + ", A.TO_DATE_BOUNCE, A.TO_DATE_SERVICE, A.TO_DATE_SERVICE_TAX");
                    SQRY = (SQRY 
                                + ", A.FEB_TAX_DUE, A.TO_DATE_CURRINT, A.TRA_TYPE, A.REALISATIONDATE");
                    SQRY = (SQRY 
                                + ", A.BOUNCEDATE");
                    SQRY = (SQRY 
                                + ", A.OPPOSITECODE");
                    SQRY = (SQRY 
                                + ", A.OPPOSITEDESC");
                    SQRY = (SQRY 
                                + ", A.INSURANCEINCLUDED");
                    SQRY = (SQRY 
                                + ", A.CHQDATE");
                    SQRY = (SQRY 
                                + ", A.CHQREGNO");
                    SQRY = (SQRY 
                                + ", A.INSTRUMENTNUMBER ");
                    if (string.IsNullOrEmpty(tcServicestate))
                    {
                        SQRY = (SQRY + ", '' AS SERVICESTATE");
                    }
                    else
                    {
                        SQRY = (SQRY + ", :SERVICESTATE AS SERVICESTATE");
                    }
                    SQRY = (SQRY + " FROM (SELECT INVDATA.*, LEDGER.CREDITADJUSMENT");
                    SQRY = (SQRY + " FROM NBFC_FIXEDASSET_INVOICE INVDATA");
                    SQRY = (SQRY + " LEFT OUTER JOIN (SELECT B.FIRMNUMBER, B.BRANCHCODE, B.INVOICE");
                    SQRY = (SQRY + ", SUM(COALESCE(B.CREDIT_PICKUP_CHARGES, 0) + COALESCE(B.CREDIT_ADJUSTMENT, 0)) AS CREDITADJUSMENT");
                    SQRY = (SQRY + " FROM NBFC_FIXEDASSET_LEDGER B");
                    if (string.IsNullOrEmpty(tcServicestate))
                    {
                        SQRY = (SQRY + " WHERE B.DEBIT >= 0");
                    }
                    else
                    {
                        SQRY = (SQRY + " WHERE B.SERVICESTATE = :SERVICESTATE");
                        SQRY = (SQRY + " AND B.DEBIT >= 0");
                    }
                    SQRY = (SQRY + " AND B.FIRMNUMBER = :FIRMNUMBER");
                    SQRY = (SQRY + " GROUP BY B.FIRMNUMBER, B.BRANCHCODE, B.INVOICE) LEDGER");
                    if (string.IsNullOrEmpty(tcServicestate))
                    {
                        SQRY = (SQRY + " ON LEDGER.FIRMNUMBER = INVDATA.FIRMNUMBER");
                    }
                    else
                    {
                        SQRY = (SQRY + " ON INVDATA.SERVICESTATE = :SERVICESTATE");
                        SQRY = (SQRY + " AND LEDGER.FIRMNUMBER = INVDATA.FIRMNUMBER");
                    }
                    SQRY = (SQRY + " AND LEDGER.BRANCHCODE = INVDATA.BRANCHCODE");
                    SQRY = (SQRY + " AND LEDGER.INVOICE = INVDATA.INVOICE");
                    SQRY = (SQRY + " WHERE INVDATA.FIRMNUMBER = :FIRMNUMBER");
                    SQRY = SQRY + (string.IsNullOrEmpty(tcServicestate) ? "" : " AND INVDATA.SERVICESTATE = :SERVICESTATE");
                    SQRY = (SQRY + P_CDATEFILTER);
                    SQRY = (SQRY + " AND INVDATA.FINANCIALYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ");
                    SQRY = SQRY + p_CBRANCHFILTER + SSUBBRANCH + P_CREGIONFILTER + P_CZONEFILTER;
                    if ((tnStartinvoicenumber != 0) 
                                && (tnEndinvoicenumber != 0))
                    {
                        SQRY = (SQRY + " AND TO_NUMBER(DONOSTRI(INVDATA.INVOICE), \'99999999999\') BETWEEN " + tnStartinvoicenumber.ToString() + " ");
                        SQRY = (SQRY + "AND " + tnEndinvoicenumber.ToString() + " ");
                    }
                    SQRY = (SQRY + ") A");
                    SQRY = (SQRY + " LEFT OUTER JOIN (SELECT PARTYCODE, LTRIM(RTRIM(PARTYNAME)) AS PARTYNAME FROM NBFC_MASTER_PARTY ) B ON B.PARTYCODE = A.PARTYCODE WHERE 1 = 1");
                    SQRY = (SQRY + " " + tcMainstring + " " + tcSubstring + " ");
                    SQRY = (SQRY + "ORDER BY A.BRANCHCODE, A.INVOICE ");
                }
                OracleCommand loCommand = new OracleCommand(SQRY, loLdcommon.gcConn);
                // BindByName is required because placeholders repeat and are not in list order.
                // Positional binding would misassign values such as FIRMNUMBER and SERVICESTATE.
                loCommand.BindByName = true;
                loCommand.Parameters.AddRange(loParameters.ToArray());
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                // The adapter is stored on loLdcommon and replaced by the statement adapter below.
                // The finally block disposes only whichever adapter is held there last.
                loLdcommon.moDataadapter.Fill(LDTBL);
                LDTBLDIGITAL = new DataTable();
                SQRY = "SELECT FIRMNUMBER, FINANCIALYEAR, BRANCHCODE, INVOICEDATE, DOCUMENTTYPE";
                SQRY = (SQRY + ", PERIODENDDATE, REMARKS, STATUS, SENTCOUNT, FILEPATH, EMAILID, MOBILENUMBER");
                SQRY = (SQRY + ", PARTYCODE, CUSTOMERNAME, AMOUNT, PROCESSED, DEBITAMOUNT, CUSTOMERID, SCHEMECODE, FILESTATUS");
                // "WHERE 1 = 2" returns no rows, so this fill only loads the
                // NBFC_DIGITAL_STATEMENT column layout. NewRow can then create rows with matching
                // columns.
                SQRY = (SQRY + " FROM NBFC_DIGITAL_STATEMENT WHERE 1 = 2");
                loLdcommon.moDataadapter = new OracleDataAdapter(SQRY, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(LDTBLDIGITAL);
                // Builds one statement row per invoice row, in the same branch/invoice order. An
                // empty result gives an empty statement table rather than null.
                for (int LNINDEX = 0; LNINDEX <= LDTBL.Rows.Count - 1; LNINDEX++)
                {
                    string LCFILENAME = string.Empty;
                    // Path is tcFilepath + "/INVOICE_" (or "/DEBITNOTE_") + trimmed branch + "_" +
                    // trimmed invoice + ".pdf". Example: "/pdf", "B01 ", "INV12" gives
                    // "/pdf/INVOICE_B01_INV12.pdf".
                    if (tlDebitnote == true)
                    {
                        LCFILENAME = tcFilepath + "/DEBITNOTE_" + Convert.ToString(LDTBL.Rows[LNINDEX]["BRANCHCODE"]).Trim() + "_" + Convert.ToString(LDTBL.Rows[LNINDEX]["INVOICE"]).Trim() + ".pdf";
                    }
                    else
                    {
                        LCFILENAME = tcFilepath + "/INVOICE_" + Convert.ToString(LDTBL.Rows[LNINDEX]["BRANCHCODE"]).Trim() + "_" + Convert.ToString(LDTBL.Rows[LNINDEX]["INVOICE"]).Trim() + ".pdf";
                    }
                    DataRow LDROW = LDTBLDIGITAL.NewRow();
                    LDROW["FIRMNUMBER"] = loLdcommon.gcFirmnumber;
                    LDROW["FINANCIALYEAR"] = loLdcommon.gcFinancialyear;
                    LDROW["BRANCHCODE"] = LDTBL.Rows[LNINDEX]["BRANCHCODE"];
                    LDROW["INVOICEDATE"] = LDTBL.Rows[LNINDEX]["INVOICEDATE"];
                    // DOCUMENTTYPE is "STATEMENT" for both invoices and debit notes. The tracking
                    // fields start empty or zero, and the period end is the requested end date.
                    LDROW["DOCUMENTTYPE"] = "STATEMENT";
                    LDROW["PERIODENDDATE"] = tdEnddate;
                    LDROW["REMARKS"] = "";
                    LDROW["STATUS"] = "";
                    LDROW["SENTCOUNT"] = 0;
                    LDROW["FILEPATH"] = LCFILENAME;
                    LDROW["EMAILID"] = "";
                    LDROW["MOBILENUMBER"] = "";
                    LDROW["PARTYCODE"] = LDTBL.Rows[LNINDEX]["PARTYCODE"];
                    LDROW["CUSTOMERNAME"] = LDTBL.Rows[LNINDEX]["PARTYNAME"];
                    // AMOUNT takes the computed BALANCEAMOUNT, and DEBITAMOUNT takes the invoice's
                    // debit-note amount, both as returned by the query.
                    LDROW["AMOUNT"] = LDTBL.Rows[LNINDEX]["BALANCEAMOUNT"];
                    LDROW["PROCESSED"] = 0;
                    LDROW["DEBITAMOUNT"] = LDTBL.Rows[LNINDEX]["DEBITNOTEAMOUNT"];
                    LDROW["CUSTOMERID"] = LDTBL.Rows[LNINDEX]["CUSTOMERCODE"];
                    LDROW["SCHEMECODE"] = LDTBL.Rows[LNINDEX]["SCHEMECODE"];
                    // FILESTATUS reflects whether the PDF exists on disk when this loop runs. It
                    // is not checked again later.
                    if (File.Exists(LCFILENAME))
                    {
                        LDROW["FILESTATUS"] = "AVAILABLE";
                    }
                    else
                    {
                        LDROW["FILESTATUS"] = "NOT AVAILABLE";
                    }
                    LDTBLDIGITAL.Rows.Add(LDROW);
                }
                // The copy becomes the out value, and the working table is disposed. The rows are
                // only built in memory here and nothing writes them back to the database.
                tblDigitaldat = LDTBLDIGITAL.Copy();
                LDTBLDIGITAL.Dispose();
                LDTBLDIGITAL = null;
                SQRY = null;
                return LDTBL;
            }
            catch (Exception ex)
            {
                int LNLINENO = 0;
                // Tries to pull a line number from a stack frame containing "CASHJOURNAL.CS:line
                // ". It reads the text after that marker, skipping 20 characters, which is the
                // marker's length. LNLINENO stays 0 if no such frame is found.
                if (Regex.IsMatch(ex.StackTrace, @"CASHJOURNAL.CS:line [0-9]+"))
                {
                    if ((Regex.Match(ex.StackTrace, @"CASHJOURNAL.CS:line [0-9]+").Index > 0))
                    {
                        LNLINENO = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf("CASHJOURNAL.CS:line ", 0) + 20));
                    }
                }
                // The message combines the exception text, the method name and the extracted line
                // number, and is left in gcErrormessage for the caller.
                loLdcommon.gcErrormessage = ("200 SERVER ERROR : " 
                            + (ex.Message + (Environment.NewLine + ("/n/n/n PLEASE INFORM THIS ERROR TO ADMINISTRATOR. METHOD NAME  " 
                            + (System.Reflection.MethodBase.GetCurrentMethod().Name + (" ERROR LINE NO : " + LNLINENO.ToString()))))));
                // The connection is closed here before logging. The finally block then disposes it
                // regardless.
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // SQRY holds whichever statement was last assigned: the invoice query, or the
                // statement-schema query if the failure came later.
                loLdcommon.WriteToErrorLog("cashjournal", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, SQRY);
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns for a 32-bit process or a closed
                // connection.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }
                loLdcommon.moDataadapter = null;
                // The shared connection is always disposed and set to null. Any later use of
                // loLdcommon.gcConn needs a new connection object.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
