/*
 * Reads and writes job scheduling data in SQL Server tables, and reads archive header files from
 * disk, for the web console. Queries are built as text with StringBuilder and run through
 * DBOperation. String values are either quote-doubled inline or passed through
 * L1000_EscapeSQLString. The read methods return a DataSet or hand-built JSON text made with
 * L1000_EscapeJsonString. Most methods log on entry, catch every exception, and report failure
 * through an out error string, a false result, or an empty or null return rather than by throwing.
 * The archive tree method calls L2032_GetArchivedJobBinaryFileData once per history file to get
 * each file's three header numbers.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Web;

public partial class Functions
{
    /// <summary>
    /// This function is used to get the dependency alerts
    /// </summary>
    /// <param name="IN_szJobName"></param>
    /// <param name="OUT_szError"></param>
    /// <returns></returns>
    public DataSet L2120_GetDependencyAlert(string IN_szJobName, out string OUT_szError)
    {
        // Finds every job template, and every category-2 macro, whose alert or dependency text
        // mentions the given job name. It returns both queries from one batched call, or null when
        // the name is null or empty, when the DBOperation constructor reports an error, or when an
        // exception is caught.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2120_GetDependencyAlert");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);

        DBOperation objDBOperation = null;
        StringBuilder objSQL = null;
        DataSet objDataSet = null;
        string szNewLine = "\r\n";
        // OUT_szError starts empty, so a null or empty name returns null with no error text.
        OUT_szError = string.Empty;

        try //To handle exceptions
        {
            if (!string.IsNullOrEmpty(IN_szJobName))
            {
                // Trimmed first, then every single quote is doubled so the name can sit inside SQL
                // string literals; for example a'b becomes a''b, and the same escaped text also
                // feeds the ALERT_NAME column.
                IN_szJobName = IN_szJobName.Trim().Replace("'", "''");
                objDBOperation = new DBOperation(out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    objSQL = new StringBuilder();
                    // The job name is echoed back as a constant ALERT_NAME column on every row, so
                    // the caller can tell which name produced the match.
                    objSQL.Append(" SELECT	'" + IN_szJobName + "' AS 'ALERT_NAME', T1.[PCKEY], T1.[NAME], T1.[alert_when_job_start], T1.[alert_when_job_abend], " + szNewLine);
                    objSQL.Append("		T1.alert_when_runs_over_limit, T1.alert_when_job_late, T1.alert_when_job_start_late, T1.alert_when_job_end_late, " + szNewLine);

                    objSQL.Append(" 	T1.alert_when_file_dep_check_1st_fails, T1.alert_when_file_dep_check_1st_unmet, T1.alert_when_file_dep_check_satisfied, " + szNewLine);
                    objSQL.Append("		T1.alert_when_job_dep_check_1st_fails, T1.alert_when_job_dep_check_1st_unmet, T1.alert_when_job_dep_check_satisfied, " + szNewLine);
                    objSQL.Append("  	T1.alert_when_odbc_dep_check_1st_fails, T1.alert_when_odbc_dep_check_1st_unmet, T1.alert_when_odbc_dep_check_satisfied, " + szNewLine);
                    objSQL.Append("    	T1.exit_code_handling" + szNewLine);
                    objSQL.Append(" FROM		[AJS_JOB_TEMPLATE] AS T1  " + szNewLine);
                    objSQL.Append(" WHERE		(  " + szNewLine);
                    // The first six tests count a match only when the matching notify or limit
                    // flag column equals the string 'true'; LIKE with % on both sides is a
                    // substring test, so a search for Job1 also matches rows that mention Job10.
                    objSQL.Append("             (T1.notify_when_job_start	=	'true' AND T1.[alert_when_job_start] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.notify_when_job_abend	=	'true' AND T1.[alert_when_job_abend] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.notify_when_runs_over_limit	=	'true' AND T1.[alert_when_runs_over_limit] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.abend_when_runs_over_limit = 'true'  AND T1.[alert_when_job_late] LIKE '%" + IN_szJobName + "%')	" + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.job_start_late_limit	=	'true' AND T1.[alert_when_job_start_late] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.job_end_late_limit	=	'true' AND T1.[alert_when_job_end_late] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    // The file, job and ODBC dependency columns and exit_code_handling are matched
                    // by substring alone, with no flag column gating them.
                    objSQL.Append("             (T1.[alert_when_file_dep_check_1st_fails] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_file_dep_check_1st_unmet] LIKE '%" + IN_szJobName + "%')	" + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_file_dep_check_satisfied] LIKE '%" + IN_szJobName + "%')	" + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_job_dep_check_1st_fails] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_job_dep_check_1st_unmet] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_job_dep_check_satisfied] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_odbc_dep_check_1st_fails] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_odbc_dep_check_1st_unmet] LIKE '%" + IN_szJobName + "%')	" + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[alert_when_odbc_dep_check_satisfied] LIKE '%" + IN_szJobName + "%') " + szNewLine);
                    objSQL.Append("     OR " + szNewLine);
                    objSQL.Append("             (T1.[exit_code_handling] LIKE '%" + IN_szJobName + "%') " + szNewLine);

                    objSQL.Append(" ) " + szNewLine);
                    // A second SELECT in the same batch searches macro definitions of category 2
                    // for the name, so one round trip carries both result sets.
                    objSQL.Append(" SELECT     '" + IN_szJobName + "' AS 'NAME', M.[PCKEY],M.[DEFINITION],M.[MACRO] " + szNewLine);
                    objSQL.Append(" FROM       [AJS_MACRO] AS M  " + szNewLine);
                    objSQL.Append(" WHERE      M.[DEFINITION] LIKE '%" + IN_szJobName + "%' " + szNewLine);
                    objSQL.Append(" AND        M.[CATEGORY] = " + 2);
                    objDataSet = objDBOperation.C1010_GetData(objSQL.ToString(), out OUT_szError);
                }
            }
        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L2120_GetDependencyAlert");
            // The exception message replaces any earlier error text; objDataSet stays null if the
            // exception came before the query returned.
            OUT_szError = objException.Message;
        }
        finally
        {
            objDBOperation = null;
            objSQL = null;
        }

        return objDataSet;
    }

    /// <summary>
    /// This function will check for the duplicate job name
    /// </summary>
    /// <param name="IN_szJobName"></param>
    /// <param name="IN_iPCKey"></param>
    /// <param name="OUT_szError"></param>
    /// <returns></returns>
    public bool L3020_CheckDuplicateJobName(string IN_szJobName, int IN_iPCKey, out string OUT_szError)
    {
        // Returns true when another job template already uses this name. IN_iPCKey is the key of
        // the job being edited, so a job does not count as its own duplicate.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L3020_CheckDuplicateJobName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

        DBOperation objDBOperation = null;
        StringBuilder objSQL = null;
        bool bDuplicateJobName = false;
        OUT_szError = string.Empty;
        int iJobClassCount;
        string szNewLine = "\r\n";

        try //To handle exceptions
        {
            if (!string.IsNullOrEmpty(IN_szJobName))
            {
                objDBOperation = new DBOperation(out OUT_szError);
                objSQL = new StringBuilder();
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    objSQL.Append(" SELECT  Count(1) " + szNewLine);
                    objSQL.Append(" FROM    [AJS_JOB_TEMPLATE] " + szNewLine);
                    // The comparison is exact equality on the trimmed, quote-doubled name, not a
                    // LIKE match.
                    objSQL.Append(" WHERE   [NAME] = '" + IN_szJobName.Trim().Replace("'", "''") + "'" + szNewLine);
                    // Only a positive key adds the exclusion; for a new job (key 0 or less) every
                    // row with the name counts. For example, saving job 17 named X, when row 17 is
                    // the only X, gives a count of 0 and so false.
                    if (IN_iPCKey > 0)
                    {
                        objSQL.Append(" AND   [PCKEY] <> " + IN_iPCKey + szNewLine);
                    }
                    // Count(1) comes back as a scalar object and is converted to int; any count
                    // above zero marks a duplicate.
                    iJobClassCount = Convert.ToInt32(objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError));
                    if (iJobClassCount > 0)
                    {
                        bDuplicateJobName = true;
                    }

                }
            }
        }
        catch (Exception objException)
        {
            // OUT_szError is not set here, so an exception returns false with whatever error text
            // the DBOperation calls left behind.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L3020_CheckDuplicateJobName");
        }
        finally
        {
            objDBOperation = null;
            objSQL = null;
        }
        return bDuplicateJobName;
    }

    /// <summary>
    /// This function is used to save the job class
    /// </summary>
    /// <param name="IN_szXMLData"></param>
    /// <param name="IN_szUserName"></param>
    /// <param name="IN_iServerType"></param>
    /// <param name="OUT_iPCKey"></param>
    /// <param name="OUT_szModifiedTime"></param>
    /// <param name="OUT_szError"></param>
    /// <returns></returns>
    public bool L3010_SaveJobClass(string IN_szXMLData, string IN_szUserName, int IN_iServerType, out int OUT_iPCKey, out string OUT_szModifiedTime, out string OUT_szError)
    {
        // Inserts or updates one job class described by an XML fragment, storing the password in
        // encoded form. For an insert it hands back the new key and its formatted modify time. It
        // returns true once the insert or update statement has been issued.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L3010_SaveJobClass");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szUserName", IN_szUserName.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iServerType", IN_iServerType.ToString());

        DBOperation objDBOperation = null;
        StringBuilder objSQL = null;
        XmlDocument objXmlDoc = null;
        XmlNode objXmlNode = null;
        Encryption objEncryption = null;
        bool bStatus = false;
        OUT_iPCKey = 0;
        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        int iCount;
        string szNewLine;
        string szReturnCode = string.Empty;
        string szClassName;
        string szPassword = string.Empty;

        szNewLine = "\r\n";
        try
        {
            objDBOperation = new DBOperation(out OUT_szError);
            if (string.IsNullOrEmpty(OUT_szError))
            {
                objSQL = new StringBuilder();
                objXmlDoc = new XmlDocument();
                // The XML must have a JOB_CLASS root holding class, password, pckey, has_password,
                // logon_username, logon_domain, the four rights nodes, from_node and, for inserts,
                // description; a missing node makes SelectSingleNode return null and the InnerText
                // access throws into the catch.
                objXmlDoc.LoadXml(IN_szXMLData);
                objXmlNode = objXmlDoc.SelectSingleNode("JOB_CLASS");
                szClassName = objXmlNode.SelectSingleNode("class").InnerText;

                objSQL.Append(" SELECT  Count(1) " + szNewLine);
                objSQL.Append(" FROM    [AJS_JOBCLASS] " + szNewLine);
                // Counts existing classes with this name up front; only the insert branch below
                // uses the count.
                objSQL.Append(" WHERE   [CLASS] = '" + L1000_EscapeSQLString(szClassName) + "'" + szNewLine);
                iCount = Convert.ToInt32(objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError));
                // Setting Length to 0 empties the builder so the same StringBuilder can hold the
                // next statement.
                objSQL.Length = 0;

                // The plain password is encoded once here with C6070_EncodeProfilePassword and
                // reused by both the insert and the update branch; an empty password leaves
                // szPassword empty and the column is later set to NULL.
                if (!string.IsNullOrEmpty(objXmlNode.SelectSingleNode("password").InnerText))
                {
                    objEncryption = new Encryption();
                    szPassword = objXmlNode.SelectSingleNode("password").InnerText;
                    szPassword = objEncryption.C6070_EncodeProfilePassword(szPassword);
                }

                // An empty pckey node means a new class (insert); any other value is taken as the
                // key of an existing row (update).
                if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("pckey").InnerText))
                {
                    if (iCount == 0)
                    {
                        // The insert runs only when the count query itself reported no error, so a
                        // failed lookup never falls through to an insert.
                        if (string.IsNullOrEmpty(OUT_szError))
                        {
                            objSQL.Append(" INSERT INTO [AJS_JOBCLASS] (" + szNewLine);
                            objSQL.Append("     [class],[server_type],[has_password],[password]," + szNewLine);
                            objSQL.Append("     [logon_username],[logon_domain],[read_rights],[change_rights]," + szNewLine);
                            objSQL.Append("     [submit_rights],[control_rights],[ownername]," + szNewLine);
                            objSQL.Append("     [fromnode],[description],[create_time],[modify_time]" + szNewLine);
                            // OUTPUT INSERTED.pckey makes the INSERT return the new identity value
                            // as a scalar, so C1030_GetValue yields the key without a second
                            // query.
                            objSQL.Append(" )	OUTPUT INSERTED.pckey VALUES (" + szNewLine);
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("class").InnerText) + "'," + szNewLine);
                            objSQL.Append(" " + IN_iServerType + "," + szNewLine);
                            // has_password is written as a quoted string taken straight from the
                            // XML text, for example 'true' or 'false'.
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("has_password").InnerText) + "'," + szNewLine);
                            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("password").InnerText))
                            {
                                objSQL.Append(" NULL," + szNewLine);
                            }
                            else
                            {
                                objSQL.Append(" '" + L1000_EscapeSQLString(szPassword) + "'," + szNewLine);
                            }
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("logon_username").InnerText) + "'," + szNewLine);
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("logon_domain").InnerText) + "'," + szNewLine);
                            // Each of the four rights values is stored with a CR LF pair appended
                            // inside the string literal.
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("read_rights").InnerText) + "\r\n'," + szNewLine);
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("change_rights").InnerText) + "\r\n'," + szNewLine);
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("submit_rights").InnerText) + "\r\n'," + szNewLine);
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("control_rights").InnerText) + "\r\n'," + szNewLine);
                            objSQL.Append(" '" + L1000_EscapeSQLString(IN_szUserName) + "'," + szNewLine);
                            objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("from_node").InnerText) + "'," + szNewLine);
                            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("description").InnerText))
                            {
                                objSQL.Append(" NULL," + szNewLine);
                            }
                            else
                            {
                                objSQL.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("description").InnerText) + "'," + szNewLine);
                            }
                            // create_time and modify_time both take the server clock at insert
                            // time, so a new row starts with the two values equal.
                            objSQL.Append(" GETDATE()," + szNewLine);
                            objSQL.Append(" GETDATE()" + szNewLine);
                            objSQL.Append(" ) " + szNewLine);
                            szReturnCode = objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError).ToString();
                            objSQL.Length = 0;
                            // Convert.ToInt32 throws if the insert returned something non-numeric,
                            // which lands in the catch with bStatus still false.
                            OUT_iPCKey = Convert.ToInt32(szReturnCode);

                            objSQL.Append(" SELECT  [modify_time] " + szNewLine);
                            objSQL.Append(" FROM    [AJS_JOBCLASS] " + szNewLine);
                            objSQL.Append(" WHERE   [pckey] = " + szReturnCode + " " + szNewLine);
                            // The stored modify_time is read back from the row just inserted and,
                            // when not empty, reformatted with L1140_FormatDate for the caller.
                            OUT_szModifiedTime = objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError).ToString();
                            if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                            {
                                OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                            }

                            bStatus = true;
                        }
                    }
                    else
                    {
                        // A non-zero count for a new class stops the insert; this text goes back
                        // to the caller and the method returns false.
                        OUT_szError = "Duplicate job class name is found";
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: Duplicate Job Class name is found");
                    }
                }
                else
                {
                    // Update path: the key comes from the XML and is parsed with Convert.ToInt32
                    // when the WHERE clause is built, so non-numeric text throws into the catch.
                    szReturnCode = objXmlNode.SelectSingleNode("pckey").InnerText;
                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szPcKey", szReturnCode);
                    objSQL.Append(" UPDATE [AJS_JOBCLASS] SET" + szNewLine);
                    objSQL.Append("	[has_password]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("has_password").InnerText) + "'," + szNewLine);
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("password").InnerText))
                    {
                        objSQL.Append("	[password] = NULL," + szNewLine);
                    }
                    else
                    {
                        objSQL.Append("	[password]='" + L1000_EscapeSQLString(szPassword) + "'," + szNewLine);
                    }
                    objSQL.Append("	[logon_username]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("logon_username").InnerText) + "'," + szNewLine);
                    objSQL.Append("	[logon_domain]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("logon_domain").InnerText) + "'," + szNewLine);
                    objSQL.Append("	[read_rights]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("read_rights").InnerText) + "\r\n'," + szNewLine);
                    objSQL.Append("	[change_rights]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("change_rights").InnerText) + "\r\n'," + szNewLine);
                    objSQL.Append("	[submit_rights]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("submit_rights").InnerText) + "\r\n'," + szNewLine);
                    objSQL.Append("	[control_rights]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("control_rights").InnerText) + "\r\n'," + szNewLine);
                    objSQL.Append("	[ownername]='" + L1000_EscapeSQLString(IN_szUserName) + "'," + szNewLine);
                    objSQL.Append("	[fromnode]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("from_node").InnerText) + "'," + szNewLine);
                    // Only modify_time is refreshed; class, server_type, description and
                    // create_time are not part of this SET list, and the duplicate-name count is
                    // not consulted on this path.
                    objSQL.Append("	[modify_time] = GETDATE() " + szNewLine);
                    objSQL.Append(" WHERE [pckey] = " + Convert.ToInt32(szReturnCode) + szNewLine);

                    // bStatus is set without checking OUT_szError, so on this path a database
                    // failure is visible only through OUT_szError.
                    objDBOperation.C1020_UpdateData(objSQL.ToString(), out OUT_szError);
                    bStatus = true;
                }
            }
        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L3010_SaveJobClass");
            // A caught exception returns false with its message; OUT_iPCKey stays 0 unless the
            // insert had already parsed the key.
            OUT_szError = objException.Message;
        }
        finally
        {
            objDBOperation = null;
            objSQL = null;
            objEncryption = null;
        }
        return bStatus;
    }

    /// <summary>
    /// This function is used to Validate the file
    /// </summary>
    /// <param name="IN_szFilePath"></param>
    /// <returns></returns>
    public bool L3020_ValidateFile(string IN_szFilePath, out string OUT_szMessage)
    {
        // Checks a single path or a list of paths joined by |||, returning true only when the
        // checks reach a non-UNC path or every UNC path exists on disk. An empty input returns
        // false with an empty message.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L3020_ValidateFile");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilePath", IN_szFilePath.ToString());

        FileInfo objFile = null;
        bool bFileStatus = false;
        OUT_szMessage = string.Empty;
        string[] szFilePathArray;

        try //To handle exceptions
        {
            if (!string.IsNullOrEmpty(IN_szFilePath))
            {
                szFilePathArray = new string[0];
                // A single path with no separator still splits into a one-element array, so the
                // loop handles one path and many the same way.
                if (!(IN_szFilePath.IndexOf("|||") > -1))
                {
                    IN_szFilePath += "|||";
                }
                // RemoveEmptyEntries drops the empty pieces left by leading, trailing or doubled
                // separators.
                szFilePathArray = IN_szFilePath.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string szFile in szFilePathArray)
                {
                    bFileStatus = false;
                    // Only paths starting with two backslashes (UNC paths) are checked with
                    // FileInfo.Exists; the first missing one sets the message and stops the loop
                    // with false.
                    if (szFile.IndexOf(@"\\") == 0)
                    {
                        objFile = new FileInfo(szFile);
                        bFileStatus = objFile.Exists;
                        if (!bFileStatus)
                        {
                            OUT_szMessage = "File " + szFile + " cannot be found";
                            break;
                        }
                    }
                    else
                    {
                        // The first path that does not start with two backslashes ends the loop
                        // with true, so entries after it are never checked; for example, in
                        // "\\host\a.txt|||C:\b.txt" only a.txt is tested.
                        bFileStatus = true;
                        break;
                    }
                }
            }
            // Logging happens inside the try, so both values are logged only when no exception
            // occurred.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "bFileStatus", bFileStatus.ToString());
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_szMessage", OUT_szMessage.ToString());
        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L3020_ValidateFile");
            OUT_szMessage = objException.Message;
        }
        finally
        {
            objFile = null;
            szFilePathArray = null;
        }

        return bFileStatus;
    }

    /// <summary>
    /// Loads the single job class row with the given key, including its stored encoded password, as
    /// a DataSet; database errors are held in a local and not returned, and an exception leaves the
    /// result null.
    /// </summary>
    public DataSet L2034_GetJobClassProperty(int IN_szPcKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2034_GetJobClassProperty");
        StringBuilder objSQL = null;
        DBOperation objDBOperation;
        DataSet objDataSet = null;
        string szNewLine;
        string szErrorMessage = string.Empty;
        try
        {
            objSQL = new StringBuilder();
            objDBOperation = new DBOperation(out szErrorMessage);
            szNewLine = "\r\n";
            objSQL.Append("	SELECT      S.[PCKEY], S.[CLASS], S.[SERVER_TYPE], S.[HAS_PASSWORD], " + szNewLine);
            objSQL.Append("             S.[LOGON_DOMAIN], S.[LOGON_USERNAME], S.[PASSWORD], " + szNewLine);
            objSQL.Append("             S.[READ_RIGHTS], S.[CHANGE_RIGHTS], S.[SUBMIT_RIGHTS], S.[CONTROL_RIGHTS], " + szNewLine);
            objSQL.Append("             S.[OWNERNAME], S.[FROMNODE], S.[DESCRIPTION] " + szNewLine);
            objSQL.Append(" FROM   	    AJS_JOBCLASS S " + szNewLine);
            // The key is an int, so it is appended directly into the WHERE clause; the ORDER BY
            // has no effect on a one-row result but keeps the query shape uniform.
            objSQL.Append(" WHERE	    S.[PCKEY] = " + IN_szPcKey + " ");
            objSQL.Append(" ORDER BY    S.[PCKEY] ASC");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());
            // szErrorMessage from the constructor is overwritten here without being checked, so
            // the query is attempted even if the connection setup reported an error.
            objDataSet = objDBOperation.C1010_GetData(objSQL.ToString(), out szErrorMessage);

            if (objDataSet != null)
            {
                if (objDataSet.Tables.Count > 0)
                {
                    if (objDataSet.Tables[0].Rows.Count > 0)
                    {
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objDataSet", objDataSet.Tables[0].Rows.Count.ToString());
                    }
                }
            }


        }
        catch (Exception objException)
        {
            // Exceptions are only logged; the caller sees either a null DataSet or one with no
            // rows.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L2034_GetJobClassProperty");
        }
        finally
        {
            objSQL = null;
            objDBOperation = null;
        }
        return objDataSet;
    }
    /// <summary>
    /// Turns the job class row for the given key into one JSON object, decoding the password to
    /// plain text and renaming several columns for the client. It returns an empty string when no
    /// row is found.
    /// </summary>
    public string L2035_GetJobClassPropertyAsJson(int szJobPCKeys)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2035_GetJobClassPropertyAsJson");
        StringBuilder objSb = null;
        StringBuilder objNameSb;
        DataSet objDataSet;
        Encryption objEncryption;
        try
        {
            objSb = new StringBuilder();
            objNameSb = new StringBuilder();
            List<string> objKeyList = new List<string>();
            // Reuses L2034_GetJobClassProperty, so a missing row and a failed query both end in an
            // empty result here.
            objDataSet = L2034_GetJobClassProperty(szJobPCKeys);

            if (objDataSet != null)
            {
                if (objDataSet.Tables.Count > 0)
                {
                    if (objDataSet.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row is used; the lower-case column names work because
                        // DataRow lookups by name fall back to a case-insensitive match.
                        DataRow objDr = objDataSet.Tables[0].Rows[0];
                        objSb.Append("{");
                        if (!DBNull.Value.Equals(objDr["pckey"]))
                        {
                            // pckey is the one field left out entirely when null, rather than
                            // written as an empty string.
                            objSb.Append("\"pckey\":\"" + objDr["pckey"].ToString() + "\",");
                        }
                        if (!DBNull.Value.Equals(objDr["class"]))
                        {
                            objSb.Append("\"name\":\"" + L1000_EscapeJsonString(objDr["class"].ToString()) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"name\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["server_type"]))
                        {
                            // server_type is written unquoted as a JSON number, and a null value
                            // defaults to 1.
                            objSb.Append("\"server_type\":" + objDr["server_type"].ToString() + ",");
                        }
                        else
                        {
                            objSb.Append("\"server_type\":1,");
                        }
                        if (!DBNull.Value.Equals(objDr["has_password"]))
                        {
                            // A bit column converts to the text "True" or "False", so only "True"
                            // becomes JSON true.
                            objSb.Append("\"has_password\":" + ((objDr["has_password"].ToString() == "True") ? "true" : "false") + ",");
                        }
                        else
                        {
                            // A null has_password is written as the number 0, not as false, so
                            // clients must accept either form.
                            objSb.Append("\"has_password\":0,");
                        }
                        if (!DBNull.Value.Equals(objDr["password"]))
                        {
                            objEncryption = new Encryption();
                            // The stored value is decoded with C6060_DecodeProfilePassword, the
                            // counterpart of the encode call used when saving, so the JSON carries
                            // the readable password.
                            objSb.Append("\"password\":\"" + L1000_EscapeJsonString(objEncryption.C6060_DecodeProfilePassword(objDr["password"].ToString())) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"password\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["logon_username"]))
                        {
                            // L1000_ReplaceDoubleQuote is applied before JSON escaping for the
                            // user name, domain, rights and description, but not for the class
                            // name, owner or from node.
                            objSb.Append("\"username\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objDr["logon_username"].ToString())) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"username\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["logon_domain"]))
                        {
                            objSb.Append("\"domain\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objDr["logon_domain"].ToString())) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"domain\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["read_rights"]))
                        {
                            objSb.Append("\"read_rights\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objDr["read_rights"].ToString())) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"read_rights\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["change_rights"]))
                        {
                            objSb.Append("\"change_rights\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objDr["change_rights"].ToString())) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"change_rights\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["submit_rights"]))
                        {
                            objSb.Append("\"submit_rights\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objDr["submit_rights"].ToString())) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"submit_rights\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["control_rights"]))
                        {
                            objSb.Append("\"control_rights\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objDr["control_rights"].ToString())) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"control_rights\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["ownername"]))
                        {
                            objSb.Append("\"owner\":\"" + L1000_EscapeJsonString(objDr["ownername"].ToString()) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"owner\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["fromnode"]))
                        {
                            objSb.Append("\"from_node\":\"" + L1000_EscapeJsonString(objDr["fromnode"].ToString()) + "\",");
                        }
                        else
                        {
                            objSb.Append("\"from_node\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objDr["description"]))
                        {
                            // description is the last member, so it is written without a trailing
                            // comma before the closing brace.
                            objSb.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objDr["description"].ToString())) + "\"");
                        }
                        else
                        {
                            objSb.Append("\"description\":\"\"");
                        }
                        objSb.Append("}");
                    }
                }
            }
        }
        catch (Exception objException)
        {
            // An exception partway through leaves whatever was already appended, which can be an
            // unclosed object.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L2035_GetJobClassPropertyAsJson");
        }
        finally
        {
            objDataSet = null;
            objEncryption = null;
        }
        // objSb is created first inside the try, so the usual no-row result is an empty string.
        return objSb.ToString();
    }

    /// <summary>
    /// This function is used to get schedule by PCKeys as json
    /// </summary>
    /// <param name="IN_iPCKey"></param>
    /// <param name="OUT_szError"></param>
    public string L2040_GetSchedulePCKeysAsJson(int IN_iPCKey, out string OUT_szError)
    {
        // Lists the schedule rows of one job as JSON of the form
        // {"pckeys":[{"pckey":"..","rank":".."},...]}; a key of 0 or less, an error, or no rows
        // returns an empty string.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2040_GetSchedulePCKeysAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

        OUT_szError = string.Empty;

        DBOperation objDBOperation;
        DataSet objDataSet;
        StringBuilder objSQL, objJSON;
        int iCount = 0;
        string szNewLine;

        objJSON = new StringBuilder();
        szNewLine = "\r\n";

        objDataSet = new DataSet();

        try
        {
            objDBOperation = new DBOperation(out OUT_szError);
            // Both a connection error and a non-positive key skip the query, leaving objJSON
            // empty.
            if (string.IsNullOrEmpty(OUT_szError) && IN_iPCKey > 0)
            {
                objSQL = new StringBuilder();
                // Schedules are linked to their job through JOBPCKEY; no ORDER BY is given, so the
                // rows come in whatever order the server returns.
                objSQL.Append(" SELECT [PCKEY],[RANK] FROM [AJS_JOB_SCHEDULE] " + szNewLine);
                objSQL.Append(" WHERE [JOBPCKEY] = " + IN_iPCKey);
                objDataSet = objDBOperation.C1010_GetData(objSQL.ToString(), out OUT_szError);

                if (objDataSet != null && objDataSet.Tables.Count > 0 && objDataSet.Tables[0].Rows.Count > 0)
                {

                    objJSON.Append("{");
                    objJSON.Append("\"pckeys\":[");
                    foreach (DataRow objRow in objDataSet.Tables[0].Rows)
                    {
                        if (!DBNull.Value.Equals(objRow["pckey"].ToString()) && !DBNull.Value.Equals(objRow["rank"].ToString()))
                        {
                            objJSON.Append("{");
                            // Both pckey and rank are emitted as JSON strings, even though the
                            // values are numbers.
                            objJSON.Append("\"pckey\":\"" + objRow["pckey"].ToString() + "\",");
                            objJSON.Append("\"rank\":\"" + objRow["rank"].ToString() + "\"");
                            objJSON.Append("}");
                            iCount++;
                            // iCount is compared with the total row count to decide on a
                            // separator; with 3 rows, commas follow the 1st and 2nd objects and
                            // none follows the 3rd.
                            if (iCount != objDataSet.Tables[0].Rows.Count)
                            {
                                objJSON.Append(",");
                            }
                        }
                    }
                    objJSON.Append("]}");
                }
            }
        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L2040_GetSchedulePCKeysAsJson");
        }
        // Exceptions are only logged; OUT_szError is not set in the catch.
        return objJSON.ToString();
    }

    /// <summary>
    /// Function to get list of archived job jsonString
    /// </summary>
    /// <returns></returns>
    public string L2032_GetArchivedJobsTreeAsJson()
    {
        // Builds one JSON object per .sql file in the DBF\History folder under the home directory.
        // Each object holds a date taken from the file name and a job count and key range read
        // from the file header. The result is the objects joined with commas, with no surrounding
        // brackets.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2032_GetArchivedJobsTreeAsJson");
        string szDirectory;
        string szFileName = string.Empty;
        szDirectory = string.Empty;
        string szMinPckey, szMaxPckey, szNumOfJobsInSet;
        string szConvertedDate = string.Empty;
        string[] szFileNameArray = new string[0];
        StringBuilder objJsonStringBuilder = new StringBuilder();
        RegistryReading objReg;

        try
        {
            objReg = new RegistryReading();
            // The home directory comes from C4040_GetHomeDirectory; an empty value skips the scan
            // and returns an empty string.
            szDirectory = objReg.C4040_GetHomeDirectory(false);

            if (!string.IsNullOrEmpty(szDirectory.ToString()))
            {
                // A trailing backslash is added only when missing, so the History path is built
                // without doubling the separator.
                if (szDirectory.Substring(szDirectory.Length - 1) != "\\")
                {
                    szDirectory += "\\";
                }
                szDirectory += @"DBF\History";
                DirectoryInfo objDirectoryInfo = new DirectoryInfo(szDirectory);
                // GetFiles throws if the folder does not exist, which ends in the catch with an
                // empty result.
                FileInfo[] objFiles = objDirectoryInfo.GetFiles("*.sql");
                foreach (FileInfo objFile in objFiles)
                {
                    // A comma is written before every object except the first, based on whether
                    // anything has been appended yet.
                    if (objJsonStringBuilder.Length > 0)
                    {
                        objJsonStringBuilder.Append(",");
                    }
                    // szDirectory has no trailing backslash after DBF\History, so one is inserted
                    // before the file name.
                    szFileName = L2032_GetArchivedJobBinaryFileData(szDirectory + "\\" + objFile.Name);
                    // The helper returns three tab-separated numbers: jobs in the set, then the
                    // minimum key, then the maximum key. Fewer than three fields throws here, and
                    // that exception stops the whole loop.
                    szNumOfJobsInSet = szFileName.Split('\t')[0].ToString().Trim();
                    szMinPckey = szFileName.Split('\t')[1].ToString().Trim();
                    szMaxPckey = szFileName.Split('\t')[2].ToString().Trim();
                    szFileNameArray = objFile.Name.Split('_');
                    // The name must have at least eight underscore-separated parts; parts
                    // p0_p1_p2_p3_p4_p5_p6_p7 become the text "p3 p2 p4 p5:p6:p7", so parts 2 and
                    // 3 swap places and parts 5 to 7 are joined with colons.
                    szConvertedDate = szFileNameArray[3] + " " + szFileNameArray[2] + " " +
                        szFileNameArray[4] + " " + szFileNameArray[5] + ":" +
                        szFileNameArray[6] + ":" + szFileNameArray[7];
                    // The double braces in the format string produce literal { and } around each
                    // object; all four values are JSON-escaped and quoted as strings.
                    objJsonStringBuilder.Append(string.Format("{{\"date\":\"{0}\",\"jobs\":\"{1}\",\"min_pckey\":\"{2}\",\"max_pckey\":\"{3}\"}}", L1000_EscapeJsonString(szConvertedDate), L1000_EscapeJsonString(szNumOfJobsInSet), L1000_EscapeJsonString(szMinPckey), L1000_EscapeJsonString(szMaxPckey)));
                }
            }

        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L2032_GetArchivedJobsTreeAsJson");
        }
        finally
        {
            objReg = null;
        }
        // If a file throws midway, the objects built before it are still returned.
        return objJsonStringBuilder.ToString();
    }

    /// <summary>
    /// Function to get archived job binary file data
    /// </summary>
    /// <param name="IN_szFileName"></param>
    public string L2032_GetArchivedJobBinaryFileData(string IN_szFileName)
    {
        // Reads the first three 32-bit integers of an archive file and returns them joined by
        // tabs, for example "12\t100\t111". A null or empty path returns an empty string.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2032_GetArchivedJobBinaryFileData");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFileName", IN_szFileName.ToString());

        string OUT_szFileName;
        StringBuilder objSb = new StringBuilder();
        try
        {
            OUT_szFileName = IN_szFileName;
            if (!string.IsNullOrEmpty(OUT_szFileName))
            {
                // File.Open with FileMode.Open requires the file to exist; disposing the reader
                // also closes the underlying stream.
                using (BinaryReader br = new BinaryReader(File.Open(OUT_szFileName, FileMode.Open)))
                {
                    // BinaryReader reads each Int32 as four little-endian bytes, in the order job
                    // count, minimum key, maximum key, as the caller expects them.
                    objSb.Append(Convert.ToString(br.ReadInt32()) + "\t");
                    objSb.Append(Convert.ToString(br.ReadInt32()) + "\t");
                    objSb.Append(Convert.ToString(br.ReadInt32()));
                }
            }

        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L2032_GetArchivedJobBinaryFileData");
        }
        finally
        {
        }
        // A file shorter than the header throws inside the reads, so the result holds only the
        // fields read before the failure, possibly an empty string.
        return objSb.ToString();
    }
}
