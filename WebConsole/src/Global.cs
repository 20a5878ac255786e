/// <summary>
/// Holds the console's shared compile-time constants: site and version text, relative folder and
/// log file paths, DateTime format strings, platform names and numeric platform codes, macro and
/// calendar type codes, audit-log keys, configuration setting keys, alert file names, and job
/// status codes paired with display text. The class has no state, so every member is reached
/// through the type name. Because each member is const, C# copies its value into every assembly
/// that references it at compile time, so changing a value means rebuilding those assemblies too.
/// </summary>
public class Global
{
    #region Global attributes
    public const string gk_szSiteName = "Pelvatra WorldView API";
    public const string gk_szProductVersion = "7.0A-R19";
    public const long gk_iProductVersionNumber = 20210514;
    public const string gk_szCopyRight = "Copyright &copy; 2021 ValneVo Intellectual Property Holdings Limited. All rights reserved.";
    
    /// <summary>
    /// Relative paths with backslash separators; the history folder has no trailing separator while
    /// the job-log paths end in one, so code that joins them with plain concatenation must allow
    /// for both forms.
    /// </summary>
    public const string gk_szArchivedJobPath = @"DBF\History";
    public const string gk_szArchivedJobLogPath = @"DBF\History\JobLog\";
    public const string gk_szJobLogPath = @"tabf\JOBLOG\";
    public const string gk_szRemoteJobLogPath = @"AJS\REMOTE_JOBLOG\";
    /// <summary>
    /// Folder and file name are kept apart and must be combined to reach the log file.
    /// </summary>
    public const string gk_szLogFolderPath = "LOGS";
    public const string gk_szLogFileName = "LOG_AWV.TXT";

    //DateFormats
    public const string gk_szDateFormatDefault = "d MMM yyyy HH:mm";
    /// <summary>
    /// Custom DateTime format strings: "d" gives the day with no leading zero (5, not 05), MMM
    /// gives the abbreviated month name for the culture in use, and HH gives a two-digit 24-hour
    /// clock.
    /// </summary>
    public const string gk_szDateFormat1 = "d MMM yyyy HH:mm:ss";
    public const string gk_szDateFormat2 = "d MMM yyyy";
    /// <summary>
    /// "H" drops the leading zero from the hour, so nine past five in the morning renders as 9:05
    /// rather than 09:05.
    /// </summary>
    public const string gk_szDateFormat3 = "d MMM yyyy H:mm";
    public const string gk_szDateFormat4 = "d M yyyy";
    /// <summary>
    /// "fff" adds milliseconds and "tt" appends the AM/PM designator even though HH already gives a
    /// 24-hour clock, so a value renders like 14:07:09.123 PM.
    /// </summary>
    public const string gk_szDateFormat5 = "yyyy-MM-dd HH:mm:ss.fff tt";
    public const string gk_szDateFormat6 = "HH:mm:ss.fff tt";
    /// <summary>
    /// Month comes before day here, unlike the formats above; in .NET custom formats "/" is
    /// replaced by the current culture's date separator unless an invariant culture is passed.
    /// </summary>
    public const string gk_szArchivedJobDateFormat = "MM/dd/yyyy HH:mm";

    //Server Types
    public const string gk_szServerTypeWindows = "Windows";
    /// <summary>
    /// Display names for platforms; they are text and are separate from the integer codes below.
    /// </summary>
    public const string gk_szServerTypeSUN = "SUN";
    public const string gk_szServerTypeHPUX = "HPUX";
    public const string gk_szServerTypeAIX = "AIX";
    public const string gk_szServerTypeLinux = "Linux";
    public const string gk_szServerTypeiSeries = "iSeries";
    public const string gk_szServerTypeSAP = "SAP";

    //Macro types
    public const int gk_iMacroPager = 0;
    public const int gk_iMacroEmail = 1;
    public const int gk_iMacroAlert = 2;
    public const int gk_iMacroUser = 3;
    public const int gk_iMacroQueue = 4;
    public const int gk_iMacroJobSequence = 5;
    public const int gk_iMacroGlobalString = 6;

    //Calendar Types
    public const int gk_iCalendarDefinition = 0;
    public const int gk_iCalendarEvery = 1;
    public const int gk_iCalendarPeriod = 2;
    public const int gk_iCalendarHoliday = 3;

    //Job Server Types
    public const int gk_iServerTypeUnspecified = -1;
    /// <summary>
    /// Job server codes: -1 marks an unspecified type, Windows has two codes (0 and WindowsCheck
    /// 1), and 6 is not assigned.
    /// </summary>
    public const int gk_iServerTypeWindows = 0;
    public const int gk_iServerTypeWindowsCheck = 1;
    public const int gk_iServerTypeSUN = 2;
    public const int gk_iServerTypeHPUX = 3;
    public const int gk_iServerTypeAIX = 4;
    public const int gk_iServerTypeLinux = 5;
    public const int gk_iServerTypeiSeries = 7;
    public const int gk_iServerTypeSAP = 8;

    //Queue Server Types
    public const int gk_iQEServerTypeWindows = 1;
    public const int gk_iQEServerTypeSUN = 3;
    public const int gk_iQEServerTypeHPUX = 4;
    public const int gk_iQEServerTypeAIX = 5;
    public const int gk_iQEServerTypeLinux = 6;
    public const int gk_iQEServerTypeiSeries = 8;
    public const int gk_iQEServerTypeSAP = 9;

    /// <summary>
    /// Two display modes for the platform list; the setting is stored under the registry key name
    /// below.
    /// </summary>
    public const int gk_iShowAllPlatforms = 1;
    public const int gk_iHideUnusedPlatforms = 2;
    public const string gk_sHidePlatformRegistryKey = "HIDE_PLATFORMS_WITH_NO_JOBS";

    /// <summary>
    /// Values start at 1, so an int left at its default of 0 matches neither constant.
    /// </summary>
    public const int gk_iFunctionNotExists_1 = 1;
    public const int gk_iFunctionExists_2 = 2;

    /// <summary>
    /// Function names are held as strings, so renaming the target function breaks the match without
    /// a compile error.
    /// </summary>
    public const string gk_sRemoteServerTypeFunctionName = "CheckRemoteServerSimple";
    public const string gk_sLicensedQueueEngineFunctionName = "GetLicensedQueueEngines";

    /// <summary>
    /// Audit keys come in CHANGE and ADD pairs that share a stem, one pair for each access or
    /// logout setting.
    /// </summary>
    public const string AUDIT_LOG_AUTO_LOGOUT_CHECKING_ENABLED_CHANGE = "AUTO_LOGOUT_CHECKING_ENABLED_CHANGE";
    public const string AUDIT_LOG_LOGOFF_INACTIVE_SECONDS_CHANGE = "LOGOFF_INACTIVE_SECONDS_CHANGE";
    public const string AUDIT_LOG_LOGOFF_WARNING_SECONDS_CHANGE = "LOGOFF_WARNING_SECONDS_CHANGE";
    public const string AUDIT_LOG_URL_ACCESS_CHECKING_ENABLED_CHANGE = "URL_ACCESS_CHECKING_ENABLED_CHANGE";
    public const string AUDIT_LOG_VALID_ACCESS_DAYS_CHANGE = "VALID_ACCESS_DAYS_CHANGE";
    public const string AUDIT_LOG_VALID_ACCESS_TIME_END_CHANGE = "VALID_ACCESS_TIME_END_CHANGE";
    public const string AUDIT_LOG_VALID_ACCESS_TIME_START_CHANGE = "VALID_ACCESS_TIME_START_CHANGE";

    public const string AUDIT_LOG_AUTO_LOGOUT_CHECKING_ENABLED_ADD = "AUTO_LOGOUT_CHECKING_ENABLED_ADD";
    public const string AUDIT_LOG_LOGOFF_INACTIVE_SECONDS_ADD = "LOGOFF_INACTIVE_SECONDS_ADD";
    public const string AUDIT_LOG_LOGOFF_WARNING_SECONDS_ADD = "LOGOFF_WARNING_SECONDS_ADD";
    public const string AUDIT_LOG_URL_ACCESS_CHECKING_ENABLED_ADD = "URL_ACCESS_CHECKING_ENABLED_ADD";
    public const string AUDIT_LOG_VALID_ACCESS_DAYS_ADD = "VALID_ACCESS_DAYS_ADD";
    public const string AUDIT_LOG_VALID_ACCESS_TIME_END_ADD = "VALID_ACCESS_TIME_END_ADD";
    public const string AUDIT_LOG_VALID_ACCESS_TIME_START_ADD = "VALID_ACCESS_TIME_START_ADD";

    /// <summary>
    /// Audit keys for the general display settings; only CHANGE forms are defined for these.
    /// </summary>
    public const string AUDIT_LOG_GENERAL_AUTO_REFRESH_CHANGE = "GENERAL_AUTO_REFRESH_CHANGE";
    public const string AUDIT_LOG_GENERAL_REFRESH_RATE_CHANGE = "GENERAL_REFRESH_RATE_CHANGE";
    public const string AUDIT_LOG_GENERAL_PAGING_CHANGE = "GENERAL_PAGING_CHANGE";
    public const string AUDIT_LOG_GENERAL_PAGING_COUNT_CHANGE = "GENERAL_PAGING_COUNT_CHANGE";
    public const string AUDIT_LOG_GENERAL_PAGING_MAX_COUNT_CHANGE = "GENERAL_PAGING_MAX_COUNT_CHANGE";
    public const string AUDIT_LOG_GENERAL_THEME_CHANGE = "GENERAL_THEME_CHANGE";

    public const string AUDIT_LOG_USER_DELETED = "USER_DELETED";

    /// <summary>
    /// Generic action and scope labels, followed by the two categories that group the setting keys
    /// above.
    /// </summary>
    public const string AUDIT_LOG_ADD = "ADD";
    public const string AUDIT_LOG_CHANGE = "CHANGE";
    public const string AUDIT_LOG_DELETE = "DELETE";
    public const string AUDIT_LOG_GLOBAL = "GLOBAL";

    public const string AUDIT_LOG_CATEGORY_GENERAL = "GENERAL";
    public const string AUDIT_LOG_CATEGORY_URL_ACCESS = "URL_ACCESS";

    /// <summary>
    /// Names of configuration entries used to look up database connection settings; they hold key
    /// names, not the values.
    /// </summary>
    public const string CONFIG_SETTINGS__AJS_SQL_DATABASE = "AJS_SQL_DATABASE";
    public const string CONFIG_SETTINGS__AJS_SQL_SERVER = "AJS_SQL_SERVER";
    public const string CONFIG_SETTINGS__AJS_SQL_SERVER_LOGIN_PASSWORD = "AJS_SQL_SERVER_LOGIN_PASSWORD";
    public const string CONFIG_SETTINGS__AJS_SQL_SERVER_LOGIN_USER = "AJS_SQL_SERVER_LOGIN_USER";

    /// <summary>
    /// Alert file names and their folder name, plus two right-padding widths, 16 and 15, for file
    /// content.
    /// </summary>
    public const string C_FILE_NAME_FIRE_ALERT_HELD = "FIRE_ALERT_HELD";
    public const string C_FILE_NAME_FIRE_ALERT_CANCELLED = "FIRE_ALERT_CANCELLED";
    public const string C_FILE_NAME_FIRE_ALERT_EDITED = "FIRE_ALERT_EDITED";
    public const string C_FILE_DIRECTORY_ALERT_FOLDER = "ALERT_FOLDER";
    public const int C_FILE_CONTENT_PADDING_RIGHT_16 = 16;
    public const int C_FILE_CONTENT_PADDING_RIGHT_15 = 15;

    #region C# jobStatus public const numbers
    /// <summary>
    /// Seventeen status codes, 0 through 15 plus 99, listed alphabetically rather than numerically;
    /// each number's name matches a _TXT constant below.
    /// </summary>
    public const int C_JOB_STATUS_ABENDED_6 = 6;
    public const int C_JOB_STATUS_ABORTED_3 = 3;
    public const int C_JOB_STATUS_CANCELLED_7 = 7;
    public const int C_JOB_STATUS_DEPENDENCY_99 = 99;
    public const int C_JOB_STATUS_ENDED_4 = 4;
    public const int C_JOB_STATUS_FAILED_5 = 5;
    public const int C_JOB_STATUS_FAILED_TO_START_10 = 10;
    public const int C_JOB_STATUS_GUI_EDITING_13 = 13;
    public const int C_JOB_STATUS_HELD_8 = 8;
    public const int C_JOB_STATUS_NOT_LICENSED_15 = 15;
    public const int C_JOB_STATUS_OVER_LIMIT_14 = 14;
    public const int C_JOB_STATUS_PENDING_1 = 1;
    public const int C_JOB_STATUS_PROCESSING_9 = 9;
    public const int C_JOB_STATUS_READY_0 = 0;
    public const int C_JOB_STATUS_RUNNING_2 = 2;
    public const int C_JOB_STATUS_SUBMITTING_12 = 12;
    public const int C_JOB_STATUS_SUSPENDED_11 = 11;
    #endregion

    #region C# jobStatus public const variables
    /// <summary>
    /// Display text for each status code above, paired by name, so C_JOB_STATUS_HELD_8 (8) shows as
    /// "Held".
    /// </summary>
    public const string C_JOB_STATUS_ABENDED_TXT = "Abended";
    public const string C_JOB_STATUS_ABORTED_TXT = "Aborted";
    public const string C_JOB_STATUS_CANCELLED_TXT = "Cancelled" ;
    public const string C_JOB_STATUS_DEPENDENCY_TXT = "Dependency";
    public const string C_JOB_STATUS_ENDED_TXT = "Ended" ;
    public const string C_JOB_STATUS_FAILED_TXT = "Failed" ;
    public const string C_JOB_STATUS_FAILED_TO_START_TXT = "Failed To Start" ;
    public const string C_JOB_STATUS_GUI_EDITING_TXT = "GUI Editing" ;
    public const string C_JOB_STATUS_HELD_TXT = "Held" ;
    public const string C_JOB_STATUS_NOT_LICENSED_TXT = "Not Licensed" ;
    public const string C_JOB_STATUS_OVER_LIMIT_TXT = "Over Limit" ;
    public const string C_JOB_STATUS_PENDING_TXT = "Pending" ;
    public const string C_JOB_STATUS_PROCESSING_TXT = "Processing" ;
    public const string C_JOB_STATUS_READY_TXT = "Ready" ;
    public const string C_JOB_STATUS_RUNNING_TXT = "Running" ;
    public const string C_JOB_STATUS_SUBMITTING_TXT = "Submitting" ;
    public const string C_JOB_STATUS_SUSPENDED_TXT = "Suspended" ;
    #endregion

    #endregion
    /// <summary>
    /// Empty constructor; an instance carries no data, since every member is const.
    /// </summary>
    public Global()
	{
	}
}
