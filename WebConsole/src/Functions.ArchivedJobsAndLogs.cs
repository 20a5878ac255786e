/*
 * Reads archived batch-job records and job log files for the web console, checks which pckeys a
 * user may act on, and loads alert settings for a pckey. L2120_GetArchivedJobsListAsJson drives
 * the list view. It calls L2130_GetArchivedJobs, which limits rows in SQL by an idcounter range
 * and by queue engine. L2120 then applies the rest of the XML filter as a DataView row filter,
 * sorts, counts, pages and writes the JSON by hand, using L2140_GetJobNumber for job numbers. Log
 * text is read either from the archive JobLog folder under the home directory, or from a path that
 * L2140_GetJobLogPath looks up for a live job. Every method logs through the shared objLog field
 * and catches its own exceptions; most of them report problems through an out string, where "No
 * records" marks an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.IO;
using LANRIMEX;
using System.Text;



public partial class Functions
{    
    /// <summary>
    /// Method to get Archived Jobs List
    /// </summary>
    /// <param name="IN_iMinPCKey">Minimum PCKey</param>
    /// <param name="IN_iMaxPCKey">Maximum PCKey</param>
    /// <param name="IN_szSortBy">Sort By</param>
    /// <param name="IN_szSortOrder">Sort Order</param>
    /// <param name="IN_iPageSize">Page Size</param>
    /// <param name="IN_iPageNumber">Page Number</param>
    /// <param name="IN_szFilter">Filter</param>
    /// <param name="OUT_szError">Error Message</param>
    /// <returns>List of Archived Jobs in JSON String</returns>
    public string L2120_GetArchivedJobsListAsJson(Int64 IN_iMinPCKey, Int64 IN_iMaxPCKey, string IN_szSortBy,
        string IN_szSortOrder, int IN_iPageSize, int IN_iPageNumber, string IN_szFilter, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2120_GetArchivedJobsListAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iMinPCKey", IN_iMinPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iMaxPCKey", IN_iMaxPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortBy", IN_szSortBy);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortOrder", IN_szSortOrder);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPageSize", IN_iPageSize.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPageNumber", IN_iPageNumber.ToString());
        
        DataSet objData = null;
        DataTable dtTable = null;
        DataView objDataView = null;
        StringBuilder objJSON = new StringBuilder();
        JobFilter objJobFilter = new JobFilter();
        // Counters for paging and for the summary totals; iCount is reused later as the JSON
        // element counter.
        int iTotalRecords = 0;
        int iPageNo = 0;
        int iPageSize = 0;
        int iTotalPages = 0;
        int iMinRow = 0;
        int iMaxRow = 0;
        int iCount = 0;
        int iFinishedJobs = 0;
        int iAbndJobs = 0;
        string[] arrQueueEngine;
        string szJobNumber = string.Empty;
        OUT_szError = string.Empty;
        string szJobStatus = string.Empty;
        string szRowFilter = string.Empty;
        string szStatus = string.Empty;
        
        // Starts as an empty array so the variable is always assigned.
        arrQueueEngine = new string[0];
        try
        {
            objData = new DataSet();
            objDataView = new DataView();
            // Both bounds must be positive. Otherwise the method returns an empty string with no
            // error, for example when IN_iMinPCKey is 0.
            if (IN_iMinPCKey > 0 && IN_iMaxPCKey > 0)
            {
                // The pckey range and the queue-engine part of the filter are applied in SQL by
                // L2130. The same filter XML is parsed again below for the columns that are
                // filtered in memory.
                objData = L2130_GetArchivedJobs(IN_iMinPCKey, IN_iMaxPCKey, IN_szFilter, out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    if (objData != null && objData.Tables.Count > 0 && objData.Tables[0].Rows.Count > 0)
                    {
                        // The INDEX column is added before the view is made so that ToTable copies
                        // it. It later holds each row's 1-based position in filtered and sorted
                        // order, which drives paging.
                        objData.Tables[0].Columns.Add("INDEX", typeof(System.Int32));

                        objDataView = objData.Tables[0].DefaultView;                        

                        //Create Filter Condition//
                        if (!string.IsNullOrEmpty(IN_szFilter))
                        {
                            // The filter XML is parsed into a JobFilter. The row filter string
                            // built below uses DataView expression syntax, not SQL.
                            objJobFilter = JobFilter.FromXmlString(IN_szFilter);
                            
                            // With no scheduling engines and ServerStatus "0", this clause can
                            // never be true, so every row is excluded.
                            if (objJobFilter.QueueEngineMasks.SchedulingEngines == null && objJobFilter.QueueEngineMasks.ServerStatus == "0")
                            {
                                szRowFilter += " ([AQM_SERVER_QUEUE] = '' AND [AQM_SERVER_QUEUE] <> '') ";
                            }

                            if (!string.IsNullOrEmpty(objJobFilter.JobMasks.JobName))
                            {
                                if (!string.IsNullOrEmpty(szRowFilter))
                                {
                                    szRowFilter += " AND ";
                                }

                                // A name that starts or ends with '*' becomes a LIKE pattern;
                                // DataView LIKE accepts '*' as a wildcard only at the start or
                                // end. "PAY*" matches "PAYROLL", while "A*B" falls to the equality
                                // branch and matches only the literal text "A*B". Single quotes
                                // are doubled so the value stays inside its quoted literal.
                                if (objJobFilter.JobMasks.JobName.Substring(objJobFilter.JobMasks.JobName.Length - 1).Equals("*")
                                    || objJobFilter.JobMasks.JobName.Substring(0, 1).Equals("*"))
                                {
                                    szRowFilter += " [JOB_NAME] LIKE '" + objJobFilter.JobMasks.JobName.Replace("'", "''") + "' ";
                                }
                                else
                                {
                                    szRowFilter += " [JOB_NAME] = '" + objJobFilter.JobMasks.JobName.Replace("'", "''") + "' ";
                                }
                            }

                            if (!string.IsNullOrEmpty(objJobFilter.JobMasks.JobClass))
                            {
                                if (!string.IsNullOrEmpty(szRowFilter))
                                {
                                    szRowFilter += " AND ";
                                }

                                // Same wildcard rule as the job name, applied to the job class
                                // column.
                                if (objJobFilter.JobMasks.JobClass.Substring(objJobFilter.JobMasks.JobClass.Length - 1).Equals("*")
                                    || objJobFilter.JobMasks.JobClass.Substring(0, 1).Equals("*"))
                                {
                                    szRowFilter += " [JOB_CLASS] LIKE '" + objJobFilter.JobMasks.JobClass.Replace("'", "''") + "' ";
                                }
                                else
                                {
                                    szRowFilter += " [JOB_CLASS] = '" + objJobFilter.JobMasks.JobClass.Replace("'", "''") + "' ";
                                }
                            }
                            

                            // Each selected status id maps to a group of JOB_STATUS values: 1 is
                            // Ended, 5 is Failed to Start, 2 is the aborted group, and 8 is every
                            // status outside those groups. The selected flag is compared as the
                            // string "true". Groups are joined with OR inside one set of
                            // parentheses. For example, ids 1 and 2 give "( [JOB_STATUS] IN
                            // ('Ended') OR [JOB_STATUS] IN ('Aborted', ...) )".
                            if (objJobFilter.JobStatusMasks.StatusList != null)
                            {
                                if (!string.IsNullOrEmpty(szRowFilter))
                                {
                                    szRowFilter += " AND ";
                                }

                                szRowFilter += " ( ";
                                foreach (Status objStatus in objJobFilter.JobStatusMasks.StatusList)
                                {
                                    if (!string.IsNullOrEmpty(objStatus.id) && objStatus.selected == "true")
                                    {
                                        if (!string.IsNullOrEmpty(szStatus))
                                        {
                                            szStatus += " OR ";
                                        }

                                        if (objStatus.id == "1" && objStatus.selected == "true")
                                        {
                                            szStatus += " [JOB_STATUS] IN ('Ended') ";
                                        }
                                        if (objStatus.id == "5" && objStatus.selected == "true")
                                        {
                                            szStatus += " [JOB_STATUS] IN ('Failed to Start') ";
                                        }
                                        if (objStatus.id == "2" && objStatus.selected == "true")
                                        {
                                            szStatus += " [JOB_STATUS] IN ('Aborted', 'Abended', 'Purged', 'Failed') ";
                                        }
                                        if (objStatus.id == "8" && objStatus.selected == "true")
                                        {
                                            szStatus += " [JOB_STATUS] NOT IN ('Ended', 'Failed to Start', 'Failed', 'Aborted', 'Abended', 'Purged')";
                                        }
                                    }
                                }
                                szStatus += " ) ";
                                szRowFilter += szStatus;
                            }
                            else
                            {
                                // When the filter has no status list, only rows whose JOB_STATUS
                                // is an empty string pass.
                                if (!string.IsNullOrEmpty(szRowFilter))
                                {
                                    szRowFilter += " AND ";
                                }

                                szRowFilter += " ( [JOB_STATUS] = '' ) ";
                            }


                            // When ShowAllJobs is "false", rows are limited to the start–end
                            // window on original_job_time. Rows with a null original_job_time
                            // (empty or 'Operator' job_time, as computed in L2130's SQL) always
                            // pass. Dates are parsed with Convert.ToDateTime and written as
                            // MM/dd/yyyy HH:mm between # marks, which DataView reads as date
                            // literals.
                            if (objJobFilter.DateMasks.ShowAllJobs == "false")
                            {
                                if (!string.IsNullOrEmpty(szRowFilter))
                                {
                                    szRowFilter += " AND ";
                                }                                

                                szRowFilter += " (   ([original_job_time] IS NULL) OR   ([original_job_time] >= #" + Convert.ToDateTime(objJobFilter.DateMasks.StartTime).ToString("MM/dd/yyyy HH:mm") + "#    AND [original_job_time] <= #" + Convert.ToDateTime(objJobFilter.DateMasks.EndTime).ToString("MM/dd/yyyy HH:mm") + "# )  ) ";
                            }

                            

                            // The sort is applied only when a filter was supplied; otherwise rows
                            // keep the job_name order from L2130's SQL. IN_szSortBy must name a
                            // column of the table and IN_szSortOrder must be ASC or DESC. An
                            // invalid value throws, and the catch below turns it into OUT_szError.
                            objDataView.RowFilter = szRowFilter;
                            objDataView.Sort = IN_szSortBy + " " + IN_szSortOrder;
                        }

                        // ToTable copies the filtered rows in sorted order, so numbering the copy
                        // gives positions that match the requested sort.
                        dtTable = objDataView.ToTable();
                        iPageNo = IN_iPageNumber;
                        iPageSize = IN_iPageSize;
                        iTotalRecords = objDataView.Count;
                        // The page count is rounded up. For 45 records with page size 20, 45/20 =
                        // 2.25, so there are 3 pages. A page size of 0 makes the decimal division
                        // throw DivideByZeroException, which is reported through OUT_szError.
                        iTotalPages = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(iTotalRecords) / Convert.ToDecimal(iPageSize)));
                        // A page past the end falls back to page 1; for 3 pages, a request for
                        // page 5 shows page 1.
                        if (iPageNo > iTotalPages)
                        {
                            iPageNo = 1;
                        }
                        // iMinRow and iMaxRow bound the page by INDEX. Page 2 of size 20 gives 20
                        // and 40, which selects INDEX 21 through 40.
                        iMinRow = iPageSize * (iPageNo - 1);
                        iMaxRow = iPageSize * (iPageNo);


                        // INDEX is 1-based so that the "> iMinRow AND <= iMaxRow" window below
                        // covers exactly one page.
                        for (iCount = 0; iCount < dtTable.Rows.Count; iCount++)
                        {
                            dtTable.Rows[iCount]["INDEX"] = iCount + 1;
                        }

                        objDataView = dtTable.DefaultView;

                        //Finished Jobs//
                        objDataView.RowFilter = "job_status IN ('Ended', 'Failed')";
                        // Both totals are counted over all filtered rows, not just the current
                        // page. 'Failed' counts as finished, while 'Cancelled' counts only toward
                        // the abended total.
                        iFinishedJobs = objDataView.Count;
                        objDataView.RowFilter = string.Empty;
                        objDataView.RowFilter = "job_status IN ('Failed to Start', 'Aborted', 'Abended', 'Cancelled', 'Purged')";
                        iAbndJobs = objDataView.Count;
                        objDataView.RowFilter = string.Empty;
                        // Clearing the previous filter and applying the INDEX window keeps only
                        // the rows of the chosen page.
                        objDataView.RowFilter = "INDEX > " + iMinRow + " AND INDEX <= " + iMaxRow;

                        dtTable = objDataView.ToTable();
                        
                        //Create Json String//
                        if (dtTable.Rows.Count == 0)
                        {
                            // An empty page is reported as "No records" with an empty result. Page
                            // 0 ends here, because its window is INDEX > -pageSize AND INDEX <= 0.
                            OUT_szError = "No records";
                            return string.Empty;
                        }

                        // The JSON is written by hand. Text columns go through
                        // L1000_EscapeJsonString, while pckey and time_zone are written as they
                        // are. Every value is emitted as a JSON string.
                        objJSON.Append("{");
                        objJSON.Append("\"finished_jobs\":" + iFinishedJobs + ",");
                        objJSON.Append("\"abended_jobs\":" + iAbndJobs + ",");                        
                        objJSON.Append("\"total_jobs\":" + iTotalRecords + ",");
                        objJSON.Append("\"archived_jobs\":[");
                        iCount = 0;
                        foreach (DataRow objDataRow in dtTable.Rows)
                        {
                            // A comma goes before every element except the first, so the array
                            // never has a trailing comma.
                            if (iCount > 0)
                            {
                                objJSON.Append(",");
                            }

                            // Status and number are read once up front. A DBNull value becomes an
                            // empty string through ToString, which is why the status check below
                            // uses IsNullOrEmpty.
                            szJobStatus = objDataRow["job_status"].ToString();
                            szJobNumber = objDataRow["job_number"].ToString();

                            objJSON.Append("{");
                            if (!DBNull.Value.Equals(objDataRow["pckey"]))
                                objJSON.Append("\"pckey\":\"" + objDataRow["pckey"].ToString() + "\",");
                            else
                                objJSON.Append("\"pckey\":\"\",");

                            if (!DBNull.Value.Equals(objDataRow["job_name"]))
                                objJSON.Append("\"name\":\"" + L1000_EscapeJsonString(objDataRow["job_name"].ToString()) + "\",");
                            else
                                objJSON.Append("\"name\":\"\",");

                            if (!DBNull.Value.Equals(objDataRow["job_number"]))                            
                            {
                                // Job numbers above zero are formatted by L2140_GetJobNumber, and
                                // zero or negative numbers give an empty string. A non-numeric
                                // value makes Convert.ToInt32 throw, which aborts the whole list
                                // through the catch.
                                if (Convert.ToInt32(szJobNumber) > 0)
                                {
                                    szJobNumber = L2140_GetJobNumber(szJobNumber);
                                    objJSON.Append("\"number\":\"" + szJobNumber + "\",");
                                }
                                else
                                {
                                    objJSON.Append("\"number\":\"\",");
                                }
                            }
                            else
                                objJSON.Append("\"number\":\"\",");

                            if (!DBNull.Value.Equals(objDataRow["job_class"]))
                                objJSON.Append("\"job_class\":\"" + L1000_EscapeJsonString(objDataRow["job_class"].ToString()) + "\",");
                            else
                                objJSON.Append("\"job_class\":\"\",");

                            // A time is written only if it contains '/' or equals "Operator" in
                            // any letter case; anything else becomes an empty string. "Operator"
                            // is written as stored. Other values are passed to L1140_FormatDate
                            // with the output format "d MMM yyyy HH:mm" and the input format
                            // "MM/dd/yyyy HH:mm".
                            if (!DBNull.Value.Equals(objDataRow["job_time"]) && (objDataRow["job_time"].ToString().IndexOf("/") > -1 || objDataRow["job_time"].ToString().ToUpper() == "OPERATOR"))
                            {
                                if (objDataRow["job_time"].ToString().ToUpper().Equals("OPERATOR"))
                                {
                                    objJSON.Append("\"time\":\"" + L1000_EscapeJsonString(objDataRow["job_time"].ToString()) + "\",");
                                }
                                else
                                {
                                    // reformat date properly
                                    objJSON.Append("\"time\":\"" + L1000_EscapeJsonString(L1140_FormatDate(objDataRow["job_time"], "d MMM yyyy HH:mm", "MM/dd/yyyy HH:mm")) + "\",");
                                }
                            }
                            else
                                objJSON.Append("\"time\":\"\",");

                            if (!DBNull.Value.Equals(objDataRow["timezone"]))
                                objJSON.Append("\"time_zone\":\"" + objDataRow["timezone"].ToString() + "\",");
                            else
                                objJSON.Append("\"time_zone\":\"\",");

                            if (!string.IsNullOrEmpty(szJobStatus))
                                objJSON.Append("\"status\":\"" + L1000_EscapeJsonString(szJobStatus) + "\",");
                            else
                                objJSON.Append("\"status\":\"\",");

                            if (!DBNull.Value.Equals(objDataRow["aqm_server_queue"]))
                                objJSON.Append("\"server_queue\":\"" + L1000_EscapeJsonString(objDataRow["aqm_server_queue"].ToString()) + "\",");
                            else
                                objJSON.Append("\"server_queue\":\"\",");

                            if (!DBNull.Value.Equals(objDataRow["cpu"]))
                                objJSON.Append("\"cpu\":\"" + L1000_EscapeJsonString(objDataRow["cpu"].ToString()) + "\",");
                            else
                                objJSON.Append("\"cpu\":\"\",");

                            // return_code comes from L2130's SQL, which fills it only for Ended,
                            // Aborted and Failed jobs and leaves it empty otherwise.
                            if (!DBNull.Value.Equals(objDataRow["return_code"]))
                                objJSON.Append("\"return_code\":\"" + L1000_EscapeJsonString(objDataRow["return_code"].ToString()) + "\",");
                            else
                                objJSON.Append("\"return_code\":\"\",");

                            // job_log is the last property, so it is written without a trailing
                            // comma.
                            if (!DBNull.Value.Equals(objDataRow["job_log"]))
                                objJSON.Append("\"job_log\":\"" + L1000_EscapeJsonString(objDataRow["job_log"].ToString()) + "\"");
                            else
                                objJSON.Append("\"job_log\":\"\"");

                            objJSON.Append("}");
                            iCount++;
                        }                        
                        objJSON.Append("]");
                        objJSON.Append("}");
                    }
                    else
                    {
                        // An empty result from L2130 with no error is still reported as "No
                        // records". In that case the returned JSON is empty.
                        OUT_szError = "No records";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception puts its message in OUT_szError. The method then still returns
            // whatever JSON had been appended before the failure, which may be an incomplete
            // document.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2120_GetArchivedJobsListAsJson");
            OUT_szError = ex.Message;
        }
        finally
        {
            objData = null;
            objDataView = null;
        }
        return objJSON.ToString();
    }

    /// <summary>
    /// Method to Get Archived Jobs
    /// </summary>
    /// <param name="IN_iMinPCKey">Minimum PCKey</param>
    /// <param name="IN_iMaxPCKey">Maximum PCKey</param>
    /// <param name="IN_szFilter">Filter</param>
    /// <param name="OUT_szError">Error Message</param>
    /// <returns>Data Set</returns>
    public DataSet L2130_GetArchivedJobs(Int64 IN_iMinPCKey, Int64 IN_iMaxPCKey, string IN_szFilter, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2130_GetArchivedJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iMinPCKey", IN_iMinPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iMaxPCKey", IN_iMaxPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);

        DBOperation objAuditDB = null;
        DataSet objDataSet = new DataSet();
        OUT_szError = "";

        StringBuilder objSQL = null;
        RegistryReading objRegistry = null;

        JobFilter objFilter = null;
        string szNewLine = "\r\n";
        string szQueueEngFilter = string.Empty;
        string szMacroFilter;
        // This default name is replaced by the registry value before the query is built.
        string szTableName = "AJS_ARCHIVE";


        szQueueEngFilter = string.Empty;
        szMacroFilter = string.Empty;

        try
        {
            // If the database object reports an error, no query runs; the empty DataSet is
            // returned together with that error.
            objAuditDB = new DBOperation(true, out OUT_szError);
            if (string.IsNullOrEmpty(OUT_szError))
            {

                objSQL = new StringBuilder();
                objFilter = new JobFilter();


                //Create Filter Condition//
                if (!string.IsNullOrEmpty(IN_szFilter))
                {
                    objFilter = JobFilter.FromXmlString(IN_szFilter);
                    

                    // Only ServerStatus "0" narrows the rows by queue engine, and only
                    // SchedulingEngines[0] is read. With any other status, no queue condition is
                    // added.
                    if (objFilter.QueueEngineMasks.ServerStatus == "0")
                    {
                        foreach (string szQueueEngine in objFilter.QueueEngineMasks.SchedulingEngines[0].QueueEngine)
                        {
                            if (!string.IsNullOrEmpty(szQueueEngine))
                            {
                                // Each QueueEngine entry is split on commas and passed to
                                // L1160_QueueMacroFilter. That result is itself a comma-separated
                                // list, handled below.
                                szMacroFilter = L1160_QueueMacroFilter(szQueueEngine.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));

                                if (!string.IsNullOrEmpty(szQueueEngFilter))
                                {
                                    szQueueEngFilter += " OR ";
                                }

                                // For engine SRV1 this adds "[AQM_SERVER_QUEUE] LIKE 'SRV1\%' OR
                                // [AQM_SERVER_QUEUE] LIKE '%+ SRV1\%'". It matches queues that
                                // start with "SRV1\" or contain "+ SRV1\". In SQL Server LIKE the
                                // backslash is a literal character.
                                szQueueEngFilter = szQueueEngFilter + " [AQM_SERVER_QUEUE] LIKE '" + szQueueEngine.Replace("'", "''") + "\\%'  OR [AQM_SERVER_QUEUE] LIKE '%+ " + szQueueEngine.Replace("'", "''") + "\\%' ";

                                if (!string.IsNullOrEmpty(szMacroFilter))
                                {
                                    foreach (string szString in szMacroFilter.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        if (!string.IsNullOrEmpty(szQueueEngFilter))
                                        {
                                            szQueueEngFilter += " OR ";
                                        }

                                        // Macro entries have their quotes removed rather than
                                        // doubled, and are trimmed. They get no "\%" suffix, so
                                        // each entry must match the whole queue value, or its tail
                                        // after "+ ".
                                        szQueueEngFilter = szQueueEngFilter + " [AQM_SERVER_QUEUE] LIKE '" + szString.Replace("'", string.Empty).Trim() + "'  OR [AQM_SERVER_QUEUE] LIKE '%+ " + szString.Replace("'", string.Empty).Trim() + "' ";
                                    }
                                }
                            }
                        }

                        // When the filter's engine is the one named in g_szSchedulingEngine,
                        // queues stored with the "(LOCAL)\" prefix are matched as well.
                        if (objFilter.QueueEngineMasks.SchedulingEngines[0].Name.Equals(g_szSchedulingEngine))
                        {
                            if (!string.IsNullOrEmpty(szQueueEngFilter))
                            {
                                szQueueEngFilter += " OR ";
                            }
                            szQueueEngFilter += " [AQM_SERVER_QUEUE] LIKE '(LOCAL)\\%'  OR [AQM_SERVER_QUEUE] LIKE '%+ (LOCAL)\\%' ";
                        }


                        
                    }
                }

                objRegistry = new RegistryReading();
                szTableName = objRegistry.C4050_GetArchiveJobsTableName();

                objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szTableName", szTableName.ToString());

                objSQL.Append(" SELECT      [pckey],[job_name],[job_number],[job_class],[job_time], " + szNewLine);
                // original_job_time converts job_time with style 101 (mm/dd/yyyy). Empty and
                // 'Operator' times become NULL, which L2120's date window lets through.
                objSQL.Append("             CASE WHEN ([job_time] = '' OR [job_time] = NULL OR [job_time] = 'Operator') " + szNewLine);
                objSQL.Append("             THEN NULL ELSE CONVERT(DATETIME, [job_time], 101) END  AS [original_job_time], " + szNewLine);
                objSQL.Append("             [timezone],[job_status],[aqm_server_queue],[cpu],[exit_code],[job_log], " + szNewLine);
                // return_code is the exit code as text for Ended, Aborted and Failed jobs, and an
                // empty string for every other status.
                objSQL.Append("             CASE WHEN job_status IN ('Ended','Aborted','Failed') THEN " + szNewLine);
                objSQL.Append("             \tCAST(exit_code AS NVARCHAR(20)) ELSE '' END AS 'return_code' " + szNewLine);
                objSQL.Append(" FROM        [" + szTableName.Trim() + "] " + szNewLine);
                // The range is inclusive on [idcounter]. Both bounds are Int64 values, so only
                // digits are written into the SQL.
                objSQL.Append(" WHERE       [idcounter] >= " + IN_iMinPCKey + szNewLine);
                objSQL.Append(" AND         [idcounter] <= " + IN_iMaxPCKey + szNewLine);

                if (!string.IsNullOrEmpty(szQueueEngFilter))
                {
                    // The queue conditions are wrapped in parentheses so that their ORs do not
                    // weaken the idcounter range.
                    objSQL.Append(" AND ( " + szQueueEngFilter + " ) " + szNewLine);
                }

                objSQL.Append(" ORDER BY    [job_name] ASC " + szNewLine);

                objDataSet = objAuditDB.C1010_GetData(objSQL.ToString(), out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    //Check For Data If No Records Exist//
                    if ((objDataSet == null || objDataSet.Tables.Count == 0 || objDataSet.Tables[0].Rows.Count == 0))
                    {
                        OUT_szError = "No records";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2130_GetArchivedJobs");
            OUT_szError = ex.Message;
        }
        finally
        {
            objAuditDB = null;
            objSQL = null;
            objRegistry = null;
        }
        return objDataSet;
    }
    

    /// <summary>
    /// Method to get Archive Job Logs
    /// </summary>
    /// <param name="IN_szFilePath">File Path</param>
    /// <param name="OUT_szError">Error Message</param>
    /// <returns>Job Log File Content</returns>
    public string L2033_GetArchivedJobsLog(string IN_szFilePath, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2032_GetArchivedJobsLog");        

        string szHomeDirectory;
        string szLog = string.Empty;
        szHomeDirectory = string.Empty;
        OUT_szError = string.Empty;
        RegistryReading objRegistry;
        

        try
        {            
            objRegistry = new RegistryReading();
            // An empty home directory skips reading; the method then returns an empty string with
            // no error.
            szHomeDirectory = objRegistry.C4040_GetHomeDirectory(false);
            if (!string.IsNullOrEmpty(szHomeDirectory.ToString()))
            {
                // The home directory is given a trailing backslash so that the
                // "DBF\History\JobLog\" suffix joins it correctly.
                if (szHomeDirectory.Substring(szHomeDirectory.Length - 1) != "\\")
                {
                    szHomeDirectory = szHomeDirectory + "\\";
                }
                // GetFullPath resolves ".." segments. The StartsWith check below then accepts only
                // files that resolve inside the JobLog folder. For example, "..\..\x.txt" resolves
                // above that folder and is refused.
                string szLogDirectory = Path.GetFullPath(szHomeDirectory + "DBF\\History\\JobLog\\");
                szHomeDirectory = Path.GetFullPath(szLogDirectory + IN_szFilePath);
                if (!szHomeDirectory.StartsWith(szLogDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    // The refusal is thrown, so the catch below puts this message in OUT_szError
                    // and the method returns an empty string.
                    throw new UnauthorizedAccessException("Access to the path '" + IN_szFilePath + "' is denied.");
                }
                // The whole file is read into memory and returned as one string.
                szLog = System.IO.File.ReadAllText(szHomeDirectory);
            }
        }
        catch (Exception ex)
        {
            OUT_szError = ex.Message;
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2032_GetArchivedJobsLog");
        }
        finally
        {
            objRegistry = null;
        }

        return szLog;
    }
    

    /// <summary>
    /// Method to Get Job Log for JW4
    /// </summary>
    /// <param name="IN_szQueueEngine">Queue Engine</param>
    /// <param name="IN_szJobName">Job Name</param>
    /// <param name="IN_szJobNumber">Job Number</param>
    /// <param name="OUT_szError">Error Message</param>
    /// <returns>Job Log File Content</returns>
    public string L2033_GetJobsLogJW4(string IN_szQueueEngine, string IN_szJobName, string IN_szJobNumber, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2033_GetJobsLogJW4");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNumber", IN_szJobNumber);

        int iJobNumber;
        string szJobLogFile = string.Empty;
        string szJobLogPath;
        szJobLogPath = string.Empty;
        OUT_szError = string.Empty;

        try
        {
            // The job number may carry a "J" prefix, so "J000042" becomes 42. Text that is not
            // numeric throws, and the message goes to OUT_szError.
            iJobNumber = Convert.ToInt32(IN_szJobNumber.Replace("J", "").Trim());
            szJobLogPath = L2140_GetJobLogPath(IN_szQueueEngine, IN_szJobName, iJobNumber);
            // An empty path means no matching job record was found; the method then returns an
            // empty string with no error.
            if (!string.IsNullOrEmpty(szJobLogPath.ToString()))
            {
                // FileShare.ReadWrite lets the file be opened even while another process holds it
                // open for writing, so the log of a job that is still running can be read.
                using (FileStream fileStream = new FileStream(szJobLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    szJobLogFile = streamReader.ReadToEnd();
                }
            }
        }
        catch (Exception ex)
        {
            OUT_szError = ex.Message;
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2033_GetJobsLogJW4");
        }

        return szJobLogFile;

    }

    /// <summary>
    /// Method to Get Job Log Path
    /// </summary>
    /// <param name="IN_szQueueEngine">Queue Engine</param>
    /// <param name="IN_szJobName">Job Name</param>
    /// <param name="IN_iJobNumber">Job Number</param>
    /// <returns>Job Log Full Path</returns>
    public string L2140_GetJobLogPath(string IN_szQueueEngine, string IN_szJobName, int IN_iJobNumber)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2140_GetJobLogPath");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_LOW, "IN_szJobName", IN_szJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_LOW, "IN_szJobNumber", IN_iJobNumber.ToString());

        DBOperation objDB;
        DataSet objData;
        StringBuilder objSQL;

        string szServerName, szFileName, szPath, szJobLogPath, szNewLine;
        string szErrorMsg = string.Empty;
        szServerName = IN_szQueueEngine;
        // The fallback file name is the job name, an underscore and the unpadded number: "PAYROLL"
        // and 42 give "PAYROLL_42.TXT".
        szFileName = string.Concat(IN_szJobName, "_", IN_iJobNumber, ".TXT");
        szPath = string.Empty;
        szJobLogPath = string.Empty;
        szNewLine = "\r\n";
        objSQL = new StringBuilder();
        // An error from creating the database object is not checked here; only the query error
        // below decides whether a path is used.
        objDB = new DBOperation(out szErrorMsg);
        objData = new DataSet();

        try
        {
            // The queue name passed in is replaced by the value L2260_GetQueueEngineFromQueueName
            // returns. That value both narrows the query and forms the UNC host name of the
            // fallback paths.
            szServerName = L2260_GetQueueEngineFromQueueName(szServerName, false);

            objSQL.Append(" SELECT [BATCH_JOBLOGFILE] AS 'LOG_PATH' " + szNewLine);
            objSQL.Append(" FROM   [AJS_JOB] " + szNewLine);
            // JOBNUMBER is compared against a quoted literal of the integer.
            objSQL.Append(" WHERE  [JOBNUMBER]  = '" + IN_iJobNumber + "' " + szNewLine);

            if (!string.IsNullOrEmpty(szServerName))
            {
                // A job matches if it ran on that server exactly, or on a queue whose name starts
                // with "server\".
                objSQL.Append(" AND ( [RUN_ON_SERVER] = '" + szServerName.Replace("'", "''") + "' " + szNewLine);
                objSQL.Append("       OR [RUN_ON_QUEUE] LIKE '" + szServerName.Replace("'", "''") + "\\%') " + szNewLine);
            }

            objData = objDB.C1010_GetData(objSQL.ToString(), out szErrorMsg);
            // Only the first matching row is used. When no row matches, the method returns an
            // empty string.
            if (string.IsNullOrEmpty(szErrorMsg) && objData != null && objData.Tables[0].Rows.Count > 0)
            {
                szPath = objData.Tables[0].Rows[0]["LOG_PATH"].ToString();

                // The stored BATCH_JOBLOGFILE path is kept only if the file exists. Otherwise a
                // path is built from the server name and szFileName.
                if ((string.IsNullOrEmpty(szPath) && !string.IsNullOrEmpty(szFileName)) || !File.Exists(szPath))
                {
                    if (!string.IsNullOrEmpty(szServerName))
                    {
                        // The server becomes a UNC prefix, so "SRV1" becomes "\\SRV1\". With no
                        // server name the fallback paths stay relative, such as
                        // "tabf\JOBLOG\PAYROLL_42.TXT".
                        szServerName = "\\\\" + szServerName;
                        if (szServerName.Substring(szServerName.Length - 1) != "\\")
                        {
                            szServerName = szServerName + "\\";
                        }
                    }
                    szPath = szServerName + "tabf\\JOBLOG\\" + szFileName;
                    if (!System.IO.File.Exists(szPath))
                    {
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "Error: Job Log file not found - '" + szPath + "'");
                        // The REMOTE_JOBLOG path is returned without checking that it exists. A
                        // missing file then surfaces when the caller opens it.
                        szPath = szServerName + "AJS\\REMOTE_JOBLOG\\" + szFileName;
                    }
                }

                szJobLogPath = szPath;                
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged, and the empty path is returned.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "ERROR in L2140_GetJobLogPath");
        }
        finally
        {
            objSQL = null;
            objData = null;
            objDB = null;

        }
        return szJobLogPath;
    }


    /// <summary>
    /// Method to Get Job Number in 'J000001' format
    /// </summary>
    /// <param name="IN_szJobNumber">Job Number</param>
    /// <returns>Formatted Job Number</returns>
    public string L2140_GetJobNumber(string IN_szJobNumber)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2140_GetArchivedJobNumber");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNumber", IN_szJobNumber);

        string szFormattedJobNumber = string.Empty;

        // "42" becomes "J000042". PadLeft never truncates, so "1234567" becomes "J1234567". Zero,
        // negative or empty input gives an empty string, and text that is not numeric throws to
        // the caller, because this method has no catch.
        if (!string.IsNullOrEmpty(IN_szJobNumber) && Convert.ToInt32(IN_szJobNumber) > 0)
        {
            szFormattedJobNumber = IN_szJobNumber.PadLeft(6, '0');
            szFormattedJobNumber = "J" + szFormattedJobNumber;
        }

        return szFormattedJobNumber;
    }


    /// <summary>
    /// Method to get pckeys that have proper right permissions
    /// </summary>
    /// <param name="IN_szPCKeys">PCKeys</param>
    /// <param name="szAllowedQEList">List of Allowed Queue Engines</param>
    /// <param name="IN_szSERight">Scheduling Engine Rights</param>
    /// <param name="IN_szQERights">Queue Engine Rights</param>
    /// <param name="IN_bIsAdmin">Is Admin</param>
    /// <param name="OUT_szError">Error Message</param>
    /// <returns>filtered PCKeys</returns>
    public string L2150_GetPCKeysWithAccessRight(string IN_szPCKeys, string szAllowedQEList, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2150_GetPCkeysWithAccessRight");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szPCKeys", IN_szPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szAllowedQEList", szAllowedQEList);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());

        DBOperation objDB;
        DataSet objData;

        StringBuilder objSQL;
        bool bMatched;
        bool gbHasAccessRight = true;
        int iRightIndex;
        string szFilteredPCKeys = string.Empty;
        OUT_szError = string.Empty;

        string szNewLine = "\r\n";
        string szQueueEngine = string.Empty;
        iRightIndex = -1;
        objData = new DataSet();

        try
        {
            objDB = new DBOperation(out OUT_szError);

            // If either list is empty, the method returns an empty string with no error.
            if (!string.IsNullOrEmpty(IN_szPCKeys) && !string.IsNullOrEmpty(szAllowedQEList))
            {
                string szSafePCKeys = string.Empty;
                long iPCKey;
                // Only entries that parse as Int64 reach the SQL, and they are rewritten from the
                // parsed value. For example, "12, abc,7" becomes "12,7".
                foreach (string szPCKey in IN_szPCKeys.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (Int64.TryParse(szPCKey.Trim(), out iPCKey))
                    {
                        if (szSafePCKeys.Length > 0)
                        {
                            szSafePCKeys = szSafePCKeys + ",";
                        }
                        szSafePCKeys = szSafePCKeys + iPCKey.ToString();
                    }
                }

                objSQL = new StringBuilder();

                // QUEUE_ENGINE is the job's RUN_ON_SERVER, or its QUEUES value when no server is
                // set.
                objSQL.Append(" SELECT CASE " + szNewLine);
                objSQL.Append("\t           WHEN [RUN_ON_SERVER] IS NULL" + szNewLine);
                objSQL.Append("\t           THEN [QUEUES]" + szNewLine);
                objSQL.Append("\t           ELSE [RUN_ON_SERVER]" + szNewLine);
                objSQL.Append("\t       END AS QUEUE_ENGINE,[pckey]" + szNewLine);
                objSQL.Append(" FROM            [AJS_JOB]" + szNewLine);
                objSQL.Append(" WHERE           [pckey] in (" + szSafePCKeys + ")" + szNewLine);

                objData = objDB.C1010_GetData(objSQL.ToString(), out OUT_szError);

                if (string.IsNullOrEmpty(OUT_szError))
                {
                    if ((objData != null && objData.Tables.Count > 0 && objData.Tables[0].Rows.Count > 0))
                    {
                        foreach (DataRow objDataRow in objData.Tables[0].Rows)
                        {
                            bMatched = false;

                            // Rows whose queue engine is null are neither returned nor counted as
                            // denied.
                            if (!DBNull.Value.Equals(objDataRow["QUEUE_ENGINE"]))
                            {
                                szQueueEngine = objDataRow["QUEUE_ENGINE"].ToString();
                                // L2180_CheckPermission decides access per row from the
                                // scheduling-engine right, the queue-engine rights, the engine
                                // name and the admin flag.
                                bMatched = L2180_CheckPermission(IN_szSERight, IN_szQERights,
                                    szQueueEngine, IN_bIsAdmin, out iRightIndex);
                                if (bMatched)
                                {
                                    if (szFilteredPCKeys.Length > 0)
                                    {
                                        szFilteredPCKeys = szFilteredPCKeys + ",";
                                    }

                                    szFilteredPCKeys = szFilteredPCKeys + objDataRow["pckey"].ToString();
                                }
                                else
                                {
                                    // Any denied row marks the whole call, but the keys already
                                    // allowed are still collected.
                                    gbHasAccessRight = false;
                                }
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(OUT_szError) && !gbHasAccessRight)
                    {
                        // The result can be a partial list together with "READ_ONLY_RIGHT". For
                        // keys 12 and 7, where only 7 is denied, the method returns "12" with that
                        // error. Keys come back in the database's row order, not the input order.
                        OUT_szError = "READ_ONLY_RIGHT";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            OUT_szError = ex.Message;
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2150_GetPCkeysWithAccessRight");
        }

        return szFilteredPCKeys;
    }


    /// <summary>
    /// Method to Get Alert for Pckey
    /// </summary>
    /// <param name="IN_iPCKey">PCKey</param>
    /// <returns>Data Set</returns>
    public DataSet L2160_GetAlerts(int IN_iPCKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2160_GetAlerts");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

        StringBuilder objSQL;
        DBOperation objDB;
        DataSet objData = null;

        string szNewLine;
        // Database errors land in szErrorMsg but are never passed back; callers see only the
        // returned DataSet.
        string szErrorMsg=string.Empty;
        
        try
        {
            objSQL = new StringBuilder();
            objDB = new DBOperation(out szErrorMsg);
            szNewLine = "\r\n";

            // Every alert column for one pckey is selected from AJS_ALERT under the alias A.
            objSQL.Append(" SELECT\t    A.[pckey], " + szNewLine);
            objSQL.Append("             A.priority,A.description,A.use_beep,A.use_command,A.use_email,A.use_message,A.use_pager,A.use_tag, " + szNewLine);
            objSQL.Append("             A.email_attach,A.email_cc,A.email_include_detail_option,A.email_include_log, " + szNewLine);
            objSQL.Append("             A.email_message, A.email_subject,A.email_to,A.email_type, " + szNewLine);
            objSQL.Append("             A.phone,A.pagerid,A.baudrate,A.comport,A.pager_type,A.retry_if_fail,A.retry_delay,A.retry_times, " + szNewLine);
            objSQL.Append("             A.text_limit,A.include_detail_option,A.message,A.init_string,A.debug_filespec,A.end_string,A.debug_level,A.data_bit, " + szNewLine);
            objSQL.Append("             A.stop_bit,A.parity,A.flow_control,A.parity_check,A.timing_cap,A.dial_type, " + szNewLine);
            objSQL.Append("             A.bell_duration,A.bell_frequency,A.bell_repeat, " + szNewLine);            
            objSQL.Append("             A.command_line_1,A.command_line_2,A.command_line_3,A.command_line_4,A.command_line_5,A.command_line_6, " + szNewLine);
            objSQL.Append("             A.message_message,A.message_sendto,A.message_include_detail_option,A.message_sendto_opt, " + szNewLine);
            objSQL.Append("             A.tag_alert,A.tag_comment,A.tag_include_detail,A.tag_message,A.tag_server,A.tag_summary, " + szNewLine);
            objSQL.Append("             A.modify_time, A.ownername, A.fromnode " + szNewLine);
            objSQL.Append(" FROM\t    [AJS_ALERT] A " + szNewLine);            
            // IN_iPCKey is an int, so only digits are concatenated into the WHERE clause.
            objSQL.Append(" WHERE\t    A.[pckey] = " + IN_iPCKey + " ");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());

            objData = objDB.C1010_GetData(objSQL.ToString(), out szErrorMsg);
            if (objData != null)
            {
                if (objData.Tables.Count > 0)
                {
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        // Only the row count is logged; the DataSet is returned unchanged, even
                        // when it has no rows.
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objData", objData.Tables[0].Rows.Count.ToString());
                    }
                }
            }
            
        }
        catch (Exception ex)
        {
            // After an exception the method returns null if the query never completed.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2160_GetAlerts");
        }
        finally
        {
            objSQL = null;
            objDB = null;
        }

        return objData;
    }
    
}
