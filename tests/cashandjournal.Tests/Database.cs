using System;
using System.IO;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cashandjournal.Tests
{
    /// <summary>The test database (CASHJOURNAL_DB, default this machine's server, loaded by db/start) and the login context.</summary>
    internal static class Database
    {
        internal static readonly string ConnectionString = Environment.GetEnvironmentVariable("CASHJOURNAL_DB")
            ?? "Host=localhost;Username=cashjournal;Password=cashjournal;Database=cashjournal";

        internal const string Key = "K3y";

        /// <summary>Runs the seeding statements in one go.</summary>
        internal static void Seed(string tcSql)
        {
            using var loConnection = new NpgsqlConnection(ConnectionString);
            loConnection.Open();
            using var loCommand = new NpgsqlCommand(tcSql, loConnection);
            loCommand.ExecuteNonQuery();
        }

        /// <summary>A new empty folder for a job's input and output files.</summary>
        internal static string NewFolder()
        {
            string lcFolder = Path.Combine(Path.GetTempPath(), "cashjournal_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lcFolder);
            return lcFolder;
        }

        /// <summary>A value as the program stores it in a flagged (encoded) column, under the key of Login.</summary>
        internal static string Encode(string tcValue) => new cashjournal().EncryptDecrypt(tcValue, 1, new Ldcommon.ldclasslibrary { gcEncryptionkey = Key });

        /// <summary>A head-office login of the firm with a new open connection, as the calling program hands it to a job.</summary>
        internal static Ldcommon.ldclasslibrary Login(string tcFirm, int tnYear = 2024)
        {
            var loLdcommon = new Ldcommon.ldclasslibrary
            {
                gcFirmnumber = tcFirm,
                gcUserid = "U1",
                gcFinancialyear = tnYear.ToString(),
                gnFinancialyear = tnYear,
                gcBranchid = "HO",
                gcBranchcode = "HO",
                gcEncryptionkey = Key,
                gcConn = new OracleConnection(ConnectionString),
            };
            loLdcommon.gcConn.Open();
            return loLdcommon;
        }
    }
}
