/*
 * Fetches voucher lines from MAINSTRING joined to AMASTER for one firm and financial year, shaped
 * by tnAngleselection (1 to 4), and returns them as a DataTable after cleaning four columns in
 * each row. The flow first checks that the process is 64-bit and that the shared connection in
 * loLdcommon is open. It then builds SQL fragments for branch access, the date range and the
 * voucher range, and splices them with caller-supplied fragments into one of three statement
 * shapes. Failures set loLdcommon.gcErrormessage, are written to the error log and return null
 * instead of throwing. On every exit the adapter and connection held in loLdcommon are disposed
 * and set to null, so the caller must supply a new open connection before the next call.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {

        /// <summary>
        /// Returns the filled table, or null on any failure. tcMainstring, tcSubstring and
        /// tcClientfilter are pasted into the WHERE clause as raw SQL, so callers must pass
        /// fragments that start with their own AND. tcBackend and tcEndvoucherno's partner flag
        /// tnEntirevoucher work as follows: tcBackend is not read here, and tnEntirevoucher set to
        /// 0 turns on the voucher-number range.
        /// </summary>
        public System.Data.DataTable getVoucherdetails(int tnAngleselection, string tcMainstring, string tcSubstring, string tcBackend, DateTime tdStartdate, DateTime tdEnddate, int tnDatasessionid, Ldcommon.ldclasslibrary loLdcommon, int tnEntirevoucher, string tcStartvoucherno, string tcEndvoucherno, string tcClientfilter, string tcStartclientcode, string tcEndclientcode, string tcStartclientname, string tcEndclientname)
        {
            string lcSqlcommand = string.Empty;
            string lcSubhostring;
            System.Data.DataTable loData;
            string lcVoucherfilter;
            string lcDaterangefilter;
            try
            {
                // A 32-bit process on a 64-bit OS is rejected before any query runs. A 32-bit OS
                // passes this check.
                if (System.Environment.Is64BitOperatingSystem == true)
                {
                    if (System.Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "To Generate Accounting Records please use '64-Bit version of InitAccount Login'.";

                        // The connection is closed here, but the finally block still disposes it
                        // and clears gcConn on this early return.
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // This check needs gcConn to be non-null. It runs before anything touches the
                // database, so a closed connection returns null with only the message set.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Seems to be that connection is not open or it got closed in between.Please start the software again.";
                    return null;
                }

                // Stays empty unless the branch rules below apply, so most branch ids add no
                // branch restriction at all.
                lcSubhostring = string.Empty;
                // Only ids starting with "M" other than "M00000" are restricted. An empty
                // gcBranchid makes Substring throw, which ends in the catch and returns null.
                if (loLdcommon.gcBranchid.Substring(0, 1) == ("M"))
                {
                    if (loLdcommon.gcBranchid != "M00000")
                    {
                        // gnSubho 1 restricts to a list of sub-branches. Any other value restricts
                        // to the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnSubho;
                            lnSubho = 0;
                            // Both operands of the non-short-circuit OR are evaluated. Up to 75
                            // sub-branches, or an individual login, gives an explicit OR list. A
                            // longer list uses the FIRMACCESS subquery instead, which keeps the
                            // statement short.
                            if (loLdcommon.gaSubbranchho.Length <= 75 | loLdcommon.gnIndividuallogin == 1)
                            {
                                // The list is expected to end with a blank entry, and ")" is
                                // appended only when the loop reaches it. For example,
                                // {"B1","B2",""} gives " AND
                                // (TRIM(TO_CHAR(MAINSTRING.BRANCHCODE))='B1' OR
                                // TRIM(TO_CHAR(MAINSTRING.BRANCHCODE))='B2')".
                                lcSubhostring = " AND (";
                                for (lnSubho = 0; lnSubho <= loLdcommon.gaSubbranchho.Length - 1; lnSubho++)
                                {
                                    // Selections 1, 2 and 4 qualify the column with MAINSTRING.
                                    // Selection 3 uses the bare column name, and the same split
                                    // recurs in every fragment below.
                                    if (tnAngleselection == 1 | tnAngleselection == 2 | tnAngleselection == 4)
                                    {
                                        lcSubhostring = lcSubhostring + "TRIM(TO_CHAR(MAINSTRING.BRANCHCODE))='" + loLdcommon.gaSubbranchho[lnSubho] + "'";
                                    }
                                    else
                                    {
                                        lcSubhostring = lcSubhostring + "TRIM(TO_CHAR(BRANCHCODE))='" + loLdcommon.gaSubbranchho[lnSubho] + "'";
                                    }
                                    // The look-ahead decides the separator: a non-blank next entry
                                    // adds " OR ", while a blank one closes the group and stops
                                    // the loop.
                                    if (lnSubho + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnSubho + 1].Trim() != string.Empty)
                                        {
                                            lcSubhostring = lcSubhostring + " OR ";
                                        }
                                        else
                                        {
                                            lcSubhostring = lcSubhostring + ")";
                                            break;
                                        }
                                    }
                                }
                                // Any one of these flags adds a second AND group over
                                // gaSubbranchcode. That array uses the same blank-entry terminator
                                // rule as the sub-branch list.
                                if (loLdcommon.gnFamilyfilter == 1 | loLdcommon.gnSubFamilyfilter == 1 | loLdcommon.gnDealerfilter == 1 | loLdcommon.gnTeamleaderfilter == 1 | loLdcommon.gnIntroducerfilter == 1 | loLdcommon.gnRelationshipfilter == 1 | loLdcommon.gnCurDealerfilter == 1 | loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    lnSubho = 0;
                                    lcSubhostring = lcSubhostring + " AND (";
                                    for (lnSubho = 0; lnSubho <= loLdcommon.gaSubbranchcode.Length - 1; lnSubho++)
                                    {
                                        // Only one column is tested per entry, chosen by the first
                                        // set flag in this order: family, sub-family, dealer,
                                        // current dealer, cross dealer, team leader, introducer.
                                        // NVL turns a NULL code into '<::>' so it can be compared
                                        // like any other value.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.FAMILYCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.SUBFAMILYCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.DEALERCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.CURRENTDEALERCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer case matches an entry against
                                            // either the dealer or the cross-dealer column. With
                                            // "D1" it adds "DEALERCODE='D1' OR
                                            // CROSSDEALERCODE='D1'".
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.DEALERCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "' OR NVL(MAINSTRING.CROSSDEALERCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.TEAMLEADERCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.INTRODUCERCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        else
                                        {
                                            // This branch is reached when only
                                            // gnRelationshipfilter is set among the flags, and it
                                            // filters on DEALERCODE.
                                            lcSubhostring = lcSubhostring + " NVL(MAINSTRING.DEALERCODE,'<::>')='" + loLdcommon.gaSubbranchcode[lnSubho] + "'";
                                        }
                                        // Same look-ahead as above: a blank next code closes the
                                        // parenthesis and ends the loop.
                                        if (lnSubho + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnSubho + 1].Trim() != string.Empty)
                                            {
                                                lcSubhostring = lcSubhostring + " OR ";
                                            }
                                            else
                                            {
                                                lcSubhostring = lcSubhostring + ")";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Restricts rows to branch and login pairs that FIRMACCESS grants
                                // to this user in this firm. Each pair is built as
                                // "BRANCHCODE-LOGINID" on both sides so that a single IN test is
                                // enough.
                                if (tnAngleselection == 1 | tnAngleselection == 2 | tnAngleselection == 4)
                                {
                                    lcSubhostring = "AND TRIM(TO_CHAR(MAINSTRING.BRANCHCODE))||'-'||TRIM(TO_CHAR(MAINSTRING.LOGINID)) IN";
                                    lcSubhostring = lcSubhostring + "(SELECT DISTINCT TRIM(TO_CHAR(E.BRANCHCODE))||'-'||TRIM(TO_CHAR(E.LOGINID)) FROM FIRMACCESS E WHERE E.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "' AND " + "E.USERID='" + loLdcommon.gcUserid + "'";
                                    lcSubhostring = lcSubhostring + ")";
                                }
                                else
                                {
                                    // For selection 3 only the branch column is left unqualified,
                                    // while LOGINID is still qualified with MAINSTRING.
                                    lcSubhostring = "AND TRIM(TO_CHAR(BRANCHCODE))||'-'||TRIM(TO_CHAR(MAINSTRING.LOGINID)) IN";
                                    lcSubhostring = lcSubhostring + "(SELECT DISTINCT TRIM(TO_CHAR(E.BRANCHCODE))||'-'||TRIM(TO_CHAR(E.LOGINID)) FROM FIRMACCESS E WHERE E.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "' AND " + "E.USERID='" + loLdcommon.gcUserid + "'";
                                    lcSubhostring = lcSubhostring + ")";
                                }
                            }
                        }
                        else
                        {
                            // Without sub-branch mode, rows are limited to the logged-in branch
                            // code.
                            if (tnAngleselection == 1 | tnAngleselection == 2 | tnAngleselection == 4)
                            {
                                lcSubhostring = "AND MAINSTRING.BRANCHCODE='" + loLdcommon.gcBranchcode + "'";
                            }
                            else
                            {
                                lcSubhostring = "AND BRANCHCODE='" + loLdcommon.gcBranchcode + "'";
                            }
                        }
                    }
                }



                // Filled by the adapter below.
                loData = new System.Data.DataTable();
                lcDaterangefilter = string.Empty;
                // Dates are sent as day-level text, so any time of day on tdStartdate and
                // tdEnddate is dropped. BETWEEN is inclusive. The format mask allows the missing
                // time, which defaults to midnight, so rows stamped after 00:00 on the end date
                // fall outside the range.
                if (tnAngleselection == 1 | tnAngleselection == 2 | tnAngleselection == 4)
                {
                    // The "MMM" month abbreviation comes from the current culture and must be one
                    // Oracle's TO_DATE accepts in this session.
                    lcDaterangefilter = " AND mainstring.VDATE BETWEEN TO_DATE('" + tdStartdate.ToString("dd-MMM-yyyy") + "','DD-MON-YYYY HH24:MI:SS') ";
                    lcDaterangefilter = lcDaterangefilter + " AND TO_DATE('" + tdEnddate.ToString("dd-MMM-yyyy") + "','DD-MON-YYYY HH24:MI:SS') ";
                }
                else
                {
                    lcDaterangefilter = " AND VDATE BETWEEN TO_DATE('" + tdStartdate.ToString("dd-MMM-yyyy") + "','DD-MON-YYYY HH24:MI:SS') ";
                    lcDaterangefilter = lcDaterangefilter + " AND TO_DATE('" + tdEnddate.ToString("dd-MMM-yyyy") + "','DD-MON-YYYY HH24:MI:SS') ";
                }

                lcVoucherfilter = string.Empty;
                // tnEntirevoucher 0 applies the range. Any other value leaves lcVoucherfilter
                // empty and fetches every voucher in the date range.
                if (tnEntirevoucher == 0)
                {
                    if (tnAngleselection == 1 | tnAngleselection == 2 | tnAngleselection == 4)
                    {
                        // The range is a string comparison on "VOUCHERNO-VOUCHERUNIQUEID", so it
                        // is lexical: "10-5" sorts before "9-3". Both bounds must be passed in the
                        // same "number-uniqueid" form.
                        lcVoucherfilter = " AND TRIM(TO_CHAR(MAINSTRING.VOUCHERNO))||'-'||TRIM(TO_CHAR(MAINSTRING.VOUCHERUNIQUEID)) BETWEEN '" + getEscapedvalue(tcStartvoucherno) + "' AND '" + getEscapedvalue(tcEndvoucherno) + "'";
                    }
                    else
                    {
                        lcVoucherfilter = " AND TRIM(TO_CHAR(VOUCHERNO))||'-'||TRIM(TO_CHAR(VOUCHERUNIQUEID)) BETWEEN '" + getEscapedvalue(tcStartvoucherno) + "' AND '" + getEscapedvalue(tcEndvoucherno) + "'";
                    }
                }

                // Any value other than 1 to 4 matches no case and leaves lcSqlcommand empty, and
                // that empty text is what goes to the adapter.
                switch (tnAngleselection)
                {

                    case 1:
                    case 2:

                        // Selection 1 picks VTYPE 'C' and selection 2 picks VTYPE 'J'.
                        string lcstrin = tnAngleselection == 1 ? ("C") : ("J");

                        lcSqlcommand = "SELECT	MAINSTRING.VDATE, MAINSTRING.ACODE,MAINSTRING.AMOUNT, AMASTER.ANAME,";
                        lcSqlcommand = lcSqlcommand + " MAINSTRING.VOUCHERNO,MAINSTRING.NARRATION,MAINSTRING.BCODE,MAINSTRING.ORDERNO,MAINSTRING.BRANCHCODE,";
                        lcSqlcommand = lcSqlcommand + " MAINSTRING.ACCOUNTTYPE,MAINSTRING.PARTICULARS,MAINSTRING.BILLNO,MAINSTRING.NARRATION,MAINSTRING.CHEQUENO ";
                        lcSqlcommand = lcSqlcommand + " ,MAINSTRING.CHEQUEDATE,MAINSTRING.PAYMENTTYPE,MAINSTRING.FAMILYCODE,MAINSTRING.DEALERCODE,MAINSTRING.ORIGINALVOUCHERNO ";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.RECONSTATUS,MAINSTRING.AGAINSTVOUCHERNO,MAINSTRING.AGAINSTAMOUNT,MAINSTRING.SUBBROKERCODE,MAINSTRING.SUBFAMILYCODE ";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.CROSSDEALERCODE,MAINSTRING.KOTNO,MAINSTRING.VSTATUS,MAINSTRING.VOUCHERTYPE";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.PARTYACODE,MAINSTRING.PARTYBCODE,MAINSTRING.LEGACYBILLNO,MAINSTRING.LEGACYSERIES,MAINSTRING.ACCESSIND";
                        // With access control on, LOGINID, VOUCHERUNIQUEID and the user id as a
                        // literal, unnamed column are appended. This shifts the positions of the
                        // columns that follow.
                        if (loLdcommon.gnAccessControl == 1)
                        {
                            lcSqlcommand = lcSqlcommand + ", MAINSTRING.LOGINID,MAINSTRING.VOUCHERUNIQUEID  ";
                            lcSqlcommand = lcSqlcommand + ", '" + loLdcommon.gcUserid + "'";
                        }
                        lcSqlcommand = lcSqlcommand + " FROM MAINSTRING,AMASTER WHERE MAINSTRING.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "'";
                        // The old-style comma join plus ACODE equality below acts as an inner
                        // join, so lines whose ACODE has no AMASTER row are dropped.
                        lcSqlcommand = lcSqlcommand + lcDaterangefilter + " AND MAINSTRING.VTYPE='" + lcstrin + "'";
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.FINANCIALYEAR=" + loLdcommon.gnFinancialyear.ToString() + " ";
                        // This repeats the VTYPE test on its first character. It is redundant with
                        // the exact match above but narrows nothing further.
                        lcSqlcommand = lcSqlcommand + " AND SUBSTR(MAINSTRING.VTYPE,1,1)='" + lcstrin + "'";
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.ACODE=AMASTER.ACODE";
                        // Caller fragments are appended with no separator of their own, so each
                        // one must begin with " AND ". tcSubstring is not used in cases 1, 2 and
                        // 4.
                        lcSqlcommand = lcSqlcommand + " " + tcMainstring + lcVoucherfilter + lcSubhostring;
                        if (!string.IsNullOrEmpty(tcClientfilter))
                        {
                            // Each "$$$$" marker becomes " AND ", and a ")" is appended. The
                            // caller's filter must therefore open one parenthesis that this
                            // closes, for example "(A=1$$$$B=2" becomes " AND (A=1 AND B=2)".
                            lcSqlcommand = lcSqlcommand + " AND " + tcClientfilter.Replace("$$$$", " AND ") + ")";
                        }
                        // The client-code range applies only when both bounds are non-empty. A
                        // single bound is ignored, not treated as open-ended.
                        if (!string.IsNullOrEmpty(tcStartclientcode))
                        {
                            if (!string.IsNullOrEmpty(tcEndclientcode))
                            {
                                lcSqlcommand = lcSqlcommand + " AND MAINSTRING.ACODE BETWEEN '" + getEscapedvalue(tcStartclientcode) + "' AND '" + getEscapedvalue(tcEndclientcode) + "'";
                            }
                        }
                        if (!string.IsNullOrEmpty(tcStartclientname))
                        {
                            if (!string.IsNullOrEmpty(tcEndclientname))
                            {
                                // ANAME is not qualified. Name bounds are quote-escaped and
                                // compared as strings.
                                lcSqlcommand = lcSqlcommand + " AND ANAME BETWEEN '" + getEscapedvalue(tcStartclientname) + "' AND '" + getEscapedvalue(tcEndclientname) + "'";
                            }
                        }
                        // Status 9 rows are always excluded, and results are ordered by voucher
                        // date.
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.VSTATUS<>9 ";
                        lcSqlcommand = lcSqlcommand + "ORDER BY VDATE";
                        break;

                    // Selection 3 covers VTYPE 'CR' and 'BR' and also applies tcSubstring. Its
                    // statement has no ORDER BY.
                    case 3:
                        lcSqlcommand = "";
                        lcSqlcommand = lcSqlcommand + "SELECT MAINSTRING.VDATE, MAINSTRING.ACODE,MAINSTRING.AMOUNT, AMASTER.ANAME,";
                        lcSqlcommand = lcSqlcommand + "MAINSTRING.VOUCHERNO,MAINSTRING.NARRATION,MAINSTRING.BCODE,MAINSTRING.ORDERNO,";
                        lcSqlcommand = lcSqlcommand + "MAINSTRING.ACCOUNTTYPE,MAINSTRING.PARTICULARS,MAINSTRING.BILLNO,MAINSTRING.NARRATION,MAINSTRING.CHEQUENO ";
                        lcSqlcommand = lcSqlcommand + ",MAINSTRING.CHEQUEDATE,MAINSTRING.PAYMENTTYPE,MAINSTRING.FAMILYCODE,MAINSTRING.DEALERCODE,MAINSTRING.ORIGINALVOUCHERNO ";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.RECONSTATUS,MAINSTRING.AGAINSTVOUCHERNO,MAINSTRING.AGAINSTAMOUNT,MAINSTRING.SUBBROKERCODE,MAINSTRING.SUBFAMILYCODE ";
                        // CREDIT and DEBIT split AMOUNT by ACCOUNTTYPE. For example, a 'Cr' line
                        // of 500 gives CREDIT 500 and DEBIT 0, and any other account type gives 0
                        // in both.
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.CROSSDEALERCODE,MAINSTRING.KOTNO,MAINSTRING.VSTATUS,MAINSTRING.VOUCHERTYPE,CASE WHEN ACCOUNTTYPE='Cr' THEN MAINSTRING.AMOUNT ELSE 0 END AS CREDIT,CASE WHEN ACCOUNTTYPE='Dr' THEN MAINSTRING.AMOUNT ELSE 0 END AS DEBIT";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.PARTYACODE,MAINSTRING.PARTYBCODE,MAINSTRING.LEGACYBILLNO,MAINSTRING.LEGACYSERIES,MAINSTRING.BRANCHCODE,MAINSTRING.RELATIONSHIP,MAINSTRING.ACCESSIND";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.INTRODUCERCODE,MAINSTRING.TEAMLEADERCODE,MAINSTRING.CURRENTDEALERCODE,MAINSTRING.CROSSDEALERCODE,MAINSTRING.CHAIN,MAINSTRING.POSTED,MAINSTRING.POSTEDON,MAINSTRING.POSTEDBY";
                        if (loLdcommon.gnAccessControl == 1)
                        {
                            lcSqlcommand = lcSqlcommand + ", MAINSTRING.LOGINID,MAINSTRING.VOUCHERUNIQUEID  ";
                            lcSqlcommand = lcSqlcommand + ", '" + loLdcommon.gcUserid + "'";
                        }
                        // Here the date filter uses the unqualified VDATE, from the else branch
                        // built earlier.
                        lcSqlcommand = lcSqlcommand + "  FROM MAINSTRING,AMASTER  WHERE MAINSTRING.ACODE=AMASTER.ACODE " + lcDaterangefilter;
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "'";
                        // Fragment order differs from cases 1, 2 and 4: tcMainstring, tcSubstring,
                        // then branch access, then the voucher range.
                        lcSqlcommand = lcSqlcommand + tcMainstring + tcSubstring + lcSubhostring + lcVoucherfilter;
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.FINANCIALYEAR=" + loLdcommon.gnFinancialyear.ToString() + " ";
                        if (!string.IsNullOrEmpty(tcClientfilter))
                        {
                            lcSqlcommand = lcSqlcommand + " AND " + tcClientfilter.Replace("$$$$", " AND ") + ")";
                        }
                        if (!string.IsNullOrEmpty(tcStartclientcode))
                        {
                            if (!string.IsNullOrEmpty(tcEndclientcode))
                            {
                                lcSqlcommand = lcSqlcommand + " AND MAINSTRING.ACODE BETWEEN '" + getEscapedvalue(tcStartclientcode) + "' AND '" + getEscapedvalue(tcEndclientcode) + "'";
                            }
                        }
                        if (!string.IsNullOrEmpty(tcStartclientname))
                        {
                            if (!string.IsNullOrEmpty(tcEndclientname))
                            {
                                lcSqlcommand = lcSqlcommand + " AND ANAME BETWEEN '" + getEscapedvalue(tcStartclientname) + "' AND '" + getEscapedvalue(tcEndclientname) + "'";
                            }
                        }
                        // The VTYPE list filter is added after the client filters. Clause order
                        // does not change the result.
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.VTYPE IN('CR','BR') ";
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.VSTATUS<>9 ";
                        break;
                    // Selection 4 reads VTYPE 'C' lines whose CHAIN is not 1. It adds per-voucher
                    // totals as extra columns.
                    case 4:

                        string lcCRBRstrin = ("C");
                        lcSqlcommand = "";
                        lcSqlcommand = lcSqlcommand + "SELECT MAINSTRING.VDATE, MAINSTRING.ACODE,MAINSTRING.AMOUNT, AMASTER.ANAME,";
                        lcSqlcommand = lcSqlcommand + "MAINSTRING.VOUCHERNO,MAINSTRING.NARRATION,MAINSTRING.BCODE,MAINSTRING.ORDERNO,MAINSTRING.BRANCHCODE,";
                        lcSqlcommand = lcSqlcommand + "MAINSTRING.ACCOUNTTYPE,MAINSTRING.PARTICULARS,MAINSTRING.BILLNO,MAINSTRING.NARRATION,MAINSTRING.CHEQUENO ";
                        lcSqlcommand = lcSqlcommand + ",MAINSTRING.CHEQUEDATE,MAINSTRING.PAYMENTTYPE,MAINSTRING.FAMILYCODE,MAINSTRING.DEALERCODE,MAINSTRING.ORIGINALVOUCHERNO ";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.RECONSTATUS,MAINSTRING.AGAINSTVOUCHERNO,MAINSTRING.AGAINSTAMOUNT,MAINSTRING.SUBBROKERCODE,MAINSTRING.SUBFAMILYCODE ";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.CROSSDEALERCODE,MAINSTRING.KOTNO,MAINSTRING.VSTATUS,MAINSTRING.VOUCHERTYPE,CASE WHEN ACCOUNTTYPE='Cr' THEN MAINSTRING.AMOUNT ELSE 0 END AS CREDIT,CASE WHEN ACCOUNTTYPE='Dr' THEN MAINSTRING.AMOUNT ELSE 0 END AS DEBIT";
                        if (loLdcommon.gnAccessControl == 1)
                        {
                            lcSqlcommand = lcSqlcommand + ", MAINSTRING.LOGINID,MAINSTRING.VOUCHERUNIQUEID  ";
                            lcSqlcommand = lcSqlcommand + ", '" + loLdcommon.gcUserid + "'";
                        }
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.RELATIONSHIP,MAINSTRING.INTRODUCERCODE";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.TEAMLEADERCODE,MAINSTRING.CURRENTDEALERCODE";
                        lcSqlcommand = lcSqlcommand + ",MAINSTRING.TDSAMOUNT,MAINSTRING.ERRORCODE,MAINSTRING.CROSSDEALERCODE,MAINSTRING.CHAIN";
                        lcSqlcommand = lcSqlcommand + ",MAINSTRING.POSTED,MAINSTRING.POSTEDON,MAINSTRING.POSTEDBY";
                        // ENTRYCOUNT counts every MAINSTRING line in the firm with the same
                        // VOUCHERUNIQUEID, ignoring date, year and status. For example, a voucher
                        // with three lines shows 3 on each of them.
                        lcSqlcommand = lcSqlcommand + ", (SELECT COUNT(*) FROM MAINSTRING C WHERE C.VOUCHERUNIQUEID=MAINSTRING.VOUCHERUNIQUEID AND C.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "'";
                        lcSqlcommand = lcSqlcommand + ") AS ENTRYCOUNT";
                        // VOUCHERTDS sums TDSAMOUNT across the same set of lines. For example, TDS
                        // values of 10, 0 and 5 give 15 on every line of that voucher. If all
                        // values are NULL, the sum is NULL.
                        lcSqlcommand = lcSqlcommand + ", (SELECT SUM(C.TDSAMOUNT) FROM MAINSTRING C WHERE C.VOUCHERUNIQUEID=MAINSTRING.VOUCHERUNIQUEID AND C.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "'";
                        lcSqlcommand = lcSqlcommand + ") AS VOUCHERTDS";
                        lcSqlcommand = lcSqlcommand + ", MAINSTRING.PARTYACODE,MAINSTRING.PARTYBCODE,MAINSTRING.LEGACYBILLNO,MAINSTRING.LEGACYSERIES,MAINSTRING.ACCESSIND";
                        lcSqlcommand = lcSqlcommand + "  FROM MAINSTRING,AMASTER  WHERE MAINSTRING.FIRMNUMBER='" + loLdcommon.gcFirmnumber + "'" + lcDaterangefilter;
                        // CHAIN NOT IN(1) also drops rows whose CHAIN is NULL, because the
                        // comparison is unknown for NULL.
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.CHAIN NOT IN(1) AND MAINSTRING.VTYPE='" + lcCRBRstrin + "'";
                        lcSqlcommand = lcSqlcommand + " AND SUBSTR(MAINSTRING.VTYPE,1,1)='" + lcCRBRstrin + "'";
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.FINANCIALYEAR=" + loLdcommon.gnFinancialyear.ToString() + " ";
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.ACODE=AMASTER.ACODE";
                        lcSqlcommand = lcSqlcommand + " " + tcMainstring + lcVoucherfilter + lcSubhostring;
                        if (!string.IsNullOrEmpty(tcClientfilter))
                        {
                            lcSqlcommand = lcSqlcommand + " AND " + tcClientfilter.Replace("$$$$", " AND ") + ")";
                        }
                        if (!string.IsNullOrEmpty(tcStartclientcode))
                        {
                            if (!string.IsNullOrEmpty(tcEndclientcode))
                            {
                                lcSqlcommand = lcSqlcommand + " AND MAINSTRING.ACODE BETWEEN '" + getEscapedvalue(tcStartclientcode) + "' AND '" + getEscapedvalue(tcEndclientcode) + "'";
                            }
                        }
                        // This has the same both-bounds rule as the other cases, written as a
                        // single condition.
                        if (!string.IsNullOrEmpty(tcStartclientname) && !string.IsNullOrEmpty(tcEndclientname))
                        {
                            lcSqlcommand = lcSqlcommand + " AND ANAME BETWEEN '" + getEscapedvalue(tcStartclientname) + "' AND '" + getEscapedvalue(tcEndclientname) + "'";
                        }
                        lcSqlcommand = lcSqlcommand + " AND MAINSTRING.VSTATUS<>9 ";
                        lcSqlcommand = lcSqlcommand + "ORDER BY VDATE";
                        break;

                }

                // The adapter is stored on loLdcommon and uses its shared connection. The finally
                // block disposes it and clears it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlcommand, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loData);
                int lnRow;
                // Each row is fixed in place. ACCESSIND picks whether the four text columns go
                // through EncryptDecrypt with tnDatasessionid, or are taken as stored.
                for (lnRow = 0; lnRow <= loData.Rows.Count - 1; lnRow++)
                {
                    string lcAcode, lcParticulars, lcBillNo, lcChequeNo;
                    if (tnAngleselection == 1 | tnAngleselection == 2 | tnAngleselection == 4)
                    {
                        // A NULL ACCESSIND makes Convert.ToInt32 throw, which sends the whole call
                        // to the catch and returns null, not a partial table.
                        if (Convert.ToInt32(loData.Rows[lnRow]["ACCESSIND"]) == 1)
                        {
                            lcAcode = EncryptDecrypt(loData.Rows[lnRow]["ACODE"].ToString(), tnDatasessionid, loLdcommon);
                            lcParticulars = EncryptDecrypt(loData.Rows[lnRow]["PARTICULARS"].ToString(), tnDatasessionid, loLdcommon);
                            lcBillNo = EncryptDecrypt(loData.Rows[lnRow]["BILLNO"].ToString(), tnDatasessionid, loLdcommon);
                            lcChequeNo = EncryptDecrypt(loData.Rows[lnRow]["CHEQUENO"].ToString(), tnDatasessionid, loLdcommon);
                        }
                        else
                        {
                            // Convert.ToString turns a DBNull cell into an empty string, so Trim
                            // below does not fail on NULL values.
                            lcAcode = Convert.ToString(loData.Rows[lnRow]["ACODE"]);
                            lcParticulars = Convert.ToString(loData.Rows[lnRow]["PARTICULARS"]);
                            lcBillNo = Convert.ToString(loData.Rows[lnRow]["BILLNO"]);
                            lcChequeNo = Convert.ToString(loData.Rows[lnRow]["CHEQUENO"]);
                        }

                        // Trimmed values are written back over the originals, so callers see only
                        // the cleaned text.
                        loData.Rows[lnRow]["ACODE"] = lcAcode.Trim();
                        loData.Rows[lnRow]["PARTICULARS"] = lcParticulars.Trim();
                        loData.Rows[lnRow]["BILLNO"] = lcBillNo.Trim();
                        loData.Rows[lnRow]["CHEQUENO"] = lcChequeNo.Trim();
                    }
                    else
                    {
                        // Selection 3 gets the same per-row treatment as the other selections.
                        if (Convert.ToInt32(loData.Rows[lnRow]["ACCESSIND"]) == 1)
                        {
                            lcAcode = EncryptDecrypt(loData.Rows[lnRow]["ACODE"].ToString(), tnDatasessionid, loLdcommon);
                            lcParticulars = EncryptDecrypt(loData.Rows[lnRow]["PARTICULARS"].ToString(), tnDatasessionid, loLdcommon);
                            lcBillNo = EncryptDecrypt(loData.Rows[lnRow]["BILLNO"].ToString(), tnDatasessionid, loLdcommon);
                            lcChequeNo = EncryptDecrypt(loData.Rows[lnRow]["CHEQUENO"].ToString(), tnDatasessionid, loLdcommon);
                        }
                        else
                        {
                            lcAcode = Convert.ToString(loData.Rows[lnRow]["ACODE"]);
                            lcParticulars = Convert.ToString(loData.Rows[lnRow]["PARTICULARS"]);
                            lcBillNo = Convert.ToString(loData.Rows[lnRow]["BILLNO"]);
                            lcChequeNo = Convert.ToString(loData.Rows[lnRow]["CHEQUENO"]);
                        }

                        loData.Rows[lnRow]["ACODE"] = lcAcode.Trim();
                        loData.Rows[lnRow]["PARTICULARS"] = lcParticulars.Trim();
                        loData.Rows[lnRow]["BILLNO"] = lcBillNo.Trim();
                        loData.Rows[lnRow]["CHEQUENO"] = lcChequeNo.Trim();
                    }
                }

                // Clears the command text before returning on success.
                lcSqlcommand = null;
                return loData;

            }
            catch (Exception Exp)
            {
                int lnLineNo;
                lnLineNo = 0;
                // Looks for a trailing ":line N" in the stack trace. Without line information in
                // the trace, the number stays 0. A match found at the very start of the trace is
                // ignored.
                if ((Regex.IsMatch(Exp.StackTrace, ("\\:line (?<Line>\\d+)$"))))
                {
                    if (Regex.Match(Exp.StackTrace, ("\\:line (?<Line>\\d+)$")).Index > 0)
                    {
                        lnLineNo = Convert.ToInt32(Regex.Match(Exp.StackTrace, ("\\:line (?<Line>\\d+)$")).Groups["Line"].Value);
                    }
                }
                // The message combines the exception text, this method's name and the line number
                // taken from the trace.
                loLdcommon.gcErrormessage = "Error Occured :" + Exp.Message + System.Environment.NewLine + " Module Name:" + MethodBase.GetCurrentMethod().Name + "\r\nLine number" + lnLineNo.ToString();
                // The connection is closed before logging, and the finally block still disposes it
                // afterwards.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The SQL text built so far is logged with the error. It may be empty or partial
                // if the failure came before the statement was finished.
                loLdcommon.WriteToErrorLog("GetVoucherDetails", Exp.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlcommand);
                return null;
            }
            finally
            {
                // This runs on every path, including the early returns. The null-conditional
                // operator covers failures that happen before the adapter was created.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                // The shared connection is disposed and cleared after every call. It must not be
                // null on entry, or this line throws from inside finally.
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal. For example,
        /// "A'B" becomes "A''B". A null input returns null, which concatenates as empty text and
        /// produces ''.
        /// </summary>
        private static string getEscapedvalue(string tcValue)
        {
            if (tcValue == null)
            {
                return null;
            }
            return tcValue.Replace("'", "''");
        }
    }
}
