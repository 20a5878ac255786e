/*
 * Saves one job definition, received as XML, into AJS_JOB_TEMPLATE and saves its schedules into
 * AJS_JOB_SCHEDULE, by building SQL text and running it through DBOperation. The method parses the
 * XML and rejects a name already used by another job. It checks queue names that start with "&"
 * through L2100_CheckQueueMacroStatus, encrypts any given password, and then either inserts a new
 * row or updates the existing one, depending on whether the XML carries a pckey. With the job key
 * known, it deletes the listed schedules, inserts or updates the remaining ones, and reads back
 * the row's modify time. L2051_FormatSQLNumber turns the numeric XML values into invariant SQL
 * literals, and any exception in this chain is logged and turns into a false return.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Web;

/// <summary>
/// Summary description for Functions
/// </summary>
public partial class Functions
{    
    #region "L2050_SaveJobDefinition"
    /// <summary>
    /// Summary: This function will save Job definition
    /// </summary>
    public bool L2050_SaveJobDefinition(string IN_szJobXMLData, string IN_szUserName,out int OUT_iNewPCKey, out string OUT_szModifiedTime, out string OUT_szError)
    {
        // The entry line is written before any parameter is touched, so it still appears in the
        // log when the XML later fails to parse.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2050_SaveJobDefinition");
        // The non-greedy Singleline pattern masks each password element separately, even when it
        // spans lines. For example, "<password>a</password><x/><password>b</password>" is logged
        // as "<password>***</password><x/><password>***</password>". A null input is logged as an
        // empty string instead of throwing.
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobXMLData", Regex.Replace(IN_szJobXMLData ?? string.Empty, "<password>.*?</password>", "<password>***</password>", RegexOptions.Singleline));
        // The user name is logged as given, with no masking.
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szUserName", IN_szUserName);

        // The only database entry point here. C1030_GetValue is used for statements whose single
        // result is read back (the count, the new key, the modify time), and C1020_UpdateData for
        // statements whose result is not read. Both report their error text through an out string.
        DBOperation objDBOperation;
        // Holds the job-template statements: the duplicate count, then the INSERT or UPDATE, then
        // the modify-time query. Its Length is reset between them.
        StringBuilder sbSQLCmd;
        // Holds the schedule statements: the DELETE for removed schedules, then one INSERT or
        // UPDATE per schedule row. It is cleared before each row.
        StringBuilder sbSQLCmd1;
        XmlDocument objDoc;
        // The JOB element. Every later XPath is relative to it, so a missing child element makes
        // SelectSingleNode return null, and the InnerText access that follows throws into the
        // catch block.
        XmlNode objJobNode;
        // Rebuilt for each schedule row from that row's text and its start and end attributes; the
        // schedule statements read their fields from it.
        XmlNode objScheduleInfoNode;
        // Created only when the XML carries a non-empty password.
        Encryption objencDecrypt;
        // Stays false on every path except the successful end of the save, so an exception or a
        // duplicate name returns false.
        bool bReturn = false;
        // Starts true so that a job with no macro queues, or no queues at all, passes the queue
        // check at the end.
        bool bCheckQueue = true;
        // Holds the number of other jobs with the same name, as read from the count query.
        int iResult = 0;
        // Starts as an empty array, so with no queues both the Length test and the foreach below
        // do nothing.
        string[] szArrQueue;
        // This CRLF is appended only to break the SQL text into lines; it has no meaning in the
        // statements themselves.
        string szQueueString = "\r\n";
        string szJobName = string.Empty;
        // Holds the job key as text: the OUTPUT value on insert, or the converted pckey on update.
        // The schedule statements and the final query put it into their SQL without quotes.
        string szTempValue;
        // Receives the error text from the DBOperation constructor and from the insert, update and
        // schedule statements.
        string szErr = string.Empty;
        // First holds the encrypted job password. Later, in the schedule loop, the same variable
        // holds each schedule row's pckey attribute.
        string szPassword = string.Empty;
        // Names the first macro queue that failed the check, for the error message built at the
        // end.
        string szQueueWithError = string.Empty;

        szArrQueue = new string[0];
        // Out parameters must be assigned on every path before return, so each one gets its
        // default before the try block can exit early.
        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        szTempValue = string.Empty;
        // -1 means no key. Callers get it back whenever the method stops before the end.
        OUT_iNewPCKey = -1;

        // Everything from parsing to the final query runs inside this block, so a failure at any
        // step goes to the single catch below and the method returns false instead of throwing.
        try
        {
            // Opens the database wrapper. Its error text goes to szErr.
            objDBOperation = new DBOperation(out szErr);

            if (string.IsNullOrEmpty(OUT_szError))
            {
                sbSQLCmd = new StringBuilder();
                sbSQLCmd1 = new StringBuilder();
                objDoc = new XmlDocument();
                // LoadXml throws XmlException on malformed input, and a null string also throws.
                // Both are caught below, so nothing is queried or written in that case.
                objDoc.LoadXml(IN_szJobXMLData);
                //get Job tag
                objJobNode = objDoc.SelectSingleNode("JOB");


                //check if the name exists                              
                //-----------------------------------------------------------------------
                sbSQLCmd.Append(" SELECT  Count(1) " + szQueueString);
                // The duplicate check looks at AJS_JOB_TEMPLATE only and compares the name exactly
                // as the database collation compares text.
                sbSQLCmd.Append(" FROM    [AJS_JOB_TEMPLATE] " + szQueueString);
                // The name is placed between single quotes after passing through
                // L1000_EscapeSQLString. The same escaping is applied to every quoted value
                // further down.
                sbSQLCmd.Append(" WHERE   [NAME] = '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/name").InnerText) + "' " + szQueueString);
                // An empty pckey means a new job, so every existing row with the same name counts.
                if (!string.IsNullOrEmpty(objJobNode.SelectSingleNode("pckey").InnerText))
                {
                    // When editing, the job's own row is excluded, so saving a job under its
                    // unchanged name is not treated as a duplicate. Convert.ToInt32 also keeps
                    // this part of the WHERE numeric.
                    sbSQLCmd.Append(" AND     [PCKEY] <> " + Convert.ToInt32(objJobNode.SelectSingleNode("pckey").InnerText) + " " + szQueueString);
                }
                // Count(1) returns a single value whose text is converted to an int. For example,
                // "0" means the name is free, and "2" means two other jobs already use it. This
                // query's error text is written to OUT_szError.
                iResult = Convert.ToInt32(objDBOperation.C1030_GetValue(sbSQLCmd.ToString(), out OUT_szError).ToString());
                // Clearing the builder here is what lets the INSERT or UPDATE start from an empty
                // buffer. Without it, the job statement would be appended to the count query.
                sbSQLCmd.Length = 0;
                // Any other row with the same name stops the save before anything is written.
                if (iResult > 0) //duplicate job exist
                {
                    // With a duplicate the method writes nothing. It returns false with this
                    // message, OUT_iNewPCKey stays at -1 and OUT_szModifiedTime stays empty.
                    OUT_szError = "Duplicate Job name is found";
                    bReturn = false;
                }
                else
                {
                    //--------------------------------------------------------------------- [START] check queue name
                    if (!string.IsNullOrEmpty(objJobNode.SelectSingleNode("server_group/server_queues").InnerText))
                    {
                        // Queue names are separated by CRLF. StringSplitOptions.None keeps empty
                        // entries, for example from a trailing newline; they start with no "&" and
                        // are skipped below.
                        szArrQueue = objJobNode.SelectSingleNode("server_group/server_queues").InnerText.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    }
                    // Zero when no queues were given, because szArrQueue then keeps its initial
                    // empty array.
                    if (szArrQueue.Length > 0)
                    {
                        // Checks the names in the order they appear in the XML, so "the first
                        // failing queue" means the first one in that order.
                        foreach (string szqueue in szArrQueue)
                        {
                            // Only names starting with "&" are macro queues and get checked. All
                            // other names pass without a lookup.
                            if (szqueue.IndexOf("&") == 0) // macro queue
                            {
                                // Each call overwrites OUT_szError with the text for that queue.
                                // bCheckQueue takes the value returned for the name most recently
                                // checked.
                                bCheckQueue = L2100_CheckQueueMacroStatus(szqueue, out OUT_szError);

                                // A result counts only when the call left OUT_szError empty. If
                                // error text was set, the loop moves on to the next name without
                                // recording this one.
                                if (string.IsNullOrEmpty(OUT_szError))
                                {
                                    if (!bCheckQueue)
                                    {
                                        // Kept only for the message built after the save; nothing
                                        // is rejected at this point.
                                        szQueueWithError = szqueue;
                                        // The first macro queue that fails the check is remembered
                                        // and the loop stops. The job is still saved below, and
                                        // this result only decides the return value at the end.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    //--------------------------------------------------------------------- [END] check queue name


                    //encrypte password
                    if (!string.IsNullOrEmpty(objJobNode.SelectSingleNode("security/password").InnerText)) // new password
                    {
                        // The encryptor is needed only on this branch, which is why it is created
                        // inside it.
                        objencDecrypt = new Encryption();
                        // Reads the plain password from the XML. It is replaced on the next line
                        // by its encoded form, and only the encoded text reaches the SQL.
                        szPassword = objJobNode.SelectSingleNode("security/password").InnerText;                        
                        // The password is encrypted once here and used by both the insert and the
                        // update. If the element is empty, szPassword stays empty and the password
                        // column is written as NULL.
                        szPassword = objencDecrypt.C6070_EncodeProfilePassword(szPassword); 
                    }

                    // This choice decides which statement runs. An INSERT returns a new key
                    // through OUTPUT, while an UPDATE targets the row whose key is in the XML and
                    // keeps that key.
                    if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("pckey").InnerText))
                    {
                        //--------------------------------------------------------------------- Add Job
                        sbSQLCmd.Append("INSERT INTO [AJS_JOB_TEMPLATE] ( " + szQueueString);
                        // Each value appended after VALUES fills the column at the same position
                        // in this list, so the two lists must stay in the same order and length.
                        // Adding a column means adding its value at the matching point below.
                        sbSQLCmd.Append("\t[name],[class],[server_type],[job_file],[log_file],[log_option]," + szQueueString);
                        sbSQLCmd.Append("\t[job_params],[superlink],[heldmode],[descript]," + szQueueString);
                        sbSQLCmd.Append("\t[use_default_user],[has_password],[username],[domain],[password], " + szQueueString);
                        sbSQLCmd.Append("\t[queues],[queue_select_option], " + szQueueString);
                        sbSQLCmd.Append("\t[execute_time_limit],[execute_time_limit_hour],[execute_time_limit_minute]," + szQueueString);
                        sbSQLCmd.Append("\t[execute_cputime_limit],[execute_cputime_limit_hour],[execute_cputime_limit_minute]," + szQueueString);
                        sbSQLCmd.Append("\t[execute_cputime_limit_second],[limit_running_job_times],[limit_running_job_startdate]," + szQueueString);
                        sbSQLCmd.Append("\t[limit_running_job_enddate],[limit_running_job_ignore_year],[notify_when_runs_over_limit]," + szQueueString);
                        sbSQLCmd.Append("\t[job_runs_limit_hour],[job_runs_limit_minute],[alert_when_runs_over_limit],[abend_when_runs_over_limit]," + szQueueString);
                        sbSQLCmd.Append("\t[job_late_limit],[job_late_hour],[job_late_minute],[alert_when_job_late],[abend_when_job_late]," + szQueueString);
                        sbSQLCmd.Append("\t[job_start_late_limit],[job_start_late_minute],[alert_when_job_start_late],[abend_when_job_start_late]," + szQueueString);
                        // The four groups of late-job columns here line up, in order, with the
                        // limits/notify_more_runs, notify_late, notify_not_start and
                        // notify_not_end values appended later.
                        sbSQLCmd.Append("\t[job_end_late_limit],[job_end_late_minute],[alert_when_job_end_late],[abend_when_job_end_late]," + szQueueString);
                        // The optional held, cancelled and changed columns are added only when
                        // this check passes. The matching values further down are guarded by the
                        // same call, so the column count and the value count stay equal.
                        if (L2250_HasAlertWhenJobHeldFieldExists())
                        {
                            sbSQLCmd.Append("\t[alert_when_job_held],[alert_when_job_cancelled],[alert_when_job_changed]," + szQueueString);
                        }
                        // The columns from limit_running_job_instance on are filled from the
                        // advanced, dependencies, post_job and schedule elements, in that order.
                        sbSQLCmd.Append("\t[limit_running_job_instance],[world_read],[world_control],[detect_io_input],[detect_msgbox]," + szQueueString);
                        sbSQLCmd.Append("\t[no_job_monitor],[use_exitcode_file],[keep_exitcode_file],[report_eventlog],[environment_strings]," + szQueueString);
                        sbSQLCmd.Append("\t[job_prescript],[job_postscript]," + szQueueString);
                        sbSQLCmd.Append("\t[use_file_dependency],[file_dependency],[file_dep_check_log_msg_seconds]," + szQueueString);
                        sbSQLCmd.Append("\t[alert_when_file_dep_check_1st_unmet],[alert_when_file_dep_check_1st_fails]," + szQueueString);
                        sbSQLCmd.Append("\t[alert_when_file_dep_check_satisfied],[file_dep_check_max_seconds_to_satisfy]," + szQueueString);
                        sbSQLCmd.Append("\t[file_dep_check_exit_code_if_not_satisfied]," + szQueueString);
                        sbSQLCmd.Append("\t[use_job_dependency],[job_dependency],[job_dep_check_log_msg_seconds]," + szQueueString);
                        sbSQLCmd.Append("\t[alert_when_job_dep_check_1st_unmet],[alert_when_job_dep_check_1st_fails],[alert_when_job_dep_check_satisfied]," + szQueueString);
                        sbSQLCmd.Append("\t[job_dep_check_max_seconds_to_satisfy],[job_dep_check_exit_code_if_not_satisfied]," + szQueueString);
                        sbSQLCmd.Append("\t[use_odbc_dependency],[odbc_dependency],[odbc_source],[odbc_sql],[odbc_checkrow_option],[odbc_checkrow_count]," + szQueueString);
                        sbSQLCmd.Append("\t[odbc_dep_check_log_msg_seconds],[alert_when_odbc_dep_check_1st_unmet],[alert_when_odbc_dep_check_1st_fails]," + szQueueString);
                        sbSQLCmd.Append("\t[alert_when_odbc_dep_check_satisfied],[odbc_dep_check_max_seconds_to_satisfy],[odbc_dep_check_exit_code_if_not_satisfied]," + szQueueString);
                        sbSQLCmd.Append("\t[exit_code_handling],[notify_when_job_start],[alert_when_job_start],[js_when_job_start],[notify_when_job_abend]," + szQueueString);
                        sbSQLCmd.Append("\t[alert_when_job_abend],[js_when_job_abend]," + szQueueString);
                        // The last XML-driven columns. The four after them get the server time,
                        // the owner and the from_node.
                        sbSQLCmd.Append("\t[use_job_schedule],[timezone],[batch_server],[testmode], " + szQueueString);
                        sbSQLCmd.Append("\t[purge_wait_when_rollover],[purge_old_instance],[purge_old_adhoc_instance], " + szQueueString);
                        sbSQLCmd.Append("\t[create_time], [modify_time], [owner], [from_node] " + szQueueString);
                        // OUTPUT INSERTED.pckey makes the INSERT return the new key as its single
                        // value, which C1030_GetValue reads back into szTempValue.
                        sbSQLCmd.Append(")    OUTPUT INSERTED.pckey  VALUES ( " + szQueueString);
                        // The first value matches [name], which is also the value the duplicate
                        // check compared.
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/name").InnerText) + "'," + szQueueString);
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/class").InnerText) + "'," + szQueueString);
                        // class and server_type are always quoted text, so an empty element stores
                        // an empty string rather than NULL.
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/server_type").InnerText) + "'," + szQueueString);
                        //save NULL if job file is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/file").InnerText))
                        {
                            // NULL is written without quotes, so the column holds SQL NULL rather
                            // than the text "NULL". The same pattern is used for every optional
                            // value below.
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/file").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if log is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/log_settings/file").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/log_settings/file").InnerText) + "'," + szQueueString);
                        }
                        // Numeric values are written without quotes. L2051_FormatSQLNumber throws
                        // on an empty or non-numeric element, which aborts the whole save before
                        // the INSERT runs.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("basic/log_settings/option").InnerText) + ", " + szQueueString);
                        //save NULL if params is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/parameters").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/parameters").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if superlink is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/superlink").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/superlink").InnerText) + "'," + szQueueString);
                        }
                        // The held-mode flag goes through the same numeric conversion, so a value
                        // such as "1" is written as 1.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("basic/held_mode_submit").InnerText) + "," + szQueueString);
                        //save NULL if description is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/description").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/description").InnerText) + "'," + szQueueString);
                        }
                        // The two security flags are numeric. The user name and domain on the
                        // following lines are always quoted, so an empty element stores an empty
                        // string.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("security/use_default_user").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("security/has_password").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("security/username").InnerText) + "'," + szQueueString);
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("security/domain").InnerText) + "'," + szQueueString);
                        //save NULL if password is empty
                        if (string.IsNullOrEmpty(szPassword))
                        {
                            // Tests the encrypted value, not the XML element, so NULL is written
                            // both when no password was given and when encryption returned an
                            // empty string.
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            // The encoded password is also escaped, because it is placed between
                            // quotes like any other text value.
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(szPassword) + "'," + szQueueString);
                        }
                        // Stores the whole CRLF-separated queue text as one value, including any
                        // name that failed the macro check.
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("server_group/server_queues").InnerText) + "'," + szQueueString);
                        // The affinity element feeds [queue_select_option].
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("server_group/affinity").InnerText) + "," + szQueueString);
                        // The execution and CPU limits are written as an enabled flag followed by
                        // hours and minutes. Each one must be numeric or the save aborts.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/execution/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/execution/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/execution/mins").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/cpu/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/cpu/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/cpu/mins").InnerText) + "," + szQueueString);
                        // The insert always stores 0 in execute_cputime_limit_second. The XML
                        // gives no seconds value for it.
                        sbSQLCmd.Append(" 0," + szQueueString);
                        // The running-job count must be numeric. The start and end values that
                        // follow are text.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/running_job/count").InnerText) + "," + szQueueString);
                        // On insert the start and end dates are stored as given, after escaping
                        // only. The update path reformats them and fills in a default.
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/running_job/start").InnerText) + "'," + szQueueString);
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/running_job/end").InnerText) + "'," + szQueueString);
                        // ignore_year and the notify_more_runs enabled, hours and minutes values
                        // must all be numeric here.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/running_job/ignore_year").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_more_runs/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_more_runs/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_more_runs/mins").InnerText) + "," + szQueueString);
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_more_runs/alert").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_more_runs/alert").InnerText) + "'," + szQueueString);
                        }
                        // The "and" value is checked as a number on insert. The UPDATE writes the
                        // same element quoted.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_more_runs/and").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_late/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_late/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_late/mins").InnerText) + "," + szQueueString);
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_late/alert").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_late/alert").InnerText) + "'," + szQueueString);
                        }
                        // Same numeric "and" value for the late-job group, followed by the enabled
                        // flag of the not-started group.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_late/and").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_not_start/enabled").InnerText) + "," + szQueueString);
                        //save NULL if time is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_start/time").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            // L2033_GetNumericalTime turns the time text into a number that is
                            // placed without quotes. An empty element is handled above with NULL,
                            // so that method is only called with non-empty text.
                            sbSQLCmd.Append(" " + L2033_GetNumericalTime(objJobNode.SelectSingleNode("limits/notify_not_start/time").InnerText) + "," + szQueueString);
                        }
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_start/alert").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_not_start/alert").InnerText) + "'," + szQueueString);
                        }

                        // Numeric "and" value for the not-started group, then the enabled flag of
                        // the not-ended group.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_not_start/and").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_not_end/enabled").InnerText) + "," + szQueueString);

                        //save NULL if time is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_end/time").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            // Same conversion for the not-ended time as for the not-started time
                            // above.
                            sbSQLCmd.Append(" " + L2033_GetNumericalTime(objJobNode.SelectSingleNode("limits/notify_not_end/time").InnerText) + "," + szQueueString);
                        }
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_end/alert").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_not_end/alert").InnerText) + "'," + szQueueString);
                        }
                        // The last value of the fixed late-job group. The optional held, cancelled
                        // and changed values follow only when the column check passes.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_not_end/and").InnerText) + "," + szQueueString);
                        // Must stay in step with the column-list check above. Without it, the
                        // three values would be missing or left over and the INSERT would fail.
                        if (L2250_HasAlertWhenJobHeldFieldExists())
                        {
                            // Each of the three optional alerts becomes NULL when its element is
                            // empty, like the other alert columns.
                            if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_when_held").InnerText))
                            {
                                sbSQLCmd.Append(" NULL, " + szQueueString);
                            }
                            else
                            {
                                sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_when_held").InnerText) + "'," + szQueueString);
                            }
                            if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_when_cancelled").InnerText))
                            {
                                sbSQLCmd.Append(" NULL, " + szQueueString);
                            }
                            else
                            {
                                sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_when_cancelled").InnerText) + "'," + szQueueString);
                            }
                            if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_when_change").InnerText))
                            {
                                sbSQLCmd.Append(" NULL, " + szQueueString);
                            }
                            else
                            {
                                sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_when_change").InnerText) + "'," + szQueueString);
                            }
                        }
                        // The nine advanced flags are all numeric and follow the column order
                        // world_read, world_control, detect_io_input and so on. For example,
                        // everyone_read_protect feeds [world_read].
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/one_job_at_a_time").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/everyone_read_protect").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/everyone_full_protect").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/abort_keyboard").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/abort_msgbox").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/action_monitor").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/use_exit_code_file").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/dont_delete_exit_code_file").InnerText) + "," + szQueueString);
                        // write_windows_log feeds [report_eventlog], the last numeric flag before
                        // the three optional script and environment texts.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/write_windows_log").InnerText) + "," + szQueueString);
                        //save NULL if there is no env variables
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("advanced/environment_strings").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            // Environment strings are stored as one escaped text value.
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("advanced/environment_strings").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if there is no pre scripts
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("advanced/pre_job_scripts").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("advanced/pre_job_scripts").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if there is no post scripts
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("advanced/post_job_scripts").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("advanced/post_job_scripts").InnerText) + "'," + szQueueString);
                        }
                        // Starts the file dependency group: a use flag, the dependency list, the
                        // log interval, three alert texts, the time limit and the exit code.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/file/use_file_dependency").InnerText) + "," + szQueueString);
                        //save NULL if file dependencies is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/dependencies").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/dependencies").InnerText) + "'," + szQueueString);
                        }
                        // The log-message interval is numeric on insert and must parse.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/file/log_msg_frequency").InnerText) + "," + szQueueString);
                        //save NULL if file alert_first_unmet is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/alert_first_unmet").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/alert_first_unmet").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if file alert_first_error is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/alert_first_error").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/alert_first_error").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if file alert_satisfied is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/alert_satisfied").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/alert_satisfied").InnerText) + "'," + szQueueString);
                        }
                        // Only the exact text "0" in enabled selects -1, and then
                        // max_time_to_satisfy is neither read nor checked. Any other text takes
                        // the numeric path: for example, enabled "1" with max "300" writes 300,
                        // and enabled "" makes L2051_FormatSQLNumber check max.
                        sbSQLCmd.Append(" " + (objJobNode.SelectSingleNode("dependencies/file/time_limits/enabled").InnerText == "0" ? "-1" : L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/file/time_limits/max_time_to_satisfy").InnerText)) + "," + szQueueString);
                        // The exit code is always numeric, whether or not the time limit is
                        // enabled.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/file/time_limits/exit_code").InnerText) + "," + szQueueString);


                        // The job dependency group mirrors the file group, value for value.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/use_job_dependency").InnerText) + "," + szQueueString);
                        //save NULL if job dependencies is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/dependencies").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/dependencies").InnerText) + "'," + szQueueString);
                        }
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/log_msg_frequency").InnerText) + "," + szQueueString);
                        //save NULL if job alert_first_unmet is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/alert_first_unmet").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/alert_first_unmet").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if job alert_first_error is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/alert_first_error").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/alert_first_error").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if job alert_satisfied is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/alert_satisfied").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/alert_satisfied").InnerText) + "'," + szQueueString);
                        }
                        // Same rule as the file group: the exact text "0" in enabled writes -1,
                        // and anything else writes the checked max_time_to_satisfy.
                        sbSQLCmd.Append(" " + (objJobNode.SelectSingleNode("dependencies/job/time_limits/enabled").InnerText == "0" ? "-1" : L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/time_limits/max_time_to_satisfy").InnerText)) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/time_limits/exit_code").InnerText) + "," + szQueueString);


                        // The ODBC group has three extra values: data source, SQL text and
                        // check-row option. Its alerts and time limit come after them.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/use_odbc_dependency").InnerText) + "," + szQueueString);
                        //save NULL if odbc dependencies is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/dependencies").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/dependencies").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if odbc data_source is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/data_source").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/data_source").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if odbc sql_statement is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/sql_statement").InnerText))
                        {
                            sbSQLCmd.Append(" NULL, " + szQueueString);
                        }
                        else
                        {
                            // The dependency SQL text is stored as escaped text and is not run
                            // here.
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/sql_statement").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if odbc check_result_option is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/check_result_option").InnerText))
                        {
                            // An empty check_result_option writes NULL. Otherwise the value must
                            // be numeric.
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/check_result_option").InnerText) + "," + szQueueString);
                        }
                        // check_result_option_first_value feeds [odbc_checkrow_count] and must
                        // always be numeric, even when the option itself is NULL.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/check_result_option_first_value").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/log_msg_frequency").InnerText) + "," + szQueueString);
                        //save NULL if odbc alert_first_unmet is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_unmet").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_unmet").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if odbc alert_first_error is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_error").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_error").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if odbc alert_satisfied is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/alert_satisfied").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/alert_satisfied").InnerText) + "'," + szQueueString);
                        }
                        // The same "0" means -1 rule as in the file and job dependency groups.
                        sbSQLCmd.Append(" " + (objJobNode.SelectSingleNode("dependencies/odbc/time_limits/enabled").InnerText == "0" ? "-1" : L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/time_limits/max_time_to_satisfy").InnerText)) + "," + szQueueString);
                        // The last dependency value. The post_job values that follow feed
                        // exit_code_handling and the start and abend notifications.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/time_limits/exit_code").InnerText) + "," + szQueueString);

                        //save NULL if exit_code_handling is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/exit_code_handling").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            // Exit-code handling is stored as escaped text.
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/exit_code_handling").InnerText) + "'," + szQueueString);
                        }
                        // Each notification block writes an enabled flag, then alert text, then
                        // job text, matching the notify, alert and js columns.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("post_job/notify_job_starts/enabled").InnerText) + "," + szQueueString);
                        //save NULL if notify_job_starts alerts is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_job_starts/alerts").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_job_starts/alerts").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if notify_job_starts jobs is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_job_starts/jobs").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_job_starts/jobs").InnerText) + "'," + szQueueString);
                        }
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("post_job/notify_error/enabled").InnerText) + "," + szQueueString);
                        //save NULL if notify_error alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_error/alerts").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_error/alerts").InnerText) + "'," + szQueueString);
                        }
                        //save NULL if notify_error jobs is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_error/jobs").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_error/jobs").InnerText) + "'," + szQueueString);
                        }
                        // The schedule element's flags feed the use_job_schedule and timezone
                        // columns.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/use_job_schedule").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/timezone_option").InnerText) + "," + szQueueString);
                        //save NULL if timezone_server is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("schedule/timezone_server").InnerText))
                        {
                            sbSQLCmd.Append(" NULL," + szQueueString);
                        }
                        else
                        {
                            // timezone_server feeds [batch_server], the column at this position in
                            // the list.
                            sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("schedule/timezone_server").InnerText) + "'," + szQueueString);
                        }
                        // The four rollover and purge flags follow in column order: testmode,
                        // purge_wait_when_rollover, purge_old_instance, purge_old_adhoc_instance.
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/include_in_rollover").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/rollover_on_not_start").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/purge_on_not_start").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append(" " + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/purge_on_adhoc_not_start").InnerText) + "," + szQueueString);
                        // create_time and modify_time both come from the database server clock,
                        // not from this process.
                        sbSQLCmd.Append(" GETDATE()," + szQueueString);
                        sbSQLCmd.Append(" GETDATE()," + szQueueString);
                        // The owner is quoted text taken from the XML.
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/owner").InnerText) + "'," + szQueueString);
                        // The last value has no trailing comma, which matches [from_node] closing
                        // the column list.
                        sbSQLCmd.Append(" '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/from_node").InnerText) + "' " + szQueueString);
                        // Closes the VALUES list. The statement is complete and runs on the next
                        // line.
                        sbSQLCmd.Append("\t) " + szQueueString);

                        // For a new job, the value read here is the key from the OUTPUT clause.
                        szTempValue = objDBOperation.C1030_GetValue(sbSQLCmd.ToString(), out szErr).ToString();



                    }
                    else
                    {
                        //--------------------------------------------------------------------- Modify Job
                        szTempValue = Convert.ToInt32(objJobNode.SelectSingleNode("pckey").InnerText).ToString();
                        // The SET list assigns most template columns from the XML. name, class,
                        // server_type, create_time and execute_cputime_limit_second are not in it,
                        // so they keep their stored values.
                        sbSQLCmd.Append("UPDATE	[AJS_JOB_TEMPLATE]	SET " + szQueueString);
                        //--------------------------------------------------------------------- [START] basic


                        //save Null if job file is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/file").InnerText))
                        {
                            // Optional text columns follow the same rule as on insert: an empty
                            // element is assigned NULL.
                            sbSQLCmd.Append(" [job_file]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[job_file]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/file").InnerText) + "'," + szQueueString);
                        }
                        //save Null if log file is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/log_settings/file").InnerText))
                        {
                            sbSQLCmd.Append(" [log_file]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[log_file]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/log_settings/file").InnerText) + "'," + szQueueString);
                        }
                        // Numeric columns go through the same conversion as on insert, so a bad
                        // value aborts before the UPDATE runs.
                        sbSQLCmd.Append("	[log_option]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("basic/log_settings/option").InnerText) + "," + szQueueString);
                        //save Null if log parameter is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/parameters").InnerText))
                        {
                            sbSQLCmd.Append(" [job_params]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[job_params]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/parameters").InnerText) + "'," + szQueueString);
                        }
                        //save Null if superlink is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/superlink").InnerText))
                        {
                            sbSQLCmd.Append(" [superlink]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[superlink]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/superlink").InnerText) + "'," + szQueueString);
                        }
                        // The held-mode flag, numeric as on insert.
                        sbSQLCmd.Append("	[heldmode]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("basic/held_mode_submit").InnerText) + "," + szQueueString);
                        //save Null if description is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("basic/description").InnerText))
                        {
                            sbSQLCmd.Append(" [descript]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[descript]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/description").InnerText) + "'," + szQueueString);
                        }
                        //--------------------------------------------------------------------- [END] basic
                        //--------------------------------------------------------------------- [START] security
                        sbSQLCmd.Append("	[use_default_user]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("security/use_default_user").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[has_password]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("security/has_password").InnerText) + "," + szQueueString);
                        // The user name and domain are always assigned, so an empty element stores
                        // an empty string.
                        sbSQLCmd.Append("	[username]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("security/username").InnerText) + "'," + szQueueString);
                        sbSQLCmd.Append("	[domain]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("security/domain").InnerText) + "'," + szQueueString);

                        //save Null if password is empty
                        if (string.IsNullOrEmpty(szPassword))
                        {
                            // An empty password element assigns NULL here, which clears any
                            // password stored earlier for this job.
                            sbSQLCmd.Append(" [password]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[password]='" + L1000_EscapeSQLString(szPassword) + "'," + szQueueString);
                        }
                        //--------------------------------------------------------------------- [END] security
                        //--------------------------------------------------------------------- [START] server_group
                        sbSQLCmd.Append("	[queues]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("server_group/server_queues").InnerText) + "'," + szQueueString);
                        sbSQLCmd.Append("	[queue_select_option]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("server_group/affinity").InnerText) + "," + szQueueString);
                        //--------------------------------------------------------------------- [END] server_group
                        //--------------------------------------------------------------------- [START] limits
                        sbSQLCmd.Append("	[execute_time_limit]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/execution/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[execute_time_limit_hour]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/execution/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[execute_time_limit_minute]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/execution/mins").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[execute_cputime_limit]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/cpu/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[execute_cputime_limit_hour]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/cpu/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[execute_cputime_limit_minute]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/cpu/mins").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[limit_running_job_times]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/running_job/count").InnerText) + "," + szQueueString);

                        //Now save the start date and time
                        if (!string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/running_job/start").InnerText))
                        {
                            // On update, the start date goes through L2080_FormatDateForSaving
                            // before escaping. The insert stores the raw text.
                            sbSQLCmd.Append("	[limit_running_job_startdate]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objJobNode.SelectSingleNode("limits/running_job/start").InnerText)) + "'," + szQueueString);
                        }
                        else
                        {
                            // When no start date is given on update, the current date and time are
                            // stored.
                            sbSQLCmd.Append("	[limit_running_job_startdate]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(DateTime.Now.ToString())) + "'," + szQueueString);
                        }
                        //Now save the end date and time ---------
                        if (!string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/running_job/end").InnerText))
                        {
                            sbSQLCmd.Append("	[limit_running_job_enddate]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objJobNode.SelectSingleNode("limits/running_job/end").InnerText)) + "'," + szQueueString);
                        }
                        else
                        {
                            // Same default for the end date: the current date and time when the
                            // element is empty.
                            sbSQLCmd.Append("	[limit_running_job_enddate]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(DateTime.Now.ToString())) + "'," + szQueueString);
                        }
                        // ignore_year and the notify-more-runs flags are numeric, as on insert.
                        sbSQLCmd.Append("	[limit_running_job_ignore_year]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/running_job/ignore_year").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[notify_when_runs_over_limit]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_more_runs/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[job_runs_limit_hour]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_more_runs/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[job_runs_limit_minute]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_more_runs/mins").InnerText) + "," + szQueueString);
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_more_runs/alert").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_runs_over_limit]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_runs_over_limit]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_more_runs/alert").InnerText) + "'," + szQueueString);
                        }
                        // The "and" elements go in quoted here, but the insert writes them as
                        // checked numbers.
                        sbSQLCmd.Append("	[abend_when_runs_over_limit]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_more_runs/and").InnerText) + "'," + szQueueString);
                        // The late-job limit flag, hours and minutes are numeric.
                        sbSQLCmd.Append("	[job_late_limit]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_late/enabled").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[job_late_hour]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_late/hours").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[job_late_minute]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_late/mins").InnerText) + "," + szQueueString);
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_late/alert").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_late]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_late]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_late/alert").InnerText) + "'," + szQueueString);
                        }
                        // The abend value is quoted text here, like the other "and" elements in
                        // the UPDATE.
                        sbSQLCmd.Append("	[abend_when_job_late]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_late/and").InnerText) + "'," + szQueueString);
                        // The enabled flag of the not-started group is numeric.
                        sbSQLCmd.Append("	[job_start_late_limit]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_not_start/enabled").InnerText) + "," + szQueueString);

                        //save NULL if time is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_start/time").InnerText))
                        {
                            sbSQLCmd.Append(" [job_start_late_minute]=NULL," + szQueueString);
                        }
                        else
                        {
                            // Converted by L2033_GetNumericalTime and written without quotes, as
                            // on insert.
                            sbSQLCmd.Append("	[job_start_late_minute]=" + L2033_GetNumericalTime(objJobNode.SelectSingleNode("limits/notify_not_start/time").InnerText) + "," + szQueueString);
                        }
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_start/alert").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_start_late]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_start_late]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_not_start/alert").InnerText) + "'," + szQueueString);
                        }
                        sbSQLCmd.Append("	[abend_when_job_start_late]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_not_start/and").InnerText) + "'," + szQueueString);
                        // The enabled flag of the not-ended group is numeric.
                        sbSQLCmd.Append("	[job_end_late_limit]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("limits/notify_not_end/enabled").InnerText) + "," + szQueueString);

                        //save NULL if time is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_end/time").InnerText))
                        {
                            sbSQLCmd.Append(" [job_end_late_minute]=NULL," + szQueueString);
                        }
                        else
                        {
                            // Same time conversion as for the not-started group.
                            sbSQLCmd.Append("	[job_end_late_minute]=" + L2033_GetNumericalTime(objJobNode.SelectSingleNode("limits/notify_not_end/time").InnerText) + "," + szQueueString);
                        }
                        //save NULL if alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_not_end/alert").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_end_late]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_end_late]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_not_end/alert").InnerText) + "'," + szQueueString);
                        }
                        // The last fixed limits assignment. The optional three follow only when
                        // the column check passes.
                        sbSQLCmd.Append("	[abend_when_job_end_late]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_not_end/and").InnerText) + "'," + szQueueString);
                        // In the UPDATE the same check decides whether the three optional alert
                        // columns are assigned at all.
                        if (L2250_HasAlertWhenJobHeldFieldExists())
                        {
                            // With the columns present, an empty element assigns NULL, clearing
                            // any alert stored earlier.
                            if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_when_held").InnerText))
                            {
                                sbSQLCmd.Append(" [alert_when_job_held]=NULL," + szQueueString);
                            }
                            else
                            {
                                sbSQLCmd.Append("	[alert_when_job_held]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_when_held").InnerText) + "'," + szQueueString);
                            }
                            if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_when_cancelled").InnerText))
                            {
                                sbSQLCmd.Append(" [alert_when_job_cancelled]=NULL," + szQueueString);
                            }
                            else
                            {
                                sbSQLCmd.Append("	[alert_when_job_cancelled]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_when_cancelled").InnerText) + "'," + szQueueString);
                            }
                            if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("limits/notify_when_change").InnerText))
                            {
                                sbSQLCmd.Append(" [alert_when_job_changed]=NULL," + szQueueString);
                            }
                            else
                            {
                                sbSQLCmd.Append("	[alert_when_job_changed]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("limits/notify_when_change").InnerText) + "'," + szQueueString);
                            }
                        }

                        //--------------------------------------------------------------------- [END] limits
                        //--------------------------------------------------------------------- [START] advanced
                        sbSQLCmd.Append("	[limit_running_job_instance]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/one_job_at_a_time").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[world_read]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/everyone_read_protect").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[world_control]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/everyone_full_protect").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[detect_io_input]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/abort_keyboard").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[detect_msgbox]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/abort_msgbox").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[no_job_monitor]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/action_monitor").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[use_exitcode_file]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/use_exit_code_file").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[keep_exitcode_file]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/dont_delete_exit_code_file").InnerText) + "," + szQueueString);
                        // The last numeric advanced flag. The script and environment texts follow.
                        sbSQLCmd.Append("	[report_eventlog]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("advanced/write_windows_log").InnerText) + "," + szQueueString);
                        //save Null if environment strings is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("advanced/environment_strings").InnerText))
                        {
                            sbSQLCmd.Append(" [environment_strings]=NULL," + szQueueString);
                        }
                        else
                        {
                            // Environment strings are stored as escaped text, or assigned NULL
                            // when empty.
                            sbSQLCmd.Append("	[environment_strings]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("advanced/environment_strings").InnerText) + "'," + szQueueString);
                        }
                        //save Null if Pre scripts is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("advanced/pre_job_scripts").InnerText))
                        {
                            sbSQLCmd.Append(" [job_prescript]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[job_prescript]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("advanced/pre_job_scripts").InnerText) + "'," + szQueueString);
                        }
                        //save Null if post script is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("advanced/post_job_scripts").InnerText))
                        {
                            sbSQLCmd.Append(" [job_postscript]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[job_postscript]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("advanced/post_job_scripts").InnerText) + "'," + szQueueString);
                        }
                        // The file dependency use flag is numeric.
                        sbSQLCmd.Append("	[use_file_dependency]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/file/use_file_dependency").InnerText) + "," + szQueueString);

                        //save Null if file dependencies is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/dependencies").InnerText))
                        {
                            sbSQLCmd.Append(" [file_dependency]=NULL," + szQueueString);
                        }
                        else
                        {
                            // The file dependency list is stored as escaped text, or NULL when
                            // empty.
                            sbSQLCmd.Append("	[file_dependency]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/dependencies").InnerText) + "'," + szQueueString);
                        }
                        // This value is quoted and escaped on update, while the insert passes it
                        // through L2051_FormatSQLNumber.
                        sbSQLCmd.Append("	[file_dep_check_log_msg_seconds]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/log_msg_frequency").InnerText) + "'," + szQueueString);
                        //save Null if file alert_first_unmet is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/alert_first_unmet").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_file_dep_check_1st_unmet]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_file_dep_check_1st_unmet]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/alert_first_unmet").InnerText) + "'," + szQueueString);
                        }
                        //save Null if file alert_first_error is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/alert_first_error").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_file_dep_check_1st_fails]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_file_dep_check_1st_fails]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/alert_first_error").InnerText) + "'," + szQueueString);
                        }
                        //save Null if file alert_satisfied is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/file/alert_satisfied").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_file_dep_check_satisfied]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_file_dep_check_satisfied]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/file/alert_satisfied").InnerText) + "'," + szQueueString);
                        }
                        //save -1 if the file dependency time limit is disabled
                        if (objJobNode.SelectSingleNode("dependencies/file/time_limits/enabled").InnerText == "0")
                        {
                            sbSQLCmd.Append("	[file_dep_check_max_seconds_to_satisfy]= -1," + szQueueString);
                        }
                        else
                        {
                            // Reached only when enabled is not exactly "0". The max seconds must
                            // then be numeric.
                            sbSQLCmd.Append("	[file_dep_check_max_seconds_to_satisfy]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/file/time_limits/max_time_to_satisfy").InnerText) + "," + szQueueString);
                        }
                        // The exit code is numeric whether or not the time limit is enabled.
                        sbSQLCmd.Append("	[file_dep_check_exit_code_if_not_satisfied]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/file/time_limits/exit_code").InnerText) + "," + szQueueString);


                        // The job dependency group mirrors the file group.
                        sbSQLCmd.Append("	[use_job_dependency]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/use_job_dependency").InnerText) + "," + szQueueString);

                        //save Null if job dependencies is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/dependencies").InnerText))
                        {
                            sbSQLCmd.Append(" [job_dependency]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[job_dependency]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/dependencies").InnerText) + "'," + szQueueString);
                        }
                        // Unlike the file group's interval above, this interval is written as a
                        // checked number.
                        sbSQLCmd.Append("	[job_dep_check_log_msg_seconds]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/log_msg_frequency").InnerText) + "," + szQueueString);
                        //save Null if job alert_first_unmet is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/alert_first_unmet").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_dep_check_1st_unmet]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_dep_check_1st_unmet]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/alert_first_unmet").InnerText) + "'," + szQueueString);
                        }
                        //save Null if job alert_first_error is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/alert_first_error").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_dep_check_1st_fails]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_dep_check_1st_fails]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/alert_first_error").InnerText) + "'," + szQueueString);
                        }
                        //save Null if job alert_satisfied is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/job/alert_satisfied").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_dep_check_satisfied]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_dep_check_satisfied]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/job/alert_satisfied").InnerText) + "'," + szQueueString);
                        }
                        //save -1 if the job dependency time limit is disabled
                        if (objJobNode.SelectSingleNode("dependencies/job/time_limits/enabled").InnerText == "0")
                        {
                            // -1 written when the time limit flag is exactly "0".
                            sbSQLCmd.Append("	[job_dep_check_max_seconds_to_satisfy]= -1," + szQueueString);
                        }
                        else
                        {
                            // Otherwise the max time must parse as a number.
                            sbSQLCmd.Append("	[job_dep_check_max_seconds_to_satisfy]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/time_limits/max_time_to_satisfy").InnerText) + "," + szQueueString);
                        }
                        sbSQLCmd.Append("	[job_dep_check_exit_code_if_not_satisfied]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/job/time_limits/exit_code").InnerText) + "," + szQueueString);

                        // The ODBC group follows the same layout as in the insert.
                        sbSQLCmd.Append("	[use_odbc_dependency]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/use_odbc_dependency").InnerText) + "," + szQueueString);
                        //save Null if odbc dependencies is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/dependencies").InnerText))
                        {
                            sbSQLCmd.Append(" [odbc_dependency]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[odbc_dependency]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/dependencies").InnerText) + "'," + szQueueString);
                        }
                        //save Null if odbc data_source is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/data_source").InnerText))
                        {
                            sbSQLCmd.Append(" [odbc_source]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[odbc_source]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/data_source").InnerText) + "'," + szQueueString);
                        }
                        //save Null if odbc sql_statement is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/sql_statement").InnerText))
                        {
                            sbSQLCmd.Append(" [odbc_sql]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[odbc_sql]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/sql_statement").InnerText) + "'," + szQueueString);
                        }
                        //save Null if odbc check_result_option is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/check_result_option").InnerText))
                        {
                            // An empty option gives NULL. Otherwise the option is numeric.
                            sbSQLCmd.Append("	[odbc_checkrow_option]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[odbc_checkrow_option]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/check_result_option").InnerText) + "," + szQueueString);
                        }
                        // Must be numeric even when the option above is NULL.
                        sbSQLCmd.Append("	[odbc_checkrow_count]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/check_result_option_first_value").InnerText) + "," + szQueueString);
                        // The ODBC log interval is numeric.
                        sbSQLCmd.Append("	[odbc_dep_check_log_msg_seconds]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/log_msg_frequency").InnerText) + "," + szQueueString);
                        //save Null if odbc alert_first_unmet is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_unmet").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_odbc_dep_check_1st_unmet]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_odbc_dep_check_1st_unmet]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_unmet").InnerText) + "'," + szQueueString);
                        }
                        //save Null if odbc alert_first_error is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_error").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_odbc_dep_check_1st_fails]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_odbc_dep_check_1st_fails]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/alert_first_error").InnerText) + "'," + szQueueString);
                        }
                        //save Null if odbc alert_satisfied is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("dependencies/odbc/alert_satisfied").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_odbc_dep_check_satisfied]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_odbc_dep_check_satisfied]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("dependencies/odbc/alert_satisfied").InnerText) + "'," + szQueueString);
                        }
                        //save -1 if the odbc dependency time limit is disabled
                        if (objJobNode.SelectSingleNode("dependencies/odbc/time_limits/enabled").InnerText == "0")
                        {
                            // The same "0" means -1 rule as the other dependency groups.
                            sbSQLCmd.Append("	[odbc_dep_check_max_seconds_to_satisfy]= -1," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[odbc_dep_check_max_seconds_to_satisfy]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/time_limits/max_time_to_satisfy").InnerText) + "," + szQueueString);
                        }
                        // The last dependency assignment.
                        sbSQLCmd.Append("	[odbc_dep_check_exit_code_if_not_satisfied]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("dependencies/odbc/time_limits/exit_code").InnerText) + "," + szQueueString);


                        //save Null if exit_code_handling is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/exit_code_handling").InnerText))
                        {
                            sbSQLCmd.Append(" [exit_code_handling]=NULL," + szQueueString);
                        }
                        else
                        {
                            // Exit-code handling is stored as escaped text.
                            sbSQLCmd.Append("	[exit_code_handling]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/exit_code_handling").InnerText) + "'," + szQueueString);
                        }
                        // Start notifications: an enabled flag, then alert text and job text.
                        sbSQLCmd.Append("	[notify_when_job_start]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("post_job/notify_job_starts/enabled").InnerText) + "," + szQueueString);
                        //save Null if notify_job_starts alerts is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_job_starts/alerts").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_start]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_start]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_job_starts/alerts").InnerText) + "'," + szQueueString);
                        }
                        //save Null if notify_job_starts jobs is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_job_starts/jobs").InnerText))
                        {
                            sbSQLCmd.Append(" [js_when_job_start]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[js_when_job_start]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_job_starts/jobs").InnerText) + "'," + szQueueString);
                        }
                        // Abend notifications use the same layout as start notifications.
                        sbSQLCmd.Append("	[notify_when_job_abend]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("post_job/notify_error/enabled").InnerText) + "," + szQueueString);
                        //save Null if notify_error alert is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_error/alerts").InnerText))
                        {
                            sbSQLCmd.Append(" [alert_when_job_abend]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[alert_when_job_abend]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_error/alerts").InnerText) + "'," + szQueueString);
                        }
                        //save Null if notify_error jobs is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("post_job/notify_error/jobs").InnerText))
                        {
                            sbSQLCmd.Append(" [js_when_job_abend]=NULL," + szQueueString);
                        }
                        else
                        {
                            sbSQLCmd.Append("	[js_when_job_abend]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("post_job/notify_error/jobs").InnerText) + "'," + szQueueString);
                        }
                        //--------------------------------------------------------------------- [END] advanced

                        //--------------------------------------------------------------------- [START] schedule
                        sbSQLCmd.Append("	[use_job_schedule]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/use_job_schedule").InnerText) + "," + szQueueString);
                        // timezone_option feeds [timezone].
                        sbSQLCmd.Append("	[timezone]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/timezone_option").InnerText) + "," + szQueueString);
                        //save Null if timezone_server is empty
                        if (string.IsNullOrEmpty(objJobNode.SelectSingleNode("schedule/timezone_server").InnerText))
                        {
                            sbSQLCmd.Append(" [batch_server]=NULL," + szQueueString);
                        }
                        else
                        {
                            // timezone_server feeds [batch_server].
                            sbSQLCmd.Append("	[batch_server]='" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("schedule/timezone_server").InnerText) + "'," + szQueueString);
                        }
                        // Element and column names differ here. include_in_rollover feeds
                        // testmode, and the insert places it in the same position in its value
                        // list.
                        sbSQLCmd.Append("	[testmode]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/include_in_rollover").InnerText) + "," + szQueueString);
                        // The three purge and rollover flags follow in the same order as on
                        // insert.
                        sbSQLCmd.Append("	[purge_wait_when_rollover]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/rollover_on_not_start").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[purge_old_instance]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/purge_on_not_start").InnerText) + "," + szQueueString);
                        sbSQLCmd.Append("	[purge_old_adhoc_instance]=" + L2051_FormatSQLNumber(objJobNode.SelectSingleNode("schedule/purge_on_adhoc_not_start").InnerText) + "," + szQueueString);

                        // owner and from_node are overwritten with the XML values on every edit.
                        sbSQLCmd.Append("	[owner] = '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/owner").InnerText) + "'," + szQueueString);
                        // from_node is quoted text.
                        sbSQLCmd.Append("	[from_node] = '" + L1000_EscapeSQLString(objJobNode.SelectSingleNode("basic/from_node").InnerText) + "'," + szQueueString);
                        // The last assignment has no trailing comma, because the WHERE clause
                        // follows directly. modify_time is refreshed on each update.
                        sbSQLCmd.Append("	[modify_time] = GETDATE() " + szQueueString);
                        // Only the row with this key is changed.
                        sbSQLCmd.Append(" WHERE [pckey] = " + szTempValue + szQueueString);

                        // The UPDATE returns no key, so szTempValue keeps the key set above.
                        objDBOperation.C1020_UpdateData(sbSQLCmd.ToString(), out szErr);

                    }

                    // szTempValue holds the job key here, either the new one from the insert or
                    // the existing one, so schedules are saved only when a key is known.
                    if (!string.IsNullOrEmpty(szTempValue))
                    {
                        // Only a non-empty deleted element triggers a DELETE. Otherwise existing
                        // schedules are left in place.
                        if (!string.IsNullOrEmpty(objJobNode.SelectSingleNode("schedule/deleted").InnerText))
                        {
                            //only delete schedule with these pckeys if there are deleted schedule
                            StringBuilder sbDeletedKeys = new StringBuilder();
                            // Deleted schedule keys arrive as a comma-separated list, for example
                            // "12, 15".
                            foreach (string szDeletedKey in objJobNode.SelectSingleNode("schedule/deleted").InnerText.Split(','))
                            {
                                // Holds each parsed key before it is appended to the list.
                                int iDeletedKey;
                                // Entries that do not parse as integers are dropped, so "12, x,15"
                                // becomes "12,15". The DELETE then holds only numbers.
                                if (int.TryParse(szDeletedKey.Trim(), out iDeletedKey))
                                {
                                    // A comma is added only between keys, so the list reads
                                    // "12,15" with no leading comma.
                                    if (sbDeletedKeys.Length > 0) sbDeletedKeys.Append(",");
                                    // Appends the integer itself, not the original text, so
                                    // surrounding spaces are dropped.
                                    sbDeletedKeys.Append(iDeletedKey);
                                }
                            }
                            // Deletes run before the inserts and updates of the remaining
                            // schedules.
                            sbSQLCmd1.Append(" DELETE FROM [AJS_JOB_SCHEDULE] " + szQueueString);
                            // Only the schedule keys in the list are removed. The DELETE is not
                            // limited to this job's schedules by jobpckey.
                            sbSQLCmd1.Append(" WHERE [pckey] in ( ");
                            sbSQLCmd1.Append(sbDeletedKeys.ToString());
                            sbSQLCmd1.Append(" )" + szQueueString);
                            // The DELETE runs before the loop below, so a schedule listed both as
                            // deleted and as an existing row is removed first and then updated by
                            // key.
                            objDBOperation.C1020_UpdateData(sbSQLCmd1.ToString(), out szErr);
                            // Written at debug level after the call returns.
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully deleted from AJS_JOB_SCHEDULE");
                        }

                        // Each rows element is one schedule, and with none the loop does nothing.
                        // A missing pckey, start, end or rank attribute makes Attributes return
                        // null, so reading .Value throws into the catch block.
                        foreach (XmlNode objSchedule in objJobNode.SelectNodes("schedule/schedules/rows"))
                        {
                            // An empty pckey attribute marks a schedule row that is not yet in the
                            // table.
                            szPassword = objSchedule.Attributes["pckey"].Value;

                            // Decodes the row text and its start and end attributes into a node
                            // whose children are read below.
                            objScheduleInfoNode = L2033_GetScheduleXmlFromString(
                                objSchedule.InnerText,
                                objSchedule.Attributes["start"].Value,
                                objSchedule.Attributes["end"].Value);

                            // The builder is cleared for each schedule, so one statement never
                            // carries text from an earlier row.
                            sbSQLCmd1.Length = 0;
                            // Capacity may be set to 0 here only because Length was set to 0 just
                            // before. The builder then grows again as the next statement is
                            // appended.
                            sbSQLCmd1.Capacity = 0;

                            // New schedules are inserted and tied to the job by jobpckey. Existing
                            // schedules are updated by their own key.
                            if (string.IsNullOrEmpty(szPassword))
                            {
                                // The INSERT does not read back the new schedule key.
                                sbSQLCmd1.Append("INSERT INTO  [AJS_JOB_SCHEDULE] ( " + szQueueString);
                                // Each value appended after VALUES fills the column at the same
                                // position, from [jobpckey] to [duration_minute].
                                sbSQLCmd1.Append("\t[jobpckey], [rank], [schedule_type], [start_time], [day_interval]," + szQueueString);
                                sbSQLCmd1.Append("\t[week_interval],[weekdays_bitmap], [month_type], [day_of_month]," + szQueueString);
                                sbSQLCmd1.Append("\t[number_weekday], [weekday_of_month],[months_bitmap]," + szQueueString);
                                sbSQLCmd1.Append("\t[advanced_calendaring],[has_start_date], [start_date], [has_end_date]," + szQueueString);
                                sbSQLCmd1.Append("\t[end_date], [ignore_year], [repeat], [repetition], [repetition_unit], " + szQueueString);
                                sbSQLCmd1.Append(" [until_option], [end_time], [duration_hour], [duration_minute] " + szQueueString);
                                sbSQLCmd1.Append(") VALUES ( " + szQueueString);
                                // The job key ties the schedule to its job row.
                                sbSQLCmd1.Append(" " + szTempValue + "," + szQueueString);
                                // rank comes from the row's attribute. Every other schedule field
                                // comes from the decoded info node.
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objSchedule.Attributes["rank"].Value) + "," + szQueueString);
                                // The schedule fields are numeric on insert and throw on empty or
                                // non-numeric text, which aborts the loop and the rest of the
                                // save.
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("schedule_type").InnerText) + "," + szQueueString);
                                // start_time, start_date, end_date and end_time go through
                                // L2080_FormatDateForSaving and are then quoted.
                                sbSQLCmd1.Append(" '" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("start_time").InnerText)) + "'," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("day_interval").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("week_interval").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("weekdays_bitmap").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("month_type").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("day_of_month").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("number_weekday").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("weekday_of_month").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("months_bitmap").InnerText) + "," + szQueueString);
                                // An empty advanced_calendaring gives NULL. Otherwise the text is
                                // quoted.
                                if (string.IsNullOrEmpty(objScheduleInfoNode.SelectSingleNode("advanced_calendaring").InnerText))
                                {
                                    sbSQLCmd1.Append(" NULL," + szQueueString);
                                }
                                else
                                {
                                    sbSQLCmd1.Append(" '" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("advanced_calendaring").InnerText) + "'," + szQueueString);
                                }
                                // Each has-date flag is numeric, and its date is written even when
                                // the flag is off.
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("has_start_date").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" '" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("start_date").InnerText)) + "'," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("has_end_date").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" '" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("end_date").InnerText)) + "'," + szQueueString);
                                // ignore_year is written as a quoted string, not through
                                // L2051_FormatSQLNumber, so it is not checked as a number.
                                sbSQLCmd1.Append(" '" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("ignore_year").InnerText) + "'," + szQueueString);
                                // The repeat settings, until_option and durations are numeric on
                                // insert.
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("repeat").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("repetition").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("repetition_unit").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("until_option").InnerText) + "," + szQueueString);
                                sbSQLCmd1.Append(" '" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("end_time").InnerText)) + "'," + szQueueString);
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("duration_hour").InnerText) + "," + szQueueString);
                                // The last value has no trailing comma, matching [duration_minute]
                                // at the end of the column list.
                                sbSQLCmd1.Append(" " + L2051_FormatSQLNumber(objScheduleInfoNode.SelectSingleNode("duration_minute").InnerText) + " " + szQueueString);
                                sbSQLCmd1.Append(") " + szQueueString);
                                // Runs the insert. Its error text goes to szErr.
                                objDBOperation.C1020_UpdateData(sbSQLCmd1.ToString(),out szErr);
                            }
                            else
                            {
                                // Updates the schedule row by its own key. jobpckey is not
                                // assigned, so the schedule stays tied to the job it already
                                // belongs to.
                                sbSQLCmd1.Append("UPDATE   [AJS_JOB_SCHEDULE] SET " + szQueueString);
                                // In the schedule UPDATE every value is quoted and escaped, not
                                // checked as a number. The INSERT path checks the same fields with
                                // L2051_FormatSQLNumber.
                                sbSQLCmd1.Append("\t[rank]='" + L1000_EscapeSQLString(objSchedule.Attributes["rank"].Value) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[schedule_type]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("schedule_type").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[start_time]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("start_time").InnerText)) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[day_interval]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("day_interval").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[week_interval]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("week_interval").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[weekdays_bitmap]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("weekdays_bitmap").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[month_type]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("month_type").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[day_of_month]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("day_of_month").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[number_weekday]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("number_weekday").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[weekday_of_month]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("weekday_of_month").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[months_bitmap]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("months_bitmap").InnerText) + "'," + szQueueString);
                                // An empty advanced_calendaring assigns NULL, as on insert.
                                if (string.IsNullOrEmpty(objScheduleInfoNode.SelectSingleNode("advanced_calendaring").InnerText))
                                {
                                    sbSQLCmd1.Append("\t[advanced_calendaring]=NULL," + szQueueString);
                                }
                                else
                                {
                                    sbSQLCmd1.Append("\t[advanced_calendaring]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("advanced_calendaring").InnerText) + "'," + szQueueString);
                                }

                                // The has-date flags and dates are assigned as quoted text, with
                                // the dates reformatted first.
                                sbSQLCmd1.Append("\t[has_start_date]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("has_start_date").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[start_date]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("start_date").InnerText)) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[has_end_date]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("has_end_date").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[end_date]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("end_date").InnerText)) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[ignore_year]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("ignore_year").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[repeat]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("repeat").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[repetition]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("repetition").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[repetition_unit]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("repetition_unit").InnerText) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[until_option]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("until_option").InnerText) + "'," + szQueueString);
                                // end_time is reformatted like the other dates.
                                sbSQLCmd1.Append("\t[end_time]='" + L1000_EscapeSQLString(L2080_FormatDateForSaving(objScheduleInfoNode.SelectSingleNode("end_time").InnerText)) + "'," + szQueueString);
                                sbSQLCmd1.Append("\t[duration_hour]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("duration_hour").InnerText) + "'," + szQueueString);
                                // The last assignment has no trailing comma, because the WHERE
                                // clause follows.
                                sbSQLCmd1.Append("\t[duration_minute]='" + L1000_EscapeSQLString(objScheduleInfoNode.SelectSingleNode("duration_minute").InnerText) + "'" + szQueueString);
                                // Convert.ToInt32 keeps the schedule key numeric in the WHERE
                                // clause, and throws on anything else.
                                sbSQLCmd1.Append(" WHERE [pckey] = " + Convert.ToInt32(szPassword) + szQueueString);
                                // Runs the update. Its error text goes to szErr.
                                objDBOperation.C1020_UpdateData(sbSQLCmd1.ToString(), out szErr);
                            }
                        }
                    }

                    // Clears the job-template builder, which still holds the INSERT or UPDATE
                    // text.
                    sbSQLCmd.Length = 0;
                    // The modify time is read back from the row because GETDATE() set it on the
                    // database server, not in this process.
                    sbSQLCmd.Append(" SELECT  [modify_time] " + szQueueString);
                    sbSQLCmd.Append(" FROM    [AJS_JOB_TEMPLATE] " + szQueueString);
                    // szTempValue is the numeric key from OUTPUT or from Convert.ToInt32, and is
                    // placed without quotes.
                    sbSQLCmd.Append(" WHERE   [pckey] = " + szTempValue + " " + szQueueString);
                    // This assignment replaces whatever OUT_szError held from the queue checks
                    // with the error text of this query.
                    OUT_szModifiedTime = objDBOperation.C1030_GetValue(sbSQLCmd.ToString(), out OUT_szError).ToString();
                    // An empty value is returned as it is; only a non-empty value is formatted.
                    if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                    {
                        // L1140_FormatDate turns the database value's text into the string
                        // returned to the caller.
                        OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                    }
                    // Returned only after every statement has been built and run.
                    OUT_iNewPCKey = Convert.ToInt32(szTempValue);

                    // The save counts as successful here, unless the queue check below changes the
                    // result.
                    bReturn = true;

                    // A failed macro queue check makes the method return false even though the job
                    // and schedules were written, so the caller gets false together with a real
                    // key and modify time.
                    if (!bCheckQueue)
                    {
                        // For example, a failing queue "&Q1" gives "Invalid queue format '&Q1' is
                        // found".
                        OUT_szError = "Invalid queue format '" + szQueueWithError.ToString() + "' is found";
                        bReturn = false;
                    }

                }
            }

        }
        catch (Exception ex)
        {
            // Any exception, including a parse or format failure while building a statement, ends
            // up here. bReturn is still false at that point, and OUT_iNewPCKey keeps the -1 set at
            // the start unless the line above it already ran.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2050_SaveJobDefinition");
        }
        finally
        {
            // Drops the references held for this call.
            objJobNode = null;
            objDoc = null;
            sbSQLCmd = null;
            objDBOperation = null;
            objencDecrypt = null;
        }
        // True only after the full save with every macro queue accepted. False after a duplicate
        // name, a failed queue check or any exception.
        return bReturn;
    }

    /// <summary>
    /// Converts an XML text value into a culture-independent SQL numeric literal.
    /// NumberStyles.Number accepts leading and trailing spaces, a sign, a decimal point and
    /// thousands separators, so " 1,000.50 " becomes "1000.50". An empty or non-numeric value
    /// throws FormatException, which the catch in L2050_SaveJobDefinition logs before that method
    /// returns false.
    /// </summary>
    private static string L2051_FormatSQLNumber(string IN_szValue)
    {
        // decimal holds about 28 significant digits. A value beyond its range makes TryParse
        // return false, so it throws below like any other non-numeric text.
        decimal dValue;
        // InvariantCulture keeps "." as the decimal point whatever the server culture, so "2.5"
        // never turns into "2,5" inside the SQL text.
        if (!decimal.TryParse(IN_szValue, NumberStyles.Number, CultureInfo.InvariantCulture, out dValue))
        {
            // A null input also ends here, because TryParse returns false for null. The message
            // then ends right after the colon.
            throw new FormatException("Invalid numeric value: " + IN_szValue);
        }
        // decimal keeps the scale it was given, so "3.00" comes back as "3.00" and not "3".
        return dValue.ToString(CultureInfo.InvariantCulture);
    }
    #endregion
}
