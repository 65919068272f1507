/*
 * Checks getcashbankdetails against rows seeded into the database behind Database. Each test
 * reseeds, logs in as a firm and may set branch-scope fields on the login context. It then runs
 * the job through Run for one fixed period and an angle, and checks the CASHBANK table, the
 * opening balance in the first table and gcErrormessage. Seed builds one firm's bank book across
 * two branches, with encoded and plain parties. SeedAccounts adds a firm with two bank accounts
 * and a firm with a cash account. The failure cases expect null and a message, not an exception.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>getcashbankdetails (cashjournal.getcashbankdetails.cs): the cash/bank book.</summary>
    public class CashbankdetailsTests
    {
        /// <summary>
        /// Fixes the period to 2024-04-01..2025-03-31 and every argument except the ones named
        /// here, so tests differ only in account, angle, exchange, branch and region. The defaults
        /// (1 and empty strings) give the unfiltered book that the first tests check.
        /// </summary>
        private static DataSet Run(Ldcommon.ldclasslibrary loLdcommon, string tcCashbankcode, int tnAngle, int tnParticularexchange = 1, string tcExchangecode = "",
            int tnEntirebranch = 1, string tcBranchcode = "", int tnEntireregion = 1, string tcRegionfilter = "") =>
            new cashjournal().getcashbankdetails(tcCashbankcode, new DateTime(2024, 4, 1), new DateTime(2025, 3, 31), 0, tnAngle, 1,
                "ORACLE", "", "", "", 0, "", "", tnParticularexchange, tcExchangecode, tnEntirebranch, tcBranchcode, -1, 1, "", tnEntireregion, tcRegionfilter,
                loLdcommon, 1, "", "");

        /// <summary>
        /// Encodes a value as the job finds flagged columns stored, then doubles its single quotes
        /// so the result can sit inside a quoted literal of the seed SQL.
        /// </summary>
        private static string Enc(string tcValue) => Database.Encode(tcValue).Replace("'", "''");

        // Bank book CB01 of firm F3A for 2024 (and a 2023 control row): branches H0371 (exchange X3N, area A3N) and H0372 (X3B, A3B);
        // P001 is an account of both branches, P002 is encoded, P003 has no ENCODED flag. Opening (2024 rows before April): 1000 - 250.25.
        private static void Seed()
        {
            // The seed first deletes its firm, branch, exchange and zone rows, so reruns and test
            // order see the same data. The book must leave out OB900 (finyear 2023), V0006
            // (isdeleted 1) and V0007 (dated after the period).
            Database.Seed(@"DELETE FROM acntrans WHERE firmnumber = 'F3A'; DELETE FROM acntcontrol WHERE firmnumber = 'F3A';
                DELETE FROM acnt WHERE firmnumber = 'F3A'; DELETE FROM insthead WHERE firmnumber = 'F3A';
                DELETE FROM excbranch WHERE branchcode IN ('71','72'); DELETE FROM exchange WHERE exchangecode IN ('X3N','X3B');
                DELETE FROM zonemaster WHERE zncode IN ('Z3N','Z3B');
                INSERT INTO excbranch VALUES ('71','X3N'),('72','X3B');
                INSERT INTO exchange VALUES ('X3N','Z3N'),('X3B','Z3B');
                INSERT INTO zonemaster VALUES ('Z3N','A3N'),('Z3B','A3B');
                INSERT INTO acntcontrol VALUES ('F3A',2024,'BANKSG','CB01'),('F3A',2023,'BANKSG','CB01');
                INSERT INTO insthead VALUES ('F3A','IH1','Cheque');
                INSERT INTO acnt VALUES ('F3A','P001','H0371','Alpha Traders',0,'R','CHQ1','T1','IH1',1),
                 ('F3A','P001','H0372','Alpha Traders',0,'R','CHQ1','T1','IH1',1),
                 ('F3A','" + Enc("P002") + "','H0371','" + Enc("Secret Party") + @"',1,'P','CHQ2','T1','IH1',1),
                 ('F3A','P003','H0372','Gamma Ltd',NULL,'P','CHQ3','T1','IH1',1);
                INSERT INTO acntrans (firmnumber,branchid,subbranchid,trandate,slno,vouchernumber,credit,debit,particulars,trantype,productcode,isdeleted,cashaccode,finyear) VALUES
                 ('F3A','H0371','S1','2023-06-01',1,'OB900',5000,0,'P001','OB',1,0,'CB01',2023),
                 ('F3A','H0371','S1','2024-03-31',1,'OB001',1000,0,'P001','OB',1,0,'CB01',2024),
                 ('F3A','H0372','S2','2024-03-30',1,'OB002',0,250.25,'P003','OB',1,0,'CB01',2024),
                 ('F3A','H0371','S1','2024-04-10',1,'V0001',500.50,0,'P001','RC',1,0,'CB01',2024),
                 ('F3A','H0372','S2','2024-05-15',1,'V0002',0,200,'P001','PY',1,0,'CB01',2024),
                 ('F3A','H0371','S1','2024-06-01',1,'" + Enc("V0003") + "',300,0,'" + Enc("P002") + @"','RC',1,0,'CB01',2024),
                 ('F3A','H0371','S1','2024-07-01',2,'" + Enc("V0004") + "',0,75.25,'" + Enc("P002") + @"','PY',1,0,'CB01',2024),
                 ('F3A','H0372','S2','2024-08-01',1,'V0005',0,120,'P003','PY',1,0,'CB01',2024),
                 ('F3A','H0371','S1','2024-09-01',1,'V0006',999,0,'P001','RC',1,1,'CB01',2024),
                 ('F3A','H0371','S1','2025-04-05',1,'V0007',40,0,'P001','RC',1,0,'CB01',2025);");
        }

        /// <summary>
        /// Convert.ToDecimal lets a numeric column be compared with a decimal literal, whatever CLR
        /// type the provider gives it.
        /// </summary>
        private static decimal Dec(DataRow toRow, string tcColumn) => Convert.ToDecimal(toRow[tcColumn]);

        [Fact]
        public void PartywiseBookDecryptsAndRunsFromTheOpeningBalance()
        {
            Seed();
            var loLdcommon = Database.Login("F3A");
            DataSet loResult = Run(loLdcommon, "CB01", 2);
            Assert.True(loResult != null, loLdcommon.gcErrormessage);
            Assert.Equal(749.75m, Dec(loResult.Tables[0].Rows[0], "LNBALANCE"));
            DataTable loBook = loResult.Tables["CASHBANK"];
            // Angle 2 groups rows by party: P001's two entries first, then P003's one, then P002's
            // two, each group in date order.
            Assert.Equal(new[] { "V0001", "V0002", "V0005", "V0003", "V0004" }, loBook.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));
            // P002 and Secret Party were stored encoded, so these checks show that the job decodes
            // PARTICULARS and the account name.
            Assert.Equal("P002", loBook.Rows[3]["PARTICULARS"]);
            Assert.Equal("Secret Party", loBook.Rows[4]["ACNAME1"]);
            Assert.Equal("Gamma Ltd", loBook.Rows[2]["ACNAME1"]);
            // last row of each party: its balance (500.50 - 200, -120, 300 - 75.25) and the running balance from the opening one
            Assert.Equal(300.5m, Dec(loBook.Rows[1], "DEBITBAL"));
            Assert.Equal(120m, Dec(loBook.Rows[2], "CREDITBAL"));
            Assert.Equal(224.75m, Dec(loBook.Rows[4], "DEBITBAL"));
            // Trace of the running balance: 749.75 + 300.50 = 1050.25, then − 120 = 930.25, then +
            // 224.75 = 1155.
            Assert.Equal(new[] { 1050.25m, 930.25m, 1155m }, new[] { 1, 2, 4 }.Select(i => Dec(loBook.Rows[i], "RBALANCE")));
            // The status message carries the number of book rows.
            Assert.Equal("Records Count - 5", loLdcommon.gcErrormessage);
        }

        [Fact]
        public void BankAngleKeepsEachEntryOnceAndCashAngleDropsBankCodes()
        {
            Seed();
            var loLdcommon = Database.Login("F3A");
            // P001 has an acnt row on both branches, yet V0001 and V0002 each appear only once at
            // angle 4.
            DataTable loBank = Run(loLdcommon, "CB01", 4).Tables["CASHBANK"];
            Assert.Equal(new[] { "V0001", "V0002", "V0003", "V0004", "V0005" }, loBank.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));
            // 800.50 is the credit column of V0001 (500.50) and V0003 (300) in acntrans: the
            // seed's credits show up as the book's DEBIT.
            Assert.Equal(800.50m, loBank.Rows.Cast<DataRow>().Sum(r => Dec(r, "DEBIT")));
            Assert.Equal("Secret Party", loBank.Rows[2]["ACNAME"]);

            loLdcommon = Database.Login("F3A");
            // Angle 5 on the bank account CB01 still returns a CASHBANK table, empty, with a count
            // of 0 rather than null.
            Assert.Empty(Run(loLdcommon, "CB01", 5).Tables["CASHBANK"].Rows);
            Assert.Equal("Records Count - 0", loLdcommon.gcErrormessage);
        }

        // Firm F3M has two bank accounts, CB01 (W301, W302) and CB02 (W401); firm F3C has cash account 01CASH with a plain entry
        // K501 and an entry K502 of the encoded party P200. Both on branch H0371 of Seed.
        private static void SeedAccounts()
        {
            Seed();
            Database.Seed(@"DELETE FROM acntrans WHERE firmnumber IN ('F3M','F3C'); DELETE FROM acntcontrol WHERE firmnumber IN ('F3M','F3C');
                DELETE FROM acnt WHERE firmnumber IN ('F3M','F3C');
                INSERT INTO acntcontrol VALUES ('F3M',2024,'BANKSG','CB01'),('F3M',2024,'BANKSG','CB02'),('F3C',2024,'CASHSG','01CASH');
                INSERT INTO acnt VALUES ('F3M','P001','H0371','Alpha',0,'R','CHQ1','T1','IH1',1),('F3C','P100','H0371','Plain',0,'R','CHQ1','T1','IH1',1),
                 ('F3C','" + Enc("P200") + "','H0371','" + Enc("Secret Beta") + @"',1,'P','CHQ2','T1','IH1',1);
                INSERT INTO acntrans (firmnumber,branchid,subbranchid,trandate,slno,vouchernumber,credit,debit,particulars,trantype,productcode,isdeleted,cashaccode,finyear) VALUES
                 ('F3M','H0371','S1','2024-04-10',1,'W301',500,0,'P001','RC',1,0,'CB01',2024),
                 ('F3M','H0371','S1','2024-04-15',1,'W401',250,0,'P001','RC',1,0,'CB02',2024),
                 ('F3M','H0371','S1','2024-05-01',1,'W302',0,30,'P001','PY',1,0,'CB01',2024),
                 ('F3C','H0371','S1','2024-04-11',1,'K501',150.75,0,'P100','RC',1,0,'01CASH',2024),
                 ('F3C','H0371','S1','2024-04-12',1,'" + Enc("K502") + "',0,75.25,'" + Enc("P200") + @"','PY',1,0,'01CASH',2024);");
        }

        [Fact]
        public void BookOfOneAccountLeavesOutTheFirmsOtherAccounts()
        {
            SeedAccounts();
            DataTable loBank = Run(Database.Login("F3M"), "CB01", 4).Tables["CASHBANK"];
            // W401 belongs to CB02 of the same firm and period, and it stays out.
            Assert.Equal(new[] { "W301", "W302" }, loBank.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));
            DataTable loBook = Run(Database.Login("F3M"), "CB01", 2).Tables["CASHBANK"];
            // 470 = 500 − 30. F3M has no rows before April, so the running balance starts from
            // zero.
            Assert.Equal(470m, Dec(loBook.Rows[loBook.Rows.Count - 1], "RBALANCE"));
        }

        [Fact]
        public void FirmWideAnglesListEachEntryOnceWithItsOwnAccount()
        {
            SeedAccounts();
            // Angles 8 and 10 also take W401 of CB02 although CB01 is requested. The rows are
            // sorted first because their order is not what is checked.
            foreach (int lnAngle in new[] { 8, 10 })
            {
                DataTable loBook = Run(Database.Login("F3M"), "CB01", lnAngle).Tables["CASHBANK"];
                Assert.Equal(new[] { "W301/CB01", "W302/CB01", "W401/CB02" },
                    loBook.Rows.Cast<DataRow>().Select(r => r["VOUCHERNUMBER"] + "/" + r["CASHACCODE"]).OrderBy(v => v));
            }
        }

        [Fact]
        public void CashBookKeepsTheEncodedPartysEntryByTheControlCode()
        {
            SeedAccounts();
            DataTable loCash = Run(Database.Login("F3C"), "01CASH", 5).Tables["CASHBANK"];
            // Angle 5 on the cash account keeps both entries, including K502 with its encoded
            // voucher and party, while angle 4 gives none for it.
            Assert.Equal(new[] { "K501", "K502" }, loCash.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]).OrderBy(v => v));
            Assert.Equal("01CASH", loCash.Rows[0]["CASHACCODE"]);
            // The credit of K501 (150.75) shows as DEBIT and the debit of K502 (75.25) as CREDIT,
            // the same swap as in the bank book.
            Assert.Equal(new[] { 150.75m, 75.25m }, new[] { "DEBIT", "CREDIT" }.Select(c => loCash.Rows.Cast<DataRow>().Sum(r => Dec(r, c))));
            Assert.Empty(Run(Database.Login("F3C"), "01CASH", 4).Tables["CASHBANK"].Rows);
        }

        [Fact]
        public void FamilyFilterKeepsTheEntriesOfTheFamilysBranches()
        {
            Seed();
            // Maps H0371 to FAM1 and H0372 to FAM2 through the branch table's dealercode.
            Database.Seed("DELETE FROM branch WHERE branchcode IN ('H0371','H0372'); INSERT INTO branch (branchcode, dealercode) VALUES ('H0371','FAM1'),('H0372','FAM2');");
            var loLdcommon = Database.Login("F3A");
            loLdcommon.gcBranchid = "H03";
            loLdcommon.gnSubho = 1;
            // Both arrays end with the blank entry that the login context expects after the used
            // ones.
            loLdcommon.gaSubbranchho = new[] { "H0371", "H0372", "" };
            loLdcommon.gnFamilyfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "FAM1", "" };
            DataTable loBook = Run(loLdcommon, "CB01", 2).Tables["CASHBANK"];
            // The FAM1 family keeps only H0371's entries, so V0002 and V0005 of H0372 drop out.
            Assert.Equal(new[] { "V0001", "V0003", "V0004" }, loBook.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]).OrderBy(v => v));
        }

        [Fact]
        public void ExchangeRegionAndBranchFiltersKeepTheirEntries()
        {
            Seed();
            // exchange alone (angle 8), and only the book's period
            var loLdcommon = Database.Login("F3A");
            // In excbranch, X3N is the exchange of code '71'. The expected vouchers are H0371's
            // entries inside the period; V0007 (2025-04-05) is left out.
            DataTable loBook = Run(loLdcommon, "CB01", 8, 0, "X3N").Tables["CASHBANK"];
            Assert.Equal(new[] { "V0001", "V0003", "V0004" }, loBook.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));
            // exchange alone, party-wise book (angle 2)
            loBook = Run(Database.Login("F3A"), "CB01", 2, 0, "X3N").Tables["CASHBANK"];
            Assert.Equal(new[] { "V0001", "V0003", "V0004" }, loBook.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]).OrderBy(v => v));
            // region A3B and both branches: H0372 only
            loLdcommon = Database.Login("F3A");
            // Region A3B reaches H0372 through excbranch '72' → X3B → zone Z3B → area A3B. The
            // branch list is one string with [COMMASEP] between codes, and the region narrows it
            // to V0002 and V0005.
            loBook = Run(loLdcommon, "CB01", 9, 1, "", 0, "H0371[COMMASEP]H0372", 0, "A3B").Tables["CASHBANK"];
            Assert.Equal(new[] { "V0002", "V0005" }, loBook.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));
        }

        [Fact]
        public void SubbranchLoginTakesTheOpeningBalanceOfEveryListedBranch()
        {
            Seed();
            var loLdcommon = Database.Login("F3A");
            loLdcommon.gcBranchid = "H03";
            loLdcommon.gcBranchcode = "H0372";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "H0371", "H0372", "" };
            DataSet loResult = Run(loLdcommon, "CB01", 3);
            // The login branch is H0372, yet 749.75 includes OB001 of H0371, so the opening sums
            // every branch in gaSubbranchho.
            Assert.Equal(749.75m, Dec(loResult.Tables[0].Rows[0], "LNBALANCE"));
            Assert.Equal(5, loResult.Tables["CASHBANK"].Rows.Count);
            // DOUMENTSATUS (as named) ends with the decoded voucher, party code and account name
            // of V0003.
            Assert.EndsWith(" V0003 P002 Secret Party ", loResult.Tables["CASHBANK"].Rows[3]["DOUMENTSATUS"].ToString());
        }

        [Fact]
        public void FailingStatementReturnsNullWithTheErrorAndItsLine()
        {
            Seed();
            // the dealer filter names an alias (BRID) that no statement of the job joins
            var loLdcommon = Database.Login("F3A");
            loLdcommon.gcBranchid = "H03";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "H0371", "" };
            loLdcommon.gnDealerfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "FAM1", "" };
            // The job returns null instead of throwing.
            Assert.Null(Run(loLdcommon, "CB01", 2));
            // PostgreSQL folds the unquoted BRID to lower case and quotes it in its error. The
            // job's message adds its method name and a three-digit line after that text.
            Assert.Matches(@"(?s)^Error : .*""brid"".*Class and Method : getcashbankdetails, Error Line No :\d{3}$", loLdcommon.gcErrormessage);
            // After the failing statement the login context no longer holds a connection.
            Assert.Null(loLdcommon.gcConn);
        }

        [Fact]
        public void ClosedConnectionReturnsNullWithItsMessage()
        {
            var loLdcommon = Database.Login("T0");
            loLdcommon.gcConn.Close();
            Assert.Null(Run(loLdcommon, "CB01", 4));
            // A closed connection gives null and this fixed message.
            Assert.Equal("Database Connection Failed.", loLdcommon.gcErrormessage);
        }
    }
}
