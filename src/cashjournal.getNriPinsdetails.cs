/*
 * Runs one Oracle query that returns a single row per customer of the current firm, combining
 * customer profile, membership, branch, sub-branch, agent-enrollment and employee data, and
 * optionally narrows it to sub-branches or staff codes chosen by flags on the loLdcommon object.
 * Control first checks process bitness and that the supplied connection is already open. It then
 * builds a sub-branch WHERE fragment, concatenates the full SELECT, and fills a DataTable through
 * an adapter stored on loLdcommon. The outcome goes back through the return value (a table, or
 * null) and the text in gcErrormessage. Whatever happens, the finally block disposes and nulls
 * loLdcommon's adapter and connection, so each call uses up the connection it was given.
 */
using System;
using System.Data;
using BLL;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
    public partial class cashjournal : BllDisposable
    {

        /// <summary>
        /// Returns the filled table named "c074" when at least one customer matches. It returns
        /// null when the process is 32-bit on a 64-bit OS, when the connection is not open, when
        /// nothing matches, or when any exception occurs. In every case it writes a status or error
        /// text into loLdcommon.gcErrormessage, so callers must read that field to tell an empty
        /// result from a failure.
        /// </summary>
        public DataTable getNriPinsdetails(DateTime tdTransactiondate, DateTime tdLedgerdate, Ldcommon.ldclasslibrary loLdcommon)
        {
            // Declared outside the try so the catch block can pass the SQL text built so far to
            // the error log.
            string osqlterm = string.Empty;
            try
            {

                // A 32-bit process on a 64-bit OS is refused before any query work. The connection
                // is closed here, and finally then disposes it as on every other exit.
                if (Environment.Is64BitOperatingSystem == true)
                {
                    if (Environment.Is64BitProcess == false)
                    {
                        loLdcommon.gcErrormessage = "Please Reinstall eIndicash 64 bit version...";
                        if (loLdcommon.gcConn.State == ConnectionState.Open)
                        {
                            loLdcommon.gcConn.Close();
                        }
                        return null;
                    }
                }

                // This method never opens the connection itself; the caller must hand it over
                // already open. A closed or broken connection returns null at once, and finally
                // still disposes it.
                if (loLdcommon.gcConn.State != ConnectionState.Open)
                {
                    loLdcommon.gcErrormessage = "Connection Not Open";
                    return null;
                }



                // The table name is set twice, once through the constructor and once through the
                // initializer, both to the same value.
                DataTable dt = new DataTable("c074") { TableName = "c074" };

                // The fragment stays empty, adding no sub-branch restriction, unless the branch id
                // starts with "C" and is not "CENH1". An empty gcBranchid makes Substring(0, 1)
                // throw, which lands in the catch and returns null.
                string subbranch = string.Empty;
                if ((loLdcommon.gcBranchid.Substring(0, 1)) == "C")
                {
                    if ((loLdcommon.gcBranchid != "CENH1"))
                    {
                        // When gnSubho is 1, the list of sub-branches in gaSubbranchho drives the
                        // filter. Any other value restricts to the single gcBranchcode in the else
                        // branch further down.
                        if (loLdcommon.gnSubho == 1)
                        {
                            int jj = 0;
                            // Short lists (75 entries or fewer) and individual logins get an
                            // inline IN list. Longer lists switch to a subquery that reads the
                            // permitted sub-branches from the restriction table for this firm and
                            // user.
                            if ((loLdcommon.gaSubbranchho.Length <= 75) || (loLdcommon.gnIndividuallogin == 1))
                            {
                                subbranch = " AND M003041_HO_SUB_BRANCH_ID in (";
                                // Entries are appended until the array ends or the next entry is
                                // blank after trimming, and either case closes the list. For
                                // example {"S1","S2",""} gives " AND M003041_HO_SUB_BRANCH_ID in
                                // ('S1' , 'S2' ) ". The first entry is always written, even if
                                // blank.
                                for (jj = 0; jj <= loLdcommon.gaSubbranchho.Length - 1; jj++)
                                {

                                    // Doubling single quotes keeps an embedded quote as a literal
                                    // character inside the SQL string. A null entry becomes null
                                    // through ?., and string concatenation turns it into '' in the
                                    // list.
                                    subbranch = subbranch + "'" + loLdcommon.gaSubbranchho[jj]?.Replace("'", "''") + "'";
                                    if (((jj + 1) <= loLdcommon.gaSubbranchho.Length - 1))
                                    {
                                        // This look-ahead decides between a comma and closing the
                                        // list, so trailing blank slots in the array never reach
                                        // the SQL.
                                        if ((loLdcommon.gaSubbranchho[jj + 1].Trim() != string.Empty))
                                        {
                                            subbranch = subbranch + " , ";
                                        }
                                        else
                                        {
                                            subbranch = subbranch + " ) ";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        subbranch = subbranch + " ) ";
                                    }
                                }

                                // Any one staff-filter flag adds an extra OR group over the codes
                                // in gaSubbranchcode. This group is appended after the IN list, so
                                // both restrictions apply together.
                                if ((loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1))
                                {

                                    // The if/else chain below picks one column for every code,
                                    // taking the first set flag in this order: family, sub-family,
                                    // dealer, current dealer, cross dealer, team leader,
                                    // introducer. When only gnRelationshipfilter is set, none of
                                    // those match and the final else filters on employee id.
                                    jj = 0;
                                    subbranch = subbranch + " AND ( ";
                                    // The list ends the same way as the IN list, but entries are
                                    // joined with OR. For example, with the dealer flag and codes
                                    // {"E1","E2"} it appends " AND (  (M003036_DEALER_ID='E1') OR
                                    // (M003036_DEALER_ID='E2') ) ".
                                    for (jj = 0; jj <= loLdcommon.gaSubbranchcode.Length - 1; jj++)
                                    {
                                        if ((loLdcommon.gnFamilyfilter == 1))
                                        {
                                            subbranch = subbranch + " M003028_MAIN_BRANCH_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "'";
                                        }
                                        else if ((loLdcommon.gnSubFamilyfilter == 1))
                                        {
                                            subbranch = subbranch + " M003029_SUB_BRANCH_TYPE_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "'";
                                        }
                                        else if ((loLdcommon.gnDealerfilter == 1))
                                        {
                                            subbranch = subbranch + " (M003036_DEALER_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "')";
                                        }
                                        else if ((loLdcommon.gnCurDealerfilter == 1))
                                        {
                                            subbranch = subbranch + " (M003036_UP_NETWORK_DEALER_ID_1='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "')";
                                        }
                                        else if ((loLdcommon.gnCrossdealerfilter == 1))
                                        {
                                            // Cross-dealer mode requires the same code to match
                                            // both the dealer column and the entered-by employee
                                            // column of a row.
                                            subbranch = subbranch + " (M003036_DEALER_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "' AND M001006_ENTERED_BY_EMPLOYEE_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "')";
                                        }
                                        else if ((loLdcommon.gnTeamleaderfilter == 1))
                                        {
                                            subbranch = subbranch + " (M003036_TEAM_LEADER_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "')";
                                        }
                                        else if ((loLdcommon.gnIntroducerfilter == 1))
                                        {
                                            subbranch = subbranch + " (M003036_INTRODUCER_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "')";
                                        }
                                        else
                                        {
                                            subbranch = subbranch + " (M003036_EMPLOYEE_ID='" + loLdcommon.gaSubbranchcode[jj]?.Replace("'", "''") + "')";
                                        }


                                        if (((jj + 1) <= loLdcommon.gaSubbranchcode.Length - 1))
                                        {
                                            // A blank next code closes the OR group early, just
                                            // like blank sub-branch entries close the IN list.
                                            if ((loLdcommon.gaSubbranchcode[jj + 1].Trim() != string.Empty))
                                            {
                                                subbranch = subbranch + " OR ";
                                            }
                                            else
                                            {
                                                subbranch = subbranch + " ) ";
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            subbranch = subbranch + " ) ";
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // The subquery compares the licence key with gcFirmnumber and the
                                // login with gcUserid. Both values have their quotes doubled the
                                // same way as the list entries.
                                subbranch = " AND ( M003041_HO_SUB_BRANCH_ID in (select T001007_REFRENCE_BRANCH_ID from T001007_SUB_BRANCH_LICENCE_RESTICTION where ";
                                subbranch = subbranch + "T001006_LICENSE_KEY_NO = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "' and T001006_USER_LOGIN_ID = '" + loLdcommon.gcUserid?.Replace("'", "''") + "'";
                                subbranch = subbranch + ")) ";
                            }
                        }
                        else
                        {
                            // Without the multi-sub-branch setting, only the single branch code in
                            // gcBranchcode is allowed.
                            subbranch = " AND M003041_HO_SUB_BRANCH_ID = '" + loLdcommon.gcBranchcode?.Replace("'", "''") + "' ";
                        }
                    }
                }


                // The outer SELECT groups by customer id and firm and wraps every other column in
                // MAX, so several joined rows for one customer collapse into one output row. The
                // aliases become the column names of the returned DataTable.
                osqlterm = "SELECT ";
                osqlterm = osqlterm + "T072001_CUSTOMER_ID CUSTOMER_ID,";
                osqlterm = osqlterm + "MAX(M001028_PAN_CARD_NUMBER) PAN,";
                osqlterm = osqlterm + "MAX(M003002_BRANCH_NAME) BRANCH_NAME,";
                osqlterm = osqlterm + "MAX(D001002_EMPLOYEE_NAME)    AGENT_NAME,";
                osqlterm = osqlterm + "MAX(D001005_EMPLOYEE_BRANCH_CODE) BRANCH_ID,";
                osqlterm = osqlterm + "MAX(M003003_SUB_BRANCH_NAME) SUB_BRANCH_NAME,";
                osqlterm = osqlterm + "MAX(M003041_HO_SUB_BRANCH_ID) SUB_BRANCH_ID,";
                osqlterm = osqlterm + "MAX(M007002_CUSTOMER_NAME)   CUSTOMER_NAME,";
                osqlterm = osqlterm + "MAX(T056065_SURNAME)     CUST_SURNAME,";
                osqlterm = osqlterm + "MAX(M007004_CUSTOMER_RELATIONSHIP) CUST_HUSRELATION,";
                osqlterm = osqlterm + "MAX(M007005_CUSTOMER_TITLE) CUST_TITLE,";
                osqlterm = osqlterm + "MAX(M007007_CUSTOMER_AGE) CUST_AGE,";
                osqlterm = osqlterm + "MAX(M007008_CUSTOMER_TYPE) CUST_TYPE,";
                osqlterm = osqlterm + "MAX(M007009_CUSTOMER_IDPROOF) CUST_IDPROOF,";
                osqlterm = osqlterm + "MAX(M007010_CUSTOMER_IDPROOF_NO) CUST_IDPROOFNO,";
                osqlterm = osqlterm + "MAX(M007011_CUSTOMER_ISD) CUST_ISD,";
                osqlterm = osqlterm + "MAX(M007012_CUSTOMER_PHONENO) CUST_PHONENO,";
                osqlterm = osqlterm + "MAX(M007014_CUSTOMER_DOOR_NO) CUST_DOOR_NO,";
                osqlterm = osqlterm + "MAX(M007016_CUSTOMER_STREET) CUST_STREET,";
                osqlterm = osqlterm + "MAX(M007018_CUSTOMER_LOCATION) CUST_LOCATION,";
                osqlterm = osqlterm + "MAX(M007020_CUSTOMER_PANNO) CUST_PANNO,";
                osqlterm = osqlterm + "MAX(M007022_CUSTOMER_TOWN_CITY) CUST_CITY,";
                osqlterm = osqlterm + "MAX(M007024_CUSTOMER_PIN_CODE) CUST_PINCODE,";
                osqlterm = osqlterm + "MAX(M007025_CUSTOMER_STATE_CODE) CUST_STATE,";
                osqlterm = osqlterm + "MAX(M007026_CUSTOMER_COUNTRY_CODE) CUST_COUNTRY,";
                osqlterm = osqlterm + "MAX(M007028_CUSTOMER_EMAILID) CUST_EMAIL,";
                osqlterm = osqlterm + "MAX(M007029_CUSTOMER_BANK_CODE) CUST_BANKNAME,";
                osqlterm = osqlterm + "MAX(M007030_CUSTOMER_BRANCH_CODE) CUST_BRANCH,";
                osqlterm = osqlterm + "MAX(M007032_CUSTOMER_ACNO) CUST_ACNO,";
                osqlterm = osqlterm + "MAX(M007033_CUSTOMER_ACTYPE) CUST_ACTYPE,";
                osqlterm = osqlterm + "MAX(M007034_CUSTOMER_FATHERNAME) CUST_FATHERNAME,";
                osqlterm = osqlterm + "MAX(M007035_CUSTOMER_OCCUPATION) CUST_OCCUPATION,";
                osqlterm = osqlterm + "MAX(M007036_CUSTOMER_OFFICE_ADDR1) CUST_OFFICEADDR1,";
                osqlterm = osqlterm + "MAX(M007037_CUSTOMER_OFFICE_ADDR2) CUST_OFFICEADDR2,";
                osqlterm = osqlterm + "MAX(M007038_CUSTOMER_OFFICE_ADDR3) CUST_OFFICEADDR3,";
                osqlterm = osqlterm + "MAX(M007044_CUSTOMER_MOTHERNAME) CUST_MOTHERNAME,";
                osqlterm = osqlterm + "MAX(M007040_CUSTOMER_NATIONALITY) CUST_NATIONALITY,";
                osqlterm = osqlterm + "MAX(M007043_CUSTOMER_BLOOD_GROUP_CODE) CUST_BLOOD_GROUP_CODE,";
                osqlterm = osqlterm + "MAX(M007041_CUSTOMER_DATE_OF_BIRTH) CUST_DATE_OF_BIRTH,";
                osqlterm = osqlterm + "MAX(M007042_CUSTOMER_MARITRIAL_STATUS) CUST_MARITRIAL_STATUS,";
                osqlterm = osqlterm + "MAX(M007046_CUSTOMER_BUS_ROUTE_CODE) CUST_BUS_ROUTE_CODE,";
                osqlterm = osqlterm + "MAX(M007039_CUSTOMER_REMARKS) CUST_REMARKS,";
                osqlterm = osqlterm + "MAX(M003036_EMPLOYEE_ID) EMPLOYEE_ID,";
                osqlterm = osqlterm + "MAX(M003036_MEMBERSHIP_TYPE) MEMBERSHIP_TYPE,";
                osqlterm = osqlterm + "MAX(M003036_DESIGNATION_CATEGORY) DESIGNATION_CATEGORY,";
                osqlterm = osqlterm + "MAX(M003036_DESIGNATION_CODE) DESIGNATION_CODE,";
                osqlterm = osqlterm + "MAX(M003036_DEALER_ID) DEALER_ID,";
                osqlterm = osqlterm + "MAX(M003036_TEAM_LEADER_ID) TEAM_LEADER_ID,";
                osqlterm = osqlterm + "MAX(M003036_MOTHER_BRANCH_ID) MOTHER_BRANCH_ID,";
                osqlterm = osqlterm + "MAX(M003036_MAIN_DEALER) MAIN_DEALER,";
                osqlterm = osqlterm + "MAX(M003036_INTRODUCER_ID) INTRODUCER_ID,";
                osqlterm = osqlterm + "MAX(M003036_ACCOUNT_NO) ACCOUNT_NO,";
                osqlterm = osqlterm + "MAX(M003036_EMPLOYEE_STRENGTH) EMPLOYEE_STRENGTH,";
                osqlterm = osqlterm + "MAX(M003036_EMPLOYEE_STRENGTH) EMPLOYEE_STRENGTH,";
                osqlterm = osqlterm + "MAX(M003036_INSURANCE_ID) INSURANCE_ID,";
                osqlterm = osqlterm + "MAX(M003036_DATE_OF_BIRTH) DATE_OF_BIRTH,";
                osqlterm = osqlterm + "MAX(M003036_CONTRIBUTION_AMOUNT) CONTRIBUTION_AMOUNT,";
                osqlterm = osqlterm + "MAX(M003036_CONTRIBUTION_DATE) CONTRIBUTION_DATE,";
                osqlterm = osqlterm + "MAX(M003036_PAYMENT_RESPONSIBILITY) PAYMENT_RESPONSIBILITY,";
                osqlterm = osqlterm + "MAX(M003036_INACTIVE) INACTIVE ";
                // T072001_CUSTOMER is the driving table; every customer id returned comes from it.
                osqlterm = osqlterm + "FROM T072001_CUSTOMER ";
                osqlterm = osqlterm + "LEFT JOIN ";
                // Derived table A merges two customer sources with a UNION and then groups again
                // by firm and customer. A customer present in both sources therefore yields one
                // row, with each column being the MAX of the two values.
                osqlterm = osqlterm + "(SELECT  ";
                osqlterm = osqlterm + "M007001_FIRM_NUMBER,";
                osqlterm = osqlterm + "M007001_CUSTOMER_ID,";
                osqlterm = osqlterm + "MAX(M007002_CUSTOMER_NAME) M007002_CUSTOMER_NAME,";
                osqlterm = osqlterm + "MAX(M007004_CUSTOMER_RELATIONSHIP) M007004_CUSTOMER_RELATIONSHIP,";
                osqlterm = osqlterm + "MAX(M007005_CUSTOMER_TITLE) M007005_CUSTOMER_TITLE,";
                osqlterm = osqlterm + "MAX(M007006_CUSTOMER_DOB) M007006_CUSTOMER_DOB,";
                osqlterm = osqlterm + "MAX(M007007_CUSTOMER_AGE) M007007_CUSTOMER_AGE,";
                osqlterm = osqlterm + "MAX(M007008_CUSTOMER_TYPE) M007008_CUSTOMER_TYPE,";
                osqlterm = osqlterm + "MAX(M007009_CUSTOMER_IDPROOF) M007009_CUSTOMER_IDPROOF,";
                osqlterm = osqlterm + "MAX(M007010_CUSTOMER_IDPROOF_NO) M007010_CUSTOMER_IDPROOF_NO,";
                osqlterm = osqlterm + "MAX(M007011_CUSTOMER_ISD) M007011_CUSTOMER_ISD,";
                osqlterm = osqlterm + "MAX(M007012_CUSTOMER_PHONENO) M007012_CUSTOMER_PHONENO,";
                osqlterm = osqlterm + "MAX(M007014_CUSTOMER_DOOR_NO) M007014_CUSTOMER_DOOR_NO,";
                osqlterm = osqlterm + "MAX(M007016_CUSTOMER_STREET) M007016_CUSTOMER_STREET,";
                osqlterm = osqlterm + "MAX(M007018_CUSTOMER_LOCATION) M007018_CUSTOMER_LOCATION,";
                osqlterm = osqlterm + "MAX(M007020_CUSTOMER_PANNO) M007020_CUSTOMER_PANNO,";
                osqlterm = osqlterm + "MAX(M007022_CUSTOMER_TOWN_CITY) M007022_CUSTOMER_TOWN_CITY,";
                osqlterm = osqlterm + "MAX(M007024_CUSTOMER_PIN_CODE) M007024_CUSTOMER_PIN_CODE,";
                osqlterm = osqlterm + "MAX(M007025_CUSTOMER_STATE_CODE) M007025_CUSTOMER_STATE_CODE,";
                osqlterm = osqlterm + "MAX(M007026_CUSTOMER_COUNTRY_CODE) M007026_CUSTOMER_COUNTRY_CODE";
                osqlterm = osqlterm + " ,MAX(M007028_CUSTOMER_EMAILID) M007028_CUSTOMER_EMAILID,";
                osqlterm = osqlterm + " MAX(M007029_CUSTOMER_BANK_CODE) M007029_CUSTOMER_BANK_CODE,";
                osqlterm = osqlterm + " MAX(M007030_CUSTOMER_BRANCH_CODE) M007030_CUSTOMER_BRANCH_CODE,";
                osqlterm = osqlterm + " MAX(M007032_CUSTOMER_ACNO) M007032_CUSTOMER_ACNO,";
                osqlterm = osqlterm + " MAX(M007033_CUSTOMER_ACTYPE) M007033_CUSTOMER_ACTYPE,";
                osqlterm = osqlterm + " MAX(M007034_CUSTOMER_FATHERNAME) M007034_CUSTOMER_FATHERNAME,";
                osqlterm = osqlterm + " MAX(M007035_CUSTOMER_OCCUPATION) M007035_CUSTOMER_OCCUPATION,";
                osqlterm = osqlterm + " MAX(M007036_CUSTOMER_OFFICE_ADDR1) M007036_CUSTOMER_OFFICE_ADDR1,";
                osqlterm = osqlterm + " MAX(M007037_CUSTOMER_OFFICE_ADDR2) M007037_CUSTOMER_OFFICE_ADDR2,";
                osqlterm = osqlterm + " MAX(M007038_CUSTOMER_OFFICE_ADDR3) M007038_CUSTOMER_OFFICE_ADDR3,";
                osqlterm = osqlterm + " MAX(M007044_CUSTOMER_MOTHERNAME) M007044_CUSTOMER_MOTHERNAME,";
                osqlterm = osqlterm + " MAX(M007040_CUSTOMER_NATIONALITY) M007040_CUSTOMER_NATIONALITY,";
                osqlterm = osqlterm + " MAX(M007043_CUSTOMER_BLOOD_GROUP_CODE) M007043_CUSTOMER_BLOOD_GROUP_CODE,";
                osqlterm = osqlterm + " MAX(M007041_CUSTOMER_DATE_OF_BIRTH) M007041_CUSTOMER_DATE_OF_BIRTH,";
                osqlterm = osqlterm + " MAX(M007042_CUSTOMER_MARITRIAL_STATUS) M007042_CUSTOMER_MARITRIAL_STATUS,";
                osqlterm = osqlterm + " MAX(M007046_CUSTOMER_BUS_ROUTE_CODE) M007046_CUSTOMER_BUS_ROUTE_CODE,";
                osqlterm = osqlterm + " MAX(M007039_CUSTOMER_REMARKS) M007039_CUSTOMER_REMARKS";
                // Character 10 is a line feed; it only breaks up the SQL text and has no effect on
                // the result.
                osqlterm = osqlterm + ((char)10) + " ";
                // Both UNION branches must list the same number of columns in the same order,
                // because UNION pairs columns by position. The second branch reuses the first
                // branch's M007 aliases for that reason.
                osqlterm = osqlterm + "FROM  (SELECT ";
                osqlterm = osqlterm + "M007001_FIRM_NUMBER,";
                osqlterm = osqlterm + "M007001_CUSTOMER_ID,";
                osqlterm = osqlterm + "MAX(M007002_CUSTOMER_NAME) M007002_CUSTOMER_NAME,";
                osqlterm = osqlterm + "MAX(M007004_CUSTOMER_RELATIONSHIP) M007004_CUSTOMER_RELATIONSHIP,";
                osqlterm = osqlterm + "MAX(M007005_CUSTOMER_TITLE) M007005_CUSTOMER_TITLE,";
                osqlterm = osqlterm + "MAX(M007006_CUSTOMER_DOB) M007006_CUSTOMER_DOB,";
                osqlterm = osqlterm + "MAX(M007007_CUSTOMER_AGE) M007007_CUSTOMER_AGE,";
                osqlterm = osqlterm + "MAX(M007008_CUSTOMER_TYPE) M007008_CUSTOMER_TYPE,";
                osqlterm = osqlterm + "MAX(M007009_CUSTOMER_IDPROOF) M007009_CUSTOMER_IDPROOF,";
                osqlterm = osqlterm + "MAX(M007010_CUSTOMER_IDPROOF_NO) M007010_CUSTOMER_IDPROOF_NO,";
                osqlterm = osqlterm + "MAX(M007011_CUSTOMER_ISD) M007011_CUSTOMER_ISD,";
                osqlterm = osqlterm + "MAX(M007012_CUSTOMER_PHONENO) M007012_CUSTOMER_PHONENO,";
                osqlterm = osqlterm + "MAX(M007014_CUSTOMER_DOOR_NO) M007014_CUSTOMER_DOOR_NO,";
                osqlterm = osqlterm + "MAX(M007016_CUSTOMER_STREET) M007016_CUSTOMER_STREET,";
                osqlterm = osqlterm + "MAX(M007018_CUSTOMER_LOCATION) M007018_CUSTOMER_LOCATION,";
                osqlterm = osqlterm + "MAX(M007020_CUSTOMER_PANNO) M007020_CUSTOMER_PANNO,";
                osqlterm = osqlterm + "MAX(M007022_CUSTOMER_TOWN_CITY) M007022_CUSTOMER_TOWN_CITY,";
                osqlterm = osqlterm + "MAX(M007024_CUSTOMER_PIN_CODE) M007024_CUSTOMER_PIN_CODE,";
                osqlterm = osqlterm + "MAX(M007025_CUSTOMER_STATE_CODE) M007025_CUSTOMER_STATE_CODE,";
                osqlterm = osqlterm + "MAX(M007026_CUSTOMER_COUNTRY_CODE) M007026_CUSTOMER_COUNTRY_CODE";
                osqlterm = osqlterm + " ,MAX(M007028_CUSTOMER_EMAILID) M007028_CUSTOMER_EMAILID,";
                // Oracle treats '' as NULL, and MAX ignores NULL. Blanking the bank and branch
                // codes here means those two values come only from the second source after the
                // outer MAX.
                osqlterm = osqlterm + " '' M007029_CUSTOMER_BANK_CODE,";
                osqlterm = osqlterm + " '' M007030_CUSTOMER_BRANCH_CODE,";
                osqlterm = osqlterm + " MAX(M007032_CUSTOMER_ACNO) M007032_CUSTOMER_ACNO,";
                osqlterm = osqlterm + " MAX(M007033_CUSTOMER_ACTYPE) M007033_CUSTOMER_ACTYPE,";
                osqlterm = osqlterm + " MAX(M007034_CUSTOMER_FATHERNAME) M007034_CUSTOMER_FATHERNAME,";
                osqlterm = osqlterm + " MAX(M007035_CUSTOMER_OCCUPATION) M007035_CUSTOMER_OCCUPATION,";
                osqlterm = osqlterm + " MAX(M007036_CUSTOMER_OFFICE_ADDR1) M007036_CUSTOMER_OFFICE_ADDR1,";
                osqlterm = osqlterm + " MAX(M007037_CUSTOMER_OFFICE_ADDR2) M007037_CUSTOMER_OFFICE_ADDR2,";
                osqlterm = osqlterm + " MAX(M007038_CUSTOMER_OFFICE_ADDR3) M007038_CUSTOMER_OFFICE_ADDR3,";
                osqlterm = osqlterm + " MAX(M007044_CUSTOMER_MOTHERNAME) M007044_CUSTOMER_MOTHERNAME,";
                osqlterm = osqlterm + " MAX(M007040_CUSTOMER_NATIONALITY) M007040_CUSTOMER_NATIONALITY,";
                osqlterm = osqlterm + " MAX(M007043_CUSTOMER_BLOOD_GROUP_CODE) M007043_CUSTOMER_BLOOD_GROUP_CODE,";
                osqlterm = osqlterm + " MAX(M007041_CUSTOMER_DATE_OF_BIRTH) M007041_CUSTOMER_DATE_OF_BIRTH,";
                osqlterm = osqlterm + " MAX(M007042_CUSTOMER_MARITRIAL_STATUS) M007042_CUSTOMER_MARITRIAL_STATUS,";
                osqlterm = osqlterm + " MAX(M007046_CUSTOMER_BUS_ROUTE_CODE) M007046_CUSTOMER_BUS_ROUTE_CODE,";
                osqlterm = osqlterm + " MAX(M007039_CUSTOMER_REMARKS) M007039_CUSTOMER_REMARKS";
                osqlterm = osqlterm + " FROM  T007070_CUSTOMER";
                // Only this firm's rows enter each branch, so the later grouping never mixes
                // firms.
                osqlterm = osqlterm + "  WHERE  M007001_FIRM_NUMBER = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "'";
                // The age condition applies only to the first source; the second source has no age
                // filter.
                osqlterm = osqlterm + " AND M007007_CUSTOMER_AGE >= '18' ";
                osqlterm = osqlterm + " GROUP BY M007001_FIRM_NUMBER,M007001_CUSTOMER_ID";
                // UNION also removes rows that are identical across or within the branches before
                // the regrouping.
                osqlterm = osqlterm + " union";
                osqlterm = osqlterm + " SELECT";
                osqlterm = osqlterm + " M056001_FIRM_NUMBER,";
                osqlterm = osqlterm + " M056001_CUSTOMER_ID,";
                osqlterm = osqlterm + " MAX(M056002_CUSTOMER_NAME) M007002_CUSTOMER_NAME,";
                osqlterm = osqlterm + " MAX(M056004_CUSTOMER_RELATIONSHIP) M007004_CUSTOMER_RELATIONSHIP,";
                // Columns the second source lacks are filled with '' or NULL. Both count as NULL
                // in Oracle, so for a customer in both sources the first source's value survives
                // the outer MAX.
                osqlterm = osqlterm + " '' M007005_CUSTOMER_TITLE,";
                osqlterm = osqlterm + " MAX(M056006_CUSTOMER_DOB) M007006_CUSTOMER_DOB,";
                osqlterm = osqlterm + " NULL M007007_CUSTOMER_AGE,";
                osqlterm = osqlterm + " MAX(M056008_CUSTOMER_TYPE) M007008_CUSTOMER_TYPE,";
                osqlterm = osqlterm + " MAX(M056009_CUSTOMER_IDPROOF) M007009_CUSTOMER_IDPROOF,";
                osqlterm = osqlterm + " MAX(M056010_CUSTOMER_IDPROOF_NO) M007010_CUSTOMER_IDPROOF_NO,";
                osqlterm = osqlterm + " '' M007011_CUSTOMER_ISD,";
                osqlterm = osqlterm + " MAX(M056012_CUSTOMER_PHONENO) M007012_CUSTOMER_PHONENO,";
                osqlterm = osqlterm + " '' M007014_CUSTOMER_DOOR_NO,";
                osqlterm = osqlterm + " '' M007016_CUSTOMER_STREET,";
                osqlterm = osqlterm + " MAX(M056018_CUSTOMER_LOCATION) M007018_CUSTOMER_LOCATION,";
                osqlterm = osqlterm + " MAX(M056020_CUSTOMER_PANNO) M007020_CUSTOMER_PANNO,";
                osqlterm = osqlterm + " MAX(M056022_CUSTOMER_TOWN_CITY) M007022_CUSTOMER_TOWN_CITY,";
                osqlterm = osqlterm + " MAX(M056024_CUSTOMER_PIN_CODE) M007024_CUSTOMER_PIN_CODE,";
                osqlterm = osqlterm + " MAX(M056025_CUSTOMER_STATE_CODE) M007025_CUSTOMER_STATE_CODE,";
                // The fixed country literal takes part in the outer MAX like any other value. For
                // a customer found in both sources, the larger of the two strings is kept.
                osqlterm = osqlterm + " 'IND' M007026_CUSTOMER_COUNTRY_CODE";
                osqlterm = osqlterm + " ,MAX(M056028_CUSTOMER_EMAILID) M007028_CUSTOMER_EMAILID,";
                osqlterm = osqlterm + " MAX(M056029_CUSTOMER_BANK_CODE) M007029_CUSTOMER_BANK_CODE,";
                osqlterm = osqlterm + " MAX(M056030_CUSTOMER_BRANCH_CODE) M007030_CUSTOMER_BRANCH_CODE,";
                osqlterm = osqlterm + " MAX(M056032_CUSTOMER_ACNO) M007032_CUSTOMER_ACNO,";
                osqlterm = osqlterm + " '' M007033_CUSTOMER_ACTYPE,";
                osqlterm = osqlterm + " '' M007034_CUSTOMER_FATHERNAME,";
                osqlterm = osqlterm + " '' M007035_CUSTOMER_OCCUPATION,";
                osqlterm = osqlterm + " '' M007036_CUSTOMER_OFFICE_ADDR1,";
                osqlterm = osqlterm + " '' M007037_CUSTOMER_OFFICE_ADDR2,";
                osqlterm = osqlterm + " '' M007038_CUSTOMER_OFFICE_ADDR3,";
                osqlterm = osqlterm + " '' M007044_CUSTOMER_MOTHERNAME,";
                osqlterm = osqlterm + " '' M007040_CUSTOMER_NATIONALITY,";
                osqlterm = osqlterm + " '' M007043_CUSTOMER_BLOOD_GROUP_CODE,";
                osqlterm = osqlterm + " NULL M007041_CUSTOMER_DATE_OF_BIRTH,";
                osqlterm = osqlterm + " '' M007042_CUSTOMER_MARITRIAL_STATUS,";
                osqlterm = osqlterm + " '' M007046_CUSTOMER_BUS_ROUTE_CODE,";
                osqlterm = osqlterm + " MAX(M056039_CUSTOMER_REMARKS) M007039_CUSTOMER_REMARKS";
                osqlterm = osqlterm + " FROM   T056003_FOREIGN_NRI_CUSTOMER";
                osqlterm = osqlterm + "  WHERE  M056001_FIRM_NUMBER = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "'";
                osqlterm = osqlterm + "  GROUP BY M056001_FIRM_NUMBER,M056001_CUSTOMER_ID";
                osqlterm = osqlterm + " ";
                osqlterm = osqlterm + "     )";
                // This regrouping collapses the per-source rows into one row per firm and customer
                // before A is joined.
                osqlterm = osqlterm + " GROUP BY M007001_FIRM_NUMBER,M007001_CUSTOMER_ID";
                osqlterm = osqlterm + "" + Environment.NewLine; ;
                osqlterm = osqlterm + ") A";
                osqlterm = osqlterm + " ON A.M007001_FIRM_NUMBER = T072001_FIRM_NUMBER";
                osqlterm = osqlterm + " AND A.M007001_CUSTOMER_ID = T072001_CUSTOMER_ID";
                // An inner join drops customers without a membership row. Because its condition
                // compares A's columns, it also drops customers that found no row in A through the
                // preceding left join.
                osqlterm = osqlterm + " INNER JOIN T003036_CUSTOMER_MEMBERSHIP_DETAILS B";
                osqlterm = osqlterm + " ON A.M007001_FIRM_NUMBER = B.M003036_FIRM_NUMBER";
                osqlterm = osqlterm + " AND A.M007001_CUSTOMER_ID = B.M003036_CUSTOMER_ID";
                // Membership rows must also match a branch of the same firm, or the customer is
                // dropped.
                osqlterm = osqlterm + " INNER JOIN T003002_BRANCH C";
                osqlterm = osqlterm + " ON M003036_FIRM_NUMBER = M003002_FIRM_NUMBER";
                osqlterm = osqlterm + " AND M003036_BRANCH_ID = M003002_BRANCH_ID";
                osqlterm = osqlterm + "" + Environment.NewLine; ;
                // The sub-branch join is optional. SUB_BRANCH_NAME comes back null when a
                // membership row has no matching sub-branch.
                osqlterm = osqlterm + "LEFT JOIN T003003_COMPANY_SUB_BRANCH D";
                osqlterm = osqlterm + " ON M003036_FIRM_NUMBER = M003003_FIRM_NUMBER";
                osqlterm = osqlterm + " AND M003036_BRANCH_ID = M003003_BRANCH_ID";
                osqlterm = osqlterm + " AND M003036_SUB_BRANCH_ID = M003003_SUB_BRANCH_ID";
                osqlterm = osqlterm + "" + Environment.NewLine; ;
                // The agent-enrollment row supplies the PAN column and is matched on the customer
                // id.
                osqlterm = osqlterm + "LEFT JOIN T001028_AGENT_ENROLLMENT E";
                osqlterm = osqlterm + " ON M007001_FIRM_NUMBER=M001028_FIRM_NUMBER";
                osqlterm = osqlterm + " AND M001028_AGENT_CUST_ID=T072001_CUSTOMER_ID";
                osqlterm = osqlterm + "" + Environment.NewLine; ;

                // Employee rows are pre-grouped by firm, branch, employee and inactive flag. An
                // employee stored with differing inactive flags gives more than one row here,
                // which the outer MAX then collapses.
                osqlterm = osqlterm + "LEFT JOIN (SELECT D001001_FIRM_NUMBER,D001001_BRANCH_ID,D001001_EMPLOYEE_ID,MAX(D001002_EMPLOYEE_NAME) D001002_EMPLOYEE_NAME,";
                osqlterm = osqlterm + " MAX(D001005_EMPLOYEE_BRANCH_CODE)D001005_EMPLOYEE_BRANCH_CODE,D001013_INACTIVE";
                osqlterm = osqlterm + " FROM T001013_EMPLOYEE_MASTER";
                osqlterm = osqlterm + " GROUP BY D001001_FIRM_NUMBER,D001001_BRANCH_ID,D001001_EMPLOYEE_ID,D001013_INACTIVE";
                osqlterm = osqlterm + " ) F ON M003036_FIRM_NUMBER = D001001_FIRM_NUMBER";
                osqlterm = osqlterm + " AND M003036_BRANCH_ID = D001001_BRANCH_ID";
                osqlterm = osqlterm + " AND M003036_EMPLOYEE_ID = D001001_EMPLOYEE_ID";
                // This extra-information table supplies the surname used both as a column and as
                // the first sort key.
                osqlterm = osqlterm + " LEFT JOIN T056065_EXTRA_INFORMATION on M007001_FIRM_NUMBER=T056065_FIRM_ID AND M007001_CUSTOMER_ID=T056065_CUSTOMER_ID";
                osqlterm = osqlterm + " LEFT JOIN T072025_EXECUTIVE_SERVICES on M007001_FIRM_NUMBER=T072025_FIRM_ID AND M007001_CUSTOMER_ID=T072025_CUSTOMER_ID";
                // The firm is checked on both the customer side and the membership side.
                osqlterm = osqlterm + " WHERE  M007001_FIRM_NUMBER = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "'";
                osqlterm = osqlterm + "  AND M003036_FIRM_NUMBER = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "'";
                // The fragment starts with " AND", so it appends directly to the conditions above.
                // When it is empty, the WHERE clause is unchanged.
                osqlterm = osqlterm + " " + subbranch + "";
                osqlterm = osqlterm + " AND M003036_BRANCH_ID <> 'BRVOID'";
                // Sorting is by surname, then customer name, then customer id, so rows that tie on
                // both names keep a stable order.
                osqlterm = osqlterm + " GROUP BY T072001_CUSTOMER_ID, T072001_FIRM_NUMBER";
                osqlterm = osqlterm + " ORDER BY MAX(T056065_SURNAME),MAX(M007002_CUSTOMER_NAME),T072001_CUSTOMER_ID";

                // The adapter is stored on loLdcommon so that finally can dispose it. Because the
                // connection is already open, Fill leaves it open, which is why the code below
                // closes it explicitly.
                loLdcommon.moDataadapter = new OracleDataAdapter(osqlterm, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(dt);

                // An empty result is reported as null with a "No Records Found" message rather
                // than an empty table. The table is disposed first so nothing holds onto it.
                if (dt.Rows.Count == 0)
                {
                    if (dt.Rows.Count == 0)
                    {
                        loLdcommon.gcErrormessage = "No Records Found ";
                    }
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    dt?.Dispose();
                    dt = null;
                    return null;
                }

                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }

                // The message carries the row count; for example, 12 customers give "Records Found
                // 12".
                loLdcommon.gcErrormessage = "Records Found " + dt.Rows.Count.ToString();

                return dt;
            }
            catch (Exception ex)
            {
                int errorloc = 0;
                if (Regex.IsMatch(ex.StackTrace, "line [0-9]+]*"))
                {
                    if (Regex.Match(ex.StackTrace, "line [0-9]+]*").Index > 0)
                    {
                        int.TryParse(Regex.Match(ex.StackTrace, "line ([0-9]+)").Groups[1].Value, out errorloc);
                    }
                }
                // The message combines the exception text, the method name from reflection, and
                // the extracted line number, in that fixed layout.
                loLdcommon.gcErrormessage = "Find Error :" + ex.Message + Environment.NewLine + "Function Name : " + MethodBase.GetCurrentMethod().Name + ", Error Line No : " + errorloc.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                // The log entry receives the stack trace, the composed message, the firm, the user
                // id joined directly to the login IP address, and the SQL text built up to the
                // point of failure.
                loLdcommon.WriteToErrorLog("c247", ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, osqlterm);
                return null;

            }
            finally
            {
                // Finally runs after every return, including the successful one. The adapter and
                // connection are always disposed and set to null, so the caller must assign a new
                // open connection before the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null;
                loLdcommon.gcConn?.Dispose();
                loLdcommon.gcConn = null;
            }
        }

    }

}
