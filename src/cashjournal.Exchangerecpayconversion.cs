/*
 * Merges a comma-separated bank receipt and payment file into a table of pending records and
 * returns it, or returns null after writing a message to loLdcommon.gcErrormessage.
 * Exchangerecpayconversion checks the process bitness and the open connection, validates its
 * inputs, and loads two tables through the shared loLdcommon.gcConn and moDataadapter. It then
 * reads each file line into a new row and tags it with settings looked up by account number. The
 * connection is closed on the exit paths inside the method, and inside the try the finally block
 * disposes the shared adapter and connection and sets both to null.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.IO;
using BLL;
using System.Text.RegularExpressions;
using System.Reflection;

namespace cashandjournal
{
	public partial class cashjournal : BllDisposable
	{
        public DataTable Exchangerecpayconversion(int tnDatasessionid, Ldcommon.ldclasslibrary loLdcommon, string tcRecpayfile, string tcExchangeOperation, String tcBankcode, String tcBankname)//version 1.1.1.0 refactoring
        {
            #region Checking OS and process
            // A 32-bit process on a 64-bit OS is rejected, while on a 32-bit OS any process goes
            // on.
            if (Environment.Is64BitOperatingSystem)
            {
                if (!Environment.Is64BitProcess)
                {
                    loLdcommon.gcErrormessage = "You are using 64 Bit OS. You can only use 64 Bit application "; // version 1.0 Apps is supporting both 32 and 64 bit but using 64 bit apps so block only when a 32 bit app is called on 64 bit OS here...
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    // This return and the one after the connection check come before the try, so
                    // the finally block's disposal does not run for them.
                    return null;
                }
            }
            #endregion
            if (loLdcommon.gcConn.State != ConnectionState.Open)
            {
                loLdcommon.gcErrormessage = "Connection Error";
                return null;
            }
            StreamReader loReader = null;
            string lcSql = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(tcRecpayfile))
                {
                    loLdcommon.gcErrormessage = "Invalid lsPath";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                // The operation code is compared after trimming and is case-sensitive, so only
                // "RPEXC" passes.
                if (tcExchangeOperation.Trim() != "RPEXC")
                {
                    loLdcommon.gcErrormessage = "Invalid Exchange Operation collection";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }
                if (!File.Exists(tcRecpayfile))
                {
                    loLdcommon.gcErrormessage = "Rec and pay file " + tcRecpayfile + " does not exist";
                    if (loLdcommon.gcConn.State == ConnectionState.Open)
                    {
                        loLdcommon.gcConn.Close();
                    }
                    return null;
                }

                //This is to store file contents
                DataTable loDtrecolded = new DataTable();

                //This is to store Exchange Operation contents for comparison
                DataTable loDtpayable = new DataTable();

                lcSql = "SELECT ";
                lcSql += "CORPACCID ";
                lcSql += ",EXC_OP ";
                lcSql += ",PARTACCID ";
                lcSql += ",CASHJOUSEQNO ";
                lcSql += ",STATUS ";
                lcSql += ",EXCH_SEG ";
                lcSql += "";
                // Single quotes in the firm number are doubled so they stay literal inside the SQL
                // string, and a null firm number gives an empty literal.
                lcSql += "FROM cmndataentity WHERE firmnumber = '" + loLdcommon.gcFirmnumber?.Replace("'", "''") + "'";
                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDtpayable);

                lcSql = string.Empty;
                //This is to store non matched data
                lcSql = "SELECT "; //Version 11.1 Brought in line
                lcSql = lcSql + "exchangecode "; //version 11.1
                lcSql = lcSql + "AS from_customer, fromaccount AS to_customer, shortamount ";
                lcSql = lcSql + "AS amount ";
                // The empty casts make typed, empty columns in the result so each file row can be
                // written into the same table as the database rows.
                lcSql = lcSql + ", Cast('' as varchar2(25)) AS Bankcode, Cast('' as varchar2(50)) AS Bankname, Cast('' as varchar2(25)) as status, ";
                lcSql = lcSql + "Cast('' as varchar2(1)) as orig_amt ";
                lcSql = lcSql + ", Cast('' as varchar2(20)) AS Tran_Date, Cast('' as varchar2(20)) AS Operation_Type, Cast('' as varchar2(25)) AS Account, Cast('' as varchar2(10)) AS PAN_No";
                lcSql = lcSql + ", Cast('' as varchar2(10)) AS EXC_OP, Cast('' as varchar2(10)) AS EXCH_SEG, Cast(NULL as number) AS CASHJOUSEQNO ";
                lcSql = lcSql + ", a.smssent";
                lcSql = lcSql + " FROM ";
                lcSql = lcSql + "cmntable a ";
                lcSql = lcSql + "WHERE ";
                // Only records whose exchange code is an active id in geninfo, whose status is
                // null or zero, and whose code is not a blank space are loaded.
                lcSql = lcSql + "a.exchangecode in (select id from geninfo where nvl(status,'X') = 'A')";
                lcSql = lcSql + "AND nvl(a.status, 0) = 0 AND ";
                lcSql = lcSql + "a.exchangecode <> ' ' ";
                lcSql = lcSql + "ORDER BY ";
                lcSql = lcSql + "normalid ";

                loLdcommon.moDataadapter = new OracleDataAdapter(lcSql, loLdcommon.gcConn);
                loLdcommon.moDataadapter.Fill(loDtrecolded);


                loReader = File.OpenText(tcRecpayfile);
                // The first line is read and dropped as the header, so a file with only a header
                // yields just the database rows.
                string lcInp = loReader.ReadLine(); //to skip header
                    while (loReader.Peek() != -1) //read until end of file
                    {
                        lcInp = loReader.ReadLine(); //always read a line to check an empty field //now read values
                        // Each line needs at least seven comma-separated fields, and a shorter
                        // line throws an index error that the catch block turns into a null
                        // result.
                        string[] lsSplit = lcInp.Split(',');
                        DataRow loRow = loDtrecolded.NewRow();
                        loRow["BankCode"] = lsSplit[0];
                        loRow["Bankname"] = lsSplit[1];
                        loRow["Tran_Date"] = lsSplit[2];
                        loRow["Operation_Type"] = lsSplit[3];
                        loRow["Account"] = lsSplit[4];
                        loRow["PAN_No"] = lsSplit[5];
                        loRow["Amount"] = lsSplit[6];
                        // These assignments resolve to the same columns set from fields 0 and 1,
                        // so every file row ends up carrying the caller's bank code and name.
                        loRow["Bankcode"] = tcBankcode;
                        loRow["Bankname"] = tcBankname;


                        // Single quotes in the account are doubled for the DataTable filter
                        // expression, and when several settings rows share an account only the
                        // first is used.
                        DataRow[] dr = loDtpayable.Select("CORPACCID = '" + lsSplit[4].Replace("'", "''") + "'");
                        if (dr.Length > 0)
                        {
                            loRow["EXC_OP"] = dr[0]["EXC_OP"];
                            loRow["EXCH_SEG"] = dr[0]["EXCH_SEG"];
                            loRow["CASHJOUSEQNO"] = dr[0]["CASHJOUSEQNO"];
                            loRow["status"] = "Cspol exists.";
                        }
                        else
                        {
                            // Rows with no matching account keep their exchange fields and
                            // CASHJOUSEQNO empty.
                            loRow["status"] = "Cspol Does not exist.";
                        }
                        loDtrecolded.Rows.Add(loRow);
                    }


                if (loReader != null)
                {
                    loReader.Close();
                }
                // The count covers database rows and file rows together, so 3 rows loaded from
                // cmntable plus 5 data lines gives "Total Records 8".
                loLdcommon.gcErrormessage = "Conversion Successfull. Total Records " + loDtrecolded.Rows.Count.ToString();
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                if (loReader != null)
                {
                    loReader.Dispose();
                }
                loReader = null;
                lcSql = null;
                // The settings table is needed only for lookups, so it is cleared and released
                // here, while the returned table is left for the caller to dispose.
                loDtpayable?.Rows?.Clear();
                loDtpayable?.Dispose();

                return loDtrecolded;
            }
            catch (Exception ex)
            {
                // The line number is taken from the digits after the first ":line " in the stack
                // trace, and it stays 0 when there is no match or the match is at index 0.
                Int32 lnLine = 0; if (Regex.IsMatch(ex.StackTrace, @":line [0-9]+")) { if (Regex.Match(ex.StackTrace, @":line [0-9]+").Index > 0) { lnLine = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf(":line ", 0) + 6)); } }
                loLdcommon.gcErrormessage = @"Error: " + ex.Message + Environment.NewLine + "Problematic method: " + MethodBase.GetCurrentMethod().Name + "   Line: " + lnLine.ToString();  //version 1.1.0 added line number to display
                // lcSql holds whichever query was last built, so the log shows the statement that
                // was running when the error happened.
                loLdcommon.WriteToErrorLog(MethodBase.GetCurrentMethod().Name, ex.StackTrace, loLdcommon.gcErrormessage, loLdcommon.gcFirmnumber, loLdcommon.gcUserid, lcSql);
                if (loReader != null)
                {
                    loReader.Close();
                }
                if (loReader != null)
                {
                    loReader.Dispose();
                }
                if (loLdcommon.gcConn.State == ConnectionState.Open)
                {
                    loLdcommon.gcConn.Close();
                }
                return null;
            }
            finally //version 1.1.1.0 refactoring & review
            {
                // The adapter and connection are disposed and set to null on every exit from the
                // try, so the caller must give loLdcommon a new connection before the next call.
                loLdcommon.moDataadapter?.Dispose();
                loLdcommon.moDataadapter = null; 
                loLdcommon.gcConn?.Dispose(); //version 1.1.1.0 kept here as this might be needed in new BLL
                loLdcommon.gcConn = null;
            }
        }
	}
    
}
