/*
 * Integration tests for three cashjournal report queries: getJournalvoucher,
 * getCashbankcheckermaker and getJournalcheckermaker. They run against rows written through
 * Database.Seed. Each group has a seeding method that first deletes the rows keyed on its own
 * prefixes (bills B4A, firm F4B, sequence numbers 4101 to 4103), so a test can be rerun without
 * duplicating its fixture. Each group also has a wrapper that fixes the period to April 2024 and
 * exposes only the arguments a test varies. A test logs in with Database.Login, may set
 * branch-scope fields on the returned login object, calls a wrapper and compares the sorted key
 * column. Failures come back as a null result, with the reason left in the login's gcErrormessage.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>getJournalvoucher (cashjournal.getJournalvoucher.cs), getCashbankcheckermaker (cashjournal.getCashbankcheckermaker.cs), getJournalcheckermaker (cashjournal.getJournalcheckermaker.cs).</summary>
    public class JournalvoucherCheckermakerTests
    {
        /// <summary>
        /// Wraps a value as an SQL string literal and doubles any single quote inside it, so
        /// encoded text stays one literal; for example, ab'c becomes 'ab''c'. A null argument
        /// throws.
        /// </summary>
        private static string Q(string tcValue) => "'" + tcValue.Replace("'", "''") + "'";

        // ---- getJournalvoucher: login firm F4A; bill B4A1 of the flagged (encoded) firm Z4A01, B4A2 of firm G4A02, B4A3 out of the period.
        private static readonly string gcFirm1 = Database.Encode("Z4A01");

        /// <summary>
        /// Rebuilds the bill fixture: three bills, each with a header, bank header, detail,
        /// cash/bank code and ledger row, plus their firms, retailers, branches and exchanges. B4A1
        /// and B4A2 fall in April 2024, and B4A3 is dated 1 June, after every wrapper's end date.
        /// </summary>
        private static void SeedBills()
        {
            // The deletes run ahead of the inserts in the same batch and touch only this fixture's
            // keys, so reseeding in each test starts from the same rows.
            string lcDelete = "DELETE FROM aih_rect_bill_hdr WHERE billnumber LIKE 'B4A%'; DELETE FROM aih_rect_bill_hdr_bank WHERE billnumber LIKE 'B4A%';"
                + "DELETE FROM aih_rect_bill_det WHERE billnumber LIKE 'B4A%'; DELETE FROM aic_rect_bill_det WHERE billnumber LIKE 'B4A%';"
                + "DELETE FROM aih_rect_bill_ledger WHERE billnumber LIKE 'B4A%'; DELETE FROM adm_firmmaster WHERE parentfirmnumber = 'F4A';"
                + "DELETE FROM aix_all_retailer WHERE firmnumber IN (" + Q(gcFirm1) + ",'G4A02'); DELETE FROM adm_branchmaster WHERE branchcode LIKE 'S4A%';"
                + "DELETE FROM adm_exchangemaster WHERE exchangecode LIKE 'X4%';";
            // Exchange X4A carries Z4A and X4B carries Z4B, the values the zone filter selects on.
            // Branch S4A1 sits under X4A, and branches S4A2 and S4A9 sit under X4B. The first firm
            // has status 1 and encoded names; the second has status 0 and plain names.
            string lcSql = lcDelete
                + "INSERT INTO adm_exchangemaster VALUES ('X4A','N','Z4A','R4A'), ('X4B','N','Z4B','R4B');"
                + "INSERT INTO adm_branchmaster (branchcode, agencycode, exchangecode) VALUES ('S4A1','AG4A1','X4A'), ('S4A2','AG4A2','X4B'), ('S4A9','AG4A9','X4B');"
                + "INSERT INTO adm_firmmaster (firmnumber, parentfirmnumber, firmnumberstatus, franchname, customername, salesexecname) VALUES ("
                + Q(gcFirm1) + ",'F4A',1," + Q(Database.Encode("Franch One")) + "," + Q(Database.Encode("Cust One")) + "," + Q(Database.Encode("Exec One")) + "),"
                + "('G4A02','F4A',0,'Franch Two','Cust Two','Exec Two');"
                + "INSERT INTO aix_all_retailer VALUES (" + Q(gcFirm1) + ",'A1'), ('G4A02','A2');";
            // Tuple fields are bill, firm, agency, branch, date, amount and cash/bank code. The
            // code (CA or II) is what the criteria strings select on, and the amount goes into
            // both detail tables.
            var laBills = new[] { ("B4A1", gcFirm1, "AG4A1", "S4A1", "2024-04-10", 150, "CA"), ("B4A2", "G4A02", "AG4A2", "S4A2", "2024-04-20", 200, "II"),
                ("B4A3", "G4A02", "AG4A9", "S4A9", "2024-06-01", 300, "CA") };
            // Every bank header carries status '21' and parent firm F4A, the firm the tests log in
            // with. Every ledger row repeats the bill's firm in both firm columns with side 'C'.
            foreach (var (lcBill, lcFirm, lcAgency, lcBranch, lcDate, lnAmount, lcCode) in laBills)
                lcSql += "INSERT INTO aih_rect_bill_hdr (billnumber, firmnumber, financialyear, agencycode, agencyname, investorname, branchcode, department, departmentcode,"
                    + " dateofproceeds_dd, \"timestamp\", remark1, remark2, depositrefnumber) VALUES ('" + lcBill + "'," + Q(lcFirm) + ",2024,'" + lcAgency + "','Agency " + lcBill
                    + "','Investor','" + lcBranch + "','JVD','D1','" + lcDate + "','" + lcDate + "','r1','r2','DEP');"
                    + "INSERT INTO aih_rect_bill_hdr_bank (billnumber, firmnumber, firmnumber_cg, parentfirmnumber, status, financialyear, agencycode, agencyname, investorname,"
                    + " remarks, branchcode, departmentcode, dateofproceeds_dd, \"timestamp\") VALUES ('" + lcBill + "'," + Q(lcFirm) + "," + Q(lcFirm) + ",'F4A','21',2024,'"
                    + lcAgency + "','Agency " + lcBill + "','Investor','rem','" + lcBranch + "','D1','" + lcDate + "','" + lcDate + "');"
                    + "INSERT INTO aih_rect_bill_det VALUES ('" + lcBill + "'," + lnAmount + ",'" + lcDate + "');"
                    + "INSERT INTO aic_rect_bill_det VALUES ('" + lcBill + "','" + lcCode + "'," + lnAmount + ");"
                    + "INSERT INTO aih_rect_bill_ledger VALUES ('" + lcBill + "'," + Q(lcFirm) + "," + Q(lcFirm) + ",'D1','C');";
            Database.Seed(lcSql);
        }

        /// <summary>
        /// Passes dates 1 to 30 April 2024 and database type "ORACLE". Its defaults select every
        /// zone and no particular exchange, and leave the start date in force; the criteria string
        /// goes last.
        /// </summary>
        private static DataTable Journalvoucher(Ldcommon.ldclasslibrary loLdcommon, int tnAngle, string tcCriteria = "", int tnIgnorestartdate = 0,
            int tnEntireZone = 1, string tcZonefilter = "", int tnParticularexchange = 0, string tcExchangefilter = "") =>
            new cashjournal().getJournalvoucher(tnAngle, "", "", "ORACLE", tnIgnorestartdate, 0, new DateTime(2024, 4, 1), new DateTime(2024, 4, 30),
                tnParticularexchange, tcExchangefilter, 0, "", 0, 1, tnEntireZone, tcZonefilter, 1, "", "", loLdcommon, tcCriteria);

        /// <summary>
        /// Renders a result's bill numbers as a sorted comma list, so assertions do not depend on
        /// row order. A null table renders as "null", so a failed query shows up in the assertion
        /// message instead of throwing. An empty table gives "".
        /// </summary>
        private static string Bills(DataTable toTable) => toTable == null ? "null" : string.Join(",", toTable.Rows.Cast<DataRow>().Select(r => r["billnumber"]).OrderBy(b => b));

        /// <summary>
        /// Angle 1 returns only the two April bills. B4A1's encoded firm number and names come back
        /// decoded, and its date is formatted day/month/year, so 10 April 2024 reads 10/04/2024.
        /// </summary>
        [Fact]
        public void JournalvoucherListsBillsOfThePeriodWithDecryptedFirm()
        {
            SeedBills();
            var loLdcommon = Database.Login("F4A");
            DataTable loTable = Journalvoucher(loLdcommon, 1);
            Assert.True(loTable != null, loLdcommon.gcErrormessage);
            Assert.Equal("B4A1,B4A2", Bills(loTable));
            DataRow loRow = loTable.Select("billnumber = 'B4A1'")[0];
            Assert.Equal("Z4A01", loRow["firmnumber"]);
            Assert.Equal("Franch One", loRow["franchname"]);
            Assert.Equal("Exec One", loRow["salesexecname"]);
            Assert.Equal(150m, Convert.ToDecimal(loRow["amount"]));
            Assert.Equal("10/04/2024", loRow["journalvoucherdate"]);
            // A successful call is expected to leave the login's connection null, which is why
            // later tests take a new login for every call.
            Assert.Null(loLdcommon.gcConn);
        }

        [Fact]
        public void JournalvoucherAnglesTwoToFive()
        {
            SeedBills();
            var loLdcommon = Database.Login("F4A");
            DataTable loTable = Journalvoucher(loLdcommon, 2);
            Assert.True(loTable != null, loLdcommon.gcErrormessage);
            Assert.Equal("B4A1,B4A2", Bills(loTable));
            Assert.Equal("Z4A01-Franch One-Cust One-Exec One", loTable.Select("billnumber = 'B4A1'")[0]["agencyname"]);
            // A fresh login is taken here because the previous call has already nulled gcConn.
            Assert.Equal(2, Journalvoucher(Database.Login("F4A"), 5).Rows.Count);
            // Angle 3: one row per agency, the amount summed, names decrypted.
            loTable = Journalvoucher(Database.Login("F4A"), 3);
            // Agency AG4A1 has only bill B4A1 in April, so its summed amount is just 150.
            Assert.Equal(150m, Convert.ToDecimal(loTable.Select("agencycode = 'AG4A1'")[0]["amount"]));
            Assert.Equal("Cust One", loTable.Select("agencycode = 'AG4A1'")[0]["customername"]);
            // Angle 4: the first credit-ledger firm (ROWNUM = 1) and the bill's transaction amount.
            loTable = Journalvoucher(Database.Login("F4A"), 4);
            Assert.Equal("B4A1,B4A2", Bills(loTable));
            // B4A2 belongs to the plain firm G4A02, so this firm value passes through without
            // decoding.
            Assert.Equal("G4A02", loTable.Select("billnumber = 'B4A2'")[0]["firmnumberr"]);
            Assert.Equal(200m, Convert.ToDecimal(loTable.Select("billnumber = 'B4A2'")[0]["amount"]));
        }

        /// <summary>
        /// Each assertion reseeds nothing further and uses its own login, since every call clears
        /// the login's connection.
        /// </summary>
        [Fact]
        public void JournalvoucherFilters()
        {
            SeedBills();
            // Criteria strings map to the cash/bank code of the bill.
            Assert.Equal("B4A2", Bills(Journalvoucher(Database.Login("F4A"), 1, "M-MRSHG-V-CHQ")));
            Assert.Equal("B4A1", Bills(Journalvoucher(Database.Login("F4A"), 1, "C-CASH-N-CHQ")));
            // Lists of two values and of one.
            Assert.Equal("B4A1,B4A2", Bills(Journalvoucher(Database.Login("F4A"), 2, tnEntireZone: 0, tcZonefilter: "Z4A[COMMASEP]Z4B")));
            Assert.Equal("B4A2", Bills(Journalvoucher(Database.Login("F4A"), 2, tnParticularexchange: 1, tcExchangefilter: "X4B")));
            // Ignoring the start date keeps everything up to the end date.
            Assert.Equal("B4A1,B4A2", Bills(Journalvoucher(Database.Login("F4A"), 1, tnIgnorestartdate: 1)));
        }

        /// <summary>
        /// Branch scope is set directly on the login object before the call, and a fresh login is
        /// used for each scope.
        /// </summary>
        [Fact]
        public void JournalvoucherSubBrokerLogins()
        {
            SeedBills();
            // Sub-head-office: its branches, the period still applied to each.
            var loLdcommon = Database.Login("F4A");
            // With gnSubho = 1 the branches in gaSubbranchho define the scope. S4A9's only bill is
            // the June one, so B4A1 alone survives the period check.
            loLdcommon.gcBranchid = "S4A1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "S4A1", "S4A9", "" };
            Assert.Equal("B4A1", Bills(Journalvoucher(loLdcommon, 2)));
            // A single sub-broker branch, angle 3 (no bank header joined).
            loLdcommon = Database.Login("F4A");
            // Without gnSubho, branch S4A2 is the whole scope. Its single April bill B4A2 yields
            // exactly one agency row.
            loLdcommon.gcBranchid = loLdcommon.gcBranchcode = "S4A2";
            DataTable loTable = Journalvoucher(loLdcommon, 3);
            Assert.True(loTable != null, loLdcommon.gcErrormessage);
            Assert.Equal("AG4A2", loTable.Rows.Cast<DataRow>().Single()["agencycode"]);
        }

        // ---- getCashbankcheckermaker: firm F4B; receipt 1 flagged (ckestat 1, party encoded), receipt 2 plain, receipt 3 out of the period.
        private static readonly string gcCust1 = Database.Encode("CUST1");

        /// <summary>
        /// Rebuilds firm F4B's receipts: three receiptpr rows with matching receiptfl rows, two
        /// approvers with user, security and branch rows, product group 5 and two parties. Receipt
        /// 1 has ckestat 1 and an encoded customer code and party name; receipt 3 is dated June.
        /// </summary>
        private static void SeedReceipts()
        {
            // The deletes are keyed on firm F4B and the RB4B, AP4B and R4B prefixes, and run ahead
            // of the inserts in one batch.
            string lcSql = "DELETE FROM receiptpr WHERE firmnumber = 'F4B'; DELETE FROM receiptfl WHERE receiptbrcd LIKE 'RB4B%';"
                + "DELETE FROM se_user WHERE usercode LIKE 'AP4B%'; DELETE FROM se_security WHERE x_user_id LIKE 'AP4B%'; DELETE FROM se_pgrp WHERE firmcd = 'F4B';"
                + "DELETE FROM sec_partytable WHERE ptnum IN (" + Q(gcCust1) + ",'CUST2'); DELETE FROM sec_branchmast WHERE branchcode LIKE 'RB4B%';"
                + "DELETE FROM sec_regiontable WHERE rgncode LIKE 'R4B%';"
                + "INSERT INTO se_pgrp VALUES ('F4B',5,'Loans');"
                + "INSERT INTO sec_partytable VALUES ('L1','L2','D1','400001','P1'," + Q(Database.Encode("Party One")) + "," + Q(gcCust1) + "), ('M1','M2','D2','400002','P2','Party Two','CUST2');"
                + "INSERT INTO sec_regiontable VALUES ('R4B1'), ('R4B2');";
            // Tuple fields are document number, customer code, date, ckestat, the suffix for
            // approver and branch codes, and exchange. Document n gets amount n × 100, so receipt
            // 1 is 100. entrytime is set to 10:30 and appotime to 11:00 on the receipt's date.
            var laReceipts = new[] { (1, gcCust1, "2024-04-10", 1, "1", "NSE"), (2, "CUST2", "2024-04-20", 0, "2", "BSE"), (3, "CUST2", "2024-06-01", 0, "2", "BSE") };
            foreach (var (lnDoc, lcCust, lcDate, lnFlag, lcNo, lcExchange) in laReceipts)
                lcSql += "INSERT INTO receiptpr (firmnumber, rectid, documentno, receiptbrcd, custcode, thekedate, approvalsrno1, entrytime, appotime, entrycd, approcd,"
                    + " pdtgrpcode, thekeamount, depbank, bankcd, finyear, ckestat) VALUES ('F4B','DC'," + lnDoc + ",'RB4B" + lcNo + "'," + Q(lcCust) + ",'" + lcDate
                    + "','1800-01-01','" + lcDate + " 10:30','" + lcDate + " 11:00','E" + lnDoc + "','AP4B" + lcNo + "',5," + (lnDoc * 100) + ",' ','BK'," + "2024," + lnFlag + ");"
                    + "INSERT INTO receiptfl (rectid, receiptbrcd, documentno, approcd, exchgcode, exempted_service_tax, rct_frm_cashbank) VALUES ('DC','RB4B" + lcNo + "',"
                    + lnDoc + ",'AP4B" + lcNo + "','" + lcExchange + "','N','C');";
            // Approver AP4Bn belongs to branch B4Bn, zone Z4Bn and dealer D4Bn, and receipt branch
            // RB4Bn lies in region R4Bn. These pairings let each branch, zone, region and dealer
            // filter pick out a single receipt.
            for (int lnNo = 1; lnNo <= 2; lnNo++)
                lcSql += "INSERT INTO se_user (usercode, branchcode, zncode, slmcd) VALUES ('AP4B" + lnNo + "','B4B" + lnNo + "','Z4B" + lnNo + "','D4B" + lnNo + "');"
                    + "INSERT INTO se_security VALUES ('AP4B" + lnNo + "','Approver " + lnNo + "'); INSERT INTO sec_branchmast VALUES ('RB4B" + lnNo + "','R4B" + lnNo + "');";
            Database.Seed(lcSql);
        }

        /// <summary>
        /// Defaults to product -1, and to 1 for each "particular/entire" flag, which the tests
        /// treat as no filter. Here tnParticularexchange = 0 applies the exchange code, the reverse
        /// of the journal voucher wrapper.
        /// </summary>
        private static DataTable Cashbankcheckermaker(Ldcommon.ldclasslibrary loLdcommon, int tnProductcode = -1, int tnParticularexchange = 1, string tcExchangecode = "",
            int tnEntirebranch = 1, string tcBranchcode = "", int tnEntireZone = 1, string tcZonefilter = "", int tnEntireregion = 1, string tcRegionfilter = "") =>
            new cashjournal().getCashbankcheckermaker(new DateTime(2024, 4, 1), new DateTime(2024, 4, 30), 1, 1, "ORACLE", "", "", "", tnParticularexchange, tcExchangecode,
                tnEntirebranch, tcBranchcode, tnProductcode, tnEntireZone, tcZonefilter, tnEntireregion, tcRegionfilter, loLdcommon);

        /// <summary>
        /// Sorted comma list of thekedocumentno values. A null table gives "null" and an empty
        /// table gives "".
        /// </summary>
        private static string Documents(DataTable toTable) => toTable == null ? "null" : string.Join(",", toTable.Rows.Cast<DataRow>().Select(r => r["thekedocumentno"]).OrderBy(d => d));

        /// <summary>
        /// The row count is written to gcErrormessage even when the call succeeds.
        /// </summary>
        [Fact]
        public void CashbankcheckermakerListsReceiptsWithDecryptedParty()
        {
            SeedReceipts();
            var loLdcommon = Database.Login("F4B");
            DataTable loTable = Cashbankcheckermaker(loLdcommon);
            Assert.True(loTable != null, loLdcommon.gcErrormessage);
            Assert.Equal("Rows Retrivied too:2", loLdcommon.gcErrormessage);
            DataRow loRow = loTable.Select("thekedocumentno = '1'")[0];
            // Receipt 1's encoded customer code and party name come back decoded. Receipt 2's
            // address joins its party's line fields, PIN and district with spaces: M1 M2 P2 400002
            // D2.
            Assert.Equal("CUST1", loRow["custcode"]);
            Assert.Equal("Party One", loRow["ptname"]);
            Assert.Equal(100m, Convert.ToDecimal(loRow["debitamt"]));
            Assert.Equal("10:30", loRow["appotime"]);
            Assert.Equal("Approver 1", loRow["x_user_name"]);
            loRow = loTable.Select("thekedocumentno = '2'")[0];
            Assert.Equal("CUST2", loRow["custcode"]);
            Assert.Equal("M1 M2 P2 400002 D2", loRow["address"]);
            // The period is the same under a culture with other month names.
            CultureInfo loCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone(), loSaved = CultureInfo.CurrentCulture;
            // The thirteenth empty entry is needed because .NET month-name arrays must have 13
            // elements.
            loCulture.DateTimeFormat.AbbreviatedMonthNames = loCulture.DateTimeFormat.AbbreviatedMonthGenitiveNames = new[] { "janv.", "févr.", "mars", "avr.", "mai", "juin", "juil.", "août", "sept.", "oct.", "nov.", "déc.", "" };
            CultureInfo.CurrentCulture = loCulture;
            try { Assert.Equal("1,2", Documents(Cashbankcheckermaker(Database.Login("F4B")))); }
            finally { CultureInfo.CurrentCulture = loSaved; }
        }

        [Fact]
        public void CashbankcheckermakerFilters()
        {
            SeedReceipts();
            // Product 5 is the seeded product group. The zone list accepts bare and quoted items,
            // and Z4B1 and Z4B2 are the two approvers' zones, so both receipts match.
            Assert.Equal("1,2", Documents(Cashbankcheckermaker(Database.Login("F4B"), 5, tnEntireZone: 0, tcZonefilter: "Z4B1,'Z4B2'")));
            // Receipt 1 is on NSE and receipt 2 on BSE.
            Assert.Equal("1", Documents(Cashbankcheckermaker(Database.Login("F4B"), tnParticularexchange: 0, tcExchangecode: "NSE")));
            // Region R4B2 holds only receipt branch RB4B2, so the branch list covering both
            // approvers narrows nothing further.
            Assert.Equal("2", Documents(Cashbankcheckermaker(Database.Login("F4B"), tnEntireregion: 0, tcRegionfilter: "R4B2", tnEntirebranch: 0, tcBranchcode: "B4B1,B4B2")));
            // No receipt has product group 6, so the result is an empty table rather than null.
            Assert.Equal("", Documents(Cashbankcheckermaker(Database.Login("F4B"), 6)));
            // Branch scope of an X login: its sub-branches, then its dealers; without sub-branches its own branch.
            var loLdcommon = Database.Login("F4B");
            loLdcommon.gcBranchid = "X01";
            loLdcommon.gnSubho = 1;
            // B4B1 and B4B2 are the two approvers' branches, so listing both keeps both receipts.
            loLdcommon.gaSubbranchho = new[] { "B4B1", "B4B2", "" };
            Assert.Equal("1,2", Documents(Cashbankcheckermaker(loLdcommon)));
            loLdcommon = Database.Login("F4B");
            loLdcommon.gcBranchid = "X01";
            loLdcommon.gnSubho = loLdcommon.gnDealerfilter = 1;
            loLdcommon.gaSubbranchho = new[] { "B4B1", "B4B2" };
            // Dealer D4B2 belongs to approver AP4B2, leaving receipt 2.
            loLdcommon.gaSubbranchcode = new[] { "D4B2" };
            Assert.Equal("2", Documents(Cashbankcheckermaker(loLdcommon)));
            loLdcommon = Database.Login("F4B");
            loLdcommon.gcBranchid = "X01";
            // Without gnSubho, gcBranchcode B4B1 is the scope, and that is approver AP4B1's
            // branch.
            loLdcommon.gcBranchcode = "B4B1";
            Assert.Equal("1", Documents(Cashbankcheckermaker(loLdcommon)));
            // More than 75 sub-branches and no individual login: the receipts the login user approved.
            loLdcommon = Database.Login("F4B");
            loLdcommon.gcBranchid = "X01";
            loLdcommon.gcUserid = "AP4B1";
            loLdcommon.gnSubho = 1;
            // Seventy-six codes plus a blank entry push the list past 75. None of B1 to B76
            // exists, so the result comes from gcUserid AP4B1 having approved receipt 1.
            loLdcommon.gaSubbranchho = Enumerable.Range(1, 76).Select(n => "B" + n).Append("").ToArray();
            Assert.Equal("1", Documents(Cashbankcheckermaker(loLdcommon)));
        }

        // ---- getJournalcheckermaker: firm 412; voucher 5 (suspense, LARGETRANS 1, lines encoded) on exchange E4C1, voucher 6 on E4C2, voucher 7 out of the period.
        private static void SeedVouchers()
        {
            // Firm 412 and sequence numbers 4101 to 4103 key this fixture. Exchange E4C1 maps to
            // branch B4C1, calc indicator A, sequence 42 and dealer D4C1; E4C2 maps to B4C2, B, 43
            // and D4C2. Voucher 4101's entry line is stored encoded and 4102's plain, and advice
            // 4171 is seeded with advicefrom 2 and status 4.
            string lcSql = "DELETE FROM finjv WHERE fininsequenceno BETWEEN 4101 AND 4103; DELETE FROM finjventryautodet WHERE fininsequenceno BETWEEN 4101 AND 4103;"
                + "DELETE FROM fintrans WHERE fininsequenceno BETWEEN 4101 AND 4103;"
                + "DELETE FROM loginmast WHERE firmnumber = 412; DELETE FROM branchmast WHERE branchcode LIKE 'B4C%'; DELETE FROM finledgerfile WHERE finclass = 'F4C';"
                + "DELETE FROM finpaymentadvtrans WHERE finpaymentadvtransno = 4171;"
                + "INSERT INTO loginmast (firmnumber, exchgcode, branchcode, calcindicator, calcindicatorsq, influence, dealercode) VALUES"
                + " (412,'E4C1','B4C1','A',42,'Dealer','D4C1'), (412,'E4C2','B4C2','B',43,'Dealer','D4C2');"
                + "INSERT INTO branchmast VALUES ('B4C1','Branch One'), ('B4C2','Branch Two');"
                + "INSERT INTO finledgerfile (finclass, productcode, ledgerno, subledgerno, description, description2, codeinitials, depositsys) VALUES"
                + " ('F4C','P1','L1','S1','Ledger',' One','LO','1'), ('F4C','P2','L1','S1','Ledger',' Two','LT','1');"
                + "INSERT INTO finpaymentadvtrans (finpaymentadvtransno, advicefrom, advicestatus) VALUES (4171,2,4);"
                + "INSERT INTO finjventryautodet VALUES (" + Q(Database.Encode("500")) + "," + Q(Database.Encode("9001")) + ",'D',4101), ('700','9002','C',4102);";
            // Tuple fields are sequence number, voucher number, exchange, date, amount,
            // beneficiary, largetrans, chequedesp, product and advice number. The advice number is
            // spliced in unquoted, so "NULL" stores SQL NULL.
            var laVouchers = new[] { (4101, 5, "E4C1", "2024-04-10", 500, "SUSPENSE A/C", 1, 0, "P1", "4171"), (4102, 6, "E4C2", "2024-04-20", 700, "VENDOR", 0, 1, "P2", "NULL"),
                (4103, 7, "E4C1", "2024-06-01", 900, "VENDOR", 0, 1, "P1", "NULL") };
            foreach (var (lnSeq, lnJv, lcExchange, lcDate, lnAmount, lcName, lnLarge, lnDesp, lcProduct, lcAdvice) in laVouchers)
                lcSql += "INSERT INTO finjv (fininsequenceno, jvnumber, jvnumber1, autojvno, jvflag, payrecind, financialyear, ledexchgcode, transdate, effectfromdate, amount,"
                    + " beneficiaryname, largetrans, chequedesp, fincls, productcode, ledgerno, subledgerno, ledjvdesc, chequeno, finpaymentadvtransno) VALUES (" + lnSeq + "," + lnJv
                    + ",0,0,5,0,2024,'" + lcExchange + "','" + lcDate + "','" + lcDate + "'," + lnAmount + ",'" + lcName + "'," + lnLarge + "," + lnDesp + ",'F4C','" + lcProduct
                    + "','L1','S1','C/Cheque','CH" + lnJv + "'," + lcAdvice + ");";
            Database.Seed(lcSql);
        }

        /// <summary>
        /// Passes dates 1 to 30 April 2024 and voucher bounds "1" and "5" with tnVoucherfilter off.
        /// Exchange, branch and product default to "entire", and the criteria string goes last.
        /// </summary>
        private static DataSet Journalcheckermaker(Ldcommon.ldclasslibrary loLdcommon, string tcCriteria = "", int tnParticularexchange = 1, string tcExchangecode = "",
            int tnEntirebranch = 1, string tcBranchcode = "", int tnProductcode = 1, string tcProductfilter = "", int tnVoucherfilter = 0) =>
            new cashjournal().getJournalcheckermaker(new DateTime(2024, 4, 1), new DateTime(2024, 4, 30), 1, 1, "ORACLE", "", "", "", tnParticularexchange, tcExchangecode,
                tnEntirebranch, tcBranchcode, tnProductcode, tcProductfilter, loLdcommon, 0, tnVoucherfilter, "1", "5", tcCriteria);

        /// <summary>
        /// Reads primarykeyno from the tmpjournallist table of the returned set and sorts it into a
        /// comma list.
        /// </summary>
        private static string Vouchers(DataSet toSet) => toSet == null ? "null" : string.Join(",", toSet.Tables["tmpjournallist"].Rows.Cast<DataRow>().Select(r => r["primarykeyno"]).OrderBy(v => v));

        /// <summary>
        /// Voucher 5's encoded entry line comes back decoded in tmpchildrecord, and voucher 6
        /// contributes no child line.
        /// </summary>
        [Fact]
        public void JournalcheckermakerListsVouchersAndDecryptedSuspenseLines()
        {
            SeedVouchers();
            var loLdcommon = Database.Login("412");
            DataSet loSet = Journalcheckermaker(loLdcommon);
            Assert.True(loSet != null, loLdcommon.gcErrormessage);
            // On success the record count is written to gcErrormessage.
            Assert.Equal("Records : 2", loLdcommon.gcErrormessage);
            Assert.Equal("5,6", Vouchers(loSet));
            DataRow loRow = loSet.Tables["tmpjournallist"].Select("primarykeyno = 5")[0];
            // code1 joins calcindicator A with calcindicatorsq 42 padded to five digits: A00042.
            Assert.Equal("A00042", loRow["code1"]);
            // payrecind 0 is shown as JOURNAL, and ledjvdesc C/Cheque gives narration Cheque.
            Assert.Equal("JOURNAL", loRow["payrecind"]);
            Assert.Equal("Cheque", loRow["narration"]);
            Assert.Equal(500m, Convert.ToDecimal(loRow["debitamt"]));
            Assert.Equal("Branch One", loRow["branchname"]);
            Assert.Equal("#", loRow["duedate1"]);
            Assert.Equal("10/04/2024", loRow["effectfromdate"]);
            DataRow loLine = loSet.Tables["tmpchildrecord"].Rows.Cast<DataRow>().Single();
            // The child line's primarykeyno is voucher number 5, not sequence 4101, which ties it
            // to its tmpjournallist row.
            Assert.Equal(5m, Convert.ToDecimal(loLine["primarykeyno"]));
            Assert.Equal("500", loLine["amt"]);
            Assert.Equal("9001", loLine["contrano"]);
        }

        [Fact]
        public void JournalcheckermakerListsEachVoucherOnceAndEachLineOnce()
        {
            // Voucher 5 gets a second entry line and two FINTRANS rows (contra 9999 and 1).
            SeedVouchers();
            // Two FINTRANS rows and a second encoded line for 4101 could multiply rows. The
            // assertions require voucher 5 to appear once and each line once.
            Database.Seed("INSERT INTO fintrans (fininsequenceno, contrano, transamount) VALUES (4101, 9999, 500), (4101, 1, 500);"
                + "INSERT INTO finjventryautodet VALUES (" + Q(Database.Encode("300")) + "," + Q(Database.Encode("9003")) + ",'D',4101);");
            var loLdcommon = Database.Login("412");
            DataSet loSet = Journalcheckermaker(loLdcommon);
            Assert.Equal("5,6", Vouchers(loSet));
            Assert.Equal("Records : 2", loLdcommon.gcErrormessage);
            // As strings, "300|9003" sorts before "500|9001".
            Assert.Equal(new[] { "300|9003", "500|9001" }, loSet.Tables["tmpchildrecord"].Rows.Cast<DataRow>().Select(r => r["amt"] + "|" + r["contrano"]).OrderBy(v => v));
        }

        [Fact]
        public void JournalcheckermakerFilters()
        {
            SeedVouchers();
            // Criteria strings, one of them glued to the voucher range (<=5AND).
            Assert.Equal("6", Vouchers(Journalcheckermaker(Database.Login("412"), "CHEQUE PROCESSED")));
            // With the voucher filter on, voucher 5 matches through advice 4171.
            Assert.Equal("5", Vouchers(Journalcheckermaker(Database.Login("412"), "ADVICE PAYT FRONTOFFICE PROCESSED", tnVoucherfilter: 1)));
            // '|'-separated lists bound by name.
            Assert.Equal("5,6", Vouchers(Journalcheckermaker(Database.Login("412"), tnParticularexchange: 0, tcExchangecode: "E4C1|'E4C2'")));
            Assert.Equal("6", Vouchers(Journalcheckermaker(Database.Login("412"), tnEntirebranch: 0, tcBranchcode: "B4C2")));
            // Product P1 belongs to voucher 5 and to the June voucher 7.
            Assert.Equal("5", Vouchers(Journalcheckermaker(Database.Login("412"), tnProductcode: 0, tcProductfilter: "P1")));
            // A B login: its sub-branches (no blank entry), then its dealers.
            var loLdcommon = Database.Login("412");
            loLdcommon.gcBranchid = "B4C";
            loLdcommon.gnSubho = 1;
            // This list has no trailing blank and covers both branches, so both vouchers stay.
            loLdcommon.gaSubbranchho = new[] { "B4C1", "B4C2" };
            Assert.Equal("5,6", Vouchers(Journalcheckermaker(loLdcommon)));
            loLdcommon = Database.Login("412");
            loLdcommon.gcBranchid = "B4C";
            loLdcommon.gnSubho = loLdcommon.gnDealerfilter = 1;
            loLdcommon.gaSubbranchho = new[] { "B4C1", "B4C2", "" };
            // Dealer D4C2 belongs to exchange E4C2, leaving voucher 6.
            loLdcommon.gaSubbranchcode = new[] { "D4C2", "" };
            Assert.Equal("6", Vouchers(Journalcheckermaker(loLdcommon)));
            // More than 75 sub-branches: the user's logmast branches.
            Database.Seed("DELETE FROM logmast WHERE firmnumber = 412; INSERT INTO logmast VALUES ('B4C1', 412, 101);");
            loLdcommon = Database.Login("412");
            loLdcommon.gcBranchid = "B4C";
            loLdcommon.gcUserid = "101";
            loLdcommon.gnSubho = 1;
            // Eighty codes plus a blank entry exceed 75.
            loLdcommon.gaSubbranchho = Enumerable.Range(0, 80).Select(n => "B4C" + n).Append("").ToArray();
            Assert.Equal("5", Vouchers(Journalcheckermaker(loLdcommon)));
            // Cancelled vouchers are those with a cancelling user.
            Database.Seed("UPDATE finjv SET canuserid = 9 WHERE fininsequenceno = 4102;");
            Assert.Equal("6", Vouchers(Journalcheckermaker(Database.Login("412"), "CANCELLLED LOGINS BY USERID IN CASTE")));
        }

        /// <summary>
        /// Each query reports a closed connection with its own message and returns null.
        /// </summary>
        [Fact]
        public void ClosedConnectionsReturnNullWithTheirMessage()
        {
            var loLdcommon = Database.Login("F4A");
            loLdcommon.gcConn.Close();
            Assert.Null(Journalvoucher(loLdcommon, 1));
            Assert.Equal("The database connection is not open.", loLdcommon.gcErrormessage);
            // An angle the job has no statement for fails in the database and returns null with the error.
            loLdcommon = Database.Login("F4A");
            // No statement exists for angle 7, so the database raises an error and its text comes
            // back prefixed "Message : ".
            Assert.Null(Journalvoucher(loLdcommon, 7));
            Assert.StartsWith("Message : ", loLdcommon.gcErrormessage);
            loLdcommon = Database.Login("F4B");
            loLdcommon.gcConn.Close();
            Assert.Null(Cashbankcheckermaker(loLdcommon));
            Assert.Equal("Connection Lost.", loLdcommon.gcErrormessage);
            loLdcommon = Database.Login("412");
            loLdcommon.gcConn.Close();
            Assert.Null(Journalcheckermaker(loLdcommon));
            Assert.Equal("Unable to Connect Server...Please contact Network Administrator...", loLdcommon.gcErrormessage);
            // A failure inside a helper (a null product list) returns null with the first line number of the trace.
            loLdcommon = Database.Login("412");
            // With the product filter on, a null product list throws inside a helper. The message
            // carries the error, the method name and a three-digit line number.
            Assert.Null(Journalcheckermaker(loLdcommon, tnProductcode: 0, tcProductfilter: null));
            Assert.Matches(@"^Error : .*\r?\nFuncion Name : getJournalcheckermaker Line Number : [1-9][0-9]{2}$", loLdcommon.gcErrormessage);
        }
    }
}
