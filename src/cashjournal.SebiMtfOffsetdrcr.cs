/*
 * Builds a text file of paired voucher lines with offset-account closing lines for one exchange
 * segment and product, and returns the rows that fed it. SebiMtfOffsetdrcr first checks the open
 * connection, the process bitness, the setup dates, the product type, the offset account and the
 * voucher series. It then builds a branch filter from the login's sub-branch arrays, runs one
 * query, and walks the rows account by account, drawing two voucher numbers per account from a
 * counter query. Results and failures are reported through loLdcommon.gcErrormessage, and null is
 * returned on every failure path. The connection in loLdcommon must be open on entry; on every
 * exit the finally block disposes it and the data adapter and sets both to null, so a caller must
 * give loLdcommon a new connection before reusing it.
 */
using BLL;
using System;
using System.Text.RegularExpressions;
using System.Data;
using Microsoft.VisualBasic;
using System.IO;
using Oracle.ManagedDataAccess.Client;
using Ldcommon;
using Ldmasters;

namespace cashandjournal  
{
    public partial class cashjournal:BllDisposable

    {
        /// <summary>
        /// loLdcommon carries the connection, the login's branch arrays and filter flags, the firm
        /// and financial-year values and the error message, and it receives the data adapter;
        /// loLdmasters only supplies the series master. tcSeriestag is used only in the counter
        /// query, tcBackend only in the series-master call, and the four narration lines are
        /// appended to every file line. tcOffsetaccount appears on each closing line in the column
        /// that row lines fill with the script code. tcOutputfile receives the file path only when
        /// the whole file has been written.
        /// </summary>
        public DataTable SebiMtfOffsetdrcr(DateTime tdTransactiondate, DateTime tdEnddate, Ldcommon.ldclasslibrary loLdcommon, int tnDatasessionid,
                      string tcFilepath, string tcSeriescode, string tcSeriestag, string tcExchcode,string tcNarrationline1,
                      string tcNarrationline2,string tcNarrationline3,string tcNarrationline4,string tcOffsetaccount,out  string tcOutputfile,
                      int tnProductcode,string tcProducttype, string tcBackend, Ldmasters.ldclasslibrary loLdmasters)
        {
            // Declared outside the try so the catch block can pass the last statement built to
            // WriteToErrorLog.
            string lcSqlstring = string.Empty;
            DataTable loDatatable;
            DataTable loSeriesdata;
            DataTable loReturn;
            string cFilepath;
            // loSegregate, lcSubHO and lcSubbranch are the three branch filter fragments appended
            // after _SEGREGATION, in that order, and they stay empty for logins that get no branch
            // restriction.
            string loSegregate;
            string lcSubHO=string.Empty;
            string lcSubbranch=string.Empty;
            StreamWriter loFile = null;
            // lnCnt is reused as the loop index by the branch loops and by the main row loop, and
            // each use resets it.
            int lnCnt = 0;

            try
            {
                // The out parameter must be assigned before any return, so it starts as null and
                // is set to the file name only on the success path.
                tcOutputfile = null;
                // The method never opens the connection itself. A closed connection fails at once
                // with gccnothing, and the finally block still disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open) {
                    loLdcommon.gcErrormessage = ZENDELORConstants.gccnothing;
                    return null; 
                }

                // The bitness check applies only on a 64-bit operating system, where a 32-bit
                // process is rejected; on a 32-bit system no check is made.
                if (Environment.Is64BitOperatingSystem) {
                    if (!Environment.Is64BitProcess) {
                        loLdcommon.gcErrormessage = ZENDELORConstants.gc64bitprocessrequired;  //use 64 bit to execute this command
                        if (loLdcommon.gcConn.State == ConnectionState.Open) {
                            loLdcommon.gcConn.Close();
                        }
                        return null; 
                    }
                }

                // The result of getsetupparameters is judged by the first two characters of
                // gcErrormessage rather than by the returned table. A message shorter than two
                // characters makes Substring throw, and the catch block handles that.
                DataTable loSetupdata = loLdcommon.getsetupparameters(tnDatasessionid, 5);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != ZENDELORConstants.gcsucessful)  {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    loSetupdata?.Rows?.Clear();
                    loSetupdata?.Dispose();

                    return null; 
                }

                // Both bounds are inclusive. With a year start of 1 April and a file end date of
                // 31 March, an end date of 31 March passes and 1 April of the following year
                // fails. Only Rows[0] of the setup table is read.
                if (tdEnddate < Convert.ToDateTime(loSetupdata.Rows[0][ZENDELORConstants.g_cnSetyearstartdt]) || tdEnddate > Convert.ToDateTime(loSetupdata.Rows[0][ZENDELORConstants.g_cnSetfileenddate])) {
                    loLdcommon.gcErrormessage = ZENDELORConstants.g_ccActualputdaterangefousetenddate;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    loSetupdata?.Rows?.Clear();
                    loSetupdata?.Dispose();

                    return null; 
                }

                // The product type is trimmed before the comparison, so surrounding spaces pass,
                // but a null value throws and goes to the catch block.
                if (tcProducttype.Trim() != ZENDELORConstants.g_ccproductequitycash) {
                    loLdcommon.gcErrormessage = ZENDELORConstants.g_ccinvalidproducttype;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    loSetupdata?.Rows?.Clear();
                    loSetupdata?.Dispose();

                    return null; 
                }

                // The transaction date must fall in the same inclusive range as the end date. The
                // transaction date is written into every file line, while only the end date goes
                // into the query.
                if (tdTransactiondate < Convert.ToDateTime(loSetupdata.Rows[0][ZENDELORConstants.g_cnSetyearstartdt]) || tdTransactiondate > Convert.ToDateTime(loSetupdata.Rows[0][ZENDELORConstants.g_cnSetfileenddate])) {
                    loLdcommon.gcErrormessage = ZENDELORConstants.g_ccinvalidtransactiondate;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    loSetupdata?.Rows?.Clear();
                    loSetupdata?.Dispose();

                    return null;
                }

                // Only null or empty is rejected here, so an offset account made of spaces passes
                // and is written into the closing lines as given.
                if (string.IsNullOrEmpty(tcOffsetaccount)) {
                    loLdcommon.gcErrormessage = ZENDELORConstants.g_cconoffsetaccount;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    loSetupdata?.Rows?.Clear();
                    loSetupdata?.Dispose();

                    return null;
                }

                loDatatable = new DataTable();
                loSeriesdata = new DataTable();

                // The where clause is built from gcwhere, the escaped series code and a closing
                // quote, so a series code containing a quote such as A'B is sent as A''B.
                loSeriesdata = loLdmasters.getSeriesmaster(1, tnDatasessionid, ZENDELORConstants.gcthiscompany, ZENDELORConstants.gcwhere + EscapeSqlText(tcSeriescode) + ZENDELORConstants.gcsinglequote, ZENDELORConstants.g_ccvoucher, tcBackend, loLdcommon);
                if (loLdcommon.gcErrormessage.Substring(0, 2) != ZENDELORConstants.gcsucessful)  {
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    loSeriesdata?.Rows?.Clear();
                    loSeriesdata?.Dispose();
                    loSetupdata?.Rows?.Clear();
                    loSetupdata?.Dispose();

                    lcSqlstring = null;
                    loDatatable?.Dispose();
                    loDatatable = null;
                    return null; 
                }

                // Only the first series-master row is read. A flag of P requires the restart
                // period to match the transaction month, and a flag of Y requires the stored
                // voucher date to equal the transaction date. Any other flag skips both checks.
                switch (Convert.ToString(loSeriesdata.Rows[0][ZENDELORConstants.g_cnRsserialaut]).Trim())
                {
                    case "P": 
                        // The month is formatted with gfff and parsed back to an integer before
                        // the comparison with the restart period.
                        if (Convert.ToInt32(loSeriesdata.Rows[0][ZENDELORConstants.gcserlrestartperiod]) != Convert.ToInt32(tdTransactiondate.Month.ToString(ZENDELORConstants.gfff))) {
                            loLdcommon.gcErrormessage = ZENDELORConstants.g_ccvohchperiod;
                            if (loLdcommon.gcConn.State == ConnectionState.Open) {
                                loLdcommon.gcConn.Close();
                            }
                            return null; 
                        }
                        break;
                    case "Y": 
                        // DateTime equality also compares the time of day, so a stored date that
                        // carries a time differs from a transaction date at midnight.
                        if (Convert.ToDateTime(loSeriesdata.Rows[0][ZENDELORConstants.g_cnvchdate]) != tdTransactiondate) {
                            loLdcommon.gcErrormessage = ZENDELORConstants.g_ccvchdatenotequal;
                            if (loLdcommon.gcConn.State == ConnectionState.Open) {
                                loLdcommon.gcConn.Close();
                            }
                            return null;
                        }
                        break;
                }

                // A blank or whitespace path falls back to the temp folder. A null tcFilepath
                // makes Trim throw, and the catch block reports it.
                if (tcFilepath.Trim() == "")
                {
                    cFilepath = Path.GetTempPath();
                }
                else
                {
                    cFilepath = tcFilepath.Trim();
                }

                // When Createdirectory fails, this method sets no error message of its own and
                // returns whatever Createdirectory left in gcErrormessage.
                if (!loLdcommon.Createdirectory(cFilepath))
                {
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null; 
                }

                 lcSubHO = "";
                loSegregate = "";
                 lcSubbranch ="";
                // Filters are built only when gcBranchid starts with gcquote and is not
                // gcdoublequote. Any other gcBranchid leaves all three fragments empty, so no
                // branch restriction follows _SEGREGATION.
                if (loLdcommon.gcBranchid.Substring(0,1)== ZENDELORConstants.gcquote)
                {
                    if (loLdcommon.gcBranchid != ZENDELORConstants.gcdoublequote)  //if not HO Branch then allocate
                    {
                        if (loLdcommon.gnSubho == 1)  //Sub Head Office Login
                        {
                            lnCnt = 0;
                            // A short sub-branch list of at most 75 entries, or an individual
                            // login, is spelled out code by code. Longer lists use the firm and
                            // user based fragments in the else branch.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)    //hardcoding individual allocation no need to check
                            {
                                loSegregate = ZENDELORConstants.branchcode;
                                 lcSubHO = ZENDELORConstants.branchcode;
                                lnCnt = 0;
                                // For gaSubbranchho = {"B1","B2",""}, B1 is followed by a comma
                                // because B2 is not blank. B2 is followed by brackend because the
                                // next entry is blank, and the loop stops, so the blank entry is
                                // never added. At the last array entry neither a comma nor
                                // brackend is appended.
                                for (lnCnt = 0; lnCnt <= loLdcommon.gaSubbranchho.Length - 1; lnCnt++)
                                {
                                    loSegregate = loSegregate + ZENDELORConstants.gcsegregatequote + loLdcommon.gaSubbranchho[lnCnt] + ZENDELORConstants.gcquotesepc;
                                    lcSubHO = lcSubHO + ZENDELORConstants.gcsubhoquote + loLdcommon.gaSubbranchho[lnCnt] + ZENDELORConstants.gcquotesepc;
                                    if (lnCnt +1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[lnCnt + 1].Trim() != string.Empty)
                                        {
                                            loSegregate = loSegregate + ZENDELORConstants.commaseperator;  //if next index value not blank then comma. here there is no compulsion to array variable index 1 contain branchcode
                                            lcSubHO = lcSubHO + ZENDELORConstants.commaseperator;  //if next index value not blank then comma. here there is no compulsion to array variable index 1 contain branchcode
                                        }
                                        else
                                        {
                                            loSegregate = loSegregate + ZENDELORConstants.brackend; //this is the break statement
                                            lcSubHO = lcSubHO + ZENDELORConstants.brackend; //this is the break statement
                                            break;
                                        }
                                    }
                                }


                                // The finer filter is added only when at least one of the eight
                                // flags is set, and it lists gaSubbranchcode rather than
                                // gaSubbranchho.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1|| loLdcommon.gnCurDealerfilter==1|| loLdcommon.gnCrossdealerfilter==1)
                                {
                                    lnCnt = 0;
                                    lcSubbranch = lcSubbranch + ZENDELORConstants.gcinbrackbegin;
                                    // When several flags are set, the first match in this chain
                                    // wins: family, then sub-family, dealer, current dealer, cross
                                    // dealer, team leader, introducer. Relationship is the
                                    // fallback, reached only when none of the others is 1.
                                    for (lnCnt = 0; lnCnt <= loLdcommon.gaSubbranchcode.Length - 1; lnCnt++)
                                    {
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.branchcodecolumn + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.subfamily + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.parentcode + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.curdealercode + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            // The cross-dealer filter places each code twice, once
                                            // after parentcode and once after gcorbranchcode, so
                                            // one entry can match on either column.
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.parentcode + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcorbranchcode + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.teamleadercode + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.introducercode + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }
                                        else
                                        {
                                            lcSubbranch = lcSubbranch + ZENDELORConstants.relationshipcode + loLdcommon.gaSubbranchcode[lnCnt] + ZENDELORConstants.gcquotesepc;
                                        }

                                        // The same comma-or-close rule as the sub-HO loop applies:
                                        // a blank next entry appends brackend and ends the loop.
                                        if (lnCnt+1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[lnCnt + 1].Trim() != string.Empty)
                                            {
                                                lcSubbranch = lcSubbranch + ZENDELORConstants.commaseperator;  //if next index value not blank then comma. here there is no compulsion to array variable index 1 contain branchcode
                                            }
                                            else
                                            {
                                                lcSubbranch = lcSubbranch + ZENDELORConstants.brackend; //this is the break statement
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Here the branch list is not expanded. Both fragments are built
                                // from the firm number and user id between fixed constants, and
                                // gcUserid is inserted without quote doubling.
                                loSegregate = ZENDELORConstants.g_isegregatesearchonbranch;
                                loSegregate = loSegregate + ZENDELORConstants.g_isearchonbranch + loLdcommon.gcFirmnumber + ZENDELORConstants.multitradercomparesec + loLdcommon.gcUserid + ZENDELORConstants.gcsinglequote;
                                loSegregate = loSegregate + ZENDELORConstants.exbranchcode;
                                lcSubHO = ZENDELORConstants.bindsearchonbranch;
                                lcSubHO = lcSubHO + ZENDELORConstants.g_isearchonbranch + loLdcommon.gcFirmnumber + ZENDELORConstants.multitradercomparesec + loLdcommon.gcUserid + ZENDELORConstants.gcsinglequote;
                                lcSubHO = lcSubHO + ZENDELORConstants.exbranchcode;
                            }
                        }
                        else
                        {
                            // A login that is not a sub head office is limited to its own
                            // gcBranchcode in both fragments, and lcSubbranch stays empty.
                            lcSubHO = ZENDELORConstants.subhobranchcode + loLdcommon.gcBranchcode + ZENDELORConstants.gcquotesepc;
                            loSegregate = ZENDELORConstants.segregatebranchcode + loLdcommon.gcBranchcode + ZENDELORConstants.gcquotesepc;
                          
                        }
                    }
                }

                // The statement is built from fixed fragments with the run's values placed between
                // them. The fragment order must be kept because each value constant joins the
                // fragments around it.
                lcSqlstring = string.Empty;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect01;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect02;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect03;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect04;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect05;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect06;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect07;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect08;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect09;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect10;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect11;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect12;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect13;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect14;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect15;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect16;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect17;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect18;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect19;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect20;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect21;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect22;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect23;
                lcSqlstring += ZENDELORConstants.mtfoffsetselect24;
                // Firm number, financial year, escaped exchange code, end date and product code
                // are spliced in as text. Only the exchange code goes through EscapeSqlText; the
                // numeric and date values are formatted directly.
                lcSqlstring = lcSqlstring + ZENDELORConstants.bindrefno + loLdcommon.gcFirmnumber + ZENDELORConstants.gcquotesepc;
                lcSqlstring = lcSqlstring + ZENDELORConstants.financialyearsearch + loLdcommon.gnFinancialyear.ToString() + ZENDELORConstants.gcinquotereplace;
                lcSqlstring = lcSqlstring + ZENDELORConstants.exchseg + EscapeSqlText(tcExchcode) + ZENDELORConstants.gcquotesepc;
                lcSqlstring = lcSqlstring + ZENDELORConstants.dpdatecomparesec + tdEnddate.ToString(ZENDELORConstants.sss) + ZENDELORConstants.gcinquotemiddle;
                lcSqlstring = lcSqlstring + ZENDELORConstants.productcodesearch + tnProductcode.ToString() + ZENDELORConstants.gcinquotereplace;
                lcSqlstring += ZENDELORConstants.mtfoffsetfilter01;
                lcSqlstring += ZENDELORConstants.mtfoffsetfilter02;
                lcSqlstring += ZENDELORConstants.mtfoffsetfilter03;
                lcSqlstring += ZENDELORConstants.mtfoffsetfilter04;
                lcSqlstring += ZENDELORConstants.mtfoffsetfilter05;
                // The branch fragments are appended in a fixed order, sub-HO, then segregate, then
                // sub-branch, with empty fragments adding nothing.
                lcSqlstring = lcSqlstring + ZENDELORConstants._SEGREGATION + lcSubHO + loSegregate + lcSubbranch;
                lcSqlstring += ZENDELORConstants.depositoryaccount;
                lcSqlstring += ZENDELORConstants.dealeraccount;
                lcSqlstring += ZENDELORConstants.inbrack;
                lcSqlstring += ZENDELORConstants.applyonsegcompany;
                lcSqlstring += ZENDELORConstants.applyonsegdivision;
                // The adapter is stored on loLdcommon, replacing any earlier one, and it is the
                // one the finally block disposes.
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDatatable);
                // An empty result returns null with gcnorecord before any file is created, so no
                // file is left behind in this case.
                if (loDatatable.Rows.Count == 0) {
                    loLdcommon.gcErrormessage = ZENDELORConstants.gcnorecord;
                    if (loLdcommon.gcConn.State == ConnectionState.Open) {
                        loLdcommon.gcConn.Close();
                    }
                    loSeriesdata?.Rows?.Clear();
                    loSeriesdata?.Dispose();
                    loSetupdata?.Rows?.Clear();
                    loSetupdata?.Dispose();

                    lcSqlstring = null;
                    loDatatable?.Dispose();
                    loDatatable = null;
                    return null;
                }

                loDatatable.TableName = ZENDELORConstants.NDMTSPRD;

                // The name joins the folder, the trimmed exchange code, the product code and the
                // current time down to the second, using the separator constants and the extension
                // constant. Two runs for the same exchange and product within one second produce
                // the same name.
                var lcFilename = cFilepath + ZENDELORConstants.bindfilesmtfsep + tcExchcode.Trim() + ZENDELORConstants.bindnccfilesep + tnProductcode.ToString().Trim() + ZENDELORConstants.bindnccfilesep + DateTime.Now.ToString(ZENDELORConstants.g_ccdatetimeformatddMMyyyyHHmmss) +ZENDELORConstants.NDMTSPRDEXTN;

                // StreamWriter with a path replaces any existing file of that name.
                loFile = new StreamWriter(lcFilename);

                // These values hold the current account's state across rows: its two voucher
                // numbers and the running totals that become its closing lines.
                string lcFirstvoucherno = string.Empty;
                string lcSecondvoucherno = string.Empty;
                string lcAccountno = string.Empty;
                double lnFirstnetamount = 0;
                double lnSecondnetamount = 0;
                for (lnCnt = 0; lnCnt <= loDatatable.Rows.Count - 1; lnCnt++)
                {
                    // Groups are detected only by comparing with the previous row, so an account
                    // whose rows are not consecutive starts a new group, with new voucher numbers,
                    // each time it reappears.
                    if (lcAccountno != Convert.ToString(loDatatable.Rows[lnCnt][ZENDELORConstants.master_acno]))
                    {
                        // When the account changes, the previous account is closed with its
                        // offset-account lines before new numbers are taken. The check on
                        // lcAccountno skips this for the first row.
                        if (!string.IsNullOrEmpty(lcAccountno))
                        {
                            // The totals are rounded to two places before the test, so a net of
                            // 0.004 produces no closing line. A total is reset only when its line
                            // is written.
                            if (Math.Round(lnFirstnetamount, 2) != 0)
                            {
                                // The first voucher's closing line carries bindReferenceno, while
                                // its row lines carry bindReferencenoalt; the second voucher uses
                                // the reverse pairing.
                                loFile.WriteLine( lcFirstvoucherno + ZENDELORConstants.dptran + tdTransactiondate.ToString(ZENDELORConstants.sss) + ZENDELORConstants.dptran +  tcExchcode + ZENDELORConstants.dptranbranchcode + lcAccountno + ZENDELORConstants.dptranacno + tcOffsetaccount + ZENDELORConstants.dptran + Math.Round(lnFirstnetamount, 2).ToString()+ZENDELORConstants.bindReferenceno +tcNarrationline1 + ZENDELORConstants.dptran + tcNarrationline2 + ZENDELORConstants.dptran + tcNarrationline3 + ZENDELORConstants.dptran + tcNarrationline4 + ZENDELORConstants.inquote);

                                lnFirstnetamount = 0;
                            }
                            if (Math.Round(lnSecondnetamount, 2) != 0)
                            {
                                loFile.WriteLine( lcSecondvoucherno + ZENDELORConstants.dptran + tdTransactiondate.ToString(ZENDELORConstants.sss) + ZENDELORConstants.dptran + tcExchcode + ZENDELORConstants.dptranbranchcode + lcAccountno + ZENDELORConstants.dptranacno + tcOffsetaccount + ZENDELORConstants.dptran + Math.Round(lnSecondnetamount, 2).ToString() + ZENDELORConstants.bindReferencenoalt + tcNarrationline1  + ZENDELORConstants.dptran + tcNarrationline2 + ZENDELORConstants.dptran + tcNarrationline3 + ZENDELORConstants.dptran + tcNarrationline4 + ZENDELORConstants.inquote);
                                lnSecondnetamount = 0;
                            }
                        }

                        // The series-master table is reused for the counter result, and clearing
                        // its rows makes Rows[0] the counter row.
                        loSeriesdata.Clear();
                        lcSqlstring = ZENDELORConstants.selectbindrefno  + loLdcommon.gcFirmnumber + ZENDELORConstants.bindrefnoproc;
                        lcSqlstring = lcSqlstring + ZENDELORConstants.inquoteover + loLdcommon.gcFinancialyear + ZENDELORConstants.inquotereplace + EscapeSqlText(tcSeriescode)+ ZENDELORConstants.inquotereplace +   EscapeSqlText(tcSeriestag)  +  ZENDELORConstants.bindrefnobackend;
                        loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.Fill(loSeriesdata);
                        // If no counter row comes back, the file is closed and left on disk
                        // holding the lines written so far, and the method returns null with
                        // gcnorefnocounter.
                        if (loSeriesdata.Rows.Count == 0)
                        {
                            if (loFile != null)
                            {
                                loFile.Close();
                            }
                            loLdcommon.gcErrormessage = ZENDELORConstants.gcnorefnocounter;
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            loFile?.Dispose();
                            loSeriesdata?.Rows?.Clear();
                            loSeriesdata?.Dispose();
                            loSetupdata?.Rows?.Clear();
                            loSetupdata?.Dispose();

                            loFile = null;
                            lcSqlstring = null;
                            return null; 
                        }

                        // A DBNull or non-numeric count throws here and goes to the catch block.
                        // For series code JV and a count of 42, the voucher number is refnoseg +
                        // "JV   " + "0000042". PadRight and PadLeft never truncate, so longer
                        // codes or counts widen the number.
                        int lnMax = Convert.ToInt32(loSeriesdata.Rows[0][ZENDELORConstants.mvmaxcount]);
                        var lcCounter = lnMax.ToString().Trim();
                        lcFirstvoucherno = ZENDELORConstants.refnoseg + tcSeriescode.PadRight(5, ' ') + lcCounter.PadLeft(7, '0');

                        // The same counter statement is run a second time, and its result becomes
                        // the second voucher number.
                        loSeriesdata.Clear();
                        lcSqlstring = ZENDELORConstants.selectbindrefno + loLdcommon.gcFirmnumber + ZENDELORConstants.bindrefnoproc;

                        lcSqlstring = lcSqlstring + ZENDELORConstants.inquoteover + loLdcommon.gcFinancialyear + ZENDELORConstants.inquotereplace + EscapeSqlText(tcSeriescode) + ZENDELORConstants.inquotereplace + EscapeSqlText(tcSeriestag) + ZENDELORConstants.bindrefnobackend;

                        loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstring, loLdcommon.gcConn);
                        loLdcommon.moDataadapter.Fill(loSeriesdata);
                        if (loSeriesdata.Rows.Count == 0)
                        {
                            if (loFile != null)
                            {
                                loFile.Close();
                            }
                            loLdcommon.gcErrormessage = ZENDELORConstants.gcnorefnocounter;
                            if (loLdcommon.gcConn.State == ConnectionState.Open)
                            {
                                loLdcommon.gcConn.Close();
                            }
                            loFile?.Dispose();
                            loSeriesdata?.Rows?.Clear();
                            loSeriesdata?.Dispose();
                            loSetupdata?.Rows?.Clear();
                            loSetupdata?.Dispose();

                            loFile = null;
                            lcSqlstring = null;
                            return null; 
                        }

                        lnMax = Convert.ToInt32(loSeriesdata.Rows[0][ZENDELORConstants.mvmaxcount]);
                        lcCounter = lnMax.ToString().Trim();
                        lcSecondvoucherno = ZENDELORConstants.refnoseg + tcSeriescode.PadRight(5, ' ') + lcCounter.PadLeft(7, '0');

                        // The account is recorded only after both voucher numbers are obtained, so
                        // the next change test compares against an account that has both numbers.
                        lcAccountno = Convert.ToString( loDatatable.Rows[lnCnt][ZENDELORConstants.master_acno]);

                    }

                    // Each row with a non-zero amount adds one line under each voucher, with the
                    // raw amount text. For rows of 100.25, 0 and 49.75 in one account, the zero
                    // row is skipped and each total reaches 150, which is written as 150 in that
                    // account's closing lines.
                    if (Convert.ToDouble(loDatatable.Rows[lnCnt][ZENDELORConstants.dramount]) != 0)
                    {
                        loFile.WriteLine(lcFirstvoucherno + ZENDELORConstants.dptran + tdTransactiondate.ToString(ZENDELORConstants.sss) + ZENDELORConstants.dptran +  tcExchcode + ZENDELORConstants.dptranbranchcode + lcAccountno + ZENDELORConstants.dptranacno + Convert.ToString(loDatatable.Rows[lnCnt][ZENDELORConstants.scriptcode]) + ZENDELORConstants.dptran + Convert.ToString(loDatatable.Rows[lnCnt][ZENDELORConstants.dramount]) +  ZENDELORConstants.bindReferencenoalt + tcNarrationline1 + ZENDELORConstants.dptran + tcNarrationline2 + ZENDELORConstants.dptran + tcNarrationline3 + ZENDELORConstants.dptran + tcNarrationline4 + ZENDELORConstants.inquote);
                        lnFirstnetamount = lnFirstnetamount + Convert.ToDouble(loDatatable.Rows[lnCnt][ZENDELORConstants.dramount]);
                        loFile.WriteLine(lcSecondvoucherno + ZENDELORConstants.dptran + tdTransactiondate.ToString(ZENDELORConstants.sss) + ZENDELORConstants.dptran + tcExchcode + ZENDELORConstants.dptranbranchcode + lcAccountno + ZENDELORConstants.dptranacno + Convert.ToString(loDatatable.Rows[lnCnt][ZENDELORConstants.scriptcode]) + ZENDELORConstants.dptran + Convert.ToString(loDatatable.Rows[lnCnt][ZENDELORConstants.dramount]) + ZENDELORConstants.bindReferenceno  + tcNarrationline1 + ZENDELORConstants.dptran + tcNarrationline2 + ZENDELORConstants.dptran + tcNarrationline3 + ZENDELORConstants.dptran + tcNarrationline4 + ZENDELORConstants.inquote);
                        lnSecondnetamount = lnSecondnetamount + Convert.ToDouble(loDatatable.Rows[lnCnt][ZENDELORConstants.dramount]);
                    }
                }

                // The last account never meets an account change inside the loop, so its closing
                // lines are written here.
                if (Math.Round(lnFirstnetamount, 2) != 0)
                {
                    loFile.WriteLine( lcFirstvoucherno + ZENDELORConstants.dptran + tdTransactiondate.ToString(ZENDELORConstants.sss) + ZENDELORConstants.dptran +  tcExchcode + ZENDELORConstants.dptranbranchcode + lcAccountno + ZENDELORConstants.dptranacno + tcOffsetaccount + ZENDELORConstants.dptran + Math.Round(lnFirstnetamount, 2).ToString() + ZENDELORConstants.bindReferenceno + tcNarrationline1 + ZENDELORConstants.dptran + tcNarrationline2 + ZENDELORConstants.dptran + tcNarrationline3 + ZENDELORConstants.dptran + tcNarrationline4 + ZENDELORConstants.inquote);
                }
                if (Math.Round(lnSecondnetamount, 2) != 0)
                {
                    loFile.WriteLine( lcSecondvoucherno + ZENDELORConstants.dptran + tdTransactiondate.ToString(ZENDELORConstants.sss) + ZENDELORConstants.dptran + tcExchcode + ZENDELORConstants.dptranbranchcode + lcAccountno + ZENDELORConstants.dptranacno + tcOffsetaccount + ZENDELORConstants.dptran + Math.Round(lnFirstnetamount, 2).ToString() + ZENDELORConstants.bindReferencenoalt + tcNarrationline1 + ZENDELORConstants.dptran + tcNarrationline2 + ZENDELORConstants.dptran + tcNarrationline3 + ZENDELORConstants.dptran + tcNarrationline4 + ZENDELORConstants.inquote);
                }

                // Closing the writer flushes the buffered lines, which must happen before the file
                // name is handed back.
                if (loFile != null)
                {
                    loFile.Close();
                }
                // The file name is returned only now, after the file is complete.
                tcOutputfile = lcFilename;

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                loFile?.Dispose();
                loSeriesdata?.Rows?.Clear();
                loSeriesdata?.Dispose();
                loSetupdata?.Rows?.Clear();
                loSetupdata?.Dispose();

                loFile = null;
                lcSqlstring = null;

                // The success message carries the number of rows read, zero-amount rows included,
                // although those rows wrote no lines.
                loLdcommon.gcErrormessage = ZENDELORConstants.gcrecordfound + loDatatable.Rows.Count;
                // ToTable returns a new table built from the default view, so the caller gets a
                // separate copy of the query rows.
                loReturn = loDatatable.DefaultView.ToTable();
                return loReturn;
            }
            catch (Exception loException)
            {
                // Any failure, including null inputs, a short gcErrormessage or a bad counter
                // value, ends here: it builds a message with the method name and any line text
                // found, logs it with the last SQL statement, and returns null.
                string lcLinenumfound = string.Empty;
                if (Regex.IsMatch(loException.StackTrace, ZENDELORConstants.radatetimeformat))
                {
                    if (Regex.Match(loException.StackTrace, ZENDELORConstants.radatetimeformat).Index > 0)
                    {
                        // The line text is taken from six characters past the position where
                        // lineposition is found, and only when the regular expression matches at a
                        // position after the start of the stack trace.
                        lcLinenumfound = loException.StackTrace.Substring(loException.StackTrace.IndexOf(ZENDELORConstants.lineposition, 0) + 6);
                    }
                }

                loLdcommon.gcErrormessage = ZENDELORConstants.gcexceptionmsg + loException.Message + Environment.NewLine + ZENDELORConstants.gcfunctionname + System.Reflection.MethodBase.GetCurrentMethod().Name + ZENDELORConstants.gclinenumber + lcLinenumfound;

                // lcSqlstring holds the last statement built, so the log shows the query or
                // counter call that was running when the exception occurred.
                loLdcommon.WriteToErrorLog(System.Reflection.MethodBase.GetCurrentMethod().Name, loException.StackTrace, loLdcommon.gcErrormessage, "", ZENDELORConstants.gnulltype, lcSqlstring);
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The out parameter is reset so a failed run never reports a file name, even if a
                // file was created before the exception.
                tcOutputfile = null;

                return null; 
            }
            finally
            {
                // This runs on every exit, including the validation returns, so loLdcommon always
                // ends with no adapter and no connection.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Each single quote is replaced with two, so O'Neil becomes O''Neil inside a quoted SQL
        /// literal. A null value returns null through the ?. operator, and the concatenation then
        /// adds nothing for it.
        /// </summary>
        private static string EscapeSqlText(string tcValue)
        {
            return tcValue?.Replace("'", "''");
        }

    }
}
