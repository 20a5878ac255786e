/*
 * Translates between server-type names and their numeric SERVER_TYPES codes, lists and checks the
 * queues a queue engine reports through ajs_AOLib, asks a COM component whether a named function
 * exists, and writes alert work-order files when a user holds, cancels or edits a job. Queue
 * checking reads the allowed queue-engine servers from the registry and expands &QM_ macros from
 * the AJS_MACRO table by calling itself on their definitions. Work-order creation calls
 * L2250_HasAlertWhenJobHeldFieldExists first, then reads the job and its template through
 * DBOperation, and writes a text file under the home directory's ALERT_FOLDER. The main work of
 * every method runs inside a try whose catch logs through objLog and does not rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Globalization;
using System.Collections;
using Microsoft.CSharp;

using Newtonsoft.Json;

public partial class Functions
{
    #region Get Server Type
    /// <summary>
    /// Converts in both directions. A server name, matched case-insensitively, becomes a numeric
    /// code string, and a code string becomes the display name. IN_bIsQEType picks the *_QE or *_OE
    /// code when a name is given, and it must be true before such a code is accepted as input.
    /// Null, empty or unmatched input returns an empty string.
    /// </summary>
    public string L2200_GetServerTypeOrName(string IN_szNameOrType, bool IN_bIsQEType)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2200_GetServerTypeByName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNameOrType", IN_szNameOrType);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsQEType", IN_bIsQEType.ToString());

        // Stays empty unless one of the branches below matches, so callers get "" for unknown
        // input.
        string szQueueEngineOrType = string.Empty;

        try
        {
            if (!string.IsNullOrEmpty(IN_szNameOrType))
            {
                // Windows differs from the other branches: both the WINDOWS and WINDOWS_QE codes
                // are accepted whatever IN_bIsQEType is. The name "windows" always maps to the
                // plain WINDOWS code, never to WINDOWS_QE.
                if (IN_szNameOrType.ToUpper() == "Windows".ToUpper() || IN_szNameOrType == ((int)SERVER_TYPES.WINDOWS).ToString() || IN_szNameOrType == ((int)SERVER_TYPES.WINDOWS_QE).ToString())
                {
                    if (IN_szNameOrType == ((int)SERVER_TYPES.WINDOWS).ToString() || IN_szNameOrType == ((int)SERVER_TYPES.WINDOWS_QE).ToString())
                    {
                        szQueueEngineOrType = "Windows";
                    }
                    else
                    {
                        szQueueEngineOrType = ((int)SERVER_TYPES.WINDOWS).ToString();
                    }
                }
                else if (IN_szNameOrType.ToUpper() == "SUN".ToUpper() || IN_szNameOrType == ((int)SERVER_TYPES.SUN).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.SUN_QE).ToString() && IN_bIsQEType))
                {
                    // From here on each platform follows one pattern: the plain code, or the
                    // queue-engine code when IN_bIsQEType is true, maps back to the name. With the
                    // flag false, the queue-engine code is not accepted by its own branch.
                    if (IN_szNameOrType == ((int)SERVER_TYPES.SUN).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.SUN_QE).ToString() && IN_bIsQEType))
                    {
                        szQueueEngineOrType = "SUN";
                    }
                    else
                    {
                        // Name-to-code case. For example, "sun" with IN_bIsQEType true returns the
                        // SUN_QE code as a string, and with false returns the SUN code.
                        if (IN_bIsQEType)
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.SUN_QE).ToString();
                        }
                        else
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.SUN).ToString();
                        }
                    }
                }
                else if (IN_szNameOrType.ToUpper() == "HPUX".ToUpper() || IN_szNameOrType == ((int)SERVER_TYPES.HPUX).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.HPUX_QE).ToString() && IN_bIsQEType))
                {

                    if (IN_szNameOrType == ((int)SERVER_TYPES.HPUX).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.HPUX_QE).ToString() && IN_bIsQEType))
                    {
                        szQueueEngineOrType = "HPUX";
                    }
                    else
                    {
                        if (IN_bIsQEType)
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.HPUX_QE).ToString();
                        }
                        else
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.HPUX).ToString();
                        }
                    }
                }
                else if (IN_szNameOrType.ToUpper() == "AIX".ToUpper() || IN_szNameOrType == ((int)SERVER_TYPES.AIX).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.AIX_QE).ToString() && IN_bIsQEType))
                {
                    if (IN_szNameOrType == ((int)SERVER_TYPES.AIX).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.AIX_QE).ToString() && IN_bIsQEType))
                    {
                        szQueueEngineOrType = "AIX";
                    }
                    else
                    {
                        if (IN_bIsQEType)
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.AIX_QE).ToString();
                        }
                        else
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.AIX).ToString();
                        }
                    }
                }
                else if (IN_szNameOrType.ToUpper() == "Linux".ToUpper() || IN_szNameOrType == ((int)SERVER_TYPES.LINUX).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.LINUX_OE).ToString() && IN_bIsQEType))
                {
                    // Linux pairs with LINUX_OE as its queue-engine variant rather than a *_QE
                    // member.
                    if (IN_szNameOrType == ((int)SERVER_TYPES.LINUX).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.LINUX_OE).ToString() && IN_bIsQEType))
                    {
                        szQueueEngineOrType = "Linux";
                    }
                    else
                    {
                        if (IN_bIsQEType)
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.LINUX_OE).ToString();
                        }
                        else
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.LINUX).ToString();
                        }
                    }
                }
                else if (IN_szNameOrType.ToUpper() == "iSeries".ToUpper() || IN_szNameOrType == ((int)SERVER_TYPES.AS400).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.AS400_OE).ToString() && IN_bIsQEType))
                {
                    // The name "iSeries" maps to the AS400 and AS400_OE codes, and those codes map
                    // back to "iSeries".
                    if (IN_szNameOrType == ((int)SERVER_TYPES.AS400).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.AS400_OE).ToString() && IN_bIsQEType))
                    {
                        szQueueEngineOrType = "iSeries";
                    }
                    else
                    {
                        if (IN_bIsQEType)
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.AS400_OE).ToString();
                        }
                        else
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.AS400).ToString();
                        }
                    }
                }
                else if (IN_szNameOrType.ToUpper() == "SAP".ToUpper() || IN_szNameOrType == ((int)SERVER_TYPES.SAP).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.SAP_QE).ToString() && IN_bIsQEType))
                {
                    if (IN_szNameOrType == ((int)SERVER_TYPES.SAP).ToString() || (IN_szNameOrType == ((int)SERVER_TYPES.SAP_QE).ToString() && IN_bIsQEType))
                    {
                        szQueueEngineOrType = "SAP";
                    }
                    else
                    {
                        if (IN_bIsQEType)
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.SAP_QE).ToString();
                        }
                        else
                        {
                            szQueueEngineOrType = ((int)SERVER_TYPES.SAP).ToString();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // No branch assigns the result before an exception could occur, so the caller receives
            // an empty string in that case.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2200_GetServerTypeByName");
        }

        return szQueueEngineOrType;
    }
    #endregion

    #region Get Queue Engine Queues
    /// <summary>
    /// Builds a JSON string of the form {"data":[{"name":"Q1"},{"name":"Q2"}]} from the queue
    /// entries that ajs_AOLib reports for the given queue engine. An engine with no queues gives
    /// {"data":[]}.
    /// </summary>
    public string L2210_GetQueueEngineQueues(string IN_szQueueEngine)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2210_GetQueueEngineQueues");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);

        ajs_AOLib.System ajs_Sys_QE;
        ajs_AOLib.QueueEntryCollection ajs_QE_Collection;

        StringBuilder sb_Queues = new StringBuilder();
        string szQueues = string.Empty;

        try
        {
            ajs_Sys_QE = new ajs_AOLib.System();
            ajs_QE_Collection = new ajs_AOLib.QueueEntryCollection();
            // The "as" cast yields null if GetQueueEntry returns some other type, and the
            // following Count then throws into the catch.
            ajs_QE_Collection = ajs_Sys_QE.GetQueueEntry(IN_szQueueEngine) as ajs_AOLib.QueueEntryCollection;

            // The opening brace and array bracket go into the builder before the queues are read,
            // so a failure after this point leaves only this prefix.
            sb_Queues.Append("{\"data\":[");

            // Loop through each Queue within the QueueEngine to get their names
            if (ajs_QE_Collection.Count > 0)
            {
                foreach (ajs_AOLib.QueueEntry ajs_QE in ajs_QE_Collection)
                {
                    // A comma goes in only once szQueues already holds an entry, so none precedes
                    // the first element. Two queues A and B give {"name":"A"},{"name":"B"}.
                    if (!string.IsNullOrEmpty(szQueues))
                    {
                        szQueues += ",";
                    }
                    // The queue name is inserted into the JSON text as it is, with no escaping.
                    szQueues += "{\"name\":\"" + ajs_QE.Name + "\"}";
                }
            }

            // The joined entries are added only after the whole loop succeeds, so an exception
            // while enumerating drops every entry.
            sb_Queues.Append(szQueues);

            sb_Queues.Append("]}");
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2210_GetQueueEngineQueues");
        }

        // On an exception this returns whatever the builder holds so far: an empty string, or the
        // unclosed "{\"data\":[" prefix.
        return sb_Queues.ToString();
    }
    #endregion

    #region Check Queue
    /// <summary>
    /// Checks a CRLF-separated list whose lines are either "server\queue", a bare server, or an
    /// &amp;QM_ macro name. It returns false at the first line that fails and sets OUT_szInvalidQE
    /// to "server\queue" for that line. An empty list returns true. If an exception occurs, false
    /// is returned.
    /// </summary>
    public bool L2220_ValidateQueue(string IN_szQueueEngine, out string OUT_szInvalidQE)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2220_ValidateQueue");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);

        ajs_AOLib.System ajs_Sys_QE;
        ajs_AOLib.QueueEntryCollection ajs_QE_Collection;
        bool blnResult = true;
        OUT_szInvalidQE = string.Empty;

        DataSet dsMacro;
        DBOperation objDBOperation;
        RegistryReading objRegRead;
        StringBuilder szSQLBuilder;
        string[] szServerNameList = new string[] { };
        string[] szQueueNameList = new string[] { };

        try
        {
            // Localized Strings
            string szConnectionString = string.Empty;
            // Line separator used only inside the generated SQL text.
            string szEOL = "\r\n";

            string szQueueNameRegex = string.Empty;

            objRegRead = new RegistryReading();
            szSQLBuilder = new StringBuilder();
            objDBOperation = new DBOperation(out szConnectionString);
            ajs_Sys_QE = new ajs_AOLib.System();
            ajs_QE_Collection = new ajs_AOLib.QueueEntryCollection();

            // Get Queue Engine Server Names
            objRegRead.C4020_GetQueueEngineServers();
            // Server names that the registry lists for queue engines. Each line's server name is
            // uppercased before it is looked up here.
            szServerNameList = objRegRead.C4020_GetQueueEngineServers();

            string[] szQueuesSplit;

            string szCurrentServerName = string.Empty;
            string szCurrentQueueName = string.Empty;

            // Lines split on CRLF, and blank lines are dropped. Lines are not trimmed before the
            // "&QM_" test, so a leading space or lowercase "&qm_" is treated as a server entry.
            szQueueNameList = IN_szQueueEngine.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var szServerQueuePair in szQueueNameList)
            {
                // Handle Global AutoSys Variables {&QM_XX_SERVERNAME}
                if (szServerQueuePair.StartsWith("&QM_"))
                {
                    // The builder is shared across loop passes and is cleared for each macro line.
                    szSQLBuilder.Length = 0;
                    szSQLBuilder.Append(" SELECT [MACRO], [DEFINITION] " + szEOL);
                    szSQLBuilder.Append(" FROM [AJS_MACRO] " + szEOL);
                    // Single quotes in the macro name are doubled so the name stays inside the SQL
                    // string literal.
                    szSQLBuilder.Append(" WHERE [MACRO] = '" + szServerQueuePair.Replace("'", "''") + "' " + szEOL);
                    szSQLBuilder.Append(" AND [CATEGORY] = 4 ");

                    dsMacro = objDBOperation.C1010_GetData(szSQLBuilder.ToString(), out szConnectionString);

                    // A non-empty szConnectionString carries the error text from C1010_GetData.
                    // When the query fails or the macro is not found, the line is skipped and
                    // counts as valid.
                    if (string.IsNullOrEmpty(szConnectionString) && dsMacro != null && dsMacro.Tables.Count > 0 && dsMacro.Tables[0].Rows.Count > 0)
                    {
                        // The macro's DEFINITION is checked with the same rules, so it may itself
                        // hold several CRLF-separated entries or further macros. The nested call
                        // sets OUT_szInvalidQE, and a false result stops the loop.
                        blnResult = L2220_ValidateQueue(dsMacro.Tables[0].Rows[0]["DEFINITION"].ToString(), out OUT_szInvalidQE);
                        if (!blnResult) { break; }
                    }
                }
                else
                {
                    // Check for Server name \ Queue name format
                    if (szServerQueuePair.IndexOf(@"\") != -1)
                    {
                        // Only the first two parts are used, so "A\B\C" checks server A and queue
                        // B. Because empty parts are removed, "SRV\" or "\Q" leaves one part, and
                        // reading index 1 throws into the catch, which returns false.
                        szQueuesSplit = szServerQueuePair.Split(new string[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);

                        szCurrentServerName = szQueuesSplit[0].Trim();
                        szCurrentQueueName = szQueuesSplit[1].Trim();
                    }
                    else
                    {
                        szCurrentServerName = szServerQueuePair.Trim();
                        szCurrentQueueName = string.Empty;
                    }

                    // A bare server gets "*" as its queue and no pattern is built. The "*" later
                    // skips the queue lookup, so only the server is checked.
                    if (string.IsNullOrEmpty(szCurrentQueueName))
                    {
                        szCurrentQueueName = "*";
                    }
                    else
                    {
                        // Turns the queue name into an anchored wildcard pattern in which *
                        // matches any run of characters and ? matches one character. For example,
                        // "Q_*" escapes to "Q_\*" and becomes "^Q_.*$".
                        szQueueNameRegex = "^" + Regex.Escape(szCurrentQueueName).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                    }

                    // Validate Server Name first
                    if (!szCurrentServerName.ToUpper().Equals("(LOCAL)"))
                    {
                        // The uppercased name is compared by exact equality, so it matches only
                        // list entries that are themselves stored in upper case. "(LOCAL)", in any
                        // case, skips this check.
                        if (Array.IndexOf(szServerNameList, szCurrentServerName.ToUpper()) == -1)
                        {
                            blnResult = false;
                            // Reports the line as "server\queue". A bare server is reported as
                            // "SRV\*" because its queue was set to "*".
                            OUT_szInvalidQE = string.Format("{0}\\{1}", szCurrentServerName, szCurrentQueueName);
                            break;
                        }
                    }

                    // "[DEFAULT]" (any case) and "*" need no queue lookup, so such a line passes
                    // once its server is accepted.
                    if (!szCurrentQueueName.ToUpper().Equals("[DEFAULT]") && !szCurrentQueueName.Equals("*"))
                    {
                        // The result is reset to false and turns true only when an actual queue on
                        // the server matches the pattern.
                        blnResult = false;
                        // Now validate if queue engine has the Queue defined
                        ajs_QE_Collection = ajs_Sys_QE.GetQueueEntry(szCurrentServerName) as ajs_AOLib.QueueEntryCollection;

                        // An empty collection is fetched once more before giving up. After that
                        // second attempt, an empty collection fails the line.
                        if (ajs_QE_Collection.Count == 0)
                        {
                            ajs_QE_Collection = ajs_Sys_QE.GetQueueEntry(szCurrentServerName) as ajs_AOLib.QueueEntryCollection;
                        }

                        // Loop through each Queue within the QueueEngine to get their names
                        foreach (ajs_AOLib.QueueEntry ajs_QE in ajs_QE_Collection)
                        {
                            // The match has no RegexOptions, so queue names are compared
                            // case-sensitively.
                            if (Regex.IsMatch(ajs_QE.Name, szQueueNameRegex))
                            {
                                blnResult = true;
                                break;
                            }
                        }

                        if (!blnResult)
                        {
                            OUT_szInvalidQE = string.Format("{0}\\{1}", szCurrentServerName, szCurrentQueueName); 
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2220_ValidateQueue");
            // Any exception, including a bad "server\" line or a null cast result, makes the whole
            // list invalid. OUT_szInvalidQE may still be empty in that case.
            blnResult = false;
        }
        finally
        {
            szServerNameList = null;
            szQueueNameList = null;

            ajs_Sys_QE = null;
            ajs_QE_Collection = null;

            objRegRead = null;
            dsMacro = null;
            szSQLBuilder = null;
        }

        return blnResult;
    }
    #endregion

    #region Check DLL Function Exists
    /// <summary>
    /// Asks the VALNEVO_WEB_AGS_REGLib COM object whether IN_sFunctionName exists on the given DLL
    /// instance. Only a return code of 2 produces true; any other code, or an exception while
    /// creating or calling the object, produces false.
    /// </summary>
    public bool L2230_CheckDLLFunctionExists(object IN_objDllInstance, string IN_sFunctionName)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2230_CheckDLLFunctionExists");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sFunctionName", IN_sFunctionName);

        VALNEVO_WEB_AGS_REGLib.WebAGSReg objWebAGSReg;
        bool blnResult = false;

        try
        {
            objWebAGSReg = new VALNEVO_WEB_AGS_REGLib.WebAGSRegClass();

            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Calling VALNEVO_WEB_AGS_REG DLL IsFunctionExists for checking function exists");
            int iReturn = objWebAGSReg.IsFunctionExists(IN_objDllInstance, IN_sFunctionName);

            // The raw return code is logged afterwards, so codes other than 2 can be seen in the
            // debug log.
            if (iReturn == 2)
            {
                blnResult = true;
            }

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "Return", iReturn.ToString());
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2230_CheckDLLFunctionExists");
        }
        finally
        {
            objWebAGSReg = null;
        }

        return blnResult;
    }
    #endregion

    #region Create Work Order Files
    /// <summary>
    /// The action passed to L2240_CreateWorkOrderFiles. Each value picks the work-order file
    /// prefix, the alert column read from AJS_JOB_TEMPLATE, and the message wording.
    /// </summary>
    public enum ACTIONS_TO_FIRE_ALERTS
    {
        HOLD_JOB_1 = 1,
        CANCEL_JOB_2 = 2,
        EDIT_JOB_ATTRIBUTES_3 = 3
    }

    /// <summary>
    /// Writes a text work-order file describing a hold, cancel or edit of the job with key
    /// IN_iPCkey, but only when that job's template has a non-empty alert column for the action.
    /// Any failed step logs and returns without a file: the L2250 probe, a database error, a
    /// missing home directory, no job row or no template row. IN_sScheduledTime, when given,
    /// replaces the job's run_job_after value and must be parseable by Convert.ToDateTime.
    /// </summary>
    public void L2240_CreateWorkOrderFiles(int IN_iPCkey, string IN_sUser, ACTIONS_TO_FIRE_ALERTS IN_iAction, string IN_sScheduledTime = "")
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2240_CreateWorkOrderFiles");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCkey", IN_iPCkey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUser", IN_sUser);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iAction", IN_iAction.ToString());

        bool blnResult;
        DataSet dsCache;
        DBOperation objDBOperation;
        RegistryReading objRegRead;
        StringBuilder szSQLBuilder;

        // Localized Strings
        string szConnectionString = string.Empty;
        string szJobName = string.Empty;
        string szMessageToDisplay = string.Empty;
        string szActionMessage = string.Empty;
        string szColumnHeading = string.Empty;
        string szWOFormat = string.Empty;
        string szWOName = string.Empty;
        string szJobObjectType = string.Empty;
        string szDomain = string.Empty;
        string szMachine = string.Empty;
        string szUser = string.Empty;
        string szAlertCondition = string.Empty;
        string szScheduledTime = string.Empty;
        string szDateTime = string.Empty;
        string szDateTimeUTC = string.Empty;

        // File name is prefix plus job key, for example "FIRE_ALERT_HELD_42.WO" for a hold of
        // pckey 42.
        szWOFormat = "{0}_{1}.WO";

        szScheduledTime = IN_sScheduledTime;

        // Both timestamps are taken when the method starts, before any database work, and outside
        // the try, so a failure in L1140_FormatDate reaches the caller.
        szDateTime = L1140_FormatDate(System.DateTime.Now, "d MMM yyyy HH:mm:ss");
        szDateTimeUTC = L1140_FormatDate(System.DateTime.UtcNow, "d MMM yyyy HH:mm:ss");
        szMachine = System.Environment.MachineName;

        try
        {
            // Check if the alert fields exist
            if (!L2250_HasAlertWhenJobHeldFieldExists())
            {
                // Fields do not exists, hence return without proceeding
                return;
            }

            //------------------------------
            //Set Localized Variables
            //------------------------------
            objRegRead = new RegistryReading();
            szSQLBuilder = new StringBuilder();
            objDBOperation = new DBOperation(out szConnectionString);

            // Composite format with nine placeholders. {1} (the job name) appears both in the
            // heading line and in the Job Name line. Labels are padded to 16 characters before the
            // colon, and {6} is the action heading padded to 15 and followed by " :", which keeps
            // its colon in the same column.
            szMessageToDisplay = "{0} '{1}'\r\n\r\n" +
                                "Job Name".PadRight(16) + ":'{1}'\r\n" +
                                "Scheduled Time".PadRight(16) + ":'{2}'\r\n" +
                                "User".PadRight(16) + ":'{3}'\r\n" +
                                "Domain".PadRight(16) + ":'{4}'\r\n" +
                                "Machine".PadRight(16) + ":'{5}'\r\n" +
                                "{6} :'{7} ({8} GMT)'";

            //----------------------------------------------
            // Get the Home Directory path and append ALERT_FOLDER name
            //-----------------------------------------------
            if (!string.IsNullOrEmpty(szConnectionString))
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_HIGH, szConnectionString);
                // Exit from function
                return;
            }

            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Reading HOME_DIRECTORY from registry");
            // Despite its name, szJobObjectType holds a directory path from here on: the home
            // directory, then its ALERT_FOLDER subdirectory.
            szJobObjectType = objRegRead.C4040_GetHomeDirectory(false);

            if (string.IsNullOrEmpty(szJobObjectType))
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_HIGH, "*** ERROR *** Reading HOME_DIRECTORY failed");
                // Exit from function
                return;
            }

            szJobObjectType = Path.Combine(szJobObjectType, "ALERT_FOLDER");

            // Check if the directory Exists
            blnResult = System.IO.Directory.Exists(szJobObjectType);

            // If directory does not exists, Create it
            if (!blnResult)
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_HIGH, string.Format("Creating Directory '{0}'", szJobObjectType));
                // Creates the alert folder on first use so the later file write has a directory to
                // go into.
                System.IO.Directory.CreateDirectory(szJobObjectType);
            }

            // Get domain and user name individually
            if (IN_sUser.IndexOf(@"\") > -1)
            {
                szDomain = IN_sUser.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)[0].ToUpper();
                szUser = IN_sUser.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)[1];

                // Convert user name to proper case
                szUser = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(szUser.ToLower());
            }

            // Get the JOB name
            szSQLBuilder.Append(" SELECT [name],[run_job_after] " + "\r\n");
            szSQLBuilder.Append(" FROM   [AJS_JOB] " + "\r\n");
            // IN_iPCkey is an int, so it is appended to the SQL text as a number.
            szSQLBuilder.Append(" WHERE  [pckey] =" + IN_iPCkey);

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", szSQLBuilder.ToString());
            // szConnectionString is reused as the out error text of C1010_GetData; non-empty means
            // the query failed.
            dsCache = objDBOperation.C1010_GetData(szSQLBuilder.ToString(), out szConnectionString);

            // Check error message then return
            if (!string.IsNullOrEmpty(szConnectionString))
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_HIGH, szConnectionString);
                // Exit from function
                return;
            }

            // Check record count
            if (dsCache.Tables[0].Rows.Count == 0)
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_HIGH, string.Format("*** ERROR *** No record found for JOB with pckey {0}", IN_iPCkey));
                // Exit from function
                return;
            }

            // Set Job name 
            szJobName = dsCache.Tables[0].Rows[0]["NAME"].ToString();

            // If schedule time is passed by the calling procedure, do not set it
            if (string.IsNullOrEmpty(szScheduledTime))
            {
                // Falls back to the job's run_job_after when no time was passed. An empty or NULL
                // value here later makes Convert.ToDateTime throw into the catch, so no file is
                // written.
                szScheduledTime = dsCache.Tables[0].Rows[0]["RUN_JOB_AFTER"].ToString();
            }

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "JOB NAME", szJobName);

            // Erase Used Data Variable Contents
            dsCache = null;
            szSQLBuilder.Length = 0;

            // Check whether the Job is supposed to alert or Not
            szSQLBuilder.Append(" SELECT [alert_when_job_held],[alert_when_job_cancelled],[alert_when_job_changed] " + "\r\n");
            szSQLBuilder.Append(" FROM   [AJS_JOB_TEMPLATE] " + "\r\n");
            // Single quotes in the job name are doubled so the name stays inside the SQL string
            // literal.
            szSQLBuilder.Append(" WHERE  [name] ='" + szJobName.Replace("'", "''") + "'");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", szSQLBuilder.ToString());
            dsCache = objDBOperation.C1010_GetData(szSQLBuilder.ToString(), out szConnectionString);

            // Check error message then return
            if (!string.IsNullOrEmpty(szConnectionString))
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_HIGH, szConnectionString);
                // Exit from function
                return;
            }

            // Check record count
            if (dsCache.Tables[0].Rows.Count == 0)
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_HIGH, string.Format("*** ERROR *** No record found for JOB with name '{0}'", szJobName));
                // Exit from function
                return;
            }

            // Any IN_iAction outside the three enum values matches no case and leaves szWOName and
            // szAlertCondition empty, so the method returns at the empty-alert check below.
            switch (IN_iAction)
            {
                case ACTIONS_TO_FIRE_ALERTS.HOLD_JOB_1:
                    szWOName = string.Format(szWOFormat, "FIRE_ALERT_HELD", IN_iPCkey.ToString());
                    // A NULL column converts to "", which suppresses the alert. Any non-empty
                    // text, whatever its value, lets the file be written.
                    szAlertCondition = dsCache.Tables[0].Rows[0]["alert_when_job_held"].ToString();
                    szActionMessage = "User has held an instance of the Job";
                    szColumnHeading = "Time of hold";

                    break;
                case ACTIONS_TO_FIRE_ALERTS.CANCEL_JOB_2:
                    szWOName = string.Format(szWOFormat, "FIRE_ALERT_CANCELLED", IN_iPCkey.ToString());
                    szAlertCondition = dsCache.Tables[0].Rows[0]["alert_when_job_cancelled"].ToString();
                    szActionMessage = "User has cancelled an instance of the Job";
                    szColumnHeading = "Time of cancel";
                    break;
                case ACTIONS_TO_FIRE_ALERTS.EDIT_JOB_ATTRIBUTES_3:
                    szWOName = string.Format(szWOFormat, "FIRE_ALERT_EDITED", IN_iPCkey.ToString());
                    szAlertCondition = dsCache.Tables[0].Rows[0]["alert_when_job_changed"].ToString();
                    szActionMessage = "User has changed the parameters of Job";
                    szColumnHeading = "Time of edit";
                    break;
            }

            // If the alert column is NULL or empty string
            if (string.IsNullOrEmpty(szAlertCondition))
            {
                //------------------------------
                // Alert column is NULL or empty string, return
                //------------------------------
                return;
            }

            // Check if work order file name has a valid name and not empty
            if (string.IsNullOrEmpty(szWOName))
            {
                // Exit from function
                return;
            }

            // Format Scheduled Time
            szScheduledTime = L1140_FormatDate(Convert.ToDateTime(szScheduledTime), "d MMM yyyy HH:mm:ss");

            // Create a work order files containing data
            szMessageToDisplay = string.Format(szMessageToDisplay, szActionMessage, szJobName, szScheduledTime, szUser, szDomain, szMachine, szColumnHeading.PadRight(15), szDateTime, szDateTimeUTC);

            // Join Work Order Directory nameand file name to form path
            szWOName = Path.Combine(szJobObjectType, szWOName);

            // Full path of the file inside ALERT_FOLDER, logged before the write.
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, string.Format("Work order file - '{0}'", szWOName));

            // Check if Work Order File already exists
            blnResult = System.IO.File.Exists(szWOName);

            // If WO Exists already, delete it 
            if (blnResult)
            {
                // A previous file for the same action and job key is removed, so each call leaves
                // one file holding only the latest message.
                System.IO.File.Delete(szWOName);
            }

            // Create a work order file
            System.IO.File.WriteAllText(szWOName, szMessageToDisplay);

            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, string.Format("Work order file created successfully on '{0}'", szWOName));
        }
        catch (Exception ex)
        {
            // Errors from parsing the scheduled time, from the directory or from the file write
            // end here. The method has no return value, so callers cannot tell that no file was
            // written.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2240_CreateWorkOrderFiles");
        }
        finally
        {
            // Erase Used Object Contents
            szSQLBuilder = null;
            objRegRead = null;
            objDBOperation = null;
            dsCache = null;
        }
    }

    /// <summary>
    /// Probes AJS_JOB_TEMPLATE by selecting alert_when_job_held. The result depends only on whether
    /// an exception escapes the query: neither the returned error text in szConnectionString nor
    /// dsCache is examined, and the other two alert columns are not probed.
    /// </summary>
    public bool L2250_HasAlertWhenJobHeldFieldExists()
    {
        bool blnResult = true;
        DataSet dsCache;
        DBOperation objDBOperation;
        StringBuilder szSQLBuilder;
        string szConnectionString;
        string szEOL = "\r\n";

        try
        {
            // Check for existance of alert_when_job_held column in AJS_JOB_TEMPLATE table
            szSQLBuilder = new StringBuilder();
            objDBOperation = new DBOperation(out szConnectionString);

            // TOP 1 keeps the probe to at most one row; only whether the column can be selected
            // matters.
            szSQLBuilder.Append(" SELECT TOP 1 [alert_when_job_held] " + szEOL);
            szSQLBuilder.Append(" FROM   [AJS_JOB_TEMPLATE]");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", szSQLBuilder.ToString());
            dsCache = objDBOperation.C1010_GetData(szSQLBuilder.ToString(), out szConnectionString);
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2250_HasAlertWhenJobHeldFieldExists");
            blnResult = false;
        }

        return blnResult;
    }
    #endregion

    /// <summary>
    /// Returns the part of a "engine&lt;separator&gt;queue" string before the first separator. The
    /// separator is a backslash when IN_bDBString is true and a forward slash otherwise. Null,
    /// empty or separator-free input is returned unchanged.
    /// </summary>
    public string L2260_GetQueueEngineFromQueueName(string IN_szQueueEngine, bool IN_bDBString)
    {
        string szQueueEngine = IN_szQueueEngine;
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2260_GetQueueEngineFromQueueName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngine", IN_szQueueEngine);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bDBString", IN_bDBString.ToString());

        string szQueueEngineName = IN_szQueueEngine;
        string szSlash = "\\";

        if (!IN_bDBString)
        {
            // Forward slash is the separator for strings that are not in the database form.
            szSlash = "/";
        }

        try
        {
            if (!string.IsNullOrEmpty(szQueueEngineName))
            {
                if (szQueueEngineName.IndexOf(szSlash) > -1)
                {
                    // StringSplitOptions.None keeps an empty leading part. "QE1\Q2" gives "QE1",
                    // while "\Q2" gives an empty string.
                    szQueueEngineName = szQueueEngineName.Split(new string[] { szSlash }, StringSplitOptions.None)[0];
                }
            }

            szQueueEngine = szQueueEngineName;
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szQueueEngine", szQueueEngineName);
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2260_GetQueueEngineFromQueueName");
        }

        return szQueueEngine;
    }
}
