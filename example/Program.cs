// The library's example: the cash/bank book (getcashbankdetails) of a firm for one cash/bank account.
// Usage: dotnet run --project example -- <firm> <user> <year> <cash/bank code> <from yyyy-MM-dd> <to yyyy-MM-dd> [angle]
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Oracle.ManagedDataAccess.Client;

// Without CASHJOURNAL_DB the default uses Npgsql's keyword form, since OracleConnection opens
// through Npgsql.
string lcConnection = Environment.GetEnvironmentVariable("CASHJOURNAL_DB")
    ?? "Host=localhost;Username=cashjournal;Password=cashjournal;Database=cashjournal";
// Fewer than six arguments print the usage and exit with code 2; the seventh argument, the angle,
// is optional.
if (args.Length < 6)
{
    Console.WriteLine("usage: example <firm> <user> <year> <cash/bank code> <from yyyy-MM-dd> <to yyyy-MM-dd> [angle]");
    return 2;
}

// The year argument fills both the text field and the number field, and int.Parse throws on a
// non-numeric year. The branch is fixed to HO.
Ldcommon.ldclasslibrary loLdcommon = new Ldcommon.ldclasslibrary
{
    gcFirmnumber = args[0],
    gcUserid = args[1],
    gcFinancialyear = args[2],
    gnFinancialyear = int.Parse(args[2]),
    gcBranchid = "HO",
    gcBranchcode = "HO",
    gcEncryptionkey = Environment.GetEnvironmentVariable("CASHJOURNAL_KEY") ?? string.Empty,
    gcConn = new OracleConnection(lcConnection),
};
// The job gives null for a closed connection, so the connection is opened first.
loLdcommon.gcConn.Open();

DataSet loResult = new cashandjournal.cashjournal().getcashbankdetails(args[3],
    DateTime.ParseExact(args[4], "yyyy-MM-dd", CultureInfo.InvariantCulture), DateTime.ParseExact(args[5], "yyyy-MM-dd", CultureInfo.InvariantCulture),
    0, args.Length > 6 ? int.Parse(args[6]) : 4, 1, "ORACLE", string.Empty, string.Empty, string.Empty, 0, string.Empty, string.Empty,
    1, string.Empty, 1, string.Empty, -1, 1, string.Empty, 1, string.Empty, loLdcommon, 1, string.Empty, string.Empty);

if (loResult != null)
{
    foreach (DataTable loTable in loResult.Tables)
    {
        Console.WriteLine("== " + loTable.TableName + " (" + loTable.Rows.Count + " rows)");
        Console.WriteLine(string.Join(" | ", loTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
        foreach (DataRow loRow in loTable.Rows)
            Console.WriteLine(string.Join(" | ", loRow.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
    }
}
// On failure the job gives null and leaves its reason in gcErrormessage. On success the message
// holds the row count, such as Records Count - 5.
Console.WriteLine("gcErrormessage: " + loLdcommon.gcErrormessage);
return loResult == null ? 1 : 0;
