/*
 * Builds and runs an Oracle query that lists cheque bounce charge entries for a firm, then hands
 * the rows back as a DataTable. The method first checks the session's open connection, the process
 * bitness, the charge amount, the four GST account codes and the output folder. It then turns the
 * session's branch and dealer settings on loLdcommon into SQL filter fragments and splices them
 * into a two-part UNION ALL query. After the fill, rows flagged with flagname 1 have their code
 * columns passed through EncryptDecrypt, and a copy of the table is returned. Failures set
 * gcErrormessage and return null, and the finally block disposes and clears the shared adapter and
 * connection on every exit.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using System.Text.RegularExpressions;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// Returns a fresh DataTable on success, or null on any check failure, empty result or
        /// exception, with loLdcommon.gcErrormessage describing the outcome. The caller must pass a
        /// loLdcommon whose gcConn is already open. The method never reopens it and leaves gcConn
        /// null afterwards, so each later call needs a new connection. Every text value spliced
        /// into the SQL goes through Quotesqlvalue.
        /// </summary>
        public DataTable Chequebouncecharge(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, double tnChargeamount, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, string tcOffsetaccount, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, string tcCgstchargecode, string tcSgstchargecode, string tcIgstchargecode, string tcUgstchargecode, int tnUseChqbouncenarration, int tnSeperateentry)
        {
            // lcSqlstring starts empty rather than unassigned because the catch block logs it. A
            // failure partway through building the query logs the partial text.
            string lcSqlstring = string.Empty, lcMasterpath, lcBranchconnect, lcBranchconnect1, lcDealerconnect;
            // Stays null until every check has passed, so each early return hands back null.
            DataTable loDatatable = null;

            try
            {
                // The method only checks the state and does not open the connection. Even on this
                // early return, the finally block still disposes the caller's connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Oracle Connection string is not set • Open Connection is false";
                    return loDatatable = null;
                }
                // Only a 32-bit process on a 64-bit OS is rejected. A 32-bit process on a 32-bit
                // OS carries on.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Operating System is 64 bit, You are running 32 bit system";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return loDatatable = null;
                    }
                }
                // Zero and negative charges are rejected. The same amount later fills the five
                // amount columns of every returned row.
                if (tnChargeamount <= 0)
                {
                    loLdcommon.gcErrormessage = "Please enter cheque bounce charges.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable = null;
                }
                // The four GST account codes are checked in the order CGST, SGST, IGST, UGST. Only
                // the first missing one is reported. A code made of spaces passes, because only
                // null and empty are tested.
                if (string.IsNullOrEmpty(tcCgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please enter CGST charges account.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable = null;
                }
                if (string.IsNullOrEmpty(tcSgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please enter SGST charges account.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable = null;
                }
                if (string.IsNullOrEmpty(tcIgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please enter IGST charges account.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable = null;
                }
                if (string.IsNullOrEmpty(tcUgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Please enter UGST charges account.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable = null;
                }
                // An empty or all-space path falls back to the system temp folder. Any other value
                // is used trimmed.
                if (tcFilepath.Trim() == "")
                {
                    lcMasterpath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcMasterpath = tcFilepath.Trim();
                }
                // When the folder cannot be created, this path sets no message of its own, so
                // gcErrormessage holds whatever Createdirectory left there.
                if (loLdcommon.Createdirectory(lcMasterpath) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable = null;
                }

                // These fragments stay empty unless gcBranchid starts with "1" and is not "1MAST".
                // In that case the query runs for the whole firm with no branch or dealer
                // restriction.
                lcBranchconnect = "";
                lcBranchconnect1 = "";
                lcDealerconnect = "";

                #region Filter

                // gcBranchid must be at least one character long. An empty value makes Substring
                // throw, which ends in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "1")
                {
                    if (loLdcommon.gcBranchid != "1MAST")
                    {
                        // When gnSubho is 1, the filter covers a set of branches taken from
                        // gaSubbranchho. Otherwise it covers only the single gcBranchcode.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int FilterI = 0;

                            #region Branch Ho Filter

                            // The branch list is written out as explicit OR comparisons when
                            // gaSubbranchho has at most 75 entries or gnIndividuallogin is 1.
                            // Otherwise the branches are resolved on the server through a
                            // usersettings subquery.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin == 1))
                            {
                                lcBranchconnect = " and (";
                                lcBranchconnect1 = " and (";
                                FilterI = 0;
                                // Example trace with {"B1","B2",""}. Entry 0 adds the B1
                                // comparison, and because "B2" follows, it adds " or ". Entry 1
                                // adds the B2 comparison, then sees the blank entry and writes
                                // ")". The result is " and ( trim(altaccountmaster.branchcode) =
                                // 'B1' or BRANCHCODE…". The closing parenthesis is written only
                                // when a blank entry follows a filled one.
                                for (FilterI = 0; FilterI <= loLdcommon.gaSubbranchho.Length - 1; FilterI++)
                                {
                                    lcBranchconnect = lcBranchconnect + " trim(altaccountmaster.branchcode) = '" + Quotesqlvalue(loLdcommon.gaSubbranchho[FilterI]) + "'";
                                    lcBranchconnect1 = lcBranchconnect1 + "BRANCHCODE = '" + Quotesqlvalue(loLdcommon.gaSubbranchho[FilterI]) + "'";
                                    if (FilterI + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[FilterI + 1].Trim() != string.Empty)
                                        {
                                            lcBranchconnect = lcBranchconnect + " or ";
                                            lcBranchconnect1 = lcBranchconnect1 + " or ";
                                        }
                                        else
                                        {
                                            lcBranchconnect = lcBranchconnect + ")";
                                            lcBranchconnect1 = lcBranchconnect1 + ")";
                                            // Setting the index to Length ends the loop after the
                                            // increment, so entries after the first blank are
                                            // ignored.
                                            FilterI = loLdcommon.gaSubbranchho.Length;
                                        }
                                    }
                                }
                                // The dealer-side filter is built when any of these eight flags is
                                // 1. It is ANDed onto the branch filter, so a row must match both.
                                if ((loLdcommon.gnFamilyfilter == 1) ||
                                    (loLdcommon.gnSubFamilyfilter == 1) ||
                                    (loLdcommon.gnDealerfilter == 1) ||
                                    (loLdcommon.gnTeamleaderfilter == 1) ||
                                    (loLdcommon.gnIntroducerfilter == 1) ||
                                    (loLdcommon.gnRelationshipfilter == 1) ||
                                    (loLdcommon.gnCurDealerfilter == 1) ||
                                    (loLdcommon.gnCrossdealerfilter == 1))
                                {
                                    FilterI = 0;
                                    lcDealerconnect = lcDealerconnect + " and (";
                                    // For each entry, the column is picked by the first flag set,
                                    // in this order: family, subfamily, dealer, current dealer,
                                    // cross dealer, team leader, introducer. The stopping rule is
                                    // the same as the branch loop: " or " goes in before a
                                    // non-blank next entry, and ")" plus loop exit come at the
                                    // first blank one.
                                    for (FilterI = 0; FilterI <= loLdcommon.gaSubbranchcode.Length - 1; FilterI++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.familycode) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.subfamilycode) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.distributor) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.curdistributor) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer choice matches an entry against
                                            // either distributor or curdistributor, so one entry
                                            // contributes two OR-ed comparisons.
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.distributor) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "' or trim(altaccountmaster.curdistributor) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.teamleader) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.introducer) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        else
                                        {
                                            // This is reached only when gnRelationshipfilter is
                                            // the flag that let the block run, because every other
                                            // of the eight flags is tested above.
                                            lcDealerconnect = lcDealerconnect + " trim(altaccountmaster.relationshipmgr) = '" + Quotesqlvalue(loLdcommon.gaSubbranchcode[FilterI]) + "'";
                                        }
                                        if (FilterI + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[FilterI + 1].Trim() != string.Empty)
                                            {
                                                lcDealerconnect = lcDealerconnect + " or ";
                                            }
                                            else
                                            {
                                                lcDealerconnect = lcDealerconnect + ")";
                                                FilterI = loLdcommon.gaSubbranchcode.Length;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For long branch lists, the server works out the branches from
                                // branch and usersettings rows for this firm and user where
                                // branchhomanagement is 1 and branchho is not '-'. Firm number and
                                // user id are quoted before they are spliced in.
                                lcBranchconnect = " and (";
                                lcBranchconnect = lcBranchconnect + " altaccountmaster.branchcode in (select a.branchcode from branch a, usersettings b";
                                lcBranchconnect = lcBranchconnect + " where b.branchhomanagement = 1 and a.branchho = b.branchho and b.branchho <> '-'";
                                lcBranchconnect = lcBranchconnect + " and b.firmnumber = '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "' and b.userid = '" + Quotesqlvalue(loLdcommon.gcUserid) + "'" + ")";
                                lcBranchconnect = lcBranchconnect + ")";

                                // lcBranchconnect1 mirrors the same subquery against
                                // branchmaster.branchcode. Only lcBranchconnect and
                                // lcDealerconnect are appended to the query below.
                                lcBranchconnect1 = " and (";
                                lcBranchconnect1 = lcBranchconnect1 + " branchmaster.branchcode in (select a.branchcode from branch as a, usersettings as b";
                                lcBranchconnect1 = lcBranchconnect1 + " where b.branchhomanagement = 1 and a.branchho = b.branchho and b.branchho <> '-'";
                                lcBranchconnect1 = lcBranchconnect1 + " and b.firmnumber = '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "' and b.userid = '" + Quotesqlvalue(loLdcommon.gcUserid) + "'" + ")";
                                lcBranchconnect1 = lcBranchconnect1 + ")";
                            }

                            #endregion Branch Ho Filter
                        }
                        else
                        {
                            // Outside the sub-HO case, the filter is a single equality on the
                            // session's branch code.
                            lcBranchconnect = " and altaccountmaster.branchcode = '" + Quotesqlvalue(loLdcommon.gcBranchcode) + "'";
                            lcBranchconnect1 = " and branchmaster.branchcode = '" + Quotesqlvalue(loLdcommon.gcBranchcode) + "'";
                        }
                    }
                }

                #endregion Filter

                // The table is created only after all checks have passed, so the earlier exits
                // return null rather than an empty table.
                loDatatable = new DataTable();

                // The charge amount goes in as a quoted literal, so all five amount columns come
                // back as text. For example, 150 gives '150' in each one. ToString uses the
                // current culture, so a comma-decimal culture writes 150.5 as '150,5'.
                lcSqlstring = lcSqlstring + " SELECT distinct";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Vocbase,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Amount,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Forgnamount,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Chargeamount,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Debitamount,";
                // NVL turns a null flagname into 0. This gives the decoding loop below a number to
                // convert for every row.
                lcSqlstring = lcSqlstring + " NVL(altaccountmaster.flagname,0) As Flagname,";

                // With tnSeperateentry 0, the first part gets Srno 3 and a fixed Trantype of
                // '2699'. Any other value gives Srno 2 and a Trantype worked out per cheque. The
                // second part uses Srno 1 only when the value is exactly 1, so a value of 2 yields
                // Srno 2 here and Srno 3 there.
                if (tnSeperateentry == 0)
                {

                    lcSqlstring = lcSqlstring + " 3 As Srno,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.altcode As Altcode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN (altaccountmaster.areacode IS NULL or altaccountmaster.areacode = '') THEN 'AREA NOT FOUND' ELSE altaccountmaster.areacode END As Areacode,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.branchcode As Branchcode,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.salesmancode As Salesmancode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.familycode IS NULL THEN '-' ELSE altaccountmaster.familycode END As Familycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.subfamilycode IS NULL THEN '-' ELSE altaccountmaster.subfamilycode END As Subfamilycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.distributor IS NULL THEN '-' ELSE altaccountmaster.distributor END As Distributor,";
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "' As Firmnumber,";
                    // Branchjoin returns the branch filter text itself as a column value.
                    // Quotesqlvalue doubles its inner quotes, so " = 'B1'" is sent as " = ''B1''"
                    // and comes back from Oracle as the original text.
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(lcBranchconnect) + "' As Branchjoin,";
                    // The date is written with the month abbreviation of the current .NET culture
                    // and read back with DD-MON-YYYY. The two must agree with the Oracle session's
                    // date language for to_Date to parse it.
                    lcSqlstring = lcSqlstring + " to_Date('" + tdStartdate.ToString("dd-MMM-yyyy") + "',  'DD-MON-YYYY') As Startdate,";
                    lcSqlstring = lcSqlstring + " to_Date('" + tdEnddate.ToString("dd-MMM-yyyy") + "', 'DD-MON-YYYY') As Enddate,";
                    lcSqlstring = lcSqlstring + " '" + loLdcommon.gnFinancialyear.ToString() + "' As Financialyear,";
                    lcSqlstring = lcSqlstring + " '2699' As Trantype,";
                }
                else
                {
                    lcSqlstring = lcSqlstring + " 2 As Srno,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.altcode As Altcode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN (altaccountmaster.areacode IS NULL or altaccountmaster.areacode = '') THEN 'AREA NOT FOUND' ELSE altaccountmaster.areacode END As Areacode,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.branchcode As Branchcode,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.salesmancode As Salesmancode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.familycode IS NULL THEN '-' ELSE altaccountmaster.familycode END As Familycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.subfamilycode IS NULL THEN '-' ELSE altaccountmaster.subfamilycode END As Subfamilycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.distributor IS NULL THEN '-' ELSE altaccountmaster.distributor END As Distributor,";
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "' As Firmnumber,";
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(lcBranchconnect) + "' As Branchjoin,";
                    lcSqlstring = lcSqlstring + " to_Date('" + tdStartdate.ToString("dd-MMM-yyyy") + "',  'DD-MON-YYYY') As Startdate,";
                    lcSqlstring = lcSqlstring + " to_Date('" + tdEnddate.ToString("dd-MMM-yyyy") + "', 'DD-MON-YYYY') As Enddate,";
                    lcSqlstring = lcSqlstring + " '" + loLdcommon.gnFinancialyear.ToString() + "' As Financialyear,";
                    // Trantype becomes '29999' when chqbounce minus the five charge columns is
                    // non-zero, and '2699' otherwise. Example: chqbounce 1180 with charge 1000,
                    // CGST 90 and SGST 90 leaves 0 and gives '2699'. Chqbounce 1500 with the same
                    // charges leaves 320 and gives '29999'.
                    lcSqlstring = lcSqlstring + " CASE WHEN chqbankmst.chqbounce-NVL(chqbankmst.chqbouncecharge,0)-NVL(chqbankmst.igstchargeamt,0)-NVL(chqbankmst.cgstchargeamt,0)-NVL(chqbankmst.sgstchargeamt,0)-NVL(chqbankmst.ugstchargeamt,0) <> 0 THEN '29999' ELSE '2699' END As Trantype,";
                }
                // In the first part, Slcode comes from chqbankmst.chqbank. In the second part, it
                // is the account's altcode, and ORDER BY slcode sorts the combined result on this
                // column.
                lcSqlstring = lcSqlstring + " chqbankmst.chqbank As Slcode,";
                // Example: chqpaycharge 'CHG', chqpaytentry 500, chqpaybatchamount 200, dscr 'X',
                // altcode 'A1', paymentmode 'CHQ' and chqno '123' give "CHG T300 A.C X A.No. A1
                // (CHQ) No.123". NVL turns a null entry or batch amount into 0 before the
                // subtraction.
                lcSqlstring = lcSqlstring + " (m1.chqpaycharge || ' T' || (nvl(m1.chqpaytentry,0)- nvl(m1.chqpaybatchamount,0)) || ' ' || 'A.C ' || m1.dscr || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Narrline2,";
                lcSqlstring = lcSqlstring + " (m1.chqbouncecharge || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Narrline3,";
                lcSqlstring = lcSqlstring + " (m1.Igstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Narrline4,";
                // The aliases do not follow their source texts. Chequebounce carries
                // cgstchargetext, Cgstcharge carries cgstchargetext1 and Igstcharge carries
                // cgstchargetext2. Consumers must read these columns by alias exactly as listed
                // here.
                lcSqlstring = lcSqlstring + " (m1.cgstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Chequebounce,";
                lcSqlstring = lcSqlstring + " (m1.sgstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Sgstcharge,";
                lcSqlstring = lcSqlstring + " (m1.ugstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Ugstcharge,";
                lcSqlstring = lcSqlstring + " (m1.cgstchargetext1 || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Cgstcharge,";
                lcSqlstring = lcSqlstring + " (m1.cgstchargetext2 || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Igstcharge";

                // The first part reaches altaccountmaster through branchmaster.hocode, so each row
                // is tied to the head-office account of the cheque's branch rather than to the
                // cheque's own account.
                lcSqlstring = lcSqlstring + " FROM branchmaster,chqbankmst,altaccountmaster, msubbalmaster m1";
                lcSqlstring = lcSqlstring + " WHERE altaccountmaster.firmnumber = '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "'";
                lcSqlstring = lcSqlstring + " AND chqbankmst.firmnumber = altaccountmaster.firmnumber";
                lcSqlstring = lcSqlstring + " And chqbankmst.branchcode = altaccountmaster.branchcode";
                lcSqlstring = lcSqlstring + " and branchmaster.hocode = altaccountmaster.altcode";
                lcSqlstring = lcSqlstring + " And chqbankmst.branchcode = branchmaster.branchcode";
                // msubbalmaster is matched on branch, slcode and firm, and only its
                // transactiontype '9' rows are taken. This row supplies the narration texts and
                // the payment mode.
                lcSqlstring = lcSqlstring + " and chqbankmst.branchcode = m1.branchcode";
                lcSqlstring = lcSqlstring + " and chqbankmst.slcode = m1.slcode";
                lcSqlstring = lcSqlstring + " and chqbankmst.firmnumber = m1.firmnumber";
                lcSqlstring = lcSqlstring + " and m1.transactiontype = '9'";
                // A cheque is listed only when at least one of its five charge columns is non-zero
                // once NVL has turned null into 0.
                lcSqlstring = lcSqlstring + " And  (NVL(chqbankmst.chqbouncecharge,0) <> 0 OR NVL(chqbankmst.sgstchargeamt,0) <> 0 OR NVL(chqbankmst.igstchargeamt,0) <> 0 OR NVL(chqbankmst.cgstchargeamt,0) <> 0 OR NVL(chqbankmst.ugstchargeamt,0) <> 0)";
                // Cheques whose vochead is one of these four values are left out. The second part
                // also leaves out '2999'.
                lcSqlstring = lcSqlstring + " And (chqbankmst.vochead <> '1000' And chqbankmst.vochead <> '2000' And chqbankmst.vochead <> '3000' And chqbankmst.vochead <> '4000')";
                // Accounts whose writeoffflag is '1' are excluded. A null flag counts as not
                // written off.
                lcSqlstring = lcSqlstring + " and (altaccountmaster.writeoffflag IS NULL or altaccountmaster.writeoffflag <> '1')";
                // When no filter applies, both fragments are empty strings and nothing is added.
                lcSqlstring = lcSqlstring + lcBranchconnect + lcDealerconnect;

                // DISTINCT removes duplicates only within each part. UNION ALL keeps every row of
                // both parts, so one cheque can appear once from each side.
                lcSqlstring = lcSqlstring + " UNION ALL";

                lcSqlstring = lcSqlstring + " SELECT distinct";

                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Vocbase,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Amount,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Forgnamount,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Chargeamount,";
                lcSqlstring = lcSqlstring + " '" + tnChargeamount.ToString() + "' As Debitamount,";
                lcSqlstring = lcSqlstring + " NVL(altaccountmaster.flagname,0) As Flagname,";

                if (tnSeperateentry == 1)
                {
                    lcSqlstring = lcSqlstring + " 1 As Srno,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.altcode As Altcode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN (altaccountmaster.areacode IS NULL or altaccountmaster.areacode = '') THEN 'AREA NOT FOUND' ELSE altaccountmaster.areacode END As Areacode,";
                    // The second part takes Branchcode from the cheque row, while the first part
                    // takes it from the head-office account.
                    lcSqlstring = lcSqlstring + " chqbankmst.Branchcode As Branchcode,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.salesmancode As Salesmancode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.familycode IS NULL THEN '-' ELSE altaccountmaster.familycode END As Familycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.subfamilycode IS NULL THEN '-' ELSE altaccountmaster.subfamilycode END As Subfamilycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.distributor IS NULL THEN '-' ELSE altaccountmaster.distributor END As Distributor,";
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "' As Firmnumber,";
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(lcBranchconnect) + "' As Branchjoin,";
                    lcSqlstring = lcSqlstring + " to_Date('" + tdStartdate.ToString("dd-MMM-yyyy") + "',  'DD-MON-YYYY') As Startdate,";
                    lcSqlstring = lcSqlstring + " to_Date('" + tdEnddate.ToString("dd-MMM-yyyy") + "', 'DD-MON-YYYY') As Enddate,";
                    lcSqlstring = lcSqlstring + " '" + loLdcommon.gnFinancialyear.ToString() + "' As Financialyear,";
                    lcSqlstring = lcSqlstring + " CASE WHEN chqbankmst.chqbounce-NVL(chqbankmst.chqbouncecharge,0)-NVL(chqbankmst.igstchargeamt,0)-NVL(chqbankmst.cgstchargeamt,0)-NVL(chqbankmst.sgstchargeamt,0)-NVL(chqbankmst.ugstchargeamt,0) <> 0 THEN '29999' ELSE '2699' END As Trantype,";
                }
                else
                {
                    lcSqlstring = lcSqlstring + " 3 As Srno,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.altcode As Altcode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN (altaccountmaster.areacode IS NULL or altaccountmaster.areacode = '') THEN 'AREA NOT FOUND' ELSE altaccountmaster.areacode END As Areacode,";
                    lcSqlstring = lcSqlstring + " chqbankmst.Branchcode As Branchcode,";
                    lcSqlstring = lcSqlstring + " altaccountmaster.salesmancode As Salesmancode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.familycode IS NULL THEN '-' ELSE altaccountmaster.familycode END As Familycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.subfamilycode IS NULL THEN '-' ELSE altaccountmaster.subfamilycode END As Subfamilycode,";
                    lcSqlstring = lcSqlstring + " CASE WHEN altaccountmaster.distributor IS NULL THEN '-' ELSE altaccountmaster.distributor END As Distributor,";
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "' As Firmnumber,";
                    lcSqlstring = lcSqlstring + " '" + Quotesqlvalue(lcBranchconnect) + "' As Branchjoin,";
                    lcSqlstring = lcSqlstring + " to_Date('" + tdStartdate.ToString("dd-MMM-yyyy") + "',  'DD-MON-YYYY') As Startdate,";
                    lcSqlstring = lcSqlstring + " to_Date('" + tdEnddate.ToString("dd-MMM-yyyy") + "', 'DD-MON-YYYY') As Enddate,";
                    lcSqlstring = lcSqlstring + " '" + loLdcommon.gnFinancialyear.ToString() + "' As Financialyear,";
                    lcSqlstring = lcSqlstring + " '2699' As Trantype,";
                }
                lcSqlstring = lcSqlstring + " altaccountmaster.altcode As Slcode,";
                lcSqlstring = lcSqlstring + " (m1.chqpaycharge || ' T' || (nvl(m1.chqpaytentry,0)- nvl(m1.chqpaybatchamount,0)) || ' ' || 'A.C ' || m1.dscr || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Narrline2,";
                lcSqlstring = lcSqlstring + " (m1.chqbouncecharge || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Narrline3,";
                lcSqlstring = lcSqlstring + " (m1.Igstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Narrline4,";
                lcSqlstring = lcSqlstring + " (m1.cgstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Chequebounce,";
                lcSqlstring = lcSqlstring + " (m1.sgstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Sgstcharge,";
                lcSqlstring = lcSqlstring + " (m1.ugstchargetext || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Ugstcharge,";
                lcSqlstring = lcSqlstring + " (m1.cgstchargetext1 || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Cgstcharge,";
                lcSqlstring = lcSqlstring + " (m1.cgstchargetext2 || ' A.No. ' || chqbankmst.altcode || ' (' || m1.paymentmode || ')' || ' No.' || chqbankmst.chqno) As Igstcharge";

                lcSqlstring = lcSqlstring + " FROM chqbankmst,altaccountmaster, msubbalmaster m1";
                lcSqlstring = lcSqlstring + " WHERE altaccountmaster.firmnumber = '" + Quotesqlvalue(loLdcommon.gcFirmnumber) + "'";
                lcSqlstring = lcSqlstring + " AND chqbankmst.firmnumber = altaccountmaster.firmnumber";
                // The second part joins the cheque straight to its own account through altcode,
                // without branchmaster.
                lcSqlstring = lcSqlstring + " and chqbankmst.altcode = altaccountmaster.altcode";
                lcSqlstring = lcSqlstring + " and chqbankmst.branchcode = m1.branchcode";
                lcSqlstring = lcSqlstring + " and chqbankmst.slcode = m1.slcode";
                lcSqlstring = lcSqlstring + " and chqbankmst.firmnumber = m1.firmnumber";
                lcSqlstring = lcSqlstring + " and m1.transactiontype = '9'";
                lcSqlstring = lcSqlstring + " And  (NVL(chqbankmst.chqbouncecharge,0) <> 0 OR NVL(chqbankmst.sgstchargeamt,0) <> 0 OR NVL(chqbankmst.igstchargeamt,0) <> 0 OR NVL(chqbankmst.cgstchargeamt,0) <> 0 OR NVL(chqbankmst.ugstchargeamt,0) <> 0)";
                lcSqlstring = lcSqlstring + " And (chqbankmst.vochead <> '1000' And chqbankmst.vochead <> '2000' And chqbankmst.vochead <> '3000' And chqbankmst.vochead <> '4000' And chqbankmst.vochead <> '2999')";
                lcSqlstring = lcSqlstring + " and (altaccountmaster.writeoffflag IS NULL or altaccountmaster.writeoffflag <> '1')";
                lcSqlstring = lcSqlstring + lcBranchconnect + lcDealerconnect;
                // The ORDER BY applies to the whole union.
                lcSqlstring = lcSqlstring + " ORDER BY slcode";

                // The adapter is stored on loLdcommon, and the finally block disposes it and sets
                // it to null.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);

                // Fill runs the query on the already open connection, and that connection stays
                // open for the close below.
                loLdcommon.moDataadapter.Fill(loDatatable);

                // An empty result is reported as null with a message, not as an empty table.
                // Callers must test for null.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "Data does not exists  *  No Data can be viewed";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return loDatatable = null;
                }
                loDatatable.TableName = "Merchtrial";

                string lcAltcode = string.Empty;
                string lcAreacode = string.Empty;
                string lcBranchcode = string.Empty;
                string lcSalesmancode = string.Empty;

                // Rows with flagname 1 have their four code columns decoded through EncryptDecrypt.
                // All other rows are taken as stored. Both kinds are trimmed before being written
                // back.
                for (int lnProcessrows = 0; lnProcessrows <= loDatatable.Rows.Count - 1; lnProcessrows++)
                {
                    // Convert.ToInt32 relies on the NVL above, so a null flagname becomes 0. A
                    // non-numeric flagname would throw and end in the catch block.
                    if (Convert.ToInt32(loDatatable.Rows[lnProcessrows]["flagname"]) == 1)
                    {
                        // The session id and loLdcommon are passed through to EncryptDecrypt
                        // unchanged for each of the four columns.
                        lcAltcode = EncryptDecrypt((loDatatable.Rows[lnProcessrows]["Altcode"]).ToString(), tnDatasessionid, loLdcommon);
                        lcAreacode = EncryptDecrypt((loDatatable.Rows[lnProcessrows]["Areacode"]).ToString(), tnDatasessionid, loLdcommon);
                        lcBranchcode = EncryptDecrypt((loDatatable.Rows[lnProcessrows]["Branchcode"]).ToString(), tnDatasessionid, loLdcommon);
                        lcSalesmancode = EncryptDecrypt((loDatatable.Rows[lnProcessrows]["Salesmancode"]).ToString(), tnDatasessionid, loLdcommon);
                    }
                    else
                    {
                        lcAltcode = Convert.ToString(loDatatable.Rows[lnProcessrows]["Altcode"]);
                        lcAreacode = Convert.ToString(loDatatable.Rows[lnProcessrows]["Areacode"]);
                        lcBranchcode = Convert.ToString(loDatatable.Rows[lnProcessrows]["Branchcode"]);
                        lcSalesmancode = Convert.ToString(loDatatable.Rows[lnProcessrows]["Salesmancode"]);
                    }
                    // The value goes back into the same row and column, so later readers see the
                    // decoded and trimmed text in place.
                    loDatatable.Rows[lnProcessrows]["Altcode"] = lcAltcode.Trim();
                    loDatatable.Rows[lnProcessrows]["Areacode"] = lcAreacode.Trim();
                    loDatatable.Rows[lnProcessrows]["Branchcode"] = lcBranchcode.Trim();
                    loDatatable.Rows[lnProcessrows]["Salesmancode"] = lcSalesmancode.Trim();
                }

                // The connection is closed here, and the finally block then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // From this point, an exception would log no SQL text in the catch block.
                lcSqlstring = null;

                // On success, the message holds the count with no separator, for example "Row
                // Count12".
                loLdcommon.gcErrormessage = "Row Count" + loDatatable.Rows.Count.ToString();
                // The caller gets a new table built from the default view. With no filter or sort
                // set on that view, it has the same rows in the same order as loDatatable.
                return loDatatable.DefaultView.ToTable();
            }
            catch (Exception e)
            {
                string lcLineno = string.Empty;
                if (Regex.IsMatch(e.StackTrace, @"line \d+"))
                {
                    if (Regex.Match(e.StackTrace, @"line \d+").Index > 0)
                    {
                        lcLineno = e.StackTrace.Substring(e.StackTrace.IndexOf("line", 0) + 5);
                    }
                }

                // The message combines the exception text, this method's name and the extracted
                // line text, and the same message is written to the error log.
                loLdcommon.gcErrormessage = "Error is:" + e.Message + System.Environment.NewLine + "Routinename: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " " + "Linenumber:" + lcLineno;
                // The log call also receives the stack trace and the SQL built so far, which is
                // empty if the failure came before the query was started.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", "9999", lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Every exception inside the try ends here with a null result instead of
                // propagating.
                return loDatatable = null;
            }
            finally
            {
                // The finally block runs on each return above, including the early check failures.
                // It disposes the shared adapter and connection and sets both to null on
                // loLdcommon.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside an SQL string literal: O'Neil
        /// becomes O''Neil. Null returns null, which C# concatenation turns into an empty string.
        /// </summary>
        private static string Quotesqlvalue(string tcValue)
        {
            return tcValue == null ? null : tcValue.Replace("'", "''");
        }
    }
}
