-- The PostgreSQL schema of every table, view and function the jobs read or write, in its plainest working
-- form. Loaded by db/start into a database with orafce and search_path public, oracle, pg_catalog.
-- Oracle DATE columns are oracle.date; codes compared with string binds are text (varchar).
SET search_path = public, oracle, pg_catalog;

-- The login context's setup (Ldcommon.ldclasslibrary.getsetupparameters) and voucher series (Ldmasters).
CREATE TABLE setup_parameters (firm_number varchar(10), fin_year numeric(4), setup_group numeric(3), datefrom date, dateto date);
CREATE TABLE series_master (firm_number varchar(10), company_code varchar(10), series_type varchar(2), series_code varchar(10),
  serial_auto varchar(1), restart_period numeric(2), voucher_date date);

-- getcashbankdetails (cashjournal.getcashbankdetails.cs)
CREATE TABLE acntrans (firmnumber varchar(10), branchid varchar(10), subbranchid varchar(10), trandate date, slno numeric(10),
  vouchernumber varchar(30), credit numeric(18,2), debit numeric(18,2), particulars varchar(30), trantype varchar(10),
  productcode numeric(5), contracode varchar(20), isdeleted numeric(1), cashaccode varchar(30), finyear numeric(4));
CREATE TABLE acntcontrol (firmnumber varchar(10), finyear numeric(4), bankcashsubgroup varchar(30), cashaccode varchar(30));
CREATE TABLE acnt (firmnumber varchar(10), accode varchar(30), branchid varchar(10), acname varchar(200), encoded numeric(1),
  particulartype varchar(10), instrumentnumber varchar(30), acntypecode varchar(10), instheadcode varchar(10), productcode numeric(5));
CREATE TABLE acntype (firmnumber varchar(10), acntypecode varchar(10));
CREATE TABLE insthead (firmnumber varchar(10), instheadcode varchar(10), instheadname varchar(100));
CREATE TABLE contra (firmnumber varchar(10), contracode varchar(20), branchid varchar(10), subbranchid varchar(10), vouchernumber varchar(30));
CREATE TABLE excbranch (branchcode varchar(2), exchangecode varchar(10));
CREATE TABLE exchange (exchangecode varchar(10), zncode varchar(10));
CREATE TABLE zonemaster (zncode varchar(10), areacode varchar(10));
CREATE TABLE dlcontrol (firmnumber varchar(10), branchcode varchar(10), houserid varchar(20));
CREATE TABLE useraccess (firmnumber varchar(10), branchcode varchar(10), userid varchar(20));

-- SebiMtfOffsetdrcr (cashjournal.SebiMtfOffsetdrcr.cs), Unregisteredsubbroker (cashjournal.Unregisteredsubbroker.cs), Chequebouncecharge (cashjournal.Chequebouncecharge.cs)
-- 10: the margin-funding rows, the client master, the user's branch rights and the voucher counter its statements read.
CREATE TABLE mtf_funding (firm_number varchar(10), fin_year varchar(4), exch_code varchar(10), product_code numeric(5),
  trans_date date, master_acno varchar(20), script_code varchar(20), script_name varchar(60), isin_code varchar(12),
  drcr_flag varchar(1), quantity numeric(18,4), amount numeric(18,2), branch_code varchar(10), mtf_flag varchar(1), cancel_flag varchar(1));
CREATE TABLE mtf_client_master (firm_number varchar(10), master_acno varchar(20), client_name varchar(100), branch_code varchar(10),
  family_code varchar(20), subfamily_code varchar(20), parent_code varchar(20), cur_dealer_code varchar(20), team_leader_code varchar(20),
  introducer_code varchar(20), relationship_code varchar(20), depository_flag varchar(1), dealer_flag varchar(1));
CREATE TABLE user_branch_rights (firm_number varchar(10), user_id varchar(20), branch_code varchar(10));
CREATE TABLE voucher_series (firm_number varchar(10), fin_year varchar(4), series_code varchar(10), series_tag varchar(10), last_no numeric(10));
-- The next number of a series (NULL when the series has no row); on Oracle an autonomous transaction.
CREATE FUNCTION next_mtf_refno(p_firm varchar, p_finyear varchar, p_series varchar, p_tag varchar) RETURNS numeric
  LANGUAGE plpgsql VOLATILE AS $$
DECLARE v numeric;
BEGIN
  UPDATE voucher_series SET last_no = nvl(last_no, 0) + 1 WHERE firm_number = p_firm AND fin_year = p_finyear
    AND series_code = p_series AND series_tag = p_tag RETURNING last_no INTO v;
  RETURN v;
END $$;
-- 11: the entries exported and the posted-outstanding counters (bill_no numeric: it is compared with an Int32 bind).
CREATE TABLE master_files (series_code varchar(10), bill_no varchar(20), client_code varchar(20), sub_branch_code varchar(10),
  trans_date date, run_no numeric(10), exch_code varchar(10), narration varchar(200), user_id varchar(20), record_type varchar(20),
  encrypted_field numeric(1), debit_amount numeric(18,2), credit_amount numeric(18,2), record_source varchar(20), entry_type varchar(5),
  branch_code varchar(10), remarks varchar(100), fin_year varchar(4), family_code varchar(10), subfamily_code varchar(10), dealer_code varchar(10),
  client5_code varchar(10), cross_dealer_code varchar(10), teamleader_code varchar(10), introducer_code varchar(10));
CREATE TABLE posted_outstanding (head_branch_code varchar(10), branch_code varchar(10), series_code varchar(10), bill_no numeric(20),
  client_code varchar(20), fin_year varchar(4), tot_bill_cnt numeric(10), tot_billed_paris numeric(10), card_cnt numeric(10),
  authorisedby varchar(20), authorised_date date, card_amt numeric(18,2), card_payamt numeric(18,2), settled_amount numeric(18,2));
-- 13: the bounced cheques, the accounts, the narration texts and the branch head-office settings.
CREATE TABLE branchmaster (branchcode varchar(10), hocode varchar(20));
CREATE TABLE chqbankmst (firmnumber varchar(10), branchcode varchar(10), slcode varchar(20), chqbank varchar(20), altcode varchar(20),
  chqno varchar(20), chqbounce numeric(18,2), chqbouncecharge numeric(18,2), sgstchargeamt numeric(18,2), igstchargeamt numeric(18,2),
  cgstchargeamt numeric(18,2), ugstchargeamt numeric(18,2), vochead varchar(10));
CREATE TABLE altaccountmaster (firmnumber varchar(10), altcode varchar(20), areacode varchar(20), branchcode varchar(10),
  salesmancode varchar(20), familycode varchar(20), subfamilycode varchar(20), distributor varchar(20), curdistributor varchar(20),
  teamleader varchar(20), introducer varchar(20), relationshipmgr varchar(20), writeoffflag varchar(1), flagname numeric(1));
CREATE TABLE msubbalmaster (firmnumber varchar(10), branchcode varchar(10), slcode varchar(20), transactiontype varchar(2),
  chqpaycharge varchar(100), chqpaytentry numeric(18,2), chqpaybatchamount numeric(18,2), dscr varchar(100), paymentmode varchar(20),
  chqbouncecharge varchar(100), igstchargetext varchar(100), cgstchargetext varchar(100), sgstchargetext varchar(100),
  ugstchargetext varchar(100), cgstchargetext1 varchar(100), cgstchargetext2 varchar(100));
CREATE TABLE branch (branchcode varchar(10), branchho varchar(10), dealercode varchar(10), acd_branchcode varchar(10));
CREATE TABLE usersettings (firmnumber varchar(10), userid varchar(20), branchho varchar(10), branchhomanagement numeric(1));
-- Debitcreditdigitalclifilter (cashjournal.Debitcreditdigitalclifilter.cs), FundsPayoutdigitalclifilter (cashjournal.FundsPayoutdigitalclifilter.cs),
-- getNriPinsdetails (cashjournal.getNriPinsdetails.cs), LantevioPinsexport (cashjournal.LantevioPinsexport.cs)
CREATE TABLE t_cgtbilldata_jv (exchange_code varchar(10), company_code varchar(10), settlement_no varchar(20), settlement_type varchar(5),
  bill_from_date date, bill_to_date date, branch_code varchar(20), financial_year varchar(9), serial_number numeric, particular_code varchar(10),
  bill_ref_no varchar(30), security_type varchar(10), security_code varchar(20), scrip_name varchar(100), document_no varchar(30),
  quantity numeric, averagerate numeric, value_amount numeric, net_value_amount numeric, net_brokerage_amount numeric, other_charges_amount numeric,
  service_tax_amount numeric, stamp_duty_amount numeric, statutory_charges_amount numeric, other_non_statutory_charges_amount numeric,
  state_code varchar(5), gst_account_code varchar(20), sett_state_code varchar(5), sett_gst_account_code varchar(20), net_tds_amount numeric,
  net_total_tax_amount numeric, total_tax_amount numeric, total_amount numeric, provider varchar(20), transaction_type varchar(10),
  bill_system_code varchar(20), igst_amount numeric, sett_igst_amount numeric, cgst_amount numeric, sett_cgst_amount numeric, ugst_amount numeric,
  sett_ugst_amount numeric, gst_on_brokerage_amount numeric, gst_on_other_charges_amount numeric, other_statutory_charges_amount numeric);
CREATE TABLE t_journal (firm_number varchar(10), company_code varchar(10), exchange_code varchar(10), settlement_no varchar(20),
  settlement_type varchar(5), bill_from_date date, bill_to_date date, branch_code varchar(20), entry_serial_number varchar(30),
  account_left_code varchar(16), account_right_code varchar(10), entry_date date, effect_date date);
CREATE TABLE t_master (account_left_code varchar(16), account_right_code varchar(10));
CREATE TABLE t_brokerage (firm_number varchar(10), account_left_code varchar(16), account_right_code varchar(10), brokerage_type varchar(2),
  active_flag varchar(1));
CREATE TABLE t_particular (particular_code varchar(10), exchange_code varchar(10));
CREATE TABLE t_brsubbrmaster (serial_number numeric, code varchar(20));
CREATE TABLE connector (firm_number varchar(10), user_id varchar(30), branch_code varchar(20));
CREATE TABLE t_journal_settle (account_left_code varchar(16), account_right_code varchar(10));
CREATE TABLE t_holdinginttran_jv (firm_number varchar(10), exchange_code varchar(10), company_code varchar(10), settlement_no varchar(20),
  settlement_type varchar(5), interest_from_date date, interest_to_date date, tran_date date, bill_ref_no varchar(30), interest_amount numeric,
  serial_number numeric, particular_code varchar(10));
CREATE TABLE accdownloaddigitalcli (ccd_firmnumber varchar(10), ccd_finyear varchar(9), ccd_clicode varchar(20), ccd_group varchar(20),
  ccd_bankname varchar(100), ccd_branchname varchar(100), ccd_accountno varchar(30), ccd_neftcode varchar(20), ccd_cust varchar(100),
  ccd_exchange varchar(10), ccd_segment varchar(10), ccd_imagepath varchar(260), ccd_banktype varchar(5), ccd_neftencryptionfile varchar(260),
  ccd_industrycode varchar(20), ccd_neftencryptiontype varchar(20), ccd_swiftbiccode varchar(20), ccd_finistrumentamount numeric,
  ccd_bankflag numeric, ccd_voucherno varchar(30), ccd_uniqueid varchar(40), ccd_voucherdate date, ccd_payflag numeric, ccd_transactiontype numeric);
CREATE TABLE t072001_customer (t072001_firm_number varchar(10), t072001_customer_id varchar(20));
CREATE TABLE t007070_customer (m007001_firm_number varchar(10), m007001_customer_id varchar(20), m007002_customer_name varchar(100),
  m007004_customer_relationship varchar(100), m007005_customer_title varchar(10), m007006_customer_dob date, m007007_customer_age numeric(3),
  m007008_customer_type varchar(10), m007009_customer_idproof varchar(30), m007010_customer_idproof_no varchar(30), m007011_customer_isd varchar(6),
  m007012_customer_phoneno varchar(20), m007014_customer_door_no varchar(20), m007016_customer_street varchar(100),
  m007018_customer_location varchar(100), m007020_customer_panno varchar(10), m007022_customer_town_city varchar(50),
  m007024_customer_pin_code varchar(10), m007025_customer_state_code varchar(5), m007026_customer_country_code varchar(5),
  m007028_customer_emailid varchar(100), m007029_customer_bank_code varchar(20), m007030_customer_branch_code varchar(20),
  m007032_customer_acno varchar(30), m007033_customer_actype varchar(10), m007034_customer_fathername varchar(100),
  m007035_customer_occupation varchar(50), m007036_customer_office_addr1 varchar(100), m007037_customer_office_addr2 varchar(100),
  m007038_customer_office_addr3 varchar(100), m007039_customer_remarks varchar(200), m007040_customer_nationality varchar(30),
  m007041_customer_date_of_birth date, m007042_customer_maritrial_status varchar(10), m007043_customer_blood_group_code varchar(5),
  m007044_customer_mothername varchar(100), m007046_customer_bus_route_code varchar(10));
-- m056028_customer_emailid and m056032_customer_acno: names assumed after the table's M056 pattern.
CREATE TABLE t056003_foreign_nri_customer (m056001_firm_number varchar(10), m056001_customer_id varchar(20), m056002_customer_name varchar(100),
  m056004_customer_relationship varchar(100), m056006_customer_dob date, m056008_customer_type varchar(10), m056009_customer_idproof varchar(30),
  m056010_customer_idproof_no varchar(30), m056012_customer_phoneno varchar(20), m056018_customer_location varchar(100),
  m056020_customer_panno varchar(10), m056022_customer_town_city varchar(50), m056024_customer_pin_code varchar(10),
  m056025_customer_state_code varchar(5), m056028_customer_emailid varchar(100), m056029_customer_bank_code varchar(20),
  m056030_customer_branch_code varchar(20), m056032_customer_acno varchar(30), m056039_customer_remarks varchar(200));
CREATE TABLE t003036_customer_membership_details (m003036_firm_number varchar(10), m003036_customer_id varchar(20), m003036_branch_id varchar(20),
  m003036_sub_branch_id varchar(20), m003036_employee_id varchar(20), m003036_membership_type varchar(10), m003036_designation_category varchar(10),
  m003036_designation_code varchar(10), m003036_dealer_id varchar(20), m003036_up_network_dealer_id_1 varchar(20), m003036_team_leader_id varchar(20),
  m003036_mother_branch_id varchar(20), m003036_main_dealer varchar(20), m003036_introducer_id varchar(20), m003036_account_no varchar(30),
  m003036_employee_strength numeric, m003036_insurance_id varchar(20), m003036_date_of_birth date, m003036_contribution_amount numeric,
  m003036_contribution_date date, m003036_payment_responsibility varchar(20), m003036_inactive numeric(1));
-- The unqualified m003028/m003029, m003041 and m001006 columns: their tables are assumed.
CREATE TABLE t003002_branch (m003002_firm_number varchar(10), m003002_branch_id varchar(20), m003002_branch_name varchar(100),
  m003028_main_branch_id varchar(20), m003029_sub_branch_type_id varchar(20));
CREATE TABLE t003003_company_sub_branch (m003003_firm_number varchar(10), m003003_branch_id varchar(20), m003003_sub_branch_id varchar(20),
  m003003_sub_branch_name varchar(100), m003041_ho_sub_branch_id varchar(20));
CREATE TABLE t001028_agent_enrollment (m001028_firm_number varchar(10), m001028_agent_cust_id varchar(20), m001028_pan_card_number varchar(10),
  m001006_entered_by_employee_id varchar(20));
CREATE TABLE t001013_employee_master (d001001_firm_number varchar(10), d001001_branch_id varchar(20), d001001_employee_id varchar(20),
  d001002_employee_name varchar(100), d001005_employee_branch_code varchar(20), d001013_inactive numeric(1));
CREATE TABLE t056065_extra_information (t056065_firm_id varchar(10), t056065_customer_id varchar(20), t056065_surname varchar(100));
CREATE TABLE t072025_executive_services (t072025_firm_id varchar(10), t072025_customer_id varchar(20));
CREATE TABLE t001007_sub_branch_licence_restiction (t001006_license_key_no varchar(10), t001006_user_login_id varchar(30),
  t001007_refrence_branch_id varchar(20));
CREATE SCHEMA norlania;
CREATE TABLE norlania.premier_banks (pbname varchar(100), lbismaintrust numeric(1), gcfirmnumber varchar(10));
CREATE TABLE norlania.deduced_filenames (cfile varchar(260), inofyear numeric(1));
-- getChqBounce_Ralletix (cashjournal.getChqBounce_Ralletix.cs)
CREATE TABLE loantransactions (firmnumber varchar(10), loanno varchar(20), vouchernumber varchar(30), financialyear varchar(4),
  vouchertype varchar(2), subvouchertype varchar(2), finsep varchar(1), chqbounceyesno varchar(1), bankvoucherdate date);
CREATE TABLE loanmanagement (firmnumber varchar(10), loanno varchar(20), loanrenewno varchar(5), clientid varchar(20), loanamount numeric(15,2),
  loandate date, cashorcheque varchar(1), brokercode varchar(60), currentbrokercode varchar(60), status varchar(1));
-- pg: 1 when the row's client id, dealer code and dealer/team-leader names are stored encoded.
CREATE TABLE ldclientregister (firmnumber varchar(10), clientid varchar(20), clientidext varchar(60), pg numeric(1), clientname varchar(100),
  panno varchar(20), drivinglicno varchar(30), rationcardno varchar(30), voteridno varchar(30), dateofbirth date, aadarenrollno varchar(30),
  mobile varchar(20), email varchar(100), adr1 varchar(60), adr2 varchar(60), adr3 varchar(60), paidsubbranch varchar(20),
  subbranchcode varchar(20), mainfamilycode varchar(20), subfamilycode varchar(20), introducercode varchar(20), relationship varchar(20));
CREATE TABLE aadhaaracknowledge (firmnumber varchar(10), clientid varchar(20), aadharno varchar(20));
CREATE TABLE brokerreg (firmnumber varchar(10), code varchar(60), firstname varchar(60), lastname varchar(60), adr1 varchar(60), adr2 varchar(60),
  adr3 varchar(60), adr4 varchar(60), landmark varchar(60), area varchar(60), teamlcode varchar(20));
CREATE TABLE teamleadersreg (firmnumber varchar(10), teamlcode varchar(20), firstname varchar(60), lastname varchar(60));
CREATE TABLE loanauth (firmnumber varchar(10), loanno varchar(20), user_id varchar(20), brokercode varchar(60));
-- The client's address lines joined by the separator (7th argument); the other arguments are not used here.
CREATE FUNCTION address(tcfirm varchar, tcbranch varchar, tcclient varchar, tctype varchar, tclang varchar, tccountry varchar, tcsep varchar, tnline numeric)
  RETURNS varchar LANGUAGE sql STABLE AS
  $$ SELECT concat_ws(tcsep, nullif(trim(adr1), ''), nullif(trim(adr2), ''), nullif(trim(adr3), '')) FROM ldclientregister WHERE firmnumber = tcfirm AND clientid = tcclient $$;

-- getInvoicenumber (cashjournal.getInvoicenumber.cs)
CREATE TABLE nbfc_fixedasset_invoice (firmnumber varchar(10), financialyear numeric(4), companycode varchar(10), invoice varchar(20), invoicedate date,
  deliverydate date, branchcode varchar(20), zone varchar(20), region varchar(20), servicestate varchar(20), partycode varchar(20), cluster varchar(20),
  sector varchar(20), departmentcode varchar(20), categorycode varchar(20), binno varchar(20), agemths numeric, schemecode varchar(20),
  customercode varchar(20), dealercode varchar(20), currentdealercode varchar(20), familycode1 varchar(20), subfamilycode1 varchar(20),
  tl_code varchar(20), int_code varchar(20), relationshipcode varchar(20), accmonth varchar(10), bankcode varchar(20),
  debitnoteamount numeric(15,2), invoiceamount numeric(15,2), to_date_principal numeric(15,2), to_date_interest numeric(15,2),
  unearnedinterest numeric(15,2), fundingamount numeric(15,2), realisedint numeric(15,2), unrealisedint numeric(15,2), cradj_int numeric(15,2),
  transferadjust numeric(15,2), rebateinterest numeric(15,2), subsidiesrecd numeric(15,2), companysubsidies numeric(15,2),
  to_date_insurance numeric(15,2), chqbounces numeric(15,2), servicetax numeric(15,2), febtaxamt numeric(15,2), excisetax numeric(15,2),
  othercharges numeric(15,2), installmentnumber numeric, matdate date, locationcode varchar(20), fundingdate date, period numeric,
  installmentdue numeric(15,2), duedate date, renewalduedate date, renewalservicetax numeric(15,2), renewalroadtax numeric(15,2),
  renewalregtax numeric(15,2), to_date_cash numeric(15,2), cash numeric(15,2), inst_adjusted numeric(15,2), journal numeric(15,2),
  to_date_adjust numeric(15,2), recd_cd numeric(15,2), recd_cr numeric(15,2), recd_cr_int numeric(15,2), recd_by_transf numeric(15,2),
  bounces numeric(15,2), record_date date, gross_demand numeric(15,2), service numeric(15,2), reminders numeric(15,2),
  to_date_charges numeric(15,2), to_date_bounce numeric(15,2), to_date_service numeric(15,2), to_date_service_tax numeric(15,2),
  feb_tax_due numeric(15,2), to_date_currint numeric(15,2), tra_type varchar(10), realisationdate date, bouncedate date,
  oppositecode varchar(20), oppositedesc varchar(100), insuranceincluded varchar(1), chqdate date, chqregno varchar(20), instrumentnumber varchar(20));
CREATE TABLE nbfc_fixedasset_ledger (firmnumber varchar(10), branchcode varchar(20), invoice varchar(20), servicestate varchar(20), debit numeric(15,2),
  credit_pickup_charges numeric(15,2), credit_adjustment numeric(15,2));
CREATE TABLE nbfc_master_party (partycode varchar(20), partyname varchar(100));
CREATE TABLE nbfc_digital_statement (firmnumber varchar(10), financialyear numeric(4), branchcode varchar(20), invoicedate date, documenttype varchar(20),
  periodenddate date, remarks varchar(200), status varchar(20), sentcount numeric, filepath varchar(400), emailid varchar(100), mobilenumber varchar(20),
  partycode varchar(20), customername varchar(100), amount numeric(15,2), processed numeric(1), debitamount numeric(15,2), customerid varchar(20),
  schemecode varchar(20), filestatus varchar(20));
-- A view in the product's database; here a table of the branches each user may see.
CREATE TABLE view_branch_summary (firmnumber varchar(10), userid varchar(20), branchcode varchar(20), branch_id varchar(1));
-- The digits of an invoice number.
CREATE FUNCTION donostri(tcinvoice varchar) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT regexp_replace(tcinvoice, '[^0-9]', '', 'g') $$;

-- Clientgstcharges (cashjournal.Clientgstcharges.cs)
CREATE TABLE cllgstcharges (clgfno varchar(10), clgbrc varchar(10), clgtyp varchar(5), clgacc varchar(20), clggstcode numeric,
  clgtravelcharge numeric(15,2), clgbrokcharge numeric(15,2), clginscharge numeric(15,2), clgrtacharge numeric(15,2), clgpropcharge numeric(15,2),
  clgvatcharge numeric(15,2), clgbrokfee numeric(15,2), clgsbcess numeric(15,2), clgkkcess numeric(15,2), clgigst numeric(15,2),
  clgsgst numeric(15,2), clgcgst numeric(15,2), clgstax numeric(15,2), clgecess numeric(15,2), clgplmch numeric(15,2), clgsgsttax numeric(15,2),
  clgcgsttax numeric(15,2), clgigsttax numeric(15,2), clgutsgsttax numeric(15,2), clgtaxdeducted numeric(15,2), clginvoicenumber varchar(30),
  clginvoicedate date, clggst numeric(15,2), clservicestate varchar(10));
CREATE TABLE cbrmst (cbrcode varchar(10), cbrnam varchar(100));
CREATE TABLE cllmst (cllfno varchar(10), cllaccn varchar(20), clltype varchar(5), cllgstin varchar(20));
CREATE TABLE cbomst (cbofno varchar(10), cbrcode varchar(10));
CREATE TABLE capmst (capfno varchar(10), capaccn varchar(20), captype varchar(5), caggstin varchar(20), caclci varchar(20), caprsi varchar(20),
  caclien varchar(100), capclcd varchar(20));
CREATE TABLE cvtfamily (cvffno varchar(10), cvfclientcode varchar(20), cvfclientname varchar(100));
CREATE TABLE cnsmst (cccfirmnumber varchar(10), cccclient varchar(20), ccctype varchar(5), ccccgstin varchar(20));
CREATE TABLE gstcodemaster (firmnumber varchar(10), gstcode numeric, description varchar(100));
-- The statement's IFNULL, a function of the product's database: its first argument, or the second when that is null.
CREATE FUNCTION ifnull(tcvalue varchar, tcdefault varchar) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce(tcvalue, tcdefault) $$;
-- The GST rate text of a code (the branch is not used here).
CREATE FUNCTION gst_servicetax_description(tngstcode numeric, tcbranch varchar, tcfirm varchar) RETURNS varchar LANGUAGE sql STABLE AS
  $$ SELECT description FROM gstcodemaster WHERE firmnumber = tcfirm AND gstcode = tngstcode $$;
-- The name of a service state (a branch code of cbrmst).
CREATE FUNCTION gst_servicestate_to_servicestate_name(tcstate varchar, tcfirm varchar) RETURNS varchar LANGUAGE sql STABLE AS
  $$ SELECT cbrnam FROM cbrmst WHERE cbrcode = tcstate $$;
-- 'Y' when the user may see the branch (useraccess), 'N' otherwise.
CREATE FUNCTION cbr_brancode_to_user(tcbranch varchar, tcfirm varchar, tcuser varchar) RETURNS varchar LANGUAGE sql STABLE AS
  $$ SELECT CASE WHEN EXISTS (SELECT 1 FROM useraccess WHERE firmnumber = tcfirm AND branchcode = tcbranch AND userid = tcuser) THEN 'Y' ELSE 'N' END $$;
-- getCashbankrecpayzoom (cashjournal.getCashbankrecpayzoom.cs): the header reads the voucher columns through tfirm's alias as written.
CREATE TABLE tfirm (lcfirmcode varchar(10), lcbrnchid varchar(10), lchomebranchid varchar(10), streetadress varchar(200), companyname varchar(100),
  lnsrno varchar(10), lncode varchar(10), lcactivitycode varchar(10), lcactivityobjcode varchar(10));
CREATE TABLE tbranch (lcfirmcode varchar(10), lcbrnchid varchar(10), lclocation varchar(50), lcpnno varchar(20), lccstno varchar(20));
CREATE TABLE tcashbank (lcfirmcode varchar(10), lcbrnchid varchar(10), lccashbankno varchar(20), ldcashbankdate date, lctype varchar(3),
  lnfinancialyear numeric(4), lcaccountcode varchar(20), lndrcamount numeric(18,2), lccrccode varchar(10), lnsrno varchar(10), lntotamount numeric(18,2));
CREATE TABLE tcashbankdetail (lcfirmcode varchar(10), lcbrnchid varchar(10), lccashbankno varchar(20), ldcashbankdate date,
  lccashbookrefno varchar(20), ldcashbookrefdate date, lnamount numeric(18,2), lnsrno varchar(10), lcaccountcode varchar(20),
  lcheadcode varchar(10), lcheadname varchar(50), lcsubheadcode varchar(10), lcsubheadname varchar(50));
CREATE TABLE taccount (lcfirmcode varchar(10), lcaccountcode varchar(20), lcaccdesc varchar(100), lcactivitycode varchar(10), lcactivityobjcode varchar(10));
CREATE TABLE tactivity (lcactivitycode varchar(10), lcactivityname varchar(100));
CREATE TABLE tactivityobject (lcactivityobjcode varchar(10), lcactivityobjectname varchar(100));
CREATE TABLE tcrccode (lccrccode varchar(10), lccrcname varchar(50));

-- Exchangerecpayconversion (cashjournal.Exchangerecpayconversion.cs): cmntable.status is numeric (nvl(a.status, 0) = 0).
CREATE TABLE cmndataentity (firmnumber varchar(10), corpaccid varchar(25), exc_op varchar(10), partaccid varchar(25), cashjouseqno numeric(10),
  status varchar(10), exch_seg varchar(10));
CREATE TABLE cmntable (exchangecode varchar(25), fromaccount varchar(25), shortamount numeric(18,2), smssent varchar(1), status numeric(1), normalid numeric(10));
CREATE TABLE geninfo (id varchar(25), status varchar(1));

-- getVoucherdetails (cashjournal.getVoucherdetails.cs): accessind = 1 marks a row whose acode, particulars, billno and chequeno are encoded.
CREATE TABLE mainstring (firmnumber varchar(10), financialyear numeric(4), vtype varchar(2), vdate date, acode varchar(20), amount numeric(18,2),
  voucherno numeric(10), voucheruniqueid numeric(12), narration varchar(200), bcode varchar(10), orderno varchar(20), branchcode varchar(10),
  accounttype varchar(2), particulars varchar(200), billno varchar(20), chequeno varchar(20), chequedate date, paymenttype varchar(10),
  familycode varchar(10), subfamilycode varchar(10), dealercode varchar(10), currentdealercode varchar(10), crossdealercode varchar(10),
  teamleadercode varchar(10), introducercode varchar(10), relationship varchar(10), originalvoucherno varchar(20), reconstatus varchar(1),
  againstvoucherno varchar(20), againstamount numeric(18,2), subbrokercode varchar(10), kotno varchar(20), vstatus numeric(1), vouchertype varchar(10),
  partyacode varchar(20), partybcode varchar(10), legacybillno varchar(20), legacyseries varchar(10), loginid numeric(10), chain numeric(1),
  posted numeric(1), postedon date, postedby varchar(20), tdsamount numeric(18,2), errorcode varchar(10), accessind numeric(1));
CREATE TABLE amaster (acode varchar(20), aname varchar(100));
CREATE TABLE firmaccess (firmnumber varchar(10), userid varchar(20), branchcode varchar(10), loginid numeric(10));
-- Oracle's TO_CHAR of a character value returns it unchanged.
CREATE FUNCTION to_char(text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1';

-- Paymentrequest (cashjournal.Paymentrequest.cs): the FN_ functions read the firm, client-id and collateral tables below; a client's ledger
-- balance is the sum of its MAINSTRING entries (debit positive) up to the date.
CREATE TABLE client_details (client_code varchar(20), long_name varchar(100), short_name varchar(50), islinkid varchar(10), sub_broker varchar(10),
  subbroker varchar(10), odd_lot_broker varchar(10), dp_id varchar(16), client_id varchar(16), unique_id varchar(20), communication_address varchar(200),
  permanent_address varchar(200), corres_add_other varchar(200), corr_add_1 varchar(60), corr_add_2 varchar(60), corr_add_3 varchar(60),
  corr_city varchar(40), corr_district varchar(40), corr_pin varchar(10), client_type_1 varchar(10), brokerage_slab varchar(10), phone_res varchar(20),
  phone_off varchar(20), phone_mobile varchar(20), fax_residence varchar(20), fax_office varchar(20), branch_code varchar(10), margin_trading varchar(1),
  user_id varchar(20), coding_status varchar(10), back_off_flag varchar(1), fin_year numeric(4), payin_category varchar(10), del_flag varchar(1));
CREATE TABLE broker (broker_code varchar(10), name varchar(100));
CREATE TABLE account_master (client_code varchar(20), category varchar(10), del_flag varchar(1), product_type varchar(10), user_id varchar(20));
CREATE TABLE category (category varchar(10));
CREATE TABLE branmas (branch_cd varchar(10), ceo varchar(10), odd_lot_broker varchar(10));
CREATE TABLE users (login varchar(20));
CREATE TABLE client_master (client_code varchar(20), insurance_code varchar(10), brokerage_per_delvry_curcy varchar(10), branch_cd varchar(10),
  risk_rationale varchar(10), region_cd varchar(10));
CREATE TABLE client_slave_list (client_code varchar(20), status varchar(1), islinkid varchar(10), effective_to_date date);
CREATE TABLE firm_master (islinkid varchar(10), description varchar(100), refno numeric(24));
CREATE TABLE client_ids (client_code varchar(20), islinkid varchar(10), bse_id varchar(20), cdsl_id varchar(20), trm_code varchar(20), email_id varchar(100));
CREATE TABLE client_collateral (client_code varchar(20), as_on date, collateral numeric(18,2), top_margin numeric(18,2));
CREATE FUNCTION fn_firm_description(varchar, varchar) RETURNS varchar LANGUAGE sql STABLE AS 'SELECT description FROM firm_master WHERE islinkid = $1';
CREATE FUNCTION fn_refno_number(varchar, varchar) RETURNS numeric LANGUAGE sql STABLE AS 'SELECT refno FROM firm_master WHERE islinkid = $1';
CREATE FUNCTION fn_bseid_code(varchar) RETURNS varchar LANGUAGE sql STABLE AS 'SELECT max(bse_id) FROM client_ids WHERE client_code = $1';
CREATE FUNCTION fn_cdsid_code(varchar) RETURNS varchar LANGUAGE sql STABLE AS 'SELECT max(cdsl_id) FROM client_ids WHERE client_code = $1';
CREATE FUNCTION fn_trmcode(numeric, varchar, varchar) RETURNS varchar LANGUAGE sql STABLE
  AS 'SELECT max(trm_code) FROM client_ids WHERE client_code = $2 AND islinkid = $3';
CREATE FUNCTION fn_email_id(varchar) RETURNS varchar LANGUAGE sql STABLE AS 'SELECT max(email_id) FROM client_ids WHERE client_code = $1';
CREATE FUNCTION fn_client_balance(varchar, date, numeric, numeric, numeric) RETURNS numeric LANGUAGE sql STABLE
  AS 'SELECT coalesce(sum(CASE WHEN accounttype = ''Dr'' THEN amount ELSE -amount END), 0) FROM mainstring
      WHERE acode = $1 AND vdate <= $2 AND coalesce(vstatus, 0) <> 9';
CREATE FUNCTION fn_collaterals(varchar, varchar) RETURNS numeric LANGUAGE sql STABLE
  AS 'SELECT coalesce(sum(collateral), 0) FROM client_collateral WHERE client_code = $1 AND as_on <= to_date($2, ''YYYY/MM/DD'')';
CREATE FUNCTION fn_top_margin(varchar, varchar, numeric, numeric) RETURNS numeric LANGUAGE sql STABLE
  AS 'SELECT coalesce(sum(top_margin), 0) FROM client_collateral WHERE client_code = $1 AND as_on <= to_date($2, ''YYYY/MM/DD'')';
-- SaveChequebouncecharge (cashjournal.SaveChequebouncecharge.cs), Subscriptionchargesdebit (cashjournal.Subscriptionchargesdebit.cs), Subscriptionchargesstatus
-- (cashjournal.Subscriptionchargesstatus.cs), Physicalprintingcharges (cashjournal.Physicalprintingcharges.cs), Updateprintingcharges (cashjournal.Updateprintingcharges.cs)
CREATE SCHEMA anbahispanramasynproductdb;
CREATE TABLE anbahispanramasynproductdb.voucherseries (firmnumber varchar(10), finyear varchar(10), seriescode varchar(10), tag varchar(10),
  lastvoucherno numeric);
CREATE TABLE vrm_remittance_info (firm_number varchar(10), fin_year numeric(4), transaction_date date, account_code varchar(20),
  series_code varchar(10), fee_end_date date, amount numeric(18,2), remittance_type_code varchar(10), remittance_code varchar(20),
  fund_type varchar(30), subbranch_code varchar(10), product_code varchar(20));
CREATE TABLE plt_account_holder_info (firm_number varchar(10), account_code varchar(20), account_holder_name varchar(100),
  account_identification_no varchar(30));
-- The source of Subscriptionchargesdebit's derived table e is named nowhere in the code: this table stands in for it.
CREATE TABLE account_hierarchy (firm_number varchar(10), transaction_date date, account_code varchar(20), dealer_code varchar(20),
  teamleader_code varchar(20), introducer_code varchar(20), crossdealer_code varchar(20));
CREATE TABLE par_procedure_description (firm_number varchar(10), procedure_code varchar(20), user_name varchar(30), p_text_content varchar(128));
-- Oracle's dictionary view, upper-case names as Oracle keeps them.
CREATE VIEW all_tab_columns AS SELECT upper(table_schema)::varchar AS owner, upper(table_name)::varchar AS table_name,
  upper(column_name)::varchar AS column_name FROM information_schema.columns;
CREATE TABLE sec_firm_module_series_map (firm_number varchar(10), fin_year varchar(10), series_code varchar(10), module_code varchar(10),
  add_to_voucher_code numeric, stub_length numeric);
CREATE TABLE consection (consectionhid numeric, consesectioncode varchar(20), consesectionname varchar(100), identification varchar(20));
CREATE TABLE fsalesregister (recpayhid numeric, servicetype varchar(10), subsecconsesections numeric, performinvoice numeric, finmonth numeric,
  subscfromdate date);
CREATE TABLE sbooks (branchhid numeric, defaultbook numeric, activebook numeric);
CREATE TABLE ffirmbranchdepart (branchhid numeric, departhid numeric, departcode varchar(20), activefirm numeric);
CREATE TABLE ffirmbranch (branchhid numeric, firmnumber varchar(10));
CREATE TABLE ffirm (firmnumber varchar(10), branchhid numeric);
CREATE TABLE acc_curr_exchange (firm_no varchar(10), exchange_code varchar(3), exchange_rate numeric(18,6), valid_from date, valid_to date);
-- vw_acc_docdetl is a view in the source system; a table here.
CREATE TABLE vw_acc_docdetl (firm_no varchar(10), batch_no varchar(20), uu_id varchar(40), xml_uuid varchar(40), campaigncode varchar(20),
  campaignid varchar(20), earning_type varchar(5), debitamt numeric(18,2), debitamtbse numeric(18,2), creditamt numeric(18,2),
  currency_rate numeric(18,6), preparation_remarks varchar(200), reference_details varchar(200), reference_type varchar(5),
  no_of_insertions numeric, chequeadonly numeric(1), caption varchar(100), accountflag varchar(1));
CREATE TABLE acc_docmast (firm_no varchar(10), batch_no varchar(20), batch_type varchar(10), batch_date date, exchange_code varchar(3),
  currency_rate numeric(18,6), contract_no varchar(20), autoreversalflag varchar(1), reversal_batch_ref varchar(20));
CREATE TABLE acc_docmast_fcy (batch_no varchar(20), util_physical_printing numeric(18,2));
CREATE TABLE interface_detl (uu_id varchar(40), caption varchar(100), attribute_change_flag varchar(1), reference_details varchar(200));
CREATE TABLE contract_master (voyage_no varchar(20), contract_exch_rate numeric(18,6));
CREATE TABLE ms_le_cam_spp (firm_no varchar(10), campaignid varchar(20), campaigncode varchar(20), description varchar(200), campiono numeric,
  remarks varchar(200));
CREATE TABLE tm_le_bas_camp (firm_no varchar(10), campaignid varchar(20), campaigncode varchar(20), description varchar(200), campiono numeric,
  remarks varchar(200), printmedia_buyers_code varchar(20));
CREATE TABLE acc_docmast_writeoff (batch_no varchar(20), contra_batch_no varchar(20));
CREATE TABLE acc_docmast_drcr (batch_no varchar(20), drcr_batch_no varchar(20));
CREATE TABLE ps_jv_mst (firm_name varchar(10), fyrec_srno numeric, series_code varchar(12));
CREATE TABLE financial_det (firm_name varchar(10), fyrec_srno numeric, fincyr_code varchar(10));
-- The product's own function: the first day of the month of a date.
CREATE FUNCTION firstofmonth(tdDate timestamp) RETURNS date LANGUAGE sql IMMUTABLE AS $$ SELECT date_trunc('month', tdDate) $$;
-- Oracle converts text to a number for arithmetic (TRIM(...)+1).
CREATE FUNCTION text_plus_integer(tcText text, tnValue integer) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$ SELECT tcText::numeric + tnValue $$;
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = integer, FUNCTION = text_plus_integer);
-- DECODE of mixed types: Oracle converts the search values to the expression's type and the results to the first result's type.
CREATE FUNCTION decode(tnExpr numeric, tnSearch integer, tnResult numeric, tnDefault numeric) RETURNS numeric LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN tnExpr = tnSearch THEN tnResult ELSE tnDefault END $$;
CREATE FUNCTION decode(tcExpr text, tcSearch1 text, tnResult1 numeric, tcSearch2 text, tnResult2 numeric, tcDefault text) RETURNS numeric
  LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN tcExpr = tcSearch1 OR (tcExpr IS NULL AND tcSearch1 IS NULL) THEN tnResult1
  WHEN tcExpr = tcSearch2 OR (tcExpr IS NULL AND tcSearch2 IS NULL) THEN tnResult2 ELSE tcDefault::numeric END $$;
CREATE FUNCTION decode(tcExpr text, tcSearch1 text, tcResult1 text, tcSearch2 text, tnResult2 integer, tcDefault text) RETURNS text
  LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN tcExpr = tcSearch1 OR (tcExpr IS NULL AND tcSearch1 IS NULL) THEN tcResult1
  WHEN tcExpr = tcSearch2 OR (tcExpr IS NULL AND tcSearch2 IS NULL) THEN tnResult2::text ELSE tcDefault END $$;
-- getJournalvoucher (cashjournal.getJournalvoucher.cs)
CREATE TABLE aih_rect_bill_hdr (billnumber varchar(30), firmnumber varchar(30), financialyear numeric(4), agencycode varchar(20),
  agencyname varchar(200), investorname varchar(200), branchcode varchar(10), department varchar(10), departmentcode varchar(10),
  dateofproceeds_dd date, "timestamp" date, lastupdated date, createmodified varchar(1), invalid varchar(1), remark1 varchar(200),
  remark2 varchar(200), depositrefnumber varchar(40), user_generated_bill varchar(1), blocked varchar(1), ecm_user varchar(1),
  deleteflag varchar(1), specialjv varchar(1));
CREATE TABLE aih_rect_bill_det (billnumber varchar(30), cr numeric(18,2), cr_dd date);
CREATE TABLE aix_all_retailer (firmnumber varchar(30), aadharcardnumber varchar(20));
CREATE TABLE adm_branchmaster (branchcode varchar(10), agencycode varchar(20), exchangecode varchar(10), familycode varchar(20),
  subfamilycode varchar(20), dealercode varchar(20), curdealercode varchar(20), departmentcode varchar(20));
CREATE TABLE adm_exchangemaster (exchangecode varchar(10), invalid varchar(1), zone varchar(10), region varchar(10));
CREATE TABLE adm_firmmaster (firmnumber varchar(30), parentfirmnumber varchar(30), firmnumberstatus numeric(1), franchname varchar(200),
  customername varchar(200), salesexecname varchar(200), tradeassoccrossdealer varchar(20), teamleadercode varchar(20), introducercode varchar(20));
CREATE TABLE aih_rect_bill_hdr_bank (billnumber varchar(30), firmnumber varchar(30), firmnumber_cg varchar(30), parentfirmnumber varchar(30),
  status varchar(2), financialyear numeric(4), agencycode varchar(20), agencyname varchar(200), investorname varchar(200), remarks varchar(400),
  branchcode varchar(10), departmentcode varchar(10), dateofproceeds_dd date, "timestamp" date, lastupdated date, createmodified varchar(1),
  invalid varchar(1), blocked varchar(1), ecm_user varchar(1));
CREATE TABLE aic_rect_bill_det (billnumber varchar(30), cashbankcode varchar(2), cr numeric(18,2));
CREATE TABLE aih_rect_bill_ledger (billnumber varchar(30), firmnumber varchar(30), firmnumber_cg varchar(30), departmentcode varchar(10), dc_flag varchar(1));
-- The bill's transaction amount: the credits of the bill (department, bill, credit date, spare argument).
CREATE FUNCTION gettsxnamount(tcDepartmentcode varchar, tcBillnumber varchar, tdCrdate date, tcExtra varchar) RETURNS numeric
  LANGUAGE sql STABLE AS $$ SELECT sum(cr) FROM aih_rect_bill_det WHERE billnumber = tcBillnumber $$;

-- getCashbankcheckermaker (cashjournal.getCashbankcheckermaker.cs)
CREATE TABLE agrmnttable (
  agrmntno varchar
);
CREATE TABLE receiptfl (
  accessories varchar, actdebitamttobank varchar, additionalservicecharges varchar, additionalservicecharges1 varchar,
  administrationfee varchar, allow_partial_payment varchar, approcd varchar, auqty varchar, authdiffstatus varchar, authrcdiff varchar,
  authrclimit varchar, authrcmaxlimit varchar, batchno varchar, bp_creation_method varchar, bpchno varchar, bpconverno varchar,
  bpsrno varchar, byamount varchar, byproduct varchar, cancelrcdt varchar, cancelreff varchar, caption varchar, cashbankfromebs varchar,
  cashdiscount varchar, catcode varchar, chassisno varchar, chassisnoendval varchar, checkingaccount varchar, ckeyrcpt1 varchar,
  ckeyrcpt2 varchar, ckeyrcpt3 varchar, ckeyrcpt4 varchar, ckeyrcpt5 varchar, cscancel varchar, cstid varchar, ctrname varchar,
  custage varchar, dcewrhno varchar, dcewrhsrno varchar, dcfileno varchar, dcqty varchar, ddfirmname varchar, ddfirmnumber varchar,
  dealercode varchar, delvindic varchar, docintailexcess varchar, documentno numeric, empcd varchar, engineno varchar,
  enginenoendval varchar, error_journal varchar, ewrcode varchar, ewrhreercpt varchar, exceessdocamt varchar, exceesseldate varchar,
  excessamtpaid varchar, excessfinanceamt varchar, excessrefundableamt varchar, exchgcode varchar, exempted_fuel_duty varchar,
  exempted_service_tax varchar, fiincreceiptoutstringck varchar, file_no varchar, finreasoncode varchar, finreasontype varchar,
  firmcd varchar, fmprchno varchar, fmservicetype varchar, foricici varchar, fueldutydif varchar, gwdt varchar, gwdtdt varchar,
  gwmt varchar, hypothecationfee varchar, hypothecationfeereceiptno varchar, hypothecationfeereceiptno1 varchar,
  hypothecationfeereceiptno2 varchar, informationsecurityrec varchar, infosecrec varchar, inscovernotenum1 varchar,
  inscovernotenum2 varchar, installdt numeric, installno varchar, instalsrno numeric, instaltype varchar, instlamt varchar,
  invoiceno varchar, invoicesrno varchar, legalfee varchar, libwhtsurtaxdstamt varchar, libwhtsurtaxdstper varchar,
  libwhtsurtaxfmamt varchar, libwhtsurtaxistamt varchar, linkinstallno varchar, linksrno varchar, liquidationcharges varchar,
  ltfmamt varchar, ltfmby varchar, ltfmlsdt varchar, ltform varchar, monumber varchar, mosrno varchar, new_cheque_generated varchar,
  newiciciagreement varchar, overduecharges varchar, ownername varchar, ownernameendval varchar, partial_payment_bq_bud_vals_to varchar,
  partial_payment_ho_to varchar, penalinterest varchar, penalinterestreference varchar, portname varchar, postingto varchar,
  premiumprocessingfee varchar, processingfee varchar, processingrebate varchar, promo_rcpt varchar, rcptscheme varchar,
  rct_frm_cashbank varchar, reasontypeid varchar, receiptbrcd varchar, rectid varchar, registrationfee varchar,
  registrationfeereceiptamtext varchar, registrationfeereceiptno varchar, registrationfeereceiptno1 varchar,
  registrationfeereceiptno2 varchar, registrationfeetranforcolumnname varchar, registrationfeetranforcolumnvalue varchar,
  repaymentamt varchar, repaymentschdrecpt varchar, reprintrefno varchar, resiamt varchar, rtodcfileno varchar, rtoordernumber varchar,
  rtopintimationno varchar, rtopintimationnoendval varchar, servicereceiptreference varchar, shareovsmessage varchar, srsstatus varchar,
  stampfee varchar, stampfeereceiptno varchar, stampfeereceiptno1 varchar, stampfeereceiptno2 varchar, subslpaytype varchar,
  surcharge_sale_tax varchar, surcharge_service_tax varchar, tax_applicable varchar, tax_rcpt_from varchar, taxdiffstatus varchar,
  taxdigcat varchar, taxper varchar, taxrcdiff varchar, taxrclimit varchar, taxrcmaxlimit varchar, taxthekeamtbf varchar,
  taxvalue varchar, thirdparytypeid varchar, ticketno varchar, tollamt varchar, user_name varchar, vchcode varchar, vchtype varchar,
  vehregnno varchar, vehregnnoendval varchar, vesselname varchar, vesselorginalreceiptno varchar, vrcrcptno varchar,
  vrcrcptno1 varchar, vrcrcptno2 varchar, vrcrcptno3 varchar, wrhshortagecost varchar
);
CREATE TABLE receiptpr (
  acctcode varchar, additionalfld1 varchar, additionalfld2 varchar, additionalfld3 varchar, additionalfld4 varchar, additionalfld5 varchar,
  adjadvamt numeric, adjnotes varchar, adjstslno varchar, adjustamt numeric, agrmntno varchar, allow_expenses_to_incurr varchar,
  allowtocash varchar, allwtocsfxchg varchar, appochno varchar, appotime date, approcd varchar, approdate date, approvalsrno1 date,
  bankcd varchar, batchbr varchar, bnkbrcd varchar, bounceamt numeric, cbacctname varchar, channo numeric, chqamt numeric, chqdate date,
  ckestat numeric(1), ckey1 varchar, ckey2 varchar, ckey3 varchar, ckey4 varchar, ckey5 varchar, cntrycode varchar,
  conversionratefxtolc numeric, currency varchar, custcode varchar, depbank varchar, docamt numeric, documentno numeric, entrycd varchar,
  entrytime date, exceptioniciciown varchar, finamt numeric, firmnumber varchar, first_cheque_remarks varchar, guaranteername varchar,
  infosecbr varchar, installmenttype varchar, issuebrcd varchar, itemcode varchar, itemsrno varchar, jobtranid varchar,
  ostanding numeric, ovsctrytype varchar, pdtgrpcode numeric, product_recovery_dealercd varchar, product_recovery_fmprchno varchar,
  product_recovery_fmprchsrno varchar, prvdocun varchar, rcptsbtype varchar, receiptbrcd varchar, receiptmode varchar, rectid varchar,
  refdate date, refsrno varchar, refxact varchar, scertifno varchar, segbbr varchar, setlamount numeric, setldate date, setluser varchar,
  settlestatus varchar, source_type varchar, sourcesrno varchar, sourcetype varchar, status varchar, thekeamount numeric,
  thekedate date, thekedoctype varchar, trsptbr varchar, variableamt numeric, variablenotes varchar,
  bankstdocdt date, depbankbr varchar, finyear numeric, flcstatus varchar
);
CREATE TABLE se_pgrp (
  firmcd varchar, pdtgrpcd numeric, pdtgrpnm varchar
);
CREATE TABLE se_security (
  x_user_id varchar, x_user_name varchar
);
CREATE TABLE se_user (
  branchcode varchar, cnslmcd varchar, cslmcd varchar, engcode varchar, fmid varchar, ltid varchar, ordslmcd varchar,
  relationshipcode varchar, slmcd varchar, tlcode varchar, usercode varchar, zncode varchar
);
CREATE TABLE se_wmsinfosec (
  brcd varchar, statusname varchar
);
CREATE TABLE sec_bankmast (
  bankcode varchar
);
CREATE TABLE sec_bnkbranchmast (
  bankcode varchar, bnkbrcode varchar
);
CREATE TABLE sec_branchmast (
  branchcode varchar, rgncode varchar
);
CREATE TABLE sec_partytable (
  addresslin1 varchar, addresslin2 varchar, dstcode varchar, pcode varchar, prccode varchar, ptname varchar, ptnum varchar
);
CREATE TABLE sec_regiontable (
  rgncode varchar
);
-- The statement joins receiptfl.derived: table derived of schema receiptfl.
CREATE SCHEMA receiptfl;
CREATE TABLE receiptfl.derived (rectid varchar, receiptbrcd varchar, documentno numeric, source_type varchar);

-- getJournalcheckermaker (cashjournal.getJournalcheckermaker.cs)
-- JVFLAG and PAYRECIND are integer so that orafce's DECODE takes them with integer literals.
CREATE TABLE advset (
  advsetsq numeric, transcode varchar, transtype numeric, transtypename varchar
);
CREATE TABLE branchmast (
  branchcode varchar, branchname varchar
);
CREATE TABLE finbranchisource (
  branchcode varchar, branchname varchar
);
CREATE TABLE finjv (
  advsetsq numeric, advtoname varchar, amount numeric, autojvno numeric, bankname varchar, beneficiaryname varchar, candatetime date,
  canuserid numeric, chainnic varchar, checklistserialno varchar, chequedate date, chequedesp numeric, chequefavour varchar,
  chequeno varchar, chequerealisedamt numeric, chequerealizedate date, chequestatus varchar, chqsequenceno varchar, edittimestamp date,
  effectfromdate date, enduserid numeric, financialyear numeric, fincls varchar, fininsequenceno numeric, finpaymentadvtransno numeric,
  finreceiptadvtransno numeric, generatedby varchar, isource varchar, issp numeric, jvflag integer, jvnumber numeric, jvnumber1 numeric,
  largetrans numeric, ledacccode varchar, ledbranchcode varchar, ledduedate date, ledexchgcode varchar, ledgerno varchar,
  ledjvdesc varchar, localamount numeric, mmsfincls varchar, mmslanguagecode varchar, mmsledgerno varchar, mmsproductcode varchar,
  mmssubledgerno varchar, mmstypecode varchar, mortorderdate date, mortorderno varchar, ourauth1by varchar, ourauth1datetime date,
  ourauth2by varchar, ourauth2datetime date, ourauth3by varchar, ourauth3datetime date, paymentcounteruser varchar, payrecind integer,
  processuser numeric, processusername varchar, productamount numeric, productcode varchar, receiptcounteruser varchar, remarks varchar,
  sisterany varchar, subledgerno varchar, tenderno varchar, theirauth1by varchar, theirauth2by varchar, theirauth3by varchar,
  transdate date, uploadon date
);
CREATE TABLE finjventryautodet (
  amount varchar, contrano varchar, drcrind varchar, fininsequenceno numeric
);
CREATE TABLE finledgerfile (
  codeinitials varchar, depositsys varchar, description varchar, description2 varchar, expenditureledger varchar, finclass varchar,
  finledgerfilesq numeric, ledacccode varchar, ledgerno varchar, productcode varchar, subledgerno varchar,
  subproductcode varchar
);
CREATE TABLE finparticular (
  fininsequenceno numeric, particular varchar, validfromdate date, validtodate date
);
CREATE TABLE finpaymentadvtrans (
  advicedate date, advicefrom numeric, advicestatus numeric, finpaymentadvtransno numeric
);
CREATE TABLE finreceiptadvtrans (
  advicedate date, advicetype varchar, finreceiptadvtransno numeric
);
CREATE TABLE fintrans (
  appstatus numeric, contrano numeric, dirrectflag numeric, drcrind varchar, fininsequenceno numeric, transamount numeric
);
CREATE TABLE impsfinjv (
  acknowledgeby varchar, adcanfileno numeric, advicecheque varchar, cancelflag numeric, cancellationdate date, confirmby varchar,
  fininsequenceno numeric, fundtransfertype varchar, fwdfileno numeric, paysubmodename varchar, processdate date, processmode varchar,
  receiptwithadvice varchar, recfileno numeric, transstatus varchar
);
CREATE TABLE loginmast (
  approvalstatus varchar, branchcode varchar, calcindicator varchar, calcindicatorsq numeric, currentdealer varchar, dealercode varchar,
  effectiveto date, exchgcode varchar, firmnumber numeric, influence varchar, iscode varchar, orgintroducercode varchar, status varchar,
  teamcode varchar, tologinid varchar
);
CREATE TABLE logmast (
  branchcode varchar, firmnumber numeric, userid numeric
);
CREATE TABLE mms_language (
  description varchar, languagecode varchar
);
CREATE TABLE productmast (
  codedesc varchar, productcode varchar
);
CREATE TABLE subusermast (
  subusercode numeric, subuserdesc varchar
);
-- DECODE of a numeric column against an integer literal (numeric results: above), and with four search/result pairs (orafce takes three).
CREATE FUNCTION decode(numeric, integer, text, text) RETURNS text LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $1 = $2 THEN $3 ELSE $4 END $$;
CREATE FUNCTION decode(anyelement, anyelement, text, anyelement, text, anyelement, text, anyelement, text, text) RETURNS text LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE $1 WHEN $2 THEN $3 WHEN $4 THEN $5 WHEN $6 THEN $7 WHEN $8 THEN $9 ELSE $10 END $$;
-- Its two statements (17 joins) over small tables without statistics make PostgreSQL JIT-compile them, 7 s a run.
DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET jit = off', current_database()); END $$;
