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

-- SaveChequebouncecharge (cashjournal.14.cs), Subscriptionchargesdebit (cashjournal.15.cs), Subscriptionchargesstatus
-- (Cashjournal.16.cs), Physicalprintingcharges (cashjournal.17.cs), Updateprintingcharges (cashjournal.18.cs)
CREATE SCHEMA anbahispanramasynproductdb;
CREATE TABLE anbahispanramasynproductdb.voucherseries (firmnumber varchar(10), finyear varchar(10), seriescode varchar(10), tag varchar(10),
  lastvoucherno numeric);
CREATE TABLE vrm_remittance_info (firm_number varchar(10), fin_year numeric(4), transaction_date date, account_code varchar(20),
  series_code varchar(10), fee_end_date date, amount numeric(18,2), remittance_type_code varchar(10), remittance_code varchar(20),
  fund_type varchar(30), subbranch_code varchar(10), product_code varchar(20));
CREATE TABLE plt_account_holder_info (firm_number varchar(10), account_code varchar(20), account_holder_name varchar(100),
  account_identification_no varchar(30));
-- The source of cashjournal.15's derived table e is named nowhere in the code: this table stands in for it.
CREATE TABLE x_hierarchy_placeholder (firm_number varchar(10), transaction_date date, account_code varchar(20), dealer_code varchar(20),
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
