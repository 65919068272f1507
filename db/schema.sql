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

-- getChqBounce_Ralletix (cashjournal.19.cs)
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

-- getInvoicenumber (cashjournal.20.cs)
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

-- Clientgstcharges (cashjournal.22.cs)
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
