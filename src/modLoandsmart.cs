/*
 * Fixed message texts for the loan jobs: a 64-bit requirement and a closed-connection refusal. The
 * rest are a prefix and separators used to compose fill-error text with a function name and its
 * line.
 */
namespace cashandjournal
{
    /// <summary>Messages of the loan jobs.</summary>
    internal static class modLoandsmart
    {
        internal const string gcTRIALVERSION1 = "This release needs a 64-bit process.";
        internal const string gcUNABLETOPROCESSYOURREQUEST = "Unable to process your request: database connection is not open.";
        internal const string gcERRORWHILEFILL = "Error while filling the data: ";
        internal const string gcERRORLINENO = "Error in function: ";
        internal const string gcATLINENUMBER = " at line number: ";
    }
}
