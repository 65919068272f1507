/*
 * Builds one Oracle query that lists bill and interest journal lines for a period, then turns each
 * result row into a row naming an expected PDF file path and saying whether that file exists on
 * disk. The single method builds SQL text from session state in loLdcommon (branch lists, firm,
 * financial year) and from SQL fragments the caller passes in. It joins two SELECTs with UNION
 * ALL, fills a DataTable, and maps that into a second table whose columns come from an empty
 * query. It needs loLdcommon.gcConn to be open on entry, and its finally block disposes that
 * connection and the data adapter and sets both to null on every exit, so callers must supply a
 * new connection before the next call. Failures set gcErrormessage and return null.
 */
using System;

namespace cashandjournal {
	public partial class cashjournal : BLL.BllDisposable {
		#region Debitcreditdigitalclifilter
		/// <summary>
		/// Returns a new DataTable with one row per matched bill or interest line, or null when the
		/// connection is not open, the process is 32-bit on a 64-bit OS, the query returns no rows,
		/// or any exception is thrown. In each null case the reason is left in
		/// loLdcommon.gcErrormessage. tcFirmfilter and tcExchangefilter must be comma lists wrapped
		/// in one outer pair of single quotes. tcMainstring, tcSubstring and tcClientFilter are
		/// pasted into the WHERE clause as they are, so each must be empty or begin with " and".
		/// </summary>
		public System.Data.DataTable Debitcreditdigitalclifilter(
			Ldcommon.ldclasslibrary loLdcommon, int tnIgnorefirmnumber,
			string tcFirmfilter, string tcClientFilter, int tnSortorder, System.DateTime tdStartdate,
			System.DateTime tdEnddate, int tnOnlyclients, int tnAngleselection,
			string tcDigitalprovider, string tcFilepath, LdAddon.ldclasslibrary loLdAddon, int tnParticularexchange,
			string tcExchangefilter, int tnIgnoreinactiveclient, string tcFiltercriteria, string tcMainstring, string tcSubstring, string tcBackend, int tnIgnorestartdate
		) {
			// Set before the try so the catch block can always pass it to the error log, even when
			// the failure happens before any SQL is built.
			string lcProg = string.Empty;
			System.Data.DataTable lodt1;
			string lcBranchfilter;
			System.Data.DataTable lodt2;
			string lcAccountfilter;
			System.Data.DataTable lodt3;
			string lcDatefilter, lcfirmfilter, lcParticularexchnageflter;
			System.Data.DataTable lodt5;
			try {
				// This only checks the state and never opens the connection. Even on this early
				// return, the finally block still disposes gcConn and sets it to null.
				if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open) {
					loLdcommon.gcErrormessage = "Database should be in open state";
					return null;

				}
				// Rejects a 32-bit process on a 64-bit OS; a 64-bit process, or any process on a
				// 32-bit OS, passes this check.
				if (System.Environment.Is64BitOperatingSystem && !System.Environment.Is64BitProcess) {
					loLdcommon.gcErrormessage = "ExecuteDataTableFilter : Process is not 64 bit.";
					if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
					return null;

				}

				lodt1 = new System.Data.DataTable();
				lcBranchfilter = "";
				// A branch restriction is built only for branch ids that start with "H" and differ
				// from the literal compared on the next line; every other id leaves lcBranchfilter
				// empty, so the query is not limited by branch.
				if (loLdcommon.gcBranchid.Substring(0, 1) == "H") {
					if (loLdcommon.gcBranchid != "H0000000000") {
						if (loLdcommon.gnSubho == 1) {
							// With more than 75 sub-branches, and no individual login, the code
							// does not list them inline. It uses a correlated subquery instead,
							// which keeps a branch when at least one CONNECTOR row for this firm
							// and user names that branch code.
							if (loLdcommon.gaSubbranchho.Length > 75 && loLdcommon.gnIndividuallogin != 1) {
								lcBranchfilter = "  and (( ";
								lcBranchfilter = lcBranchfilter + "  SELECT COUNT(*) FROM CONNECTOR WHERE ( CONNECTOR.FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' AND CONNECTOR.USER_ID = '" + loLdcommon.gcUserid + "' ";
								lcBranchfilter = lcBranchfilter + ") AND CONNECTOR.BRANCH_CODE = T_BRSUBBRMASTER.CODE ) > 0 )";

							} else {
								// Builds an IN list from gaSubbranchho and stops at the first
								// blank entry after the current one. For example, with
								// {"A","B",""}: i=0 adds 'A' and then a comma because "B" is not
								// blank; i=1 adds 'B', sees "" next, closes with "))" and breaks.
								// The result is  and ("T_BRSUBBRMASTER".CODE in ( 'A' , 'B' )) .
								// The entry at index 0 is always added, even if it is blank.
								lcBranchfilter = @" and (""T_BRSUBBRMASTER"".CODE in (";
								for (int i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++) {
									lcBranchfilter = lcBranchfilter + " '" + loLdcommon.gaSubbranchho[i] + "' ";
									if ((i + 1) <= loLdcommon.gaSubbranchho.Length - 1) {
										if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty) {
											lcBranchfilter = lcBranchfilter + ",";
										} else {
											lcBranchfilter = lcBranchfilter + ")) ";
											break;
										}
									} else {
										lcBranchfilter = lcBranchfilter + ")) ";
									}


								}
								// When any of these flags is set, a second IN list is ANDed on top
								// of the sub-branch list. It is built from gaSubbranchcode, and
								// each code gets a literal prefix joined with Oracle's ||
								// operator. This extra list exists only in the 75-or-fewer path;
								// the CONNECTOR subquery path never adds it.
								if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1) {
									lcBranchfilter = lcBranchfilter + @" and (""T_BRSUBBRMASTER"".CODE in (";
									for (int i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++) {
										// The first flag that is set in this chain picks the
										// prefix. The dealer flag uses the same '51' prefix as the
										// family flag. The relationship flag has no branch of its
										// own, so it ends in the final else with '61'.
										// Cross-dealer joins both the '51' and the '62' forms of
										// the same code into one value.
										if (loLdcommon.gnFamilyfilter == 1) {
											lcBranchfilter = lcBranchfilter + "  '51'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										} else if (loLdcommon.gnSubFamilyfilter == 1) {
											lcBranchfilter = lcBranchfilter + "  '52'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										} else if (loLdcommon.gnDealerfilter == 1) {
											lcBranchfilter = lcBranchfilter + "  '51'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										} else if (loLdcommon.gnCurDealerfilter == 1) {
											lcBranchfilter = lcBranchfilter + "  '621'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										} else if (loLdcommon.gnCrossdealerfilter == 1) {
											lcBranchfilter = lcBranchfilter + "  '51'||'" + loLdcommon.gaSubbranchcode[i] + "'||'62'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										} else if (loLdcommon.gnTeamleaderfilter == 1) {
											lcBranchfilter = lcBranchfilter + "  '54'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										} else if (loLdcommon.gnIntroducerfilter == 1) {
											lcBranchfilter = lcBranchfilter + "  '56'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										} else {
											lcBranchfilter = lcBranchfilter + "  '61'||'" + loLdcommon.gaSubbranchcode[i] + "' ";
										}

										// Closes and separates entries by the same rule as the
										// sub-branch list above: a comma before a non-blank next
										// entry, and "))" with a break at the first blank entry or
										// after the last one.
										if ((i + 1) <= loLdcommon.gaSubbranchcode.Length - 1) {
											if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty) {
												lcBranchfilter = lcBranchfilter + ",";
											} else {
												lcBranchfilter = lcBranchfilter + ")) ";
												break;
											}
										} else {
											lcBranchfilter = lcBranchfilter + ")) ";
										}
									}
								}

							}
						} else {



							// When gnSubho is not 1, the query is limited to the session's own
							// branch code alone.
							lcBranchfilter = @" and ""T_BRSUBBRMASTER"".CODE = '" + loLdcommon.gcBranchcode + "' ";
						}
					}
				}

				lodt2 = new System.Data.DataTable();
				lcAccountfilter = string.Empty;

				// Each criterion adds one AND condition on the account codes or on the brokerage
				// type. A null criterion, "ALLLEDGER", or any value not listed here leaves
				// lcAccountfilter empty, so every account is kept. The filter is used in both
				// halves of the UNION, and both halves join T_MASTER and T_BROKERAGE, so these
				// conditions work in either half.
				if (tcFiltercriteria != null) {
					switch (tcFiltercriteria) {
						case "MARGINDEBITLEDGER":
							lcAccountfilter = @" and (""T_MASTER"".ACCOUNT_LEFT_CODE = '09' and ""T_MASTER"".ACCOUNT_RIGHT_CODE = '0000')";
							break;
						case "PROFITANDLOSS":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE in ('01','02','04','05','06','07')";
							break;
						// This uses the same T_JOURNAL_SETTLE subquery as PRIVATELEDGER below, but
						// with "not in" where PRIVATELEDGER has "in", so the two criteria pick out
						// opposite sets of accounts.
						case "UNSETTLEDLEDGER":
							lcAccountfilter = @" and (( ""T_MASTER"".ACCOUNT_LEFT_CODE || ""T_MASTER"".ACCOUNT_RIGHT_CODE ) not in ";
							lcAccountfilter = lcAccountfilter + "   (select ( T_JOURNAL_SETTLE.ACCOUNT_LEFT_CODE || T_JOURNAL_SETTLE.ACCOUNT_RIGHT_CODE ) CODE from T_JOURNAL_SETTLE  ";
							lcAccountfilter = lcAccountfilter + "        where T_JOURNAL_SETTLE.ACCOUNT_LEFT_CODE in ('01','02','03','04','06','09') ))";
							break;
						case "CAPITALLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE in ('30','31','32')";
							break;
						case "DEBTORLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '40'";
							break;
						case "FIXEDASSETLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '15'";
							break;
						case "INCOMELEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '05'";
							break;
						case "PRIVATELEDGER":
							lcAccountfilter = @" and ((""T_MASTER"".ACCOUNT_LEFT_CODE || ""T_MASTER"".ACCOUNT_RIGHT_CODE ) in ";
							lcAccountfilter = lcAccountfilter + "   (select ( T_JOURNAL_SETTLE.ACCOUNT_LEFT_CODE || T_JOURNAL_SETTLE.ACCOUNT_RIGHT_CODE ) CODE from T_JOURNAL_SETTLE  ";
							lcAccountfilter = lcAccountfilter + "        where T_JOURNAL_SETTLE.ACCOUNT_LEFT_CODE in ('01','02','03','04','06','09') ))";
							break;
						case "COUNTERPARTYOTLEDGER":
							lcAccountfilter = @" and (""T_BROKERAGE"".BROKERAGE_TYPE = 'OT') ";
							break;
						case "COUNTERPARTYPSLEDGER":
							lcAccountfilter = @" and (""T_BROKERAGE"".BROKERAGE_TYPE = 'PS') ";
							break;
						case "CREDITORLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '60'";
							break;
						case "DEFAULTLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '99'";
							break;
						case "NONTRADERLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '20'";
							break;
						case "COUNTERPARTYCLINNT":
							lcAccountfilter = @" and (length(""T_MASTER"".ACCOUNT_LEFT_CODE) = 14 and length(""T_MASTER"".ACCOUNT_RIGHT_CODE) = 8 and ""T_MASTER"".ACCOUNT_LEFT_CODE = ""T_MASTER"".ACCOUNT_RIGHT_CODE) ";
							break;
						case "COUNTERPARTYPLEDGER":
							lcAccountfilter = @" and (""T_BROKERAGE"".BROKERAGE_TYPE = 'P') ";
							break;
						case "COUNTERPARTYRLEDGER":
							lcAccountfilter = @" and (""T_BROKERAGE"".BROKERAGE_TYPE = 'R') ";
							break;
						case "COUNTERPARTYTLEDGER":
							lcAccountfilter = @" and (""T_BROKERAGE"".BROKERAGE_TYPE = 'T') ";
							break;
						case "ALLLEDGER":
							lcAccountfilter = "";
							break;
						case "FNOLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '08'";
							break;
						case "EXPENSESLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '04'";
							break;
						case "FINSERVCLIENT":
							lcAccountfilter = @" and (length(""T_MASTER"".ACCOUNT_LEFT_CODE) = 11 and length(""T_MASTER"".ACCOUNT_RIGHT_CODE) >= 4  and ""T_MASTER"".ACCOUNT_LEFT_CODE = ""T_MASTER"".ACCOUNT_RIGHT_CODE) ";
							break;
						case "GOVERNMENTLEDGER":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '41'";
							break;
						case "CONDITIONLEDGERCLIENT":
							lcAccountfilter = @" and (""T_MASTER"".ACCOUNT_LEFT_CODE = '42' and ""T_MASTER"".ACCOUNT_RIGHT_CODE = '0000') ";
							break;
						case "RESTRICTEDCLIENTLEDGER":
							lcAccountfilter = @" and (""T_MASTER"".ACCOUNT_LEFT_CODE = '09' and ""T_MASTER"".ACCOUNT_RIGHT_CODE = '0001') ";
							break;
						case "TURNOVERWISEBROKERS":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '01'";
							break;
						case "TURNOVERWISECLIENTS":
							lcAccountfilter = " and ((length(T_MASTER.ACCOUNT_LEFT_CODE) = 14 and length(T_MASTER.ACCOUNT_RIGHT_CODE) = 8  and T_MASTER.ACCOUNT_LEFT_CODE = T_MASTER.ACCOUNT_RIGHT_CODE) or (length(T_MASTER.ACCOUNT_LEFT_CODE) = 16 and length(T_MASTER.ACCOUNT_RIGHT_CODE) = 10  and T_MASTER.ACCOUNT_LEFT_CODE = T_MASTER.ACCOUNT_RIGHT_CODE))";
							break;
						case "TURNOVERWISEAGENTS":
							lcAccountfilter = @" and ""T_MASTER"".ACCOUNT_LEFT_CODE = '03'";
							break;
						case "ADDITIONALCONTRACTCLIENT":
							lcAccountfilter = @" and (""T_MASTER"".ACCOUNT_LEFT_CODE = '42' and ""T_MASTER"".ACCOUNT_RIGHT_CODE = '0002')";
							break;
						// Here ACCOUNT_RIGHT_CODE >= '0000' is a string comparison in Oracle, not
						// a numeric one.
						case "TDSPROVISION":
							lcAccountfilter = @" and (""T_MASTER"".ACCOUNT_LEFT_CODE = '43' and ""T_MASTER"".ACCOUNT_RIGHT_CODE >= '0000')";
							break;
						case "TRANSACTIONCHARGEPROVISION":
							lcAccountfilter = @" and (""T_MASTER"".ACCOUNT_LEFT_CODE = '44' and ""T_MASTER"".ACCOUNT_RIGHT_CODE >= '0000')";
							break;
					}
				}


				lodt3 = new System.Data.DataTable();
				lcDatefilter = string.Empty;
				lcfirmfilter = string.Empty;
				lcParticularexchnageflter = "";

				// The Replace turns every comma into ',' so that one outer pair of quotes from the
				// caller becomes a proper quoted list. For example, 'NSE,MCX' becomes in
				// ('NSE','MCX'). A list passed without those outer quotes would produce broken
				// SQL.
				if (tnParticularexchange == 1) {
					lcParticularexchnageflter = " and T_PARTICULAR.EXCHANGE_CODE in (" + tcExchangefilter.Replace(",", "','") + ")";
				}

				// The date and firm filters are built only when tnAngleselection is 1 or -1. For
				// any other value both stay empty, and the first half of the UNION then has no
				// date or firm limit from here.
				if (Math.Abs(tnAngleselection) == 1) {
					// Dates go to Oracle as yyyyMMdd text read back with to_date, so the time of
					// day on tdStartdate and tdEnddate is dropped. Both ENTRY_DATE and EFFECT_DATE
					// must fall within the range. With tnIgnorestartdate set to 1 only the upper
					// bound is applied, so all earlier entries are included.
					if (tnIgnorestartdate == 1) {
						lcDatefilter = "and (T_JOURNAL.ENTRY_DATE <= to_date('" + tdEnddate.ToString("yyyyMMdd") + "' ,'yyyymmdd')) ";
						lcDatefilter = lcDatefilter + "and (T_JOURNAL.EFFECT_DATE <= to_date('" + tdEnddate.ToString("yyyyMMdd") + "' ,'yyyymmdd')) ";
					} else {
						lcDatefilter = "and (T_JOURNAL.ENTRY_DATE >= to_date('" + tdStartdate.ToString("yyyyMMdd") + "' ,'yyyymmdd')) ";
						lcDatefilter = lcDatefilter + "and (T_JOURNAL.ENTRY_DATE <= to_date('" + tdEnddate.ToString("yyyyMMdd") + "' ,'yyyymmdd')) ";
						lcDatefilter = lcDatefilter + "and (T_JOURNAL.EFFECT_DATE >= to_date('" + tdStartdate.ToString("yyyyMMdd") + "' ,'yyyymmdd')) ";
						lcDatefilter = lcDatefilter + "and (T_JOURNAL.EFFECT_DATE <= to_date('" + tdEnddate.ToString("yyyyMMdd") + "' ,'yyyymmdd')) ";
					}
					// A value of 0 limits the results to the session firm. Any other value uses
					// tcFirmfilter, which is expanded with the same quote-wrapping Replace as the
					// exchange list.
					if (tnIgnorefirmnumber == 0) {
						lcfirmfilter = " and T_JOURNAL.FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' ";
					} else {
						lcfirmfilter = " and T_JOURNAL.FIRM_NUMBER in (" + tcFirmfilter.Replace(",", "','") + ") ";
					}
				}
				// First half of the UNION: bill lines from T_CGTBILLDATA_JV. The column list, its
				// order and its aliases must match the second SELECT one for one, because UNION
				// ALL pairs columns by position.
				lcProg = "SELECT ";
				lcProg = lcProg + @" NVL(""T_CGTBILLDATA_JV"".EXCHANGE_CODE, '*') EXCHANGE_CODE,";
				lcProg = lcProg + @" NVL(""T_CGTBILLDATA_JV"".COMPANY_CODE , '*') COMPANY_CODE,";
				// A missing bill date is turned into 01/01/1900 by the TO_CHAR, NVL and TO_DATE
				// round trip, so BILL_FROM_DATE and BILL_TO_DATE are never null in the output.
				lcProg = lcProg + @" TO_DATE (NVL(TO_CHAR(""T_CGTBILLDATA_JV"".BILL_FROM_DATE,'DD/MM/YYYY'),'01/01/1900'),'DD/MM/YYYY') BILL_FROM_DATE,";
				lcProg = lcProg + @" TO_DATE (NVL(TO_CHAR(""T_CGTBILLDATA_JV"".BILL_TO_DATE,'DD/MM/YYYY') ,'01/01/1900') ,'DD/MM/YYYY') BILL_TO_DATE, ";
				lcProg = lcProg + @" NVL(""T_CGTBILLDATA_JV"".SETTLEMENT_TYPE, '*') SETTLEMENT_TYPE, ";
				lcProg = lcProg + @" ""T_JOURNAL"".FIRM_NUMBER FIRM_NUMBER, ";
				// When the bill row has no reference, the journal's entry serial number is used as
				// BILL_REF_NO.
				lcProg = lcProg + @" NVL(""T_CGTBILLDATA_JV"".BILL_REF_NO, ""T_JOURNAL"".ENTRY_SERIAL_NUMBER) BILL_REF_NO,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SECURITY_TYPE SECURITY_TYPE, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SECURITY_CODE SECURITY_CODE, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SCRIP_NAME SCRIP_NAME , ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".DOCUMENT_NO DOCUMENT_NO,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".QUANTITY QUANTITY,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".AVERAGERATE PRICE,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".VALUE_AMOUNT VALUE_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".NET_VALUE_AMOUNT NET_VALUE_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".NET_BROKERAGE_AMOUNT NET_BROKERAGE_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".OTHER_CHARGES_AMOUNT OTHER_CHARGES_AMOUNT, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SERVICE_TAX_AMOUNT SERVICE_TAX_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".STAMP_DUTY_AMOUNT STAMP_DUTY_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".STATUTORY_CHARGES_AMOUNT STATUTORY_CHARGES_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".OTHER_NON_STATUTORY_CHARGES_AMOUNT OTHER_NON_STATUTORY_CHARGES_AMOUNT, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".STATE_CODE || ""T_CGTBILLDATA_JV"".GST_ACCOUNT_CODE GST_ACCOUNT_CODE, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SETT_STATE_CODE || ""T_CGTBILLDATA_JV"".SETT_GST_ACCOUNT_CODE SETT_GST_ACCOUNT_CODE,  ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".NET_TDS_AMOUNT NET_TDS_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".NET_TOTAL_TAX_AMOUNT NET_TOTAL_TAX_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".TOTAL_TAX_AMOUNT TOTAL_TAX_AMOUNT, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".TOTAL_AMOUNT TOTAL_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".PROVIDER PROVIDER, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".TRANSACTION_TYPE TRANSACTION_TYPE,";
				lcProg = lcProg + "  0 REVERSAL_AMOUNT, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".BILL_SYSTEM_CODE BILL_SYSTEM_CODE,  ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".IGST_AMOUNT IGST_AMOUNT, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SETT_IGST_AMOUNT SETT_IGST_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".CGST_AMOUNT CGST_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SETT_CGST_AMOUNT SETT_CGST_AMOUNT, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".UGST_AMOUNT UGST_AMOUNT,  ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SETT_UGST_AMOUNT SETT_UGST_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".GST_ON_BROKERAGE_AMOUNT GST_ON_BROKERAGE_AMOUNT, ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".GST_ON_OTHER_CHARGES_AMOUNT GST_ON_OTHER_CHARGES_AMOUNT,";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".OTHER_STATUTORY_CHARGES_AMOUNT OTHER_STATUTORY_CHARGES_AMOUNT ";
				// The first three tables are joined with commas, so the WHERE conditions below do
				// the joining. The WHERE clause compares T_JOURNAL columns with T_BROKERAGE, so
				// rows with no matching journal entry drop out even though T_JOURNAL is
				// outer-joined here.
				lcProg = lcProg + @"   from ""T_BRSUBBRMASTER"" , ""T_BROKERAGE"" , ""T_PARTICULAR"" , ""T_CGTBILLDATA_JV"" left outer join ( ";
				lcProg = lcProg + @" ""T_JOURNAL"" left outer join ""T_MASTER"" on  ";
				lcProg = lcProg + @"  ""T_JOURNAL"".ACCOUNT_LEFT_CODE = ""T_MASTER"".ACCOUNT_LEFT_CODE ";
				lcProg = lcProg + @"  and ""T_JOURNAL"".ACCOUNT_RIGHT_CODE = ""T_MASTER"".ACCOUNT_RIGHT_CODE ) on ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".COMPANY_CODE  = ""T_JOURNAL"".COMPANY_CODE  ";
				lcProg = lcProg + @" and ""T_CGTBILLDATA_JV"".EXCHANGE_CODE  = ""T_JOURNAL"".EXCHANGE_CODE ";
				lcProg = lcProg + @" and ""T_CGTBILLDATA_JV"".SETTLEMENT_NO  = ""T_JOURNAL"".SETTLEMENT_NO ";
				lcProg = lcProg + @" and ""T_CGTBILLDATA_JV"".SETTLEMENT_TYPE  = ""T_JOURNAL"".SETTLEMENT_TYPE ";
				lcProg = lcProg + @" and ""T_CGTBILLDATA_JV"".BILL_FROM_DATE  = ""T_JOURNAL"".BILL_FROM_DATE ";
				lcProg = lcProg + @" and ""T_CGTBILLDATA_JV"".BILL_TO_DATE  = ""T_JOURNAL"".BILL_TO_DATE ";
				lcProg = lcProg + @" and ""T_CGTBILLDATA_JV"".BRANCH_CODE  = ""T_JOURNAL"".BRANCH_CODE  ";
				lcProg = lcProg + @" where ""T_JOURNAL"".ACCOUNT_LEFT_CODE = ""T_BROKERAGE"".ACCOUNT_LEFT_CODE ";
				lcProg = lcProg + @" and ""T_JOURNAL"".ACCOUNT_RIGHT_CODE = ""T_BROKERAGE"".ACCOUNT_RIGHT_CODE ";
				lcProg = lcProg + @" and ""T_JOURNAL"".FIRM_NUMBER = ""T_BROKERAGE"".FIRM_NUMBER ";

				// The filters are appended in a fixed order, and each one begins with "and". Any
				// filter may be empty; an empty one adds nothing to the SQL.
				lcProg = lcProg + "  " + lcDatefilter + lcfirmfilter + tcMainstring + tcSubstring + lcParticularexchnageflter;
				lcProg = lcProg + lcBranchfilter + lcAccountfilter;
				// The financial year comes from gnFinancialyear here, while the rows of the result
				// table further down use gcFinancialyear.
				lcProg = lcProg + @" and ""T_CGTBILLDATA_JV"".FINANCIAL_YEAR = '" + loLdcommon.gnFinancialyear + "' and  ";
				lcProg = lcProg + @" ""T_CGTBILLDATA_JV"".SERIAL_NUMBER = ""T_BRSUBBRMASTER"".SERIAL_NUMBER and ";
				lcProg = lcProg + @"  ""T_CGTBILLDATA_JV"".particular_code = ""T_PARTICULAR"".particular_code  ";
				// tnIgnoreinactiveclient set to 1 treats a null ACTIVE_FLAG as active.
				// tnOnlyclients set to 1 keeps only accounts whose left code has 14 characters and
				// equals the right code.
				lcProg = lcProg + tcClientFilter + (tnIgnoreinactiveclient == 1 ? @" and NVL(""T_BROKERAGE"".ACTIVE_FLAG, 'Y') = 'Y' " : "") + (tnOnlyclients == 1 ? @" and (length(""T_MASTER"".ACCOUNT_LEFT_CODE) = 14 and ""T_MASTER"".ACCOUNT_LEFT_CODE = ""T_MASTER"".ACCOUNT_RIGHT_CODE) " : "");

				// Second half of the UNION: interest lines from T_HOLDINGINTTRAN_JV. Columns it
				// has no data for are filled with '*' or 0, so both halves have the same shape.
				lcProg = lcProg + " UNION ALL ";
				lcProg = lcProg + "  SELECT ";
				lcProg = lcProg + @"  NVL( ""T_HOLDINGINTTRAN_JV"".EXCHANGE_CODE, '*') EXCHANGE_CODE , ";
				lcProg = lcProg + @"  NVL( ""T_HOLDINGINTTRAN_JV"".COMPANY_CODE , '*') COMPANY_CODE , ";
				lcProg = lcProg + @"  TO_DATE (NVL(TO_CHAR(""T_HOLDINGINTTRAN_JV"".INTEREST_FROM_DATE,'DD/MM/YYYY'),'01/01/1900'),'DD/MM/YYYY') BILL_FROM_DATE,";
				lcProg = lcProg + @"  TO_DATE (NVL(TO_CHAR(""T_HOLDINGINTTRAN_JV"".INTEREST_TO_DATE,'DD/MM/YYYY') ,'01/01/1900') ,'DD/MM/YYYY') BILL_TO_DATE,";
				lcProg = lcProg + @"  NVL( ""T_JOURNAL"".SETTLEMENT_TYPE, '*') SETTLEMENT_TYPE, ";
				lcProg = lcProg + @"  ""T_JOURNAL"".FIRM_NUMBER FIRM_NUMBER,";
				lcProg = lcProg + @"  NVL(""T_HOLDINGINTTRAN_JV"".BILL_REF_NO, ""T_JOURNAL"".ENTRY_SERIAL_NUMBER) BILL_REF_NO,";
				lcProg = lcProg + " '*' SECURITY_TYPE, ";
				lcProg = lcProg + "  '*' SECURITY_CODE,";
				lcProg = lcProg + "  '*' SCRIP_NAME ,";
				lcProg = lcProg + "  '*' DOCUMENT_NO,";
				lcProg = lcProg + "  0 QUANTITY, ";
				lcProg = lcProg + "  0 PRICE,";
				lcProg = lcProg + @"  ""T_HOLDINGINTTRAN_JV"".INTEREST_AMOUNT VALUE_AMOUNT, ";
				lcProg = lcProg + "  0 NET_VALUE_AMOUNT,";
				lcProg = lcProg + "  0 NET_BROKERAGE_AMOUNT, ";
				lcProg = lcProg + "  0 OTHER_CHARGES_AMOUNT,";
				lcProg = lcProg + "  0 SERVICE_TAX_AMOUNT,";
				lcProg = lcProg + "  0 STAMP_DUTY_AMOUNT, ";
				lcProg = lcProg + "  0 STATUTORY_CHARGES_AMOUNT,";
				lcProg = lcProg + "  0 OTHER_NON_STATUTORY_CHARGES_AMOUNT,";
				lcProg = lcProg + "  '*' GST_ACCOUNT_CODE, ";
				lcProg = lcProg + "  '*' SETT_GST_ACCOUNT_CODE,";
				lcProg = lcProg + "  0 NET_TDS_AMOUNT, ";
				lcProg = lcProg + "  0 NET_TOTAL_TAX_AMOUNT,";
				lcProg = lcProg + "  0 TOTAL_TAX_AMOUNT, ";
				lcProg = lcProg + @"  ""T_HOLDINGINTTRAN_JV"".INTEREST_AMOUNT TOTAL_AMOUNT,";
				lcProg = lcProg + "  '*' PROVIDER,  ";
				lcProg = lcProg + "  '*' TRANSACTION_TYPE,";
				lcProg = lcProg + "  0 REVERSAL_AMOUNT, ";
				lcProg = lcProg + "  '*' BILL_SYSTEM_CODE, ";
				lcProg = lcProg + "  0 IGST_AMOUNT, ";
				lcProg = lcProg + "  0 SETT_IGST_AMOUNT,";
				lcProg = lcProg + "  0 CGST_AMOUNT, ";
				lcProg = lcProg + "  0 SETT_CGST_AMOUNT, ";
				lcProg = lcProg + "  0 UGST_AMOUNT, ";
				lcProg = lcProg + "  0 SETT_UGST_AMOUNT,";
				lcProg = lcProg + "   0 GST_ON_BROKERAGE_AMOUNT, ";
				lcProg = lcProg + "   0 GST_ON_OTHER_CHARGES_AMOUNT,";
				lcProg = lcProg + "   0 OTHER_STATUTORY_CHARGES_AMOUNT ";

				lcProg = lcProg + @"  from ""T_BRSUBBRMASTER"" , ""T_BROKERAGE"" , ""T_PARTICULAR"" , ""T_HOLDINGINTTRAN_JV"" left outer join ( ";
				lcProg = lcProg + @"  ""T_JOURNAL"" left outer join ""T_MASTER"" on  ";
				lcProg = lcProg + @"  ""T_JOURNAL"".ACCOUNT_LEFT_CODE = ""T_MASTER"".ACCOUNT_LEFT_CODE and  ";
				lcProg = lcProg + @"  ""T_JOURNAL"".ACCOUNT_RIGHT_CODE = ""T_MASTER"".ACCOUNT_RIGHT_CODE ) on ";
				lcProg = lcProg + @" ""T_HOLDINGINTTRAN_JV"".COMPANY_CODE  = ""T_JOURNAL"".COMPANY_CODE  ";
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".EXCHANGE_CODE  = ""T_JOURNAL"".EXCHANGE_CODE ";
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".SETTLEMENT_NO  = ""T_JOURNAL"".SETTLEMENT_NO ";
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".SETTLEMENT_TYPE  = ""T_JOURNAL"".SETTLEMENT_TYPE ";
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".INTEREST_FROM_DATE  = ""T_JOURNAL"".BILL_FROM_DATE ";
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".INTEREST_TO_DATE  = ""T_JOURNAL"".BILL_TO_DATE ";
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".FIRM_NUMBER  = ""T_JOURNAL"".FIRM_NUMBER  ";
				// Matches interest rows to journal rows by comparing two joined strings rather
				// than column by column. TRAN_DATE is set against the journal's BILL_FROM_DATE,
				// and BILL_REF_NO against the journal's ENTRY_SERIAL_NUMBER.
				lcProg = lcProg + @" where ""T_HOLDINGINTTRAN_JV"".EXCHANGE_CODE  || ""T_HOLDINGINTTRAN_JV"".COMPANY_CODE || ""T_HOLDINGINTTRAN_JV"".SETTLEMENT_TYPE || ""T_HOLDINGINTTRAN_JV"".TRAN_DATE || ""T_HOLDINGINTTRAN_JV"".FIRM_NUMBER || ""T_HOLDINGINTTRAN_JV"".BILL_REF_NO  = ";
				lcProg = lcProg + @"  ""T_JOURNAL"".EXCHANGE_CODE  || ""T_JOURNAL"".COMPANY_CODE || ""T_JOURNAL"".SETTLEMENT_TYPE || ""T_JOURNAL"".BILL_FROM_DATE || ""T_JOURNAL"".FIRM_NUMBER || ""T_JOURNAL"".ENTRY_SERIAL_NUMBER ";

				// This half always uses the session firm instead of lcfirmfilter, so
				// tnIgnorefirmnumber has no effect on it.
				lcProg = lcProg + @"  and ""T_HOLDINGINTTRAN_JV"".FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' ";
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".SERIAL_NUMBER = ""T_BRSUBBRMASTER"".SERIAL_NUMBER ";
				// The branch, date, exchange and account filters built above are reused here.
				// tcSubstring is not appended in this half; tcClientFilter and tcMainstring are
				// appended a few lines below.
				lcProg = lcProg + "  " + lcBranchfilter + lcDatefilter + lcParticularexchnageflter + lcAccountfilter;
				lcProg = lcProg + @" and ""T_HOLDINGINTTRAN_JV"".PARTICULAR_CODE = ""T_PARTICULAR"".PARTICULAR_CODE ";
				lcProg = lcProg + @" and ""T_JOURNAL"".ACCOUNT_LEFT_CODE = ""T_BROKERAGE"".ACCOUNT_LEFT_CODE ";
				lcProg = lcProg + @" and ""T_JOURNAL"".ACCOUNT_RIGHT_CODE = ""T_BROKERAGE"".ACCOUNT_RIGHT_CODE ";
				lcProg = lcProg + @" and ""T_JOURNAL"".FIRM_NUMBER = ""T_BROKERAGE"".FIRM_NUMBER ";
				lcProg = lcProg + @" and ""T_BROKERAGE"".FIRM_NUMBER = '" + loLdcommon.gcFirmnumber + "' " + tcClientFilter + tcMainstring;
				if (tnIgnoreinactiveclient == 1) {
					lcProg = lcProg + @" and NVL(""T_BROKERAGE"".ACTIVE_FLAG, 'Y') = 'Y' ";
				}
				// Interest rows are kept only when they found a journal entry with a serial
				// number.
				lcProg = lcProg + @" and ""T_JOURNAL"".ENTRY_SERIAL_NUMBER is not null ";
				if (tnOnlyclients == 1) {
					lcProg = lcProg + @" and (length(""T_MASTER"".ACCOUNT_LEFT_CODE) = 14 and ""T_MASTER"".ACCOUNT_LEFT_CODE = ""T_MASTER"".ACCOUNT_RIGHT_CODE) ";
				}
				// ORDER BY comes after the second SELECT, so it sorts the combined UNION result by
				// the output column aliases. tnSortorder 1 sorts by bill reference and then
				// exchange; any other value sorts by exchange, company, settlement type, dates and
				// then reference.
				if (tnSortorder == 1) {
					lcProg = lcProg + " ORDER BY BILL_REF_NO, EXCHANGE_CODE ";
				} else {
					lcProg = lcProg + " ORDER BY EXCHANGE_CODE, COMPANY_CODE , SETTLEMENT_TYPE , BILL_FROM_DATE ,BILL_TO_DATE , BILL_REF_NO ";
				}

				// The adapter is stored on loLdcommon so that the finally block can dispose it.
				// The second query below replaces it with a new adapter.
				loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcProg, loLdcommon.gcConn);
				loLdcommon.moDataadapter.Fill(lodt1);
				// An empty result counts as a failure. The caller gets null, not an empty table,
				// and gcErrormessage is set.
				if (lodt1.Rows.Count == 0) {
					loLdcommon.gcErrormessage = "Data table query in TI_BILLASPECT has no record ";
					if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
					lodt1?.Dispose();
					lodt2?.Dispose();
					lodt3?.Dispose();
					return null;

				} else {
					lodt5 = new System.Data.DataTable();
					// Gets the column layout of the output table from a query whose WHERE 1 = 2
					// can never be true, so no rows come back. Columns selected as ' ' should come
					// back as text and columns selected as 0 as numbers, and those types apply to
					// the values put into them below.
					lcProg = "SELECT ' ' PAY_IN_OUT,";
					lcProg = lcProg + " ' ' FINANCIAL_YEAR,";
					lcProg = lcProg + " ' ' SERIAL_NUMBER,";
					lcProg = lcProg + " ' ' CLIENT_ID,";
					lcProg = lcProg + " ' ' SCREEN_NAME,";
					lcProg = lcProg + " ' ' REPORT_NAME,";
					lcProg = lcProg + " ' ' PARAMETERS_USED,";
					lcProg = lcProg + " ' ' PARAMETERS_VALUE,";
					lcProg = lcProg + " 0 ENTRYTIMESTAMP,";
					lcProg = lcProg + " ' ' FILE_NAME,";
					lcProg = lcProg + " ' ' PREPARED_BY,";
					lcProg = lcProg + " ' ' REMARKS,";
					lcProg = lcProg + " ' ' TOTAL_COUNT,";
					lcProg = lcProg + " ' ' VALIDATED_COUNT,";
					lcProg = lcProg + " ' ' BOUNCED_COUNT,";
					lcProg = lcProg + " 0 UPLOAD_STATUS,";
					lcProg = lcProg + " ' ' UPLOAD_REMARKS,";
					lcProg = lcProg + " ' ' UPLOAD_COMPLETION_TIME,";
					lcProg = lcProg + " ' ' CHEQUE_DATE,";
					lcProg = lcProg + " ' ' GENERATION_STATUS ";
					lcProg = lcProg + " FROM DUAL ";
					lcProg = lcProg + " WHERE 1 = 2 ";
					loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(lcProg, loLdcommon.gcConn);
					loLdcommon.moDataadapter.Fill(lodt5);
					int I = 0;
					while (I <= lodt1.Rows.Count - 1) {
						string lcfilepath = string.Empty;
						// The file name depends on the provider. For NSE it is path + "utr-" +
						// exchange + "-" + end date + "-" + exchange + ".pdf". For MCX it is path
						// + exchange + "-" + (I+1) + "-" + end date + ".pdf"; for example, the
						// first row of exchange MCX with path "out/" gives
						// out/MCX-1-<yyyyMMdd>.pdf. Any other provider gives path + "dn-" + end
						// date + exchange + ".pdf". tcFilepath is joined directly, so it must end
						// with a path separator.
						switch (tcDigitalprovider.Trim()) {
							case "NSE": {
									lcfilepath = tcFilepath + "utr-" + Convert.ToString(lodt1.Rows[I]["EXCHANGE_CODE"]).Trim() + "-" + tdEnddate.ToString("yyyyMMdd") + "-" + Convert.ToString(lodt1.Rows[I]["EXCHANGE_CODE"]).Trim() + ".pdf";
									break;
								}
							case "MCX": {
									lcfilepath = tcFilepath + Convert.ToString(lodt1.Rows[I]["EXCHANGE_CODE"]).Trim() + "-" + Convert.ToString(I + 1).Trim() + "-" + tdEnddate.ToString("yyyyMMdd") + ".pdf";
									break;
								}
							default: {
									lcfilepath = tcFilepath + "dn-" + tdEnddate.ToString("yyyyMMdd") + Convert.ToString(lodt1.Rows[I]["EXCHANGE_CODE"]).Trim() + ".pdf";
									break;
								}
						}

						System.Data.DataRow lodrnew = lodt5.NewRow();
						// The output columns keep their own names but carry other data: the
						// session firm number, the financial year, the row's exchange code and
						// firm number, the end date, the file path, the bill reference and the
						// bill-to date.
						lodrnew["PAY_IN_OUT"] = loLdcommon.gcFirmnumber;
						lodrnew["FINANCIAL_YEAR"] = loLdcommon.gcFinancialyear;
						lodrnew["SERIAL_NUMBER"] = lodt1.Rows[I]["EXCHANGE_CODE"];
						lodrnew["CLIENT_ID"] = lodt1.Rows[I]["FIRM_NUMBER"];
						lodrnew["SCREEN_NAME"] = "Cash & Journal";
						lodrnew["REPORT_NAME"] = tdEnddate;
						lodrnew["PARAMETERS_USED"] = "";
						lodrnew["PARAMETERS_VALUE"] = "";
						lodrnew["ENTRYTIMESTAMP"] = 0;
						lodrnew["FILE_NAME"] = lcfilepath;
						lodrnew["PREPARED_BY"] = "";
						lodrnew["REMARKS"] = "";
						lodrnew["TOTAL_COUNT"] = DBNull.Value;
						lodrnew["VALIDATED_COUNT"] = lodt1.Rows[I]["BILL_REF_NO"];
						lodrnew["BOUNCED_COUNT"] = DBNull.Value;
						lodrnew["UPLOAD_STATUS"] = 0;
						lodrnew["UPLOAD_REMARKS"] = DBNull.Value;
						lodrnew["UPLOAD_COMPLETION_TIME"] = lodt1.Rows[I]["BILL_TO_DATE"];
						lodrnew["CHEQUE_DATE"] = DBNull.Value;
						// File.Exists returns false for a missing file, and also for an invalid
						// path or one the process cannot read. In all of those cases the row says
						// "File not exists".
						if (System.IO.File.Exists(lcfilepath)) {
							lodrnew["GENERATION_STATUS"] = "File exists";
						} else {
							lodrnew["GENERATION_STATUS"] = "File not exists";
						}
						lodt5.Rows.Add(lodrnew);
						I += 1;
					}
					// The source table is released before returning, and the connection is closed
					// here. The finally block then disposes the connection.
					lodt1?.Dispose();
					lodt1 = null;
					lodt2?.Dispose();
					lodt2 = null;
					lodt3?.Dispose();
					lodt3 = null;
					lcProg = null;
					if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();

					// Returns a new table copied through DefaultView. lodt5 is created in this
					// method with no sort or filter set, so the copy holds the same rows in the
					// same order.
					return lodt5.DefaultView.ToTable();
				}



			} catch (Exception loError) {
				string lcLineno = string.Empty;
				// Takes whatever follows the first "line" in the stack trace, starting six
				// characters past the match, but only when that match is not at the very start of
				// the trace. If there is no such match, the line text stays empty.
				if (System.Text.RegularExpressions.Regex.IsMatch(loError.StackTrace, "line")) {

					if (System.Text.RegularExpressions.Regex.Match(loError.StackTrace, "line").Index > 0) {
						lcLineno = loError.StackTrace.Substring(loError.StackTrace.IndexOf("line", 0) + 6);
					}
				}

				loLdcommon.gcErrormessage = "GetReteivalMasterlist : " + loError.Message + System.Environment.NewLine + "Method : " + System.Reflection.MethodBase.GetCurrentMethod().Name + "  " + lcLineno;
				// Logs the method name, the stack trace, the composed message and lcProg, which at
				// this point holds the SQL being built or run when the error happened.
				loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loError.StackTrace, loLdcommon.gcErrormessage, "", "20", lcProg);
				if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open) loLdcommon.gcConn.Close();
				return null;
			} finally {
				// Runs on every exit, including the early returns. After this,
				// loLdcommon.moDataadapter and loLdcommon.gcConn are both null, so any later code
				// that uses loLdcommon must first set up a new connection.
				loLdcommon.moDataadapter?.Dispose();
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;


			}
		}


		#endregion
	}
}
