/*
 * Saves the Edit Job page's changes to a job row in AJS_JOB, checks the caller's
 * scheduling-environment and queue-engine rights first, and also lists job template names and the
 * platform types in use. L2150_UpdateJobAttributes drives the main path. It parses the posted XML
 * and reads the stored row. It then calls L2180_CheckPermission, and on a denial calls
 * L2170_UpdateJobStatus and returns a warning. Otherwise it reads RUN_JOB_AFTER, writes one UPDATE
 * and calls L2240_CreateWorkOrderFiles. Each method opens its own DBOperation and gets database
 * errors back through an out string. Replies are "True"/"TRUE" or small JSON strings with warning,
 * refresh or error keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Xml;
using Newtonsoft.Json;
/// <summary>
/// Summary description for Functions
/// </summary>
public partial class Functions
{

    #region L2000 - EDIT JOB ATTRIBUTES

        /**-------------------------------------------------------------------------
        <summary>
        L2150_UpdateJobAttributes
        Update Job Attribute event for Edit Job page
        </summary>
        <param name="IN_szXml">XML containing form controls info</param>
        <param name="IN_szServerName">Current Server name</param>
        <param name="IN_szSERight">SE user right</param>
        <param name="IN_szQERights">QE rights associated to scheduling environment(s)</param>
        <param name="IN_bIsAdmin">isAdmin - true if user is in ESP_ADMIN group</param> 
        <returns>Result of operation</returns>
        -------------------------------------------------------------------------**/
        public string L2150_UpdateJobAttributes(String IN_szXml, String IN_szServerName, String IN_szSERight, String IN_szQERights, Boolean IN_bIsAdmin)
        {
            //OPER 38 - PURPOSE:	Log all funtion entries during program run at the LOG_LEVEL_INTERNALS (4) log level.
            //Sub Library	
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2150_UpdateJobAttributes");
            //OPER 10 - PURPOSE:	log function call to specified log device - for Query 11231; done only for public (exported) functions it seems
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG,"IN_szXml", IN_szXml); 
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG,"IN_szServerName", IN_szServerName);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG,"IN_szSERight", IN_szSERight);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG,"IN_szQERights", IN_szQERights);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG,"IN_bIsAdmin", IN_bIsAdmin.ToString());

            // Only the permission check below overwrites this; it starts true so a missing row or
            // skipped check leaves the save allowed to proceed.
            Boolean bResult = true;

            // Sentinel until L2180_CheckPermission fills it through its out parameter; compared
            // against DbAccessRight values to pick the warning text.
            int iAccessSE = -1;
            DBOperation objDBHandler = null;
            DataSet objDataSet;
            // Stays 0 when the pckey element is empty, so every query below then targets PCKEY =
            // 0.
            int iPCKey = 0;
            int iStatus = -1;
            StringBuilder sbQuery;
            XmlDocument objXMLDoc;
            XmlNode parentNode;
            string szJobEditLog;
            // Used both as the line break inside the SQL text and as the separator between entries
            // of the job edit log.
            string STR_NEW_LINE = "\r\n";
            String szReturnQuery = string.Empty;
            String szErrorMsg = string.Empty;
            // Filled from the stored JOB_EDITLOG so the new entry is appended to the existing
            // history rather than replacing it.
            szJobEditLog = string.Empty;
            string szRunJobAfter = string.Empty;
            string szStrUser = string.Empty;
            string szJobQE = string.Empty;

            try
            {
                // The constructor reports connection problems through szErrorMsg; when it is
                // non-empty the whole body is skipped and the final check turns the message into
                // an error reply.
                objDBHandler = new DBOperation(out szErrorMsg);
                if (string.IsNullOrEmpty(szErrorMsg))
                {
                    sbQuery = new StringBuilder();
                    objXMLDoc = new XmlDocument();
                    // Malformed XML makes LoadXml throw, which the catch below turns into an error
                    // reply.
                    objXMLDoc.LoadXml(IN_szXml);
                    // The root must be "attributes", with pckey, user and the child groups p, f, j
                    // and o. Each path read below must exist, since InnerText on a missing node
                    // throws and ends in the catch.
                    parentNode = objXMLDoc.SelectSingleNode("attributes");
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("pckey").InnerText))
                    {
                        // Non-numeric text such as "12a" makes Convert.ToInt32 throw
                        // FormatException, caught below.
                        iPCKey = Convert.ToInt32(parentNode.SelectSingleNode("pckey").InnerText);
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG,"PCKEY", iPCKey.ToString()); //OPER 10
                    }

                    //get struser
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("user").InnerText))
                        szStrUser = parentNode.SelectSingleNode("user").InnerText;

                    // The queue text being submitted, not the stored one, is what the permission
                    // check tests; the same text is later written to QUEUES.
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/queue").InnerText))
                        szJobQE = parentNode.SelectSingleNode("p/queue").InnerText;
                    //to exit if another user changed the status to RUNNING 13
                    // check if the job status has changed after when the Edit Job page is opened in the browser 
                    sbQuery.Append(" SELECT [JOB_EDITLOG], [STATUS] " + STR_NEW_LINE);
                    sbQuery.Append(" FROM   [AJS_JOB] " + STR_NEW_LINE);
                    sbQuery.Append(" WHERE  [PCKEY] = " + iPCKey);
                    // szErrorMsg is an out argument, so each later database call overwrites it and
                    // only the last call's message reaches the final error check.
                    objDataSet = objDBHandler.C1010_GetData(sbQuery.ToString(), out szErrorMsg);
                    // When the select fails or finds no row, both the permission and the status
                    // checks are skipped and control goes straight to the UPDATE for the same key.
                    if (objDataSet != null && objDataSet.Tables.Count > 0 && objDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Check isAdmin and SERight
                        bResult = L2180_CheckPermission(IN_szSERight, IN_szQERights, szJobQE, IN_bIsAdmin, out iAccessSE);
                        if (!bResult)
                        {
                            // Only DENIED and VIEW produce a warning; a false result with any
                            // other access value leaves szReturnQuery empty and the save
                            // continues.
                            if (iAccessSE == (int)DbAccessRight.DENIED)
                                szReturnQuery = "{\"warning\":\"Denied (You do not have the rights to modify this record due to access permission)\"}";
                            if (iAccessSE == (int)DbAccessRight.VIEW)
                                szReturnQuery = "{\"warning\":\"Read-Only (You do not have the rights to modify this record due to access permission)\"}";
                            if (!string.IsNullOrEmpty(szReturnQuery))
                            {
                                // Before the warning is returned, the posted p/status is written
                                // through L2170_UpdateJobStatus, whose own reply is discarded
                                // here; an empty p/status makes Convert.ToInt32 throw and ends in
                                // the catch.
                                Int32 intStatus = Convert.ToInt32(parentNode.SelectSingleNode("p/status").InnerText);
                                L2170_UpdateJobStatus(intStatus, iPCKey);
                                return szReturnQuery;
                            }
                        }
                        // Kept so the entry built below can be appended after the existing log
                        // text.
                        szJobEditLog = objDataSet.Tables[0].Rows[0]["JOB_EDITLOG"].ToString();
                        // A NULL STATUS becomes an empty string here, and Convert.ToInt32 then
                        // throws FormatException.
                        iStatus = Convert.ToInt32(objDataSet.Tables[0].Rows[0]["STATUS"].ToString());
                        // The early return happens whenever the stored status differs from
                        // PelvatraJobStatus.RUNNING; the reply also asks the page to refresh.
                        if (iStatus != (int)PelvatraJobStatus.RUNNING)
                        {
                            szReturnQuery = "{\"warning\":\"The Job is under execution. All changes to the Job are ignored\",\"refresh\":\"true\"}";
                            return szReturnQuery;
                        }
                    }

                    // get the previous run job after date
                    sbQuery.Length = 0;
                    objDataSet = null;
                    sbQuery.Append(" SELECT [RUN_JOB_AFTER] " + STR_NEW_LINE);
                    sbQuery.Append(" FROM   [AJS_JOB] " + STR_NEW_LINE);
                    sbQuery.Append(" WHERE  [PCKEY] = " + iPCKey);
                    // Read before the UPDATE so L2240_CreateWorkOrderFiles receives the value
                    // stored before this edit, not the one about to be written.
                    objDataSet = objDBHandler.C1010_GetData(sbQuery.ToString(), out szErrorMsg);
                    if (objDataSet != null && objDataSet.Tables.Count > 0 && objDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Query 1858 (szRunJobAfter)
                        szRunJobAfter = objDataSet.Tables[0].Rows[0]["RUN_JOB_AFTER"].ToString();
                    }
                    // update
                    sbQuery.Length = 0;
                    // Every SET clause ends with a comma and the list closes with JOB_EDIT_TIME,
                    // which has none, so any optional clause can be added or skipped without
                    // fixing separators.
                    sbQuery.Append(" UPDATE [AJS_JOB] SET " + STR_NEW_LINE);
                    // Fields fall into two groups: those left unchanged when empty (file, status,
                    // log option, detect flags, limits, ODBC row options) and those set to NULL
                    // when empty (LOG_FILE, JOB_PARAMS, QUEUES and the file, job and ODBC
                    // dependency fields).
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/file").InnerText))
                    {
                        String sFile = parentNode.SelectSingleNode("p/file").InnerText;
                        // Text values are quoted and passed through L1000_EscapeSQLString; numeric
                        // values below go through Convert.ToInt32 instead, so only integers are
                        // placed unquoted.
                        sbQuery.Append(" [JOB_FILE]='" + L1000_EscapeSQLString(sFile) + "' ," + STR_NEW_LINE);
                    }

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/status").InnerText))
                        sbQuery.Append(" [STATUS] = " + Convert.ToInt32(parentNode.SelectSingleNode("p/status").InnerText) + "," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/log_settings").InnerText))
                    {
                        String sLogFile = parentNode.SelectSingleNode("p/log_settings").InnerText;
                        sbQuery.Append(" [LOG_FILE]='" + L1000_EscapeSQLString(sLogFile) + "' ," + STR_NEW_LINE);
                    }
                    else
                        sbQuery.Append(" [LOG_FILE]=NULL ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/log_option").InnerText))
                        sbQuery.Append(" [LOG_OPTION]=" + Convert.ToInt32(parentNode.SelectSingleNode("p/log_option").InnerText) + " ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/parameters").InnerText))
                        sbQuery.Append(" [JOB_PARAMS]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("p/parameters").InnerText) + "' ," + STR_NEW_LINE);
                    else
                        sbQuery.Append(" [JOB_PARAMS]=NULL ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/queue").InnerText))
                        sbQuery.Append(" [QUEUES]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("p/queue").InnerText) + "' ," + STR_NEW_LINE);
                    else
                        sbQuery.Append(" [QUEUES]=NULL ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/detect_input").InnerText))
                        sbQuery.Append(" [DETECT_IO_INPUT]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("p/detect_input").InnerText) + "' ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/detect_msg").InnerText))
                        sbQuery.Append(" [DETECT_MSGBOX]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("p/detect_msg").InnerText) + "' ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/job_monitor").InnerText))
                        sbQuery.Append(" [NO_JOB_MONITOR]=" + Convert.ToInt32(parentNode.SelectSingleNode("p/job_monitor").InnerText) + " ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/exit_code").InnerText))
                        sbQuery.Append(" [USE_EXITCODE_FILE]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("p/exit_code").InnerText) + "' ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/run").InnerText))
                    {
                        // The date text is reformatted by L2080_FormatDateForSaving before
                        // escaping; an empty p/run keeps the stored RUN_JOB_AFTER.
                        sbQuery.Append(" [RUN_JOB_AFTER]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(parentNode.SelectSingleNode("p/run").InnerText)) + "' ," + STR_NEW_LINE);
                    }
    
                    // The time limit and its hour and minute parts are three separate columns,
                    // each written only when its own field is non-empty.
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/exe_limit").InnerText))
                        sbQuery.Append(" [EXECUTE_TIME_LIMIT]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("p/exe_limit").InnerText) + "' ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/exe_hour").InnerText))
                        sbQuery.Append(" [EXECUTE_TIME_LIMIT_HOUR]=" + Convert.ToInt32(parentNode.SelectSingleNode("p/exe_hour").InnerText) + " ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/exe_min").InnerText))
                        sbQuery.Append(" [EXECUTE_TIME_LIMIT_MINUTE]=" + Convert.ToInt32(parentNode.SelectSingleNode("p/exe_min").InnerText) + " ," + STR_NEW_LINE);

                    // CPU time limits follow the same pattern as the execution limits above, with
                    // a text limit and integer hour and minute parts.
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/cpu_limit").InnerText))
                        sbQuery.Append(" [EXECUTE_CPUTIME_LIMIT]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("p/cpu_limit").InnerText) + "' ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/cpu_hour").InnerText))
                        sbQuery.Append(" [EXECUTE_CPUTIME_LIMIT_HOUR]=" + Convert.ToInt32(parentNode.SelectSingleNode("p/cpu_hour").InnerText) + " ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("p/cpu_min").InnerText))
                        sbQuery.Append(" [EXECUTE_CPUTIME_LIMIT_MINUTE]=" + Convert.ToInt32(parentNode.SelectSingleNode("p/cpu_min").InnerText) + " ," + STR_NEW_LINE);

                    // Dependencies come from separate XML groups: f for file, j for job and o for
                    // the ODBC settings.
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("f/file_dep").InnerText))
                        sbQuery.Append(" [FILE_DEPENDENCY]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("f/file_dep").InnerText) + "' ," + STR_NEW_LINE);
                    else
                        sbQuery.Append(" [FILE_DEPENDENCY]=NULL ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("j/job_dep").InnerText))
                    {
                        sbQuery.Append(" [JOB_DEPENDENCY]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("j/job_dep").InnerText) + "' ," + STR_NEW_LINE);
                    } else {
                        sbQuery.Append(" [JOB_DEPENDENCY]=NULL ," + STR_NEW_LINE);
                    }
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("o/odbc_dep").InnerText))
                        sbQuery.Append(" [ODBC_DEPENDENCY]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("o/odbc_dep").InnerText) + "' ," + STR_NEW_LINE);
                    else
                        sbQuery.Append(" [ODBC_DEPENDENCY]=NULL ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("o/data_source").InnerText))
                        sbQuery.Append(" [ODBC_SOURCE]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("o/data_source").InnerText) + "' ," + STR_NEW_LINE);
                    else
                        sbQuery.Append(" [ODBC_SOURCE]=NULL ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("o/sql").InnerText))
                        sbQuery.Append(" [ODBC_SQL]='" + L1000_EscapeSQLString(parentNode.SelectSingleNode("o/sql").InnerText) + "' ," + STR_NEW_LINE);
                    else
                        sbQuery.Append(" [ODBC_SQL]=NULL ," + STR_NEW_LINE);

                    // Row-check option and count are integers and are kept unchanged when their
                    // fields are empty.
                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("o/check_row").InnerText))
                        sbQuery.Append(" [ODBC_CHECKROW_OPTION]=" + Convert.ToInt32(parentNode.SelectSingleNode("o/check_row").InnerText) + " ," + STR_NEW_LINE);

                    if (!string.IsNullOrEmpty(parentNode.SelectSingleNode("o/count").InnerText))
                        sbQuery.Append(" [ODBC_CHECKROW_COUNT]=" + Convert.ToInt32(parentNode.SelectSingleNode("o/count").InnerText) + " ," + STR_NEW_LINE);

                    // The entry continues inside SQL: CONVERT style 113 cut to 17 characters gives
                    // "dd mon yyyy hh:mi", followed by " by <user> at server <server>", so the
                    // time comes from the database server's clock.
                    szJobEditLog = szJobEditLog + STR_NEW_LINE + "Job attributes are edited at ";

                    // The old log and the new entry are escaped together, then closed with a quote
                    // so GETDATE() can be concatenated in SQL before the user and server text.
                    sbQuery.Append(" [JOB_EDITLOG] = '" + L1000_EscapeSQLString(szJobEditLog) + "' + CONVERT(VARCHAR(17), GETDATE(), 113) + ' by " + L1000_EscapeSQLString(szStrUser) + " at server " + L1000_EscapeSQLString(IN_szServerName) + "'," + STR_NEW_LINE);
                    sbQuery.Append(" [MODIFY_TIME]= GETDATE() ," + STR_NEW_LINE);
                    sbQuery.Append(" [JOB_EDIT_TIME]= GETDATE() ");
                    // Only one row is targeted, by the same key used for the reads above.
                    sbQuery.Append("  WHERE [PCKEY]=" + iPCKey);
                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "SQL", sbQuery.ToString()); //OPER 10
                    // Only szErrorMsg is taken from the update; if it reports an error, the final
                    // check below replaces the "True" reply with an error reply.
                    objDBHandler.C1020_UpdateData(sbQuery.ToString(), out szErrorMsg);
                    //OPER 81 - PURPOSE:	Call the work order module to create work order files if required for alert definitions.
                    L2240_CreateWorkOrderFiles(iPCKey, szStrUser, ACTIONS_TO_FIRE_ALERTS.EDIT_JOB_ATTRIBUTES_3, szRunJobAfter);
                    // Success reply for the page; compare the upper-case "TRUE" from
                    // L2170_UpdateJobStatus.
                    szReturnQuery = "True";
                }
            }
            catch (Exception e)
            {
                // Any exception, from XML parsing, integer conversion or database calls, is logged
                // at LOG_LEVEL_LOW and its message becomes the error reply.
                objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, e, "Error in L2150_UpdateJobAttributes");
                szErrorMsg = e.Message;
            }
            finally
            {
                objDBHandler = null;
                sbQuery = null;
                objXMLDoc = null;
            }
            // Any non-empty error message overrides whatever reply was set; for message X the
            // reply is {"error":"X"}.
            if (!string.IsNullOrEmpty(szErrorMsg))
                szReturnQuery = string.Format("{{\"error\":\"{0}\"}}", szErrorMsg);

            return szReturnQuery;
        }


        /**-------------------------------------------------------------------------
        <summary>
        L2160_GetAllJobsListAsJson
        This function gets a list of jobs directly from the Database
        </summary>
        <returns>Result of operation</returns>
        -------------------------------------------------------------------------**/
        public string L2160_GetAllJobsListAsJson()
        {
            //OPER 38 - PURPOSE:	Log all function entries during program run at the LOG_LEVEL_INTERNALS (4) log level.
            //Sub Library	
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2160_GetAllJobsListAsJson");

            // Builds a JSON reply of job template names, giving a data array and an error string.
            DBOperation objDBHandler = null;
            DataSet objDataSet;
            StringBuilder sbQuery;
            StringBuilder sbAllJobsList;
            StringBuilder sbReturnQuery;
            string szErrorMsg = string.Empty;
            string STR_NEW_LINE = "\r\n";
            // Stays empty when the query fails or throws, so the data part of the reply is then
            // empty text.
            sbAllJobsList = new StringBuilder();
            sbReturnQuery = new StringBuilder();

            try
            {
                sbQuery = new StringBuilder();
                // Replaces the instance created just above; only this one is used for the reply.
                sbReturnQuery = new StringBuilder();
                objDBHandler = new DBOperation(out szErrorMsg);
                if (string.IsNullOrEmpty(szErrorMsg))
                {
                    //OPER 39 - PURPOSE:	Store a query in a string buffer.
                    sbQuery.Append(" SELECT [NAME] " + STR_NEW_LINE);
                    sbQuery.Append(" FROM  [AJS_JOB_TEMPLATE] " + STR_NEW_LINE);
                    sbQuery.Append(" ORDER BY [NAME] ASC ");

                    objDataSet = objDBHandler.C1010_GetData(sbQuery.ToString(), out szErrorMsg);

                    // objDataSet is not null-checked here; the code relies on an empty error
                    // message meaning a dataset was returned.
                    if (string.IsNullOrEmpty(szErrorMsg) && objDataSet.Tables.Count > 0)
                    {
                        sbAllJobsList.Append("[");
                        foreach (DataRow dr in objDataSet.Tables[0].Rows)
                        {
                            // A comma goes before every name except the first, detected by the
                            // builder still holding only "["; names A and B give ["A","B"].
                            if (sbAllJobsList.ToString() != "[")
                                sbAllJobsList.Append(",");
                            // Each name is escaped with L1000_EscapeJsonString so quotes in names
                            // do not break the array.
                            sbAllJobsList.Append("\"" + L1000_EscapeJsonString(dr["NAME"].ToString()) + "\"");
                        }
                        sbAllJobsList.Append("]");
                    }
                }
                
            }
            catch (Exception ex)
            {
                // The exception is only logged; szErrorMsg is not set from it, so the reply
                // carries whatever data and database message existed.
                objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2160_GetAllJobsListAsJson");
            }
            finally
            {
                sbQuery = null;
                objDBHandler = null;
            }
            // The error is wrapped in quotes, so no error becomes ""; two names and no error give
            // {"data":["A","B"],"error":""}.
            szErrorMsg = "\"" + szErrorMsg + "\"";
            sbReturnQuery.Append(string.Format("{{\"data\":{0},\"error\":{1}}}", sbAllJobsList.ToString(), szErrorMsg));
            return sbReturnQuery.ToString();
        }

        /**-------------------------------------------------------------------------
        <summary>
        L2170_UpdateJobStatus
        Update Job Status for Edit Job page
        </summary>
        <param name="IN_iJobStatus">Job Status</param>
        <param name="IN_iPCKey">Pckey of the job</param>
        <returns>Result of operation</returns>
        -------------------------------------------------------------------------**/
        public string L2170_UpdateJobStatus(Int32 IN_iJobStatus, Int32 IN_iPCKey) {
            //OPER 38 - PURPOSE:	Log all funtion entries during program run at the LOG_LEVEL_INTERNALS (4) log level.
            //Sub Library	
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2170_UpdateJobStatus");
            //OPER 10 - PURPOSE:	log function call to specified log device - for Query 11231; done only for public (exported) functions it seems
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

            // Reads the job's stored status and writes IN_iJobStatus only when the stored status
            // matches RUNNING; otherwise it returns a refresh reply.
            String szErrorMsg = string.Empty;
            DBOperation objDBHandler = null;
            DataSet objDataSet;
            StringBuilder sbQuery;
            Int32 intStatus = -1;
            String szReturnQuery = string.Empty;
            string STR_NEW_LINE = "\r\n";

            try
            {
                // The constructor's error message is not checked before the select; the select's
                // out argument overwrites it.
                objDBHandler = new DBOperation(out szErrorMsg);
                sbQuery = new StringBuilder();

                //OPER 39 - PURPOSE:	Store a query in a string buffer.
                sbQuery.Append(" SELECT [STATUS] " + STR_NEW_LINE);
                sbQuery.Append(" FROM [AJS_JOB] " + STR_NEW_LINE);
                sbQuery.Append(" WHERE [PCKEY] = " + IN_iPCKey);
                objDataSet = objDBHandler.C1010_GetData(sbQuery.ToString(), out szErrorMsg);
                // intStatus stays -1 when the select reports an error or finds no row.
                if (string.IsNullOrEmpty(szErrorMsg) && objDataSet != null && objDataSet.Tables.Count > 0 && objDataSet.Tables[0].Rows.Count > 0)
                    intStatus = Convert.ToInt32(objDataSet.Tables[0].Rows[0]["STATUS"].ToString());

                // Any stored status other than RUNNING, including -1 for a missing row, returns
                // the refresh reply without writing anything.
                if (intStatus != (int)PelvatraJobStatus.RUNNING) { // status has changed to RUNNING, need to refresh the page and send a message

                    szReturnQuery = "{\"refresh\":\"true\"}";
                    return szReturnQuery;
                }

                sbQuery.Append(" UPDATE [AJS_JOB] SET " + STR_NEW_LINE);
                sbQuery.Append(" [MODIFY_TIME] = GETDATE(), " + STR_NEW_LINE);
                sbQuery.Append(" [JOB_EDIT_TIME] = GETDATE(), " + STR_NEW_LINE);
                // IN_iJobStatus is an integer, so it is inserted unquoted.
                sbQuery.Append(" [STATUS] = " + IN_iJobStatus + STR_NEW_LINE);
                sbQuery.Append(" WHERE [PCKEY] = " + IN_iPCKey);

                // The write happens only when the select left no error message.
                if (string.IsNullOrEmpty(szErrorMsg)) {
                    objDBHandler.C1020_UpdateData(sbQuery.ToString(), out szErrorMsg);
                    // Success reply is upper-case "TRUE"; L2150_UpdateJobAttributes discards this
                    // value when it calls here.
                    szReturnQuery = "TRUE";
                }
            }
            catch (Exception e)
            {
                objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, e, "Error in L2170_UpdateJobStatus");
                szErrorMsg = e.Message.ToString();
            }
            finally
            {
                objDBHandler = null;
                sbQuery = null;
            }
            // Error reply has the form {"error": "X"}, with a space after the colon.
            if (!string.IsNullOrEmpty(szErrorMsg))
                szReturnQuery = string.Format("{{\"error\": \"{0}\"}}", szErrorMsg);
            
            return szReturnQuery;
        }


        /*************************************************************************
        / FUNCTION NAME: L2180_CheckPermission
        / CR 938552 - Settings for Queue Engine rights and Access right not working
        / PARAMETERS:
        /			(I)	IN_szSERight		: SE rights
        /			(I)	IN_szQERight		: QE rights
        /			(I)	IN_sJobQE	        : List of Queue Engines associated with Job (real or from macro string)
        /			(I)	IN_bIsAdmin			: Returns IsAdmin  
        /			(O)	OUT_iAccessRight	: Access right to the records in the column "[ACCESS]" 
        / DESCRIPTION	:	This function is to check permission for the user
        / CODE LOGIC	:
        / DATABASE FILES/TABLES MODIFIED: N/A
        / DOCUMENTAION REFERENCE:
        /             Business Rules: Named section for the function.
        / CALLED BY	:	L2180_CheckPermission
        /------------------------------------------------------------------------*/
        public Boolean L2180_CheckPermission
            (String IN_szSERight, String IN_szQERight, String IN_sJobQE, Boolean IN_bIsAdmin
             , out Int32 OUT_iAccessRight)
        {
            //OPER 38 - PURPOSE:	Log all funtion entries during program run at the LOG_LEVEL_INTERNALS (4) 	
            //Sub Library
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2180_CheckPermission");

            //OPER 10 - PURPOSE:	log function call to specified log device - for Query 11231; done only for public (exported) functions it seems
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERight", IN_szQERight);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sJobQE", IN_sJobQE);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());

            // true means allowed; the default covers administrators and installations with no
            // queue-engine servers, which skip every check.
            Boolean bReturn = true;
            Boolean bFound = false;
            String szErrorMsg = string.Empty;
            DBOperation objDBHandler = null;
            DataSet objDataSet;
            RegistryReading objRegRead;
            String szJobQEUpper = string.Empty;
            String szJobQEname = string.Empty;
            String szMacroQEDef = string.Empty;
            // The out value defaults to READ_WRITE and is overwritten at the end only for
            // non-administrators.
            OUT_iAccessRight = (int)DbAccessRight.READ_WRITE;
            int iAccessSE = (int)DbAccessRight.READ_WRITE;
            String[] arrQEServers = new String[0];
            String[] arrQERights = new String[0];
            StringBuilder sbQuery;
            string STR_NEW_LINE = "\r\n";

            szJobQEname = string.Empty;
            szJobQEUpper = string.Empty;
            szMacroQEDef = string.Empty;
            try
            {
                // Need to permission access
                arrQEServers = new String[0];
                arrQERights = new String[0];
                objRegRead = new RegistryReading();
                //OPER 39 - PURPOSE:	Store a query in a string buffer.
                objDBHandler = new DBOperation(out szErrorMsg);
                sbQuery = new StringBuilder();
                // Queue-engine server names come from the registry through RegistryReading.
                arrQEServers = objRegRead.C4020_GetQueueEngineServers();
                // Rights arrive as comma-separated "name||right" entries; "SRVA||3,SRVB||1" splits
                // into two entries, and empty entries are dropped.
                if (!string.IsNullOrEmpty(IN_szQERight)) arrQERights = IN_szQERight.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // Administrators and installations with no queue-engine servers skip all checks.
                if (arrQEServers.Length > 0 && !IN_bIsAdmin)
                {
                    foreach (String szQEServer in arrQEServers)
                    {
                        // Each server starts from the SE right; an empty or non-numeric SE right
                        // throws here, and the catch then denies non-administrators.
                        iAccessSE = Convert.ToInt32(IN_szSERight);
                        // Get QE Rights for the QE server, process rights according to the SE rights
                        foreach (String strJobQERights in arrQERights)
                        {
                            // Index 0 of the "||" split is the server name, compared
                            // case-insensitively through ToUpper on both sides.
                            szJobQEUpper = strJobQERights.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim(); //0 is queue name
                            //  check if the QE server is same as (QE rights - uppercase)
                            if (szJobQEUpper.ToUpper() == szQEServer.ToUpper())
                            {
                                // The first matching entry's right replaces the SE right for this
                                // server; an entry without "||" that matches makes index 1 throw,
                                // which is caught and denied.
                                iAccessSE = Convert.ToInt32(strJobQERights.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries)[1].Trim()); //1 is right
                                bFound = true;
                            }
                            // Exit the loop if the QE server is found
                            if (bFound)
                            {
                                // bFound is reset right away so it is free to signal a denial in
                                // the job-queue loop below.
                                bFound = false;
                                break;
                            }
                        }
                        // check every QE in the job, deny if a single QE has QE right is NONE
                        if (!string.IsNullOrEmpty(IN_sJobQE))
                        {
                            // The job's queues are one per CRLF-separated line, each either a
                            // "&QM_" macro name or "server\queue".
                            foreach (string strJobQE in IN_sJobQE.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                // if QE is in macro, parse macro definition
                                if (strJobQE.StartsWith("&QM_"))
                                {
                                    // QE is macro, access QE value from Macro table
                                    sbQuery.Length = 0;
                                    // Macros are looked up in AJS_MACRO with CATEGORY 4, and the
                                    // DEFINITION text is treated as the queue list.
                                    sbQuery.Append(" SELECT [MACRO], [DEFINITION] " + STR_NEW_LINE);
                                    sbQuery.Append(" FROM [AJS_MACRO] " + STR_NEW_LINE);
                                    sbQuery.Append(" WHERE [MACRO] = '" + L1000_EscapeSQLString(strJobQE) + "' " + STR_NEW_LINE);
                                    sbQuery.Append(" AND [CATEGORY] = 4 ");

                                    objDataSet = objDBHandler.C1010_GetData(sbQuery.ToString(), out szErrorMsg);
                                    if (string.IsNullOrEmpty(szErrorMsg) && objDataSet != null && objDataSet.Tables.Count > 0 && objDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        //DEFINITION in Macro is QE
                                        szMacroQEDef = objDataSet.Tables[0].Rows[0]["DEFINITION"].ToString();
                                        // The recursive call re-runs the whole server loop on the
                                        // macro's definition, and its out value replaces iAccessSE
                                        // for this server.
                                        bReturn = L2180_CheckPermission(IN_szSERight, IN_szQERight, szMacroQEDef, IN_bIsAdmin, out iAccessSE);
                                        if (!bReturn)
                                        {
                                            // A denial inside the macro stops this loop, and
                                            // bFound then stops the server loop too.
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // The server is the text before the first backslash, with
                                    // empty parts dropped: "SRVA\Q1" and "\SRVA\Q1" both give
                                    // "SRVA".
                                    szJobQEname = strJobQE.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries)[0].Trim(); //0 is server name
                                
                                    // Found a NONE QE                        
                                    if (szQEServer.ToUpper().Equals(szJobQEname.ToUpper()))
                                    {
                                        // A queue on this server is denied unless the right is
                                        // READ_WRITE or CONTROL; queues on other servers are left
                                        // for their own pass of the outer loop.
                                        if (iAccessSE != (int)DbAccessRight.READ_WRITE && iAccessSE != (int)DbAccessRight.CONTROL)
                                        {
                                            //not authorized to view                                        
                                            bFound = true;
                                            bReturn = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Without a denial the loop continues, so the out value ends up as the
                        // right computed for the last server processed. Example: with servers SRVA
                        // and SRVB, SE right s and rights "SRVA||x", a job queue "SRVA\Q" denies
                        // when x is neither READ_WRITE nor CONTROL, and x is returned.
                        if (bFound)
                            break;
                    }
                }

            }
            catch (Exception e)
            {
                objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, e, "Error in L2180_CheckPermission");
                // If rights cannot be evaluated, non-administrators get false and DENIED, which
                // L2150_UpdateJobAttributes turns into the Denied warning.
                if (!IN_bIsAdmin)
                {
                    // rights could not be evaluated, deny access
                    bReturn = false;
                    iAccessSE = (int)DbAccessRight.DENIED;
                }
            }
            finally
            {
                objDBHandler = null;
                objDataSet = null;
                sbQuery = null;
                objRegRead = null;
            }
            // Administrators keep READ_WRITE whatever happened above.
            if (!IN_bIsAdmin)
                OUT_iAccessRight = iAccessSE;
            return bReturn;
        }


        /*************************************************************************
        / FUNCTION NAME: L2190_GetUsedPlatformsWithJobs()
        / PARAMETERS:    None
        / DESCRIPTION	:	This function is to check get all the platform with atleast one job
        / CODE LOGIC	:
        / DATABASE FILES/TABLES MODIFIED: N/A
        / DOCUMENTATION REFERENCE:
        /             Business Rules: Named section for the function.
        / CALLED BY	:
        /------------------------------------------------------------------------*/
        public List<String> L2190_GetUsedPlatformsWithJobs()
        {
            //OPER 38 - PURPOSE:	Log all funtion entries during program run at the LOG_LEVEL_INTERNALS (4) log level.
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2190_GetUsedPlatformsWithJobs");

            // The list stays empty unless the registry flag equals 2 and the query returns rows.
            List<String> arrServerTypeList = new List<String>();
            DBOperation objDBHandler = null;
            RegistryReading objRegRead;
            StringBuilder sbQuery;
            DataSet objDataSet = null;
            // Default used only if the registry read throws; any value other than 2 returns an
            // empty list.
            Int32 IN_iUIFlag = 1;
            String szErrorMsg = string.Empty;
            String szServerType = string.Empty;
            string STR_NEW_LINE = "\r\n";

            try
            {
                // Get UIFlag from pelvatra registry, value 2 to show only server types used, otherwise keep showing QE groups
                objRegRead = new RegistryReading();
                
                // Read first because it decides whether the database is queried at all.
                IN_iUIFlag = objRegRead.C4070_GetHideUnusedPlatformsValue();

                objDBHandler = new DBOperation(out szErrorMsg);
                sbQuery = new StringBuilder();
                if (IN_iUIFlag == 2)
                {
                    //OPER 39 - PURPOSE:	Store a query in a string buffer.
                    if (string.IsNullOrEmpty(szErrorMsg))
                    {
                        // Distinct server types of job classes referenced by at least one job
                        // template, sorted by their stored values.
                        sbQuery.Append(" SELECT  DISTINCT AJC.[SERVER_TYPE] AS PLATFORM_TYPE  " + STR_NEW_LINE); // Query: 11182
                        sbQuery.Append(" FROM    [AJS_JOBCLASS] AJC " + STR_NEW_LINE);
                        sbQuery.Append(" INNER JOIN [AJS_JOB_TEMPLATE] AJT " + STR_NEW_LINE);
                        sbQuery.Append(" ON      AJC.[CLASS] = AJT.[CLASS] " + STR_NEW_LINE);
                        sbQuery.Append(" ORDER BY AJC.[SERVER_TYPE] ");
                        objDataSet = objDBHandler.C1010_GetData(sbQuery.ToString(), out szErrorMsg);
                    }

                    // A failed query or empty result leaves the list empty.
                    if (string.IsNullOrEmpty(szErrorMsg) && objDataSet != null && objDataSet.Tables.Count > 0 && objDataSet.Tables[0].Rows.Count > 0)
                    {
                        foreach(DataRow dr in objDataSet.Tables[0].Rows)
                        {
                            szServerType = dr["PLATFORM_TYPE"].ToString();
                            // The unknown-platform value is compared as the text of its enum
                            // integer and left out of the list.
                            if (!szServerType.Equals(((int)PelvatraJobQessPlatform.PELVATRA_JOB_QESS_UNKNOWN_TYPE).ToString())) {
                                // The stored numeric type is turned into a platform name by
                                // L2200_GetServerTypeOrName with false as its flag.
                                szServerType = L2200_GetServerTypeOrName(szServerType, false); // ServerTypes returned from SQL query will be numbers, need to convert to literal platform name
                                arrServerTypeList.Add(szServerType);
                            }
                        }
                    }           
                }
                
            }
            catch (Exception e)
            {
                // After an exception the list holds whatever names were added before it occurred.
                objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, e, "Error in L2190_GetUsedPlatformsWithJobs");
            }
            finally
            {
                objRegRead = null;
                objDBHandler = null;
                sbQuery = null;
                objDataSet = null;
            }
            // Callers get server type names only when the registry flag is 2.
            return arrServerTypeList; // Return list of server types if UIFlag is 2, otherwise return an empty list here
        }

    #endregion L2000 - EDIT JOB ATTRIBUTES
}
