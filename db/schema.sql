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

-- getCashbankrecpayzoom (cashjournal.6.cs): the header reads the voucher columns through tfirm's alias as written.
CREATE TABLE tfirm (lcfirmcode varchar(10), lcbrnchid varchar(10), lchomebranchid varchar(10), lccashbankno varchar(20), ldcashbankdate date,
  lntotamount numeric(18,2), streetadress varchar(200), companyname varchar(100), lnsrno varchar(10), lncode varchar(10),
  lcactivitycode varchar(10), lcactivityobjcode varchar(10));
CREATE TABLE tbranch (lcfirmcode varchar(10), lcbrnchid varchar(10), lclocation varchar(50), lcpnno varchar(20), lccstno varchar(20));
CREATE TABLE tcashbank (lcfirmcode varchar(10), lcbrnchid varchar(10), lccashbankno varchar(20), ldcashbankdate date, lctype varchar(3),
  lnfinancialyear numeric(4), lcaccountcode varchar(20), lndrcamount numeric(18,2), lccrccode varchar(10), lnsrno varchar(10));
CREATE TABLE tcashbankdetail (lcfirmcode varchar(10), lcbrnchid varchar(10), lccashbankno varchar(20), ldcashbankdate date,
  lccashbookrefno varchar(20), ldcashbookrefdate date, lnamount numeric(18,2), lnsrno varchar(10), lcaccountcode varchar(20),
  lcheadcode varchar(10), lcheadname varchar(50), lcsubheadcode varchar(10), lcsubheadname varchar(50));
CREATE TABLE taccount (lcfirmcode varchar(10), lcaccountcode varchar(20), lcaccdesc varchar(100), lcactivitycode varchar(10), lcactivityobjcode varchar(10));
CREATE TABLE tactivity (lcactivitycode varchar(10), lcactivityname varchar(100));
CREATE TABLE tactivityobject (lcactivityobjcode varchar(10), lcactivityobjectname varchar(100));
CREATE TABLE tcrccode (lccrccode varchar(10), lccrcname varchar(50));

-- Exchangerecpayconversion (cashjournal.9.cs): cmntable.status is numeric (nvl(a.status, 0) = 0).
CREATE TABLE cmndataentity (firmnumber varchar(10), corpaccid varchar(25), exc_op varchar(10), partaccid varchar(25), cashjouseqno numeric(10),
  status varchar(10), exch_seg varchar(10));
CREATE TABLE cmntable (exchangecode varchar(25), fromaccount varchar(25), shortamount numeric(18,2), smssent varchar(1), status numeric(1), normalid numeric(10));
CREATE TABLE geninfo (id varchar(25), status varchar(1));

-- getVoucherdetails (cashjournal.8.cs): accessind = 1 marks a row whose acode, particulars, billno and chequeno are encoded.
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
CREATE OR REPLACE FUNCTION to_char(text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT $1';

-- Paymentrequest (cashjournal.7.cs): the FN_ functions read the firm, client-id and collateral tables below; a client's ledger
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
