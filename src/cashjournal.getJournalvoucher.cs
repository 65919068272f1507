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
		public DataTable getJournalvoucher(int tnAngleselection, string tcMainstring, string tcSubstring, string tcBackend, int tnIgnorestartdate, int tnIgnorefirmnumber, DateTime tdStartdate, DateTime tdEnddate, int tnParticularexchange, string tcExchangefilter, int tnParticularbranch, string tcBranchfilter, int tnSpecialjv, int tnDatasessionid, int tnEntireZone, string tcZonefilter, int tnEntireregion, string tcRegionfilter, string tcFirmfilter, ldclasslibrary loLdcommon, string tcFiltercriteria)
		{
			string text = string.Empty;
			DataTable result = default(DataTable);
			try
			{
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
					loLdcommon.gcErrormessage = "The database connection is not open.";
					result = null;
				}
				else
				{
					string text2 = string.Empty;
					if (Operators.CompareString(loLdcommon.gcBranchid.Substring(0, 1), "S", TextCompare: false) == 0 && Operators.CompareString(loLdcommon.gcBranchid, "S0000", TextCompare: false) != 0)
					{
						if (loLdcommon.gnSubho == 1)
						{
							int num = 0;
							if (loLdcommon.gaSubbranchho.Length > 75 && loLdcommon.gnIndividuallogin != 1)
							{
								if (tnAngleselection == 4)
								{
									text2 = " and aih_rect_bill_hdr_bank.branchcode like 'S%' ";
									text2 = text2 + " and adm_firmmaster.firmnumber ='" + loLdcommon.gcFirmnumber + "' and adm_userrightsho.userid = '" + loLdcommon.gcUserid + "' ";
									text2 += " and Nvl(aih_rect_bill_hdr.Deleteflag,'N')<>'Y' ";
								}
								else
								{
									text2 = " and adm_branchmaster.branchcode like 'S%' ";
									text2 = text2 + " and adm_firmmaster.firmnumber ='" + loLdcommon.gcFirmnumber + "' and adm_userrightsho.userid = '" + loLdcommon.gcUserid + "' ";
									text2 += " and Nvl(aih_rect_bill_hdr.Deleteflag,'N')<>'Y' ";
								}
							}
							else
							{
								text2 = " and (";
								num = 0;
								for (; num <= loLdcommon.gaSubbranchho.Length - 1; num++)
								{
									text2 = ((tnAngleselection != 4) ? (text2 + " adm_branchmaster.branchcode in ('" + loLdcommon.gaSubbranchho[num] + "') ") : (text2 + " aih_rect_bill_hdr_bank.branchcode in ('" + loLdcommon.gaSubbranchho[num] + "') "));
									if (num + 1 <= loLdcommon.gaSubbranchho.Length - 1)
									{
										if (Operators.CompareString(loLdcommon.gaSubbranchho[num + 1].Trim(), string.Empty, TextCompare: false) != 0)
										{
											text2 += " or ";
											continue;
										}
										break;
									}
								}
								text2 += ") ";
								if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
								{
									num = 0;
									text2 += " and (";
									num = 0;
									for (; num <= loLdcommon.gaSubbranchcode.Length - 1; num++)
									{
										if (loLdcommon.gnFamilyfilter == 1)
										{
											text2 = text2 + " adm_branchmaster.familycode = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										else if (loLdcommon.gnSubFamilyfilter == 1)
										{
											text2 = text2 + " adm_branchmaster.subfamilycode = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										else if (loLdcommon.gnDealerfilter == 1)
										{
											text2 = text2 + " adm_branchmaster.dealercode = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										else if (loLdcommon.gnCurDealerfilter == 1)
										{
											text2 = text2 + " adm_branchmaster.curdealercode = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										else if (loLdcommon.gnCrossdealerfilter == 1)
										{
											text2 = text2 + " adm_branchmaster.dealercode = '" + loLdcommon.gaSubbranchcode[num] + "' and adm_firmmaster.tradeassoccrossdealer = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										else if (loLdcommon.gnTeamleaderfilter == 1)
										{
											text2 = text2 + " adm_firmmaster.teamleadercode = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										else if (loLdcommon.gnIntroducerfilter == 1)
										{
											text2 = text2 + " adm_firmmaster.introducercode = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										else
										{
											text2 = text2 + " adm_branchmaster.departmentcode = '" + loLdcommon.gaSubbranchcode[num] + "' ";
										}
										if (num + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
										{
											if (Operators.CompareString(loLdcommon.gaSubbranchcode[num + 1].Trim(), string.Empty, TextCompare: false) != 0)
											{
												text2 += " or ";
												continue;
											}
											break;
										}
									}
									text2 += ") ";
								}
							}
						}
						else if (tnAngleselection == 4)
						{
							text2 = " and aih_rect_bill_hdr_bank.branchcode='" + loLdcommon.gcBranchcode + "' ";
						}
						else
						{
							text2 = " and adm_branchmaster.branchcode='" + loLdcommon.gcBranchcode + "' ";
						}
					}
					string text3 = string.Empty;
							if (Operators.CompareString(tcFiltercriteria, "M-MRSHG-V-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'II' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-MRPMT-V-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'IB' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "U-CERTF-N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'UU' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-CHQRT-N|N-CASH", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'CR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "D-DDRFT-N|N-CASH", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'DR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "F-FDRCT-N|N-CASH", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'FR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "I-INTRA-N|N-CASH", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'IR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-PAYIN-N|N-CASH", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'PR' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-MRPMT-V-DDFT|B_CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'BD' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-MRPMT-V-DDFT|S_CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'SB' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "O-OTHER-N|N-N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'OO' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-PAYBL-V-DDCRD-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'PP' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "ALL|ALL|ALL-ALL", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'AA' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "D-DULY-N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'DD' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-CANCL-Y-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'CC' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "N-NORML-N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'NN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRSHG-C-CASH|N-N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'CI' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRPMT-CP-CASH|N_N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'CO' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRPMT-P-ADJST|CP_N-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'PC' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRSHG-S-ADJST|RC_N-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'RS' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "ADJTR-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'AN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "FLRDG-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'FN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "ETRANSFER-N|N-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'EE' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "F-FLRDG-N|N-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'FD' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "G-TRGST-N|N-N", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'GG' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "CLJNL-N|N|I-CHQRT-CC", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'JJ' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "RSCRJ-N|N|C-CASH-II", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'II' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-JBLET-N|N-CHQRT", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'UN' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "C-JDUTY-N|N-CHQRT", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'UV' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "MRPMT-CSI-CHQ|N-N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'CS' ";
							}
							if (Operators.CompareString(tcFiltercriteria, "P-PAYBL-CSI-CHQ|N-N-CHQ", TextCompare: false) == 0)
							{
								text3 = " and aic_rect_bill_det.cashbankcode = 'CP' ";
							}
						if (Operators.CompareString(tcFiltercriteria, "ALL|ALL|ALL_ALL_WITHOUT_LIEN", TextCompare: false) == 0)
						{
							text3 = " and aic_rect_bill_det.cashbankcode = 'AL' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "C-CASH-N-CHQ", TextCompare: false) == 0)
						{
							text3 = " and aic_rect_bill_det.cashbankcode = 'CA' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "BP-BAWARDI-P|N-N-CHQ", TextCompare: false) == 0)
						{
							text3 = " and aic_rect_bill_det.cashbankcode = 'BB' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "M-MRSHG_ESIGN-V-CHQ", TextCompare: false) == 0)
						{
							text3 = " and aic_rect_bill_det.cashbankcode = 'MS' ";
						}
						if (Operators.CompareString(tcFiltercriteria, "M-MRSHG-FRACTIONAL_SHARES-V-CHQ", TextCompare: false) == 0)
						{
							text3 = " and aic_rect_bill_det.cashbankcode = 'FS' ";
						}
					DataTable dataTable = new DataTable();
					string empty = string.Empty;
					string empty2 = string.Empty;
					if (Math.Abs(tnAngleselection) == 1)
					{
						if (tnIgnorestartdate == 1)
						{
							empty = " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						else
						{
							empty = " and aih_rect_bill_hdr.dateofproceeds_dd >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " and aih_rect_bill_hdr.dateofproceeds_dd <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " AND aih_rect_bill_hdr.timestamp >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						empty2 = ((tnIgnorefirmnumber == 0) ? (" and aih_rect_bill_hdr.firmnumber >'" + loLdcommon.gcFirmnumber + "' ") : (" and aih_rect_bill_hdr.firmnumber not in ('" + ToSqlList(tcFirmfilter) + "') "));
					}
					else if (Math.Abs(tnAngleselection) == 2 || Math.Abs(tnAngleselection) == 3 || (Math.Abs(tnAngleselection) == 1) | (Math.Abs(tnAngleselection) == 5))
					{
						if (tnIgnorestartdate == 1)
						{
							empty = " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty += " and aih_rect_bill_hdr.dateofproceeds_dd is not null ";
							empty += " and aih_rect_bill_hdr.timestamp is not null ";
						}
						else
						{
							empty = " and aih_rect_bill_hdr.dateofproceeds_dd >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " and aih_rect_bill_hdr.dateofproceeds_dd <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " AND aih_rect_bill_hdr.timestamp >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " and aih_rect_bill_hdr.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty += " and aih_rect_bill_hdr.timestamp is not null ";
							empty += " and aih_rect_bill_hdr.dateofproceeds_dd is not null ";
						}
						empty2 = ((tnIgnorefirmnumber == 0) ? (" and aih_rect_bill_hdr.firmnumber >'" + loLdcommon.gcFirmnumber + "' ") : (" and aih_rect_bill_hdr.firmnumber not in ('" + ToSqlList(tcFirmfilter) + "') "));
						empty2 += " and aih_rect_bill_hdr.firmnumber in(select aih_rect_bill_ledger.firmnumber_cg from aih_rect_bill_ledger where aih_rect_bill_ledger.firmnumber=aih_rect_bill_hdr.firmnumber and aih_rect_bill_ledger.billnumber=aih_rect_bill_hdr.billnumber and aih_rect_bill_ledger.departmentcode=aih_rect_bill_hdr.departmentcode) ";
					}
					else if (tnAngleselection == 4)
					{
						if (tnIgnorestartdate == 1)
						{
							empty = " and aih_rect_bill_hdr_bank.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						else
						{
							empty = " and aih_rect_bill_hdr_bank.dateofproceeds_dd >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " and aih_rect_bill_hdr_bank.dateofproceeds_dd <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " AND aih_rect_bill_hdr_bank.timestamp >= to_date('" + tdStartdate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
							empty = empty + " and aih_rect_bill_hdr_bank.timestamp <= to_date('" + tdEnddate.ToString("dd-MMM-yyyy") + "','dd-mon-yyyy') ";
						}
						empty += " and aih_rect_bill_hdr_bank.dateofproceeds_dd is not null ";
						empty += " and aih_rect_bill_hdr_bank.timestamp is not null ";
						empty2 = ((tnIgnorefirmnumber != 0) ? "" : (" and aih_rect_bill_hdr_bank.firmnumber >'" + loLdcommon.gcFirmnumber + "' and aih_rect_bill_hdr_bank.firmnumber_cg >'" + loLdcommon.gcFirmnumber + "' "));
					}
					string text4 = "";
					if (tnParticularexchange == 1)
					{
						text4 = " and adm_exchangemaster.exchangecode in ('" + ToSqlList(tcExchangefilter) + "') ";
					}
					string text5 = string.Empty;
					if (tnParticularbranch == 1)
					{
						text5 = " and adm_branchmaster.branchcode in ('" + ToSqlList(tcBranchfilter) + "') ";
					}
					string text6 = string.Empty;
					if (tnSpecialjv == 1)
					{
						text6 = " and aih_rect_bill_hdr.specialjv='Y' ";
					}
					string text7 = string.Empty;
					string text8 = string.Empty;
					string text9 = string.Empty;
					string text10 = string.Empty;
					if (tnEntireZone == 0)
					{
						text7 += " inner join adm_exchangemaster exmast on adm_branchmaster.exchangecode=exmast.exchangecode ";
						text8 += " and exmast.exchangecode is not null ";
						text8 += " and nvl(exmast.invalid,'N')='N' ";
						text8 += " and exmast.zone is not null ";
						text8 += " and exmast.region is not null ";
						text9 = " and exmast.zone in ('" + ToSqlList(tcZonefilter) + "') ";
					}
					if (tnEntireregion == 0)
					{
						if (tnEntireZone == 0)
						{
							text10 = " and exmast.region in ('" + ToSqlList(tcRegionfilter) + "') ";
						}
						else
						{
							text7 += " inner join adm_exchangemaster exmast  on adm_branchmaster.exchangecode=exmast.exchangecode ";
							text8 += " and exmast.exchangecode is not null ";
							text8 += " and nvl(exmast.invalid,'N')='N' ";
							text10 = " and exmast.region in ('" + ToSqlList(tcRegionfilter) + "') ";
						}
					}
					switch (Math.Abs(tnAngleselection))
					{
					case 1:
						text = "select aih_rect_bill_hdr.agencycode,aih_rect_bill_hdr.agencyname,decode(aih_rect_bill_hdr.dateofproceeds_dd,null,to_char(aih_rect_bill_det.cr_dd,'dd/mm/yyyy'),to_char(aih_rect_bill_hdr.dateofproceeds_dd,'dd/mm/yyyy')) as Journalvoucherdate,aih_rect_bill_hdr.billnumber,aih_rect_bill_hdr.firmnumber,aih_rect_bill_hdr.investorname, gettsxnamount(aih_rect_bill_hdr.departmentcode, aih_rect_bill_hdr.BILLNUMBER,aih_rect_bill_det.cr_dd,'') as amount,aix_all_retailer.aadharcardnumber,aih_rect_bill_hdr.remark1||' '||aih_rect_bill_hdr.remark2 as remarks, row_number() over (Order by aih_rect_bill_hdr.firmnumber) as serialnumber,aih_rect_bill_hdr.Timestamp,aih_rect_bill_hdr.Lastupdated,aih_rect_bill_hdr.Createmodified,aih_rect_bill_hdr.Invalid,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname  from aih_rect_bill_hdr inner join aix_all_retailer on aih_rect_bill_hdr.firmnumber=aix_all_retailer.firmnumber inner join aih_rect_bill_det on aih_rect_bill_det.billnumber=aih_rect_bill_hdr.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr.branchcode and adm_branchmaster.agencycode=aih_rect_bill_hdr.agencycode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join adm_firmmaster on aih_rect_bill_hdr.firmnumber=adm_firmmaster.firmnumber ";
						text = text + " and adm_firmmaster.parentfirmnumber='" + loLdcommon.gcFirmnumber + "' ";
						text += " inner join aih_rect_bill_hdr_bank on aih_rect_bill_hdr_bank.billnumber=aih_rect_bill_hdr.billnumber and aih_rect_bill_hdr_bank.status='21' ";
						text = text + " and aih_rect_bill_hdr_bank.parentfirmnumber='" + loLdcommon.gcFirmnumber + "' ";
						text += " left join aic_rect_bill_det on aic_rect_bill_det.billnumber=aih_rect_bill_hdr.billnumber ";
						text = text + " where aih_rect_bill_hdr.depositrefnumber!='XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX' and (aih_rect_bill_hdr.department <> 'MBC' and aih_rect_bill_hdr.department <> 'BIP' and aih_rect_bill_hdr.department <> 'BDD' and aih_rect_bill_hdr.department <> 'BAW' and aih_rect_bill_hdr.department <> 'TMP' and aih_rect_bill_hdr.department <> 'BIC' and aih_rect_bill_hdr.department <> 'FBR' and aih_rect_bill_hdr.department <> 'FTF' and aih_rect_bill_hdr.department <> 'BFR' and aih_rect_bill_hdr.department <> 'BFD' and aih_rect_bill_hdr.department <> 'FOM' and aih_rect_bill_hdr.department <> 'AOF' and aih_rect_bill_hdr.department <> 'ATF' and aih_rect_bill_hdr.department <> 'FAR' and aih_rect_bill_hdr.department <> 'TRF' and aih_rect_bill_hdr.department <> 'TOI' and aih_rect_bill_hdr.department <> 'TRN' and aih_rect_bill_hdr.department <> 'PAN' and aih_rect_bill_hdr.department <> 'FIF' and aih_rect_bill_hdr.department <> 'FGN' and aih_rect_bill_hdr.department <> 'PNF' and aih_rect_bill_hdr.department <> 'BLB' and aih_rect_bill_hdr.department <> 'BLS') and nvl(aih_rect_bill_hdr.USER_GENERATED_BILL,'N')='N' and nvl(aih_rect_bill_hdr.blocked,'N')='N' and nvl(aih_rect_bill_hdr.ECM_USER,'N')='N' " + empty + empty2 + tcMainstring + tcSubstring + text4;
						text = text + text2 + text3;
						text = text + " and aih_rect_bill_hdr.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						break;
					case 2:
					case 5:
					{
						string str = "";
						text = "select " + str + " ";
						text += "aih_rect_bill_hdr_bank.agencycode,aih_rect_bill_hdr_bank.agencyname,aih_rect_bill_hdr_bank.billnumber,aih_rect_bill_hdr_bank.firmnumber,aih_rect_bill_hdr_bank.investorname, nvl(aic_rect_bill_det.cr,0) as amount, '' as aadharcardnumber,aih_rect_bill_hdr_bank.remarks, row_number() over (Order by aih_rect_bill_hdr_bank.firmnumber) as serialnumber,aih_rect_bill_hdr_bank.Timestamp,aih_rect_bill_hdr_bank.Lastupdated,aih_rect_bill_hdr_bank.Createmodified,aih_rect_bill_hdr_bank.Invalid,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname ";
						text = text + " from aih_rect_bill_hdr_bank inner join aih_rect_bill_hdr on aih_rect_bill_hdr.billnumber=aih_rect_bill_hdr_bank.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr_bank.branchcode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join aic_rect_bill_det on aic_rect_bill_det.billnumber=aih_rect_bill_hdr_bank.billnumber left join adm_firmmaster on aih_rect_bill_hdr_bank.firmnumber=adm_firmmaster.firmnumber " + text7;
						text = text + " where aih_rect_bill_hdr_bank.status='21' " + empty;
						text = text + empty2 + tcMainstring + tcSubstring + text4 + text2;
						text = text + text2 + text5 + text6 + text8 + text9 + text10;
						text = text + " and aih_rect_bill_hdr_bank.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						text += " order by aih_rect_bill_hdr_bank.firmnumber";
						break;
					}
					case 3:
						text = "select distinct aih_rect_bill_hdr.agencycode,aih_rect_bill_hdr.agencyname,sum(aih_rect_bill_det.cr) over (partition by aih_rect_bill_hdr.agencycode) as amount, '' as aadharcardnumber,aih_rect_bill_hdr.firmnumber,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname ";
						text = text + " from aih_rect_bill_hdr inner join aix_all_retailer on aih_rect_bill_hdr.firmnumber=aix_all_retailer.firmnumber inner join aih_rect_bill_det on aih_rect_bill_det.billnumber=aih_rect_bill_hdr.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr.branchcode and adm_branchmaster.agencycode=aih_rect_bill_hdr.agencycode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join adm_firmmaster on aih_rect_bill_hdr.firmnumber=adm_firmmaster.firmnumber " + text7;
						text += " where aih_rect_bill_hdr.depositrefnumber!='XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX' and (aih_rect_bill_hdr.department <> 'MBC' and aih_rect_bill_hdr.department <> 'BIP' and aih_rect_bill_hdr.department <> 'BDD' and aih_rect_bill_hdr.department <> 'BAW' and aih_rect_bill_hdr.department <> 'TMP' and aih_rect_bill_hdr.department <> 'BIC' and aih_rect_bill_hdr.department <> 'FBR' and aih_rect_bill_hdr.department <> 'FTF' and aih_rect_bill_hdr.department <> 'BFR' and aih_rect_bill_hdr.department <> 'BFD' and aih_rect_bill_hdr.department <> 'FOM' and aih_rect_bill_hdr.department <> 'AOF' and aih_rect_bill_hdr.department <> 'ATF' and aih_rect_bill_hdr.department <> 'FAR' and aih_rect_bill_hdr.department <> 'TRF' and aih_rect_bill_hdr.department <> 'TOI' and aih_rect_bill_hdr.department <> 'TRN' and aih_rect_bill_hdr.department <> 'PAN' and aih_rect_bill_hdr.department <> 'FIF' and aih_rect_bill_hdr.department <> 'FGN' and aih_rect_bill_hdr.department <> 'PNF' and aih_rect_bill_hdr.department <> 'BLB' and aih_rect_bill_hdr.department <> 'BLS') and nvl(aih_rect_bill_hdr.USER_GENERATED_BILL,'N')='N' and nvl(aih_rect_bill_hdr.blocked,'N')='N' and nvl(aih_rect_bill_hdr.ECM_USER,'N')='N' ";
						text = text + empty + empty2 + tcMainstring + tcSubstring + text4 + text2;
						text = text + text2 + text5 + text6 + " " + text8 + text9 + text10;
						text += " and nvl(aih_rect_bill_det.cr,0)<>0 ";
						text = text + " and aih_rect_bill_hdr.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						break;
					case 4:
						text = "select distinct(aih_rect_bill_hdr_bank.agencycode),aih_rect_bill_hdr_bank.agencyname,decode(aih_rect_bill_hdr_bank.dateofproceeds_dd,null,to_char(aih_rect_bill_det.cr_dd,'dd/mm/yyyy'),to_char(aih_rect_bill_hdr_bank.dateofproceeds_dd,'dd/mm/yyyy')) as Journalvoucherdate,aih_rect_bill_hdr_bank.billnumber,aih_rect_bill_hdr_bank.firmnumber,(select firmnumber from aih_rect_bill_ledger where billnumber = aih_rect_bill_hdr_bank.billnumber and dc_flag='C' and rownum=1) as firmnumberr,aih_rect_bill_hdr_bank.investorname, gettsxnamount(aih_rect_bill_hdr_bank.departmentcode, aih_rect_bill_hdr_bank.BILLNUMBER,aih_rect_bill_det.cr_dd,'') as amount,'' as aadharcardnumber,aih_rect_bill_hdr_bank.remarks,row_number() over (Order by aih_rect_bill_hdr_bank.firmnumber) as serialnumber,aih_rect_bill_hdr_bank.Timestamp,aih_rect_bill_hdr_bank.Lastupdated,aih_rect_bill_hdr_bank.Createmodified,aih_rect_bill_hdr_bank.Invalid,nvl(adm_firmmaster.firmnumberstatus,0) as firmnumberstatus,adm_firmmaster.franchname,adm_firmmaster.customername,adm_firmmaster.salesexecname  from aih_rect_bill_hdr_bank inner join aih_rect_bill_hdr on aih_rect_bill_hdr.billnumber=aih_rect_bill_hdr_bank.billnumber inner join aih_rect_bill_det on aih_rect_bill_det.billnumber=aih_rect_bill_hdr_bank.billnumber inner join adm_branchmaster on adm_branchmaster.branchcode=aih_rect_bill_hdr_bank.branchcode inner join adm_exchangemaster on adm_branchmaster.exchangecode=adm_exchangemaster.exchangecode left join adm_firmmaster on aih_rect_bill_hdr_bank.firmnumber=adm_firmmaster.firmnumber  ";
						text = text + " where aih_rect_bill_hdr_bank.status='21' " + empty + empty2 + text2;
						text = text + tcMainstring + tcSubstring + text4 + text2 + text5 + text6;
						text += " and nvl(aih_rect_bill_hdr_bank.blocked,'N')='N' ";
						text += " and nvl(aih_rect_bill_hdr_bank.ECM_USER,'N')='N' ";
						text = text + " and aih_rect_bill_hdr_bank.financialyear=" + loLdcommon.gnFinancialyear.ToString() + " ";
						break;
					}
					loLdcommon.moDataadapter = new OracleDataAdapter(text, loLdcommon.gcConn);
					loLdcommon.moDataadapter.Fill(dataTable);
					int num2 = 0;
					while (num2 <= dataTable.Rows.Count - 1)
					{
						string text11;
						string text12;
						string text13;
						string text14;
						if (Convert.ToInt32(dataTable.Rows[num2]["firmnumberstatus"]) == 1)
						{
							text11 = EncryptDecrypt(dataTable.Rows[num2]["firmnumber"].ToString(), tnDatasessionid, loLdcommon);
							text12 = EncryptDecrypt(dataTable.Rows[num2]["franchname"].ToString(), tnDatasessionid, loLdcommon);
							text13 = EncryptDecrypt(dataTable.Rows[num2]["customername"].ToString(), tnDatasessionid, loLdcommon);
							text14 = EncryptDecrypt(dataTable.Rows[num2]["salesexecname"].ToString(), tnDatasessionid, loLdcommon);
						}
						else
						{
							text11 = Convert.ToString(dataTable.Rows[num2]["firmnumber"]);
							text12 = Convert.ToString(dataTable.Rows[num2]["franchname"]);
							text13 = Convert.ToString(dataTable.Rows[num2]["customername"]);
							text14 = Convert.ToString(dataTable.Rows[num2]["salesexecname"]);
						}
						if (tnAngleselection == 1 || tnAngleselection == 3)
						{
							dataTable.Rows[num2]["firmnumber"] = text11.Trim();
							dataTable.Rows[num2]["franchname"] = text12.Trim();
							dataTable.Rows[num2]["customername"] = text13.Trim();
							dataTable.Rows[num2]["salesexecname"] = text14.Trim();
						}
						else
						{
							dataTable.Rows[num2]["agencyname"] = text11.Trim() + "-" + text12.Trim() + "-" + text13.Trim() + "-" + text14.Trim();
						}
						checked
						{
							num2++;
						}
					}
					text = null;
					result = dataTable;
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				int num3 = 0;
				if (Regex.IsMatch(ex2.StackTrace, ":line"))
				{
					if (Regex.Match(ex2.StackTrace, ":line").Index > 0)
					{
						int.TryParse(Regex.Match(ex2.StackTrace, ":line (\\d+)\\s*$").Groups[1].Value, out num3);
					}
				}
				loLdcommon.gcErrormessage = "Message : " + ex2.Message + Environment.NewLine + "Error occurred in the method : " + MethodBase.GetCurrentMethod().Name + " on line : " + num3.ToString();
				if (loLdcommon.gcConn.State == ConnectionState.Open)
				{
					loLdcommon.gcConn.Close();
				}
				loLdcommon.WriteToErrorLog("cashjournal.getJournalvoucher", ex2.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, text);
				result = null;
			}
			finally
			{
				if (loLdcommon.moDataadapter != null)
				{
					loLdcommon.moDataadapter.Dispose();
				}
				loLdcommon.moDataadapter = null;
				loLdcommon.gcConn.Dispose();
				loLdcommon.gcConn = null;
			}
			return result;
		}
	}
}
