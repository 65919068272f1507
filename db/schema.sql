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

-- getJournalvoucher (cashjournal.5.cs)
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
