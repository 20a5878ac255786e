/*
 * Carries out rerun, run-now and cancel requests on scheduled jobs for the web console, and limits
 * each request to the queue engines the caller has rights on. L2022 turns the caller's
 * scheduling-engine right, per-engine rights and the queue-engine mask in a job filter into a SQL
 * condition naming the permitted engines. An empty condition means no engine is permitted. The
 * request methods (L2023, L2024, L2026, L2028) parse the filter and build that condition for
 * non-admins. They narrow any supplied PC keys through L2150, then pass the comma-separated keys
 * to a worker method that calls a scheduler object once per key. Workers return how many keys they
 * handled, adding a '|||' message when one fails; request methods return 'Error: READ_ONLY' when
 * rights block everything and 'Error' on an exception.
 */
using ajs_AOLib;
using VALNEVO_WEB_AGS_REGLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;

public partial class Functions
{
    #region L2022_GetAllAllowedQueueEngineList

    /// <summary>
    /// Returns a SQL fragment such as ' RUN_ON_SERVER IN ('A','B')  OR QUEUES LIKE 'A\%' ... ' plus
    /// optional macro clauses. It returns an empty string when IN_szQEFieldName is empty or no
    /// engine qualifies. IN_bRight picks the run-or-edit test, IN_bIsDeleteJob narrows that test to
    /// edit, and IN_bQMacro adds clauses for jobs whose queues are given as macros. Because the
    /// fragment is a chain of top-level ORs, a caller joining it to other conditions with AND has
    /// to bracket it.
    /// </summary>
    public string L2022_GetAllAllowedQueueEngineList(string IN_szSERight, string IN_szQERights, string IN_szQEFieldName, string IN_szQueueFieldName, JobFilter IN_objFilter, bool IN_bRight, bool IN_bQMacro, bool IN_bIsDeleteJob)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2022_GetAllAllowedQueueEngineList");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQEFieldName", IN_szQEFieldName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueFieldName", IN_szQueueFieldName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bQMacro", IN_bQMacro.ToString());

        string szSQL = String.Empty;
        int i, iQERight, iSERight, iQueueEngs, iCounter2;
        string szQueue, szQueueEng;
        string[] QueueEngs = new string[0];
        string[] QueueRightPair = new string[0];
        StringBuilder sbQueueEngine;
        StringBuilder sbQueueName;
        RegistryReading LArgRegistry;
        string LineFeedConstruct = "\r\n";
        string szMacro = String.Empty;
        string szQueueMacroFilter = String.Empty;

        bool bFilterSEQueues = false;


        // Collects accepted engine names in registry order. The list feeds L1160_QueueMacroFilter
        // and the local-engine check further down.
        List<string> lstQueues = new List<string>();

        try
        {
            // Without the engine column name no fragment can be formed, so the method returns an
            // empty string. The request methods below treat an empty string as no access for
            // non-admins.
            if (!string.IsNullOrEmpty(IN_szQEFieldName))
            {
                iSERight = -1;
                iCounter2 = 0;
                szQueue = String.Empty;
                QueueEngs = new string[0];
                QueueRightPair = new string[0];
                sbQueueEngine = new StringBuilder();
                sbQueueName = new StringBuilder();
                LArgRegistry = new RegistryReading();
                bool bSchedletOrAllEntered = false;

                // Starts from every queue engine listed in the registry. The filter can only
                // narrow this list; it never adds a name that isn't registered.
                QueueEngs = LArgRegistry.C4020_GetQueueEngineServers();


                // With a filter, only registry engines listed under the mask entry whose Name
                // equals g_szSchedulingEngine are kept. Names compare exactly and
                // case-sensitively, entries for other scheduling engines are ignored, and an
                // engine named twice in the mask is kept twice.
                if (IN_objFilter != null)
                {
                    List<string> lQueueEngsAfterFilter = new List<string>();
                    List<string> lQueueEngsInRegistry = new List<string>(QueueEngs);

                    if (IN_objFilter.QueueEngineMasks.SchedulingEngines != null)
                    {
                        foreach (SchedulingEngine objSE in IN_objFilter.QueueEngineMasks.SchedulingEngines)
                        {
                            // An entry named ALL anywhere in the mask keeps the full registry
                            // list. It also switches the macro clause further down to its
                            // catch-all form.
                            if (objSE.Name == "ALL")
                            {
                                bSchedletOrAllEntered = true;
                            }
                            if (objSE.Name == g_szSchedulingEngine)
                            {
                                foreach (string szQE in objSE.QueueEngine)
                                {
                                    foreach (string szQueueEngineInRegistry in lQueueEngsInRegistry)
                                    {
                                        if (szQE == szQueueEngineInRegistry)
                                        {
                                            lQueueEngsAfterFilter.Add(szQueueEngineInRegistry);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Without ALL, the filtered list replaces the registry list even when it is
                    // empty. In that case no engine is examined, sbQueueEngine stays empty and the
                    // method returns an empty string.
                    if (!bSchedletOrAllEntered)
                    {
                        QueueEngs = lQueueEngsAfterFilter.ToArray();
                    }
                }


                iQueueEngs = QueueEngs.Length;
                if (iQueueEngs > 0)
                {
                    // A missing scheduling-engine right becomes -1, the starting right for every
                    // engine without its own pair. A non-numeric value throws, and the catch
                    // returns the still-empty szSQL.
                    if (!String.IsNullOrEmpty(IN_szSERight))
                    {
                        iSERight = int.Parse(IN_szSERight);
                    }

                    // IN_szQERights is a comma list of 'ENGINE||RIGHT' pairs, for example 'QE1||3,
                    // QE2||1'.
                    if (!String.IsNullOrEmpty(IN_szQERights))
                    {
                        QueueRightPair = IN_szQERights.Split(',');
                    }

                    szQueue = string.Empty;

                    for (i = 0; i < iQueueEngs; i++)
                    {
                        bFilterSEQueues = false;

                        // Each engine starts from the scheduling-engine right and takes the right
                        // of the first pair whose trimmed name matches it case-insensitively.
                        // Example with IN_szSERight '2' and the pairs above: ' qe2 ' trims to
                        // 'qe2', matches ' QE2' and gets 1, while QE3 has no pair and keeps 2.
                        iQERight = iSERight;
                        szQueueEng = QueueEngs[i].Trim();

                        for (int x = 0; x < QueueRightPair.Length; x++)
                        {
                            if (QueueRightPair[x].Split(new string[] { "||" }, StringSplitOptions.None)[0].Trim().ToUpper() == szQueueEng.ToUpper())
                            {
                                // Only the text after the first '||' is parsed. Int32.Parse
                                // accepts spaces around the number, so 'QE1|| 3' still yields 3.
                                iQERight = Int32.Parse(QueueRightPair[x].ToUpper().Split(new string[] { "||" }, StringSplitOptions.None)[1]);
                                break;
                            }
                        }

                        // With IN_bRight false, every right but 1 (denied) lets the engine in. With
                        // IN_bRight true, RUN or EDIT qualifies; for deletes only EDIT does.
                        if (!IN_bRight)
                        {
                            if (!(iQERight == 1))
                            {
                                bFilterSEQueues = true;
                            }
                        }
                        else if (IN_bRight)
                        {
                            if (!IN_bIsDeleteJob)
                            {
                                if (iQERight == (int)g_enumIADRight.EIR_RUN || iQERight == (int)g_enumIADRight.EIR_EDIT)
                                {
                                    bFilterSEQueues = true;
                                }
                            }
                            else
                            {
                                if (iQERight == (int)g_enumIADRight.EIR_EDIT)
                                {
                                    bFilterSEQueues = true;
                                }

                            }

                        }



                        if (bFilterSEQueues)
                        {
                            // Embedded single quotes are doubled so each engine name stays one SQL
                            // literal. szQueue is empty for the first accepted engine and ','
                            // afterwards, which gives 'A','B'.
                            sbQueueEngine.Append(szQueue + "'" + szQueueEng.Replace("'", "''") + "'");

                            lstQueues.Add(szQueueEng);


                            if (!String.IsNullOrEmpty(IN_szQueueFieldName))
                            {
                                // Also admits rows whose queue value starts with the engine name
                                // followed by a backslash. The C# escape leaves a single
                                // backslash, so SQL sees LIKE 'A\%'.
                                sbQueueName.Append(" OR " + IN_szQueueFieldName + " LIKE '" + szQueueEng.Replace("'", "''") + "\\%' ");
                            }

                            szQueue = ",";

                            iCounter2++;
                        }
                    }
                }

                if (sbQueueEngine.Length > 0)
                {
                    // The {0} placeholder receives the macro clauses built below. When IN_bQMacro
                    // is false it receives an empty string, so nothing is appended.
                    szSQL = " " + IN_szQEFieldName + " IN (" + sbQueueEngine.ToString() + ") " + sbQueueName.ToString() + " {0} ";


                    if (IN_bQMacro)
                    {
                        // With ALL in the mask, one catch-all clause admits any row whose queues
                        // mention &QM and whose engine column is null or starts with '*'. This
                        // clause names the QUEUES column directly, not IN_szQueueFieldName.
                        if (bSchedletOrAllEntered)
                        {
                            szMacro += "  OR " + LineFeedConstruct;
                            szMacro += "  (( CAST(QUEUES AS NVARCHAR(MAX) ) LIKE '%&QM%'" + LineFeedConstruct;
                            szMacro += "  AND ( " + IN_szQEFieldName + " LIKE '*%' " + LineFeedConstruct;
                            szMacro += "  OR " + IN_szQEFieldName + " IS NULL ) ) " + LineFeedConstruct;
                            szMacro += "  ) " + LineFeedConstruct;

                        }
                        else
                        {
                            // L1160_QueueMacroFilter returns, as a comma list, the macros for the
                            // accepted engines. Each entry is placed between SQL + operators
                            // without quoting, so it has to be a SQL expression already, such as a
                            // quoted literal.
                            szQueueMacroFilter = L1160_QueueMacroFilter(lstQueues.ToArray());
                            if (!string.IsNullOrEmpty(szQueueMacroFilter))
                            {
                                string[] lstQueueMacros = szQueueMacroFilter.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string mac in lstQueueMacros)
                                {
                                    szMacro += "  OR " + LineFeedConstruct;
                                    // Wrapping both the column and the macro in CR LF makes LIKE
                                    // match only a whole line equal to the macro, including the
                                    // first and last lines of the value. As in the catch-all, the
                                    // row's engine column must be null or start with '*'.
                                    szMacro += "  ((CHAR(13) + CHAR(10) +  CAST(QUEUES AS NVARCHAR(MAX) ) + CHAR(13) + CHAR(10) LIKE ('%' + CHAR(13) + CHAR(10) +" + mac + "+ CHAR(13) + CHAR(10) + '%')" + LineFeedConstruct;
                                    szMacro += "  AND ( " + IN_szQEFieldName + " LIKE '*%' " + LineFeedConstruct;
                                    szMacro += "  OR " + IN_szQEFieldName + " IS NULL ) ) " + LineFeedConstruct;
                                    szMacro += "  ) " + LineFeedConstruct;

                                }
                            }
                        }

                        // Runs when this scheduling engine's own name is among the accepted
                        // engines (exact, case-sensitive List.Contains). Locally run rows then
                        // also qualify: either the engine column starts with '(LOCAL)', or the
                        // engine column is null and a queue line starts with '(LOCAL)'.
                        if (lstQueues.Contains(g_szSchedulingEngine))
                        {
                            szMacro += "    OR " + LineFeedConstruct;
                            szMacro += "    (( CAST(" + IN_szQEFieldName + " AS NVARCHAR(MAX) ) LIKE  '(LOCAL)%' " + LineFeedConstruct;
                            szMacro += "    ) " + LineFeedConstruct;
                            szMacro += "    OR " + LineFeedConstruct;
                            szMacro += "    (( CHAR(13) + CHAR(10) + CAST(" + IN_szQueueFieldName + " AS NVARCHAR(MAX)) + CHAR(13) + CHAR(10) LIKE '%' + CHAR(13) + CHAR(10) + '(LOCAL)%' + CHAR(13) + CHAR(10) + '%')" + LineFeedConstruct;
                            szMacro += "    AND " + IN_szQEFieldName + " IS NULL" + LineFeedConstruct;
                            szMacro += "    )  )" + LineFeedConstruct;
                        }
                    }

                    // Formatting happens once, after every macro clause is collected, so the
                    // clauses always follow the IN list and the queue LIKE terms.
                    szSQL = string.Format(szSQL, szMacro);
                }
            }

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", szSQL);
        }
        catch (Exception ex)
        {
            // Exceptions are only logged. The caller gets szSQL as it stood when the exception was
            // raised.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2022_GetAllAllowedQueueEngineList");
        }
        finally
        {
            // Clearing these references has no effect on the returned string.
            LArgRegistry = null;
            sbQueueEngine = null;
            QueueEngs = null;
            QueueRightPair = null;
            sbQueueName = null;
            lstQueues = null;
        }

        return szSQL;

    }

    #endregion

    #region L2011_ReRunJobWithPCKey

    /// <summary>
    /// Reruns each job in a comma-separated list of PC keys, in order, through one scheduler
    /// object, and returns the number of keys handled as a string. A null or empty list returns
    /// '0'. Keys go through Int32.Parse, so an empty element (as in '5,,7') or non-numeric text
    /// stops the loop at that key.
    /// </summary>
    public string L2011_ReRunJobWithPCKey(string IN_szJobPCKeys)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2011_ReRunJobWithPCKey");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);

        int i, iPCKey, iRemaining;
        JobInScheduler LObj_JobInScheduler;
        string szReturn = string.Empty;
        i = 0;
        iRemaining = 0;
        string[] szPCKeys = null;
        try
        {
            // The scheduler object is created before the key check. A failure to create it
            // therefore returns '0|||Could not rerun jobs', even for an empty list.
            LObj_JobInScheduler = new JobInSchedulerClass();
            if (!string.IsNullOrEmpty(IN_szJobPCKeys))
            {
                szPCKeys = IN_szJobPCKeys.Split(',');
                for (i = 0; i < szPCKeys.Length; i++)
                {
                    iPCKey = Int32.Parse(szPCKeys[i]);
                    // iRemaining counts this key and every later one, so when RerunJob throws it
                    // equals the number of jobs not rerun. It is set after parsing, so a parse
                    // failure leaves the previous key's count in place, or 0 on the first key.
                    iRemaining = szPCKeys.Length - i;
                    LObj_JobInScheduler.RerunJob(iPCKey);
                }
            }
            // After a full loop i equals the number of keys, for example '3' for '5,7,9'.
            szReturn = i.ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2011_ReRunJobWithPCKey");
            // i is the index of the failing key, which is also the number of keys already rerun.
            // Example: '5,7,9' with RerunJob failing on 7 gives i = 1 and iRemaining = 2, so the
            // result is '1|||Could not rerun 2 jobs'. Key 5 stays rerun.
            if (iRemaining == 1)
            {
                szReturn = i.ToString() + "|||Could not rerun " + iRemaining + " job";
            }
            else if (iRemaining > 1)
            {
                szReturn = i.ToString() + "|||Could not rerun " + iRemaining + " jobs";
            }
            else
            {
                szReturn = i.ToString() + "|||Could not rerun jobs";
            }
        }
        finally
        {
            LObj_JobInScheduler = null;
        }
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }
    #endregion

    #region L2023_ReRunJobs

    /// <summary>
    /// Reruns jobs chosen by PC keys or, when no keys are given, by job names with status, or by
    /// status alone through L1190_GetPCKeyFromDatabase with action 'RE_RUN'. Non-admins are limited
    /// to engines passing L2022's run-or-edit test. It returns the worker's count string, 'Error:
    /// READ_ONLY', 'Error' on an exception, or an empty string when L2150 reports an error other
    /// than READ_ONLY_RIGHT. OUT_szError carries the text from L2150 or L1190.
    /// </summary>
    public string L2023_ReRunJobs(string IN_szQueueEngine, string IN_szJobPCKeys, string IN_szJobNames, string IN_szQueueName, string IN_szStatus,
        string IN_szFilter, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2023_ReRunJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szStatus", IN_szStatus);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());

        string szReturn = string.Empty;
        string szQuerySqlWhereClause = string.Empty;
        OUT_szError = string.Empty;
        JobFilter objJobFilter = new JobFilter();
        try
        {
            // Only an empty filter string skips parsing. Without a filter a non-admin gets no
            // where clause and is refused below, while an admin continues with a default
            // JobFilter.
            if (IN_szFilter != "")
            {
                objJobFilter = JobFilter.FromXmlString(IN_szFilter);
                if (!IN_bIsAdmin)
                {
                    szQuerySqlWhereClause = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER", "QUEUES", objJobFilter, true, false, false);
                }
            }



            // Admins skip the rights check entirely. For anyone else an empty clause means L2022
            // found no permitted engine.
            if (!string.IsNullOrEmpty(szQuerySqlWhereClause) || IN_bIsAdmin)
            {
                if (!string.IsNullOrEmpty(IN_szJobPCKeys))
                {
                    if (!IN_bIsAdmin)
                    {
                        // L2150's result replaces the input key list, so only the keys it returns
                        // reach the worker. Its refusals come back in OUT_szError.
                        IN_szJobPCKeys = L2150_GetPCKeysWithAccessRight(IN_szJobPCKeys, szQuerySqlWhereClause, IN_szSERight, IN_szQERights, IN_bIsAdmin, out OUT_szError);
                    }
                    // A READ_ONLY_RIGHT message still lets the remaining keys run, so a partly
                    // permitted selection is processed. Any other error leaves szReturn empty, and
                    // the caller has to read OUT_szError.
                    if (!string.IsNullOrEmpty(IN_szJobPCKeys) && (string.IsNullOrEmpty(OUT_szError) || OUT_szError.IndexOf("READ_ONLY_RIGHT") > -1))
                    {
                        szReturn = L2011_ReRunJobWithPCKey(IN_szJobPCKeys);
                    }
                    else if (string.IsNullOrEmpty(IN_szJobPCKeys) && !IN_bIsAdmin)
                    {
                        szReturn = "Error: READ_ONLY";
                    }
                }
                else if (!string.IsNullOrEmpty(IN_szJobNames) && !string.IsNullOrEmpty(IN_szStatus))
                {
                    // Selects jobs by engine, names and status. L1190 receives the same where
                    // clause, filter and rights that the key path used.
                    szReturn = L1190_GetPCKeyFromDatabase("RE_RUN", IN_szQueueEngine, IN_szJobNames, string.Empty, IN_szStatus, objJobFilter, szQuerySqlWhereClause,
                        IN_bIsAdmin, IN_szSERight, IN_szQERights, "", out OUT_szError);
                }
                else
                {
                    // Reached when there are no keys and not both names and status. Only the
                    // status and the filter select the jobs.
                    szReturn = L1190_GetPCKeyFromDatabase("RE_RUN", string.Empty, string.Empty, string.Empty, IN_szStatus, objJobFilter, szQuerySqlWhereClause,
                        IN_bIsAdmin, IN_szSERight, IN_szQERights, "", out OUT_szError);
                }
            }
            else
            {
                szReturn = "Error: READ_ONLY";
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2023_ReRunJobs");
            // Only exceptions not caught further down arrive here. L2022 and the worker methods
            // catch their own and report through their return strings instead.
            szReturn = "Error";
        }


        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }

    #endregion

    #region L2024_RunNowIADJobs

    /// <summary>
    /// Applies the same gate as L2023, but runs the permitted keys at once through L2025, which
    /// ignores dependencies. There is no name or status path, so without PC keys nothing runs and
    /// an empty string is returned.
    /// </summary>
    public string L2024_RunNowIADJobs(string IN_szQueueEngine, string IN_szJobPCKeys, string IN_szJobNames, string IN_szQueueName, string IN_szStatus,
        string IN_szFilter, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2024_RunNowIADJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szStatus", IN_szStatus);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());

        string szReturn = string.Empty;
        string szQuerySqlWhereClause = string.Empty;
        OUT_szError = string.Empty;
        JobFilter objJobFilter = new JobFilter();
        try
        {
            if (IN_szFilter != "")
            {
                // A filter that fails to parse raises here, and the catch below returns 'Error'
                // before any rights are checked.
                objJobFilter = JobFilter.FromXmlString(IN_szFilter);
                if (!IN_bIsAdmin)
                {
                    szQuerySqlWhereClause = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER", "QUEUES", objJobFilter, true, false, false);
                }
            }


            if (!string.IsNullOrEmpty(szQuerySqlWhereClause) || IN_bIsAdmin)
            {
                if (!string.IsNullOrEmpty(IN_szJobPCKeys))
                {
                    if (!IN_bIsAdmin)
                    {
                        // For non-admins the key list is cut down to L2150's permitted subset
                        // before any job is started.
                        IN_szJobPCKeys = L2150_GetPCKeysWithAccessRight(IN_szJobPCKeys, szQuerySqlWhereClause, IN_szSERight, IN_szQERights, IN_bIsAdmin, out OUT_szError);
                    }
                    if (!string.IsNullOrEmpty(IN_szJobPCKeys) && (string.IsNullOrEmpty(OUT_szError) || OUT_szError.IndexOf("READ_ONLY_RIGHT") > -1))
                    {
                        szReturn = L2025_RunNowIADJobWithPCKey(IN_szJobPCKeys);
                    }
                    else if (string.IsNullOrEmpty(IN_szJobPCKeys) && !IN_bIsAdmin)
                    {
                        szReturn = "Error: READ_ONLY";
                    }
                }
            }
            else
            {
                szReturn = "Error: READ_ONLY";
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2024_RunNowIADJobs");
            szReturn = "Error";
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }

    #endregion

    #region L2025_RunNowIADJobWithPCKey

    /// <summary>
    /// Starts each PC key immediately with RunJobNowIgnoreAnyDeps. Counting and the '|||' failure
    /// report work as in L2011_ReRunJobWithPCKey. Example: '4,8' failing on 8 gives i = 1 and
    /// iRemaining = 1, so the result is '1|||Could not run 1 job now'.
    /// </summary>
    public string L2025_RunNowIADJobWithPCKey(string IN_szJobPCKeys)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2025_RunNowIADJobWithPCKey");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);

        int i, iPCKey, iRemaining;
        JobInScheduler LObj_JobInScheduler;
        string szReturn = string.Empty;
        i = 0;
        iRemaining = 0;
        string[] szPCKeys = null;

        try
        {
            LObj_JobInScheduler = new JobInSchedulerClass();
            if (!string.IsNullOrEmpty(IN_szJobPCKeys))
            {
                szPCKeys = IN_szJobPCKeys.Split(',');
                for (i = 0; i < szPCKeys.Length; i++)
                {
                    iPCKey = Int32.Parse(szPCKeys[i]);
                    // Set after the parse, as in the rerun worker, so after a parse failure the
                    // message shows the previous key's remaining count.
                    iRemaining = szPCKeys.Length - i;
                    LObj_JobInScheduler.RunJobNowIgnoreAnyDeps(iPCKey);
                }
            }
            szReturn = i.ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2025_RunNowIADJobWithPCKey");
            if (iRemaining == 1)
            {
                szReturn = i.ToString() + "|||Could not run " + iRemaining + " job now";
            }
            else if (iRemaining > 1)
            {
                szReturn = i.ToString() + "|||Could not run " + iRemaining + " jobs now";
            }
            else
            {
                szReturn = i.ToString() + "|||Could not run jobs now";
            }
        }
        finally
        {
            LObj_JobInScheduler = null;
        }
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }
    #endregion

    #region L2026_RunNowHDJobs

    /// <summary>
    /// Applies the same gate and key handling as L2024. The only difference is that the worker
    /// starts jobs with RunJobNowHonorDeps instead of ignoring dependencies.
    /// </summary>
    public string L2026_RunNowHDJobs(string IN_szQueueEngine, string IN_szJobPCKeys, string IN_szJobNames, string IN_szQueueName, string IN_szStatus,
        string IN_szFilter, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2026_RunNowHDJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobNames", IN_szJobNames);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szStatus", IN_szStatus);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());

        string szReturn = string.Empty;
        string szQuerySqlWhereClause = string.Empty;
        OUT_szError = string.Empty;
        JobFilter objJobFilter = new JobFilter();
        try
        {
            if (IN_szFilter != "")
            {
                objJobFilter = JobFilter.FromXmlString(IN_szFilter);
                if (!IN_bIsAdmin)
                {
                    szQuerySqlWhereClause = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER", "QUEUES", objJobFilter, true, false, false);
                }
            }

            if (!string.IsNullOrEmpty(szQuerySqlWhereClause) || IN_bIsAdmin)
            {
                if (!string.IsNullOrEmpty(IN_szJobPCKeys))
                {
                    if (!IN_bIsAdmin)
                    {
                        // Non-admin key lists are narrowed by L2150 exactly as for the other run
                        // and rerun requests.
                        IN_szJobPCKeys = L2150_GetPCKeysWithAccessRight(IN_szJobPCKeys, szQuerySqlWhereClause, IN_szSERight, IN_szQERights, IN_bIsAdmin, out OUT_szError);
                    }
                    if (!string.IsNullOrEmpty(IN_szJobPCKeys) && (string.IsNullOrEmpty(OUT_szError) || OUT_szError.IndexOf("READ_ONLY_RIGHT") > -1))
                    {
                        szReturn = L2027_RunNowHDJobWithPCKey(IN_szJobPCKeys);
                    }
                    else if (string.IsNullOrEmpty(IN_szJobPCKeys) && !IN_bIsAdmin)
                    {
                        szReturn = "Error: READ_ONLY";
                    }
                }
            }
            else
            {
                szReturn = "Error: READ_ONLY";
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2026_RunNowHDJobs");
            szReturn = "Error";
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }

    #endregion

    #region L2027_RunNowHDJobWithPCKey

    /// <summary>
    /// Differs from L2025 only in calling RunJobNowHonorDeps. The return strings use the same 'run
    /// ... now' wording, so the two workers' results can't be told apart by their text.
    /// </summary>
    public string L2027_RunNowHDJobWithPCKey(string IN_szJobPCKeys)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2027_RunNowHDJobWithPCKey");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);

        int i, iPCKey, iRemaining;
        JobInScheduler LObj_JobInScheduler;
        string szReturn = string.Empty;
        i = 0;
        iRemaining = 0;
        string[] szPCKeys = null;

        try
        {
            LObj_JobInScheduler = new JobInSchedulerClass();
            if (!string.IsNullOrEmpty(IN_szJobPCKeys))
            {
                szPCKeys = IN_szJobPCKeys.Split(',');
                for (i = 0; i < szPCKeys.Length; i++)
                {
                    iPCKey = Int32.Parse(szPCKeys[i]);
                    iRemaining = szPCKeys.Length - i;
                    // Keys before a failing one stay started; the loop stops at the first
                    // exception and doesn't roll anything back.
                    LObj_JobInScheduler.RunJobNowHonorDeps(iPCKey);
                }
            }
            szReturn = i.ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2027_RunNowHDJobWithPCKey");
            if (iRemaining == 1)
            {
                szReturn = i.ToString() + "|||Could not run " + iRemaining + " job now";
            }
            else if (iRemaining > 1)
            {
                szReturn = i.ToString() + "|||Could not run " + iRemaining + " jobs now";
            }
            else
            {
                szReturn = i.ToString() + "|||Could not run jobs now";
            }
        }
        finally
        {
            LObj_JobInScheduler = null;
        }
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }
    #endregion

    #region L2028_CancelJobs

    /// <summary>
    /// Cancels permitted jobs through L2029_CancelJobWithPCKey and also passes along IN_sLogonUser.
    /// Otherwise it follows L2024's gate, including the empty return when no PC keys are given.
    /// </summary>
    public string L2028_CancelJobs(string IN_szQueueEngine, string IN_szJobPCKeys, string IN_szJobNames, string IN_szQueueName, string IN_szStatus,
        string IN_szFilter, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, string IN_sLogonUser, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2028_CancelJobs");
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

        string szReturn = string.Empty;
        string szQuerySqlWhereClause = string.Empty;
        OUT_szError = string.Empty;
        JobFilter objJobFilter = new JobFilter();
        try
        {
            if (IN_szFilter != "")
            {
                objJobFilter = JobFilter.FromXmlString(IN_szFilter);
                if (!IN_bIsAdmin)
                {
                    szQuerySqlWhereClause = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER", "QUEUES", objJobFilter, true, false, false);
                }
            }


            // Non-admins without a filter, or with no permitted engine, are refused before their
            // keys are looked at.
            if (!string.IsNullOrEmpty(szQuerySqlWhereClause) || IN_bIsAdmin)
            {
                if (!string.IsNullOrEmpty(IN_szJobPCKeys))
                {
                    if (!IN_bIsAdmin)
                    {
                        IN_szJobPCKeys = L2150_GetPCKeysWithAccessRight(IN_szJobPCKeys, szQuerySqlWhereClause, IN_szSERight, IN_szQERights, IN_bIsAdmin, out OUT_szError);
                    }
                    if (!string.IsNullOrEmpty(IN_szJobPCKeys) && (string.IsNullOrEmpty(OUT_szError) || OUT_szError.IndexOf("READ_ONLY_RIGHT") > -1))
                    {
                        // The logon user goes to the worker together with the filtered keys. It is
                        // the only extra value the cancel path passes compared with the run paths.
                        szReturn = L2029_CancelJobWithPCKey(IN_szJobPCKeys, IN_sLogonUser);
                    }
                    else if (string.IsNullOrEmpty(IN_szJobPCKeys) && !IN_bIsAdmin)
                    {
                        szReturn = "Error: READ_ONLY";
                    }
                }
            }
            else
            {
                szReturn = "Error: READ_ONLY";
            }
        }
        catch (Exception ex)
        {
            // Failures raised inside L2029 are reported through its own return string only if it
            // catches them. Anything that reaches this catch turns the whole result into 'Error'.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2028_CancelJobs");
            szReturn = "Error";
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }
    #endregion


}
