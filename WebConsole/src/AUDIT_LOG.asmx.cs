/*
 * Turns administrator setting changes, sent as JSON, into rows of an audit table held through a
 * SQL Server data library. Each new AUDIT_LOG first runs L100, which decrypts the login,
 * initialises the library and checks the database, so the later Add calls have a configured
 * target. L600 deserialises the JSON by category and passes it to L610 for URL access and logoff
 * settings, or to L630 for general display settings. These parsers call one wrapper per changed
 * field. Each wrapper passes a fixed verb to L300, which fills the row that L200 stamps with UTC
 * time and inserts. Failures are reported as false, not thrown.
 */
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models;
using LANRIMEX;
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Services;

/// <summary>
/// Records administrator setting changes as rows in the audit table. Each public method returns
/// false instead of throwing, so callers must check the result to know whether anything was
/// written.
/// </summary>
public class AUDIT_LOG
{
    /// <summary>
    /// One Logger per instance, used by every method here. Each method logs its own name at
    /// LOG_LEVEL_INTERNALS on entry, its parameters at LOG_LEVEL_DEBUG and its failures at
    /// LOG_LEVEL_LOW. As a result, one audited field produces entries from the parser, then the
    /// wrapper, then L300, then L200, in that order.
    /// </summary>
    private Logger objLog = new Logger();

    /// <summary>
    /// The database connection is set up on every construction. Each instance therefore decrypts
    /// the credentials and checks the database again.
    /// </summary>
    public AUDIT_LOG()    
    {
        // The call runs before any caller can reach the insert methods, which keeps Initialize
        // ahead of every Add made through this object. L100 catches the exceptions raised inside
        // its try block, so a failure during setup does not stop the object from being
        // constructed.
        L100_CreateDatabaseConnection();
    }
    /// <summary>
    /// Reads the server, database and encrypted login from appSettings. It initialises the data
    /// library for SQL Server and then checks the database. Failures are logged but not returned,
    /// so a later insert is what reveals a broken setup.
    /// </summary>
    public void L100_CreateDatabaseConnection()
    {
        // Status holds the result of Initialize and then the result of CheckDatabase, and it
        // decides whether CheckDatabase runs at all. It is never returned, so callers of L100 can
        // find out which step failed only from the log.
        bool Status = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L100_CreateDatabaseConnection");

            // Only the server name, the database name and the two decrypted values go into the
            // connection JSON. sUser and sPass hold the encrypted appSettings text and are used
            // only as input to the decryption calls.
            string sJson;
            string sServer;
            string sDatabase;
            string sUser;
            string sPass;
            string sOpsDbPassword;
            string sOpsDbUser;
            // A new Encryption object is created on each call to L100. Only its decrypt method is
            // used: once for the user and once for the password.
            Encryption objEncrypt = new Encryption();
            // Each of the four appSettings keys is read by name. ConfigurationManager.AppSettings
            // returns null for a key that is absent, and a null server or database name flows into
            // GetSqlServerJson unchanged.
            sServer = ConfigurationManager.AppSettings["AJS_SQL_SERVER"];
            sDatabase = ConfigurationManager.AppSettings["AJS_SQL_DATABASE"];
            sUser = ConfigurationManager.AppSettings["AJS_SQL_SERVER_LOGIN_USER"];
            sPass = ConfigurationManager.AppSettings["AJS_SQL_SERVER_LOGIN_PASSWORD"];
            // These start empty and are overwritten by the decrypted values below. If a decrypt
            // call throws, control goes to the catch before either value is used.
            sOpsDbPassword = string.Empty;
            sOpsDbUser = string.Empty;

            // Only the server and database names are logged. The credentials are not.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "sSQLServer", sServer);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "sSQLDatabase", sDatabase);

            // The user and password keys hold encrypted text and are decrypted before use. A
            // missing key passes null into the decryption call.
            sOpsDbUser = objEncrypt.C5000_DecryptUsingDll(sUser);
            sOpsDbPassword = objEncrypt.C5000_DecryptUsingDll(sPass);

            // The connection settings are packed as JSON because Initialize takes the library's
            // JSON form.
            sJson = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetSqlServerJson(sServer, sDatabase, sOpsDbUser, sOpsDbPassword);

            // Initialize must succeed before CheckDatabase runs. The check is skipped when
            // initialisation fails.
            Status = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer, sJson);
            if (!Status)
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, "*** ERROR *** Failed to initialize SOLVIRIA library");
            }
            else
            {
                // create database if doesnt exist
                Status = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.CheckDatabase();
                if (!Status)
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, "*** ERROR *** Failed to check Database Integrity");
                }
            }
        }
        catch (Exception MyError)
        {
            // The catch covers the configuration reads, both decrypt calls, the JSON building,
            // Initialize and CheckDatabase. The exception goes to C2050_LogMSError together with
            // the method name. Execution then continues to the final log line of the method, and
            // nothing is rethrown.
            sErrString = "Error in L100_CreateDatabaseConnection";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, "Successfully Connected to Database");
    }
    /// <summary>
    /// Inserts one audit row and returns true only when the add reports a positive count. An
    /// exception or a count of zero or less gives false.
    /// </summary>
    public bool L200_Insert_Audit_Log(AJS_AUDIT_LOGTable IN_objAJS_AUDIT_LOG_TABLE)
    {
        // Success starts as false, so both failure paths return false without setting it: the
        // early return on a count that is not positive, and the catch.
        bool Success = false;
        int intStatus;
        string sErrString = "";
    
        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L200_Insert_Audit_Log");

            // This is the same instance the caller passed in, not a copy. The timestamp set below
            // is therefore also visible on the caller's object.
            AJS_AUDIT_LOGTable _AJS_AUDIT_LOG_TABLE = IN_objAJS_AUDIT_LOG_TABLE;

            // UTC timestamp insertion
            _AJS_AUDIT_LOG_TABLE.UTC_TIMESTAMP = DateTime.UtcNow;

            // Add receives only the row object. The server, database and login reach the library
            // only through the Initialize call made in L100, so this insert depends on that call
            // having been made first on the same library.
            intStatus = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Add(_AJS_AUDIT_LOG_TABLE);

            // A count of zero or a negative count is treated as a failed insert.
            if (!(intStatus > 0))
            {
                sErrString = "*** ERROR *** Failed to insert Audit details to the AJS_AUDIT_LOG Table";
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                // The early return hands back Success while it is still false, after the failure
                // message has been logged at LOG_LEVEL_LOW.
                return Success;
            }
            else  // success
            {
                // This branch is the only one that sets true. Example: Add returns 1, the test !(1
                // > 0) is false, control reaches this else, and the method returns true.
                Success = true;
            }
        }
        catch (Exception MyError)
        {
            // A null row argument fails at the timestamp assignment and ends up here, as does any
            // exception thrown by Add. Success is still false, so the caller gets the same false
            // as for a zero count and cannot tell the two cases apart.
            sErrString = "Error in L200_Insert_Audit_Log";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return Success;
    }

    /// <summary>
    /// The common writer that every specific audit method calls. It maps its arguments onto the
    /// fixed audit columns: the verb, the creating machine and the changing user, then FIELD_1 to
    /// FIELD_5 for the for-user, user class, user level, old value and new value. Changing this
    /// order changes the meaning of every stored row.
    /// </summary>
    public bool L300_Create_General_Audit_Logging(string IN_sAuditVerb,
                                                  string IN_sMachine,
                                                  string IN_sChangingUser,
                                                  string IN_sForUser,
                                                  string IN_sUserClass,
                                                  string IN_sUserLevel,
                                                  string IN_sOldValue,
                                                  string IN_sNewValue
                                                 )
    {
        // success is set only from L200's result. An exception while the row is being built leaves
        // it false and skips the insert.
        bool success = false;
        string sErrString = "";
        try
        {

            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L300_Create_General_Audit_Logging");

            // Every argument is passed to the logger at LOG_LEVEL_DEBUG before the row is built,
            // including the old and new setting values. The wrappers have already logged the same
            // values, so each value is sent to the debug log twice per audited field.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sAuditVerb", IN_sAuditVerb);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);

            // Create the LOG_TABLE object to pass it to the L200_Insert_Audit_Log() function to insert to database
            AJS_AUDIT_LOGTable AudLog = new AJS_AUDIT_LOGTable();
            // A fresh row object is created on every call, so no column carries over from an
            // earlier audit. Columns not assigned here keep whatever default AJS_AUDIT_LOGTable
            // gives them, and UTC_TIMESTAMP is filled in later by L200.
            AudLog.AUDIT_VERB_VC256 = IN_sAuditVerb;
            AudLog.CREATE_MACHINE_VC256 = IN_sMachine;
            AudLog.CHANGING_USER_VC256 = IN_sChangingUser;
            // FIELD_1 to FIELD_5 are positional. Readers of the table rely on this order of
            // for-user, class, level, old value and new value.
            AudLog.FIELD_1_VC256 = IN_sForUser;
            // The user-class position is also reused for other data. L620 passes the url_settings
            // entry type here and L700 passes the delete type, while L610 and L630 pass an empty
            // string for their global rows.
            AudLog.FIELD_2_VC256 = IN_sUserClass;
            AudLog.FIELD_3_VC256 = IN_sUserLevel;
            AudLog.FIELD_4_VC256 = IN_sOldValue;
            AudLog.FIELD_5_VC256 = IN_sNewValue;

            // L300 returns exactly what L200 reports, so true here means that Add returned a
            // positive count for this one row.
            success = L200_Insert_Audit_Log(AudLog);




        }
        catch (Exception MyError)
        {
            // L200 catches its own exceptions, so this catch covers the logging calls and the
            // building of the row above. Reaching it means no insert was attempted by this call,
            // and false is returned.
            sErrString = "Error in L300_Create_General_Audit_Logging";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the logoff inactivity seconds under the verb
    /// LOGOFF_INACTIVE_SECONDS_CHANGE. Like all wrappers below, it returns the result of the common
    /// writer.
    /// </summary>
    public bool L400_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Change(string IN_sMachine,
                                                                           string IN_sChangingUser,
                                                                           string IN_sForUser,
                                                                           string IN_sUserClass,
                                                                           string IN_sUserLevel,
                                                                           string IN_sOldValue,
                                                                           string IN_sNewValue
                                                                          )
    {
        // success starts false and is replaced only by L300's result. Every wrapper below has this
        // same shape and differs only in the verb string it passes and in the method name it logs.
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L400_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Change");

            // The same seven parameters are logged again inside L300, so these calls duplicate
            // that output at the same debug level.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // The verb string is stored as is. Queries on the audit table depend on this exact
            // text.
            success = L300_Create_General_Audit_Logging("LOGOFF_INACTIVE_SECONDS_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            // L300 and L200 both catch their own exceptions and return false. An exception
            // reaching this catch must therefore come from a logging call, either here or inside
            // their catch blocks. The wrapper then returns false.
            sErrString = "Error in L400_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }

    /// <summary>
    /// Logs a change of the logoff warning seconds under the verb LOGOFF_WARNING_SECONDS_CHANGE.
    /// </summary>
    public bool L410_Generate_Audit_Log_For_Logoff_Warning_Seconds_Change(string IN_sMachine,
                                                                          string IN_sChangingUser,
                                                                          string IN_sForUser,
                                                                          string IN_sUserClass,
                                                                          string IN_sUserLevel,
                                                                          string IN_sOldValue,
                                                                          string IN_sNewValue
                                                                         )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L410_Generate_Audit_Log_For_Logoff_Warning_Seconds_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // This is reached from L610 for the global logoff_warning field, with for-user GLOBAL
            // and empty class and level. It is also reached from L620 for group entries whose verb
            // is not ADD, and there the group name and the entry type fill those two positions.
            success = L300_Create_General_Audit_Logging("LOGOFF_WARNING_SECONDS_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L410_Generate_Audit_Log_For_Logoff_Warning_Seconds_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs an enable or disable change of auto logout checking under the verb
    /// AUTO_LOGOUT_CHECKING_ENABLED_CHANGE.
    /// </summary>
    public bool L420_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Change(string IN_sMachine,
                                                                                string IN_sChangingUser,
                                                                                string IN_sForUser,
                                                                                string IN_sUserClass,
                                                                                string IN_sUserLevel,
                                                                                string IN_sOldValue,
                                                                                string IN_sNewValue
                                                                               )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L420_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // The parsers convert the old and new values with ToString before calling, so the
            // stored text is whatever the model's auto_logoff values print as. If they are
            // booleans, switching checking on is stored as False in FIELD_4 and True in FIELD_5.
            success = L300_Create_General_Audit_Logging("AUTO_LOGOUT_CHECKING_ENABLED_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L420_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the allowed access days. The values arrive already joined with ".".
    /// </summary>
    public bool L430_Generate_Audit_Log_For_Valid_Access_Days_Change(string IN_sMachine,
                                                                     string IN_sChangingUser,
                                                                     string IN_sForUser,
                                                                     string IN_sUserClass,
                                                                     string IN_sUserLevel,
                                                                     string IN_sOldValue,
                                                                     string IN_sNewValue
                                                                    )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L430_Generate_Audit_Log_For_Valid_Access_Days_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Example: old days MON and TUE and new day MON alone arrive here as MON.TUE and MON,
            // and are stored in FIELD_4 and FIELD_5 exactly as given. An empty day list arrives as
            // an empty string, because String.Join over no items returns an empty string.
            success = L300_Create_General_Audit_Logging("VALID_ACCESS_DAYS_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L430_Generate_Audit_Log_For_Valid_Access_Days_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the access window start time.
    /// </summary>
    public bool L440_Generate_Audit_Log_For_Valid_Access_Time_Start_Change(string IN_sMachine,
                                                                           string IN_sChangingUser,
                                                                           string IN_sForUser,
                                                                           string IN_sUserClass,
                                                                           string IN_sUserLevel,
                                                                           string IN_sOldValue,
                                                                           string IN_sNewValue
                                                                          )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L440_Generate_Audit_Log_For_Valid_Access_Time_Start_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Both parsers pass start times straight through as strings, without ToString. A null
            // old_value therefore reaches L300 as null instead of throwing in the parser, unlike
            // the fields that are converted with ToString.
            success = L300_Create_General_Audit_Logging("VALID_ACCESS_TIME_START_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L440_Generate_Audit_Log_For_Valid_Access_Time_Start_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the access window end time.
    /// </summary>
    public bool L450_Generate_Audit_Log_For_Valid_Access_Time_End_Change(string IN_sMachine,
                                                                         string IN_sChangingUser,
                                                                         string IN_sForUser,
                                                                         string IN_sUserClass,
                                                                         string IN_sUserLevel,
                                                                         string IN_sOldValue,
                                                                         string IN_sNewValue
                                                                        )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L450_Generate_Audit_Log_For_Valid_Access_Time_End_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Start and end times are stored under separate verbs, so one edit of both gives two
            // rows. L610 and L620 both test the start time before the end time, so
            // VALID_ACCESS_TIME_START_CHANGE is inserted first and VALID_ACCESS_TIME_END_CHANGE
            // second.
            success = L300_Create_General_Audit_Logging("VALID_ACCESS_TIME_END_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L450_Generate_Audit_Log_For_Valid_Access_Time_End_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of URL access checking.
    /// </summary>
    public bool L460_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Change(string IN_sMachine,
                                                                               string IN_sChangingUser,
                                                                               string IN_sForUser,
                                                                               string IN_sUserClass,
                                                                               string IN_sUserLevel,
                                                                               string IN_sOldValue,
                                                                               string IN_sNewValue
                                                                              )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L460_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // url_access is the last global field that L610 tests. When url_settings is null or
            // empty and url_access is present, this wrapper's result is the value L610 returns.
            success = L300_Create_General_Audit_Logging("URL_ACCESS_CHECKING_ENABLED_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L460_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a newly added per-group logoff inactivity value. The _ADD verbs are used only for
    /// url_settings entries whose verb is "ADD".
    /// </summary>
    public bool L500_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Add(string IN_sMachine,
                                                                           string IN_sChangingUser,
                                                                           string IN_sForUser,
                                                                           string IN_sUserClass,
                                                                           string IN_sUserLevel,
                                                                           string IN_sOldValue,
                                                                           string IN_sNewValue
                                                                          )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L500_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Add");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // In the shown code this is called only from L620, when the entry verb is exactly ADD.
            // The row then holds the group name in FIELD_1 and the entry type in FIELD_2. The old
            // value the client sent is stored in FIELD_4 even for an add.
            success = L300_Create_General_Audit_Logging("LOGOFF_INACTIVE_SECONDS_ADD",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L500_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Add";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }

    /// <summary>
    /// Logs a newly added per-group logoff warning value.
    /// </summary>
    public bool L510_Generate_Audit_Log_For_Logoff_Warning_Seconds_Add(string IN_sMachine,
                                                                          string IN_sChangingUser,
                                                                          string IN_sForUser,
                                                                          string IN_sUserClass,
                                                                          string IN_sUserLevel,
                                                                          string IN_sOldValue,
                                                                          string IN_sNewValue
                                                                         )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L510_Generate_Audit_Log_For_Logoff_Warning_Seconds_Add");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Example: an ADD entry for groups OPS,DEV with only logoff_warning set calls this
            // wrapper twice. It writes one LOGOFF_WARNING_SECONDS_ADD row with FIELD_1 OPS and
            // then one with FIELD_1 DEV, both carrying the same old and new values.
            success = L300_Create_General_Audit_Logging("LOGOFF_WARNING_SECONDS_ADD",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L510_Generate_Audit_Log_For_Logoff_Warning_Seconds_Add";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a newly added per-group auto logout checking flag.
    /// </summary>
    public bool L520_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Add(string IN_sMachine,
                                                                                string IN_sChangingUser,
                                                                                string IN_sForUser,
                                                                                string IN_sUserClass,
                                                                                string IN_sUserLevel,
                                                                                string IN_sOldValue,
                                                                                string IN_sNewValue
                                                                               )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L520_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Add");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Like the other _ADD wrappers, this differs from its _CHANGE partner, L420, only in
            // the verb string. A query on the audit table that needs both additions and changes of
            // this setting must match both verbs.
            success = L300_Create_General_Audit_Logging("AUTO_LOGOUT_CHECKING_ENABLED_ADD",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L520_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Add";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs newly added per-group access days, joined with ".".
    /// </summary>
    public bool L530_Generate_Audit_Log_For_Valid_Access_Days_Add(string IN_sMachine,
                                                                     string IN_sChangingUser,
                                                                     string IN_sForUser,
                                                                     string IN_sUserClass,
                                                                     string IN_sUserLevel,
                                                                     string IN_sOldValue,
                                                                     string IN_sNewValue
                                                                    )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L530_Generate_Audit_Log_For_Valid_Access_Days_Add");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // L620 joins the day lists with a dot before this call. String.Join throws on a null
            // list, so a days object with a null old_value or new_value fails inside L620 before
            // this wrapper is reached.
            success = L300_Create_General_Audit_Logging("VALID_ACCESS_DAYS_ADD",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L530_Generate_Audit_Log_For_Valid_Access_Days_Add";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a newly added per-group access start time.
    /// </summary>
    public bool L540_Generate_Audit_Log_For_Valid_Access_Time_Start_Add(string IN_sMachine,
                                                                           string IN_sChangingUser,
                                                                           string IN_sForUser,
                                                                           string IN_sUserClass,
                                                                           string IN_sUserLevel,
                                                                           string IN_sOldValue,
                                                                           string IN_sNewValue
                                                                          )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L540_Generate_Audit_Log_For_Valid_Access_Time_Start_Add");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Values are stored as the client sent them. Nothing on the path through L300 and L200
            // checks that the text forms a valid time or that it comes before the end time.
            success = L300_Create_General_Audit_Logging("VALID_ACCESS_TIME_START_ADD",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L540_Generate_Audit_Log_For_Valid_Access_Time_Start_Add";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a newly added per-group access end time.
    /// </summary>
    public bool L550_Generate_Audit_Log_For_Valid_Access_Time_End_Add(string IN_sMachine,
                                                                         string IN_sChangingUser,
                                                                         string IN_sForUser,
                                                                         string IN_sUserClass,
                                                                         string IN_sUserLevel,
                                                                         string IN_sOldValue,
                                                                         string IN_sNewValue
                                                                        )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L550_Generate_Audit_Log_For_Valid_Access_Time_End_Add");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // For each group, L620 audits the end time after the start time and before URL access.
            // This fixes the order of the rows written for one entry.
            success = L300_Create_General_Audit_Logging("VALID_ACCESS_TIME_END_ADD",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L550_Generate_Audit_Log_For_Valid_Access_Time_End_Add";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a newly added per-group URL access checking flag.
    /// </summary>
    public bool L560_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Add(string IN_sMachine,
                                                                               string IN_sChangingUser,
                                                                               string IN_sForUser,
                                                                               string IN_sUserClass,
                                                                               string IN_sUserLevel,
                                                                               string IN_sOldValue,
                                                                               string IN_sNewValue
                                                                              )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L560_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Add");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // This is the last field L620 tests for each group. For an ADD entry that carries
            // every field, the rows for one group therefore end with
            // URL_ACCESS_CHECKING_ENABLED_ADD before the rows for the next group begin.
            success = L300_Create_General_Audit_Logging("URL_ACCESS_CHECKING_ENABLED_ADD",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L560_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Add";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }

    /// <summary>
    /// Entry point taking raw JSON from the console. It deserialises by category and fans out into
    /// one audit row per changed field. It returns false on any exception, including malformed
    /// JSON.
    /// </summary>
    public bool L600_ParseJsonStringToAudit(string IN_sJson, string IN_sCategory)
    {
        // success is set only from the parser that the switch chooses. Deserialisation errors and
        // a null category both leave it false through the catch below.
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L600_ParseJsonStringToAudit");

            // The whole JSON text is passed to the logger at debug level before parsing. Input
            // that makes the method return false can therefore be looked at in the log afterwards.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sJson", IN_sJson);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sCategory", IN_sCategory);
           
            // The category match ignores case, so "general" and "Url_Access" both match. A null
            // category throws here, and that is caught below, so the method returns false. Any
            // other category matches no case, nothing is written and false is returned.
            switch (IN_sCategory.ToUpper())
            {
                // Example: category general with JSON holding only a theme object produces one
                // GENERAL_THEME_CHANGE row. Json.NET returns null for an empty JSON string, and
                // L630 then fails on the null object and returns false.
                case "GENERAL":
                    // General Settings
                    GENERAL_SETTINGS_MODEL objGeneralObj = Newtonsoft.Json.JsonConvert.DeserializeObject<GENERAL_SETTINGS_MODEL>(IN_sJson);
                    success = L630_ParseGeneralSettingsObjectForAuditLog(objGeneralObj);
                    break;

                // This path returns whatever L610 reports, and L610 follows the last field or
                // entry it processed. The GENERAL path, in contrast, returns true whenever L630
                // finishes without an exception.
                case "URL_ACCESS":

                    // Url Access Settings
                    URL_ACCESS_SETTINGS_MODEL objUrlAccessObj = Newtonsoft.Json.JsonConvert.DeserializeObject<URL_ACCESS_SETTINGS_MODEL>(IN_sJson);
                    success = L610_ParseUrlAccessObjectForAuditLog(objUrlAccessObj);
                    break;
            }

        }
        catch (Exception MyError)
        {
            // A JSON parse error from DeserializeObject lands here rather than in the parsers,
            // because deserialisation happens inside this switch.
            sErrString = "Error in L600_ParseJsonStringToAudit";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Audits the global URL-access and logoff settings, then any per-group overrides. Global rows
    /// use "GLOBAL" as the for-user value and leave class and level empty.
    /// </summary>
    public bool L610_ParseUrlAccessObjectForAuditLog(URL_ACCESS_SETTINGS_MODEL IN_objUrlAccessSettings)
    {
        bool success = false;
        // Status holds the result of the single audit call just made. It feeds the warning check
        // that follows and is then copied into success.
        bool Status;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L610_ParseUrlAccessObjectForAuditLog");

            // General settings
            string sMachine = IN_objUrlAccessSettings.machine;
            // The machine and user at the top of the JSON are used for every row this call writes,
            // global and per-group alike. L620 receives them as arguments and does not read any
            // machine or user from the entry itself.
            string sUser = IN_objUrlAccessSettings.user;

            // Each global field is an object with old_value and new_value, and when present it
            // produces exactly one row with for-user GLOBAL. Example: logoff_seconds from 300 to
            // 600 gives one LOGOFF_INACTIVE_SECONDS_CHANGE row with FIELD_4 300 and FIELD_5 600.
            if (IN_objUrlAccessSettings.logoff_seconds != null)
            {
                // Call Audit Function Forr Logoff Seconds
                Status = L400_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Change(sMachine, sUser, "GLOBAL", "", "", IN_objUrlAccessSettings.logoff_seconds.old_value.ToString(), IN_objUrlAccessSettings.logoff_seconds.new_value.ToString());

                // A failed audit is only logged as a warning, and processing continues. One failed
                // field does not stop the later fields or the url_settings entries from being
                // audited.
                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit logoff inactive seconds change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }

                // Each audited field overwrites success. The method therefore returns the status
                // of the last field present in the JSON, not whether all of them were recorded. If
                // no field is present and url_settings is empty, it returns false.
                success = Status;
            }
            if (IN_objUrlAccessSettings.logoff_warning != null)
            {
                // Call Audit Function Forr Logoff Warning Seconds
                Status = L410_Generate_Audit_Log_For_Logoff_Warning_Seconds_Change(sMachine, sUser, "GLOBAL", "", "", IN_objUrlAccessSettings.logoff_warning.old_value.ToString(), IN_objUrlAccessSettings.logoff_warning.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit logoff warning seconds change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
                success = Status;
            }
            if (IN_objUrlAccessSettings.auto_logoff != null)
            {
                // Call Audit Function Forr Auto Logoff Admin Setting
                Status = L420_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Change(sMachine, sUser, "GLOBAL", "", "", IN_objUrlAccessSettings.auto_logoff.old_value.ToString(), IN_objUrlAccessSettings.auto_logoff.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit auto logoff checking change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
                success = Status;
            }
            // Old and new days_selected are both joined with a dot. For example, a list of MON,
            // WED and FRI is stored as MON.WED.FRI.
            if (IN_objUrlAccessSettings.days_selected != null)
            {
                // Call Audit Function Forr Valid Access Days
                Status = L430_Generate_Audit_Log_For_Valid_Access_Days_Change(sMachine, sUser, "GLOBAL", "", "", String.Join(".", IN_objUrlAccessSettings.days_selected.old_value), String.Join(".", IN_objUrlAccessSettings.days_selected.new_value));

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit days selected change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
                success = Status;
            }
            // The start and end times are passed without ToString, unlike the numeric and flag
            // fields. The model must therefore hold them as strings already.
            if (IN_objUrlAccessSettings.url_start_time != null)
            {
                // Call Audit Function Forr Valid Access Time Start
                Status = L440_Generate_Audit_Log_For_Valid_Access_Time_Start_Change(sMachine, sUser, "GLOBAL", "", "", IN_objUrlAccessSettings.url_start_time.old_value, IN_objUrlAccessSettings.url_start_time.new_value);

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit url start time change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
                success = Status;
            }
            if (IN_objUrlAccessSettings.url_end_time != null)
            {
                // Call Audit Function Forr Valid Access Time End
                Status = L450_Generate_Audit_Log_For_Valid_Access_Time_End_Change(sMachine, sUser, "GLOBAL", "", "", IN_objUrlAccessSettings.url_end_time.old_value, IN_objUrlAccessSettings.url_end_time.new_value);

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit url end time change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
                success = Status;
            }
            if (IN_objUrlAccessSettings.url_access != null)
            {
                // Call Audit Function Forr Url Access Checking
                Status = L460_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Change(sMachine, sUser, "GLOBAL", "", "", IN_objUrlAccessSettings.url_access.old_value.ToString(), IN_objUrlAccessSettings.url_access.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit url access change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
                success = Status;
            }            
            // Each per-group entry is handled after all the global fields. The value returned is
            // the result of the last entry processed, which overwrites any global result.
            if (IN_objUrlAccessSettings.url_settings != null && IN_objUrlAccessSettings.url_settings.Count > 0)
            {
                // Override theglobal settings
                foreach (var item in IN_objUrlAccessSettings.url_settings)
                {
                    // The verb is compared case-sensitively. "add" or a null verb falls to
                    // default, and the entry is skipped without any log entry.
                    switch (item.verb)
                    {
                        // ADD and CHANGE share one handler, L620. L620 tests the verb again for
                        // each field to choose between the _ADD and _CHANGE wrappers.
                        case "ADD":
                        case "CHANGE":
                            // Each entry overwrites success, so the method reports the outcome of
                            // the last entry only. An earlier entry that failed is visible only in
                            // the log.
                            success = L620_ParseUrlAccessObjectAccordingToAuditVerb(item, sMachine, sUser);
                            break;
                        // A DELETE entry writes only USER_DELETED rows. Any settings fields the
                        // entry also carries are not read on this path.
                        case "DELETE":

                            // The group list is split on commas with no trimming. For example
                            // "OPS, DEV" gives "OPS" and " DEV", with the leading space kept in
                            // the audit row. An empty string gives one empty group, so one delete
                            // row is still written. A null group throws and aborts the whole
                            // settings object.
                            string[] Arr = item.group.Split(',');
                            // The type is the same for every group in the entry, and L700 stores
                            // it in FIELD_2 of each delete row.
                            string sType = item.type;
                            // Example: group A,B with type GROUP writes two USER_DELETED rows,
                            // first with FIELD_1 A and then with FIELD_1 B, both with FIELD_2
                            // GROUP and empty values.
                            foreach (var sUserGroup in Arr)
                            {
                                // One USER_DELETED row is written per group, and success holds
                                // only the result for the last group.
                                success = L700_Generate_Audit_Log_For_Delete_UserGroup(sMachine, sUser, sUserGroup, sType);
                            }
                            break;
                        // Any other verb, such as delete in lower case, leaves success at the
                        // value set by the earlier global fields or entries, so a skipped entry
                        // cannot turn the result to false.
                        default:
                            break;
                    }
                    
                }
            }
        }
        catch (Exception MyError)
        {
            sErrString = "Error in L610_ParseUrlAccessObjectForAuditLog";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        // Example: logoff_seconds is audited successfully, and then L620 throws while handling one
        // ADD entry. L620 returns false, that overwrites success, and this method returns false
        // even though the global row was written.
        return success;
    }
    /// <summary>
    /// Handles one ADD or CHANGE entry from url_settings. Each field that is present is logged with
    /// the ADD or the CHANGE audit verb, depending on the entry's verb.
    /// </summary>
    public bool L620_ParseUrlAccessObjectAccordingToAuditVerb(URL_SETTING IN_objUrlSettings, string IN_sMachine, string IN_sUser)
    {
        // Add&Change Operation
        bool success = false;
        bool Status;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L620_ParseUrlAccessObjectAccordingToAuditVerb");

            // General settings
            string sMachine = IN_sMachine;
            // The machine and user come from the enclosing settings object through L610, so every
            // group row written here shares them.
            string sUser = IN_sUser;

            // Split The User Group for Entering As Individual Audits
            string[] Arr = IN_objUrlSettings.group.Split(',');
            // One audit row is written per group for every field present. For example two groups
            // with three changed fields give six rows. The outer try means an exception stops all
            // remaining groups and fields.
            foreach (var sUserGroup in Arr)
            {
                // Fields left out of the JSON come through as null and are skipped. That way only
                // the settings the client actually sent are audited.
                if (IN_objUrlSettings.logoff_seconds != null)
                {
                    // Every verb other than "ADD" is logged as a change. Only "ADD" and "CHANGE"
                    // are routed here by the URL parser, so "CHANGE" takes the else branch.
                    if (IN_objUrlSettings.verb == "ADD")
                    {
                        // Call Audit Function Forr Logoff Seconds
                        Status = L500_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Add(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.logoff_seconds.old_value.ToString(), IN_objUrlSettings.logoff_seconds.new_value.ToString());

                        // As with the global fields, a failed insert only produces a warning. The
                        // loop continues with the next field and the next group.
                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit logoff inactive seconds add";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                    else
                    {
                        // Call Audit Function Forr Logoff Seconds
                        Status = L400_Generate_Audit_Log_For_Logoff_Inactive_Seconds_Change(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.logoff_seconds.old_value.ToString(), IN_objUrlSettings.logoff_seconds.new_value.ToString());

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit logoff inactive seconds change";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }

                }
                // Example: a CHANGE entry for group OPS with logoff_warning from 30 to 60 writes
                // one LOGOFF_WARNING_SECONDS_CHANGE row. It holds FIELD_1 OPS, FIELD_2 the entry
                // type, FIELD_3 empty, FIELD_4 30 and FIELD_5 60.
                if (IN_objUrlSettings.logoff_warning != null)
                {
                    if (IN_objUrlSettings.verb == "ADD")
                    {
                        // Call Audit Function Forr Logoff Warning Seconds
                        Status = L510_Generate_Audit_Log_For_Logoff_Warning_Seconds_Add(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.logoff_warning.old_value.ToString(), IN_objUrlSettings.logoff_warning.new_value.ToString());

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit logoff warning seconds add";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                    else
                    {
                        // Call Audit Function Forr Logoff Warning Seconds
                        Status = L410_Generate_Audit_Log_For_Logoff_Warning_Seconds_Change(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.logoff_warning.old_value.ToString(), IN_objUrlSettings.logoff_warning.new_value.ToString());

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit logoff warning seconds change";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }

                }
                // The auto_logoff values are converted with ToString, so the stored text depends
                // on the type the URL_SETTING model gives this field.
                if (IN_objUrlSettings.auto_logoff != null)
                {
                    if (IN_objUrlSettings.verb == "ADD")
                    {
                        // Call Audit Function Forr Auto Logoff Admin Setting
                        Status = L520_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Add(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.auto_logoff.old_value.ToString(), IN_objUrlSettings.auto_logoff.new_value.ToString());

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit auto logoff add";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                    else
                    {
                        // Call Audit Function Forr Auto Logoff Admin Setting
                        Status = L420_Generate_Audit_Log_For_Auto_Logout_Checking_Enabled_Change(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.auto_logoff.old_value.ToString(), IN_objUrlSettings.auto_logoff.new_value.ToString());

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit auto logoff change";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }

                }
                // Group entries name this field days, while the global object names it
                // days_selected. Both lead to the same VALID_ACCESS_DAYS verbs and to the same
                // dot-joined format.
                if (IN_objUrlSettings.days != null)
                {
                    if (IN_objUrlSettings.verb == "ADD")
                    {
                        // Call Audit Function Forr Valid Access Days
                        Status = L530_Generate_Audit_Log_For_Valid_Access_Days_Add(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", String.Join(".", IN_objUrlSettings.days.old_value), String.Join(".", IN_objUrlSettings.days.new_value));

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit days selected add";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                    else
                    {
                        // Call Audit Function Forr Valid Access Days
                        Status = L430_Generate_Audit_Log_For_Valid_Access_Days_Change(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", String.Join(".", IN_objUrlSettings.days.old_value), String.Join(".", IN_objUrlSettings.days.new_value));

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit days selected change";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }

                }

                // Start and end times pass through as strings. An ADD that has no earlier value
                // can send a null or empty old_value, and it is handed to L300 unchanged.
                if (IN_objUrlSettings.start_time != null)
                {
                    if (IN_objUrlSettings.verb == "ADD")
                    {
                        // Call Audit Function Forr Valid Access Time Start
                        Status = L540_Generate_Audit_Log_For_Valid_Access_Time_Start_Add(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.start_time.old_value, IN_objUrlSettings.start_time.new_value);

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit start time add";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                    else
                    {
                        // Call Audit Function Forr Valid Access Time Start
                        Status = L440_Generate_Audit_Log_For_Valid_Access_Time_Start_Change(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.start_time.old_value, IN_objUrlSettings.start_time.new_value);

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit start time change";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }

                }

                if (IN_objUrlSettings.end_time != null)
                {
                    if (IN_objUrlSettings.verb == "ADD")
                    {
                        // Call Audit Function Forr Valid Access Time End
                        Status = L550_Generate_Audit_Log_For_Valid_Access_Time_End_Add(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.end_time.old_value, IN_objUrlSettings.end_time.new_value);

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit end time add";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                    else
                    {
                        // Call Audit Function Forr Valid Access Time End
                        Status = L450_Generate_Audit_Log_For_Valid_Access_Time_End_Change(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.end_time.old_value, IN_objUrlSettings.end_time.new_value);

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit end time change";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                }
                // url_access is the last field tested for each group, so its row is the last one
                // written for that group before the loop moves on.
                if (IN_objUrlSettings.url_access != null)
                {
                    if (IN_objUrlSettings.verb == "ADD")
                    {
                        // Call Audit Function Forr Url Access Checking
                        Status = L560_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Add(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.url_access.old_value.ToString(), IN_objUrlSettings.url_access.new_value.ToString());

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit url access add";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                    else
                    {
                        // Call Audit Function Forr Url Access Checking
                        Status = L460_Generate_Audit_Log_For_Url_Access_Checking_Enabled_Change(sMachine, sUser, sUserGroup, IN_objUrlSettings.type, "", IN_objUrlSettings.url_access.old_value.ToString(), IN_objUrlSettings.url_access.new_value.ToString());

                        if (!Status)
                        {
                            sErrString = "** WARNING ** Could not audit url access change";
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                        }
                    }
                }
            }

            // This is set to true once the loop finishes, whatever each audit call returned. A
            // failed insert shows only as a warning in the log, and the caller still sees success.
            // Only an exception returns false.
            success = true;
        }
        catch (Exception MyError)
        {
            sErrString = "Error in L620_ParseUrlAccessObjectAccordingToAuditVerb";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Audits the general display settings. All rows use "GLOBAL" as the target, and each field is
    /// written only when it is present in the JSON.
    /// </summary>
    public bool L630_ParseGeneralSettingsObjectForAuditLog(GENERAL_SETTINGS_MODEL IN_objGeneralSettings)
    {
        // success is set only after every field check. An exception partway through leaves it
        // false even though the rows for the earlier fields were already inserted.
        bool success = false;
        bool Status;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L630_ParseGeneralSettingsObjectForAuditLog");

            // General settings
            string sMachine = IN_objGeneralSettings.machine;
            // These two values fill the machine and changing-user columns of every
            // general-settings row written by this call.
            string sUser = IN_objGeneralSettings.user;

            // The fields are checked in a fixed order: auto refresh, refresh rate, paging, paging
            // count, paging max count and theme. Rows for one save are inserted in that order, and
            // any field that is null produces no row.
            if (IN_objGeneralSettings.auto_refresh != null)
            {
                // Call Audit Function Forr Auto Refresh
                Status = L800_Generate_Audit_Log_For_General_Auto_Refresh_Change(sMachine, sUser, "GLOBAL", "", "", IN_objGeneralSettings.auto_refresh.old_value.ToString(), IN_objGeneralSettings.auto_refresh.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit auto refresh change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
            }
            // The property name is used exactly as it stands in GENERAL_SETTINGS_MODEL. Renaming
            // it would change which JSON key binds to it.
            if (IN_objGeneralSettings.refersh_rate != null)
            {
                // Call Audit Function Forr Refresh Rate
                Status = L810_Generate_Audit_Log_For_General_Refresh_Rate_Change(sMachine, sUser, "GLOBAL", "", "", IN_objGeneralSettings.refersh_rate.old_value.ToString(), IN_objGeneralSettings.refersh_rate.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit refresh rate change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
            }
            if (IN_objGeneralSettings.paging != null)
            {
                // Call Audit Function Forr Paging
                Status = L820_Generate_Audit_Log_For_General_Paging_Change(sMachine, sUser, "GLOBAL", "", "", IN_objGeneralSettings.paging.old_value.ToString(), IN_objGeneralSettings.paging.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit paging change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
            }
            // Paging, paging count and paging max count are audited independently. A save that
            // changes only the count writes a single GENERAL_PAGING_COUNT_CHANGE row.
            if (IN_objGeneralSettings.paging_count != null)
            {
                // Call Audit Function Forr Paging Count
                Status = L830_Generate_Audit_Log_For_General_Paging_Count_Change(sMachine, sUser, "GLOBAL", "", "", IN_objGeneralSettings.paging_count.old_value.ToString(), IN_objGeneralSettings.paging_count.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit paging count change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
            }
            if (IN_objGeneralSettings.paging_max_count != null)
            {
                // Call Audit Function Forr Paging Max Count
                Status = L840_Generate_Audit_Log_For_General_Paging_Max_Count_Change(sMachine, sUser, "GLOBAL", "", "", IN_objGeneralSettings.paging_max_count.old_value.ToString(), IN_objGeneralSettings.paging_max_count.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit paging max count change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
            }
            // The theme values are converted with ToString like the others. For a string theme
            // this returns the text itself, so a change from dark to light is stored as dark and
            // light.
            if (IN_objGeneralSettings.theme != null)
            {
                // Call Audit Function Forr Theme
                Status = L850_Generate_Audit_Log_For_General_Theme_Change(sMachine, sUser, "GLOBAL", "", "", IN_objGeneralSettings.theme.old_value.ToString(), IN_objGeneralSettings.theme.new_value.ToString());

                if (!Status)
                {
                    sErrString = "** WARNING ** Could not audit theme change";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_LOW, sErrString);
                }
            }            

            // As in the URL parser, success does not depend on the individual audit results. It is
            // false only when an exception escapes, for example from a null settings object or a
            // null old or new value.
            success = true;
        }
        catch (Exception MyError)
        {
            sErrString = "Error in L630_ParseGeneralSettingsObjectForAuditLog";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Writes a USER_DELETED row for one user or group. No old or new value is recorded; only the
    /// type is kept.
    /// </summary>
    public bool L700_Generate_Audit_Log_For_Delete_UserGroup(string IN_sMachine,
                                                             string IN_sChangingUser,
                                                             string IN_sForUser,
                                                             string IN_sType
                                                            )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            // Called from L610 once for each group listed in a DELETE entry. Its result there
            // overwrites L610's success, so only the last group's result reaches L610's caller.
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L700_Generate_Audit_Log_For_Delete_UserGroup");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sType", IN_sType);



            // The type is passed in the user-class position (FIELD_2), while the user level and
            // both values are stored as empty strings.
            success = L300_Create_General_Audit_Logging("USER_DELETED",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sType,
                                                        "",
                                                        "",
                                                        ""
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L700_Generate_Audit_Log_For_Delete_UserGroup";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the auto refresh setting under GENERAL_AUTO_REFRESH_CHANGE.
    /// </summary>
    public bool L800_Generate_Audit_Log_For_General_Auto_Refresh_Change(string IN_sMachine,
                                                                           string IN_sChangingUser,
                                                                           string IN_sForUser,
                                                                           string IN_sUserClass,
                                                                           string IN_sUserLevel,
                                                                           string IN_sOldValue,
                                                                           string IN_sNewValue
                                                                          )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L800_Generate_Audit_Log_For_General_Auto_Refresh_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // In the shown code this is reached only from L630, with for-user GLOBAL and empty
            // class and level. Its verb carries the GENERAL_ prefix, which L810 to L850 share and
            // none of the URL access verbs use.
            success = L300_Create_General_Audit_Logging("GENERAL_AUTO_REFRESH_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L800_Generate_Audit_Log_For_General_Auto_Refresh_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the refresh rate.
    /// </summary>
    public bool L810_Generate_Audit_Log_For_General_Refresh_Rate_Change(string IN_sMachine,
                                                                           string IN_sChangingUser,
                                                                           string IN_sForUser,
                                                                           string IN_sUserClass,
                                                                           string IN_sUserLevel,
                                                                           string IN_sOldValue,
                                                                           string IN_sNewValue
                                                                          )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L810_Generate_Audit_Log_For_General_Refresh_Rate_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // The model property that feeds this wrapper is refersh_rate, but the verb is spelled
            // GENERAL_REFRESH_RATE_CHANGE. Queries on the audit table should match this verb text,
            // not the property name.
            success = L300_Create_General_Audit_Logging("GENERAL_REFRESH_RATE_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L810_Generate_Audit_Log_For_General_Refresh_Rate_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the paging setting.
    /// </summary>
    public bool L820_Generate_Audit_Log_For_General_Paging_Change(string IN_sMachine,
                                                                         string IN_sChangingUser,
                                                                         string IN_sForUser,
                                                                         string IN_sUserClass,
                                                                         string IN_sUserLevel,
                                                                         string IN_sOldValue,
                                                                         string IN_sNewValue
                                                                        )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L820_Generate_Audit_Log_For_General_Paging_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // The paging values are stored as their ToString text. The page counts are audited
            // separately under their own verbs in L830 and L840.
            success = L300_Create_General_Audit_Logging("GENERAL_PAGING_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L820_Generate_Audit_Log_For_General_Paging_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }

    /// <summary>
    /// Logs a change of the paging count.
    /// </summary>
    public bool L830_Generate_Audit_Log_For_General_Paging_Count_Change(string IN_sMachine,
                                                                          string IN_sChangingUser,
                                                                          string IN_sForUser,
                                                                          string IN_sUserClass,
                                                                          string IN_sUserLevel,
                                                                          string IN_sOldValue,
                                                                          string IN_sNewValue
                                                                         )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L830_Generate_Audit_Log_For_General_Paging_Count_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Example: paging_count from 25 to 50 in a general save reaches this wrapper as the
            // strings 25 and 50, which are stored in FIELD_4 and FIELD_5.
            success = L300_Create_General_Audit_Logging("GENERAL_PAGING_COUNT_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L830_Generate_Audit_Log_For_General_Paging_Count_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the paging maximum count.
    /// </summary>
    public bool L840_Generate_Audit_Log_For_General_Paging_Max_Count_Change(string IN_sMachine,
                                                                                string IN_sChangingUser,
                                                                                string IN_sForUser,
                                                                                string IN_sUserClass,
                                                                                string IN_sUserLevel,
                                                                                string IN_sOldValue,
                                                                                string IN_sNewValue
                                                                               )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L840_Generate_Audit_Log_For_General_Paging_Max_Count_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // Nothing on this path checks that the count stays within the maximum or that the
            // values are numeric. Each value is audited exactly as received.
            success = L300_Create_General_Audit_Logging("GENERAL_PAGING_MAX_COUNT_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L840_Generate_Audit_Log_For_General_Paging_Max_Count_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }
    /// <summary>
    /// Logs a change of the theme.
    /// </summary>
    public bool L850_Generate_Audit_Log_For_General_Theme_Change(string IN_sMachine,
                                                                         string IN_sChangingUser,
                                                                         string IN_sForUser,
                                                                         string IN_sUserClass,
                                                                         string IN_sUserLevel,
                                                                         string IN_sOldValue,
                                                                         string IN_sNewValue
                                                                        )
    {
        bool success = false;
        string sErrString = "";

        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L850_Generate_Audit_Log_For_General_Theme_Change");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sMachine", IN_sMachine);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sChangingUser", IN_sChangingUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sForUser", IN_sForUser);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserClass", IN_sUserClass);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sUserLevel", IN_sUserLevel);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sOldValue", IN_sOldValue);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_sNewValue", IN_sNewValue);



            // The theme row is the last one L630 writes for a save, because theme is checked after
            // every other general field.
            success = L300_Create_General_Audit_Logging("GENERAL_THEME_CHANGE",
                                                        IN_sMachine,
                                                        IN_sChangingUser,
                                                        IN_sForUser,
                                                        IN_sUserClass,
                                                        IN_sUserLevel,
                                                        IN_sOldValue,
                                                        IN_sNewValue
                                                       );


        }
        catch (Exception MyError)
        {
            sErrString = "Error in L850_Generate_Audit_Log_For_General_Theme_Change";
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, MyError, sErrString);
        }
        return success;
    }   
}
