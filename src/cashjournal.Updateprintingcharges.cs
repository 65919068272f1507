/*
 * Turns an XML file of printing-charge entries into a table of journal voucher lines that are kept
 * in memory. Updateprintingcharges first checks the connection, the process bitness, the file and
 * the four tax charge codes. It then reads the file into a DataTable and builds an empty result
 * table from an Oracle query, so the result's columns and types come from the database. For each
 * entry it reads the next voucher number from the database and adds a pair of lines with the same
 * amount for the base charge, plus one such pair for each nonzero tax. The finally block disposes
 * the shared adapter and connection and sets both to null, so a later call needs a new connection.
 */
using System;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// Returns the journal lines for every entry in tcxmlfilename. If a check or step fails, it
        /// returns null and sets gcErrormessage. All four charge codes must be non-empty even when
        /// no entry carries that tax. tcDebitac, the narrations, the date and tcExchcode are copied
        /// unchanged into each line that is built. Nothing is written to the database here. On
        /// success gcErrormessage becomes "No error" followed by the line count.
        /// </summary>
        public DataTable Updateprintingcharges(Ldcommon.ldclasslibrary loLdcommon, string tcxmlfilename, string tcFilepath, string tcJvseriescode, string tcDebitac, string tcNarration1, string tcNarration2, string tcNarration3, string tcNarration4, DateTime tdJvdate, string tcExchcode, string tcBooktype, string tcCgstchargecode, string tcSgstchargecode, string tcIgstchargecode,string tcUgstchargecode)
        {
            try
            {
                // The connection must already be open on entry. The finally block still disposes
                // it on this early return.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                { loLdcommon.gcErrormessage = "ClosedDatabaseConnection"; return null; }
                // Only a 32-bit process on a 64-bit system is refused. A 64-bit process, or a
                // 32-bit process on a 32-bit system, goes on.
                if (Environment.Is64BitOperatingSystem && (Environment.Is64BitProcess == false))
                {
                    loLdcommon.gcErrormessage = "BadPlatform";
                    // Each early exit closes the connection before returning, and the finally
                    // block then disposes it.
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(tcxmlfilename))
                {
                    loLdcommon.gcErrormessage = "XMLFileNotSpecified";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // File.Exists also returns false for a path the process is not allowed to read, so
                // that case also reports XMLFileNotFound.
                if (File.Exists(tcxmlfilename) == false)
                {
                    loLdcommon.gcErrormessage = "XMLFileNotFound";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                // The four charge codes are checked before any data is read, because each tax pair
                // posts its second line to one of these accounts.
                if (string.IsNullOrEmpty(tcCgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Blank Charge Code";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(tcSgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Blank SGST";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (string.IsNullOrEmpty(tcIgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Blank IGST Charge Code";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                if (string.IsNullOrEmpty(tcUgstchargecode))
                {
                    loLdcommon.gcErrormessage = "Blank UGST Charge Code";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }


                // xmldata holds the imported entries, temp is reused for each counter query, and
                // gcDatatable collects the lines that are returned.
                DataTable xmldata = new DataTable();
                DataTable temp= new DataTable();
                DataTable gcDatatable = new DataTable();
                // DataTable.ReadXml needs a schema it can read along with the data, and a file it
                // cannot load throws into the catch block. The entries must also carry POST_SUBAC,
                // POST_AC, POST_AMOUNT and the four POST_ tax columns, or the loop throws when it
                // reads them.
                xmldata.ReadXml(tcxmlfilename);
                if (xmldata.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "ImportFileIsBlankOrNotFormatted";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // On this path gcDatatable is not returned, so all three tables are released
                    // before leaving.
                    xmldata?.Rows?.Clear();
                    xmldata?.Dispose();
                    temp?.Dispose();
                    temp= null;
                    gcDatatable?.Dispose();
                    gcDatatable = null;
                    return null;
                }
                // Always true at this point, because the empty case has already returned above.
                if (xmldata.Rows.Count > 0)
                {
                    string loSqlsc = string.Empty;
                    // The Select from Dual casts nulls to fixed Oracle types, so the result
                    // carries 23 named columns with those types.
                    loSqlsc = loSqlsc + "Select Cast(Null As Varchar2(20)) As SERIES_CODE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Date) As TRANSACTION_DATE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(10)) As EXCHRATE_MST_CODE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As TOTAL_CBDRAMT, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(3)) As CURR_CODE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(20)) As SUB_ACC_CODE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(1)) As DRCR_FLAG, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(20)) As ACC_CODE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As DRCR_AMT, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(1)) As ACCTYPE_DRCR, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(100)) As NARRATION1, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(100)) As NARRATION2, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(100)) As NARRATION3, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(100)) As NARRATION4, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As POST_SRNO, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As CHGCODE_YN, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As SAC_CODE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As CALCULATION, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As EXCH_RATE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Number) As WORK_RATE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(20)) As NEW_REFNO, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(10)) As TAX_TYPE, ";
                    loSqlsc = loSqlsc + "Cast(Null As Varchar2(10)) As CHARGE_TYPE";
                    loSqlsc = loSqlsc + " From Dual";
                    // Where 1=2 never holds, so Fill adds the columns to gcDatatable but no rows.
                    loSqlsc = loSqlsc + " Where 1=2";
                    // The adapter is kept on loLdcommon so the finally block can dispose it.
                    loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loSqlsc, loLdcommon.gcConn);
                    loLdcommon.moDataadapter.Fill(gcDatatable);
                    loLdcommon.gcErrormessage = "No error";

                    // A counter is looked up again for every entry, the entry's position in the
                    // run is added to it, and all the lines of that entry share it.
                    for (int lnCtr = 0; lnCtr <= xmldata.Rows.Count - 1; lnCtr++)
                    {
                        // Clearing temp drops the previous entry's result, so Rows[0] below holds
                        // this query's row.
                        temp.Clear();
                        // Substr(series_code, 6, 7) takes the seven characters after the
                        // five-character prefix. The highest of these is found among vouchers of
                        // this firm and financial year whose code starts with the padded prefix,
                        // and Nvl makes the result 1 when none match. If a matching code has
                        // non-numeric digits, To_Number fails and the Oracle error goes to the
                        // catch block.
                        string lcSqlstr = "Select Nvl(Max(To_Number(Substr(a.series_code, 6, 7))), 0) + 1 As Empcode From ps_jv_mst a, financial_det b "
                            + "Where a.firm_name = b.firm_name And a.fyrec_srno = b.fyrec_srno "
                            + "And b.firm_name = :Firm_Name And b.fincyr_code = :Finyear And a.series_code Like :Series_Code || '%'";
                        Oracle.ManagedDataAccess.Client.OracleDataAdapter loJvadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcSqlstr, loLdcommon.gcConn);
                        // BindByName matches the parameters by name rather than by the order in
                        // which they were added.
                        loJvadapter.SelectCommand.BindByName = true;
                        loJvadapter.SelectCommand.Parameters.Add("Firm_Name", loLdcommon.gcFirmnumber);
                        loJvadapter.SelectCommand.Parameters.Add("Finyear", loLdcommon.gcFinancialyear);
                        // The series code is padded with spaces, or cut, to exactly five
                        // characters, so "JV" becomes "JV" plus three spaces and the Like prefix
                        // keeps those spaces. A null tcJvseriescode throws here.
                        loJvadapter.SelectCommand.Parameters.Add("Series_Code", tcJvseriescode.PadRight(5, ' ').Substring(0, 5));
                        // This adapter replaces the shared one, so the finally block disposes the
                        // last adapter used.
                        loLdcommon.moDataadapter = loJvadapter;
                        loLdcommon.moDataadapter.Fill(temp);
                        // Example: with prefix "JV   " and a highest stored number of 41, the
                        // query returns 42. The entry at lnCtr 2 then gets 44 and the code "JV
                        // 0000044". PadLeft only pads, so a number longer than seven digits is
                        // kept whole.
                        string lcJvcounter = tcJvseriescode.PadRight(5, ' ').Substring(0, 5)
                            + (Convert.ToInt32(temp.Rows[0]["Empcode"]) + lnCtr).ToString().PadLeft(7, '0');
                        // This check passes while gcErrormessage starts with "No", as set after
                        // the column query above. Any other text stops the import here.
                        if (loLdcommon.gcErrormessage.Substring(0, 2) != "No")
                        {
                            // The reason is appended to whatever message is already there.
                            loLdcommon.gcErrormessage = loLdcommon.gcErrormessage + "Error While Cal Jv Counter";
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            return null;
                        }

                        // The first line of the pair uses the entry's own account from POST_AC,
                        // with ACCTYPE_DRCR 0 and the absolute POST_AMOUNT.
                        DataRow dr = gcDatatable.NewRow();

                        dr["SERIES_CODE"] = lcJvcounter;
                        dr["TRANSACTION_DATE"] = tdJvdate;
                        dr["EXCHRATE_MST_CODE"] = tcExchcode;
                        // Every line gets currency INR, exchange rate 1, a zero TOTAL_CBDRAMT and
                        // an empty DRCR_FLAG, so the side is carried only by ACCTYPE_DRCR.
                        dr["TOTAL_CBDRAMT"] = 0;
                        dr["CURR_CODE"] = "INR";
                        // Convert.ToString turns a DBNull sub-account into an empty string rather
                        // than throwing.
                        dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                        dr["DRCR_FLAG"] = "";
                        dr["ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_AC"]);
                        dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_AMOUNT"]));
                        dr["ACCTYPE_DRCR"] = "0";
                        dr["NARRATION1"] = tcNarration1;
                        dr["NARRATION2"] = tcNarration2;
                        dr["NARRATION3"] = tcNarration3;
                        dr["NARRATION4"] = tcNarration4;
                        // POST_SRNO 26 marks the base-amount pair, while each tax pair below uses
                        // 17.
                        dr["POST_SRNO"] = 26;
                        dr["CHGCODE_YN"] = 0;
                        dr["SAC_CODE"] = 0;
                        dr["CALCULATION"] = 0;
                        dr["EXCH_RATE"] = 1;
                        dr["WORK_RATE"] = 0;
                        dr["NEW_REFNO"] = "";
                        dr["TAX_TYPE"] = DBNull.Value;
                        dr["CHARGE_TYPE"] = DBNull.Value;
                        gcDatatable.Rows.Add(dr);
                        // The second line of the pair posts the same amount to tcDebitac with
                        // ACCTYPE_DRCR 1, so each entry yields at least these two lines.
                        dr = gcDatatable.NewRow();
                        dr["SERIES_CODE"] = lcJvcounter;
                        dr["TRANSACTION_DATE"] = tdJvdate;
                        dr["EXCHRATE_MST_CODE"] = tcExchcode;
                        dr["TOTAL_CBDRAMT"] = 0;
                        dr["CURR_CODE"] = "INR";
                        dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                        dr["DRCR_FLAG"] = "";
                        dr["ACC_CODE"] = tcDebitac;
                        dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_AMOUNT"]));
                        dr["ACCTYPE_DRCR"] = "1";
                        dr["NARRATION1"] = tcNarration1;
                        dr["NARRATION2"] = tcNarration2;
                        dr["NARRATION3"] = tcNarration3;
                        dr["NARRATION4"] = tcNarration4;
                        dr["POST_SRNO"] = 26;
                        dr["CHGCODE_YN"] = 0;
                        dr["SAC_CODE"] = 0;
                        dr["CALCULATION"] = 0;
                        dr["EXCH_RATE"] = 1;
                        dr["WORK_RATE"] = 0;
                        dr["NEW_REFNO"] = "";
                        dr["TAX_TYPE"] = DBNull.Value;
                        dr["CHARGE_TYPE"] = DBNull.Value;
                        gcDatatable.Rows.Add(dr);
                        // A CGST pair is added only when the absolute CGST is above zero, and its
                        // second line goes to tcCgstchargecode. Example: POST_CGST 9 and POST_SGST
                        // 9 with zero IGST and UGST give six lines for the entry, all with the
                        // same series code.
                        if (Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_CGST"])) > 0)
                        {
                            dr = gcDatatable.NewRow();
                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;

                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_AC"]);
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_CGST"]));
                            dr["ACCTYPE_DRCR"] = "0";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                            dr = gcDatatable.NewRow();

                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;
                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = tcCgstchargecode;
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_CGST"]));
                            dr["ACCTYPE_DRCR"] = "1";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                        }
                        // SGST follows the same pattern, posting its second line to
                        // tcSgstchargecode.
                        if (Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_SGST"])) > 0)
                        {
                            dr = gcDatatable.NewRow();

                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;
                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_AC"]);
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_SGST"]));
                            dr["ACCTYPE_DRCR"] = "0";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                            dr = gcDatatable.NewRow();
                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;
                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = tcSgstchargecode;
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_SGST"]));
                            dr["ACCTYPE_DRCR"] = "1";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                        }
                        // IGST follows the same pattern, posting its second line to
                        // tcIgstchargecode.
                        if (Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_IGST"])) > 0)
                        {
                            dr = gcDatatable.NewRow();

                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;
                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_AC"]);
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_IGST"]));
                            dr["ACCTYPE_DRCR"] = "0";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                            dr = gcDatatable.NewRow();
                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;

                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = tcIgstchargecode;
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_IGST"]));
                            dr["ACCTYPE_DRCR"] = "1";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                        }


                        // UGST follows the same pattern, posting its second line to
                        // tcUgstchargecode. With all four taxes nonzero, an entry yields ten
                        // lines.
                        if (Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_UGST"])) > 0)
                        {
                            dr = gcDatatable.NewRow();

                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;
                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_AC"]);
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_UGST"]));
                            dr["ACCTYPE_DRCR"] = "0";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                            dr = gcDatatable.NewRow();
                            dr["SERIES_CODE"] = lcJvcounter;
                            dr["TRANSACTION_DATE"] = tdJvdate;
                            dr["EXCHRATE_MST_CODE"] = tcExchcode;
                            dr["TOTAL_CBDRAMT"] = 0;
                            dr["CURR_CODE"] = "INR";
                            dr["SUB_ACC_CODE"] = Convert.ToString(xmldata.Rows[lnCtr]["POST_SUBAC"]);
                            dr["DRCR_FLAG"] = "";
                            dr["ACC_CODE"] = tcUgstchargecode;
                            dr["DRCR_AMT"] = Math.Abs(Convert.ToDouble(xmldata.Rows[lnCtr]["POST_UGST"]));
                            dr["ACCTYPE_DRCR"] = "1";
                            dr["NARRATION1"] = tcNarration1;
                            dr["NARRATION2"] = tcNarration2;
                            dr["NARRATION3"] = tcNarration3;
                            dr["NARRATION4"] = tcNarration4;
                            dr["POST_SRNO"] = 17;
                            dr["CHGCODE_YN"] = 0;
                            dr["SAC_CODE"] = 0;
                            dr["CALCULATION"] = 0;
                            dr["EXCH_RATE"] = 1;
                            dr["WORK_RATE"] = 0;
                            dr["NEW_REFNO"] = "";
                            dr["TAX_TYPE"] = DBNull.Value;
                            dr["CHARGE_TYPE"] = DBNull.Value;
                            gcDatatable.Rows.Add(dr);
                        }
                    }
                }


                if (gcDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "BlankMaleSummaryFile";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    xmldata?.Rows?.Clear();
                    xmldata?.Dispose();
                    temp?.Dispose();
                    temp = null;
                    gcDatatable?.Dispose();
                    gcDatatable = null;
                    return null;
                }

                // The number is the count of lines built, not of entries.
                loLdcommon.gcErrormessage = "No error " + gcDatatable.Rows.Count.ToString();
                // The connection is closed before the table is returned, and the finally block
                // then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Only the input table and the counter table are released here. gcDatatable is
                // handed to the caller, who owns it from then on.
                xmldata?.Rows?.Clear();
                xmldata?.Dispose();
                temp?.Dispose();
                temp = null;
                return (gcDatatable);
            }
            catch (Exception loEx)
            {
                // The line number stays 0 unless the stack trace text contains "Line". When it
                // does, the text starting six characters after that word is parsed as the number.
                int lnlineno = 0;
                if (Regex.IsMatch(loEx.StackTrace, "Line"))
                {

                    if ((Regex.Match(loEx.StackTrace, "Line").Index) > 0)
                        lnlineno = Convert.ToInt32(loEx.StackTrace.Substring(loEx.StackTrace.IndexOf("Line", 0) + 6));
                }
                // The message joins the exception text, this method's name and the parsed line
                // number.
                loLdcommon.gcErrormessage = "Class/Procedure or Function :" + loEx.Message + Environment.NewLine + "Method Name : " + System.Reflection.MethodBase.GetCurrentMethod().Name + " Line No : " + lnlineno.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // WriteToErrorLog receives the method name, the stack trace, the message, the firm
                // number, and the user id joined directly to the login address.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loEx.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");
                // After this return, the finally block disposes the shared adapter and connection
                // and sets both fields to null.
                return null;
            }
            finally
            { loLdcommon.moDataadapter?.Dispose(); loLdcommon.moDataadapter = null; loLdcommon.gcConn.Dispose(); loLdcommon.gcConn = null; }
        }
    }
}
