/*
 * Holds two fixed message texts: a database-connection failure and a requirement to run as a
 * 64-bit process.
 */
namespace cashandjournal
{
    /// <summary>Message texts of the zoom jobs.</summary>
    internal static class Lxresx
    {
        internal const string LDXRES_MSG_DB_ERROR = "Database connection failed.";
        internal const string STRING_WRONG_CONFIGURATION = "Wrong configuration: the application must run as a 64-bit process.";
    }
}
