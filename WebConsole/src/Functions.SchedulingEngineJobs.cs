/*
 * Builds one SQL statement over the AJS_JOB and AJS_JOB_HISTORY tables that summarises scheduler
 * jobs by job name, queue engine and queue, runs it, and maps each row into a Job object. The
 * filter object supplies name and class masks, an optional time window and the selected status
 * ids. These are turned into SQL fragments and built into the text. Its own rows are combined with
 * rows from the GetQueuesJobs table function, and a per-name average run time is joined on. The
 * method reads the shared logger, the scheduling engine name and the history look-back setting
 * from the partial Functions class.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.SessionState;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web;
using System.Web.Script.Serialization;
using ajs_AOLib;
using VALNEVO.PELVATRA.SCHEDULER.WEB.Constant;

public partial class Functions
{
    /// <summary>
    /// Returns a list holding at most one SCHEDULING_ENGINES_JOBS, whose Jobs collection gets one
    /// Job per result row; any exception is logged and the list is returned as built so far, which
    /// is empty because the single Add happens last.
    /// </summary>
    public List<SCHEDULING_ENGINES_JOBS> L1080_GetScheduleEngineJobs(string IN_szJobName, string IN_szAllowedQEList, JobFilter IN_objFilter, string IN_szSortBy, string IN_szSortOrder)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1080_GetScheduleEngineJobs");
        StringBuilder szSQL = null;
        string szCondition1 = string.Empty;
        string szCondition2 = string.Empty;
        string szCondition3 = string.Empty;
        string szCondition4 = string.Empty;
        string szColumnName = string.Empty;
        string szMaxDate = string.Empty;
        string szFilerJobStatus = string.Empty;
        DBOperation objDBO = null;
        List<SCHEDULING_ENGINES_JOBS> lstJob = new List<SCHEDULING_ENGINES_JOBS>();
        SCHEDULING_ENGINES_JOBS objSchedulingEnginesJob = new SCHEDULING_ENGINES_JOBS();
        string crlf = "\r\n";
        DataSet objRSet = new DataSet();
        Job objJob = null;
        string szErr = string.Empty;
        try
        {
            // Seeding the status list with the text NULL keeps the later STATUS IN (...) clause
            // non-empty, so it stays valid SQL when no status is selected; since NULL equals
            // nothing, that case matches no AJS_JOB row.
            szFilerJobStatus = "NULL";
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szAllowedQEList", IN_szAllowedQEList);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortBy", IN_szSortBy);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortOrder", IN_szSortOrder);
            szSQL = new StringBuilder();
            objDBO = new DBOperation(out szErr);
            objSchedulingEnginesJob = new SCHEDULING_ENGINES_JOBS();

            //Get Order By String
            szColumnName = L2050_GetColumnNameAndOrderBy(IN_szSortBy, IN_szSortOrder);

            //Extract Conditions
            if (!string.IsNullOrEmpty(IN_objFilter.JobMasks.JobName))
            {
                // Qualified with TEMP because the joined TEST subquery also has a JOB_NAME column;
                // '*' becomes the LIKE wildcard and quotes are doubled, so BACKUP* gives LIKE
                // 'BACKUP%'.
                szCondition1 = szCondition1 + " TEMP.JOB_NAME Like '" + IN_objFilter.JobMasks.JobName.Replace('*', '%').Replace("'", "''") + "'";
            }

            if (!string.IsNullOrEmpty(IN_objFilter.JobMasks.JobClass))
            {
                // Same wildcard and quote handling as the name mask; JOB_CLASS exists only in
                // TEMP, so it needs no prefix.
                szCondition2 = szCondition2 + " JOB_CLASS Like '" + IN_objFilter.JobMasks.JobClass.Replace('*', '%').Replace("'", "''") + "'";
            }
            // The time window is built only when ShowAllJobs is the text false, in any letter
            // case; otherwise both bounds stay empty and no date clause is added to the SQL text.
            if (IN_objFilter.DateMasks.ShowAllJobs.ToLower() == "false")
            {
                if (!string.IsNullOrEmpty(IN_objFilter.DateMasks.StartTime))
                {
                    // Seconds are appended so the bound covers the whole start minute, e.g. a
                    // value ending 08:30 becomes 08:30:00.
                    szCondition3 = IN_objFilter.DateMasks.StartTime.Replace("'", "''") + ":00";
                }
                if (!string.IsNullOrEmpty(IN_objFilter.DateMasks.EndTime))
                {
                    // Appending :59 makes the end bound include every second of the end minute,
                    // e.g. 17:45 becomes 17:45:59.
                    szCondition4 = IN_objFilter.DateMasks.EndTime.Replace("'", "''") + ":59";
                }
            }

            foreach (Status objStatus in IN_objFilter.JobStatusMasks.StatusList)
            {
                int nStatusId;
                // Only selected entries whose id parses as an integer are added, so the SQL
                // receives digits alone; with ids 2 and 5 selected the list becomes NULL,2,5.
                if (objStatus.selected.ToLower() == "true" && int.TryParse(Convert.ToString(objStatus.status_id), out nStatusId))
                {
                    if (!string.IsNullOrEmpty(szFilerJobStatus))
                    {
                        szFilerJobStatus = szFilerJobStatus + ",";
                    }
                    szFilerJobStatus = szFilerJobStatus + nStatusId.ToString();
                }
            }

            //Command for details by DateRange
            szSQL.Append(" SELECT\tTEMP.JOB_NAME, REPLACE(TEMP.QUEUE_ENGINE, '*', '') AS 'QUEUE_ENGINE', TEMP.QUEUE, " + crlf);
            // The outer SELECT adds up the per-status counts of all TEMP rows that share job name,
            // engine and queue, taking the latest NEXT_RUN, LAST_RUN and average time among them;
            // asterisks are stripped from the engine name only in the output column.
            szSQL.Append("\t\t\tSUM(TOTAL) AS 'TOTAL', " + crlf);
            szSQL.Append("\t\t\tSUM(READY) AS 'READY',  " + crlf);
            szSQL.Append("\t\t\tSUM(PENDING) AS 'PENDING'," +
                "SUM(RUNNING) AS 'RUNNING'," +
                "SUM(ABORTED) AS 'ABORTED', " + crlf);
            szSQL.Append("\t\t\tSUM(COMPLETED) AS 'COMPLETED'," +
                "SUM(FAILED) AS 'FAILED'," +
                "SUM(ABENDED) AS 'ABENDED', " + crlf);
            szSQL.Append("\t\t\tSUM(CANCELLED) AS 'CANCELLED'," +
                "SUM(HELD) AS 'HELD'," +
                "\tSUM(PROCESSING) AS 'PROCESSING', " + crlf);
            szSQL.Append("\t\t\tSUM(FAILED_TO_START) AS 'FAILED_TO_START'," +
                "SUM(SUSPENDED) AS 'SUSPENDED', " + crlf);
            szSQL.Append("\t\t\tSUM(SUBMITTING) AS 'SUBMITTING'," +
                "SUM(GUI_EDITING) AS 'GUI_EDITING', " + crlf);
            szSQL.Append("\t\t\tSUM(DEPENDENCY) AS 'DEPENDENCY',   " + crlf);
            szSQL.Append("\t\t\tSUM(OVER_LIMIT) AS 'OVER_LIMIT',   " + crlf);
            szSQL.Append("\t\t\tSUM(NOT_LICENSED) AS 'NOT_LICENSED',   " + crlf);
            szSQL.Append("\t\t\tMAX(NEXT_RUN) AS 'NEXT_RUN', MAX(LAST_RUN) AS 'LAST_RUN', " + crlf);
            szSQL.Append("\t\t\tMAX(AVERAGE_EXEC_TIME) AS 'AVERAGE_EXEC_TIME' " + crlf);
            // TEMP is the derived table: one row per distinct name, engine, queue, queue list and
            // class from AJS_JOB, plus the rows GetQueuesJobs returns.
            szSQL.Append(" FROM\t\t( " + crlf);
            szSQL.Append("\tSELECT\t[NAME] AS 'JOB_NAME', " + crlf);
            szSQL.Append("\t\t\t[CLASS] AS 'JOB_CLASS', " + crlf);
            // RUN_ON_SERVER and QUEUES are cast to NVARCHAR(MAX) in the same way wherever they are
            // selected, grouped or compared, so the GROUP BY key and the correlated subqueries
            // match on the same form.
            szSQL.Append("\t\t\tCAST(RUN_ON_SERVER AS NVARCHAR(MAX)) AS 'QUEUE_ENGINE', " + crlf);
            szSQL.Append("\t\t\tRUN_ON_QUEUE AS 'QUEUE', " + crlf);
            szSQL.Append("\t\t\tCAST(QUEUES AS NVARCHAR(MAX)) AS 'QUEUES', " + crlf);
            // TOTAL counts the AJS_JOB rows in each group after the status and time filters of the
            // WHERE clause below.
            szSQL.Append("\t\t\tCOUNT(1) AS 'TOTAL', " + crlf);
            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            // Each status column asks the GetStatusCount table function for one status id, passing
            // the group's name, engine, queue and queue list together with the status list and
            // both time bounds, which may be empty strings.
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.READY + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'READY', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.PENDING + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'PENDING', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.RUNNING + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'RUNNING', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.ABORTED + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'ABORTED', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.COMPLETED+ ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'COMPLETED', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.FAILED + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'FAILED', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.ABENDED + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'ABENDED', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.CANCELLED + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'CANCELLED', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.HELD + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'HELD', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.PROCESSING + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'PROCESSING', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.FAILEDTOSTART+ ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'FAILED_TO_START', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.SUSPENDED + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'SUSPENDED', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.SUBMITTING + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'SUBMITTING', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.GUI_EDITING + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'GUI_EDITING', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.DEPENDENCY + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'DEPENDENCY', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.OVER_LIMIT + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'OVER_LIMIT', " + crlf);

            szSQL.Append("\t\t\t(SELECT STATUS_COUNT  " + crlf);
            szSQL.Append("\t\t\t\t\tFROM [GetStatusCount](" + (int)TeamManagerStatus.NOT_LICENSED + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append("\t\t\t\t\t) AS 'NOT_LICENSED', " + crlf);

            // NEXT_RUN is the earliest RUN_JOB_AFTER not before the current time among READY or
            // HELD rows of the same group, found by TOP 1 over ascending order.
            szSQL.Append("\t\t\t(SELECT TOP 1\tRUN_JOB_AFTER " + crlf);
            szSQL.Append("\t\t\t\t\tFROM\tAJS_JOB " + crlf);
            szSQL.Append("\t\t\t\t\tWHERE\t(STATUS = " + (int)TeamManagerStatus.READY + " OR STATUS = " + (int)TeamManagerStatus.HELD + ") " + crlf);
            szSQL.Append("\t\t\t\t\tAND\t(RUN_JOB_AFTER >= GETDATE()) " + crlf);
            szSQL.Append("\t\t\t\t\tAND\t(NAME = JOB.NAME " + crlf);
            szSQL.Append("\t\t\t\t\tAND\tCAST(RUN_ON_SERVER AS NVARCHAR(MAX)) = CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)) " + crlf);
            szSQL.Append("\t\t\t\t\tAND\tRUN_ON_QUEUE = JOB.RUN_ON_QUEUE " + crlf);
            szSQL.Append("\t\t\t\t\tAND\tCAST(QUEUES AS NVARCHAR(MAX)) = CAST(JOB.QUEUES AS NVARCHAR(MAX))) " + crlf);
            // The time clause is added only when both bounds are set; one bound alone never
            // restricts this subquery.
            if (!string.IsNullOrEmpty(szCondition3) && !string.IsNullOrEmpty(szCondition4))
            {
                szSQL.Append("\t\t\t\tAND\t([RUN_JOB_AFTER] >= '" + szCondition3 + "' AND [RUN_JOB_AFTER] <= '" + szCondition4 + "') " + crlf);
            }
            szSQL.Append("\t\t\t\t\tORDER BY RUN_JOB_AFTER ASC) AS 'NEXT_RUN', " + crlf);
            // LAST_RUN is the latest RUN_JOB_AFTER among COMPLETED rows of the same group, found
            // by TOP 1 over descending order.
            szSQL.Append("\t\t\t(SELECT TOP 1\tRUN_JOB_AFTER " + crlf);
            szSQL.Append("\t\t\t\t\tFROM\tAJS_JOB " + crlf);
            szSQL.Append("\t\t\t\t\tWHERE\t(STATUS = " + ((int)TeamManagerStatus.COMPLETED).ToString() + ") " + crlf);
            szSQL.Append("\t\t\t\t\tAND\t(NAME = JOB.NAME " + crlf);
            szSQL.Append("\t\t\t\t\tAND\tCAST(RUN_ON_SERVER AS NVARCHAR(MAX)) = CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)) " + crlf);
            szSQL.Append("\t\t\t\t\tAND\tRUN_ON_QUEUE = JOB.RUN_ON_QUEUE " + crlf);
            szSQL.Append("\t\t\t\t\tAND\tCAST(QUEUES AS NVARCHAR(MAX)) = CAST(JOB.QUEUES AS NVARCHAR(MAX))) " + crlf);
            if (!string.IsNullOrEmpty(szCondition3) && !string.IsNullOrEmpty(szCondition4))
            {
                szSQL.Append("\t\t\t\tAND\t([RUN_JOB_AFTER] >= '" + szCondition3 + "' AND [RUN_JOB_AFTER] <= '" + szCondition4 + "') " + crlf);
            }
            szSQL.Append("\t\t\t\t\tORDER BY RUN_JOB_AFTER DESC) AS 'LAST_RUN' " + crlf);
            szSQL.Append("\tFROM\t\tAJS_JOB JOB " + crlf);
            szSQL.Append("\tWHERE\t\tRUN_ON_SERVER IS NOT NULL " + crlf);
            // The status list built above decides which AJS_JOB rows are grouped at all.
            szSQL.Append("\tAND \t    STATUS IN (" + szFilerJobStatus + ") " + crlf);
            if (!string.IsNullOrEmpty(szCondition3) && !string.IsNullOrEmpty(szCondition4))
            {
                // Rows with no RUN_JOB_AFTER are kept whatever the window, so unscheduled jobs
                // still appear.
                szSQL.Append("\t\t\tAND\t(([RUN_JOB_AFTER] >= '" + szCondition3 + "' AND [RUN_JOB_AFTER] <= '" + szCondition4 + "') OR [RUN_JOB_AFTER] IS NULL) " + crlf);
            }
            // CLASS is part of the key so the outer JOB_CLASS mask can test it; the outer GROUP BY
            // then merges classes again.
            szSQL.Append("\tGROUP BY\t[NAME], CAST(RUN_ON_SERVER AS NVARCHAR(MAX)), RUN_ON_QUEUE, CAST(QUEUES AS NVARCHAR(MAX)),[CLASS] " + crlf);
            // UNION ALL needs GetQueuesJobs to return the same columns in the same order as the
            // SELECT above.
            szSQL.Append("\tUNION ALL " + crlf);
            szSQL.Append("\tSELECT\t\tJOB_NAME, JOB_CLASS, QUEUE_ENGINE, QUEUE, QUEUES, TOTAL, READY, PENDING, RUNNING, ABORTED, COMPLETED, FAILED,  " + crlf);
            szSQL.Append("\t            ABENDED, CANCELLED, HELD, PROCESSING, FAILED_TO_START, SUSPENDED, SUBMITTING, GUI_EDITING, DEPENDENCY, OVER_LIMIT, NOT_LICENSED, NEXT_RUN, LAST_RUN " + crlf);
            szSQL.Append("\tFROM\t\t[GetQueuesJobs]('" + szFilerJobStatus + "', '" + szCondition3 + "', '" + szCondition4 + "') " + crlf);
            szSQL.Append(" ) TEMP " + crlf);
            szSQL.Append(" LEFT JOIN " + crlf);
            // The average run time is computed per job name only, so every engine and queue row of
            // one name gets the same value; names with no completed timed runs get NULL from the
            // LEFT JOIN.
            szSQL.Append(" (SELECT  NAME AS 'JOB_NAME', " + crlf);
            // Whole seconds are split into hours, minutes and seconds, each left-padded to two
            // digits by RIGHT('0' + ..., 2); 3725 seconds gives 01:02:05.
            szSQL.Append("        RIGHT( + '0' + CONVERT(VARCHAR(2), " + crlf);
            szSQL.Append("        AVG(EXEC_TIME) / 3600), " + crlf);
            szSQL.Append("         2) + ':' + RIGHT( + '0' + CONVERT(VARCHAR(2), " + crlf);
            szSQL.Append("        AVG(EXEC_TIME) % 3600 / 60), " + crlf);
            szSQL.Append("        2) + ':' + RIGHT( + '0' + CONVERT(VARCHAR(2), " + crlf);
            szSQL.Append("        AVG(EXEC_TIME) % 60), " + crlf);
            szSQL.Append("        2) AS 'AVERAGE_EXEC_TIME' FROM\t( " + crlf);
            szSQL.Append(" SELECT  [NAME], [START_TIME], [END_TIME], " + crlf);
            // DATEDIFF in SS yields whole seconds between start and end; rows missing either time
            // are excluded so they cannot feed the average.
            szSQL.Append("        DATEDIFF(SS, [START_TIME], [END_TIME]) AS 'EXEC_TIME' FROM\tAJS_JOB " + crlf);
            szSQL.Append(" WHERE   [START_TIME] IS NOT NULL AND " + crlf);
            szSQL.Append("        [END_TIME] IS NOT NULL AND\t[STATUS] = " + ((int)TeamManagerStatus.COMPLETED).ToString() + crlf);
            szSQL.Append(" UNION\tALL " + crlf);
            szSQL.Append(" SELECT\t[NAME], [START_TIME], [END_TIME], " + crlf);
            szSQL.Append("        DATEDIFF(SS, [START_TIME], [END_TIME]) AS 'EXEC_TIME' " + crlf);
            // Completed rows from AJS_JOB_HISTORY are averaged together with completed rows still
            // in AJS_JOB.
            szSQL.Append(" FROM\tAJS_JOB_HISTORY " + crlf);
            szSQL.Append(" WHERE\t[START_TIME] IS NOT NULL " + crlf);
            szSQL.Append(" AND " + crlf);
            szSQL.Append("        [END_TIME] IS NOT NULL " + crlf);
            szSQL.Append(" AND " + crlf);
            szSQL.Append("        [STATUS] = " + ((int)TeamManagerStatus.COMPLETED).ToString() + crlf);
            szSQL.Append(" AND " + crlf);
            // The setting is added to the current date as days, and only history rows ending after
            // that point count; a negative value looks back that many days.
            szSQL.Append("        [END_TIME]\t>\tDATEADD(day, " + g_szHistoryDataLookBackDays + ", GetDate()) " + crlf);
            szSQL.Append("        ) " + crlf);
            szSQL.Append("        AS AJS_JOB_ALL " + crlf);
            szSQL.Append(" GROUP BY NAME) TEST " + crlf);
            szSQL.Append(" ON TEST.JOB_NAME = TEMP.JOB_NAME " + crlf);
            // The always-true clause lets each optional filter below start with AND whether or not
            // an earlier one was added.
            szSQL.Append(" WHERE\t\t(1 = 1) ");
            if (!string.IsNullOrEmpty(szCondition1))
            {
                szSQL.Append(" AND\t\t" + szCondition1 + crlf);
            }

            if (!string.IsNullOrEmpty(szCondition2))
            {
                szSQL.Append(" AND\t\t" + szCondition2 + crlf);
            }
            if (!string.IsNullOrEmpty(IN_szAllowedQEList))
            {
                // The allowed engine list is appended verbatim inside parentheses, so it must
                // already be a complete SQL condition over the outer query's columns.
                szSQL.Append(" AND     (" + IN_szAllowedQEList + ")" + crlf);
            }
            // Grouping uses TEMP.QUEUE_ENGINE before the asterisk is removed, so engine names that
            // differ only by asterisks stay in separate rows.
            szSQL.Append(" GROUP BY\tTEMP.JOB_NAME, TEMP.QUEUE_ENGINE, TEMP.QUEUE " + crlf);
            szSQL.Append(" ORDER BY\t" + szColumnName);
            // The full SQL text is logged at debug level before it runs.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", szSQL.ToString());
            // Only a null DataSet skips building the result; the error text placed in szErr is not
            // examined here.
            objRSet = objDBO.C1010_GetData(szSQL.ToString(), out szErr);

            if (objRSet != null)
            {
                if (objRSet.Tables.Count > 0)
                {
                    if (objRSet.Tables[0].Rows.Count > 0)
                    {
                        // The engine name is set only when there are rows, so an empty result
                        // still yields one entry with no name and no jobs.
                        objSchedulingEnginesJob.name = g_szSchedulingEngine;
                    }
                    // Each row becomes one Job; every column is read with ToString, so NULL values
                    // such as a missing average or run time arrive as empty strings.
                    for (int j = 0; j < objRSet.Tables[0].Rows.Count; j++)
                    {

                        objJob = new Job();
                        objJob.job_name = objRSet.Tables[0].Rows[j]["JOB_NAME"].ToString();
                        objJob.total_count = objRSet.Tables[0].Rows[j]["TOTAL"].ToString();
                        objJob.completed_count = objRSet.Tables[0].Rows[j]["COMPLETED"].ToString();
                        objJob.held_count = objRSet.Tables[0].Rows[j]["HELD"].ToString();
                        objJob.ready_count = objRSet.Tables[0].Rows[j]["READY"].ToString();
                        objJob.pending_count = objRSet.Tables[0].Rows[j]["PENDING"].ToString();
                        objJob.running_count = objRSet.Tables[0].Rows[j]["RUNNING"].ToString();
                        objJob.aborted_count = objRSet.Tables[0].Rows[j]["ABORTED"].ToString();
                        objJob.failed_count = objRSet.Tables[0].Rows[j]["FAILED"].ToString();
                        objJob.abended_count = objRSet.Tables[0].Rows[j]["ABENDED"].ToString();
                        objJob.cancelled_count = objRSet.Tables[0].Rows[j]["CANCELLED"].ToString();
                        objJob.processing_count = objRSet.Tables[0].Rows[j]["PROCESSING"].ToString();
                        objJob.failed_to_start_count = objRSet.Tables[0].Rows[j]["FAILED_TO_START"].ToString();
                        objJob.suspend_count = objRSet.Tables[0].Rows[j]["SUSPENDED"].ToString();
                        objJob.submitting_count = objRSet.Tables[0].Rows[j]["SUBMITTING"].ToString();
                        objJob.guieditng_count = objRSet.Tables[0].Rows[j]["GUI_EDITING"].ToString();
                        objJob.dependency_count = objRSet.Tables[0].Rows[j]["DEPENDENCY"].ToString();
                        objJob.over_limit_count = objRSet.Tables[0].Rows[j]["OVER_LIMIT"].ToString();
                        objJob.not_licensed_count = objRSet.Tables[0].Rows[j]["NOT_LICENSED"].ToString();
                        objJob.last_run_time = objRSet.Tables[0].Rows[j]["LAST_RUN"].ToString();
                        objJob.next_run_time = objRSet.Tables[0].Rows[j]["NEXT_RUN"].ToString();
                        objJob.queue_engine = objRSet.Tables[0].Rows[j]["QUEUE_ENGINE"].ToString();
                        objJob.queue = objRSet.Tables[0].Rows[j]["QUEUE"].ToString();
                        objJob.average_execution_time = objRSet.Tables[0].Rows[j]["AVERAGE_EXEC_TIME"].ToString();

                        objSchedulingEnginesJob.Jobs.Add(objJob);
                    }
                }
                // Added whenever a DataSet came back, even with no tables, so callers get one
                // entry rather than an empty list.
                lstJob.Add(objSchedulingEnginesJob);
            }    
        }
        catch (Exception ex)
        {
           // The failure is logged and swallowed; the caller cannot tell an error from a query
           // with no rows.
           objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1080_GetScheduleEngineJobs");
        }
        finally
        {
            // Only local references are cleared; lstJob is left as is because it is the return
            // value.
            szSQL = null;
            objDBO = null;
            objRSet = null;
            objJob = null;
            objSchedulingEnginesJob = null;
        }
        return lstJob;
    }
}
