    /*
     * Adds two job-class helpers to the partial Functions class, both working on job template
     * data. L2110_GetDependedJobsList reads job template rows already loaded into a DataSet and
     * turns the alert, job and queue names they reference into comma-separated lists of quoted
     * "name in 'Section'" entries. It returns the job list and hands the other lists back through
     * out parameters. L2120_CopyJobClass uses a DBOperation to copy a job class row, the job
     * templates of that class and their schedule rows under a new class name, in this order:
     * duplicate check, class insert, template key lookup, template insert, schedule insert,
     * timestamp read. Both methods log through the shared objLog, and exceptions inside their try
     * blocks are logged instead of being thrown to the caller.
     */
    #region All Namespaces
    using System;
    using System.Data;
    using System.Collections;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Text;
    using System.Collections.Generic;
using System.Linq;
    #endregion
    /// <summary>
    /// This class contains all Page Level methods relating to fancyboxes.
    /// </summary>
    public partial class Functions
    {

        /// <summary>
        /// Method to get list of the depended jobs
        /// </summary>
        public string L2110_GetDependedJobsList(DataSet IN_objData, out string OUT_szDependedMacros,
                                                out string OUT_szDependedAlerts, out string OUT_szDependendQueues)
        {
            
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2110_GetDependedJobsList");
            StringBuilder sbQuery = new StringBuilder();
            // LstJobs, LstAlerts and LstQueues grow across all rows and are never cleared, so the
            // strings joined at the end of each row hold every entry seen so far, not only that
            // row's entries.
            List<string> LstJobs = new List<string>();
            List<string> LstMacros = new List<string>();
            List<string> LstAlerts = new List<string>();
            List<string> LstQueues = new List<string>();
            

            // The returned job list and the out strings start empty. They stay empty when the
            // DataSet is null, has no tables or has no rows, or when no row yields a matching
            // value.
            string szDependedJobNames = string.Empty;
            OUT_szDependedMacros = string.Empty;
            OUT_szDependedAlerts = string.Empty;
            OUT_szDependendQueues = string.Empty;
            
            try
            {
                // Only the first table is read; rows in any further tables are ignored.
                if (IN_objData != null && IN_objData.Tables.Count > 0 && IN_objData.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in IN_objData.Tables[0].Rows)
                    {
                        //Get the queues
                        if (!DBNull.Value.Equals(dr["queues"]) && !string.IsNullOrEmpty(dr["queues"].ToString()))
                        {
                            string queues = dr["queues"].ToString();

                            // Queues are stored one per CRLF-separated line and empty lines are
                            // dropped. For example "&QM_A\r\nLOCAL" adds only the entry "&QM_A in
                            // 'Server\Queue' ", which includes the trailing space before the
                            // closing quote.
                            foreach (string queue in queues.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                            {

                                // IndexOf(...) == 0 acts as a starts-with test. It uses the
                                // current culture and is case-sensitive, so a lowercase "&qm_"
                                // prefix is not recorded.
                                if (queue.IndexOf("&QM_") == 0)
                                {
                                    LstQueues.Add("\"" + queue + " in 'Server\\Queue' \"");
                                }
                            }
                        }

                        //check weather notify_when_runs_over_limit = 1 & alert is checked
                        if (Convert.ToBoolean(dr["notify_when_runs_over_limit"]))
                        {
                            // Each Job Limit alert is listed only when its enable flag converts to
                            // true and the alert name is neither DBNull nor empty.
                            // Convert.ToBoolean on a DBNull flag throws InvalidCastException, and
                            // the catch below then ends parsing for this and all later rows.
                            if (!DBNull.Value.Equals(dr["alert_when_runs_over_limit"]) && !string.IsNullOrEmpty(dr["alert_when_runs_over_limit"].ToString()))
                            {
                                // All four Job Limit alerts share the same " in 'Job Limit'"
                                // suffix, so the entries do not show which limit field they came
                                // from.
                                LstAlerts.Add("\"" + dr["alert_when_runs_over_limit"].ToString() + " in 'Job Limit' \"");
                            }
                        }
                        //check job_late_limit = 1 & alert is checked
                        if (Convert.ToBoolean(dr["job_late_limit"]))
                        {
                            if (!DBNull.Value.Equals(dr["alert_when_job_late"]) && !string.IsNullOrEmpty(dr["alert_when_job_late"].ToString()))
                            {
                                LstAlerts.Add("\"" + dr["alert_when_job_late"].ToString() + " in 'Job Limit' \"");
                            }
                        }
                        //check job_start_late_limit = 1 & alert is checked
                        if (Convert.ToBoolean(dr["job_start_late_limit"]))
                        {
                            if (!DBNull.Value.Equals(dr["alert_when_job_start_late"]) && !string.IsNullOrEmpty(dr["alert_when_job_start_late"].ToString()))
                            {
                                LstAlerts.Add("\"" + dr["alert_when_job_start_late"].ToString() + " in 'Job Limit' \"");
                            }
                        }

                        //check job_end_late_limit = 1 & alert is checked
                        if (Convert.ToBoolean(dr["job_end_late_limit"]))
                        {
                            if (!DBNull.Value.Equals(dr["alert_when_job_end_late"]) && !string.IsNullOrEmpty(dr["alert_when_job_end_late"].ToString()))
                            {
                                LstAlerts.Add("\"" + dr["alert_when_job_end_late"].ToString() + " in 'Job Limit' \"");
                            }
                        }

                        #region Parse Job Dependency

                        // Job dependency text is a CRLF-separated script. Each condition line
                        // names a job, and a line holding only "OR" separates alternative
                        // conditions.
                        if (!DBNull.Value.Equals(dr["job_dependency"]) && !string.IsNullOrEmpty(dr["job_dependency"].ToString()))
                        {

                            // Parsing the job dependencies script
                            // Sample Script for Job Dependency
                            // ---------------------------------------------------------------------------
                            // S "SERVER\\JOB_NAME_1" "SUCCESS" "" "" ""
                            // OR S "SERVER\\JOB_NAME_2" "SUCCESS" "" "" ""

                            string[] jobdepList = dr["job_dependency"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string jobElement in jobdepList)
                            {
                                string eachLine = jobElement;
                                // A line that is exactly "OR" is skipped; the check runs before
                                // trimming, so " OR" is not skipped. Every other line is trimmed
                                // and split on single spaces, and the sixth token (index 5) is
                                // taken as the job name. Two spaces in a row produce an empty
                                // token, which shifts later positions, and an empty index-5 token
                                // is skipped. A line with fewer than six tokens throws
                                // IndexOutOfRangeException, which the catch logs and which stops
                                // all further parsing.
                                if (!eachLine.Equals("OR") && !string.IsNullOrEmpty(eachLine.Trim().Split(' ')[5]))
                                {
                                    // Example: a trimmed line with tokens A B C D E J1 adds "J1 in
                                    // 'Job Dependency'". Any quote characters inside the token are
                                    // kept as they are.
                                    LstJobs.Add("\"" + eachLine.Trim().Split(' ')[5].Trim() + " in 'Job Dependency'\"");
                                }
                            }




                        }


                        #endregion

                        #region Parse File Dependency

                        // The file, job and ODBC dependency alert fields are listed whenever they
                        // hold a name. The code does not check any use_*_dependency flag before
                        // listing them.
                        if (!DBNull.Value.Equals(dr["alert_when_file_dep_check_1st_unmet"]) && !string.IsNullOrEmpty(dr["alert_when_file_dep_check_1st_unmet"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_file_dep_check_1st_unmet"].ToString() + " in 'File Dependency'\"");
                        }
                        if (!DBNull.Value.Equals(dr["alert_when_file_dep_check_1st_fails"]) && !string.IsNullOrEmpty(dr["alert_when_file_dep_check_1st_fails"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_file_dep_check_1st_fails"].ToString() + " in 'File Dependency'\"");
                        }
                        if (!DBNull.Value.Equals(dr["alert_when_file_dep_check_satisfied"]) && !string.IsNullOrEmpty(dr["alert_when_file_dep_check_satisfied"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_file_dep_check_satisfied"].ToString() + " in 'File Dependency'\"");
                        }
                        #endregion

                        #region Parse Job Dependency Alert Fields
                        // These alerts share the " in 'Job Dependency'" suffix with the job names
                        // parsed from the script above. They go into the alert list, whereas the
                        // script names go into the job list.
                        if (!DBNull.Value.Equals(dr["alert_when_job_dep_check_1st_unmet"]) && !string.IsNullOrEmpty(dr["alert_when_job_dep_check_1st_unmet"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_job_dep_check_1st_unmet"].ToString() + " in 'Job Dependency'\"");
                        }
                        if (!DBNull.Value.Equals(dr["alert_when_job_dep_check_1st_fails"]) && !string.IsNullOrEmpty(dr["alert_when_job_dep_check_1st_fails"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_job_dep_check_1st_fails"].ToString() + " in 'Job Dependency'\"");
                        }
                        if (!DBNull.Value.Equals(dr["alert_when_job_dep_check_satisfied"]) && !string.IsNullOrEmpty(dr["alert_when_job_dep_check_satisfied"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_job_dep_check_satisfied"].ToString() + " in 'Job Dependency'\"");
                        }
                        #endregion

                        #region Parse Odbc Dependency Alert Fields
                        if (!DBNull.Value.Equals(dr["alert_when_odbc_dep_check_1st_unmet"]) && !string.IsNullOrEmpty(dr["alert_when_odbc_dep_check_1st_unmet"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_odbc_dep_check_1st_unmet"].ToString() + " in 'ODBC Dependency'\"");
                        }
                        if (!DBNull.Value.Equals(dr["alert_when_odbc_dep_check_1st_fails"]) && !string.IsNullOrEmpty(dr["alert_when_odbc_dep_check_1st_fails"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_odbc_dep_check_1st_fails"].ToString() + " in 'ODBC Dependency'\"");
                        }
                        if (!DBNull.Value.Equals(dr["alert_when_odbc_dep_check_satisfied"]) && !string.IsNullOrEmpty(dr["alert_when_odbc_dep_check_satisfied"].ToString()))
                        {
                            LstAlerts.Add("\"" + dr["alert_when_odbc_dep_check_satisfied"].ToString() + " in 'ODBC Dependency'\"");
                        }
                        #endregion

                        #region Parse Notification Fields
                        // Notification job names go into the job list, not the alert list, and
                        // only when the matching notify flag is set. Here the flag is converted
                        // from its string form, so it must read "True" or "False" in any case. A
                        // DBNull flag becomes "" and makes Convert.ToBoolean throw
                        // FormatException, but only when the name test before it has passed.
                        if (!DBNull.Value.Equals(dr["js_when_job_start"]) && !string.IsNullOrEmpty(dr["js_when_job_start"].ToString()) &&
                            Convert.ToBoolean(dr["notify_when_job_start"].ToString()))
                        {
                            LstJobs.Add("\"" + dr["js_when_job_start"].ToString() + " in 'Notify When Job Starts'\"");
                        }

                        // The same rule applies as for the job-start notification. The abend job
                        // name is listed with the section label "Notify If Structural Error
                        // Happens".
                        if (!DBNull.Value.Equals(dr["js_when_job_abend"]) && !string.IsNullOrEmpty(dr["js_when_job_abend"].ToString()) &&
                            Convert.ToBoolean(dr["notify_when_job_abend"].ToString()))
                        {
                            LstJobs.Add("\"" + dr["js_when_job_abend"].ToString() + " in 'Notify If Structural Error Happens'\"");
                        }
                        #endregion

                        #region Parse Exit Code Handling Field

                        //Sample Exit Code Handling Exp
                        //  F[(0-97,99,200-255)]:MARK JOB FAILURE
                        //  F[98]:FIRE ALERT Exit_Code_98_Handling_Alert

                        if (!DBNull.Value.Equals(dr["exit_code_handling"]) && !string.IsNullOrEmpty(dr["exit_code_handling"].ToString()))
                        {
                            // Exit code handling holds one rule per CRLF-separated line. The text
                            // after the first colon is the action taken for the matching exit
                            // codes.
                            string[] eachList = dr["exit_code_handling"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string eachEl in eachList)
                            {
                                string eachLine = eachEl;

                                // The name is the fifth space-separated token (index 4) of the
                                // trimmed line. Lines whose action text contains "RESTART JOB" in
                                // any case are skipped. A line with no colon or with fewer than
                                // five tokens throws, and the catch then ends parsing.
                                if (!string.IsNullOrEmpty(eachLine.Trim().Split(' ')[4]) &&
                                    eachLine.Trim().Split(':')[1].ToUpper().IndexOf("RESTART JOB") == -1)
                                {
                                    // " FIRE ALERT" must start the action text, including the
                                    // leading space right after the colon. Only then is the name
                                    // recorded as an alert.
                                    if (eachLine.Trim().Split(':')[1].ToUpper().IndexOf(" FIRE ALERT") == 0)//fired Alert
                                    {
                                        LstAlerts.Add("\"" + eachLine.Trim().Split(' ')[4].Trim() + " in 'Exit Code Handling'\"");
                                    }
                                    else
                                    {
                                        // Any other action that names something, and is not a
                                        // restart, is treated as a job reference.
                                        LstJobs.Add("\"" + eachLine.Trim().Split(' ')[4].Trim() + " in 'Exit Code Handling'\"");
                                    }
                                }
                            }
                        }

                        #endregion Exit Code Handling Field Parsing

                        #region Parse Alerts for Notify When Job Starts & Notify If Structural Error Happens
                        //parse Alert1
                        if (Convert.ToBoolean(dr["notify_when_job_start"].ToString()))
                        {
                            // The start and abend alerts depend on the same string-converted
                            // notify flags as the notification jobs above. The flags are evaluated
                            // here even when no notification job name was set, so a DBNull flag
                            // throws at this point.
                            if (!DBNull.Value.Equals(dr["alert_when_job_start"]) && !string.IsNullOrEmpty(dr["alert_when_job_start"].ToString()))
                            {
                                LstAlerts.Add("\"" + dr["alert_when_job_start"].ToString() + " in 'Notify When Job Starts'\"");
                            }
                        }
                        //parse Alert2
                        if (Convert.ToBoolean(dr["notify_when_job_abend"].ToString()))
                        {
                            if (!DBNull.Value.Equals(dr["alert_when_job_abend"]) && !string.IsNullOrEmpty(dr["alert_when_job_abend"].ToString()))
                            {
                                LstAlerts.Add("\"" + dr["alert_when_job_abend"].ToString() + " in 'Notify If Structural Error Happens'\"");
                            }
                        }
                        #endregion

                        #region Return the values to functions

                        // Sorting and joining run at the end of every row, so after the last row
                        // the outputs cover all rows. Only the job list is sorted, using the
                        // default culture-sensitive string order. Alerts and queues keep the order
                        // in which they were found, and no list removes duplicates.
                        if (LstJobs.Count > 0)
                        {
                            LstJobs.Sort();
                            // Example: entries "B in 'X'" and "A in 'Y'" are joined as "A in
                            // 'Y'","B in 'X'", each keeping its surrounding quotes, separated by a
                            // bare comma.
                            szDependedJobNames = string.Join(",", LstJobs.ToArray());
                        }
                        if (LstMacros.Count > 0)
                        {
                            OUT_szDependedMacros = string.Join(",", LstMacros.ToArray());
                        }
                        if (LstAlerts.Count > 0)
                        {
                            OUT_szDependedAlerts = string.Join(",", LstAlerts.ToArray());
                        }
                        if (LstQueues.Count > 0)
                        {
                            OUT_szDependendQueues = string.Join(",", LstQueues.ToArray());
                        }
                        #endregion
                    }

                }

            }
            catch (Exception exGeneral)
            {
                // On any exception the error is logged and parsing stops. The method still returns
                // normally, with the returned job list and the out strings holding whatever was
                // joined by the last fully processed row.
                objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, exGeneral, "ERROR in L2110_GetDependedJobsList");
            }
            finally
            {
                sbQuery.Length = 0;
                LstJobs = null;
            }

            return szDependedJobNames;
        }


        /// <summary>
        /// This method is used to Copy Job Class
        /// </summary>
        public bool L2120_CopyJobClass(string IN_szJobClassName, string IN_szNewJobClassName, string IN_szOwner,
                                      string IN_szServer, bool IN_bIsJobLoaded,
                                      out int OUT_iPCKey, out string OUT_szPckeys, out string OUT_szModify_time,
                                      out string szError)
        {
            
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2120_CopyJobClass");
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobClassName", IN_szJobClassName);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewJobClassName", IN_szNewJobClassName);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsJobLoaded", IN_bIsJobLoaded.ToString());

            DBOperation dbRec = null;
            DataSet dsData = new DataSet();
            StringBuilder sbQuery = null;
            List<string> LstPckeys = null;
            List<string> LstNewJobClassPckeys = null;
            bool bStatus = false;
            int iCnt, i = 0;
            // Job names are capped at 64 characters. A copied job is named "<new class>_<old
            // name>", so with a 10-character class name the old name may have at most 53
            // characters (64 - 10 - 1).
            int iMaxLengthOfJobName = 64;
            string szNewLine = "\r\n";
            string szErrorMsg = string.Empty;
            szError = string.Empty;
            OUT_szModify_time = string.Empty;
            OUT_szPckeys = string.Empty;
            OUT_iPCKey = 0;

            // With either class name null or empty, no database work is done. The method returns
            // false with szError empty, OUT_iPCKey 0 and the other out strings empty.
            if (!string.IsNullOrEmpty(IN_szJobClassName) && !string.IsNullOrEmpty(IN_szNewJobClassName))
            {
                try
                {
                    // A new DBOperation is created for each call and used for every query below.
                    dbRec = new DBOperation(out szErrorMsg);
                    sbQuery = new StringBuilder();
                    LstPckeys = new List<string>();
                    LstNewJobClassPckeys = new List<string>();
                    
                    #region Check Duplicate JobClass

                    // Counts the classes that already carry the new name. Every class name, owner
                    // and server value is passed through L1000_EscapeSQLString before it is
                    // embedded in SQL text.
                    sbQuery.Append(" SELECT COUNT(1) FROM [AJS_JOBCLASS] " + szNewLine);
                    sbQuery.Append(" WHERE [CLASS] = '" + L1000_EscapeSQLString(IN_szNewJobClassName) + "' " + szNewLine);
                    iCnt = Convert.ToInt32(dbRec.C1030_GetValue(sbQuery.ToString(), out szErrorMsg));
                    sbQuery.Length = 0;

                    #endregion Check Duplicate JobClass

                    // The copy proceeds only when no class has the new name and the count query
                    // reported no error. If the count query fails and yields 0, neither this
                    // branch nor the duplicate branch runs, so the method returns false with
                    // szError empty.
                    if (iCnt == 0 && string.IsNullOrEmpty(szErrorMsg))
                    {
                        
                        #region Insert Job Class

                        // INSERT ... SELECT copies the source class row, overriding the class
                        // name, owner, from-node and both timestamps. OUTPUT INSERTED.pckey makes
                        // the statement return the new class key, which is read as a scalar into
                        // OUT_iPCKey.
                        sbQuery.Append(" INSERT INTO  [AJS_JOBCLASS]  ( [create_time],[modify_time],[class],[server_type],[has_password], " + szNewLine);
                        sbQuery.Append("              [password],[logon_username],[logon_domain],[read_rights],[change_rights],[submit_rights], " + szNewLine);
                        sbQuery.Append("              [control_rights],[ownername],[fromnode],[description] " + szNewLine);
                        sbQuery.Append(" ) OUTPUT INSERTED.pckey " + szNewLine);
                        sbQuery.Append(" SELECT   GETDATE(),GETDATE(),'" + L1000_EscapeSQLString(IN_szNewJobClassName) + "',[server_type],[has_password],[password], " + szNewLine);
                        sbQuery.Append("          [logon_username],[logon_domain],[read_rights],[change_rights],[submit_rights], " + szNewLine);
                        sbQuery.Append("          [control_rights],'" + L1000_EscapeSQLString(IN_szOwner) + "','" + L1000_EscapeSQLString(IN_szServer) + "',[description] " + szNewLine);
                        sbQuery.Append(" FROM     [AJS_JOBCLASS] " + szNewLine);
                        sbQuery.Append("  WHERE   [class] = '" + L1000_EscapeSQLString(IN_szJobClassName) + "' " + szNewLine);

                        OUT_iPCKey = Convert.ToInt32(dbRec.C1030_GetValue(sbQuery.ToString(), out szErrorMsg));
                        sbQuery.Length = 0;

                        #endregion Insert Job Class

                        // The template steps run only if the class insert reported no error.
                        if (string.IsNullOrEmpty(szErrorMsg))
                        {
                            // Source template keys are read in ascending order. That order is
                            // later paired position by position with the new keys.
                            sbQuery.Append(" SELECT [PCKEY] FROM [AJS_JOB_TEMPLATE] " + szNewLine);
                            sbQuery.Append(" WHERE [CLASS] = '" + L1000_EscapeSQLString(IN_szJobClassName) + "' ORDER BY [PCKEY] ASC " + szNewLine);
                            dsData = dbRec.C1010_GetData(sbQuery.ToString(), out szErrorMsg);
                            sbQuery.Length = 0;

                            if (string.IsNullOrEmpty(szErrorMsg))
                            {
                                

                                #region Store Pckeys

                                // Keys that are DBNull or empty are left out, so LstPckeys may
                                // hold fewer entries than the query returned rows.
                                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                                {
                                    foreach (DataRow dr in dsData.Tables[0].Rows)
                                    {
                                        if (!DBNull.Value.Equals(dr["PCKEY"]) && !string.IsNullOrEmpty(dr["PCKEY"].ToString()))
                                        {
                                            LstPckeys.Add(dr["PCKEY"].ToString());
                                        }
                                    }
                                }
                                dsData = null;

                                #endregion Store Pckeys
                                
                                #region Insert jobs to AJS_JOB_Template
                                
                                // When the source class has no job templates, no template,
                                // schedule or modify-time work runs, so OUT_szModify_time stays
                                // empty.
                                if (LstPckeys.Count > 0)
                                {
                                    sbQuery.Append("  INSERT INTO [AJS_JOB_TEMPLATE] ( " + szNewLine);
                                    sbQuery.Append("\t[name],[class],[server_type],[job_file],[log_file],[log_option]," + szNewLine);
                                    sbQuery.Append("\t[job_params],[superlink],[heldmode],[descript]," + szNewLine);
                                    sbQuery.Append("\t[use_default_user],[has_password],[username],[domain],[password], " + szNewLine);
                                    sbQuery.Append("\t[queues],[queue_select_option], " + szNewLine);
                                    sbQuery.Append("\t[execute_time_limit],[execute_time_limit_hour],[execute_time_limit_minute]," + szNewLine);
                                    sbQuery.Append("\t[execute_cputime_limit],[execute_cputime_limit_hour],[execute_cputime_limit_minute]," + szNewLine);
                                    sbQuery.Append("\t[execute_cputime_limit_second],[limit_running_job_times],[limit_running_job_startdate]," + szNewLine);
                                    sbQuery.Append("\t[limit_running_job_enddate],[limit_running_job_ignore_year],[notify_when_runs_over_limit]," + szNewLine);
                                    sbQuery.Append("\t[job_runs_limit_hour],[job_runs_limit_minute],[alert_when_runs_over_limit],[abend_when_runs_over_limit]," + szNewLine);
                                    sbQuery.Append("\t[job_late_limit],[job_late_hour],[job_late_minute],[alert_when_job_late],[abend_when_job_late]," + szNewLine);
                                    sbQuery.Append("\t[job_start_late_limit],[job_start_late_minute],[alert_when_job_start_late],[abend_when_job_start_late]," + szNewLine);
                                    sbQuery.Append("\t[job_end_late_limit],[job_end_late_minute],[alert_when_job_end_late],[abend_when_job_end_late]," + szNewLine);
                                    // The optional held, cancelled and changed alert columns are
                                    // appended under the same check in both the column list and
                                    // the SELECT list. Both calls must give the same answer, or
                                    // the two lists no longer line up.
                                    if (L2250_HasAlertWhenJobHeldFieldExists())
                                    {
                                        sbQuery.Append("\t[alert_when_job_held],[alert_when_job_cancelled],[alert_when_job_changed]," + szNewLine);
                                    }
                                    sbQuery.Append("\t[limit_running_job_instance],[world_read],[world_control],[detect_io_input],[detect_msgbox]," + szNewLine);
                                    sbQuery.Append("\t[no_job_monitor],[use_exitcode_file],[keep_exitcode_file],[report_eventlog]," + szNewLine);
                                    sbQuery.Append("\t[environment_strings],[job_prescript],[job_postscript]," + szNewLine);
                                    sbQuery.Append("\t[use_file_dependency],[file_dependency],[file_dep_check_log_msg_seconds]," + szNewLine);
                                    sbQuery.Append("\t[alert_when_file_dep_check_1st_unmet],[alert_when_file_dep_check_1st_fails]," + szNewLine);
                                    sbQuery.Append("\t[alert_when_file_dep_check_satisfied],[file_dep_check_max_seconds_to_satisfy]," + szNewLine);
                                    sbQuery.Append("\t[file_dep_check_exit_code_if_not_satisfied]," + szNewLine);
                                    sbQuery.Append("\t[use_job_dependency],[job_dependency],[job_dep_check_log_msg_seconds]," + szNewLine);
                                    sbQuery.Append("\t[alert_when_job_dep_check_1st_unmet],[alert_when_job_dep_check_1st_fails]," + szNewLine);
                                    sbQuery.Append("\t[alert_when_job_dep_check_satisfied],[job_dep_check_max_seconds_to_satisfy]," + szNewLine);
                                    sbQuery.Append("\t[job_dep_check_exit_code_if_not_satisfied]," + szNewLine);

                                    sbQuery.Append("\t[use_odbc_dependency],[odbc_dependency],[odbc_source],[odbc_sql],[odbc_checkrow_option],[odbc_checkrow_count]," + szNewLine);
                                    sbQuery.Append("\t[odbc_dep_check_log_msg_seconds],[alert_when_odbc_dep_check_1st_unmet],[alert_when_odbc_dep_check_1st_fails]," + szNewLine);
                                    sbQuery.Append("\t[alert_when_odbc_dep_check_satisfied],[odbc_dep_check_max_seconds_to_satisfy],[odbc_dep_check_exit_code_if_not_satisfied]," + szNewLine);
                                    sbQuery.Append("\t[exit_code_handling],[notify_when_job_start],[alert_when_job_start],[js_when_job_start]," + szNewLine);
                                    sbQuery.Append("\t[notify_when_job_abend],[alert_when_job_abend],[js_when_job_abend]," + szNewLine);
                                    sbQuery.Append("\t[use_job_schedule],[timezone],[batch_server],[testmode], " + szNewLine);
                                    sbQuery.Append("\t[purge_wait_when_rollover],[purge_old_instance],[purge_old_adhoc_instance], " + szNewLine);
                                    sbQuery.Append("\t[js_when_runs_over_limit],[job_editlog],[reset_runtime_when_rollover], " + szNewLine);
                                    sbQuery.Append("\t[create_time], [modify_time], [owner], [from_node] " + szNewLine);
                                    sbQuery.Append("  )  OUTPUT INSERTED.pckey " + szNewLine);
                                    sbQuery.Append(" SELECT\t");
                                    // Each copy is renamed by prefixing the new class name and an
                                    // underscore; for example, class NEW and job Backup give
                                    // NEW_Backup.
                                    sbQuery.Append("  ('" + L1000_EscapeSQLString(IN_szNewJobClassName) + "_' + T.[name]) AS 'name', " + szNewLine);
                                    sbQuery.Append("  '" + L1000_EscapeSQLString(IN_szNewJobClassName) + "',T.[server_type],T.[job_file],T.[log_file],T.[log_option], " + szNewLine);
                                    sbQuery.Append("  T.[job_params],T.[superlink],T.[heldmode],T.[descript], " + szNewLine);
                                    sbQuery.Append("  T.[use_default_user],T.[has_password],T.[username],T.[domain],T.[password], " + szNewLine);
                                    sbQuery.Append("  T.[queues],T.[queue_select_option], " + szNewLine);
                                    sbQuery.Append("  T.[execute_time_limit], T.[execute_time_limit_hour],T.[execute_time_limit_minute], " + szNewLine);
                                    sbQuery.Append("  T.[execute_cputime_limit],T.[execute_cputime_limit_hour],T.[execute_cputime_limit_minute], " + szNewLine);
                                    sbQuery.Append("  T.[execute_cputime_limit_second],T.[limit_running_job_times],T.[limit_running_job_startdate], " + szNewLine);
                                    sbQuery.Append("  T.[limit_running_job_enddate],T.[limit_running_job_ignore_year],T.[notify_when_runs_over_limit], " + szNewLine);
                                    sbQuery.Append("  T.[job_runs_limit_hour],T.[job_runs_limit_minute],T.[alert_when_runs_over_limit],T.[abend_when_runs_over_limit], " + szNewLine);
                                    sbQuery.Append("  T.[job_late_limit],T.[job_late_hour],T.[job_late_minute],T.[alert_when_job_late],T.[abend_when_job_late], " + szNewLine);
                                    sbQuery.Append("  T.[job_start_late_limit],T.[job_start_late_minute],T.[alert_when_job_start_late],T.[abend_when_job_start_late], " + szNewLine);
                                    sbQuery.Append("  T.[job_end_late_limit],T.[job_end_late_minute],T.[alert_when_job_end_late],T.[abend_when_job_end_late], " + szNewLine);
                                    if (L2250_HasAlertWhenJobHeldFieldExists())
                                    {
                                        sbQuery.Append("\tT.[alert_when_job_held],T.[alert_when_job_cancelled],T.[alert_when_job_changed]," + szNewLine);
                                    }
                                    sbQuery.Append("  T.[limit_running_job_instance],T.[world_read],T.[world_control],T.[detect_io_input],T.[detect_msgbox], " + szNewLine);
                                    sbQuery.Append("  T.[no_job_monitor],T.[use_exitcode_file],T.[keep_exitcode_file],T.[report_eventlog], " + szNewLine);
                                    sbQuery.Append("  T.[environment_strings],T.[job_prescript],T.[job_postscript], " + szNewLine);
                                    sbQuery.Append("  T.[use_file_dependency],T.[file_dependency],T.[file_dep_check_log_msg_seconds], " + szNewLine);
                                    sbQuery.Append("  T.[alert_when_file_dep_check_1st_unmet],T.[alert_when_file_dep_check_1st_fails], " + szNewLine);
                                    sbQuery.Append("  T.[alert_when_file_dep_check_satisfied],T.[file_dep_check_max_seconds_to_satisfy], " + szNewLine);
                                    sbQuery.Append("  T.[file_dep_check_exit_code_if_not_satisfied], " + szNewLine);
                                    sbQuery.Append("  T.[use_job_dependency],T.[job_dependency],T.[job_dep_check_log_msg_seconds], " + szNewLine);
                                    sbQuery.Append("  T.[alert_when_job_dep_check_1st_unmet],T.[alert_when_job_dep_check_1st_fails], " + szNewLine);
                                    sbQuery.Append("  T.[alert_when_job_dep_check_satisfied],T.[job_dep_check_max_seconds_to_satisfy], " + szNewLine);
                                    sbQuery.Append("  T.[job_dep_check_exit_code_if_not_satisfied], " + szNewLine);
                                    sbQuery.Append("  T.[use_odbc_dependency],T.[odbc_dependency],T.[odbc_source],T.[odbc_sql],T.[odbc_checkrow_option],T.[odbc_checkrow_count], " + szNewLine);
                                    sbQuery.Append("  T.[odbc_dep_check_log_msg_seconds],T.[alert_when_odbc_dep_check_1st_unmet],T.[alert_when_odbc_dep_check_1st_fails], " + szNewLine);
                                    sbQuery.Append("  T.[alert_when_odbc_dep_check_satisfied],T.[odbc_dep_check_max_seconds_to_satisfy],T.[odbc_dep_check_exit_code_if_not_satisfied], " + szNewLine);
                                    sbQuery.Append("  T.[exit_code_handling],T.[notify_when_job_start],T.[alert_when_job_start],T.[js_when_job_start], " + szNewLine);
                                    sbQuery.Append("  T.[notify_when_job_abend],T.[alert_when_job_abend],T.[js_when_job_abend], " + szNewLine);
                                    sbQuery.Append("  T.[use_job_schedule],T.[timezone],T.[batch_server],T.[testmode], " + szNewLine);
                                    sbQuery.Append("  T.[purge_wait_when_rollover],T.[purge_old_instance],T.[purge_old_adhoc_instance], " + szNewLine);
                                    sbQuery.Append("  T.[js_when_runs_over_limit],T.[job_editlog],T.[reset_runtime_when_rollover], " + szNewLine);
                                    sbQuery.Append("  GETDATE(),GETDATE()," + szNewLine);
                                    sbQuery.Append(" '" + L1000_EscapeSQLString(IN_szOwner) + "', " + szNewLine);
                                    sbQuery.Append(" '" + L1000_EscapeSQLString(IN_szServer) + "' " + szNewLine);
                                    sbQuery.Append(" FROM\t    [AJS_JOB_TEMPLATE] T " + szNewLine);
                                    // NOT EXISTS skips a source job whose prefixed name already
                                    // exists or would exceed iMaxLengthOfJobName. As a result,
                                    // fewer rows than LstPckeys can be inserted, and OUTPUT
                                    // INSERTED.pckey returns only the keys actually created as a
                                    // result set.
                                    sbQuery.Append(" WHERE    NOT EXISTS ( SELECT [name] FROM [AJS_JOB_TEMPLATE] " + szNewLine);
                                    sbQuery.Append(" WHERE    [name] = '" + L1000_EscapeSQLString(IN_szNewJobClassName) + "_' + T.[name]" + szNewLine);
                                    sbQuery.Append(" OR       LEN('" + L1000_EscapeSQLString(IN_szNewJobClassName) + "_' + T.[name]) > " + iMaxLengthOfJobName + szNewLine);
                                    sbQuery.Append(" ) " + szNewLine);
                                    // The source keys are joined unquoted into an IN list; for
                                    // example, keys 10 and 12 give "in (10,12)".
                                    sbQuery.Append(" AND      T.[pckey] in (" + string.Join(",", LstPckeys.ToArray()) + ") " + szNewLine);

                                    dsData = dbRec.C1010_GetData(sbQuery.ToString(), out szErrorMsg);
                                    sbQuery.Length = 0;

                                    // Schedules are copied only when the template insert reported
                                    // no error and returned at least one new key.
                                    if (string.IsNullOrEmpty(szErrorMsg) && dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                                    {
                                        
                                        //Get original pckeys in sorted order so that we will get
                                        //insertedPckeys in same order as original 
                                        dsData.Tables[0].DefaultView.Sort = "pckey ASC";
                                        
                                        // Each new job adds one INSERT ... SELECT to a single
                                        // batch. It finds the source job by matching the new job's
                                        // name to "<new class>_" plus an old job's name within
                                        // LstPckeys, copies that job's schedule rows and writes
                                        // the new job key into jobpckey.
                                        foreach (DataRowView dr in dsData.Tables[0].DefaultView)
                                        {
                                            // New keys are collected in ascending order for the
                                            // old-to-new key map built further down.
                                            LstNewJobClassPckeys.Add(dr["pckey"].ToString());
                                            #region  Insert Job Schedule
                                            
                                            sbQuery.Append("\tINSERT INTO\tAJS_JOB_SCHEDULE ( " + szNewLine);
                                            sbQuery.Append("   [jobpckey],[rank],[schedule_type],[start_time],[day_interval],[week_interval],[weekdays_bitmap], " + szNewLine);
                                            sbQuery.Append("   [month_type],[day_of_month],[number_weekday],[weekday_of_month],[months_bitmap], " + szNewLine);
                                            sbQuery.Append("   [advanced_calendaring],[has_start_date],[start_date],[has_end_date],[end_date],[ignore_year], " + szNewLine);
                                            sbQuery.Append("   [repeat],[repetition],[repetition_unit],[until_option],[end_time],[duration_hour],[duration_minute] " + szNewLine);
                                            sbQuery.Append(")  " + szNewLine);
                                            sbQuery.Append("\t( SELECT\t" + szNewLine);
                                            sbQuery.Append("'" + dr["pckey"].ToString() + "'," + szNewLine);
                                            sbQuery.Append("   S.[rank], S.[schedule_type], S.[start_time], S.[day_interval], S.[week_interval], S.[weekdays_bitmap], " + szNewLine);
                                            sbQuery.Append("   S.[month_type], S.[day_of_month], S.[number_weekday], S.[weekday_of_month], S.[months_bitmap], " + szNewLine);
                                            sbQuery.Append("   S.[advanced_calendaring], S.[has_start_date], S.[start_date], S.[has_end_date], S.[end_date], S.[ignore_year], " + szNewLine);
                                            sbQuery.Append("   S.[repeat], S.[repetition], S.[repetition_unit], S.[until_option], S.[end_time], S.[duration_hour], S.[duration_minute] " + szNewLine);
                                            sbQuery.Append(" FROM   \tAJS_JOB_SCHEDULE S" + szNewLine);
                                            sbQuery.Append(" WHERE\tS.[jobpckey] IN ( SELECT O.[pckey] FROM [AJS_JOB_TEMPLATE] O, [AJS_JOB_TEMPLATE] N " + szNewLine);
                                            sbQuery.Append("   WHERE N.[pckey] = '" + dr["pckey"].ToString() + "' " + szNewLine);
                                            sbQuery.Append("   AND N.[name] = '" + L1000_EscapeSQLString(IN_szNewJobClassName) + "_' + O.[name] " + szNewLine);
                                            sbQuery.Append("   AND O.[pckey] in (" + string.Join(",", LstPckeys.ToArray()) + ") ) ) " + szNewLine);
                                            i++;

                                            #endregion Insert Job Schedule
                                        }
                                        // All schedule inserts run together in one
                                        // C1020_UpdateData call. Its error text, if any, stays in
                                        // szErrorMsg and later decides whether the copy counts as
                                        // successful.
                                        dbRec.C1020_UpdateData(sbQuery.ToString(), out szErrorMsg);

                                        if (string.IsNullOrEmpty(szErrorMsg))
                                        {
                                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully copied Job Schedules");
                                        }
                                    }
                                    // The builder is emptied whether or not the schedule batch was
                                    // built or run, so the next query starts fresh.
                                    sbQuery.Length = 0;
                                    

                                    #region  Update Job Class's  modified time

                                    // Reads back the new class's modify_time by its key.
                                    // L1140_FormatDate then formats it for the caller.
                                    sbQuery.Append(" SELECT [modify_time] FROM [AJS_JOBCLASS] " + szNewLine);
                                    sbQuery.Append(" WHERE [pckey] = " + OUT_iPCKey + " " + szNewLine);
                                    OUT_szModify_time = dbRec.C1030_GetValue(sbQuery.ToString(), out szError).ToString();

                                    if (string.IsNullOrEmpty(szErrorMsg))
                                    {
                                        OUT_szModify_time = L1140_FormatDate(OUT_szModify_time);
                                    }

                                    #endregion Update Job Class's  modified time
                                }

                                #endregion
                            }
                        }

                        // Success is set here only when szErrorMsg was left empty by the last
                        // database step above. The checks that follow do not change bStatus.
                        if (string.IsNullOrEmpty(szErrorMsg))
                        {
                            bStatus = true;
                            sbQuery.Length = 0;

                            // When jobs are not loaded, the method only reports through szError
                            // whether some source jobs were too long to copy, and it still returns
                            // true.
                            if (!IN_bIsJobLoaded)
                            {

                                #region check MaximumLength of Job
                                // Counts the source jobs whose prefixed name would exceed 64
                                // characters; these are the jobs that the length clause in NOT
                                // EXISTS left out.
                                sbQuery.Append(" SELECT COUNT(1) FROM [AJS_JOB_TEMPLATE] " + szNewLine);
                                sbQuery.Append(" WHERE LEN('" + L1000_EscapeSQLString(IN_szNewJobClassName) + "_' + [name]) > " + iMaxLengthOfJobName + " " + szNewLine);
                                sbQuery.Append(" AND [pckey] in (" + string.Join(",", LstPckeys.ToArray()) + " ) " + szNewLine);
                                if (Convert.ToInt32(dbRec.C1030_GetValue(sbQuery.ToString(), out szErrorMsg)) > 0)
                                {
                                    // This message is a warning: bStatus stays true, and the jobs
                                    // that fit have already been copied.
                                    szError = "Job name has length greater than the SQL field length (" + iMaxLengthOfJobName + " bytes)";
                                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szError", szError);
                                }
                                #endregion check MaximumLength of Job

                                sbQuery.Length = 0;
                            }
                            else
                            {
                                // When jobs are loaded, an old-to-new key map is built only if
                                // both lists are non-empty and of equal length, meaning every
                                // stored source key has a copy. Otherwise OUT_szPckeys stays
                                // empty.
                                if (LstPckeys.Count > 0 && LstNewJobClassPckeys.Count > 0 && LstPckeys.Count == LstNewJobClassPckeys.Count)
                                {

                                    //Build pckeys structure as below :
                                    //szPckeys = { 'OldPckey' : 'NewPckey','OldPckey' : 'NewPckey'...}
                                    OUT_szPckeys = "{";
                                    // Pairing is by position over two ascending lists, so it is
                                    // correct only if new keys were assigned in the same order as
                                    // the old keys they copy. Example: old keys 10,12 and new keys
                                    // 50,51 give {"10":"50","12":"51"}.
                                    i = 0;
                                    foreach (string sOldJobPckeys in LstPckeys)
                                    {
                                        if (i != 0)
                                        {
                                            OUT_szPckeys = OUT_szPckeys + ",";
                                        }
                                        OUT_szPckeys = OUT_szPckeys + "\"" + sOldJobPckeys + "\":\"" + LstNewJobClassPckeys[i].ToString() + "\"";
                                        i++;
                                    }
                                    OUT_szPckeys = OUT_szPckeys + "}";
                                }
                            }

                        }
                    }
                    else if (iCnt > 0)
                    {
                        // A duplicate name makes the method return false with this message,
                        // including its leading space, and nothing is copied.
                        szError = " Duplicate job class name is found";
                    }
                }
                catch (Exception exGeneral)
                {
                    // The exception is logged and its message is returned in szError. bStatus is
                    // returned with whatever value it held when the exception occurred.
                    objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, exGeneral, "ERROR in L2120_CopyJobClass");
                    szError = exGeneral.Message;
                }
                finally
                {
                    dbRec = null;
                }
            }
            // True means the class copy and the later steps left no error text in szErrorMsg. A
            // true result can still carry a warning in szError.
            return bStatus;
        }
    }
