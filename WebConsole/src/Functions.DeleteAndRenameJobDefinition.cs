/*
 * Deletes or renames a job template (a row of AJS_JOB_TEMPLATE keyed by PCKEY) after checking
 * which job templates and macros refer to it by name. Both methods first read the template's name
 * by key and pass it to L2110_GetDependencyJobs, whose table 0 holds job rows and table 1 macro
 * rows. They then scan the multi-line text fields of those rows token by token for the name.
 * Delete refuses and lists the referring objects if it finds any; otherwise it removes the AJS_JOB
 * rows, the schedules and the template. Rename rewrites the references in one SQL batch and then
 * renames the template, returning its new modify time.
 */
using System;
using System.Data;
using System.Text;

public partial class Functions
{
    /// <summary>
    /// Returns true only after the AJS_JOB, AJS_JOB_SCHEDULE and AJS_JOB_TEMPLATE deletes all
    /// report no error. A key of zero or less returns false with an empty error. When references
    /// exist, nothing is deleted and OUT_szError holds an HTML list joined with &lt;br/&gt;. Any
    /// other error text, including exception messages, gets an "Error: " prefix before returning.
    /// </summary>
    public bool L2060_DeleteJobDefinition(int IN_iPCKey, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2060_DeleteJobDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

        DBOperation objDB;
        StringBuilder szDBQuery = null;
        DataSet dsDependencies;
        bool bRet = false;
        // Per-row hit flags for the dependency and exit-code scans; each is reset to 0 after use
        // so a hit in one row is not carried into the next.
        int iCount = 0, iCounts = 0;
        string[] szTemp;
        string[] szTemp1;
        string szNewLine = "\r\n";
        OUT_szError = string.Empty;
        string szMacroError, szJobError, szName, szJobName, szDeduceData;
        szMacroError = szJobError = string.Empty;
        try
        {
            if (IN_iPCKey > 0)
            {
                objDB = new DBOperation(out OUT_szError);

                if (string.IsNullOrEmpty(OUT_szError))
                {
                    szDBQuery = new StringBuilder();
                    szDBQuery.Append(" SELECT  [NAME] " + szNewLine);
                    szDBQuery.Append(" FROM    [AJS_JOB_TEMPLATE] " + szNewLine);
                    szDBQuery.Append(" WHERE   [PCKEY] = " + IN_iPCKey + szNewLine);
                    // Other objects store the template's name, not its key, so the reference
                    // search and the AJS_JOB delete both work on this value.
                    szName = objDB.C1030_GetValue(szDBQuery.ToString(), out OUT_szError).ToString();
                    // Clears the builder for reuse; the same builder later carries the delete
                    // statements.
                    szDBQuery.Length = 0;
                    dsDependencies = new DataSet();
                    // The result replaces the empty DataSet created above. Table 0 rows supply
                    // NAME, job_dependency, js_when_job_start, js_when_job_abend,
                    // exit_code_handling and JOB_NAME; table 1 rows supply MACRO and DEFINITION.
                    dsDependencies = L2110_GetDependencyJobs(szName, out OUT_szError);
                    szTemp = new string[0];
                    szTemp1 = new string[0];

                    // If the dependency lookup reported an error, nothing is deleted and that text
                    // reaches the final "Error: " prefixing.
                    if (string.IsNullOrEmpty(OUT_szError))
                    {
                        if (dsDependencies != null && dsDependencies.Tables.Count > 0 && dsDependencies.Tables[0].Rows.Count > 0)
                        {
                            // Upper-cased once so the token comparisons ignore case: a template
                            // named "Nightly" matches a stored token "nightly" or "NIGHTLY". A
                            // non-empty value also tells the macro block below that this has
                            // already been set.
                            szMacroError = szName.ToUpper();
                            foreach (DataRow dRow in dsDependencies.Tables[0].Rows)
                            {
                                szJobName = dRow["NAME"].ToString();
                                if (!string.IsNullOrEmpty(dRow["job_dependency"].ToString()))
                                {
                                    // Each stored line is one condition. RemoveEmptyEntries drops
                                    // blank lines, so a trailing CRLF does not produce an empty
                                    // token list.
                                    szTemp = dRow["job_dependency"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string data in szTemp)
                                    {
                                        szDeduceData = data;
                                        // Lines that are just "OR" join conditions and are
                                        // skipped. On any other line the sixth space-separated
                                        // token (index 5) is taken as the referenced job. A line
                                        // with fewer than six tokens throws
                                        // IndexOutOfRangeException, which ends the whole method
                                        // through the catch.
                                        if (!szDeduceData.Equals("OR") && szDeduceData.Trim().Split(' ')[5].ToUpper().Equals(szMacroError))
                                        {
                                            iCount++;
                                            // Stops at the first hit, so a row is listed once for
                                            // this field however many of its lines name the job.
                                            break;
                                        }
                                    }
                                    if (iCount > 0)
                                    {
                                        szJobError = szJobError + szJobName + "(Job Template: Job Dependency)<br/>";
                                        iCount = 0;
                                    }
                                }
                                if (!string.IsNullOrEmpty(dRow["js_when_job_start"].ToString()))
                                {
                                    // Exact, case-sensitive comparison with the same row's
                                    // JOB_NAME column, not with the template name read above.
                                    if (dRow["js_when_job_start"].ToString().Equals(dRow["JOB_NAME"].ToString()))
                                    {
                                        szJobError = szJobError + szJobName + "(Job Template: Notify when Job starts)<br/>";
                                    }
                                }
                                if (!string.IsNullOrEmpty(dRow["js_when_job_abend"].ToString()))
                                {
                                    if (dRow["js_when_job_abend"].ToString().Equals(dRow["JOB_NAME"].ToString()))
                                    {
                                        szJobError = szJobError + szJobName + "(Job Template: Notify if structural error happens)<br/>";
                                    }
                                }
                                if (!string.IsNullOrEmpty(dRow["exit_code_handling"].ToString()))
                                {
                                    // Exit-code handling uses the same CRLF line split, but there
                                    // is no "OR" skip.
                                    szTemp1 = dRow["exit_code_handling"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string data in szTemp1)
                                    {
                                        szDeduceData = data;
                                        // Here the referenced job is the fifth token (index 4). A
                                        // line with fewer than five tokens throws into the catch.
                                        if (szDeduceData.Trim().Split(' ')[4].ToUpper().Equals(szMacroError))
                                        {
                                            iCounts++;
                                            break;
                                        }
                                    }
                                    if (iCounts > 0)
                                    {
                                        szJobError = szJobError + szJobName + "(Job Template: Exit code handling)<br/>";
                                        iCounts = 0;
                                    }
                                }
                            }
                        }
                        // The macro check runs even when no job row matched. In that case
                        // szMacroError is still empty and gets the upper-cased name here.
                        if (dsDependencies != null && dsDependencies.Tables.Count > 0 && dsDependencies.Tables[1].Rows.Count > 0)
                        {
                            szTemp = new string[0];
                            if (string.IsNullOrEmpty(szMacroError)) {
                                szMacroError = szName.ToUpper();
                            }
                            foreach (DataRow dRow in dsDependencies.Tables[1].Rows)
                            {
                                szJobName = dRow["MACRO"].ToString();
                                if (!string.IsNullOrEmpty(dRow["DEFINITION"].ToString()))
                                {
                                    szTemp = dRow["DEFINITION"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string data in szTemp)
                                    {
                                        szDeduceData = data;
                                        // The first token of each macro definition line is
                                        // compared case-insensitively with the name. The first hit
                                        // lists the macro once and moves on to the next macro.
                                        if (szDeduceData.Trim().Split(' ')[0].ToUpper().Equals(szMacroError))
                                        {
                                            szJobError = szJobError + szJobName + "(Macro: Job sequence)<br />";
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(szJobError))
                        {
                            // The "Unable to DELETE object" wording is also what the final prefix
                            // step looks for, so changing it here changes how the error is
                            // reported.
                            szJobError = "Unable to DELETE object '" + szName + "' because it is used in following objects:<br />" + szJobError;
                        }
                        // The deletes run only when no reference of any kind was found.
                        if (string.IsNullOrEmpty(szJobError))
                        {
                            // AJS_JOB rows are matched by name, so the name goes through
                            // L1000_EscapeSQLString inside the quoted literal. The int key used in
                            // the other deletes is concatenated directly.
                            szDBQuery.Append(" DELETE  FROM    [AJS_JOB] " + szNewLine);
                            szDBQuery.Append(" WHERE   [NAME] = '" + L1000_EscapeSQLString(szName) + "' " + szNewLine);
                            objDB.C1020_UpdateData(szDBQuery.ToString(), out OUT_szError);

                            // Each later delete runs only if the previous one reported no error.
                            // On a failure bRet stays false, and this method issues nothing to
                            // undo deletes that already ran.
                            if (string.IsNullOrEmpty(OUT_szError))
                            {
                                szDBQuery.Length = 0;
                                szDBQuery.Append(" DELETE FROM [AJS_JOB_SCHEDULE] " + szNewLine);
                                szDBQuery.Append(" WHERE [JOBPCKEY] = " + IN_iPCKey + szNewLine);
                                objDB.C1020_UpdateData(szDBQuery.ToString(), out OUT_szError);
                            }

                            if (string.IsNullOrEmpty(OUT_szError))
                            {
                                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully deleted from AJS_JOB_SCHEDULE");
                                // The builder is not cleared after the schedule delete, so this
                                // batch sends the schedule DELETE again followed by the template
                                // DELETE.
                                szDBQuery.Append(" DELETE FROM [AJS_JOB_TEMPLATE] " + szNewLine);
                                szDBQuery.Append(" WHERE [PCKEY] = " + IN_iPCKey + szNewLine);
                                objDB.C1020_UpdateData(szDBQuery.ToString(), out OUT_szError);

                                if (string.IsNullOrEmpty(OUT_szError))
                                {
                                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully deleted from AJS_JOB_TEMPLATE");
                                    bRet = true;
                                }
                            }
                        }
                        else
                        {
                         // The reference list becomes the error, and the method returns false with
                         // the template untouched.
                         OUT_szError = szJobError.ToString();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2060_DeleteJobDefinition");
            // Any exception, including a short token line or a failed query, ends the method with
            // false and the exception text.
            OUT_szError = ex.Message;
        }
        finally
        {
            szDBQuery = null;
            objDB = null;
        }
        // The substring test keeps the reference list readable without a prefix. Every other
        // non-empty error, for example "timeout", becomes "Error: timeout".
        if (!string.IsNullOrEmpty(OUT_szError) && !OUT_szError.Contains("Unable to DELETE object"))
        {
            OUT_szError = "Error: " + OUT_szError;
        }

        return bRet;
    }

    /// <summary>
    /// Renames the template and rewrites references to it in job templates and macros. It returns
    /// false, with nothing changed, when the key is not positive, the new name is empty, or another
    /// template already uses the name. When references were rewritten, it returns true but also
    /// puts a notice listing them in OUT_szError, so callers must read the bool and the text
    /// together. OUT_szModifiedTime receives the stored modify_time formatted by L1140_FormatDate.
    /// </summary>
    public bool L2060_RenameJobDefinition(int IN_iPCKey, string IN_szNewJobName, string IN_szOwner, out string OUT_szModifiedTime, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2060_RenameJobDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewJobName", IN_szNewJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szOwner", IN_szOwner);

        DBOperation objDB;
        StringBuilder szDBQuery = null;
        StringBuilder szMacroQuery = null;
        DataSet dsDependencies;
        bool bRet = false;
        int iJobCount;
        int iCount = 0;
        string[] szTemp;
        string[] szTemp1;
        string[] szTemp2;
        string[] szParts;
        string szNewLine = "\r\n";
        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        string szChangedName = string.Empty;
        string szDependencyName = string.Empty;
        string szJobName = string.Empty;
        string szDeduceData;
        string szJobMessage = string.Empty;
        string szMatch1, szMatch2;
        szMatch1 = string.Empty;
        szMatch2 = string.Empty;
        string szMatch3 = string.Empty;
        string szMatch4 = string.Empty;
        string szNewMacroDef = string.Empty;
        try
        {
            if (IN_iPCKey > 0 && !string.IsNullOrEmpty(IN_szNewJobName))
            {
                objDB = new DBOperation(out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    szDBQuery = new StringBuilder();
                    szMacroQuery = new StringBuilder();
                    // The count leaves out the template's own key, so saving under its current
                    // name is not treated as a clash with itself.
                    szDBQuery.Append(" SELECT  Count(1) " + szNewLine);
                    szDBQuery.Append(" FROM    [AJS_JOB_TEMPLATE] " + szNewLine);
                    szDBQuery.Append(" WHERE   [name] = '" + L1000_EscapeSQLString(IN_szNewJobName) + "' " + szNewLine);
                    szDBQuery.Append(" AND     [pckey] <> " + IN_iPCKey + szNewLine);
                    iJobCount = Convert.ToInt32(objDB.C1030_GetValue(szDBQuery.ToString(), out OUT_szError).ToString());
                    szDBQuery.Length = 0;
                    // Any other template with the wanted name blocks the rename before anything is
                    // written, with the message set in the else branch.
                    if (!(iJobCount > 0))
                    {
                        szDBQuery.Append(" SELECT  [NAME] " + szNewLine);
                        szDBQuery.Append(" FROM    [AJS_JOB_TEMPLATE] " + szNewLine);
                        szDBQuery.Append(" WHERE   [PCKEY] = " + IN_iPCKey + szNewLine);
                        // The old name must be read before any update, because both the reference
                        // search and the REPLACE patterns are built from it.
                        szDependencyName = objDB.C1030_GetValue(szDBQuery.ToString(), out OUT_szError).ToString();

                        dsDependencies = new DataSet();
                        dsDependencies = L2110_GetDependencyJobs(szDependencyName, out OUT_szError);

                        szDBQuery.Length = 0;

                        // When neither table has rows, the rewrite batch is skipped and only the
                        // template itself is renamed below.
                        if (dsDependencies != null && dsDependencies.Tables.Count > 0 && (dsDependencies.Tables[0].Rows.Count > 0 || dsDependencies.Tables[1].Rows.Count > 0))
                        {
                            szTemp = new string[0];
                            szTemp1 = new string[0];

                            if (dsDependencies.Tables[0].Rows.Count > 0)
                            {
                                szTemp2 = new string[0];
                                foreach (DataRow dRow in dsDependencies.Tables[0].Rows)
                                {
                                    // Reassigned on each row with the same value: the old name
                                    // upper-cased, which the job-row comparisons and the WHERE
                                    // clauses below use.
                                    szChangedName = szDependencyName.ToUpper();
                                    szJobName = dRow["NAME"].ToString();
                                    // Example: old name "Nightly" and new "Daily2" give szMatch1
                                    // "Run Job NIGHTLY " → "Run Job Daily2 " and szMatch3 "Run Job
                                    // If Dependent Job NIGHTLY " → "Run Job If Dependent Job
                                    // Daily2 ". The trailing space keeps "NIGHTLY_B" from
                                    // matching. These strings are set only inside this loop, so
                                    // they stay empty when only macro rows exist.
                                    szMatch1 = "Run Job " + szChangedName + " ";
                                    szMatch2 = "Run Job " + IN_szNewJobName + " ";
                                    szMatch3 = "Run Job If Dependent Job " + szChangedName + " ";
                                    szMatch4 = "Run Job If Dependent Job " + IN_szNewJobName + " ";
                                    if (!string.IsNullOrEmpty(dRow["JOB_DEPENDENCY"].ToString()))
                                    {
                                        szTemp = dRow["JOB_DEPENDENCY"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (string data in szTemp)
                                        {
                                            szDeduceData = data;
                                            // These job-row scans use the same token positions as
                                            // the delete check. Here they only build the notice
                                            // text; the actual changes are made by the SQL batch.
                                            if (!szDeduceData.Equals("OR") && szDeduceData.Trim().Split(' ')[5].ToUpper().Equals(szChangedName))
                                            {
                                                szJobMessage = szJobMessage + szJobName + "(Job Template: Job Dependency)<br/>";
                                                break;
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(dRow["JS_WHEN_JOB_START"].ToString()))
                                    {
                                        if (dRow["JS_WHEN_JOB_START"].ToString().ToUpper().Equals(szChangedName))
                                        {
                                            szJobMessage = szJobMessage + szJobName + "(Job Template: Notify when Job starts)<br/>";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(dRow["JS_WHEN_JOB_ABEND"].ToString()))
                                    {
                                        if (dRow["JS_WHEN_JOB_ABEND"].ToString().ToUpper().Equals(szChangedName))
                                        {
                                            szJobMessage = szJobMessage + szJobName + "(Job Template: Notify if structural error happens)<br/>";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(dRow["exit_code_handling"].ToString()))
                                    {
                                        szTemp1 = dRow["exit_code_handling"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (string data in szTemp1)
                                        {
                                            szDeduceData = data;
                                            if (szDeduceData.Trim().Split(' ')[4].ToUpper().Equals(szChangedName))
                                            {
                                                szJobMessage = szJobMessage + szJobName + "(Job Template: Exit code handling)<br />";
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            if (dsDependencies.Tables[1].Rows.Count > 0)
                            {
                                // If table 0 had no rows, szChangedName is still empty here, so it
                                // takes the stored name as it is, without upper-casing. The macro
                                // comparison below ignores case either way.
                                if (string.IsNullOrEmpty(szChangedName))
                                {
                                    szChangedName = szDependencyName;
                                }
                                // Every line of each macro definition is rebuilt into
                                // szNewMacroDef, whether it matches or not, so the whole
                                // definition can be written back.
                                foreach (DataRow dRow in dsDependencies.Tables[1].Rows)
                                {
                                    if (!string.IsNullOrEmpty(dRow["DEFINITION"].ToString()))
                                    {
                                        szTemp2 = dRow["DEFINITION"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                        szJobName = dRow["MACRO"].ToString();
                                        foreach (string data in szTemp2)
                                        {
                                            szDeduceData = data;
                                            szParts = new string[0];
                                            // Split without RemoveEmptyEntries keeps empty tokens,
                                            // so runs of spaces inside a line survive the Join.
                                            // Only leading and trailing spaces are lost to Trim.
                                            szParts = szDeduceData.Trim().Split(' ');
                                            // Only the first token is replaced, compared without
                                            // regard to case. Example: with old name "Nightly" and
                                            // new "Daily2", the line "NIGHTLY 10 x" becomes
                                            // "Daily2 10 x"; other lines are copied unchanged.
                                            if (szDeduceData.Trim().Split(' ')[0].Equals(szChangedName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                szParts[0] = IN_szNewJobName;
                                                iCount++;
                                            }
                                            // Lines are rejoined with CRLF and no trailing
                                            // separator. Blank lines were already dropped by the
                                            // split, so they do not come back.
                                            if (!string.IsNullOrEmpty(szNewMacroDef)) {
                                                szNewMacroDef += "\r\n";
                                            }
                                            szNewMacroDef += string.Join(" ", szParts);
                                        }
                                        if (iCount > 0)
                                        {
                                            szJobMessage = szJobMessage + szJobName + "(Macro: Job sequence)<br />";
                                            iCount = 0;
                                        }
                                        // An UPDATE is queued for every macro row with a non-empty
                                        // definition, even when no line changed. The text is
                                        // escaped, and the row's PCKEY is concatenated.
                                        szMacroQuery.Append(" UPDATE [AJS_MACRO] SET [DEFINITION] ='" + L1000_EscapeSQLString(szNewMacroDef) + "'" + szNewLine);
                                        szMacroQuery.Append(" WHERE  [PCKEY] = " + dRow["PCKEY"] + szNewLine);
                                        // Cleared so the next macro's definition does not start
                                        // with this one's lines.
                                        szNewMacroDef = string.Empty;
                                    }
                                }
                            }
                            // All job-template rewrites and the queued macro updates go to the
                            // database in a single C1020_UpdateData call. These REPLACE statements
                            // apply to every template whose text contains the pattern, not only
                            // the rows returned in table 0.
                            szDBQuery.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + szNewLine);
                            // Dependency lines are rewritten through the "Run Job If Dependent
                            // Job" pattern (szMatch3 → szMatch4). The LIKE filter limits the
                            // update to rows containing that pattern.
                            szDBQuery.Append("         [JOB_DEPENDENCY] = REPLACE(CAST([JOB_DEPENDENCY] AS VARCHAR(MAX)),'" + L1000_EscapeSQLString(szMatch3) + "','" + L1000_EscapeSQLString(szMatch4) + "' ) " + szNewLine);
                            szDBQuery.Append(" WHERE   [JOB_DEPENDENCY] LIKE '%' + '" + L1000_EscapeSQLString(szMatch3) + "' + '%'" + szNewLine);
                            szDBQuery.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + szNewLine);
                            // The start and abend notification columns hold a bare job name, so
                            // they are overwritten whole where they equal szChangedName.
                            szDBQuery.Append("         [JS_WHEN_JOB_START] = '" + L1000_EscapeSQLString(IN_szNewJobName) + "'" + szNewLine);
                            szDBQuery.Append(" WHERE   [JS_WHEN_JOB_START] = '" + L1000_EscapeSQLString(szChangedName) + "'" + szNewLine);
                            szDBQuery.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + szNewLine);
                            szDBQuery.Append("         [JS_WHEN_JOB_ABEND] = '" + L1000_EscapeSQLString(IN_szNewJobName) + "'" + szNewLine);
                            szDBQuery.Append(" WHERE   [JS_WHEN_JOB_ABEND] = '" + L1000_EscapeSQLString(szChangedName) + "'" + szNewLine);
                            szDBQuery.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + szNewLine);
                            // Exit-code lines are rewritten through the shorter "Run Job" pattern
                            // (szMatch1 → szMatch2).
                            szDBQuery.Append("         [EXIT_CODE_HANDLING] = REPLACE(CAST([EXIT_CODE_HANDLING] AS VARCHAR(MAX)),'" + L1000_EscapeSQLString(szMatch1) + "','" + L1000_EscapeSQLString(szMatch2) + "' )" + szNewLine);
                            szDBQuery.Append(" WHERE   [EXIT_CODE_HANDLING] LIKE '%' + '" + L1000_EscapeSQLString(szMatch1) + "' + '%'" + szNewLine);
                            szDBQuery.Append(szMacroQuery.ToString());
                            objDB.C1020_UpdateData(szDBQuery.ToString(), out OUT_szError);
                            szDBQuery.Length = 0;
                        }

                        // OUT_szError holds the latest error from the dependency lookup or the
                        // rewrite batch. If either failed, the template keeps its old name and the
                        // method returns false.
                        if (string.IsNullOrEmpty(OUT_szError)) {
                            szDBQuery.Length = 0;
                            szDBQuery.Append(" UPDATE  [AJS_JOB_TEMPLATE]  SET " + szNewLine);
                            szDBQuery.Append("         [name]          = '" + L1000_EscapeSQLString(IN_szNewJobName) + "', " + szNewLine);
                            szDBQuery.Append("         [owner]         = '" + L1000_EscapeSQLString(IN_szOwner) + "', " + szNewLine);
                            // The timestamp is set on the server with GETDATE and read back below,
                            // so the caller sees the stored value rather than a local clock.
                            szDBQuery.Append("         [modify_time]   = GETDATE() " + szNewLine);
                            szDBQuery.Append(" WHERE   [pckey]         = " + IN_iPCKey + szNewLine);
                            objDB.C1020_UpdateData(szDBQuery.ToString(), out OUT_szError);
                            szDBQuery.Length = 0;
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully renamed the Job");

                            szDBQuery.Append(" SELECT  [modify_time] " + szNewLine);
                            szDBQuery.Append(" FROM    [AJS_JOB_TEMPLATE] " + szNewLine);
                            szDBQuery.Append(" WHERE   [pckey] = " + IN_iPCKey + " " + szNewLine);
                            OUT_szModifiedTime = objDB.C1030_GetValue(szDBQuery.ToString(), out OUT_szError).ToString();
                            // Only a non-empty value is passed to L1140_FormatDate; an empty
                            // result is returned as it is.
                            if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                            {
                                OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                            }

                            szDBQuery.Length = 0;
                            bRet = true;

                            if (!string.IsNullOrEmpty(szJobMessage))
                            {
                                // The notice overwrites OUT_szError while bRet stays true. It
                                // names the old name as read from the table, before the rename.
                                szJobMessage = "Object '" + szDependencyName + "' is used in following objects and will be renamed accordingly:<br/><br/>" + szJobMessage;
                                bRet = true;
                                OUT_szError = szJobMessage.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Unlike the delete method, this method adds no "Error: " prefix to any
                        // message.
                        OUT_szError = "There is already a job with this name ('" + IN_szNewJobName + "') ";
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: There is already a job with this name ('" + IN_szNewJobName + "') ");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2060_RenameJobDefinition");
            // An exception returns false with its message. Rewrites already sent in the batch are
            // not undone here.
            OUT_szError = ex.Message;
        }
        finally
        {
            szDBQuery = null;
            szMacroQuery = null;
            objDB = null;
        }

        return bRet;
    }
}
