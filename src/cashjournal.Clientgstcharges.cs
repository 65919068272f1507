/*
 * Fetches the GST charge rows of one client for the current firm from Oracle and returns them as a
 * DataTable, or null on failure with the reason left in loLdcommon.gcErrormessage.
 * Clientgstcharges first checks that the shared connection is open and that the process bitness
 * fits the OS. It then builds optional branch and family IN-lists as bind parameters from the
 * loLdcommon arrays, and assembles one SELECT whose WHERE clause varies with whether a service
 * state was given. The finally block disposes both the adapter and loLdcommon.gcConn and sets them
 * to null, so every call uses up the caller's connection.
 */
namespace cashandjournal
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Ldcommon;

    /// <summary>
    /// Represents the cashjournal class for managing client GST charges in an Oracle database.
    /// </summary>
    public partial class cashjournal : BLL.BllDisposable
    {
        /// <summary>
        /// Retrieves client GST charges from the Oracle database, filtering by client code and service state.
        /// </summary>
        /// <param name="loLdcommon">The ldclasslibrary instance containing connection and branch information.</param>
        /// <param name="tcClientcode">The client code to filter results by.</param>
        /// <param name="tcServicestate">The service state to filter results by.</param>
        /// <returns>A DataTable containing the matching client GST charge records, or null if an error occurs.</returns>
        public DataTable Clientgstcharges(ldclasslibrary loLdcommon, string tcClientcode, string tcServicestate)
        {
            // Declared outside the try so the catch block can pass the SQL text built so far to
            // the error log.
            string SQLQUERY = string.Empty;
            try
            {
                // The method never opens the connection itself; the caller must hand it over
                // already open. Even on this early return the finally block still disposes gcConn.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Unable to open database connection. Contact Helpdesk.";
                    return null;
                }

                // A 32-bit process on a 64-bit OS is refused with a message and a null result. On
                // a 32-bit OS, or in a 64-bit process, execution continues.
                if (Environment.Is64BitOperatingSystem)
                {
                    if (!Environment.Is64BitProcess)
                    {
                        loLdcommon.gcErrormessage = "Error loading DLL's";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }

                        return null;
                    }
                }

                // Both filter fragments start empty and are appended to the query unchanged. Any
                // branch id whose first character is not "F", and the exact value F00000000,
                // therefore add no branch restriction at all.
                string lcBranchfilter = "";
                string lcFamilyfilter = "";
                // Holds every branch and family bind parameter created below. They are added to
                // the command only after the SQL text is complete.
                List<Oracle.ManagedDataAccess.Client.OracleParameter> loBranchparams = new List<Oracle.ManagedDataAccess.Client.OracleParameter>();

                // Substring(0, 1) requires gcBranchid to be non-empty; an empty string throws here
                // and ends up in the catch block.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "F")
                {
                    if (loLdcommon.gcBranchid != "F00000000")
                    {
                        // When gnSubho is 1, the code restricts to a set of branches. Otherwise it
                        // restricts to the single branch code (see the else at the end).
                        if (loLdcommon.gnSubho == 1)
                        {
                            int i;
                            // Small lists (75 entries or fewer), or any list when
                            // gnIndividuallogin is 1, become an explicit IN-list of bind
                            // variables. Larger lists fall through to the database function
                            // CBR_BRANCODE_TO_USER instead.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcBranchfilter = " and cgc.clgbrc in ( ";

                                // Each entry gets its own named parameter subbranchho0,
                                // subbranchho1 and so on. A comma is appended only when the next
                                // entry is non-blank. The first blank entry closes the list and
                                // stops the loop, so later entries are ignored. Example:
                                // {"A","B",""} yields " and cgc.clgbrc in (  :subbranchho0,
                                // :subbranchho1)" with two parameters.
                                for (i = 0; i <= loLdcommon.gaSubbranchho.Length - 1; i++)
                                {
                                    lcBranchfilter = lcBranchfilter + " :subbranchho" + i;
                                    loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("subbranchho" + i, loLdcommon.gaSubbranchho[i]));
                                    if (i + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                                    {
                                        if (loLdcommon.gaSubbranchho[i + 1].Trim() != string.Empty)
                                        {
                                            lcBranchfilter += ",";
                                        }
                                        else
                                        {
                                            lcBranchfilter += ")";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        lcBranchfilter += ")";
                                    }
                                }

                                // A family-style list is built only when at least one of these
                                // eight flags is 1. It is ANDed with the branch list, so a row
                                // must satisfy both.
                                if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                                {
                                    // Resetting i is redundant because the for loop initialises
                                    // it, but it is harmless.
                                    i = 0;
                                    lcFamilyfilter += " and cgc.clgbrc in ( ";

                                    // The same comma/close/break rule as the branch loop applies
                                    // to gaSubbranchcode. The value bound for each entry is the
                                    // code with a one-letter prefix chosen by the first flag that
                                    // is 1, checked in the order of the if/else chain below.
                                    for (i = 0; i <= loLdcommon.gaSubbranchcode.Length - 1; i++)
                                    {
                                        // The family flag binds the code as it is, without a
                                        // prefix, so it matches stored branch codes directly.
                                        if (loLdcommon.gnFamilyfilter == 1)
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :family" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("family" + i, loLdcommon.gaSubbranchcode[i]));
                                        }
                                        else if (loLdcommon.gnSubFamilyfilter == 1)
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :family" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("family" + i, "P" + loLdcommon.gaSubbranchcode[i]));
                                        }
                                        else if (loLdcommon.gnDealerfilter == 1)
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :family" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("family" + i, "D" + loLdcommon.gaSubbranchcode[i]));
                                        }
                                        else if (loLdcommon.gnCurDealerfilter == 1)
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :family" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("family" + i, "C" + loLdcommon.gaSubbranchcode[i]));
                                        }
                                        else if (loLdcommon.gnCrossdealerfilter == 1)
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :familyd" + i + ", :familys" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("familyd" + i, "D" + loLdcommon.gaSubbranchcode[i]));
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("familys" + i, "S" + loLdcommon.gaSubbranchcode[i]));
                                        }
                                        else if (loLdcommon.gnTeamleaderfilter == 1)
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :family" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("family" + i, "M" + loLdcommon.gaSubbranchcode[i]));
                                        }
                                        else if (loLdcommon.gnIntroducerfilter == 1)
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :family" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("family" + i, "I" + loLdcommon.gaSubbranchcode[i]));
                                        }
                                        else
                                        {
                                            lcFamilyfilter = lcFamilyfilter + " :family" + i;
                                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("family" + i, "R" + loLdcommon.gaSubbranchcode[i]));
                                        }

                                        // The list is closed either here, when the last array
                                        // element is reached, or at the first blank element that
                                        // follows. This mirrors the branch loop above.
                                        if (i + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                                        {
                                            if (loLdcommon.gaSubbranchcode[i + 1].Trim() != string.Empty)
                                            {
                                                lcFamilyfilter += ",";
                                            }
                                            else
                                            {
                                                lcFamilyfilter += ")";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            lcFamilyfilter += ")";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For larger lists the branch check is delegated to
                                // CBR_BRANCODE_TO_USER, which must return 'Y' for the row's
                                // branch. Rows whose branch is F00000000 are kept as well. Only
                                // userid is bound here; :firmnumber is bound later together with
                                // the main query parameters.
                                lcBranchfilter = " and (";
                                lcBranchfilter = lcBranchfilter + "CBR_BRANCODE_TO_USER(cgc.clgbrc,:firmnumber,:userid";
                                loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("userid", loLdcommon.gcUserid));
                                lcBranchfilter += ")='Y' OR cgc.clgbrc='F00000000')";
                            }
                        }
                        else
                        {
                            // Without gnSubho the result is limited to exactly one branch,
                            // loLdcommon.gcBranchcode. No family filter is applied in this case.
                            lcBranchfilter = " and cgc.clgbrc = :branchcode";
                            loBranchparams.Add(new Oracle.ManagedDataAccess.Client.OracleParameter("branchcode", loLdcommon.gcBranchcode));
                        }
                    }
                }

                SQLQUERY = string.Empty;
                // DISTINCT collapses identical rows that the outer joins below can produce when a
                // joined table has several matching rows.
                SQLQUERY += "select distinct ";
                SQLQUERY += " cgc.clgbrc as cbrco ";
                SQLQUERY += " , cgc.clgtyp as cctyp ";
                SQLQUERY += " ,cgc.clgacc as cacno";
                SQLQUERY += " ,cbr.cbrnam as cbrna";
                // The GSTIN shown comes from ca.caggstin when it is not blank; otherwise it comes
                // from cc.ccccgstin.
                SQLQUERY += " ,case when trim(ca.caggstin) is null then";
                SQLQUERY += " cc.ccccgstin else ca.caggstin end as cggstin";
                // Uses ca.caprsi as the client id when ca.caclci is blank and caprsi is not;
                // otherwise it takes cvf.cvfclientcode. In Oracle an all-blank string trims to
                // NULL, so blank values count as missing.
                SQLQUERY += " ,case when (trim(ca.caclci) is null and trim(ca.caprsi) is not null) then";
                SQLQUERY += " ca.caprsi else";
                SQLQUERY += " cvf.cvfclientcode end as caclci";
                // The name falls back to ca.caclien only when the family name is blank and caclien
                // has a value; otherwise cvf.cvfclientname is returned, even if it is null.
                SQLQUERY += " ,case when (trim(cvf.cvfclientname) is null and trim(ca.caclien) is not null)then";
                SQLQUERY += " ca.caclien else ";
                SQLQUERY += " cvf.cvfclientname end as caacna";
                // Both description columns come from database functions that receive the firm
                // number. They add a :firmnumber occurrence that the single firmnumber parameter
                // must satisfy.
                SQLQUERY += " ,GST_SERVICETAX_DESCRIPTION(cgc.CLGGSTCODE,cgc.clgbrc,:firmnumber) as gstrate ";
                SQLQUERY += " ,GST_SERVICESTATE_TO_SERVICESTATE_NAME(cb.cbrcode,:firmnumber) service_statename";
                SQLQUERY += "  ,  cgc.clgtravelcharge , cgc.clgbrokcharge , cgc.clginscharge  , cgc.clgrtacharge, cgc.clgpropcharge , cgc.clgvatcharge , cgc.clgbrokfee , ";
                SQLQUERY += "  cgc.clgsbcess  ,cgc.clgkkcess , cgc.clgigst , cgc.clgsgst , cgc.clgcgst , cgc.clgstax , cgc.clgecess , cgc.clgplmch , cgc.clgsgsttax , cgc.clgcgsttax , cgc.clgigsttax , cgc.clgutsgsttax , ";
                SQLQUERY += "  cgc.CLGTAXDEDUCTED , cgc.CLGINVOICENUMBER , cgc.CLGINVOICEDATE ";
                // The inner joins to cbrmst and cllmst drop charge rows that lack a matching
                // branch or client master row. The left outer joins keep rows even when cbomst,
                // capmst, cvtfamily or cnsmst have no match, leaving those columns null.
                SQLQUERY += "  FROM  cllgstcharges cgc";
                SQLQUERY += "  inner join cbrmst cbr ";
                SQLQUERY += "  on cbr.cbrcode=cgc.clgbrc";
                SQLQUERY += "  inner join cllmst cl ";
                SQLQUERY += "  on cl.cllfno=cgc.clgfno ";
                SQLQUERY += "  and cl.cllaccn=cgc.clgacc ";
                SQLQUERY += "  and cl.clltype=cgc.clgtyp ";
                SQLQUERY += "  left outer join cbomst cb on cb.cbofno = cgc.clgfno ";
                SQLQUERY += "  left outer join capmst ca ";
                SQLQUERY += "  on ca.capfno=cgc.clgfno  ";
                SQLQUERY += "  and ca.capaccn=cgc.clgacc  ";
                SQLQUERY += "  and ca.captype=cgc.clgtyp  ";
                SQLQUERY += "  left outer join cvtfamily cvf ";
                SQLQUERY += "  on  cvf.cvfFno=cl.cllFno ";
                SQLQUERY += "  and cvf.cvfClientCode = ca.capclcd ";
                SQLQUERY += "  left outer join cnsmst cc ";
                SQLQUERY += "  on cc.CCCFIRMNUMBER=cgc.CLGFNO";
                SQLQUERY += "  and cc.CCCClient=cgc.CLGACC";
                SQLQUERY += "  and cc.CCCTYPE=cgc.clgtyp";
                // "1=1" lets every later condition start with "and" regardless of which optional
                // filters are appended.
                SQLQUERY += "  WHERE 1=1 ";

                // With no service state, two ANDed groups of alternatives are applied. Each
                // alternative combines whether a GSTIN exists (ca first, then cc, else '0') with a
                // GST code greater than zero and/or positive GST or IGST amounts. The second
                // group's first alternative also requires the charge branch to differ from
                // cgc.clservicestate.
                if (string.IsNullOrEmpty(tcServicestate))
                {
                    SQLQUERY += "  and ( ";
                    SQLQUERY += "       ( ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "        and ifnull(cl.cllgstin,'0')!='0' and cgc.clggstcode>0   and cgc.clgigst>0 ";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        ( ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "        and ifnull(cl.cllgstin,'0')='0' AND cgc.clggstcode>0  and  ( cgc.clggst>0  or cgc.clgigst>0 )";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        (   ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "        and cgc.clggstcode>0 and cgc.clgigst>0 ";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        (  ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += "        and cgc.clggstcode>0   and cgc.clgigst>0 ";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        (  ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += "        and   (cgc.clggst>0  or cgc.clgigst>0 )";
                    SQLQUERY += "        )   ";
                    SQLQUERY += "    ) ";
                    SQLQUERY += "  and (  ";
                    SQLQUERY += "    (cgc.clgbrc<>  cgc.clservicestate  ";
                    SQLQUERY += "   and  ";
                    SQLQUERY += "   ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0'   ";
                    SQLQUERY += "   and ifnull(cl.cllgstin,'0')!='0'  ";
                    SQLQUERY += "   and cgc.clgigst>0   ";
                    SQLQUERY += "   )  ";
                    SQLQUERY += "   or ";
                    SQLQUERY += "   ( ";
                    SQLQUERY += "   ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0'  ";
                    SQLQUERY += "  and ifnull(cl.cllgstin,'0')='0'   ";
                    SQLQUERY += "  AND  ( cgc.clggst>0  or";
                    SQLQUERY += "  cgc.clgigst>0 )";
                    SQLQUERY += "  ) ";
                    SQLQUERY += "  or (   ";
                    SQLQUERY += "  ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "     and cgc.clgigst>0   ";
                    SQLQUERY += "  )  ";
                    SQLQUERY += "  or  ";
                    SQLQUERY += "  ( ";
                    SQLQUERY += "   ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += "   and cgc.clgigst>0   ";
                    SQLQUERY += "  ) ";
                    SQLQUERY += "  or ( ";
                    SQLQUERY += " ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += " and  (cgc.clggst>0  or cgc.clgigst>0 )";
                    SQLQUERY += " ) ";
                    SQLQUERY += " ) ";
                }
                else
                {
                    // With a service state, the same alternatives are used, but each one
                    // additionally requires the branch master code to differ from :servicestate
                    // while cb.cbrcode equals it. Every occurrence binds to the one servicestate
                    // parameter added later.
                    SQLQUERY += "  and ( ";
                    SQLQUERY += "       ( ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "        and ifnull(cl.cllgstin,'0')!='0' and cgc.clggstcode>0   and cgc.clgigst>0 ";
                    SQLQUERY += "        and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        ( ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "        and ifnull(cl.cllgstin,'0')='0' AND cgc.clggstcode>0  and  ( cgc.clggst>0  or cgc.clgigst>0 )";
                    SQLQUERY += "        and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        (   ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "        and cgc.clggstcode>0 and cgc.clgigst>0 ";
                    SQLQUERY += "        and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        (  ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += "        and cgc.clggstcode>0   and cgc.clgigst>0 ";
                    SQLQUERY += "        and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "        ) ";
                    SQLQUERY += "        or ";
                    SQLQUERY += "        (  ";
                    SQLQUERY += "        ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += "        and   (cgc.clggst>0  or cgc.clgigst>0 )";
                    SQLQUERY += "        and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "        )   ";
                    SQLQUERY += "    ) ";
                    SQLQUERY += "  and (  ";
                    SQLQUERY += "    (cgc.clgbrc<>  cgc.clservicestate  ";
                    SQLQUERY += "   and  ";
                    SQLQUERY += "   ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0'   ";
                    SQLQUERY += "   and ifnull(cl.cllgstin,'0')!='0'  ";
                    SQLQUERY += "   and cgc.clgigst>0   ";
                    SQLQUERY += "   and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "   )  ";
                    SQLQUERY += "   or ";
                    SQLQUERY += "   ( ";
                    SQLQUERY += "   ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0'  ";
                    SQLQUERY += "  and ifnull(cl.cllgstin,'0')='0'   ";
                    SQLQUERY += "  AND  ( cgc.clggst>0  or";
                    SQLQUERY += "  cgc.clgigst>0 )";
                    SQLQUERY += "  and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "  ) ";
                    SQLQUERY += "  or (   ";
                    SQLQUERY += "  ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))='0' ";
                    SQLQUERY += "     and cgc.clgigst>0   ";
                    SQLQUERY += "  and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "  )  ";
                    SQLQUERY += "  or  ";
                    SQLQUERY += "  ( ";
                    SQLQUERY += "   ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += "   and cgc.clgigst>0   ";
                    SQLQUERY += "  and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += "  ) ";
                    SQLQUERY += "  or ( ";
                    SQLQUERY += " ifnull(ca.caggstin,ifnull(cc.ccccgstin,'0'))!='0' ";
                    SQLQUERY += " and  (cgc.clggst>0  or cgc.clgigst>0 )";
                    SQLQUERY += "  and cbr.cbrcode<>  :servicestate and cb.cbrcode=:servicestate";
                    SQLQUERY += " ) ";
                    SQLQUERY += " ) ";
                }

                // Firm number and client code always restrict the result; the branch and family
                // fragments built earlier are appended after them.
                SQLQUERY += " and cgc.clgfno = :firmnumber";
                SQLQUERY += " and cl.cllaccn = :clientcode";
                SQLQUERY = SQLQUERY + " " + lcBranchfilter + " " + lcFamilyfilter;
                SQLQUERY += " ";
                // The sort uses the column aliases branch name and client name.
                SQLQUERY += " ORDER BY cbrna,caacna ";

                DataTable m_DataTable = new DataTable();
                // The adapter's select command runs on the caller's connection. Parameters are
                // attached next, after the text is final.
                Oracle.ManagedDataAccess.Client.OracleDataAdapter loAdapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(SQLQUERY, loLdcommon.gcConn);
                // Name binding is required because parameters are added in a different order than
                // they appear in the text, and :firmnumber and :servicestate occur several times.
                // Positional binding would mismatch them.
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.Add("firmnumber", loLdcommon.gcFirmnumber);
                loAdapter.SelectCommand.Parameters.Add("clientcode", tcClientcode);
                foreach (Oracle.ManagedDataAccess.Client.OracleParameter loBranchparam in loBranchparams)
                {
                    loAdapter.SelectCommand.Parameters.Add(loBranchparam);
                }
                // servicestate is bound only when the SQL text actually contains it, i.e. in the
                // non-empty service-state branch.
                if (!string.IsNullOrEmpty(tcServicestate))
                {
                    loAdapter.SelectCommand.Parameters.Add("servicestate", tcServicestate);
                }

                // Stored on the shared object so the finally block can dispose it whatever path
                // the method takes.
                loLdcommon.moDataadapter = loAdapter;

                loLdcommon.moDataadapter.Fill(m_DataTable);
                m_DataTable.TableName = "ClientgstchargesList";

                // The connection is closed right after the fill; the finally block then disposes
                // it as well.
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                SQLQUERY = null;

                // The row count is reported through gcErrormessage even on success, e.g. "Total
                // number of Records fetched is : 12".
                loLdcommon.gcErrormessage = "Total number of Records fetched is : " + m_DataTable.Rows.Count.ToString();
                // The caller receives a new table produced from the default view, not m_DataTable
                // itself.
                return m_DataTable.DefaultView.ToTable();
            }
            catch (Exception ex)
            {
                // Tries to pull a line number out of the stack trace. It takes everything from six
                // characters after the first "line" to the end of the trace, and leaves it empty
                // when "line" is absent or at position 0.
                string lcLineno = string.Empty;
                if (Regex.IsMatch(ex.StackTrace, "line"))
                {
                    if (Regex.Match(ex.StackTrace, "line").Index > 0)
                    {
                        lcLineno = ex.StackTrace.Substring(ex.StackTrace.IndexOf("line", 0) + 6);
                    }
                }

                loLdcommon.gcErrormessage = "Error while fetching Records. " + ex.Message + Environment.NewLine + "Method:" + MethodBase.GetCurrentMethod().Name + ",Line:" + lcLineno;
                // The log entry includes the SQL text as far as it was built. It is null if the
                // failure came after the successful fill, where SQLQUERY was cleared.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, string.Empty, " ", SQLQUERY);

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                return null;
            }
            finally
            {
                // The finally block runs after every return, including the early ones. It disposes
                // the adapter and the connection and nulls gcConn, so the caller must supply a new
                // open connection before the next call.
                if (loLdcommon.moDataadapter != null)
                {
                    loLdcommon.moDataadapter.Dispose();
                }

                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }
    }
}
