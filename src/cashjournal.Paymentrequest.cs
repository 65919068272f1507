/*
 * Builds and runs one Oracle query that lists clients for a payment request, returning the rows as
 * a DataTable named PaymentList, or null on failure. Paymentrequest first checks the shared
 * connection and the process bitness on loLdcommon. It then turns the session's branch, subbroker
 * and hierarchy settings into SQL fragments, and turns the caller's joined selections into bind
 * parameters through BindList, which appends them to one shared parameter list. The fragments are
 * spliced into a CTE followed by up to six UNION ALL branches with one column layout, sorted by
 * client code and name. Status and row count come back through loLdcommon.gcErrormessage, and
 * every exit disposes the adapter and connection held by loLdcommon, so each call consumes that
 * connection.
 */
using BLL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace cashandjournal
{
    public partial class cashjournal : BllDisposable
    {

        /// <summary>
        /// Returns the client payment list, or null when the connection is not open, when a 32-bit
        /// process runs on a 64-bit OS, or when any step throws; gcErrormessage then holds the
        /// reason, or the row count on success. tdFirstdate, tdSeconddate and tdThirdddate feed
        /// LEDGER, LEDGER1 and LEDGER2 in the date-based branches. tnIncludemargin is the lowest
        /// accepted FN_TOP_MARGIN value, tnClearbalance = 1 keeps only balances below zero, and
        /// tnAngleselection = 1 adds the CLIENT_SLAVE_LIST conditions and branch. Firm, category,
        /// product, NBFC and branch selections are joined strings, as split by BindList.
        /// </summary>
        public System.Data.DataTable Paymentrequest(string tcFirmselection, string tcCodeSelection, DateTime tdFirstdate, DateTime tdSeconddate, DateTime tdThirdddate,
                                                  string tcPaycategory, string tcProducts, int tnEntirebranch, string tcBranch, string tcNbfcclient,
                                                  Ldcommon.ldclasslibrary loLdcommon, int tnIntraday, int tnIncludemargin, int tnIgnoresubbroker, int tnAngleselection, string tcClientcode, int tnClearbalance)
         {
            // Declared outside the try so the catch block can pass the SQL built so far to the
            // error log.
            String lcSql = string.Empty;
            try
            {
                // Fails fast instead of letting the adapter open the connection; the finally block
                // still runs, so even this early null return disposes loLdcommon.gcConn and sets
                // it to null.
                if (loLdcommon.gcConn.State != System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Available";
                    return null;
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    // The switch expression is the constant true, so only the first case ever
                    // runs: on a 64-bit OS a 32-bit process is refused, while on a 32-bit OS no
                    // check is made.
                    switch (1 == 1)
                    {
                        case true: if (!Environment.Is64BitProcess)
                            {
                                loLdcommon.gcErrormessage = "Invalid start of module, please start from .Net 6.000 (Based on Client Setup) (err Ver.6).";
                                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                                {
                                    loLdcommon.gcConn.Close();
                                }

                                return null;
                            }
                            break;
                        default:
                            break;
                    }
                }


                // Filled by the adapter; the caller receives a new table made from its default
                // view, not this instance.
                System.Data.DataTable dt = new System.Data.DataTable();

                // Each fragment begins with its own and/AND so it can be appended straight after
                // an existing condition, and stays empty when its selection is blank; each is
                // spliced only into the branches whose aliases it names.
                String lcFilter = string.Empty;
                String lcCodingFilter = string.Empty;
                String lcStatusFilter = string.Empty;
                String lcProductsFilter = string.Empty;
                String lcCategoryFilter = string.Empty;
                String lcNbfcFilter = string.Empty;
                String lcBack = string.Empty;
                String lcBranchFilter = string.Empty;
                // lcCodeSelection uses alias A and goes into the CL CTE; lcExtraFiler uses alias B
                // and goes into the third branch; lcMasterExtraFiler uses the BR and M aliases,
                // which only the third branch joins.
                String lcCodeSelection = "";
                String lcExtraFiler = "";
                String lcMasterExtraFiler = "";
                // Shared accumulator for every bind parameter; BindList appends to it, and because
                // BindByName is set later the order of additions does not matter.
                List<OracleParameter> loParams = new List<OracleParameter>();
                // The firm list is bound once as pFirm0, pFirm1 and so on, and the same
                // placeholder text is reused by lcFilter, lcCodingFilter and lcStatusFilter, which
                // works because parameters are bound by name.
                String lcFirmList = tcFirmselection.Trim() == String.Empty ? string.Empty : BindList(tcFirmselection, "pFirm", loParams);

                if (!string.IsNullOrEmpty(tcClientcode))
                {
                    // One parameter serves every :pClientcode placeholder added later in the CTE,
                    // the first branch and the third branch.
                    loParams.Add(new OracleParameter("pClientcode", OracleDbType.Varchar2, tcClientcode, ParameterDirection.Input));
                }

                // Only branch ids starting with A, other than ABC, get subbroker restrictions;
                // every other id leaves lcCodeSelection and lcExtraFiler empty. An empty
                // gcBranchid makes Substring throw, which ends in the catch and a null return.
                if (loLdcommon.gcBranchid.Substring(0, 1) == "A")
                {
                    if (loLdcommon.gcBranchid != "ABC")
                    {
                        if (loLdcommon.gnSubho == 1)
                        {
                            int lnCount = 0;
                            // Up to 75 subbroker entries, or any number for an individual login,
                            // are listed one by one; a longer list is replaced by a match on
                            // ISLINKID and USER_ID for the logged-in firm and user.
                            if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
                            {
                                lcCodeSelection = " and (";
                                lcExtraFiler = " and (";

                                lnCount = 0;
                                // Builds one equality per entry joined by OR, checking the next
                                // entry before deciding: a blank next entry closes the parenthesis
                                // and stops the loop. For entries S1, S2 and a blank, the result
                                // is ' and ( A.SUBBROKER = 'S1' OR  A.SUBBROKER = 'S2')'.
                                for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchho.Length - 1; lnCount++)
                                {
                                    lcCodeSelection = lcCodeSelection + " A.SUBBROKER = '" + loLdcommon.gaSubbranchho[lnCount] + "'";
                                    lcExtraFiler = lcExtraFiler + " B.SUBBROKER = '" + loLdcommon.gaSubbranchho[lnCount] + "'";
                                    if ((lnCount + 1) <= (loLdcommon.gaSubbranchho.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchho[lnCount + 1].Trim() != string.Empty)
                                        {
                                            lcCodeSelection = lcCodeSelection + " OR ";
                                            lcExtraFiler = lcExtraFiler + " OR ";
                                        }
                                        else
                                        {
                                            lcCodeSelection = lcCodeSelection + ")";
                                            lcExtraFiler = lcExtraFiler + ")";
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same pair of fragments as the list form, keyed by firm number
                                // and login instead of subbroker codes.
                                lcCodeSelection = " and( ";
                                lcCodeSelection = lcCodeSelection + " A.ISLINKID = '" + loLdcommon.gcFirmnumber + "' and A.USER_ID = '" + loLdcommon.gcUserid + "'";
                                lcCodeSelection = lcCodeSelection + " )";

                                lcExtraFiler = " and ( ";
                                lcExtraFiler = lcExtraFiler + " B.ISLINKID = '" + loLdcommon.gcFirmnumber + "' and B.USER_ID = '" + loLdcommon.gcUserid + "'";
                                lcExtraFiler = lcExtraFiler + " )";
                            }

                            // Runs when any hierarchy flag is set; the column compared is chosen
                            // for each entry by the first set flag in the else-if chain below.
                            if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 ||
                               loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                            {
                                lnCount = 0;

                                lcMasterExtraFiler = lcMasterExtraFiler + " AND (";

                                lnCount = 0;
                                // Same OR joining and blank-entry stop as the subbroker loop, here
                                // over gaSubbranchcode.
                                for (lnCount = 0; lnCount <= loLdcommon.gaSubbranchcode.Length - 1; lnCount++)
                                {
                                    if (loLdcommon.gnFamilyfilter == 1)
                                    {
                                        lcMasterExtraFiler = lcMasterExtraFiler + " BR.CEO = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }
                                    else if (loLdcommon.gnSubFamilyfilter == 1)
                                    {
                                        lcMasterExtraFiler = lcMasterExtraFiler + " BR.ODD_LOT_BROKER = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }
                                    else if (loLdcommon.gnDealerfilter == 1)
                                    {
                                        lcMasterExtraFiler = lcMasterExtraFiler + " M.INSURANCE_CODE = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }
                                    else if (loLdcommon.gnCurDealerfilter == 1)
                                    {
                                        lcMasterExtraFiler = lcMasterExtraFiler + " M.BROKERAGE_PER_DELVRY_CURCY = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }
                                    else if (loLdcommon.gnCrossdealerfilter == 1)
                                    {
                                        // Cross-dealer matches either dealer column, so each entry
                                        // contributes two OR-ed equalities.
                                        lcMasterExtraFiler = lcMasterExtraFiler + " M.INSURANCE_CODE = '" + loLdcommon.gaSubbranchcode[lnCount] + "' OR M.BROKERAGE_PER_DELVRY_CURCY = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }
                                    else if (loLdcommon.gnTeamleaderfilter == 1)
                                    {
                                        lcMasterExtraFiler = lcMasterExtraFiler + " M.BRANCH_CD = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }
                                    else if (loLdcommon.gnIntroducerfilter == 1)
                                    {
                                        lcMasterExtraFiler = lcMasterExtraFiler + " M.RISK_RATIONALE = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }
                                    else
                                    {
                                        // Reached only when none of the seven earlier flags is
                                        // set, which under the outer condition means
                                        // gnRelationshipfilter is 1.
                                        lcMasterExtraFiler = lcMasterExtraFiler + " M.REGION_CD = '" + loLdcommon.gaSubbranchcode[lnCount] + "'";
                                    }

                                    if ((lnCount + 1) <= (loLdcommon.gaSubbranchcode.Length - 1))
                                    {
                                        if (loLdcommon.gaSubbranchcode[lnCount + 1].Trim() != string.Empty)
                                        {
                                            lcMasterExtraFiler = lcMasterExtraFiler + " OR ";
                                        }
                                        else
                                        {
                                            lcMasterExtraFiler = lcMasterExtraFiler + ")";
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without sub-HO rights the user is limited to their own branch code
                            // as subbroker, in both the CTE and the third branch.
                            lcCodeSelection = " and (A.SUBBROKER IN ('" + loLdcommon.gcBranchcode + "'))";
                            lcExtraFiler = " and B.SUBBROKER = '" + loLdcommon.gcBranchcode + "'";
                        }
                    }
                }

                // lcBack opens a quoted literal that is closed by the quote appended wherever it
                // is used, in the second and third branches; for Dormant the condition reads
                // BACK_OFF_FLAG = 'D'.
                if (tcCodeSelection.Trim() == "Dormant")
                {
                    lcBack = "D";
                }
                lcBack = " and BACK_OFF_FLAG = '" + lcBack.Trim();

                if (!(tcFirmselection.Trim() == String.Empty))
                {
                    lcFilter = lcFilter + " And ISLINKID IN ( " + lcFirmList + ")";
                }

                if (!(tcFirmselection.Trim() == String.Empty))
                {
                    lcCodingFilter = lcCodingFilter + " and A.coding_status in ( " + lcFirmList + ")";
                }

                // Unlike the other two firm filters, the status filter falls back to the logged-in
                // firm number when no firm is selected, so the fourth branch always carries a firm
                // condition.
                if (!(tcFirmselection.Trim() == String.Empty))
                {
                    lcStatusFilter = lcStatusFilter + " and A.client_type_1 in ( " + lcFirmList + ")";
                }
                else
                {
                    lcStatusFilter = lcStatusFilter + " and A.ISLINKID = '" + loLdcommon.gcFirmnumber + "'";
                }

                // The category and NBFC filters name the E alias and are used only in the third
                // branch; the products filter names D and is used in the first and third.
                if (!(tcPaycategory.Trim() == String.Empty))
                {
                    lcCategoryFilter = lcCategoryFilter + " and PAYIN_CATEGORY in ( " + BindList(tcPaycategory, "pCategory", loParams) + ")";
                }

                if (!(tcProducts.Trim() == String.Empty))
                {
                    lcProductsFilter = lcProductsFilter + " and D.product_type In ( " + BindList(tcProducts, "pProduct", loParams) + ") ";
                }

                if (!(tcNbfcclient.Trim() == String.Empty))
                {
                    lcNbfcFilter = lcNbfcFilter + " and E.category In ( " + BindList(tcNbfcclient, "pNbfc", loParams) + ")";
                }

                // A branch filter applies only when the caller does not ask for the entire branch
                // and gives at least one branch code.
                if (tnEntirebranch == 0)
                {
                    if (!(tcBranch.Trim() == String.Empty))
                    {
                        lcBranchFilter = lcBranchFilter + " and branch_code In ( " + BindList(tcBranch, "pBranch", loParams) + ")";
                    }
                }

                lcSql = "";
                // CL gathers client details with subbroker name, IDs, address and reference
                // number, excluding margin-trading clients; the code selection, client code and
                // coding-status filters narrow it before either branch built on it reads it.
                lcSql = lcSql + " WITH CL AS (SELECT A.CLIENT_CODE \n";
                lcSql = lcSql + "      , A.LONG_NAME \n";
                lcSql = lcSql + "      , A.SHORT_NAME \n";
                lcSql = lcSql + "      , A.ISLINKID AS TAG \n";
                lcSql = lcSql + "      , FN_FIRM_DESCRIPTION(A.ISLINKID, '1') AS FIRMDESCRIPTION \n";
                lcSql = lcSql + "      , A.SUB_BROKER \n";
                lcSql = lcSql + "      , B.NAME AS BROKERNAME \n";
                lcSql = lcSql + "      , A.DP_ID \n";
                lcSql = lcSql + "      , A.CLIENT_ID AS DPCLIENT_ID \n";
                lcSql = lcSql + "      , '' AS CLOSINGDATE \n";
                lcSql = lcSql + "      , A.UNIQUE_ID \n";
                lcSql = lcSql + "      , FN_BSEID_CODE(A.CLIENT_CODE) AS BSEID \n";
                lcSql = lcSql + "      , FN_CDSID_CODE(A.CLIENT_CODE) AS CDSLID \n";
                lcSql = lcSql + "      , A.COMMUNICATION_ADDRESS || chr(13) || A.PERMANENT_ADDRESS || chr(13) || A.CORRES_ADD_OTHER AS ADDRESS \n";
                lcSql = lcSql + "      , A.CORR_ADD_1 \n";
                lcSql = lcSql + "      , A.CORR_ADD_2 \n";
                lcSql = lcSql + "      , A.CORR_ADD_3 \n";
                lcSql = lcSql + "      , A.CORR_CITY \n";
                lcSql = lcSql + "      , A.CORR_DISTRICT \n";
                lcSql = lcSql + "      , A.CORR_PIN AS PINCODE \n";
                // The reference number joins the firm description, the FN_REFNO_NUMBER value
                // formatted and passed through LPAD to 24 characters, and the trimmed client code.
                lcSql = lcSql + "      , FN_FIRM_DESCRIPTION(A.ISLINKID, '1') || LPAD(TO_CHAR(FN_REFNO_NUMBER(A.ISLINKID, '52') \n";
                lcSql = lcSql + "                     ,'999999999999999999999999') \n";
                lcSql = lcSql + "                  ,24) || TRIM(A.CLIENT_CODE) AS REFERENCENO \n";
                lcSql = lcSql + "      , A.CLIENT_TYPE_1 || 'Y' AS FORMNAME \n";
                lcSql = lcSql + "      , A.CLIENT_TYPE_1 \n";
                lcSql = lcSql + "      , '00000000' AS RGCODE \n";
                lcSql = lcSql + "      , TRIM(FN_TRMCODE(2, A.CLIENT_CODE, a.islinkid)) TERRID \n";
                lcSql = lcSql + "      , A.BROKERAGE_SLAB AS BROKTERMID \n";
                lcSql = lcSql + "      , '00000000' AS SMSID \n";
                lcSql = lcSql + "      , A.PHONE_RES \n";
                lcSql = lcSql + "      , A.PHONE_OFF \n";
                lcSql = lcSql + "      , A.PHONE_MOBILE \n";
                lcSql = lcSql + "      , A.FAX_RESIDENCE \n";
                lcSql = lcSql + "      , A.FAX_OFFICE \n";
                lcSql = lcSql + "      , FN_EMAIL_ID(A.CLIENT_CODE) AS EMAIL \n";
                lcSql = lcSql + "      , A.BRANCH_CODE \n";
                lcSql = lcSql + "      , '' AS RUNNINGBAL \n";
                lcSql = lcSql + "      , A.FIN_YEAR, A.BACK_OFF_FLAG, A.ISLINKID \n";
                lcSql = lcSql + "   FROM CLIENT_DETAILS A \n";
                lcSql = lcSql + "   LEFT OUTER JOIN BROKER B ON A.SUB_BROKER = B.BROKER_CODE \n";
                lcSql = lcSql + "  WHERE A.MARGIN_TRADING <> 'Y' \n";

                if (!string.IsNullOrEmpty(tcClientcode))
                {
                    lcSql = lcSql + " AND A.CLIENT_CODE = :pClientcode";
                }
                lcSql = lcSql + " \n" + lcCodeSelection;
                lcSql = lcSql + lcCodingFilter + " \n";
                lcSql = lcSql + " ) \n";
                // First branch: clients from CL with three dated balances; INTRADAY is fixed at 0
                // here, while the third branch takes tnIntraday.
                lcSql = lcSql + " SELECT X.CLIENT_CODE \n";
                lcSql = lcSql + "      , X.LONG_NAME \n";
                lcSql = lcSql + "      , X.SHORT_NAME \n";
                lcSql = lcSql + "      , X.TAG \n";
                lcSql = lcSql + "      , X.FIRMDESCRIPTION \n";
                lcSql = lcSql + "      , 0 AS INTRADAY \n";
                // Dates go in as yyyy/MM/dd text and are read back with the matching TO_DATE mask;
                // in this branch LEDGER uses flags 0, 0, 1 and LEDGER1 and LEDGER2 use 1, 1, 1.
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(X.CLIENT_CODE, TO_DATE('" + tdFirstdate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 0";
                lcSql = lcSql + ", 0, 1";
                lcSql = lcSql + ") ";
                lcSql = lcSql + "AS LEDGER";
                lcSql = lcSql + " \n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(X.CLIENT_CODE, TO_DATE('" + tdSeconddate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 1";
                lcSql = lcSql + ", 1, 1";
                lcSql = lcSql + ")  ";
                lcSql = lcSql + "AS LEDGER1";
                lcSql = lcSql + " \n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(X.CLIENT_CODE, TO_DATE('" + tdThirdddate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 1";
                lcSql = lcSql + ", 1, 1";
                lcSql = lcSql + ")  ";
                lcSql = lcSql + "AS LEDGER2 \n";
                lcSql = lcSql + "      , X.SUB_BROKER \n";
                lcSql = lcSql + "      , X.DP_ID \n";
                lcSql = lcSql + "      , X.DPCLIENT_ID \n";
                lcSql = lcSql + "      , X.UNIQUE_ID \n";
                lcSql = lcSql + "      , X.PINCODE \n";
                lcSql = lcSql + "      , X.PHONE_MOBILE \n";
                lcSql = lcSql + "      , X.EMAIL \n";
                lcSql = lcSql + "      , X.BRANCH_CODE \n";
                lcSql = lcSql + "      , FN_COLLATERALS(X.CLIENT_CODE, TO_CHAR(SYSDATE, 'YYYY/MM/DD')) AS COLLATERAL \n";
                // When access control is on, every branch must add the same two extra columns, or
                // the UNION ALL branches would differ in column count; here and in the third
                // branch the user id is embedded as text, while the later branches bind it as
                // :pUserid.
                if (loLdcommon.gnAccessControl == 1)
                {
                    lcSql = lcSql + "      , CASE \n";
                    lcSql = lcSql + "        WHEN D.USER_ID IS NOT NULL THEN 'Y' \n";
                    lcSql = lcSql + "        ELSE 'N' END AS ACCESSCONTROL \n";
                    lcSql = lcSql + "      , '" + loLdcommon.gcUserid + "'";
                }

                // ACCOUNT_MASTER D is joined so the products filter and the access-control column
                // can refer to it.
                lcSql = lcSql + "   FROM CL X LEFT OUTER JOIN ACCOUNT_MASTER D ON X.CLIENT_CODE = D.CLIENT_CODE \n";
                // Captures the select list and FROM clause of the first branch before its WHERE is
                // appended, so the same projection can be reused as the second branch with other
                // conditions; this step must stay between the FROM line and the WHERE line.
                string lcClientselect = lcSql.Substring(lcSql.LastIndexOf(" SELECT X.CLIENT_CODE"));
                lcSql = lcSql + "  WHERE X.FIN_YEAR <= " + loLdcommon.gnFinancialyear.ToString() + " \n";
                lcSql = lcSql + " \n" + lcFilter + lcProductsFilter + lcBranchFilter;
                // Keeps only clients whose FN_TOP_MARGIN for today is at least tnIncludemargin;
                // with 0 the bound is zero.
                lcSql = lcSql + "    AND FN_TOP_MARGIN(X.CLIENT_CODE, TO_CHAR(SYSDATE, 'YYYY/MM/DD'), 0, 0) >= " + tnIncludemargin.ToString() + " \n";

                // With tnClearbalance = 1, only clients whose FN_CLIENT_BALANCE for today with
                // flags 0, 0, 2 is below zero stay in this branch and in the third.
                if (tnClearbalance == 1)
                {
                    lcSql = lcSql + "    AND FN_CLIENT_BALANCE(X.CLIENT_CODE, SYSDATE, 0, 0, 2) < 0 \n";
                }

                if (!string.IsNullOrEmpty(tcClientcode))
                {
                    lcSql = lcSql + "    AND X.CLIENT_CODE = :pClientcode";
                }
                // A condition that is always true; it filters nothing.
                lcSql = lcSql + "    AND 1 = 1 ";
                lcSql = lcSql + " UNION ALL \n";
                lcSql = lcSql + lcClientselect;
                // Second branch: the captured projection over CL again, filtered only by the
                // back-office flag; a client code selection already narrows CL itself, so here it
                // only requires a non-null code.
                if (string.IsNullOrEmpty(tcClientcode))
                {
                    lcSql = lcSql + "  WHERE 1 = 1 " + lcBack + "' \n";
                }
                else
                {
                    lcSql = lcSql + "  WHERE X.CLIENT_CODE IS NOT NULL " + lcBack + "' \n";
                }
                // Third branch: rows for the logged-in firm read straight from CLIENT_DETAILS,
                // joined to category, branch master and client master so the category, NBFC and
                // hierarchy filters find their aliases; INTRADAY takes tnIntraday, and LEDGER1 and
                // LEDGER2 use flags 0, 0, 2.
                lcSql = lcSql + " UNION ALL SELECT B.CLIENT_CODE, B.LONG_NAME, B.SHORT_NAME, B.ISLINKID AS TAG \n";
                lcSql = lcSql + "      , FN_FIRM_DESCRIPTION(B.ISLINKID, '1') AS FIRMDESCRIPTION \n";
                lcSql = lcSql + "      , " + tnIntraday.ToString() + " AS INTRADAY \n";
                lcSql = lcSql + "\n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(B.CLIENT_CODE, TO_DATE('" + tdFirstdate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 0";
                lcSql = lcSql + ", 0, 1";
                lcSql = lcSql + ") ";
                lcSql = lcSql + "AS LEDGER ";
                lcSql = lcSql + "\n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(B.CLIENT_CODE, TO_DATE('" + tdSeconddate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 0";
                lcSql = lcSql + ", 0, 2";
                lcSql = lcSql + ") ";
                lcSql = lcSql + "AS LEDGER1 ";
                lcSql = lcSql + "\n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(B.CLIENT_CODE, TO_DATE('" + tdThirdddate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 0";
                lcSql = lcSql + ", 0, 2";
                lcSql = lcSql + ") ";
                lcSql = lcSql + "AS LEDGER2 \n";
                lcSql = lcSql + "      , B.SUB_BROKER \n";
                lcSql = lcSql + "      , B.DP_ID \n";
                lcSql = lcSql + "      , B.CLIENT_ID AS DPCLIENT_ID \n";
                lcSql = lcSql + "      , B.UNIQUE_ID \n";
                lcSql = lcSql + "      , B.CORR_PIN AS PINCODE \n";
                lcSql = lcSql + "      , B.PHONE_MOBILE \n";
                lcSql = lcSql + "      , FN_EMAIL_ID(B.CLIENT_CODE) AS EMAIL \n";
                lcSql = lcSql + "      , B.BRANCH_CODE \n";
                lcSql = lcSql + "      , FN_COLLATERALS(B.CLIENT_CODE, TO_CHAR(SYSDATE, 'YYYY/MM/DD')) AS COLLATERAL \n";
                if (loLdcommon.gnAccessControl == 1)
                {
                    lcSql = lcSql + "      , CASE \n";
                    lcSql = lcSql + "        WHEN D.USER_ID IS NOT NULL THEN 'Y' \n";
                    lcSql = lcSql + "        ELSE 'N' END AS ACCESSCONTROL \n";
                    lcSql = lcSql + "      , '" + loLdcommon.gcUserid + "'";
                }

                lcSql = lcSql + "   FROM CLIENT_DETAILS B \n";
                lcSql = lcSql + "   LEFT OUTER JOIN ACCOUNT_MASTER D ON B.CLIENT_CODE = D.CLIENT_CODE \n";
                lcSql = lcSql + "   LEFT OUTER JOIN CATEGORY E ON D.CATEGORY = E.CATEGORY \n";
                lcSql = lcSql + "   LEFT OUTER JOIN BRANMAS BR ON B.BRANCH_CODE = BR.BRANCH_CD \n";
                lcSql = lcSql + "   LEFT OUTER JOIN CLIENT_MASTER M ON B.CLIENT_CODE = M.CLIENT_CODE \n";
                lcSql = lcSql + "  WHERE B.ISLINKID = '" + loLdcommon.gcFirmnumber + "'";
                lcSql = lcSql + "    AND B.MARGIN_TRADING <> 'Y' \n" + lcFilter + lcCategoryFilter + lcNbfcFilter + lcProductsFilter + lcBranchFilter;
                lcSql = lcSql + "    AND B.FIN_YEAR <= " + loLdcommon.gnFinancialyear.ToString() + " \n";

                if (tnClearbalance == 1)
                {
                    lcSql = lcSql + "    AND FN_CLIENT_BALANCE(B.CLIENT_CODE, SYSDATE, 0, 0, 2) < 0 \n";
                }

                // With tnIgnoresubbroker = 1, only clients whose SUBBROKER equals their
                // ODD_LOT_BROKER are kept.
                if (tnIgnoresubbroker == 1)
                {
                    lcSql = lcSql + "    AND B.SUBBROKER = B.ODD_LOT_BROKER \n";
                }

                if (!string.IsNullOrEmpty(tcClientcode))
                {
                    lcSql = lcSql + " AND B.CLIENT_CODE = :pClientcode";
                }
                // Subbroker list or firm and user restriction first, then the hierarchy
                // restriction, then the back-office flag, whose literal is closed by the quote
                // appended after lcBack.
                lcSql = lcSql + lcExtraFiler + "\n " + lcMasterExtraFiler;
                lcSql = lcSql + "    AND 1 = 1 " + lcBack + "' \n";
                lcSql = lcSql + " UNION ALL \n";
                // Fourth branch: undeleted clients passing lcStatusFilter whose FN_CLIENT_BALANCE
                // with last flag 1 is below zero today, and whose code is absent from client rows
                // whose SUBBROKER equals this row's SUB_BROKER.
                lcSql = lcSql + " SELECT A.CLIENT_CODE, A.LONG_NAME, A.SHORT_NAME, A.ISLINKID AS TAG \n";
                lcSql = lcSql + "      , FN_FIRM_DESCRIPTION(A.ISLINKID, '1') AS FIRMDESCRIPTION \n";
                lcSql = lcSql + "      , 0 AS INTRADAY \n";
                lcSql = lcSql + "\n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(A.CLIENT_CODE, TO_DATE('" + tdFirstdate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 0";
                lcSql = lcSql + ", 0, 1";
                lcSql = lcSql + ") ";
                lcSql = lcSql + "AS LEDGER";
                lcSql = lcSql + "\n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(A.CLIENT_CODE, TO_DATE('" + tdSeconddate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 0";
                lcSql = lcSql + ", 0, 2";
                lcSql = lcSql + ") ";
                lcSql = lcSql + "AS LEDGER1";
                lcSql = lcSql + "\n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(A.CLIENT_CODE, TO_DATE('" + tdThirdddate.ToString("yyyy/MM/dd") + "', 'YYYY/MM/DD')";
                lcSql = lcSql + ", 0";
                lcSql = lcSql + ", 0, 2";
                lcSql = lcSql + ") ";
                lcSql = lcSql + "AS LEDGER2 \n";
                lcSql = lcSql + "      , A.SUB_BROKER \n";
                lcSql = lcSql + "      , A.DP_ID \n";
                lcSql = lcSql + "      , A.CLIENT_ID AS DPCLIENT_ID \n";
                lcSql = lcSql + "      , A.UNIQUE_ID \n";
                lcSql = lcSql + "      , A.CORR_PIN AS PINCODE \n";
                lcSql = lcSql + "      , A.PHONE_MOBILE \n";
                lcSql = lcSql + "      , FN_EMAIL_ID(A.CLIENT_CODE) AS EMAIL \n";
                lcSql = lcSql + "      , A.BRANCH_CODE \n";
                lcSql = lcSql + "      , FN_COLLATERALS(A.CLIENT_CODE, TO_CHAR(SYSDATE, 'YYYY/MM/DD')) AS COLLATERAL \n";
                // The fourth branch and the later ones reuse this fragment; pUserid is added once
                // and bound by name wherever the fragment appears.
                string lcNoaccess = loLdcommon.gnAccessControl == 1 ? "      , 'N' AS ACCESSCONTROL \n      , :pUserid" : "";
                if (loLdcommon.gnAccessControl == 1)
                    loParams.Add(new OracleParameter("pUserid", OracleDbType.Varchar2, loLdcommon.gcUserid, ParameterDirection.Input));
                lcSql = lcSql + lcNoaccess;
                lcSql = lcSql + "   FROM CLIENT_DETAILS A \n";
                lcSql = lcSql + "   LEFT OUTER JOIN ACCOUNT_MASTER D ON A.CLIENT_CODE = D.CLIENT_CODE \n";
                lcSql = lcSql + "   LEFT OUTER JOIN CATEGORY E ON D.CATEGORY = E.CATEGORY \n";
                lcSql = lcSql + "   LEFT OUTER JOIN BRANMAS BR ON A.BRANCH_CODE = BR.BRANCH_CD \n";
                lcSql = lcSql + "   LEFT OUTER JOIN USERS USR ON A.USER_ID = USR.LOGIN \n";
                lcSql = lcSql + "   LEFT OUTER JOIN CLIENT_MASTER M ON A.CLIENT_CODE = M.CLIENT_CODE \n";
                lcSql = lcSql + "  WHERE A.MARGIN_TRADING <> 'Y' \n";
                lcSql = lcSql + "    AND A.DEL_FLAG IS NULL \n" + lcStatusFilter;
                lcSql = lcSql + "  \n";
                lcSql = lcSql + "    AND FN_CLIENT_BALANCE(A.CLIENT_CODE, SYSDATE, 0, 0, 1) < 0 \n";
                lcSql = lcSql + "    AND A.CLIENT_CODE NOT IN (SELECT B1.CLIENT_CODE \n";
                lcSql = lcSql + "                                FROM CLIENT_DETAILS B1 \n";
                lcSql = lcSql + "                               WHERE B1.SUBBROKER = A.SUB_BROKER) \n";

                // With tnAngleselection = 1 the fourth branch also requires an open 'W' row in
                // CLIENT_SLAVE_LIST for the same firm and no open 'C' row, open meaning
                // EFFECTIVE_TO_DATE is null. It further needs an undeleted account, an existing
                // branch and user, and no margin-trading row in the firm.
                if (tnAngleselection == 1)
                {
                    lcSql = lcSql + "    AND A.CLIENT_CODE IN (SELECT S.CLIENT_CODE \n";
                    lcSql = lcSql + "                            FROM (SELECT NVL(COUNT(CLIENT_CODE), 0) AS RULE \n";
                    lcSql = lcSql + "                                       , CLIENT_CODE \n";
                    lcSql = lcSql + "                                       , STATUS \n";
                    lcSql = lcSql + "                                       , ISLINKID \n";
                    lcSql = lcSql + "                                    FROM CLIENT_SLAVE_LIST \n";
                    lcSql = lcSql + "                                   WHERE STATUS = 'W' \n";
                    lcSql = lcSql + "                                     AND EFFECTIVE_TO_DATE IS NULL \n";
                    lcSql = lcSql + "                                   GROUP BY CLIENT_CODE \n";
                    lcSql = lcSql + "                                          , STATUS \n";
                    lcSql = lcSql + "                                          , ISLINKID \n";
                    lcSql = lcSql + "                                 ) S \n";
                    lcSql = lcSql + "                           WHERE S.ISLINKID = A.ISLINKID \n";
                    lcSql = lcSql + "                             AND S.RULE > 0) \n";
                    lcSql = lcSql + "    AND NOT EXISTS (SELECT 1 \n";
                    lcSql = lcSql + "                      FROM CLIENT_SLAVE_LIST L \n";
                    lcSql = lcSql + "                     WHERE L.CLIENT_CODE = A.CLIENT_CODE \n";
                    lcSql = lcSql + "                       AND L.ISLINKID = A.ISLINKID \n";
                    lcSql = lcSql + "                       AND L.STATUS = 'C' \n";
                    lcSql = lcSql + "                       AND L.EFFECTIVE_TO_DATE IS NULL) \n";
                    lcSql = lcSql + "    AND EXISTS (SELECT 1 \n";
                    lcSql = lcSql + "                  FROM ACCOUNT_MASTER D1 \n";
                    lcSql = lcSql + "                 WHERE D1.CLIENT_CODE = A.CLIENT_CODE \n";
                    lcSql = lcSql + "                   AND NVL(D1.DEL_FLAG, 'N') = 'N') \n";
                    lcSql = lcSql + "    AND EXISTS (SELECT 1  \n";
                    lcSql = lcSql + "                  FROM BRANMAS BR1 \n";
                    lcSql = lcSql + "                 WHERE BR1.BRANCH_CD = A.BRANCH_CODE) \n";
                    lcSql = lcSql + "    AND EXISTS (SELECT 1   \n";
                    lcSql = lcSql + "                  FROM USERS USR1 \n";
                    lcSql = lcSql + "                 WHERE USR1.LOGIN = A.USER_ID) \n";
                    lcSql = lcSql + "    AND A.CLIENT_CODE NOT IN (SELECT C1.CLIENT_CODE \n";
                    lcSql = lcSql + "                                FROM CLIENT_DETAILS C1 \n";
                    lcSql = lcSql + "                               WHERE C1.MARGIN_TRADING = 'Y' \n";
                    lcSql = lcSql + "                                 AND C1.ISLINKID = A.ISLINKID) \n";
                    lcSql = lcSql + "    AND A.CLIENT_CODE IS NOT NULL \n";
                }

                // Fifth branch: clients whose SUBBROKER differs from SUB_BROKER, with an undeleted
                // account and a matched category, a balance below zero by last flag 1, and no
                // client row whose SUB_BROKER equals their SUBBROKER; all three balances are taken
                // at SYSDATE.
                lcSql = lcSql + " UNION ALL \n";
                lcSql = lcSql + " SELECT B.CLIENT_CODE \n";
                lcSql = lcSql + "      , B.LONG_NAME \n";
                lcSql = lcSql + "      , B.SHORT_NAME \n";
                lcSql = lcSql + "      , B.ISLINKID AS TAG \n";
                lcSql = lcSql + "      , FN_FIRM_DESCRIPTION(B.ISLINKID, '1') AS FIRMDESCRIPTION \n";
                lcSql = lcSql + "      , 0 AS INTRADAY  \n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(B.CLIENT_CODE, SYSDATE, 0, 0, 1) AS LEDGER \n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(B.CLIENT_CODE, SYSDATE, 0, 0, 2) AS LEDGER1 \n";
                lcSql = lcSql + "      , FN_CLIENT_BALANCE(B.CLIENT_CODE, SYSDATE, 1, 0, 2) AS LEDGER2 \n";
                lcSql = lcSql + "      , B.SUB_BROKER  \n";
                lcSql = lcSql + "      , B.DP_ID  \n";
                lcSql = lcSql + "      , B.CLIENT_ID AS DPCLIENT_ID  \n";
                lcSql = lcSql + "      , B.UNIQUE_ID  \n";
                lcSql = lcSql + "      , B.CORR_PIN AS PINCODE  \n";
                lcSql = lcSql + "      , B.PHONE_MOBILE  \n";
                lcSql = lcSql + "      , FN_EMAIL_ID(B.CLIENT_CODE) AS EMAIL  \n";
                lcSql = lcSql + "      , B.BRANCH_CODE  \n";
                lcSql = lcSql + "      , FN_COLLATERALS(B.CLIENT_CODE, TO_CHAR(SYSDATE, 'YYYY/MM/DD')) AS COLLATERAL  \n" + lcNoaccess;
                // The derived table carries only the columns the outer query needs and already
                // drops margin-trading rows.
                lcSql = lcSql + "   FROM (SELECT A.CLIENT_CODE, A.ISLINKID, A.SHORT_NAME, A.LONG_NAME, A.SUB_BROKER \n";
                lcSql = lcSql + "              , A.DP_ID, A.CLIENT_ID, A.UNIQUE_ID, A.BRANCH_CODE, A.USER_ID \n";
                lcSql = lcSql + "              , A.PHONE_MOBILE, A.CORR_PIN, A.MARGIN_TRADING, A.DEL_FLAG \n";
                lcSql = lcSql + "              , A.SUBBROKER, A.ODD_LOT_BROKER \n";
                lcSql = lcSql + "           FROM CLIENT_DETAILS A \n";
                lcSql = lcSql + "           LEFT OUTER JOIN BRANMAS BR ON A.BRANCH_CODE = BR.BRANCH_CD \n";
                lcSql = lcSql + "           LEFT OUTER JOIN USERS USR ON A.USER_ID = USR.LOGIN \n";
                lcSql = lcSql + "          WHERE A.MARGIN_TRADING <> 'Y' \n";
                lcSql = lcSql + "        ) B \n";
                lcSql = lcSql + "   LEFT OUTER JOIN BROKER C ON B.SUB_BROKER = C.BROKER_CODE \n";
                lcSql = lcSql + "   LEFT OUTER JOIN ACCOUNT_MASTER D ON B.CLIENT_CODE = D.CLIENT_CODE \n";
                lcSql = lcSql + "   LEFT OUTER JOIN CATEGORY E ON D.CATEGORY = E.CATEGORY \n";
                lcSql = lcSql + "  WHERE B.MARGIN_TRADING <> 'Y' \n";
                lcSql = lcSql + "    AND B.SUBBROKER <> B.SUB_BROKER \n";
                lcSql = lcSql + "    AND FN_CLIENT_BALANCE(B.CLIENT_CODE, SYSDATE, 0, 0, 1) < 0  \n";
                lcSql = lcSql + "    AND B.CLIENT_CODE NOT IN (SELECT A1.CLIENT_CODE \n";
                lcSql = lcSql + "                                FROM CLIENT_DETAILS A1  \n";
                lcSql = lcSql + "                               WHERE A1.SUB_BROKER = B.SUBBROKER) \n";
                lcSql = lcSql + "    AND NVL(D.DEL_FLAG, 'N') = 'N' \n";
                lcSql = lcSql + "    AND E.CATEGORY IS NOT NULL \n";

                // Sixth branch, only with tnAngleselection = 1: clients taken directly from the
                // open 'W' rows of CLIENT_SLAVE_LIST and matched to their firm's client row, with
                // a balance below zero and no margin-trading client under the same SUB_BROKER.
                if (tnAngleselection == 1)
                {
                    lcSql = lcSql + " UNION ALL  \n";
                    lcSql = lcSql + " SELECT S.CLIENT_CODE \n";
                    lcSql = lcSql + "      , A.LONG_NAME   \n";
                    lcSql = lcSql + "      , A.SHORT_NAME   \n";
                    lcSql = lcSql + "      , A.ISLINKID AS TAG   \n";
                    lcSql = lcSql + "      , FN_FIRM_DESCRIPTION(A.ISLINKID, '1') AS FIRMDESCRIPTION   \n";
                    lcSql = lcSql + "      , 0 AS INTRADAY   \n";
                    lcSql = lcSql + "      , FN_CLIENT_BALANCE(S.CLIENT_CODE, SYSDATE, 0, 0, 1) AS LEDGER \n";
                    lcSql = lcSql + "      , FN_CLIENT_BALANCE(S.CLIENT_CODE, SYSDATE, 0, 0, 2) AS LEDGER1 \n";
                    lcSql = lcSql + "      , FN_CLIENT_BALANCE(S.CLIENT_CODE, SYSDATE, 1, 0, 2) AS LEDGER2 \n";
                    lcSql = lcSql + "      , A.SUB_BROKER   \n";
                    lcSql = lcSql + "      , A.DP_ID   \n";
                    lcSql = lcSql + "      , A.CLIENT_ID AS DPCLIENT_ID   \n";
                    lcSql = lcSql + "      , A.UNIQUE_ID   \n";
                    lcSql = lcSql + "      , A.CORR_PIN AS PINCODE   \n";
                    lcSql = lcSql + "      , A.PHONE_MOBILE   \n";
                    lcSql = lcSql + "      , FN_EMAIL_ID(S.CLIENT_CODE) AS EMAIL \n";
                    lcSql = lcSql + "      , A.BRANCH_CODE   \n";
                    lcSql = lcSql + "      , FN_COLLATERALS(S.CLIENT_CODE, TO_CHAR(SYSDATE, 'YYYY/MM/DD')) AS COLLATERAL \n" + lcNoaccess;
                    lcSql = lcSql + "   FROM (SELECT NVL(COUNT(CLIENT_CODE), 0) AS RULE \n";
                    lcSql = lcSql + "              , CLIENT_CODE \n";
                    lcSql = lcSql + "              , STATUS \n";
                    lcSql = lcSql + "              , ISLINKID \n";
                    lcSql = lcSql + "           FROM CLIENT_SLAVE_LIST \n";
                    lcSql = lcSql + "          WHERE STATUS = 'W' \n";
                    lcSql = lcSql + "            AND EFFECTIVE_TO_DATE IS NULL \n";
                    lcSql = lcSql + "          GROUP BY CLIENT_CODE \n";
                    lcSql = lcSql + "                 , STATUS \n";
                    lcSql = lcSql + "                 , ISLINKID \n";
                    lcSql = lcSql + "        ) S \n";
                    lcSql = lcSql + "  INNER JOIN CLIENT_DETAILS A \n";
                    lcSql = lcSql + "     ON A.CLIENT_CODE = S.CLIENT_CODE \n";
                    lcSql = lcSql + "    AND A.ISLINKID = S.ISLINKID \n";
                    lcSql = lcSql + "   LEFT OUTER JOIN ACCOUNT_MASTER D \n";
                    lcSql = lcSql + "     ON A.CLIENT_CODE = D.CLIENT_CODE \n";
                    lcSql = lcSql + "   LEFT OUTER JOIN CATEGORY E \n";
                    lcSql = lcSql + "     ON D.CATEGORY = E.CATEGORY \n";
                    lcSql = lcSql + "   LEFT OUTER JOIN BRANMAS BR \n";
                    lcSql = lcSql + "     ON A.BRANCH_CODE = BR.BRANCH_CD \n";
                    lcSql = lcSql + "   LEFT OUTER JOIN USERS USR \n";
                    lcSql = lcSql + "     ON A.USER_ID = USR.LOGIN \n";
                    lcSql = lcSql + "  WHERE A.MARGIN_TRADING <> 'Y'  \n";
                    lcSql = lcSql + "    AND S.RULE > 0 \n";
                    lcSql = lcSql + "    AND FN_CLIENT_BALANCE(S.CLIENT_CODE, SYSDATE, 0, 0, 1) < 0 \n";
                    lcSql = lcSql + "    AND S.CLIENT_CODE NOT IN (SELECT A1.CLIENT_CODE \n";
                    lcSql = lcSql + "                                FROM CLIENT_DETAILS A1   \n";
                    lcSql = lcSql + "                               WHERE A1.SUB_BROKER = A.SUB_BROKER \n";
                    lcSql = lcSql + "                                 AND A1.MARGIN_TRADING = 'Y') \n";
                }

                lcSql = lcSql + " \n";
                // Positional ordering across the whole union, by client code and then long name;
                // UNION ALL keeps a client that several branches return once per branch.
                lcSql = lcSql + " ORDER BY 1 \n";
                lcSql = lcSql + "        , 2 ";

                // BindByName lets repeated placeholders such as :pClientcode and :pFirm0 share one
                // parameter, whatever the order of loParams.
                OracleDataAdapter loAdapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loAdapter.SelectCommand.BindByName = true;
                loAdapter.SelectCommand.Parameters.AddRange(loParams.ToArray());
                // The adapter is held on loLdcommon only during the call; the finally block
                // disposes it and clears the field.
                loLdcommon.moDataadapter = loAdapter;

                loLdcommon.moDataadapter.Fill(dt);
                dt.TableName = "PaymentList";
                // Set on success too; callers read the row count from this text, for example 'No
                // Records Found/Total Records : 0' when nothing matches.
                loLdcommon.gcErrormessage = "No Records Found/Total Records : " + dt.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
               
                     // Cleared after a successful run; on failure lcSql still holds the text built
                     // so far, which the catch block logs.
                     lcSql = null;

                // Returns a new table built from the default view rather than dt itself.
                return dt.DefaultView.ToTable();
            }
            catch (System.Exception loError)
            {

                String lcLineinfo = string.Empty; ;

                // When the trace ends in a line number, takes the text after the first ':line ' in
                // the trace; with several frames this can include everything after that first
                // marker.
                if (System.Text.RegularExpressions.Regex.IsMatch(loError.StackTrace, @":line \d+$"))
                {
                    if (System.Text.RegularExpressions.Regex.Match(loError.StackTrace, @":line \d+$").Index > 0)
                    {
                        lcLineinfo = loError.StackTrace.Substring(loError.StackTrace.IndexOf(@":line ", 0) + 6);
                    }
                }

                // The reported form name is the current method name plus .cs, which gives
                // Paymentrequest.cs.
                loLdcommon.gcErrormessage = @"Error: " + loError.Message + Environment.NewLine +
                                                               @"FormName: " + MethodBase.GetCurrentMethod().Name + ".cs\r\nLineinfo: " + lcLineinfo;
                if (loLdcommon.gcConn.State == System.Data.ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // Logs the firm selection and the SQL text with the stack trace so the failing
                // query can be reproduced; the method then returns null, and the finally block
                // still releases the connection.
                loLdcommon.WriteToErrorLog("Paymentrequest.PaymentList", loError.StackTrace, loLdcommon.gcErrormessage, tcFirmselection, "",lcSql);
                return null;
            }
            finally
            {
                // Runs on every path, including the early null returns, so afterwards
                // loLdcommon.gcConn is disposed and set to null and the caller must supply a new
                // connection before the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn.Dispose();
                loLdcommon.gcConn = null;
            }
        }

        /// <summary>
        /// Turns a joined string into one Varchar2 bind parameter per value and returns the
        /// placeholder list for an IN clause. Values are split only on the three-character
        /// separator quote-comma-quote, so any other quotes stay part of the values. For prefix
        /// pBranch and input 01','02 it adds pBranch0 = 01 and pBranch1 = 02 and returns
        /// ':pBranch0, :pBranch1'; input without a separator yields one parameter.
        /// </summary>
        private static string BindList(string tcValues, string tcPrefix, List<OracleParameter> loParams)
        {
            string[] laValues = tcValues.Split(new[] { "','" }, StringSplitOptions.None);
            string[] laNames = new string[laValues.Length];
            for (int lnIndex = 0; lnIndex < laValues.Length; lnIndex++)
            {
                // Names repeat per index, so each prefix may be used only once per call, which is
                // why the firm list is bound once and its placeholders reused.
                string lcName = tcPrefix + lnIndex.ToString();
                laNames[lnIndex] = ":" + lcName;
                // The parameter name carries no colon, while the SQL text returned to the caller
                // does.
                loParams.Add(new OracleParameter(lcName, OracleDbType.Varchar2, laValues[lnIndex], ParameterDirection.Input));
            }
            return string.Join(", ", laNames);
        }
    }
}
