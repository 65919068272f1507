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
        /// other than a space becomes (k - c) mod 94 over the printable ASCII range above the space, k running
        /// over the context's key from its start again after each space, so a value joined from encoded parts
        /// with spaces decodes part by part; spaces, other characters, and every value while no key is set,
        /// stay as they are.
        /// </summary>
        internal string EncryptDecrypt(string tcValue, int tnDatasessionid, Ldcommon.ldclasslibrary loLdcommon)
        {
            string lcKey = loLdcommon.gcEncryptionkey;
            if (string.IsNullOrEmpty(tcValue) || string.IsNullOrEmpty(lcKey))
                return tcValue;
            StringBuilder loResult = new StringBuilder(tcValue.Length);
            for (int lnIndex = 0, lnPosition = 0; lnIndex < tcValue.Length; lnIndex++)
            {
                char lcChar = tcValue[lnIndex];
                int lnKey = lcKey[lnPosition++ % lcKey.Length];
                if (lcChar == ' ')
                    lnPosition = 0;
                loResult.Append(lcChar > ' ' && lcChar <= '~' ? (char)('!' + ((lnKey - lcChar) % 94 + 94) % 94) : lcChar);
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
