/*
 * Builds and runs two Oracle queries over FINJV vouchers and returns both result tables in one
 * DataSet. The public method first builds WHERE fragments from its arguments and from the session
 * on loLdcommon. These are branch, exchange and product lists as named binds through BuildInList,
 * a user-access filter, a date range, a voucher range and one optional criterion. It appends the
 * same fragments to a header query and a detail query, binding the shared list to each through
 * AddBindValues. Detail amounts on large transactions pass through EncryptDecrypt. The connection
 * must arrive open on loLdcommon; every exit disposes and clears it, and status or errors are
 * reported in gcErrormessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BLL;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
    public partial class cashjournal : BllDisposable
    {
        /// <summary>
        /// Returns a DataSet holding tmpchildrecord then tmpjournallist. It returns null when the
        /// process is 32-bit on a 64-bit OS, when the connection is not open, or on any exception,
        /// and each null case leaves its reason in gcErrormessage. The SQL is shaped by the date
        /// pair, the branch, exchange and product switches with their pipe-separated lists, the
        /// special-JV and voucher-range switches and the filter criterion; tnDatasessionid goes to
        /// EncryptDecrypt.
        /// </summary>
        public DataSet getJournalcheckermaker(DateTime tdStartdate, DateTime tdEnddate, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcDbfalias, string tcMainstring, string tcSubstring, int tnParticularexchange, string tcExchangecode, int tnEntirebranch, string tcBranchcode, int tnProductcode, string tcProductfilter, Ldcommon.ldclasslibrary loLdcommon, int tnOnlySpecialjv, int tnVoucherfilter, string tcStartjvnumber, string tcEndjvnumber, string tcFiltercriteria)
        {
            // Kept at method scope so the catch block can log the last statement built; it is
            // still empty if the failure came before any SQL was assembled.
            string lcSqlstatement = string.Empty;
            DataSet loDataset = default;
            DataTable loDatatable = new DataTable { TableName = "tmpjournallist" };
            DataTable loSubtable = new DataTable { TableName = "tmpchildrecord" };
            string lcFilterquery = default;
            string lcBranchfilter = default;
            string lcExchaingefilter = default;
            int lnCount = default;
            string lcDatefilter = default;
            string lcProductfilter = default;
            string lcCondition = default;
            // One bind list is filled by the three BuildInList calls and then added to both
            // commands. This works because both statements embed the same filter strings, so every
            // :brnN, :excN and :prdN placeholder exists in each.
            List<KeyValuePair<string, string>> laBindvalues = new List<KeyValuePair<string, string>>();
            try
            {
                // Check whether it is 32 bit or 64 bit.

                if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false)
                {
                    // The finally block still runs on this early return, disposing and clearing
                    // gcConn and moDataadapter.
                    loLdcommon.gcErrormessage = "This Application will Run on 64 Bit Operating System Only, Please Change IIS Settings : DefaultAppPool to Enable 32 Bit Applications to False";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // The method never opens the connection itself. Because the finally block sets
                // gcConn to null, the caller must assign a fresh open connection before each call.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loDataset = new DataSet();
                    lcBranchfilter = string.Empty;
                    // Zero means the caller picked specific branches. Any other value leaves
                    // branches unrestricted here, though the user-access filter below may still
                    // narrow them.
                    if (tnEntirebranch == 0)
                    {
                        // For tcBranchcode "'B01'|'B02'" this yields " AND loginmast.branchcode IN
                        // (:brn0,:brn1) " and adds brn0=B01 and brn1=B02 to the bind list.
                        lcBranchfilter = " AND loginmast.branchcode IN (" + BuildInList(tcBranchcode, "brn", laBindvalues);
                        lcBranchfilter += ") ";
                    }

                    // As with branches, zero means a specific list in tcExchangecode bound under
                    // the exc prefix; any other value drops the exchange restriction.
                    if (tnParticularexchange == 0)
                    {
                        lcExchaingefilter = " AND loginmast.exchgcode IN (" + BuildInList(tcExchangecode, "exc", laBindvalues);
                        lcExchaingefilter += ") ";
                    }
                    else
                    {
                        lcExchaingefilter = "";
                    }

                    lcFilterquery = string.Empty;
                    // The user-access filter applies only to branch ids that start with B and are
                    // not B0; every other id leaves lcFilterquery empty. An empty gcBranchid makes
                    // Substring throw, which ends in the catch with a null result.
                    if (loLdcommon.gcBranchid.Substring(0, 1) == "B")
                    {
                        if (loLdcommon.gcBranchid != "B0")
                        {
                            // With gnSubho at 1 the user sees a set of sub-branches; otherwise
                            // loginmast is pinned to the session's own gcBranchcode.
                            if (loLdcommon.gnSubho == 1)
                            {
                                lnCount = 0;
                                // The non-short-circuit | evaluates both operands. A list of at
                                // most 75 entries, or an individual login, is written inline as
                                // quoted literals. A longer list is replaced by the logmast
                                // subquery on firm and user id.
                                if (loLdcommon.gaSubbranchho.Length <= 75 | loLdcommon.gnIndividuallogin == 1)
                                {
                                    lcFilterquery = " AND loginmast.branchcode IN (";
                                    lnCount = 0;
                                    // The sub-branch array is read only up to its first blank
                                    // entry; the closing parenthesis follows the loop.
                                    for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchho.Length - 1; lnCount++)
                                    {
                                        // Example: entries B01, B02 and then a blank give IN
                                        // ('B01','B02'). The first entry is always written, even
                                        // when it is blank.
                                        lcFilterquery += "'" + loLdcommon.gaSubbranchho[lnCount] + "'";
                                        if (lnCount + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchho[lnCount + 1].Trim() != string.Empty)
                                            {
                                                lcFilterquery += ",";
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    lcFilterquery += ")";

                                    // Any set flag adds an OR group over gaSubbranchcode.
                                    // gnRelationshipfilter is tested here but has no branch of its
                                    // own in the chain below, so with only that flag set each code
                                    // gets the self clause on branchcode.
                                    if (loLdcommon.gnFamilyfilter == 1 | loLdcommon.gnSubFamilyfilter == 1 | loLdcommon.gnDealerfilter == 1 | loLdcommon.gnTeamleaderfilter == 1 | loLdcommon.gnIntroducerfilter == 1 | loLdcommon.gnRelationshipfilter == 1 | loLdcommon.gnCurDealerfilter == 1 | loLdcommon.gnCurDealerfilter == 1 | loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        lnCount = 0;
                                        lcFilterquery += " AND (";
                                        lnCount = 0;
                                        // One influence kind serves every code, chosen by the
                                        // first set flag in the order Family, SubFamily, Dealer,
                                        // Current Dealer, cross dealer, Team, Introducer. Example:
                                        // codes D1 and D2 with gnDealerfilter give AND (
                                        // (…'Dealer' AND dealercode = 'D1') OR (…'Dealer' AND
                                        // dealercode = 'D2')). This group walks gaSubbranchcode,
                                        // not the gaSubbranchho list used above.
                                        for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchcode.Length - 1; lnCount++)
                                        {
                                            if (loLdcommon.gnFamilyfilter == 1)
                                            {
                                                lcFilterquery += " (loginmast.influence = \'Family\' AND loginmast.iscode = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }
                                            else if (loLdcommon.gnSubFamilyfilter == 1)
                                            {
                                                lcFilterquery += " (loginmast.influence = \'SubFamily\' AND loginmast.iscode = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }
                                            else if (loLdcommon.gnDealerfilter == 1)
                                            {
                                                lcFilterquery += " (loginmast.influence = \'Dealer\' AND loginmast.dealercode = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }
                                            else if (loLdcommon.gnCurDealerfilter == 1)
                                            {
                                                lcFilterquery += " (loginmast.influence = \'Current Dealer\' AND loginmast.currentdealer = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }
                                            // For cross branching
                                            else if (loLdcommon.gnCrossdealerfilter == 1)
                                            {
                                                // SQL binds AND before OR. Inside these parentheses
                                                // this matches rows with influence Dealer and that
                                                // dealer code, or any row whose currentdealer equals
                                                // the code whatever its influence.
                                                lcFilterquery += " (loginmast.influence = \'Dealer\' AND loginmast.dealercode = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + " or loginmast.currentdealer = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }
                                            else if (loLdcommon.gnTeamleaderfilter == 1)
                                            {
                                                lcFilterquery += " (loginmast.influence = \'Team\' AND loginmast.teamcode = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }
                                            else if (loLdcommon.gnIntroducerfilter == 1)
                                            {
                                                lcFilterquery += " (loginmast.influence = \'Introducer\' AND loginmast.Orgintroducercode = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }
                                            else
                                            {
                                                lcFilterquery += " (loginmast.influence = \'self\' AND loginmast.branchcode = " + "'" + loLdcommon.gaSubbranchcode[lnCount] + "'" + ")";
                                            }

                                            // As with the branch list, a blank code ends the OR
                                            // group; the parenthesis opened before the loop is
                                            // closed after it.
                                            if (lnCount + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                            {
                                                if (loLdcommon.gaSubbranchcode[lnCount + 1].Trim() != string.Empty)
                                                {
                                                    lcFilterquery += " OR";
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        lcFilterquery += ")";
                                    }
                                }
                                else
                                {
                                    // Branch membership is resolved in the database from logmast
                                    // rows for this firm and user instead of an inline list.
                                    lcFilterquery = " AND loginmast.branchcode in ";
                                    lcFilterquery = lcFilterquery + " (SELECT BRANCHCODE FROM logmast WHERE LOGMAST.FIRMNUMBER = " + loLdcommon.gcFirmnumber + " AND USERID = " + loLdcommon.gcUserid + ")";
                                }
                            }
                            else
                            {
                                lcFilterquery = " AND loginmast.branchcode = " + "'" + loLdcommon.gcBranchcode + "'" + "";
                            }
                        }
                    }

                    lcDatefilter = string.Empty;
                    // Both bounds are midnight values from TO_DATE, and BETWEEN includes both
                    // ends. The .NET MMM pattern writes the current culture's abbreviated month
                    // name, and Oracle's Mon mask reads it in the session's date language, so the
                    // two must agree for the conversion to succeed.
                    lcDatefilter = " AND FINJV.TRANSDATE BETWEEN TO_DATE(" + "'" + tdStartdate.ToString("dd/MMM/yyyy") + "'" + ",\'dd/Mon/yyyy\') ";
                    lcDatefilter += " AND TO_DATE(" + "'" + tdEnddate.ToString("dd/MMM/yyyy") + "'" + ",\'dd/Mon/yyyy\') ";
                    lcProductfilter = string.Empty;
                    // Zero means a product list in tcProductfilter bound under the prd prefix. It
                    // tests finledgerfile.productcode, the ledger's product, not
                    // finjv.productcode.
                    if (tnProductcode == 0)
                    {
                        lcProductfilter = " AND finledgerfile.productcode IN (" + BuildInList(tcProductfilter, "prd", laBindvalues);
                        lcProductfilter += ")";
                    }

                    lcCondition = string.Empty;
                    if (tnOnlySpecialjv == 1)
                    {
                        lcCondition = " AND finjv.autojvno = 0 ";
                    }

                    if (tnVoucherfilter == 1)
                    {
                        // TryParse leaves 0 for blank or non-numeric text. Example: "100" and
                        // "250" give JVNUMBER >=100 AND JVNUMBER <=250, both ends inclusive. An
                        // unreadable end number gives an upper bound of 0, which with the base
                        // JVNUMBER > 0 returns no rows.
                        long.TryParse(tcStartjvnumber, out long lnStartjvnumber);
                        long.TryParse(tcEndjvnumber, out long lnEndjvnumber);
                        lcCondition = lcCondition + " AND FINJV.JVNUMBER >=" + lnStartjvnumber + " AND FINJV.JVNUMBER <=" + lnEndjvnumber + "";
                    }

                    // A null criterion becomes the empty string and, like any label not listed,
                    // adds no condition. Matching is exact and case-sensitive, so callers must
                    // pass these labels character for character.
                    switch (tcFiltercriteria ?? "")
                    {
                        case "ENTRIES OF JV THROUGH EXCEL UPLOAD":
                            {
                                // Keeps vouchers uploaded since midnight seven days before the
                                // database server's current date.
                                lcCondition += " AND FINJV.UPLOADON >= TRUNC(SYSDATE)-7";
                                break;
                            }

                        case "JV WHERE LOGIN EXCHANGE IS INACTIVE":
                            {
                                // A login counts as inactive on any one of three marks: approval
                                // status I, a set effective-to date, or status Cancelled.
                                lcCondition += " AND (LOGINMAST.APPROVALSTATUS ='I' OR LOGINMAST.effectiveto IS NOT NULL or Loginmast.status='Cancelled') ";
                                break;
                            }

                        case "ENTRIES BY MOBILE APP SERVICE":
                            {
                                lcCondition += " and fintrans.appstatus in (1,2) ";
                                break;
                            }

                        case "ACTIVE LOGINS BY USERID IN CASTE":
                            {
                                lcCondition += " AND FINJV.ENDUSERID IS NOT NULL AND FINJV.CANUSERID IS NULL";
                                break;
                            }

                        case "CANCELLLED LOGINS BY USERID IN CASTE":
                            {
                                lcCondition += " AND FINJV.CANUSERID IS NOT NULL AND FINJV.ENDUSERID IS NULL";
                                break;
                            }

                        // Combined with the base condition JVNUMBER > 0 this never matches, so
                        // both tables come back with their columns and no rows.
                        case "NO DATA":
                            {
                                lcCondition += "  and finjv.jvnumber < 0 ";
                                break;
                            }

                        // These cases filter the left-joined FINPAYMENTADVTRANS, so vouchers with
                        // no advice row drop out because their ADVICEFROM is null.
                        case "ADVICE PAYT BACKOFFICE":
                            {
                                lcCondition += "AND FINPAYMENTADVTRANS.ADVICEFROM =" + 2 + "";
                                break;
                            }

                        case "ADVICE PAYT FRONTOFFICE UNPROCESSED":
                            {
                                lcCondition += " AND FINPAYMENTADVTRANS.ADVICEFROM =" + 2 + " AND FINPAYMENTADVTRANS.ADVICESTATUS =" + 2 + "";
                                break;
                            }

                        case "ADVICE PAYT FRONTOFFICE PROCESSED":
                            {
                                lcCondition += "AND FINPAYMENTADVTRANS.ADVICEFROM =" + 2 + " AND FINPAYMENTADVTRANS.ADVICESTATUS =" + 4 + "";
                                break;
                            }

                        case "ADVICE PAYT FRONTOFFICE CANCELLED":
                            {
                                lcCondition += "  AND FINPAYMENTADVTRANS.ADVICEFROM =" + 2 + " AND FINPAYMENTADVTRANS.ADVICESTATUS =" + 3 + "";
                                break;
                            }

                        case "ADVICE RECEIPT NON BANK":
                            {
                                lcCondition += "AND (ADVICEFROM = 1)";
                                break;
                            }

                        // The receipt-advice cases name ADVICEFROM, ADVICESTATUS and TRANSTYPE
                        // without a table, so each name must resolve to exactly one joined table.
                        // Statuses 2, 4 and 3 pair with UNPROCESSED, PROCESSED and CANCELLED.
                        // TRANSTYPE 11 is excluded here and kept for the consolidated cases.
                        case "ADVICE RECEIPT NON BANK UNPROCESSED":
                            {
                                lcCondition += "AND (ADVICEFROM = 1 AND ADVICESTATUS = 2 AND TRANSTYPE <> 11)";
                                break;
                            }

                        case "ADVICE RECEIPT NON BANK PROCESSED":
                            {
                                lcCondition += "AND (ADVICEFROM = 1 AND ADVICESTATUS = 4 AND TRANSTYPE <> 11)";
                                break;
                            }

                        case "ADVICE RECEIPT BACK OFFICE":
                            {
                                lcCondition += "AND (ADVICEFROM = 2)";
                                break;
                            }

                        case "ADVICE RECEIPT BACK OFFICE UNPROCESSED":
                            {
                                lcCondition += "AND (ADVICEFROM = 2 AND ADVICESTATUS = 2 AND TRANSTYPE <> 11)";
                                break;
                            }

                        case "ADVICE RECEIPT BACK OFFICE PROCESSED":
                            {
                                lcCondition += "AND (ADVICEFROM = 2 AND ADVICESTATUS = 4 AND TRANSTYPE <> 11)";
                                break;
                            }

                        case "ADVICE RECEIPT BACK OFFICE CANCELLED":
                            {
                                lcCondition += "AND (ADVICEFROM = 2 AND ADVICESTATUS = 3 AND TRANSTYPE <> 11)";
                                break;
                            }

                        case "ADVICE RECEIPT FRONT OFFICE":
                            {
                                lcCondition += "AND (ADVICEFROM = 3)";
                                break;
                            }

                        case "ADVICE RECEIPT FRONT OFFICE UNPROCESSED":
                            {
                                lcCondition += "AND (ADVICEFROM = 3 AND ADVICESTATUS = 2 AND TRANSTYPE <> 11)";
                                break;
                            }

                        case "ADVICE RECEIPT FRONT OFFICE PROCESSED":
                            {
                                lcCondition += "AND (ADVICEFROM = 3 AND ADVICESTATUS = 4 AND TRANSTYPE <> 11)";
                                break;
                            }

                        case "ADVICE RECEIPT FRONT OFFICE CANCELLED":
                            {
                                lcCondition += "AND (ADVICEFROM = 3 AND ADVICESTATUS = 3)";
                                break;
                            }

                        case "CONSOLIDATED ADVICE RECEIPT":
                            {
                                lcCondition += "AND (TRANSTYPE = 11)";
                                break;
                            }

                        case "CONSOLIDATED ADVICE RECEIPT UNPROCESSED":
                            {
                                lcCondition += "AND (TRANSTYPE = 11 AND ADVICESTATUS = 2)";
                                break;
                            }

                        case "CONSOLIDATED ADVICE RECEIPT PROCESSED":
                            {
                                lcCondition += "AND (TRANSTYPE = 11 AND ADVICESTATUS = 4)";
                                break;
                            }

                        case "CONSOLIDATED ADVICE RECEIPT CANCELLED":
                            {
                                lcCondition += "AND (TRANSTYPE = 11 AND ADVICESTATUS = 3)";
                                break;
                            }

                        case "CHEQUE NON PROCESSED":
                            {
                                // The cheque, DD and bill-pay cases share these chequedesp and
                                // issp conditions, so for a given status they produce identical
                                // SQL.
                                lcCondition += "and chequedesp =0 ";
                                break;
                            }

                        case "CHEQUE PROCESSED":
                            {
                                lcCondition += "and chequedesp =1 ";
                                break;
                            }

                        case "CHEQUE SPECIAL CLEARING":
                            {
                                lcCondition += "and issp =1 ";
                                break;
                            }

                        case "DD NON PROCESSED":
                            {
                                lcCondition += "and chequedesp =0 ";
                                break;
                            }

                        case "DD PROCESSED":
                            {
                                lcCondition += "and chequedesp =1 ";
                                break;
                            }

                        case "DD SPECIAL CLEARING":
                            {
                                lcCondition += "and issp =1 ";
                                break;
                            }

                        case "BILPAY NON PROCESSED":
                            {
                                lcCondition += "and chequedesp =0 ";
                                break;
                            }

                        case "BILPAY DD PROCESSED":
                            {
                                lcCondition += "and chequedesp =1 ";
                                break;
                            }

                        case "RTGS OUR":
                            {
                                // The fund-transfer cases test the left-joined IMPSFINJV with
                                // FUNDTRANSFERTYPE '2', so vouchers without an IMPSFINJV row drop
                                // out. RTGS PAY OUT also accepts a null PAYSUBMODENAME.
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.PAYSUBMODENAME = 'RTGS OUR'";
                                break;
                            }

                        case "RTGS PAY OUT":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND (IMPSFINJV.PAYSUBMODENAME IS NULL OR IMPSFINJV.PAYSUBMODENAME = 'RTGS PAY OUT')";
                                break;
                            }

                        case "NEFT":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.PAYSUBMODENAME = 'NEFT'";
                                break;
                            }

                        case "PAY UNPROCESSED":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.TRANSSTATUS <> '2' AND IMPSFINJV.ADVICECHEQUE = 'N' AND IMPSFINJV.cancelflag <> 1";
                                break;
                            }

                        case "PAY TEN FILE PROCESSED":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.fwdfileno >0 and IMPSFINJV.PROCESSMODE='2' AND IMPSFINJV.PROCESSDATE IS NULL AND IMPSFINJV.cancelflag <> 1";
                                break;
                            }

                        case "PAY ADCANCEL FILE PROCESSED":
                            {
                                // The cancellation date is matched to the server's current
                                // calendar day by comparing YYYYMMDD strings, which ignores the
                                // time part.
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.adcanfileno >0 and IMPSFINJV.PROCESSMODE='2' AND TO_CHAR(IMPSFINJV.CANCELLATIONDATE,'YYYYMMDD')= TO_CHAR(SYSDATE,'YYYYMMDD')  AND IMPSFINJV.PROCESSDATE IS NULL";
                                break;
                            }

                        case "PAY ADCANCEL FILE UNPROCESSED":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.adcanfileno = 0";
                                break;
                            }

                        case "RECEIVE UNPROCESSED":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.TRANSSTATUS <> '2' AND RECEIPTWITHADVICE = 'N'";
                                break;
                            }

                        case "RECEIVE RECEIPT FILE GENERATED":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.PROCESSMODE='3' AND IMPSFINJV.PROCESSDATE IS NULL AND nvl(IMPSFINJV.recfileno,0) > 0";
                                break;
                            }

                        case "RECEIVE PROCESSED":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.TRANSSTATUS = '2' AND CONFIRMBY IS NULL";
                                break;
                            }

                        case "RECEIVE CONFIRMED":
                            {
                                lcCondition += "AND IMPSFINJV.FUNDTRANSFERTYPE = '2' AND IMPSFINJV.TRANSSTATUS = '2' AND (CONFIRMBY IS NOT NULL AND CONFIRMBY <> '0')";
                                break;
                            }

                        case "PENDING REVERSAL":
                            {
                                // The two reversal cases differ only in whether ACKNOWLEDGEBY and
                                // CONFIRMBY are both null or both set; a voucher with just one of
                                // them set matches neither.
                                lcCondition += "AND ACKNOWLEDGEBY IS NULL AND CONFIRMBY IS NULL AND FINJV.AUTOJVNO = 0 AND FINTRANS.DIRRECTFLAG = " + "1" + "";
                                break;
                            }

                        case "COMPLETED REVERSAL":
                            {
                                lcCondition += "AND ACKNOWLEDGEBY IS NOT NULL AND CONFIRMBY IS NOT NULL AND FINJV.AUTOJVNO = 0 AND FINTRANS.DIRRECTFLAG = " + "1" + "";
                                break;
                            }
                    }

                    // The header query returns one row per voucher with its ledger, branch, user,
                    // advice and authorisation details. PRIMARYKEYNO carries finjv.JVNUMBER and is
                    // the column the detail rows share.
                    lcSqlstatement = "SELECT finjv.JVNUMBER AS PRIMARYKEYNO,finjv.JVNUMBER1 AS JVNUMBER, finledgerfile.description || finledgerfile.description2 || '  /' || finjv.CHEQUENO || '' AS fromledge, productmast.codedesc AS productcode, ";
                    lcSqlstatement += "NVL(finjv.BENEFICIARYNAME, finjv.CHEQUEFAVOUR) as particulars, finjv.bankname ALTERNATECODE,finjv.EFFECTFROMDATE as TRANSDATE, ";
                    // The WHERE clause keeps only AUTOJVNO = 0, so the inner mapping always
                    // applies: 'D At Par' becomes 'D/A Par', 'C/Cheque' becomes 'Cheque', and
                    // other text passes through.
                    lcSqlstatement = lcSqlstatement + "decode(finjv.autojvno , " + 0 + ", decode(ledjvdesc,'D At Par','D/A Par', decode(ledjvdesc,'C/Cheque','Cheque',ledjvdesc)), ledjvdesc) as NARRATION, FINLEDGERFILE.CODEINITIALS,";
                    lcSqlstatement += "loginmast.calcindicator || LPAD(CALCINDICATORSQ, 5, '0') AS CODE1, finledgerfile.CODEINITIALS AS CODE5, finledgerfile.CODEINITIALS AS CODE2, ";
                    // The text depends on JVFLAG. For 1, a PAYRECIND of -1 or 1 gives RECEIPT and
                    // anything else PAYMENT. For 0, -1 gives PAYMENT and 1 gives RECEIPT. For 4
                    // the signs are reversed, 5 gives JOURNAL, and other flags give a blank.
                    // Example: JVFLAG 0 with PAYRECIND -1 yields PAYMENT.
                    lcSqlstatement += "DECODE(finjv.JVFLAG, " + 1 + ", DECODE(FINJV.PAYRECIND, -1, 'RECEIPT', 1, 'RECEIPT', 'PAYMENT'), 0, DECODE(FINJV.PAYRECIND, -1, 'PAYMENT', 1, 'RECEIPT', ' '),  ";
                    lcSqlstatement = lcSqlstatement + "4, DECODE(FINJV.PAYRECIND, -1, 'RECEIPT', 1, 'PAYMENT', ' '), 5, " + "'JOURNAL'" + ", ' ') AS PAYRECIND, ";
                    lcSqlstatement += "finledgerfile.expenditureledger EXPIND, finjv.edittimestamp as edittimestamp, NVL(finjv.ledacccode,'#') as ISSUELEDYACCCODE, ";
                    lcSqlstatement += "NVL(finledgerfile.description,'#') || ' ' || NVL(finledgerfile.description2,'#') AS ISSUELEDDESC,NVL(finjv.LEDBRANCHCODE,'#') AS ISSUEBRANCHCODE,";
                    lcSqlstatement += "NVL(finjv.CHQSEQUENCENO,'#') AS ISSUECHQUENO, LOGINMAST.TOLOGINID AS EXCHANGECODE, LOGINMAST.branchcode, loginmast.calcindicator AS COUNTERNO,";
                    lcSqlstatement += "branchmast.branchname AS BRANCHNAME, FINJV.ENDUSERID AS USERID, ";
                    // The base amount is CHEQUEREALISEDAMT when PAYRECIND is -1 or 1, otherwise
                    // FINJV.amount. Only a zero base falls back to the FINTRANS row: DEBITAMT
                    // takes TRANSAMOUNT when DRCRIND is C, CREDITAMT when it is D, and the other
                    // side gets 0. Example: PAYRECIND 0, amount 0, FINTRANS C 300 gives 300 and 0.
                    // PAYRECIND 1 with 500 realised gives 500 on both sides.
                    lcSqlstatement = lcSqlstatement + "decode(decode(FINJV.PAYRECIND, -1, FINJV.CHEQUEREALISEDAMT, 1, FINJV.CHEQUEREALISEDAMT,FINJV.amount) , " + 0 + ", decode(FINTRANS.DRCRIND,'C', FINTRANS.TRANSAMOUNT, 0), decode(FINJV.PAYRECIND, -1, FINJV.CHEQUEREALISEDAMT, 1, FINJV.CHEQUEREALISEDAMT,FINJV.amount)) AS DEBITAMT,";
                    lcSqlstatement = lcSqlstatement + "decode(decode(FINJV.PAYRECIND, -1, FINJV.CHEQUEREALISEDAMT, 1, FINJV.CHEQUEREALISEDAMT,FINJV.amount) , " + 0 + ", decode(FINTRANS.DRCRIND,'D', FINTRANS.TRANSAMOUNT, 0), decode(FINJV.PAYRECIND, -1, FINJV.CHEQUEREALISEDAMT, 1, FINJV.CHEQUEREALISEDAMT,FINJV.amount)) AS CREDITAMT,";
                    lcSqlstatement = lcSqlstatement + "decode(FINJV.PAYRECIND, -1, FINJV.CHEQUEREALISEDAMT, 1, FINJV.CHEQUEREALISEDAMT,FINJV.amount) AS amount,decode(FINJV.PAYRECIND, -1, FINJV.LOCALAMOUNT, 1, FINJV.LOCALAMOUNT,FINJV.localamount) AS localamount,";
                    lcSqlstatement += "FINJV.CHEQUEREALIZEDATE AS CHEQUEREALISEDDATE, finjv.fininsequenceno, FINPARTICULAR.PARTICULAR, FINJV.CHEQUEREALISEDAMT, ";
                    // Missing values come back as placeholders, not nulls, and the placeholder
                    // varies by column. ISSUEPRODUCTCODE and most ISSUE fields use '#', DUEDATE
                    // uses a single space, and DUEDATE1 below gives '#' for the same empty due
                    // date.
                    lcSqlstatement = lcSqlstatement + "DECODE(FINJV.AUTOJVNO , " + 0 + ", '#' , finledgerfile.PRODUCTCODE||finledgerfile.subproductcode) AS ISSUEPRODUCTCODE, DECODE(Nvl(TRIM(FINJV.ledduedate),'#') ,'#',' ', TO_CHAR(FINJV.ledduedate,'DD/MM/YYYY')) AS DUEDATE,";
                    lcSqlstatement += "NVL(trim(FINJV.mortorderno),'#') as ISSUEMORTORDERNO, DECODE(Nvl(TRIM(FINJV.mortorderdate),'#') ,'#',' ',  TO_CHAR(FINJV.mortorderdate,'DD/MM/YYYY')) AS ISSUEMORTORDERDATE,";
                    lcSqlstatement = lcSqlstatement + "nvl(decode(FINJV.PAYRECIND, -1, FINJV.TENDERNO, 1, FINJV.TENDERNO,'#'),'#')  as ISSUETENDERNO, decode(FINJV.PAYRECIND, -1, FINJV.BENEFICIARYNAME, 1, FINJV.BENEFICIARYNAME,'#') as ISSUEBENEFICIARYNAME,";
                    lcSqlstatement += "FINJV.enduserid, SUBUSERMAST.SUBUSERCODE, SUBUSERMAST.SUBUSERDESC,";
                    lcSqlstatement += "(SELECT  FINJV.PROCESSUSER FROM DUAL) AS PROCESSUSER, FINJV.PROCESSUSERNAME, finledgerfile.LEDACCCODE as ledgeracccode, ";
                    lcSqlstatement += "(CASE WHEN Nvl(TRIM(FINJV.ledduedate),'#') ='#' THEN '#' ELSE TO_CHAR(FINJV.ledduedate,'DD/MM/YYYY') END ) AS DUEDATE1, FINJV.CHEQUEFAVOUR, FINJV.BENEFICIARYNAME AS BENEFICIARY,";
                    // The flag is N only when depositsys is '1'. Any other value, null included,
                    // gives Y, because a null IN test is not true and falls to ELSE.
                    lcSqlstatement += "(CASE WHEN Nvl(TRIM(FINJV.mortorderdate),'#') ='#' THEN '#' ELSE TO_CHAR(FINJV.mortorderdate,'DD/MM/YYYY') END ) AS MORTORDERDATE1, Nvl(TRIM(FINJV.CHEQUENO),'#') AS CHEQUENO, NVL(TO_CHAR(FINJV.CHEQUEDATE,'DD/MM/YYYY'),' ') AS CHEQUEDATE, FINJV.CHEQUESTATUS,  CASE WHEN finledgerfile.depositsys IN ('" + "1" + "') THEN 'N' ELSE 'Y' END as DEPSYSLEDGERFLAG,";
                    lcSqlstatement += "branchmast2.branchname as BRANCHNAME2, NVL(FINJV.ADVTONAME,' ') as ADVTONAME, NVL(TO_CHAR(FINJV.EFFECTFROMDATE,'DD/MM/YYYY'),' ') as EFFECTFROMDATE, NVL(FINJV.OURAUTH1BY,' ') AS OURAUTH1BY, NVL(FINJV.OURAUTH2BY,' ') AS OURAUTH2BY, NVL(FINJV.OURAUTH3BY,' ') AS OURAUTH3BY,";
                    lcSqlstatement += "NVL(FINJV.THEIRAUTH1BY,' ') AS THEIRAUTH1BY, NVL(FINJV.THEIRAUTH2BY,' ') AS THEIRAUTH2BY, NVL(FINJV.THEIRAUTH3BY,' ') AS THEIRAUTH3BY,  FINLEDGERFILE.FINLEDGERFILESQ,";
                    // Missing authorisation times are replaced by the server's current date and
                    // time, so a null cannot be told apart from an authorisation made at query
                    // time.
                    lcSqlstatement = lcSqlstatement + "decode(FINJV.AUTOJVNO , " + 0 + ", '0', " + 1 + ") AS notes, NVL(FINJV.OURAUTH1DATETIME,SYSDATE) as OURAUTH1DATETIME, NVL(FINJV.OURAUTH2DATETIME,SYSDATE) as OURAUTH2DATETIME, NVL(FINJV.OURAUTH3DATETIME,SYSDATE) as OURAUTH3DATETIME, ";
                    lcSqlstatement += "finbranchisource.branchname as BRANCHNAME3, NVL(TO_CHAR(FINPAYMENTADVTRANS.advicefrom), ' ') as advicefrom,  finjv.mmstypecode, SYSDATE AS SERVERDATE,";
                    // SERVERTIME compares the HHMI of now with that of five minutes earlier.
                    // Normally now is larger and the current HH24:MI:SS is returned. Just after
                    // midnight the earlier value is larger, and the result becomes the previous
                    // day's DD-MM-YYYY plus the time five minutes back. Example: at 00:02, 2357
                    // exceeds 0002, giving yesterday's date and 23:57 with seconds.
                    lcSqlstatement += "CASE WHEN To_Number(To_Char(sysdate,'HH24MI')) =To_Number(To_Char(sysdate- 5/24/60,'HH24MI')) THEN To_Char(sysdate,'HH24:MI:SS') ELSE CASE WHEN To_Number(To_Char(sysdate,'HH24MI')) >To_Number(To_Char(sysdate- 5/24/60,'HH24MI')) THEN To_Char(sysdate,'HH24:MI:SS') ELSE To_Char(To_Date(to_char(sysdate,'DD-MM-YYYY')," + "'DD-MM-YYYY'" + ") -1,'DD-MM-YYYY')||' '|| To_Char(sysdate- 5/24/60,'HH24:MI:SS') END END AS SERVERTIME,";
                    lcSqlstatement = lcSqlstatement + "FINJV.CANUSERID as modifiedby, nvl(finjv.REMARKS,'#') as remarks, loginmast.FIRMNUMBER as QUICKCODE, FINJV.CANDATETIME as modifiedon, DECODE(Nvl(TRIM(FINJV.CANUSERID),'#') ,'#',' ',  TO_CHAR(FINJV.CANDATETIME,'DD/MM/YYYY')) AS CANDATETIME,";
                    lcSqlstatement += "NVL(PAYMENTCOUNTERUSER,'P_USER') AS PAYMENTCOUNTERUSER, NVL(RECEIPTCOUNTERUSER,'R_USER') AS RECEIPTCOUNTERUSER, NVL(GENERATEDBY,'GENERATEDBY') AS GENERATEDBY,";
                    lcSqlstatement += "FINPAYMENTADVTRANS.ADVICEDATE as ADVICEDATE, FINRECEIPTADVTRANS.ADVICEDATE as CLEARINGDATE,FINRECEIPTADVTRANS.Advicetype as advicetype,NVL(finjv.CHAINNIC,'#') as CHAINNIC,IMPSFINJV.ACKNOWLEDGEBY, IMPSFINJV.CONFIRMBY,SISTERANY,";
                    // MMSSLEDNAME is a scalar subquery on trimmed product, class, ledger and
                    // subledger. If more than one ledger row matches, Oracle raises an error and
                    // the method returns null through the catch.
                    lcSqlstatement += "NVL(finjv.CHECKLISTSERIALNO,' ') as CHECKLISTSERIALNO,FINJV.MMSLANGUAGECODE,MMS_LANGUAGE.DESCRIPTION as MMSSLANGUAGE,FINJV.PRODUCTAMOUNT,NVL(TRIM(ADVSET.TRANSCODE),' ') as TRANSCODE,ADVSET.TRANSTYPENAME,ADVSET.TRANSTYPE as ADVSETTRANSTYPE, NVL((SELECT FINLEDGERFILE.CODEINITIALS FROM FINLEDGERFILE WHERE TRIM(FINJV.MMSPRODUCTCODE) = TRIM(FINLEDGERFILE.PRODUCTCODE) AND TRIM(FINJV.MMSFINCLS) = TRIM(FINLEDGERFILE.FINCLASS) AND TRIM(FINJV.MMSLEDGERNO) = TRIM(FINLEDGERFILE.LEDGERNO) AND TRIM(FINJV.MMSSUBLEDGERNO) = TRIM(FINLEDGERFILE.SUBLEDGERNO)),' ') AS MMSSLEDNAME,LARGETRANS ";
                    // FINTRANS is joined only on its row with contrano 9999, which keeps at most
                    // one FINTRANS row per voucher for the amount fallback. The detail query below
                    // joins FINTRANS with the same limit.
                    lcSqlstatement = lcSqlstatement + " FROM finjv left join fintrans on finjv.fininsequenceno=fintrans.fininsequenceno and fintrans.contrano= " + 9999 + " LEFT JOIN loginmast ON loginmast.exchgcode=finjv.ledexchgcode LEFT JOIN branchmast ON branchmast.branchcode=loginmast.branchcode ";
                    lcSqlstatement += "LEFT JOIN finledgerfile ON finledgerfile.finclass=finjv.FINCLS AND finledgerfile.productcode=finjv.PRODUCTCODE AND finledgerfile.ledgerno=finjv.LEDGERNO AND finledgerfile.subledgerno=finjv.SUBLEDGERNO ";
                    // Only FINPARTICULAR rows whose validity range covers the transaction date are
                    // joined. If ranges overlap, the voucher appears once per matching row.
                    lcSqlstatement += "LEFT JOIN finparticular on finparticular.fininsequenceno= finjv.fininsequenceno  and finparticular.validfromdate <=finjv.transdate and finparticular.validtodate >= finjv.transdate left join productmast on productmast.productcode=finjv.productcode ";
                    // For entry user ids 99, 5555 and 7777 the user comes from PROCESSUSER instead
                    // of ENDUSERID; the detail query joins SUBUSERMAST the same way.
                    lcSqlstatement += "left join subusermast on subusermast.subusercode= case when finjv.enduserid in (99,5555,7777) then finjv.processuser else  finjv.enduserid end LEFT JOIN branchmast branchmast2 ON branchmast2.branchcode=FINJV.ledbranchcode ";
                    lcSqlstatement += "LEFT JOIN FINPAYMENTADVTRANS ON FINPAYMENTADVTRANS.finpaymentadvtransno = FINJV.finpaymentadvtransno LEFT JOIN FINRECEIPTADVTRANS ON FINRECEIPTADVTRANS.finreceiptadvtransno = FINJV.finreceiptadvtransno ";
                    lcSqlstatement += "LEFT JOIN finbranchisource ON finjv.isource = finbranchisource.branchcode ";
                    lcSqlstatement = lcSqlstatement + "LEFT JOIN MMS_LANGUAGE ON FINJV.MMSLANGUAGECODE = MMS_LANGUAGE.LANGUAGECODE LEFT JOIN IMPSFINJV ON IMPSFINJV.FININSEQUENCENO = FINJV.FININSEQUENCENO LEFT JOIN ADVSET ON FINJV.ADVSETSQ=ADVSET.ADVSETSQ WHERE 1=1  ";
                    // This condition tests the left-joined loginmast, so vouchers whose ledger
                    // exchange has no loginmast row are excluded, as with an inner join.
                    lcSqlstatement = lcSqlstatement + " AND loginmast.FIRMNUMBER = " + loLdcommon.gcFirmnumber + " ";
                    lcSqlstatement = lcSqlstatement + " AND FINJV.FINANCIALYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
                    // The base rule for every voucher is JVNUMBER above 0, JVNUMBER1 equal to 0
                    // and AUTOJVNO equal to 0. The optional fragments follow, each with its own
                    // leading AND, and the detail query appends the same ones.
                    lcSqlstatement = lcSqlstatement + "AND ((FINJV.JVNUMBER > " + 0 + " and FINJV.JVNUMBER1 = " + 0 + " AND FINJV.AUTOJVNO = " + 0 + " AND FINJV.AUTOJVNO = " + 0 + "))" + lcCondition + lcProductfilter + lcDatefilter + lcFilterquery;
                    lcSqlstatement = lcSqlstatement + lcExchaingefilter + lcBranchfilter;
                    // CODE1 is calcindicator followed by CALCINDICATORSQ zero-padded to five
                    // digits. Indicator A with sequence 42 sorts as A00042, and the padding keeps
                    // numeric order within an indicator.
                    lcSqlstatement = lcSqlstatement + "ORDER BY CODE1, CODEINITIALS, TRANSDATE ";
                    // The adapter is kept on loLdcommon so the finally block can dispose it; the
                    // detail query replaces it below.
                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                    // Every placeholder the filters wrote needs its parameter in place before Fill
                    // runs the statement.
                    AddBindValues(loLdcommon.moDataadapter.SelectCommand, laBindvalues);
                    // Fill leaves an already open connection open, so the detail query can reuse
                    // it.
                    loLdcommon.moDataadapter.Fill(loDatatable);
                    // The detail query returns one row per FINJVENTRYAUTODET entry, tied to its
                    // header by PRIMARYKEYNO. cramt, dramt and amt are all the same amount column,
                    // and drcrind gives the side. A voucher without entries still yields one row
                    // of nulls through the left join.
                    lcSqlstatement = "SELECT finjv.JVNUMBER AS PRIMARYKEYNO , finjventryautodet.drcrind as drcrind, finjventryautodet.amount as cramt, finjventryautodet.contrano as contrano, finjventryautodet.amount as dramt, finjventryautodet.amount as amt, LARGETRANS ";
                    lcSqlstatement += "FROM FINJV LEFT JOIN FINJVENTRYAUTODET on finjv.fininsequenceno=finjventryautodet.fininsequenceno LEFT JOIN FINTRANS ON FINTRANS.FININSEQUENCENO=FINJV.FININSEQUENCENO AND FINTRANS.CONTRANO = " + 9999 + " LEFT JOIN LOGINMAST ON LOGINMAST.EXCHGCODE=FINJV.LEDEXCHGCODE LEFT JOIN BRANCHMAST ON BRANCHMAST.BRANCHCODE=LOGINMAST.BRANCHCODE LEFT JOIN FINLEDGERFILE ON FINLEDGERFILE.FINCLASS=FINJV.FINCLS AND FINLEDGERFILE.PRODUCTCODE=FINJV.PRODUCTCODE AND FINLEDGERFILE.LEDGERNO=FINJV.LEDGERNO AND FINLEDGERFILE.SUBLEDGERNO=FINJV.SUBLEDGERNO LEFT JOIN FINPARTICULAR      ON FINPARTICULAR.FININSEQUENCENO= FINJV.FININSEQUENCENO  AND FINPARTICULAR.VALIDFROMDATE <=FINJV.TRANSDATE AND FINPARTICULAR.VALIDTODATE >=FINJV.TRANSDATE LEFT JOIN PRODUCTMAST ON PRODUCTMAST.PRODUCTCODE=FINJV.PRODUCTCODE LEFT JOIN SUBUSERMAST ON SUBUSERMAST.SUBUSERCODE= (CASE WHEN FINJV.ENDUSERID IN (99,5555,7777) THEN FINJV.PROCESSUSER ELSE  finjv.enduserid END) ";
                    lcSqlstatement += "LEFT JOIN BRANCHMAST BRANCHMAST2 ON BRANCHMAST2.BRANCHCODE=FINJV.LEDBRANCHCODE LEFT JOIN FINPAYMENTADVTRANS ON FINPAYMENTADVTRANS.FINPAYMENTADVTRANSNO = FINJV.FINPAYMENTADVTRANSNO LEFT JOIN FINRECEIPTADVTRANS ON FINRECEIPTADVTRANS.FINRECEIPTADVTRANSNO = FINJV.FINRECEIPTADVTRANSNO ";
                    lcSqlstatement += "LEFT JOIN FINBRANCHISOURCE ON FINJV.ISOURCE = FINBRANCHISOURCE.BRANCHCODE LEFT JOIN MMS_LANGUAGE ON FINJV.MMSLANGUAGECODE = MMS_LANGUAGE.LANGUAGECODE LEFT JOIN IMPSFINJV ON IMPSFINJV.FININSEQUENCENO = FINJV.FININSEQUENCENO LEFT JOIN ADVSET ON FINJV.ADVSETSQ=ADVSET.ADVSETSQ WHERE 1=1 ";
                    lcSqlstatement = lcSqlstatement + " AND loginmast.FIRMNUMBER = " + loLdcommon.gcFirmnumber + " ";
                    lcSqlstatement = lcSqlstatement + " AND FINJV.FINANCIALYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
                    lcSqlstatement = lcSqlstatement + "AND ((FINJV.JVNUMBER > " + 0 + " and FINJV.JVNUMBER1 = " + 0 + " AND FINJV.AUTOJVNO = " + 0 + " AND FINJV.AUTOJVNO = " + 0 + "))" + lcCondition + lcProductfilter + lcDatefilter + lcFilterquery;
                    lcSqlstatement = lcSqlstatement + lcExchaingefilter + lcBranchfilter;
                    // Unlike the header query, detail rows are limited to vouchers whose
                    // beneficiary name contains SUSPENSE in upper case, so many headers have no
                    // detail rows.
                    lcSqlstatement += " AND FINJV.BENEFICIARYNAME LIKE \'%SUSPENSE%\'";
                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                    AddBindValues(loLdcommon.moDataadapter.SelectCommand, laBindvalues);
                    loLdcommon.moDataadapter.Fill(loSubtable);
                    int i = 0;
                    // Convert.ToInt32 throws on a null LARGETRANS, which sends the whole call to
                    // the catch and a null result.
                    for (i = 0; i <= loSubtable.Rows.Count - 1; i++)
                    {
                        string lcamt = string.Empty;
                        string lccramt = string.Empty;
                        string lcdramt = string.Empty;
                        string lccontrano = string.Empty;
                        // Large transactions hold encrypted values
                        if (Convert.ToInt32(loSubtable.Rows[i]["largetrans"]) == 1)
                        {
                            // Each of the four values, the amounts and the contra number alike, is
                            // passed with tnDatasessionid and loLdcommon.
                            lcamt = EncryptDecrypt(loSubtable.Rows[i]["amt"].ToString(), tnDatasessionid, loLdcommon);
                            lccramt = EncryptDecrypt(loSubtable.Rows[i]["cramt"].ToString(), tnDatasessionid, loLdcommon);
                            lcdramt = EncryptDecrypt(loSubtable.Rows[i]["dramt"].ToString(), tnDatasessionid, loLdcommon);
                            lccontrano = EncryptDecrypt(loSubtable.Rows[i]["contrano"].ToString(), tnDatasessionid, loLdcommon);
                        }
                        else
                        {
                            lcamt = Convert.ToString(loSubtable.Rows[i]["amt"]);
                            lccramt = Convert.ToString(loSubtable.Rows[i]["cramt"]);
                            lcdramt = Convert.ToString(loSubtable.Rows[i]["dramt"]);
                            lccontrano = Convert.ToString(loSubtable.Rows[i]["contrano"]);
                        }

                        // The strings are stored back into the filled columns, so each must
                        // convert to that column's data type or the assignment throws into the
                        // catch.
                        loSubtable.Rows[i]["amt"] = lcamt;
                        loSubtable.Rows[i]["cramt"] = lccramt;
                        loSubtable.Rows[i]["dramt"] = lcdramt;
                        loSubtable.Rows[i]["contrano"] = lccontrano;
                    }

                    // Marks the rewritten rows unchanged, so the table does not report them as
                    // pending edits.
                    loSubtable.AcceptChanges();
                    // The order is fixed: index 0 is tmpchildrecord and index 1 is tmpjournallist.
                    // No DataRelation is added, so consumers match rows on PRIMARYKEYNO
                    // themselves.
                    loDataset.Tables.Add(loSubtable);
                    loDataset.Tables.Add(loDatatable);
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    lcSqlstatement = null;
                    // The success message counts header rows only; twelve vouchers give "Records :
                    // 12" whatever the detail count.
                    loLdcommon.gcErrormessage = "Records : " + loDatatable.Rows.Count;
                    return loDataset;
                }
                else
                {
                    // The finally block still disposes and clears the closed connection on this
                    // path.
                    loLdcommon.gcErrormessage = "Unable to Connect Server...Please contact Network Administrator...";
                    return null;
                }
            }
            catch (Exception exc)
            {
                // The line number stays 0 unless the stack trace text carries line information.
                int lnLineNumber = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(exc.StackTrace, @"line (\d+)"))
                {
                    // The line number is taken from the text after the first "line" in the stack
                    // trace: the digits that follow it.
                    if (System.Text.RegularExpressions.Regex.Match(exc.StackTrace, @"line (\d+)").Index > 0)
                    {
                        lnLineNumber = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(exc.StackTrace, @"line (\d+)").Groups[1].Value);
                    }
                }

                loLdcommon.gcErrormessage = "Error : " + exc.Message + Environment.NewLine + "Funcion Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + "Line Number : " + lnLineNumber.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // lcSqlstatement still holds the last statement assembled, so the header or detail
                // SQL being run at the time of the failure goes into the log with the firm and the
                // user id joined to the login IP address.
                loLdcommon.WriteToErrorLog("Dump File", exc.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlstatement);
                return null;
            }
            finally
            {
                // Runs on every exit, success included. The adapter and connection are disposed
                // and both fields set to null, so loLdcommon holds no usable connection
                // afterwards.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Turns a pipe-separated list into comma-separated named placeholders and records each
        /// value in taBindvalues under the same name without the colon. Names are the prefix plus
        /// the index, so each prefix may be used once per bind list to keep names unique.
        /// </summary>
        private static string BuildInList(string tcValues, string tcPrefix, List<KeyValuePair<string, string>> taBindvalues)
        {
            // A null tcValues throws here and ends in the caller's catch. An empty string yields
            // one entry, so the IN list gets a single placeholder bound to an empty value.
            string[] laValues = tcValues.Split('|');
            string[] laNames = new string[laValues.Length];
            for (int lnIndex = 0; lnIndex < laValues.Length; lnIndex++)
            {
                string lcValue = laValues[lnIndex].Trim();
                // One pair of surrounding single quotes is removed, so 'B01' and B01 both bind as
                // B01. A quote on one side only is kept as data.
                if (lcValue.Length >= 2 && lcValue[0] == '\'' && lcValue[lcValue.Length - 1] == '\'')
                    lcValue = lcValue.Substring(1, lcValue.Length - 2);
                // Example: prefix exc with "E1|E2|E3" gives names exc0, exc1 and exc2 and returns
                // ":exc0,:exc1,:exc2".
                string lcName = tcPrefix + lnIndex.ToString();
                laNames[lnIndex] = ":" + lcName;
                taBindvalues.Add(new KeyValuePair<string, string>(lcName, lcValue));
            }

            return string.Join(",", laNames);
        }

        /// <summary>
        /// Adds every collected pair to the command as a string-valued parameter. It is called once
        /// per command, because the list is shared and each call adds all pairs.
        /// </summary>
        private static void AddBindValues(OracleCommand toCommand, List<KeyValuePair<string, string>> taBindvalues)
        {
            // Binding by name matches :brn0 and the rest to parameters by name rather than by the
            // order they were added, which ODP.NET uses by default.
            toCommand.BindByName = true;
            foreach (KeyValuePair<string, string> loBind in taBindvalues)
            {
                toCommand.Parameters.Add(new OracleParameter(loBind.Key, loBind.Value));
            }
        }
    }
}
