/*
 * Reads a deposit/checkrun XML result into a DataTable, looks up the firm's main trust bank name
 * in Oracle, and writes CSV import files to the export directory. Rows with ACCOUNT "DLL" feed the
 * (-) and (+) journals. Rows with ACCOUNT "DEPOSIT" feed one wire-transfer file per bank account,
 * a deposit journal and a due-to-owners wire-transfer file. Each created path is appended as a row
 * to the table read from deduced_filenames, and that table is returned. Failures set
 * gcErrormessage and return null. The finally block disposes the shared adapter and connection on
 * every exit, so the caller must supply a new connection before the next call.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using BLL;
using Oracle.ManagedDataAccess.Client;
using Microsoft.VisualBasic;
using Ldcommon;

namespace cashandjournal
{
    /// <summary>
    /// This class builds the LANTEVIO journal, wire-transfer and due-to-owners CSV imports from a
    /// deposit/checkrun XML result.
    /// </summary>
    public partial class cashjournal: BllDisposable
    {
        /// <summary>
        /// LANTEVIO
        /// Creates csv files for journal, wire transfer and due to owners imports
        /// </summary>
        /// <param name="loLdcommon">Reference to ldcommon object</param>
        /// <param name="tcXmlfilename">XML file full path containing tcXmlfilename</param>
        /// <param name="tcFilepath">LANTEVIO file export path</param>
        /// <param name="tcDescription">Description of the export (CN-Checkrun)</param>
        /// <param name="tcBankaccountno">Bank account number of Due To Owners</param>
        /// <param name="tdTransactiondate">Transaction date</param>
        /// <param name="tdLedgerdate">Ledger (post) date</param>
        /// <returns>Populated datatable (created file path)</returns>
        public DataTable LantevioPinsexport(ldclasslibrary loLdcommon, string tcXmlfilename, string tcFilepath, string tcDescription, string tcBankaccountno,
            DateTime tdTransactiondate,DateTime tdLedgerdate)
        {
            // Holds the last SQL text so the error logs can record it; it is still empty if a
            // failure happens before the first query.
            string lcSqlstatement = string.Empty;
            // Declared outside the try so the catch block can close a file that was only partly
            // written.
            StreamWriter loSw = null;

            string lcFilepath;
            DataTable ldTable;
            DataTable ldData;
            DataTable ldFiles;
            string lcMaintrustaccount;
            string lcFullname;
            DataRow loRow;

            try
            {
                // A closed connection ends the export before any directory or file work; the
                // finally block still runs and disposes the connection.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection was closed";
                    return null;
                }

                // A 32-bit process on a 64-bit operating system is refused before any file is
                // touched.
                if (Environment.Is64BitOperatingSystem == true && Environment.Is64BitProcess == false)
                {
                    loLdcommon.gcErrormessage = "Error: Run _netupdate.exe to update to patch level";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    return null;
                }

                //  Check if file path directory exist. Try to create it if it does not
                if (tcFilepath.Trim()=="")
                
                    lcFilepath= Path.GetTempPath();
                
                else
                    lcFilepath= tcFilepath.Trim();
            

                // If the directory cannot be created, the failure is logged with code "-725" and
                // the SQL text, which is still empty at this point, and the method returns null.
                if (Directory.Exists(lcFilepath) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(lcFilepath);
                    }
                    catch (Exception ex)
                    {
                        string lcMessageline = string.Empty;

                        if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @" Line: \S+"))
                        {
                            if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @" Line: \S+").Index > 0)
                            {
                                lcMessageline = ex.StackTrace.Substring(ex.StackTrace.IndexOf(" Line:", 0) + 6);
                            }
                        }

                        loLdcommon.gcErrormessage = "Failed to find or create directory " + lcFilepath + " Check with admin. ";
                        loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber,
                                                    "-725", lcSqlstatement);

                        if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                        return null;
                    }
                }

                // Checked before File.Exists so a null name gives its own message rather than a
                // "not found" message.
                if (string.IsNullOrEmpty(tcXmlfilename))
                {
                    
                    loLdcommon.gcErrormessage = "LANTEVIO Deposit/Checkrun XML result file is Null." ;
                   
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                
                    return null;
                }
                if (!File.Exists(tcXmlfilename))
                {
                    loLdcommon.gcErrormessage = "LANTEVIO Deposit/Checkrun XML result file not found in GetTempPath directory. \r\n" +
                    "Try to cashjournal>ea_depositscheckrun." + tcXmlfilename.Trim() + "  Still not found? Contact LANTEVIO Support";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();

                    return null;
                }

                // ReadXml infers the columns from the XML, and later steps read them by name
                // (ACCOUNT, Dll_ending_balance, Total_Checks, checks_amount, deposit_amount,
                // checkno and others); a missing column throws and is handled by the outer catch.
                ldData = new DataTable();
                ldData.ReadXml(tcXmlfilename);
                // An empty result creates no files, although the export directory may already have
                // been created above.
                if (ldData.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No records were found in xml export. No Bank Account transactions created. "+
                        "\r\n Consider empty or no file output when reviewing results in Marie>Depost>Checkrun>Export Bank Transactions files.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    ldData?.Dispose(); ldData = null;
                    return null;
                }

                ldTable = new DataTable();
                lcSqlstatement = string.Empty;
                lcSqlstatement += ""
                              + "Select pbname from norlania.premier_banks "
                              + "where lbismaintrust=1 "
                              + "and gcfirmnumber = :firmnumber"
                              ;

                // The adapter is stored on loLdcommon so the finally block can dispose it; the
                // firm number is bound as the named parameter :firmnumber.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
                loLdcommon.moDataadapter.SelectCommand.Parameters.Add(new OracleParameter("firmnumber", loLdcommon.gcFirmnumber));
                loLdcommon.moDataadapter.Fill(ldTable);

                // The main trust account name is the cash account of the (+) journal, so
                // without it no file is made.
                if (ldTable.Rows.Count == 0)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                    loLdcommon.gcErrormessage = "Main cash account was not found when processing LANTEVIO file";

                    ldTable?.Dispose(); ldTable = null;
                    ldData?.Dispose(); ldData = null;
                    return null;
                }
                // When several main trust banks match, only the first row returned is used.
                lcMaintrustaccount = ldTable.Rows[0]["pbname"].ToString().Trim();


                //create the journal imports
                lcFullname = string.Empty;
                // Filling from deduced_filenames gives ldFiles its schema, including the cfile
                // column used below; the rows that query returns also stay in the result next to
                // the created paths.
                ldFiles=new DataTable();
                lcSqlstatement = "select * from norlania.deduced_filenames where inofyear=1";
                loLdcommon.moDataadapter=new OracleDataAdapter(lcSqlstatement,loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(ldFiles);


                // The name is built from a prefix, the month name, day, year, time down to
                // milliseconds, and the trimmed user id, so repeated runs do not overwrite earlier
                // files.
                lcFullname = Path.Combine(lcFilepath, "Journal_(-)" + DateTime.Now.ToString("MMMM_d_yyyy_HHmmss_fff_") + loLdcommon.gcUserid.Trim() + ".csv");
                loSw = new StreamWriter(lcFullname);
                // The values on each row follow this header: credit account, bank account, ending
                // balance, the two dates, description, and check number as the brief description.
                loSw.WriteLine("ACCOUNTINGTYPE,ACCOUNTCASH,AMOUNT,TRANSACTIONDATE,LEDGERDATE,DESCRIPTION,BRIEF_DESCRIPTION");
                loRow=ldFiles.NewRow();
                loRow["cfile"]=lcFullname;
                ldFiles.Rows.Add(loRow);


                for (int i = 0; i <= ldData.Rows.Count - 1; i++)
                {
                    if (Convert.ToDouble(ldData.Rows[i]["Dll_ending_balance"]) != 0)
                    {
                        if (Convert.ToString(ldData.Rows[i]["ACCOUNT"]) == "DLL")
                        {
                            loSw.WriteLine(Convert.ToString(ldData.Rows[i]["lccreditaccountno"]).Trim() + "," +
                                            Convert.ToString(ldData.Rows[i]["bank_account_number"]).Trim() + "," +
                                            Convert.ToString(ldData.Rows[i]["Dll_ending_balance"]).Trim() + "," +
                                            tdTransactiondate.ToString("d") + "," + tdLedgerdate.ToString("d") + "," +
                                            tcDescription + "," +
                                            Convert.ToString(ldData.Rows[i]["checkno"]).Trim());
                        }
                    }
                }
                // The writer is closed before loSw is reassigned; otherwise the (-) file would
                // stay open and unflushed.
                if (loSw != null) loSw.Close();



                lcFullname = Path.Combine(lcFilepath, "Journal_(+)" + DateTime.Now.ToString("MMMM_d_yyyy_HHmmss_fff_") + loLdcommon.gcUserid.Trim() + ".csv");
                loSw = new StreamWriter(lcFullname);
                loSw.WriteLine("ACCOUNTINGTYPE,ACCOUNTCASH,AMOUNT,TRANSACTIONDATE,LEDGERDATE,DESCRIPTION,BRIEF_DESCRIPTION");
                loRow = ldFiles.NewRow();
                loRow["cfile"] = lcFullname;
                ldFiles.Rows.Add(loRow);

                for (int i = 0; i <= ldData.Rows.Count - 1; i++)
                {
                    // The (+) journal uses Total_Checks and writes the client account against the
                    // main trust account read above.
                    if (Convert.ToDouble(ldData.Rows[i]["Total_Checks"]) != 0)
                    {
                        if (Convert.ToString(ldData.Rows[i]["ACCOUNT"]) == "DLL")
                        {
                            loSw.WriteLine(Convert.ToString(ldData.Rows[i]["Client_accountno"]).Trim() + "," + lcMaintrustaccount.Trim() + "," +
                                    Convert.ToString(ldData.Rows[i]["Total_Checks"]).Trim() + "," + tdTransactiondate.ToString("d") + "," + tdLedgerdate.ToString("d") +
                                    "," + tcDescription + "," + Convert.ToString(ldData.Rows[i]["checkno"]).Trim());
                        }
                    }
                }
                if (loSw != null) loSw.Close();



                // Builds the distinct bank_account_number values from all rows, not only the
                // DEPOSIT rows; each value gets its own filtered pass.
                DataTable dt1 = ldData.DefaultView.ToTable("list1", true, "bank_account_number");
                for (int j = 0; j <= dt1.Rows.Count - 1; j++)
                {
                    // The filter remains on ldData.DefaultView after this loop. The later loops
                    // read ldData.Rows directly, so the filter does not affect them.
                    ldData.DefaultView.RowFilter = "Account = 'DEPOSIT' and bank_account_number = '" + Convert.ToString(dt1.Rows[j]["bank_account_number"]) + "'";

                    DataTable dt2 = ldData.DefaultView.ToTable();
                    // A bank account with no DEPOSIT rows gets no wire-transfer file. An account
                    // whose DEPOSIT rows all fail the amount test below still gets a file with
                    // only its header.
                    if (dt2.Rows.Count != 0)
                    {
                        lcFullname = Path.Combine(lcFilepath, "Wire_transfer_" + Convert.ToString(dt1.Rows[j]["bank_account_number"]).Trim() + "_" + DateTime.Now.ToString("MMMM_d_yyyy_HHmmss_fff_") + loLdcommon.gcUserid.Trim() + ".csv");


                        loSw = new StreamWriter(lcFullname);

                        loSw.WriteLine("ACCOUNTINGTYPE,ACCOUNTNO,TRANSACTIONDATE,LEDGERDATE,AMOUNT,DESCRIPTION,CONTRAACCOUNTNO");
                        loRow = ldFiles.NewRow();
                        loRow["cfile"] = lcFullname;
                        ldFiles.Rows.Add(loRow);


                        for (int i = 0; i <= dt2.Rows.Count - 1; i++)
                        {

                            // Only a positive net amount is written: for example, 1500 - 400 =
                            // 1100 is written, while 300 - 500 = -200 and 400 - 400 = 0 are
                            // skipped.
                            if (Convert.ToDouble(dt2.Rows[i]["Dll_ending_balance"]) - Convert.ToDouble(dt2.Rows[i]["checks_amount"]) > 0)
                            {
                                if (Convert.ToString(dt2.Rows[i]["ACCOUNT"]) == "DEPOSIT")
                                {
                                    // Follows the header order: client account, bank account, the
                                    // two dates and the net amount, then an empty description and
                                    // a fixed contra account value.
                                    loSw.WriteLine(Convert.ToString(dt2.Rows[i]["Client_accountno"]).Trim() + "," + Convert.ToString(dt2.Rows[i]["bank_account_number"]).Trim() + "," +
                                                                         tdTransactiondate.ToString("d") + "," + tdLedgerdate.ToString("d") + "," +
                                                                         Convert.ToString(Convert.ToDouble(dt2.Rows[i]["Dll_ending_balance"]) - Convert.ToDouble(dt2.Rows[i]["checks_amount"])).Trim() + ",,2-1-");
                                }
                            }

                        }
                        if (loSw != null) loSw.Close();

                    }
                }

                // Deposit journal
                lcFullname = Path.Combine(lcFilepath, "Journal_deposits_" + DateTime.Now.ToString("MMMM_d_yyyy_HHmmss_fff_") + loLdcommon.gcUserid.Trim() + ".csv");

                // A single deposit journal covers all bank accounts.
                loSw = new StreamWriter(lcFullname);


                // The header repeats AMOUNT, DESCRIPTION and ACCOUNTNO. Each row writes the
                // deposit amount and description twice: first with the client account and check
                // number, then with the bank account and lccreditaccountno.
                loSw.WriteLine("ACCOUNTINGTYPE,CHECKNO,AMOUNT,DESCRIPTION,ACCOUNTNO,CREDITACCOUNTNO,AMOUNT,DESCRIPTION,ACCOUNTNO");
                loRow = ldFiles.NewRow();
                loRow["cfile"] = lcFullname;
                ldFiles.Rows.Add(loRow);


                for (int i = 0; i <= ldData.Rows.Count - 1; i++)
                {
                    // Deposit rows are chosen by a nonzero deposit_amount, the amount the line
                    // carries.
                    if (Convert.ToDouble(ldData.Rows[i]["deposit_amount"]) != 0)
                    {
                        if (Convert.ToString(ldData.Rows[i]["ACCOUNT"]) == "DEPOSIT")
                        {
                            loSw.WriteLine(Convert.ToString(ldData.Rows[i]["Client_accountno"]).Trim() + "," + Convert.ToString(ldData.Rows[i]["checkno"]).Trim() + "," +
                                                                 Convert.ToString(ldData.Rows[i]["deposit_amount"]).Trim() + "," + tcDescription + "," +
                                                                 Convert.ToString(ldData.Rows[i]["bank_account_number"]).Trim() + "," +
                                                                 Convert.ToString(ldData.Rows[i]["lccreditaccountno"]).Trim() + "," +
                                                                 Convert.ToString(ldData.Rows[i]["deposit_amount"]).Trim() + "," + tcDescription + "," +
                                                                 Convert.ToString(ldData.Rows[i]["bank_account_number"]).Trim());
                        }
                    }

                }
                if (loSw != null) loSw.Close();

                // Due to Owners deposits
                lcFullname = Path.Combine(lcFilepath, "Wire_transfer_due_owners_" + DateTime.Now.ToString("MMMM_d_yyyy_HHmmss_fff_") + loLdcommon.gcUserid.Trim() + ".csv");

                // Every row in this file uses the caller's tcBankaccountno as the contra account.
                loSw = new StreamWriter(lcFullname);


                loSw.WriteLine("ACCOUNTINGTYPE,ACCOUNTNO,AMOUNT,DESCRIPTION,CONTRAACCOUNTNO,TRANSACTIONDATE,LEDGERDATE");
                loRow = ldFiles.NewRow();
                loRow["cfile"] = lcFullname;
                ldFiles.Rows.Add(loRow);


                for (int i = 0; i <= ldData.Rows.Count - 1; i++)
                {
                    // Deposit rows are chosen by a nonzero deposit_amount, as in the deposit
                    // journal.
                    if (Convert.ToDouble(ldData.Rows[i]["deposit_amount"]) != 0)
                    {
                        if (Convert.ToString(ldData.Rows[i]["ACCOUNT"]) == "DEPOSIT")
                        {
                            loSw.WriteLine(Convert.ToString(ldData.Rows[i]["Client_accountno"]).Trim() + "," + Convert.ToString(ldData.Rows[i]["bank_account_number"]).Trim() + "," +
                                                                 Convert.ToString(ldData.Rows[i]["deposit_amount"]).Trim() + "," + tcDescription + "," + tcBankaccountno + "," +
                                                                 tdTransactiondate.ToString("d") + "," + tdLedgerdate.ToString("d"));
                        }
                    }

                }
                if (loSw != null) loSw.Close();
                // The earlier writers were closed after their files were written; this disposes
                // the last one and clears loSw so the catch block has nothing left to close.
                loSw?.Dispose(); loSw = null;

                ldTable?.Dispose(); ldTable = null;
                dt1?.Dispose(); dt1 = null;
                ldData?.Dispose(); ldData = null;
                // The count includes every row in ldFiles, so it also counts any rows the
                // deduced_filenames query returned.
                loLdcommon.gcErrormessage = "Total records exported: " + ldFiles.Rows.Count.ToString();
                return ldFiles;

                
            }
            catch (Exception ex)
            {
                string lcMessageline = string.Empty;
               

                // When " Line: " appears past the start of the stack trace, lcMessageline keeps
                // the rest of the trace after those six characters, so the message ends with the
                // line number and any trace text after it.
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @" Line: \S+"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @" Line: \S+").Index > 0)
                    {
                        lcMessageline = ex.StackTrace.Substring(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @" Line: \S+").Index + 6);
                    }
                }


                loLdcommon.gcErrormessage = "Exception error:" + ex.Message + System.Environment.NewLine + "Execution halted in " + MethodBase.GetCurrentMethod().Name + " at line" + lcMessageline;

                // Releases a file that was only partly written; files finished before the
                // exception stay on disk.
                if (loSw != null) loSw.Close();
                loSw?.Dispose(); loSw = null;
                if (loLdcommon.gcConn.State == ConnectionState.Open) loLdcommon.gcConn.Close();
                // The user id and login IP address are joined into the single slot that the first
                // catch filled with "-725".
                loLdcommon.WriteToErrorLog("LANTEVIO export prn,csv,bat", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber,
                                        loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlstatement);


                return null;
            }
            finally
            {
              
                // Runs after every return in the try block, including the early ones. Disposing
                // and nulling the connection means loLdcommon cannot run another query until it is
                // given a new connection.
                loLdcommon.moDataadapter?.Dispose();loLdcommon.moDataadapter = null; 
                loLdcommon.gcConn.Dispose(); loLdcommon.gcConn = null;
            }

        }
    }
}
