/*
 * Tests four cashjournal jobs against the shared test database. Each seeding step first deletes
 * that firm's or company's rows, so reruns start from the same data. Database.Login opens a
 * connection; the jobs receive it with the login and, where asserted, leave gcConn null
 * afterwards. Jobs 23 and 25 read only the database. Jobs 24 and 26 also read a DataTable XML
 * written by WriteXml and look at files in a temporary folder, and job 26 writes CSV files. Tests
 * run one at a time, per the assembly attribute in Database.cs, because they share tables.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>Debitcreditdigitalclifilter (23), FundsPayoutdigitalclifilter (24), getNriPinsdetails (25), LantevioPinsexport (26).</summary>
    public class DigitalcliPinsexportTests
    {
        // A DataTable XML with an inline schema, as DataTable.ReadXml needs it.
        private static string WriteXml(string tcFolder, DataTable toTable)
        {
            // The file is named after the table, so each test's XML gets a distinct name inside
            // its own new folder.
            string lcFile = Path.Combine(tcFolder, toTable.TableName + ".xml");
            // WriteSchema stores the column types as well, so the double columns of test 26 come
            // back as numbers, not strings.
            toTable.WriteXml(lcFile, XmlWriteMode.WriteSchema);
            return lcFile;
        }

        // ---- 23: two bills (accounts 40 and 60, sub-branches B9A1 and B9A2) and one holding-interest row.
        private static void Seed23() => Database.Seed(@"
            DELETE FROM t_journal WHERE firm_number = 'F9A'; DELETE FROM t_brokerage WHERE firm_number = 'F9A';
            DELETE FROM t_holdinginttran_jv WHERE firm_number = 'F9A'; DELETE FROM t_cgtbilldata_jv WHERE company_code = 'C9A';
            DELETE FROM t_brsubbrmaster WHERE code LIKE 'B9A%'; DELETE FROM t_particular WHERE particular_code = 'P9A';
            DELETE FROM t_master WHERE account_right_code LIKE '9A%';
            INSERT INTO t_brsubbrmaster VALUES (9901, 'B9A1'), (9902, 'B9A2');
            INSERT INTO t_particular VALUES ('P9A', 'NSE');
            INSERT INTO t_master VALUES ('40', '9A01'), ('60', '9A02');
            INSERT INTO t_brokerage VALUES ('F9A', '40', '9A01', 'OT', 'Y'), ('F9A', '60', '9A02', 'PS', 'Y');
            INSERT INTO t_journal VALUES
              ('F9A', 'C9A', 'NSE', 'S1', 'N', '2024-05-01', '2024-05-01', 'BR9', 'JV1', '40', '9A01', '2024-05-01', '2024-05-01'),
              ('F9A', 'C9A', 'NSE', 'S2', 'N', '2024-05-02', '2024-05-02', 'BR9', 'JV2', '60', '9A02', '2024-05-02', '2024-05-02'),
              ('F9A', 'C9A', 'BSE', 'S3', 'N', '2024-05-03', '2024-05-03', 'BR9', 'JV3', '40', '9A01', '2024-05-03', '2024-05-03');
            INSERT INTO t_cgtbilldata_jv (exchange_code, company_code, settlement_no, settlement_type, bill_from_date, bill_to_date, branch_code,
              financial_year, serial_number, particular_code, bill_ref_no, total_amount) VALUES
              ('NSE', 'C9A', 'S1', 'N', '2024-05-01', '2024-05-01', 'BR9', '2024', 9901, 'P9A', 'BILL9A1', 1500),
              ('NSE', 'C9A', 'S2', 'N', '2024-05-02', '2024-05-02', 'BR9', '2024', 9902, 'P9A', 'BILL9A2', 700);
            INSERT INTO t_holdinginttran_jv VALUES ('F9A', 'BSE', 'C9A', 'S3', 'N', '2024-05-03', '2024-05-03', '2024-05-03', 'JV3', 25, 9901, 'P9A');");

        // A head-office login of every branch ("H0000000000") unless the test sets another branch.
        private static Ldcommon.ldclasslibrary Login23(string tcFirm = "F9A")
        {
            // A fresh login with an open connection is needed for each run, because the job clears
            // gcConn when it finishes.
            var loLdcommon = Database.Login(tcFirm);
            loLdcommon.gcBranchid = "H0000000000";
            return loLdcommon;
        }

        /// <summary>
        /// Every run covers the period 2024-04-01 to 2025-03-31 with exchange "NSE". The folder
        /// defaults to "/nonexistent/", where no file can exist. The exchange-filter flag comes
        /// from the filter text: "" gives 0, and "'NSE'" gives 1 with that text passed on.
        /// </summary>
        private static DataTable Run23(Ldcommon.ldclasslibrary loLdcommon, string tcCriteria, string tcFolder = "/nonexistent/", string tcExchangefilter = "",
            int tnIgnoreinactiveclient = 0, int tnIgnorestartdate = 0) =>
            new cashjournal().Debitcreditdigitalclifilter(loLdcommon, 0, "", "", 1, new DateTime(2024, 4, 1), new DateTime(2025, 3, 31), 0, 1,
                "NSE", tcFolder, new LdAddon.ldclasslibrary(), tcExchangefilter == "" ? 0 : 1, tcExchangefilter, tnIgnoreinactiveclient, tcCriteria, "", "", "", tnIgnorestartdate);

        /// <summary>
        /// Sorts the VALIDATED_COUNT values, so assertions using it don't depend on the order the
        /// job returns rows in.
        /// </summary>
        private static string[] Refs(DataTable loTable) => loTable.Rows.Cast<DataRow>().Select(r => r["VALIDATED_COUNT"].ToString()).OrderBy(v => v).ToArray();

        [Fact]
        public void Debitcreditdigitalclifilter_lists_bills_and_interest_with_their_files()
        {
            Seed23();
            // The trailing "/" matters because the job joins the folder and file name by plain
            // concatenation, as the FILE_NAME assertions show.
            string lcFolder = Database.NewFolder() + "/";
            // Only the NSE file exists. Its name carries 20250331, the period end passed by Run23.
            // Row 0 (BILL9A1, NSE) finds it; row 2 (JV3, BSE) does not.
            File.WriteAllText(lcFolder + "utr-NSE-20250331-NSE.pdf", "pdf");
            var loLdcommon = Login23();
            DataTable loResult = Run23(loLdcommon, "ALLLEDGER", lcFolder);
            Assert.True(loResult != null, loLdcommon.gcErrormessage);
            // Both bills come first, then the holding-interest row, which uses its journal voucher
            // JV3 as its reference.
            Assert.Equal(new[] { "BILL9A1", "BILL9A2", "JV3" }, loResult.Rows.Cast<DataRow>().Select(r => r["VALIDATED_COUNT"].ToString()));
            // SERIAL_NUMBER carries the exchange code, not the seeded serial numbers 9901/9902.
            Assert.Equal(new[] { "NSE", "NSE", "BSE" }, loResult.Rows.Cast<DataRow>().Select(r => r["SERIAL_NUMBER"].ToString()));
            // CLIENT_ID carries the firm number on every row.
            Assert.All(loResult.Rows.Cast<DataRow>(), r => Assert.Equal("F9A", r["CLIENT_ID"]));
            Assert.Equal(lcFolder + "utr-NSE-20250331-NSE.pdf", loResult.Rows[0]["FILE_NAME"]);
            Assert.Equal("File exists", loResult.Rows[0]["GENERATION_STATUS"]);
            Assert.Equal(lcFolder + "utr-BSE-20250331-BSE.pdf", loResult.Rows[2]["FILE_NAME"]);
            Assert.Equal("File not exists", loResult.Rows[2]["GENERATION_STATUS"]);
            // The job closes and clears the connection it was given.
            Assert.Null(loLdcommon.gcConn);
        }

        [Fact]
        public void Debitcreditdigitalclifilter_criteria_branch_list_and_no_rows()
        {
            Seed23();
            // Counterparty PS: only the bill whose brokerage row is PS (the interest row JV3 is on account 40, OT).
            DataTable loResult = Run23(Login23(), "COUNTERPARTYPSLEDGER");
            Assert.Equal(new[] { "BILL9A2" }, loResult.Rows.Cast<DataRow>().Select(r => r["VALIDATED_COUNT"].ToString()));
            // DEBTORLEDGER keeps both rows on account 40, whose brokerage row is OT: the bill
            // BILL9A1 and the interest row JV3.
            Assert.Equal(new[] { "BILL9A1", "JV3" }, Run23(Login23(), "DEBTORLEDGER").Rows.Cast<DataRow>().Select(r => r["VALIDATED_COUNT"].ToString()));

            // A sub-branch login whose list has no trailing blank entry.
            var loLdcommon = Login23();
            // A sub-branch login: gnSubho 1 with the list B9A2. Only BILL9A2 has serial 9902,
            // which t_brsubbrmaster maps to B9A2. BILL9A1 and JV3 carry 9901 (B9A1) and drop out.
            loLdcommon.gcBranchid = "H0000000001";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "B9A2" };
            Assert.Equal(new[] { "BILL9A2" }, Run23(loLdcommon, "ALLLEDGER").Rows.Cast<DataRow>().Select(r => r["VALIDATED_COUNT"].ToString()));

            // Firm F9Z has no seeded rows, so the job returns null and leaves its message. Note
            // the trailing space in the expected text.
            loLdcommon = Login23("F9Z");
            Assert.Null(Run23(loLdcommon, "ALLLEDGER"));
            Assert.Equal("Data table query in TI_BILLASPECT has no record ", loLdcommon.gcErrormessage);
        }

        [Fact]
        public void Debitcreditdigitalclifilter_filters_reach_both_parts()
        {
            // Interest row INT8 (January 2023, account 60, a BSE particular); bill BILLB whose brokerage row (account 50) is inactive.
            Seed23();
            // Adds three things. INT8 is dated before the period start. Account 50 has a brokerage
            // row flagged 'N'. BILLB sits on account 50.
            Database.Seed(@"DELETE FROM t_particular WHERE particular_code = 'P9B'; INSERT INTO t_particular VALUES ('P9B', 'BSE');
                INSERT INTO t_master VALUES ('50', '9A03'); INSERT INTO t_brokerage VALUES ('F9A', '50', '9A03', 'OT', 'N');
                INSERT INTO t_journal VALUES ('F9A', 'C9A', 'BSE', 'S8', 'N', '2023-01-10', '2023-01-10', 'BR9', 'INT8', '60', '9A02', '2023-01-10', '2023-01-10'),
                  ('F9A', 'C9A', 'NSE', 'S4', 'N', '2024-05-04', '2024-05-04', 'BR9', 'JV4', '50', '9A03', '2024-05-04', '2024-05-04');
                INSERT INTO t_holdinginttran_jv VALUES ('F9A', 'BSE', 'C9A', 'S8', 'N', '2023-01-10', '2023-01-10', '2023-01-10', 'INT8', 5, 9901, 'P9B');
                INSERT INTO t_cgtbilldata_jv (exchange_code, company_code, settlement_no, settlement_type, bill_from_date, bill_to_date, branch_code,
                  financial_year, serial_number, particular_code, bill_ref_no, total_amount) VALUES
                  ('NSE', 'C9A', 'S4', 'N', '2024-05-04', '2024-05-04', 'BR9', '2024', 9901, 'P9A', 'BILLB', 300);");
            // With no filters, INT8 is left out, since January 2023 falls before 2024-04-01. BILLB
            // is kept despite its inactive brokerage row.
            Assert.Equal(new[] { "BILL9A1", "BILL9A2", "BILLB", "JV3" }, Refs(Run23(Login23(), "ALLLEDGER")));
            // Ignoring the start date would let INT8 in, but it stays out under DEBTORLEDGER. INT8
            // is on account 60, whose brokerage row is PS, which shows the criterion applies to
            // interest rows too.
            Assert.Equal(new[] { "BILL9A1", "JV3" }, Refs(Run23(Login23(), "DEBTORLEDGER", tnIgnorestartdate: 1)));
            // Here the start date is ignored as well, yet INT8 stays out because its particular is
            // BSE and the filter is 'NSE'. This shows the exchange filter applies to interest
            // rows.
            Assert.Equal(new[] { "BILL9A1", "BILL9A2", "BILLB", "JV3" }, Refs(Run23(Login23(), "ALLLEDGER", tcExchangefilter: "'NSE'", tnIgnorestartdate: 1)));
            // Ignoring inactive clients drops only BILLB, whose account 50 has the brokerage flag
            // 'N'.
            Assert.Equal(new[] { "BILL9A1", "BILL9A2", "JV3" }, Refs(Run23(Login23(), "ALLLEDGER", tnIgnoreinactiveclient: 1)));
        }

        // ---- 24
        private static DataTable Run24(Ldcommon.ldclasslibrary loLdcommon, string tcFolder, string tcXml) =>
            new cashjournal().FundsPayoutdigitalclifilter(new DateTime(2024, 6, 3), loLdcommon, 1, 1, "", "", "NSE", tcFolder, 0, 0,
                new LdAddon.ldclasslibrary(), "", "", 0, 0, 0, 0, 0, 0, "", 0, tcXml);

        [Fact]
        public void FundsPayoutdigitalclifilter_adds_new_xml_vouchers_marked_by_their_image()
        {
            // V9B1 is stored with payflag 1 and amount 900. V9B2 is stored with payflag 0 and is
            // absent from the XML.
            Database.Seed(@"DELETE FROM accdownloaddigitalcli WHERE ccd_firmnumber = 'F9B';
                INSERT INTO accdownloaddigitalcli (ccd_firmnumber, ccd_finyear, ccd_clicode, ccd_voucherno, ccd_finistrumentamount, ccd_payflag, ccd_transactiontype)
                VALUES ('F9B', '2024', 'CL1', 'V9B1', 900, 1, 1), ('F9B', '2024', 'CL2', 'V9B2', 800, 0, 1);");
            string lcFolder = Database.NewFolder();
            // Only V9B3 gets an image file in the folder passed to the job.
            File.WriteAllText(Path.Combine(lcFolder, "V9B3.png"), "png");
            var loXml = new DataTable("spanint");
            foreach (string lcColumn in new[] { "CCD_VOUCHERNO", "CCD_UNIQUEID", "CCD_CLICODE", "CCD_PAYOUTBANK", "CCD_PAYOUTBRANCH", "CCD_ACCOUNTNO", "CCD_NEFTCODE", "CCD_CUST" })
                loXml.Columns.Add(lcColumn);
            loXml.Rows.Add("V9B1", "U1", "CL1", "BK", "BR", "AC1", "N1", "Cust one");
            loXml.Rows.Add("V9B3", "U3", "CL3", "BK", "BR", "AC3", "N3", "Cust three");
            loXml.Rows.Add("V9B4", "U4", "CL4", "BK", "BR", "AC4", "N4", "Cust four");

            DataTable loResult = Run24(Database.Login("F9B"), lcFolder, WriteXml(lcFolder, loXml));
            // The filter keeps just this test's vouchers, since the table can hold other rows, and
            // sorts them by voucher number.
            DataRow[] laMine = loResult.Select("CCD_VOUCHERNO LIKE 'V9B*'", "CCD_VOUCHERNO");
            // V9B2 is not returned. V9B3 and V9B4 appear although they exist only in the XML.
            Assert.Equal(new[] { "V9B1", "V9B3", "V9B4" }, laMine.Select(r => r["CCD_VOUCHERNO"].ToString()));
            // The XML has no amount column, so V9B1's 900 comes from its stored row, read back as
            // a decimal.
            Assert.Equal(900m, laMine[0]["CCD_AMOUNT"]);
            Assert.Equal(Path.Combine(lcFolder, "V9B3.png"), laMine[1]["CCD_IMAGEPATH"]);
            // "X" marks a voucher whose image was found, and CCD_IMAGEPATH holds that file's full
            // path.
            Assert.Equal("X", laMine[1]["CCD_IMAGEFILE"]);
            // V9B4 has no image and gets "B".
            Assert.Equal("B", laMine[2]["CCD_IMAGEFILE"]);
            Assert.Equal("Cust four", laMine[2]["CCD_CUST"]);
            // The financial year of a voucher taken from the XML comes from the login year, here
            // 2024.
            Assert.Equal("2024", laMine[2]["CCD_FINYEAR"]);
        }

        [Fact]
        public void FundsPayoutdigitalclifilter_missing_xml_returns_null_with_its_message()
        {
            var loLdcommon = Database.Login("F9B");
            // The folder is irrelevant here; the missing XML path stops the job.
            Assert.Null(Run24(loLdcommon, "/tmp", "/nonexistent/span.xml"));
            // The message includes the missing path.
            Assert.Equal("Span INT xml file not found - /nonexistent/span.xml Please Contact to MIS", loLdcommon.gcErrormessage);
            // The connection is cleared on this failure path too.
            Assert.Null(loLdcommon.gcConn);
        }

        // ---- 25: an adult resident, a minor resident and an NRI customer in one branch.
        private static void Seed25() => Database.Seed(@"
            DELETE FROM t072001_customer WHERE t072001_firm_number = 'F9C'; DELETE FROM t007070_customer WHERE m007001_firm_number = 'F9C';
            DELETE FROM t056003_foreign_nri_customer WHERE m056001_firm_number = 'F9C';
            DELETE FROM t003036_customer_membership_details WHERE m003036_firm_number = 'F9C'; DELETE FROM t003002_branch WHERE m003002_firm_number = 'F9C';
            DELETE FROM t003003_company_sub_branch WHERE m003003_firm_number = 'F9C'; DELETE FROM t001013_employee_master WHERE d001001_firm_number = 'F9C';
            DELETE FROM t001028_agent_enrollment WHERE m001028_firm_number = 'F9C'; DELETE FROM t056065_extra_information WHERE t056065_firm_id = 'F9C';
            INSERT INTO t072001_customer VALUES ('F9C', 'R1'), ('F9C', 'R2'), ('F9C', 'N1');
            INSERT INTO t007070_customer (m007001_firm_number, m007001_customer_id, m007002_customer_name, m007007_customer_age, m007028_customer_emailid)
              VALUES ('F9C', 'R1', 'RES ONE', 40, 'r1@mail'), ('F9C', 'R2', 'RES TWO', 12, 'r2@mail');
            INSERT INTO t056003_foreign_nri_customer (m056001_firm_number, m056001_customer_id, m056002_customer_name, m056028_customer_emailid, m056032_customer_acno)
              VALUES ('F9C', 'N1', 'NRI ONE', 'n1@mail', 'AC9');
            INSERT INTO t003036_customer_membership_details (m003036_firm_number, m003036_customer_id, m003036_branch_id, m003036_sub_branch_id,
              m003036_employee_id, m003036_dealer_id) VALUES ('F9C', 'R1', 'BR9C', 'SB1', 'E1', 'D1'), ('F9C', 'R2', 'BR9C', 'SB1', 'E1', 'D1'),
              ('F9C', 'N1', 'BR9C', 'SB1', 'E1', 'D2');
            INSERT INTO t003002_branch VALUES ('F9C', 'BR9C', 'Main branch', 'MB1', 'ST1');
            INSERT INTO t003003_company_sub_branch VALUES ('F9C', 'BR9C', 'SB1', 'Sub one', 'HSB1');
            INSERT INTO t001013_employee_master VALUES ('F9C', 'BR9C', 'E1', 'Agent one', 'BC1', 0);
            INSERT INTO t001028_agent_enrollment VALUES ('F9C', 'R1', 'PANR1', 'E1');
            INSERT INTO t056065_extra_information VALUES ('F9C', 'R1', 'ALPHA'), ('F9C', 'N1', 'BETA');");

        [Fact]
        public void getNriPinsdetails_returns_adult_residents_and_nri_customers()
        {
            Seed25();
            var loLdcommon = Database.Login("F9C");
            DataTable loResult = new cashjournal().getNriPinsdetails(DateTime.Today, DateTime.Today, loLdcommon);
            // Of the three customers, R2 (age 12) is left out, which makes the count 2.
            Assert.Equal("Records Found 2", loLdcommon.gcErrormessage);
            Assert.Equal(new[] { "R1", "N1" }, loResult.Rows.Cast<DataRow>().Select(r => r["CUSTOMER_ID"].ToString()));
            Assert.Equal("RES ONE", loResult.Rows[0]["CUSTOMER_NAME"]);
            // The age comes back as a decimal, hence 40m.
            Assert.Equal(40m, loResult.Rows[0]["CUST_AGE"]);
            Assert.Equal("r1@mail", loResult.Rows[0]["CUST_EMAIL"]);
            // The PAN comes from t001028_agent_enrollment, the only table holding PANR1.
            Assert.Equal("PANR1", loResult.Rows[0]["PAN"]);
            Assert.Equal("Agent one", loResult.Rows[0]["AGENT_NAME"]);
            // SUB_BRANCH_ID carries HSB1 from t003003_company_sub_branch, not the membership value
            // SB1.
            Assert.Equal("HSB1", loResult.Rows[0]["SUB_BRANCH_ID"]);
            Assert.Equal("NRI ONE", loResult.Rows[1]["CUSTOMER_NAME"]);
            // The NRI table has no age column, so CUST_AGE is null for N1.
            Assert.Equal(DBNull.Value, loResult.Rows[1]["CUST_AGE"]);
            Assert.Equal("n1@mail", loResult.Rows[1]["CUST_EMAIL"]);
            Assert.Equal("AC9", loResult.Rows[1]["CUST_ACNO"]);
            // "IND" is expected although no country was seeded for N1.
            Assert.Equal("IND", loResult.Rows[1]["CUST_COUNTRY"]);
        }

        [Fact]
        public void getNriPinsdetails_sub_branch_login_with_dealer_filter()
        {
            Seed25();
            var loLdcommon = Database.Login("F9C");
            // A sub-branch login whose list HSB1 matches sub-branch SB1's mapped code.
            loLdcommon.gcBranchid = "C9C1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "HSB1" };
            // With gnDealerfilter set, only customers whose dealer is in gaSubbranchcode remain.
            // N1 has dealer D2; R1 has D1.
            loLdcommon.gnDealerfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "D9", "D2" };
            DataTable loResult = new cashjournal().getNriPinsdetails(DateTime.Today, DateTime.Today, loLdcommon);
            Assert.Equal(new[] { "N1" }, loResult.Rows.Cast<DataRow>().Select(r => r["CUSTOMER_ID"].ToString()));

            loLdcommon = Database.Login("F9C");
            loLdcommon.gcBranchid = "C9C1";
            // The branch code HSB2 matches no sub-branch, so nothing is found.
            loLdcommon.gcBranchcode = "HSB2";
            Assert.Null(new cashjournal().getNriPinsdetails(DateTime.Today, DateTime.Today, loLdcommon));
            // Note the trailing space in the expected text.
            Assert.Equal("No Records Found ", loLdcommon.gcErrormessage);
        }

        // ---- 26
        [Fact]
        public void LantevioPinsexport_writes_the_journal_deposit_and_wire_files()
        {
            // TRUST9 is stored with a trailing space and flag 1, so Journal_(+) shows it trimmed
            // as TRUST9. OTHER has flag 0 and does not appear.
            Database.Seed(@"DELETE FROM norlania.premier_banks WHERE gcfirmnumber = 'F9D';
                INSERT INTO norlania.premier_banks VALUES ('TRUST9 ', 1, 'F9D'), ('OTHER', 0, 'F9D');");
            string lcFolder = Database.NewFolder();
            var loXml = new DataTable("checkrun");
            foreach (string lcColumn in new[] { "ACCOUNT", "Client_accountno", "bank_account_number", "checkno", "lccreditaccountno" })
                loXml.Columns.Add(lcColumn);
            foreach (string lcColumn in new[] { "Dll_ending_balance", "Total_Checks", "checks_amount", "deposit_amount" })
                loXml.Columns.Add(lcColumn, typeof(double));
            // The DLL row feeds both journal files: Journal_(-) gets its credit account, bank
            // account and ending balance 1500, and Journal_(+) gets its account with TRUST9 and
            // Total_Checks 2.
            loXml.Rows.Add("DLL", "CA1", "BA1", "CHK1", "CR1", 1500, 2, 0, 0);
            // The only row with both checks and a deposit. It is the only one in
            // Wire_transfer_BA1_, where 1100 matches 1500 minus its 400 of checks.
            loXml.Rows.Add("DEPOSIT", "CA2", "BA1", "CHK2", "CR2", 1500, 0, 400, 250);
            // This row reaches both deposit files with 300 but not the wire-transfer file.
            loXml.Rows.Add("DEPOSIT", "CA3", "BA1", "CHK3", "CR3", 0, 0, 0, 300);   // a deposit without checks
            // This row appears in no file.
            loXml.Rows.Add("DEPOSIT", "CA4", "BA1", "CHK4", "CR4", 0, 0, 80, 0);    // checks without a deposit
            // The out folder does not exist beforehand, yet every file is asserted to land in it.
            string lcOut = Path.Combine(lcFolder, "out");
            var ldTrans = new DateTime(2024, 5, 10);
            var loLdcommon = Database.Login("F9D");

            DataTable loFiles = new cashjournal().LantevioPinsexport(loLdcommon, WriteXml(lcFolder, loXml), lcOut, "CN-Checkrun", "DTO-9", ldTrans, new DateTime(2024, 5, 11));
            // The expected count is 5.
            Assert.Equal("Total records exported: 5", loLdcommon.gcErrormessage);
            string[] laFiles = loFiles.Rows.Cast<DataRow>().Select(r => r["cfile"].ToString()).ToArray();
            Assert.All(laFiles, f => Assert.Equal(lcOut, Path.GetDirectoryName(f)));
            // Single demands exactly one file per prefix. Skip(1) drops the header line.
            string[] Lines(string tcPrefix) => File.ReadAllLines(laFiles.Single(f => Path.GetFileName(f).StartsWith(tcPrefix))).Skip(1).ToArray();
            // The "d" format follows the current culture, so the expected dates match whatever
            // short-date form the machine uses.
            string lcDate = ldTrans.ToString("d"), lcLedger = new DateTime(2024, 5, 11).ToString("d");
            // Every line has the seven columns of its file's header, in the header's order.
            Assert.Equal(new[] { "CR1,BA1,1500," + lcDate + "," + lcLedger + ",CN-Checkrun,CHK1" }, Lines("Journal_(-)"));
            Assert.Equal(new[] { "CA1,TRUST9,2," + lcDate + "," + lcLedger + ",CN-Checkrun,CHK1" }, Lines("Journal_(+)"));
            // The bank account BA1 is part of the file name, so there is one wire-transfer file
            // for each bank account.
            Assert.Equal(new[] { "CA2,BA1," + lcDate + "," + lcLedger + ",1100,,2-1-" }, Lines("Wire_transfer_BA1_"));
            Assert.Equal(new[] { "CA2,CHK2,250,CN-Checkrun,BA1,CR2,250,CN-Checkrun,BA1", "CA3,CHK3,300,CN-Checkrun,BA1,CR3,300,CN-Checkrun,BA1" },
                Lines("Journal_deposits_"));
            Assert.Equal(new[] { "CA2,BA1,250,CN-Checkrun,DTO-9," + lcDate + "," + lcLedger, "CA3,BA1,300,CN-Checkrun,DTO-9," + lcDate + "," + lcLedger },
                Lines("Wire_transfer_due_owners_"));
        }

        [Fact]
        public void LantevioPinsexport_missing_or_empty_xml_returns_null_with_its_message()
        {
            var loLdcommon = Database.Login("F9D");
            // A path to a missing file gives null and a message that starts with the text below.
            Assert.Null(new cashjournal().LantevioPinsexport(loLdcommon, "/nonexistent/run.xml", Database.NewFolder(), "CN", "DTO", DateTime.Today, DateTime.Today));
            Assert.StartsWith("LANTEVIO Deposit/Checkrun XML result file not found", loLdcommon.gcErrormessage);
            // The connection is cleared on this failure path too.
            Assert.Null(loLdcommon.gcConn);

            loLdcommon = Database.Login("F9D");
            // An empty path is reported with a different message than a missing file.
            Assert.Null(new cashjournal().LantevioPinsexport(loLdcommon, "", Database.NewFolder(), "CN", "DTO", DateTime.Today, DateTime.Today));
            Assert.Equal("LANTEVIO Deposit/Checkrun XML result file is Null.", loLdcommon.gcErrormessage);
        }
    }
}
