/*
 * Builds and runs an Oracle query for loan transactions in a date range, restricted to the
 * caller's branch or access scope, and returns them as a DataTable. Every setting comes from the
 * shared ldclasslibrary object: its open connection, branch and filter flags, sub-branch arrays,
 * firm, user and financial year. Branch restrictions are built first as an SQL fragment plus a
 * list of bind parameters, then appended to the main query. After the fill, rows whose PG column
 * is 1 have four columns passed through EncryptDecrypt. Both the connection and the adapter are
 * disposed on every exit, so the caller needs a new open connection for the next call.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using BLL;
using Ldcommon;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
	public partial class cashjournal : BLL.BllDisposable
	{
		/// <summary>
		/// Returns the filled table, or null with gcErrormessage set when the process is 32-bit on
		/// a 64-bit OS, the connection is not open, or any step throws.
		/// </summary>
		public System.Data.DataTable getChqBounce_Ralletix(DateTime tdStartdate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon)
		{
			System.Data.DataTable loDatatable;
			try {
				//to check operating system
				loDatatable = new System.Data.DataTable();
				if (System.Environment.Is64BitOperatingSystem) {
					if (!System.Environment.Is64BitProcess) {
						loLdcommon.gcErrormessage = modLoandsmart.gcTRIALVERSION1;
						if (loLdcommon.gcConn.State == ConnectionState.Open) {
							loLdcommon.gcConn.Close();
						}
						return null;
					}
				}
				// Only an already open connection is accepted; this method never opens one.
				if (loLdcommon.gcConn.State != ConnectionState.Open) {
					loLdcommon.gcErrormessage = modLoandsmart.gcUNABLETOPROCESSYOURREQUEST;
					return null;
				}
				string lcBranchstr = string.Empty;
				System.Collections.Generic.List<OracleParameter> loParameters = new System.Collections.Generic.List<OracleParameter>();
				// Only branch ids starting with "S", other than "S0000000000", get a restriction;
				// any other id leaves lcBranchstr empty, so every branch of the firm is returned.
				if (loLdcommon.gcBranchid.Substring(0, 1) == "S") {
					if (loLdcommon.gcBranchid != "S0000000000") {
						if (loLdcommon.gnSubho == 1) {
							int i = 0;
							// Up to 75 sub-branches, or an individual login, are listed as binds;
							// larger sets use the Loanauth EXISTS subquery keyed by user id
							// instead. The single | evaluates both sides, which is harmless here.
							if (loLdcommon.gaSubbranchho.Length <= 75 | loLdcommon.gnIndividuallogin == 1) {
								lcBranchstr = " And Ldclientregister.Paidsubbranch IN (";
								// A blank entry ends the list. For ["A","B"," "], the loop binds
								// A, adds ",", binds B, finds the blank next entry, adds ")" and
								// stops, giving "IN (:pSubbranchho0,:pSubbranchho1)".
								for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++) {
									lcBranchstr = lcBranchstr + ":pSubbranchho" + i;
									loParameters.Add(new OracleParameter("pSubbranchho" + i, loLdcommon.gaSubbranchho[i]));
									if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1) {
										if ((loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)) {
											lcBranchstr += ",";
										} else {
											lcBranchstr += ")";
											break;
										}
									}
								}
								// Any one set flag adds an OR-group over gaSubbranchcode, ANDed
								// with the sub-branch list.
								if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1) {
									i = 0;
									lcBranchstr = lcBranchstr + " And (";
									for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++) {
										string lcBind = ":pSubbranchcode" + i;
										loParameters.Add(new OracleParameter("pSubbranchcode" + i, loLdcommon.gaSubbranchcode[i]));
										// The first set flag wins, in this order: family,
										// sub-family, dealer, current dealer, cross dealer, team
										// leader, introducer. Relationship is the fallback.
										if (loLdcommon.gnFamilyfilter == 1) {
											lcBranchstr = lcBranchstr + " ( Ldclientregister.mainfamilycode =" + lcBind + " )";
										} else if (loLdcommon.gnSubFamilyfilter == 1) {
											lcBranchstr = lcBranchstr + " ( Ldclientregister.Subfamilycode =" + lcBind + " )";
										} else if (loLdcommon.gnDealerfilter == 1) {
											lcBranchstr = lcBranchstr + " ( BROKERREG.CODE =" + lcBind + " )";
										} else if (loLdcommon.gnCurDealerfilter == 1) {
											lcBranchstr = lcBranchstr + " ( CURRENTBROKER.CODE =" + lcBind + " )";
										} else if (loLdcommon.gnCrossdealerfilter == 1) {
											lcBranchstr = lcBranchstr + " ( BROKERREG.CODE =" + lcBind + " Or CURRENTBROKER.CODE =" + lcBind + " )";
										} else if (loLdcommon.gnTeamleaderfilter == 1) {
											lcBranchstr = lcBranchstr + " ( TEAMLEADERSREG.TEAMLCODE =" + lcBind + " )";
										} else if (loLdcommon.gnIntroducerfilter == 1) {
											lcBranchstr = lcBranchstr + " ( Ldclientregister.INTRODUCERCODE =" + lcBind + " )";
										} else {
											lcBranchstr = lcBranchstr + " ( Ldclientregister.Relationship =" + lcBind + " )";
										}
										// A blank next code ends the group, the same way it ends
										// the sub-branch list.
										if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1) {
											if ((loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)) {
												lcBranchstr += " OR ";
											} else {
												lcBranchstr += ")";
												break;
											}
										}
									}
								}
							} else {
								// :pFirmnumber here is not added to the list at this point; it is
								// bound once, further down, and serves both this subquery and the
								// main WHERE clause.
								lcBranchstr = " And (exists(Select * From loanmanagement Inner Join Loanauth On " + "Loanmanagement.Firmnumber = Loanauth.Firmnumber And Loanmanagement.Loanno =Loanauth.Loanno " + "where loanmanagement.firmnumber=:pFirmnumber and Loanauth.user_id=:pUserid";
								loParameters.Add(new OracleParameter("pUserid", loLdcommon.gcUserid));
								lcBranchstr = lcBranchstr + " And Loanmanagement.Status = 'O' And ( BrokerReg.Firmnumber = Loanmanagement.Firmnumber) and (BrokerReg.Code=Loanmanagement.Brokercode or CurrentBroker.Code=Loanmanagement.Brokercode) and (ldclientregister.clientid=loanMANAGEMENT.clientid) and (BrokerReg.Code=Loanauth.brokercode or CurrentBroker.Code=Loanauth.brokercode))" + ")";
							}
						} else {
							// A non-sub-HO login is limited to its own branch code.
							lcBranchstr = " And Ldclientregister.subbranchcode   IN ( :pBranchcode)";
							loParameters.Add(new OracleParameter("pBranchcode", loLdcommon.gcBranchcode));
						}
					}
				}
				//to get loan details
				string lcSqlstring = null;
				// Oracle treats NULL as empty in ||, so a loan with no dealer gets a DEALERNAME of
				// " " rather than NULL; the trim after the fill reduces it to "".
				lcSqlstring = "Select BROKERREG.FIRSTNAME||' '||BROKERREG.LASTNAME as DEALERNAME,";
				lcSqlstring += " TEAMLEADERSREG.FIRSTNAME ||' '|| TEAMLEADERSREG.LASTNAME as TEAMLEADERNAME,";
				lcSqlstring += " RTRIM(BROKERREG.ADR1)||' '||RTRIM(BROKERREG.adr2)||' '||RTRIM(broKERreg.adr3)||' '||RTRIM(bROKERreg.adr4)||' '||RTRIM(broKERreg.LANDMARK)||' '||RTRIM(bROKERreg.AREA) as DEALERADDRESS,";
				lcSqlstring += " Ldclientregister.clientidext ,Ldclientregister.PG ,BROKERREG.CODE as DEALERCODE ,Ldclientregister.clientname ,to_char(loanmanagement.loanamount,'9999999999.99') loanamount ,";
				lcSqlstring += " to_char(LOANMANAGEMENT.LOANDATE,'DD/MM/YYYY') as LOANDATE,";
				lcSqlstring += " Loanmanagement.LOANNO||LOANMANAGEMENT.LOANRENEWNO as Loanno , LOANtransactions.vouchernumber,Aadhaaracknowledge.AADHARNO,Ldclientregister.PANNO,Ldclientregister.DRIVINGLICNO,Ldclientregister.RATIONCARDNO,Ldclientregister.VOTERIDNO,Ldclientregister.DATEOFBIRTH,";
				lcSqlstring += " Ldclientregister.AADARENROLLNO,Ldclientregister.MOBILE,Ldclientregister.EMAIL,address(ldclientregister.firmnumber,'',ldclientregister.clientid,'','EN','USA',' ',1)  as Address ";
				lcSqlstring += " from Loantransactions  inner join loanmanagement   on ( Loantransactions.firmnumber = Loanmanagement.firmnumber )  ";
				lcSqlstring += " And (Loantransactions.loanno = Loanmanagement.loanno )  ";
				lcSqlstring += " inner join ldclientregister  on ( Ldclientregister.firmnumber = Loanmanagement.firmnumber ) ";
				// This is an inner join, so clients with no Aadhaaracknowledge row are dropped
				// from the result.
				lcSqlstring += " And (Ldclientregister.clientid = Loanmanagement.clientid)  inner join Aadhaaracknowledge    on ( ldclientregister.firmnumber = Aadhaaracknowledge.firmnumber ) ";
				lcSqlstring += "and ( ldclientregister.clientid=Aadhaaracknowledge.clientid) ";
				lcSqlstring += " Left outer join brokerreg on  BrokerReg.Firmnumber = loanmanagement.firmnumber  ";
				lcSqlstring += " and (BrokerReg.Code=Loanmanagement.Brokercode) ";
				lcSqlstring += " Left outer join brokerreg CurrentBroker  on  CurrentBroker.Firmnumber = loanmanagement.firmnumber ";
				lcSqlstring += " and ( CurrentBroker.Code=Loanmanagement.currentbrokercode)  ";

				lcSqlstring += " LEFT OUTER JOIN TEAMLEADERSREG ON ( LDCLIENTREGISTER.FIRMNUMBER=TEAMLEADERSREG.FIRMNUMBER AND TEAMLEADERSREG.TEAMLCODE =BROKERREG.TEAMLCODE) ";
				lcSqlstring += "  where ldclientregister.firmnumber = :pFirmnumber ";
				loParameters.Add(new OracleParameter("pFirmnumber", loLdcommon.gcFirmnumber));
				// The financial year and both dates go into the SQL as literals, not as binds.
				lcSqlstring = lcSqlstring + " and Loantransactions.Financialyear = '" + loLdcommon.gnFinancialyear.ToString() + "'";
				lcSqlstring += "and Loantransactions.vouchertype ='30' " + "And Loantransactions.subvouchertype <> '33' ";
				lcSqlstring += "and Loantransactions.finsep ='1'  and(Loanmanagement.Cashorcheque ='0' or Loanmanagement.Cashorcheque ='2')" + " and Loantransactions.vouchernumber not like '%MIG%'";

				lcSqlstring += " and (Loantransactions.chqbounceyesno='1' or Loantransactions.chqbounceyesno='0' )";
				// Both date bounds are inclusive, and the dd/MM/yyyy .NET format matches the
				// to_date mask.
				lcSqlstring = lcSqlstring + " and Loantransactions.bankvoucherdate >= to_date('" + tdStartdate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy')";
				lcSqlstring = lcSqlstring + "  and Loantransactions.bankvoucherdate <= to_date('" + tdEnddate.ToString("dd/MM/yyyy") + "','dd/MM/yyyy')";
				// Appending last keeps the branch conditions inside the same WHERE clause.
				lcSqlstring += lcBranchstr;
				OracleCommand loCommand = new OracleCommand(lcSqlstring, loLdcommon.gcConn);
				// Binding by name is required because parameters are added in a different order
				// than they appear in the SQL text, for example pFirmnumber comes after the branch
				// binds.
				loCommand.BindByName = true;
				foreach (OracleParameter loParameter in loParameters) {
					loCommand.Parameters.Add(loParameter);
				}
				// The adapter is kept on the shared object so the finally block can dispose it.
				loLdcommon.moDataadapter = new OracleDataAdapter(loCommand);
				loLdcommon.moDataadapter.Fill(loDatatable);
				if ((loDatatable.Rows.Count > 0)) {
					int lnDatasessionid = 0;
					string lcClientidext = string.Empty;
					string lcDealercode = string.Empty;
					string lcDealername = string.Empty;
					string lcTeamleadername = string.Empty;
					for (int m = 0; m <= loDatatable.Rows.Count - 1; m++) {
						// A DBNull PG makes Convert.ToInt32 throw, which sends the call to the
						// catch block.
						if (Convert.ToInt32(loDatatable.Rows[m]["PG"]) == 1) {
							// lnDatasessionid stays 0 for every row.
							lcClientidext = EncryptDecrypt(loDatatable.Rows[m]["CLIENTIDEXT"].ToString(), lnDatasessionid, loLdcommon);
							lcDealercode = EncryptDecrypt(loDatatable.Rows[m]["DEALERCODE"].ToString(), lnDatasessionid, loLdcommon);
							lcDealername = EncryptDecrypt(loDatatable.Rows[m]["DEALERNAME"].ToString(), lnDatasessionid, loLdcommon);
							lcTeamleadername = EncryptDecrypt(loDatatable.Rows[m]["TEAMLEADERNAME"].ToString(), lnDatasessionid, loLdcommon);
						} else {
							// Convert.ToString turns DBNull into "", so the Trim calls below
							// cannot hit null here.
							lcClientidext = Convert.ToString(loDatatable.Rows[m]["CLIENTIDEXT"]);
							lcDealercode = Convert.ToString(loDatatable.Rows[m]["DEALERCODE"]);
							lcDealername = Convert.ToString(loDatatable.Rows[m]["DEALERNAME"]);
							lcTeamleadername = Convert.ToString(loDatatable.Rows[m]["TEAMLEADERNAME"]);
						}

						// Results are written back into the same rows, so the returned table has
						// the same columns as the query.
						loDatatable.Rows[m]["CLIENTIDEXT"] = lcClientidext.Trim();
						loDatatable.Rows[m]["DEALERCODE"] = lcDealercode.Trim();
						loDatatable.Rows[m]["DEALERNAME"] = lcDealername.Trim();
						loDatatable.Rows[m]["TEAMLEADERNAME"] = lcTeamleadername.Trim();
					}
				}
				lcSqlstring = null;

				// Closing here is followed by disposal in finally.
				if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}

				return loDatatable;
			} catch (Exception ex) {
				int nErrline = 0;
				if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, "line [0-9]+")) {
					if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line [0-9]+").Index > 0) {
						// The digits that follow the word "line".
						nErrline = Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(ex.StackTrace, "line ([0-9]+)").Groups[1].Value);
					}
				}
				// The message joins the exception text, the method name and that number, using the
				// module's prefix strings.
				loLdcommon.gcErrormessage = modLoandsmart.gcERRORWHILEFILL + ex.Message + Environment.NewLine + modLoandsmart.gcERRORLINENO + System.Reflection.MethodBase.GetCurrentMethod().Name + modLoandsmart.gcATLINENUMBER + nErrline;
				// The connection is closed before logging.
				if (loLdcommon.gcConn.State == ConnectionState.Open) {
					loLdcommon.gcConn.Close();
				}
				//to write log to error_log table
				loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, "");

				// A null return tells the caller to read gcErrormessage.
				return null;
				//to clean the memories
			} finally {
				// This also runs after the early returns, which come before the adapter is created.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				// The connection is disposed and cleared on every path, early returns included, so
				// gcConn is null once this method returns.
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
		}
	}
}
