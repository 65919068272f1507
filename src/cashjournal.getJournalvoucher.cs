/*
 * Builds one Oracle SELECT from fragments chosen by the caller's flags and by session state in
 * loLdcommon, runs it on loLdcommon.gcConn, and returns the filled DataTable, or null after
 * recording gcErrormessage. The fragments are the branch scope, cash/bank code, date range, firm,
 * exchange, branch, special JV, zone and region conditions. The absolute value of tnAngleselection
 * picks one of four base queries (1, 2 and 5 together, 3, 4), and each query splices in only some
 * of those fragments. After the fill, every row's firm fields go through EncryptDecrypt when
 * firmnumberstatus is 1, and are then written back or packed into agencyname. The connection must
 * already be open on entry, and the finally block disposes it and sets gcConn to null on every
 * path, so each call needs a freshly opened connection.
 */
using Ldcommon;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

namespace cashandjournal
{
	public partial class cashjournal : BLL.BllDisposable
	{
		/// <summary>
		/// tnAngleselection chooses the query shape, and its sign is dropped for query building but
		/// kept for row post-processing. tcMainstring and tcSubstring are appended verbatim into
		/// the WHERE text of every query, so they must start with " and ". tnDatasessionid is only
		/// handed on to EncryptDecrypt.
		/// </summary>
		public DataTable getJournalvoucher(int tnAngleselection, string tcMainstring, string tcSubstring, string tcBackend, int tnIgnorestartdate, int tnIgnorefirmnumber, DateTime tdStartdate, DateTime tdEnddate, int tnParticularexchange, string tcExchangefilter, int tnParticularbranch, string tcBranchfilter, int tnSpecialjv, int tnDatasessionid, int tnEntireZone, string tcZonefilter, int tnEntireregion, string tcRegionfilter, string tcFirmfilter, ldclasslibrary loLdcommon, string tcFiltercriteria)
		{
			// Declared outside the try so the catch block can pass whatever SQL had been built so
			// far to WriteToErrorLog.
			string text = string.Empty;
			DataTable result = default(DataTable);
			try
			{
				// XOR is true only when process and OS bitness differ, which in practice means a
				// 32-bit process on a 64-bit OS. In that case the connection is closed and null is
				// returned without running any query.
				if (Environment.Is64BitOperatingSystem ^ Environment.Is64BitProcess)
				{
					loLdcommon.gcErrormessage = "This application must be run as a 64-bit process on a 64-bit operating system.";
					if (loLdcommon.gcConn.State == ConnectionState.Open)
					{
						loLdcommon.gcConn.Close();
					}
					result = null;
				}
				else if (loLdcommon.gcConn.State != ConnectionState.Open)
				{
					// The method never opens the connection itself, so a closed connection ends
					// the call here with null. The finally block still disposes the connection.
					loLdcommon.gcErrormessage = "The database connection is not open.";
					result = null;
				}
				else
				{
					// Stays empty, meaning no branch restriction, unless the login branch id
					// starts with "S" and is not exactly "S0000". CompareString with TextCompare
					// false is a case-sensitive binary comparison. An empty gcBranchid makes
					// Substring throw, and the catch then returns null.
					string lcBranchho = string.Empty;
					if (Operators.CompareString(loLdcommon.gcBranchid.Substring(0, 1), "S", TextCompare: false) == 0 && Operators.CompareString(loLdcommon.gcBranchid, "S0000", TextCompare: false) != 0)
					{
						// A login with gnSubho 1 is scoped to a list of branches (gaSubbranchho).
						// Any other S-branch login is scoped to its single gcBranchcode in the
						// else branches below.
						if (loLdcommon.gnSubho == 1)
						{
							int lnCounter = 0;
							// A list longer than 75 entries is replaced by a "like 'S%'" pattern
							// plus firm and user conditions, unless the login is individual. For
							// example, 80 entries take this path and 75 entries get the explicit
							// list built below.
							if (loLdcommon.gaSubbranchho.Length > 75 && loLdcommon.gnIndividuallogin != 1)
							{
								if (tnAngleselection == 4)
								{
									// Selection 4 reads from aih_rect_bill_hdr_bank, so the branch
									// column is taken from that table rather than from
									// adm_branchmaster.
									lcBranchho = " and aih_rect_bill_hdr_bank.branchcode like 'S%' ";
									lcBranchho = lcBranchho + " and adm_firmmaster.firmnumber ='" + loLdcommon.gcFirmnumber + "' and adm_userrightsho.userid = '" + loLdcommon.gcUserid + "' ";
									lcBranchho += " and Nvl(aih_rect_bill_hdr.Deleteflag,'N')<>'Y' ";
								}
								else
								{
									lcBranchho = " and adm_branchmaster.branchcode like 'S%' ";
									lcBranchho = lcBranchho + " and adm_firmmaster.firmnumber ='" + loLdcommon.gcFirmnumber + "' and adm_userrightsho.userid = '" + loLdcommon.gcUserid + "' ";
									lcBranchho += " and Nvl(aih_rect_bill_hdr.Deleteflag,'N')<>'Y' ";
								}
							}
							else
							{
								// Produces " and ( col in ('A') or col in ('B') ) ". For
								// gaSubbranchho {"S01","S02",""}, the loop appends S01 and adds "
								// or " because "S02" is not blank. It then appends S02 and stops
								// because the next entry is blank.
								lcBranchho = " and (";
								lnCounter = 0;
								for (; lnCounter <= loLdcommon.gaSubbranchho.Length - 1; lnCounter++)
								{
									lcBranchho = ((tnAngleselection != 4) ? (lcBranchho + " adm_branchmaster.branchcode in ('" + loLdcommon.gaSubbranchho[lnCounter] + "') ") : (lcBranchho + " aih_rect_bill_hdr_bank.branchcode in ('" + loLdcommon.gaSubbranchho[lnCounter] + "') "));
									// Looks ahead one entry. A blank or whitespace-only next entry
									// ends the list, so the array may be padded with trailing
									// blanks. The last real entry never gets a trailing " or ".
									if (lnCounter + 1 <= loLdcommon.gaSubbranchho.Length - 1)
									{
										if (Operators.CompareString(loLdcommon.gaSubbranchho[lnCounter + 1].Trim(), string.Empty, TextCompare: false) != 0)
										{
											lcBranchho += " or ";
											continue;
										}
										break;
									}
								}
								lcBranchho += ") ";
								// Adds a second OR group from gaSubbranchcode when any hierarchy
								// filter flag is set. Only the first flag set, in the order of the
								// if-chain below, decides which column every code is compared
								// with.
								if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
								{
									lnCounter = 0;
									lcBranchho += " and (";
									lnCounter = 0;
									// Uses the same look-ahead joining as the branch loop, so
									// trailing blank codes end the group.
									for (; lnCounter <= loLdcommon.gaSubbranchcode.Length - 1; lnCounter++)
									{
										if (loLdcommon.gnFamilyfilter == 1)
										{
											lcBranchho = lcBranchho + " adm_branchmaster.familycode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										else if (loLdcommon.gnSubFamilyfilter == 1)
										{
											lcBranchho = lcBranchho + " adm_branchmaster.subfamilycode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										else if (loLdcommon.gnDealerfilter == 1)
										{
											lcBranchho = lcBranchho + " adm_branchmaster.dealercode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										else if (loLdcommon.gnCurDealerfilter == 1)
										{
											lcBranchho = lcBranchho + " adm_branchmaster.curdealercode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										else if (loLdcommon.gnCrossdealerfilter == 1)
										{
											// The cross-dealer filter requires the same code to
											// match both the branch dealer code and the firm's
											// cross-dealer column.
											lcBranchho = lcBranchho + " adm_branchmaster.dealercode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' and adm_firmmaster.tradeassoccrossdealer = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										else if (loLdcommon.gnTeamleaderfilter == 1)
										{
											lcBranchho = lcBranchho + " adm_firmmaster.teamleadercode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										else if (loLdcommon.gnIntroducerfilter == 1)
										{
											lcBranchho = lcBranchho + " adm_firmmaster.introducercode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										else
										{
											// Reached only when none of the seven flags tested
											// above is set. The outer condition then means
											// gnRelationshipfilter is the flag in force, so the
											// relationship filter compares codes with
											// departmentcode.
											lcBranchho = lcBranchho + " adm_branchmaster.departmentcode = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' ";
										}
										if (lnCounter + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
										{
											if (Operators.CompareString(loLdcommon.gaSubbranchcode[lnCounter + 1].Trim(), string.Empty, TextCompare: false) != 0)
											{
												lcBranchho += " or ";
												continue;
											}
											break;
										}
									}
									lcBranchho += ") ";
								}
							}
						}
						else if (tnAngleselection == 4)
						{
							// A non-sub-HO S-branch login sees only its own branch, and selection
							// 4 again uses the bank header's branchcode.
							lcBranchho = " and aih_rect_bill_hdr_bank.branchcode='" + loLdcommon.gcBranchcode + "' ";
						}
						else
						{
							lcBranchho = " and adm_branchmaster.branchcode='" + loLdcommon.gcBranchcode + "' ";
						}
					}
					// Maps an exact, case-sensitive tcFiltercriteria string to one cashbankcode
					// literal. The criteria strings are all distinct, so at most one of the
					// independent ifs matches. An unrecognised or empty criteria leaves the
					// condition empty, meaning no cash/bank restriction. Only the selection 1
					// query appends this condition.
					string lcCashbankcondition = string.Empty;
							if (Operators.CompareString(tcFiltercriteria, "M-MRSHG-V-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'II' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-MRPMT-V-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'IB' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "U-CERTF-N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'UU' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-CHQRT-N|N-CASH", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'CR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "D-DDRFT-N|N-CASH", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'DR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "F-FDRCT-N|N-CASH", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'FR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "I-INTRA-N|N-CASH", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'IR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-PAYIN-N|N-CASH", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'PR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-MRPMT-V-DDFT|B_CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'BD' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-MRPMT-V-DDFT|S_CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'SB' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "O-OTHER-N|N-N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'OO' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-PAYBL-V-DDCRD-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'PP' ";
							}
							// Even the "ALL" criteria maps to a specific stored code ('AA') rather
							// than removing the restriction.
							if (Operators.CompareString(tcFiltercriteria, "ALL|ALL|ALL-ALL", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'AA' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "D-DULY-N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'DD' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-CANCL-Y-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'CC' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "N-NORML-N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'NN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRSHG-C-CASH|N-N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'CI' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRPMT-CP-CASH|N_N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'CO' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRPMT-P-ADJST|CP_N-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'PC' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRSHG-S-ADJST|RC_N-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'RS' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "ADJTR-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'AN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "FLRDG-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'FN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "ETRANSFER-N|N-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'EE' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "F-FLRDG-N|N-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'FD' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "G-TRGST-N|N-N", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'GG' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "CLJNL-N|N|I-CHQRT-CC", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'JJ' ";
							}
							// This criteria maps to the same code 'II' as "M-MRSHG-V-CHQ" above.
							if (Operators.CompareString(tcFiltercriteria, "RSCRJ-N|N|C-CASH-II", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'II' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-JBLET-N|N-CHQRT", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'UN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-JDUTY-N|N-CHQRT", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'UV' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRPMT-CSI-CHQ|N-N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'CS' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-PAYBL-CSI-CHQ|N-N-CHQ", TextCompare: false) == 0)
							{
								lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'CP' ";
							}
						// Checked after every other criteria, but a match still only overwrites an
						// empty condition, because no two criteria strings are equal.
						if (Operators.CompareString(tcFiltercriteria, "ALL|ALL|ALL_ALL_WITHOUT_LIEN", TextCompare: false) == 0)
						{
							lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'AL' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "C-CASH-N-CHQ", TextCompare: false) == 0)
						{
							lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'CA' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "BP-BAWARDI-P|N-N-CHQ", TextCompare: false) == 0)
						{
							lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'BB' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "M-MRSHG_ESIGN-V-CHQ", TextCompare: false) == 0)
						{
							lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'MS' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "M-MRSHG-FRACTIONAL_SHARES-V-CHQ", TextCompare: false) == 0)
						{
							lcCashbankcondition = " and aic_rect_bill_det.cashbankcode = 'FS' ";
						}
					DataTable dataTable = new DataTable();
					string lcDatecondition = string.Empty;
					string lcFirmcondition = string.Empty;
					// The date and firm fragments are keyed on the absolute selection, so -1
					// builds the same conditions as 1.
					if (Math.Abs(tnAngleselection) == 1)
					{
						// With tnIgnorestartdate 1, only an upper bound on timestamp applies.
						// Otherwise both dateofproceeds_dd and timestamp must fall between start
						// and end. The dd-MMM-yyyy text carries no time, so to_date gives
						// midnight, and a timestamp of 10:00 on the end day is greater than the
						// bound and falls outside.
						if (tnIgnorestartdate == 1)
						{
							lcDatecondition = " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						else
						{
							lcDatecondition = " and aih_rect_bill_hdr.dateofproceeds_dd >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " and aih_rect_bill_hdr.dateofproceeds_dd <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " AND aih_rect_bill_hdr.timestamp >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						// With tnIgnorefirmnumber 0, the firm column is compared as text against
						// the login firm with ">". Otherwise the firms listed in tcFirmfilter are
						// excluded, with ToSqlList's output placed between the literal (' and ').
						lcFirmcondition = ((tnIgnorefirmnumber == 0) ? (" and aih_rect_bill_hdr.firmnumber >'" + loLdcommon.gcFirmnumber + "' ") : (" and aih_rect_bill_hdr.firmnumber not in ('" + ToSqlList(tcFirmfilter) + "') "));
					}
					else if (Math.Abs(tnAngleselection) == 2 || Math.Abs(tnAngleselection) == 3 || (Math.Abs(tnAngleselection) == 1) | (Math.Abs(tnAngleselection) == 5))
					{
						// Used for selections 2, 3 and 5. The same date bounds apply, but null
						// dateofproceeds_dd or timestamp rows are also excluded explicitly.
						if (tnIgnorestartdate == 1)
						{
							lcDatecondition = " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition += " and aih_rect_bill_hdr.dateofproceeds_dd is not null ";
							lcDatecondition += " and aih_rect_bill_hdr.timestamp is not null ";
						}
						else
						{
							lcDatecondition = " and aih_rect_bill_hdr.dateofproceeds_dd >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " and aih_rect_bill_hdr.dateofproceeds_dd <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " AND aih_rect_bill_hdr.timestamp >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition += " and aih_rect_bill_hdr.timestamp is not null ";
							lcDatecondition += " and aih_rect_bill_hdr.dateofproceeds_dd is not null ";
						}
						lcFirmcondition = ((tnIgnorefirmnumber == 0) ? (" and aih_rect_bill_hdr.firmnumber >'" + loLdcommon.gcFirmnumber + "' ") : (" and aih_rect_bill_hdr.firmnumber not in ('" + ToSqlList(tcFirmfilter) + "') "));
						// Further limits selections 2, 3 and 5 to bills whose header firm appears
						// as firmnumber_cg on a ledger row with the same firm, bill number and
						// department code.
						lcFirmcondition += " and aih_rect_bill_hdr.firmnumber in(select aih_rect_bill_ledger.firmnumber_cg from aih_rect_bill_ledger where aih_rect_bill_ledger.firmnumber=aih_rect_bill_hdr.firmnumber and aih_rect_bill_ledger.billnumber=aih_rect_bill_hdr.billnumber and aih_rect_bill_ledger.departmentcode=aih_rect_bill_hdr.departmentcode) ";
					}
					else if (tnAngleselection == 4)
					{
						if (tnIgnorestartdate == 1)
						{
							lcDatecondition = " and aih_rect_bill_hdr_bank.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						else
						{
							lcDatecondition = " and aih_rect_bill_hdr_bank.dateofproceeds_dd >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " and aih_rect_bill_hdr_bank.dateofproceeds_dd <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " AND aih_rect_bill_hdr_bank.timestamp >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							lcDatecondition = lcDatecondition + " and aih_rect_bill_hdr_bank.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						// Both not-null checks are added for selection 4 whether or not the start
						// date is ignored.
						lcDatecondition += " and aih_rect_bill_hdr_bank.dateofproceeds_dd is not null ";
						lcDatecondition += " and aih_rect_bill_hdr_bank.timestamp is not null ";
						// For selection 4, ignoring the firm number adds no firm condition at all.
						// Otherwise both the firm and the firm_cg columns must compare greater
						// than the login firm.
						lcFirmcondition = ((tnIgnorefirmnumber != 0) ? "" : (" and aih_rect_bill_hdr_bank.firmnumber >'" + loLdcommon.gcFirmnumber + "' and aih_rect_bill_hdr_bank.firmnumber_cg >'" + loLdcommon.gcFirmnumber + "' "));
					}
					string lcExchangecondition = "";
					if (tnParticularexchange == 1)
					{
						// Only used when tnParticularexchange is exactly 1. Any other value leaves
						// exchanges unrestricted.
						lcExchangecondition = " and adm_exchangemaster.exchangecode in ('" + ToSqlList(tcExchangefilter) + "') ";
					}
					string lcBranchcondition = string.Empty;
					if (tnParticularbranch == 1)
					{
						// The branch list is appended in the selection 2/5, 3 and 4 queries but
						// not in selection 1.
						lcBranchcondition = " and adm_branchmaster.branchcode in ('" + ToSqlList(tcBranchfilter) + "') ";
					}
					string lcSpecialjvcondition = string.Empty;
					if (tnSpecialjv == 1)
					{
						// The special JV condition names aih_rect_bill_hdr, which each of the four
						// queries joins or selects from.
						lcSpecialjvcondition = " and aih_rect_bill_hdr.specialjv='Y' ";
					}
					string lcExchangejoin = string.Empty;
					string lcExchangejoincondition = string.Empty;
					string lcZonecondition = string.Empty;
					string lcRegioncondition = string.Empty;
					// A zone filter (tnEntireZone 0) needs adm_exchangemaster joined a second time
					// under the alias exmast. Only the selection 2/5 and 3 queries splice in
					// lcExchangejoin and the zone and region conditions, so selections 1 and 4
					// ignore zone and region.
					if (tnEntireZone == 0)
					{
						lcExchangejoin += " inner join adm_exchangemaster exmast on adm_branchmaster.exchangecode=exmast.exchangecode ";
						lcExchangejoincondition += " and exmast.exchangecode is not null ";
						lcExchangejoincondition += " and nvl(exmast.invalid,'N')='N' ";
						lcExchangejoincondition += " and exmast.zone is not null ";
						lcExchangejoincondition += " and exmast.region is not null ";
						lcZonecondition = " and exmast.zone in ('" + ToSqlList(tcZonefilter) + "') ";
					}
					if (tnEntireregion == 0)
					{
						// When the zone branch already added the exmast join, only the region
						// condition is added, so the alias is never joined twice.
						if (tnEntireZone == 0)
						{
							lcRegioncondition = " and exmast.region in ('" + ToSqlList(tcRegionfilter) + "') ";
						}
						else
						{
							// A region-only filter adds the same exmast join itself. The zone and
							// region not-null checks are left out here.
							lcExchangejoin += " inner join adm_exchangemaster exmast  on adm_branchmaster.exchangecode=exmast.exchangecode ";
							lcExchangejoincondition += " and exmast.exchangecode is not null ";
							lcExchangejoincondition += " and nvl(exmast.invalid,'N')='N' ";
							lcRegioncondition = " and exmast.region in ('" + ToSqlList(tcRegionfilter) + "') ";
						}
					}
					// Values whose absolute value is outside 1 to 5 match no case and leave text
					// empty before the fill.
					switch (Math.Abs(tnAngleselection))
					{
					case 1:
						// One row per bill detail. Journalvoucherdate falls back to the detail's
						// cr_dd when dateofproceeds_dd is null. The amount comes from the database
						// function gettsxnamount, and serialnumber numbers rows by firm number.
						text = "select aih_rect_bill_hdr.agencycode,aih_rect_bill_hdr.agencyname,decode(aih_rect_bill_hdr.dateofproceeds_dd,null,to_char(aih_rect_bill_det.cr_dd,'dd/mm/yyyy'),to_char(aih_rect_bill_hdr.dateofproceeds_dd,'dd/mm/yyyy')) as Journalvoucherdate,aih_rect_bill_hdr.billnumber,aih_rect_bill_hdr.firmnumber,aih_rect_bill_hdr.investorname, gettsxnamount(aih_rect_bill_hdr.departmentcode, aih_rect_bill_hdr.BILLNUMBER,aih_rect_bill_det.cr_dd,'') as amount,aix_all_retailer.aadharcardnumber,aih_rect_bill_hdr.remark1||' '||aih_rect_bill_hdr.remark2 as remarks, row_number() over (Order by aih_rect_bill_hdr.firmnumber) as serialnumber,aih_rect_bill_hdr.Timestamp,aih_rect_bill_hdr.Lastupdated,aih_rect_bill_hdr.Createmodified,aih_rect_bill_hdr.Invalid,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname  from aih_rect_bill_hdr inner join aix_all_retailer on aih_rect_bill_hdr.firmnumber=aix_all_retailer.firmnumber inner join aih_rect_bill_det on aih_rect_bill_det.billnumber=aih_rect_bill_hdr.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr.branchcode and adm_branchmaster.agencycode=aih_rect_bill_hdr.agencycode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join adm_firmmaster on aih_rect_bill_hdr.firmnumber=adm_firmmaster.firmnumber ";
						// Appended straight after the left join's ON clause, so this test becomes
						// part of the adm_firmmaster join condition rather than a WHERE filter.
						// Firms with another parent therefore leave the firm columns null instead
						// of dropping the row.
						text = text + " and adm_firmmaster.parentfirmnumber='" + loLdcommon.gcFirmnumber + "' ";
						text += " inner join aih_rect_bill_hdr_bank on aih_rect_bill_hdr_bank.billnumber=aih_rect_bill_hdr.billnumber and aih_rect_bill_hdr_bank.status='21' ";
						// Likewise extends the ON clause of the aih_rect_bill_hdr_bank inner join,
						// which keeps only bills with a status '21' bank row for this parent firm.
						text = text + " and aih_rect_bill_hdr_bank.parentfirmnumber='" + loLdcommon.gcFirmnumber + "' ";
						text += " left join aic_rect_bill_det on aic_rect_bill_det.billnumber=aih_rect_bill_hdr.billnumber ";
						// Excludes a fixed list of department values and any row flagged as
						// user-generated, blocked or ECM. nvl makes a null flag count as 'N', so
						// such rows are kept.
						text = text + " where aih_rect_bill_hdr.depositrefnumber!='XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX' and (aih_rect_bill_hdr.department <> 'MBC' and aih_rect_bill_hdr.department <> 'BIP' and aih_rect_bill_hdr.department <> 'BDD' and aih_rect_bill_hdr.department <> 'BAW' and aih_rect_bill_hdr.department <> 'TMP' and aih_rect_bill_hdr.department <> 'BIC' and aih_rect_bill_hdr.department <> 'FBR' and aih_rect_bill_hdr.department <> 'FTF' and aih_rect_bill_hdr.department <> 'BFR' and aih_rect_bill_hdr.department <> 'BFD' and aih_rect_bill_hdr.department <> 'FOM' and aih_rect_bill_hdr.department <> 'AOF' and aih_rect_bill_hdr.department <> 'ATF' and aih_rect_bill_hdr.department <> 'FAR' and aih_rect_bill_hdr.department <> 'TRF' and aih_rect_bill_hdr.department <> 'TOI' and aih_rect_bill_hdr.department <> 'TRN' and aih_rect_bill_hdr.department <> 'PAN' and aih_rect_bill_hdr.department <> 'FIF' and aih_rect_bill_hdr.department <> 'FGN' and aih_rect_bill_hdr.department <> 'PNF' and aih_rect_bill_hdr.department <> 'BLB' and aih_rect_bill_hdr.department <> 'BLS') and nvl(aih_rect_bill_hdr.USER_GENERATED_BILL,'N')='N' and nvl(aih_rect_bill_hdr.blocked,'N')='N' and nvl(aih_rect_bill_hdr.ECM_USER,'N')='N' " + lcDatecondition + lcFirmcondition + tcMainstring + tcSubstring + lcExchangecondition;
						// The branch scope and cash/bank code come last. The cash/bank condition
						// relies on the aic_rect_bill_det left join added above.
						text = text + lcBranchho + lcCashbankcondition;
						// The financial year is compared as an unquoted number, taken from the
						// session's gnFinancialyear.
						text = text + " and aih_rect_bill_hdr.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						break;
					case 2:
					case 5:
					{
						string str = "";
						text = "select " + str + " ";
						// Reads from the bank header. The amount is the left-joined detail's cr
						// with nvl turning a missing detail into 0, and aadharcardnumber is
						// returned as an empty literal.
						text += "aih_rect_bill_hdr_bank.agencycode,aih_rect_bill_hdr_bank.agencyname,aih_rect_bill_hdr_bank.billnumber,aih_rect_bill_hdr_bank.firmnumber,aih_rect_bill_hdr_bank.investorname, nvl(aic_rect_bill_det.cr,0) as amount, '' as aadharcardnumber,aih_rect_bill_hdr_bank.remarks, row_number() over (Order by aih_rect_bill_hdr_bank.firmnumber) as serialnumber,aih_rect_bill_hdr_bank.Timestamp,aih_rect_bill_hdr_bank.Lastupdated,aih_rect_bill_hdr_bank.Createmodified,aih_rect_bill_hdr_bank.Invalid,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname ";
						// lcExchangejoin is placed among the joins so the exmast alias exists
						// before the WHERE conditions that reference it.
						text = text + " from aih_rect_bill_hdr_bank inner join aih_rect_bill_hdr on aih_rect_bill_hdr.billnumber=aih_rect_bill_hdr_bank.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr_bank.branchcode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join aic_rect_bill_det on aic_rect_bill_det.billnumber=aih_rect_bill_hdr_bank.billnumber left join adm_firmmaster on aih_rect_bill_hdr_bank.firmnumber=adm_firmmaster.firmnumber " + lcExchangejoin;
						// Only bank header rows with status '21' are listed.
						text = text + " where aih_rect_bill_hdr_bank.status='21' " + lcDatecondition;
						text = text + lcFirmcondition + tcMainstring + tcSubstring + lcExchangecondition + lcBranchho;
						// lcBranchho is appended a second time here. Repeating the same AND
						// condition does not change which rows match.
						text = text + lcBranchho + lcBranchcondition + lcSpecialjvcondition + lcExchangejoincondition + lcZonecondition + lcRegioncondition;
						text = text + " and aih_rect_bill_hdr_bank.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						// Only this selection orders the outer result, by firm number.
						text += " order by aih_rect_bill_hdr_bank.firmnumber";
						break;
					}
					case 3:
						// The window sum gives every row its agency's total credit, and distinct
						// then collapses rows that are identical after the per-bill columns are
						// dropped. For example, agency A with credits 100 and 50 for one firm
						// yields a single row with amount 150.
						text = "select distinct aih_rect_bill_hdr.agencycode,aih_rect_bill_hdr.agencyname,sum(aih_rect_bill_det.cr) over (partition by aih_rect_bill_hdr.agencycode) as amount, '' as aadharcardnumber,aih_rect_bill_hdr.firmnumber,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname ";
						text = text + " from aih_rect_bill_hdr inner join aix_all_retailer on aih_rect_bill_hdr.firmnumber=aix_all_retailer.firmnumber inner join aih_rect_bill_det on aih_rect_bill_det.billnumber=aih_rect_bill_hdr.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr.branchcode and adm_branchmaster.agencycode=aih_rect_bill_hdr.agencycode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join adm_firmmaster on aih_rect_bill_hdr.firmnumber=adm_firmmaster.firmnumber " + lcExchangejoin;
						text += " where aih_rect_bill_hdr.depositrefnumber!='XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX' and (aih_rect_bill_hdr.department <> 'MBC' and aih_rect_bill_hdr.department <> 'BIP' and aih_rect_bill_hdr.department <> 'BDD' and aih_rect_bill_hdr.department <> 'BAW' and aih_rect_bill_hdr.department <> 'TMP' and aih_rect_bill_hdr.department <> 'BIC' and aih_rect_bill_hdr.department <> 'FBR' and aih_rect_bill_hdr.department <> 'FTF' and aih_rect_bill_hdr.department <> 'BFR' and aih_rect_bill_hdr.department <> 'BFD' and aih_rect_bill_hdr.department <> 'FOM' and aih_rect_bill_hdr.department <> 'AOF' and aih_rect_bill_hdr.department <> 'ATF' and aih_rect_bill_hdr.department <> 'FAR' and aih_rect_bill_hdr.department <> 'TRF' and aih_rect_bill_hdr.department <> 'TOI' and aih_rect_bill_hdr.department <> 'TRN' and aih_rect_bill_hdr.department <> 'PAN' and aih_rect_bill_hdr.department <> 'FIF' and aih_rect_bill_hdr.department <> 'FGN' and aih_rect_bill_hdr.department <> 'PNF' and aih_rect_bill_hdr.department <> 'BLB' and aih_rect_bill_hdr.department <> 'BLS') and nvl(aih_rect_bill_hdr.USER_GENERATED_BILL,'N')='N' and nvl(aih_rect_bill_hdr.blocked,'N')='N' and nvl(aih_rect_bill_hdr.ECM_USER,'N')='N' ";
						text = text + lcDatecondition + lcFirmcondition + tcMainstring + tcSubstring + lcExchangecondition + lcBranchho;
						text = text + lcBranchho + lcBranchcondition + lcSpecialjvcondition + " " + lcExchangejoincondition + lcZonecondition + lcRegioncondition;
						// Detail rows whose credit is null or zero are dropped before the window
						// sum. A firm with no non-zero credits does not appear at all.
						text += " and nvl(aih_rect_bill_det.cr,0)<>0 ";
						text = text + " and aih_rect_bill_hdr.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						break;
					case 4:
						// firmnumberr takes the firm from one credit-side ledger row of the bill.
						// rownum=1 without ordering means any one matching row may be returned
						// when several exist.
						text = "select distinct(aih_rect_bill_hdr_bank.agencycode),aih_rect_bill_hdr_bank.agencyname,decode(aih_rect_bill_hdr_bank.dateofproceeds_dd,null,to_char(aih_rect_bill_det.cr_dd,'dd/mm/yyyy'),to_char(aih_rect_bill_hdr_bank.dateofproceeds_dd,'dd/mm/yyyy')) as Journalvoucherdate,aih_rect_bill_hdr_bank.billnumber,aih_rect_bill_hdr_bank.firmnumber,(select firmnumber from aih_rect_bill_ledger where billnumber = aih_rect_bill_hdr_bank.billnumber and dc_flag='C' and rownum=1) as firmnumberr,aih_rect_bill_hdr_bank.investorname, gettsxnamount(aih_rect_bill_hdr_bank.departmentcode, aih_rect_bill_hdr_bank.BILLNUMBER,aih_rect_bill_det.cr_dd,'') as amount,'' as aadharcardnumber,aih_rect_bill_hdr_bank.remarks,row_number() over (Order by aih_rect_bill_hdr_bank.firmnumber) as serialnumber,aih_rect_bill_hdr_bank.Timestamp,aih_rect_bill_hdr_bank.Lastupdated,aih_rect_bill_hdr_bank.Createmodified,aih_rect_bill_hdr_bank.Invalid,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname  from aih_rect_bill_hdr_bank inner join aih_rect_bill_hdr on aih_rect_bill_hdr.billnumber=aih_rect_bill_hdr_bank.billnumber inner join aih_rect_bill_det on aih_rect_bill_det.billnumber=aih_rect_bill_hdr_bank.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr_bank.branchcode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join adm_firmmaster on aih_rect_bill_hdr_bank.firmnumber=adm_firmmaster.firmnumber  ";
						text = text + " where aih_rect_bill_hdr_bank.status='21' " + lcDatecondition + lcFirmcondition + lcBranchho;
						text = text + tcMainstring + tcSubstring + lcExchangecondition + lcBranchho + lcBranchcondition + lcSpecialjvcondition;
						// Selection 4 applies the blocked and ECM checks to the bank header, not
						// to aih_rect_bill_hdr.
						text += " and nvl(aih_rect_bill_hdr_bank.blocked,'N')='N' ";
						text += " and nvl(aih_rect_bill_hdr_bank.ECM_USER,'N')='N' ";
						text = text + " and aih_rect_bill_hdr_bank.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						break;
					}
					// The adapter is kept on loLdcommon so the finally block can dispose it
					// whether or not Fill succeeds.
					loLdcommon.moDataadapter = new OracleDataAdapter(text, loLdcommon.gcConn);
					loLdcommon.moDataadapter.Fill(dataTable);
					// Post-processes every fetched row in place. Each query selects
					// firmnumberstatus, firmnumber, franchname, customername and salesexecname,
					// and the loop reads all of them.
					int lnRow = 0;
					while (lnRow <= dataTable.Rows.Count - 1)
					{
						string lcFirmnumber;
						string lcFranchname;
						string lcCustomername;
						string lcSalesexecname;
						// firmnumberstatus is wrapped in nvl(...,0) in every query, so
						// Convert.ToInt32 never sees DBNull, and a firm without a match counts as
						// status 0.
						if (Convert.ToInt32(dataTable.Rows[lnRow]["firmnumberstatus"]) == 1)
						{
							// Each firm field is passed through EncryptDecrypt together with the
							// caller's data session id and loLdcommon.
							lcFirmnumber = EncryptDecrypt(dataTable.Rows[lnRow]["firmnumber"].ToString(), tnDatasessionid, loLdcommon);
							lcFranchname = EncryptDecrypt(dataTable.Rows[lnRow]["franchname"].ToString(), tnDatasessionid, loLdcommon);
							lcCustomername = EncryptDecrypt(dataTable.Rows[lnRow]["customername"].ToString(), tnDatasessionid, loLdcommon);
							lcSalesexecname = EncryptDecrypt(dataTable.Rows[lnRow]["salesexecname"].ToString(), tnDatasessionid, loLdcommon);
						}
						else
						{
							// Convert.ToString turns DBNull from an unmatched left join into an
							// empty string, so the Trim calls below do not fail.
							lcFirmnumber = Convert.ToString(dataTable.Rows[lnRow]["firmnumber"]);
							lcFranchname = Convert.ToString(dataTable.Rows[lnRow]["franchname"]);
							lcCustomername = Convert.ToString(dataTable.Rows[lnRow]["customername"]);
							lcSalesexecname = Convert.ToString(dataTable.Rows[lnRow]["salesexecname"]);
						}
						// Uses the signed selection, so -1 and -3 take the else branch and have
						// their agencyname replaced.
						if (tnAngleselection == 1 || tnAngleselection == 3)
						{
							// Selections 1 and 3 keep the firm fields in their own columns,
							// replacing the fetched values with the processed, trimmed ones.
							dataTable.Rows[lnRow]["firmnumber"] = lcFirmnumber.Trim();
							dataTable.Rows[lnRow]["franchname"] = lcFranchname.Trim();
							dataTable.Rows[lnRow]["customername"] = lcCustomername.Trim();
							dataTable.Rows[lnRow]["salesexecname"] = lcSalesexecname.Trim();
						}
						else
						{
							// The other selections fold the four fields into agencyname joined by
							// "-", for example "F1-NameA-CustB-ExecC", and leave the firmnumber
							// column as fetched.
							dataTable.Rows[lnRow]["agencyname"] = lcFirmnumber.Trim() + "-" + lcFranchname.Trim() + "-" + lcCustomername.Trim() + "-" + lcSalesexecname.Trim();
						}
						lnRow++;
					}
					// The statement is no longer needed once the table is filled, so it is cleared
					// before the table is handed back.
					text = null;
					result = dataTable;
				}
			}
			catch (Exception ex)
			{
				// Stays 0 when the stack trace carries no ":line" marker, which happens when no
				// line information is available.
				int lnLinenumber = 0;
				if (Regex.IsMatch(ex.StackTrace, ":line"))
				{
					if (Regex.Match(ex.StackTrace, ":line").Index > 0)
					{
						// The pattern is anchored at the end of the trace, so it reads the line
						// number of the last frame, which is this method's frame for an exception
						// caught here. TryParse leaves 0 when the last frame has no number.
						int.TryParse(Regex.Match(ex.StackTrace, ":line (\\d+)\\s*$").Groups[1].Value, out lnLinenumber);
					}
				}
				// The message records the method name and the parsed line number, and callers read
				// it from gcErrormessage after a null result.
				loLdcommon.gcErrormessage = "Message : " + ex.Message + Environment.NewLine + "Error occurred in the method : " + MethodBase.GetCurrentMethod().Name + " on line : " + lnLinenumber.ToString();
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				// The user id and login IP are concatenated into one argument. text holds whatever
				// SQL had been built before the failure, possibly empty.
				loLdcommon.WriteToErrorLog("cashjournal.getJournalvoucher", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, text);
				result = null;
			}
			finally
			{
				// Runs on success, failure and early return alike.
				if (loLdcommon.moDataadapter != null)
				{
					loLdcommon.moDataadapter.Dispose();
				}
				loLdcommon.moDataadapter = null;
				// The connection is disposed and cleared on every path, including success, so
				// loLdcommon.gcConn is null after every call.
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
			// The result is null on any failure or failed precondition, and the filled,
			// post-processed table otherwise.
			return result;
		}
	}
}
