/*
 * Builds a pipe-delimited journal text file from cheque-bounce charge rows read from an XML file,
 * and numbers the vouchers from a series row read over the Oracle connection held on loLdcommon.
 * SaveChequebouncecharge first checks that the connection is open, that the process is 64-bit,
 * that the charge amount is positive and that all four tax charge codes are given. It then walks
 * the XML rows in order. Adjacent rows with the same VOUCHERNO form one voucher: each row with a
 * non-zero charge writes a line for its gross amount, and when the voucher ends its summed charge
 * and four tax totals are written as separate lines to the offset account and the tax charge
 * codes. Status and errors are reported through loLdcommon.gcErrormessage, and the method returns
 * a copy of the imported table and the output path, or null. The connection and data adapter on
 * loLdcommon are disposed and cleared when the method exits.
 */
using System;
using System.Text.RegularExpressions;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable

    {

        #region SaveChequebouncecharge

        /// <summary>
        /// This function imports chequebounce and its charges from xml and save vouchers in finrec files
        /// </summary>
        /// <param name="tdStartdate">Information Filter From Date</param>
        /// <param name="tdEnddate">Information Filter To Date</param>
        /// <param name="loLdcommon">ldcommon</param>
        /// <param name="tnDatasessionid">Data Session Id</param>
        /// <param name="tnChargeamount">Chargeamount</param>
        /// <param name="tcFilepath">File Path where Finrec file should generate</param>
        /// <param name="tcSeriescode">Series code</param>
        /// <param name="tcSeriestag">Series tag</param>
        /// <param name="tcExchcode">Exchange Code</param>
        /// <param name="tcNarrationline1">First line narration</param>
        /// <param name="tcNarrationline2">Second line narration</param>
        /// <param name="tcNarrationline3">Third line narration</param>
        /// <param name="tcNarrationline4">Fourth line narration</param>
        /// <param name="tcSpecialjv">Special jv flag</param>
        /// <param name="tcOffsetaccount">Offsetaccount/abd/cash account</param>
        /// <param name="tdJournaldate">Journaldate</param>
        /// <param name="tcSpecialbooktypecode">special booktype code</param>
        /// <param name="tnSpecialvallan">special vallan</param>
        /// <param name="tcOutputfile">Output File</param>
        /// <param name="tcCgstchargecode">CGST Charge code </param>
        /// <param name="tcSgstchargecode">SGST Charge code</param>
        /// <param name="tcIgstchargecode">IGST Chargecode</param>
        /// <param name="tcUgstchargecode">UGST Chargecode</param>
        /// <param name="tnUseChqbouncenarration">if 1 importing chequebounce culminated narration otherwise importing narration from user's input</param>
        /// <param name="tcChequexmlfile">Actual xml path and file</param>
        public System.Data.DataTable SaveChequebouncecharge(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, double tnChargeamount, string tcFilepath,
            string tcSeriescode, string tcSeriestag, string tcExchcode, string tcNarrationline1, string tcNarrationline2,
            string tcNarrationline3, string tcNarrationline4, string tcSpecialjv,
            string tcOffsetaccount, System.DateTime tdJournaldate, string tcSpecialbooktypecode, int tnSpecialvallan, out string tcOutputfile,
            string tcCgstchargecode, string tcSgstchargecode, string tcIgstchargecode, string tcUgstchargecode, int tnUseChqbouncenarration,
            string tcChequexmlfile)
        {
            string lcSql = string.Empty;
            tcOutputfile = null;
            try
            {
                // The connection on loLdcommon must already be open on entry; nothing in this
                // method reopens it.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "E_INVALID_DBCONNECTION";
                    return null;
                }

                // Only a 32-bit process on a 64-bit OS is refused; on a 32-bit OS this check
                // passes. From here on, each failure closes the open connection before returning
                // null.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "E_64BITEXPECTED";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                // A charge amount of zero or below stops the run with E_CHARGEAMOUNT.
                if (tnChargeamount <= 0)
                {
                    loLdcommon.gcErrormessage = "E_CHARGEAMOUNT";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                // The four tax charge codes are checked in the order CGST, SGST, IGST, UGST, and
                // the first one that is null or empty sets its own error code. Each code later
                // fills the account field of that tax's closing line in every voucher.
                if (string.IsNullOrEmpty(tcCgstchargecode))
                {
                    loLdcommon.gcErrormessage = "E_CGSTCHARGECODE";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                if (string.IsNullOrEmpty(tcSgstchargecode))
                {
                    loLdcommon.gcErrormessage = "E_SGSTCHARGECODE";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                if (string.IsNullOrEmpty(tcIgstchargecode))
                {
                    loLdcommon.gcErrormessage = "E_IGSTCHARGECODE";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                if (string.IsNullOrEmpty(tcUgstchargecode))
                {
                    loLdcommon.gcErrormessage = "E_UGSTCHARGECODE";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }


                string lcPath;
                // A blank or whitespace-only path falls back to the system temp folder. A null
                // tcFilepath throws on Trim, and the catch block reports it.
                if (tcFilepath.Trim() == "")
                {
                    lcPath = System.IO.Path.GetTempPath();
                }
                else
                {
                    lcPath = tcFilepath.Trim();
                }

                // This method sets no error code when the directory cannot be created, so the
                // caller only sees the null result.
                if (loLdcommon.Createdirectory(lcPath) == false)
                {
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    return null;
                }

                // File.Exists is also false for a null or empty path, so those cases end here too,
                // with the given path text embedded in gcErrormessage.
                if (!System.IO.File.Exists(tcChequexmlfile))
                {
                    loLdcommon.gcErrormessage = "xml not exists in provided path - " + tcChequexmlfile + " E_CHQBOUNCE";
                    if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }
                    lcSql = null;
                    return null;
                }

                // A DataTable, unlike a DataSet, does not infer a schema, so the XML must define
                // the table's columns. Every column read later must exist, or the row access
                // throws and the catch block reports it.
                System.Data.DataTable loTable = new System.Data.DataTable();
                loTable.ReadXml(tcChequexmlfile);

                // Holds the next voucher number read from voucherseries; it is cleared and
                // refilled once per voucher.
                System.Data.DataTable loVoucherseries = new System.Data.DataTable();

                System.IO.StreamWriter loSw = null;
                // The file name carries only the run date (yyyyMMdd), and StreamWriter(path)
                // overwrites. A second run on the same day therefore replaces the earlier file.
                string lcOutputfile = lcPath + "/" + "cbouncech_" + System.DateTime.Now.ToString("yyyyMMdd") + ".txt";
                // The writer is opened before the loop, so every voucher of the run goes into this
                // one file.
                loSw = new System.IO.StreamWriter(lcOutputfile);

                // These hold the voucher being built. jcSeq, jcVoucherno and jcLine describe the
                // current group, and the five totals collect its charge and tax amounts until the
                // group ends.
                string jcSeq = string.Empty;
                string jcVoucherno = string.Empty;
                string jcLine = string.Empty;
                double dCharge = 0, dCgst = 0, dSgst = 0, dIgst = 0, dUgst = 0;

                // i is declared outside the loop because the closing lines after it read Rows[i -
                // 1]. lnVouchers counts the vouchers started in this run and offsets each new
                // voucher number.
                int i, lnVouchers = 0;
                for (i = 0; i <= loTable.Rows.Count - 1; i++)
                {
                    // A voucher is a run of adjacent rows that share a VOUCHERNO, so the XML must
                    // be ordered by it. If the same VOUCHERNO appears again after a different
                    // value, it starts a second voucher with a new number.
                    if (jcVoucherno != System.Convert.ToString(loTable.Rows[i]["VOUCHERNO"]))
                    {
                        // Nothing has been accumulated before the first group, so flushing a
                        // previous voucher is skipped while jcVoucherno is still empty.
                        if (!string.IsNullOrEmpty(jcVoucherno))
                        {
                            // These are the closing lines of the previous voucher, which ended at
                            // row i - 1; that row supplies the narration. Each total is reset
                            // after its line is written, so the next voucher starts from zero. A
                            // total that nets to zero, for example +50 and -50, writes no line.
                            if (dCharge != 0)
                            {
                                // Every line has the same pipe-separated layout: voucher id,
                                // journal date (day, abbreviated month, four-digit year in the
                                // current culture), exchange code, tnSpecialvallan, book type
                                // code, sequence code, special JV flag, account, amount, an empty
                                // field, four narration fields, an empty field and a closing 0.
                                // When tnUseChqbouncenarration is 1 the narration comes from the
                                // row's columns; otherwise it comes from the four narration
                                // parameters.
                                loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcOffsetaccount + "|" + dCharge.ToString() +
                                          "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                                dCharge = 0;
                            }
                            // Tax totals go to their own charge codes in the fixed order CGST,
                            // SGST, IGST, UGST, the same order used after the loop.
                            if (dCgst != 0)
                            {
                                loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcCgstchargecode + "|" + dCgst.ToString() +
                                          "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                                dCgst = 0;
                            }
                            if (dSgst != 0)
                            {
                                loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcSgstchargecode + "|" + dSgst.ToString() +
                                          "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                                dSgst = 0;
                            }
                            if (dIgst != 0)
                            {
                                loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcIgstchargecode + "|" + dIgst.ToString() +
                                          "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                                dIgst = 0;
                            }
                            if (dUgst != 0)
                            {
                                loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcUgstchargecode + "|" + dUgst.ToString() +
                                          "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                                dUgst = 0;
                            }
                        }
                        // DataAdapter.Fill appends to any rows already in the table, so clearing
                        // first keeps Rows[0] as the result of this query.
                        loVoucherseries.Clear();

                        // NVL turns a series with no last number into 0, so the first voucher
                        // becomes 1. The query only reads the series and writes nothing back to
                        // voucherseries; each voucher of the run adds its position in the run.
                        lcSql = "SELECT NVL(lastvoucherno,0)+1 AS newvoucherno FROM anbahispanramasynproductdb.voucherseries WHERE firmnumber=:firmnumber";
                        lcSql = lcSql + " AND finyear=:finyear AND seriescode=:seriescode AND tag=:tag";
                        Oracle.ManagedDataAccess.Client.OracleCommand loCommand = new Oracle.ManagedDataAccess.Client.OracleCommand(lcSql, loLdcommon.gcConn);
                        // OracleCommand binds parameters by position unless BindByName is set, so
                        // these Add calls must stay in the same order as the placeholders in
                        // lcSql.
                        loCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                        loCommand.Parameters.Add("finyear", loLdcommon.gcFinancialyear);
                        loCommand.Parameters.Add("seriescode", tcSeriescode);
                        loCommand.Parameters.Add("tag", tcSeriestag);
                        // The adapter is stored on loLdcommon so that the finally block can
                        // dispose it.
                        loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loCommand);
                        loLdcommon.moDataadapter.Fill(loVoucherseries);
                        // If no series row matches, the run stops with E_SERIESCODENOTAVAILABLE.
                        // The output file already created stays on disk with any lines written so
                        // far, while tcOutputfile stays null.
                        if (loVoucherseries.Rows.Count == 0)
                        {
                            if (loSw != null) { loSw.Close(); }
                            loLdcommon.gcErrormessage = "E_SERIESCODENOTAVAILABLE";
                            if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }

                            if (!(loSw is null))
                            {
                                loSw.Dispose();
                            }
                            loSw = null;
                            lcSql = null;

                            loVoucherseries?.Rows?.Clear();
                            loVoucherseries?.Dispose();
                            loTable?.Rows?.Clear();
                            loTable?.Dispose();

                            return null;
                        }

                        // Each voucher adds its position in the run to the stored next number.
                        // With lastvoucherno 40 the query gives 41, and the first, second and
                        // third vouchers get 41, 42 and 43, because lnVouchers is read before it
                        // is incremented.
                        int vouchernol = Convert.ToInt32(loVoucherseries.Rows[0]["newvoucherno"]) + lnVouchers++;
                        string strId = vouchernol.ToString().Trim();
                        // jcLine is the fixed-width voucher id that starts every line of this
                        // voucher: eight spaces, the series code padded to five characters, then
                        // the number zero-padded to seven digits. For example, series JV and
                        // number 41 give JV, three spaces and 0000041. Longer codes or numbers are
                        // not cut, so they widen the field.
                        jcLine = "        " + tcSeriescode.PadRight(5, ' ') + strId.PadLeft(7, '0');
                        // SequenceCode is taken from the group's first row only and reused for all
                        // lines of the voucher.
                        jcSeq = System.Convert.ToString(loTable.Rows[i]["SequenceCode"]);
                        jcVoucherno = System.Convert.ToString(loTable.Rows[i]["VOUCHERNO"]);
                    }

                    if (System.Convert.ToDouble(loTable.Rows[i]["BounceChAmount"]) != 0)
                    {
                        // The row's line carries the gross amount, with the row's VOUCHERNO value
                        // in the account field. With BounceChAmount 100, CGST 9, SGST 9 and IGST
                        // and UGST 0, it writes 118. The voucher's closing lines later write 100,
                        // 9 and 9, so the closing lines of each voucher add up to its row lines.
                        // Amounts use double.ToString, so the decimal separator follows the
                        // current culture.
                        loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + System.Convert.ToString(loTable.Rows[i]["VOUCHERNO"]) + "|" + System.Convert.ToString(Convert.ToDouble(loTable.Rows[i]["BounceChAmount"]) + Convert.ToDouble(loTable.Rows[i]["CGST_AMT_CH"]) +
                                Convert.ToDouble(loTable.Rows[i]["SGST_AMT_CH"]) + Convert.ToDouble(loTable.Rows[i]["IGST_AMT_CH"]) + Convert.ToDouble(loTable.Rows[i]["UGST_AMT_CH"])) + "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                        // The totals take the separate components of each written row, so they can
                        // be split out into their own lines when the voucher closes.
                        dCharge = dCharge + Convert.ToDouble(loTable.Rows[i]["BounceChAmount"]);
                        dCgst = dCgst + Convert.ToDouble(loTable.Rows[i]["CGST_AMT_CH"]);
                        dSgst = dSgst + Convert.ToDouble(loTable.Rows[i]["SGST_AMT_CH"]);
                        dIgst = dIgst + Convert.ToDouble(loTable.Rows[i]["IGST_AMT_CH"]);
                        dUgst = dUgst + Convert.ToDouble(loTable.Rows[i]["UGST_AMT_CH"]);
                    }
                }

                // The last voucher's credit lines after the loop: dCharge (the bounce charges) goes to tcOffsetaccount,
                // and each tax total goes to the charge code placed in its own line. A total of
                // zero writes no line.
                if (dCharge != 0)
                {
                    // After the loop i equals Rows.Count, so Rows[i - 1] is the last row and
                    // supplies the narration for these closing lines. A total is non-zero only if
                    // at least one row was read, so i - 1 is never negative here.
                    loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcOffsetaccount + "|" + dCharge.ToString() + "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                }

                // Unlike the flush inside the loop, these totals are not reset, because no voucher
                // follows.
                if (dCgst != 0)
                {
                    loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcCgstchargecode + "|" + dCgst.ToString() + "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                }

                if (dSgst != 0)
                {
                    loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcSgstchargecode + "|" + dSgst.ToString() + "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                }

                if (dIgst != 0)
                {
                    loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcIgstchargecode + "|" + dIgst.ToString() + "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                }

                if (dUgst != 0)
                {
                    loSw.WriteLine(jcLine + "|" + tdJournaldate.ToString("dd-MMM-yyyy") + "|" + tcExchcode + "|" + tnSpecialvallan.ToString() + "|" + tcSpecialbooktypecode + "|" + jcSeq + "|" + tcSpecialjv + "|" + tcUgstchargecode + "|" + dUgst.ToString() + "||" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUEBNCNARRATION"]) : tcNarrationline1) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["BNCHIEQAMOUNT"]) : tcNarrationline2) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_NUMBER"]) : tcNarrationline3) + "|" + (tnUseChqbouncenarration == 1 ? System.Convert.ToString(loTable.Rows[i - 1]["CHEQUE_DATE"]) : tcNarrationline4) + "||0");
                }

                // The output path is handed back only after the writer is closed, so the caller
                // gets it only for a finished file; every failure path leaves it null.
                if (loSw != null) { loSw.Close(); }
                tcOutputfile = lcOutputfile;

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }

                if (!(loSw is null))
                {
                    loSw.Dispose();
                }
                loSw = null;
                lcSql = null;


                loVoucherseries?.Rows?.Clear();
                loVoucherseries?.Dispose();

                // The count covers every row read from the XML, including rows skipped because
                // their charge was zero.
                loLdcommon.gcErrormessage = "S_CHEQUEBOUNCEIMPORT" + " - " + loTable.Rows.Count.ToString();
                // A new table's DefaultView has no filter or sort, so ToTable returns a new table
                // with all imported rows in file order.
                return loTable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                string lcLineno = string.Empty;
                // The line text is taken only when the stack trace carries file and line
                // information. Otherwise lcLineno stays empty.
                if ((Regex.IsMatch(ex.StackTrace, ".cs:line ")))
                {
                    if (Regex.Match(ex.StackTrace, ".cs:line ").Index > 0)
                    {
                        lcLineno = ex.StackTrace.Substring(ex.StackTrace.IndexOf(".cs:line ", 0) + 6);
                    }
                }


                // The message starts with E_SaveChequebouncecharge and ex.Message, then appends
                // the method name and whatever text lcLineno captured.
                loLdcommon.gcErrormessage = "E_SaveChequebouncecharge: " + ex.Message + System.Environment.NewLine + "Calling method: " + System.Reflection.MethodInfo.GetCurrentMethod().Name + ".cs:line " + lcLineno;
                // lcSql is passed so the log records the voucherseries query when the failure
                // happened after that query was built; earlier failures log it as empty.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, "", "1746", lcSql);

                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) { loLdcommon.gcConn.Close(); }

                // The path is cleared again because the file may already have been created and
                // partly written before the failure.
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // This block runs on every exit, including the early validation returns. The
                // adapter and the connection are disposed and both fields are set to null, so
                // loLdcommon needs a new connection before it is used again.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;

                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
        #endregion
    }
}
