using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Ldmasters
{
    /// <summary>The masters' library the calling program hands to the export jobs.</summary>
    public class ldclasslibrary
    {
        /// <summary>
        /// The voucher-series row of the login's firm for a company and series type, narrowed by the caller's
        /// condition (tcFilter, starting with " and "). Sets gcErrormessage to "00..." when found, another status otherwise.
        /// </summary>
        public DataTable getSeriesmaster(int tnMode, int tnDatasessionid, string tcCompany, string tcFilter, string tcSeriestype, string tcBackend, Ldcommon.ldclasslibrary loLdcommon)
        {
            DataTable loSeries = new DataTable("SERIESMASTER");
            try
            {
                using (OracleDataAdapter loAdapter = new OracleDataAdapter("SELECT * FROM series_master WHERE firm_number = :firmnumber AND company_code = :company AND series_type = :seriestype" + tcFilter, loLdcommon.gcConn))
                {
                    loAdapter.SelectCommand.BindByName = true;
                    loAdapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                    loAdapter.SelectCommand.Parameters.Add("company", tcCompany);
                    loAdapter.SelectCommand.Parameters.Add("seriestype", tcSeriestype);
                    loAdapter.Fill(loSeries);
                }
                loLdcommon.gcErrormessage = loSeries.Rows.Count > 0 ? "00Series found." : "01Series not found.";
            }
            catch (Exception ex)
            {
                loLdcommon.gcErrormessage = "99" + ex.Message;
            }
            return loSeries;
        }
    }
}
