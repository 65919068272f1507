using System.Text;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// Parameterless constructor adds nothing; setup comes from BllDisposable.
        /// </summary>
        public cashjournal()
        {
        }

        /// <summary>
        /// Encodes or decodes a flagged column value: the same call does both. Each printable character c
        /// becomes (k - c) mod 95 over the printable ASCII range, k running over the context's key; other
        /// characters, and every value while no key is set, stay as they are.
        /// </summary>
        internal string EncryptDecrypt(string tcValue, int tnDatasessionid, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcKey = loLdcommon.gcEncryptionkey;
            if (string.IsNullOrEmpty(tcValue) || string.IsNullOrEmpty(lcKey))
                return tcValue;
            StringBuilder loResult = new StringBuilder(tcValue.Length);
            for (int lnIndex = 0; lnIndex < tcValue.Length; lnIndex++)
            {
                char lcChar = tcValue[lnIndex];
                int lnKey = lcKey[lnIndex % lcKey.Length];
                loResult.Append(lcChar >= ' ' && lcChar <= '~' ? (char)(' ' + ((lnKey - lcChar) % 95 + 95) % 95) : lcChar);
            }
            return loResult.ToString();
        }

        /// <summary>Display text with the characters that break a voucher listing (quotes, control characters...) replaced by blanks.</summary>
        private string replacespecialcharacters(string tcText, int tnMode, Ldcommon.ldclasslibrary loLdcommon)
        {
            return Regex.Replace(tcText ?? string.Empty, @"[^\w\s.,\-/&()]|[\r\n\t]", " ");
        }
    }
}
