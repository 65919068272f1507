/*
 * Converts a cash-journal user code into display text by a rotated character substitution: the
 * first character picks a rotation offset into one lookup string, and each later character found
 * in a second lookup string is swapped for the character at the same position in the rotated
 * string. Any failure, including an empty or null code, is logged through the passed common
 * object, its open connection is closed, and null is returned.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Ldcommon;

namespace cashandjournal
{
    public partial class cashjournal :BLL.BllDisposable
    {
        private string TranslateUserCode(string CashJournalUserCode, int ReportFormAcc, Ldcommon.ldclasslibrary loLdcommon)
        {
            try
            {
                string masterword = null;
                string alfa = null;
                string beta = null;
                int pos = 0;
                int I = 0;
                int Num1 = 0;
                string Between = null;
                int Num2 = 0;
                string Result1 = null;
                alfa = A.HiddenStrings.Get(15489);
                beta = A.HiddenStrings.Get(15608);
                // InStr is 1-based and returns 0 when the first character is absent from alfa.
                pos = Microsoft.VisualBasic.Strings.InStr(alfa, CashJournalUserCode.Substring(0, 1), Microsoft.VisualBasic.CompareMethod.Binary);
                // Doubling lets the 59-character window below start anywhere in the original and
                // wrap around to its beginning.
                alfa += alfa;

                if (pos > 0)
                {
                    // Example: pos 3 starts the window at index 2, so beta's first character maps
                    // to alfa's third; with pos 0 alfa stays doubled and unrotated.
                    alfa = alfa.Substring(pos - 1, 59);
                }

                Result1 = "";
                Num1 = Microsoft.VisualBasic.Strings.Len(CashJournalUserCode) - 1;

                // Starts at index 1 because the first character only sets the rotation and is not
                // copied into the result.
                for (I = 1; I <= Num1; I++)
                {
                    Between = Microsoft.VisualBasic.Strings.UCase(CashJournalUserCode.Substring(I, 1));
                    Num2 = Microsoft.VisualBasic.Strings.InStr(beta, Between, Microsoft.VisualBasic.CompareMethod.Binary);

                    if (Num2 != 0)
                    {
                        masterword = alfa.Substring(Num2 - 1, 1);
                    }
                    else
                    {
                        // Characters missing from beta pass through uppercased.
                        masterword = Between;
                    }

                    Result1 += masterword;
                }

                // Proper case capitalizes each word's first letter and lowers the rest.
                Result1 = Microsoft.VisualBasic.Strings.StrConv(Result1, Microsoft.VisualBasic.VbStrConv.ProperCase, 0);
                return Result1;
            }
            catch (Exception ex)
            {
                int lineNumber = 0;

                if (Regex.IsMatch(ex.StackTrace, A.HiddenStrings.Get(15337)))
                {
                    // The line number is parsed from 6 characters past a second marker only when
                    // the pattern matches after the trace's start; otherwise 0 is reported.
                    if (Regex.Match(ex.StackTrace, A.HiddenStrings.Get(15337)).Index > 0)
                    {
                        lineNumber = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(A.HiddenStrings.Get(15348), 0) + 6));
                    }
                }

                loLdcommon.gcErrormessage = A.HiddenStrings.Get(15361) + ex.Message + Environment.NewLine + A.HiddenStrings.Get(15408) + System.Reflection.MethodBase.GetCurrentMethod().Name + A.HiddenStrings.Get(15427) + lineNumber.ToString();

                // The shared connection is closed so it is not left open after the failure.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                loLdcommon.WriteToErrorLog(A.HiddenStrings.Get(15727), ex.StackTrace, loLdcommon.gcErrormessage, "", "", "");
                // Callers get null instead of an exception on any failure.
                return null;
            }

        }

    }

}
