using System;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using Newtonsoft.Json;
using VALNEVO.PELVATRA.SCHEDULER.WEB.Constant;

public partial class Functions
{
    #region L1090_GetScheduleEngineJobsAsJson
    /// ****************************************************************************************
    /// *  NAME         : L1090_GetScheduleEngineJobsAsJson                                      *
    /// *  ABSTRACT     : gets the scheduling engine's jobs for the user security profile        *
    /// *  INPUT        : job name, rights, filter and sort options                              *
    /// *  OUTPUT       : returns the jobs of L1080_GetScheduleEngineJobs as a json string       *
    /// ****************************************************************************************
    public string L1090_GetScheduleEngineJobsAsJson(string IN_szJobName, string IN_szSERight, string IN_szQERights, string IN_szFilter, string IN_szSortBy, string IN_szSortOrder)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1090_GetScheduleEngineJobsAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);

        string szResult = string.Empty;
        try
        {
            JobFilter objJobFilter = JobFilter.FromXmlString(IN_szFilter);
            string szAllowedQEList = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "QUEUE_ENGINE", "QUEUES", objJobFilter, false, true, false);
            // No allowed queue engine gives no jobs, as L1070 and L1110 do.
            szResult = string.IsNullOrEmpty(szAllowedQEList) ? "[]" : JsonConvert.SerializeObject(L1080_GetScheduleEngineJobs(IN_szJobName, szAllowedQEList, objJobFilter, IN_szSortBy, IN_szSortOrder));
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1090_GetScheduleEngineJobsAsJson");
        }
        return szResult;
    }
    #endregion

    #region L1110_GetWebConsoleAsJson
    /// ****************************************************************************************
    /// *  NAME         : L1110_GetWebConsoleAsJson                                              *
    /// *  ABSTRACT     : counts the jobs of each status on the queue engines the user may see   *
    /// *  INPUT        : scheduling engine right and queue engine rights                        *
    /// *  OUTPUT       : returns the web console (engine name and status counts) as json        *
    /// ****************************************************************************************
    public string L1110_GetWebConsoleAsJson(string IN_szSERight, string IN_szQERights)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1110_GetWebConsoleAsJson");

        WEB_CONSOLE objWebConsole = new WEB_CONSOLE();
        objWebConsole.Scheduling_Engine = g_szSchedulingEngine;
        string szError;
        try
        {
            string szAllowedQEList = L2022_GetAllAllowedQueueEngineList(IN_szSERight, IN_szQERights, "RUN_ON_SERVER", "QUEUES", null, false, true, false);
            // No allowed queue engine leaves the status list empty.
            if (!string.IsNullOrEmpty(szAllowedQEList))
            {
                DataSet objDataSet = new DBOperation(out szError).C1010_GetData("SELECT [STATUS], COUNT(*) AS [JOBS] FROM AJS_JOB WHERE " + szAllowedQEList + " GROUP BY [STATUS] ORDER BY [STATUS]", out szError);
                foreach (DataRow objRow in objDataSet.Tables[0].Rows)
                {
                    objWebConsole.Status.Add(new WEB_CONSOLE_STATUS { id = objRow["STATUS"].ToString(), title = L1120_GetStatus(objRow["STATUS"].ToString()), value = objRow["JOBS"].ToString() });
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1110_GetWebConsoleAsJson");
        }
        return JsonConvert.SerializeObject(objWebConsole);
    }
    #endregion

    #region L1120_GetStatus
    /// <summary>
    /// The display text of a job status code; an unknown code gives an empty string.
    /// </summary>
    public string L1120_GetStatus(string IN_szStatus)
    {
        int iStatus;
        if (!int.TryParse(IN_szStatus, out iStatus))
            return string.Empty;
        switch (iStatus)
        {
            case Global.C_JOB_STATUS_READY_0: return Global.C_JOB_STATUS_READY_TXT;
            case Global.C_JOB_STATUS_PENDING_1: return Global.C_JOB_STATUS_PENDING_TXT;
            case Global.C_JOB_STATUS_RUNNING_2: return Global.C_JOB_STATUS_RUNNING_TXT;
            case Global.C_JOB_STATUS_ABORTED_3: return Global.C_JOB_STATUS_ABORTED_TXT;
            case Global.C_JOB_STATUS_ENDED_4: return Global.C_JOB_STATUS_ENDED_TXT;
            case Global.C_JOB_STATUS_FAILED_5: return Global.C_JOB_STATUS_FAILED_TXT;
            case Global.C_JOB_STATUS_ABENDED_6: return Global.C_JOB_STATUS_ABENDED_TXT;
            case Global.C_JOB_STATUS_CANCELLED_7: return Global.C_JOB_STATUS_CANCELLED_TXT;
            case Global.C_JOB_STATUS_HELD_8: return Global.C_JOB_STATUS_HELD_TXT;
            case Global.C_JOB_STATUS_PROCESSING_9: return Global.C_JOB_STATUS_PROCESSING_TXT;
            case Global.C_JOB_STATUS_FAILED_TO_START_10: return Global.C_JOB_STATUS_FAILED_TO_START_TXT;
            case Global.C_JOB_STATUS_SUSPENDED_11: return Global.C_JOB_STATUS_SUSPENDED_TXT;
            case Global.C_JOB_STATUS_SUBMITTING_12: return Global.C_JOB_STATUS_SUBMITTING_TXT;
            case Global.C_JOB_STATUS_GUI_EDITING_13: return Global.C_JOB_STATUS_GUI_EDITING_TXT;
            case Global.C_JOB_STATUS_OVER_LIMIT_14: return Global.C_JOB_STATUS_OVER_LIMIT_TXT;
            case Global.C_JOB_STATUS_NOT_LICENSED_15: return Global.C_JOB_STATUS_NOT_LICENSED_TXT;
            case Global.C_JOB_STATUS_DEPENDENCY_99: return Global.C_JOB_STATUS_DEPENDENCY_TXT;
            default: return string.Empty;
        }
    }
    #endregion

    #region L1130_HoldOrReleaseJob
    /// <summary>
    /// Releases the named job when it is held on that queue engine and queue, and holds it
    /// otherwise. Returns the count of the hold or release call, or an empty string on error.
    /// </summary>
    public string L1130_HoldOrReleaseJob(string IN_szQueueEngine, string IN_szQueueName, string IN_szJobName)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1130_HoldOrReleaseJob");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);

        string szReturn = string.Empty;
        try
        {
            int iHeld;
            using (OdbcConnection objConnection = new OdbcConnection(new RegistryReading().C4010_GetConnectionString()))
            using (OdbcCommand objCommand = new OdbcCommand("SELECT COUNT(*) FROM AJS_JOB WHERE [NAME] = ? AND CAST(RUN_ON_SERVER AS NVARCHAR(MAX)) = ? AND RUN_ON_QUEUE = ? AND [STATUS] = ?", objConnection))
            {
                objCommand.Parameters.AddWithValue("@NAME", IN_szJobName);
                objCommand.Parameters.AddWithValue("@SERVER", IN_szQueueEngine);
                objCommand.Parameters.AddWithValue("@QUEUE", IN_szQueueName);
                objCommand.Parameters.AddWithValue("@STATUS", (int)TeamManagerStatus.HELD);
                objConnection.Open();
                iHeld = Convert.ToInt32(objCommand.ExecuteScalar());
            }
            szReturn = iHeld > 0 ? L2020_ReleaseJobWithJobName(IN_szJobName) : L1190_HoldJobWithJobName(IN_szJobName);
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L1130_HoldOrReleaseJob");
        }
        return szReturn;
    }
    #endregion

    #region L1140_FormatDate
    /// <summary>
    /// Formats a date (a DateTime, or text read in IN_szInFormat or else the current culture) for
    /// display, "d MMM yyyy HH:mm" by default. Text that is not a date comes back as it is, and
    /// null or DBNull as an empty string.
    /// </summary>
    public string L1140_FormatDate(object IN_objDate, string IN_szOutFormat = Global.gk_szDateFormatDefault, string IN_szInFormat = null)
    {
        string szDate = Convert.ToString(IN_objDate);
        DateTime dtDate;
        if (IN_objDate is DateTime)
            dtDate = (DateTime)IN_objDate;
        else if (!(IN_szInFormat == null ? DateTime.TryParse(szDate, out dtDate) : DateTime.TryParseExact(szDate, IN_szInFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtDate)))
            return szDate;
        return dtDate.ToString(IN_szOutFormat, CultureInfo.InvariantCulture);
    }
    #endregion

    #region L1150_GetQueuesFromQueueEngineAndQueue
    /// <summary>
    /// The QUEUES text of a job bound to one queue of a queue engine: "ENGINE\QUEUE".
    /// </summary>
    public string L1150_GetQueuesFromQueueEngineAndQueue(string IN_szQueueEngine, string IN_szQueueName)
    {
        return IN_szQueueEngine + "\\" + IN_szQueueName;
    }
    #endregion

    #region L2080_FormatDateForSaving
    /// <summary>
    /// Turns a displayed date ("d MMM yyyy HH:mm[:ss]") or a DateTime's text into the ISO form
    /// "yyyy-MM-ddTHH:mm:ss" that SQL Server reads the same in every language. Text that is not a
    /// date comes back as it is.
    /// </summary>
    public string L2080_FormatDateForSaving(string IN_szDate)
    {
        DateTime dtDate;
        string[] szDisplayFormats = { Global.gk_szDateFormat1, Global.gk_szDateFormatDefault, Global.gk_szDateFormat3, Global.gk_szDateFormat2 };
        if (DateTime.TryParseExact(IN_szDate, szDisplayFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtDate) || DateTime.TryParse(IN_szDate, out dtDate))
            return dtDate.ToString("s", CultureInfo.InvariantCulture);
        return IN_szDate;
    }
    #endregion
}
