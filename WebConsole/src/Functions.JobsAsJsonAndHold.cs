/*
 * Builds a paged, sorted JSON listing of scheduler jobs grouped by job name, reads distinct job
 * names from the AJS_JOB table, matches session-held macros to queue engines, and places jobs on
 * hold. The listing flattens the groups from L1040_GetJobsByJobName into a DataTable, sorts it
 * through a DataView, numbers the rows, filters to one page and writes JSON by hand with the total
 * row count after a "|||" marker. Holding starts in L1170_HoldJobs, which checks rights and either
 * passes explicit PC keys to L1180_HoldJobWithPCKey or hands the selection to
 * L1190_GetPCKeyFromDatabase with the action "HOLD".
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;

/*
 <summary>
 Class which contains custom functions used in the decision and presentation layers
 </summary>
 */

public partial class Functions
{

    #region LIST_ESTATE_JOBS_BY_JOBNAME
    /// <summary>
    /// Returns a string shaped like "[{name,queue_engine,jobs:[...]},...]|||N", where N is the row
    /// count before paging. On an exception, "|||0" is appended to whatever was built so far. For
    /// example, no matching jobs gives "[]|||0".
    /// </summary>
    public string L1050_GetJobsByJobNameAsJson(string IN_szJobName, string IN_szQueueEngine, string IN_szQueue, string IN_szFilter, string IN_szSortBy, string IN_szSortOrder, int IN_iPageSize, int IN_iPageNumber)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1050_GetJobsByJobNameAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueue", IN_szQueue);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortBy", IN_szSortBy);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortOrder", IN_szSortOrder);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPageSize", IN_iPageSize.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPageNumber", IN_iPageNumber.ToString());

        long lMinNumber;
        long lMaxNumber;
        List<AJS_JOBS> objAJS_JOBS = null;
        JobFilter objFilter = new JobFilter();
        DataTable objJobsDataTable;
        DataColumn objDataColumn;

        DataSet objJobsDataSet = new DataSet("AJS_JOBS");
        DataView objJobsDataView;

        int iAJSJOBSCounter = 0;
        int iJOBSCounter = 0;

        System.Text.StringBuilder szReturn = new System.Text.StringBuilder();
        
        lMinNumber = 0;
        lMaxNumber = 0;
        String szJobName = string.Empty;
        string szJobNumber;
        string szName = string.Empty;
        string szQueue = string.Empty;
        string szClass = string.Empty;
        string szCreatedTime = string.Empty;
        string szRunTime = string.Empty;

        try
        {

            // The filter arrives as XML and is parsed once, then passed to L1040_GetJobsByJobName,
            // which returns the job groups for the given name, engine and queue.
            objFilter = JobFilter.FromXmlString(IN_szFilter);
            objAJS_JOBS = L1040_GetJobsByJobName(IN_szJobName, IN_szQueueEngine, IN_szQueue, objFilter);

            //Create new DataTable
            objJobsDataTable = new DataTable("JOBS");

            //First column - PCKEY
            objDataColumn = new DataColumn("Int32Col");
            // The name passed to the DataColumn constructor is replaced here, so only ColumnName
            // matters for Sort, RowFilter and the row lookups below.
            objDataColumn.ColumnName = "PCKEY";
            objDataColumn.DataType = System.Type.GetType("System.Int32");
            objJobsDataTable.Columns.Add(objDataColumn);

            //Second column - CREATE_TIME
            objDataColumn = new DataColumn("DateTimeCol");
            objDataColumn.ColumnName = "CREATE_TIME";
            objDataColumn.DataType = System.Type.GetType("System.DateTime");
            objJobsDataTable.Columns.Add(objDataColumn);

            //Third column - JOB_NUMBER
            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "JOB_NUMBER";
            objDataColumn.DataType = System.Type.GetType("System.String");
            objJobsDataTable.Columns.Add(objDataColumn);

            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "STATUS";
            objDataColumn.DataType = System.Type.GetType("System.String");
            objJobsDataTable.Columns.Add(objDataColumn);

            objDataColumn = new DataColumn("DateTimeCol");
            objDataColumn.ColumnName = "RUN_TIME";
            objDataColumn.DataType = System.Type.GetType("System.DateTime");
            objJobsDataTable.Columns.Add(objDataColumn);

            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "QUEUE";
            objDataColumn.DataType = System.Type.GetType("System.String");
            objJobsDataTable.Columns.Add(objDataColumn);

            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "NAME";
            objDataColumn.DataType = System.Type.GetType("System.String");
            objJobsDataTable.Columns.Add(objDataColumn);

            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "CLASS";
            objDataColumn.DataType = System.Type.GetType("System.String");
            objJobsDataTable.Columns.Add(objDataColumn);

            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "AVERAGE_EXEC_TIME";
            objDataColumn.DataType = System.Type.GetType("System.String");
            objJobsDataTable.Columns.Add(objDataColumn);

            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "RETURN_CODE";
            objJobsDataTable.Columns.Add(objDataColumn);
            objDataColumn.DataType = System.Type.GetType("System.String");

            //Add the RecordIndex column
            objDataColumn = new DataColumn("Int32Col");
            // Rows are added with 0 here; real 1-based positions are written only after sorting,
            // and the page filter relies on them.
            objDataColumn.ColumnName = "RecordIndex";
            objDataColumn.DataType = System.Type.GetType("System.Int32");
            objJobsDataTable.Columns.Add(objDataColumn);

            //Add the STATUS_NAME column
            objDataColumn = new DataColumn("StringCol");
            objDataColumn.ColumnName = "STATUS_NAME";
            objDataColumn.DataType = System.Type.GetType("System.String");
            objJobsDataTable.Columns.Add(objDataColumn);

            // Flattens the groups: each Job becomes one row, and NAME holds the owning group's
            // name so the output can regroup by it later.
            foreach (AJS_JOBS objAjsJob in objAJS_JOBS)
            {
                iJOBSCounter = 0;

                szJobName = objAjsJob.name;
                foreach (Job objJob in objAjsJob.Jobs)
                {
                    // A missing run time is stored as DBNull. The later JSON step tests for DBNull
                    // and writes an empty run_time instead of formatting a date.
                    if (!String.IsNullOrEmpty(objJob.run_time))
                    {
                        // Values are positional and must stay in the same order as the twelve
                        // columns defined above. String fields pass through L2040_EscapeXMLString
                        // before they are stored.
                        objJobsDataTable.Rows.Add(
                        objJob.pckey,
                        L1140_FormatDate(objJob.create_time),
                        L2040_EscapeXMLString(objJob.job_number),
                        objJob.status,
                        L1140_FormatDate(objJob.run_time),
                        L2040_EscapeXMLString(objJob.queue),
                        L2040_EscapeXMLString(szJobName),
                        L2040_EscapeXMLString(objJob.job_class),
                        objJob.average_execution_time,
                        objJob.return_code,
                        0,
                        L1120_GetStatus(objJob.status)
                        );
                    }
                    else
                    {
                        objJobsDataTable.Rows.Add(
                        objJob.pckey,
                        L1140_FormatDate(objJob.create_time),
                        L2040_EscapeXMLString(objJob.job_number),
                        objJob.status,
                        DBNull.Value,
                        L2040_EscapeXMLString(objJob.queue),
                        L2040_EscapeXMLString(szJobName),
                        L2040_EscapeXMLString(objJob.job_class),
                        objJob.average_execution_time,
                        objJob.return_code,
                        0,
                        L1120_GetStatus(objJob.status)
                        );
                    }

                    iJOBSCounter++;
                }

                iAJSJOBSCounter++;
            }

            objJobsDataSet.Tables.Add(objJobsDataTable);


            objJobsDataView = objJobsDataSet.Tables[0].DefaultView;
            // The caller supplies both parts of the sort, for example "CREATE_TIME" and "DESC".
            // The column must be one of those defined above, otherwise the DataView throws and the
            // catch block runs.
            objJobsDataView.Sort = IN_szSortBy + " " + IN_szSortOrder;
            // Taken before RowFilter is set, so this is the full count across all pages and is
            // what follows "|||" in the result.
            int iTotalRows = objJobsDataView.Count;
            int iCurrentPage = IN_iPageNumber;
            int iPageSize = IN_iPageSize;
            // Rounds up, so 23 rows with a page size of 10 gives ceiling(2.3) = 3 pages. A page
            // size of 0 makes the decimal division throw DivideByZeroException, which lands in the
            // catch.
            int iTotalPages = System.Convert.ToInt32(Math.Ceiling(System.Convert.ToDecimal(iTotalRows) / System.Convert.ToDecimal(iPageSize)));

            // A page past the end falls back to page 1; for example, page 5 of 3 shows page 1.
            // With no rows there are 0 pages, so any page of 1 or more resets to 1 and the window
            // matches nothing.
            if (iCurrentPage > iTotalPages)
            {
                iCurrentPage = 1;
            }

            // The window is exclusive at the bottom and inclusive at the top. Page 2 with size 10
            // gives min 10 and max 20, which selects RecordIndex 11 through 20.
            lMinNumber = iPageSize * (iCurrentPage - 1);
            lMaxNumber = iPageSize * iCurrentPage;

            // Numbers the rows in sorted view order, so RecordIndex reflects the caller's sort
            // rather than insertion order.
            for (int rowIndex = 0; rowIndex < objJobsDataView.Count; rowIndex++)
            {
                objJobsDataView[rowIndex]["RecordIndex"] = rowIndex + 1;
            }
            // Keeps only the current page. The view stays sorted, so the rows below come out in
            // sort order.
            objJobsDataView.RowFilter = "RecordIndex > " + lMinNumber + " AND " + lMaxNumber + " >= RecordIndex";

            // A new JSON group opens whenever NAME differs from the previous row. Because the sort
            // may not be by NAME, one job name can produce several separate group objects when its
            // rows are not adjacent.
            foreach (DataRowView objRow in objJobsDataView)
            {
                if (szName != objRow["NAME"].ToString())
                {
                    if (!String.IsNullOrEmpty(szName))
                    {
                        // Before opening the next group, this drops the trailing comma after the
                        // last job and closes the jobs array and the group object.
                        if (szReturn.Length > 0)
                        {
                            szReturn.Length = szReturn.Length - 1;
                            szReturn.Append("]");
                            szReturn.Append("},");
                        }
                    }
                    szName = objRow["NAME"].ToString();
                    szReturn.Append("{");
                    szReturn.Append("\"name\":\"" + szName + "\",");
                    szReturn.Append("\"queue_engine\":\"\",");
                    szReturn.Append("\"jobs\":[");

                }

                // Dates read back from the table are formatted for display in the layout "d MMM
                // yyyy HH:mm:ss".
                szCreatedTime = L1140_FormatDate(objRow["CREATE_TIME"], "d MMM yyyy HH:mm:ss");

                if (objRow["RUN_TIME"] != DBNull.Value)
                {
                    szRunTime = L1140_FormatDate(objRow["RUN_TIME"], "d MMM yyyy HH:mm:ss");
                }
                else
                {
                    szRunTime = string.Empty;
                }

                szReturn.Append("{");
                szReturn.Append("\"pckey\":\"" + objRow["PCKEY"] + "\",");
                szReturn.Append("\"create_time\":\"" + szCreatedTime + "\",");
                szReturn.Append("\"job_number\":\"" + objRow["JOB_NUMBER"] + "\",");
                szReturn.Append("\"job_class\":\"" + objRow["CLASS"] + "\",");
                szReturn.Append("\"status\":\"" + objRow["STATUS"] + "\",");
                // A run time that formats to exactly that literal is reported as "Ad Hoc" instead
                // of a date.
                szReturn.Append("\"run_time\":\"" + (szRunTime.Equals("1 Jan 1970 12:00:00") ? "Ad Hoc" : szRunTime) + "\",");
                szReturn.Append("\"queue\":\"" + objRow["QUEUE"] + "\",");
                szReturn.Append("\"average_execution_time\":\"" + objRow["AVERAGE_EXEC_TIME"] + "\",");
                szReturn.Append("\"return_code\":\"" + objRow["RETURN_CODE"] + "\"");
                szReturn.Append("},");
            }

            // Closes the last open group. On an empty page nothing was appended, so this is
            // skipped and the result becomes "[]".
            if (szReturn.Length > 0)
            {
                szReturn.Length = szReturn.Length - 1;
                szReturn.Append("]}");
            }

            // Wraps all groups in one outer array. Bracketing happens after the loop, so the same
            // code path covers the empty case.
            szReturn.Insert(0, "[");

            szReturn.Append("]");
            szReturn.Append("|||" + iTotalRows);
        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L1070_GetQueueEngineJobsAsJson");
            szReturn.Append("|||0");
        }
        finally
        {
            objAJS_JOBS = null;
        }

        return szReturn.ToString();
    }

    /// <summary>
    /// Returns the distinct job names, optionally limited to one queue engine. An empty array comes
    /// back when there are no rows or the query fails.
    /// </summary>
    public string[] L1160_GetJobNames(string IN_szQueueEngineName)
    {

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1160_GetJobNames");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngineName", IN_szQueueEngineName);

        DBOperation objDBOperation;
        DataSet objDataSet;
        StringBuilder szSQL = new StringBuilder();
        StringBuilder szJobNames = new StringBuilder();
        int iCnt = 0;

        string szError = string.Empty;

        string szCriteria = string.Empty;
        string szEnter = "\r\n";

        string[] arrJobNames = new string[0];

        try
        {
            objDBOperation = new DBOperation(out szError);
            szSQL.Append(" SELECT DISTINCT CONVERT(VARCHAR(MAX), NAME) AS JOB_NAME  " + szEnter);
            szSQL.Append(" FROM [AJS_JOB]  " + szEnter);

            if (!String.IsNullOrEmpty(IN_szQueueEngineName))
            {
                if (!String.IsNullOrEmpty(szCriteria))
                {
                    szCriteria = szCriteria + " AND " + szEnter;
                }

                // Turns "/" into the LIKE wildcard "%" and doubles single quotes so the name can
                // sit inside a SQL string literal.
                IN_szQueueEngineName = IN_szQueueEngineName.Replace("/", "%").Replace("'", "''");
                // Matches jobs pinned to this engine, or jobs with no RUN_ON_SERVER whose QUEUES
                // text has a line starting with the engine name followed by a backslash.
                szCriteria = szCriteria + " (RUN_ON_SERVER = '" + IN_szQueueEngineName + "'" + szEnter;

                szCriteria = szCriteria + "        OR " + szEnter;
                // Prefixing QUEUES with CR LF lets the first line match the same pattern as the
                // others. For engine QE2, the text "QE1\Q1" CR LF "QE2\Q2" becomes CR LF "QE1\Q1"
                // CR LF "QE2\Q2", which matches '%' CR LF 'QE2\%'.
                szCriteria = szCriteria + "       (((char(13) + char(10) + CAST(QUEUES AS NVARCHAR(MAX)) )) LIKE '%' + (char(13) + char(10)) + '" + IN_szQueueEngineName + @"\%' " + szEnter;
                szCriteria = szCriteria + "           AND RUN_ON_SERVER IS NULL )) " + szEnter;
            }

            if (!String.IsNullOrEmpty(szCriteria))
            {
                szSQL.Append(" WHERE " + szCriteria.Trim());
            }

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", szSQL.ToString());

            objDataSet = objDBOperation.C1010_GetData(szSQL.ToString(), out szError);

            if (objDataSet != null)
            {
                if (objDataSet.Tables.Count > 0)
                {
                    for (iCnt = 0; iCnt < objDataSet.Tables[0].Rows.Count; iCnt++)
                    {
                        // Names are joined with commas and then split again. For rows "A", "" and
                        // "B" the joined text is "A,,B", which splits to ["A","B"], because
                        // RemoveEmptyEntries drops the blank. A name that contains a comma is
                        // split into parts.
                        if (!String.IsNullOrEmpty(szJobNames.ToString()))
                        {
                            szJobNames.Append(",");
                        }

                        szJobNames.Append(objDataSet.Tables[0].Rows[iCnt]["JOB_NAME"].ToString());
                    }
                }
            }

            string szJobNamesString = szJobNames.ToString();
            arrJobNames = szJobNamesString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1160_GetJobNames");
        }
        finally
        {
            objDBOperation = null;
            objDataSet = null;
            szSQL = null;
            szJobNames = null;
        }

        return arrJobNames;
    }

    /// <summary>
    /// Returns macro names wrapped in single quotes and separated by commas, for example
    /// "'M1','M2'". A macro is included when one of its queue_engine entries, with the path after
    /// the backslash removed, equals a given engine name. Returns empty when the session holds no
    /// "QueueMacro" list.
    /// </summary>
    public string L1160_QueueMacroFilter(string[] IN_szArrayQueueEngineNames)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1160_QueueMacroFilter");

        List<Macro> onlyQueEngineNames = new List<Macro>();
        
        string szReturn = string.Empty;

        onlyQueEngineNames = new List<Macro>();

        // Matches a backslash followed by "*" or by any run of non-comma characters. Removing
        // those matches turns "QE1\*,QE2\Q7" into "QE1,QE2".
        string pattern = @"(\\)((\*|([^,]*)))";
        string replacement = @"";

        Regex rgx = new Regex(pattern);

        try
        {


            if (HttpContext.Current.Session["QueueMacro"] != null)
            {
                // The session is expected to hold a List<Macro> under this key. Any other type
                // makes the cast throw, the error is logged and an empty result is returned.
                onlyQueEngineNames = (List<Macro>)(HttpContext.Current.Session["QueueMacro"]);

                foreach (string queueengineName in IN_szArrayQueueEngineNames)
                {
                    foreach (Macro item in onlyQueEngineNames)
                    {
                        string[] split = item.queue_engine;

                        string y = String.Join(",", split);

                        split = rgx.Replace(y, replacement).ToString().Split(new Char[] { ',' });
                        // Array.IndexOf uses exact, case-sensitive string equality. A macro that
                        // matches several of the given engine names is appended once for each
                        // match.
                        if (Array.IndexOf(split, queueengineName) != -1)
                        {
                            if (!String.IsNullOrEmpty(szReturn))
                            {
                                szReturn += ",";
                            }

                            szReturn = szReturn + "'" + item.name + "'";
                        }
                    }

                }
            }


        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1160_GetJobNames");
        }
        finally
        {
            onlyQueEngineNames = null;
            rgx = null;
        }

        return szReturn;
        
    }
    #endregion

    #region HOLD_JOBS
    /// <summary>
    /// Returns the number of jobs held, "Error: READ_ONLY" when the user lacks rights, or "Error"
    /// on an exception. Routes in this order: explicit PC keys, then a queue name, then job names
    /// together with a Ready or Dependency status, and finally a hold driven by the filter alone.
    /// </summary>
    public string L1170_HoldJobs(string IN_szQueueEngine, string IN_szJobPCKeys, string IN_szJobNames, string IN_szQueueName, string IN_szStatus, string IN_szFilter, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, string IN_sLogonUser, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1170_HoldJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szStatus", IN_szStatus);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sLogonUser", IN_sLogonUser);

        String szReturn = string.Empty;
        String szAllowedQueueEngines = string.Empty;
        OUT_szError = string.Empty;

        String szTempStatus;

        JobFilter objFilter = new JobFilter();


        try
        {

            // The filter is parsed and the allowed engines are computed only when a filter is
            // supplied. A non-admin call with an empty filter therefore leaves the allowed list
            // empty and gets "Error: READ_ONLY".
            if (IN_szFilter != String.Empty)
            {
                objFilter = JobFilter.FromXmlString(IN_szFilter);
                if (IN_bIsAdmin == false)
                {
                    szAllowedQueueEngines = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER", "QUEUES", objFilter, true, false, false);
                }
            }

            if (!String.IsNullOrEmpty(szAllowedQueueEngines) || IN_bIsAdmin)
            {
                // The status comparison ignores case. Ready maps to "0", Dependency maps to "99",
                // and any other status maps to an empty string. The value is passed only to
                // L1190_GetPCKeyFromDatabase.
                if (IN_szStatus.ToUpper() == "Ready".ToUpper())
                {
                    szTempStatus = 0.ToString();
                }
                else if (IN_szStatus.ToUpper() == "Dependency".ToUpper())
                {
                    szTempStatus = 99.ToString();
                }
                else 
                {
                    szTempStatus = string.Empty;
                }

                if (!string.IsNullOrEmpty(IN_szJobPCKeys))
                {
                    if (!IN_bIsAdmin)
                    {
                        // For non-admins the key list is replaced by the subset
                        // L2150_GetPCKeysWithAccessRight returns, and that call may also set
                        // OUT_szError.
                        IN_szJobPCKeys = L2150_GetPCKeysWithAccessRight(IN_szJobPCKeys, szAllowedQueueEngines, IN_szSERight, IN_szQERights, IN_bIsAdmin, out OUT_szError);
                    }                            
                    
                    // Holding still goes ahead when the error only reports READ_ONLY_RIGHT, so the
                    // keys that remain are held while the error text reaches the caller.
                    if (!String.IsNullOrEmpty(IN_szJobPCKeys) && (String.IsNullOrEmpty(OUT_szError) || (OUT_szError.IndexOf("READ_ONLY_RIGHT") > -1)))
                    {
                        szReturn = L1180_HoldJobWithPCKey(IN_szJobPCKeys, IN_sLogonUser);
                    }

                    else if (String.IsNullOrEmpty(IN_szJobPCKeys) && !IN_bIsAdmin)
                    {
                        // Every key was filtered out for this non-admin user. Admins cannot reach
                        // this branch, because their non-empty key list is never narrowed.
                        szReturn = "Error: READ_ONLY";
                    }
                }
                else if (!string.IsNullOrEmpty(IN_szQueueName))
                {
                    szReturn = L1190_GetPCKeyFromDatabase("HOLD", IN_szQueueEngine, IN_szJobNames, IN_szQueueName, szTempStatus, objFilter, szAllowedQueueEngines, IN_bIsAdmin, IN_szSERight, IN_szQERights, IN_sLogonUser, out OUT_szError);
                }
                else if (!string.IsNullOrEmpty(IN_szJobNames) && !string.IsNullOrEmpty(szTempStatus))
                {
                    szReturn = L1190_GetPCKeyFromDatabase("HOLD", IN_szQueueEngine, IN_szJobNames, string.Empty, szTempStatus, objFilter, szAllowedQueueEngines, IN_bIsAdmin, IN_szSERight, IN_szQERights, IN_sLogonUser, out OUT_szError);
                }
                else
                {
                    szReturn = L1190_GetPCKeyFromDatabase("HOLD", string.Empty, string.Empty, string.Empty, szTempStatus, objFilter, szAllowedQueueEngines, IN_bIsAdmin, IN_szSERight, IN_szQERights, IN_sLogonUser, out OUT_szError);
                }
            }
            else
            {
                szReturn = "Error: READ_ONLY";
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1160_GetJobNames");
            szReturn = "Error";
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }

    /// <summary>
    /// Parses each comma-separated key as an int, holds that job and writes a work order file with
    /// the HOLD_JOB_1 action. Returns the number of keys processed, or "0" for empty input.
    /// </summary>
    public string L1180_HoldJobWithPCKey(string IN_szJobPCKeys, string IN_sLogonUser)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1180_HoldJobWithPCKey");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sLogonUser", IN_sLogonUser);

        int intCnt;
        int intTotalCnt;
        int intCount;
        ajs_AOLib.JobInScheduler objJobInScheduler;
        String[] arrJobPCKeys;
        string szReturn = string.Empty;

        intCnt = 0;
        intTotalCnt = 0;
        intCount = 0;
        arrJobPCKeys = null;

        try
        {
            objJobInScheduler = new ajs_AOLib.JobInScheduler();

            if (!String.IsNullOrEmpty(IN_szJobPCKeys))
            {
                arrJobPCKeys = IN_szJobPCKeys.Split(',');

                for (intCnt = 0; intCnt < arrJobPCKeys.Length; intCnt++)
                {
                    intTotalCnt = int.Parse(arrJobPCKeys[intCnt]);
                    // Counts the keys not yet done, including the current one, so the error text
                    // can report how many were left. For "5,8,13", a failure on key 8 gives intCnt
                    // 1 and intCount 2, which returns "1|||Could not hold 2 jobs".
                    intCount = arrJobPCKeys.Length - intCnt;
                    objJobInScheduler.HoldJob(intTotalCnt);

                    L2240_CreateWorkOrderFiles(intTotalCnt, IN_sLogonUser, Functions.ACTIONS_TO_FIRE_ALERTS.HOLD_JOB_1, "");
                }
            }



            szReturn = intCnt.ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1180_HoldJobWithPCKey");

            // A failure while parsing the first key leaves intCount at 0 and produces "0|||Could
            // not hold jobs".
            if (intCount == 1)
            {
                szReturn = intCnt + "|||Could not hold " + intCount + " job";
            }
            else if (intCount > 1)
            {
                szReturn = intCnt + "|||Could not hold " + intCount + " jobs";
            }
            else
            {
                szReturn = intCnt + "|||Could not hold jobs";
            }
        }
        finally
        {
            objJobInScheduler = null;
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }

    /// <summary>
    /// Holds jobs by name through HoldJobs, one call per comma-separated name, and returns how many
    /// names were handled. Empty input returns "0".
    /// </summary>
    public string L1190_HoldJobWithJobName(string IN_szJobNames)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1190_HoldJobWithJobName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);

        int intCnt;
        ajs_AOLib.JobInScheduler objJobInScheduler;
        String szJobName;
        string szReturn = string.Empty;

        intCnt = 0;

        try
        {
            objJobInScheduler = new ajs_AOLib.JobInScheduler();

            if (!String.IsNullOrEmpty(IN_szJobNames))
            {
                String[] arrJobNames = IN_szJobNames.Split(',');

                for (intCnt = 0; intCnt < arrJobNames.Length; intCnt++)
                {
                    szJobName = arrJobNames[intCnt];

                    objJobInScheduler.HoldJobs(szJobName);
                }
            }

            szReturn = intCnt.ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1180_HoldJobWithJobName");
            // On failure the index reached is returned with no error marker. For "A,B,C" failing
            // at B the result is "1", which a caller cannot tell apart from a successful single
            // hold.
            szReturn = intCnt.ToString();
        }
        finally
        {
            objJobInScheduler = null;
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }
    #endregion
}
