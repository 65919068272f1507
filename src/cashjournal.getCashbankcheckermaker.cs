/*
 * Builds and runs one Oracle SELECT that lists the login firm's receipts for a date range, with
 * approver, bank, party, product-group and branch details, and returns them as a DataTable.
 * getCashbankcheckermaker builds filter fragments from its arguments and from session state held
 * on the Ldcommon object, splices them into the SQL text and fills the table through an
 * OracleDataAdapter on the shared connection. It then trims four customer columns in each row, or
 * first passes them through EncryptDecrypt. EscapeSqlliteral and ToSqlliteralList turn caller and
 * session values into quoted SQL literals. The method expects loLdcommon.gcConn to be open on
 * entry, and its finally block disposes and clears both the connection and the adapter, so each
 * call needs a fresh connection.
 */
using System;
using BLL;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;


namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        #region "getCashbankcheckermaker"
        /// <summary>
        /// Returns the receipt table, or null in three cases: the process is 32-bit on a 64-bit OS,
        /// the connection is not open, or any exception occurs. In every case a status or error
        /// text is left in loLdcommon.gcErrormessage. Zone, region, branch and exchange lists are
        /// comma-separated strings that apply only when their matching flag is 0. A tnProductcode
        /// of -1 means every product group.
        /// </summary>
        public DataTable getCashbankcheckermaker(DateTime tdStartdate, DateTime tdEnddate, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcDbfalias, string tcMainstring, string tcSubstring, int tnParticularexchange, string tcExchangecode, int tnEntirebranch, string tcBranchcode,int tnProductcode, int tnEntireZone, string tcZonefilter, int tnEntireregion, string tcRegionfilter,Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can log whatever SQL text was built
            // before a failure.
            string lcSqlcommand = string.Empty;
            try
            {
                // The 64-bit process test runs only on a 64-bit OS; on a 32-bit OS the method goes
                // straight on to the connection check.
                if ((Environment.Is64BitOperatingSystem))

                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Please Run BackOffice as x64 cpu architecture.Contact IT";
                        if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                        return null;
                    }
                // No reconnect is attempted here, and the finally block still disposes the
                // connection object after this return.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Lost.";
                    return null;
                }
                DataTable loDatatable = new DataTable() { TableName = "Cashbankcheker" };
                string lcQuerymultiZone = string.Empty;
                string lcQuerymultiRegion = string.Empty;
                // A flag of 0 restricts rows to the listed values; any other value leaves the
                // fragment empty so all values pass. The zone test is on se_user.zncode, the zone
                // of the approving user joined in the outer query. Example: tcZonefilter "Z1, Z2"
                // gives "AND se_user.zncode IN ('Z1','Z2') ".
                if (tnEntireZone == 0)
                    lcQuerymultiZone = "AND se_user.zncode IN (" + ToSqlliteralList(tcZonefilter) + ") ";
                if (tnEntireregion == 0)
                    lcQuerymultiRegion = "AND receiptro.rgncode IN (" + ToSqlliteralList(tcRegionfilter) + ") ";
                // receiptro.branchcode is the se_user.branchcode selected inside the inner query,
                // so this limits rows by the approver's branch, not the receipt branch. The
                // fragment is appended to the region string, so both land together in the WHERE
                // clause.
                if (tnEntirebranch==0)
                {
                    lcQuerymultiRegion += "AND receiptro.branchcode IN (" + ToSqlliteralList(tcBranchcode)+ ") ";
                }
               
                // Added at the very end of the WHERE clause, after the product-group and security
                // tests.
                string lcExchanefilter = tnParticularexchange == 0 ? "AND receiptro.exchgcode IN (" + ToSqlliteralList(tcExchangecode) + ") " : "";
                string lcLevelfilter = string.Empty;
                // Only logins whose branch id begins with "X" get a level filter; for all others
                // lcLevelfilter stays empty and no branch or user limit applies. Inside that case,
                // gnSubho of 1 builds a list-based filter, and any other value restricts rows to
                // the login's own gcBranchcode.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "X")
                {
                    if (loLdcommon.gcBranchid != "SYS")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int cnt = 0;
                            // A sub-branch array of at most 75 entries, or an individual login,
                            // gets an explicit IN list. Larger arrays fall to the else branch,
                            // which keeps only receipts approved by the login user.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcLevelfilter = "AND se_user.branchcode IN (";
                                // The list is read up to the first blank entry, then closed
                                // with " ) ".
                                for (cnt = 0; cnt <= loLdcommon.gaSubbranchho.Length - 1; cnt++)
                                {
                                    // Example: gaSubbranchho {"B1","B2"," "} yields "AND
                                    // se_user.branchcode IN ('B1', 'B2' ) ", because the blank
                                    // third entry ends the loop before it is added.
                                    lcLevelfilter = lcLevelfilter + "'" + EscapeSqlliteral(loLdcommon.gaSubbranchho[cnt]) + "'";
                                    if ((cnt + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if ((loLdcommon.gaSubbranchho[cnt + 1]).Trim() != string.Empty)
                                            lcLevelfilter += ", ";
                                        else
                                        {
                                            break;
                                        }

                                    }
                                }
                                lcLevelfilter += " ) ";

                                // When any of these flags is 1, each code in gaSubbranchcode is
                                // matched against one se_user column. The column is picked by the
                                // first set flag in this order: family, sub-family, dealer,
                                // current dealer, cross dealer, team leader, introducer. If only
                                // the relationship flag is set, the chain falls through to
                                // usercode.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    cnt = 0;
                                    lcLevelfilter += "AND (";

                                    // Every term ends in " OR ", so the chain is closed with
                                    // "1!=1", a false term that leaves the OR result unchanged.
                                    // Example with the dealer flag and codes {"D1","D2"}: "AND
                                    // (se_user.slmcd = 'D1' OR  se_user.slmcd = 'D2' OR  1!=1 )".
                                    for (cnt = 0; cnt <= loLdcommon.gaSubbranchcode.Length - 1; cnt++)
                                    {

                                        if (loLdcommon.gnFamilyfilter == 1)
                                            lcLevelfilter = lcLevelfilter + "se_user.ordslmcd = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR ";
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                            lcLevelfilter = lcLevelfilter + "se_user.cnslmcd = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR ";
                                        else if (loLdcommon.gnDealerfilter == 1)
                                            lcLevelfilter = lcLevelfilter + "se_user.slmcd = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR ";
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                            lcLevelfilter = lcLevelfilter + "se_user.cslmcd = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR ";
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                            lcLevelfilter = lcLevelfilter + "(se_user.cslmcd = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR se_user.slmcd='" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "') OR ";
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                            lcLevelfilter = lcLevelfilter + "se_user.tlcode = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR ";
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                            lcLevelfilter = lcLevelfilter + "se_user.engcode = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR ";
                                        else
                                            lcLevelfilter = lcLevelfilter + "se_user.usercode = '" + EscapeSqlliteral(loLdcommon.gaSubbranchcode[cnt]) + "'" + " OR ";

                                        // As with the branch list, the code list stops at the
                                        // first blank entry after a used one; the first entry is
                                        // added even if it is blank.
                                        if ((cnt + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if ((loLdcommon.gaSubbranchcode[cnt + 1]).Trim() != string.Empty)
                                                lcLevelfilter += " ";
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    lcLevelfilter += " 1!=1 )";
                                }
                            }
                            else
                            {
                                // The approving user must be the login user, on the receipts of
                                // the login's firm.
                                lcLevelfilter = "AND se_user.branchcode IS NOT NULL ";
                                lcLevelfilter += " AND (receiptro.FIRMNUMBER=('" + EscapeSqlliteral(loLdcommon.gcFirmnumber) + "') AND se_user.usercode='" + EscapeSqlliteral(loLdcommon.gcUserid) + "' ";
                                lcLevelfilter += " ) ";
                            }
                        }
                        else
                        {
                            // Logins with gnSubho other than 1 see only receipts whose approving
                            // user belongs to their own branch code.
                            lcLevelfilter = "AND se_user.branchcode ='" + EscapeSqlliteral(loLdcommon.gcBranchcode) + "' ";
                        }
                    }
                }
                string lcDatefilter = string.Empty;
                // Dates are embedded as yyyy-MM-dd text of the invariant culture and converted
                // with TO_DATE, for example TO_DATE('2024-01-05','YYYY-MM-DD').
                lcDatefilter = "AND (receiptro.thekedate>=TO_DATE('" + tdStartdate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "','YYYY-MM-DD')) ";
                // The end bound is midnight of tdEnddate, and the yyyy-MM-dd format drops any time
                // of day carried by either argument.
                lcDatefilter = lcDatefilter + "AND (receiptro.thekedate<=TO_DATE('" + tdEnddate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "','YYYY-MM-DD')) ";

                // The product code is numeric and appended without quotes; for example 12 gives
                // "AND receiptro.pdtgrpcode=12 ".
                string lcProductfilte=tnProductcode == -1 ? "" : "AND receiptro.pdtgrpcode=" + tnProductcode.ToString() + " ";
                // These column names are used at the end of the WHERE clause. Requiring
                // se_pgrp.pdtgrpcd and se_security.x_user_id to be non-null drops receipts with no
                // matching product group or approving security user, so those two left joins act
                // as inner joins.
                string lcProductgroupcode = "pdtgrpcd";
                string lcSecurityid = "x_user_id";
                lcSqlcommand = "SELECT ";
                // Cashbank and the later sortingcash both come from receiptfl.rct_frm_cashbank.
                // address joins five party fields with single spaces; Oracle treats a null part as
                // empty text, so a missing part leaves only its separating spaces.
                lcSqlcommand = lcSqlcommand + " receiptfl.rct_frm_cashbank AS Cashbank,receiptro.custcode,sec_partytable.ptname,sec_partytable.addresslin1 ||' '|| sec_partytable.addresslin2 ||' '|| sec_partytable.prccode ||' '|| sec_partytable.pcode ||' '|| sec_partytable.dstcode as address,receiptro.prvdocun AS reprovdoc, ";
                lcSqlcommand = lcSqlcommand + "TO_CHAR(receiptro.documentno) AS thekedocumentno,receiptro.agrmntno ,receiptro.installmenttype , ";
                // When approvalsrno1 equals the fixed date literal in these CASE tests, thekedate,
                // appotime, approcd, ttime, channo and appotime2 are taken from the entry-side
                // fields: thekedate, entrytime, entrycd and channo. Otherwise they come from
                // approvalsrno1, appotime, approcd and appochno.
                lcSqlcommand = lcSqlcommand + "(CASE WHEN receiptro.approvalsrno1=TO_DATE   ( '1800-01-01' || ' 00:00:00', 'YYYY-MM-DD HH24:MI:SS' ) THEN ";
                lcSqlcommand = lcSqlcommand + "TO_CHAR(receiptro.thekedate,'yyyy/mon/dd') ELSE TO_CHAR(receiptro.approvalsrno1,'yyyy/mon/dd') END) AS thekedate, ";
                // appodate falls back to bankstdocdt when approdate holds the same fixed date. The
                // first branch formats with 'yyyy/MON/DD' and the other with 'yyyy/mon/dd'; in
                // Oracle these differ only in the letter case of the month abbreviation.
                lcSqlcommand = lcSqlcommand + "(CASE WHEN receiptro.approdate=TO_DATE   ( '1800-01-01' || ' 00:00:00', 'YYYY-MM-DD HH24:MI:SS' ) THEN ";
                lcSqlcommand = lcSqlcommand + "TO_CHAR(receiptro.bankstdocdt,'yyyy/MON/DD') ELSE TO_CHAR(receiptro.approdate,'yyyy/mon/dd') END) AS appodate, ";
                // A deposit bank that is null or a single space falls back to BANKCD.
                lcSqlcommand = lcSqlcommand + "(case when receiptro.depbank is null or receiptro.depbank=' ' then receiptro.BANKCD else receiptro.depbank end) as bankcode, ";
                lcSqlcommand = lcSqlcommand + "(CASE WHEN receiptro.approvalsrno1=TO_DATE   ( '1800-01-01' || ' 00:00:00', 'YYYY-MM-DD HH24:MI:SS' ) THEN ";
                lcSqlcommand = lcSqlcommand + "TO_CHAR(receiptro.entrytime,'HH24:MI') ELSE TO_CHAR(receiptro.appotime,'HH24:MI') END) AS appotime, ";
                lcSqlcommand = lcSqlcommand + "(CASE WHEN receiptro.approvalsrno1=TO_DATE   ( '1800-01-01' || ' 00:00:00', 'YYYY-MM-DD HH24:MI:SS' ) THEN ";
                lcSqlcommand = lcSqlcommand + "receiptro.entrycd ELSE receiptro.approcd END) AS approcd,receiptro.pdtgrpcode AS pdtgrpcd, ";
                // debitamt and creditamt carry thekeamount only for four kinds of receipt: rectid
                // DC, rectid DB, PF receipts inside a fixed date window, and CC receipts with one
                // fixed item code. They also require exempted_service_tax to be anything but 'Y',
                // with null counted as not exempt; all other rows get 0. Because AND binds tighter
                // than OR, the CC test reads as rectid CC together with that item code.
                lcSqlcommand = lcSqlcommand + "(CASE WHEN (receiptro.rectid='DC' OR receiptro.rectid='DB' OR (receiptro.rectid='PF'  ";
                lcSqlcommand = lcSqlcommand + "AND receiptro.thekedate>=TO_DATE('2015-12-26 00:00:00','YYYY-MM-DD HH24:MI:SS') AND receiptro.thekedate<=TO_DATE('2016-04-06 23:59:59','YYYY-MM-DD HH24:MI:SS')) OR receiptro.rectid='CC' AND receiptro.itemcode='1503000017') THEN ";
                lcSqlcommand = lcSqlcommand + "(CASE WHEN(receiptro.exempted_service_tax<>'Y' OR receiptro.exempted_service_tax IS NULL)  THEN receiptro.thekeamount ELSE 0 END) ELSE 0 END)AS debitamt, ";
                lcSqlcommand = lcSqlcommand + "(CASE WHEN (receiptro.rectid='DC' OR receiptro.rectid='DB' OR (receiptro.rectid='PF' AND receiptro.thekedate>=TO_DATE('2015-12-26 00:00:00','YYYY-MM-DD HH24:MI:SS') ";
                lcSqlcommand = lcSqlcommand + "AND receiptro.thekedate<=TO_DATE('2016-04-06 23:59:59','YYYY-MM-DD HH24:MI:SS'))  OR  receiptro.rectid='CC' AND receiptro.itemcode='1503000017')  THEN ";
                lcSqlcommand = lcSqlcommand + "(CASE WHEN(receiptro.exempted_service_tax<>'Y' OR receiptro.exempted_service_tax IS NULL)  THEN receiptro.thekeamount ELSE 0 END) ELSE 0 END)AS creditamt, ";
                // comment1 is an empty literal, which Oracle treats as NULL, so it arrives as
                // DBNull. ishofmid and fmid both copy se_user.fmid.
                lcSqlcommand = lcSqlcommand + "receiptro.refxact AS referbank,se_pgrp.pdtgrpnm  AS pdtgrpname,receiptro.flcstatus,se_user.ltid,se_user.zncode,se_user.fmid as ishofmid,se_user.fmid as fmid,'' as comment1, ";
                lcSqlcommand = lcSqlcommand + "(CASE WHEN receiptro.approvalsrno1=TO_DATE   ( '1800-01-01' || ' 00:00:00', 'YYYY-MM-DD HH24:MI:SS' )  THEN ";
                lcSqlcommand = lcSqlcommand + "TO_CHAR(receiptro.entrytime,'HH24:MI') ELSE TO_CHAR(receiptro.appotime,'HH24:MI') END) AS ttime, ";
                lcSqlcommand = lcSqlcommand + "(CASE WHEN receiptro.approvalsrno1=TO_DATE   ( '1800-01-01' || ' 00:00:00', 'YYYY-MM-DD HH24:MI:SS' ) THEN ";
                lcSqlcommand = lcSqlcommand + "TO_CHAR(receiptro.channo) ELSE receiptro.appochno END)  ";
                lcSqlcommand = lcSqlcommand + "AS channo,receiptro.refsrno,receiptro.refdate,se_security.x_user_name,batchbr,trsptbr,segbbr,infosecbr,ckestat,receiptfl.derived.source_type,se_wmsinfosec.StatusName,receiptro.FIRMNUMBER ";
                // CHEKEYGENUSER concatenates firm number, document number formatted to six digit
                // positions, and rectid. NVL puts a space in place of each null part, so every
                // part keeps a position. Example: firm F01, document 42 and rectid DC give "F01
                // 000042DC", because Oracle's TO_CHAR with a number mask adds a leading sign
                // position.
                lcSqlcommand = lcSqlcommand + ", NVL(receiptro.FIRMNUMBER,' ') ||NVL(TO_CHAR(receiptro.documentno,'000000'),' ')||NVL(receiptro.rectid,' ')  AS CHEKEYGENUSER ";
                lcSqlcommand = lcSqlcommand + ",(CASE WHEN receiptro.approvalsrno1=TO_DATE('1800-01-01 00:00:00','YYYY-MM-DD HH24:MI:SS') THEN TO_CHAR(receiptro.entrytime,'HH24:MI:SS')  ";
                lcSqlcommand = lcSqlcommand + "ELSE TO_CHAR(receiptro.appotime,'HH24:MI:SS') END) AS appotime2 ";
                // WONDERRECEIPT follows the same NVL pattern over firm number and three instalment
                // fields.
                lcSqlcommand = lcSqlcommand + ", NVL(receiptro.FIRMNUMBER,' ') ||NVL(receiptro.INSTALLNO,' ')||NVL(TO_CHAR(receiptro.INSTALLDT,'00000'),' ')||NVL(TO_CHAR(receiptro.INSTALSRNO,'00000'),' ') AS WONDERRECEIPT ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.rct_frm_cashbank AS sortingcash ";
                // chekeyitem uses the same three parts as CHEKEYGENUSER but without padding or
                // NVL. So 'F01', 42 and 'DC' give "F0142DC", and a null part simply drops out.
                lcSqlcommand = lcSqlcommand + ",(receiptro.firmnumber || to_char(receiptro.documentno) || receiptro.rectid) as chekeyitem ";
                // KINDATTN comes from the inner query's empty literal kindattn, so it is NULL here
                // and reaches the row loop as DBNull.
                lcSqlcommand = lcSqlcommand + ",KINDATTN ";
                lcSqlcommand = lcSqlcommand + "from(";
                // The inner query, aliased receiptro, takes the receipt header from receiptpr and
                // the detail from receiptfl for the login firm only. The outer query rejoins
                // receiptfl, looks up the master tables and applies every other filter. Any column
                // that the outer SELECT or WHERE reads from receiptro, such as branchcode,
                // rgncode, flcstatus or finyear, must be exposed in this list.
                lcSqlcommand = lcSqlcommand + "SELECT receiptpr.FIRMNUMBER,receiptpr.AGRMNTNO ||Trim(' ') AS AGRMNTNO,receiptpr.installmenttype AS installmenttype,receiptpr.CUSTCODE,receiptpr.guaranteername ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.ITEMCODE,receiptpr.itemsrno,receiptpr.FINAMT,receiptpr.THEKEAMOUNT,receiptpr.rectid,receiptpr.DOCUMENTNO,receiptpr.refsrno,receiptpr.refdate,receiptpr.channo,receiptpr.thekedate ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.receiptmode,receiptpr.BANKCD,receiptpr.BNKBRCD,receiptpr.receiptbrcd,receiptpr. approdate,receiptpr.chqdate,receiptpr.appotime,receiptpr.approcd,receiptpr.adjustamt,receiptpr. chqamt ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.bounceamt,receiptpr.adjstslno,receiptpr.docamt,receiptpr.REFXACT,receiptpr.adjadvamt,receiptfl.exchgcode,receiptfl.SRSSTATUS,receiptfl.ACCESSORIES,receiptfl.CAPTION,receiptfl.CUSTAGE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.INFOSECREC,receiptfl.CSTID,receiptfl.EMPCD,receiptfl.LTFORM,receiptfl.LTFMAMT,receiptfl.LTFMBY,receiptfl.LTFMLSDT,receiptpr.STATUS,receiptfl.CSCANCEL,receiptfl.CANCELRCDT,receiptfl.CANCELREFF ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.PDTGRPCODE,receiptpr.SETTLESTATUS,receiptpr.SETLDATE,receiptpr.SETLAMOUNT,receiptpr.SETLUSER,receiptpr.SCERTIFNO,receiptfl.DCFILENO,receiptfl.INSTALLNO,receiptfl.INSTALLDT,receiptfl.INSTALSRNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.TAXTHEKEAMTBF,receiptfl.EXEMPTED_SERVICE_TAX,receiptpr.adjnotes,receiptpr.prvdocun ,se_user.branchcode,receiptpr.entrycd,receiptpr.entrytime,receiptpr.approvalsrno1,receiptpr.appochno ";
                // thekedoctype is kept in two cases: the fixed date is present and approcd is
                // null, empty or one space, or the date differs and approcd is not null. All other
                // rows get NULL.
                lcSqlcommand = lcSqlcommand + ",(CASE WHEN receiptpr.approvalsrno1=TO_DATE('1800-01-01 00:00:00','YYYY-MM-DD HH24:MI:SS')  ";
                lcSqlcommand = lcSqlcommand + "AND(receiptpr.approcd IS NULL OR receiptpr.approcd='' OR receiptpr.approcd=' ') THEN receiptpr.thekedoctype ";
                lcSqlcommand = lcSqlcommand + "WHEN receiptpr.approvalsrno1<>TO_DATE('1800-01-01 00:00:00','YYYY-MM-DD HH24:MI:SS')  ";
                lcSqlcommand = lcSqlcommand + "AND receiptpr.approcd IS NOT NULL THEN receiptpr.thekedoctype ELSE NULL END) AS thekedoctype ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.tax_rcpt_from,receiptfl.TAXRCDIFF,receiptfl.TAXRCLIMIT,receiptfl.TAXDIFFSTATUS,receiptfl.TAXRCMAXLIMIT,receiptfl.dealercode,receiptpr.DEPBANK ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.ACCTCODE,receiptpr.variableamt,receiptpr.variablenotes,receiptfl.BYPRODUCT,receiptfl.BYAMOUNT,receiptfl.fmprchno,receiptfl.resiamt,receiptfl.instlamt,receiptfl.tollamt,receiptpr.cbacctname ";
                lcSqlcommand = lcSqlcommand + ",receiptpr. batchbr,receiptpr. trsptbr,receiptpr. segbbr,receiptpr. infosecbr,receiptpr.ckey1,receiptpr.ckey2,receiptpr.ckey3,receiptpr.ckey4,receiptpr.ckey5 ,receiptpr.ckestat,receiptpr.ostanding ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.taxdigcat,receiptfl.exempted_fuel_duty,receiptfl.fueldutydif,receiptfl.subslpaytype,receiptpr.rcptsbtype,receiptpr.sourcetype,receiptpr.sourcesrno,receiptfl.ckeyrcpt1,receiptfl.ckeyrcpt2 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.ckeyrcpt3,receiptfl.ckeyrcpt4,receiptfl.ckeyrcpt5,receiptfl.vchtype,receiptfl.vchcode,receiptpr.issuebrcd,'' As kindattn,receiptfl.rct_frm_cashbank ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.postingto,receiptfl.promo_rcpt,receiptpr.conversionratefxtolc,receiptpr.currency,receiptfl.rcptscheme,receiptfl.informationsecurityrec,receiptfl.shareovsmessage,receiptfl.new_cheque_generated ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.user_name,receiptfl.file_no,receiptpr.ovsctrytype,receiptpr.CNTRYCODE,receiptfl.ctrname,receiptfl.fiincreceiptoutstringck,receiptfl.AUTHRCDIFF,receiptfl.AUTHRCLIMIT,receiptfl.AUTHDIFFSTATUS,receiptfl.AUTHRCMAXLIMIT ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.taxper,receiptfl.tax_applicable,receiptpr.source_type ,receiptfl.error_journal ,receiptfl.firmcd ,receiptfl.cashbankfromebs ,receiptfl.registrationfee ,receiptfl.hypothecationfee,receiptfl.stampfee ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.registrationfeereceiptno ,receiptfl.hypothecationfeereceiptno ,receiptfl.stampfeereceiptno ,receiptfl.registrationfeereceiptno1 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.hypothecationfeereceiptno1 ,receiptfl.stampfeereceiptno1 ,receiptfl.registrationfeereceiptno2 ,receiptfl.hypothecationfeereceiptno2 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.stampfeereceiptno2 ,receiptfl.registrationfeereceiptamtext ,receiptfl.registrationfeetranforcolumnname ,receiptfl.registrationfeetranforcolumnvalue ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.product_recovery_dealercd ,receiptpr.product_recovery_fmprchno ,receiptpr.product_recovery_fmprchsrno ,se_user.slmcd ,se_user.cslmcd ,se_user.usercode,SE_USER.RELATIONSHIPCODE ";
                lcSqlcommand = lcSqlcommand + ",' ' AS COLORCODE ";
                lcSqlcommand = lcSqlcommand + ",'Y' AS FETCH ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.OVERDUECHARGES ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.PROCESSINGFEE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.ADMINISTRATIONFEE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.LEGALFEE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.PENALINTEREST ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.PROCESSINGREBATE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.PENALINTERESTREFERENCE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.FMSERVICETYPE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.FINREASONTYPE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.FINREASONCODE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.REASONTYPEID ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.DELVINDIC ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.BATCHNO ";

                lcSqlcommand = lcSqlcommand + ",receiptfl.VEHREGNNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.CHASSISNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.ENGINENO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.OWNERNAME ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.TAXVALUE ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.RTOPINTIMATIONNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.RTOORDERNUMBER ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.RTODCFILENO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.dcqty ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.auqty ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.monumber ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.MOSRNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.invoiceno ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.INVOICESRNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.bpsrno ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.BPCHNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.bpconverno ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.instaltype ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.repaymentamt ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.cashdiscount ";

                lcSqlcommand = lcSqlcommand + ",receiptfl.additionalservicecharges ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.excessfinanceamt ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.excessrefundableamt";
                lcSqlcommand = lcSqlcommand + ",receiptfl.liquidationcharges";
                lcSqlcommand = lcSqlcommand + ",receiptfl.VRCRCPTNO ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.VRCRCPTNO1 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.VRCRCPTNO2 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.VRCRCPTNO3 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.vesselorginalreceiptno ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.portname ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.vesselname ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.catcode ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.gwdtdt ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.gwmt ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.gwdt,receiptfl.premiumprocessingfee ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.thirdparytypeid ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.ticketno ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.allow_partial_payment ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.partial_payment_ho_to ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.partial_payment_bq_bud_vals_to ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.inscovernotenum1 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.inscovernotenum2 ";
                lcSqlcommand = lcSqlcommand + ",'' AS set_off";
                lcSqlcommand = lcSqlcommand + ",receiptpr.approcd as signord ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.jobtranid ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.reprintrefno as reprintrefno ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.foricici ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.servicereceiptreference ";

                lcSqlcommand = lcSqlcommand + ",receiptfl.additionalservicecharges1,receiptfl.actdebitamttobank,receiptpr.ALLOWTOCASH,receiptpr.ALLWTOCSFXCHG ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.additionalfld1,receiptpr.additionalfld2,receiptpr.additionalfld3,receiptpr.additionalfld4,receiptpr.additionalfld5 ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.surcharge_sale_tax,receiptfl.surcharge_service_tax,receiptfl.libwhtsurtaxfmamt,receiptfl.libwhtsurtaxdstamt,receiptfl.libwhtsurtaxistamt,receiptfl.libwhtsurtaxdstper,receiptfl.excessamtpaid,receiptfl.exceesseldate,receiptfl.exceessdocamt,receiptfl.bp_creation_method,receiptfl.checkingaccount,receiptfl.linksrno,receiptfl.linkinstallno ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.dcewrhno,receiptfl.dcewrhsrno,receiptfl.ewrcode,receiptfl.wrhshortagecost,receiptfl.ewrhreeRCPT,receiptfl.ddfirmnumber,receiptfl.ddfirmname";
                lcSqlcommand = lcSqlcommand + ",receiptpr.ALLOW_EXPENSES_TO_INCURR,receiptpr.EXCEPTIONICICIOWN,receiptpr.FIRST_CHEQUE_REMARKS ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.repaymentschdrecpt,receiptfl.NEWICICIAGREEMENT,receiptfl.docintailexcess ";
                lcSqlcommand = lcSqlcommand + ",receiptfl.vehregnnoendval,receiptfl.chassisnoendval,receiptfl.ENGINENOendval,receiptfl.OWNERNAMEendval,receiptfl.RTOPINTIMATIONNOendval ";
                lcSqlcommand = lcSqlcommand + ",receiptpr.bankstdocdt,receiptpr.depbankbr,receiptpr.finyear,receiptpr.flcstatus,sec_regiontable.rgncode ";
                lcSqlcommand = lcSqlcommand + "from receiptpr ";
                // Each receipt row is matched to receiptfl by rectid, receipt branch and document
                // number; receiptfl.derived is linked by the same three-part key.
                lcSqlcommand = lcSqlcommand + "left outer join receiptfl on receiptpr.rectid = receiptfl.rectid and receiptpr.receiptbrcd = receiptfl.receiptbrcd and receiptpr.documentno = receiptfl.documentno ";
                lcSqlcommand = lcSqlcommand + "left outer join receiptfl.derived on receiptfl.rectid = receiptfl.derived.rectid and receiptfl.receiptbrcd = receiptfl.derived.receiptbrcd and receiptfl.documentno = receiptfl.derived.documentno ";
                lcSqlcommand = lcSqlcommand + "left outer join agrmnttable on receiptpr.agrmntno=agrmnttable.agrmntno  ";
                lcSqlcommand = lcSqlcommand + "LEFT OUTER JOIN SEC_BRANCHMAST ON RECEIPTPR.RECEIPTBRCD=SEC_BRANCHMAST.BRANCHCODE ";
                lcSqlcommand = lcSqlcommand + "left outer join sec_regiontable on sec_branchmast.rgncode= sec_regiontable.rgncode  ";
                // The login user id is escaped with EscapeSqlliteral before being placed inside
                // the join text.
                lcSqlcommand = lcSqlcommand + "left outer join se_security sec_user on sec_user.x_user_id='" + EscapeSqlliteral(loLdcommon.gcUserid) + "' ";
                // This inner se_user join on the approver code supplies branchcode, slmcd, cslmcd,
                // usercode and RELATIONSHIPCODE to receiptro.
                lcSqlcommand = lcSqlcommand + "left outer join se_user on(receiptpr.approcd=se_user.usercode) ";
                // The firm restriction is applied here inside receiptro and again in the outer
                // WHERE clause.
                lcSqlcommand = lcSqlcommand + "WHERE receiptpr.FIRMNUMBER='" + EscapeSqlliteral(loLdcommon.gcFirmnumber) + "' ";
                lcSqlcommand = lcSqlcommand + ") receiptro ";
                lcSqlcommand = lcSqlcommand + "left outer join receiptfl on receiptro.rectid = receiptfl.rectid and receiptro.receiptbrcd = receiptfl.receiptbrcd and receiptro.documentno = receiptfl.documentno ";
                lcSqlcommand = lcSqlcommand + "left outer join receiptfl.derived on receiptfl.rectid = receiptfl.derived.rectid and receiptfl.receiptbrcd = receiptfl.derived.receiptbrcd and receiptfl.documentno = receiptfl.derived.documentno ";
                lcSqlcommand = lcSqlcommand + "left outer join sec_bankmast on receiptro.bankcd=sec_bankmast.bankcode ";
                lcSqlcommand = lcSqlcommand + "left outer join sec_bnkbranchmast on (receiptro.bankcd=sec_bnkbranchmast.bankcode and receiptro.bnkbrcd=sec_bnkbranchmast.bnkbrcode) ";
                // A second alias of sec_bnkbranchmast looks up the deposit bank branch separately
                // from the issuing bank branch joined above.
                lcSqlcommand = lcSqlcommand + "left outer join sec_bnkbranchmast secbankbranch on (receiptro.depbank=secbankbranch.bankcode and receiptro.depbankbr=secbankbranch.bnkbrcode)  ";
                lcSqlcommand = lcSqlcommand + "left outer join sec_partytable  on receiptro.custcode=sec_partytable.ptnum ";
                // The outer se_user join, also on the approver code, is the one that the level and
                // zone filter fragments refer to.
                lcSqlcommand = lcSqlcommand + "left outer join se_user on(receiptro.approcd=se_user.usercode) ";
                lcSqlcommand = lcSqlcommand + "left outer join se_pgrp on receiptro.firmnumber = se_pgrp.firmcd and receiptro.pdtgrpcode = se_pgrp.pdtgrpcd ";
                lcSqlcommand = lcSqlcommand + "left outer join se_security on(receiptfl.approcd=se_security.x_user_id) ";
                // The information-security branch falls back to the receipt branch when infosecbr
                // is null or a single space.
                lcSqlcommand = lcSqlcommand + "left outer join se_wmsinfosec on ((case when receiptro.infosecbr is null or receiptro.infosecbr=' ' then receiptro.receiptbrcd else receiptro.infosecbr end) =se_wmsinfosec.brcd) ";
                lcSqlcommand = lcSqlcommand + "WHERE receiptro.FIRMNUMBER='" + EscapeSqlliteral(loLdcommon.gcFirmnumber) + "' " + lcDatefilter;
                // The fragments are concatenated directly in this order, and an empty fragment
                // contributes nothing to the WHERE clause.
                lcSqlcommand = lcSqlcommand + " " + lcProductfilte + lcLevelfilter + lcQuerymultiZone + lcQuerymultiRegion;
                // The financial year comes from session state and is appended as a bare number.
                lcSqlcommand = lcSqlcommand + "AND receiptro.finyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
                lcSqlcommand = lcSqlcommand + "AND se_pgrp." + lcProductgroupcode + " IS NOT NULL ";
                lcSqlcommand = lcSqlcommand + "AND se_security." + lcSecurityid + " IS NOT NULL " + lcExchanefilter;
                // The adapter is stored on loLdcommon so the finally block can dispose it. Fill
                // runs the query on the connection that is already open.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                int lnRow = 0;
                while (lnRow <= loDatatable.Rows.Count - 1)
                {
                    string lcCustomercode = string.Empty;
                    string lcCustomername = string.Empty;
                    string lcAddress = string.Empty;
                    string lcKindattn = string.Empty;
                    // ckestat is converted with Convert.ToInt32, so a DBNull value there throws,
                    // which sends the call to the catch block and returns null. Rows with 1 have
                    // the four customer columns passed through EncryptDecrypt with the data
                    // session id; other rows keep their fetched text.
                    if (Convert.ToInt32(loDatatable.Rows[lnRow]["ckestat"]) == 1)
                    {
                        lcCustomercode = EncryptDecrypt(loDatatable.Rows[lnRow]["custcode"].ToString(), tnDatasessionid,loLdcommon);
                        lcCustomername = EncryptDecrypt(loDatatable.Rows[lnRow]["ptname"].ToString(), tnDatasessionid, loLdcommon);
                        lcAddress = EncryptDecrypt(loDatatable.Rows[lnRow]["address"].ToString(), tnDatasessionid, loLdcommon);
                        lcKindattn = EncryptDecrypt(loDatatable.Rows[lnRow]["KINDATTN"].ToString(), tnDatasessionid, loLdcommon);
                    }
                    else
                    {
                        lcCustomercode = Convert.ToString(loDatatable.Rows[lnRow]["custcode"]);
                        lcCustomername = Convert.ToString(loDatatable.Rows[lnRow]["ptname"]);
                        lcAddress = Convert.ToString(loDatatable.Rows[lnRow]["address"]);
                        lcKindattn = Convert.ToString(loDatatable.Rows[lnRow]["KINDATTN"]);
                    }
                    // The trimmed values are written back into the same row, so the returned table
                    // holds the converted text in place of the fetched values.
                    loDatatable.Rows[lnRow]["custcode"] = lcCustomercode.Trim();
                    loDatatable.Rows[lnRow]["ptname"] = lcCustomername.Trim();
                    loDatatable.Rows[lnRow]["address"] = lcAddress.Trim();
                    loDatatable.Rows[lnRow]["KINDATTN"] = lcKindattn.Trim();
                    lnRow++;
                }
                // The connection is closed here, before the finally block disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                lcSqlcommand = null;
                // On success gcErrormessage carries a row count, so callers must read it as a
                // status text and not only as an error.
                loLdcommon.gcErrormessage = "Rows Retrivied too:" + loDatatable.Rows.Count.ToString();
                return loDatatable;
            }
            catch (Exception ex)
            {
                int lnLinenumber = 0;
                // lnLinenumber stays 0 unless the stack trace matches this pattern.
                if (Regex.IsMatch(ex.StackTrace, @"at Melvatra\..+\.getCashbankcheckermaker"))
                {
                    lnLinenumber = Regex.Match(ex.StackTrace, @"at Melvatra\..+\.getCashbankcheckermaker").Index > 0 ? Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf("Melvatra\\..+\\getCashbankcheckermaker", 0) + 6)) : 0;
                }
                // The message combines the exception text with this method's name from reflection.
                loLdcommon.gcErrormessage = "Error: " + ex.Message + Environment.NewLine + "Line Number: " + MethodBase.GetCurrentMethod().Name + " " + lnLinenumber.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                // The log entry holds the stack trace, the message, the firm, the user id with the
                // login IP appended directly, and whatever SQL text had been built when the
                // failure happened.
                loLdcommon.WriteToErrorLog("cashandjournal.cashjournal.cs", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlcommand);
                return null;
            }
            finally
            {
                // Runs on every exit, including the early returns, and leaves both moDataadapter
                // and gcConn null, so the caller must supply a new connection object before the
                // next call.
                if (loLdcommon.moDataadapter != null) { loLdcommon.moDataadapter.Dispose(); } loLdcommon.moDataadapter = null;
                if (loLdcommon.gcConn != null) { loLdcommon.gcConn.Dispose(); } loLdcommon.gcConn = null;
            }
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside '...' in SQL text; for example A'B
        /// becomes A''B. Null comes back as null, which string concatenation treats as empty,
        /// giving the literal ''.
        /// </summary>
        private static string EscapeSqlliteral(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into quoted, comma-separated literals for an IN list. Each
        /// item is trimmed, and an item already wrapped in single quotes has them removed and its
        /// doubled quotes undone before re-escaping, so it is not quoted twice. Example: "A, 'B',
        /// C'D" gives "'A','B','C''D'". An empty string yields "''", and tcList must not be null.
        /// </summary>
        private static string ToSqlliteralList(string tcList)
        {
            return string.Join(",", tcList.Split(',').Select(lcItem =>
            {
                string lcValue = lcItem.Trim();
                // The length test of at least 2 keeps a lone "'" from being stripped. Such an item
                // is escaped as an ordinary value instead, giving "''''".
                if (lcValue.Length >= 2 && lcValue.StartsWith("'") && lcValue.EndsWith("'"))
                    lcValue = lcValue.Substring(1, lcValue.Length - 2).Replace("''", "'");
                return "'" + EscapeSqlliteral(lcValue) + "'";
            }));
        }
    }
}
