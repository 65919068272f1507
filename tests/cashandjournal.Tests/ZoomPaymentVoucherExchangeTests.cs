/*
 * Tests four cashjournal operations against seeded tables: the voucher zoom, the payment request
 * list, voucher details by angle, and the exchange receipt and payment file conversion. Each test
 * seeds rows keyed by a firm prefix, logs in to get a common-state object, calls the operation,
 * and checks the returned data along with the message and connection left on that object.
 * Successful calls are expected to leave gcConn null. Failures are forced by closing the
 * connection before the call, and the test then expects a null result and a set message. The seeds
 * use positional INSERTs, so they depend on each table's column order.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>getCashbankrecpayzoom (6), Paymentrequest (7), getVoucherdetails (8), Exchangerecpayconversion (9).</summary>
    public class ZoomPaymentVoucherExchangeTests
    {
        /// <summary>
        /// Each DELETE clears the F5A-tagged rows first, so the seed can run again. JE0001 exists
        /// in two years (amounts 300 and 50), so the zoom has to pick one. Its detail serials '10'
        /// and '1' are text, so a text sort would put 10 first. The activity name is padded and
        /// contains quotes, which lets the tests check how it is cleaned.
        /// </summary>
        private const string ZoomSeed = @"
DELETE FROM tfirm WHERE lcfirmcode = 'F5A'; DELETE FROM tbranch WHERE lcfirmcode = 'F5A'; DELETE FROM tcashbank WHERE lcfirmcode = 'F5A';
DELETE FROM tcashbankdetail WHERE lcfirmcode = 'F5A'; DELETE FROM taccount WHERE lcfirmcode = 'F5A';
DELETE FROM tactivity WHERE lcactivitycode LIKE 'F5A%'; DELETE FROM tactivityobject WHERE lcactivityobjcode LIKE 'F5A%'; DELETE FROM tcrccode WHERE lccrccode LIKE 'F5A%';
INSERT INTO tfirm VALUES ('F5A','B1','B1','1 Market St','Alpha Ltd','1','X','F5AACT','F5AOBJ');
INSERT INTO tbranch VALUES ('F5A','B1','Mumbai','PN1','CST1');
INSERT INTO tcashbank VALUES ('F5A','B1','JE0001','2024-05-10','001',2024,'F5ACASH',300,'F5ACRC','1',300),
  ('F5A','B1','JE0001','2023-05-10','001',2023,'F5ACASH',50,'F5ACRC','1',50), ('F5A','B1','CB0001','2024-06-01','002',2024,'F5ABANK',70,'F5ACRC','1',70);
INSERT INTO tcashbankdetail VALUES ('F5A','B1','JE0001','2024-05-10','REF1','2024-05-09',100,'10','F5ABANK',NULL,NULL,NULL,NULL),
  ('F5A','B1','JE0001','2024-05-10','REF1','2024-05-09',200,'1','F5ACASH',NULL,NULL,NULL,NULL),
  ('F5A','B1','JE0001','2023-05-10','REF0','2023-05-09',50,'1','F5ACASH',NULL,NULL,NULL,NULL),
  ('F5A','B1','CB0001','2024-06-01','REF2','2024-06-01',70,'1','F5ABANK','H1','Head one','S1','Sub one');
INSERT INTO taccount VALUES ('F5A','F5ACASH','Cash','F5AACT','F5AOBJ'), ('F5A','F5ABANK','Bank',NULL,NULL);
INSERT INTO tactivity VALUES ('F5AACT',' Trading ''desk'' '); INSERT INTO tactivityobject VALUES ('F5AOBJ','Equity');
INSERT INTO tcrccode VALUES ('F5ACRC','Head office');";

        [Fact]
        public void ZoomReturnsTheJournalHeaderAndItsLinesInSerialOrder()
        {
            Database.Seed(ZoomSeed);
            var loLdcommon = Database.Login("F5A");
            // This test passes a library instance as the third argument; the other zoom tests pass
            // null, so the call must also work without it.
            DataSet loDs = new cashjournal().getCashbankrecpayzoom("JE0001", loLdcommon, new LdAddon.ldclasslibrary());
            Assert.NotNull(loDs);
            DataTable loHead = loDs.Tables["Table"], loLines = loDs.Tables["Table1"];
            // The header table has one row per detail line: the later JE0001 in branch B1 has two
            // lines (100 and 200), so there are two header rows.
            Assert.Equal(2, loHead.Rows.Count);
            Assert.Equal("JE0001", loHead.Rows[0]["lcVoucherNo"]);
            Assert.Equal("Mumbai", loHead.Rows[0]["lcLocation"]);
            Assert.Equal(300m, loHead.Rows[0]["lnAmountLineItem"]);
            // lnTotAmount repeats the voucher amount of 300 on every header row instead of the
            // line amounts 100 and 200.
            Assert.Equal(new[] { 300m, 300m }, loHead.Rows.Cast<DataRow>().Select(r => (decimal)r["lnTotAmount"]));
            // Only the 2024 voucher's lines, numeric serial order, line 1 cleaned and trimmed, line 10 without activity.
            Assert.Equal(new[] { "1", "10" }, loLines.Rows.Cast<DataRow>().Select(r => r["lnId"].ToString()));
            // The account is shown as its code followed by its name in square brackets.
            Assert.Equal("F5ACASH [Cash]", loLines.Rows[0]["lcAccDescription"]);
            Assert.Equal("Head office", loLines.Rows[0]["lcCRCName"]);
            // The stored value is " Trading 'desk' ". Each quote becomes a space, giving " Trading
            // desk  ", and trimming leaves the two inner spaces.
            Assert.Equal("Trading  desk", loLines.Rows[0]["lcActivityName"]);
            Assert.Equal("Equity", loLines.Rows[0]["lcActivityObjectName"]);
            Assert.Equal("", loLines.Rows[1]["lcActivityName"]);
            // Both tables hold two rows here, and the message carries that count.
            Assert.Equal("Returns 2", loLdcommon.gcErrormessage);
            // A successful zoom leaves no connection on the common object.
            Assert.Null(loLdcommon.gcConn);
        }

        /// <summary>
        /// Two decoys are added: account F5ACASH under firm F5Y, and JE0001 in branch B2 with a
        /// line serial 3.
        /// </summary>
        [Fact]
        public void ZoomHeaderShowsTheVoucherOnceALineAndTheLinesOfItsBranchOnly()
        {
            // Account F5ACASH also in firm F5Y; JE0001 also in branch B2 of F5A (line 3).
            Database.Seed(ZoomSeed + @"DELETE FROM taccount WHERE lcfirmcode = 'F5Y'; INSERT INTO taccount VALUES ('F5Y','F5ACASH','Cash of Y',NULL,NULL);
INSERT INTO tcashbank VALUES ('F5A','B2','JE0001','2024-05-10','001',2024,'F5ACASH',25,'F5ACRC','1',25);
INSERT INTO tcashbankdetail VALUES ('F5A','B2','JE0001','2024-05-10','REF3','2024-05-09',25,'3','F5ACASH',NULL,NULL,NULL,NULL);");
            var loLdcommon = Database.Login("F5A");
            DataSet loDs = new cashjournal().getCashbankrecpayzoom("JE0001", loLdcommon, null);
            // Both rows still read "Cash", not the F5Y name, and B2's voucher adds no row, so the
            // lookups are limited to the login's firm and branch.
            Assert.Equal(new[] { "JE0001|2024-05-10|Cash", "JE0001|2024-05-10|Cash" },
                loDs.Tables["Table"].Rows.Cast<DataRow>().Select(r => $"{r["lcVoucherNo"]}|{(DateTime)r["ldVoucherDate"]:yyyy-MM-dd}|{r["lcAccDescription"]}"));
            // Serial 3 from branch B2 is left out of the lines.
            Assert.Equal(new[] { "1", "10" }, loDs.Tables["Table1"].Rows.Cast<DataRow>().Select(r => r["lnId"].ToString()));
            Assert.Equal("Returns 2", loLdcommon.gcErrormessage);
        }

        [Fact]
        public void ZoomOfACashBankVoucherCarriesItsHeadsAndEarlyExitsReturnNull()
        {
            Database.Seed(ZoomSeed);
            var loLdcommon = Database.Login("F5A");
            // CB0001 has a single line, and that line is the only one in the seed with head and
            // sub-head values.
            DataTable loLines = new cashjournal().getCashbankrecpayzoom("CB0001", loLdcommon, null).Tables["Table1"];
            Assert.Single(loLines.Rows);
            Assert.Equal(("H1", "Head one", "S1", "Sub one"), ((string)loLines.Rows[0]["lcHeadCode"], (string)loLines.Rows[0]["lcHeadName"],
                (string)loLines.Rows[0]["lcSubHeadCode"], (string)loLines.Rows[0]["lcSubHeadName"]));
            Assert.Equal("F5ABANK [Bank]", loLines.Rows[0]["lcAccDescription"]);

            loLdcommon = Database.Login("F5A");
            // Closing the connection before the call makes the zoom return null with the
            // database-error resource message.
            loLdcommon.gcConn.Close();
            Assert.Null(new cashjournal().getCashbankrecpayzoom("JE0001", loLdcommon, null));
            Assert.Equal(Lxresx.LDXRES_MSG_DB_ERROR, loLdcommon.gcErrormessage);

            loLdcommon = Database.Login("F5A");
            // An unknown one-character voucher number also gives null, with a message starting
            // "Error!!! ".
            Assert.Null(new cashjournal().getCashbankrecpayzoom("J", loLdcommon, null));
            Assert.StartsWith("Error!!! ", loLdcommon.gcErrormessage);
        }
        // F5PC1 owes nothing at the end (credit 200), F5PC4 is a client of sub-broker SB4 served by SB8, F5PD1 is dormant,
        // F5PC2 trades on margin, F5PC3 opened after the year.
        private const string PaymentSeed = @"
DELETE FROM client_details WHERE islinkid = 'F5P'; DELETE FROM account_master WHERE client_code LIKE 'F5P%'; DELETE FROM category WHERE category = 'F5PCAT';
DELETE FROM branmas WHERE branch_cd = 'F5PBR'; DELETE FROM firm_master WHERE islinkid = 'F5P'; DELETE FROM client_ids WHERE client_code LIKE 'F5P%';
DELETE FROM client_collateral WHERE client_code LIKE 'F5P%'; DELETE FROM mainstring WHERE firmnumber = 'F5P';
INSERT INTO client_details (client_code, long_name, islinkid, sub_broker, subbroker, branch_code, margin_trading, user_id, back_off_flag, fin_year, payin_category) VALUES
 ('F5PC1','Client one','F5P','SB1','SB1','F5PBR','N','U1',NULL,2024,'F5PCAT'), ('F5PC2','Client two','F5P','SB1','SB1','F5PBR','Y','U1',NULL,2024,'F5PCAT'),
 ('F5PC3','Client three','F5P','SB1','SB1','F5PBR','N','U1',NULL,2025,'F5PCAT'), ('F5PC4','Client four','F5P','SB4','SB8','F5PBR','N','U1',NULL,2024,'F5PCAT'),
 ('F5PD1','Dormant one','F5P','SB1','SB1','F5PBR','N','U1','D',2024,'F5PCAT');
INSERT INTO account_master VALUES ('F5PC1','F5PCAT',NULL,'FO','U1'), ('F5PC4','F5PCAT',NULL,'EQ',NULL), ('F5PD1','F5PCAT',NULL,'EQ','U1');
INSERT INTO category VALUES ('F5PCAT'); INSERT INTO branmas VALUES ('F5PBR','CEO1',NULL); INSERT INTO firm_master VALUES ('F5P','F5P Securities',52);
INSERT INTO client_ids (client_code, islinkid, email_id) VALUES ('F5PC1','F5P','one@f5p.in'), ('F5PC4','F5P','four@f5p.in');
INSERT INTO client_collateral VALUES ('F5PC1','2024-04-01',1000,0), ('F5PC1','2099-01-01',5,0);
INSERT INTO mainstring (firmnumber, acode, vdate, accounttype, amount, vstatus) VALUES ('F5P','F5PC1','2024-04-10','Dr',100,0),
 ('F5P','F5PC1','2024-05-10','Cr',300,0), ('F5P','F5PC1','2024-05-11','Cr',999,9), ('F5P','F5PC4','2024-05-15','Cr',50,0);";

        /// <summary>
        /// Fixes three ascending report dates and branch F5PBR, and passes the category in two
        /// positions. The client-code filter is left empty and the clear-balance flag is 0, so the
        /// whole firm is listed.
        /// </summary>
        private static DataTable Payments(Ldcommon.ldclasslibrary loLdcommon, string tcCodeSelection, string tcProducts = "", string tcCategory = "", int tnEntirebranch = 1) =>
            new cashjournal().Paymentrequest("", tcCodeSelection, new DateTime(2024, 4, 30), new DateTime(2024, 5, 31), new DateTime(2024, 6, 30),
                tcCategory, tcProducts, tnEntirebranch, "F5PBR", tcCategory, loLdcommon, 1, 0, 0, 0, "", 0);

        /// <summary>
        /// Keeps only F5P rows, since other firms' clients may share the tables. Decimals are
        /// printed with no fraction and the rows are sorted ordinally, so the expected arrays do
        /// not depend on the query's row order.
        /// </summary>
        private static string[] Codes(DataTable toDt, params string[] taColumns) => toDt.Rows.Cast<DataRow>()
            .Where(r => r["CLIENT_CODE"].ToString().StartsWith("F5P")).Select(r => string.Join("|", taColumns.Select(c => r[c] is decimal n ? n.ToString("0") : r[c].ToString()))).OrderBy(x => x, StringComparer.Ordinal).ToArray();

        [Fact]
        public void PaymentRequestListsTheClientsWithTheirBalancesCollateralAndContacts()
        {
            Database.Seed(PaymentSeed);
            var loLdcommon = Database.Login("F5P");
            // F5PC1's balance is the 100 debit by the first date, then 100 − 300 = −200 by the
            // second date. At the third date it stays −200 because the 999 credit has vstatus 9
            // and is ignored. Collateral counts the 1000 row but not the 5 row dated far in the
            // future.
            DataTable loDt = Payments(loLdcommon, "All");
            // F5PC2 (margin trading) and F5PC3 (financial year after the seeded year) are missing
            // from the expected rows. F5PD1 appears with zero balances and no email.
            Assert.NotNull(loDt);
            // F5PC4 comes from the client list, the negative-balance list (balances at the dates) and the served-by-another-sub-broker list (today).
            Assert.Equal(new[] { "F5PC1|F5P Securities|100|-200|-200|one@f5p.in|1000", "F5PC4|F5P Securities|-50|-50|-50|four@f5p.in|0",
                    "F5PC4|F5P Securities|0|-50|-50|four@f5p.in|0", "F5PC4|F5P Securities|0|-50|-50|four@f5p.in|0", "F5PD1|F5P Securities|0|0|0||0" },
                Codes(loDt, "CLIENT_CODE", "FIRMDESCRIPTION", "LEDGER", "LEDGER1", "LEDGER2", "EMAIL", "COLLATERAL"));
            // The message ends with the number of rows returned.
            Assert.Equal("No Records Found/Total Records : " + loDt.Rows.Count, loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
            // One client's rows, with the clear-balance filter.
            loDt = new cashjournal().Paymentrequest("", "All", new DateTime(2024, 4, 30), new DateTime(2024, 5, 31), new DateTime(2024, 6, 30),
                "", "", 1, "", "", Database.Login("F5P"), 1, 0, 0, 0, "F5PC4", 1);
            // With client code F5PC4 and the clear-balance flag set, only that client's three rows
            // come back, with ledgers −50, 0 and 0.
            Assert.Equal(new[] { "F5PC4|-50", "F5PC4|0", "F5PC4|0" }, Codes(loDt, "CLIENT_CODE", "LEDGER"));
        }

        [Fact]
        public void PaymentRequestDormantSelectionOfASubBranchWithFiltersAndAccessControl()
        {
            Database.Seed(PaymentSeed);
            var loLdcommon = Database.Login("F5P");
            // These settings give a branch login with a sub head office list, a family filter on
            // CEO1 and access control. Each array ends with an empty entry.
            loLdcommon.gcBranchid = "A01";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "SB1", "" };
            loLdcommon.gnFamilyfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "CEO1", "" };
            loLdcommon.gnAccessControl = 1;
            // This calls the dormant selection limited to product EQ and category F5PCAT, with
            // entire-branch set to 0. F5PC1 drops out because its only product is FO.
            DataTable loDt = Payments(loLdcommon, "Dormant", "EQ", "F5PCAT", 0);
            Assert.NotNull(loDt);
            // The dormant client from the client list, the dormant list and the firm's dormant list (with the intraday flag); F5PC1 trades FO only.
            Assert.Equal(new[] { "F5PC4|0|N|U1", "F5PC4|0|N|U1", "F5PD1|0|Y|U1", "F5PD1|0|Y|U1", "F5PD1|1|Y|U1" },
                Codes(loDt, "CLIENT_CODE", "INTRADAY", "ACCESSCONTROL", loDt.Columns[loDt.Columns.Count - 1].ColumnName));

            loLdcommon = Database.Login("F5P");
            // With the connection closed, the payment request returns null and sets "Connection
            // Not Available".
            loLdcommon.gcConn.Close();
            Assert.Null(Payments(loLdcommon, "All"));
            Assert.Equal("Connection Not Available", loLdcommon.gcErrormessage);
        }

        /// <summary>
        /// Wraps a value in single quotes and doubles any embedded quote, so encoded strings can be
        /// placed directly in the seed SQL.
        /// </summary>
        private static string Sql(string tcValue) => "'" + tcValue.Replace("'", "''") + "'";

        /// <summary>
        /// The F5VA2 rows store the account, particulars, bill and cheque in encoded form with
        /// accessind 1, and the tests expect them back decoded. Other rows are excluded by status
        /// 9, an earlier year, or a different voucher type.
        /// </summary>
        private static void SeedVouchers() => Database.Seed(@"
DELETE FROM mainstring WHERE firmnumber = 'F5V'; DELETE FROM firmaccess WHERE firmnumber = 'F5V'; DELETE FROM amaster WHERE aname LIKE 'F5V%';
INSERT INTO amaster VALUES ('F5VA1','F5V Alpha'), (" + Sql(Database.Encode("F5VA2")) + @",'F5V Beta');
INSERT INTO firmaccess VALUES ('F5V','U1','BR1',7);
INSERT INTO mainstring (firmnumber, financialyear, vtype, vdate, acode, amount, voucherno, voucheruniqueid, branchcode, accounttype, particulars,
  billno, chequeno, vstatus, chain, tdsamount, loginid, accessind) VALUES
 ('F5V',2024,'C','2024-05-02'," + Sql(Database.Encode("F5VA2")) + ",200,2,12,'BR1','Cr'," + Sql(Database.Encode("Secret pay")) + "," + Sql(Database.Encode("B2")) + "," + Sql(Database.Encode("CH2")) + @",0,0,3,8,1),
 ('F5V',2024,'C','2024-05-01','F5VA1',100,1,11,'BR1','Dr','Cash paid','B1','CH1',0,0,5,7,0),
 ('F5V',2024,'C','2024-05-01','F5VA1',40,1,11,'BR1','Cr','Cash paid','B1','CH1',0,0,2,7,0),
 ('F5V',2024,'C','2024-05-03','F5VA1',300,3,13,'BR1','Dr','Cancelled','B3','CH3',9,0,0,7,0),
 ('F5V',2023,'C','2023-05-03','F5VA1',300,4,14,'BR1','Dr','Last year','B4','CH4',0,0,0,7,0),
 ('F5V',2024,'J','2024-05-04','F5VA1',400,5,15,'BR1','Dr','Journal','B5','CH5',0,0,0,7,0),
 ('F5V',2024,'CR','2024-05-05'," + Sql(Database.Encode("F5VA2")) + ",500,6,16,'BR1','Cr'," + Sql(Database.Encode("Receipt")) + @",'B6','CH6',0,0,0,7,1),
 ('F5V',2024,'BR','2024-05-06','F5VA1',20,7,17,'BR1','Dr','Small','B7','CH7',0,0,0,7,0);");

        /// <summary>
        /// Covers one financial year, starting from the first of April. The angle and an optional
        /// extra mainstring condition are the only inputs that vary.
        /// </summary>
        private static DataTable Vouchers(Ldcommon.ldclasslibrary loLdcommon, int tnAngle, string tcMainstring = "") =>
            new cashjournal().getVoucherdetails(tnAngle, tcMainstring, "", "", new DateTime(2024, 4, 1), new DateTime(2025, 3, 31), 1, loLdcommon,
                1, "", "", "", "", "", "", "");

        [Fact]
        public void VoucherDetailsListTheCashVouchersOfTheYearWithFlaggedRowsDecoded()
        {
            SeedVouchers();
            var loLdcommon = Database.Login("F5V");
            DataTable loDt = Vouchers(loLdcommon, 1);
            Assert.NotNull(loDt);
            // Angle 1 returns the current year's type C rows (100, 40 and 200). The 300 with
            // vstatus 9 and the previous year's 300 are excluded, and F5VA2's fields are decoded.
            Assert.Equal(new[] { "F5VA1|Cash paid|B1|CH1|100", "F5VA1|Cash paid|B1|CH1|40", "F5VA2|Secret pay|B2|CH2|200" },
                loDt.Rows.Cast<DataRow>().Select(r => string.Join("|", r["ACODE"], r["PARTICULARS"], r["BILLNO"], r["CHEQUENO"], ((decimal)r["AMOUNT"]).ToString("0"))).OrderBy(x => x));
            Assert.Null(loLdcommon.gcConn);
        }

        [Fact]
        public void VoucherDetailsOtherAnglesAndBranchScopes()
        {
            SeedVouchers();
            // Angle 3, receipts/bank of a branch login: a caller filter ending in a number meets the branch filter (500AND).
            var loLdcommon = Database.Login("F5V");
            loLdcommon.gcBranchid = "M00001";
            loLdcommon.gcBranchcode = "BR1";
            // Angle 3 covers the CR and BR rows. The extra condition amount ≥ 50 drops the 20,
            // leaving the 500 credit with a zero debit.
            DataRow loRow = Assert.Single(Vouchers(loLdcommon, 3, " AND MAINSTRING.AMOUNT>=50").Rows.Cast<DataRow>());
            Assert.Equal(("F5VA2", "Receipt", 500m, 0m), ((string)loRow["ACODE"], (string)loRow["PARTICULARS"], (decimal)loRow["CREDIT"], Convert.ToDecimal(loRow["DEBIT"])));

            // Angle 4, cash with TDS: entries and TDS summed per voucher.
            DataTable loTds = Vouchers(Database.Login("F5V"), 4);
            // Voucher 1 has two entries with TDS 5 and 2, so each row shows count 2 and total 7.
            // Voucher 2 has one entry with TDS 3. The cancelled voucher 3 is absent.
            Assert.Equal(new[] { "1:2:7", "1:2:7", "2:1:3" }, loTds.Rows.Cast<DataRow>()
                .Select(r => r["VOUCHERNO"] + ":" + r["ENTRYCOUNT"] + ":" + ((decimal)r["VOUCHERTDS"]).ToString("0")).OrderBy(x => x));

            // A sub head office with more than 75 branches sees the vouchers of its FIRMACCESS branch and login only.
            loLdcommon = Database.Login("F5V");
            loLdcommon.gcBranchid = "M00001";
            loLdcommon.gnSubho = 1;
            // There are 80 sub branch codes plus the closing empty entry, so the list is above 75.
            // The result is only 40 and 100, the rows whose login 7 matches the FIRMACCESS entry;
            // the 200 row under login 8 is dropped.
            loLdcommon.gaSubbranchho = Enumerable.Range(0, 80).Select(n => "S" + n).Append("").ToArray();
            Assert.Equal(new[] { 40m, 100m }, Vouchers(loLdcommon, 1).Rows.Cast<DataRow>().Select(r => (decimal)r["AMOUNT"]).OrderBy(x => x));

            // An angle the job does not know: its statement stays empty; the message carries the job's line.
            loLdcommon = Database.Login("F5V");
            // Angle 5 returns null, and the message ends with a line break and a three-digit line
            // number.
            Assert.Null(Vouchers(loLdcommon, 5));
            Assert.Matches(@"\r\nLine number\d{3}$", loLdcommon.gcErrormessage);

            loLdcommon = Database.Login("F5V");
            loLdcommon.gcConn.Close();
            Assert.Null(Vouchers(loLdcommon, 1));
            // A closed connection gives null and a message starting "Seems to be that connection
            // is not open".
            Assert.StartsWith("Seems to be that connection is not open", loLdcommon.gcErrormessage);
        }

        /// <summary>
        /// Only ACC9 should be picked up. ACC8 belongs to the same exchange but carries flag 1, and
        /// ACC7 belongs to F5XEX2, which geninfo marks 'I' rather than 'A'.
        /// </summary>
        private const string ExchangeSeed = @"
DELETE FROM cmndataentity WHERE firmnumber = 'F5X'; DELETE FROM cmntable WHERE exchangecode LIKE 'F5X%'; DELETE FROM geninfo WHERE id LIKE 'F5X%';
INSERT INTO cmndataentity VALUES ('F5X','F5XCORP1','OP1','P1',7,'A','NSE');
INSERT INTO geninfo VALUES ('F5XEX1','A'), ('F5XEX2','I');
INSERT INTO cmntable VALUES ('F5XEX1','ACC9',99.5,'N',0,1), ('F5XEX1','ACC8',10,'N',1,2), ('F5XEX2','ACC7',5,'N',0,3);";

        [Fact]
        public void ExchangeFileLinesAreAddedToTheOpenShortAmountsWithTheirAccountLookedUp()
        {
            Database.Seed(ExchangeSeed);
            string lcFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "f5x_recpay.csv");
            // The file has a header row and two lines. The first line's account is in
            // cmndataentity; the second line's account is not.
            System.IO.File.WriteAllLines(lcFile, new[] { "BankCode,Bankname,Tran_Date,Operation_Type,Account,PAN_No,Amount",
                "B0,N0,2024-05-01,PAY,F5XCORP1,PAN1,1500.25", "B0,N0,2024-05-02,REC,F5XNONE,PAN2,200" });
            var loLdcommon = Database.Login("F5X");
            DataTable loDt = new cashjournal().Exchangerecpayconversion(1, loLdcommon, lcFile, " RPEXC ", "HDFC", "HDFC Bank");
            Assert.NotNull(loDt);
            // The single open amount from cmntable is ACC9 for 99.5.
            DataRow loOpen = Assert.Single(loDt.Select("from_customer LIKE 'F5X%'"));
            Assert.Equal(("ACC9", 99.5m), ((string)loOpen["to_customer"], (decimal)loOpen["amount"]));
            DataRow[] laFile = loDt.Select("Account LIKE 'F5X%'");
            Assert.Equal(2, laFile.Length);
            // The known account takes the bank code passed in, the status "Cspol exists.", and its
            // exchange operation, segment and sequence 7 from cmndataentity.
            Assert.Equal(("2024-05-01", 1500.25m, "HDFC", "Cspol exists.", "OP1", "NSE", 7m), ((string)laFile[0]["Tran_Date"], (decimal)laFile[0]["amount"],
                (string)laFile[0]["Bankcode"], (string)laFile[0]["status"], (string)laFile[0]["EXC_OP"], (string)laFile[0]["EXCH_SEG"], (decimal)laFile[0]["CASHJOUSEQNO"]));
            // For the unknown account the status says it does not exist, and the looked-up columns
            // are DBNull.
            Assert.Equal(("Cspol Does not exist.", DBNull.Value), ((string)laFile[1]["status"], laFile[1]["EXC_OP"]));
            // The total in the message counts the open-amount rows together with the file rows.
            Assert.Equal("Conversion Successfull. Total Records " + loDt.Rows.Count, loLdcommon.gcErrormessage);
        }

        [Fact]
        public void ExchangeConversionReturnsNullForAMissingFileAndAClosedConnection()
        {
            var loLdcommon = Database.Login("F5X");
            string lcFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "f5x_missing.csv");
            // A missing file gives null, a message containing the path, and a released connection.
            Assert.Null(new cashjournal().Exchangerecpayconversion(1, loLdcommon, lcFile, "RPEXC", "HDFC", "HDFC Bank"));
            Assert.Equal("Rec and pay file " + lcFile + " does not exist", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);

            loLdcommon = Database.Login("F5X");
            loLdcommon.gcConn.Close();
            // The file is still missing, but with the connection closed the message reported is
            // "Connection Error".
            Assert.Null(new cashjournal().Exchangerecpayconversion(1, loLdcommon, lcFile, "RPEXC", "HDFC", "HDFC Bank"));
            Assert.Equal("Connection Error", loLdcommon.gcErrormessage);
        }
    }
}
