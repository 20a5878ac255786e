/*
 * Reads settings from the Windows registry through a registry reader object and turns them into
 * values callers use: ODBC connection strings, an archive table name, a platform-hiding flag, a
 * home directory, queue engine servers and a server name. Every public method calls
 * C4030_GetRegistryValue with a fixed setting name. That method maps the name to a key path and
 * value name, and it tries the local machine hive before the current user hive. The
 * connection-string getters then pass the raw value to C4040_GetDSNConnectionString, which keeps
 * only the DSN, UID and PWD parts and decrypts a braced password. Failures are logged and turned
 * into an empty or default result instead of being thrown, and values are passed through
 * C4090_MaskPassword before they are logged.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data.Odbc;
using System.Data.OleDb;
using LANRIMEX;

/*-----------------------------------------------------------
* NAME: RegistryReading
* PURPOSE:
*  Class to read settings and DSN connection strings from the registry
*-----------------------------------------------------------*/
public class RegistryReading
{
    /// <summary>
    /// Each instance owns its own Logger, and every method writes its entry, parameters and errors
    /// through it.
    /// </summary>
    private Logger objLog = new Logger();
    
    private const int INT_ENCRYPT_KEY_LIMIT = 256;
    private const int INT_ENCRYPT_KEY_VALUE = 122;
    
    #region Registry Constants
    /// <summary>
    /// REG_SZ, REG_DWORD and REG_MULTI_SZ carry the standard Windows registry value-type numbers
    /// and tell ReadRegValue what kind of value to read.
    /// </summary>
    private const int REG_SZ = 1;
    private const int REG_DWORD = 4;
    private const int REG_MULTI_SZ = 7;
    /// <summary>
    /// Hive selectors passed to ReadRegValue. C4030_GetRegistryValue reads with 2 first and falls
    /// back to 1 only when that read throws.
    /// </summary>
    private const int INT_HKEY_CURRENT_USER = 1;
    private const int INT_HKEY_LOCAL_MACHINE = 2;
    #endregion


    #region Public Functions
     /*-----------------------------------------------------------
    * NAME: C4010_GetConnectionString
    * PURPOSE:
    *  Get ODBC connection string based on DB settings
    * INPUT:
    *  
    * OUTPUT
    *  Returns connection string
    *-----------------------------------------------------------*/
    public string C4010_GetConnectionString()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4010_GetConnectionString");

        string szValue = string.Empty;
        string szConnectionString = string.Empty;
        try
        {
            // A blank or whitespace-only ODBC_DATASOURCE skips building and returns an empty
            // string. A failed read inside C4030_GetRegistryValue also comes back as empty, so an
            // empty result covers both cases.
            szValue = C4030_GetRegistryValue("ODBC_DATASOURCE", false);
            if (!string.IsNullOrEmpty(szValue.Trim()))
            {
                szConnectionString = C4040_GetDSNConnectionString(szValue);
            }
        }
        catch (Exception ex)
        {
            // szConnectionString stays empty when anything here throws.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in creating connection string from registry");
        }
        return szConnectionString;
    }

    /*-----------------------------------------------------------
    * NAME: C4040_GetArchiveJobsConnectionString()
    * PURPOSE:
    *  To get connection string for Archived Jobs connection
    * INPUT:
    *  
    * OUTPUT
    *  Returns Archived Jobs Connection String
    *-----------------------------------------------------------*/
    public string C4040_GetArchiveJobsConnectionString()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4040_GetArchiveJobsConnectionString");

        string szRegistryValue = string.Empty;
        string szODBCType = string.Empty;
        string szConnectionString = string.Empty;
        try
        {
            // ARC_WHATODBC is stored as a DWORD, and the returned object is turned into text with
            // ToString.
            szODBCType = C4030_GetRegistryValue("ARC_WHATODBC", false);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szODBCType", szODBCType.ToString());
            // Only the trimmed text "0" selects the ODBC path. Any other value, such as "1", or a
            // blank value leaves the result empty.
            if (!string.IsNullOrEmpty(szODBCType.Trim()) && szODBCType.Trim() == "0")//ODBC
            {
                // C4030_GetRegistryValue maps this setting name to the ARC_ODBC_SOURCE value under
                // the ROLLOVER subkey.
                szRegistryValue = C4030_GetRegistryValue("ARCHIVED_JOBS_DB", false);
                if (!string.IsNullOrEmpty(szRegistryValue.Trim()))
                {
                    szConnectionString = C4040_GetDSNConnectionString(szRegistryValue);
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in Reading Archive Jobs Connection String");
        }
        return szConnectionString;
    }

    /*-----------------------------------------------------------
   * NAME: C4050_GetArchiveJobsTableName()
   * PURPOSE:
   *  To get Archived Jobs database table name
   * INPUT:
   *  
   * OUTPUT
   *  Returns Archived Jobs Table Name
   *-----------------------------------------------------------*/
    public string C4050_GetArchiveJobsTableName()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4050_GetArchiveJobsTableName");

        // This default is kept when the value is blank or the read throws.
        string szArchiveJobsTableName = "AJS_ARCHIVE";// default is ajs_archive
        try
        {
            string szRegistryValue = C4030_GetRegistryValue("ARC_SQL_TABLE", false);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szRegistryValue", szRegistryValue.ToString());
            if (!string.IsNullOrEmpty(szRegistryValue.Trim()))
            {
                // The value is returned untrimmed, so " ARCH " keeps its spaces; Trim is only used
                // for the blank test.
                szArchiveJobsTableName = szRegistryValue;
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in Reading Archive Jobs Table Name");
        }
        return szArchiveJobsTableName;
    }

    /*-----------------------------------------------------------
   * NAME: C4070_GetHideUnusedPlatformsValue()
   * PURPOSE:
   *  To get Registy value 'Hidden Unused Platform' 
   * INPUT:
   *  
   * OUTPUT
   *  Returns Hidden Unused Platform Value
   *-----------------------------------------------------------*/
    public int C4070_GetHideUnusedPlatformsValue()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4070_GetHideUnusedPlatformsValue");

        // Kept when the value is blank or cannot be converted.
        int intHideUnusedPlatformsValue = 1; // default is 1 to hide unused platforms
        string szRegistryValue = string.Empty;
        try
        {
            szRegistryValue = C4030_GetRegistryValue("HIDE_PLATFORMS_WITH_NO_JOBS", false);
            if (!string.IsNullOrEmpty(szRegistryValue.Trim()))
            {
                // Convert.ToInt32 throws on text such as "yes" or on a number too large for an
                // int. The catch below then leaves the default 1, so a malformed value behaves
                // like a missing one.
                intHideUnusedPlatformsValue = Convert.ToInt32(szRegistryValue);
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in Reading Hide Platforms with no Jobs value");
        }
        return intHideUnusedPlatformsValue;
    }

   
    /* -----------------------------------------------------------
 * NAME: C4030_GetRegistryValue
 * PURPOSE:
 *  To read registry value
 *  Read Path: HKEY_LOCAL_MACHINE\\SOFTWARE\\Pelvatra\\SchedulingEngine
 * INPUT:
 *  IN_szType - Possible values as  "ODBC_DATASOURCE","AQE_SERVERS", 
 *                                  "HOME_DIRECTORY", "ARCHIVED_JOBS_DB",
 *                                  "ARC_SQL_TABLE", "ARC_WHATODBC",
 *                                  "SERVERNAME", "HIDE_PLATFORMS_WITH_NO_JOBS"
 * OUTPUT
 *  Returns string
 * -----------------------------------------------------------*/
    private string C4030_GetRegistryValue(string IN_szType, bool IN_bIsQueueEngine)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4030_GetRegistryValue");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szType", IN_szType);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsQueueEngine", IN_bIsQueueEngine.ToString());

        string szValue;

        // A new reader is created on every call and the reference is dropped in finally, so no
        // reader state carries over between lookups.
        VALNEVO_WEB_AGS_REGLib.WebAGSReg objRegistryKey = null;
        // Passed by ref to every ReadRegValue call; the value used here is the call's return value
        // converted with ToString.
        object objRegValue = null;

        // szValue stays empty when IN_szType matches no branch below, or when both hive reads
        // throw, because the assignment then never completes.
        szValue = string.Empty; //Initializing

        try
        {
            objLog.C2020_LogBox(Logger.LogLevel.LOG_LEVEL_DEBUG, "Reading Registry");
            objRegistryKey = new VALNEVO_WEB_AGS_REGLib.WebAGSRegClass();
            // Each branch follows the same pattern: read from hive 2, and if that throws for any
            // reason, log it and repeat the same read against hive 1. An exception from the
            // fallback read escapes the inner catch and reaches the outer one.
            if (IN_szType == "ODBC_DATASOURCE") //"SOFTWARE\\Pelvatra\\SchedulingEngine"
            {
                //Please note that First read as 2 (Local Machine) - and In any exceptions - Read as 1 (Current User)
                try
                {
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\SchedulingEngine", 131097, "ODBC_DATASOURCE", REG_SZ, ref objRegValue)).ToString();
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\SchedulingEngine", 131097, "ODBC_DATASOURCE", REG_SZ, ref objRegValue)).ToString();
                }
            }
            else if (IN_szType == "AQE_SERVERS") //"SOFTWARE\\Pelvatra\\SchedulingEngine\\GUI"
            {
                try
                {
                    // Read as a multi-string value. C4020_GetQueueEngineServers splits the
                    // returned text on ';'.
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\SchedulingEngine\\GUI", 131097, "AQE_SERVERS", REG_MULTI_SZ, ref objRegValue)).ToString();
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\SchedulingEngine\\GUI", 131097, "AQE_SERVERS", REG_MULTI_SZ, ref objRegValue)).ToString();
                }
            }
            else if (IN_szType == "HOME_DIRECTORY")
            {
                try
                {
                    // IN_bIsQueueEngine is only used for HOME_DIRECTORY. It switches the key to
                    // PelvatraQueueEngine and the value name to HOME_PATH.
                    if (IN_bIsQueueEngine)//true --> HOME_PATH is from PelvatraQueueEngine, else HOME_DIRECTORY from SchedulingEngine
                    {
                        szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\PelvatraQueueEngine", 131097, "HOME_PATH", REG_SZ, ref objRegValue)).ToString();
                    }
                    else
                    {
                        szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\SchedulingEngine", 131097, "HOME_DIRECTORY", REG_SZ, ref objRegValue)).ToString();
                    }
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    if (IN_bIsQueueEngine) //true --> HOME_PATH is from PelvatraQueueEngine, else HOME_DIRECTORY from SchedulingEngine
                    {
                        // The fallback keeps the same IN_bIsQueueEngine choice, so a queue engine
                        // lookup never falls back to the scheduling engine key.
                        szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\PelvatraQueueEngine", 131097, "HOME_PATH", REG_SZ, ref objRegValue)).ToString();
                    }
                    else
                    {
                        szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\SchedulingEngine", 131097, "HOME_DIRECTORY", REG_SZ, ref objRegValue)).ToString();
                    }
                }
            }
            else if (IN_szType == "ARCHIVED_JOBS_DB") //"SOFTWARE\\Pelvatra\\SchedulingEngine\\ROLLOVER"
            {
                try
                {
                    // The setting name ARCHIVED_JOBS_DB differs from the stored value name
                    // ARC_ODBC_SOURCE. Callers pass the setting name, and only this branch knows
                    // the stored one.
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\SchedulingEngine\\ROLLOVER", 131097, "ARC_ODBC_SOURCE", REG_SZ, ref objRegValue)).ToString();
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\SchedulingEngine\\ROLLOVER", 131097, "ARC_ODBC_SOURCE", REG_SZ, ref objRegValue)).ToString();
                }
            }
            else if (IN_szType == "ARC_SQL_TABLE")
            {
                try
                {
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\SchedulingEngine\\ROLLOVER", 131097, "ARC_SQL_TABLE", REG_SZ, ref objRegValue)).ToString();
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\SchedulingEngine\\ROLLOVER", 131097, "ARC_SQL_TABLE", REG_SZ, ref objRegValue)).ToString();
                }
            }
            else if (IN_szType == "ARC_WHATODBC")
            {
                try
                {
                    // Read as REG_DWORD; its text form is what
                    // C4040_GetArchiveJobsConnectionString compares with "0".
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\SchedulingEngine\\ROLLOVER", 131097, "ARC_WHATODBC", REG_DWORD, ref objRegValue)).ToString();
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\SchedulingEngine\\ROLLOVER", 131097, "ARC_WHATODBC", REG_DWORD, ref objRegValue)).ToString();
                }
            }
            else if (IN_szType == "SERVERNAME")
            {
                try
                {
                    // SERVERNAME is read from a different key from all the other settings.
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\PELVATRA\\PelvatraManagementConsole", 131097, "SERVERNAME", REG_SZ, ref objRegValue)).ToString();
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\PELVATRA\\PelvatraManagementConsole", 131097, "SERVERNAME", REG_SZ, ref objRegValue)).ToString();
                }
            }
            else if (IN_szType == "HIDE_PLATFORMS_WITH_NO_JOBS")
            {
                try
                {
                    // A DWORD read as text here; C4070_GetHideUnusedPlatformsValue converts it
                    // back to an int.
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_LOCAL_MACHINE, "SOFTWARE\\Pelvatra\\SchedulingEngine", 131097, "HIDE_PLATFORMS_WITH_NO_JOBS", REG_DWORD, ref objRegValue)).ToString();
                }
                catch
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "No Registry in Local Machine");
                    szValue = (objRegistryKey.ReadRegValue(System.Environment.MachineName, INT_HKEY_CURRENT_USER, "SOFTWARE\\Pelvatra\\SchedulingEngine", 131097, "HIDE_PLATFORMS_WITH_NO_JOBS", REG_DWORD, ref objRegValue)).ToString();
                }
            }

            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully read registry value");
            // The value is masked before logging because ODBC_DATASOURCE and ARC_ODBC_SOURCE may
            // hold a PWD= part.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_szRegistryKey", C4090_MaskPassword(szValue));
        }
        catch (Exception ex)
        {
            // The method then returns whatever szValue holds, which is empty if the read itself
            // threw, so callers see a failed read as a blank setting.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in Creating RegistryKey Object");
        }
        finally
        {
            objRegistryKey = null;
        }
        return szValue;
    }

    /*-----------------------------------------------------------
   * NAME: C4040_GetDSNConnectionString()
   * PURPOSE:
   *  To build connection string from DSN Connection string value
   * INPUT:
   *  IN_szRegistryKey - DSN Connection String
   * OUTPUT
   *  Returns connection string
   *-----------------------------------------------------------*/
    private string C4040_GetDSNConnectionString(string IN_szRegistryKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C4040_GetDSNConnectionString");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szRegistryKey", C4090_MaskPassword(IN_szRegistryKey));

        string szPassword;
        string szUser;
        string szDSNString;
        string szConnectionString = string.Empty;
        string[] szArrayRegValues = new string[8];
        szPassword = string.Empty;
        szUser = string.Empty;
        szDSNString = string.Empty;

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Getting Value of ODBC_DATASOURCE from Registry");
            szConnectionString = IN_szRegistryKey;
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "ODBC_DATASOURCE", C4090_MaskPassword(szConnectionString));

            // Splits on ';' and scans each part case-insensitively. A later part of the same kind
            // overwrites an earlier one, and parts other than DSN, UID and PWD are dropped. The
            // test order matters: a part containing "DSN=" is taken as the DSN even if it also
            // contains UID= or PWD=.
            szArrayRegValues = szConnectionString.Split(';');
            for (int i = 0; i < szArrayRegValues.Length; i++)
            {
                if (szArrayRegValues[i].IndexOf("DSN=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    szDSNString = szArrayRegValues[i];
                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "DSN", szDSNString);
                }
                else if (szArrayRegValues[i].IndexOf("UID=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    szUser = szArrayRegValues[i];
                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "User", szUser);
                }
                else if (szArrayRegValues[i].IndexOf("PWD=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    string szRegEncryptValue; //encrypt value                       
                    szRegEncryptValue = szArrayRegValues[i];
                    // check if value is encrypted
                    szRegEncryptValue = szRegEncryptValue.Substring(4); // strip "PWD="       
                    // Only a value wrapped in braces counts as encrypted. It is decoded with
                    // C6050_DecodePass and that result is decrypted with C6060_DecryptPass, in
                    // that order, and the Encryption object is disposed afterwards. Any other
                    // value is kept as plain text.
                    if (!string.IsNullOrEmpty(szRegEncryptValue) && szRegEncryptValue.StartsWith("{") && szRegEncryptValue.EndsWith("}"))
                    {
                        using (Encryption objEncryption = new Encryption())
                        {
                            // value is encrypted, decrypt it
                            szRegEncryptValue = objEncryption.C6050_DecodePass(szRegEncryptValue); // decode
                            szRegEncryptValue = objEncryption.C6060_DecryptPass(szRegEncryptValue); // decrypt
                        }
                    }
                    // The PWD= prefix is put back, so an empty password still gives "PWD=" and
                    // selects the full form below.
                    szPassword = "PWD=" + szRegEncryptValue;
                }
            }
            // With "DSN=Jobs;UID=sa;PWD=x" the result is "DSN=Jobs;UID=sa;PWD=x;". Without a PWD
            // part only "DSN=Jobs;" is returned, and any UID part is left out. With no DSN part
            // the result starts with ";".
            if (string.IsNullOrEmpty(szPassword))
            {
                szConnectionString = szDSNString + ";";
            }
            else
            {
                szConnectionString = szDSNString + ";" + szUser + ";" + szPassword + ";";
            }
            // Trim removes whitespace at the ends only; spaces inside or around inner parts
            // remain.
            szConnectionString = szConnectionString.Trim();
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully created connection string");
        }
        catch (Exception ex)
        {
            // If something throws after szConnectionString was set to the input, such as
            // decryption, the raw registry string is returned as it was read.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error on creating connection string");
        }
        return szConnectionString;
    }

    /*-----------------------------------------------------------
   * NAME: C4090_MaskPassword()
   * PURPOSE:
   *  To hide the password part of a connection string for logging
   * INPUT:
   *  IN_szValue - Connection String
   * OUTPUT
   *  Returns value with password masked
   *-----------------------------------------------------------*/
    private string C4090_MaskPassword(string IN_szValue)
    {
        if (string.IsNullOrEmpty(IN_szValue))
        {
            return IN_szValue;
        }
        // Replaces PWD= and the text up to the next ';' without regard to case, so
        // "DSN=A;pwd=x;UID=u" becomes "DSN=A;PWD=****;UID=u". Null and empty input are returned
        // first because Regex.Replace throws on null input.
        return Regex.Replace(IN_szValue, "PWD=[^;]*", "PWD=****", RegexOptions.IgnoreCase);
    }

    /* -----------------------------------------------------------
     * NAME: C4040_GetHomeDirectory
     * PURPOSE:
     *  To get Pelvatra Home Direcotry location
     * INPUT:
     *  IN_bIsQueueEngine - read from Queue Engine instead of Scheduling Engine
     * OUTPUT
     *  Returns Pelvatra Home Direcotry
     * -----------------------------------------------------------*/
    public string C4040_GetHomeDirectory(bool IN_bIsQueueEngine)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4040_GetHomeDirectory");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsQueueEngine", IN_bIsQueueEngine.ToString());

        string szValue;
        string szHomeDirectory = string.Empty;
        try
        {
            // When IN_bIsQueueEngine is true, HOME_PATH is read from the queue engine key;
            // otherwise HOME_DIRECTORY is read. A blank value gives an empty result.
            szValue = C4030_GetRegistryValue("HOME_DIRECTORY", IN_bIsQueueEngine);
            if (!string.IsNullOrEmpty(szValue.Trim()))
            {
                szHomeDirectory = szValue;
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in reading Home Directory from Registry");
        }
        return szHomeDirectory;
    }

    /*-----------------------------------------------------------
    * NAME: C4020_GetQueueEngineServers
    * PURPOSE:
    *  Method to get all Queue Engine Servers
    * INPUT:
    *  
    * OUTPUT
    *  Returns Queue Engine servers
    *-----------------------------------------------------------*/
    public string[] C4020_GetQueueEngineServers()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4020_GetQueueEngineServers");

        string szRegistryValue;
        string szQueueEngineServers;
        string[] szServers = null;
        try
        {
            szRegistryValue = C4030_GetRegistryValue("AQE_SERVERS", false);
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Getting Value of AQE_SERVERS from Registry");
            szQueueEngineServers = szRegistryValue;
            // Splitting an empty registry value gives a one-element array holding "", not an empty
            // array. szServers stays null only if an exception is thrown before this assignment.
            szServers = szQueueEngineServers.Split(';');
            // Array.Sort uses the default string comparer, so "B;A;C" comes back as A, B, C, and
            // an empty entry from a trailing ';' sorts first.
            Array.Sort(szServers);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "AQE_SERVERS", szQueueEngineServers);
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in returning Queue Engine list ");
        }
        return szServers;
    }

    /*-----------------------------------------------------------
   * NAME: C4060_GetConsoleMainEngineName()
   * PURPOSE:
   *  To get Console Main Engine Name to display on login screen
   * INPUT:
   *  
   * OUTPUT
   *  Returns Console Login Engine Name
   *-----------------------------------------------------------*/
    public string C4060_GetConsoleMainEngineName()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4060_GetConsoleMainEngineName");

        string szConsoleMainEngineName = string.Empty;
        try
        {
            string szRegistryValue = C4030_GetRegistryValue("SERVERNAME", false);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szRegistryValue", szRegistryValue.ToString());
            // A blank SERVERNAME, or a failed read, gives an empty name.
            if (!string.IsNullOrEmpty(szRegistryValue.Trim()))
            {
                szConsoleMainEngineName = szRegistryValue;
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in Reading Console Main Engine Name");
        }
        return szConsoleMainEngineName;
    }

    /*-----------------------------------------------------------
   * NAME: C4080_CheckRegistryKeyExists()
   * PURPOSE:
   *  Check registry key exists or not
   * INPUT:
   *  IN_szRegistryKey - registry value type
   *  IN_bIsQueueEngine - read from Queue Engine instead of Scheduling Engine
   * OUTPUT
   *  Returns true/false
   *-----------------------------------------------------------*/
    public bool C4080_CheckRegistryKeyExists(string IN_szRegistryKey, bool IN_bIsQueueEngine)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C4080_CheckRegistryKeyExists");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szRegistryKey", IN_szRegistryKey);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsQueueEngine", IN_bIsQueueEngine.ToString());

        bool bRegistryKeyExists = false;
        string szRegistryKeyValue = string.Empty;
        try
        {
            // Any setting name that C4030_GetRegistryValue recognises can be checked; an unknown
            // name reads nothing and gives false. A value holding only whitespace also counts as
            // absent.
            szRegistryKeyValue = C4030_GetRegistryValue(IN_szRegistryKey, IN_bIsQueueEngine);
            if (!string.IsNullOrEmpty(szRegistryKeyValue.Trim()))
            {
                bRegistryKeyExists = true;
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in checking registry key exists or not");
        }
        return bRegistryKeyExists;
    }

    #endregion
}
