-- The PostgreSQL schema of every table, view and function the jobs read or write, in its plainest working
-- form. Loaded by db/start into a database with orafce and search_path public, oracle, pg_catalog.
-- Oracle DATE columns are oracle.date; codes compared with string binds are text (varchar).
SET search_path = public, oracle, pg_catalog;

-- The login context's setup (Ldcommon.ldclasslibrary.getsetupparameters) and voucher series (Ldmasters).
CREATE TABLE setup_parameters (firm_number varchar(10), fin_year numeric(4), setup_group numeric(3), datefrom date, dateto date);
CREATE TABLE series_master (firm_number varchar(10), company_code varchar(10), series_type varchar(2), series_code varchar(10),
  serial_auto varchar(1), restart_period numeric(2), voucher_date date);

-- getcashbankdetails (cashjournal.4.cs)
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

-- SebiMtfOffsetdrcr (Cashjournal.10.cs), Unregisteredsubbroker (cashjournal.11.cs), Chequebouncecharge (cashjournal.13.cs)
-- 10: the margin-funding rows, the client master, the user's branch rights and the voucher counter its statements read.
CREATE TABLE mtf_funding (firm_number varchar(10), fin_year varchar(4), exch_code varchar(10), product_code numeric(5),
  trans_date date, master_acno varchar(20), script_code varchar(20), script_name varchar(60), isin_code varchar(12),
  drcr_flag varchar(1), quantity numeric(18,4), amount numeric(18,2), branch_code varchar(10), mtf_flag varchar(1), cancel_flag varchar(1));
CREATE TABLE client_master (firm_number varchar(10), master_acno varchar(20), client_name varchar(100), branch_code varchar(10),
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
  branch_code varchar(10), remarks varchar(100), fin_year varchar(4));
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
CREATE TABLE branch (branchcode varchar(10), branchho varchar(10));
CREATE TABLE usersettings (firmnumber varchar(10), userid varchar(20), branchho varchar(10), branchhomanagement numeric(1));
