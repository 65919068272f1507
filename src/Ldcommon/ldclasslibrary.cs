using System;
using System.Data;
using System.IO;
using Oracle.ManagedDataAccess.Client;

namespace Ldcommon
{
    /// <summary>
    /// The login context the calling program fills and hands to every job: the open connection, the
    /// firm, user, branch and year of the login, its branch scope, and the status message of the last call.
    /// </summary>
    public class ldclasslibrary
    {
        /// <summary>Messages and names of the jobs that hide their own strings; it holds none here.</summary>
        public static string[] gaLangdesc = new string[225680];

        public OracleConnection gcConn;
        public OracleDataAdapter moDataadapter;
        public string gcErrormessage = string.Empty;

        public string gcFirmnumber = string.Empty;
        public string gcUserid = string.Empty;
        public string gcBranchid = string.Empty;
        public string gcBranchcode = string.Empty;
        public string gcLoginipaddress = string.Empty;
        /// <summary>The financial year as text; gnFinancialyear holds the same year as a number.</summary>
        public string gcFinancialyear = string.Empty;
        public int gnFinancialyear;

        /// <summary>1: the login is a sub head office, whose branches are listed in gaSubbranchho.</summary>
        public int gnSubho;
        public int gnIndividuallogin;
        public int gnAccessControl;
        public int gnFamilyfilter;
        public int gnSubFamilyfilter;
        public int gnDealerfilter;
        public int gnTeamleaderfilter;
        public int gnIntroducerfilter;
        public int gnRelationshipfilter;
        public int gnCurDealerfilter;
        public int gnCrossdealerfilter;
        /// <summary>The login's branches and hierarchy codes: the used entries, then one blank entry.</summary>
        public string[] gaSubbranchho = { string.Empty };
        public string[] gaSubbranchcode = { string.Empty };

        /// <summary>The key of the cipher that encodes the flagged columns.</summary>
        public string gcEncryptionkey = string.Empty;
        /// <summary>The file WriteToErrorLog appends to.</summary>
        public string gcErrorlogfile = Path.Combine(Path.GetTempPath(), "cashandjournal_error.log");

        /// <summary>Appends one record to the error-log file.</summary>
        public void WriteToErrorLog(string tcSource, string tcStacktrace, string tcMessage, string tcFirm, string tcUser, string tcSql)
        {
            File.AppendAllText(gcErrorlogfile, string.Join(Environment.NewLine, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + tcSource,
                "Firm: " + tcFirm + " User: " + tcUser, "Message: " + tcMessage, "Stack: " + tcStacktrace, "SQL: " + tcSql, string.Empty) + Environment.NewLine);
        }

        /// <summary>Creates the folder if it is missing; on failure sets gcErrormessage and returns false.</summary>
        public bool Createdirectory(string tcPath)
        {
            try
            {
                Directory.CreateDirectory(tcPath);
                return true;
            }
            catch (Exception ex)
            {
                gcErrormessage = "Unable to create the folder " + tcPath + ": " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The setup row of a group for the login's firm and year (columns datefrom, dateto). gcErrormessage
        /// starts with "00" when it is found, with another status otherwise.
        /// </summary>
        public DataTable getsetupparameters(int tnDatasessionid, int tnSetupgroup)
        {
            DataTable loSetup = new DataTable("SETUP");
            try
            {
                using (OracleDataAdapter loAdapter = new OracleDataAdapter("SELECT datefrom, dateto FROM setup_parameters WHERE firm_number = :firmnumber AND fin_year = :finyear AND setup_group = :setupgroup", gcConn))
                {
                    loAdapter.SelectCommand.BindByName = true;
                    loAdapter.SelectCommand.Parameters.Add("firmnumber", gcFirmnumber);
                    loAdapter.SelectCommand.Parameters.Add("finyear", gnFinancialyear);
                    loAdapter.SelectCommand.Parameters.Add("setupgroup", tnSetupgroup);
                    loAdapter.Fill(loSetup);
                }
                gcErrormessage = loSetup.Rows.Count > 0 ? "00Setup parameters found." : "01Setup parameters not found.";
            }
            catch (Exception ex)
            {
                gcErrormessage = "99" + ex.Message;
            }
            return loSetup;
        }
    }
}
