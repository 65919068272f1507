/*
 * Integration tests for three cashjournal export jobs: SebiMtfOffsetdrcr, Unregisteredsubbroker
 * and Chequebouncecharge. Each test seeds rows keyed on its own firm code, so tests do not
 * overwrite one another's data. Seeding methods delete and reinsert a firm's setup, master and
 * transaction rows. Run wrappers fix the constant arguments and return the result table and, for
 * two of the jobs, the path of the written file. Tests compare the returned rows, the file's lines
 * and, through Scalar, the database state the jobs update; failures come back as null with
 * gcErrormessage set.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Npgsql;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>SebiMtfOffsetdrcr (cashjournal.SebiMtfOffsetdrcr.cs), Unregisteredsubbroker (cashjournal.Unregisteredsubbroker.cs), Chequebouncecharge (cashjournal.Chequebouncecharge.cs).</summary>
    public class MtfSubbrokerChequebounceTests
    {
        /// <summary>
        /// The last day of the seeded financial year, which runs from 1 April 2024 to 31 March
        /// 2025.
        /// </summary>
        private static readonly DateTime gdMarch31 = new DateTime(2025, 3, 31);

        /// <summary>
        /// Opens its own connection, because the jobs leave the login's connection null. Returns
        /// the first column of the first row.
        /// </summary>
        private static object Scalar(string tcSql)
        {
            using var loConnection = new NpgsqlConnection(Database.ConnectionString);
            loConnection.Open();
            using var loCommand = new NpgsqlCommand(tcSql, loConnection);
            return loCommand.ExecuteScalar();
        }

        // ---- SebiMtfOffsetdrcr ----

        private static void SeedMtf(string tcFirm, string tcSerialauto, int tnRestartperiod)
        {
            // The series row takes the mode and restart period under test, and JV/MTF starts at
            // last number 122. C001 has INFY 12000 D, and TCS 25000 D against 5000 C. C002's RELI
            // 10000 is stamped 15:30 on the last day, and both NULL and 'N' cancel flags count. A
            // cancelled row, a BSE row, an April 2025 row and depository client C003 produce no
            // output.
            Database.Seed($@"
DELETE FROM setup_parameters WHERE firm_number = '{tcFirm}'; DELETE FROM series_master WHERE firm_number = '{tcFirm}';
DELETE FROM voucher_series WHERE firm_number = '{tcFirm}'; DELETE FROM mtf_client_master WHERE firm_number = '{tcFirm}';
DELETE FROM mtf_funding WHERE firm_number = '{tcFirm}';
INSERT INTO setup_parameters VALUES ('{tcFirm}', 2024, 5, '2024-04-01', '2025-03-31');
INSERT INTO series_master VALUES ('{tcFirm}', 'THIS', 'V', 'JV', '{tcSerialauto}', {tnRestartperiod}, '2025-03-31');
INSERT INTO voucher_series VALUES ('{tcFirm}', '2024', 'JV', 'MTF', 122);
INSERT INTO mtf_client_master (firm_number, master_acno, client_name, branch_code, family_code, depository_flag) VALUES
  ('{tcFirm}', 'C001', 'One', 'B1', 'FAM1', 'N'), ('{tcFirm}', 'C002', 'Two', 'B2', 'FAM2', NULL), ('{tcFirm}', 'C003', 'Depository', 'B1', 'FAM2', 'Y');
INSERT INTO mtf_funding (firm_number, fin_year, exch_code, product_code, trans_date, master_acno, script_code, drcr_flag, amount, branch_code, mtf_flag, cancel_flag) VALUES
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-10', 'C001', 'INFY', 'D', 12000, 'B1', 'Y', 'N'),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-11', 'C001', 'TCS', 'D', 25000, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-12', 'C001', 'TCS', 'C', 5000, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-31 15:30', 'C002', 'RELI', 'D', 10000, 'B2', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-12', 'C002', 'RELI', 'D', 700, 'B1', 'Y', 'Y'),
  ('{tcFirm}', '2024', 'BSE', 1, '2025-03-12', 'C002', 'RELI', 'D', 800, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-04-01', 'C002', 'RELI', 'D', 900, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-12', 'C003', 'SBIN', 'D', 4000, 'B1', 'Y', NULL);");
        }

        /// <summary>
        /// Runs for series JV/MTF on NSE with OFFACC as the default offset account. The fixed
        /// values n1 to n4 appear at the end of every output line.
        /// </summary>
        private static DataTable RunMtf(Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, DateTime tdEnddate, string tcFolder,
            out string tcOutputfile, string tcProducttype = "CASH", string tcOffsetaccount = "OFFACC") =>
            new cashjournal().SebiMtfOffsetdrcr(tdTransactiondate, tdEnddate, loLdcommon, 1, tcFolder, "JV", "MTF", "NSE", "n1", "n2", "n3", "n4",
                tcOffsetaccount, out tcOutputfile, 1, tcProducttype, "ORACLE", new Ldmasters.ldclasslibrary());

        [Fact]
        public void MtfOffsetWritesTwoReversingVouchersPerAccount()
        {
            SeedMtf("F6A", "N", 0);
            string lcFolder = Database.NewFolder();
            DataTable loResult = RunMtf(Database.Login("F6A"), gdMarch31, gdMarch31, lcFolder, out string lcFile);

            Assert.NotNull(loResult);
            // Amounts are netted per account and script: TCS 25000 D less 5000 C gives 20000.
            Assert.Equal(new[] { "C001|INFY|12000.00", "C001|TCS|20000.00", "C002|RELI|10000.00" },
                loResult.Rows.Cast<DataRow>().Select(r => r["master_acno"] + "|" + r["scriptcode"] + "|" + r["dramount"]));
            // The check strips an 18-character tail from the file name and collapses doubled
            // slashes before comparing the folder plus SEBIMTF_NSE_1_.
            Assert.Equal(Path.Combine(lcFolder, "SEBIMTF_NSE_1_"), lcFile.Substring(0, lcFile.Length - 18).Replace("//", "/"));
            const string N = "|n1|n2|n3|n4|";
            // Each account takes two voucher numbers after 122. The first carries the debits and
            // an offset credit of their sum, and the second reverses every line. C001's offset is
            // 12000 + 20000 = 32000, and C002 takes 125 and 126.
            Assert.Equal(new[]
            {
                "        JV   0000123|31-Mar-2025|NSE|C001|INFY|12000.00|D" + N,
                "        JV   0000124|31-Mar-2025|NSE|C001|INFY|12000.00|C" + N,
                "        JV   0000123|31-Mar-2025|NSE|C001|TCS|20000.00|D" + N,
                "        JV   0000124|31-Mar-2025|NSE|C001|TCS|20000.00|C" + N,
                "        JV   0000123|31-Mar-2025|NSE|C001|OFFACC|32000|C" + N,
                "        JV   0000124|31-Mar-2025|NSE|C001|OFFACC|32000|D" + N,
                "        JV   0000125|31-Mar-2025|NSE|C002|RELI|10000.00|D" + N,
                "        JV   0000126|31-Mar-2025|NSE|C002|RELI|10000.00|C" + N,
                "        JV   0000125|31-Mar-2025|NSE|C002|OFFACC|10000|C" + N,
                "        JV   0000126|31-Mar-2025|NSE|C002|OFFACC|10000|D" + N,
            }, File.ReadAllLines(lcFile));
            // last_no ends at 126: two numbers for each of the two accounts.
            Assert.Equal(126m, Scalar("SELECT last_no FROM voucher_series WHERE firm_number = 'F6A'"));
        }

        [Fact]
        public void MtfOffsetWritesTheAccountsTotalToThePaisa()
        {
            SeedMtf("F6E", "N", 0);
            // Leaves C001 with only INFY 100.10 D and TCS 200.20 D.
            Database.Seed("UPDATE mtf_funding SET amount = 100.10 WHERE firm_number = 'F6E' AND script_code = 'INFY';"
                + "UPDATE mtf_funding SET amount = 200.20, drcr_flag = 'D' WHERE firm_number = 'F6E' AND script_code = 'TCS' AND drcr_flag = 'D';"
                + "DELETE FROM mtf_funding WHERE firm_number = 'F6E' AND (script_code = 'TCS' AND drcr_flag = 'C' OR master_acno <> 'C001');");
            Assert.NotNull(RunMtf(Database.Login("F6E"), gdMarch31, gdMarch31, Database.NewFolder(), out string lcFile));
            // Fields 4 to 6 of a line are script or offset account, amount and side. The offset
            // must be 100.10 + 200.20 = 300.3 exactly.
            Assert.Equal(new[] { "OFFACC|300.3|C", "OFFACC|300.3|D" },
                File.ReadAllLines(lcFile).Select(x => string.Join("|", x.Split('|').Skip(4).Take(3))).Where(x => x.StartsWith("OFFACC")));
        }

        [Fact]
        public void MtfOffsetChecksSetupProductOffsetAndSeriesFirst()
        {
            SeedMtf("F6B", "P", 3);
            string lcFolder = Database.NewFolder();
            var loLdcommon = Database.Login("F6B");
            // 1 April 2025 is one day past the year end. The rejected run still leaves gcConn
            // null.
            Assert.Null(RunMtf(loLdcommon, gdMarch31, new DateTime(2025, 4, 1), lcFolder, out _));
            Assert.Equal("End date is not within the financial year.", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
            loLdcommon = Database.Login("F6B");
            // Product type FO is refused, while the default CASH passes.
            Assert.Null(RunMtf(loLdcommon, gdMarch31, gdMarch31, lcFolder, out _, "FO"));
            Assert.Equal("Invalid product type: only equity cash is allowed.", loLdcommon.gcErrormessage);
            loLdcommon = Database.Login("F6B");
            Assert.Null(RunMtf(loLdcommon, gdMarch31, gdMarch31, lcFolder, out _, tcOffsetaccount: ""));
            Assert.Equal("Offset account is not specified.", loLdcommon.gcErrormessage);
            // Series mode "P": the restart period (3) must be the transaction month.
            loLdcommon = Database.Login("F6B");
            // In mode P with restart period 3, a February transaction date is refused. The later
            // March run passes.
            Assert.Null(RunMtf(loLdcommon, new DateTime(2025, 2, 28), gdMarch31, lcFolder, out _));
            Assert.Equal("Transaction month does not match the series restart period.", loLdcommon.gcErrormessage);
            // A sub head office of branches B1 and B2 with the family filter FAM2 sees account C002 alone.
            loLdcommon = Database.Login("F6B");
            loLdcommon.gcBranchid = "0SUB";
            loLdcommon.gnSubho = 1;
            // B1 and B2 with family FAM2 leave only C002. C003 is also FAM2 but is a depository
            // client.
            loLdcommon.gaSubbranchho = new[] { "B1", "B2", "" };
            loLdcommon.gnFamilyfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "FAM2", "" };
            Assert.NotNull(RunMtf(loLdcommon, new DateTime(2025, 3, 1), gdMarch31, lcFolder, out string lcFile));
            // Fields 3 to 5, with .00 removed, are account, script or offset account, and amount.
            Assert.Equal(new[] { "C002|RELI|10000", "C002|RELI|10000", "C002|OFFACC|10000", "C002|OFFACC|10000" },
                File.ReadAllLines(lcFile).Select(x => string.Join("|", x.Split('|').Skip(3).Take(3))).Select(x => x.Replace(".00", "")));
            // A login whose year has no setup row keeps getsetupparameters' message.
            loLdcommon = Database.Login("F6B", 2023);
            Assert.Null(RunMtf(loLdcommon, gdMarch31, gdMarch31, lcFolder, out _));
            Assert.StartsWith("01", loLdcommon.gcErrormessage);
        }

        // ---- Unregisteredsubbroker ----

        private static string SeedSubbroker(string tcFirm, string tcFolder)
        {
            // Bills 101 to 103 and 201 are exported. Bill 104 carries the bill-upload remark, 105
            // is dated June and 106 has another record source, so none of them is exported. Bill
            // 201 has encrypted_field 1 with encoded client and branch, and bill 103 has NULL flag
            // and credit. posted_outstanding holds counters for bills 101, 201 and 104.
            Database.Seed($@"
DELETE FROM setup_parameters WHERE firm_number = '{tcFirm}'; DELETE FROM master_files WHERE branch_code = '{tcFirm}';
DELETE FROM posted_outstanding WHERE head_branch_code = '{tcFirm}';
INSERT INTO setup_parameters VALUES ('{tcFirm}', 2024, 5, '2024-04-01', '2025-03-31');
INSERT INTO master_files (series_code, bill_no, client_code, sub_branch_code, trans_date, run_no, exch_code, narration, user_id, record_type,
  encrypted_field, debit_amount, credit_amount, record_source, entry_type, branch_code, remarks, fin_year) VALUES
  ('S1', '101', 'CL1', 'B1', '2024-05-02 10:15', 1, 'NSE', 'n1', 'USR1', 'RT1', 0, 500, 0, 'UNREGBRK', 'AR', '{tcFirm}', NULL, '2024'),
  ('S2', '201', '{Database.Encode("CL2")}', '{Database.Encode("B2")}', '2024-05-03 09:00', 2, 'NSE', 'n2', 'USR1', 'RT1', 1, 0, 300, 'UNREGBRK', 'AR', '{tcFirm}', 'x', '2024'),
  ('S1', '102', 'CL1', 'B1', '2024-05-10 11:00', 3, 'NSE', 'n3', 'USR1', 'RT1', 0, 0, 200, 'UNREGBRK', 'AR', '{tcFirm}', NULL, '2024'),
  ('S1', '103', 'CL3', 'B1', '2024-05-31 16:00', 4, 'NSE', 'n4', 'USR1', 'RT1', NULL, 100, NULL, 'UNREGBRK', 'AR', '{tcFirm}', NULL, '2024'),
  ('S1', '104', 'CL1', 'B1', '2024-05-20', 5, 'NSE', 'n5', 'USR1', 'RT1', 0, 900, 0, 'UNREGBRK', 'AR', '{tcFirm}', 'Added By Bill Upload', '2024'),
  ('S1', '105', 'CL1', 'B1', '2024-06-01', 6, 'NSE', 'n6', 'USR1', 'RT1', 0, 900, 0, 'UNREGBRK', 'AR', '{tcFirm}', NULL, '2024'),
  ('S1', '106', 'CL1', 'B1', '2024-05-20', 7, 'NSE', 'n7', 'USR1', 'RT1', 0, 900, 0, 'OTHER', 'AR', '{tcFirm}', NULL, '2024');
INSERT INTO posted_outstanding (head_branch_code, branch_code, series_code, bill_no, client_code, fin_year, tot_bill_cnt, tot_billed_paris,
  card_cnt, card_amt, card_payamt, settled_amount) VALUES
  ('{tcFirm}', 'B1', 'S1', 101, 'CL1', '2024', 5, 7, 0, 0, 1000, 400),
  ('{tcFirm}', 'B2', 'S2', 201, 'CL2', '2024', 0, 0, 2, 0, 50, 20),
  ('{tcFirm}', 'B1', 'S1', 104, 'CL1', '2024', 0, 0, 0, 0, 90, 10);");
            // Maps record type RT1 with series S1 to account ACX. S2 has no mapping, so its lines
            // fall to the offset account.
            return TransferXml(tcFolder, new[] { "RT1", "S1", "ACX" });
        }

        // The transfer file: (code_type, entity_code) to acaudit_code, with its inline schema.
        private static string TransferXml(string tcFolder, params string[][] taRows)
        {
            var loTransfer = new DataTable("transfer");
            loTransfer.Columns.Add("code_type");
            loTransfer.Columns.Add("entity_code");
            loTransfer.Columns.Add("acaudit_code");
            foreach (string[] laRow in taRows)
                loTransfer.Rows.Add(laRow);
            string lcXml = Path.Combine(tcFolder, "transfer.xml");
            // WriteSchema embeds the column definitions in the XML, so reading the file back gives
            // the same three columns.
            loTransfer.WriteXml(lcXml, XmlWriteMode.WriteSchema);
            return lcXml;
        }

        /// <summary>
        /// Passes blank narration fields, OFFACC as the offset account and the transfer file as the
        /// last argument.
        /// </summary>
        private static DataTable RunSubbroker(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, string tcFolder,
            string tcXml, out string tcOutputfile) =>
            new cashjournal().Unregisteredsubbroker(tdStartdate, tdEnddate, loLdcommon, 1, tcFolder, "", "", "", "", "", "", "", "OFFACC",
                out tcOutputfile, 0, "", "ORACLE", new Ldmasters.ldclasslibrary(), tcXml);

        [Fact]
        public void SubbrokerExportsSeriesWithBalancingLinesAndCountsThem()
        {
            string lcFolder = Database.NewFolder();
            string lcXml = SeedSubbroker("F6C", lcFolder);
            var loLdcommon = Database.Login("F6C");
            DataTable loResult = RunSubbroker(loLdcommon, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), lcFolder, lcXml, out string lcFile);

            Assert.NotNull(loResult);
            // The message starts with 00 and counts the four exported bills.
            Assert.Equal("00Records exported : 4", loLdcommon.gcErrormessage);
            Assert.Equal(new[] { "101|CL1|B1", "102|CL1|B1", "103|CL3|B1", "201|CL2|B2" },
                loResult.Rows.Cast<DataRow>().Select(r => r["contract_number"] + "|" + r["client_code"] + "|" + r["branch_code"]));
            // Timestamps use month/day/year. In S1, ACX takes 500 Dr, 200 Cr and 100 Dr, and a
            // balancing OFFACC line of type OB for the net 400 follows the last entry. S2 is
            // unmapped, so both its 300 line and its balance go to OFFACC.
            Assert.Equal(new[]
            {
                "S1\t05/02/2024 10:15:00\tS1\t101\t1\tNSE\tn1\tACX\t500.00\tBALANCETYPE1\tCL1\tCL1\tCL1\tB1\tUSR1\tF6C",
                "S1\t05/10/2024 11:00:00\tS1\t102\t3\tNSE\tn3\tACX\t200.00\tBALANCETYPE1\tCL1\tCL1\tCL1\tB1\tUSR1\tF6C",
                "S1\t05/31/2024 16:00:00\tS1\t103\t4\tNSE\tn4\tACX\t100.00\tBALANCETYPE1\tCL3\tCL3\tCL3\tB1\tUSR1\tF6C",
                "S1\t05/31/2024 16:00:00\tS1\t103\t4\tNSE\tn4\tOFFACC\t400\tOB\tCL3\tCL3\tCL3\tB1\tUSR1\tF6C",
                "S2\t05/03/2024 09:00:00\tS2\t201\t2\tNSE\tn2\tOFFACC\t300.00\tBALANCETYPE1\tCL2\tCL2\tCL2\tB2\tUSR1\tF6C",
                "S2\t05/03/2024 09:00:00\tS2\t201\t2\tNSE\tn2\tOFFACC\t300\tOB\tCL2\tCL2\tCL2\tB2\tUSR1\tF6C",
            }, File.ReadAllLines(lcFile));
            // Rows are ordered by bill: 101, 104, 201. Bill 101's counters each rise by one and it
            // gets authorisedby U1 and amount 1000 − 400 = 600. Bill 104 stays as seeded. Bill 201
            // goes to 1|1|3 with amount 50 − 20 = 30.
            Assert.Equal("6|8|1|U1|600.00;0|0|0||0.00;1|1|3|U1|30.00", Scalar(@"SELECT string_agg(tot_bill_cnt || '|' || tot_billed_paris || '|' ||
                card_cnt || '|' || coalesce(authorisedby, '') || '|' || card_amt, ';' ORDER BY bill_no) FROM posted_outstanding WHERE head_branch_code = 'F6C'"));
        }

        // Series S7 (650.40 Dr; 150.15 and 1000 Cr, type RTA) and S9 (100.10 and 200.20 Dr against 300.30 Cr, type RTB) of firm F6G;
        // the transfer file maps RTA/S7 to ACC7 and RTB/S9 to ACC9. S7's entries are of family FAMY.
        private static string SeedSeries(string tcFolder)
        {
            // S7 nets to 650.40 − 150.15 − 1000 = −499.75, while S9's 100.10 + 200.20 equals its
            // 300.30.
            Database.Seed(@"DELETE FROM setup_parameters WHERE firm_number = 'F6G'; DELETE FROM master_files WHERE branch_code = 'F6G';
INSERT INTO setup_parameters VALUES ('F6G', 2024, 5, '2024-04-01', '2025-03-31');
INSERT INTO master_files (series_code, bill_no, client_code, sub_branch_code, trans_date, run_no, exch_code, narration, user_id, record_type,
  encrypted_field, debit_amount, credit_amount, record_source, entry_type, branch_code, fin_year, family_code) VALUES
  ('S7', '701', 'CL7', 'B1', '2024-05-02', 1, 'NSE', 'n', 'USR1', 'RTA', 0, 650.40, 0, 'UNREGBRK', 'AR', 'F6G', '2024', 'FAMY'),
  ('S7', '702', 'CL7', 'B1', '2024-05-03', 1, 'NSE', 'n', 'USR1', 'RTA', 0, 0, 150.15, 'UNREGBRK', 'AR', 'F6G', '2024', 'FAMY'),
  ('S7', '703', 'CL7', 'B1', '2024-05-04', 1, 'NSE', 'n', 'USR1', 'RTA', 0, 0, 1000, 'UNREGBRK', 'AR', 'F6G', '2024', 'FAMY'),
  ('S9', '901', 'CL9', 'B1', '2024-05-02', 1, 'NSE', 'n', 'USR1', 'RTB', 0, 100.10, 0, 'UNREGBRK', 'AR', 'F6G', '2024', NULL),
  ('S9', '902', 'CL9', 'B1', '2024-05-03', 1, 'NSE', 'n', 'USR1', 'RTB', 0, 200.20, 0, 'UNREGBRK', 'AR', 'F6G', '2024', NULL),
  ('S9', '903', 'CL9', 'B1', '2024-05-04', 1, 'NSE', 'n', 'USR1', 'RTB', 0, 0, 300.30, 'UNREGBRK', 'AR', 'F6G', '2024', NULL);");
            return TransferXml(tcFolder, new[] { "RTA", "S7", "ACC7" }, new[] { "RTB", "S9", "ACC9" });
        }

        [Fact]
        public void SubbrokerBalancesEachSeriesToThePaisaWithTheTransferFilesAccounts()
        {
            string lcFolder = Database.NewFolder();
            string lcXml = SeedSeries(lcFolder);
            Assert.NotNull(RunSubbroker(Database.Login("F6G"), new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), lcFolder, lcXml, out string lcFile));
            // S7 gets one OFFACC line of 499.75 to the paisa. S9 balances, so no offset line is
            // written for it.
            Assert.Equal(new[] { "S7|ACC7|650.40", "S7|ACC7|150.15", "S7|ACC7|1000.00", "S7|OFFACC|499.75", "S9|ACC9|100.10", "S9|ACC9|200.20", "S9|ACC9|300.30" },
                File.ReadAllLines(lcFile).Select(x => x.Split('\t')).Select(f => f[0] + "|" + f[7] + "|" + f[8]));
        }

        [Fact]
        public void SubbrokerFamilyFilterKeepsTheFamilysEntries()
        {
            string lcFolder = Database.NewFolder();
            string lcXml = SeedSeries(lcFolder);
            // Builds a fresh sub-head-office login over branch B1 with the family filter set to
            // one family.
            Ldcommon.ldclasslibrary Family(string tcFamily)
            {
                var loLdcommon = Database.Login("F6G");
                loLdcommon.gcBranchid = "0SUB";
                loLdcommon.gnSubho = 1;
                loLdcommon.gaSubbranchho = new[] { "B1", "" };
                loLdcommon.gnFamilyfilter = 1;
                loLdcommon.gaSubbranchcode = new[] { tcFamily, "" };
                return loLdcommon;
            }
            Assert.Equal(new[] { "701", "702", "703" }, RunSubbroker(Family("FAMY"), new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), lcFolder, lcXml, out _)
                .Rows.Cast<DataRow>().Select(r => (string)r["contract_number"]));
            var loNone = Family("FAMZ");
            // S7's entries are FAMY and S9's have no family, so FAMZ matches nothing and the job
            // returns null.
            Assert.Null(RunSubbroker(loNone, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), lcFolder, lcXml, out _));
            Assert.Equal("No records found.", loNone.gcErrormessage);
        }

        [Fact]
        public void SubbrokerChecksItsDatesAndTransferFile()
        {
            string lcFolder = Database.NewFolder();
            string lcXml = SeedSubbroker("F6D", lcFolder);
            var loLdcommon = Database.Login("F6D");
            // A start date after the end date is refused.
            Assert.Null(RunSubbroker(loLdcommon, new DateTime(2024, 5, 31), new DateTime(2024, 5, 1), lcFolder, lcXml, out _));
            Assert.Equal("Start date cannot be greater than end date.", loLdcommon.gcErrormessage);
            loLdcommon = Database.Login("F6D");
            // 31 March 2024 comes before the year that starts on 1 April 2024.
            Assert.Null(RunSubbroker(loLdcommon, new DateTime(2024, 3, 31), new DateTime(2024, 5, 1), lcFolder, lcXml, out _));
            Assert.Equal("Start date is not within the financial year.", loLdcommon.gcErrormessage);
            loLdcommon = Database.Login("F6D");
            // Points at a path that does not exist; the message names the path given.
            Assert.Null(RunSubbroker(loLdcommon, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), lcFolder, lcXml + ".missing", out _));
            Assert.Equal("Transfer file " + lcXml + ".missing not found.", loLdcommon.gcErrormessage);
            loLdcommon = Database.Login("F6D");
            // July has no entries, and the run still leaves gcConn null.
            Assert.Null(RunSubbroker(loLdcommon, new DateTime(2024, 7, 1), new DateTime(2024, 7, 31), lcFolder, lcXml, out _));
            Assert.Equal("No records found.", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
            // A card count at its column's limit fails the second update: the first one's counts are rolled back with it.
            Database.Seed("UPDATE posted_outstanding SET card_cnt = 9999999999 WHERE head_branch_code = 'F6D' AND bill_no = 201;");
            loLdcommon = Database.Login("F6D");
            Assert.Null(RunSubbroker(loLdcommon, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), lcFolder, lcXml, out _));
            Assert.StartsWith("UE", loLdcommon.gcErrormessage);
            Assert.Equal("5|7", Scalar("SELECT tot_bill_cnt || '|' || tot_billed_paris FROM posted_outstanding WHERE head_branch_code = 'F6D' AND bill_no = 101"));
        }

        // ---- Chequebouncecharge ----

        private static string Sql(string tcPlain) => Database.Encode(tcPlain).Replace("'", "''");

        /// <summary>
        /// Branch B2 and all its account codes are stored encoded by Sql, which also doubles
        /// quotes, while B1's are plain. HO1 and HO2 give each branch's bank-side account. Cheques
        /// 000333 and 000444 produce no rows.
        /// </summary>
        private static void SeedCheques(string tcFirm)
        {
            Database.Seed($@"
DELETE FROM chqbankmst WHERE firmnumber = '{tcFirm}'; DELETE FROM altaccountmaster WHERE firmnumber = '{tcFirm}';
DELETE FROM msubbalmaster WHERE firmnumber = '{tcFirm}'; DELETE FROM branchmaster WHERE branchcode IN ('B1', '{Sql("B2")}');
INSERT INTO branchmaster VALUES ('B1', 'HO1'), ('{Sql("B2")}', '{Sql("HO2")}');
INSERT INTO altaccountmaster (firmnumber, altcode, areacode, branchcode, salesmancode, distributor, writeoffflag, flagname) VALUES
  ('{tcFirm}', 'HO1', 'AR1', 'B1', 'SM1', 'D1', NULL, 0), ('{tcFirm}', 'CL1', '', 'B1', 'SM2', 'D2', '0', NULL),
  ('{tcFirm}', 'CL5', 'AR5', 'B1', 'SM5', 'D2', '1', 0),
  ('{tcFirm}', '{Sql("HO2")}', '{Sql("AR2")}', '{Sql("B2")}', '{Sql("SM3")}', 'D1', NULL, 1),
  ('{tcFirm}', '{Sql("CL2")}', '{Sql("AR3")}', '{Sql("B2")}', '{Sql("SM4")}', 'D1', NULL, 1);
INSERT INTO chqbankmst VALUES
  ('{tcFirm}', 'B1', 'SL1', 'BANK1', 'CL1', '000111', 1118.5, 100, 9, 0, 9, 0, '2699'),
  ('{tcFirm}', '{Sql("B2")}', 'SL2', 'BANK2', '{Sql("CL2")}', '000222', 100, 100, 0, 0, 0, 0, '2699'),
  ('{tcFirm}', 'B1', 'SL1', 'BANK1', 'CL1', '000333', 50, 0, 0, 0, 0, 0, '2699'),
  ('{tcFirm}', 'B1', 'SL1', 'BANK1', 'CL1', '000444', 50, 50, 0, 0, 0, 0, '1000');
INSERT INTO msubbalmaster VALUES
  ('{tcFirm}', 'B1', 'SL1', '9', 'Chq return', 1000, 0, 'Dscr1', 'CHQ', 'Bounce chg', 'IGST', 'CGST', 'SGST', 'UGST', 'CGST1', 'CGST2'),
  ('{tcFirm}', '{Sql("B2")}', 'SL2', '9', 'Chq return', 0, 0, 'Dscr2', 'CHQ', 'Bounce chg', 'IGST', 'CGST', 'SGST', 'UGST', 'CGST1', 'CGST2');");
        }

        /// <summary>
        /// Period April 2024 to March 2025, tax codes CG, SG, IG and UG, and offset OFFACC. Each
        /// call gets a new folder.
        /// </summary>
        private static DataTable RunCheques(Ldcommon.ldclasslibrary loLdcommon, double tnCharge, int tnSeperateentry) =>
            new cashjournal().Chequebouncecharge(new DateTime(2024, 4, 1), gdMarch31, loLdcommon, 1, tnCharge, Database.NewFolder(), "", "", "", "", "", "", "",
                "", "OFFACC", gdMarch31, "", 0, "CG", "SG", "IG", "UG", 0, tnSeperateentry);

        /// <summary>
        /// Joins the named columns of each row with '|' and sorts the strings, so comparisons
        /// ignore row order.
        /// </summary>
        private static string[] Sides(DataTable toResult, string tcColumns) =>
            toResult.Rows.Cast<DataRow>().Select(r => string.Join("|", tcColumns.Split(',').Select(c => Convert.ToString(r[c])))).OrderBy(x => x).ToArray();

        [Fact]
        public void ChequebounceReturnsBankAndAccountSides()
        {
            SeedCheques("F6E");
            var loLdcommon = Database.Login("F6E");
            DataTable loResult = RunCheques(loLdcommon, 118.5, 0);

            Assert.NotNull(loResult);
            // Four rows: a bank side and an account side for each of the two qualifying cheques.
            Assert.Equal("Row Count4", loLdcommon.gcErrormessage);
            Assert.Equal(new[]
            {
                "3|BANK1|HO1|AR1|B1|SM1|118.5|2699|Chq return T1000.00 A.C Dscr1 A.No. CL1 (CHQ) No.000111|Bounce chg A.No. CL1 (CHQ) No.000111",
                "3|BANK2|HO2|AR2|B2|SM3|118.5|2699|Chq return T0.00 A.C Dscr2 A.No. " + Database.Encode("CL2") + " (CHQ) No.000222|Bounce chg A.No. " + Database.Encode("CL2") + " (CHQ) No.000222",
                "3|CL1|CL1|AREA NOT FOUND|B1|SM2|118.5|2699|Chq return T1000.00 A.C Dscr1 A.No. CL1 (CHQ) No.000111|Bounce chg A.No. CL1 (CHQ) No.000111",
                "3|" + Database.Encode("CL2") + "|CL2|AR3|B2|SM4|118.5|2699|Chq return T0.00 A.C Dscr2 A.No. " + Database.Encode("CL2") + " (CHQ) No.000222|Bounce chg A.No. " + Database.Encode("CL2") + " (CHQ) No.000222",
            }.OrderBy(x => x), Sides(loResult, "Srno,Slcode,Altcode,Areacode,Branchcode,Salesmancode,Amount,Trantype,Narrline2,Narrline3"));
            // Startdate echoes the start date passed in.
            Assert.Equal(new DateTime(2024, 4, 1), Convert.ToDateTime(loResult.Rows[0]["Startdate"]));
        }

        [Fact]
        public void ChequebounceChecksChargeSeparateEntryAndBranchScope()
        {
            SeedCheques("F6F");
            var loLdcommon = Database.Login("F6F");
            // A zero charge is refused, and gcConn is left null.
            Assert.Null(RunCheques(loLdcommon, 0, 0));
            Assert.Equal("Please enter cheque bounce charges.", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
            // Separate entries: bank side Srno 2, account side Srno 1; '29999' when the bounce amount exceeds charge and taxes.
            DataTable loResult = RunCheques(Database.Login("F6F"), 118.5, 1);
            Assert.Equal(new[] { "BANK1|2|29999", "BANK2|2|2699", "CL1|1|29999", Database.Encode("CL2") + "|1|2699" }.OrderBy(x => x),
                Sides(loResult, "Slcode,Srno,Trantype"));
            // A branch login of a sub head office sees its branch B1 and, with the dealer filter, dealer D1 only.
            loLdcommon = Database.Login("F6F");
            loLdcommon.gcBranchid = "1SUB";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "B1", "" };
            loLdcommon.gnDealerfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "D1", "" };
            loResult = RunCheques(loLdcommon, 118.5, 0);
            // Branchjoin exposes the branch condition built from B1. Dealer D1 keeps HO1's bank
            // row and drops CL1, whose dealer is D2.
            Assert.Equal(new[] { "BANK1| and ( trim(altaccountmaster.branchcode) = 'B1')" },
                Sides(loResult, "Slcode,Branchjoin"));
        }
    }
}
