/*
 * Builds the JSON and SQL text behind the web console's queue and queue-engine lists. The escaping
 * helpers at the top are used by every other method. L1010_GetQueues reads queue names from the
 * job database, and L1020_GetQueuesAsJson wraps them in a JSON object tagged with this machine's
 * name. L1030_GetQueueEnginesAsJson joins several sources: the queue engine servers read through
 * RegistryReading, licensing and platform data from the ajs_AOLib COM object, and the caller's
 * per-engine rights. From these it emits one JSON entry per visible engine, including its job
 * names. Each public method logs its entry and catches its own exceptions, so callers get a string
 * or list back rather than an exception.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI.HtmlControls;
using ajs_AOLib;
using System.Data.SqlClient;

public partial class Functions
{
    /// <summary>
    /// Set in the constructor to the local machine name and written as "Scheduling_Engine" in every
    /// JSON object built here.
    /// </summary>
    public string g_szSchedulingEngine = string.Empty;
    /// <summary>
    /// Kept as a negative number in string form. A configured value of "30" becomes "-30", and
    /// "-365" is used when the setting is absent.
    /// </summary>
    public string g_szHistoryDataLookBackDays = string.Empty;
    Logger objLog = new Logger();

    public Functions()
    {
        g_szSchedulingEngine = Environment.MachineName;
        if (System.Configuration.ConfigurationManager.AppSettings["HISTORY_DATA_LOOK_BACK_DAYS"] != null)
        {
            g_szHistoryDataLookBackDays = "-" + System.Configuration.ConfigurationManager.AppSettings["HISTORY_DATA_LOOK_BACK_DAYS"];
        }
        else
        {
            g_szHistoryDataLookBackDays = "-365";
        }
    }

    /// <summary>
    /// Truncates the text at the first NUL character, doubles each backslash and each double quote,
    /// turns line breaks into "&lt;br /&gt;" and trims it. For example, a"b CRLF c becomes
    /// a""b&lt;br /&gt;c. Null or empty input is returned unchanged.
    /// </summary>
    public String L1000_EscapeJsonString(String IN_szData)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1000_EscapeJsonString");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szData", IN_szData);
        string szData = IN_szData;
        if (szData != null && !String.IsNullOrEmpty(szData))
        {
            if (!szData.IndexOf("\0").Equals(-1))
            {
                szData = szData.Substring(0, szData.IndexOf("\0"));
            }
            // Backslashes are doubled before any other replacement, so only backslashes from the
            // input are doubled.
            szData = szData.Replace("\\", "\\\\");
            szData = szData.Replace("\"", "\"\"");
            // CRLF is replaced before lone LF and CR, so a Windows line break gives one "<br />"
            // rather than two.
            szData = szData.Replace("\r\n", "<br />");
            szData = szData.Replace("\n", "<br />");
            szData = szData.Replace("\r", "<br />");
            szData = szData.Trim();
        }
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_szData", szData);
        return szData;
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted T-SQL literal, for example
    /// O'Brien becomes O''Brien. Null or empty input is returned as is.
    /// </summary>
    public String L1000_EscapeSQLString(String IN_szData)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1000_EscapeSQLString");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szData", IN_szData);
        string szData = IN_szData;
        if (!String.IsNullOrEmpty(szData))
        {
            szData = szData.Replace("'", "''");
        }
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_szData", szData);
        return szData;
    }

    /// <summary>
    /// Replaces each double quote with the marker "&amp;quotes&amp;". Null or empty input is
    /// returned unchanged, and unlike the helpers above, the result is not logged.
    /// </summary>
    public string L1000_ReplaceDoubleQuote(string IN_szData)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1000_ReplaceDoubleQuote");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szData", IN_szData);
        string szData = IN_szData;
        if (!String.IsNullOrEmpty(szData))
        {
            szData = szData.Replace("\"", "&quotes&");
        }
        return szData;
    }

    /// <summary>
    /// Returns the distinct queue names from two sources: the RUN_ON_QUEUE column of AJS_JOB and
    /// the rows of the GETQUEUESJOBS table function. When an engine name is given, both are
    /// filtered by it. On a database error the exception is logged and the list built so far,
    /// possibly empty, is returned.
    /// </summary>
    public List<Queue> L1010_GetQueues(string IN_szQueueEngineName)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1010_GetQueues");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngineName", IN_szQueueEngineName);
        int iCounter = 0;
        DBOperation objClsDbOperation;
        DataSet queues;
        Queue objQueue;
        List<Queue> objQueues = new List<Queue>();
        iCounter = 0;
        StringBuilder sbSQL = new StringBuilder();
        string szNewLine = "\r\n";
        try
        {
            string szDBErrorMessage;
            objClsDbOperation = new DBOperation(out szDBErrorMessage);
            sbSQL.Append("  SELECT QUEUE_NAME FROM   " + szNewLine);
            sbSQL.Append("  (  " + szNewLine);
            // The column is converted to VARCHAR(MAX) so the value is treated as a string in the
            // UNION and in the GROUP BY below.
            sbSQL.Append("      SELECT CONVERT(VARCHAR(MAX), RUN_ON_QUEUE) AS QUEUE_NAME, RUN_ON_SERVER AS QUEUE_ENGINE " + szNewLine);
            sbSQL.Append("      FROM [AJS_JOB] " + szNewLine);
            sbSQL.Append("      WHERE RUN_ON_QUEUE IS NOT NULL  " + szNewLine);
            if (!string.IsNullOrEmpty(IN_szQueueEngineName))
            {
                // This filter is joined to the RUN_ON_QUEUE IS NOT NULL condition with AND, so it
                // limits only the AJS_JOB branch of the union.
                sbSQL.Append("  AND RUN_ON_SERVER	='" + L1000_EscapeSQLString(IN_szQueueEngineName) + "'  " + szNewLine);
            }
            sbSQL.Append("      UNION ALL  " + szNewLine);
            sbSQL.Append("      SELECT QUEUE AS QUEUE_NAME,QUEUE_ENGINE " + szNewLine);
            sbSQL.Append("      FROM [GETQUEUESJOBS](NULL, NULL, NULL) " + szNewLine);
            if (!string.IsNullOrEmpty(IN_szQueueEngineName))
            {
                // The '*' entry from the table function is excluded whether or not an engine
                // filter is given.
                sbSQL.Append(" WHERE QUEUE_ENGINE ='" + L1000_EscapeSQLString(IN_szQueueEngineName) + "' AND QUEUE <> '*'  " + szNewLine);
            }
            else
            {
                sbSQL.Append("      WHERE QUEUE <> '*' " + szNewLine);
            }
            sbSQL.Append(") AS TEMP " + szNewLine);
            // Grouping on the name removes the duplicates that UNION ALL keeps, so a queue used by
            // many jobs appears once.
            sbSQL.Append("GROUP BY QUEUE_NAME " + szNewLine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", sbSQL.ToString());
            queues = objClsDbOperation.C1010_GetData(sbSQL.ToString(), out szDBErrorMessage);
            if (queues != null)
            {
                if (queues.Tables.Count > 0)
                {
                    // Only the first result table is read, and each row becomes a Queue holding
                    // just its name.
                    for (iCounter = 0; iCounter < queues.Tables[0].Rows.Count; iCounter++)
                    {
                        objQueue = new Queue();
                        objQueue.name = queues.Tables[0].Rows[iCounter]["QUEUE_NAME"].ToString();
                        objQueues.Add(objQueue);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1010_GetQueues");
        }
        finally
        {
            objClsDbOperation = null;
            queues = null;
            objQueue = null;
            sbSQL = null;
        }
        return objQueues;
    }

    /// <summary>
    /// Produces {"Scheduling_Engine":"...","Queues":[{"name":"..."},...]}. The queue lookup runs
    /// outside the try block, but it handles its own errors. If building the text fails, the
    /// partial text is returned.
    /// </summary>
    public String L1020_GetQueuesAsJson(string IN_szQueueEngineName)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1020_GetQueuesAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngineName", IN_szQueueEngineName);
        long iQueueCounter;
        StringBuilder sbQueueList = new StringBuilder();
        iQueueCounter = 0;
        List<Queue> objQueues = L1010_GetQueues(IN_szQueueEngineName);
        try
        {
            sbQueueList.Append("{");
            sbQueueList.Append("\"Scheduling_Engine\":\"" + L1000_EscapeJsonString(g_szSchedulingEngine) + "\"");
            sbQueueList.Append(",\"Queues\":");
            sbQueueList.Append("[");
            long count = objQueues.Count;
            foreach (Queue objQueue in objQueues)
            {
                iQueueCounter++;
                sbQueueList.Append("{\"name\":\"" + L1000_EscapeJsonString(objQueue.name) + "\"");
                // The counter runs from 1 to count, so with three queues the objects end with
                // "},", "}," and "}", and no comma trails the last one.
                if (count == iQueueCounter)
                {
                    sbQueueList.Append("}");
                }
                else
                {
                    sbQueueList.Append("},");
                }
            }
            sbQueueList.Append("]");
            sbQueueList.Append("}");
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1020_GetQueuesAsJson");
        }
        finally
        {
            objQueues = null;
        }
        return sbQueueList.ToString();
    }

    /// <summary>
    /// IN_szSERight is the default right as an integer string, and -1 is used when it is empty.
    /// IN_szQERights is a comma-separated list of "engine||right" pairs that override that default
    /// per engine. Engines whose right is 1 are left out. If no engine is written, an empty string
    /// is returned instead of JSON. Bad input, such as a non-numeric right, is caught and logged,
    /// and the text built up to that point is returned.
    /// </summary>
    public String L1030_GetQueueEnginesAsJson(string IN_szSERight, string IN_szQERights)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1030_GetQueueEnginesAsJson");
        StringBuilder sbQueueEngineList = new StringBuilder();
        string[] szQERightsTemp = new string[0];
        string[] szArrayQueueEngine = new string[0];
        string[] szQERightsArray = new string[0];
        string[] szArrayQueueEngine1;
        bool bIsFound = false;
        bool bCheckRemoteServerSimple = false;
        int iPlatType, iPlatformType = 0, iRight = -1;
        int iCounter, iQueueEngineCounter, iQERightCounter;
        int blnFindQuery = -1;
        bool bIsUsedPlatform = false;
        bool bnoJobsPlatformOption = false;
        bool bsupportedDLL = false;
        string szPlatformType = string.Empty;
        List<string> szUsedPlatformsWithJobs = new List<string>();
        List<string> szLicensedEngine = new List<string>();
        List<Queue> objQueues = new List<Queue>();
        RegistryReading regRead;
        // Declared dynamic so that methods the installed library may lack are called late. Their
        // presence is checked first with L2230_CheckDLLFunctionExists.
        dynamic oAOInterface = null;
        string szLicensedQueueEnginesOutput = string.Empty;
        try
        {
            regRead = new RegistryReading();
            oAOInterface = new ajs_AOLib.SystemClass();
            szArrayQueueEngine = regRead.C4020_GetQueueEngineServers();
            bnoJobsPlatformOption = regRead.C4080_CheckRegistryKeyExists("HIDE_PLATFORMS_WITH_NO_JOBS", false);
            bCheckRemoteServerSimple = L2230_CheckDLLFunctionExists(oAOInterface, "CheckRemoteServerSimple");
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "CheckRemoteServerSimple Function Exists  - " + bCheckRemoteServerSimple);
            bsupportedDLL = L2230_CheckDLLFunctionExists(oAOInterface, "GetLicensedQueueEngines");
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "GetLicensedQueueEngines Function Exists  - " + bsupportedDLL);

            // The hide-unused-platforms registry option only takes effect when the library offers
            // CheckRemoteServerSimple. Otherwise an error is logged and every engine is listed.
            if (bnoJobsPlatformOption && bCheckRemoteServerSimple)
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Calling AJS_AOLib DLL InitAQEInformation for Queue Engine platform types");
                oAOInterface.InitAQEInformation();
            }
            else if (bnoJobsPlatformOption && !bCheckRemoteServerSimple)
            {
                objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, new Exception(), "Please Update Pelvatra Job Scheduler to the latest version to Hide Unused Platform Queue Engines");
            }

            szUsedPlatformsWithJobs = L2190_GetUsedPlatformsWithJobs();

            if (bsupportedDLL)
            {
                szLicensedQueueEnginesOutput = oAOInterface.GetLicensedQueueEngines();
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Calling AJS_AOLib DLL GetLicensedQueueEngines for licensed Queue Engines");
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "*** LICENSED QUEUE ENGINES *** - " + szLicensedQueueEnginesOutput);
                if (!string.IsNullOrEmpty(szLicensedQueueEnginesOutput))
                {
                    // The licensing string is read as comma-separated "name|flag" entries, and
                    // only names whose flag is exactly "1" count as licensed. For example,
                    // "QE1|1,QE2|0" licenses only QE1.
                    foreach (string engine in szLicensedQueueEnginesOutput.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        szQERightsTemp = engine.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        if (szQERightsTemp[1] == "1")
                            szLicensedEngine.Add(szQERightsTemp[0]);
                    }
                }
            }

            if (IN_szQERights != "")
                szQERightsArray = IN_szQERights.Split(',');
            if (IN_szSERight != "")
                iRight = int.Parse(IN_szSERight);
            sbQueueEngineList.Append("{");
            sbQueueEngineList.Append("\"Scheduling_Engine\":\"" + L1000_EscapeJsonString(g_szSchedulingEngine) + "\"");
            sbQueueEngineList.Append(",\"QueueEngines\":");
            sbQueueEngineList.Append("[");
            if (szArrayQueueEngine.Length != 0)
            {
                // The right is reset to the default for each engine, so an override matched for
                // one engine does not carry over to the next.
                iPlatType = iRight;
                String delimiter = "";
                for (iQueueEngineCounter = 0; iQueueEngineCounter < szArrayQueueEngine.Length; iQueueEngineCounter++)
                {
                    iPlatType = iRight;
                    if (bnoJobsPlatformOption && bCheckRemoteServerSimple)
                    {
                        // The platform code returned here is also written as "platform_type". When
                        // the hide option is off, this call is skipped and "platform_type" is -1
                        // for every engine.
                        blnFindQuery = (int)oAOInterface.CheckRemoteServerSimple(szArrayQueueEngine[iQueueEngineCounter]);
                        szPlatformType = L2200_GetServerTypeOrName(blnFindQuery.ToString(), true);
                        // Filtering happens only when at least one platform with jobs was found.
                        // With an empty list, no engine is hidden. The platform names are compared
                        // without regard to case.
                        if (szUsedPlatformsWithJobs.Count > 0)
                        {
                            bIsUsedPlatform = false;
                            foreach (string platform in szUsedPlatformsWithJobs)
                            {
                                if (szPlatformType.ToUpper() == platform.ToUpper())
                                {
                                    bIsUsedPlatform = true;
                                    break;
                                }
                            }
                            if (!bIsUsedPlatform)
                            {
                                continue;
                            }
                        }
                    }
                    for (iQERightCounter = 0; iQERightCounter < szQERightsArray.Length; iQERightCounter++)
                    {
                        // Each rights entry is split on "||". The part before it must equal the
                        // engine name exactly, and the part after it is parsed as the right. For
                        // example, "QE1||1" gives QE1 a right of 1, which hides it.
                        if (szArrayQueueEngine[iQueueEngineCounter] == szQERightsArray[iQERightCounter].Split(new string[] { "||" }, StringSplitOptions.None)[0])
                        {
                            iPlatType = int.Parse(szQERightsArray[iQERightCounter].Split(new string[] { "||" }, StringSplitOptions.None)[1]);
                            break;
                        }
                    }
                    if (iPlatType == 1)
                        continue;
                    bIsFound = true;
                    // The delimiter is empty for the first engine written and a comma after that.
                    // Because of this, engines skipped by "continue" never leave a stray comma in
                    // the array.
                    sbQueueEngineList.Append(delimiter + "{\"name\":\"" + L1000_EscapeJsonString(szArrayQueueEngine[iQueueEngineCounter]) + "\",");
                    sbQueueEngineList.Append("\"right\":\"" + L1000_EscapeJsonString(iPlatType.ToString()) + "\",");
                    sbQueueEngineList.Append("\"platform_type\":" + blnFindQuery + ",");
                    // Gives JSON true or false, depending on whether the engine name appears
                    // exactly in the licensed list built above.
                    sbQueueEngineList.Append("\"licensed\":" + szLicensedEngine.Exists(engine => engine == szArrayQueueEngine[iQueueEngineCounter]).ToString().ToLower() + ",");
                    sbQueueEngineList.Append("\"queues\":[");
                    // objQueues is created empty in this method and is not filled here, so this
                    // loop writes no queue objects.
                    long count = objQueues.Count;
                    iPlatformType = 0;
                    foreach (Queue objQueue in objQueues)
                    {
                        iPlatformType++;
                        sbQueueEngineList.Append("{\"name\":\"" + L1000_EscapeJsonString(objQueue.name) + "\"");
                        if (count == iPlatformType)
                        {
                            sbQueueEngineList.Append("}");
                        }
                        else
                        {
                            sbQueueEngineList.Append("},");
                        }
                    }
                    sbQueueEngineList.Append("],");
                    sbQueueEngineList.Append("\"jobs\":[");
                    // Job names are fetched per engine and written as {"name":...} objects, with a
                    // comma after every one but the last.
                    szArrayQueueEngine1 = L1160_GetJobNames(szArrayQueueEngine[iQueueEngineCounter]);
                    if (szArrayQueueEngine1.Length != 0)
                    {
                        for (iCounter = 0; iCounter < szArrayQueueEngine1.Length; iCounter++)
                        {
                            sbQueueEngineList.Append("{\"name\":\"" + L1000_EscapeJsonString(szArrayQueueEngine1[iCounter]) + "\"");
                            if (iCounter == szArrayQueueEngine1.Length - 1)
                            {
                                sbQueueEngineList.Append("}");
                            }
                            else
                            {
                                sbQueueEngineList.Append("},");
                            }
                        }
                    }
                    sbQueueEngineList.Append("]");
                    if (iQueueEngineCounter == szArrayQueueEngine.Length - 1)
                    {
                        sbQueueEngineList.Append("}");
                    }
                    else
                    {
                        sbQueueEngineList.Append("}");
                    }
                    delimiter = ",";
                }
            }
            sbQueueEngineList.Append("]");
            sbQueueEngineList.Append("}");
            // Clearing the builder makes the method return an empty string when every engine was
            // skipped or none were configured, rather than an object with an empty array.
            if (!bIsFound)
            {
                sbQueueEngineList.Length = 0;
                sbQueueEngineList.Capacity = 0;
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1030_GetQueueEnginesAsJson");
        }
        finally
        {
            objQueues = null;
            regRead = null;
            szUsedPlatformsWithJobs = null;
            oAOInterface = null;
        }
        return sbQueueEngineList.ToString();
    }
}
