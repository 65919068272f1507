/*
 * Reads cash and bank ledger rows from ACNTRANS for one cash or bank account code and returns them
 * in a DataSet whose main table is named CASHBANK; the absolute value of tnAngleselection picks
 * the query shape. The method first builds SQL fragments as strings: zone, region and branch joins
 * and conditions, head-office sub-branch scope, cheque range, date range and product filter. It
 * then splices them into one of three query families (angles 4/5, 2/3 and 7 to 10). After filling,
 * rows flagged as encoded are decoded through EncryptDecrypt, and the 2/3 and 7 to 10 families
 * total each run of equal PARTICULARS. Status and error text go back through
 * loLdcommon.gcErrormessage. The finally block disposes and clears loLdcommon.gcConn and
 * loLdcommon.moDataadapter on every exit, so each call needs its own already-open connection.
 */
using System; 
using System.Data; 
using System.Linq; 
using System.Text.RegularExpressions; 
using Ldcommon;
using BLL;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;

namespace cashandjournal
{
public partial class cashjournal : BLL.BllDisposable
{
#region @ Get Cashbanka Details.. @

//getcashbankdetails
public System.Data.DataSet getcashbankdetails(string tcCashbankcode, DateTime tdStartdate, DateTime tdEnddate, int tnIgnorefirmnumber, int tnAngleselection, int tnDatasessionid, string tcBackend, string tcDbfalias, string tcMainstring, string tcSubstring, int tnIgnorestartdate, string tcStartchequeno, string tcEndchequeno, int tnParticularexchange, string tcExchangecode, int tnEntirebranch, string tcBranchcode, int tnProductcode, int tnEntireZone, string tcZonefilter, int tnEntireregion, string tcRegionfilter, ldclasslibrary loLdcommon, int tnEntireVouchernos, string tcStartVouchernumber, string tcEndvouchernumber)
{
// Declared outside the try block so the catch block can pass the last SQL text built to
// WriteToErrorLog.
string lcSqlstatement = string.Empty;
DataTable loDatatable;
string lcExchangedetails;
string lcZonedetails;
string lcZonecondition;
string lcRegiondetails;
DataSet loDataset;
string lcChequedetails;
string lcBranchho;
string lcBranchdetail;
string lcDatecondition;
string lcProductcondition;
string lcProductfilter;
string lcParticulars;
DataTable loBranchdetails;
DataTable loBanksubgroup;
OracleDataAdapter loAdapter;
// @ Purpose : get cashbank Details..
try
{
   // A 32-bit process on a 64-bit OS is refused before any query runs: the connection is closed
   // and null is returned with a message. The finally block still runs after this return and
   // disposes the connection.
   if (Environment.Is64BitOperatingSystem)
   {
      if (!Environment.Is64BitProcess)
      {
         loLdcommon.gcErrormessage = "64-Bit RELEASE Issue at cashandjournal.getcashbank...";
         if (loLdcommon.gcConn.State == ConnectionState.Open)
            loLdcommon.gcConn.Close();
         return null;
      }
   }
   // The method never opens the connection itself; the caller must hand it over already open.
   // Returning here still disposes gcConn in the finally block.
   if (loLdcommon.gcConn.State != ConnectionState.Open)
   {
      // generate the status message..
      loLdcommon.gcErrormessage = "Database Connection Failed.";
      return null;
   }

   // The name CASHBANK matters: the final status message at the end of the try block looks this
   // table up by name in the DataSet.
   loDatatable = new System.Data.DataTable { TableName = "CASHBANK" };
   lcExchangedetails = string.Empty;
   lcZonedetails = string.Empty;
   lcZonecondition = string.Empty;
   lcRegiondetails = string.Empty;

   // A value of 0 means a zone filter is wanted. Branches are tied to exchanges by characters 4
   // and 5 of ACNTRANS.BRANCHID, then to ZONEMASTER through EXCHANGE. The EXCBRANCH join and the
   // EXCHANGE/ZONEMASTER joins go into separate strings because some queries splice in only one of
   // them.
   if (tnEntireZone == 0)
   {
      lcExchangedetails += " INNER JOIN EXCBRANCH ON SUBSTR(ACNTRANS.BRANCHID,4,2) = EXCBRANCH.BRANCHCODE ";
      lcZonedetails += " INNER JOIN EXCHANGE ON EXCBRANCH.EXCHANGECODE = EXCHANGE.EXCHANGECODE ";
      lcZonedetails += " INNER JOIN ZONEMASTER ON EXCHANGE.ZNCODE = ZONEMASTER.ZNCODE ";
      // ToSqlList turns a [COMMASEP]-separated list into quoted items. For example,
      // "N1[COMMASEP]S2" becomes N1','S2, and the surrounding quotes give IN ('N1','S2').
      lcZonecondition = " AND ZONEMASTER.ZNCODE IN ('" + ToSqlList(tcZonefilter) + "') ";
   }
   // A region filter needs the same three joins as the zone filter. They are added here only when
   // the zone branch above did not add them, so each join appears once in the text.
   if (tnEntireregion == 0)
   {
      if (tnEntireZone == 0)
      {
         lcRegiondetails = " AND ZONEMASTER.AREACODE IN ('" + ToSqlList(tcRegionfilter) + "') ";
      }
      else
      {
         lcExchangedetails += " INNER JOIN EXCBRANCH ON SUBSTR(ACNTRANS.BRANCHID,4,2) = EXCBRANCH.BRANCHCODE ";
         lcZonedetails += " INNER JOIN EXCHANGE ON EXCBRANCH.EXCHANGECODE = EXCHANGE.EXCHANGECODE ";
         lcZonedetails += " INNER JOIN ZONEMASTER ON EXCHANGE.ZNCODE = ZONEMASTER.ZNCODE ";
         lcRegiondetails = " AND ZONEMASTER.AREACODE IN ('" + ToSqlList(tcRegionfilter) + "') ";
      }
   }
   // When a branch list is given, the EXCBRANCH and EXCHANGE joins are added only if neither the
   // zone nor the region branch added them. The branch condition is appended to lcRegiondetails,
   // so it lands wherever the region text is spliced.
   if (tnEntirebranch == 0)
   {
      if (tnEntireZone == 1 && tnEntireregion == 1)
      {
         lcExchangedetails += " INNER JOIN EXCBRANCH ON SUBSTR(ACNTRANS.BRANCHID,4,2) = EXCBRANCH.BRANCHCODE ";
         lcZonedetails += " INNER JOIN EXCHANGE ON EXCBRANCH.EXCHANGECODE = EXCHANGE.EXCHANGECODE ";
      }
      lcRegiondetails += " AND ACNTRANS.BRANCHID IN ('" + ToSqlList(tcBranchcode) + "') ";
   }
   // A particular-exchange filter (0) filters on EXCBRANCH.EXCHANGECODE, so the EXCBRANCH join is
   // supplied on its own when no earlier filter added it.
   if (tnParticularexchange == 0 && lcExchangedetails == string.Empty)
      lcExchangedetails = " INNER JOIN EXCBRANCH ON SUBSTR(ACNTRANS.BRANCHID,4,2) = EXCBRANCH.BRANCHCODE ";

   loDataset = new DataSet();
   lcChequedetails = string.Empty;
   lcBranchho = string.Empty;
   lcBranchdetail = string.Empty;

   // Only logins whose gcBranchid starts with "H" but is not exactly "HO" get a branch
   // restriction; "HO" and all other logins leave lcBranchho empty. An empty gcBranchid makes
   // Substring throw, and the catch block turns that into the error message.
   if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
   {
      if (loLdcommon.gcBranchid != "HO")
      {
         // With gnSubho set to 1, the login covers the list of sub-branch codes in gaSubbranchho.
         // Otherwise it covers the single gcBranchcode.
         if (loLdcommon.gnSubho == 1)
         {
            // Angles 4 and 5 match each code against both the full BRANCHID and its characters 4
            // and 5; other angles match the full BRANCHID only.
            if (tnAngleselection == 4 || tnAngleselection == 5)
            {
               int lnCounter = 0;
               // Up to 75 codes, or an individual login, are written inline as OR terms. Longer
               // lists are replaced by a subquery on DLCONTROL keyed on firm and user.
               if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
               {
                  // Example: gaSubbranchho {"A1","B2",""} yields AND (( BRANCHID='A1' OR
                  // BRANCHID='B2' OR 1 = 2 ) OR ( SUBSTR(BRANCHID,4,2)='A1' OR
                  // SUBSTR(BRANCHID,4,2)='B2' OR 1 = 2 )). The groups are closed only when a blank
                  // entry follows a used one, so the array relies on a trailing blank entry as its
                  // end marker.
                  lcBranchho = " AND ((";
                  lcBranchdetail = " OR (";
                  for (lnCounter = 0; lnCounter <= loLdcommon.gaSubbranchho.Length - 1; lnCounter++)
                  {
                     lcBranchho += " ACNTRANS.BRANCHID = '" + loLdcommon.gaSubbranchho[lnCounter] + "'";
                     lcBranchdetail += " SUBSTR(ACNTRANS.BRANCHID,4,2) = '" + loLdcommon.gaSubbranchho[lnCounter] + "'";
                     if (lnCounter + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                     {
                        if (loLdcommon.gaSubbranchho[lnCounter + 1].Trim() != string.Empty)
                        {
                           lcBranchho += " OR";
                           lcBranchdetail += " OR";
                        }
                        else
                        {
                           // 1 = 2 is always false, so it ends the OR chain without changing its
                           // result. The second group is appended to the first only here, so both
                           // are joined exactly once.
                           lcBranchho += " OR 1 = 2 )";
                           lcBranchdetail += " OR 1 = 2 ))";
                           lcBranchho += lcBranchdetail;
                           break;
                        }
                     }
                  }
                  // Any hierarchy filter flag adds a second restriction: ACNTRANS.BRANCHID must be
                  // in a BRANCH subquery built from gaSubbranchcode. The same blank-entry rule
                  // closes both the IN parenthesis and the WHERE parenthesis with "))".
                  if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                  {
                     lcBranchho += " AND ACNTRANS.BRANCHID IN (SELECT BRANCH.BRANCHCODE FROM BRANCH WHERE (";
                     for (lnCounter = 0; lnCounter <= loLdcommon.gaSubbranchcode.Length - 1; lnCounter++)
                     {
                        // The first set flag wins, checked in this order: family, sub-family,
                        // dealer, current dealer, cross dealer, team leader, introducer. Each
                        // picks the column compared against every code.
                        if (loLdcommon.gnFamilyfilter == 1) {
                           lcBranchho += " BRANCH.DEALERCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnSubFamilyfilter == 1) {
                           lcBranchho += " BRANCH.BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnDealerfilter == 1) {
                           lcBranchho += " BRID.EXCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnCurDealerfilter == 1) {
                           lcBranchho += " BRANCH.ACD_BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnCrossdealerfilter == 1) {
                           // The cross-dealer filter accepts a code that matches either EXCODE or
                           // DEALERCODE, so each code contributes two OR terms.
                           lcBranchho += " BRID.EXCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' OR BRANCH.DEALERCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnTeamleaderfilter == 1) {
                           lcBranchho += " LEADER.BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnIntroducerfilter == 1) {
                           lcBranchho += " INTRODUCER.BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else {
                           // Reached only when none of the earlier flags is 1; the enclosing test
                           // then guarantees gnRelationshipfilter is the flag that is set.
                           lcBranchho += " R.RELATIONSHIPCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        }
                        if (lnCounter + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                        {
                           if (loLdcommon.gaSubbranchcode[lnCounter + 1].Trim() != string.Empty)
                           {
                              lcBranchho += " OR";
                           }
                           else
                           {
                              lcBranchho += "))";
                              break;
                           }
                        }
                     }
                  }
               }
               else
               {
                  // DLCONTROL lists the branches allowed for this firm and user (HOUSERID). It
                  // stands in for the inline list when that list is too long.
                  lcBranchho = " AND ACNTRANS.BRANCHID IN ";
                  lcBranchho += "(SELECT BRANCHCODE FROM DLCONTROL WHERE FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "' AND HOUSERID = '" + loLdcommon.gcUserid + "'";
                  lcBranchho += ")";
               }
            }
            else
            {
               // Same building rules as the angle 4/5 path, but only the full BRANCHID is
               // compared. For example, {"A1",""} yields AND ( ACNTRANS.BRANCHID = 'A1').
               int lnCounter = 0;
               if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
               {
                  lcBranchho = " AND (";
                  for (lnCounter = 0; lnCounter <= loLdcommon.gaSubbranchho.Length - 1; lnCounter++)
                  {
                     lcBranchho += " ACNTRANS.BRANCHID = '" + loLdcommon.gaSubbranchho[lnCounter] + "'";
                     if (lnCounter + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                     {
                        if (loLdcommon.gaSubbranchho[lnCounter + 1].Trim() != string.Empty)
                        {
                           lcBranchho += " OR";
                        }
                        else
                        {
                           lcBranchho += ")";
                           break;
                        }
                     }
                  }
                  if (loLdcommon.gnFamilyfilter == 1 || loLdcommon.gnSubFamilyfilter == 1 || loLdcommon.gnDealerfilter == 1 || loLdcommon.gnTeamleaderfilter == 1 || loLdcommon.gnIntroducerfilter == 1 || loLdcommon.gnRelationshipfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCurDealerfilter == 1 || loLdcommon.gnCrossdealerfilter == 1)
                  {
                     lcBranchho += " AND ACNTRANS.BRANCHID IN (SELECT BRANCH.BRANCHCODE FROM BRANCH WHERE (";
                     for (lnCounter = 0; lnCounter <= loLdcommon.gaSubbranchcode.Length - 1; lnCounter++)
                     {
                        if (loLdcommon.gnFamilyfilter == 1) {
                           lcBranchho += " BRANCH.DEALERCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnSubFamilyfilter == 1) {
                           lcBranchho += " BRANCH.BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnDealerfilter == 1) {
                           lcBranchho += " BRID.EXCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnCurDealerfilter == 1) {
                           lcBranchho += " BRANCH.ACD_BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnCrossdealerfilter == 1) {
                           lcBranchho += " BRID.EXCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "' OR BRANCH.DEALERCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnTeamleaderfilter == 1) {
                           lcBranchho += " LEADER.BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else if (loLdcommon.gnIntroducerfilter == 1) {
                           lcBranchho += " INTRODUCER.BRANCHCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        } else {
                           lcBranchho += " R.RELATIONSHIPCODE = '" + loLdcommon.gaSubbranchcode[lnCounter] + "'";
                        }
                        if (lnCounter + 1 <= loLdcommon.gaSubbranchcode.Length - 1)
                        {
                           if (loLdcommon.gaSubbranchcode[lnCounter + 1].Trim() != string.Empty)
                           {
                              lcBranchho += " OR";
                           }
                           else
                           {
                              lcBranchho += "))";
                              break;
                           }
                        }
                     }
                  }
               }
               else
               {
                  lcBranchho = " AND ACNTRANS.BRANCHID IN ";
                  lcBranchho += "(SELECT BRANCHCODE FROM DLCONTROL WHERE FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "' AND HOUSERID = '" + loLdcommon.gcUserid + "'";
                  lcBranchho += ")";
               }
            }
         }
         else if (tnAngleselection == 4 || tnAngleselection == 5)
         {
            lcBranchho = " AND (ACNTRANS.BRANCHID = '" + loLdcommon.gcBranchcode + "'";
            lcBranchho += " OR SUBSTR(ACNTRANS.BRANCHID,4,2) = '" + loLdcommon.gcBranchcode + "') ";
         }
         else
         {
            lcBranchho = " AND ACNTRANS.BRANCHID = '" + loLdcommon.gcBranchcode + "'";
         }
      }
   }

   // A cheque range is used only when both ends are given. The fragment ends with " AND " because
   // it is placed first in the angle 4/5 WHERE clause, ahead of tcMainstring. Its bind values are
   // added only when this string is non-empty.
   if (!string.IsNullOrEmpty(tcStartchequeno))
   {
      if (!string.IsNullOrEmpty(tcEndchequeno))
      {
         lcChequedetails = " ACNT.INSTRUMENTNUMBER BETWEEN :STARTCHEQUENO AND :ENDCHEQUENO";
         lcChequedetails += " AND ";
      }
   }
   lcDatecondition = string.Empty;
   // Convert.ToString on a DateTime always returns a formatted date, never an empty string, so
   // only the angle decides whether the range is added. The range is spliced only into the angle
   // 4/5 query, and the time of day is dropped by the dd/MM/yyyy format.
   if (Convert.ToString(tdStartdate) != string.Empty)
   {
      if (Convert.ToString(tdEnddate) != string.Empty)
      {
         if (Math.Abs(tnAngleselection) == 4 || Math.Abs(tnAngleselection) == 5 || Math.Abs(tnAngleselection) == 6 || Math.Abs(tnAngleselection) == 1)
         {
            lcDatecondition = " ACNTRANS.TRANDATE BETWEEN TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcDatecondition = lcDatecondition + " AND TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
         }
      }
   }

   // A product code of -1 means all products. There are two forms because the opening-balance
   // query filters on ACNT.PRODUCTCODE while the others filter on ACNTRANS.PRODUCTCODE.
   lcProductcondition = tnProductcode == -1 ? "" : " AND ACNTRANS.PRODUCTCODE = " + tnProductcode.ToString() + " ";
   lcProductfilter = tnProductcode == -1 ? "" : " AND ACNT.PRODUCTCODE = " + tnProductcode.ToString() + " ";

   loBranchdetails = new DataTable();
   lcSqlstatement = string.Empty;
   // Checks that the firm has any ACNTRANS rows at all. If it has none, the method stops with NO
   // RECORDS FOUND before any report query is built.
   lcSqlstatement += "SELECT BRANCHID,SUBSTR(BRANCHID,1,2) AS BRTYPE FROM ACNTRANS ";
   lcSqlstatement = lcSqlstatement + "WHERE FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
   // Each query's adapter is stored in the shared loLdcommon.moDataadapter field in turn; the
   // finally block disposes whichever adapter that field holds last.
   loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
   loLdcommon.moDataadapter.Fill(loBranchdetails);
   if (loBranchdetails.Rows.Count == 0)
   {
      if (loLdcommon.gcConn.State == ConnectionState.Open)
         loLdcommon.gcConn.Close();
      loLdcommon.gcErrormessage = "NO RECORDS FOUND..";
      return null;
   }

   // The firm must have an ACNTCONTROL row for the financial year held in gcFinancialyear. The
   // report queries filter ACNTCONTROL by the numeric gnFinancialyear instead.
   loBanksubgroup = new DataTable();
   lcSqlstatement = "SELECT ACNTCONTROL.FIRMNUMBER, ACNTCONTROL.BANKCASHSUBGROUP FROM ACNTCONTROL ";
   lcSqlstatement = lcSqlstatement + "WHERE ACNTCONTROL.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
   lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.FINYEAR = '" + loLdcommon.gcFinancialyear + "'";
   loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
   loLdcommon.moDataadapter.Fill(loBanksubgroup);
   if (loBanksubgroup.Rows.Count == 0)
   {
      loLdcommon.gcErrormessage = "Bank Sub-Group Not Defined";
      if (loLdcommon.gcConn.State == ConnectionState.Open)
         loLdcommon.gcConn.Close();
      loBranchdetails?.Dispose();
      loDatatable?.Dispose();
      loBanksubgroup?.Dispose();
      return null;
   }

   lcSqlstatement = string.Empty;
   // Negative angles take the same case as their absolute value. An absolute value with no case,
   // such as 1 or 6, runs no query; the empty CASHBANK table is then returned with the message
   // "Records Count - 0".
   int lnAngle = Math.Abs(tnAngleselection);
   switch (lnAngle)
   {
      case 4:
      case 5:
      {
         // DEBIT and CREDIT are swapped in the select list: ACNTRANS.CREDIT arrives as DEBIT and
         // ACNTRANS.DEBIT as CREDIT. Every later step that reads these columns works on the
         // swapped figures.
         lcSqlstatement = "SELECT ACNTRANS.TRANDATE AS VOUCHERDATE,ACNTRANS.SLNO,ACNTRANS.VOUCHERNUMBER AS VOUCHERNUMBER,";
         lcSqlstatement += "ACNTRANS.CREDIT AS DEBIT, ACNTRANS.DEBIT AS CREDIT,";
         lcSqlstatement += "TRIM(INSTHEAD.INSTHEADNAME) AS INSTHEADNAME,ACNTRANS.PARTICULARS,ACNTRANS.TRANTYPE,";
         lcSqlstatement += "ACNT.PARTICULARTYPE AS TRANTYPE2,ACNTCONTROL.BANKCASHSUBGROUP,ACNT.INSTRUMENTNUMBER INSTRUMENTNUMBER,";
         lcSqlstatement += "CONTRA.VOUCHERNUMBER AS CONTRAVOUCHER,ACNTCONTROL.CASHACCODE,ACNT.PARTICULARTYPE AS PAYMENTTYPE,ACNTRANS.FIRMNUMBER AS FIRMNUMBER,ACNTRANS.BRANCHID,ACNTRANS.PRODUCTCODE AS PRODUCTCODE,";
         lcSqlstatement += "ACNT.ACNAME ACNAME,ACNT.ENCODED B_ENCODED";
         lcSqlstatement += " FROM ACNTRANS";
         // The firm, the :CASHBANKCODE bind value and the financial year sit in the ACNTCONTROL
         // join condition rather than in the WHERE clause. They still limit rows, because this is
         // an inner join.
         lcSqlstatement += " INNER JOIN ACNTCONTROL ON ACNTRANS.FIRMNUMBER = ACNTCONTROL.FIRMNUMBER AND ACNTRANS.CASHACCODE = ACNTCONTROL.CASHACCODE";
         lcSqlstatement = lcSqlstatement + " AND ACNTRANS.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
         lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.CASHACCODE = :CASHBANKCODE";
         lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.FINYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
         lcSqlstatement += " LEFT OUTER JOIN ACNT ON ACNTRANS.FIRMNUMBER = ACNT.FIRMNUMBER AND ACNTRANS.BRANCHID = ACNT.BRANCHID AND ACNTRANS.PARTICULARS = ACNT.ACCODE";
         lcSqlstatement += " LEFT OUTER JOIN ACNTYPE ON ACNT.FIRMNUMBER = ACNTYPE.FIRMNUMBER AND ACNT.ACNTYPECODE = ACNTYPE.ACNTYPECODE";
         lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.CASHACCODE = :CASHBANKCODE";
         lcSqlstatement += " LEFT OUTER JOIN INSTHEAD ON ACNT.FIRMNUMBER = INSTHEAD.FIRMNUMBER AND INSTHEAD.INSTHEADCODE = ACNT.INSTHEADCODE";
         lcSqlstatement += " LEFT OUTER JOIN CONTRA ON ACNTRANS.FIRMNUMBER = CONTRA.FIRMNUMBER AND ACNTRANS.CONTRACODE = CONTRA.CONTRACODE";
         lcSqlstatement += " AND ACNTRANS.BRANCHID = CONTRA.BRANCHID AND ACNTRANS.SUBBRANCHID = CONTRA.SUBBRANCHID";
         // The WHERE text is the cheque fragment (ending in AND), then the caller's tcMainstring,
         // then lcDatecondition (no leading AND), then fragments that start with AND. tcMainstring
         // must supply the text that joins these into valid SQL.
         lcSqlstatement = lcSqlstatement + " WHERE " + lcChequedetails + tcMainstring;
         lcSqlstatement = lcSqlstatement + lcDatecondition + lcProductcondition + lcBranchho + " ";
         // A tnEntireVouchernos of 0 limits rows to an inclusive voucher-number range, given as
         // bind variables and bound below under the same condition.
         if (tnEntireVouchernos == 0)
         {
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.VOUCHERNUMBER >= :STARTVOUCHERNUMBER";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.VOUCHERNUMBER <= :ENDVOUCHERNUMBER";
         }
         lcSqlstatement += " AND NVL(ACNTRANS.ISDELETED,0) = 0";
         lcSqlstatement += " ORDER BY ACNTRANS.TRANDATE, ACNTRANS.VOUCHERNUMBER, ACNTRANS.SLNO";
         // The statement uses :CASHBANKCODE twice. BindParameter turns on binding by name, so the
         // single parameter added here fills both places.
         loAdapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
         BindParameter(loAdapter, "CASHBANKCODE", tcCashbankcode);
         if (lcChequedetails != string.Empty)
         {
            BindParameter(loAdapter, "STARTCHEQUENO", tcStartchequeno);
            BindParameter(loAdapter, "ENDCHEQUENO", tcEndchequeno);
         }
         if (tnEntireVouchernos == 0)
         {
            BindParameter(loAdapter, "STARTVOUCHERNUMBER", tcStartVouchernumber);
            BindParameter(loAdapter, "ENDVOUCHERNUMBER", tcEndvouchernumber);
         }
         loLdcommon.moDataadapter = loAdapter;
         loLdcommon.moDataadapter.Fill(loDatatable);
         // Rows are walked from last to first. Each row is rewritten and possibly marked deleted,
         // and a marked row is never read again before AcceptChanges removes it.
         for (int lnRow = loDatatable.Rows.Count - 1; lnRow >= 0; lnRow--)
         {
            string lcCashdetails, lcVoucherdetails, lcParticulardetails, lcAccountdetails;
            // B_ENCODED comes from the left-joined ACNT row. When it is "1", voucher number,
            // particulars and account name are passed through EncryptDecrypt with the session id;
            // CASHACCODE is never passed through it. Null values become empty strings through
            // Convert.ToString.
            if (Convert.ToString(loDatatable.Rows[lnRow]["B_ENCODED"]) == "1")
            {
               lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
               lcVoucherdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["VOUCHERNUMBER"].ToString(), tnDatasessionid, loLdcommon);
               lcParticulardetails = EncryptDecrypt(loDatatable.Rows[lnRow]["PARTICULARS"].ToString(), tnDatasessionid, loLdcommon);
               lcAccountdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["ACNAME"].ToString(), tnDatasessionid, loLdcommon);
            }
            else
            {
               lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
               lcVoucherdetails = Convert.ToString(loDatatable.Rows[lnRow]["VOUCHERNUMBER"]);
               lcParticulardetails = Convert.ToString(loDatatable.Rows[lnRow]["PARTICULARS"]);
               lcAccountdetails = Convert.ToString(loDatatable.Rows[lnRow]["ACNAME"]);
            }
            loDatatable.Rows[lnRow]["CASHACCODE"] = lcCashdetails.Trim();
            loDatatable.Rows[lnRow]["VOUCHERNUMBER"] = lcVoucherdetails.Trim();
            loDatatable.Rows[lnRow]["PARTICULARS"] = lcParticulardetails.Trim();
            loDatatable.Rows[lnRow]["ACNAME"] = lcAccountdetails.Trim();
            // Angle 4 drops rows whose cash account code starts with "0". Any other value in this
            // case (5, or a negative angle) keeps only those rows. An empty code gives IndexOf -1,
            // so angle 4 keeps it and the others drop it.
            if (tnAngleselection == 4)
            {
               if (Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]).IndexOf("0") == 0)
               {
                  loDatatable.Rows[lnRow].Delete();
               }
            }
            else if (Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]).IndexOf("0") != 0)
            {
               loDatatable.Rows[lnRow].Delete();
            }
         }
         // Commits the deletions so the returned table holds only the kept rows.
         loDatatable.AcceptChanges();
         break;
      }
      case 2:
      case 3:
      {
         // Exchange and branch lists are turned into IN conditions twice: one set for the period
         // query and one for the opening-balance query.
         string lcExchangelist = tcExchangecode;
         string lcBranchlist = tcBranchcode;
         string lcExcbranchfilter = tnParticularexchange == 0 ? " AND EXCBRANCH.EXCHANGECODE IN ('" + ToSqlList(lcExchangelist) + "') " : "";
         string lcBranchcondition = tnEntirebranch == 0 ? " AND ACNTRANS.BRANCHID IN ('" + ToSqlList(lcBranchlist) + "') " : "";
         string lcExchangefilter = tnParticularexchange == 0 ? " AND EXCHANGE.EXCHANGECODE IN ('" + ToSqlList(lcExchangelist) + "') " : "";
         string lcOpeningbranchcondition = tnEntirebranch == 0 ? " AND ACNTRANS.BRANCHID IN ('" + ToSqlList(lcBranchlist) + "') " : "";
         string lcSubbranchdetail = string.Empty;
         // Sub-branch scope for the opening-balance query only. Unlike the earlier lists, this
         // loop also closes the parenthesis when the array ends without a blank entry. For
         // example, {"A1","B2"} yields AND ( ACNTRANS.BRANCHID='A1' OR ACNTRANS.BRANCHID='B2').
         if (loLdcommon.gcBranchid.Substring(0, 1) == "H")
         {
            if (loLdcommon.gcBranchid != "HO" && loLdcommon.gnSubho == 1)
            {
               int lnCounter = 0;
               if (loLdcommon.gaSubbranchho.Length <= 75 || loLdcommon.gnIndividuallogin == 1)
               {
                  lcSubbranchdetail = " AND (";
                  for (lnCounter = 0; lnCounter <= loLdcommon.gaSubbranchho.Length - 1; lnCounter++)
                  {
                     lcSubbranchdetail += " ACNTRANS.BRANCHID = '" + loLdcommon.gaSubbranchho[lnCounter] + "'";
                     if (lnCounter + 1 <= loLdcommon.gaSubbranchho.Length - 1)
                     {
                        if (loLdcommon.gaSubbranchho[lnCounter + 1].Trim() != string.Empty)
                        {
                           lcSubbranchdetail += " OR";
                        }
                        else
                        {
                           lcSubbranchdetail += ")";
                           break;
                        }
                     }
                     else
                     {
                        lcSubbranchdetail += ")";
                     }
                  }
               }
               else
               {
                  lcSubbranchdetail = " AND ACNTRANS.BRANCHID IN ";
                  lcSubbranchdetail += "(SELECT BRANCHCODE FROM DLCONTROL WHERE FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "' AND HOUSERID = '" + loLdcommon.gcUserid + "'";
                  lcSubbranchdetail += ")";
               }
            }
         }

         // The opening balance is credit minus debit of ACNTRANS for this account and financial
         // year, dated before tdStartdate. An aggregate without GROUP BY returns one row, and NVL
         // turns an empty sum into 0. The table has no name, so DataSet.Tables.Add gives it the
         // default name Table1 and puts it ahead of CASHBANK.
         DataTable loDatatable2 = new DataTable();
         lcSqlstatement = string.Empty;
         lcSqlstatement = "SELECT NVL(SUM(ACNTRANS.CREDIT),0) - NVL(SUM(ACNTRANS.DEBIT),0) AS LNBALANCE FROM ACNTRANS ";
         lcSqlstatement += "LEFT OUTER JOIN ACNT ON ACNTRANS.FIRMNUMBER = ACNT.FIRMNUMBER AND ACNTRANS.BRANCHID = ACNT.BRANCHID AND ACNTRANS.PARTICULARS = ACNT.ACCODE ";
         lcSqlstatement += "INNER JOIN EXCBRANCH ON SUBSTR(ACNTRANS.BRANCHID,4,2) = EXCBRANCH.BRANCHCODE INNER JOIN EXCHANGE ON EXCBRANCH.EXCHANGECODE = EXCHANGE.EXCHANGECODE ";
         lcSqlstatement = lcSqlstatement + "WHERE ACNTRANS.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "' ";
         lcSqlstatement = lcSqlstatement + "AND ACNTRANS.CASHACCODE = :CASHBANKCODE ";
         lcSqlstatement = lcSqlstatement + "AND ACNTRANS.FINYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
         lcSqlstatement = lcSqlstatement + "AND ACNTRANS.TRANDATE < TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
         lcSqlstatement = lcSqlstatement + " " + lcExchangefilter + " ";
         lcSqlstatement = lcSqlstatement + " " + lcOpeningbranchcondition + " " + lcSubbranchdetail + lcProductfilter + " ";
         lcSqlstatement += "AND NVL(ACNTRANS.ISDELETED,0) = 0";
         loAdapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
         BindParameter(loAdapter, "CASHBANKCODE", tcCashbankcode);
         loLdcommon.moDataadapter = loAdapter;
         loLdcommon.moDataadapter.Fill(loDatatable2);
         loDataset.Tables.Add(loDatatable2);

         // Angle 2 names the account column ACNAME1 and splices in the zone join strings. Angle 3
         // always joins EXCBRANCH, EXCHANGE and ZONEMASTER and adds a DOUMENTSATUS column. Both
         // select placeholder columns VOUCHERDATE1, DEBITBAL, CREDITBAL and RBALANCE, which the
         // grouping loop fills later.
         if (Math.Abs(tnAngleselection) == 2)
         {
            lcSqlstatement = "SELECT ACNTRANS.TRANDATE VOUCHERDATE,ACNTRANS.SLNO,ACNTRANS.VOUCHERNUMBER VOUCHERNUMBER,";
            lcSqlstatement += "ACNT.INSTRUMENTNUMBER INSTRUMENTNUMBER,ACNTRANS.CREDIT AS DEBIT,ACNTRANS.DEBIT AS CREDIT,";
            lcSqlstatement += "TRIM(INSTHEAD.INSTHEADNAME) AS INSTHEADNAME,ACNTRANS.PARTICULARS,ACNTRANS.TRANTYPE,";
            lcSqlstatement += "ACNT.PARTICULARTYPE AS TRANTYPE2, ACNT.ACNAME ACNAME1,";
            lcSqlstatement += "ACNTCONTROL.CASHACCODE CASHACCODE,ACNT.ENCODED B_ENCODED,ACNT.PARTICULARTYPE AS PAYMENTTYPE,";
            lcSqlstatement += "ACNTRANS.FIRMNUMBER AS FIRMNUMBER,ACNTRANS.BRANCHID,ACNTRANS.SUBBRANCHID,ACNTRANS.PRODUCTCODE AS PRODUCTCODE,";
            lcSqlstatement += "' ' AS VOUCHERDATE1,0 AS DEBITBAL,0 AS CREDITBAL,0 AS RBALANCE";
            lcSqlstatement = lcSqlstatement + " FROM ACNTRANS " + lcExchangedetails;
            lcSqlstatement = lcSqlstatement + " INNER JOIN ACNTCONTROL ON ACNTRANS.FIRMNUMBER = ACNTCONTROL.FIRMNUMBER AND ACNTRANS.CASHACCODE = ACNTCONTROL.CASHACCODE AND ACNTRANS.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.CASHACCODE = :CASHBANKCODE";
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.FINYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
            lcSqlstatement += " LEFT OUTER JOIN ACNT ON ACNTRANS.FIRMNUMBER = ACNT.FIRMNUMBER ";
            lcSqlstatement += "AND ACNTRANS.BRANCHID = ACNT.BRANCHID AND ACNTRANS.PARTICULARS = ACNT.ACCODE";
            lcSqlstatement = lcSqlstatement + " AND ACNT.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement = lcSqlstatement + " LEFT OUTER JOIN INSTHEAD ON INSTHEAD.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement += " AND ACNT.INSTHEADCODE =INSTHEAD.INSTHEADCODE";
            lcSqlstatement = lcSqlstatement + " " + lcZonedetails + lcZonecondition + lcRegiondetails;
            // Both the raw and the TRUNC comparisons must hold, so the raw one decides at the top
            // end: a TRANDATE on the end date with a non-zero time fails it.
            lcSqlstatement = lcSqlstatement + " WHERE ACNTRANS.TRANDATE >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.TRANDATE <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + lcExcbranchfilter + lcBranchcondition + lcProductcondition + lcBranchho + " ";
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.CASHACCODE = :CASHBANKCODE";
            lcSqlstatement += " AND NVL(ACNTRANS.ISDELETED,0) = 0";
            // Sorting by PARTICULARS first is required: the balance loop below treats each run of
            // equal PARTICULARS as one group and closes a group when the value changes.
            lcSqlstatement += " ORDER BY ACNTRANS.PARTICULARS, ACNTRANS.TRANDATE, ACNTRANS.VOUCHERNUMBER, ACNTRANS.SLNO";
         }
         else
         {
            lcSqlstatement = "SELECT ACNTRANS.TRANDATE VOUCHERDATE,ACNTRANS.SLNO, ACNTRANS.VOUCHERNUMBER VOUCHERNUMBER,";
            lcSqlstatement += "ACNT.INSTRUMENTNUMBER INSTRUMENTNUMBER,ACNTRANS.CREDIT AS DEBIT,ACNTRANS.DEBIT AS CREDIT,";
            lcSqlstatement += "TRIM(INSTHEAD.INSTHEADNAME) AS INSTHEADNAME,ACNTRANS.PARTICULARS,ACNTRANS.TRANTYPE,";
            lcSqlstatement += "ACNT.PARTICULARTYPE AS TRANTYPE2,ACNT.ACNAME ACNAME,";
            lcSqlstatement += "ACNTCONTROL.CASHACCODE CASHACCODE,ACNT.ENCODED B_ENCODED,ACNT.PARTICULARTYPE AS PAYMENTTYPE,";
            lcSqlstatement += "ACNTRANS.FIRMNUMBER AS FIRMNUMBER,ACNTRANS.BRANCHID,ACNTRANS.SUBBRANCHID,ACNTRANS.PRODUCTCODE AS PRODUCTCODE,";
            lcSqlstatement += "' ' AS VOUCHERDATE1,' ' AS DOUMENTSATUS,0 AS DEBITBAL,0 AS CREDITBAL,0 AS RBALANCE";
            lcSqlstatement += " FROM ACNTRANS ";
            lcSqlstatement += "INNER JOIN EXCBRANCH ON SUBSTR(ACNTRANS.BRANCHID,4,2) = EXCBRANCH.BRANCHCODE ";
            lcSqlstatement += "INNER JOIN EXCHANGE ON EXCBRANCH.EXCHANGECODE = EXCHANGE.EXCHANGECODE ";
            lcSqlstatement += "LEFT OUTER JOIN ACNT ON ACNTRANS.FIRMNUMBER = ACNT.FIRMNUMBER ";
            lcSqlstatement += "AND ACNTRANS.BRANCHID = ACNT.BRANCHID AND ACNTRANS.PARTICULARS = ACNT.ACCODE ";
            lcSqlstatement += "LEFT OUTER JOIN INSTHEAD ON ACNT.FIRMNUMBER = INSTHEAD.FIRMNUMBER AND ACNT.INSTHEADCODE =INSTHEAD.INSTHEADCODE ";
            lcSqlstatement += "INNER JOIN ACNTCONTROL ON ACNTRANS.FIRMNUMBER = ACNTCONTROL.FIRMNUMBER AND ACNTRANS.CASHACCODE = ACNTCONTROL.CASHACCODE";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.CASHACCODE = :CASHBANKCODE";
            // The zone and region conditions, including any branch list appended at the top, are
            // attached to the ZONEMASTER inner join rather than to the WHERE clause.
            lcSqlstatement = lcSqlstatement + " INNER JOIN ZONEMASTER ON EXCHANGE.ZNCODE = ZONEMASTER.ZNCODE" + lcZonecondition + lcRegiondetails;
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.FINYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
            lcSqlstatement = lcSqlstatement + " WHERE ACNTRANS.TRANDATE >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.TRANDATE <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + lcExcbranchfilter + lcBranchcondition + lcProductcondition + lcBranchho + " ";
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.CASHACCODE = :CASHBANKCODE";
            lcSqlstatement += " AND NVL(ACNTRANS.ISDELETED,0) = 0";
            lcSqlstatement += " ORDER BY ACNTRANS.PARTICULARS, ACNTRANS.TRANDATE, ACNTRANS.VOUCHERNUMBER, ACNTRANS.SLNO";
         }
         loAdapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
         BindParameter(loAdapter, "CASHBANKCODE", tcCashbankcode);
         loLdcommon.moDataadapter = loAdapter;
         loLdcommon.moDataadapter.Fill(loDatatable);
         // With no period rows, the dataset is returned holding the opening-balance table and an
         // empty CASHBANK table. Callers still get the opening figure, and the grouping code
         // below, which reads row 0, is never reached.
         if (loDatatable.Rows.Count == 0)
         {
            loDataset.Tables.Add(loDatatable);
            if (loDatatable2.Rows.Count == 0)
            {
               loLdcommon.gcErrormessage = "NO RECORDS FOUND..";
            }
            if (loLdcommon.gcConn.State == ConnectionState.Open)
               loLdcommon.gcConn.Close();
            loBranchdetails?.Dispose();
            loBanksubgroup?.Dispose();
            loBanksubgroup = null;
            loBranchdetails = null;
            return loDataset;
         }
         // Angle 2 writes the decoded values back into the row columns, including ACNAME1. Angle 3
         // leaves them as stored and instead joins them into DOUMENTSATUS, for example "CB1 17 AC5
         // NAME " with a trailing space.
         if (Math.Abs(tnAngleselection) == 2)
         {
            for (int lnRow = 0; lnRow <= loDatatable.Rows.Count - 1; lnRow++)
            {
               string lcCashdetails, lcVoucherdetails, lcParticulardetails, lcAccountdetails;
               if (Convert.ToString(loDatatable.Rows[lnRow]["B_ENCODED"]) == "1")
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["VOUCHERNUMBER"].ToString(), tnDatasessionid, loLdcommon);
                  lcParticulardetails = EncryptDecrypt(loDatatable.Rows[lnRow]["PARTICULARS"].ToString(), tnDatasessionid, loLdcommon);
                  lcAccountdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["ACNAME1"].ToString(), tnDatasessionid, loLdcommon);
               }
               else
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = Convert.ToString(loDatatable.Rows[lnRow]["VOUCHERNUMBER"]);
                  lcParticulardetails = Convert.ToString(loDatatable.Rows[lnRow]["PARTICULARS"]);
                  lcAccountdetails = Convert.ToString(loDatatable.Rows[lnRow]["ACNAME1"]);
               }
               loDatatable.Rows[lnRow]["CASHACCODE"] = lcCashdetails.Trim();
               loDatatable.Rows[lnRow]["VOUCHERNUMBER"] = lcVoucherdetails.Trim();
               loDatatable.Rows[lnRow]["PARTICULARS"] = lcParticulardetails.Trim();
               loDatatable.Rows[lnRow]["ACNAME1"] = lcAccountdetails.Trim();
            }
         }
         else
         {
            for (int lnRow = 0; lnRow <= loDatatable.Rows.Count - 1; lnRow++)
            {
               string lcCashdetails, lcVoucherdetails, lcParticulardetails, lcAccountdetails;
               if (Convert.ToString(loDatatable.Rows[lnRow]["B_ENCODED"]) == "1")
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["VOUCHERNUMBER"].ToString(), tnDatasessionid, loLdcommon);
                  lcParticulardetails = EncryptDecrypt(loDatatable.Rows[lnRow]["PARTICULARS"].ToString(), tnDatasessionid, loLdcommon);
                  lcAccountdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["ACNAME"].ToString(), tnDatasessionid, loLdcommon);
               }
               else
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = Convert.ToString(loDatatable.Rows[lnRow]["VOUCHERNUMBER"]);
                  lcParticulardetails = Convert.ToString(loDatatable.Rows[lnRow]["PARTICULARS"]);
                  lcAccountdetails = Convert.ToString(loDatatable.Rows[lnRow]["ACNAME"]);
               }
               loDatatable.Rows[lnRow]["DOUMENTSATUS"] = lcCashdetails.Trim() + " " + lcVoucherdetails.Trim() + " " + lcParticulardetails.Trim() + " " + lcAccountdetails.Trim() + " ";
            }
         }
         // The running balance starts from the opening balance, so each group's RBALANCE includes
         // everything before tdStartdate.
         double lnRunningtotal = 0;
         if (loDatatable2.Rows.Count != 0)
         {
            lnRunningtotal = Convert.ToDouble(loDatatable2.Rows[0]["LNBALANCE"]);
         }
         double lnBalanceamount = 0;
         DateTime vardt;
         // The first row of every group keeps its BRANCHID and gets its date as text in
         // VOUCHERDATE1. Later rows in the group have BRANCHID blanked, and also SUBBRANCHID when
         // the particulars start with "HO". Particulars shorter than two characters make Substring
         // throw on those later rows.
         lcParticulars = loDatatable.Rows[0]["PARTICULARS"].ToString();
         vardt = Convert.ToDateTime(loDatatable.Rows[0]["VOUCHERDATE"]);
         loDatatable.Rows[0]["VOUCHERDATE1"] = vardt.ToString();
         // A group's balance is DEBIT minus CREDIT, with nulls counted as 0; because of the
         // swapped columns, this is ACNTRANS credit minus debit.
         lnBalanceamount += (loDatatable.Rows[0]["DEBIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[0]["DEBIT"]) : 0) - (loDatatable.Rows[0]["CREDIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[0]["CREDIT"]) : 0);
         for (int lnRow = 1; lnRow <= loDatatable.Rows.Count - 1; lnRow++)
         {
            if (Convert.ToString(loDatatable.Rows[lnRow]["PARTICULARS"]) == lcParticulars)
            {
               if (lcParticulars.Substring(0, 2) == "HO")
               {
                  loDatatable.Rows[lnRow]["BRANCHID"] = " ";
                  loDatatable.Rows[lnRow]["SUBBRANCHID"] = " ";
               }
               else
               {
                  loDatatable.Rows[lnRow]["BRANCHID"] = " ";
               }
               lnBalanceamount += (loDatatable.Rows[lnRow]["DEBIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["DEBIT"]) : 0) - (loDatatable.Rows[lnRow]["CREDIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["CREDIT"]) : 0);
            }
            else
            {
               // When PARTICULARS changes, the finished group's balance goes on its last row. A
               // positive value goes to DEBITBAL; otherwise the negated value goes to CREDITBAL,
               // so a zero balance becomes CREDITBAL 0. Example: opening 100, group of DEBIT 50
               // and CREDIT 20, gives DEBITBAL 30 and RBALANCE 130.
               if (lnBalanceamount > 0)
               {
                  loDatatable.Rows[lnRow - 1]["DEBITBAL"] = lnBalanceamount;
               }
               else
               {
                  loDatatable.Rows[lnRow - 1]["CREDITBAL"] = lnBalanceamount * -1;
               }
               lnRunningtotal = lnRunningtotal + lnBalanceamount;
               loDatatable.Rows[lnRow - 1]["RBALANCE"] = lnRunningtotal;
               lnBalanceamount = 0;
               lcParticulars = loDatatable.Rows[lnRow]["PARTICULARS"].ToString();
               vardt = Convert.ToDateTime(loDatatable.Rows[lnRow]["VOUCHERDATE"]);
               loDatatable.Rows[lnRow]["VOUCHERDATE1"] = vardt.ToString();
               lnBalanceamount += (loDatatable.Rows[lnRow]["DEBIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["DEBIT"]) : 0) - (loDatatable.Rows[lnRow]["CREDIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["CREDIT"]) : 0);
            }
         }
         // The loop closes a group only when the next row differs, so the last group is closed
         // here. Continuing the example, a final group with CREDIT 80 gives CREDITBAL 80 and
         // RBALANCE 50.
         if (lnBalanceamount > 0)
         {
            loDatatable.Rows[loDatatable.Rows.Count - 1]["DEBITBAL"] = lnBalanceamount;
         }
         else
         {
            loDatatable.Rows[loDatatable.Rows.Count - 1]["CREDITBAL"] = lnBalanceamount * -1;
         }
         lnRunningtotal = lnRunningtotal + lnBalanceamount;
         loDatatable.Rows[loDatatable.Rows.Count - 1]["RBALANCE"] = lnRunningtotal;
         break;
      }
      case 7:
      case 8:
      case 9:
      case 10:
      {
         // Exchange and branch lists become IN conditions used by both query shapes in this
         // family.
         string lcExdetails = tnParticularexchange == 0 ? " AND EXCBRANCH.EXCHANGECODE IN ('" + ToSqlList(tcExchangecode) + "') " : "";
         string lcBrdetails = tnEntirebranch == 0 ? " AND ACNTRANS.BRANCHID IN ('" + ToSqlList(tcBranchcode) + "') " : "";

         // Angle 7 is tested through Math.Abs but 9 and 10 are compared raw. So 7 and -7, 9 and 10
         // take this query, while 8, -8, -9 and -10 take the other one.
         if (Math.Abs(tnAngleselection) == 7 || tnAngleselection == 9 || tnAngleselection == 10)
         {
            lcSqlstatement = "SELECT ACNTRANS.TRANDATE VOUCHERDATE,ACNTRANS.SLNO, ACNTRANS.VOUCHERNUMBER VOUCHERNUMBER,ACNT.INSTRUMENTNUMBER INSTRUMENTNUMBER,";
            lcSqlstatement += "ACNTRANS.CREDIT AS DEBIT,ACNTRANS.DEBIT AS CREDIT,TRIM(INSTHEAD.INSTHEADNAME) AS INSTHEADNAME,ACNTRANS.PARTICULARS,";
            lcSqlstatement += "ACNTRANS.TRANTYPE,ACNT.PARTICULARTYPE AS TRANTYPE2, ACNT.ACNAME ACNAME,ACNTCONTROL.CASHACCODE CASHACCODE,";
            lcSqlstatement += "ACNT.ENCODED B_ENCODED,ACNT.PARTICULARTYPE AS PAYMENTTYPE,ACNTRANS.FIRMNUMBER AS FIRMNUMBER,ACNTRANS.BRANCHID,ACNTRANS.SUBBRANCHID,ACNTRANS.PRODUCTCODE AS PRODUCTCODE,";
            lcSqlstatement += "' ' AS VOUCHERDATE1,' ' AS DOUMENTSATUS,' ' AS BRANCHAPPENDSTR,0 AS DEBITBAL,0 AS CREDITBAL";
            lcSqlstatement += " FROM ACNTRANS ";
            lcSqlstatement += "INNER JOIN EXCBRANCH ON SUBSTR(ACNTRANS.BRANCHID,4,2) = EXCBRANCH.BRANCHCODE ";
            lcSqlstatement += "INNER JOIN EXCHANGE ON EXCBRANCH.EXCHANGECODE = EXCHANGE.EXCHANGECODE ";
            // With access control on, an inner join to USERACCESS keeps only branches granted to
            // gcUserid.
            if (loLdcommon.gnAccessControl == 1)
            {
               lcSqlstatement += "INNER JOIN USERACCESS ON ACNTRANS.FIRMNUMBER = USERACCESS.FIRMNUMBER ";
               lcSqlstatement += "AND ACNTRANS.BRANCHID = USERACCESS.BRANCHCODE ";
               lcSqlstatement = lcSqlstatement + "AND USERACCESS.USERID = '" + loLdcommon.gcUserid + "'";
            }
            lcSqlstatement += " LEFT OUTER JOIN ACNT ON ACNTRANS.FIRMNUMBER = ACNT.FIRMNUMBER ";
            lcSqlstatement += "AND ACNTRANS.BRANCHID = ACNT.BRANCHID AND ACNTRANS.PARTICULARS = ACNT.ACCODE";
            lcSqlstatement = lcSqlstatement + " AND ACNT.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement += " LEFT OUTER JOIN INSTHEAD ON ACNT.INSTHEADCODE =INSTHEAD.INSTHEADCODE";
            lcSqlstatement = lcSqlstatement + " AND INSTHEAD.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement += " INNER JOIN ACNTCONTROL ON ACNTRANS.FIRMNUMBER = ACNTCONTROL.FIRMNUMBER AND ACNTRANS.CASHACCODE = ACNTCONTROL.CASHACCODE";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.FINYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
            lcSqlstatement = lcSqlstatement + " WHERE ACNTRANS.TRANDATE >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.TRANDATE <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            // Zone and region conditions are applied through a subquery on ZONEMASTER. "WHERE 1 =
            // 1" lets the conditions, which all start with AND, follow it directly.
            lcSqlstatement = lcSqlstatement + " AND EXCHANGE.ZNCODE IN (SELECT ZONEMASTER.ZNCODE FROM ZONEMASTER WHERE 1 = 1" + lcZonecondition + lcRegiondetails;
            lcSqlstatement += ")";
            lcSqlstatement = lcSqlstatement + lcExdetails + lcBrdetails + lcProductcondition + lcBranchho + " ";
            lcSqlstatement += " AND NVL(ACNTRANS.ISDELETED,0) = 0";
            lcSqlstatement += " ORDER BY ACNTRANS.PARTICULARS, ACNTRANS.TRANDATE, ACNTRANS.VOUCHERNUMBER, ACNTRANS.SLNO";
         }
         else
         {
            lcSqlstatement = "SELECT ACNTRANS.TRANDATE VOUCHERDATE,ACNTRANS.SLNO, ACNTRANS.VOUCHERNUMBER VOUCHERNUMBER,ACNT.INSTRUMENTNUMBER INSTRUMENTNUMBER,";
            lcSqlstatement += "ACNTRANS.CREDIT AS DEBIT,ACNTRANS.DEBIT AS CREDIT,TRIM(INSTHEAD.INSTHEADNAME) AS INSTHEADNAME,ACNTRANS.PARTICULARS,";
            lcSqlstatement += "ACNTRANS.TRANTYPE,ACNT.PARTICULARTYPE AS TRANTYPE2, ACNT.ACNAME ACNAME,ACNTCONTROL.CASHACCODE CASHACCODE,";
            lcSqlstatement += "ACNT.ENCODED B_ENCODED,ACNT.PARTICULARTYPE AS PAYMENTTYPE,ACNTRANS.FIRMNUMBER AS FIRMNUMBER,ACNTRANS.BRANCHID,ACNTRANS.SUBBRANCHID,ACNTRANS.PRODUCTCODE AS PRODUCTCODE,";
            lcSqlstatement += "' ' AS VOUCHERDATE1,0 AS DEBITBAL,0 AS CREDITBAL";
            lcSqlstatement = lcSqlstatement + " FROM ACNTRANS " + lcExchangedetails;
            lcSqlstatement = lcSqlstatement + " INNER JOIN ACNTCONTROL ON ACNTRANS.FIRMNUMBER = ACNTCONTROL.FIRMNUMBER AND ACNTRANS.CASHACCODE = ACNTCONTROL.CASHACCODE AND ACNTRANS.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement = lcSqlstatement + " AND ACNTCONTROL.FINYEAR = " + loLdcommon.gnFinancialyear.ToString() + " ";
            lcSqlstatement += " LEFT OUTER JOIN ACNT ON ACNTRANS.FIRMNUMBER = ACNT.FIRMNUMBER ";
            lcSqlstatement += "AND ACNTRANS.BRANCHID = ACNT.BRANCHID AND ACNTRANS.PARTICULARS = ACNT.ACCODE";
            lcSqlstatement = lcSqlstatement + " AND ACNT.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement = lcSqlstatement + " LEFT OUTER JOIN INSTHEAD ON INSTHEAD.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement += " AND ACNT.INSTHEADCODE =INSTHEAD.INSTHEADCODE";
            lcSqlstatement = lcSqlstatement + " " + lcZonedetails + lcZonecondition + lcRegiondetails;
            lcSqlstatement += " WHERE 1 = 1 ";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.TRANDATE >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.TRANDATE <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) >= TO_DATE('" + tdStartdate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + " AND TRUNC(ACNTRANS.TRANDATE) <= TO_DATE('" + tdEnddate.ToString("dd/MM/yyyy") + "','DD/MM/YYYY')";
            lcSqlstatement = lcSqlstatement + lcExdetails + lcBrdetails + lcProductcondition + lcBranchho + " ";
            lcSqlstatement = lcSqlstatement + " AND ACNTRANS.FIRMNUMBER = '" + loLdcommon.gcFirmnumber + "'";
            lcSqlstatement += " AND NVL(ACNTRANS.ISDELETED,0) = 0";
            lcSqlstatement += " ORDER BY ACNTRANS.PARTICULARS, ACNTRANS.TRANDATE, ACNTRANS.VOUCHERNUMBER, ACNTRANS.SLNO";
         }
         // Neither query in this family uses a bind variable, so no parameters are added before
         // Fill.
         loLdcommon.moDataadapter = new OracleDataAdapter(lcSqlstatement, loLdcommon.gcConn);
         loLdcommon.moDataadapter.Fill(loDatatable);
         // Unlike angles 2 and 3, an empty result here returns null with NO RECORDS FOUND, after
         // disposing the tables.
         if (loDatatable.Rows.Count == 0)
         {
            loLdcommon.gcErrormessage = "NO RECORDS FOUND..";
            if (loLdcommon.gcConn.State == ConnectionState.Open)
               loLdcommon.gcConn.Close();
            loDatatable?.Dispose();
            loBranchdetails?.Dispose();
            loBanksubgroup?.Dispose();
            loDataset = null;
            loBanksubgroup = null;
            loBranchdetails = null;
            loDatatable = null;
            return null;
         }
         // Angles 7, -7, 9 and 10 decode the row values in place and also fill DOUMENTSATUS in the
         // same cash, voucher, particulars and account-name layout as angle 3.
         if (Math.Abs(tnAngleselection) == 7 || tnAngleselection == 9 || tnAngleselection == 10)
         {
            for (int lnRow = 0; lnRow <= loDatatable.Rows.Count - 1; lnRow++)
            {
               string lcCashdetails, lcVoucherdetails, lcParticulardetails, lcAccountdetails;
               if (Convert.ToString(loDatatable.Rows[lnRow]["B_ENCODED"]) == "1")
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["VOUCHERNUMBER"].ToString(), tnDatasessionid, loLdcommon);
                  lcParticulardetails = EncryptDecrypt(loDatatable.Rows[lnRow]["PARTICULARS"].ToString(), tnDatasessionid, loLdcommon);
                  lcAccountdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["ACNAME"].ToString(), tnDatasessionid, loLdcommon);
               }
               else
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = Convert.ToString(loDatatable.Rows[lnRow]["VOUCHERNUMBER"]);
                  lcParticulardetails = Convert.ToString(loDatatable.Rows[lnRow]["PARTICULARS"]);
                  lcAccountdetails = Convert.ToString(loDatatable.Rows[lnRow]["ACNAME"]);
               }
               loDatatable.Rows[lnRow]["CASHACCODE"] = lcCashdetails.Trim();
               loDatatable.Rows[lnRow]["VOUCHERNUMBER"] = lcVoucherdetails.Trim();
               loDatatable.Rows[lnRow]["PARTICULARS"] = lcParticulardetails.Trim();
               loDatatable.Rows[lnRow]["ACNAME"] = lcAccountdetails.Trim();
               loDatatable.Rows[lnRow]["DOUMENTSATUS"] = lcCashdetails.Trim() + " " + lcVoucherdetails.Trim() + " " + lcParticulardetails.Trim() + " " + lcAccountdetails.Trim() + " ";
               // Only angle 7 and -7 build the BRANCHAPPENDSTR narrative; 9 and 10 stop after
               // DOUMENTSATUS.
               if (tnAngleselection != 9 && tnAngleselection != 10)
               {
                  // Without a BRANCHAPPENDSTR template text in the sub-group row, a fixed
                  // narrative is built. Otherwise the TEXTSTR and BRANCHAPPENDSTR templates are
                  // filled in.
                  if (loBanksubgroup.Rows.Count == 0 || string.IsNullOrWhiteSpace(Convert.ToString(loBanksubgroup.Rows[0]["BRANCHAPPENDSTR"])))
                  {
                     string lcCurrentdesc = string.Empty;
                     if (Convert.ToDouble(loDatatable.Rows[lnRow]["CREDIT"]) > 0)
                     {
                        lcCurrentdesc = Convert.ToString(loDatatable.Rows[lnRow]["CREDIT"]) + ".00" + " DEBIT " + Convert.ToString(loDatatable.Rows[lnRow]["TRANTYPE"]) + " " + Convert.ToString(loBranchdetails.Rows[0]["UPLEVELHEAD"]).Trim();
                     }
                     else
                     {
                        // The party text is CREDITBAL when that value, as text, is non-blank, and
                        // SUBBRANCHID otherwise.
                        lcCurrentdesc = (!string.IsNullOrEmpty(Convert.ToString(loDatatable.Rows[lnRow]["CREDITBAL"]).Trim()) ? Convert.ToString(loDatatable.Rows[lnRow]["CREDITBAL"]).Trim() : Convert.ToString(loDatatable.Rows[lnRow]["SUBBRANCHID"]).Trim()) + " CREDIT " + Convert.ToString(loDatatable.Rows[lnRow]["DEBIT"]) + " " + Convert.ToString(loBranchdetails.Rows[0]["UPLEVELHEAD"]).Trim();
                     }
                     loDatatable.Rows[lnRow]["BRANCHAPPENDSTR"] = lcCurrentdesc;
                  }
                  else
                  {
                     string lcRemarks = string.Empty;
                     // The template text is [PARTY NAME] in TEXTSTR, followed by the
                     // BRANCHAPPENDSTR text with [FRBranch] filled from BRIDFR. [DrCr],
                     // [FRExchange] and [TOBranch] are replaced afterwards across the combined
                     // text, so they work in either template.
                     lcRemarks = Convert.ToString(loBanksubgroup.Rows[0]["TEXTSTR"]).Replace("[PARTY NAME]", !string.IsNullOrEmpty(Convert.ToString(loDatatable.Rows[lnRow]["CREDITBAL"]).Trim()) ? Convert.ToString(loDatatable.Rows[lnRow]["CREDITBAL"]).Trim() : Convert.ToString(loDatatable.Rows[lnRow]["SUBBRANCHID"]).Trim());
                     lcRemarks += Convert.ToString(loBanksubgroup.Rows[0]["BRANCHAPPENDSTR"]).Replace("[FRBranch]", Convert.ToString(loDatatable.Rows[lnRow]["BRIDFR"]).Trim());
                     if (Convert.ToDouble(loDatatable.Rows[lnRow]["CREDIT"]) > 0)
                     {
                        lcRemarks = lcRemarks.Replace("[DrCr]", Convert.ToString(loDatatable.Rows[lnRow]["CREDIT"]).Trim());
                     }
                     else
                     {
                        lcRemarks = lcRemarks.Replace("[DrCr]", Convert.ToString(loDatatable.Rows[lnRow]["DEBIT"]).Trim());
                     }
                     lcRemarks = lcRemarks.Replace("[FRExchange]", Convert.ToString(loBranchdetails.Rows[0]["UPLEVELHEAD"]).Trim());
                     lcRemarks = lcRemarks.Replace("[TOBranch]", Convert.ToString(loDatatable.Rows[lnRow]["BRIDTO"]).Trim());
                     // The narrative gets the prefix " CASH WITHDRAWAL " when BRANCHID starts with
                     // "HO", and " CASH DEPOSIT FROM " otherwise.
                     if (Convert.ToString(loDatatable.Rows[lnRow]["BRANCHID"]).Substring(0, 2) == "HO")
                     {
                        lcRemarks = " CASH WITHDRAWAL " + lcRemarks;
                     }
                     else
                     {
                        lcRemarks = " CASH DEPOSIT FROM " + lcRemarks;
                     }
                     loDatatable.Rows[lnRow]["BRANCHAPPENDSTR"] = lcRemarks;
                  }
               }
            }
         }
         else
         {
            // Angle 8, and negatives other than -7, only have their decoded values written back;
            // DOUMENTSATUS and BRANCHAPPENDSTR are not selected in this shape.
            for (int lnRow = 0; lnRow <= loDatatable.Rows.Count - 1; lnRow++)
            {
               string lcCashdetails, lcVoucherdetails, lcParticulardetails, lcAccountdetails;
               if (Convert.ToString(loDatatable.Rows[lnRow]["B_ENCODED"]) == "1")
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["VOUCHERNUMBER"].ToString(), tnDatasessionid, loLdcommon);
                  lcParticulardetails = EncryptDecrypt(loDatatable.Rows[lnRow]["PARTICULARS"].ToString(), tnDatasessionid, loLdcommon);
                  lcAccountdetails = EncryptDecrypt(loDatatable.Rows[lnRow]["ACNAME"].ToString(), tnDatasessionid, loLdcommon);
               }
               else
               {
                  lcCashdetails = Convert.ToString(loDatatable.Rows[lnRow]["CASHACCODE"]);
                  lcVoucherdetails = Convert.ToString(loDatatable.Rows[lnRow]["VOUCHERNUMBER"]);
                  lcParticulardetails = Convert.ToString(loDatatable.Rows[lnRow]["PARTICULARS"]);
                  lcAccountdetails = Convert.ToString(loDatatable.Rows[lnRow]["ACNAME"]);
               }
               loDatatable.Rows[lnRow]["CASHACCODE"] = lcCashdetails.Trim();
               loDatatable.Rows[lnRow]["VOUCHERNUMBER"] = lcVoucherdetails.Trim();
               loDatatable.Rows[lnRow]["PARTICULARS"] = lcParticulardetails.Trim();
               loDatatable.Rows[lnRow]["ACNAME"] = lcAccountdetails.Trim();
            }
         }
         // Groups are handled as in angles 2 and 3, but with no opening balance and no RBALANCE:
         // each group's balance stands alone.
         double lnBalanceamount = 0;
         DateTime vardt;
         lcParticulars = loDatatable.Rows[0]["PARTICULARS"].ToString();
         vardt = Convert.ToDateTime(loDatatable.Rows[0]["VOUCHERDATE"]);
         loDatatable.Rows[0]["VOUCHERDATE1"] = vardt.ToString();
         lnBalanceamount += (loDatatable.Rows[0]["DEBIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[0]["DEBIT"]) : 0) - (loDatatable.Rows[0]["CREDIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[0]["CREDIT"]) : 0);
         for (int lnRow = 1; lnRow <= loDatatable.Rows.Count - 1; lnRow++)
         {
            if (Convert.ToString(loDatatable.Rows[lnRow]["PARTICULARS"]) == lcParticulars)
            {
               if (lcParticulars.Substring(0, 2) == "HO")
               {
                  loDatatable.Rows[lnRow]["BRANCHID"] = " ";
                  loDatatable.Rows[lnRow]["SUBBRANCHID"] = " ";
               }
               else
               {
                  loDatatable.Rows[lnRow]["BRANCHID"] = " ";
               }
               lnBalanceamount += (loDatatable.Rows[lnRow]["DEBIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["DEBIT"]) : 0) - (loDatatable.Rows[lnRow]["CREDIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["CREDIT"]) : 0);
            }
            else
            {
               if (lnBalanceamount > 0)
               {
                  loDatatable.Rows[lnRow - 1]["DEBITBAL"] = lnBalanceamount;
               }
               else
               {
                  loDatatable.Rows[lnRow - 1]["CREDITBAL"] = lnBalanceamount * -1;
               }
               lnBalanceamount = 0;
               lcParticulars = loDatatable.Rows[lnRow]["PARTICULARS"].ToString();
               vardt = Convert.ToDateTime(loDatatable.Rows[lnRow]["VOUCHERDATE"]);
               loDatatable.Rows[lnRow]["VOUCHERDATE1"] = vardt.ToString();
               lnBalanceamount += (loDatatable.Rows[lnRow]["DEBIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["DEBIT"]) : 0) - (loDatatable.Rows[lnRow]["CREDIT"] != DBNull.Value ? Convert.ToDouble(loDatatable.Rows[lnRow]["CREDIT"]) : 0);
            }
         }
         if (lnBalanceamount > 0)
         {
            loDatatable.Rows[loDatatable.Rows.Count - 1]["DEBITBAL"] = lnBalanceamount;
         }
         else
         {
            loDatatable.Rows[loDatatable.Rows.Count - 1]["CREDITBAL"] = lnBalanceamount * -1;
         }
         break;
      }
   }

   // On normal exit CASHBANK is added last. It is the second table for angles 2 and 3, after the
   // opening balance, and the only table otherwise.
   loDataset.Tables.Add(loDatatable);
   if (loLdcommon.gcConn.State == ConnectionState.Open)
      loLdcommon.gcConn.Close();
   lcSqlstatement = null;
   loBranchdetails?.Dispose();
   loBranchdetails = null;
   loBanksubgroup?.Dispose();
   loBanksubgroup = null;
   loLdcommon.gcErrormessage = "Records Count - " + loDataset.Tables["CASHBANK"].Rows.Count.ToString();
   return loDataset;
}
catch (Exception e)
{
   // Stack traces carry line numbers only when symbol files are present; otherwise nErrLine stays
   // 0. Without RegexOptions.Multiline the $ anchors to the end of the whole trace, so only a
   // trailing "line N" is captured.
   int nErrLine = 0;
   if (Regex.IsMatch(e.StackTrace, "line "))
   {
      if (Regex.Match(e.StackTrace, "line ").Index > 0)
         int.TryParse(Regex.Match(e.StackTrace, @"line (\d+)\s*$").Groups[1].Value, out nErrLine);
   }
   // MethodBase.GetCurrentMethod().Name gives the method name. The message also feeds
   // WriteToErrorLog together with the last SQL text built, then the method returns null.
   loLdcommon.gcErrormessage = "Error : " + e.Message + Environment.NewLine + " Class and Method : " + MethodBase.GetCurrentMethod().Name + ", Error Line No :" + nErrLine.ToString();
   if (loLdcommon.gcConn.State == ConnectionState.Open)
      loLdcommon.gcConn.Close();
   loLdcommon.WriteToErrorLog("cashandjournal.cashjournal.getcashbankdetails : ", e.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid + loLdcommon.gcLoginipaddress, lcSqlstatement);
   return null;
}
finally
{
   // Runs on every exit, including the early null returns. The adapter and the connection are
   // disposed and their fields set to null, so loLdcommon needs a new open connection before the
   // next call.
   loLdcommon.moDataadapter?.Dispose(); loLdcommon.moDataadapter = null;
   loLdcommon.gcConn?.Dispose(); loLdcommon.gcConn = null;
}
}

/// <summary>
/// Doubles single quotes, then turns each [COMMASEP] into ',' for the caller to wrap in (' and ').
/// For example, "A'1[COMMASEP]B2" becomes A''1','B2, giving IN ('A''1','B2'). A null value throws,
/// which ends in the catch block.
/// </summary>
private static string ToSqlList(string tcValue)
{
   return tcValue.Replace("'", "''").Replace("[COMMASEP]", "','");
}

/// <summary>
/// Turns on binding by name, so parameters match placeholders by name rather than by position. A
/// null value is sent as DBNull.
/// </summary>
private static void BindParameter(OracleDataAdapter toAdapter, string tcName, string tcValue)
{
   toAdapter.SelectCommand.BindByName = true;
   toAdapter.SelectCommand.Parameters.Add(tcName, (object)tcValue ?? DBNull.Value);
}
#endregion

}
}
