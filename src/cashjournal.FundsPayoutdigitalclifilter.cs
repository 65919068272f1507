/*
 * Builds a payout table by loading pending digital payout rows from ACCDOWNLOADDIGITALCLI over the
 * shared Oracle connection. It then adds a placeholder row for each voucher listed in an XML file
 * that the query did not return. Checks run in order: the connection is open, a 64-bit OS is
 * paired with a 64-bit process, and the XML file exists and has rows. Any failure sets
 * gcErrormessage and returns null. On every path the finally block disposes the adapter and
 * connection held by loLdcommon and sets them to null.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using BLL;

namespace cashandjournal
{
    public partial class cashjournal: BllDisposable
    {
		public DataTable FundsPayoutdigitalclifilter(DateTime tdTransactiondate, Ldcommon.ldclasslibrary loLdcommon, int tnAngleselection, int tnDatasessionid, string tcClientfilter, string tcClientnamefilter, string tcDigitalprovider, string tcFilepath, int tnPrintonlybounced, int tnPrintonlyFailures, LdAddon.ldclasslibrary loLdAddon, string tcCashsettlementfilter, string tcFosettlementfilter, int tnIgnoreeconfirm, int tnIgnoreFamily, int tnMergecontract, int tnEntirecontract, double tnStartcontractno, double tnEndcontractno, string tcContractselfilter, int tnIgnoresubbroker, string tcSpanIntxmlfile)
		{
			DataTable lodttable;
			string tcCommand = null;

			try
			{
				// These early returns sit inside the try, so the finally block still disposes the
				// connection.
				if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					loLdcommon.gcErrormessage = "Database connection is not open";
					return null;
				}
				else if (System.Environment.Is64BitOperatingSystem)
				{
					// Only a 32-bit process on a 64-bit OS is rejected; on a 32-bit OS this check
					// is skipped.
					if (!System.Environment.Is64BitProcess)
					{
						loLdcommon.gcErrormessage = "Instance is not a 64 Bit Process";
						if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}

				if (System.IO.File.Exists(tcSpanIntxmlfile) == false)
				{
					loLdcommon.gcErrormessage = "Span INT xml file not found - " + tcSpanIntxmlfile + " Please Contact to MIS";
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					return null;
				}

				DataTable loDtspanint = new DataTable();
				// ReadXml takes its columns from the file, so the file must supply CCD_VOUCHERNO,
				// CCD_UNIQUEID, CCD_CLICODE and the bank columns read below. A missing column
				// throws when the row is indexed by name, and the catch block handles it.
				loDtspanint.ReadXml(tcSpanIntxmlfile);
				if (loDtspanint.Rows.Count == 0)
				{
					loLdcommon.gcErrormessage = "No family detail found in span int table/xml";
					if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
						loLdcommon.gcConn.Close();
					}
					loDtspanint?.Dispose();
					loDtspanint = null;
					return null;
				}

				DataTable lodtMem = new DataTable();
				tcCommand = "SELECT ACCD.CCD_FIRMNUMBER ";
				tcCommand += " ,ACCD.CCD_FINYEAR";
				tcCommand += " ,ACCD.CCD_CLICODE";
				tcCommand += " ,ACCD.CCD_GROUP";
				tcCommand += " ,ACCD.CCD_BANKNAME CCD_PAYOUTBANK";
				tcCommand += " ,ACCD.CCD_BRANCHNAME CCD_PAYOUTBRANCH";
				tcCommand += " ,ACCD.CCD_ACCOUNTNO";
				tcCommand += " ,ACCD.CCD_NEFTCODE";
				tcCommand += " ,ACCD.CCD_CUST";
				tcCommand += " ,ACCD.CCD_EXCHANGE";
				tcCommand += " ,ACCD.CCD_SEGMENT";
				tcCommand += " ,ACCD.CCD_IMAGEPATH";
				tcCommand += " ,ACCD.CCD_BANKTYPE";
				tcCommand += " ,ACCD.CCD_NEFTENCRYPTIONFILE";
				tcCommand += " ,ACCD.CCD_INDUSTRYCODE";
				tcCommand += " ,ACCD.CCD_NEFTENCRYPTIONTYPE";
				tcCommand += " ,ACCD.CCD_SWIFTBICCODE";
				tcCommand += " ,ACCD.CCD_FINISTRUMENTAMOUNT CCD_AMOUNT, ACCD.CCD_BANKFLAG";
				tcCommand += " ,ACCD.CCD_VOUCHERNO, ACCD.CCD_UNIQUEID, ACCD.CCD_VOUCHERDATE";
				tcCommand += " ,'' AS CCD_IMAGEFILE";
				tcCommand += " FROM ACCDOWNLOADDIGITALCLI ACCD";
				// Only rows with a nonzero pay flag and transaction type 1 are loaded.
				tcCommand += " WHERE ACCD.CCD_PAYFLAG <> 0 AND ACCD.CCD_TRANSACTIONTYPE = 1";

				string tcFile;
				int lnLoopcounter;
				DataRow llrow;

				loLdcommon.moDataadapter = new OracleDataAdapter(tcCommand,loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(lodtMem);
				// The key on voucher number is what lets Rows.Find work. Repeated voucher numbers
				// in the query result make this assignment throw.
				lodtMem.PrimaryKey = new DataColumn[] {lodtMem.Columns["CCD_VOUCHERNO"]};

				for (lnLoopcounter = 0; (lnLoopcounter <= loDtspanint.Rows.Count - 1); lnLoopcounter++)
				{
					// For example, if the query returns voucher 5 and the XML lists 5 and 7, only
					// 7 is added. A voucher repeated in the XML is added once, because the row
					// added first is found the second time.
					if (lodtMem.Rows.Find(new object[]{loDtspanint.Rows[lnLoopcounter]["CCD_VOUCHERNO"]}) == null)
					{
						// For example, folder /img and voucher " 123 " give /img/123.png.
						tcFile = System.IO.Path.Combine(tcFilepath, Convert.ToString(loDtspanint.Rows[lnLoopcounter]["CCD_VOUCHERNO"]).Trim() + ".png");

						// Placeholder rows get a zero amount, bank flag 0 and bank type "CB". The
						// voucher date is the transaction date, and the firm and financial year
						// come from loLdcommon.
						llrow = lodtMem.NewRow();
						llrow["CCD_FIRMNUMBER"] = loLdcommon.gcFirmnumber;
						llrow["CCD_FINYEAR"] = loLdcommon.gcFinancialyear;
						llrow["CCD_VOUCHERNO"] = loDtspanint.Rows[lnLoopcounter]["CCD_VOUCHERNO"];
						llrow["CCD_UNIQUEID"] = loDtspanint.Rows[lnLoopcounter]["CCD_UNIQUEID"];
						llrow["CCD_BANKTYPE"] = "CB";
						llrow["CCD_VOUCHERDATE"] = tdTransactiondate;
						llrow["CCD_NEFTENCRYPTIONFILE"] = "";
						llrow["CCD_INDUSTRYCODE"] = "";
						llrow["CCD_AMOUNT"] = 0;
						llrow["CCD_IMAGEPATH"] = tcFile;
						llrow["CCD_SWIFTBICCODE"] = "";
						llrow["CCD_NEFTENCRYPTIONTYPE"] = "";
						llrow["CCD_CLICODE"] = loDtspanint.Rows[lnLoopcounter]["CCD_CLICODE"];
						llrow["CCD_PAYOUTBANK"] = loDtspanint.Rows[lnLoopcounter]["CCD_PAYOUTBANK"];
						llrow["CCD_PAYOUTBRANCH"] = loDtspanint.Rows[lnLoopcounter]["CCD_PAYOUTBRANCH"];
						llrow["CCD_BANKFLAG"] = 0;
						llrow["CCD_ACCOUNTNO"] = loDtspanint.Rows[lnLoopcounter]["CCD_ACCOUNTNO"];
						llrow["CCD_NEFTCODE"] = loDtspanint.Rows[lnLoopcounter]["CCD_NEFTCODE"];
						llrow["CCD_CUST"] = loDtspanint.Rows[lnLoopcounter]["CCD_CUST"];

						// "X" marks an image found on disk and "B" one that is missing. Rows from
						// the query keep the empty string selected in SQL.
						if (System.IO.File.Exists(tcFile))
						{
							llrow["CCD_IMAGEFILE"] = "X";
						}
						else
						{

							llrow["CCD_IMAGEFILE"] = "B";
						}
						lodtMem.Rows.Add(llrow);
					}
				}

				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				tcCommand = null;
				loDtspanint?.Dispose();
				loDtspanint = null;
				// With no sort or filter on the view, this copies every row in its current order
				// into a new table.
				lodttable = lodtMem.DefaultView.ToTable();

			}
			catch (Exception ex)
			{
				String lccurMethodLineNo = String.Empty;

				// Keeps the trace text from six characters past the first "line". It stays empty
				// when there is no match or the match is at position 0.
				if (Regex.IsMatch(ex.StackTrace, "line"))
				{
					if (Regex.Match(ex.StackTrace, "line").Index > 0)
                    {
						lccurMethodLineNo = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6);
					}
				}

				loLdcommon.gcErrormessage = "Error generating report Details: " + ex.Message + Environment.NewLine + "Method Name: " + MethodBase.GetCurrentMethod().Name + " Method Line No : " + lccurMethodLineNo;

				// tcCommand is passed with the log; it holds the query when the failure comes
				// after it was built, and null before that.
				loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name,ex.StackTrace,loLdcommon.gcErrormessage,"", "14", tcCommand);
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				return null;
			}
			finally
			{
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				// The connection is disposed even on success, so callers must give loLdcommon a
				// new connection before any later call.
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn= null;
			}
			// Reached only on success; every failure path has already returned null.
			return lodttable;
		}
	}
}
