/*
 * Reads the master_files rows whose record source is UNREGBRK and entry type AR, for a date range
 * inside the current financial year, and writes them to a tab-separated text file. Inside each
 * series prefix the rows are written one by one, and a balancing "OB" line against the offset
 * account follows when debits and credits differ. Each detail row written is also queued in four
 * parallel lists. After the file is complete, those lists drive three array-bound updates of
 * posted_outstanding in a single transaction. The method reads and changes state held on
 * loLdcommon: the connection, the data adapter and gcErrormessage, whose "00" prefix marks
 * success. The connection is always disposed and cleared before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;


namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        #region Unregisteredsubbroker
        /// <summary>
        /// Returns a copy of the fetched rows, with client and branch codes decoded, and sets
        /// tcOutputfile to the file written. On failure it returns null, leaves tcOutputfile null
        /// and reports the reason in loLdcommon.gcErrormessage. The parameters it reads are the
        /// date range, the session id, the file path, the offset account and the transfer XML file;
        /// the filter settings come from loLdcommon.
        /// </summary>
        public DataTable Unregisteredsubbroker(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon
            , int tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode
            , string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcOffsetaccount
            , out string tcOutputfile
            , int tnProductcode, string tcProducttype, string tcBackend, Ldmasters.ldclasslibrary loLdmasters
            , string tcTransferxmlfile)
        {
            string lcSql = string.Empty;
            // One command is created from the shared connection and reused by all three updates at
            // the end. Its transaction stays null until those updates begin.
            OracleCommand loCommand = loLdcommon.gcConn.CreateCommand();
            OracleTransaction loOraTran = null;
            loCommand.Transaction = loOraTran;
            DataTable ldtRetval;
            try
            {
                // The out parameter is assigned before any early return, because C# requires it to
                // be set on every path out of the method.
                tcOutputfile = null;
                // Nothing is attempted on a closed connection. The finally block still disposes
                // the connection and clears it on this path.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database connection is not open.";
                    return null;
                }

                // A 32-bit process running on a 64-bit OS is refused. A 32-bit OS, or a 64-bit
                // process, passes this check.
                if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "Please run the application as a 64 bit process.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }

                // Setup parameter group 5 supplies the financial year bounds, read from the
                // datefrom and dateto columns of the first row.
                DataTable ldtFinancial = loLdcommon.getsetupparameters(tnDatasessionid, 5);
                // getsetupparameters reports success through gcErrormessage starting with "00".
                // Any other prefix leaves its own message in place, and the method returns null.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != "00")
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtFinancial != null) ldtFinancial.Dispose();
                    ldtFinancial = null;
                    return null;
                }

                // The bounds are inclusive. For a year of 1 April to 31 March, an end date of 31
                // March passes and 1 April of the next year fails.
                if (tdEnddate < Convert.ToDateTime(ldtFinancial.Rows[0]["datefrom"]) || tdEnddate > Convert.ToDateTime(ldtFinancial.Rows[0]["dateto"]))
                {
                    loLdcommon.gcErrormessage = "End date is not within the financial year.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtFinancial != null) ldtFinancial.Dispose();
                    ldtFinancial = null;
                    return null;
                }

                if (tdStartdate < Convert.ToDateTime(ldtFinancial.Rows[0]["datefrom"]) || tdStartdate > Convert.ToDateTime(ldtFinancial.Rows[0]["dateto"]))
                {
                    loLdcommon.gcErrormessage = "Start date is not within the financial year.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtFinancial != null) ldtFinancial.Dispose();
                    ldtFinancial = null;
                    return null;
                }

                // Both dates are already inside the year here, so only their order is left to
                // check. Equal dates are allowed and select a single day.
                if (tdStartdate > tdEnddate)
                {
                    loLdcommon.gcErrormessage = "Start date cannot be greater than end date.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtFinancial != null) ldtFinancial.Dispose();
                    ldtFinancial = null;
                    return null;
                }

                // Every balancing "OB" line, and every detail line with no transfer match, posts
                // to this account, so it must not be empty.
                if (string.IsNullOrEmpty(tcOffsetaccount))
                {
                    loLdcommon.gcErrormessage = "Offset account is not specified.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtFinancial != null) ldtFinancial.Dispose();
                    ldtFinancial = null;
                    return null;
                }

                // The file is checked before any query runs, because ReadXml below loads the
                // account mapping from it.
                if (!File.Exists(tcTransferxmlfile))
                {
                    loLdcommon.gcErrormessage = "Transfer file " + tcTransferxmlfile + " not found.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtFinancial != null) ldtFinancial.Dispose();
                    ldtFinancial = null;
                    return null;
                }

                string outputPath;
                // A blank path sends the output to the user's temp folder.
                if (tcFilepath.Trim() == string.Empty)
                {
                    outputPath = Path.GetTempPath();
                }
                else
                {
                    outputPath = tcFilepath.Trim();
                }

                // If the output directory cannot be created, the method returns null without
                // setting its own message.
                if (!loLdcommon.Createdirectory(outputPath))
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }

                DataTable ldtContract = new DataTable();
                List<OracleParameter> lstSelectparams = new List<OracleParameter>();
                string lcSubbranchSql = "";
                string lcUserSubbranchSql = "";
                string lcRepbranchcode = "";
                // A sub-branch restriction is built only when gcBranchid starts with "0" and is
                // not "0000000000". Any other branch id leaves lcSubbranchSql and lcRepbranchcode
                // empty, so the query covers the whole firm.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "0")
                {
                    if (loLdcommon.gcBranchid != "0000000000")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnCount = 0;
                            // The explicit sub-branch list is used when there are at most 75
                            // entries or an individual login is set. Otherwise the restriction
                            // falls back to the firm and user id below.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcUserSubbranchSql = " and sub_branch_code in (";
                                lcSubbranchSql = " and sub_branch_code in (";
                                // A bind parameter is added for each entry, and the list closes at
                                // the first blank entry that follows. Example: {"A","B",""} gives
                                // " and sub_branch_code in (:subbranch0,:subbranch1)", with
                                // subbranch0="A" and subbranch1="B".
                                for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchho.Length - 1; lnCount++)
                                {
                                    lcUserSubbranchSql = lcUserSubbranchSql + "'" + loLdcommon.gaSubbranchho[lnCount] + "',";
                                    lcSubbranchSql = lcSubbranchSql + ":subbranch" + lnCount.ToString();
                                    lstSelectparams.Add(new OracleParameter("subbranch" + lnCount.ToString(), loLdcommon.gaSubbranchho[lnCount]));
                                    if ((lnCount + 1) <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnCount + 1].Trim() != string.Empty)
                                        {
                                            lcUserSubbranchSql = lcUserSubbranchSql + ",";
                                            lcSubbranchSql = lcSubbranchSql + ",";
                                        }
                                        else
                                        {
                                            lcUserSubbranchSql = lcUserSubbranchSql + ")";
                                            lcSubbranchSql = lcSubbranchSql + ")";
                                            break;
                                        }
                                    }
                                }

                                // Only the first filter flag that is set chooses the column, in
                                // this order: family, sub-family, dealer, current dealer, cross
                                // dealer, team leader, introducer. gnRelationshipfilter on its own
                                // falls through to sub_branch_code.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    lnCount = 0;
                                    lcRepbranchcode = lcRepbranchcode + " and (";
                                    for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchcode.Length - 1; lnCount++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            // These codes are written straight into the SQL text
                                            // as literals. They are not bind parameters like the
                                            // sub-branch list.
                                            lcRepbranchcode = lcRepbranchcode + " family_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcRepbranchcode = lcRepbranchcode + " subfamily_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcRepbranchcode = lcRepbranchcode + " dealer_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcRepbranchcode = lcRepbranchcode + " client5_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // Cross-dealer matching accepts a code found in either
                                            // the dealer column or the cross-dealer column.
                                            lcRepbranchcode = lcRepbranchcode + " dealer_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or cross_dealer_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcRepbranchcode = lcRepbranchcode + " teamleader_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcRepbranchcode = lcRepbranchcode + " introducer_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }
                                        else
                                        {
                                            lcRepbranchcode = lcRepbranchcode + " sub_branch_code='" + loLdcommon.gaSubbranchcode[lnCount] + "' or ";
                                        }

                                        if ((lnCount + 1) <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnCount + 1].Trim() != string.Empty)
                                            {
                                                lcRepbranchcode = lcRepbranchcode + "";
                                            }
                                            else
                                            {
                                                // Each code ends in " or ", so the chain is closed
                                                // with the always-false " 1 = 2)". Example:
                                                // {"D1",""} under the dealer filter gives " and (
                                                // dealer_code='D1' or  1 = 2)".
                                                lcRepbranchcode = lcRepbranchcode + " 1 = 2)";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With too many sub-branches, rows are limited to the firm number
                                // and the current user id instead.
                                lcUserSubbranchSql = " and (";
                                lcUserSubbranchSql = lcUserSubbranchSql + "branch_code='" + loLdcommon.gcFirmnumber + "' and user_id='" + loLdcommon.gcUserid + "') ";
                                lcUserSubbranchSql = lcUserSubbranchSql + ")";

                                lcSubbranchSql = " and (";
                                lcSubbranchSql = lcSubbranchSql + "branch_code=:subfirmnumber and user_id=:subuserid";
                                lstSelectparams.Add(new OracleParameter("subfirmnumber", loLdcommon.gcFirmnumber));
                                lstSelectparams.Add(new OracleParameter("subuserid", loLdcommon.gcUserid));
                                lcSubbranchSql = lcSubbranchSql + ")";
                            }
                        }
                        else
                        {
                            // A user who is not a sub-head-office is limited to their own branch
                            // code.
                            lcUserSubbranchSql = " and (sub_branch_code='" + loLdcommon.gcBranchcode + "') ";
                            lcSubbranchSql = " and (sub_branch_code=:subbranchcode) ";
                            lstSelectparams.Add(new OracleParameter("subbranchcode", loLdcommon.gcBranchcode));
                        }
                    }
                }

                DataTable ldtTransfer = new DataTable();
                // The transfer XML maps a (code_type, entity_code) pair to an account code. The
                // primary key makes Rows.Find below a keyed lookup, and it needs exactly these two
                // columns in this order.
                ldtTransfer.ReadXml(tcTransferxmlfile);
                ldtTransfer.PrimaryKey = new DataColumn[] { ldtTransfer.Columns["code_type"], ldtTransfer.Columns["entity_code"] };
                // The four lists are filled together, one entry per detail line written. Index i
                // in each list describes the same row, which the array binding at the end relies
                // on.
                List<string> lstContractclientcode = new List<string>();
                List<string> lstContractbranchcode = new List<string>();
                List<string> lstContractprefix = new List<string>();
                List<int> lstContractbillno = new List<int>();
                lcSql = string.Empty;
                // client_code is selected under three aliases so that the payee and
                // opposite-client columns can each be decoded and written back on their own.
                // contract_type and balance_type are constants for every row.
                lcSql = lcSql + "	select series_code as contract_exchange_prefix,  ";
                lcSql = lcSql + "	to_number(bill_no) as contract_no,";
                lcSql = lcSql + "	'ADVCRNOTE' as contract_type,";
                lcSql = lcSql + "	client_code,";
                lcSql = lcSql + "	client_code as payee_client_code,";
                lcSql = lcSql + "	client_code as oppclient_code,";
                lcSql = lcSql + "	'BALANCETYPE1' as balance_type,";
                lcSql = lcSql + "	sub_branch_code as branch_code,";
                lcSql = lcSql + "	:firmnumber as headbranch_code,";
                lcSql = lcSql + "	to_char(trans_date,'HH24:MI:SS') as trans_time,";
                lcSql = lcSql + "	trans_date as trans_date,";
                lcSql = lcSql + "	series_code as card_series_code,";
                lcSql = lcSql + "	'' as series_code,";
                lcSql = lcSql + "	run_no as run_number,";
                lcSql = lcSql + "	bill_no as contract_number,";
                lcSql = lcSql + "	Exch_Code as settlement_place, ";
                lcSql = lcSql + "	narration as narration,";
                lcSql = lcSql + "	user_id as user_code,";
                lcSql = lcSql + "	record_type as declcontract,";
                // A null encrypted_field reads as 0, so such rows are treated as plain text in the
                // loop.
                lcSql = lcSql + "	nvl(encrypted_field,0) as encrypted,";
                lcSql = lcSql + "	nvl(debit_amount,0) as DEBITAMOUNT,";
                lcSql = lcSql + "	nvl(credit_amount,0) as CREDITAMOUNT,";
                // A null amount reads as 0, so the summing in the loop never meets DBNull.
                lcSql = lcSql + "	rowid as mysqlrowid";
                // branch_code is compared with the firm number here, while sub_branch_code,
                // renamed to branch_code, carries the row's own branch.
                lcSql = lcSql + "	From master_files where record_source='UNREGBRK' and entry_type='AR' ";
                lcSql = lcSql + "	and branch_code=:firmnumber";
                lcSql = lcSql + lcSubbranchSql + lcRepbranchcode;
                // trunc drops the time part, so both end dates count as whole days, inclusive.
                lcSql = lcSql + "	and trunc(trans_date) between to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') and to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
                // In SQL, a null remarks value makes the != test unknown, so the "is null" branch
                // is needed to keep rows that have no remarks.
                lcSql = lcSql + "   and (remarks !='Added By Bill Upload' or remarks is null) ";
                lcSql = lcSql + "	and fin_year=:finyear";
                // Sorting by prefix first keeps each series contiguous. The loop below writes one
                // balancing line each time the prefix changes, so it depends on this order.
                lcSql = lcSql + "	order by contract_exchange_prefix, trans_date, contract_no";
                // :firmnumber occurs twice in the query and the parameters are added in list
                // order, so BindByName is needed to match them to the SQL by name.
                lstSelectparams.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                lstSelectparams.Add(new OracleParameter("finyear", loLdcommon.gnFinancialyear.ToString()));
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.SelectCommand.BindByName = true;
                loLdcommon.moDataadapter.SelectCommand.Parameters.AddRange(lstSelectparams.ToArray());
                loLdcommon.moDataadapter.Fill(ldtContract);
                // An empty result counts as a failure: no file is created and null is returned.
                if (ldtContract.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No records found.";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                    if (ldtContract != null) { ldtContract.Dispose(); }
                    if (ldtFinancial != null) { ldtFinancial.Dispose(); }
                    if (ldtTransfer != null) { ldtTransfer.Dispose(); }

                    ldtContract = null;
                    ldtFinancial = null;
                    ldtTransfer = null;
                    return null;
                }
                ldtContract.TableName = "tbl_contract";
                StreamWriter lsw = null;
                string lcfilename;
                // The name is stamped to the minute, so a second run in the same minute targets
                // the same file. StreamWriter(path) overwrites an existing file.
                lcfilename = outputPath + "/Unregsubbrkcashjournal_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
                lsw = new StreamWriter(lcfilename);
                string lcOldexchprefix = string.Empty;
                // lnTotCredit sums DEBITAMOUNT and lnTotDebit sums CREDITAMOUNT. The balancing
                // amount is their rounded absolute difference, so the pairing does not change its
                // size.
                double lnTotCredit = 0;
                double lnTotDebit = 0;
                int lnCount2 = 0;
                string lcClientcode = string.Empty;
                string lcPayeecode = string.Empty;
                string lcOppclientcode = string.Empty;
                string lcNewbranchcode = string.Empty;
                while (lnCount2 <= ldtContract.Rows.Count - 1)
                {
                    // A row flagged 1 has its four code columns passed through EncryptDecrypt. Any
                    // other flag copies them unchanged.
                    if (Convert.ToInt32(ldtContract.Rows[lnCount2]["encrypted"]) == 1)
                    {
                        lcClientcode = EncryptDecrypt(ldtContract.Rows[lnCount2]["client_code"].ToString(), tnDatasessionid, loLdcommon);
                        lcPayeecode = EncryptDecrypt(ldtContract.Rows[lnCount2]["payee_client_code"].ToString(), tnDatasessionid, loLdcommon);
                        lcOppclientcode = EncryptDecrypt(ldtContract.Rows[lnCount2]["oppclient_code"].ToString(), tnDatasessionid, loLdcommon);
                        lcNewbranchcode = EncryptDecrypt(ldtContract.Rows[lnCount2]["branch_code"].ToString(), tnDatasessionid, loLdcommon);
                    }
                    else
                    {
                        lcClientcode = Convert.ToString(ldtContract.Rows[lnCount2]["client_code"]);
                        lcPayeecode = Convert.ToString(ldtContract.Rows[lnCount2]["payee_client_code"]);
                        lcOppclientcode = Convert.ToString(ldtContract.Rows[lnCount2]["oppclient_code"]);
                        lcNewbranchcode = Convert.ToString(ldtContract.Rows[lnCount2]["branch_code"]);
                    }

                    // The values are written back into the row, so the balancing line, the later
                    // detail output and the returned table all use the same codes.
                    ldtContract.Rows[lnCount2]["client_code"] = lcClientcode;
                    ldtContract.Rows[lnCount2]["payee_client_code"] = lcPayeecode;
                    ldtContract.Rows[lnCount2]["oppclient_code"] = lcOppclientcode;
                    ldtContract.Rows[lnCount2]["branch_code"] = lcNewbranchcode;
                    // lcOldexchprefix starts empty, so the first row sets it without writing a
                    // balancing line.
                    if (lcOldexchprefix != Convert.ToString(ldtContract.Rows[lnCount2]["contract_exchange_prefix"]))
                    {
                        if (!string.IsNullOrEmpty(lcOldexchprefix))
                        {
                            if (lnTotCredit != 0 || lnTotDebit != 0)
                            {
                                // Example: a series with rows debit 100 and credit 40 gives
                                // lnTotCredit=100 and lnTotDebit=40. A balancing line of 60 with
                                // type OB is written. Had both totals been 100, the rounded
                                // difference would be 0 and no line written.
                                if (Math.Round(lnTotCredit - lnTotDebit, 2) != 0)
                                {
                                    double lnBalnceamount = Math.Abs(Math.Round(lnTotCredit - lnTotDebit, 2));

                                    // The date, series, contract, run, place, narration, user and
                                    // head branch come from the last row of the closing series.
                                    // The client and branch columns too, as written back decrypted.
                                    lsw.WriteLine(lcOldexchprefix + "\t" +
                                        Convert.ToDateTime(ldtContract.Rows[lnCount2 - 1]["trans_date"]).ToString() + "\t" +
                                        Convert.ToString(ldtContract.Rows[lnCount2 - 1]["card_series_code"]) + "\t" +
                                        Convert.ToString(ldtContract.Rows[lnCount2 - 1]["contract_number"]) + "\t" +
                                        Convert.ToString(ldtContract.Rows[lnCount2 - 1]["run_number"]) + "\t" +
                                        Convert.ToString(ldtContract.Rows[lnCount2 - 1]["settlement_place"]) + "\t" +
                                        Convert.ToString(ldtContract.Rows[lnCount2 - 1]["narration"]) + "\t" +
                                        tcOffsetaccount + "\t" +
                                        lnBalnceamount.ToString() +
                                        "\tOB\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["client_code"]) +
                                        "\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["payee_client_code"]) +
                                        "\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["oppclient_code"]) +
                                        "\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["branch_code"])
                                        + "\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["user_code"])
                                        + "\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["headbranch_code"]));

                                    lnTotCredit = 0;
                                    lnTotDebit = 0;
                                }
                            }
                        }

                        lcOldexchprefix = Convert.ToString(ldtContract.Rows[lnCount2]["contract_exchange_prefix"]);
                    }

                    // Only rows that pass this test are written, added to the totals and queued
                    // for the updates.
                    if (Convert.ToString(ldtContract.Rows[lnCount2]["contract_type"]) != "INVRESNOTE")
                    {
                        string lcOffsetaccount = string.Empty;
                        // The lookup key is the row's record_type and its series code. A missing
                        // row, or an empty acaudit_code, falls back to the caller's offset
                        // account.
                        DataRow ldrAcCode = ldtTransfer.Rows.Find(
                            new string[] { Convert.ToString(ldtContract.Rows[lnCount2]["declcontract"]), Convert.ToString(ldtContract.Rows[lnCount2]["card_series_code"]) });
                        if (ldrAcCode != null && !string.IsNullOrEmpty(Convert.ToString(ldrAcCode["acaudit_code"])))
                        {
                            lcOffsetaccount = Convert.ToString(ldrAcCode["acaudit_code"]);
                        }
                        else
                        {
                            lcOffsetaccount = tcOffsetaccount;
                        }

                        // Field order: prefix, date, series, contract, run, place, narration,
                        // account, amount, balance type, client, payee, opposite client, branch,
                        // user, head branch. The amount is DEBITAMOUNT when it is non-zero,
                        // otherwise CREDITAMOUNT.
                        lsw.WriteLine(lcOldexchprefix + "\t" +
                            Convert.ToDateTime(ldtContract.Rows[lnCount2]["trans_date"]).ToString() + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["card_series_code"]) + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["contract_number"]) + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["run_number"]) + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["settlement_place"]) + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["narration"]) + "\t" +
                            lcOffsetaccount + "\t" +
                            ((Convert.ToDouble(ldtContract.Rows[lnCount2]["DEBITAMOUNT"]) != 0) ? Convert.ToString(ldtContract.Rows[lnCount2]["DEBITAMOUNT"]) : Convert.ToString(ldtContract.Rows[lnCount2]["CREDITAMOUNT"])) + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["balance_type"]) + "\t" +
                            lcClientcode + "\t" +
                            lcPayeecode + "\t" +
                            lcOppclientcode + "\t" +
                            lcNewbranchcode + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["user_code"]) + "\t" +
                            Convert.ToString(ldtContract.Rows[lnCount2]["headbranch_code"]));
                        lnTotCredit = lnTotCredit + Convert.ToDouble(ldtContract.Rows[lnCount2]["DEBITAMOUNT"]);
                        lnTotDebit = lnTotDebit + Convert.ToDouble(ldtContract.Rows[lnCount2]["CREDITAMOUNT"]);
                        // Each written row adds one entry to every list, so rows that share a key
                        // appear more than once.
                        lstContractclientcode.Add(lcClientcode);
                        lstContractprefix.Add(lcOldexchprefix);
                        lstContractbranchcode.Add(lcNewbranchcode);
                        lstContractbillno.Add(Convert.ToInt32(ldtContract.Rows[lnCount2]["contract_no"]));
                    }

                    lnCount2++;
                }

                // After the loop, the last series has had no prefix change to close it, so its
                // balancing line is written here. lcClientcode and the other codes still hold the
                // values of the last fetched row.
                if (lnTotCredit != 0 || lnTotDebit != 0)
                {
                    if (Math.Round(lnTotCredit - lnTotDebit, 2) != 0)
                    {
                        double lnBalnceamount = Math.Abs(Math.Round(lnTotCredit - lnTotDebit, 2));
                        lsw.WriteLine(lcOldexchprefix + "\t" +
                                       Convert.ToDateTime(ldtContract.Rows[lnCount2 - 1]["trans_date"]).ToString() + "\t" +
                                       Convert.ToString(ldtContract.Rows[lnCount2 - 1]["card_series_code"]) + "\t" +
                                       Convert.ToString(ldtContract.Rows[lnCount2 - 1]["contract_number"]) + "\t" +
                                       Convert.ToString(ldtContract.Rows[lnCount2 - 1]["run_number"]) + "\t" +
                                       Convert.ToString(ldtContract.Rows[lnCount2 - 1]["settlement_place"]) + "\t" +
                                       Convert.ToString(ldtContract.Rows[lnCount2 - 1]["narration"]) + "\t" +
                                       tcOffsetaccount + "\t" +
                                       lnBalnceamount.ToString() +
                                       "\tOB\t" + lcClientcode +
                                       "\t" + lcPayeecode +
                                       "\t" + lcOppclientcode +
                                       "\t" + lcNewbranchcode
                                       + "\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["user_code"])
                                       + "\t" + Convert.ToString(ldtContract.Rows[lnCount2 - 1]["headbranch_code"]));
                        lnTotCredit = 0;
                        lnTotDebit = 0;
                    }
                }

                //BRANCH WISE AND SERIES WISE COUNT GETTING
                lcSql = string.Empty;
                // The three updates run in one transaction: one that fails rolls back the others.
                loOraTran = loLdcommon.gcConn.BeginTransaction();
                loCommand.Transaction = loOraTran;
                // Under array binding this statement runs once for each list entry. A key queued
                // twice is incremented twice, and a row with no matching record changes nothing.
                lcSql = "update posted_outstanding set tot_bill_cnt=tot_bill_cnt+1,tot_billed_paris=tot_billed_paris+1\n";
                lcSql = lcSql + " where head_branch_Code='" + loLdcommon.gcFirmnumber + "'\n";
                lcSql = lcSql + " and branch_Code=:branchcode and series_code=:prefix\n";
                lcSql = lcSql + " and bill_no=:encrypted\n";
                lcSql = lcSql + " and client_code=:billno\n";
                lcSql = lcSql + " and fin_year='" + loLdcommon.gnFinancialyear.ToString() + "'";
                loCommand.CommandText = lcSql;
                loCommand.CommandType = CommandType.Text;
                loCommand.BindByName = true;
                // ArrayBindCount sets how many rows each parameter array supplies. It must equal
                // the length of each of the four lists assigned below.
                loCommand.ArrayBindCount = lstContractclientcode.Count();
                OracleParameter lobranchcode = new OracleParameter("branchcode", OracleDbType.Char, 10, null, System.Data.ParameterDirection.Input);
                OracleParameter lobillno = new OracleParameter("billno", OracleDbType.Char, 10, null, System.Data.ParameterDirection.Input);
                OracleParameter loPrefix = new OracleParameter("prefix", OracleDbType.Char, 14, null, System.Data.ParameterDirection.Input);
                OracleParameter loEncrypted = new OracleParameter("encrypted", OracleDbType.Int32);
                // :branchcode takes the row's sub-branch code and :billno takes its client
                // code. :encrypted takes the numeric contract_no and :prefix
                // takes the series prefix. With BindByName, these pairings follow the names in the
                // SQL, not the order in which the parameters are added.
                lobranchcode.Value = lstContractbranchcode.ToArray();
                lobillno.Value = lstContractclientcode.ToArray();
                loEncrypted.Value = lstContractbillno.ToArray();
                loPrefix.Value = lstContractprefix.ToArray();
                loCommand.Parameters.Clear();
                loCommand.Parameters.Add(lobranchcode);
                loCommand.Parameters.Add(lobillno);
                loCommand.Parameters.Add(loEncrypted);
                loCommand.Parameters.Add(loPrefix);
                loCommand.ExecuteNonQuery();

                //PAY SERIES WISE AND BRANCH WISE COUNT GETTING
                lcSql = string.Empty;
                // The second pass adds one to card_cnt for each entry, and stamps the current user
                // and the database time as authoriser.
                lcSql = "update posted_outstanding set card_cnt=card_cnt+1,\n";
                lcSql = lcSql + " authorisedby='" + loLdcommon.gcUserid.Trim() + "',\n";
                lcSql = lcSql + " authorised_Date=sysdate\n";
                lcSql = lcSql + " where head_branch_Code='" + loLdcommon.gcFirmnumber + "'\n";
                lcSql = lcSql + " and fin_year='" + loLdcommon.gnFinancialyear.ToString() + "'";
                lcSql = lcSql + "\n and branch_Code=:branchcode and series_code=:prefix\n";
                lcSql = lcSql + " and bill_no=:encrypted\n";
                lcSql = lcSql + " and client_code=:billno";
                loCommand.CommandText = lcSql;
                loCommand.CommandType = CommandType.Text;
                loCommand.BindByName = true;
                loCommand.ArrayBindCount = lstContractclientcode.Count();
                lobranchcode.Value = lstContractbranchcode.ToArray();
                lobillno.Value = lstContractclientcode.ToArray();
                loEncrypted.Value = lstContractbillno.ToArray();
                loPrefix.Value = lstContractprefix.ToArray();

                loCommand.Parameters.Clear();
                loCommand.Parameters.Add(lobranchcode);
                loCommand.Parameters.Add(lobillno);
                loCommand.Parameters.Add(loEncrypted);
                loCommand.Parameters.Add(loPrefix);

                loCommand.ExecuteNonQuery();

                //PAY CURRENT BALANCE
                lcSql = string.Empty;
                // card_amt is recomputed from two other columns rather than incremented, so
                // repeated entries for the same key leave the same result.
                lcSql = "update posted_outstanding set card_amt=card_payamt-settled_amount\n";
                lcSql = lcSql + " where head_branch_Code='" + loLdcommon.gcFirmnumber + "'\n";
                lcSql = lcSql + " and fin_year='" + loLdcommon.gnFinancialyear.ToString() + "'";
                lcSql = lcSql + "\n and branch_Code=:branchcode and series_code=:prefix\n";
                lcSql = lcSql + " and bill_no=:encrypted\n";
                lcSql = lcSql + " and client_code=:billno";
                loCommand.CommandText = lcSql;
                loCommand.CommandType = CommandType.Text;
                loCommand.BindByName = true;
                loCommand.ArrayBindCount = lstContractclientcode.Count();
                lobranchcode.Value = lstContractbranchcode.ToArray();
                lobillno.Value = lstContractclientcode.ToArray();
                loEncrypted.Value = lstContractbillno.ToArray();
                loPrefix.Value = lstContractprefix.ToArray();

                loCommand.Parameters.Clear();
                loCommand.Parameters.Add(lobranchcode);
                loCommand.Parameters.Add(lobillno);
                loCommand.Parameters.Add(loEncrypted);
                loCommand.Parameters.Add(loPrefix);
                loCommand.ExecuteNonQuery();

                // The commit covers all three updates together.
                if (loOraTran != null)
                {
                    loOraTran.Commit();
                }

                // tcOutputfile is set only after the commit, so a caller receives a file path only
                // when the updates have succeeded.
                if (lsw != null) lsw.Close();
                tcOutputfile = lcfilename;
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                if (loOraTran != null) { loOraTran.Dispose(); }
                loCommand?.Parameters.Clear();
                loCommand?.Dispose();
                loCommand = null;

                lsw?.Dispose();
                lobranchcode?.Dispose();
                lobillno?.Dispose();
                loPrefix?.Dispose();
                loEncrypted?.Dispose();
                lobranchcode = null;
                lobillno = null;
                loPrefix = null;
                loEncrypted = null;
                lsw?.Dispose();
                lsw = null;

                ldtTransfer?.Rows.Clear();
                ldtTransfer?.Dispose();
                ldtFinancial?.Rows.Clear();
                ldtFinancial?.Dispose();

                // The count reported is every fetched row, including any that the contract_type
                // test skipped.
                loLdcommon.gcErrormessage = "00Records exported : " + ldtContract.Rows.Count.ToString();
                // DefaultView.ToTable returns a separate copy of the rows, holding the decoded
                // codes written back in the loop.
                ldtRetval = ldtContract.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcLineno = string.Empty;
                // The stack text after the first "line" is kept only when the trace ends with a line
                // number, to attach the location to the message.
                if (Regex.IsMatch(ex.StackTrace, @"line \d+$"))
                {
                    if (Regex.Match(ex.StackTrace, @"line \d+$").Index > 0)
                    {
                        lcLineno = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 5);
                    }
                }

                // The "UE" prefix differs from "00", so a caller that checks the first two
                // characters sees a failure.
                loLdcommon.gcErrormessage = "UE" + ex.Message + Environment.NewLine + "Error in Function :" + MethodBase.GetCurrentMethod()?.Name + " @" + lcLineno;
                // The last SQL text built is logged with the stack trace, which shows which step
                // was running.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod()?.Name, ex.StackTrace, loLdcommon.gcErrormessage, string.Empty, "'", lcSql);

                // Rollback is attempted only when the updates had begun and the transaction is
                // still bound to a connection.
                if (loOraTran != null && loOraTran.Connection != null)
                {
                    loOraTran.Rollback();
                }

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
                // Both outputs are cleared, so a failure after the file was created still returns
                // null and no path.
                tcOutputfile = null;
                ldtRetval = null;
            }
            finally
            {
                // The finally block also runs for the early returns inside try. Every call
                // therefore leaves the adapter and the connection disposed and null, and the
                // caller must set up a new connection before using loLdcommon again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }

            return ldtRetval;
        }
        #endregion
    }
}
