/*
 * Looks up jobs in the AJS_JOB table that match a JobFilter and groups the rows by job name into
 * AJS_JOBS entries, each holding its Job rows. It first runs an aggregate query for the average
 * run time of successful jobs, from AJS_JOB and from AJS_JOB_HISTORY rows inside the look-back
 * window. It then builds the main query's WHERE clause from separate fragments (name mask, class
 * mask, run-time window, queue filter, status list) joined with AND. Rows come back sorted by
 * name, so each run of equal names forms one group. In next-instance or last-instance mode only
 * one job per name is kept: the earliest inactive one or the latest run one. Any exception is
 * logged and the list built so far is returned.
 */
using System.Collections.Generic;
using System;
using System.Data.SqlClient;

public partial class Functions
{
    /// <summary>
    /// Returns one AJS_JOBS per job name that has at least one kept row. IN_szQueue and
    /// IN_szQueueEngine choose how queues are matched: "&amp;QM_" in the queue means a
    /// queue-manager search, "(LOCAL)" in the engine means local queues only, and otherwise the
    /// engines in the filter are used.
    /// </summary>
    public List<AJS_JOBS> L1040_GetJobsByJobName(string IN_szJobName, string IN_szQueueEngine, string IN_szQueue, JobFilter IN_objFilter)
    {

        // ds holds the job rows; dsAverageJobTime holds one row per job name with its average run
        // time as HH:MM:SS text.
        System.Data.DataSet ds = null, dsAverageJobTime = null;
        Job objJob = null;
        DBOperation objOPJW = null;
        System.Text.StringBuilder szSQLJW = null;
        System.Text.StringBuilder szSQLAverageRunTime = null;
        // Result list; it is returned even after an exception, holding whatever groups were added
        // before it.
        List<AJS_JOBS> objAJS_JOBS = new List<AJS_JOBS>();
        AJS_JOBS objAJS_Job = null;
        // use string and not StringBuilder since the number of appends is few.
        string szWHERE = string.Empty;
        // Name of the group being filled; it starts empty so the first row opens a new group.
        string szLastJobName = string.Empty;
        string szQueue = string.Empty;
        string szTemp = string.Empty;
        // The WHERE body, assembled from the fragments below with "AND" between the non-empty
        // ones.
        string szTempAdditionalWhere = string.Empty;
        string szTempJobClass = string.Empty;
        string szTempJobStatus = string.Empty;
        // Queue names passed to L1160_QueueMacroFilter for the current engine, or null when none
        // apply.
        string[] szTempQueueEngine = null;
        string szTempSelectedQueue = string.Empty;
        // Comma-joined output of L1160_QueueMacroFilter over all engines; it is split again after
        // the engine loop.
        string szTempQueueMacros = string.Empty;
        string szTempSelectedQueueFilter = string.Empty;
        // True only for the first row of a name, so in the all-rows mode the group is added to the
        // result once.
        bool blnShow = false;
        string szCRLF = "\r\n";
        string szError = string.Empty;
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1040_GetJobsByJobName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueue", IN_szQueue);
        try
        {
            // Cached Find predicates for the two single-instance modes. Lambdas capture the
            // variables and not their values, so a cached predicate still reads the current
            // szLastJobName and its entry in varJobDict.
            System.Predicate<Job> condition = null;
            System.Predicate<Job> condition2 = null;
            szSQLJW = new System.Text.StringBuilder();
            objOPJW = new DBOperation(out szError);
            szSQLAverageRunTime = new System.Text.StringBuilder();
            // Per job name, the run_time of the single job currently kept for it in the
            // next-instance or last-instance mode.
            Dictionary<string, string> varJobDict = new Dictionary<string, string>();
            // A null IN_szQueue throws here, and the catch block then returns an empty list.
            IN_szQueue = IN_szQueue.Replace("amp;", "&");
            //if the IN_szQueue contains '/', get the first part, which will be QM name, and search by QM name.
            if (IN_szQueue.IndexOf("/") != -1)
            {
                // Keeps only the text before the first "/", trimmed; for example "QM1 / Q2"
                // becomes "QM1".
                IN_szQueue = IN_szQueue.Split(new string[] { "/" }, StringSplitOptions.None)[0].Trim();
            }
            if (!string.IsNullOrEmpty(IN_objFilter.JobMasks.JobName))
            {
                // '*' becomes the SQL wildcard '%' and single quotes are doubled; for example
                // "PAY*" gives NAME Like 'PAY%'.
                szWHERE = szWHERE + " NAME Like '" + IN_objFilter.JobMasks.JobName.Replace('*', '%').Replace("'", "''") + "'";
            }
            if (!string.IsNullOrEmpty(IN_objFilter.JobMasks.JobClass))
            {
                szTempJobClass = szTempJobClass + " CLASS Like '" + IN_objFilter.JobMasks.JobClass.Replace('*', '%').Replace("'", "''") + "'";
            }
            // The run-time window applies only when ShowAllJobs is "false". Rows with a null
            // RUN_JOB_AFTER always pass.
            if (IN_objFilter.DateMasks.ShowAllJobs.ToLower() == "false")
            {
                //use run time pass as well.
                if (!string.IsNullOrEmpty(IN_objFilter.DateMasks.StartTime) && !string.IsNullOrEmpty(IN_objFilter.DateMasks.EndTime))
                {
                    // Seconds are appended to the given times, ":00" on the start and ":59" on the
                    // end, so a minute-precision window includes its whole last minute.
                    szTempSelectedQueue = " ([RUN_JOB_AFTER] >= '" + IN_objFilter.DateMasks.StartTime.Replace("'", "''") + ":00'";
                    szTempSelectedQueue += " AND ";
                    szTempSelectedQueue = szTempSelectedQueue + " [RUN_JOB_AFTER] <= '" + IN_objFilter.DateMasks.EndTime.Replace("'", "''") + ":59') OR  [RUN_JOB_AFTER] IS NULL ";
                }
                else
                {
                    if (!string.IsNullOrEmpty(IN_objFilter.DateMasks.StartTime))
                    {
                        szTempSelectedQueue = " [RUN_JOB_AFTER] >= '" + IN_objFilter.DateMasks.StartTime.Replace("'", "''") + ":00' OR  [RUN_JOB_AFTER] IS NULL ";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(IN_objFilter.DateMasks.EndTime))
                        {
                            szTempSelectedQueue = szTempSelectedQueue + " [RUN_JOB_AFTER] <= '" + IN_objFilter.DateMasks.EndTime.Replace("'", "''") + ":59' OR  [RUN_JOB_AFTER] IS NULL ";
                        }
                    }
                }
            }
            // Status list. With both instance flags "false" it is built from the selected
            // statuses; ShowNextJobInstance is checked before ShowLastJobInstance, so if both are
            // "true" the next-instance set wins.
            if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "false" && IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "false")
            {
                foreach (Status objStatus in IN_objFilter.JobStatusMasks.StatusList)
                {
                    int nStatusId;
                    // Only selected entries whose status_id parses as an invariant-culture integer
                    // are used; for example selected ids 1 and 4 give "1,4".
                    if (objStatus.selected.ToLower() == "true" && int.TryParse(Convert.ToString(objStatus.status_id).Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out nStatusId))
                    {
                        if (!string.IsNullOrEmpty(szTempJobStatus))
                        {
                            szTempJobStatus = szTempJobStatus + ",";
                        }
                        szTempJobStatus = szTempJobStatus + nStatusId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }
            else if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "true")
            {
                szTempJobStatus = ((int)JobRunStatus.Inactive).ToString();
            }
            else if (IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "true")
            {
                szTempJobStatus = ((int)JobRunStatus.Inactive).ToString()
                              + "," + ((int)JobRunStatus.Queued).ToString()
                              + "," + ((int)JobRunStatus.Starting).ToString()
                              + "," + ((int)JobRunStatus.Running).ToString()
                              + "," + ((int)JobRunStatus.Success).ToString()
                              + "," + ((int)JobRunStatus.SuccessWith5).ToString()
                              + "," + ((int)JobRunStatus.Failure).ToString()
                              + "," + ((int)JobRunStatus.KilledRemotely).ToString()
                              + "," + ((int)JobRunStatus.Terminated).ToString()
                              + "," + ((int)JobRunStatus.Restart).ToString()
                              + "," + ((int)JobRunStatus.MaxReached).ToString()
                              + "," + ((int)JobRunStatus.Added).ToString()
                              + "," + ((int)JobRunStatus.Waiting).ToString()
                              + "," + ((int)JobRunStatus.InDoubt).ToString()
                              + "," + ((int)JobRunStatus.Expired).ToString();
            }


            // Builds the queue filter as OR-joined clauses, one engine at a time.
            foreach (SchedulingEngine SchedulingEngines in IN_objFilter.QueueEngineMasks.SchedulingEngines)
            {
                // For an engine named "ALL", with no queue-manager and no local search, a single
                // clause matching any "&QM" queue replaces every later engine.
                if (SchedulingEngines.Name == "ALL" && IN_szQueue.IndexOf("&QM_") == -1 && IN_szQueueEngine.IndexOf("(LOCAL)") == -1)
                {
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        OR " + szCRLF;
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "          (( CAST(QUEUES AS NVARCHAR(MAX) ) LIKE '%&QM%'" + szCRLF;
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "         AND RUN_ON_SERVER IS NULL) " + szCRLF;
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        )" + szCRLF;
                    break;
                }

                //if IN_szQueue has '&' , means it has search &QM_M586E2A56500000045........
                if (IN_szQueue.IndexOf("&QM_") == -1 && IN_szQueueEngine.IndexOf("(LOCAL)") == -1)
                {
                    szTempQueueEngine = SchedulingEngines.QueueEngine;
                }
                else if (IN_szQueue.IndexOf("&QM_") != -1)
                {
                    // Splitting on "&QM_" yields the text before the marker and each queue-manager
                    // part after it.
                    szTempQueueEngine = IN_szQueue.Split(new string[] { "&QM_" }, StringSplitOptions.None);
                }
                else
                {
                    szTempQueueEngine = null;
                }
                // The comma goes in before the check below, so an engine that adds no macro text
                // still leaves a separator.
                if (!string.IsNullOrEmpty(szTempQueueMacros))
                {
                    szTempQueueMacros += ",";
                }
                if (szTempQueueEngine != null)
                {
                    szTempQueueMacros += L1160_QueueMacroFilter(szTempQueueEngine);
                }
                // For the configured scheduling engine, each of its queue engines matches either
                // RUN_ON_SERVER directly or a QUEUES line.
                if (SchedulingEngines.Name == g_szSchedulingEngine && IN_szQueue.IndexOf("&QM_") == -1 && IN_szQueueEngine.IndexOf("(LOCAL)") == -1)
                {
                    foreach (string szEngine in SchedulingEngines.QueueEngine)
                    {
                        if (!string.IsNullOrEmpty(szTempSelectedQueueFilter))
                        {
                            szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        OR " + szCRLF;
                        }
                        szTempSelectedQueueFilter = szTempSelectedQueueFilter + "      (RUN_ON_SERVER = '" + szEngine.Replace("'", "''") + "'" + szCRLF;
                        szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        OR " + szCRLF;
                        // A CRLF is prepended to QUEUES, so the LIKE only matches at the start of
                        // a line, and "\\" requires a backslash after the name; for example engine
                        // "SRV1" matches the line "SRV1\Q1" but not "XSRV1\Q1".
                        szTempSelectedQueueFilter = szTempSelectedQueueFilter + "         (((char(13) + char(10) + CAST(QUEUES AS NVARCHAR(MAX)) )) LIKE '%' + (char(13) + char(10)) + '" + szEngine.Replace("'", "''") + "\\%' " + szCRLF;
                        szTempSelectedQueueFilter = szTempSelectedQueueFilter + "         AND RUN_ON_SERVER IS NULL )  " + szCRLF;
                        szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        )" + szCRLF;
                    }
                }
                else if (IN_szQueue.IndexOf("&QM_") != -1)
                {
                    if (!string.IsNullOrEmpty(szTempSelectedQueueFilter))
                    {
                        szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        OR " + szCRLF;
                    }
                    // In a queue-manager search, any job whose QUEUES text contains the adjusted
                    // IN_szQueue is matched.
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "      (QUEUES like '%" + IN_szQueue.Replace("'", "''") + "%'" + szCRLF;
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "         AND RUN_ON_SERVER IS NULL )  " + szCRLF;
                }
                // Local queues are added for the configured engine, and for every "(LOCAL)"
                // search. In a "(LOCAL)" search the loop stops after the first engine, so only the
                // local clause is built.
                if ((SchedulingEngines.Name == g_szSchedulingEngine && IN_szQueue.IndexOf("&QM_") == -1) || IN_szQueueEngine.IndexOf("(LOCAL)") != -1)
                {
                    if (!string.IsNullOrEmpty(szTempSelectedQueueFilter))
                    {
                        szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        OR " + szCRLF;
                    }
                    //Search for local QM search directly.
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "          (( CAST(QUEUES AS NVARCHAR(MAX) ) LIKE  '%(LOCAL)%' " + szCRLF;
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "         AND RUN_ON_SERVER IS NULL )  " + szCRLF;
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        )" + szCRLF;
                    if (IN_szQueueEngine.IndexOf("(LOCAL)") != -1)
                        break;
                }
            }

            // Uses SchedulingEngines[0], so an empty engine list throws here and ends in the catch
            // block.
            if (IN_objFilter.QueueEngineMasks.SchedulingEngines[0].Name != "ALL" && !string.IsNullOrEmpty(szTempQueueMacros) && IN_szQueueEngine.IndexOf("(LOCAL)") == -1)
            {
                string[] strQueueArray = szTempQueueMacros.Split(new string[] { "," }, StringSplitOptions.None);
                foreach (string ms in strQueueArray)
                {
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        OR " + szCRLF;
                    // Each macro piece is inserted as it stands, not quoted, so
                    // L1160_QueueMacroFilter must return SQL expressions. CRLF on both sides of
                    // QUEUES and of the piece makes it match only a whole line of QUEUES.
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "          (( CHAR(13) + CHAR(10) + CAST(QUEUES AS NVARCHAR(MAX) ) + CHAR(13) + CHAR(10) LIKE '%' + ( CHAR(13) + CHAR(10)) + " + ms + " + CHAR(13) + CHAR(10) + '%'";
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "         AND RUN_ON_SERVER IS NULL )  " + szCRLF;
                    szTempSelectedQueueFilter = szTempSelectedQueueFilter + "        )" + szCRLF;
                }
            }

            // Average run time in seconds, formatted as zero-padded HH:MM:SS; for example an
            // average of 3725 s gives 3725/3600 = 1, 3725%3600/60 = 2 and 3725%60 = 5, so
            // "01:02:05".
            szSQLAverageRunTime.Append(" SELECT  NAME AS 'JOB_NAME'," + szCRLF);
            szSQLAverageRunTime.Append("         RIGHT( + '0' + CONVERT(VARCHAR(2)," + szCRLF);
            szSQLAverageRunTime.Append("         AVG(EXEC_TIME) / 3600)," + szCRLF);
            szSQLAverageRunTime.Append("" + 2 + ") + ':' + RIGHT( + '0' + CONVERT(VARCHAR(2)," + szCRLF);
            szSQLAverageRunTime.Append("         AVG(EXEC_TIME) % 3600 / 60)," + szCRLF);
            szSQLAverageRunTime.Append("         " + 2 + ") + ':' + RIGHT( + '0' + CONVERT(VARCHAR(2)," + szCRLF);
            szSQLAverageRunTime.Append("         AVG(EXEC_TIME) % 60)," + szCRLF);
            szSQLAverageRunTime.Append("         " + 2 + ") AS 'AVERAGE_EXEC_TIME' FROM\t(" + szCRLF);
            szSQLAverageRunTime.Append(" SELECT  [NAME], [START_TIME], [END_TIME]," + szCRLF);
            // Only rows with both times and a Success status are counted, and DATEDIFF gives their
            // run length in seconds.
            szSQLAverageRunTime.Append("         DATEDIFF(SS, [START_TIME], [END_TIME]) AS 'EXEC_TIME' FROM\tAJS_JOB" + szCRLF);
            szSQLAverageRunTime.Append(" WHERE   [START_TIME] IS NOT NULL AND" + szCRLF);
            szSQLAverageRunTime.Append("         [END_TIME] IS NOT NULL AND\t[STATUS] = " + (int)JobRunStatus.Success + szCRLF);
            szSQLAverageRunTime.Append(" UNION\tALL" + szCRLF);
            szSQLAverageRunTime.Append(" SELECT\t[NAME], [START_TIME], [END_TIME]," + szCRLF);
            szSQLAverageRunTime.Append("         DATEDIFF(SS, [START_TIME], [END_TIME]) AS 'EXEC_TIME'" + szCRLF);
            szSQLAverageRunTime.Append(" FROM\tAJS_JOB_HISTORY " + szCRLF);
            szSQLAverageRunTime.Append(" WHERE\t[START_TIME] IS NOT NULL " + szCRLF);
            szSQLAverageRunTime.Append(" AND" + szCRLF);
            szSQLAverageRunTime.Append("         [END_TIME] IS NOT NULL" + szCRLF);
            szSQLAverageRunTime.Append(" AND" + szCRLF);
            szSQLAverageRunTime.Append("         [STATUS] = " + (int)JobRunStatus.Success + szCRLF);
            szSQLAverageRunTime.Append(" AND" + szCRLF);
            // History rows count only if END_TIME is later than the current date shifted by
            // g_szHistoryDataLookBackDays days.
            szSQLAverageRunTime.Append("         [END_TIME]\t>\tDATEADD(day, " + g_szHistoryDataLookBackDays + ", GetDate()) " + szCRLF);
            szSQLAverageRunTime.Append("         )" + szCRLF);
            szSQLAverageRunTime.Append("         AS AJS_JOB_ALL" + szCRLF);
            szSQLAverageRunTime.Append(" GROUP BY NAME" + szCRLF);
            szSQLAverageRunTime.Append(" ORDER BY NAME ASC");
            // A null result is handled in the row loop by leaving average_execution_time unset.
            dsAverageJobTime = objOPJW.C1010_GetData(szSQLAverageRunTime.ToString(), out szError);

            szSQLJW.Append(" SELECT  [PCKEY],[CREATE_TIME],[NAME],[JOBNUMBER],[CLASS]," + szCRLF);
            szSQLJW.Append("       [RUN_JOB_AFTER],[RUN_ON_SERVER],[QUEUES],[RUN_ON_QUEUE], " + szCRLF);
            // STATUS is returned as text. A job that uses a file, job or ODBC dependency, is
            // waiting on it and is in none of the four excluded states gets the WaitDependency
            // value and "_" prefixed to its status. The last-instance check below looks for that
            // prefix.
            szSQLJW.Append("       (CASE WHEN (\t(((USE_FILE_DEPENDENCY = 1 OR [USE_JOB_DEPENDENCY] = 1 OR [USE_ODBC_DEPENDENCY] = 1)  AND [WAIT_DEPENDENCY] = 1) AND  (STATUS <> " + (int)JobRunStatus.Deactivated + " AND STATUS <> " + (int)JobRunStatus.Restart + " AND STATUS <> " + (int)JobRunStatus.Success + " AND STATUS <> " + (int)JobRunStatus.Starting + ")))" + szCRLF);
            szSQLJW.Append("       THEN '" + (int)JobRunStatus.WaitDependency + "_' + CAST([STATUS] AS VARCHAR(MAX))  ELSE CAST([STATUS] AS VARCHAR(MAX)) END ) AS  [STATUS], " + szCRLF);
            // RETURN_CODE shows EXITCODE for Success, and for SuccessWith5, Running, Failure or
            // Restart only when it is non-zero; otherwise it is empty.
            szSQLJW.Append("       (CASE WHEN ([STATUS] = " + (int)JobRunStatus.Success + " ) OR ([STATUS] IN (" + (int)JobRunStatus.SuccessWith5 + ", " + (int)JobRunStatus.Running + ", " + (int)JobRunStatus.Failure + ", " + (int)JobRunStatus.Restart + ") AND [EXITCODE] != 0) " + szCRLF);
            szSQLJW.Append("       THEN CAST([EXITCODE] AS VARCHAR(MAX)) " + szCRLF);
            szSQLJW.Append("       ELSE '' END)  AS 'RETURN_CODE' " + szCRLF);
            szSQLJW.Append(" FROM AJS_JOB  " + szCRLF);
            if (!string.IsNullOrEmpty(szWHERE))
            {
                if (!string.IsNullOrEmpty(szTempAdditionalWhere))
                {
                    szTempAdditionalWhere = szTempAdditionalWhere + "        AND ";
                }
                szTempAdditionalWhere = szTempAdditionalWhere + " " + szWHERE + szCRLF;
            }
            if (!string.IsNullOrEmpty(szTempJobClass))
            {
                if (!string.IsNullOrEmpty(szTempAdditionalWhere))
                {
                    szTempAdditionalWhere = szTempAdditionalWhere + "        AND ";
                }
                szTempAdditionalWhere = szTempAdditionalWhere + " " + szTempJobClass + szCRLF;
            }
            if (!string.IsNullOrEmpty(szTempSelectedQueue))
            {
                if (!string.IsNullOrEmpty(szTempAdditionalWhere))
                {
                    szTempAdditionalWhere = szTempAdditionalWhere + "        AND ";
                }
                // The time window contains a top-level OR for null run times, so the parentheses
                // keep it from breaking the AND chain.
                szTempAdditionalWhere = szTempAdditionalWhere + " (" + szTempSelectedQueue + ")" + szCRLF;
            }
            if (!string.IsNullOrEmpty(szTempSelectedQueueFilter))
            {
                if (!string.IsNullOrEmpty(szTempAdditionalWhere))
                {
                    szTempAdditionalWhere = szTempAdditionalWhere + "        AND ";
                }
                // The queue clauses are OR-joined, so they are parenthesised for the same reason.
                szTempAdditionalWhere = szTempAdditionalWhere + " (" + szTempSelectedQueueFilter + ")" + szCRLF;
            }
            if (!string.IsNullOrEmpty(szTempJobStatus))
            {
                if (!string.IsNullOrEmpty(szTempAdditionalWhere))
                {
                    szTempAdditionalWhere = szTempAdditionalWhere + "        AND ";
                }
                szTempAdditionalWhere = szTempAdditionalWhere + "  STATUS IN\t (" + szTempJobStatus + ")" + szCRLF;
                if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "true")
                {
                    // In next-instance mode, also requires a run time not yet passed unless the
                    // status differs from Starting.
                    szTempAdditionalWhere = szTempAdditionalWhere + "  AND ([RUN_JOB_AFTER]\t>=\tGETDATE() OR STATUS <> " + (int)JobRunStatus.Starting + ")" + szCRLF;
                }
            }
            if (!string.IsNullOrEmpty(szTempAdditionalWhere))
            {
                szSQLJW.Append(" WHERE " + szTempAdditionalWhere.Trim());
            }
            // Sorting by name is what lets the loop below group rows by comparing each name with
            // the previous one.
            szSQLJW.Append(szCRLF + " ORDER BY NAME ASC");
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQLJW4", szSQLJW.ToString());
            ds = objOPJW.C1010_GetData(szSQLJW.ToString(), out szError);

            if (ds != null && ds.Tables.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    blnShow = false;

                    // A new name starts a new group object. Rows of the same name reuse objAJS_Job
                    // even if it was never added to the result.
                    if (szLastJobName != ds.Tables[0].Rows[i]["NAME"].ToString())
                    {
                        objAJS_Job = new AJS_JOBS();
                        szLastJobName = ds.Tables[0].Rows[i]["NAME"].ToString();
                        objAJS_Job.name = szLastJobName;
                        blnShow = true;
                    }

                    objJob = new Job();
                    objJob.pckey = ds.Tables[0].Rows[i]["PCKEY"].ToString();
                    objJob.create_time = ds.Tables[0].Rows[i]["CREATE_TIME"].ToString();
                    szTemp = ds.Tables[0].Rows[i]["JOBNUMBER"].ToString();
                    // The raw JOBNUMBER text is reformatted by L2140_GetJobNumber before it is
                    // stored.
                    szTemp = L2140_GetJobNumber(szTemp);
                    objJob.job_number = szTemp;
                    objJob.job_class = ds.Tables[0].Rows[i]["CLASS"].ToString();
                    objJob.status = ds.Tables[0].Rows[i]["STATUS"].ToString();
                    objJob.run_time = ds.Tables[0].Rows[i]["RUN_JOB_AFTER"].ToString();
                    szQueue = ds.Tables[0].Rows[i]["RUN_ON_SERVER"].ToString();
                    // A job bound to a server shows as server/queue; otherwise its QUEUES text is
                    // shown. For example RUN_ON_SERVER "SRV1" and RUN_ON_QUEUE "Q1" give
                    // "SRV1/Q1", and QUEUES "A\B" + CRLF + "C\D" gives "A/B C/D".
                    if (string.IsNullOrEmpty(szQueue))
                    {
                        szQueue = ds.Tables[0].Rows[i]["QUEUES"].ToString();
                    }
                    else
                    {
                        szQueue = szQueue + "\\" + ds.Tables[0].Rows[i]["RUN_ON_QUEUE"].ToString();
                    }
                    szQueue = szQueue.Replace("\\", "/");
                    szQueue = szQueue.Replace("\r\n", " ");
                    objJob.queue = szQueue.Trim();
                    if (dsAverageJobTime != null && dsAverageJobTime.Tables.Count > 0)
                    {
                        // Linear scan of the averages for each row. Names are grouped in that
                        // query, so at most one row matches.
                        for (int j = 0; j < dsAverageJobTime.Tables[0].Rows.Count; j++)
                        {
                            if (objAJS_Job.name == dsAverageJobTime.Tables[0].Rows[j]["JOB_NAME"].ToString())
                            {
                                objJob.average_execution_time = dsAverageJobTime.Tables[0].Rows[j]["AVERAGE_EXEC_TIME"].ToString();
                            }
                        }
                    }
                    objJob.return_code = ds.Tables[0].Rows[i]["RETURN_CODE"].ToString();


                    // Next-instance mode keeps only inactive rows and, per name, the one with the
                    // earliest run time.
                    if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "true" && objJob.status == ((int)JobRunStatus.Inactive).ToString())
                    {
                        if (varJobDict.ContainsKey(szLastJobName))
                        {
                            // Replaces the kept job when the stored time is later than or equal to
                            // the new one, so among equal times the later row wins; for example
                            // with 10:00 kept, a 09:00 row replaces it and an 11:00 row is
                            // ignored.
                            if (!string.IsNullOrEmpty(objJob.run_time) && !string.IsNullOrEmpty(varJobDict[szLastJobName]) &&
                                Convert.ToDateTime(varJobDict[szLastJobName]) >= Convert.ToDateTime(objJob.run_time))
                            {
                                Predicate<Job> condition1 = condition;
                                if (condition1 == null)
                                {
                                    condition1 = condition = ((Job Items) =>
                                    {
                                        return (Items.run_time == varJobDict[szLastJobName]);
                                    });
                                }
                                // The kept job is found by its run time, the one stored in
                                // varJobDict.
                                Job existingJob = objAJS_Job.Jobs.Find(condition1);
                                objAJS_Job.Jobs.Remove(existingJob);
                                AJS_JOBS existingJobs = objAJS_JOBS.Find(Items =>
                                {
                                    return (Items.name == objAJS_Job.name);
                                });
                                // The group is removed and re-added around the job swap. Rows
                                // arrive sorted by name, so the current group is the last one
                                // added and the list order does not change.
                                objAJS_JOBS.Remove(existingJobs);
                                objAJS_Job.Jobs.Add(objJob);
                                objAJS_JOBS.Add(objAJS_Job);
                                varJobDict[szLastJobName] = objJob.run_time;
                            }
                        }
                        else
                        {
                            varJobDict.Add(szLastJobName, objJob.run_time);
                            objAJS_Job.Jobs.Add(objJob);
                            objAJS_JOBS.Add(objAJS_Job);
                        }
                    }
                    else if (IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "true" &&
                            (objJob.status == ((int)JobRunStatus.Running).ToString() ||
                            objJob.status == ((int)JobRunStatus.Success).ToString() ||
                            objJob.status == ((int)JobRunStatus.SuccessWith5).ToString() ||
                            objJob.status == ((int)JobRunStatus.Failure).ToString() ||
                            objJob.status == ((int)JobRunStatus.KilledRemotely).ToString() ||
                            objJob.status == ((int)JobRunStatus.Restart).ToString() ||
                            objJob.status.IndexOf(((int)JobRunStatus.WaitDependency).ToString() + "_") != -1))
                    {
                        if (varJobDict.ContainsKey(szLastJobName))
                        {
                            DateTime runTime = Convert.ToDateTime(objJob.run_time);
                            DateTime tempTime = Convert.ToDateTime(varJobDict[szLastJobName]);
                            // Replaces the kept job when the new run time is equal or later; for
                            // example with 10:00 kept, an 11:00 row replaces it.
                            if (tempTime <= runTime)
                            {
                                Predicate<Job> condition1 = condition2;
                                if (condition1 == null)
                                {
                                    condition1 = condition2 = delegate (Job Items)
                                    {
                                        return (Items.run_time == varJobDict[szLastJobName]);
                                    };
                                }
                                Job existingJob = objAJS_Job.Jobs.Find(condition1);
                                objAJS_Job.Jobs.Remove(existingJob);
                                AJS_JOBS existingJobs = objAJS_JOBS.Find(Items =>
                                {
                                    return (Items.name == objAJS_Job.name);
                                });
                                objAJS_JOBS.Remove(existingJobs);
                                objAJS_Job.Jobs.Add(objJob);
                                objAJS_JOBS.Add(objAJS_Job);
                                varJobDict[szLastJobName] = objJob.run_time;
                            }
                        }
                        else
                        {
                            // The first qualifying row of a name is kept only if it has a run
                            // time, since later rows are compared by converting it to a DateTime.
                            if (objJob.run_time != "" && objJob.run_time != null)
                            {
                                varJobDict.Add(szLastJobName, objJob.run_time);
                                objAJS_Job.Jobs.Add(objJob);
                                objAJS_JOBS.Add(objAJS_Job);
                            }
                        }
                    }
                    else if (IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "false" && IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "false")
                    {
                        objAJS_Job.Jobs.Add(objJob);
                        if (blnShow)
                        {
                            objAJS_JOBS.Add(objAJS_Job);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged; the caller gets the partial list and no error indication.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1040_GetJobsByJobName");
        }
        finally
        {
            ds = null;
            objJob = null;
            objOPJW = null;
            szSQLJW = null;
            objAJS_Job = null;
        }
        // Returned in every case: empty if the failure came before the row loop, otherwise holding
        // the groups built up to that point.
        return objAJS_JOBS;
    }
}
