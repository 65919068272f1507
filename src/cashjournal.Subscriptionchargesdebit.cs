/*
 * Reads one day's subscription charge rows from Oracle and writes them out as a pipe-delimited
 * voucher file, two lines per row. The method first checks the connection and process bitness and
 * resolves an output folder. It then builds a branch restriction from session fields on loLdcommon
 * and runs the main query, with any charge filter bound as named parameters. For each row it looks
 * up the series' starting voucher number and writes two lines that share one voucher. The
 * connection held by loLdcommon is disposed and set to null in the finally block, so each call
 * needs a freshly opened connection. On failure it returns null with the reason in gcErrormessage.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using System.IO;
namespace cashandjournal

{
    public partial class cashjournal: BLL.BllDisposable
    {
        /// <summary>
        /// Returns one row per grouped remittance, with columns account_number, type_code,
        /// account_name, fee_end_date, amount, remittance_type_code, fund_type, REMITTANCE_CODE and
        /// Account_IDENTIFICATION_NO. tcOutputfile gets the written file path only on success.
        /// tcChargesfilter is a '|' or ',' separated list of fund types, each optionally in single
        /// quotes. A null or empty filter keeps every fund type except 'registration'.
        /// </summary>
        public DataTable Subscriptionchargesdebit(DateTime tdTransactiondate, ldclasslibrary loLdcommon, int tnDatasessionid, string tcFilepath, string tcSeriescode,string tcSeriestag,string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcSpecialjv, DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan,out  string tcOutputfile ,string tcChargesfilter)
        {
            string lcSqlstring = string.Empty;
            DataTable loDatatable;
            string lcPath;
            string lcValuequery="",lcSubbranchvaluequery="",lcFilterrange="",lcFilterval="";
           
            string lcFilevalue, lcJournalvoucher;
            StreamWriter loWriter = null;

            string lcOutputfile;
            DataTable loSelectdatatable;
            string[] laCharges = null;
            OracleCommand loCommand;
            try
            {
                // The out parameter must be assigned before any return, including the early ones
                // that follow; the catch block resets it to null as well.
                tcOutputfile = null;
                loDatatable = new DataTable();
                // The caller must open gcConn beforehand. Even on this early return, the finally
                // block still disposes it and clears the field.
                if (loLdcommon.gcConn.State!=ConnectionState.Open)
                    {
                    loLdcommon.gcErrormessage ="Not connected to the external datasource";
                        return null;
                    }

                // A 32-bit process on a 64-bit OS is refused before any query runs.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Kindly check the application is running in 64 bit mode,please uncheck Enable32-Bitapps in IIS";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }

                // A path that is blank after trimming falls back to the system temp folder. A null
                // tcFilepath throws here and ends in the catch path.
                if (tcFilepath.Trim() == "")
                    lcPath = Path.GetTempPath();
                else
                    lcPath = tcFilepath.Trim();
               
                // Returns null without setting a message of its own here when the folder cannot be
                // created.
                if (loLdcommon.Createdirectory(lcPath) == false)
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    return null;
                }
                lcValuequery = "";
                lcSubbranchvaluequery = ""; lcFilterval = "";lcFilterrange = "";
                //Building the filter
                if (loLdcommon.gcBranchid.Substring(0,1) == "C" )//Checking for corp
                {
                    if(loLdcommon.gcBranchid!= "CMC" )//Checking not CMC user
                    {
                        if (loLdcommon.gnSubho == 1)//Checking single user ho
                        {
                            int i = 0;
                            // Up to 75 sub-branch codes, or any individual login, are inlined as a
                            // quoted literal list. Larger sets use a subquery built in the else
                            // branch.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin ==1)
                            {

                                lcFilterrange = "";
                                lcValuequery = "";
                                lcSubbranchvaluequery = "";
                                i = 0;
                                // Builds "'A1','B2'" from codes A1, B2, "": each code is quoted,
                                // and a comma is added only when the next entry is non-blank. A
                                // blank entry stops the loop, so trailing blanks in the array are
                                // ignored. An empty array leaves both strings empty and drops the
                                // branch condition.
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcSubbranchvaluequery = lcSubbranchvaluequery + "'" + loLdcommon.gaSubbranchho[i] + "'";
                                    lcValuequery = lcValuequery + "'" + loLdcommon.gaSubbranchho[i] + "'";
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcSubbranchvaluequery += ",";
                                            lcValuequery += ",";
                                            lcFilterrange += ",";
                                        }
                                        else
                                        {
                                            lcSubbranchvaluequery += "";
                                            lcValuequery += "";
                                            lcFilterrange += "";
                                            break;
                                        }
                                    }
                                }
                                // Only one prefix is used per code, chosen in the order of the
                                // if-chain below. The relationship flag reaches the final else and
                                // so gets the ho_det_ prefix. The cross-dealer case adds two
                                // identifiers per code.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 
                                    || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {

                                    i = 0;
                                    lcFilterval = lcFilterval + "";
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcFilterval = lcFilterval + "ho_det_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcFilterval = lcFilterval + "ho_subho_det_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcFilterval = lcFilterval + "dealer_det_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcFilterval = lcFilterval + "curdealer_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            lcFilterval = lcFilterval + "dealer_det_" + loLdcommon.gaSubbranchcode[i] + "," + "cd_det_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcFilterval = lcFilterval + "teamleader_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcFilterval = lcFilterval + "introducer_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }
                                        else 
                                        {
                                            lcFilterval = lcFilterval + "ho_det_" + loLdcommon.gaSubbranchcode[i] + ",";
                                        }

                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcFilterval = lcFilterval + ",";
                                            }
                                            else
                                            {
                                                lcFilterval = lcFilterval + "";
                                                break;
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Both strings hold subquery text, not values, so they still fit
                                // inside the "in (...)" built later. The two differ only in the
                                // Distinct, and both exclude the value 'Y'.
                                lcValuequery = " Select  Distinct A.SUBBRANCH from ( select column_name SUBBRANCH from all_tab_columns where Table_name='COMPANY_BRANCH' and Column_name like '%12007467116046%' and column_name in ";
                                lcValuequery = lcValuequery + "(select P_TEXT_CONTENT from par_procedure_description where FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' AND PROCEDURE_CODE = '00000150037' AND USER_NAME = '" + loLdcommon.gcUserid + "'";
                                lcValuequery += ") ) A where SUBBRANCH<>'Y'";

                                lcSubbranchvaluequery = " select SUBBRANCH from(select column_name SUBBRANCH from all_tab_columns where Table_name='COMPANY_BRANCH' and Column_name like '%12007467116046%' and column_name in ";
                                lcSubbranchvaluequery = lcSubbranchvaluequery + "(select P_TEXT_CONTENT from par_procedure_description where FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' AND PROCEDURE_CODE = '00000150037' AND USER_NAME = '" + loLdcommon.gcUserid + "'";
                                lcSubbranchvaluequery += ") ) A where SUBBRANCH<>'Y'";
                            }
                        }
                        else
                        {
                            // Without the single-user-ho flag, both filters narrow to the user's
                            // own branch code.
                            lcSubbranchvaluequery = "'" + loLdcommon.gcBranchcode + "'";
                            lcValuequery = "'" + loLdcommon.gcBranchcode + "'";
                        }
                    }
                }


                lcSqlstring = "";
                // Remittance rows are joined to the hierarchy on subbranch code and to holder info
                // on account code. The case expression makes amount non-negative, so -250 becomes
                // 250.
                lcSqlstring = lcSqlstring + " select a.account_code account_number,";
                lcSqlstring = lcSqlstring + "       a.series_code type_code,";
                lcSqlstring = lcSqlstring + "       max(account_holder_name) account_name,";
                lcSqlstring = lcSqlstring + "       a.fee_end_date,";
                lcSqlstring = lcSqlstring + "       case when a.amount < 0 then amount * -1 else amount end amount,";
                lcSqlstring = lcSqlstring + "       a.remittance_type_code ,";
                lcSqlstring = lcSqlstring + " fund_type,";
                lcSqlstring = lcSqlstring + "A.REMITTANCE_CODE,Account_IDENTIFICATION_NO";
                lcSqlstring = lcSqlstring + " from VRM_REMITTANCE_INFO a";
                lcSqlstring = lcSqlstring + " join ";
                lcSqlstring = lcSqlstring + " (";
                lcSqlstring = lcSqlstring + "        select distinct account_code ho_code,dealer_code,teamleader_code,introducer_code,crossdealer_code";
                // e: the accounts' dealer chain.
                lcSqlstring = lcSqlstring + " from account_hierarchy";
                lcSqlstring = lcSqlstring + "                        ";
                lcSqlstring = lcSqlstring + "                        ";
                // The date goes to Oracle as dd-MMM-yyyy text, so Oracle converts it under the
                // session's date settings. The same conversion applies in the later date
                // conditions.
                lcSqlstring = lcSqlstring + " where transaction_date = '" + tdTransactiondate.ToString("dd-MMM-yyyy") + "'";
                lcSqlstring = lcSqlstring + " and firm_number = '" + loLdcommon.gcFirmnumber + "'";
                // lcValuequery narrows hierarchy account codes, while lcSubbranchvaluequery
                // narrows a.subbranch_code. Each is either a literal list or a subquery.
                if (lcValuequery != "") lcSqlstring = lcSqlstring + " and account_code in (" + lcValuequery + ")";
                lcSqlstring = lcSqlstring + " ";
                lcSqlstring = lcSqlstring + ") e on e.ho_code=a.subbranch_code";
                lcSqlstring = lcSqlstring + " join plt_account_holder_info b on a.account_code=b.account_code";
                lcSqlstring = lcSqlstring + " where b.firm_number = '" + loLdcommon.gcFirmnumber + "'";
                lcSqlstring = lcSqlstring + "   and a.transaction_date = '" + tdTransactiondate.ToString("dd-MMM-yyyy") + "'";
                if (lcSubbranchvaluequery != "") lcSqlstring += " and a.subbranch_code in (" + lcSubbranchvaluequery + ")";
                // Turns "'Annual'|amc" into ANNUAL and AMC, appending "in (:charge0,:charge1)".
                // The values are bound later under those names and matched against
                // upper(fund_type), so the comparison ignores case. Without a filter, the
                // 'registration' exclusion compares the raw, case-sensitive value.
                if (!string.IsNullOrEmpty(tcChargesfilter))
                {
                    laCharges = tcChargesfilter.Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    string lcChargesparams = "";
                    for (int lnCharge = 0; lnCharge < laCharges.Length; lnCharge++)
                    {
                        laCharges[lnCharge] = Unquotecharge(laCharges[lnCharge]).ToUpper();
                        lcChargesparams += (lnCharge > 0 ? "," : "") + ":charge" + lnCharge.ToString();
                    }
                    lcSqlstring = lcSqlstring + " and upper(fund_type) in (" + lcChargesparams + ") " ;
                }
                else
                    lcSqlstring = lcSqlstring + " and fund_type not in ('registration')";
                lcSqlstring = lcSqlstring + "and product_code<>'Z00000000004'";
                lcSqlstring = lcSqlstring + " and  a.firm_number = '" + loLdcommon.gcFirmnumber + "'";
                lcSqlstring = lcSqlstring + " and a.FIN_YEAR = " + loLdcommon.gnFinancialyear + "";
                lcSqlstring = lcSqlstring + "   and a.transaction_date = '" + tdTransactiondate.ToString("dd-MMM-yyyy") + "'";
                lcSqlstring = lcSqlstring + "and product_code<>'Z00000000004'";
                lcSqlstring = lcSqlstring + " and a.firm_number = '" + loLdcommon.gcFirmnumber + "'";
                lcSqlstring = lcSqlstring + " and b.firm_number = '" + loLdcommon.gcFirmnumber + "'";
                // max(account_holder_name) picks a single name for each group of identical
                // remittance fields.
                lcSqlstring = lcSqlstring + " group by a.account_code ,series_code,fee_end_date,remittance_code,amount,remittance_type_code,fund_type,A.REMITTANCE_CODE,Account_IDENTIFICATION_NO";
                // This ordering fixes the order of lines in the file and so which row gets which
                // voucher number.
                lcSqlstring = lcSqlstring + " order by series_code,account_number";

                loCommand = new OracleCommand(lcSqlstring, loLdcommon.gcConn);
                // Binding by name is what lets the :chargeN placeholders, and the later
                // :seriescode and :seriestag, match the parameters added by name.
                loCommand.BindByName = true;
                if (laCharges != null)
                {
                    for (int lnCharge = 0; lnCharge < laCharges.Length; lnCharge++)
                        loCommand.Parameters.Add("charge" + lnCharge.ToString(), laCharges[lnCharge]);
                }
                loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);

                loLdcommon.moDataadapter.Fill(loDatatable);

                // No file exists yet at this point, so an empty result leaves nothing on disk.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No records found for the filter given.";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                        loLdcommon.gcConn.Close();
                    loDatatable?.Dispose();
                    loDatatable = null;
                    return null;
                }

                loDatatable.TableName = "Table";

                //Transaction Creation
                loSelectdatatable = new DataTable();
                loWriter = null;
                // The file name carries a timestamp to the second and is joined to lcPath with a
                // "/".
                lcOutputfile = lcPath + "/Voucher_File_For_CJDebitCharges_" + DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + ".txt";
                loWriter = new StreamWriter(lcOutputfile);
                lcFilevalue = string.Empty;
                lcJournalvoucher = string.Empty;
                // The series lookup is rerun on every row with the same parameters. Its
                // Add_to_voucher_code gives the base number for all rows.
                for (int i = 0; i <= loDatatable.Rows.Count - 1; i++)
                {
                    loSelectdatatable.Clear();
                    lcSqlstring = "select Add_to_voucher_code,stub_length from sec_firm_module_series_map where firm_number= '" + loLdcommon.gcFirmnumber + "' ";
                    lcSqlstring = lcSqlstring + "and fin_year='" + loLdcommon.gcFinancialyear + "' and series_code=:seriescode and module_code=:seriestag";
                    loCommand = new OracleCommand(lcSqlstring, loLdcommon.gcConn);
                    loCommand.BindByName = true;
                    loCommand.Parameters.Add("seriescode", tcSeriescode);
                    loCommand.Parameters.Add("seriestag", tcSeriestag);
                    loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
                    loLdcommon.moDataadapter.Fill(loSelectdatatable);
                    // Without a series mapping, the file keeps whatever lines were already written
                    // and tcOutputfile stays null.
                    if (loSelectdatatable.Rows.Count == 0)
                    {
                        loWriter?.Close();
                        loLdcommon.gcErrormessage = "Kindly check the series code and series tag";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                            loLdcommon.gcConn.Close();
                        loSelectdatatable?.Dispose();
                        loDatatable?.Dispose();
                        loSelectdatatable = null;
                        loDatatable = null;
                        loWriter?.Dispose();
                        return null;
                    }
                    // Row i gets Add_to_voucher_code - 1 + i, so the first row uses the stored
                    // code itself: 501 and i=2 give 503. A DBNull value throws and ends in the
                    // catch path.
                    var lcVoucherno = (Convert.ToInt32(loSelectdatatable.Rows[0]["Add_to_voucher_code"]) - 1 + i).ToString().Trim();
                    // Six spaces, the series code padded right to five characters, then the number
                    // zero-padded to seven digits: "JV" and 503 give "      JV   0000503".
                    // PadRight does not shorten codes longer than five.
                    lcJournalvoucher = "      "  + tcSeriescode.PadRight(5, ' ') + lcVoucherno.PadLeft(7, '0');

                    // Each line has 25 fields: voucher, journal date, exchange, vallan, book type,
                    // fee end date, special JV, the value set here, amount and four narrations.
                    // These are followed by nine empty fields, a Y and two empty fields. This
                    // first line carries the account identification number.
                    lcFilevalue = Convert.ToString(loDatatable.Rows[i]["Account_IDENTIFICATION_NO"]);
                    loWriter.WriteLine(lcJournalvoucher + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + Convert.ToString(loDatatable.Rows[i]["fee_end_date"]) + "|" + tcSpecialjv + "|" + lcFilevalue + "|" + Convert.ToString(loDatatable.Rows[i]["amount"]) + "|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + "||||||||||Y||");

                    // The second line for the row is identical except that the eighth field holds
                    // the remittance code.
                    lcFilevalue = Convert.ToString(loDatatable.Rows[i]["REMITTANCE_CODE"]);
                    loWriter.WriteLine(lcJournalvoucher + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + Convert.ToString(loDatatable.Rows[i]["fee_end_date"]) + "|" + tcSpecialjv + "|" + lcFilevalue + "|" + Convert.ToString(loDatatable.Rows[i]["amount"]) + "|" + tcNarrationline1 + "|" + tcNarrationline2 + "|" + tcNarrationline3 + "|" + tcNarrationline4 + "||||||||||Y||");
                }
                // The writer is closed before the path is published, so the caller gets a complete
                // file.
                loWriter?.Close();
                tcOutputfile = lcOutputfile;
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                loWriter?.Dispose();
                loWriter = null;
                loSelectdatatable?.Rows?.Clear();
                loSelectdatatable?.Dispose();
                lcSqlstring = null;
                // The count is of query rows; the file holds twice as many lines.
                loLdcommon.gcErrormessage = "Number of  records Selected : " + loDatatable.Rows.Count.ToString();
                // Returns a copy through the default view. No sort or filter is set on it here, so
                // the copy has the same rows in the same order.
                return loDatatable.DefaultView.ToTable();
            }
            catch (Exception err)
            {

                string lcLineno = string.Empty;
                // When the trace ends in a line marker, text after the first occurrence of "line"
                // is appended to the message.
                if (System.Text.RegularExpressions.Regex.IsMatch(err.StackTrace, @":(line [0-9]+)$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(err.StackTrace, @":(line [0-9]+)$").Index > 0)
                        lcLineno = err.StackTrace.Substring(err.StackTrace.IndexOf("line", 0) + 6);
                }
                loLdcommon.gcErrormessage = "System! Error Messege: " + err.Message
                        + Environment.NewLine + "Stack Trace: " + System.Reflection.MethodBase.GetCurrentMethod().Name + " > " + lcLineno;
                // The log gets the method name, trace, message and the SQL text most recently
                // built, which tells which of the two queries was running.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, err.StackTrace, loLdcommon.gcErrormessage, "", "Y", lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                    loLdcommon.gcConn.Close();
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // This runs on every path, including the early returns. Afterwards loLdcommon
                // holds no adapter and no connection, so any later call on it needs a new
                // connection assigned first.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Trims the value and strips one pair of enclosing single quotes, collapsing doubled
        /// quotes inside: "'A''B'" becomes "A'B". A lone "'" or an unquoted value is returned only
        /// trimmed.
        /// </summary>
        private static string Unquotecharge(string tcValue)
        {
            string lcValue = tcValue.Trim();
            if (lcValue.Length >= 2 && lcValue.StartsWith("'") && lcValue.EndsWith("'"))
                lcValue = lcValue.Substring(1, lcValue.Length - 2).Replace("''", "'");
            return lcValue;
        }
    }
}
