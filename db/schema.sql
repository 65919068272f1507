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

-- getCashbankcheckermaker (cashjournal.2.cs)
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
);-- The statement joins receiptfl.derived: table derived of schema receiptfl.
CREATE SCHEMA receiptfl;
CREATE TABLE receiptfl.derived (rectid varchar, receiptbrcd varchar, documentno numeric, source_type varchar);

-- getJournalcheckermaker (CashJournal.12.cs)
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
);-- DECODE of a numeric column against an integer literal, and with four search/result pairs (orafce takes three).
CREATE FUNCTION decode(numeric, integer, numeric, numeric) RETURNS numeric LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $1 = $2 THEN $3 ELSE $4 END $$;
CREATE FUNCTION decode(numeric, integer, text, text) RETURNS text LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $1 = $2 THEN $3 ELSE $4 END $$;
CREATE FUNCTION decode(anyelement, anyelement, text, anyelement, text, anyelement, text, anyelement, text, text) RETURNS text LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE $1 WHEN $2 THEN $3 WHEN $4 THEN $5 WHEN $6 THEN $7 WHEN $8 THEN $9 ELSE $10 END $$;
-- Its two statements (17 joins) over small tables without statistics make PostgreSQL JIT-compile them, 7 s a run.
DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET jit = off', current_database()); END $$;
