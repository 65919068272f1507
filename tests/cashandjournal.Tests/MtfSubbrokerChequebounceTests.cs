using System;
using System.Data;
using System.IO;
using System.Linq;
using Npgsql;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>SebiMtfOffsetdrcr (Cashjournal.10.cs), Unregisteredsubbroker (cashjournal.11.cs), Chequebouncecharge (cashjournal.13.cs).</summary>
    public class MtfSubbrokerChequebounceTests
    {
        private static readonly DateTime gdMarch31 = new DateTime(2025, 3, 31);

        private static string NewFolder()
        {
            string lcFolder = Path.Combine(Path.GetTempPath(), "cj_issue6_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lcFolder);
            return lcFolder;
        }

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
            Database.Seed($@"
DELETE FROM setup_parameters WHERE firm_number = '{tcFirm}'; DELETE FROM series_master WHERE firm_number = '{tcFirm}';
DELETE FROM voucher_series WHERE firm_number = '{tcFirm}'; DELETE FROM client_master WHERE firm_number = '{tcFirm}';
DELETE FROM mtf_funding WHERE firm_number = '{tcFirm}';
INSERT INTO setup_parameters VALUES ('{tcFirm}', 2024, 5, '2024-04-01', '2025-03-31');
INSERT INTO series_master VALUES ('{tcFirm}', 'THIS', 'V', 'JV', '{tcSerialauto}', {tnRestartperiod}, '2025-03-31');
INSERT INTO voucher_series VALUES ('{tcFirm}', '2024', 'JV', 'MTF', 122);
INSERT INTO client_master (firm_number, master_acno, client_name, branch_code, depository_flag) VALUES
  ('{tcFirm}', 'C001', 'One', 'B1', 'N'), ('{tcFirm}', 'C002', 'Two', 'B1', NULL), ('{tcFirm}', 'C003', 'Depository', 'B1', 'Y');
INSERT INTO mtf_funding (firm_number, fin_year, exch_code, product_code, trans_date, master_acno, script_code, drcr_flag, amount, branch_code, mtf_flag, cancel_flag) VALUES
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-10', 'C001', 'INFY', 'D', 12000, 'B1', 'Y', 'N'),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-11', 'C001', 'TCS', 'D', 25000, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-12', 'C001', 'TCS', 'C', 5000, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-31 15:30', 'C002', 'RELI', 'D', 10000, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-12', 'C002', 'RELI', 'D', 700, 'B1', 'Y', 'Y'),
  ('{tcFirm}', '2024', 'BSE', 1, '2025-03-12', 'C002', 'RELI', 'D', 800, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-04-01', 'C002', 'RELI', 'D', 900, 'B1', 'Y', NULL),
  ('{tcFirm}', '2024', 'NSE', 1, '2025-03-12', 'C003', 'SBIN', 'D', 4000, 'B1', 'Y', NULL);");
        }

        private static DataTable RunMtf(Ldcommon.ldclasslibrary loLdcommon, DateTime tdTransactiondate, DateTime tdEnddate, string tcFolder,
            out string tcOutputfile, string tcProducttype = "CASH", string tcOffsetaccount = "OFFACC") =>
            new cashjournal().SebiMtfOffsetdrcr(tdTransactiondate, tdEnddate, loLdcommon, 1, tcFolder, "JV", "MTF", "NSE", "n1", "n2", "n3", "n4",
                tcOffsetaccount, out tcOutputfile, 1, tcProducttype, "ORACLE", new Ldmasters.ldclasslibrary());

        [Fact]
        public void MtfOffsetWritesTwoReversingVouchersPerAccount()
        {
            SeedMtf("F6A", "N", 0);
            string lcFolder = NewFolder();
            DataTable loResult = RunMtf(Database.Login("F6A"), gdMarch31, gdMarch31, lcFolder, out string lcFile);

            Assert.NotNull(loResult);
            Assert.Equal(new[] { "C001|INFY|12000.00", "C001|TCS|20000.00", "C002|RELI|10000.00" },
                loResult.Rows.Cast<DataRow>().Select(r => r["master_acno"] + "|" + r["scriptcode"] + "|" + r["dramount"]));
            Assert.Equal(Path.Combine(lcFolder, "SEBIMTF_NSE_1_"), lcFile.Substring(0, lcFile.Length - 18).Replace("//", "/"));
            const string N = "|n1|n2|n3|n4|";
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
            Assert.Equal(126m, Scalar("SELECT last_no FROM voucher_series WHERE firm_number = 'F6A'"));
        }

        [Fact]
        public void MtfOffsetChecksSetupProductOffsetAndSeriesFirst()
        {
            SeedMtf("F6B", "P", 3);
            string lcFolder = NewFolder();
            var loLdcommon = Database.Login("F6B");
            Assert.Null(RunMtf(loLdcommon, gdMarch31, new DateTime(2025, 4, 1), lcFolder, out _));
            Assert.Equal("End date is not within the financial year.", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
            loLdcommon = Database.Login("F6B");
            Assert.Null(RunMtf(loLdcommon, gdMarch31, gdMarch31, lcFolder, out _, "FO"));
            Assert.Equal("Invalid product type: only equity cash is allowed.", loLdcommon.gcErrormessage);
            loLdcommon = Database.Login("F6B");
            Assert.Null(RunMtf(loLdcommon, gdMarch31, gdMarch31, lcFolder, out _, tcOffsetaccount: ""));
            Assert.Equal("Offset account is not specified.", loLdcommon.gcErrormessage);
            // Series mode "P": the restart period (3) must be the transaction month.
            loLdcommon = Database.Login("F6B");
            Assert.Null(RunMtf(loLdcommon, new DateTime(2025, 2, 28), gdMarch31, lcFolder, out _));
            Assert.Equal("Transaction month does not match the series restart period.", loLdcommon.gcErrormessage);
            Assert.NotNull(RunMtf(Database.Login("F6B"), gdMarch31, gdMarch31, lcFolder, out string lcFile));
            Assert.Equal(10, File.ReadAllLines(lcFile).Length);
            // A login whose year has no setup row keeps getsetupparameters' message.
            loLdcommon = Database.Login("F6B", 2023);
            Assert.Null(RunMtf(loLdcommon, gdMarch31, gdMarch31, lcFolder, out _));
            Assert.StartsWith("01", loLdcommon.gcErrormessage);
        }
    }
}
