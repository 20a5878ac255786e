/*
 * Copies job definitions, deletes and renames job classes, checks whether a queue macro exists and
 * finds jobs and macros that mention a given job, all through SQL text sent via DBOperation. Each
 * method builds its statements in one StringBuilder and resets it with Length = 0 between steps. A
 * step usually runs only when the previous step left its error string empty. Results come back
 * through out parameters: OUT_szError holds a database error, a fixed message or an exception
 * message, and the Boolean or DataSet return value reports the outcome. Caller text is passed
 * through L1000_EscapeSQLString before being quoted, while integer keys are concatenated directly.
 * Each method creates its own DBOperation and drops the reference in finally.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Timers;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System.Data.Common;

public partial class Functions
{
    //
    //  This function can be used to copy the Job Defintion. with all fields and Sechdules
    //  Incoming Parameters : 
    //              IN_iPCKey - PCKEY of the existing Job definition
    //              IN_szNewJobName - new Job Name
    //              IN_szOwner - Owner of the new Job
    //              IN_szServer - Server of the new Jobs
    //  Out parameters:
    //              OUT_iNewPCKey - PCKEY of the new copied Job Definition
    //              OUT_szError - Error message
    //  Return Value:
    //              True  - success
    //              False - Failure
    // 
    public Boolean L2070_CopyJobDefinition(int IN_iPCKey, string IN_szNewJobName,
                                            string IN_szOwner, string IN_szServer,
                                            out int OUT_iNewPCKey,
                                            out string OUT_szSchedulePCKeys, out string OUT_szModifiedTime,
                                            out string OUT_szError)
    {
        // The copy runs in four steps. First a count checks that the new name is unused. Then an
        // INSERT...SELECT clones the template row and returns its new key, and a second
        // INSERT...SELECT clones the source's schedule rows under that key. Last, the new row's
        // modify_time is read back. Status becomes true as soon as the job row has been copied
        // with a positive key, so a failed schedule copy is only logged and the method still
        // returns true.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2070_CopyJobDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewJobName", IN_szNewJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szOwner", IN_szOwner);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szServer", IN_szServer);

        DBOperation objDBOperation = null;
        StringBuilder m_sbSQL = null;
        Boolean blStatus = false;
        int iCount, iJobPCKey;

        string szCRLFString = "\r\n";

        // Every out parameter gets a value before the try block, so each exit path leaves them
        // defined, including the catch.
        OUT_szError = string.Empty;
        OUT_szSchedulePCKeys = string.Empty;
        OUT_szModifiedTime = string.Empty;
        // -1 means no new job was made; it is replaced only when the insert returns a key greater
        // than zero.
        OUT_iNewPCKey = -1;

        try
        {
            // A source key that is not positive, or an empty new name, skips all database work and
            // returns false with OUT_szError still empty.
            if (IN_iPCKey > 0 && !string.IsNullOrEmpty(IN_szNewJobName))
            {
                //  Create DB object
                objDBOperation = new DBOperation(out OUT_szError);

                // If the DBOperation constructor reports an error, all work is skipped and the
                // method returns false with that text.
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    //  Create string builder object
                    m_sbSQL = new StringBuilder();

                    //  Check for duplicate
                    m_sbSQL.Append(" SELECT  Count(1) " + szCRLFString);
                    m_sbSQL.Append(" FROM    [AJS_JOB_TEMPLATE] " + szCRLFString);
                    m_sbSQL.Append(" WHERE   [name] = '" + L1000_EscapeSQLString(IN_szNewJobName) + "' " + szCRLFString);

                    // The count is converted from the result's text. For example, copying to
                    // "Nightly" when a template named "Nightly" exists gives 1 and goes to the
                    // duplicate branch. If the count is zero, any error text from this query is
                    // overwritten by the insert below.
                    iCount = Convert.ToInt32(objDBOperation.C1030_GetValue(m_sbSQL.ToString(), out OUT_szError).ToString());
                    // Resetting Length reuses the builder; without it the insert would be appended
                    // after the count query.
                    m_sbSQL.Length = 0;

                    if (iCount <= 0)
                    {
                        //  SQL to copy a Job Definition from AJS_JOB_TEMPLATE
                        m_sbSQL.Append(" INSERT INTO [AJS_JOB_TEMPLATE] ( " + szCRLFString);
                        m_sbSQL.Append("\t[name],[class],[server_type],[job_file],[log_file],[log_option]," + szCRLFString);
                        m_sbSQL.Append("\t[job_params],[superlink],[heldmode],[descript]," + szCRLFString);
                        m_sbSQL.Append("\t[use_default_user],[has_password],[username],[domain],[password], " + szCRLFString);
                        m_sbSQL.Append("\t[queues],[queue_select_option], " + szCRLFString);
                        m_sbSQL.Append("\t[execute_time_limit],[execute_time_limit_hour],[execute_time_limit_minute]," + szCRLFString);
                        m_sbSQL.Append("\t[execute_cputime_limit],[execute_cputime_limit_hour],[execute_cputime_limit_minute]," + szCRLFString);
                        m_sbSQL.Append("\t[execute_cputime_limit_second],[limit_running_job_times],[limit_running_job_startdate]," + szCRLFString);
                        m_sbSQL.Append("\t[limit_running_job_enddate],[limit_running_job_ignore_year],[notify_when_runs_over_limit]," + szCRLFString);
                        m_sbSQL.Append("\t[job_runs_limit_hour],[job_runs_limit_minute],[alert_when_runs_over_limit],[abend_when_runs_over_limit]," + szCRLFString);
                        m_sbSQL.Append("\t[job_late_limit],[job_late_hour],[job_late_minute],[alert_when_job_late],[abend_when_job_late]," + szCRLFString);
                        m_sbSQL.Append("\t[job_start_late_limit],[job_start_late_minute],[alert_when_job_start_late],[abend_when_job_start_late]," + szCRLFString);
                        m_sbSQL.Append("\t[job_end_late_limit],[job_end_late_minute],[alert_when_job_end_late],[abend_when_job_end_late]," + szCRLFString);
                        // The three alert columns are added only when
                        // L2250_HasAlertWhenJobHeldFieldExists returns true. The SELECT list asks
                        // the same question at the matching spot, so both lists gain or lose these
                        // columns together.
                        if (L2250_HasAlertWhenJobHeldFieldExists())
                        {
                            m_sbSQL.Append("\t[alert_when_job_held],[alert_when_job_cancelled],[alert_when_job_changed]," + szCRLFString);
                        }
                        m_sbSQL.Append("\t[limit_running_job_instance],[world_read],[world_control],[detect_io_input],[detect_msgbox]," + szCRLFString);
                        m_sbSQL.Append("\t[no_job_monitor],[use_exitcode_file],[keep_exitcode_file],[report_eventlog]," + szCRLFString);
                        m_sbSQL.Append("\t[environment_strings],[job_prescript],[job_postscript]," + szCRLFString);
                        m_sbSQL.Append("\t[use_file_dependency],[file_dependency],[file_dep_check_log_msg_seconds]," + szCRLFString);
                        m_sbSQL.Append("\t[alert_when_file_dep_check_1st_unmet],[alert_when_file_dep_check_1st_fails]," + szCRLFString);
                        m_sbSQL.Append("\t[alert_when_file_dep_check_satisfied],[file_dep_check_max_seconds_to_satisfy]," + szCRLFString);
                        m_sbSQL.Append("\t[file_dep_check_exit_code_if_not_satisfied]," + szCRLFString);
                        m_sbSQL.Append("\t[use_job_dependency],[job_dependency],[job_dep_check_log_msg_seconds]," + szCRLFString);
                        m_sbSQL.Append("\t[alert_when_job_dep_check_1st_unmet],[alert_when_job_dep_check_1st_fails]," + szCRLFString);
                        m_sbSQL.Append("\t[alert_when_job_dep_check_satisfied],[job_dep_check_max_seconds_to_satisfy]," + szCRLFString);
                        m_sbSQL.Append("\t[job_dep_check_exit_code_if_not_satisfied]," + szCRLFString);
                        m_sbSQL.Append("\t[use_odbc_dependency],[odbc_dependency],[odbc_source],[odbc_sql],[odbc_checkrow_option],[odbc_checkrow_count]," + szCRLFString);
                        m_sbSQL.Append("\t[odbc_dep_check_log_msg_seconds],[alert_when_odbc_dep_check_1st_unmet],[alert_when_odbc_dep_check_1st_fails]," + szCRLFString);
                        m_sbSQL.Append("\t[alert_when_odbc_dep_check_satisfied],[odbc_dep_check_max_seconds_to_satisfy],[odbc_dep_check_exit_code_if_not_satisfied]," + szCRLFString);
                        m_sbSQL.Append("\t[exit_code_handling],[notify_when_job_start],[alert_when_job_start],[js_when_job_start]," + szCRLFString);
                        m_sbSQL.Append("\t[notify_when_job_abend],[alert_when_job_abend],[js_when_job_abend]," + szCRLFString);
                        m_sbSQL.Append("\t[use_job_schedule],[timezone],[batch_server],[testmode], " + szCRLFString);
                        m_sbSQL.Append("\t[purge_wait_when_rollover],[purge_old_instance],[purge_old_adhoc_instance], " + szCRLFString);
                        m_sbSQL.Append("\t[js_when_runs_over_limit],[job_editlog],[reset_runtime_when_rollover], " + szCRLFString);
                        m_sbSQL.Append("\t[create_time], [modify_time], [owner], [from_node] " + szCRLFString);
                        // OUTPUT INSERTED.pckey makes the INSERT return the new row's key, so a
                        // single C1030_GetValue call both copies the row and reads its key.
                        m_sbSQL.Append(")    OUTPUT INSERTED.pckey  " + szCRLFString);
                        m_sbSQL.Append(" SELECT\t");
                        // The new name takes the place of T.[name]; every other template column up
                        // to reset_runtime_when_rollover is copied from the source row selected by
                        // T.[pckey].
                        m_sbSQL.Append(" '" + L1000_EscapeSQLString(IN_szNewJobName) + "', " + szCRLFString);
                        m_sbSQL.Append("  T.[class],T.[server_type],T.[job_file],T.[log_file],T.[log_option], " + szCRLFString);
                        m_sbSQL.Append("  T.[job_params],T.[superlink],T.[heldmode],T.[descript], " + szCRLFString);
                        m_sbSQL.Append("  T.[use_default_user],T.[has_password],T.[username],T.[domain],T.[password], " + szCRLFString);
                        m_sbSQL.Append("  T.[queues],T.[queue_select_option], " + szCRLFString);
                        m_sbSQL.Append("  T.[execute_time_limit], T.[execute_time_limit_hour],T.[execute_time_limit_minute], " + szCRLFString);
                        m_sbSQL.Append("  T.[execute_cputime_limit],T.[execute_cputime_limit_hour],T.[execute_cputime_limit_minute], " + szCRLFString);
                        m_sbSQL.Append("  T.[execute_cputime_limit_second],T.[limit_running_job_times],T.[limit_running_job_startdate], " + szCRLFString);
                        m_sbSQL.Append("  T.[limit_running_job_enddate],T.[limit_running_job_ignore_year],T.[notify_when_runs_over_limit], " + szCRLFString);
                        m_sbSQL.Append("  T.[job_runs_limit_hour],T.[job_runs_limit_minute],T.[alert_when_runs_over_limit],T.[abend_when_runs_over_limit], " + szCRLFString);
                        m_sbSQL.Append("  T.[job_late_limit],T.[job_late_hour],T.[job_late_minute],T.[alert_when_job_late],T.[abend_when_job_late], " + szCRLFString);
                        m_sbSQL.Append("  T.[job_start_late_limit],T.[job_start_late_minute],T.[alert_when_job_start_late],T.[abend_when_job_start_late], " + szCRLFString);
                        m_sbSQL.Append("  T.[job_end_late_limit],T.[job_end_late_minute],T.[alert_when_job_end_late],T.[abend_when_job_end_late], " + szCRLFString);
                        if (L2250_HasAlertWhenJobHeldFieldExists())
                        {
                            m_sbSQL.Append("\t T.[alert_when_job_held],T.[alert_when_job_cancelled],T.[alert_when_job_changed]," + szCRLFString);
                        }
                        m_sbSQL.Append("  T.[limit_running_job_instance],T.[world_read],T.[world_control],T.[detect_io_input],T.[detect_msgbox], " + szCRLFString);
                        m_sbSQL.Append("  T.[no_job_monitor],T.[use_exitcode_file],T.[keep_exitcode_file],T.[report_eventlog], " + szCRLFString);
                        m_sbSQL.Append("  T.[environment_strings],T.[job_prescript],T.[job_postscript], " + szCRLFString);
                        m_sbSQL.Append("  T.[use_file_dependency],T.[file_dependency],T.[file_dep_check_log_msg_seconds], " + szCRLFString);
                        m_sbSQL.Append("  T.[alert_when_file_dep_check_1st_unmet],T.[alert_when_file_dep_check_1st_fails], " + szCRLFString);
                        m_sbSQL.Append("  T.[alert_when_file_dep_check_satisfied],T.[file_dep_check_max_seconds_to_satisfy], " + szCRLFString);
                        m_sbSQL.Append("  T.[file_dep_check_exit_code_if_not_satisfied], " + szCRLFString);
                        m_sbSQL.Append("  T.[use_job_dependency],T.[job_dependency],T.[job_dep_check_log_msg_seconds], " + szCRLFString);
                        m_sbSQL.Append("  T.[alert_when_job_dep_check_1st_unmet],T.[alert_when_job_dep_check_1st_fails], " + szCRLFString);
                        m_sbSQL.Append("  T.[alert_when_job_dep_check_satisfied],T.[job_dep_check_max_seconds_to_satisfy], " + szCRLFString);
                        m_sbSQL.Append("  T.[job_dep_check_exit_code_if_not_satisfied], " + szCRLFString);
                        m_sbSQL.Append("  T.[use_odbc_dependency],T.[odbc_dependency],T.[odbc_source],T.[odbc_sql],T.[odbc_checkrow_option],T.[odbc_checkrow_count], " + szCRLFString);
                        m_sbSQL.Append("  T.[odbc_dep_check_log_msg_seconds],T.[alert_when_odbc_dep_check_1st_unmet],T.[alert_when_odbc_dep_check_1st_fails], " + szCRLFString);
                        m_sbSQL.Append("  T.[alert_when_odbc_dep_check_satisfied],T.[odbc_dep_check_max_seconds_to_satisfy],T.[odbc_dep_check_exit_code_if_not_satisfied], " + szCRLFString);
                        m_sbSQL.Append("  T.[exit_code_handling],T.[notify_when_job_start],T.[alert_when_job_start],T.[js_when_job_start], " + szCRLFString);
                        m_sbSQL.Append("  T.[notify_when_job_abend],T.[alert_when_job_abend],T.[js_when_job_abend], " + szCRLFString);
                        m_sbSQL.Append("  T.[use_job_schedule],T.[timezone],T.[batch_server],T.[testmode], " + szCRLFString);
                        m_sbSQL.Append("  T.[purge_wait_when_rollover],T.[purge_old_instance],T.[purge_old_adhoc_instance], " + szCRLFString);
                        m_sbSQL.Append("  T.[js_when_runs_over_limit],T.[job_editlog],T.[reset_runtime_when_rollover], " + szCRLFString);
                        // The two GETDATE() values give the copy fresh create_time and modify_time
                        // instead of the source's timestamps. The last two values put the caller's
                        // owner into [owner] and IN_szServer into [from_node].
                        m_sbSQL.Append("  GETDATE(),GETDATE()," + szCRLFString);
                        m_sbSQL.Append(" '" + L1000_EscapeSQLString(IN_szOwner) + "', " + szCRLFString);
                        m_sbSQL.Append(" '" + L1000_EscapeSQLString(IN_szServer) + "' " + szCRLFString);
                        m_sbSQL.Append(" FROM\t[AJS_JOB_TEMPLATE] T " + szCRLFString);
                        m_sbSQL.Append(" WHERE\tT.[pckey] = " + IN_iPCKey);

                        //  Get new Job PCKEY
                        iJobPCKey = Convert.ToInt32(objDBOperation.C1030_GetValue(m_sbSQL.ToString(), out OUT_szError));
                        m_sbSQL.Length = 0;

                        // An insert error or a key that is not positive leaves the status false
                        // and OUT_iNewPCKey at -1, and no schedules are copied.
                        if (string.IsNullOrEmpty(OUT_szError) && iJobPCKey > 0)
                        {
                            //  returning the new Job PCKEY
                            OUT_iNewPCKey = iJobPCKey;
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully copied the Job definition");

                            // SQL to copy a Job Cyles
                            m_sbSQL.Append("\tINSERT INTO\tAJS_JOB_SCHEDULE ( " + szCRLFString);
                            m_sbSQL.Append("   [jobpckey],[rank],[schedule_type],[start_time],[day_interval],[week_interval],[weekdays_bitmap], " + szCRLFString);
                            m_sbSQL.Append("   [month_type],[day_of_month],[number_weekday],[weekday_of_month],[months_bitmap], " + szCRLFString);
                            m_sbSQL.Append("   [advanced_calendaring],[has_start_date],[start_date],[has_end_date],[end_date],[ignore_year], " + szCRLFString);
                            m_sbSQL.Append("   [repeat],[repetition],[repetition_unit],[until_option],[end_time],[duration_hour],[duration_minute] " + szCRLFString);
                            m_sbSQL.Append(")  " + szCRLFString);
                            m_sbSQL.Append("\tSELECT\t" + szCRLFString);
                            // The new key is written as a quoted literal, for example '57' for new
                            // key 57.
                            m_sbSQL.Append(" '" + iJobPCKey + "', " + szCRLFString);
                            m_sbSQL.Append("   S.[rank], S.[schedule_type], S.[start_time], S.[day_interval], S.[week_interval], S.[weekdays_bitmap], " + szCRLFString);
                            m_sbSQL.Append("   S.[month_type], S.[day_of_month], S.[number_weekday], S.[weekday_of_month], S.[months_bitmap], " + szCRLFString);
                            m_sbSQL.Append("   S.[advanced_calendaring], S.[has_start_date], S.[start_date], S.[has_end_date], S.[end_date], S.[ignore_year], " + szCRLFString);
                            m_sbSQL.Append("   S.[repeat], S.[repetition], S.[repetition_unit], S.[until_option], S.[end_time], S.[duration_hour], S.[duration_minute] " + szCRLFString);
                            m_sbSQL.Append(" FROM   \tAJS_JOB_SCHEDULE S" + szCRLFString);
                            m_sbSQL.Append(" WHERE\tS.[jobpckey] = " + IN_iPCKey + " ");

                            // C1020_UpdateData is used because this statement returns no value;
                            // its outcome shows only through OUT_szError.
                            objDBOperation.C1020_UpdateData(m_sbSQL.ToString(), out OUT_szError);

                            // On success, L2040_GetSchedulePCKeysAsJson reads the keys of the
                            // copied schedules for the caller; on failure OUT_szSchedulePCKeys
                            // stays empty.
                            if (string.IsNullOrEmpty(OUT_szError))
                            {
                                //  Get JSON paremeter for schedule pckeys
                                OUT_szSchedulePCKeys = L2040_GetSchedulePCKeysAsJson(iJobPCKey, out OUT_szError);
                                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully copied Job Schedules");
                            }
                            else
                            {
                                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_MEDIUM, "Failed to copy Job Schedules");
                            }
                            // The timestamp read runs whether or not the schedule copy worked. Its
                            // own out error replaces whatever the schedule step wrote to
                            // OUT_szError.
                            m_sbSQL.Length = 0;
                            //  Get Job Modified time stamp
                            m_sbSQL.Append(" SELECT  [modify_time] " + szCRLFString);
                            m_sbSQL.Append(" FROM    [AJS_JOB_TEMPLATE] " + szCRLFString);
                            m_sbSQL.Append(" WHERE   [pckey] = " + iJobPCKey + " " + szCRLFString);

                            OUT_szModifiedTime = objDBOperation.C1030_GetValue(m_sbSQL.ToString(), out OUT_szError).ToString();

                            // The value read is the GETDATE() stored by the insert.
                            // L1140_FormatDate is applied only when the text is non-empty.
                            if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                            {
                                OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                            }

                            // Status is set here once the job row exists with a positive key,
                            // whatever the schedule step returned.
                            blStatus = true;
                        }
                    }
                    else
                    {
                        // The duplicate message repeats the raw name as given, and nothing is
                        // inserted.
                        OUT_szError = "There is already a job with this name ('" + IN_szNewJobName + "') ";
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: There is already a job with this name ('" + IN_szNewJobName + "') ");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including a failed integer conversion of a query result, ends with
            // status false and the exception text in OUT_szError. Out values already set, such as
            // OUT_iNewPCKey, keep what they were given.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2070_CopyJobDefinition");
            OUT_szError = ex.Message;
        }
        finally
        {
            //  Close objects
            m_sbSQL = null;
            objDBOperation = null;
        }
        // True is returned only after the job row was copied, so OUT_iNewPCKey is then positive.
        return blStatus;
    }

    //
    //  This function can be used to delete an existing job class
    //  Incoming parameters:
    //      IN_iPCKey : PCKEY of the Job Class
    //      IN_szJobClassName : Job class name
    //      IN_iServerType : Server Type of the Job class
    //      IN_szModifiedBy : Modified By
    //      IN_bIsDeleteJobs : What to do with the jobs under the deleted class (If True, delete those Jobs under the deleted class. else set them to GENERIC class)
    //      IN_bHasConfirmedJobDelete : Whether to delete the jobs under the deleted class
    //  Out parameters:
    //      OUT_szPCKey : PCKEYs of the jobs under the deleted job class, comma-separated, when those jobs are deleted. Otherwise the empty string
    //      OUT_szError : Error message
    //  Return Value:
    //      True - success
    //      False - Failure
    // 
    public Boolean L2080_DeleteJobClass(int IN_iPCKey, string IN_szJobClassName, int IN_iServerType,
                                        string IN_szModifiedBy, Boolean IN_bIsDeleteJobs, Boolean IN_bHasConfirmedJobDelete,
                                        out string OUT_szPCKey, out string OUT_szError)
    {
        // Without confirmation, a class that still has jobs returns false with OUT_szError set to
        // CONFIRM_DELETE and nothing is changed. With confirmation, or when the class has no jobs,
        // the class row is deleted by PCKEY. Its jobs, found by class name, are then either
        // deleted or moved to GENERIC, depending on IN_bIsDeleteJobs.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2080_DeleteJobClass");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobClassName", IN_szJobClassName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iServerType", IN_iServerType.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szModifiedBy", IN_szModifiedBy);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bDeleteJobs", IN_bIsDeleteJobs.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bConfirmDeleteJobs", IN_bHasConfirmedJobDelete.ToString());
        DBOperation objDBOperation = null;
        StringBuilder m_sbSQL = null;
        DataSet m_dtsData = null;
        Boolean blStatus = false;
        int iCount, iIndex;

        string szCRLFString = "\r\n";

        // All out parameters are set before the try block so every exit leaves them defined.
        OUT_szError = string.Empty;
        string szPCKeyTemp = string.Empty;
        OUT_szPCKey = string.Empty;
        // The job count starts at zero, so a missing table or an empty result is treated as a
        // class without jobs.
        iCount = 0;
        iIndex = 0;
        m_dtsData = null;

        try
        {
            // Trimming makes a name of only spaces return false with an empty error. A null name
            // throws NullReferenceException here, and the catch reports its message.
            if (!string.IsNullOrEmpty(IN_szJobClassName.Trim()))
            {
                //  Create DB object
                objDBOperation = new DBOperation(out OUT_szError);

                if (string.IsNullOrEmpty(OUT_szError))
                {
                    //  Create string builder object
                    m_sbSQL = new StringBuilder();

                    //  Fetch a list of jobs under the deleted job class name.
                    m_sbSQL.Append(" SELECT  pckey " + szCRLFString);
                    m_sbSQL.Append(" FROM    [AJS_JOB_TEMPLATE] " + szCRLFString);
                    // Jobs are linked to a class by name, not by key, so the trimmed name must
                    // match the [CLASS] text stored on each job.
                    m_sbSQL.Append(" WHERE   [CLASS] = '" + L1000_EscapeSQLString(IN_szJobClassName.Trim()) + "' " + szCRLFString);

                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", m_sbSQL.ToString());
                    m_dtsData = objDBOperation.C1010_GetData(m_sbSQL.ToString(), out OUT_szError);

                    // If no table or rows come back, iCount stays 0 and the method carries on as
                    // for a class without jobs.
                    if (m_dtsData != null)
                    {
                        if (m_dtsData.Tables.Count > 0)
                        {
                            if (m_dtsData.Tables[0].Rows.Count > 0)
                            {
                                // iCount decides both whether confirmation is needed and whether
                                // the job delete or update runs later.
                                iCount = m_dtsData.Tables[0].Rows.Count;

                                // The key list is built only when both flags are true, which is
                                // the case that later deletes the jobs. Moving jobs to GENERIC
                                // leaves OUT_szPCKey empty.
                                if (IN_bHasConfirmedJobDelete && IN_bIsDeleteJobs)
                                {
                                    for (iIndex = 0; iIndex < m_dtsData.Tables[0].Rows.Count; iIndex++)
                                    {

                                        // Appending PCKEY to the OUT parameter
                                        szPCKeyTemp += (iIndex > 0 ? "," : "") + m_dtsData.Tables[0].Rows[iIndex].ItemArray[0].ToString();

                                    }
                                    OUT_szPCKey = szPCKeyTemp;
                                }
                            }
                        }
                    }
                    m_sbSQL.Length = 0;

                    // When jobs exist and confirmation is missing, the method stops after the
                    // lookup. Nothing is deleted, status is false and OUT_szError holds the fixed
                    // marker CONFIRM_DELETE rather than a database error.
                    if (iCount > 0 && !IN_bHasConfirmedJobDelete)
                    {
                        OUT_szError = "CONFIRM_DELETE";
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: There is " + iCount
                         + " job(s) exist under this class and need confirmation to delete");
                    }
                    else
                    {
                        //  Delete from AJS_JOBCLASS
                        m_sbSQL.Append(" DELETE FROM [AJS_JOBCLASS] " + szCRLFString);
                        m_sbSQL.Append(" WHERE [PCKEY] = " + IN_iPCKey + " " + szCRLFString);

                        objDBOperation.C1020_UpdateData(m_sbSQL.ToString(), out OUT_szError);
                        m_sbSQL.Length = 0;

                        // The class row is removed before the jobs are handled. If the job step
                        // below fails, the method returns false with that error while the class
                        // row is already gone.
                        if (string.IsNullOrEmpty(OUT_szError))
                        {
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully deleted job class from AJS_JOBCLASS");

                            if (iCount > 0)
                            {
                                if (IN_bIsDeleteJobs)
                                {
                                    // All templates carrying the class name are removed in one
                                    // statement, using the same filter as the earlier lookup that
                                    // produced OUT_szPCKey.
                                    m_sbSQL.Append(" DELETE FROM [AJS_JOB_TEMPLATE] " + szCRLFString);
                                    m_sbSQL.Append(" WHERE   [CLASS] = '" + L1000_EscapeSQLString(IN_szJobClassName.Trim()) + "' " + szCRLFString);

                                    objDBOperation.C1020_UpdateData(m_sbSQL.ToString(), out OUT_szError);

                                    if (string.IsNullOrEmpty(OUT_szError))
                                    {
                                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully all Jobs of deleted class in AJS_JOB_TEMPLATE");
                                        blStatus = true;
                                    }
                                }
                                else
                                {
                                    //USE GENERIC class instead of deleted
                                    m_sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + szCRLFString);
                                    m_sbSQL.Append("   [CLASS] = 'GENERIC', " + szCRLFString);
                                    m_sbSQL.Append("   [SERVER_TYPE] = " + 1 + ", " + szCRLFString);
                                    m_sbSQL.Append("   [OWNER] = '" + L1000_EscapeSQLString(IN_szModifiedBy.Trim()) + "', " + szCRLFString);
                                    m_sbSQL.Append("   [MODIFY_TIME]   = GETDATE() " + szCRLFString);
                                    m_sbSQL.Append(" WHERE   [CLASS] = '" + L1000_EscapeSQLString(IN_szJobClassName.Trim()) + "' " + szCRLFString);

                                    objDBOperation.C1020_UpdateData(m_sbSQL.ToString(), out OUT_szError);

                                    if (string.IsNullOrEmpty(OUT_szError))
                                    {
                                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully moved all jobs under deleted class to GENERIC in AJS_JOB_TEMPLATE");
                                        blStatus = true;
                                    }
                                }
                            }
                            else
                            {
                                // A class without jobs needs only the class row deletion, so that
                                // step's success is enough.
                                blStatus = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2080_DeleteJobClass");
            // An exception ends with status false. OUT_szPCKey may already hold the collected keys
            // at that point.
            OUT_szError = ex.Message;
        }
        finally
        {
            //  Close objects
            m_sbSQL = null;
            objDBOperation = null;
        }
        return blStatus;
    }

    //
    //  This function can be used to rename an existing job class
    //  Incoming Parameters : 
    //          IN_iPCKey - Pckey of the class to be edited
    //          IN_szOldJobClassName - Earlier Job class name
    //          IN_szNewJobClassName - New Job class name
    //          IN_iServerType - Server Type of the Job class
    //          IN_szModifiedBy - Modified By
    //  Out parameters:
    //          OUT_szModifiedTime - Modified time to be updated on button lick
    //          OUT_szError - Error message
    //  Return Value:
    //          True - success
    //          False - Failure
    // 
    public Boolean L2090_RenameJobClass(int IN_iPCKey, string IN_szOldJobClassName,
                                        string IN_szNewJobClassName, int IN_iServerType,
                                        string IN_szModifiedBy, out string OUT_szModifiedTime,
                                        out string OUT_szError)
    {
        // The class row is renamed by key, then every job whose [CLASS] still holds the old name
        // is updated, so class and jobs keep matching by text. Status is true only when both
        // updates succeed. The class's modify_time is read back after the updates whether they
        // succeeded or not.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2090_RenameJobClass");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iServerType", IN_iServerType.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szOldJobClassName", IN_szOldJobClassName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewJobClassName", IN_szNewJobClassName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szModifiedBy", IN_szModifiedBy);
        DBOperation objDBOperation = null;
        StringBuilder m_sbSQL = null;
        Boolean blStatus = false;
        int iCount;

        string szCRLFString = "\r\n";

        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        iCount = 0;

        try
        {
            // The guard rejects blank names and a new name that differs only in case or
            // surrounding spaces. For example, old "Batch" and new " BATCH " are equal after
            // trimming and ignoring case, so the method returns false with an empty error and no
            // database work.
            if (!string.IsNullOrEmpty(IN_szOldJobClassName.Trim())
            && !string.IsNullOrEmpty(IN_szNewJobClassName.Trim())
            && !string.Equals(IN_szNewJobClassName.Trim(), IN_szOldJobClassName.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                //  Create DB object
                objDBOperation = new DBOperation(out OUT_szError);

                if (string.IsNullOrEmpty(OUT_szError))
                {
                    //  Create string builder object
                    m_sbSQL = new StringBuilder();

                    //  Check for duplicate job class name
                    m_sbSQL.Append(" SELECT  Count(1) " + szCRLFString);
                    m_sbSQL.Append(" FROM    [AJS_JOBCLASS] " + szCRLFString);
                    m_sbSQL.Append(" WHERE   [CLASS] = '" + L1000_EscapeSQLString(IN_szNewJobClassName.Trim()) + "' " + szCRLFString);
                    // Excluding the class's own PCKEY means only another class already using the
                    // new name counts as a duplicate.
                    m_sbSQL.Append(" AND     [PCKEY] <> " + IN_iPCKey + szCRLFString);

                    // If the returned value's text is not an integer, Convert.ToInt32 throws and
                    // the catch reports it.
                    iCount = Convert.ToInt32(objDBOperation.C1030_GetValue(m_sbSQL.ToString(), out OUT_szError).ToString());
                    m_sbSQL.Length = 0;

                    if (iCount > 0)
                    {
                        OUT_szError = "Duplicate Job Class name is found";
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: Duplicate Job Class name is found");
                    }
                    else
                    {
                        // Update to AJS_JOBCLASS
                        m_sbSQL.Append(" UPDATE  [AJS_JOBCLASS] SET " + szCRLFString);
                        m_sbSQL.Append("   [CLASS] = '" + L1000_EscapeSQLString(IN_szNewJobClassName.Trim()) + "', " + szCRLFString);
                        m_sbSQL.Append("   [OWNERNAME] = '" + L1000_EscapeSQLString(IN_szModifiedBy.Trim()) + "', " + szCRLFString);
                        m_sbSQL.Append("   [MODIFY_TIME] = GETDATE() " + szCRLFString);
                        m_sbSQL.Append(" WHERE   [PCKEY] = " + IN_iPCKey + " " + szCRLFString);

                        // If the class row update fails, the job rows are not touched and keep the
                        // old class name.
                        objDBOperation.C1020_UpdateData(m_sbSQL.ToString(), out OUT_szError);
                        m_sbSQL.Length = 0;

                        if (string.IsNullOrEmpty(OUT_szError))
                        {
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully renamed in AJS_JOBCLASS");

                            // Update to AJS_JOB_TEMPLATE 
                            m_sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + szCRLFString);
                            m_sbSQL.Append("   [CLASS] = '" + L1000_EscapeSQLString(IN_szNewJobClassName.Trim()) + "', " + szCRLFString);
                            m_sbSQL.Append("   [OWNER] = '" + L1000_EscapeSQLString(IN_szModifiedBy.Trim()) + "', " + szCRLFString);
                            m_sbSQL.Append("   [MODIFY_TIME] = GETDATE() " + szCRLFString);
                            // Jobs are matched by the trimmed old name, so IN_szOldJobClassName
                            // must be the text the jobs currently carry; otherwise no job row
                            // changes.
                            m_sbSQL.Append(" WHERE   [CLASS] = '" + L1000_EscapeSQLString(IN_szOldJobClassName.Trim()) + "' " + szCRLFString);

                            objDBOperation.C1020_UpdateData(m_sbSQL.ToString(), out OUT_szError);

                            if (string.IsNullOrEmpty(OUT_szError))
                            {
                                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully updated AJS_JOB_TEMPLATE with renamed class");
                                blStatus = true;
                            }
                        }

                        // This read sits outside the success check, so it also runs after a failed
                        // update. Its out error then replaces the update's error text in
                        // OUT_szError.
                        m_sbSQL.Length = 0;
                        //  Get Modified time from AJS_JOBCLASS to show it back on the Job Class page
                        m_sbSQL.Append(" SELECT  [modify_time] " + szCRLFString);
                        m_sbSQL.Append(" FROM    [AJS_JOBCLASS] " + szCRLFString);
                        m_sbSQL.Append(" WHERE   [pckey] = " + IN_iPCKey + " " + szCRLFString);

                        OUT_szModifiedTime = objDBOperation.C1030_GetValue(m_sbSQL.ToString(), out OUT_szError).ToString();

                        // L1140_FormatDate is applied only when the read gave non-empty text.
                        if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                        {
                            OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                        }

                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2090_RenameJobClass");
            OUT_szError = ex.Message;
        }
        finally
        {
            //  Close objects
            m_sbSQL = null;
            objDBOperation = null;
        }
        return blStatus;
    }

    //
    //  This function to check where the queue defined is available or not
    //  Incoming parameters: 
    //              IN_szQueueMacro - queue macro to be checked
    //  Out parameters:
    //              OUT_szError - Error message
    //  Return Value:
    //          True  - Queue exist 
    //          False - Queue does not exist
    // 
    public Boolean L2100_CheckQueueMacroStatus(string IN_szQueueMacro, out string OUT_szError)
    {
        // Returns true only when at least one AJS_MACRO row has a [MACRO] value equal to the given
        // text. An empty or null macro returns false with no error. Unlike the other methods, here
        // the DBOperation is created before the input is checked.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2100_CheckQueueMacroStatus");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueMacro", IN_szQueueMacro);
        DBOperation objDBOperation = null;
        StringBuilder m_sbSQL = null;
        Boolean blStatus = false;

        string szCRLFString = "\r\n";

        OUT_szError = string.Empty;
        int iCount;

        try
        {
            //  Create DB object
            objDBOperation = new DBOperation(out OUT_szError);

            if (string.IsNullOrEmpty(OUT_szError) && !string.IsNullOrEmpty(IN_szQueueMacro))
            {
                //  Create string builder object
                m_sbSQL = new StringBuilder();

                //  Check whether the macro exists
                m_sbSQL.Append(" SELECT COUNT(1)" + szCRLFString);
                m_sbSQL.Append(" FROM   [AJS_MACRO]" + szCRLFString);
                m_sbSQL.Append(" WHERE  [MACRO] = '" + L1000_EscapeSQLString(IN_szQueueMacro) + "'");

                // A count of zero leaves the status false with OUT_szError possibly empty, so
                // false alone does not show whether the query failed.
                iCount = Convert.ToInt32(objDBOperation.C1030_GetValue(m_sbSQL.ToString(), out OUT_szError).ToString());
                if (iCount > 0)
                {
                    blStatus = true;
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2100_CheckQueueMacroStatus");
            OUT_szError = ex.Message;
        }
        finally
        {
            //  Close objects
            m_sbSQL = null;
            objDBOperation = null;
        }
        return blStatus;
    }

    //
    //  This function can be used to get the jobs that have the given job name as dependency
    //  Incoming parameters: 
    //      IN_szJobName : Job Name ot be checked for dependency
    //  Out parameters:
    //      OUT_szError : Error message
    //  Return Value:
    //      DataSet of jobs that has dependency.
    // 
    public DataSet L2110_GetDependencyJobs(string IN_szJobName, out string OUT_szError)
    {
        // Collects the job templates and macros whose text mentions the given job name. Both
        // SELECT statements go to the database in one C1010_GetData call, and the DataSet that
        // comes back is returned. Null is returned when the name is empty, the DBOperation could
        // not be created, or an exception occurs.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2110_GetDependencyJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        DBOperation objDBOperation = null;
        StringBuilder m_sbSQL = null;
        DataSet m_dtsData = null;
        string szCRLFString = "\r\n";

        OUT_szError = string.Empty;

        try
        {
            if (!string.IsNullOrEmpty(IN_szJobName))
            {
                // The name is trimmed and escaped once and reused in every predicate and in the
                // constant result columns, so the echoed name is the escaped form.
                IN_szJobName = L1000_EscapeSQLString(IN_szJobName.Trim());
                //  Create DB object
                objDBOperation = new DBOperation(out OUT_szError);

                if (string.IsNullOrEmpty(OUT_szError))
                {
                    //  Create string builder object
                    m_sbSQL = new StringBuilder();

                    // SQL to get Jobs that have usejob dependency on this job.
                    m_sbSQL.Append(" SELECT\t    '" + IN_szJobName + "' AS 'JOB_NAME', T1.[PCKEY], T1.[NAME], T1.[JOB_DEPENDENCY], " + szCRLFString);
                    m_sbSQL.Append("             T1.[JS_WHEN_JOB_START], T1.[JS_WHEN_JOB_ABEND], T1.[EXIT_CODE_HANDLING] " + szCRLFString);
                    m_sbSQL.Append(" FROM\t    [AJS_JOB_TEMPLATE] AS T1 " + szCRLFString);
                    m_sbSQL.Append(" WHERE\t\t(" + szCRLFString);
                    // A dependency match needs the phrase "Dependent Job " before the name and a
                    // space after it. For the name "Load", text containing "Dependent Job Load "
                    // matches, but "Dependent Job LoadAll " does not.
                    m_sbSQL.Append("     (T1.[USE_JOB_DEPENDENCY] =\t'true' AND T1.[JOB_DEPENDENCY] LIKE '%Dependent Job " + IN_szJobName + " %') " + szCRLFString);
                    m_sbSQL.Append("     OR" + szCRLFString);
                    // The start and abend lists are matched as plain substrings, so "Load" also
                    // matches a list that names only "LoadAll". These branches count only when the
                    // matching notify flag holds 'true'.
                    m_sbSQL.Append("     (T1.[NOTIFY_WHEN_JOB_START] = 'true' AND T1.[JS_WHEN_JOB_START] LIKE '%" + IN_szJobName + "%')" + szCRLFString);
                    m_sbSQL.Append("     OR" + szCRLFString);
                    m_sbSQL.Append("     (T1.[NOTIFY_WHEN_JOB_ABEND] = 'true' AND T1.[JS_WHEN_JOB_ABEND] LIKE '%" + IN_szJobName + "%')" + szCRLFString);
                    m_sbSQL.Append("     OR" + szCRLFString);
                    // Exit code handling needs a space on both sides of the name, and unlike the
                    // other branches it is not gated by any flag.
                    m_sbSQL.Append("     (T1.[EXIT_CODE_HANDLING] LIKE '% " + IN_szJobName + " %')" + szCRLFString);
                    m_sbSQL.Append("     )" + szCRLFString);

                    // SQL to get macros that have job name in its definition.
                    m_sbSQL.Append(" SELECT     '" + IN_szJobName + "' AS 'NAME', M.[PCKEY],M.[DEFINITION],M.[MACRO] " + szCRLFString);
                    m_sbSQL.Append(" FROM       [AJS_MACRO] AS M " + szCRLFString);
                    m_sbSQL.Append(" WHERE      M.[DEFINITION] LIKE '%" + IN_szJobName + "%' AND [CATEGORY] = '" + 5 + "' " + szCRLFString);

                    m_dtsData = objDBOperation.C1010_GetData(m_sbSQL.ToString(), out OUT_szError);
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2110_GetDependencyJobs");
            OUT_szError = ex.Message;
        }
        finally
        {
            //  Close objects
            objDBOperation = null;
            m_sbSQL = null;
        }
        // The result is null when no query ran or an exception occurred, so callers must check for
        // null before reading its tables.
        return m_dtsData;
    }
}
