/*
 * Checks an export request against the login context, then queries clrhus transactions joined with
 * account, book and tran tables and sums them into one row per book grouping. For each row with a
 * non-zero amount it writes journal lines to a dated text file. Control runs in a fixed order: the
 * connection and process checks, the setup period from getsetupparameters, the argument checks and
 * the output folder. Then come the branch and rights conditions, the main query, and for each
 * written row two reads of clrlne that give the cheque key. Status goes back through
 * loLdcommon.gcErrormessage and the out parameter tcOutputfile. The shared connection and adapter
 * on loLdcommon are disposed and cleared in the finally block on every exit.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.IO;

namespace cashandjournal
{
    #region Journal_AltioProcess

    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// Returns a copy of the grouped query result and sets tcOutputfile to the written file, or
        /// returns null with tcOutputfile null and the reason in gcErrormessage. The caller must
        /// pass a context whose gcConn is open and whose firm, year, user and branch fields are
        /// filled. The method never opens the connection; it only closes and disposes it.
        /// tcExchcode, tcSpecialbooktypecode, tcSpecialjv and the four narration lines are written
        /// as given into every line.
        /// </summary>
        public DataTable AsmVarmargin(DateTime tdTransactiondate, DateTime tdReversaldate, Double tnAsmpercentage, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid, string tcFilepath, string tcSeriescode, string tcSeriestag,
                                      string tcExchcode, string tcNarrationline1, string tcNarrationline2, string tcNarrationline3, string tcNarrationline4, string tcOffsetaccount, out string tcOutputfile,
                                      string tcBackend, string tcSpecialbooktypecode, int tnSpecialvallan, string tcSpecialjv)
        {
            // Starts as null so that the cleanup paths can use ?. and the null check before Close,
            // wherever the method stops.
            StreamWriter loStreamwriter = null;
            // Given a value up front because the catch block passes lcSql to WriteToErrorLog, and
            // that block may run before any query text is built.
            string lcSql = string.Empty;
            string lcOutputpath;
            string lcOutputfile;
            DataTable loDatatable;
            DataTable loSeriestable;
            string lcCheque;
            string lcChequelines;
            DataTable loSetup;
            OracleDataAdapter loSeriesadapter;
            try
            {
                // Assigned first because an out parameter must be set on every path, and the early
                // returns below rely on this null.
                tcOutputfile = null;
                // Only the Open state is accepted, so a closed or broken connection ends the call
                // here with the message at gaLangdesc[122].
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[122];
                    return null;
                }

                // On a 64-bit OS the method refuses to run in a 32-bit process.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[1];
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            // Each early exit closes the connection before returning, and the
                            // finally block then disposes it as well.
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }
                // Reads setup group 5 for the login's firm and gnFinancialyear. The first row's
                // two date columns give the period checked below, and tnDatasessionid is passed
                // through unchanged.
                loSetup = loLdcommon.getsetupparameters(tnDatasessionid, 5);
                // The setup call reports status through gcErrormessage. Any text whose first two
                // characters differ from the success code aborts the export. A message shorter
                // than two characters makes Substring throw, which the catch block handles.
                if (loLdcommon.gcErrormessage.Substring(0, 2) != Ldcommon.ldclasslibrary.gaLangdesc[109555])
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // Disposes the setup table before the early return, whether it holds rows or
                    // not.
                    loSetup?.Dispose();
                    return null;
                }
                // The transaction date must lie inside the period in the first setup row. Both
                // bounds are inclusive.
                if ((tdTransactiondate < Convert.ToDateTime(loSetup.Rows[0][Ldcommon.ldclasslibrary.gaLangdesc[137167]])) || (tdTransactiondate > Convert.ToDateTime(loSetup.Rows[0][Ldcommon.ldclasslibrary.gaLangdesc[137192]])))
                {
                    // For example, a transaction date one day after the setup end date stops the
                    // export here.
                    loLdcommon.gcErrormessage =Ldcommon.ldclasslibrary.gaLangdesc[142055];
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSetup?.Dispose();
                    return null;
                }

                // A reversal date equal to the transaction date is accepted; only an earlier one
                // is rejected.
                if (tdReversaldate < tdTransactiondate)
                {
                    loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[222697];
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSetup?.Dispose();
                    return null;
                }

                // IsNullOrEmpty lets a whitespace-only account through, and that text is then
                // written into every offset line as given.
                if (string.IsNullOrEmpty(tcOffsetaccount))
                {
                    loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[137651];
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSetup?.Dispose();
                    return null;
                }

                // The percentage is a fraction in (0, 1]. For example, 0.25 is accepted, while 0
                // and 25 are rejected.
                if ((tnAsmpercentage <= 0) || (tnAsmpercentage > 1))
                {
                    // The upper bound is inclusive, so 1 passes while 1.0001 fails.
                    loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[222808];
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    loSetup?.Dispose();
                    return null;
                }

                // A blank path falls back to the system temp folder.
                if (tcFilepath.Trim()=="")
                {
                    // GetTempPath returns a path that ends in a separator, so the file name built
                    // later stays inside this folder.
                    lcOutputpath = Path.GetTempPath();
                }
                else
                {
                    // A null tcFilepath makes Trim throw, and the catch block turns that into a
                    // null result.
                    lcOutputpath = tcFilepath.Trim();
                }

                // Createdirectory sets gcErrormessage itself on failure, so this exit keeps that
                // text. The call also succeeds when the folder already exists.
                if (!loLdcommon.Createdirectory(lcOutputpath))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

               
                // Filled by the main query, and it becomes the source of the returned table when
                // any rows come back.
                loDatatable = new DataTable();

                #region QueryConditionn
                // Both conditions stay empty unless the branch rules below set them, and empty
                // text adds nothing to the query.
                string lccondition1 = "";
                string lccondition2 = "";

                // Rows are restricted only when the branch id starts with "A" and is not "AA".
                // "AA" and ids not starting with "A" get no branch or rights condition.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "A")
                {
                    if (loLdcommon.gcBranchid != "AA")
                    {
                        // With gnSubho set to 1, the sub-branch list in gaSubbranchho decides the
                        // branches; otherwise only gcBranchcode is matched.
                        if (loLdcommon.gnSubho == 1)
                        {
                            // Shared by the branch loop and the filter loop below, and each loop
                            // resets it to 0.
                            int i;
                            // An explicit OR list is built only for up to 75 sub-branches or an
                            // individual login. Otherwise an EXISTS check against the user's
                            // rights in clrobjrgt is used instead.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin == 1))
                            {
                                // For example, gaSubbranchho = {"B1", "B2", ""} gives " AND (
                                // hustran.bran = 'B1'  OR  hustran.bran = 'B2'  ) ". At i = 0 the
                                // next entry is non-blank, so " OR " is added; at i = 1 the next
                                // entry is blank, so " ) " closes the group and the loop breaks.
                                lccondition1 = " AND ( ";
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    // Branch values go into the SQL text as quoted literals, not
                                    // as bind parameters.
                                    lccondition1 = lccondition1 + " hustran.bran = '" + loLdcommon.gaSubbranchho[i] + "' ";
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        // The list ends at the first blank entry: the group is
                                        // closed and the loop stops, so later entries are ignored.
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lccondition1 += " OR ";
                                        }
                                        else
                                        {
                                            lccondition1 += " ) ";
                                            break;
                                        }
                                    }
                                }

                                // If any one filter flag is set, a second OR group is built over
                                // gaSubbranchcode and joined to the branch group with AND, so a
                                // row must match both groups.
                                if ((loLdcommon.gnFamilyfilter == 1) || (loLdcommon.gnSubFamilyfilter == 1) || (loLdcommon.gnDealerfilter == 1) || (loLdcommon.gnTeamleaderfilter == 1) || (loLdcommon.gnIntroducerfilter == 1) || (loLdcommon.gnRelationshipfilter == 1) || (loLdcommon.gnCurDealerfilter==1) || (loLdcommon.gnCrossdealerfilter==1))
                                {
                                    
                                    lccondition2 = " AND ( ";
                                    // This group is built and closed by the same blank-entry rule
                                    // as the branch list. Each entry is tested against the one
                                    // column chosen by the flags.
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        // Only one filter kind applies, the first flag set in this
                                        // order: family, sub-family, dealer, current dealer, cross
                                        // dealer, team leader, introducer, and otherwise
                                        // relationship.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lccondition2 = lccondition2 + " fmly = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lccondition2 = lccondition2 + " subfmly = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lccondition2 = lccondition2 + " acurdlr = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lccondition2 = lccondition2 + " cCurDealer = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // Cross dealer matches a code in either the account
                                            // dealer or the current dealer column.
                                            lccondition2 = lccondition2 + " acurdlr = '" + loLdcommon.gaSubbranchcode[i] + "' OR  cCurDealer = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lccondition2 = lccondition2 + " teamleader  = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lccondition2 = lccondition2 + " introducer = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        else
                                        {
                                            lccondition2 = lccondition2 + " Relationship = '" + loLdcommon.gaSubbranchcode[i] + "' ";
                                        }
                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lccondition2 += " OR ";
                                            }
                                            else
                                            {
                                                lccondition2 += " ) ";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // This path leaves lccondition2 empty, so the filter flags add no
                                // condition here. A row passes when the user has a rights row in
                                // clrobjrgt for the firm whose branid equals the row's branch, or
                                // when the row's branch is '**'.
                                lccondition1 = " and exists ";
                                // gcFirmnumber is inserted here without quotes, unlike in the main
                                // query.
                                lccondition1 = lccondition1 + " ( select rights.branid,rights.fmlyid ,rights.subfmlyid,rights.dealerid ,rights.traderid ,rights.traderidrighttype,rights.branchrighttype from  clrobjrgt rights where  rights.firmnumber = " + loLdcommon.gcFirmnumber + " and rights.userid = '" + loLdcommon.gcUserid + "' ";
                                lccondition1 += " and (hustran.bran=rights.branid or hustran.bran='**') ) ";
                            }
                        }
                        else
                        {
                            // A login that is not a sub head office sees only the rows of its own
                            // branch code.
                            lccondition1 = " AND hustran.bran =  '" + loLdcommon.gcBranchcode + "' ";
                        }
                    }
                }
                #endregion

                lcSql = string.Empty;
                // Debits are added and credits subtracted, only where the concatenation of drcr
                // and deschq equals 'D ' or 'C '; any other combination contributes 0.
                lcSql = lcSql + " select sum(decode(drcr|| deschq, 'D ',tran.acamtval,'C ',-tran.acamtval,0)) as acamtval,BOOKS.dCapPer,BOOKS.cincpl  ";
                // Only rows of clrhus dated from the program date up to and including the
                // transaction date are joined in.
                lcSql = lcSql + "from sysfirm,(select * from clrhus where column5>=progdate ";
                // Only clrhus rows whose column4 is after lastaccrualdate are joined in.
                lcSql = lcSql + " and column4>lastaccrualdate ";
                lcSql = lcSql + " and firmnumber = '" + loLdcommon.gcFirmnumber + "' ";
                // to_date without a format mask parses with the session's default date format, so
                // this dd/MMM/yyyy text has to match it. Its month name follows the current
                // culture.
                lcSql = lcSql + " and column5<=to_date('" + tdTransactiondate.ToString("dd/MMM/yyyy") + "') ";
                // The percentage enters the query as a one-row inline view named asm with the
                // column asmper, built from tnAsmpercentage.ToString().
                lcSql = lcSql + " ) z, clrBooks books,clrbrmst brmst,clrdcmst dcmst,clrtrader, (select " + tnAsmpercentage.ToString() + " asmper from dual) asm,(";
                // The inner query sums acamtval per hustran line group, signed by trcodes.hdrcr:
                // 'D' adds, 'C' subtracts, and any other value adds 0.
                lcSql = lcSql + " select hustran.progdate,  sum(decode(trcodes.hdrcr, 'D', acamtval,'C', -acamtval, 0)) acamtval, firmnumber, hustran.firmyear FY,trunc(hustran.vchrdatetime)  trandate,hustran.accode,trunc(accdate) accre,trunc(accupdate) accup, trunc(fulrevdate) fulrev, trunc(progdate) progdateup,  hustran.subprdct,hustran.accounttype acctype, ";
                lcSql = lcSql + " hustran.trader,basr,  substr(translitcode,1,3) dealingtype,hustran.cur ,hustran.tmsubtype,hustran.crlock locked,  hustran.seriesno, hustran.seriesslno, hustran.seriesvalue, hustran.trcode, hustran.vchrnumber,  hustran.acctgline, hustran.vchrtranno, ";
                lcSql = lcSql + " prdct, fmly,subfmly,hustran.bran,hustran.branchcode,hustran.acurdlr ,sttldate,trunc(tran.remissiondate) remissiondate,ccy";
                // Quantity is negated for non-debit lines; for example, drcr 'C' with quantities
                // 10 and 5 gives totqty -15.
                lcSql = lcSql + " ,decode(hustran.drcr,'D', sum(quantity), sum(quantity)*-1)  totqty, decode(hustran.drcr,'D', 0, sum(hustran.qty6))  totney, 0  totairb, ";
                lcSql = lcSql + "				hustran.accref , hustran.cpReference, hustran.chequedate ,hustran.chequeno reference,0 prevchqno,hustran.chqdispflag, trim(hustran.chequebook) chqbook,prdcd, ";
                lcSql = lcSql + "				hustran.Remarks, hustran.revtranscode, hustran.Cutoffbuy,hustran.Cutoffsell,hustran.adjreason, trim(hustran.autoposflag) autoposflag,hustran.narration400 remardet,hustran.Amendmentreason,hustran.tmfilled tmfilter, ";
                lcSql = lcSql + "				',' remard,decode(trcodes.hdrcr,'D',BOOKS.cDesc,BOOKS.cCrDesc) , BOOKS.cgl,BOOKS.cglsub,BOOKS.cAltIOProcess,BOOKS.column28,BOOKS.column22,BOOKS.dcapper,BOOKS.cincpl,BOOKS.daccpl,BOOKS.cCalcbasis,BOOKS.column21 ";
                lcSql = lcSql + "			,desCHq,substr(trcodes.narration,1,36) achennar,nseriescd,branch,a.dpmdb,CutACCRED,sbccode,a.invtype,a.invsubtyp,a.cfProfiter,a.cProductSetup,a.cordtype,a.whichTimezone,narratetran ";
                // Only clracco rows of the login's firm with column28 = 'G2' take part, and
                // further down they are matched to hustran by product and account code.
                lcSql = lcSql + "	from clrhus hustran, (select * from clracco where column28='G2' and firmnumber = '" + loLdcommon.gcFirmnumber + "' ";
                // This is a left outer join, so hustran rows with no matching clrtran row still
                // count, with the tran columns null.
                lcSql = lcSql + " ) a, clrtrcodes trcodes left outer join clrtran tran on (hustran.firmyear = tran.column21 and  ";
                lcSql = lcSql + "  hustran.firmnumber = tran.firmnumber and hustran.seriesno = tran.column03   and   hustran.seriesslno = tran.column04 and hustran.vchrnumber = tran.vchrnumber ";
                lcSql = lcSql + "  and hustran.vchrtranno = tran.column20 and tran.column28='G2' and tran.firmnumber = '" + loLdcommon.gcFirmnumber + "' ";
                lcSql = lcSql + "  and tran.column09 > nvl(tran.lastaccrualdate,'0-mmm-00'))";
                // Excludes rows whose column05 equals column08 and rows whose recycleflag is not
                // '0'.
                lcSql = lcSql + "  where column05 <> column08 and hustran.trcode = trcodes.trcode and hustran.firmnumber = trcodes.firmnumber and hustran.recycleflag ='0' AND hustran.firmnumber = '" + loLdcommon.gcFirmnumber + "' ";
                // trunc drops the time, so rows dated on the transaction date itself count
                // whatever their time of day.
                lcSql = lcSql + "  and trunc(column05) <= to_date('" + tdTransactiondate.ToString("dd/MMM/yyyy") + "') ";
                // The branch and filter conditions are added inside the inner query, so they
                // restrict hustran rows before any grouping.
                lcSql = lcSql + " " + lccondition1 + " " + lccondition2 + " ";
                // nvl maps a null cashorpayline to -1, so only lines whose trimmed value is '1'
                // pass.
                lcSql = lcSql + "  and nvl(trim(hustran.cashorpayline),-1)= '1'  and a.column22=hustran.prdct and a.column21=hustran.accode group by hustran.progdate,firmnumber,hustran.firmyear,trunc(hustran.vchrdatetime), ";
                lcSql = lcSql + "  hustran.prdct,hustran.subprdct,hustran.trader,traderid,basr, translitcode,hustran.accode, accessmode, hustran.cur,hustran.tmsubtype,hustran.crlock, hustran.seriesno, hustran.seriesslno,   hustran.seriesvalue, vchrnumber, hustran.trcode,hustran.drcr, trcodes.narration, trcodes.cashorpayline,  hustran.acctgline,  pfmly,sfmly,prdct,fmly,subfmly,hustran.bran,hustran.branchcode, ";
                lcSql = lcSql + "  hustran.acurdlr ,sttldate,ccy,tran.remissiondate, hustran.accref , hustran.cpReference, hustran.chequedate , hustran.chequeno ,hustran.chqdispflag, trim(hustran.chequebook),accdate, vchrtranno,   hustran.accref , hustran.cpReference, hustran.chequedate ,hustran.chequeno ,hustran.chqdispflag, hustran.chequebook ,hustran.accref ,prdcd,hustran.remarks,hustran.revtranscode, hustran.Cutoffbuy,  hustran.Cutoffsell,hustran.adjreason,hustran.autoposflag,hustran.narration400, hustran.Amendmentreason,hustran.tmfilled ,accupdate,hustran.accounttype, tran.whichtimezone,hustran.narratetran";
                // The (+) marks Oracle outer joins, which makes the books, brmst and dcmst rows
                // optional. A transaction without a book row is kept with null book columns.
                lcSql = lcSql + "  ) tran  where  tran.accode= BOOKS.CACCODE(+) and brmst.sbcode(+)=tran.trader and brmst.firmnumber(+)=tran.firmnumber   	and dcmst.sbcode(+)=tran.acurdlr and dcmst.firmnumber(+)=tran.firmnumber   ";
                // One row results per book grouping, by income P&L code, capital percentage and
                // AltIO process, so each grouping gives one set of journal lines.
                lcSql = lcSql + "  group by books.cincpl,books.dcapper,BOOKS.cincpl,BOOKS.cAltIOProcess ";

                // Stored on the context so that the finally block disposes it; the series lookups
                // below replace it.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                // An empty result stops the export before any file is created.
                if (loDatatable.Rows.Count == 0)
                {
                    loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[141666];
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // Rows are cleared and the tables disposed before this early return; no file
                    // has been opened yet at this point.
                    loSetup?.Rows?.Clear();
                    loSetup?.Dispose();
                    loDatatable?.Dispose();
                    loDatatable = null;
                    return null;
                }

                // The returned copy carries this table name, since ToTable takes the name of the
                // view's table.
                loDatatable.TableName = Ldcommon.ldclasslibrary.gaLangdesc[225606];
                // One table is reused for every series lookup; Clear empties its rows and keeps
                // the columns from the first fill.
                loSeriestable = new DataTable();

                loStreamwriter = null;
                // The file name is the output path, a prefix, today's date as yyyyMMdd, and a
                // suffix, joined with no separator. A caller-supplied path therefore needs a
                // trailing separator, while GetTempPath already ends with one.
                // StreamWriter(string) overwrites, so a second run on the same day replaces the
                // earlier file.
                lcOutputfile = lcOutputpath + Ldcommon.ldclasslibrary.gaLangdesc[225633] + DateTime.Now.ToString("yyyyMMdd") + Ldcommon.ldclasslibrary.gaLangdesc[127157];
                // Creating the file can throw, for example when the folder cannot be written, and
                // the catch block then returns null.
                loStreamwriter = new StreamWriter(lcOutputfile);
                lcCheque = string.Empty;
                lcChequelines = string.Empty;

                // Each row is one book grouping from the main query, and rows are handled in the
                // order the query returned them.
                for (int i = 0; i <= loDatatable.Rows.Count - 1; i++)
                {
                    // Rows whose net amount is zero are skipped, so they produce no lines and no
                    // series lookup. Every other row writes exactly four lines: a posting and
                    // offset pair on the transaction date, then a pair on the reversal date.
                    if (Convert.ToDouble(loDatatable.Rows[i][" C!-% !!!\""]) != 0)
                    {
                        // Rows from the previous lookup are removed so that Rows[0] below is this
                        // lookup's row.
                        loSeriestable.Clear();

                        // The series row is read again before each date's pair. If it is missing
                        // at either point, the partly written file is closed and the method
                        // returns null without setting tcOutputfile.
                        lcSql = "select SUBPRDCE,column10,FEETYPEid,fccurper,chequebalance,livebalance from clrlne where firmnumber = :firmnumber ";
                        // All four values are bound by name, so their order in the Parameters
                        // collection does not matter; firmyear binds the text form
                        // gcFinancialyear.
                        lcSql = lcSql + " and (firmyear, seriesno, seriesslno) in ((:firmyear, :seriescode, :seriestag)) ";

                        loSeriesadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                        loSeriesadapter.SelectCommand.BindByName = true;
                        loSeriesadapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                        loSeriesadapter.SelectCommand.Parameters.Add("firmyear", loLdcommon.gcFinancialyear);
                        loSeriesadapter.SelectCommand.Parameters.Add("seriescode", tcSeriescode);
                        loSeriesadapter.SelectCommand.Parameters.Add("seriestag", tcSeriestag);
                        // Replacing moDataadapter keeps the latest adapter reachable for the
                        // finally block.
                        loLdcommon.moDataadapter = loSeriesadapter;
                        loLdcommon.moDataadapter.Fill(loSeriestable);
                        if (loSeriestable.Rows.Count == 0)
                        {
                            // The lines already written stay in the file, and closing flushes and
                            // releases it before the return.
                            loStreamwriter?.Close();
                            loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[133950];
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            loStreamwriter?.Dispose();
                            loStreamwriter = null;
                            lcSql = null;
                            loSeriestable?.Rows?.Clear();
                            loSeriestable?.Dispose();
                            loSetup?.Rows?.Clear();
                            loSetup?.Dispose();
                            return null;
                        }

                        // column10 must hold an integer; Convert.ToInt32 throws on DBNull or text,
                        // and the catch block then ends the export with a null result.
                        int lnStartingchnumber = Convert.ToInt32(loSeriestable.Rows[0]["column10"]);
                        string chequeno = lnStartingchnumber.ToString().Trim();
                        // The cheque key is the prefix, the series code padded right to 5
                        // characters, and the starting number left-padded with zeros to 7. For
                        // example, series "AB" with column10 = 42 gives prefix + "AB   0000042".
                        // PadLeft never truncates, so a number over 7 digits makes the key longer.
                        lcCheque = Ldcommon.ldclasslibrary.gaLangdesc[141885] + tcSeriescode.PadRight(5, ' ') + chequeno.PadLeft(7, '0');
                        // The row's value under the shorter column key, written unchanged in all
                        // four lines of this row.
                        lcChequelines = Convert.ToString(loDatatable.Rows[i][" -!"]);

                        // The posting line holds the cheque key, the transaction date, tcExchcode,
                        // tnSpecialvallan, tcSpecialbooktypecode, the row text, tcSpecialjv, the
                        // row's cincpl and its amount, joined by gaLangdesc[130124].
                        // gaLangdesc[141830] follows the amount, then come the four narration
                        // lines and gaLangdesc[225679] at the end.
                        loStreamwriter.WriteLine(lcCheque + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tdTransactiondate.ToString("dd/MMM/yyyy") + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcExchcode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tnSpecialvallan.ToString() + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialbooktypecode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + lcChequelines + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialjv + Ldcommon.ldclasslibrary.gaLangdesc[130124] + Convert.ToString(loDatatable.Rows[i]["cincpl"]) + Ldcommon.ldclasslibrary.gaLangdesc[130124] + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i][" C!-% !!!\""])) + Ldcommon.ldclasslibrary.gaLangdesc[141830] + tcNarrationline1 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline2 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline3 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline4 + Ldcommon.ldclasslibrary.gaLangdesc[225679]);
                        // The offset line differs only in tcOffsetaccount in place of cincpl and
                        // in gaLangdesc[141876] after the amount. The amount and its sign are the
                        // same as in the posting line.
                        loStreamwriter.WriteLine(lcCheque + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tdTransactiondate.ToString("dd/MMM/yyyy") + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcExchcode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tnSpecialvallan.ToString() + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialbooktypecode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + lcChequelines + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialjv + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcOffsetaccount + Ldcommon.ldclasslibrary.gaLangdesc[130124] + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i][" C!-% !!!\""])) + Ldcommon.ldclasslibrary.gaLangdesc[141876] + tcNarrationline1 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline2 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline3 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline4 + Ldcommon.ldclasslibrary.gaLangdesc[225679]);

                        loSeriestable.Clear();

                        // The query and bound values are the same as before, so this reads the
                        // same clrlne row again, with whatever column10 holds at that moment.
                        lcSql = "select SUBPRDCE,column10,FEETYPEid,fccurper,chequebalance,livebalance from clrlne where firmnumber = :firmnumber ";
                        lcSql = lcSql + " and (firmyear, seriesno, seriesslno) in ((:firmyear, :seriescode, :seriestag)) ";

                        loSeriesadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                        loSeriesadapter.SelectCommand.BindByName = true;
                        loSeriesadapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                        loSeriesadapter.SelectCommand.Parameters.Add("firmyear", loLdcommon.gcFinancialyear);
                        loSeriesadapter.SelectCommand.Parameters.Add("seriescode", tcSeriescode);
                        loSeriesadapter.SelectCommand.Parameters.Add("seriestag", tcSeriestag);
                        loLdcommon.moDataadapter = loSeriesadapter;
                        loLdcommon.moDataadapter.Fill(loSeriestable);
                        if (loSeriestable.Rows.Count == 0)
                        {
                            loStreamwriter?.Close();
                            loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[133950];
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            loStreamwriter?.Dispose();
                            loStreamwriter = null;
                            lcSql = null;
                            loSeriestable?.Rows?.Clear();
                            loSeriestable?.Dispose();
                            loSetup?.Rows?.Clear();
                            loSetup?.Dispose();
                            return null;
                        }

                        // Recomputed from the second read, so if column10 changed between the two
                        // reads the reversal pair gets a different cheque key.
                        lnStartingchnumber = Convert.ToInt32(loSeriestable.Rows[0]["column10"]);
                        chequeno = lnStartingchnumber.ToString().Trim();
                        lcCheque = Ldcommon.ldclasslibrary.gaLangdesc[141885] + tcSeriescode.PadRight(5, ' ') + chequeno.PadLeft(7, '0');
                        lcChequelines = Convert.ToString(loDatatable.Rows[i][" -!"]);

                        // The reversal pair swaps the side markers: the account line takes
                        // gaLangdesc[141876] here instead of [141830], and the offset line the
                        // opposite. This undoes the transaction-date entries for the same amount.
                        // Keep the two pairs' markers mirrored.
                        loStreamwriter.WriteLine(lcCheque + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tdReversaldate.ToString("dd/MMM/yyyy") + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcExchcode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tnSpecialvallan.ToString() + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialbooktypecode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + lcChequelines + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialjv + Ldcommon.ldclasslibrary.gaLangdesc[130124] + Convert.ToString(loDatatable.Rows[i]["cincpl"]) + Ldcommon.ldclasslibrary.gaLangdesc[130124] + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i][" C!-% !!!\""])) + Ldcommon.ldclasslibrary.gaLangdesc[141876] + tcNarrationline1 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline2 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline3 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline4 + Ldcommon.ldclasslibrary.gaLangdesc[225679]);
                        // The offset reversal line carries tcOffsetaccount with the
                        // gaLangdesc[141830] marker, the opposite of the offset line on the
                        // transaction date.
                        loStreamwriter.WriteLine(lcCheque + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tdReversaldate.ToString("dd/MMM/yyyy") + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcExchcode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tnSpecialvallan.ToString() + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialbooktypecode + Ldcommon.ldclasslibrary.gaLangdesc[130124] + lcChequelines + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcSpecialjv + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcOffsetaccount + Ldcommon.ldclasslibrary.gaLangdesc[130124] + Convert.ToString(Convert.ToDouble(loDatatable.Rows[i][" C!-% !!!\""])) + Ldcommon.ldclasslibrary.gaLangdesc[141830] + tcNarrationline1 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline2 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline3 + Ldcommon.ldclasslibrary.gaLangdesc[130124] + tcNarrationline4 + Ldcommon.ldclasslibrary.gaLangdesc[225679]);
                    }
                }
                // Reached only after the loop; if every row's amount was zero, the file still
                // exists but is empty.
                if (loStreamwriter != null)
                {
                    loStreamwriter.Close();
                }

                // tcOutputfile is set only here, after the writer is closed. Every early return
                // and the catch block leave it null.
                tcOutputfile = lcOutputfile;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The writer is already closed, so Dispose adds nothing, and the reference is
                // cleared.
                loStreamwriter?.Dispose();
                loStreamwriter = null;
                lcSql = null;
                loSeriestable?.Rows?.Clear();
                loSeriestable?.Dispose();
                loSetup?.Rows?.Clear();
                loSetup?.Dispose();
                // On success gcErrormessage carries the row count rather than an error, and the
                // method returns a detached copy of the table.
                loLdcommon.gcErrormessage = "Total Number of Rows:" + loDatatable.Rows.Count.ToString();
                // The count covers all rows, including those with a zero amount that wrote
                // nothing. For example, three rows with one zero give "Total Number of Rows:3" and
                // eight lines in the file.
                return loDatatable.DefaultView.ToTable();
            }
            catch (Exception e)
            {
                // Stays empty when the stack trace has no match at an index above 0, and then no
                // location is appended.
                string msg = string.Empty;
                // The text after the first "line " in the stack trace is appended to the message
                // so the failing location appears in the log.
                if (System.Text.RegularExpressions.Regex.IsMatch(e.StackTrace, "line (\\d+)"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(e.StackTrace, "line (\\d+)").Index > 0)
                    {
                        msg = e.StackTrace.Substring(e.StackTrace.IndexOf("line ", 0) + 6);
                    }
                }
                // gcErrormessage is replaced with the exception text, this method's name and any
                // location text, placed between the gaLangdesc prefixes.
                loLdcommon.gcErrormessage = Ldcommon.ldclasslibrary.gaLangdesc[15361] + e.Message + Environment.NewLine + Ldcommon.ldclasslibrary.gaLangdesc[15408] + System.Reflection.MethodBase.GetCurrentMethod().Name + Ldcommon.ldclasslibrary.gaLangdesc[72199] + msg;
                // The same message goes to the error log with an empty firm, a single-space user
                // and the last query text built, which may be a series lookup rather than the main
                // query.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, e.StackTrace, loLdcommon.gcErrormessage, "", " ", lcSql);
                // The connection is closed here too, and the finally block then disposes it.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // Set again because an exception thrown after the file name was assigned near the
                // end would otherwise leave it in tcOutputfile.
                tcOutputfile = null;
                return null;
            }
            finally
            {
                // This runs on every exit, including success. The connection is disposed and
                // cleared, so the caller must supply a fresh open connection for each call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                // Because the reference is cleared, the context's gcConn is null after the call,
                // and its State cannot be read until the caller assigns a new connection.
                loLdcommon.gcConn = null;
            }
        }
    }

    #endregion
}
