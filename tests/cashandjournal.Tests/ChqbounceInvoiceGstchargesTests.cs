using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>getChqBounce_Ralletix (cashjournal.19.cs), getInvoicenumber (cashjournal.20.cs), Clientgstcharges (cashjournal.22.cs).</summary>
    public class ChqbounceInvoiceGstchargesTests
    {
        // Two disbursement vouchers in January 2024: C1 (encoded, sub-branch SB1, family FM1, dealer B1) and
        // C2 (plain, sub-branch SB2, family FM2, dealer B2 with team leader T1); V3 is a MIG voucher, V4 is in February.
        private static void SeedLoans()
        {
            string lcC1 = Database.Encode("EXT-001"), lcB1 = Database.Encode("B1");
            Database.Seed($@"
DELETE FROM loantransactions WHERE firmnumber = 'F8A'; DELETE FROM loanmanagement WHERE firmnumber = 'F8A';
DELETE FROM ldclientregister WHERE firmnumber = 'F8A'; DELETE FROM aadhaaracknowledge WHERE firmnumber = 'F8A';
DELETE FROM brokerreg WHERE firmnumber = 'F8A'; DELETE FROM teamleadersreg WHERE firmnumber = 'F8A';
INSERT INTO ldclientregister (firmnumber, clientid, clientidext, pg, clientname, panno, dateofbirth, adr1, adr2, paidsubbranch, subbranchcode, mainfamilycode) VALUES
 ('F8A', 'C1', '{lcC1}', 1, 'Client One', 'PAN1', '1980-05-01', '1 Main St', 'Chennai', 'SB1', 'SB1', 'FM1'),
 ('F8A', 'C2', 'EXT-002', 0, 'Client Two', 'PAN2', '1990-06-02', '2 Hill Rd', NULL, 'SB2', 'SB2', 'FM2');
INSERT INTO aadhaaracknowledge VALUES ('F8A', 'C1', 'AAD1'), ('F8A', 'C2', 'AAD2');
INSERT INTO brokerreg (firmnumber, code, firstname, lastname, adr1, adr2, adr3, adr4, landmark, area, teamlcode) VALUES
 ('F8A', '{lcB1}', 'X', 'Y', 'a', 'b', 'c', 'd', 'e', 'f', NULL), ('F8A', 'B2', 'Ravi', 'Kumar', 'a', 'b', 'c', 'd', 'e', 'f', 'T1');
INSERT INTO teamleadersreg VALUES ('F8A', 'T1', 'Anil', 'Rao');
INSERT INTO loanmanagement VALUES ('F8A', 'L1', 'R0', 'C1', 100000, '2024-01-05', '0', '{lcB1}', '{lcB1}', 'O'),
 ('F8A', 'L2', 'R1', 'C2', 50000, '2024-01-06', '2', 'B2', 'B2', 'O');
INSERT INTO loantransactions VALUES ('F8A', 'L1', 'V1', '2024', '30', '01', '1', '0', '2024-01-10'),
 ('F8A', 'L2', 'V2', '2024', '30', '01', '1', '1', '2024-01-31'), ('F8A', 'L2', 'MIG3', '2024', '30', '01', '1', '0', '2024-01-12'),
 ('F8A', 'L2', 'V4', '2024', '30', '01', '1', '0', '2024-02-01');");
        }

        private static DataTable Loans(Ldcommon.ldclasslibrary loLdcommon) =>
            new cashjournal().getChqBounce_Ralletix(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), loLdcommon);

        [Fact]
        public void ChqbounceListsTheMonthsDisbursementsDecodingFlaggedRows()
        {
            SeedLoans();
            DataTable loTable = Loans(Database.Login("F8A"));
            Assert.Equal(new[] { "V1", "V2" }, loTable.Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]).OrderBy(v => v));
            DataRow loC1 = loTable.Select("VOUCHERNUMBER = 'V1'")[0], loC2 = loTable.Select("VOUCHERNUMBER = 'V2'")[0];
            Assert.Equal("EXT-001", loC1["CLIENTIDEXT"]);
            Assert.Equal("B1", loC1["DEALERCODE"]);
            Assert.Equal("1 Main St Chennai", loC1["ADDRESS"]);
            Assert.Equal("EXT-002", loC2["CLIENTIDEXT"]);
            Assert.Equal("Ravi Kumar", loC2["DEALERNAME"]);
            Assert.Equal("Anil Rao", loC2["TEAMLEADERNAME"]);
            Assert.Equal("50000.00", ((string)loC2["LOANAMOUNT"]).Trim());
            Assert.Equal("06/01/2024", loC2["LOANDATE"]);
            Assert.Equal("L2R1", loC2["LOANNO"]);
            Assert.Equal("AAD2", loC2["AADHARNO"]);
        }

        [Fact]
        public void ChqbounceKeepsToTheLoginsBranchesAndFamilies()
        {
            SeedLoans();
            var loLdcommon = Database.Login("F8A");
            loLdcommon.gcBranchid = "S1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "SB1", "SB2", "" };
            Assert.Equal(2, Loans(loLdcommon).Rows.Count);

            loLdcommon = Database.Login("F8A");
            loLdcommon.gcBranchid = "S1";
            loLdcommon.gnSubho = 1;
            loLdcommon.gaSubbranchho = new[] { "SB1", "SB2", "" };
            loLdcommon.gnFamilyfilter = 1;
            loLdcommon.gaSubbranchcode = new[] { "FM1", "FM3", "" };
            Assert.Equal(new[] { "V1" }, Loans(loLdcommon).Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));

            loLdcommon = Database.Login("F8A");
            loLdcommon.gcBranchid = "S1";
            loLdcommon.gcBranchcode = "SB2";
            Assert.Equal(new[] { "V2" }, Loans(loLdcommon).Rows.Cast<DataRow>().Select(r => (string)r["VOUCHERNUMBER"]));
        }

        [Fact]
        public void ClosedConnectionReturnsNullWithTheJobsMessage()
        {
            var loLdcommon = Database.Login("F8A");
            loLdcommon.gcConn.Close();
            Assert.Null(Loans(loLdcommon));
            Assert.Equal(modLoandsmart.gcUNABLETOPROCESSYOURREQUEST, loLdcommon.gcErrormessage);
        }
    }
}
