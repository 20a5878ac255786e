/*
 * Reads one job definition and its schedules from the database into a DataSet. It builds a single
 * batch of two SELECT statements, logs it, and runs it through DBOperation.C1010_GetData. The
 * template query comes first in the batch, so its row set precedes the schedule rows for the same
 * key. Failures are logged and swallowed, so callers receive either whatever DataSet was obtained
 * or null, and must check both the table count and the row counts.
 */
using System;
using System.Web;
using System.Data;
using System.Text;

using System.Web.UI.WebControls;
using System.Web.UI;

public partial class Functions
{
    #region L2000's - DB
    /// <summary>
    /// Get job definition data 
    /// </summary>
    /// <param name="IN_iJobPCKey">The integer job pckey.</param>
    /// <returns>job definition data</returns>
    public DataSet L2033_GetJobDefinition(int IN_iJobPCKey)
    {                
        // Logs entry at internals level before any database work, so the trace is written even if
        // the constructor or query later throws.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2033_GetJobDefinitionAsJson");                
        StringBuilder objSQL = null;                
        DBOperation objDbPool = null;
        DataSet objDataSet = null;
        string strNewLineChar = "\r\n";
        string strErrorText = string.Empty;

        try
        {
            #region Database prepare

            // Both objects are created inside the try, so a failure while opening the connection
            // is caught and logged like a query failure.
            objSQL = new StringBuilder();
            objDbPool = new DBOperation(out strErrorText);
            #endregion
            strNewLineChar = "\r\n";

            // Each fragment ends with CRLF so the logged SQL reads one clause per line; the breaks
            // also separate tokens between appended fragments.
            objSQL.Append(" SELECT\tT.[pckey], T.[name], T.[class], T.[server_type], " + strNewLineChar);
            objSQL.Append("         T.[job_file], T.[log_file], T.[log_option], " + strNewLineChar);
            objSQL.Append("         T.[job_params], T.[superlink], T.[heldmode], T.[descript], " + strNewLineChar);
            objSQL.Append("         T.[use_default_user],T.[has_password],T.[username],T.[domain],T.[password], " + strNewLineChar);
            objSQL.Append("         T.[queues],T.[queue_select_option], " + strNewLineChar);
            objSQL.Append("         T.[execute_time_limit], T.[execute_time_limit_hour], " + strNewLineChar);
            objSQL.Append("         T.[execute_time_limit_minute], " + strNewLineChar);

            objSQL.Append("         T.[execute_cputime_limit],T.[execute_cputime_limit_hour], " + strNewLineChar);
            objSQL.Append("         T.[execute_cputime_limit_minute],T.[execute_cputime_limit_second], " + strNewLineChar);
            objSQL.Append("         T.[limit_running_job_times],T.[limit_running_job_startdate],T.[limit_running_job_enddate], " + strNewLineChar);
            objSQL.Append("         T.[limit_running_job_ignore_year],T.[notify_when_runs_over_limit],T.[job_runs_limit_hour], " + strNewLineChar);
            objSQL.Append("         T.[job_runs_limit_minute],T.[alert_when_runs_over_limit],T.[abend_when_runs_over_limit], " + strNewLineChar);

            objSQL.Append("         T.[job_late_limit],T.[job_late_hour],T.[job_late_minute],T.[alert_when_job_late], " + strNewLineChar);
            objSQL.Append("         T.[abend_when_job_late],T.[job_start_late_limit],T.[job_start_late_minute], " + strNewLineChar);
            objSQL.Append("         T.[alert_when_job_start_late],T.[abend_when_job_start_late],T.[job_end_late_limit], " + strNewLineChar);
            objSQL.Append("         T.[job_end_late_minute],T.[alert_when_job_end_late],T.[abend_when_job_end_late], " + strNewLineChar);
            // These three alert columns are selected only when the helper reports that the field
            // exists, so the template row's column set varies and readers of it must check for
            // these columns before use.
            if (L2250_HasAlertWhenJobHeldFieldExists())
                objSQL.Append("         T.[alert_when_job_held],T.[alert_when_job_cancelled],T.[alert_when_job_changed], " + strNewLineChar);
            objSQL.Append("         T.[limit_running_job_instance],T.[world_read],T.[world_control], " + strNewLineChar);
            objSQL.Append("         T.[detect_io_input],T.[detect_msgbox],T.[no_job_monitor], " + strNewLineChar);

            objSQL.Append("         T.[use_exitcode_file],T.[keep_exitcode_file],T.[report_eventlog], " + strNewLineChar);
            objSQL.Append("         T.[environment_strings],T.[job_prescript],T.[job_postscript], " + strNewLineChar);
            objSQL.Append("         T.[use_file_dependency],T.[file_dependency],T.[file_dep_check_log_msg_seconds],T.[alert_when_file_dep_check_1st_fails], " + strNewLineChar);
            objSQL.Append("         T.[alert_when_file_dep_check_1st_unmet],T.[alert_when_file_dep_check_satisfied],T.[file_dep_check_max_seconds_to_satisfy], " + strNewLineChar);
            objSQL.Append("         T.[file_dep_check_exit_code_if_not_satisfied], " + strNewLineChar);
            objSQL.Append("         T.[use_job_dependency],T.[job_dependency],T.[job_dep_check_log_msg_seconds],T.[alert_when_job_dep_check_1st_fails], " + strNewLineChar);
            objSQL.Append("         T.[alert_when_job_dep_check_1st_unmet],T.[alert_when_job_dep_check_satisfied],T.[job_dep_check_max_seconds_to_satisfy], " + strNewLineChar);
            objSQL.Append("         T.[job_dep_check_exit_code_if_not_satisfied], " + strNewLineChar);
            objSQL.Append("         T.[use_odbc_dependency],T.[odbc_dependency],T.[odbc_source],T.[odbc_sql],T.[odbc_checkrow_option],T.[odbc_checkrow_count], " + strNewLineChar);
            objSQL.Append("         T.[odbc_dep_check_log_msg_seconds],T.[alert_when_odbc_dep_check_1st_fails],T.[alert_when_odbc_dep_check_1st_unmet], " + strNewLineChar);
            objSQL.Append("         T.[alert_when_odbc_dep_check_satisfied],T.[odbc_dep_check_max_seconds_to_satisfy],T.[odbc_dep_check_exit_code_if_not_satisfied], " + strNewLineChar);
            objSQL.Append("         T.[exit_code_handling],T.[notify_when_job_start],T.[alert_when_job_start],T.[js_when_job_start], " + strNewLineChar);
            objSQL.Append("         T.[notify_when_job_abend],T.[alert_when_job_abend],T.[js_when_job_abend], " + strNewLineChar);

            objSQL.Append("         T.[use_job_schedule], T.[timezone], T.[batch_server], T.[testmode], T.[purge_wait_when_rollover], " + strNewLineChar);
            objSQL.Append("         T.[purge_old_instance], T.[purge_old_adhoc_instance], " + strNewLineChar);
            objSQL.Append("         T.[js_when_runs_over_limit],T.[job_editlog],T.[reset_runtime_when_rollover], " + strNewLineChar);
            // The last column has no trailing comma because FROM follows directly; a column added
            // after it needs a comma moved onto this line.
            objSQL.Append("         T.[create_time], T.[modify_time],T.[owner],T.[from_node] " + strNewLineChar);
            objSQL.Append(" FROM\t[AJS_JOB_TEMPLATE] T " + strNewLineChar);
            // The key is concatenated as a number and no newline follows, so the next statement's
            // leading tab is the only separator. For key 42 the text reads "WHERE T.[pckey] =
            // 42<tab>SELECT S.[pckey] ...", which SQL Server accepts as two statements in one
            // batch.
            objSQL.Append(" WHERE\tT.[pckey] = " + IN_iJobPCKey);

            // This second statement loads every schedule row that belongs to the job, and may
            // return zero rows when the job has no schedules.
            objSQL.Append("\tSELECT\tS.[pckey], S.[jobpckey], S.[rank], S.[schedule_type], S.[start_time], S.[day_interval], S.[week_interval], S.[weekdays_bitmap], " + strNewLineChar);
            objSQL.Append("       \tS.[month_type], S.[day_of_month], S.[number_weekday], S.[weekday_of_month], S.[months_bitmap], " + strNewLineChar);
            objSQL.Append("         S.[advanced_calendaring], S.[has_start_date], S.[start_date], S.[has_end_date], S.[end_date], S.[ignore_year], " + strNewLineChar);
            objSQL.Append("         S.[repeat], S.[repetition], S.[repetition_unit], S.[until_option], S.[end_time], S.[duration_hour], S.[duration_minute] " + strNewLineChar);
            objSQL.Append(" FROM   \tAJS_JOB_SCHEDULE S" + strNewLineChar);
            // The trailing space keeps the key from running into ORDER BY, for example "= 42
            // ORDER BY".
            objSQL.Append(" WHERE\tS.[jobpckey] = " + IN_iJobPCKey + " ");
            // Ascending pckey gives schedules a stable order on each call, independent of the rank
            // column.
            objSQL.Append(" ORDER BY S.[pckey] ASC");

            // The whole batch, including the key, is written at debug level so the exact statement
            // sent can be reproduced.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());

            // The DataSet is assigned only if this call returns; if it throws, objDataSet stays
            // null and that null is returned.
            objDataSet = objDbPool.C1010_GetData(objSQL.ToString(), out strErrorText);

            // These nested checks only guard the debug log of the template row count; they do not
            // change what is returned.
            if (null != objDataSet)
            {
                if (0 < objDataSet.Tables.Count)
                {
                    if (0 < objDataSet.Tables[0].Rows.Count)
                    {
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objDataSet", objDataSet.Tables[0].Rows.Count.ToString());
                    }
                }
            }
        }
        catch (Exception objEx)
        {
            // The exception is logged and not rethrown, so callers see only a null or partial
            // result and no error.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objEx, "Error in L2033_GetJobDefinition");
        }
        finally
        {
            // The references are only cleared here; nothing in this method disposes them.
            objSQL = null;
            objDbPool = null;
        }

        // May be null, may hold tables with no rows, and holds no template row when the key
        // matches nothing.
        return objDataSet;
    }
    #endregion
}
