/*
 * Builds a SQL query over the AJS_JOB table from a job filter and from the caller's queue engine,
 * queue and job-name arguments, and collects the matching PCKEY values into a comma-separated
 * list. For non-admins it narrows that list by access rights, then holds, re-runs or releases
 * those jobs. L2000_ReleaseJobs is the release entry point: it releases explicit PC keys directly,
 * or otherwise hands the work to L1190_GetPCKeyFromDatabase with status "8". Releases go through
 * the ajs_AOLib JobInScheduler one key or name at a time, and each returns a count or an error
 * string. Two further methods read a queue engine's queues through ajs_AOLib and read category 4
 * macro definitions from AJS_MACRO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Web;
using System.Web.Configuration;
using System.Text;
using System.Data.SqlClient;


public partial class Functions
{
    /// <summary>
    /// Get all PCKeys from Database
    /// </summary>
    /// <param name="IN_szAction"></param>
    /// <param name="IN_szQueueEngine"></param>
    /// <param name="IN_szJobNames"></param>
    /// <param name="IN_szQueueName"></param>
    /// <param name="IN_szStatus"></param>
    /// <param name="IN_objFilter"></param>
    /// <param name="IN_szQERights"></param>
    /// <param name="IN_szAllowedQEList"></param>
    /// <param name="IN_bIsAdmin"></param>
    /// <param name="IN_szSERight"></param>
    /// <param name="IN_sLogonUser"></param>
    /// <param name="szError"></param>
    /// <returns></returns>
    public string L1190_GetPCKeyFromDatabase(string IN_szAction, string IN_szQueueEngine, string IN_szJobNames, string IN_szQueueName, string IN_szStatus, JobFilter IN_objFilter, string IN_szAllowedQEList, bool IN_bIsAdmin, string IN_szSERight, string IN_szQERights, string IN_sLogonUser, out string szError)
    {

        // The WHERE clause is assembled piece by piece, and each piece is joined to the text
        // before it with AND only when something came before. The query is then run, the PCKEY
        // column becomes a comma list, and IN_szAction picks the work to do: "HOLD" and "RE_RUN"
        // have their own methods, and any other value releases. The result is whatever the action
        // method returns. It is "Error: READ_ONLY" when a non-admin ends with no keys, "0" on an
        // exception, and empty in the remaining cases.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1190_GetPCKeyFromDatabase");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szAction", IN_szAction);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szStatus", IN_szStatus);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);

        int i = 0;
        int iStatus;

        DBOperation objDB;
        DataSet objDataSet = null;

        StringBuilder szsqlCmd = null;
        StringBuilder szPCKeyList = null;

        string[] szJobNames = new string[0];
        string szQueue;

        string szJobName = string.Empty;

        string szCondition = string.Empty;
        string szTemp = string.Empty; // OR clause, Condition of Queue and Queue Engine 

        string szReturn = string.Empty;
        string szLineBreak = "\r\n"; 

        string szQueueNames;
        string szClassNames = string.Empty;
        string szQueueDate = string.Empty;
        string szStatus = string.Empty;
        string szCondition1;

        string szLocalSQLCondition = string.Empty;
        string szSQLJobStatus = string.Empty;

        string szQEngineSplitter = "/";
        string szQEngineReplaceToWildCard = "%";

        string szQEngineSeperator = string.Empty;

        string szAccessQEngine = string.Empty;

        SchedulingEngine[] objSchedulingEngine;
        Status[] objStatus;

        szError = string.Empty;

        try
        {
            szsqlCmd = new StringBuilder();
            szPCKeyList = new StringBuilder(); 
            
            // Any error the constructor puts in szError is overwritten by the C1010_GetData call
            // further down before szError is read.
            objDB = new DBOperation(out szError);


            // For Database Filtering

            /****** JOB's Name ******/
            if (!string.IsNullOrEmpty(IN_objFilter.JobMasks.JobName))
            {
                // '*' in the mask becomes the SQL LIKE wildcard '%' before quotes are doubled. For
                // example, a mask of "BACK*" gives NAME Like 'BACK%'.
                szLocalSQLCondition = szLocalSQLCondition + " NAME Like '" + EscapeSqlLiteral(IN_objFilter.JobMasks.JobName.Replace('*', '%')) + "'";
            }


            /****** JOB's Class ******/
            if (!string.IsNullOrEmpty(IN_objFilter.JobMasks.JobClass))
            {
                // Class masks get the same '*' to '%' treatment as the name mask, for example
                // "NIGHT*" becomes CLASS Like 'NIGHT%'.
                szClassNames = szClassNames + " CLASS Like '" + EscapeSqlLiteral(IN_objFilter.JobMasks.JobClass.Replace('*', '%')) + "'";
            }


            /****** Date Masks ******/
            if (IN_objFilter.DateMasks.ShowAllJobs.ToLower() == "false")
            {
                if ((!string.IsNullOrEmpty(IN_objFilter.DateMasks.StartTime)) && (!string.IsNullOrEmpty(IN_objFilter.DateMasks.EndTime)))
                {
                    szCondition1 = " ([RUN_JOB_AFTER] >= '" + EscapeSqlLiteral(IN_objFilter.DateMasks.StartTime) + ":00'";
                    szCondition1 += " AND ";
                    szCondition1 = szCondition1 + " [RUN_JOB_AFTER] <= '" + EscapeSqlLiteral(IN_objFilter.DateMasks.EndTime) + ":59') OR  [RUN_JOB_AFTER] IS NULL ";

                    szQueueDate = szCondition1;
                }
                else if (!string.IsNullOrEmpty(IN_objFilter.DateMasks.StartTime))
                {
                    szQueueDate = " [RUN_JOB_AFTER] >= '" + EscapeSqlLiteral(IN_objFilter.DateMasks.StartTime) + ":00' OR  [RUN_JOB_AFTER] IS NULL ";
                }
                else if (!string.IsNullOrEmpty(IN_objFilter.DateMasks.EndTime))
                {
                    szQueueDate = szQueueDate + " [RUN_JOB_AFTER] <= '" + EscapeSqlLiteral(IN_objFilter.DateMasks.EndTime) + ":59' OR  [RUN_JOB_AFTER] IS NULL ";
                }

             
            }


            /****** Job Status Masks ******/
            if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "false" && IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "false")
            {
                objStatus = IN_objFilter.JobStatusMasks.StatusList;

                foreach (Status objStatuss in objStatus)
                {
                    if (objStatuss.selected.ToLower() == "true" && int.TryParse(Convert.ToString(objStatuss.status_id), out iStatus))
                    {
                        if (!string.IsNullOrEmpty(szStatus))
                        {
                            szStatus += ",";
                        }

                        szStatus += iStatus;
                    }
                }
            }
            else
            {
                if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "true")
                {
                    szStatus = "0";
                }
                else if (IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "true")
                {
                    szStatus = "0,1,2,3,4,5,6,7,9,10,11,12,13,14,15";
                }
            }


            /******  Scheduling Engines ******/
            objSchedulingEngine = IN_objFilter.QueueEngineMasks.SchedulingEngines;

            // An engine named "ALL" stops the loop, so engines listed after it add nothing. Only
            // the entry whose Name equals g_szSchedulingEngine adds access conditions to
            // szAccessQEngine.
            foreach (SchedulingEngine objEngine in objSchedulingEngine)
            {
                if (objEngine.Name == "ALL" )
                    break;
                else if (objEngine.Name == g_szSchedulingEngine)
                {
                    foreach (string szQueueEnginess in objEngine.QueueEngine)
                    {
                        if (!string.IsNullOrEmpty(szAccessQEngine))
                        {
                            szAccessQEngine = szAccessQEngine + "        OR " + szLineBreak;
                        }

                        /***For database AJS->QueueEngine on server***/
                        szAccessQEngine = szAccessQEngine + "      (RUN_ON_SERVER = '" + EscapeSqlLiteral(szQueueEnginess) + "'" + szLineBreak;

                        /***For database AJS->Queue Engine ***/
                        szAccessQEngine = szAccessQEngine + "        OR " + szLineBreak;
                        szAccessQEngine = szAccessQEngine + "         (((char(13) + char(10) + CAST(QUEUES AS NVARCHAR(MAX)) )) LIKE '%' + (char(13) + char(10)) + '" + EscapeSqlLiteral(szQueueEnginess) + "\\%' " + szLineBreak;

                        // The "(LOCAL)\" line test is added only when the queue engine argument
                        // holds something besides slashes.
                        if (!string.IsNullOrEmpty(IN_szQueueEngine.Replace(szQEngineSplitter, "")))
                        {
                            szAccessQEngine = szAccessQEngine + "          OR " + szLineBreak;
                            szAccessQEngine = szAccessQEngine + "          (((char(13) + char(10) + CAST(QUEUES AS NVARCHAR(MAX)) )) LIKE '%' + (char(13) + char(10)) + '(LOCAL)\\%' " + szLineBreak;
                            szAccessQEngine = szAccessQEngine + "          )  " + szLineBreak;
                        }
                        szAccessQEngine = szAccessQEngine + "         AND RUN_ON_SERVER IS NULL )  " + szLineBreak;

                        // The check on the next line wraps szQueue in commas and looks for
                        // ",'name',". It therefore expects L1160_QueueMacroFilter to return
                        // comma-separated quoted names. For example, "'Q1','Q2'" with queue name
                        // Q2 gives ",'Q1','Q2',", which contains ",'Q2',".
                        szQueue = L1160_QueueMacroFilter(IN_szQueueEngine.Split(new string[] { szQEngineSeperator }, StringSplitOptions.None));

                        if (("," + szQueue + ",").IndexOf(",'" + IN_szQueueName + "',") > -1)
                        {
                            szAccessQEngine = szAccessQEngine + "         OR " + szLineBreak;
                            szAccessQEngine = szAccessQEngine + "         (QUEUES LIKE '" + EscapeSqlLiteral(IN_szQueueName) + "' AND RUN_ON_SERVER  IS NULL) " + szLineBreak;
                        }

                        // This branch runs when the engine argument is empty or only slashes.
                        // Slashes alone take the queue names from
                        // L1150_GetQueuesFromQueueEngineAndQueue, and an empty engine uses the
                        // queue name as given.
                        if (string.IsNullOrEmpty(IN_szQueueEngine.Replace(szQEngineSplitter, "")))
                        {
                            if (!string.IsNullOrEmpty(IN_szQueueEngine))
                            {
                                szQueueNames = L1150_GetQueuesFromQueueEngineAndQueue(IN_szQueueEngine, IN_szQueueName);
                            }
                            else
                            {
                                szQueueNames = IN_szQueueName;
                            }

                            szAccessQEngine = szAccessQEngine + "         OR " + szLineBreak;
                            szAccessQEngine = szAccessQEngine + "         (QUEUES LIKE '" + EscapeSqlLiteral(szQueueNames) + "' AND RUN_ON_SERVER  IS NULL) " + szLineBreak;
                        }

                        szAccessQEngine = szAccessQEngine + "        )" + szLineBreak;
                    }

                    // With no engine, no queue and no job names requested, each entry
                    // L1160_QueueMacroFilter returns for this engine's list is added as a
                    // whole-line match against QUEUES. CR LF goes on both sides, so only a
                    // complete line matches. szQE is put in the SQL as an expression between +
                    // operators without extra quotes, so each entry must already be a quoted
                    // literal such as 'Q1'.
                    if (string.IsNullOrEmpty(IN_szQueueEngine) && string.IsNullOrEmpty(IN_szQueueName) && string.IsNullOrEmpty(IN_szJobNames))
                    {
                        szQueue = L1160_QueueMacroFilter(objEngine.QueueEngine);
                        szSQLJobStatus = szQueue;
                        foreach (string szQE in szSQLJobStatus.Split(',')) 
                        {
                            szAccessQEngine = szAccessQEngine  + "  OR " + szLineBreak;
                            szAccessQEngine = szAccessQEngine + "  ((((CHAR(13) + CHAR(10) + CAST(QUEUES AS NVARCHAR(MAX)) + CHAR(13) + CHAR(10) )) LIKE '%' + CHAR(13) + CHAR(10) + " + szQE + " + CHAR(13) + CHAR(10)" + szLineBreak;
                            szAccessQEngine = szAccessQEngine + "  ) " + szLineBreak;
                            szAccessQEngine = szAccessQEngine + "  AND RUN_ON_SERVER IS NULL )" + szLineBreak;
                        }

                        szAccessQEngine = szAccessQEngine + "          OR " + szLineBreak;
                        szAccessQEngine = szAccessQEngine + "          (((char(13) + char(10) + CAST(QUEUES AS NVARCHAR(MAX)) )) LIKE '%' + (char(13) + char(10)) + '(LOCAL)\\%' " + szLineBreak;
                        szAccessQEngine = szAccessQEngine + "          )  " + szLineBreak;
                    }
                }
            }


            // Build the SQL Query
            if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "true")
            {
                szsqlCmd.Append(" SELECT AJS_JOB_NEW.PCKEY FROM ( ");
                szsqlCmd.Append(" SELECT NAME, MIN([RUN_JOB_AFTER]) AS [RUN_JOB_AFTER]   FROM   [AJS_JOB] ");
            }
            else if (IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "true")
            {
                szsqlCmd.Append(" SELECT AJS_JOB_NEW.PCKEY FROM ( ");
                szsqlCmd.Append(" SELECT NAME, MAX([RUN_JOB_AFTER]) AS [RUN_JOB_AFTER]   FROM   [AJS_JOB] ");
            }
            else
            {
                // Only PCKEY is read from the result further down; the other columns are selected
                // but not used in this method.
                szsqlCmd.Append(" SELECT PCKEY, NAME, RUN_ON_SERVER, RUN_ON_QUEUE, QUEUES ");
                szsqlCmd.Append(" FROM   [AJS_JOB] ");
            }

            // With both engine and queue given, the condition matches rows assigned to that exact
            // server and queue pair. It also matches rows with no server whose QUEUES match the
            // names L1150_GetQueuesFromQueueEngineAndQueue returns.
            if (!string.IsNullOrEmpty(IN_szQueueEngine) && !string.IsNullOrEmpty(IN_szQueueName))
            {
                if (!string.IsNullOrEmpty(szCondition))
                {
                    szCondition = szCondition + "        AND " + szLineBreak;
                }

                szCondition = szCondition + "        (" + szLineBreak;
                szCondition = szCondition + "         (RUN_ON_SERVER ='" + EscapeSqlLiteral(IN_szQueueEngine) + "' AND RUN_ON_QUEUE ='" + EscapeSqlLiteral(IN_szQueueName) + "') " + szLineBreak;

                szQueueNames = L1150_GetQueuesFromQueueEngineAndQueue(IN_szQueueEngine, IN_szQueueName);

                szCondition = szCondition + "         OR " + szLineBreak;
                szCondition = szCondition + "         (QUEUES LIKE '" + EscapeSqlLiteral(szQueueNames) + "' AND RUN_ON_SERVER  IS NULL) " + szLineBreak;

                szCondition = szCondition + "        )" + szLineBreak;

            }
            else
            {
                if (!string.IsNullOrEmpty(IN_szQueueEngine))
                {
                    if (!string.IsNullOrEmpty(szCondition))
                    {
                        szCondition = szCondition + "        AND " + szLineBreak;
                    }

                    IN_szQueueEngine = IN_szQueueEngine.Replace(szQEngineSplitter, szQEngineReplaceToWildCard);

                    szCondition = szCondition + "         (RUN_ON_SERVER = '" + EscapeSqlLiteral(IN_szQueueEngine) + "'" + szLineBreak;

                    szCondition = szCondition + "        OR " + szLineBreak;
                    szCondition = szCondition + "         (((char(13) + char(10) + CAST(QUEUES AS NVARCHAR(MAX)) )) LIKE '%' + (char(13) + char(10)) + '" + EscapeSqlLiteral(IN_szQueueEngine) + "\\%' " + szLineBreak;
                    szCondition = szCondition + "         AND RUN_ON_SERVER IS NULL )  " + szLineBreak;

                    szCondition = szCondition + "        )" + szLineBreak;
                }
            }

            // The remaining filters are ANDed on in a fixed order: name mask, class mask, date
            // range, engine access, status, then explicit job names.
            if (!string.IsNullOrEmpty(szLocalSQLCondition))
            {
                if (!string.IsNullOrEmpty(szCondition))
                {
                    szCondition = szCondition + "        AND ";
                }

                szCondition = szCondition + " " + szLocalSQLCondition + szLineBreak;
            }

            if (!string.IsNullOrEmpty(szClassNames))
            {
                if (!string.IsNullOrEmpty(szCondition))
                {
                    szCondition = szCondition + "        AND ";
                }

                szCondition = szCondition + " " + szClassNames + szLineBreak;
            }


            if (!string.IsNullOrEmpty(szQueueDate))
            {
                if (!string.IsNullOrEmpty(szCondition))
                {
                    szCondition = szCondition + "        AND ";
                }

                szCondition = szCondition + " (" + szQueueDate + ")" + szLineBreak;
            }

            if (!string.IsNullOrEmpty(szAccessQEngine))
            {
                if (!string.IsNullOrEmpty(szCondition))
                {
                    szCondition = szCondition + "        AND ";
                }

                szCondition = szCondition + " (" + szAccessQEngine + ")" + szLineBreak;
            }

            if (!string.IsNullOrEmpty(szStatus))
            {
                if (!string.IsNullOrEmpty(szCondition))
                {
                    szCondition = szCondition + "        AND ";
                }

                // The tab characters are only whitespace inside the SQL; the list holds integers,
                // so no quoting is needed.
                szCondition = szCondition + "  STATUS IN\t (" + szStatus + ")" + szLineBreak;

                // For the next instance, rows with the listed statuses are kept only if
                // RUN_JOB_AFTER is now or later, or if their STATUS is not JobRunStatus.Starting.
                if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "true")
                {
                    szCondition = szCondition + "  AND ([RUN_JOB_AFTER]\t>=\tGETDATE() OR STATUS <> " + (int)JobRunStatus.Starting + ")" + szLineBreak;
                }
            }

            // Job names are split on commas without trimming and compared by equality. szTemp is
            // empty on the first pass, so "J1,J2" gives "( name = 'J1' OR name = 'J2' )". An input
            // of "J1, J2" would compare against ' J2' with the leading space.
            if (!string.IsNullOrEmpty(IN_szJobNames))
            {
                if (!string.IsNullOrEmpty(szCondition))
                {
                    szCondition = szCondition + "        AND ";
                }

                szJobNames = IN_szJobNames.Split(',');
                szCondition = szCondition + "( ";

                for (i = 0; i < szJobNames.Length; i++)
                {
                        szJobName = szJobNames[i];
                        szCondition = szCondition + szTemp + "   name = '" + EscapeSqlLiteral(szJobName) + "' ";
                        szTemp = "  OR ";                    
                }

                szCondition = szCondition + " )";
            }

            // "WHERE 1 = 1" lets the "AND ..." status clauses below be appended whether or not any
            // filter was built.
            if (!string.IsNullOrEmpty(szCondition))
            {
                szsqlCmd.Append("   WHERE " + szCondition);
            }
            else
            {
                szsqlCmd.Append("   WHERE 1 = 1 ");
            }

            // IN_szStatus adds one more clause. "99" and "0" combine dependency flags with status
            // tests, and "8" or any other integer compares STATUS directly. Empty or non-numeric
            // text adds nothing. Every call in L2000_ReleaseJobs passes "8".
            if (IN_szStatus == "99")
            {
                szsqlCmd.Append(" AND (((USE_FILE_DEPENDENCY = 1 OR [USE_JOB_DEPENDENCY] = 1 OR [USE_ODBC_DEPENDENCY] = 1)  AND [WAIT_DEPENDENCY] = 1)  AND  (STATUS <> "
                                 + (int)JobRunStatus.Deactivated
                                 + " AND STATUS <> "
                                 + (int)JobRunStatus.Restart
                                 + " AND STATUS <> "
                                 + (int)JobRunStatus.Success
                                 + " AND STATUS <> "
                                 + (int)JobRunStatus.Starting
                                 + "))");
            }
            else if (IN_szStatus == "0")
            {
                szsqlCmd.Append(" AND ([WAIT_DEPENDENCY] = 0 OR (USE_FILE_DEPENDENCY = 0 AND [USE_JOB_DEPENDENCY] = 0 AND [USE_ODBC_DEPENDENCY] = 0 AND [WAIT_DEPENDENCY] = 1)) AND  (STATUS = 0)");
            }                      
            else if (IN_szStatus == "8")
            {
                szsqlCmd.Append(" AND STATUS = " + IN_szStatus);
            }
            else
            {
                if (!string.IsNullOrEmpty(IN_szStatus) && int.TryParse(IN_szStatus, out iStatus))
                {
                    szsqlCmd.Append(" AND STATUS = " + iStatus);
                }
            }

            if (IN_objFilter.DateMasks.ShowNextJobInstance.ToLower() == "true" || IN_objFilter.DateMasks.ShowLastJobInstance.ToLower() == "true")
            {
                szsqlCmd.Append(" GROUP BY NAME ");

                szsqlCmd.Append(" ) AS TEMP ");
                szsqlCmd.Append(" INNER JOIN [AJS_JOB]  AS AJS_JOB_NEW ");
                szsqlCmd.Append(" ON (AJS_JOB_NEW.NAME = TEMP.NAME AND AJS_JOB_NEW.[RUN_JOB_AFTER] = TEMP.[RUN_JOB_AFTER]) ");
            }

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQLHOLD", szsqlCmd.ToString());

            // A null result or one without tables leaves the key list empty, which then leads to
            // the READ_ONLY or empty return below.
            objDataSet = objDB.C1010_GetData(szsqlCmd.ToString(), out szError);

            if (objDataSet != null)
            {
                if (objDataSet.Tables.Count > 0)
                {
                    // Keys are joined with commas in row order, so rows with PCKEY 12 and 15 give
                    // "12,15".
                    for (i = 0; i < objDataSet.Tables[0].Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(szPCKeyList.ToString()))
                        {
                            szPCKeyList.Append(",");
                        }

                        szPCKeyList.Append(objDataSet.Tables[0].Rows[i]["PCKEY"].ToString());
                    }
                }
            }

            if (!IN_bIsAdmin)
            {
                // For non-admins, L2150_GetPCKeysWithAccessRight narrows the list using the
                // allowed engine list and rights, and it may set szError.
                szPCKeyList = new StringBuilder(L2150_GetPCKeysWithAccessRight(szPCKeyList.ToString(), IN_szAllowedQEList, IN_szSERight, IN_szQERights, IN_bIsAdmin, out szError));
            }
            
            // The action runs when keys remain and szError is either empty or mentions
            // "READ_ONLY_RIGHT". With keys but any other error, szReturn stays empty and the error
            // goes out through szError.
            if (!string.IsNullOrEmpty(szPCKeyList.ToString()) && (string.IsNullOrEmpty(szError) || szError.IndexOf("READ_ONLY_RIGHT") > -1))
            {
                if (IN_szAction == "HOLD")
                {
                    szReturn = L1180_HoldJobWithPCKey(szPCKeyList.ToString(), IN_sLogonUser);
                }
                else if (IN_szAction == "RE_RUN")
                {
                    szReturn = L2011_ReRunJobWithPCKey(szPCKeyList.ToString());
                }
                else
                {
                    szReturn = L2010_ReleaseJobWithPCKey(szPCKeyList.ToString());
                }
            }
            else if (string.IsNullOrEmpty(szPCKeyList.ToString()))
            {
                if (!IN_bIsAdmin)
                {
                    szReturn = "Error: READ_ONLY";
                }
            }
        }
        catch (Exception ex)
        {
            // szError keeps whatever it held when the exception occurred; callers see "0" as the
            // return value.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1190_GetPCKeyFromDatabase");
            szReturn = "0";
        }
        finally
        {
            objDB = null;
            objDataSet = null;
            szsqlCmd = null;
            szPCKeyList = null; 
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }


    /// <summary>
    /// Escape a value placed inside a quoted SQL literal
    /// </summary>
    /// <param name="IN_szValue"></param>
    /// <returns></returns>
    private static string EscapeSqlLiteral(string IN_szValue)
    {
        // Doubling single quotes keeps the value inside one SQL string literal, so "it's" becomes
        // "it''s". Null stays null, and concatenating null into the query text adds nothing, which
        // leaves an empty literal ''.
        return IN_szValue == null ? null : IN_szValue.Replace("'", "''");
    }


    /// <summary>
    /// Release Jobs
    /// </summary>
    /// <param name="IN_szQueueEngine"></param>
    /// <param name="IN_szJobPCKeys"></param>
    /// <param name="IN_szJobNames"></param>
    /// <param name="IN_szQueueName"></param>
    /// <param name="IN_szFilter">Filter for Job Keys</param>
    /// <param name="IN_szSERight"></param>
    /// <param name="IN_szQERights"></param>
    /// <param name="IN_bIsAdmin"></param>
    /// <param name="OUT_szError"></param>
    /// <returns></returns>
    public string L2000_ReleaseJobs(string IN_szQueueEngine, string IN_szJobPCKeys, string IN_szJobNames, string IN_szQueueName, string IN_szFilter, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, out string OUT_szError)
    {
        // The cases are checked in order: explicit PC keys first, then queue name, then job names,
        // then the filter alone. A non-admin gets an allowed engine list only when a filter is
        // supplied. With an empty filter that list stays empty and the call ends with "Error:
        // READ_ONLY".
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2000_ReleaseJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());

        string szReturn = string.Empty;

        string sFilterQueuesByGroup = string.Empty;
        OUT_szError = string.Empty;

        JobFilter objJobFilter = new JobFilter();

        try
        {

            // The test is against "" only, so a null filter still reaches JobFilter.FromXmlString.
            if (IN_szFilter != "")
            {
                objJobFilter = JobFilter.FromXmlString(IN_szFilter);

                if (!IN_bIsAdmin)
                {
                    // The returned list serves as the allowed queue engine list passed to
                    // L2150_GetPCKeysWithAccessRight and to L1190_GetPCKeyFromDatabase.
                    sFilterQueuesByGroup = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER", "QUEUES", objJobFilter, true, false, false);
                }
            }

            if ((!string.IsNullOrEmpty(sFilterQueuesByGroup)) || (IN_bIsAdmin))
            {
                if (!string.IsNullOrEmpty(IN_szJobPCKeys))
                {
                    if (!IN_bIsAdmin)
                    {
                        IN_szJobPCKeys = L2150_GetPCKeysWithAccessRight(IN_szJobPCKeys, sFilterQueuesByGroup, IN_szSERight, IN_szQERights, IN_bIsAdmin, out OUT_szError);
                    }

                    // The rule matches L1190: release when keys survive and the error is empty or
                    // mentions "READ_ONLY_RIGHT". Any other error leaves szReturn empty with the
                    // text in OUT_szError.
                    if (!string.IsNullOrEmpty(IN_szJobPCKeys) && (string.IsNullOrEmpty(OUT_szError) || OUT_szError.IndexOf("READ_ONLY_RIGHT") > -1))
                    {
                        szReturn = L2010_ReleaseJobWithPCKey(IN_szJobPCKeys);
                    }
                    else if (string.IsNullOrEmpty(IN_szJobPCKeys))
                    {
                        if (!IN_bIsAdmin)
                        {
                            szReturn = "Error: READ_ONLY";
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(IN_szQueueName))
                {
                    //Get PCKey from local Database.
                    szReturn = L1190_GetPCKeyFromDatabase("RELEASE", IN_szQueueEngine, IN_szJobNames, IN_szQueueName, "8", objJobFilter, sFilterQueuesByGroup, IN_bIsAdmin, IN_szSERight, IN_szQERights, "", out OUT_szError);
                }

                else if (!string.IsNullOrEmpty(IN_szJobNames))
                {
                    szReturn = L1190_GetPCKeyFromDatabase("RELEASE", IN_szQueueEngine, IN_szJobNames, string.Empty, "8", objJobFilter, sFilterQueuesByGroup, IN_bIsAdmin, IN_szSERight, IN_szQERights, "", out OUT_szError);
                }

                else
                {
                    // With no keys, queue or job names, only the XML filter and the access list
                    // decide which jobs are released.
                    szReturn = L1190_GetPCKeyFromDatabase("RELEASE", "", "", "", "8", objJobFilter, sFilterQueuesByGroup, IN_bIsAdmin, IN_szSERight, IN_szQERights, "", out OUT_szError);
                }
            }
            else
            {
                szReturn = "Error: READ_ONLY";
            }
        }
        catch (Exception ex)
        {
            // After an exception the method returns whatever szReturn held, usually empty, and
            // OUT_szError keeps its last value.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2000_ReleaseJobs");
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }


    /// <summary>
    /// Release jobs with JOB Keys
    /// </summary>
    /// <param name="IN_szJobPCKeys"></param>
    public string L2010_ReleaseJobWithPCKey(string IN_szJobPCKeys)
    {
        // Keys are parsed with Int32.Parse and released one at a time through
        // JobInScheduler.ReleaseJob with 0 as the second argument. Success returns the number
        // processed as text, such as "3" for "5,7,9".
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2010_ReleaseJobWithPCKey");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);

        int i = 0;
        int PCKey = 0;

        int m_iCount = 0;

        string szPCKeys = string.Empty;

        ajs_AOLib.JobInScheduler objJob;

        string[] szPCKeyArray = null;
        try
        {
            objJob = new ajs_AOLib.JobInSchedulerClass();


            if (!string.IsNullOrEmpty(IN_szJobPCKeys))
            {
                szPCKeyArray = IN_szJobPCKeys.Split(',');
                // STEP 1: This will release
                for (i = 0; i < szPCKeyArray.Length; i++)
                {
                    PCKey = Int32.Parse(szPCKeyArray[i]);
                    // m_iCount is the number of keys not yet released, counting the current one.
                    // For "5,7,9" failing on 7, i is 1 and m_iCount is 2, so the error text starts
                    // with "1|||".
                    m_iCount = szPCKeyArray.Length - i;
                    objJob.ReleaseJob(PCKey, 0);
                }
            }

            // After the loop i equals the number of keys; with empty input it stays 0, so "0" is
            // returned.
            szPCKeys = Convert.ToString(i);
        }
        catch (Exception ex)
        {
            // The failure text is the count released, then "|||", then a message. m_iCount is
            // compared with APIConstants.num.SINGLE to choose between job and jobs, and the
            // generic wording is used when the count is lower.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2010_ReleaseJobWithPCKey");

            // Count didn't release
            if (m_iCount == (int)APIConstants.num.SINGLE)
                szPCKeys = i + "|||Could not release " + m_iCount + " job";
            else if (m_iCount > (int)APIConstants.num.SINGLE)
                szPCKeys = i + "|||Could not release " + m_iCount + " jobs";
            else
                szPCKeys = i + "|||Could not release jobs";
        }
        finally
        {
            objJob = null;
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szPCKeys);
        return szPCKeys;
    }


    /// <summary>
    /// Release jobs with JOB Names
    /// </summary>
    /// <param name="IN_szJobNames"></param>
    /// <returns></returns>
    public string L2020_ReleaseJobWithJobName(string IN_szJobNames)
    {

        // Names are split on commas and released one at a time with JobInScheduler.ReleaseJobs.
        // The return is the number processed.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2020_ReleaseJobWithJobName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);

        int i;

        ajs_AOLib.JobInScheduler objJob;

        string szJobName;
        string szReturn = string.Empty;

        i = 0;

        try
        {
            objJob = new ajs_AOLib.JobInSchedulerClass();
            if (!string.IsNullOrEmpty(IN_szJobNames))
            {
                string[] szJobNamees = IN_szJobNames.Split(',');

                for (i = 0; i < szJobNamees.Length; i++)
                {
                    szJobName = szJobNamees[i];
                    objJob.ReleaseJobs(szJobName, 0);
                }
            }

            szReturn = Convert.ToString(i);
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2020_ReleaseJobWithJobName");
            // On failure the index of the failing name is returned without an error marker. For
            // "A,B,C" failing on B, the result is "1", the same form a successful single release
            // would give.
            szReturn = Convert.ToString(i);
        }
        finally
        {
            objJob = null;
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }


    /// <summary>
    /// Reads a queue engine's entries through ajs_AOLib and turns each into a Queue tagged with
    /// g_szSchedulingEngine, the engine name and the entry name. On any exception it logs and
    /// returns whatever was collected, possibly an empty list.
    /// </summary>
    public List<Queue> L2021_GetAllQueuesByQEngine(string IN_szQueueEngine)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2021_GetAllQueuesByQEngine");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        int m_iCount = 0;

        List<Queue> objQueues = new List<Queue>();
        Queue objQueue;
        ajs_AOLib.System objQueueEngine;
        ajs_AOLib.QueueEntryCollection objQueueEntryColl;

        try
        {
            objQueueEngine = new ajs_AOLib.SystemClass();
            objQueueEntryColl = new ajs_AOLib.QueueEntryCollectionClass();

            // The "as" cast yields null when the result is not a QueueEntryCollection, and the
            // Count read then throws into the catch, giving an empty list.
            objQueueEntryColl = objQueueEngine.GetQueueEntry(IN_szQueueEngine) as ajs_AOLib.QueueEntryCollection;

            m_iCount = objQueueEntryColl.Count;

            // An empty first answer is retried once with the same call before the result is
            // treated as having no queues.
            if (m_iCount == (int)APIConstants.num.ZERO)
            {
                objQueueEntryColl = objQueueEngine.GetQueueEntry(IN_szQueueEngine) as ajs_AOLib.QueueEntryCollection;
                m_iCount = objQueueEntryColl.Count;
            }

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "iColCount", m_iCount.ToString());

            if (m_iCount > (int)APIConstants.num.ZERO)
            {
                foreach (ajs_AOLib.QueueEntry objQueuee in objQueueEntryColl)
                {
                    objQueue = new Queue();

                    objQueue.scheduling_engine = g_szSchedulingEngine;
                    objQueue.queue_engine = IN_szQueueEngine;
                    objQueue.name = objQueuee.Name;

                    objQueues.Add(objQueue);
                }
            }

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objQueues.Length", objQueues.Count.ToString());
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2021_GetAllQueuesByQEngine");
       }
        finally
        {
            objQueueEngine = null;
            objQueueEntryColl = null;
            objQueue = null;
        }

        return objQueues;
    }

     
    /// <summary>
    /// Reads every AJS_MACRO row of category '4' and turns each into a Macro. Its name comes from
    /// the macro column, and its queue_engine array comes from the definition split on CR LF, with
    /// empty entries kept. For example, "A", CR LF, "B", CR LF gives A, B and an empty string.
    /// </summary>
    public List<Macro> L2021_GetAllQEngineByMacro()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2021_GetAllQueuesByQEngine");
        List<Macro> objMacro = new List<Macro>();
        DataSet objDataSet = null;
        DBOperation objDB;
        StringBuilder szsqlCmd;
        string szError = string.Empty;
        // The database object is created outside the try, so an exception from its constructor
        // reaches the caller instead of the catch below.
        objDB = new DBOperation(out szError);

        try
        {
            szsqlCmd = new StringBuilder();

            szsqlCmd.Append(" SELECT [pckey],[modify_time],[macro],[definition] FROM [dbo].[AJS_MACRO] WHERE [category] = '4'");

            objDataSet = objDB.C1010_GetData(szsqlCmd.ToString(), out szError);

            if (objDataSet != null)
            {
                if (objDataSet.Tables.Count > 0)
                {
                    foreach (DataRow dr in objDataSet.Tables[0].Rows)
                    {
                        Macro objMacroobj = new Macro();
                        // The columns are selected in lower case but read in upper case, which
                        // works because DataRow column lookup falls back to a case-insensitive
                        // name match.
                        objMacroobj.name = dr["MACRO"].ToString();
                        objMacroobj.queue_engine = dr["DEFINITION"].ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                        objMacro.Add(objMacroobj);
                    }
                }
            }
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objMacro.Length", objMacro.Count.ToString());
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2021_GetAllQueuesByQEngine");
        }
        finally
        {
            objDataSet = null;
            objDB = null;
            szsqlCmd = null;
        }
        return objMacro;

    }

}
