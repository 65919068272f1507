using System;
using System.Data;
using Xunit;

namespace cashandjournal.Tests
{
    /// <summary>getcashbankdetails (cashjournal.4.cs): the cash/bank book.</summary>
    public class CashbankdetailsTests
    {
        private static DataSet Run(Ldcommon.ldclasslibrary loLdcommon, string tcCashbankcode, int tnAngle) =>
            new cashjournal().getcashbankdetails(tcCashbankcode, new DateTime(2024, 4, 1), new DateTime(2025, 3, 31), 0, tnAngle, 1,
                "ORACLE", "", "", "", 0, "", "", 0, "", 1, "", 0, 1, "", 1, "", loLdcommon, 1, "", "");

        [Fact]
        public void ClosedConnectionReturnsNullWithItsMessage()
        {
            var loLdcommon = Database.Login("T0");
            loLdcommon.gcConn.Close();
            Assert.Null(Run(loLdcommon, "CB01", 4));
            Assert.Equal("Database Connection Failed.", loLdcommon.gcErrormessage);
        }
    }
}
