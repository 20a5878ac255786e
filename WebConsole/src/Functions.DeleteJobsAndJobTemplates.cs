/*
 * Handles job maintenance and job-template listing for the web console, all as members of the
 * shared Functions class that log through objLog. Cancel and delete take comma-separated numeric
 * job keys, act on them one at a time through the ajs_AOLib scheduler object, and report how many
 * were handled, with "count|||message" text on failure. L2030_DeleteJobs first narrows the keys to
 * those the caller's rights allow and then passes them to L2031_DeleteJobWithPCKey.
 * L2032_GetJobTemplates runs one of two fixed SQL queries over job classes grouped by platform,
 * and the two JSON builders walk its rows in query order, grouping consecutive rows into platform,
 * class and template objects. L2040 and L2050 are small helpers for XML escaping and for turning a
 * sort code into an ORDER BY fragment.
 */
using System;
using System.Data;
using System.Data.SqlClient;


public partial class Functions 
{
    #region Jobs' Information

    /// <summary>
    /// Cancels each job in a comma-separated key list and writes a work-order file for it, stopping
    /// at the first failure. On success it returns the number of keys processed. On failure it
    /// returns "done|||Could not cancel n jobs", where done is the index reached and n counts the
    /// failing job plus those after it. Example: with "10,11,12", if cancelling 11 fails then
    /// x_iLoopCount is 1 and x_iJobCount is 2, giving "1|||Could not cancel 2 jobs". Jobs handled
    /// before the failure stay cancelled.
    /// </summary>
    public string L2029_CancelJobWithPCKey(string IN_szJobPCKeys, String IN_sLogonUser)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2029_CancelJobWithPCKey");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sLogonUser", IN_sLogonUser);


        int x_iLoopCount;
        int x_iJobCount;
        ajs_AOLib.JobInScheduler objJobControl;
        string szReturn = string.Empty;

        x_iLoopCount = 0;
        x_iJobCount = 0;
        string[] x_aJobPCKeyList = null;

        try
        {
            objJobControl = new ajs_AOLib.JobInSchedulerClass();

            // A null or empty list skips the loop, so the result is "0" and no job is cancelled.
            if (!string.IsNullOrEmpty(IN_szJobPCKeys))
            {
                x_aJobPCKeyList = IN_szJobPCKeys.Split(',');
                

                for (x_iLoopCount = 0; x_iLoopCount < x_aJobPCKeyList.Length; x_iLoopCount++)
                {
                    // Int32.Parse throws on a blank or non-numeric entry, such as the empty entry
                    // after a trailing comma in "10,11,". That exception lands in the catch like a
                    // failed cancel.
                    int x_iJobPCKey = Int32.Parse(x_aJobPCKeyList[x_iLoopCount]);
                    // Jobs still to do, counting this one; the catch reads it to word its message.
                    x_iJobCount = x_aJobPCKeyList.Length - x_iLoopCount;
                    objJobControl.CancelJob(x_iJobPCKey);
                    // The work-order file is written only after CancelJob returns, so a job whose
                    // cancel throws gets no file.
                    L2240_CreateWorkOrderFiles(x_iJobPCKey, IN_sLogonUser, ACTIONS_TO_FIRE_ALERTS.CANCEL_JOB_2, "");
                }
            }
            
            // On success the loop has run to the end, so this equals the number of keys.
            szReturn = x_iLoopCount.ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2029_CancelJobWithPCKey");
            
            // Chooses singular or plural wording. Zero means nothing had been counted yet, as when
            // creating the scheduler object fails.
            if (x_iJobCount == 1)
            {
                szReturn = x_iLoopCount.ToString() + "|||Could not cancel " + x_iJobCount + " job";
            }
            else if (x_iJobCount > 1)
            {
                szReturn = x_iLoopCount.ToString() + "|||Could not cancel " + x_iJobCount + " jobs";
            }
            else
            {
                szReturn = x_iLoopCount.ToString() + "|||Could not cancel jobs";
            }
        }
        finally
        {
            objJobControl = null;
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);

        return szReturn;
    }

    /// <summary>
    /// Deletes the given jobs after checking the caller's rights. It returns L2031's count text,
    /// "Error: READ_ONLY", "Error: EXECUTE_ONLY", "Error", or an empty string when nothing was
    /// deleted. Admins skip every rights check. Other callers need a filter, because the allowed
    /// queue-engine list is built only from it, and without that list they get a rights error.
    /// OUT_szError carries the message from L2150_GetPCKeysWithAccessRight.
    /// </summary>
    public string L2030_DeleteJobs(string IN_szQueueEngine, string IN_szJobPCKeys, string IN_szJobNames, string IN_szQueueName,
        string IN_szStatus, string IN_szFilter, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2030_DeleteJobs");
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
        string szQueueEnginesList = string.Empty;
        OUT_szError = string.Empty;

        JobFilter s_cJobFilter = new JobFilter();

        try
        {
            if (IN_szFilter != "")
            {
                s_cJobFilter = JobFilter.FromXmlString(IN_szFilter);

                // Only non-admins need the allowed queue-engine list, which later limits which
                // keys survive.
                if (!IN_bIsAdmin)
                {
                    szQueueEnginesList = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER"
                    , "QUEUES", s_cJobFilter, true, false, true);
                }
            }

            // An empty allowed list for a non-admin means no queue engine may be touched, so the
            // else branch reports a rights error.
            if (!string.IsNullOrEmpty(szQueueEnginesList) || IN_bIsAdmin)
            {
                if (!string.IsNullOrEmpty(IN_szJobPCKeys))
                {
                    // Replaces the key list with only the keys the caller may act on; an admin
                    // keeps the list as given.
                    if (!IN_bIsAdmin)
                    {
                        IN_szJobPCKeys = L2150_GetPCKeysWithAccessRight(IN_szJobPCKeys, szQueueEnginesList, IN_szSERight, IN_szQERights
                    , IN_bIsAdmin, out OUT_szError);
                    }
                    

                    // A READ_ONLY_RIGHT message does not stop the delete: the keys that survived
                    // the filter are still deleted. Any other message, or no keys left, leads to
                    // the else branch.
                    if (!string.IsNullOrEmpty(IN_szJobPCKeys) && (string.IsNullOrEmpty(OUT_szError) 
                        || OUT_szError.IndexOf("READ_ONLY_RIGHT") > -1))
                    {
                        szReturn = L2031_DeleteJobWithPCKey(IN_szJobPCKeys);
                    }
                    else
                    {
                        // Non-empty keys with some other error arrive here and leave an empty
                        // result, with OUT_szError carrying the reason. An empty list for a
                        // non-admin means every key was filtered out.
                        if (string.IsNullOrEmpty(IN_szJobPCKeys) && !IN_bIsAdmin)
                        {
                            
                            szReturn = "Error: READ_ONLY";
                            

                            // EXECUTE_ONLY replaces READ_ONLY when either the server-engine right
                            // or the queue-engine right is the text "4".
                            if (IN_szSERight == "4"
                                || IN_szQERights == "4")
                            {
                                
                                szReturn = "Error: EXECUTE_ONLY";
                            }
                        }

                    }
                }
            }
            else
            {
                szReturn = "Error: READ_ONLY";

                if (IN_szSERight == "4"
                    || IN_szQERights == "4")
                {
                    
                    szReturn = "Error: EXECUTE_ONLY";
                }
            }

        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2030_DeleteJobs");
            // Any exception, including one from parsing the filter XML, gives the plain text
            // "Error", while OUT_szError keeps whatever it already held.
            szReturn = "Error";
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);
        return szReturn;
    }

    /// <summary>
    /// Deletes each job in a comma-separated key list through the scheduler object, stopping at the
    /// first failure. It counts the same way and returns the same "done|||Could not delete n jobs"
    /// shape as L2029_CancelJobWithPCKey, but writes no work-order files. L2030_DeleteJobs calls it
    /// after its rights check, and it makes no rights check of its own.
    /// </summary>
    public string L2031_DeleteJobWithPCKey(string IN_szJobPCKeys)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2031_DeleteJobWithPCKey");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobPCKeys", IN_szJobPCKeys);

        int x_iLoopCount;
        int x_iJobCount;
        ajs_AOLib.JobInScheduler objJobControl;
        string szReturn = string.Empty;

        x_iLoopCount = 0;
        x_iJobCount = 0;
        string[] x_aJobPCKeyList = null;

        try
        {
            objJobControl = new ajs_AOLib.JobInSchedulerClass();

            if (!string.IsNullOrEmpty(IN_szJobPCKeys))
            {
                x_aJobPCKeyList = IN_szJobPCKeys.Split(',');


                for (x_iLoopCount = 0; x_iLoopCount < x_aJobPCKeyList.Length; x_iLoopCount++)
                {
                    // A blank or non-numeric entry throws here and is reported like a failed
                    // delete.
                    int x_iJobPCKey = Int32.Parse(x_aJobPCKeyList[x_iLoopCount]);
                    // Example: with three keys and the delete of the third failing, this is 1 and
                    // x_iLoopCount is 2, giving "2|||Could not delete 1 job".
                    x_iJobCount = x_aJobPCKeyList.Length - x_iLoopCount;
                    objJobControl.DeleteJob(x_iJobPCKey);
                }
            }

            // This equals the number of keys on success, or "0" for an empty list.
            szReturn = x_iLoopCount.ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2031_DeleteJobWithPCKey");

            // Zero here means the failure came before the loop counted anything, as when creating
            // the scheduler object fails.
            if (x_iJobCount == 1)
            {
                szReturn = x_iLoopCount.ToString() + "|||Could not delete " + x_iJobCount + " job";
            }
            else if (x_iJobCount > 1)
            {
                szReturn = x_iLoopCount.ToString() + "|||Could not delete " + x_iJobCount + " jobs";
            }
            else
            {
                szReturn = x_iLoopCount.ToString() + "|||Could not delete jobs";
            }
        }
        finally
        {
            objJobControl = null;
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", szReturn);

        return szReturn;
    }
    #endregion

    /// <summary>
    /// Replaces the five XML special characters with their entities and returns the result; null or
    /// empty input comes back unchanged. Example: a&lt;b &amp; "c" becomes a&amp;lt;b &amp;amp;
    /// &amp;quot;c&amp;quot;.
    /// </summary>
    public string L2040_EscapeXMLString(string IN_szData)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2040_EscapeXMLString");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szData", IN_szData);

        //Only escape basic strings like & " ' < >
        string x_szData = IN_szData;

        if (x_szData != null && !String.IsNullOrEmpty(x_szData))
        {
            x_szData = x_szData.Replace("&", "&amp;"); //Escaped first so the escapes created below are not escaped again
            x_szData = x_szData.Replace("\"", "&quot;");
            x_szData = x_szData.Replace("\'", "&apos;");
            x_szData = x_szData.Replace("<", "&lt;");
            x_szData = x_szData.Replace(">", "&gt;");
        }

        

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_szData", x_szData);

        return x_szData;
    }


    /// <summary>
    /// Builds an ORDER BY fragment from a numeric sort code and a direction. The only caller text
    /// that reaches the result is a direction that already equals DESC ignoring case, and it keeps
    /// the caller's casing. Example: ("3", "desc") gives "COMPLETED desc, TOTAL desc", while ("9",
    /// null) falls to the default and gives "JOB_NAME ASC".
    /// </summary>
    public string L2050_GetColumnNameAndOrderBy( string IN_szSortBy, string IN_szSortOrder)
    {
        // Null, empty or any text other than DESC becomes ASC.
        if (!String.Equals(IN_szSortOrder, "DESC", StringComparison.OrdinalIgnoreCase))
        {
            IN_szSortOrder = "ASC";
        }
        string x_szColumnNameAndOrderBy;

        // sorting does not work if status order by is not specified
        switch (IN_szSortBy)
        {
            case "0":       //JOB_NAME
                x_szColumnNameAndOrderBy = "JOB_NAME " + IN_szSortOrder;
                break;
            case "1":       //QUEUE
                x_szColumnNameAndOrderBy = "QUEUE " + IN_szSortOrder;
                break;
            case "2":       //QUEUE_ENGINE
                x_szColumnNameAndOrderBy = "QUEUE_ENGINE " + IN_szSortOrder;
                break;
            case "3":       //STATUS
                // Status sorts on two columns, the completed count and then the total, both in the
                // same direction.
                x_szColumnNameAndOrderBy = "COMPLETED " + IN_szSortOrder + ", TOTAL " + IN_szSortOrder;
                break;
            case "4":       //LAST_RUN
                x_szColumnNameAndOrderBy = "LAST_RUN " + IN_szSortOrder;
                break;
            case "5":       //NEXT_RUN
                x_szColumnNameAndOrderBy = "NEXT_RUN " + IN_szSortOrder;
                break;
            case "6":       //EXECUTION_TIME
                x_szColumnNameAndOrderBy = "AVERAGE_EXEC_TIME " + IN_szSortOrder;
                break;
            default:        //JOB_NAME
                x_szColumnNameAndOrderBy = "JOB_NAME " + IN_szSortOrder;
                break;
        }
        return x_szColumnNameAndOrderBy;
    }
    #region JobTemplateMethods

    /// <summary>
    /// Runs one of two fixed queries over job classes and returns the DataSet, or null if building
    /// or running the query throws. With IN_bSkipJobs, each class is one row carrying a template
    /// count; otherwise each class is repeated once per template. Both queries sort by platform and
    /// then class, and the JSON builders rely on that order to group consecutive rows.
    /// </summary>
    public DataSet L2032_GetJobTemplates(int IN_iJobClassPCKey, Boolean IN_bSkipJobs, string IN_szFilter)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2032_GetJobTemplates");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iJobClassPCKey", IN_iJobClassPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bSkipJobs", IN_bSkipJobs.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);

        System.Text.StringBuilder sbQuery;
        DBOperation objDBOperation;

        DataSet dsJobTemplates = null;
        string vbCrLf;
        string szErrorLog = string.Empty;

        try
        {
            sbQuery = new System.Text.StringBuilder();
            // Error text from here and from C1010_GetData goes into szErrorLog and is not
            // returned; callers see only the returned DataSet.
            objDBOperation = new DBOperation(out szErrorLog);
            // The line breaks make the SQL readable when it is logged below.
            vbCrLf = "\r\n";

            if (IN_bSkipJobs)
            {
                // A class whose SERVER_TYPE matches no entry in the fixed platform list falls back
                // to 1 and 'Windows'.
                sbQuery.Append(" SELECT      ISNULL(ST.[SERVER_TYPE], 1) AS [SERVER_TYPE], " + vbCrLf);
                sbQuery.Append("             ISNULL(ST.NAME, 'Windows') AS [SERVER_TYPE_NAME], " + vbCrLf);
                sbQuery.Append("             C.[SERVER_TYPE] AS [CLASS_SERVER_TYPE], C.[PCKEY] AS [CLASS_PCKEY], " + vbCrLf);
                sbQuery.Append("             C.[CLASS], C.[DESCRIPTION] AS [CLASS_DESCRIPTION], " + vbCrLf);
                sbQuery.Append("             C.[OWNERNAME] AS [CLASS_OWNER], C.[MODIFY_TIME] AS [CLASS_MODIFY_TIME], " + vbCrLf);
                // JOBS_COUNT counts templates of the same class whose SERVER_TYPE is the class's
                // plus one, with a null class type counting as 0. It also counts any template of
                // type 2 or lower when the class type is 2 or lower. Example: a class of type 4
                // counts templates of type 5, a class of type 1 counts templates of type 2 or
                // lower, and a class with a null type counts type-1 templates.
                sbQuery.Append("             (Select Count(1) From [AJS_JOB_TEMPLATE] T " + vbCrLf);
                sbQuery.Append("              Where T.[CLASS] = C.[CLASS] " + vbCrLf);
                sbQuery.Append("              And ((T.[SERVER_TYPE] = ISNULL(C.[SERVER_TYPE], 0) + 1) " + vbCrLf);
                sbQuery.Append("                   Or (T.[SERVER_TYPE] <= 2 " + vbCrLf);
                sbQuery.Append("                   And C.[SERVER_TYPE] <= 2)) " + vbCrLf);
                sbQuery.Append("             ) AS 'JOBS_COUNT' " + vbCrLf);
                sbQuery.Append(" FROM\t\t[AJS_JOBCLASS] C " + vbCrLf);
                // The FULL JOIN to a fixed platform list keeps one row for each listed platform
                // that has no class, with CLASS null, so that platform still appears under its
                // name.
                sbQuery.Append(" FULL JOIN\t( " + vbCrLf);
                sbQuery.Append(" \t\t\tSELECT\t\t1 AS [SERVER_TYPE], 'Windows' AS  [NAME] " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 2, 'SUN'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 3, 'HPUX'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 4, 'AIX'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 5, 'Linux'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 7, 'iSeries'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 8, 'SAP'  " + vbCrLf);
                sbQuery.Append(" \t\t\t) AS ST " + vbCrLf);
                sbQuery.Append("     ON\t\t(ST.[SERVER_TYPE] = C.[SERVER_TYPE]) " + vbCrLf);
                // Ordering by platform and then class lets the JSON builders open a new group
                // whenever the name differs from the previous row's.
                sbQuery.Append(" ORDER BY\tISNULL(ST.[SERVER_TYPE], 1) , C.[CLASS] " + vbCrLf);
            }
            else
            {
                sbQuery.Append(" SELECT      ISNULL(ST.[SERVER_TYPE], 1) AS [SERVER_TYPE], " + vbCrLf);
                sbQuery.Append("             ISNULL(ST.NAME, 'Windows') AS [SERVER_TYPE_NAME], " + vbCrLf);
                sbQuery.Append("             C.[SERVER_TYPE] AS [CLASS_SERVER_TYPE], C.[PCKEY] AS [CLASS_PCKEY], " + vbCrLf);
                sbQuery.Append("             C.[CLASS], C.[DESCRIPTION] AS [CLASS_DESCRIPTION], " + vbCrLf);
                sbQuery.Append("             C.[OWNERNAME] AS [CLASS_OWNER], C.[MODIFY_TIME] AS [CLASS_MODIFY_TIME], " + vbCrLf);
                sbQuery.Append("             T.[NAME] AS [TEMPLATE], T.[PCKEY] AS [TEMPLATE_PCKEY], " + vbCrLf);
                sbQuery.Append("             T.[DESCRIPT] AS [JOB_DESCRIPTION], ISNULL(T.[HELDMODE], 0) AS [HELDMODE], " + vbCrLf);
                sbQuery.Append("             ISNULL(T.[TESTMODE], 0) AS [TESTMODE], " + vbCrLf);
                sbQuery.Append("             T.[OWNER] AS [JOB_OWNER], T.[MODIFY_TIME] AS [JOB_MODIFY_TIME], " + vbCrLf);
                // Every row counts as one here; this mode computes no per-class total.
                sbQuery.Append("             1 AS 'JOBS_COUNT' " + vbCrLf);
                sbQuery.Append(" FROM\t\t[AJS_JOBCLASS] C " + vbCrLf);
                // The LEFT JOIN keeps a class with no templates as one row whose template columns
                // are null.
                sbQuery.Append(" LEFT JOIN\t[AJS_JOB_TEMPLATE] T " + vbCrLf);
                sbQuery.Append(" \tON\t\t(T.[CLASS] = C.[CLASS]) " + vbCrLf);
                sbQuery.Append(" FULL JOIN\t( " + vbCrLf);
                sbQuery.Append(" \t\t\tSELECT\t\t1 AS [SERVER_TYPE], 'Windows' AS  [NAME] " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 2, 'SUN'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 3, 'HPUX'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 4, 'AIX'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 5, 'Linux'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 7, 'iSeries'   " + vbCrLf);
                sbQuery.Append(" \t\t\tUNION ALL\tSELECT 8, 'SAP'  " + vbCrLf);
                sbQuery.Append(" \t\t\t) AS ST " + vbCrLf);
                // A class with no SERVER_TYPE takes its template's type to choose the platform
                // row.
                sbQuery.Append("     ON\t\t(ST.[SERVER_TYPE] = ISNULL(C.[SERVER_TYPE], T.[SERVER_TYPE])) " + vbCrLf);
                // The extra sort on template name keeps each class's templates together and in
                // name order.
                sbQuery.Append(" ORDER BY\tISNULL(ST.[SERVER_TYPE], 1) , C.[CLASS], T.[NAME] " + vbCrLf);
                
            }
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", sbQuery.ToString());
            dsJobTemplates = objDBOperation.C1010_GetData(sbQuery.ToString(), out szErrorLog);
        }
        catch (Exception ex)
        {
            // On failure the method returns null, which both JSON builders treat as no data.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2032_GetJobTemplates");
        }
        finally
        {
            sbQuery = null;
            objDBOperation = null;
        }

        return dsJobTemplates;
    }

    /// <summary>
    /// Turns the template rows into comma-joined JSON objects, one per platform, with no enclosing
    /// brackets. Each platform object is appended with a ###JOB_CLASS### placeholder, which is
    /// filled with the gathered class objects when the next platform starts or the rows run out. In
    /// full mode each class likewise holds a ###JOB### placeholder for its templates. Each Replace
    /// runs before the next placeholder is appended, so only one of each kind is open at a time. On
    /// an exception, the text built so far is returned.
    /// </summary>
    public string L2032_GetJobTemplatesAsJson(int IN_iJobClassPCKey, Boolean IN_bSkipJobs, string IN_szFilter)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2032_GetJobTemplatesAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iJobClassPCKey", IN_iJobClassPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bSkipJobs", IN_bSkipJobs.ToString());
        
        System.Text.StringBuilder jsonItems = new System.Text.StringBuilder();
        System.Text.StringBuilder sbTemplates;
        System.Text.StringBuilder sbJobs;

        DataSet dsJobstemplates;
        try
        {
            System.Collections.Generic.List<string> loggedUserPlatforms = new System.Collections.Generic.List<string>();
            int iJobClassCount = 0;
            int iJobs = 0;
            string previousServType = String.Empty;
            string previousClass = String.Empty;

            iJobClassCount = 0;
            iJobs = 0;
            previousServType = String.Empty;
            previousClass = String.Empty;
            loggedUserPlatforms = new System.Collections.Generic.List<string>();

            dsJobstemplates = this.L2032_GetJobTemplates(IN_iJobClassPCKey, IN_bSkipJobs, IN_szFilter);

            // When this list is non-empty, only platforms named in it are output; an empty list
            // lets every platform through.
            loggedUserPlatforms = this.L2190_GetUsedPlatformsWithJobs();

            if (dsJobstemplates != null)
            {
                if (dsJobstemplates.Tables.Count > 0)
                {
                    if (dsJobstemplates.Tables[0].Rows.Count > 0)
                    {
                        sbTemplates = new System.Text.StringBuilder();
                        sbJobs = new System.Text.StringBuilder();
                        if (IN_bSkipJobs)
                        {
                            foreach (System.Data.DataRow dr in dsJobstemplates.Tables[0].Rows)
                            {
                                if (!String.IsNullOrEmpty(dr["SERVER_TYPE_NAME"].ToString()))
                                {
                                    if (!dr["SERVER_TYPE_NAME"].ToString().Equals(previousServType))
                                    {
                                        if ((loggedUserPlatforms.Count > 0))
                                        {
                                            // previousServType is not updated for a skipped
                                            // platform, so every later row of that platform hits
                                            // this check again and is skipped too, its classes
                                            // included.
                                            if ((loggedUserPlatforms.IndexOf(dr["SERVER_TYPE_NAME"].ToString()) == -1))
                                            {
                                                continue;
                                            }
                                        }

                                        previousServType = dr["SERVER_TYPE_NAME"].ToString();
                                        jsonItems.Replace("###JOB_CLASS###", sbTemplates.ToString());
                                        jsonItems.Replace("###HAS_JOB_CLASS###", ((iJobClassCount > 0) ? "true" : "false"));
                                        // Clearing the class buffer and the counters starts the
                                        // new platform's group.
                                        sbTemplates.Length = 0;
                                        previousClass = String.Empty;
                                        iJobClassCount = 0;
                                        iJobs = 0;

                                        if (jsonItems.Length > 0)
                                        {
                                            jsonItems.Append(",");
                                        }
                                        // Doubled braces are literal braces in string.Format. The
                                        // platform name is JSON-escaped, and SERVER_TYPE is a
                                        // number from the query.
                                        jsonItems.Append(string.Format("{{\"job_definition\":\"{0}\",\"server_type\":\"{1}\",\"job_class\":[###JOB_CLASS###],\"has_job_class\":###HAS_JOB_CLASS###,\"open_state\":false}}", this.L1000_EscapeJsonString(previousServType), dr["SERVER_TYPE"].ToString()));
                                    }
                                }

                                if (!String.IsNullOrEmpty(dr["CLASS"].ToString()))
                                {
                                    if (!dr["CLASS"].ToString().Equals(previousClass))
                                    {
                                        previousClass = dr["CLASS"].ToString();
                                        if (dr["JOBS_COUNT"] != System.DBNull.Value)
                                        {
                                            iJobs = Convert.ToInt32(dr["JOBS_COUNT"].ToString());
                                        }
                                        // Counting classes makes has_job_class true only when the
                                        // platform has at least one class. A platform row from the
                                        // FULL JOIN with no class gives an empty array and false.
                                        iJobClassCount++;
                                        if (sbTemplates.Length > 0)
                                        {
                                            sbTemplates.Append(",");
                                        }
                                        // Skip mode sends each class with an empty job array and
                                        // jobs_loaded false. L2032_GetJobsAsJson writes one
                                        // class's templates in the same shape that full mode uses.
                                        // Names and descriptions pass through
                                        // L1000_ReplaceDoubleQuote before JSON escaping.
                                        sbTemplates.Append(string.Format("{{\"pckey\":\"{0}\",\"name\":\"{1}\",\"description\":\"{2}\",\"server_type\":\"{3}\",\"owner\":\"{4}\",\"modify_time\":\"{5}\",\"job\":[],\"has_jobs\":{6},\"jobs_loaded\":false,\"open_state\":false}}", dr["CLASS_PCKEY"].ToString(), this.L1000_EscapeJsonString(this.L1000_ReplaceDoubleQuote(previousClass)), this.L1000_EscapeJsonString(this.L1000_ReplaceDoubleQuote(dr["CLASS_DESCRIPTION"].ToString())), this.L1000_EscapeJsonString(dr["CLASS_SERVER_TYPE"].ToString()), this.L1000_EscapeJsonString(dr["CLASS_OWNER"].ToString()), this.L1140_FormatDate(dr["CLASS_MODIFY_TIME"]), ((iJobs > 0) ? "true" : "false")));
                                    }
                                }
                            }
                            // The last platform's placeholders are filled here, since no later
                            // platform change fills them.
                            jsonItems.Replace("###JOB_CLASS###", sbTemplates.ToString());
                            jsonItems.Replace("###HAS_JOB_CLASS###", ((iJobClassCount > 0) ? "true" : "false"));
                        }
                        else
                        {
                            foreach (System.Data.DataRow dr in dsJobstemplates.Tables[0].Rows)
                            {
                                if (!String.IsNullOrEmpty(dr["SERVER_TYPE_NAME"].ToString()))
                                {
                                    if (!dr["SERVER_TYPE_NAME"].ToString().Equals(previousServType))
                                    {
                                        if ((loggedUserPlatforms.Count > 0))
                                        {
                                            if ((loggedUserPlatforms.IndexOf(dr["SERVER_TYPE_NAME"].ToString()) == -1))
                                            {
                                                continue;
                                            }
                                        }

                                        previousServType = dr["SERVER_TYPE_NAME"].ToString();
                                        // Closes the previous platform: its last class gets its
                                        // templates first, then the platform gets its classes.
                                        sbTemplates.Replace("###JOB###", sbJobs.ToString());
                                        jsonItems.Replace("###JOB_CLASS###", sbTemplates.ToString());
                                        sbTemplates.Length = 0;
                                        sbJobs.Length = 0;
                                        previousClass = String.Empty;

                                        if (jsonItems.Length > 0)
                                        {
                                            jsonItems.Append(",");
                                        }
                                        jsonItems.Append(string.Format("{{\"job_definition\":\"{0}\",\"server_type\":\"{1}\",\"job_class\":[###JOB_CLASS###]}}", this.L1000_EscapeJsonString(previousServType), dr["SERVER_TYPE"].ToString()));
                                    }
                                }
                                if (!String.IsNullOrEmpty(dr["CLASS"].ToString()))
                                {
                                    if (!dr["CLASS"].ToString().Equals(previousClass))
                                    {
                                        previousClass = dr["CLASS"].ToString();
                                        // Closes the previous class by filling its ###JOB###
                                        // placeholder before a new class is opened.
                                        sbTemplates.Replace("###JOB###", sbJobs.ToString());
                                        sbJobs.Length = 0;
                                        if (sbTemplates.Length > 0)
                                        {
                                            sbTemplates.Append(",");
                                        }
                                        sbTemplates.Append(string.Format("{{\"pckey\":\"{0}\",\"name\":\"{1}\",\"job\":[###JOB###],\"modify_time\":\"{2}\",\"owner\":\"{3}\",\"server_type\":\"{4}\"}}", dr["CLASS_PCKEY"].ToString(), this.L1000_EscapeJsonString(previousClass), this.L1140_FormatDate(dr["CLASS_MODIFY_TIME"]), this.L1000_EscapeJsonString(dr["CLASS_OWNER"].ToString()), this.L1000_EscapeJsonString(dr["CLASS_SERVER_TYPE"].ToString())));
                                    }
                                }

                                // A row with a template adds to the current class. A row without
                                // one comes from a class with no templates and closes that class,
                                // so its job array stays empty. Example: rows (Windows, A, t1),
                                // (Windows, A, t2), (Linux, B, none) give Windows with class A
                                // holding t1 and t2, then Linux with class B and job [].
                                if (!String.IsNullOrEmpty(dr["TEMPLATE_PCKEY"].ToString()) && !String.IsNullOrEmpty(dr["TEMPLATE"].ToString()))
                                {
                                    if (sbJobs.Length > 0)
                                    {
                                        sbJobs.Append(",");
                                    }

                                    // HELDMODE and TESTMODE are written unquoted after
                                    // lower-casing, so a Boolean column value such as True becomes
                                    // the JSON literal true.
                                    sbJobs.Append(string.Format("{{\"pckey\":\"{0}\",\"name\":\"{1}\",\"description\":\"{2}\",\"held_mode\":{3},\"test_mode\":{4},\"owner\":\"{5}\",\"modify_time\":\"{6}\"}}", dr["TEMPLATE_PCKEY"].ToString(), this.L1000_EscapeJsonString(dr["TEMPLATE"].ToString()), this.L1000_EscapeJsonString(this.L1000_ReplaceDoubleQuote(dr["JOB_DESCRIPTION"].ToString())), dr["HELDMODE"].ToString().ToLower(), dr["TESTMODE"].ToString().ToLower(), this.L1000_EscapeJsonString(dr["JOB_OWNER"].ToString()), this.L1140_FormatDate(dr["JOB_MODIFY_TIME"])));
                                }
                                else
                                {
                                    sbTemplates.Replace("###JOB###", sbJobs.ToString());
                                    sbJobs.Length = 0;
                                }
                            }

                            // Fills the last class and platform, which no later row closes.
                            sbTemplates.Replace("###JOB###", sbJobs.ToString());
                            jsonItems.Replace("###JOB_CLASS###", sbTemplates.ToString());
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2032_GetJobTemplatesAsJson");
        }
        finally
        {
            dsJobstemplates = null;
            sbJobs = null;
            sbTemplates = null;
        }

        return jsonItems.ToString();
    }

    /// <summary>
    /// Returns the comma-joined template objects of the class whose key is given, with no brackets,
    /// or an empty string if it has none or the query fails. It runs the full per-template query
    /// over all classes and keeps only rows whose CLASS_PCKEY text equals the key; for example, key
    /// 12 matches "12".
    /// </summary>
    public string L2032_GetJobsAsJson(int IN_iJobClassPCKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2032_GetJobsAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iJobClassPCKey", IN_iJobClassPCKey.ToString());

        System.Text.StringBuilder jsonItems = new System.Text.StringBuilder();
        System.Text.StringBuilder sbTemplates;
        System.Text.StringBuilder sbJobs;

        DataSet dsJobstemplates;
        try
        {
            sbJobs = new System.Text.StringBuilder();
            sbTemplates = new System.Text.StringBuilder();
            dsJobstemplates = this.L2032_GetJobTemplates(IN_iJobClassPCKey, false, string.Empty);

            if (dsJobstemplates != null)
            {
                if (dsJobstemplates.Tables.Count > 0)
                {
                    if (dsJobstemplates.Tables[0].Rows.Count > 0)
                    {                        
                        foreach (System.Data.DataRow dr in dsJobstemplates.Tables[0].Rows)
                        {
                            // Rows without a template, which come from a class with none, are left
                            // out, so such a class gives an empty string.
                            if ((!String.IsNullOrEmpty(dr["TEMPLATE_PCKEY"].ToString())) && (!String.IsNullOrEmpty(dr["TEMPLATE"].ToString())) && dr["CLASS_PCKEY"].ToString() == IN_iJobClassPCKey.ToString())
                            {
                                if (jsonItems.Length > 0)
                                {
                                    jsonItems.Append(",");
                                }
                                jsonItems.Append(string.Format("{{\"pckey\":\"{0}\",\"name\":\"{1}\",\"description\":\"{2}\",\"held_mode\":{3},\"test_mode\":{4},\"owner\":\"{5}\",\"modify_time\":\"{6}\"}}", dr["TEMPLATE_PCKEY"].ToString(), L1000_EscapeJsonString(dr["TEMPLATE"].ToString()), L1000_EscapeJsonString(this.L1000_ReplaceDoubleQuote(dr["JOB_DESCRIPTION"].ToString())), dr["HELDMODE"].ToString().ToLower(), dr["TESTMODE"].ToString().ToLower(), L1000_EscapeJsonString(dr["JOB_OWNER"].ToString()), L1140_FormatDate(dr["JOB_MODIFY_TIME"])));
                            }
                        }
                    }                    
                }                
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2032_GetJobsAsJson");
        }
        finally
        {
            dsJobstemplates = null;
            sbJobs = null;
            sbTemplates = null;
        }

        return jsonItems.ToString();
    }
    #endregion
}
