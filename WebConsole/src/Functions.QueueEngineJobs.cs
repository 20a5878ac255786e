/*
 * Builds one SQL Server query that counts jobs per job name, queue engine and queue, and turns its
 * rows into a list of engines, each holding its jobs. The caller's filter supplies name and class
 * masks, a time window and the selected status codes. These become string fragments that are
 * spliced into the query and into the database functions it calls. Rows come back already ordered,
 * and the loop starts a new engine entry whenever the engine name changes from the previous row.
 * Jobs are attached to the entry most recently created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using System.Resources;
using System.Security;
using System.Text;
using System.Web;
using System.Web.Configuration;

public partial class Functions
{
    #region "Job Queues"
    /// <summary>
    /// Returns one QUEUE_ENGINE_JOBS per run of adjacent rows that share an engine name, in query
    /// order. The SQL filters are built from IN_objFilter, IN_szAllowedQEList and the sort
    /// arguments. IN_szAllowedQEList must be a complete SQL boolean expression, because it is
    /// appended as a predicate inside parentheses. The method never throws. Any exception is
    /// logged, and the list built so far is returned, which may be empty or partial.
    /// </summary>
    public List<QUEUE_ENGINE_JOBS> L1060_GetQueueEngineJobs(string IN_szQueueEngineName,
        string IN_szQueueName,
        string IN_szJobName,
        string IN_szAllowedQEList,
        JobFilter IN_objFilter,
        string IN_szSortBy,
        string IN_szSortOrder)
    {

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1060_GetQueueEngineJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngineName", IN_szQueueEngineName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szAllowedQEList", IN_szAllowedQEList);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortBy", IN_szSortBy);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortOrder", IN_szSortOrder);

        bool M_bQEExists;
        int l;
        StringBuilder M_szSQL = null;
        StringBuilder M_szJobSQL = null;
        DBOperation DBOperationObj = null;
        DataSet M_objDataSet = null;

        // Result list. It is created before the try block so that a failure still returns a valid
        // list rather than null.
        List<QUEUE_ENGINE_JOBS> ql_list = new List<QUEUE_ENGINE_JOBS>();
        QUEUE_ENGINE_JOBS qe_list = null;
        Job IN_job;
        string M_szQueueEngineSQL = string.Empty;
        string szNewline;
        string M_szJobNameSQL = string.Empty;
        string M_szJobClassSQL = string.Empty;
        string M_szTimeSQL = string.Empty;
        string M_szEndTimeSQL = string.Empty;
        string M_szStatusSQL;
        string M_szOrderBySql = string.Empty;
        string M_szPrevEngName = string.Empty;
        string M_szWhereConditionsSelect = string.Empty;

        // Seeds the status list with the literal NULL so the IN list is never empty. If no status
        // is selected the query reads STATUS IN (NULL), which matches no row in the base-table
        // branch.
        M_szStatusSQL = "NULL";

        M_bQEExists = false;
        string errmsg = string.Empty;
        // Newline appended after each SQL fragment. It only makes the logged SQL readable and has
        // no effect on how the query runs.
        szNewline = "\r\n";
        try
        {
            M_szSQL = new StringBuilder();
            M_szJobSQL = new StringBuilder();
            // The connection error text returned through errmsg is overwritten by the later
            // C1010_GetData call.
            DBOperationObj = new DBOperation(out errmsg);

            // The ORDER BY text is resolved up front and appended verbatim at the very end of the
            // query. It must therefore be a valid column list for the outer SELECT.
            M_szOrderBySql = L2050_GetColumnNameAndOrderBy(IN_szSortBy, IN_szSortOrder);
           

            if (!(string.IsNullOrEmpty(IN_objFilter.JobMasks.JobName)))
            {
                // Converts the user mask to a LIKE pattern, with '*' becoming '%' and single
                // quotes doubled. For example, BACK*'S becomes TEMP.JOB_NAME Like 'BACK%''S'. An
                // empty mask adds no condition at all.
                M_szJobNameSQL = M_szJobNameSQL + " TEMP.JOB_NAME Like '" + (IN_objFilter.JobMasks.JobName.Replace('*', '%').Replace("'", "''")) + "'";
            }

            if (!(string.IsNullOrEmpty(IN_objFilter.JobMasks.JobClass)))
            {
                // Applies the same '*' to '%' and quote doubling to the job class mask, without
                // the TEMP qualifier.
                M_szJobClassSQL = M_szJobClassSQL + " JOB_CLASS Like '" + (IN_objFilter.JobMasks.JobClass.Replace('*', '%').Replace("'", "''")) + "'";
            }

            // The time window is only read when ShowAllJobs equals "false", compared
            // case-insensitively. Any other value leaves both bounds empty, so every time
            // condition below is skipped.
            if (IN_objFilter.DateMasks.ShowAllJobs.ToLower() == "false")
            {
                if (!(string.IsNullOrEmpty(IN_objFilter.DateMasks.StartTime)))
                {
                    // Appends seconds to the start bound so a minute-level value becomes the start
                    // of that minute. For example, 10:15 becomes 10:15:00.
                    M_szTimeSQL = IN_objFilter.DateMasks.StartTime.Replace("'", "''") + ":00";
                }

                if (!(string.IsNullOrEmpty(IN_objFilter.DateMasks.EndTime)))
                {
                    // The end bound gets :59 so the whole final minute is included. For example,
                    // 10:15 becomes 10:15:59.
                    M_szEndTimeSQL = IN_objFilter.DateMasks.EndTime.Replace("'", "''") + ":59";
                }
            }



            // Joins the selected status codes into a comma list for STATUS IN (...) and for the
            // database functions. With codes 2 and 4 selected the result is NULL,2,4.
            foreach (Status Status1 in IN_objFilter.JobStatusMasks.StatusList)
            {
                if (Status1.selected.ToLower() == "true")
                {
                    int M_iStatusId;
                    // Only ids that parse as invariant-culture integers reach the SQL text.
                    // Anything else is skipped silently, and the rest of the selection is kept.
                    if (!int.TryParse(Convert.ToString(Status1.status_id), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out M_iStatusId))
                    {
                        continue;
                    }
                    
                    // M_szStatusSQL starts as NULL and is never empty, so this branch always runs
                    // and every code is preceded by a comma.
                    if (!string.IsNullOrEmpty(M_szStatusSQL))
                    {
                        M_szStatusSQL += ",";
                    }
                    
                    M_szStatusSQL += M_iStatusId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    
                }
            }

            // Outer query. It sums the per-status counts from TEMP for each job, engine and queue
            // group, and takes the latest NEXT_RUN, LAST_RUN and average time. The engine column
            // shown to the caller has '*' removed. Grouping still uses the raw TEMP.QUEUE_ENGINE
            // value.
            M_szSQL.Append("SELECT	TEMP.JOB_NAME, REPLACE(TEMP.QUEUE_ENGINE, '*', '') AS 'QUEUE_ENGINE', TEMP.QUEUE, " + szNewline);
            M_szSQL.Append("			SUM(TOTAL) AS 'TOTAL', 			  " + szNewline);
            M_szSQL.Append("			SUM(READY) AS 'READY',  " + szNewline);
            M_szSQL.Append("			SUM(PENDING) AS 'PENDING',SUM(RUNNING) AS 'RUNNING',SUM(ABORTED) AS 'ABORTED', " + szNewline);
            M_szSQL.Append("			SUM(COMPLETED) AS 'COMPLETED',SUM(FAILED) AS 'FAILED',SUM(ABENDED) AS 'ABENDED', " + szNewline);
            M_szSQL.Append("			SUM(CANCELLED) AS 'CANCELLED',SUM(HELD) AS 'HELD',	SUM(PROCESSING) AS 'PROCESSING', " + szNewline);
            M_szSQL.Append("			SUM(FAILED_TO_START) AS 'FAILED_TO_START',SUM(SUSPENDED) AS 'SUSPENDED', " + szNewline);
            M_szSQL.Append("			SUM(SUBMITTING) AS 'SUBMITTING',SUM(GUI_EDITING) AS 'GUI_EDITING', " + szNewline);
            M_szSQL.Append("			SUM(DEPENDENCY) AS 'DEPENDENCY',   " + szNewline);
            M_szSQL.Append("			SUM(OVER_LIMIT) AS 'OVER_LIMIT',   " + szNewline);
            M_szSQL.Append("			SUM(NOT_LICENSED) AS 'NOT_LICENSED',   " + szNewline);
            M_szSQL.Append("			MAX(NEXT_RUN) AS 'NEXT_RUN', MAX(LAST_RUN) AS 'LAST_RUN', " + szNewline);
            M_szSQL.Append("			MAX(AVERAGE_EXEC_TIME) AS 'AVERAGE_EXEC_TIME' " + szNewline);
            M_szSQL.Append("FROM		( " + szNewline);
            // First branch of TEMP. It reads AJS_JOB directly and groups by name, server, queue
            // and queues. RUN_ON_SERVER and QUEUES are cast to NVARCHAR(MAX) both here and in
            // every correlated match, so the grouping key and the comparisons use the same form.
            M_szSQL.Append("			SELECT	[NAME] AS 'JOB_NAME', " + szNewline);
            M_szSQL.Append("			CAST(RUN_ON_SERVER AS NVARCHAR(MAX)) AS 'QUEUE_ENGINE', " + szNewline);
            M_szSQL.Append("			RUN_ON_QUEUE AS 'QUEUE', " + szNewline);
            M_szSQL.Append("			CAST(QUEUES AS NVARCHAR(MAX)) AS 'QUEUES', " + szNewline);
            // TOTAL counts every job row in the group that survives the WHERE filters below.
            M_szSQL.Append("			COUNT(1) AS 'TOTAL', " + szNewline);
            // Each status column calls GetStatusCount with one status code, the group's key, the
            // status list and both time bounds. The same three strings are passed to every call,
            // so the function sees the same filters as the outer WHERE.
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 0 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'READY', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 1 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'PENDING', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 2 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'RUNNING', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 3 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'ABORTED', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 4 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'COMPLETED', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 5 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'FAILED', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 6 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'ABENDED', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 7 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'CANCELLED', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 8 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'HELD', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 9 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'PROCESSING', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 10 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'FAILED_TO_START', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 11 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'SUSPENDED', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 12 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'SUBMITTING', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 13 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'GUI_EDITING', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            // DEPENDENCY passes code 99 rather than the next value in sequence. The column order
            // here must match the UNION ALL column list and the SUM list above.
            M_szSQL.Append("					FROM [GetStatusCount](" + 99 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'DEPENDENCY', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 14 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'OVER_LIMIT', " + szNewline);
            M_szSQL.Append("			(SELECT STATUS_COUNT  " + szNewline);
            M_szSQL.Append("					FROM [GetStatusCount](" + 15 + ", JOB.NAME, CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)), JOB.RUN_ON_QUEUE, CAST(JOB.QUEUES AS NVARCHAR(MAX)), '" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append("					) AS 'NOT_LICENSED', " + szNewline);

            // NEXT_RUN is the earliest RUN_JOB_AFTER at or after the current time for the same job
            // key. It looks only at statuses 0 and 8, the codes used above for the READY and HELD
            // columns.
            M_szSQL.Append("			(SELECT TOP 1	RUN_JOB_AFTER " + szNewline);
            M_szSQL.Append("					FROM	AJS_JOB " + szNewline);
            M_szSQL.Append("					WHERE	(STATUS = " + 0 + " OR STATUS = " + 8 + ") " + szNewline);
            M_szSQL.Append("					AND		(RUN_JOB_AFTER >= GETDATE()) " + szNewline);
            M_szSQL.Append("					AND		(NAME = JOB.NAME " + szNewline);
            M_szSQL.Append("					AND		CAST(RUN_ON_SERVER AS NVARCHAR(MAX)) = CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)) " + szNewline);
            M_szSQL.Append("					AND		RUN_ON_QUEUE = JOB.RUN_ON_QUEUE " + szNewline);
            M_szSQL.Append("					AND		CAST(QUEUES AS NVARCHAR(MAX)) = CAST(JOB.QUEUES AS NVARCHAR(MAX))) " + szNewline);
            // The window is added only when both bounds are set. A lone start or end time is still
            // passed to the functions, but it does not restrict this subquery.
            if (!string.IsNullOrEmpty(M_szTimeSQL) && !string.IsNullOrEmpty(M_szEndTimeSQL))
            {
                M_szSQL.Append("				AND		([RUN_JOB_AFTER] >= '" + M_szTimeSQL + "' AND [RUN_JOB_AFTER] <= '" + M_szEndTimeSQL + "') " + szNewline);
            }
            M_szSQL.Append("					ORDER BY RUN_JOB_AFTER ASC) AS 'NEXT_RUN', " + szNewline);

            // LAST_RUN is the latest RUN_JOB_AFTER among rows with status 4, the code used for the
            // COMPLETED column. Unlike NEXT_RUN, it has no current-time limit.
            M_szSQL.Append("			(SELECT TOP 1	RUN_JOB_AFTER " + szNewline);
            M_szSQL.Append("					FROM	AJS_JOB " + szNewline);
            M_szSQL.Append("					WHERE	(STATUS = " + 4 + ") " + szNewline);
            M_szSQL.Append("					AND		(NAME = JOB.NAME " + szNewline);
            M_szSQL.Append("					AND		CAST(RUN_ON_SERVER AS NVARCHAR(MAX)) = CAST(JOB.RUN_ON_SERVER AS NVARCHAR(MAX)) " + szNewline);
            M_szSQL.Append("					AND		RUN_ON_QUEUE = JOB.RUN_ON_QUEUE " + szNewline);
            M_szSQL.Append("					AND		CAST(QUEUES AS NVARCHAR(MAX)) = CAST(JOB.QUEUES AS NVARCHAR(MAX))) " + szNewline);
            if (!string.IsNullOrEmpty(M_szTimeSQL) && !string.IsNullOrEmpty(M_szEndTimeSQL))
            {
                M_szSQL.Append("				AND		([RUN_JOB_AFTER] >= '" + M_szTimeSQL + "' AND [RUN_JOB_AFTER] <= '" + M_szEndTimeSQL + "') " + szNewline);
            }
            M_szSQL.Append("					ORDER BY RUN_JOB_AFTER DESC) AS 'LAST_RUN' " + szNewline);


            M_szSQL.Append("	FROM		AJS_JOB JOB " + szNewline);
            M_szSQL.Append("	WHERE		RUN_ON_SERVER IS NOT NULL " + szNewline);
            // Restricts the base branch to the selected statuses, for example STATUS IN
            // (NULL,2,4). The NULL entry never matches, so only real codes select rows.
            M_szSQL.Append("	AND 	    STATUS IN (" + M_szStatusSQL + ") " + szNewline);
            if (!string.IsNullOrEmpty(M_szTimeSQL) && !string.IsNullOrEmpty(M_szEndTimeSQL))
            {
                // Rows with no RUN_JOB_AFTER are kept even when a window is set, so jobs without a
                // scheduled time still count.
                M_szSQL.Append("			AND		(([RUN_JOB_AFTER] >= '" + M_szTimeSQL + "' AND [RUN_JOB_AFTER] <= '" + M_szEndTimeSQL + "') OR [RUN_JOB_AFTER] IS NULL) " + szNewline);
            }
            M_szSQL.Append("	GROUP BY	[NAME], CAST(RUN_ON_SERVER AS NVARCHAR(MAX)), RUN_ON_QUEUE, CAST(QUEUES AS NVARCHAR(MAX)) " + szNewline);
            // UNION ALL appends rows from GetQueuesJobs with the same column order. The outer
            // GROUP BY then sums them together with the AJS_JOB rows that share a job name, engine
            // and queue.
            M_szSQL.Append("	UNION ALL " + szNewline);
            M_szSQL.Append("	SELECT JOB_NAME, QUEUE_ENGINE, QUEUE, QUEUES, TOTAL, READY, PENDING, RUNNING, ABORTED, COMPLETED, FAILED,  " + szNewline);
            M_szSQL.Append("	       ABENDED, CANCELLED, HELD, PROCESSING, FAILED_TO_START, SUSPENDED, SUBMITTING, GUI_EDITING, DEPENDENCY, OVER_LIMIT, NOT_LICENSED, NEXT_RUN, LAST_RUN " + szNewline);
            // GetQueuesJobs gets the same status list and time bounds as the base branch, so both
            // halves of TEMP are filtered alike.
            M_szSQL.Append("	FROM [GetQueuesJobs]('" + M_szStatusSQL + "', '" + M_szTimeSQL + "', '" + M_szEndTimeSQL + "') " + szNewline);
            M_szSQL.Append(" ) TEMP " + szNewline);
            // LEFT JOIN keeps jobs that have no completed runs with recorded times. Their
            // AVERAGE_EXEC_TIME is NULL and later becomes an empty string.
            M_szSQL.Append(" LEFT JOIN " + szNewline);
            M_szSQL.Append(" (SELECT NAME AS 'JOB_NAME'," + szNewline);
            // Formats the average duration in seconds as zero-padded hh:mm:ss. For example, 3725
            // seconds gives hours 3725/3600=1, minutes 3725%3600/60=2 and seconds 3725%60=5, which
            // produces 01:02:05.
            M_szSQL.Append("        RIGHT( + '0' + CONVERT(VARCHAR(2)," + szNewline);
            M_szSQL.Append("        AVG(EXEC_TIME) / 3600)," + szNewline);
            M_szSQL.Append("         2) + ':' + RIGHT( + '0' + CONVERT(VARCHAR(2)," + szNewline);
            M_szSQL.Append("        AVG(EXEC_TIME) % 3600 / 60)," + szNewline);
            M_szSQL.Append("        2) + ':' + RIGHT( + '0' + CONVERT(VARCHAR(2)," + szNewline);
            M_szSQL.Append("        AVG(EXEC_TIME) % 60)," + szNewline);
            M_szSQL.Append("        2) AS 'AVERAGE_EXEC_TIME' FROM	(" + szNewline);
            // Durations come from current AJS_JOB rows with status 4 and both timestamps present,
            // measured in whole seconds by DATEDIFF.
            M_szSQL.Append(" SELECT  [NAME], [START_TIME], [END_TIME]," + szNewline);
            M_szSQL.Append("        DATEDIFF(SS, [START_TIME], [END_TIME]) AS 'EXEC_TIME' " + szNewline);
            M_szSQL.Append(" FROM	AJS_JOB " + szNewline);
            M_szSQL.Append(" WHERE   [START_TIME] IS NOT NULL AND" + szNewline);
            M_szSQL.Append("        [END_TIME] IS NOT NULL AND	[STATUS] = " + 4 + szNewline);
            // History rows are added by UNION ALL, so a run that appears in both tables is counted
            // twice in the average.
            M_szSQL.Append(" UNION	ALL" + szNewline);
            M_szSQL.Append(" SELECT	[NAME], [START_TIME], [END_TIME]," + szNewline);
            M_szSQL.Append("        DATEDIFF(SS, [START_TIME], [END_TIME]) AS 'EXEC_TIME'" + szNewline);
            M_szSQL.Append(" FROM	AJS_JOB_HISTORY " + szNewline);
            M_szSQL.Append(" WHERE	[START_TIME] IS NOT NULL " + szNewline);
            M_szSQL.Append(" AND" + szNewline);
            M_szSQL.Append("        [END_TIME] IS NOT NULL" + szNewline);
            M_szSQL.Append(" AND" + szNewline);
            M_szSQL.Append("        [STATUS] = " + 4 + szNewline);
            M_szSQL.Append(" AND " + szNewline);
            // The value of g_szHistoryDataLookBackDays is added to the current date as a day
            // offset. Only history rows whose END_TIME falls after that point contribute to the
            // average.
            M_szSQL.Append("        [END_TIME]	>	DATEADD(day, " + g_szHistoryDataLookBackDays + ", GetDate()) " + szNewline);
            M_szSQL.Append("        )" + szNewline);
            M_szSQL.Append("        AS AJS_JOB_ALL" + szNewline);
            M_szSQL.Append(" GROUP BY NAME) TEST " + szNewline);
            // The average is matched by job name only, so every engine and queue row of the same
            // job receives the same value.
            M_szSQL.Append(" ON TEST.JOB_NAME = TEMP.JOB_NAME" + szNewline);
            // WHERE 1=1 lets each optional filter below start with AND, whether or not any earlier
            // filter was added.
            M_szSQL.Append(" WHERE 1=1 ");
            if (!string.IsNullOrEmpty(M_szQueueEngineSQL))
            {
                M_szSQL.Append(" AND " + M_szQueueEngineSQL);
            }
           
            if (!(string.IsNullOrEmpty(M_szJobNameSQL)))
            {
                M_szSQL.Append(" AND " + M_szJobNameSQL + szNewline);
            }
           
            if (!(string.IsNullOrEmpty(M_szJobClassSQL)))
            {
                M_szSQL.Append(" AND " + M_szJobClassSQL + szNewline);
            }
           
            // The allowed-engine expression is placed in parentheses so any OR inside it cannot
            // escape the surrounding AND chain.
            if (!string.IsNullOrEmpty(IN_szAllowedQEList))
            {
                M_szSQL.Append(" AND (" + IN_szAllowedQEList + ") " + szNewline);
            }


            // Groups by the unstripped engine value, matching TEMP. This produces one output row,
            // and one Job, per job name, engine and queue.
            M_szSQL.Append(" GROUP BY	TEMP.JOB_NAME, TEMP.QUEUE_ENGINE, TEMP.QUEUE " + szNewline);
            M_szSQL.Append(" ORDER BY    " + M_szOrderBySql);

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", M_szSQL.ToString());

            // Runs the finished SQL. A null DataSet or one with no tables leaves the result list
            // empty.
            M_objDataSet = DBOperationObj.C1010_GetData(M_szSQL.ToString(), out errmsg);
            
            if (M_objDataSet != null)
            {
                if (M_objDataSet.Tables.Count > 0)
                {
                    for ( l = 0; l < M_objDataSet.Tables[0].Rows.Count; l++)
                    {
                        // Reset for each row. It becomes true only on rows that open a new engine
                        // entry.
                        M_bQEExists = false;

                        // Opens a new engine entry when the engine name differs from the previous
                        // row. It also opens one for every row with an empty engine name whose
                        // queue contains &QM, so each such row stands alone. Rows for the same
                        // engine are merged only if the ORDER BY keeps them adjacent.
                        if (M_szPrevEngName !=  M_objDataSet.Tables[0].Rows[l]["QUEUE_ENGINE"].ToString() ||
                            (M_objDataSet.Tables[0].Rows[l]["QUEUE_ENGINE"].ToString() == string.Empty && M_objDataSet.Tables[0].Rows[l]["QUEUE"].ToString().IndexOf("&QM") != -1))
                        {
                            qe_list = new QUEUE_ENGINE_JOBS();
                            M_szPrevEngName = M_objDataSet.Tables[0].Rows[l]["QUEUE_ENGINE"].ToString();
                            qe_list.name = M_szPrevEngName;
                            M_bQEExists = true; // if the queue_engine already there dont write again
                        }

                        // One Job per result row. Each count is copied as text, and a database
                        // NULL becomes an empty string through ToString.
                        IN_job = new Job();
                        
                        IN_job.job_name = M_objDataSet.Tables[0].Rows[l]["JOB_NAME"].ToString();
                        IN_job.total_count = M_objDataSet.Tables[0].Rows[l]["TOTAL"].ToString();
                        IN_job.completed_count = M_objDataSet.Tables[0].Rows[l]["COMPLETED"].ToString();
                        IN_job.held_count = M_objDataSet.Tables[0].Rows[l]["HELD"].ToString();
                        IN_job.ready_count = M_objDataSet.Tables[0].Rows[l]["READY"].ToString();
                        IN_job.pending_count = M_objDataSet.Tables[0].Rows[l]["PENDING"].ToString();
                        IN_job.running_count = M_objDataSet.Tables[0].Rows[l]["RUNNING"].ToString();
                        IN_job.aborted_count = M_objDataSet.Tables[0].Rows[l]["ABORTED"].ToString();
                        IN_job.failed_count = M_objDataSet.Tables[0].Rows[l]["FAILED"].ToString();
                        IN_job.abended_count = M_objDataSet.Tables[0].Rows[l]["ABENDED"].ToString();
                        IN_job.cancelled_count = M_objDataSet.Tables[0].Rows[l]["CANCELLED"].ToString();
                        IN_job.processing_count = M_objDataSet.Tables[0].Rows[l]["PROCESSING"].ToString();
                        IN_job.failed_to_start_count = M_objDataSet.Tables[0].Rows[l]["FAILED_TO_START"].ToString();
                        IN_job.suspend_count = M_objDataSet.Tables[0].Rows[l]["SUSPENDED"].ToString();
                        IN_job.submitting_count = M_objDataSet.Tables[0].Rows[l]["SUBMITTING"].ToString();
                        IN_job.guieditng_count = M_objDataSet.Tables[0].Rows[l]["GUI_EDITING"].ToString();
                        IN_job.dependency_count = M_objDataSet.Tables[0].Rows[l]["DEPENDENCY"].ToString();
                        IN_job.over_limit_count = M_objDataSet.Tables[0].Rows[l]["OVER_LIMIT"].ToString();
                        IN_job.not_licensed_count = M_objDataSet.Tables[0].Rows[l]["NOT_LICENSED"].ToString();
                        // Both run times go through L1140_FormatDate as raw column values, which
                        // may be DBNull when no matching run exists.
                        IN_job.last_run_time = L1140_FormatDate(M_objDataSet.Tables[0].Rows[l]["LAST_RUN"]);
                        IN_job.next_run_time = L1140_FormatDate(M_objDataSet.Tables[0].Rows[l]["NEXT_RUN"]);
                        IN_job.queue = M_objDataSet.Tables[0].Rows[l]["QUEUE"].ToString();

                        IN_job.average_execution_time = M_objDataSet.Tables[0].Rows[l]["AVERAGE_EXEC_TIME"].ToString();

                        // Adds the job to the current engine entry. Later rows for the same engine
                        // reach the same object through qe_list.
                        qe_list.Jobs.Add(IN_job);

                        // The entry is added to the result only once, on the row that created it.
                        // Jobs added afterwards still appear because the list holds the same
                        // object.
                        if (M_bQEExists == true)
                        {
                            ql_list.Add(qe_list);
                        }
                    }
                }
            }
        }
        catch (Exception E)
        {
            // Errors from SQL building, the database call or row mapping are only logged.
            // Execution then falls through to return the current list.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, E, "Error in L1060_GetQueueEngineJobs");
        }
        finally
        {
            // Clears the local references. ql_list is not touched, so the return value keeps
            // everything collected so far.
            M_szSQL = null;
            DBOperationObj = null;
            M_objDataSet = null;
            qe_list = null;
            IN_job = null;
        }
        // Returns the engine list in query row order. It is empty when the query fails early or
        // returns no rows.
        return ql_list;
    }
    #endregion

}
