using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>getChqBounce_Ralletix (cashjournal.getChqBounce_Ralletix.cs), getInvoicenumber (cashjournal.getInvoicenumber.cs), AsmVarmargin (cashjournal.AsmVarmargin.cs), Clientgstcharges (cashjournal.Clientgstcharges.cs).</summary>
    public class ChqbounceInvoiceGstchargesTests
    {
        // Two disbursement vouchers in January 2024: C1 (encoded, sub-branch SB1, family FM1, dealer B1, named Ravi Kumar in encoded parts) and
        // C2 (plain, sub-branch SB2, family FM2, dealer B2 with team leader T1); V3 is a MIG voucher, V4 is in February.
        private static void SeedLoans()
        {
            // The encoded client id has its single quotes doubled so that it stays one SQL string
            // literal inside the interpolated seed below.
            string lcC1 = Database.Encode("EXT-001").Replace("'", "''"), lcB1 = Database.Encode("B1"), lcRavi = Database.Encode("Ravi"), lcKumar = Database.Encode("Kumar");
            // Each seed first deletes the firm's rows, so it can run again on the same database.
            // C1 has pg = 1 and encoded values, and C2 has pg = 0 and plain ones. V2 falls on 31
            // January, MIG3 is dated in January, and V4 falls in February.
            Database.Seed($@"
DELETE FROM loantransactions WHERE firmnumber = 'F8A'; DELETE FROM loanmanagement WHERE firmnumber = 'F8A';
DELETE FROM ldclientregister WHERE firmnumber = 'F8A'; DELETE FROM aadhaaracknowledge WHERE firmnumber = 'F8A';
DELETE FROM brokerreg WHERE firmnumber = 'F8A'; DELETE FROM teamleadersreg WHERE firmnumber = 'F8A';
INSERT INTO ldclientregister (firmnumber, clientid, clientidext, pg, clientname, panno, dateofbirth, adr1, adr2, paidsubbranch, subbranchcode, mainfamilycode) VALUES
 ('F8A', 'C1', '{lcC1}', 1, 'Client One', 'PAN1', '1980-05-01', '1 Main St', 'Chennai', 'SB1', 'SB1', 'FM1'),
 ('F8A', 'C2', 'EXT-002', 0, 'Client Two', 'PAN2', '1990-06-02', '2 Hill Rd', NULL, 'SB2', 'SB2', 'FM2');
INSERT INTO aadhaaracknowledge VALUES ('F8A', 'C1', 'AAD1'), ('F8A', 'C2', 'AAD2');
INSERT INTO brokerreg (firmnumber, code, firstname, lastname, adr1, adr2, adr3, adr4, landmark, area, teamlcode) VALUES
 ('F8A', '{lcB1}', '{lcRavi}', '{lcKumar}', 'a', 'b', 'c', 'd', 'e', 'f', NULL), ('F8A', 'B2', 'Ravi', 'Kumar', 'a', 'b', 'c', 'd', 'e', 'f', 'T1');
INSERT INTO teamleadersreg VALUES ('F8A', 'T1', 'Anil', 'Rao');
INSERT INTO loanmanagement VALUES ('F8A', 'L1', 'R0', 'C1', 100000, '2024-01-05', '0', '{lcB1}', '{lcB1}', 'O'),
 ('F8A', 'L2', 'R1', 'C2', 50000, '2024-01-06', '2', 'B2', 'B2', 'O');
INSERT INTO loantransactions VALUES ('F8A', 'L1', 'V1', '2024', '30', '01', '1', '0', '2024-01-10'),
 ('F8A', 'L2', 'V2', '2024', '30', '01', '1', '1', '2024-01-31'), ('F8A', 'L2', 'MIG3', '2024', '30', '01', '1', '0', '2024-01-12'),
 ('F8A', 'L2', 'V4', '2024', '30', '01', '1', '0', '2024-02-01');");
        }

        /// <summary>
        /// The range runs from 1 to 31 January 2024, and V2 on the 31st is expected back, so the
        /// end date counts as inside the range.
        /// </summary>
        private static DataTable Loans(Ldcommon.ldclasslibrary loLdcommon) =>
            new cashjournal().getChqBounce_Ralletix(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), loLdcommon);

        [Fact]
        public void ChqbounceListsTheMonthsDisbursementsDecodingFlaggedRows()
        {
            SeedLoans();
            DataTable loTable = Loans(Database.Login("F8A"));
            // MIG3 is dated 12 January but is not expected, and V4 falls in February. The sort
            // keeps the check independent of row order.
            Assert.Equal(new[] { "V1", "V2" }, loTable.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]).OrderBy(v => v));
            DataRow loC1 = loTable.Select("VOUCHERNUMBER = 'V1'")[0], loC2 = loTable.Select("VOUCHERNUMBER = 'V2'")[0];
            Assert.Equal("EXT-001", loC1["CLIENTIDEXT"]);
            Assert.Equal("B1", loC1["DEALERCODE"]);
            // The two address parts come back joined by one space.
            Assert.Equal("1 Main St Chennai", loC1["ADDRESS"]);
            Assert.Equal("EXT-002", loC2["CLIENTIDEXT"]);
            Assert.Equal("Ravi Kumar", loC2["DEALERNAME"]);
            Assert.Equal("Anil Rao", loC2["TEAMLEADERNAME"]);
            // LOANAMOUNT comes back as padded text with two decimals, hence the Trim: 50000 reads
            // "50000.00".
            Assert.Equal("50000.00", ((string)loC2["LOANAMOUNT"]).Trim());
            // Dates are day first: 2024-01-06 becomes "06/01/2024".
            Assert.Equal("06/01/2024", loC2["LOANDATE"]);
            // LOANNO joins the loan number with the second loanmanagement column: "L2" and "R1"
            // give "L2R1".
            Assert.Equal("L2R1", loC2["LOANNO"]);
            Assert.Equal("AAD2", loC2["AADHARNO"]);
        }

        [Fact]
        public void ChqbounceDecodesAFlaggedDealerNameJoinedFromEncodedParts()
        {
            SeedLoans();
            // B1's first and last names are stored encoded. The expected name is both parts
            // decoded and joined by a space.
            Assert.Equal("Ravi Kumar", Loans(Database.Login("F8A")).Select("VOUCHERNUMBER = 'V1'")[0]["DEALERNAME"]);
        }

        [Fact]
        public void ChqbounceKeepsToTheLoginsBranchesAndFamilies()
        {
            SeedLoans();
            var loLdcommon = Database.Login("F8A");
            // A sub head office whose list names SB1 and SB2, closed by a blank entry, sees both
            // vouchers.
            loLdcommon.gcBranchid = "S1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "SB1", "SB2", "" };
            Assert.Equal(2, Loans(loLdcommon).Rows.Count);

            loLdcommon = Database.Login("F8A");
            loLdcommon.gcBranchid = "S1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "SB1", "SB2", "" };
            // The family filter then keeps only the client of family FM1, because FM3 matches
            // nothing.
            loLdcommon.gnFamilyfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "FM1", "FM3", "" };
            Assert.Equal(new[] { "V1" }, Loans(loLdcommon).Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));

            loLdcommon = Database.Login("F8A");
            loLdcommon.gcBranchid = "S1";
            // With a branch code and no sub head office list, only the client paid at SB2 is kept.
            loLdcommon.gcBranchcode = "SB2";
            Assert.Equal(new[] { "V2" }, Loans(loLdcommon).Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));
        }

        [Fact]
        public void ChqbounceFailureReturnsNullWithTheLineOfTheFault()
        {
            SeedLoans();
            // A NULL pg on one client makes the job fail partway, and it must return null rather
            // than throw.
            Database.Seed("UPDATE ldclientregister SET pg = NULL WHERE firmnumber = 'F8A' AND clientid = 'C2'");
            var loLdcommon = Database.Login("F8A");
            Assert.Null(Loans(loLdcommon));
            Assert.StartsWith(modLoandsmart.gcERRORWHILEFILL, loLdcommon.gcErrormessage);
            // The message ends with the line of the fault as three digits, from 100 to 999.
            Assert.Matches(@"getChqBounce_Ralletix at line number: [1-9][0-9]{2}$", loLdcommon.gcErrormessage);
            // The connection is dropped after a failure, so the next call needs a fresh login.
            Assert.Null(loLdcommon.gcConn);
            loLdcommon = Database.Login("F8A");
            // A connection closed before the call gives the generic message instead of the fill
            // error.
            loLdcommon.gcConn.Close();
            Assert.Null(Loans(loLdcommon));
            Assert.Equal(modLoandsmart.gcUNABLETOPROCESSYOURREQUEST, loLdcommon.gcErrormessage);
        }

        // INV001 (branch B1, zone Z1, region R1, dealer D1, TN) and INV002 (branch B2, zone Z2, region R2, dealer D2, KA) in January 2024;
        // INV003 belongs to year 2023. INV001 has ledger credits 10 + 5 (and one debit row < 0 left out).
        private static void SeedInvoices()
        {
            // INV003's invoice date also falls in January, but its financial year is 2023. Party
            // One is stored with spaces at both ends. In view_branch_summary only B2 is marked 'L'
            // for U1.
            Database.Seed(@"
DELETE FROM nbfc_fixedasset_invoice WHERE firmnumber = 'F8B'; DELETE FROM nbfc_fixedasset_ledger WHERE firmnumber = 'F8B';
DELETE FROM nbfc_master_party WHERE partycode LIKE 'F8B%'; DELETE FROM view_branch_summary WHERE firmnumber = 'F8B';
INSERT INTO nbfc_fixedasset_invoice (firmnumber, financialyear, invoice, invoicedate, deliverydate, branchcode, zone, region, servicestate,
  partycode, customercode, schemecode, dealercode, invoiceamount, debitnoteamount, to_date_principal, to_date_interest) VALUES
 ('F8B', 2024, 'INV001', '2024-01-10', '2024-01-12', 'B1', 'Z1', 'R1', 'TN', 'F8BP1', 'CU1', 'S1', 'D1', 1000, 100, 200, 50),
 ('F8B', 2024, 'INV002', '2024-01-20', '2024-01-21', 'B2', 'Z2', 'R2', 'KA', 'F8BP2', 'CU2', 'S2', 'D2', 500, 0, 0, 0),
 ('F8B', 2023, 'INV003', '2024-01-20', '2024-01-21', 'B1', 'Z1', 'R1', 'TN', 'F8BP1', 'CU1', 'S1', 'D1', 700, 0, 0, 0);
INSERT INTO nbfc_fixedasset_ledger VALUES ('F8B', 'B1', 'INV001', 'TN', 0, 10, 0), ('F8B', 'B1', 'INV001', 'TN', 5, 0, 5),
 ('F8B', 'B1', 'INV001', 'TN', -1, 99, 0);
INSERT INTO nbfc_master_party VALUES ('F8BP1', '  Party One '), ('F8BP2', 'Party Two');
INSERT INTO view_branch_summary VALUES ('F8B', 'U1', 'B2', 'L'), ('F8B', 'U1', 'B1', 'X');");
        }

        /// <summary>
        /// The region flag is 1, meaning every region, whenever no region filter is given, and 0
        /// otherwise. Filters are quoted SQL lists such as "'B1','B3'".
        /// </summary>
        private static DataTable Invoices(Ldcommon.ldclasslibrary loLdcommon, out DataTable loDigital, int tnParticularbranch = 0, string tcBranchfilter = "",
            int tnEntireZone = 1, string tcZonefilter = "", long tnFrom = 0, long tnTo = 0, string tcFilepath = "/tmp", string tcRegionfilter = "", string tcServicestate = "") =>
            new cashjournal().getInvoicenumber(0, "", "", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), tnFrom, tnTo, tnParticularbranch, tcBranchfilter,
                1, tnEntireZone, tcZonefilter, tcRegionfilter == "" ? 1 : 0, tcRegionfilter, loLdcommon, tcServicestate, out loDigital, "", tcFilepath, false);

        // This job's unrestricted branch id is "H0".
        private static Ldcommon.ldclasslibrary Headoffice()
        {
            var loLdcommon = Database.Login("F8B");
            loLdcommon.gcBranchid = "H0";
            return loLdcommon;
        }

        private static string[] Numbers(DataTable loTable) => loTable.Rows.Cast<DataRow>().Select(r => (string)r["INVOICE"]).ToArray();

        [Fact]
        public void InvoicesCarryPartyBalanceAndADigitalStatementRow()
        {
            SeedInvoices();
            // A fresh temp folder holds the PDF named INVOICE_<branch>_<invoice>.pdf for INV001
            // only, so one digital row finds its file and the other does not.
            string lcFolder = Directory.CreateTempSubdirectory("f8b").FullName;
            File.WriteAllText(Path.Combine(lcFolder, "INVOICE_B1_INV001.pdf"), "pdf");
            DataTable loTable = Invoices(Headoffice(), out DataTable loDigital, tcFilepath: lcFolder);
            Assert.Equal(new[] { "INV001", "INV002" }, Numbers(loTable));
            // The name is stored as "  Party One " and comes back trimmed.
            Assert.Equal("Party One", loTable.Rows[0]["PARTYNAME"]);
            Assert.Equal(835m, loTable.Rows[0]["BALANCEAMOUNT"]);
            // INV002 has no debit note, no principal or interest to date and no ledger rows, so
            // its balance is the full invoice amount of 500.
            Assert.Equal(500m, loTable.Rows[1]["BALANCEAMOUNT"]);
            Assert.Equal(2, loDigital.Rows.Count);
            DataRow loRow = loDigital.Rows[0];
            // The statement row's AMOUNT equals the invoice balance of 835, and FINANCIALYEAR
            // comes back as a decimal.
            Assert.Equal(("F8B", 2024m, "B1", "STATEMENT", "CU1", "Party One", 835m), ((string)loRow["FIRMNUMBER"], (decimal)loRow["FINANCIALYEAR"],
                (string)loRow["BRANCHCODE"], (string)loRow["DOCUMENTTYPE"], (string)loRow["CUSTOMERID"], (string)loRow["CUSTOMERNAME"], (decimal)loRow["AMOUNT"]));
            Assert.Equal(Path.Combine(lcFolder, "INVOICE_B1_INV001.pdf"), loRow["FILEPATH"]);
            Assert.Equal("AVAILABLE", loRow["FILESTATUS"]);
            Assert.Equal("NOT AVAILABLE", loDigital.Rows[1]["FILESTATUS"]);
        }

        [Fact]
        public void InvoicesKeepToTheBranchZoneAndNumberFilters()
        {
            SeedInvoices();
            Assert.Equal(new[] { "INV001" }, Numbers(Invoices(Headoffice(), out _, 1, "'B1','B3'")));
            Assert.Equal(new[] { "INV001" }, Numbers(Invoices(Headoffice(), out _, tnEntireZone: 0, tcZonefilter: "'Z1','Z3'")));
            Assert.Equal(new[] { "INV002" }, Numbers(Invoices(Headoffice(), out _, tcRegionfilter: "'R2','R8'")));
            // Both bounds of the number range count: from 2 to 2 returns INV002.
            Assert.Equal(new[] { "INV002" }, Numbers(Invoices(Headoffice(), out _, tnFrom: 2, tnTo: 2)));

            var loLdcommon = Database.Login("F8B");
            // H1 is not the unrestricted head office, so its sub-branch list applies and then the
            // dealer filter. B1 and B2 pass, but only dealer D1 matches.
            loLdcommon.gcBranchid = "H1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "B1", "B2", "" };
            loLdcommon.gnDealerfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "D1", "D9", "" };
            Assert.Equal(new[] { "INV001" }, Numbers(Invoices(loLdcommon, out _)));

            loLdcommon = Database.Login("F8B");
            loLdcommon.gcBranchid = "H1";
            loLdcommon.gnSubho = 1;
            // The 80 names include B1 and B2, yet only INV002 is expected. For a list this long,
            // the result matches the view_branch_summary row marked 'L' for B2 rather than the
            // names.
            loLdcommon.gaSubbranchho = Enumerable.Range(0, 80).Select(i => "B" + i).ToArray();
            Assert.Equal(new[] { "INV002" }, Numbers(Invoices(loLdcommon, out _)));
        }

        [Fact]
        public void InvoicesOfAServiceStateAreThatStatesOnly()
        {
            SeedInvoices();
            // All of INV001's ledger rows are in TN, so filtering by that state leaves its balance
            // at 835.
            DataTable loTable = Invoices(Headoffice(), out _, tcServicestate: "TN");
            Assert.Equal(new[] { "INV001" }, Numbers(loTable));
            Assert.Equal(835m, loTable.Rows[0]["BALANCEAMOUNT"]);
        }

        [Fact]
        public void AsmVarmarginEarlyExitReturnsNullWithoutAThrow()
        {
            // No setup row for the firm: the job stops after getsetupparameters.
            var loLdcommon = Database.Login("F8X");
            // The arguments are taken by position. With no setup row the job must return null
            // instead of throwing.
            Assert.Null(new cashjournal().AsmVarmargin(DateTime.Today, DateTime.Today, 10, loLdcommon, 1, Database.NewFolder(), "JV", "ASM", "NSE",
                "n1", "n2", "n3", "n4", "OFFACC", out _, "ORACLE", "BK", 1, "N"));
            // The message starts with "01" and the connection is dropped.
            Assert.StartsWith("01", loLdcommon.gcErrormessage);
            Assert.Null(loLdcommon.gcConn);
        }

        // Account A1 of firm F8C (GSTIN on capmst, firm's service state F8CTN): charges GI1 (branch F8CB1, GST), GI2 (F8CB2, IGST),
        // GI5 (F8CTN, GST); GI3 has no charge, GI4 is another account's.
        private static void SeedGstcharges()
        {
            // GI3 has zero GST and zero IGST. All rows share service state F8CTN, which is also
            // the firm's branch in cbomst.
            Database.Seed(@"
DELETE FROM cllgstcharges WHERE clgfno = 'F8C'; DELETE FROM cllmst WHERE cllfno = 'F8C'; DELETE FROM capmst WHERE capfno = 'F8C';
DELETE FROM cvtfamily WHERE cvffno = 'F8C'; DELETE FROM cbomst WHERE cbofno = 'F8C'; DELETE FROM cbrmst WHERE cbrcode LIKE 'F8C%';
DELETE FROM gstcodemaster WHERE firmnumber = 'F8C'; DELETE FROM useraccess WHERE firmnumber = 'F8C';
INSERT INTO cllmst VALUES ('F8C', 'A1', 'T1', NULL), ('F8C', 'A2', 'T1', NULL);
INSERT INTO capmst VALUES ('F8C', 'A1', 'T1', '33ABC', NULL, NULL, 'Acme Ltd', 'CL1');
INSERT INTO cvtfamily VALUES ('F8C', 'CL1', 'Acme Family');
INSERT INTO cbomst VALUES ('F8C', 'F8CTN');
INSERT INTO cbrmst VALUES ('F8CB1', 'Branch One'), ('F8CB2', 'Branch Two'), ('F8CTN', 'Tamil Nadu');
INSERT INTO gstcodemaster VALUES ('F8C', 1, 'GST 18%');
INSERT INTO useraccess VALUES ('F8C', 'F8CB2', 'U1');
INSERT INTO cllgstcharges (clgfno, clgbrc, clgtyp, clgacc, clggstcode, clggst, clgigst, clgbrokcharge, clservicestate, clginvoicenumber) VALUES
 ('F8C', 'F8CB1', 'T1', 'A1', 1, 18, 0, 100, 'F8CTN', 'GI1'), ('F8C', 'F8CB2', 'T1', 'A1', 1, 0, 9, 50, 'F8CTN', 'GI2'),
 ('F8C', 'F8CB1', 'T1', 'A1', 1, 0, 0, 10, 'F8CTN', 'GI3'), ('F8C', 'F8CB1', 'T1', 'A2', 1, 18, 0, 10, 'F8CTN', 'GI4'),
 ('F8C', 'F8CTN', 'T1', 'A1', 1, 5, 0, 20, 'F8CTN', 'GI5');");
        }

        private static string[] Charges(Ldcommon.ldclasslibrary loLdcommon, string tcServicestate = "") =>
            new cashjournal().Clientgstcharges(loLdcommon, "A1", tcServicestate).Rows.Cast<DataRow>().Select(r => (string)r["CLGINVOICENUMBER"]).ToArray();

        [Fact]
        public void GstchargesListTheAccountsChargeRows()
        {
            SeedGstcharges();
            var loLdcommon = Database.Login("F8C");
            DataTable loTable = new cashjournal().Clientgstcharges(loLdcommon, "A1", "");
            // The message counts the rows returned, here 3.
            Assert.Equal("Total number of Records fetched is : 3", loLdcommon.gcErrormessage);
            Assert.Equal(new[] { "GI1", "GI2", "GI5" }, loTable.Rows.Cast<DataRow>().Select(r => (string)r["CLGINVOICENUMBER"]));
            DataRow loRow = loTable.Rows[0];
            // The branch name comes from cbrmst, the GSTIN and client code from capmst, caacna
            // from the cvtfamily name, the rate text from gstcodemaster, and service_statename
            // from the cbrmst row of F8CTN.
            Assert.Equal(("F8CB1", "Branch One", "33ABC", "CL1", "Acme Family", "GST 18%", "Tamil Nadu", 100m), ((string)loRow["cbrco"], (string)loRow["cbrna"],
                (string)loRow["cggstin"], (string)loRow["caclci"], (string)loRow["caacna"], (string)loRow["gstrate"], (string)loRow["service_statename"], (decimal)loRow["clgbrokcharge"]));
        }

        [Fact]
        public void GstchargesKeepToTheServiceStateAndTheLoginsBranches()
        {
            SeedGstcharges();
            // With service state F8CTN, GI5 drops out because it is booked at F8CTN itself. GI1
            // and GI2 stay, although all three carry that state.
            Assert.Equal(new[] { "GI1", "GI2" }, Charges(Database.Login("F8C"), "F8CTN"));

            var loLdcommon = Database.Login("F8C");
            loLdcommon.gcBranchid = "F1";
            loLdcommon.gnSubho = 1;
            // A sub head office list plus the closing blank lets the charges at F8CB1 and F8CTN
            // pass.
            loLdcommon.gaSubbranchho = new[] { "F8CB1", "F8CTN", "" };
            Assert.Equal(new[] { "GI1", "GI5" }, Charges(loLdcommon));

            loLdcommon = Database.Login("F8C");
            loLdcommon.gcBranchid = "F1";
            loLdcommon.gcBranchcode = "F8CB2";
            Assert.Equal(new[] { "GI2" }, Charges(loLdcommon));

            loLdcommon = Database.Login("F8C");
            loLdcommon.gcBranchid = "F1";
            loLdcommon.gnSubho = 1;
            // None of the 80 names is a seeded branch, yet GI2 is expected. For a list this long,
            // the result matches the useraccess row for F8CB2 rather than the names.
            loLdcommon.gaSubbranchho = Enumerable.Range(0, 80).Select(i => "F8CX" + i).ToArray();
            Assert.Equal(new[] { "GI2" }, Charges(loLdcommon));

            // A sub head office with the family filter whose lists hold only the closing blank entry: no rows.
            loLdcommon = Database.Login("F8C");
            loLdcommon.gcBranchid = "F1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gnFamilyfilter = 1;
            Assert.Empty(Charges(loLdcommon));
            Assert.Equal("Total number of Records fetched is : 0", loLdcommon.gcErrormessage);
        }

        [Fact]
        public void ClosedConnectionReturnsNullWithTheJobsMessage()
        {
            // Each job reports a closed connection with its own message. The invoice job also
            // leaves its digital table null.
            var loLdcommon = Database.Login("F8A");
            loLdcommon.gcConn.Close();
            Assert.Null(Loans(loLdcommon));
            Assert.Equal(modLoandsmart.gcUNABLETOPROCESSYOURREQUEST, loLdcommon.gcErrormessage);

            loLdcommon = Database.Login("F8B");
            loLdcommon.gcConn.Close();
            Assert.Null(Invoices(loLdcommon, out DataTable loDigital));
            Assert.Null(loDigital);
            Assert.Equal("122 CONNECTION TO SERVER NOT OPENED.PLEASE TRY AGAIN.", loLdcommon.gcErrormessage);

            loLdcommon = Database.Login("F8C");
            loLdcommon.gcConn.Close();
            Assert.Null(new cashjournal().Clientgstcharges(loLdcommon, "A1", ""));
            Assert.Equal("Unable to open database connection. Contact Helpdesk.", loLdcommon.gcErrormessage);
        }
    }
}
