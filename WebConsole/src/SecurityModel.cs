using System;
using System.Collections.Generic;
using System.Web;
using System.Data.Odbc;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Holds the before-and-after values of the URL access and auto-logoff settings for one machine and
/// user. Every member starts as null, so a caller must assign each part before reading its
/// old_value or new_value.
/// </summary>
public class URL_ACCESS_SETTINGS_MODEL
{
    string szMachine;
    string szUser;
    URL_ACCESS objURL_Access;
    URL_START_TIME objURL_Start_Time;
    URL_END_TIME objURL_End_Time;
    DAYS_SELECTED objDays_Selected;
    AUTO_LOGOFF objAuto_Logoff;
    LOGOFF_SECONDS objLogoff_Seconds;
    LOGOFF_WARNING objLogoff_Warning;
    /// <summary>
    /// Holds the per-verb settings, each with its own old and new pairs. It is null until set, and
    /// nothing here checks for duplicate verbs or groups.
    /// </summary>
    List<URL_SETTING> objURL_Settings;

    /// <summary>
    /// Get and Set the machine
    /// </summary>
    public string machine
    {
        get { return szMachine; }
        set { szMachine = value; }
    }

    /// <summary>
    /// Get and Set the user
    /// </summary>
    public string user
    {
        get { return szUser; }
        set { szUser = value; }
    }

    /// <summary>
    /// Get and Set the url_access parameters
    /// </summary>
    public URL_ACCESS url_access
    {
        get { return objURL_Access; }
        set { objURL_Access = value; }
    }

    /// <summary>
    /// Get and Set the url_start_time parameters
    /// </summary>
    public URL_START_TIME url_start_time
    {
        get { return objURL_Start_Time; }
        set { objURL_Start_Time = value; }
    }

    /// <summary>
    /// Get and Set the url_end_time parameters
    /// </summary>
    public URL_END_TIME url_end_time
    {
        get { return objURL_End_Time; }
        set { objURL_End_Time = value; }
    }

    /// <summary>
    /// Get and Set the days_selected parameters
    /// </summary>
    public DAYS_SELECTED days_selected
    {
        get { return objDays_Selected; }
        set { objDays_Selected = value; }
    }

    /// <summary>
    /// Get and Set the auto_logoff parameters
    /// </summary>
    public AUTO_LOGOFF auto_logoff
    {
        get { return objAuto_Logoff; }
        set { objAuto_Logoff = value; }
    }

    /// <summary>
    /// Get and Set the logoff_seconds parameters
    /// </summary>
    public LOGOFF_SECONDS logoff_seconds
    {
        get { return objLogoff_Seconds; }
        set { objLogoff_Seconds = value; }
    }

    /// <summary>
    /// Get and Set the logoff_warning parameters
    /// </summary>
    public LOGOFF_WARNING logoff_warning
    {
        get { return objLogoff_Warning; }
        set { objLogoff_Warning = value; }
    }

    /// <summary>
    /// Get and Set the url_settings parameters
    /// </summary>
    public List<URL_SETTING> url_settings
    {
        // The list is handed out by reference, so changes made through this getter alter the model
        // itself.
        get { return objURL_Settings; }
        set { objURL_Settings = value; }
    }
}

//Define url_access object containing two properties old_value and new_value
public class URL_ACCESS
{
    /// <summary>
    /// Both flags default to false, so a pair that was never assigned cannot be told apart from a
    /// setting that really is off.
    /// </summary>
    bool bOldValue;
    bool bNewValue;

    /// <summary>
    /// Get and Set the url_access old_value
    /// </summary>
    public bool old_value
    {
        get { return bOldValue; }
        set { bOldValue = value; }
    }
    
    /// <summary>
    /// Get and Set the url_access new_value
    /// </summary>
    public bool new_value
    {
        get { return bNewValue; }
        set { bNewValue = value; }
    }
}

//Define url_start_time object containing two properties old_value and new_value
public class URL_START_TIME
{
    /// <summary>
    /// Times are kept as plain strings with no format check, so any text, including null or empty,
    /// passes through unchanged.
    /// </summary>
    string szOldValue;
    string szNewValue;

    /// <summary>
    /// Get and Set the url_start_time old_value
    /// </summary>
    public string old_value
    {
        get { return szOldValue; }
        set { szOldValue = value; }
    }

    /// <summary>
    /// Get and Set the url_start_time new_value
    /// </summary>
    public string new_value
    {
        get { return szNewValue; }
        set { szNewValue = value; }
    }
}

//Define url_end_time object containing two properties old_value and new_value
public class URL_END_TIME
{
    string szOldValue;
    string szNewValue;
    
    /// <summary>
    /// Get and Set the url_end_time old_value
    /// </summary>
    public string old_value
    {
        get { return szOldValue; }
        set { szOldValue = value; }
    }

    /// <summary>
    /// Get and Set the url_end_time new_value
    /// </summary>
    public string new_value
    {
        get { return szNewValue; }
        set { szNewValue = value; }
    }
}

//Define days_selected object containing two properties old_value and new_value
public class DAYS_SELECTED
{
    /// <summary>
    /// Each list is null until assigned, which is different from an empty list meaning no days were
    /// selected.
    /// </summary>
    List<string> objOldValue;
    List<string> objNewValue;

    /// <summary>
    /// Get and Set the days_selected old_value
    /// </summary>
    public List<string> old_value
    {
        get { return objOldValue; }
        set { objOldValue = value; }
    }

    /// <summary>
    /// Get and Set the days_selected new_value
    /// </summary>
    public List<string> new_value
    {
        get { return objNewValue; }
        set { objNewValue = value; }
    }
}

//Define auto_logoff object containing two properties old_value and new_value
public class AUTO_LOGOFF
{
    bool bOldValue;
    bool bNewValue;

    /// <summary>
    /// Get and Set the auto_logoff old_value
    /// </summary>
    public bool old_value
    {
        get { return bOldValue; }
        set { bOldValue = value; }
    }
    
    /// <summary>
    /// Get and Set the auto_logoff new_value
    /// </summary>
    public bool new_value
    {
        get { return bNewValue; }
        set { bNewValue = value; }
    }
}

//Define logoff_seconds object containing two properties old_value and new_value
public class LOGOFF_SECONDS
{
    /// <summary>
    /// Both values default to 0, so an unset pair reads as zero seconds and not as missing.
    /// </summary>
    int iOldValue;
    int iNewValue;

    /// <summary>
    /// Get and Set the logoff_seconds old_value
    /// </summary>
    public int old_value
    {
        get { return iOldValue; }
        set { iOldValue = value; }
    }

    /// <summary>
    /// Get and Set the logoff_seconds new_value
    /// </summary>
    public int new_value
    {
        get { return iNewValue; }
        set { iNewValue = value; }
    }
}

//Define logoff_warning object containing two properties old_value and new_value
public class LOGOFF_WARNING
{
    /// <summary>
    /// Both values default to 0 when they are not set. Nothing here checks how the warning value
    /// relates to logoff_seconds.
    /// </summary>
    int iOldValue;
    int iNewValue;

    /// <summary>
    /// Get and Set the logoff_warning old_value
    /// </summary>
    public int old_value
    {
        get { return iOldValue; }
        set { iOldValue = value; }
    }

    /// <summary>
    /// Get and Set the logoff_warning new_value
    /// </summary>
    public int new_value
    {
        get { return iNewValue; }
        set { iNewValue = value; }
    }
}

//Define URL_SETTING object containing the various properties relating to the url settings
public class URL_SETTING
{
    string szVerb;
    string szGroup;
    string szType;
    URL_ACCESS objURL_Access;
    DAYS_SELECTED objDays;
    URL_START_TIME objStart_Time;
    URL_END_TIME objEnd_Time;
    AUTO_LOGOFF objAuto_Logoff;
    LOGOFF_SECONDS objLogoff_Seconds;
    LOGOFF_WARNING objLogoff_Warning;

    /// <summary>
    /// Get and Set the Verb of the url_setting
    /// </summary>
    public string verb
    {
        get { return szVerb; }
        set { szVerb = value; }
    }

    /// <summary>
    /// Get and Set the Group Name of the url_setting
    /// </summary>
    public string group
    {
        get { return szGroup; }
        set { szGroup = value; }
    }

    /// <summary>
    /// Get and Set the Type of the url_setting
    /// </summary>
    public string type
    {
        get { return szType; }
        set { szType = value; }
    }

    /// <summary>
    /// Get and Set the URL Access parameter of the url_setting
    /// </summary>
    public URL_ACCESS url_access
    {
        get { return objURL_Access; }
        set { objURL_Access = value; }
    }

    /// <summary>
    /// Get and Set the Days Selected parameter of the url_setting
    /// </summary>
    public DAYS_SELECTED days
    {
        get { return objDays; }
        set { objDays = value; }
    }

    /// <summary>
    /// Get and Set the URL Start Time parameter of the url_setting
    /// </summary>
    public URL_START_TIME start_time
    {
        get { return objStart_Time; }
        set { objStart_Time = value; }
    }

    /// <summary>
    /// Get and Set the URL End Time parameter of the url_setting
    /// </summary>
    public URL_END_TIME end_time
    {
        get { return objEnd_Time; }
        set { objEnd_Time = value; }
    }

    /// <summary>
    /// Get and Set the Auto Logoff parameter of the url_setting
    /// </summary>
    public AUTO_LOGOFF auto_logoff
    {
        get { return objAuto_Logoff; }
        set { objAuto_Logoff = value; }
    }

    /// <summary>
    /// Get and Set the Logoff Seconds parameter of the url_setting
    /// </summary>
    public LOGOFF_SECONDS logoff_seconds
    {
        get { return objLogoff_Seconds; }
        set { objLogoff_Seconds = value; }
    }

    /// <summary>
    /// Get and Set the Logoff Warning parameter of the url_setting
    /// </summary>
    public LOGOFF_WARNING logoff_warning
    {
        get { return objLogoff_Warning; }
        set { objLogoff_Warning = value; }
    }
}
