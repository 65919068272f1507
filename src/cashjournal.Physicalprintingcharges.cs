/*
 * Builds and runs one Oracle query that reports a firm's physical printing charges for one
 * exchange code and batch type between two dates, and returns the rows as a DataTable or null. All
 * state goes through the shared loLdcommon object: its open connection and firm number are read,
 * status or error text is written to gcErrormessage, its moDataadapter holds the adapter, and
 * failures are logged through WriteToErrorLog. A common table t1 first gathers candidate exchange
 * rates, and the main query then joins document lines to t1 in two halves combined by UNION ALL.
 * Whatever the outcome, the finally block disposes the connection and the adapter and sets both to
 * null, so each call needs a newly opened connection.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using Ldcommon;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
    public partial class cashjournal : BLL.BllDisposable
    {
        #region Monthly Physical printing charges
        /// <summary>
        /// Expects loLdcommon.gcConn to be open already. tdStartdate and tdEnddate bound the batch
        /// dates inclusively, tcExchangecode must equal the trimmed t1 exchange code, and
        /// tcBooktypecode is bound as :batch_type. Every failure and every empty result returns
        /// null, with the reason in gcErrormessage.
        /// </summary>
        public DataTable Physicalprintingcharges(Ldcommon.ldclasslibrary loLdcommon, DateTime tdStartdate, DateTime tdEnddate, string tcCgstchargecode, string tcSgstchargecode, string tcIgstchargecode, string tcUgstchargecode, string tcExchangecode, string tcBooktypecode)
        {
            // On success the table is handed to the caller; the empty-result path disposes it
            // before returning null.
            DataTable loDatatable = new DataTable();
            // Declared outside the try so the catch block can pass the SQL built so far to the
            // error log; it is still empty if the failure comes before the query text is built.
            string lodStrsql = string.Empty;
            try
            {
                // A closed connection returns null without closing anything, but the finally block
                // still disposes gcConn and sets it to null.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Database Connection error";
                    return null;
                }

                // Stops when a 32-bit process runs on a 64-bit operating system, closing the
                // connection before returning null.
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "Process in x86 Platform. Please contact Fabrikam support desk";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    return null;
                }

                // t1 gathers (flag, exchange_code, exchange_rate) rows from four branches joined
                // by UNION, which drops exact duplicates but keeps rows that differ in flag or
                // rate. In Oracle '' is NULL, so the first and third branches give a null flag and
                // the other two give 'Settings'. This first branch takes the firm's rates whose
                // validity covers the whole period, from on or before :start_date to on or after
                // :end_date.
                lodStrsql = "with t1 as (select \'\' as flag, ";
                lodStrsql += "exchange_code, ";
                lodStrsql += "ROUND(exchange_rate,5) as exchange_rate from acc_curr_exchange  ";
                lodStrsql += "where exchange_code = :exchange_code ";
                lodStrsql += "and (valid_from <= :start_date and ";
                lodStrsql += "valid_to >= :end_date )";
                lodStrsql += " and firm_no = :firm_no ";
                lodStrsql += "UNION ";
                // This picks the firm's newest record, by valid_from, that starts on or before
                // :start_date: the row number is ranked within each firm.
                lodStrsql += "select 'Settings' as flag, exchange_code, ";
                lodStrsql += "ROUND(exchange_rate,5) as exchange_rate from (select exchange_code,exchange_rate,firm_no,row_number() ";
                lodStrsql += "over (partition by firm_no, exchange_code order by valid_from desc) as " + " exch_curr_rec_id from acc_curr_exchange ";
                lodStrsql += "WHERE valid_from <= :start_date) t ";
                lodStrsql += " where t.exch_curr_rec_id = '1' and exchange_code = :exchange_code ";
                lodStrsql += " and firm_no = :firm_no ";
                lodStrsql += "UNION ";
                lodStrsql += "select '' as flag, exchange_code, ";
                lodStrsql += "round(exchange_rate,5) as exchange_rate from     ";
                // The third branch cross joins d2, which holds the largest valid_to before
                // :end_date for the code, with d5, the record that ends on that date. An aggregate
                // without GROUP BY returns one row even on empty input, and only then do the
                // decode defaults apply ('EUR', rate 0, valid_to :end_date); d2, grouped by
                // exchange_code, is then empty, so the cross join yields nothing.
                lodStrsql += "(select distinct d5.exchange_code,exchange_rate,valid_to,row_number() over (partition by d5.exchange_code order by valid_to desc) as exch_curr_rec_id from ( ";
                lodStrsql += "SELECT  exchange_code,tr_date_amt,ROW_NUMBER() OVER (PARTITION BY exchange_code ORDER BY tr_date_amt DESC) as ";
                lodStrsql += "rown FROM  ( SELECT  exchange_code, MAX(valid_to) as tr_date_amt FROM acc_curr_exchange ";
                lodStrsql += "WHERE  valid_to < :end_date AND exchange_code = :exchange_code group by  exchange_code  order by 1) ) d2 cross join ( ";
                lodStrsql += "SELECT decode(max(d3.exchange_code),NULL,'EUR',max(d3.exchange_code)) as exchange_code, decode(MAX(exchange_rate),NULL,0,MAX(exchange_rate)) as exchange_rate,decode(MAX(valid_to),NULL,:end_date,max(valid_to)) as valid_to, ";
                // new_date is ADD_MONTHS(:end_date,1)-1 when no record ends before :end_date;
                // otherwise it is two months after that valid_to, less a day, so 31-Jan gives
                // 30-Mar. Only rows whose valid_to equals new_date are kept.
                lodStrsql += "CASE WHEN MAX(valid_to) is null THEN (ADD_MONTHS(:end_date, 1) - 1) ELSE (add_months(MAX(valid_to),2) - 1) END as new_date ";
                lodStrsql += "FROM ( SELECT  exchange_code,MAX(valid_to) as tr_date_amt FROM   acc_curr_exchange ";
                lodStrsql += "WHERE  valid_to < :end_date AND exchange_code = :exchange_code ";
                lodStrsql += "GROUP BY exchange_code ) d3  LEFT OUTER JOIN  acc_curr_exchange d4  ON (d3.exchange_code = d4.exchange_code and ";
                lodStrsql += "d3.tr_date_amt = d4.valid_to) )d5  WHERE VALID_TO  = NEW_DATE ) table1 ";
                lodStrsql += " UNION ";
                lodStrsql += "select  'Settings' AS flag, table2.exchange_code, ";
                // The fourth branch copies one rate into rate_1, rate_2 and rate_3, so GREATEST
                // reduces to the larger of the rate and its reciprocal: 0.8 gives 1/0.8 = 1.25,
                // and 1.25 also gives 1.25. A stored rate of 0 raises a divide-by-zero error.
                lodStrsql += "round(GREATEST(table2.rate_1,table2.rate_2,table2.rate_3,1/table2.rate_1,1/table2.rate_2,1/table2.rate_3), 5) as exchange_rate  from   ";
                lodStrsql += "( select  exchange_Code,exchange_rate as rate_1,exchange_rate as rate_2,exchange_rate as rate_3  from ( ";
                lodStrsql += "select exchange_code,exchange_rate,valid_to,row_number() over(partition by exchange_code order by valid_from desc) as rn ";
                // Candidate records pass a window that is tested against the day before each bound
                // (:start_date-1, :end_date-1). They are ranked newest valid_from first for each
                // exchange code, and grouping by all four columns removes duplicate rate records.
                lodStrsql += "from ( select  exchange_code,exchange_rate,valid_from,valid_to from acc_curr_exchange t  where  (valid_from <= (:end_date-1) ";
                lodStrsql += "and (valid_from <= (:start_date-1) and valid_to >= (:end_date-1)) or ";
                lodStrsql += "(valid_to is null   and valid_from <=(:start_date-1)) and valid_to is null  or (valid_from <= (:start_date-1)  ";
                lodStrsql += "and (valid_to <= (:end_date-1))) or ((valid_from>(:start_date-1))) ";
                lodStrsql += "and valid_to<=(:end_date-1)) and exchange_code = :exchange_code and firm_no = :firm_no ";
                // The rn limit is the largest rank up to 3 from the same ranking computed without
                // the firm filter. At most three of the firm's newest rows are therefore kept, and
                // none when that ranking is empty, because coalesce then gives 0.
                lodStrsql += "group by exchange_code,exchange_rate,valid_from,valid_to order by exchange_code)t) t1  where  rn <= (select coalesce(max(rn),0) from( ";
                lodStrsql += "select exchange_code,exchange_rate,valid_to,row_number() over(partition by exchange_code order by valid_from desc) as rn ";
                lodStrsql += "from ( select  exchange_code,exchange_rate,valid_from,valid_to from acc_curr_exchange t  where  (valid_from <= (:end_date-1) ";
                lodStrsql += "and (valid_from <= (:start_date-1) and valid_to >= (:end_date-1)) or ";
                lodStrsql += "(valid_to is null   and valid_from <= (:start_date-1)) and valid_to is null  or (valid_from <=(:start_date-1)  ";
                lodStrsql += "and (valid_to <= (:end_date-1))) or ((valid_from>(:start_date-1))) ";
                lodStrsql += "and valid_to<=(:end_date-1))  group by exchange_code,exchange_rate,valid_from,valid_to order by  exchange_code) t  " + " where exchange_code = :exchange_code) where rn <= 3)) table2 ";
                // currval holds one row per exchange code with the latest valid_to in the window.
                // The join uses exchange_code only, so such a row must exist, but it does not
                // narrow table2 by date.
                lodStrsql += "inner join (select exchange_Code,max(currvalid_to) as  currvalid_to from ( select  exchange_code, exchange_rate,valid_to as currvalid_to from acc_curr_exchange t where  ";
                lodStrsql += "(valid_from <= (:end_date-1) and (valid_from <= (:start_date-1) ";
                lodStrsql += "and valid_to >= (:end_date-1)) or (valid_to is null   and valid_from <=  (:start_date-1)) and valid_to is null  or (valid_from <= ";
                lodStrsql += "(:start_date-1) and (valid_to <= (:end_date-1))) or ((valid_from>  ";
                lodStrsql += "(:start_date-1))) and valid_to<=(:end_date-1)) and exchange_code = :exchange_code ";
                lodStrsql += "group by exchange_code, exchange_rate,valid_to)t1 group by exchange_Code order by 1) currval on table2.exchange_code = currval.exchange_code) ";

                // Both halves of the UNION ALL share the same joins and filters, so each
                // qualifying group appears once per half. In this half debitamt is chosen by
                // decode and units are counted; in the second half debitamt is always the
                // converted sum.
                lodStrsql += " SELECT t1.flag as flag, campaigns.prntmediacode, vw_acc_docdetl.campaigncode campaigncode,acc_docmast.currency_rate, ";
                // The converted sum is used when sum(debitamtbse) is 0 or null. A nonzero
                // sum takes util_physical_printing, which is null when no ACC_DOCMAST_FCY row
                // exists. Example: a base sum of 0 with DEBITAMT 500 at currency_rate 1.25 gives
                // 400. A currency_rate of 0 raises a divide-by-zero error.
                lodStrsql += "decode (COALESCE(sum(debitamtbse),0), 0,SUM(vw_acc_docdetl.DEBITAMT/vw_acc_docdetl.currency_rate),ACC_DOCMAST_FCY.util_physical_printing)  debitamt, ";
                lodStrsql += "campaigns.campiono,campaigns.remarks,campaigns.campaigncode as cmpncode, vw_acc_docdetl.preparation_remarks, vw_acc_docdetl.earning_type as earning_type, ";
                // AR_SUM first looks for an interface_detl row for the line's xml_uuid with
                // caption 'Physical Printing' and a change flag other than 'X'. A blank or
                // 'TURNOFF' reference uses campiono. Other text has 'Earning Type:', 'PN-', '1
                // Issue' and '1Issue' stripped and is then increased by 1, so 'PN-4' gives 5.
                // GREATEST takes its type from the leading 1, so the text is converted to a
                // number, non-numeric text raises an error, and the result is at least 1.
                lodStrsql += "coalesce((SELECT GREATEST(1,decode(TRIM(reference_details),null,campiono,'TURNOFF',campiono, TRIM(REPLACE(REPLACE(REPLACE(REPLACE(reference_details,'Earning Type:',''),'PN-',''),";
                lodStrsql += "'1 Issue',''),'1Issue',''))+1)) as tota_units FROM interface_detl l_interface_detl WHERE l_interface_detl.caption = 'Physical Printing' ";
                // Without an interface_detl match, AR_SUM falls back to a sum over every 'AR' line
                // with the same uu_id, each at least 1 and with no 1 added. A blank or 'TURNOFF'
                // reference counts no_of_insertions, and text that strips to nothing counts as
                // '1': 'PN-4' plus '1 Issue' sums to 5.
                lodStrsql += "and l_interface_detl.attribute_change_flag <> 'X' and l_interface_detl.uu_id = vw_acc_docdetl.xml_uuid),(SELECT SUM(GREATEST(1,decode(TRIM(vw_acc_docdetl2.reference_details),null,vw_acc_docdetl2.no_of_insertions,'TURNOFF',vw_acc_docdetl2.no_of_insertions,";
                lodStrsql += "coalesce(trim(replace(replace(replace(replace(vw_acc_docdetl2.reference_details,'Earning Type:',''),'PN-',''),'1 Issue',''),'1Issue','')),'1')))) as tota_units  ";
                lodStrsql += "FROM vw_acc_docdetl vw_acc_docdetl2 WHERE vw_acc_docdetl2.uu_id = vw_acc_docdetl.uu_id and vw_acc_docdetl2.earning_type = 'AR' and vw_acc_docdetl2.firm_no = :firm_no))  ";
                // calc_amt, actualval, calc_curr, calc_yestamt and currate are null placeholder
                // columns. duration_exch_rate is the largest contract_exch_rate reached from the
                // 'AR' lines sharing this uu_id, through contract_no matched to voyage_no, or 1
                // when there is none.
                lodStrsql += "as AR_SUM,'' as calc_amt,'' as actualval,'' as calc_curr, '' as calc_yestamt, '' as currate,(select coalesce(max(contract_master.contract_exch_rate),1) from vw_acc_docdetl vw_acc_docdetl2 ";
                lodStrsql += "inner join acc_docmast on vw_acc_docdetl2.batch_no = acc_docmast.batch_no left outer join contract_master on acc_docmast.contract_no = contract_master.voyage_no where ";
                lodStrsql += "vw_acc_docdetl2.uu_id = vw_acc_docdetl.uu_id and vw_acc_docdetl2.earning_type = 'AR' and vw_acc_docdetl2.firm_no = :firm_no fetch first row only) as duration_exch_rate, ";
                // duration stays text: the largest 'AR' reference_details for this uu_id after
                // removing 'Duration (Month):' and 'Issue', or '1' when no such line exists.
                lodStrsql += "(select coalesce(max(REPLACE(REPLACE(REPLACE(reference_details, 'Duration (Month):', ''),'',''),'Issue','')),'1') from vw_acc_docdetl vw_acc_docdetl2 where vw_acc_docdetl2.uu_id = vw_acc_docdetl.uu_id ";
                lodStrsql += "and vw_acc_docdetl2.earning_type = 'AR' and vw_acc_docdetl2.firm_no = :firm_no fetch first row only) as duration ";
                // campaigns merges the firm's 'XXXX' rows from ms_le_cam_spp, which have a null
                // print media code, with its other campaign codes from tm_le_bas_camp.
                lodStrsql += "FROM vw_acc_docdetl inner join (  select * from (select TRIM(description) as description,campaigncode,campiono,remarks, '' as prntmediacode,campaignid from ms_le_cam_spp where campaigncode = 'XXXX' and firm_no = :firm_no ";
                lodStrsql += "union select TRIM(description) as description, campaigncode,campiono,remarks,printmedia_buyers_code as prntmediacode,campaignid from tm_le_bas_camp where campaigncode <> 'XXXX' and firm_no = :firm_no) x) campaigns ";
                // A detail line with a null campaignid makes the right side equal to the
                // campaign's own campaignid or '1'. Such a line therefore matches every campaign
                // row and is repeated once per campaign.
                lodStrsql += "on COALESCE(campaigns.campaignid, '1') =  COALESCE(vw_acc_docdetl.campaignid,campaigns.campaignid, '1') ";
                // ACC_DOCMAST_FCY is an outer join, so a batch with no row there stays in the
                // result with a null util_physical_printing.
                lodStrsql += "inner join acc_docmast on vw_acc_docdetl.batch_no = acc_docmast.batch_no LEFT OUTER JOIN ACC_DOCMAST_FCY ON ACC_DOCMAST.BATCH_NO=ACC_DOCMAST_FCY.BATCH_NO ";
                lodStrsql += "left join acc_curr_exchange on acc_docmast.exchange_code = acc_curr_exchange.exchange_code and firstofmonth(add_months(acc_docmast.batch_date,-1)) = acc_curr_exchange.valid_from and acc_curr_exchange.firm_no = :firm_no ";
                // The join decodes a lookup of the batch's own exchange code whose valid_from is
                // firstofmonth(add_months(batch_date,-1)). When nothing is found, coalesce gives
                // '0' and the batch's exchange_code must equal t1's. A found code equal to the
                // largest code with valid_from firstofmonth(batch_date) yields 0 for the
                // comparison. Any other found code yields t1.exchange_code itself, which matches
                // each non-null t1 row.
                lodStrsql += "inner join t1 on decode (COALESCE((SELECT exchange_code from acc_curr_exchange where acc_curr_exchange.firm_no = :firm_no ";
                lodStrsql += "and exchange_code = acc_docmast.exchange_code and firstofmonth(add_months(acc_docmast.batch_date,-1)) = acc_curr_exchange.valid_from), '0'), '0', acc_docmast.exchange_code , ";
                lodStrsql += "(SELECT max(exchange_code) from acc_curr_exchange where firm_no = :firm_no and valid_from = firstofmonth(acc_docmast.batch_date)), 0, t1.exchange_code) = t1.exchange_code  ";
                // Only t1 rows whose trimmed code equals :exchange_code take part. Because t1.flag
                // and t1.exchange_rate are grouping columns, each such row forms its own groups,
                // so the same lines can appear once with a null flag and again under 'Settings'.
                lodStrsql += "WHERE acc_docmast.firm_no = :firm_no AND trim(t1.exchange_code) = :exchange_code ";
                lodStrsql += "AND acc_docmast.batch_type = :batch_type AND vw_acc_docdetl.earning_type = 'UB' ";
                // Both bounds are inclusive and are compared with their time of day, since an
                // Oracle DATE keeps hours to seconds.
                lodStrsql += "and acc_docmast.batch_date BETWEEN :start_date AND :end_date ";
                // Lines must carry a nonzero debit, a null or zero credit, chequeadonly '0' and
                // the trimmed caption 'Physical Printing'.
                lodStrsql += "AND (vw_acc_docdetl.debitamt ) <> '0' AND (vw_acc_docdetl.creditamt is null OR vw_acc_docdetl.creditamt = '0') ";
                lodStrsql += "AND (vw_acc_docdetl.chequeadonly) = '0' AND trim(vw_acc_docdetl.caption) = 'Physical Printing' ";
                // A batch qualifies in any of three cases: its autoreversalflag is 'X' or 'C' and
                // the line's accountflag is not 'C'; the flag is blank; or the flag is some other
                // value and the batch has a write-off or debit/credit record. Because '' is NULL
                // in Oracle, the ='' tests match nothing and the is-null tests cover blanks.
                lodStrsql += "AND (((acc_docmast.autoreversalflag ='X' or acc_docmast.autoreversalflag ='C') and vw_acc_docdetl.accountflag <> 'C' ) ";
                lodStrsql += "or trim(acc_docmast.autoreversalflag) is null or trim(acc_docmast.autoreversalflag) ='' or ";
                lodStrsql += "(NOT (ACC_DOCMAST.AUTOREVERSALFLAG is null or ACC_DOCMAST.AUTOREVERSALFLAG ='') ";
                lodStrsql += "AND NOT ACC_DOCMAST.AUTOREVERSALFLAG ='X' and " + " (exists (SELECT 'W' FROM ACC_DOCMAST_WRITEOFF WO WHERE WO.BATCH_NO = ACC_DOCMAST.BATCH_NO) ";
                lodStrsql += " or exists (SELECT 'W' FROM ACC_DOCMAST_DRCR WO WHERE DRCR_BATCH_NO = ACC_DOCMAST.BATCH_NO)))) AND NOT ";
                // Left out are batches that are the contra batch of a write-off, or the note batch
                // of a debit/credit record, whose source batch has autoreversalflag 'X'. Also left
                // out are 'X' batches with a non-blank reversal_batch_ref.
                lodStrsql += " (exists (SELECT 1 FROM acc_docmast_writeoff w INNER JOIN acc_docmast rb ON w.batch_no = rb.batch_no and rb.autoreversalflag = 'X' AND w.contra_batch_no = ";
                lodStrsql += "acc_docmast.batch_no) or exists (SELECT 1 FROM ACC_DOCMAST_DRCR DC INNER JOIN acc_docmast rb ON DC.BATCH_NO = rb.batch_no and rb.autoreversalflag = 'X' ";
                lodStrsql += "AND DC.DRCR_BATCH_NO = ACC_DOCMAST.BATCH_NO) or exists (select 1 from acc_docmast rb where rb.batch_no=acc_docmast.batch_no and rb.autoreversalflag = 'X' ";
                lodStrsql += "and rb.reversal_batch_ref is not null and rb.reversal_batch_ref <> ' ')) AND NOT ";
                // Lines of campaign 'XXXX' whose reference_type is CC or AC are also dropped.
                lodStrsql += "(vw_acc_docdetl.campaigncode = 'XXXX' and vw_acc_docdetl.reference_type in('CC','AC')) ";
                // Each group is one uu_id and xml_uuid combined with its campaign fields, t1 flag
                // and rate, batch currency_rate and util_physical_printing.
                lodStrsql += "GROUP BY t1.flag,earning_type,vw_acc_docdetl.campaigncode,campaigns.campiono,campaigns.remarks,campaigns.campaigncode,campaigns.prntmediacode,vw_acc_docdetl.preparation_remarks, ";
                lodStrsql += "vw_acc_docdetl.earning_type,acc_docmast.currency_rate,t1.exchange_rate,ACC_DOCMAST_FCY.util_physical_printing,vw_acc_docdetl.xml_uuid,vw_acc_docdetl.uu_id ";

                // This half groups without xml_uuid, so one of its groups can gather lines that
                // the first half splits by xml_uuid. Its AR_SUM is only the sum over the 'AR'
                // lines, with no interface_detl lookup.
                lodStrsql += "UNION ALL ";
                lodStrsql += "SELECT t1.flag as flag, campaigns.prntmediacode, vw_acc_docdetl.campaigncode campaigncode, acc_docmast.currency_rate, SUM(vw_acc_docdetl.DEBITAMT/vw_acc_docdetl.currency_rate) ";
                lodStrsql += "debitamt,campaigns.campiono,campaigns.remarks,campaigns.campaigncode as cmpncode, vw_acc_docdetl.preparation_remarks, vw_acc_docdetl.earning_type as earning_type, ";
                lodStrsql += "(SELECT SUM(GREATEST(1,decode(TRIM(vw_acc_docdetl2.reference_details),null,vw_acc_docdetl2.no_of_insertions,'TURNOFF',vw_acc_docdetl2.no_of_insertions, ";
                lodStrsql += "coalesce(trim(replace(replace(replace(replace(vw_acc_docdetl2.reference_details,'Earning Type:',''),'PN-',''),'1 Issue',''),'1Issue','')),'1')))) as tota_units ";
                lodStrsql += "FROM vw_acc_docdetl vw_acc_docdetl2 WHERE vw_acc_docdetl2.uu_id = vw_acc_docdetl.uu_id and vw_acc_docdetl2.earning_type = 'AR' and vw_acc_docdetl2.firm_no = :firm_no) as AR_SUM, ";
                lodStrsql += "'' as calc_amt,'' as actualval,'' as calc_curr,'' as calc_yestamt,'' as currate,(select coalesce(max(contract_master.contract_exch_rate),1) from vw_acc_docdetl vw_acc_docdetl2 ";
                lodStrsql += "inner join acc_docmast on vw_acc_docdetl2.batch_no = acc_docmast.batch_no left outer join contract_master on acc_docmast.contract_no = contract_master.voyage_no where ";
                lodStrsql += "vw_acc_docdetl2.uu_id = vw_acc_docdetl.uu_id and vw_acc_docdetl2.earning_type = 'AR' and vw_acc_docdetl2.firm_no = :firm_no fetch first row only) as duration_exch_rate, ";
                lodStrsql += "(select coalesce(max(REPLACE(REPLACE(REPLACE(reference_details, 'Duration (Month):', ''),'',''),'Issue','')),'1') from vw_acc_docdetl vw_acc_docdetl2 where vw_acc_docdetl2.uu_id = vw_acc_docdetl.uu_id ";
                lodStrsql += "and vw_acc_docdetl2.earning_type = 'AR' and vw_acc_docdetl2.firm_no = :firm_no fetch first row only) as duration ";
                lodStrsql += "FROM vw_acc_docdetl inner join (select * from (select description, campaigncode, campiono, remarks, '' as prntmediacode,campaignid from ms_le_cam_spp WHERE CAMPAIGNCODE = 'XXXX' and firm_no = :firm_no ";
                lodStrsql += "union select description, campaigncode,campiono,remarks,printmedia_buyers_code as prntmediacode,campaignid from tm_le_bas_camp WHERE CAMPAIGNCODE <> 'XXXX' and firm_no = :firm_no)b) ";
                lodStrsql += "campaigns on COALESCE(campaigns.campaignid, '1') =  COALESCE(vw_acc_docdetl.campaignid, campaigns.campaignid, '1') inner join acc_docmast on vw_acc_docdetl.batch_no = ";
                lodStrsql += "acc_docmast.batch_no LEFT OUTER JOIN ACC_DOCMAST_FCY ON ACC_DOCMAST.BATCH_NO=ACC_DOCMAST_FCY.BATCH_NO left join acc_curr_exchange on acc_docmast.exchange_code =  ";
                lodStrsql += "acc_curr_exchange.exchange_code and firstofmonth(add_months(acc_docmast.batch_date,-1)) = acc_curr_exchange.valid_from and acc_curr_exchange.firm_no = :firm_no inner join t1 on DECODE (COALESCE((SELECT exchange_code ";
                lodStrsql += "from acc_curr_exchange where acc_curr_exchange.firm_no = :firm_no and exchange_code = acc_docmast.exchange_code and firstofmonth(add_months(acc_docmast.batch_date,-1)) = ";
                lodStrsql += "acc_curr_exchange.valid_from), '0'), '0', acc_docmast.exchange_code,(SELECT max(exchange_code) from acc_curr_exchange where firm_no = :firm_no and valid_from = firstofmonth(acc_docmast.batch_date)), 0, t1.exchange_code) = ";
                lodStrsql += "t1.exchange_code WHERE acc_docmast.firm_no = :firm_no AND trim(t1.exchange_code) = :exchange_code and acc_docmast.batch_type = :batch_type and vw_acc_docdetl.earning_type = ('UB') ";
                lodStrsql += "and acc_docmast.batch_date BETWEEN :start_date AND :end_date AND (vw_acc_docdetl.debitamt) <> '0' ";
                lodStrsql += "AND (vw_acc_docdetl.creditamt IS NULL OR vw_acc_docdetl.creditamt = '0') AND (vw_acc_docdetl.chequeadonly) = '0' AND trim(vw_acc_docdetl.caption) = 'Physical Printing' ";
                lodStrsql += "AND (((acc_docmast.autoreversalflag ='X' or acc_docmast.autoreversalflag ='C') and vw_acc_docdetl.accountflag <> 'C' ) or trim(acc_docmast.autoreversalflag) is null or ";
                lodStrsql += "trim(acc_docmast.autoreversalflag) ='' or ";
                lodStrsql += "(NOT (ACC_DOCMAST.AUTOREVERSALFLAG is null or ACC_DOCMAST.AUTOREVERSALFLAG ='') AND NOT ACC_DOCMAST.AUTOREVERSALFLAG ='X' and " + " (exists ";
                lodStrsql += "(SELECT 'W' FROM ACC_DOCMAST_WRITEOFF WO WHERE WO.BATCH_NO = ACC_DOCMAST.BATCH_NO) ";
                lodStrsql += " or exists (SELECT 'W' FROM ACC_DOCMAST_DRCR WO WHERE DRCR_BATCH_NO = ACC_DOCMAST.BATCH_NO)))) AND NOT  ";
                lodStrsql += " (exists (SELECT 1 FROM acc_docmast_writeoff w INNER JOIN acc_docmast rb ON w.batch_no = rb.batch_no and rb.autoreversalflag = 'X' AND w.contra_batch_no = acc_docmast.batch_no) ";
                lodStrsql += " or exists (SELECT 1 FROM ACC_DOCMAST_DRCR DC INNER JOIN acc_docmast rb ON DC.BATCH_NO = rb.batch_no and rb.autoreversalflag = 'X' AND DC.DRCR_BATCH_NO = ACC_DOCMAST.BATCH_NO) ";
                lodStrsql += " or exists (select 1 from acc_docmast rb where rb.batch_no=acc_docmast.batch_no and rb.autoreversalflag = 'X' and rb.reversal_batch_ref is not null and rb.reversal_batch_ref <> ' ')) AND NOT ";
                lodStrsql += "(vw_acc_docdetl.campaigncode = 'XXXX' and vw_acc_docdetl.reference_type in('CC','AC')) ";
                lodStrsql += "GROUP BY t1.flag,earning_type,vw_acc_docdetl.campaigncode,campaigns.campiono,campaigns.remarks,campaigns.campaigncode,campaigns.prntmediacode,vw_acc_docdetl.preparation_remarks,vw_acc_docdetl.earning_type,acc_docmast.currency_rate, ";
                lodStrsql += "t1.exchange_rate,ACC_DOCMAST_FCY.UTIL_PHYSICAL_PRINTING,vw_acc_docdetl.uu_id";

                OracleCommand loCommand = new OracleCommand(lodStrsql, loLdcommon.gcConn);
                // BindByName is needed because :firm_no, :exchange_code and both dates occur many
                // times and in an order unlike the Add calls; by default ODP.NET binds parameters
                // by position.
                loCommand.BindByName = true;
                loCommand.Parameters.Add("firm_no", loLdcommon.gcFirmnumber);
                loCommand.Parameters.Add("exchange_code", tcExchangecode);
                loCommand.Parameters.Add("batch_type", tcBooktypecode);
                // The two dates are typed explicitly as DATE, while the other three parameters
                // take their Oracle types from their .NET values.
                loCommand.Parameters.Add("start_date", OracleDbType.Date).Value = tdStartdate;
                loCommand.Parameters.Add("end_date", OracleDbType.Date).Value = tdEnddate;

                // The adapter lives in loLdcommon.moDataadapter, shared state that the finally
                // block disposes and clears.
                loLdcommon.moDataadapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(loCommand);
                // Fill leaves an already open connection open, so each path below closes it
                // itself.
                loLdcommon.moDataadapter.Fill(loDatatable);
                // An empty result is handled like a failure. The table is disposed and null
                // returned, and only gcErrormessage tells the two apart.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = "No Records Exists";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }

                    loDatatable?.Dispose();
                    loDatatable = null;
                    return null;
                }

                // On success gcErrormessage carries the row count: 12 rows give "No of Rows
                // Displayed12".
                loLdcommon.gcErrormessage = "No of Rows Displayed" + loDatatable.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                lodStrsql = null;
                return loDatatable;
            }
            catch (Exception ex)
            {
                // lnlinenumber stays 0 unless the stack trace holds "line" after its first
                // character and the first "line N" match parses as an integer. .NET prints line
                // numbers only when debug symbols are available.
                int lnlinenumber = 0;
                if (Regex.IsMatch(ex.StackTrace, "line"))
                {
                    if (Regex.Match(ex.StackTrace, "line").Index > 0)
                    {
                        int.TryParse(Regex.Match(ex.StackTrace, "line ([0-9]+)").Groups[1].Value, out lnlinenumber);
                    }
                }

                // The method name comes from reflection. WriteToErrorLog also receives the stack
                // trace, firm number, user id and the SQL built so far.
                loLdcommon.gcErrormessage = "Error : " + ex.Message + Environment.NewLine + "Source : " + MethodBase.GetCurrentMethod().Name + " Line no. : " + lnlinenumber.ToString();
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lodStrsql);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // Runs after every return above, including the two early checks and the catch
                // path. The adapter is released before the connection it used, and both fields are
                // left null for the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        #endregion
    }
}
