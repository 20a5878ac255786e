/*
 * Calendar and job-template helpers on the shared Functions class, reading and writing the
 * AJS_CALENDAR and AJS_JOB_TEMPLATE tables through a new DBOperation per call and logging through
 * the shared objLog. A calendar rename first rejects a name held by another PCKEY, then collects
 * the objects that reference the old name, rewrites include and exclude lists by text replacement,
 * and only after that renames the row and reads back its modify time. The job-template path reads
 * a job's name, gathers what refers to it from two datasets, and fills a string.Format JSON
 * template with twelve values. SQL text is built by concatenation, with string values passed
 * through L1000_EscapeSQLString and integer keys appended directly.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web;


public partial class Functions
{
    #region L2420_RenameCalendarDefinition
    /// <summary>
    /// Renames the calendar definition
    /// </summary>
    /// <param name="IN_iPCKey">PCKEY of the calendar</param>
    /// <param name="IN_szNewCalendarName">Proposed name of the calendar</param>
    /// <param name="OUT_szModifiedTime">Modified time of the calendar</param>
    /// <param name="OUT_szError">Error message, if any</param>
    /// <returns>true or false</returns>
    public bool L2420_RenameCalendarDefinition(int IN_iPCKey, string IN_szNewCalendarName, out string OUT_szModifiedTime, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2420_RenameCalendarDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewCalendarName", IN_szNewCalendarName);
        DBOperation objDBOperation;
        StringBuilder objSQL;
        DataSet objDtset = new DataSet();
        bool blnIsRenameSuccessful = false;
        int iCount = 0;
        string strDependentJobs = string.Empty;
        string strNL = "\r\n";
        OUT_szError = string.Empty;
        string strOldName = string.Empty;
        string strCalendarName = string.Empty;
        DataRow _dr;
        string strDependentTables = string.Empty;
        OUT_szModifiedTime = string.Empty;

        try
        {
            // A nonpositive key or an empty name skips all work, and the method returns false with
            // OUT_szError left empty.
            if (IN_iPCKey > 0 && !string.IsNullOrEmpty(IN_szNewCalendarName))
            {
                // If the connection object reports an error here, nothing else runs and the method
                // returns false with that message in OUT_szError.
                objDBOperation = new DBOperation(out OUT_szError);

                if (string.IsNullOrEmpty(OUT_szError))
                {
                    //Check whether a dup name exists for the renamed calendar
                    objSQL = new StringBuilder();

                    // Counts rows that already hold the new name under a different PCKEY, so
                    // renaming a calendar to its current name is not treated as a duplicate.
                    objSQL.Append(" SELECT  Count(1) " + strNL);
                    objSQL.Append(" FROM    [AJS_CALENDAR] " + strNL);
                    objSQL.Append(" WHERE   [name] = '" + L1000_EscapeSQLString(IN_szNewCalendarName) + "' " + strNL);
                    objSQL.Append(" AND     [pckey] <> " + IN_iPCKey + strNL);

                    iCount = Convert.ToInt32(objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError).ToString());
                    objSQL.Length = 0;
                    if (!(iCount > 0))
                    {
                        // The current name is fetched before any update, because it is the text
                        // searched for in the lists and the name shown in the dependency message.
                        objSQL.Append(" SELECT  [name] " + strNL);
                        objSQL.Append(" FROM    [AJS_CALENDAR] " + strNL);
                        objSQL.Append(" WHERE   [PCKEY] = " + IN_iPCKey + strNL);

                        strOldName = objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError).ToString();

                        // Rows from L2390_GetDependencyCalendar are read below through their name,
                        // include_list, exclude_list and CALENDAR_NAME columns; the error it
                        // reports is overwritten by the next database call.
                        objDtset = L2390_GetDependencyCalendar(strOldName, out OUT_szError);

                        objSQL.Length = 0;
                        if (objDtset != null && objDtset.Tables.Count > 0 && objDtset.Tables[0].Rows.Count > 0)
                        {
                            strCalendarName = strOldName.ToUpper();
                            foreach (DataRow _drCalendar in objDtset.Tables[0].Rows)
                            {
                                _dr = _drCalendar;
                                // The dependent's name is HTML-encoded because the collected list
                                // is returned as HTML with <br /> separators.
                                strDependentTables = HttpUtility.HtmlEncode(_dr["name"].ToString());

                                // A row is listed once for each list that contains the calendar
                                // name as a substring, so the same object can appear twice, once
                                // marked Include and once Exclude.
                                if (!_dr["include_list"].ToString().Equals(string.Empty))
                                {
                                    if (_dr["include_list"].ToString().IndexOf(_dr["CALENDAR_NAME"].ToString()) > -1)
                                    {
                                        strDependentJobs = strDependentJobs + strDependentTables + "(Calendar: Include)" + "<br />";
                                    }
                                }
                                if (!_dr["exclude_list"].ToString().Equals(string.Empty))
                                {
                                    if (_dr["exclude_list"].ToString().IndexOf(_dr["CALENDAR_NAME"].ToString()) > -1)
                                    {
                                        strDependentJobs = strDependentJobs + strDependentTables + "(Calendar: Exclude)" + "<br />";
                                    }
                                }
                            }
                        }
                        // Both UPDATE statements go to the database in one batch through a single
                        // C1020_UpdateData call. REPLACE swaps every occurrence of the old name
                        // text inside each list, and the LIKE filter limits the update to rows
                        // whose list contains it; e.g. old 'HOL' and new 'HOLIDAYS' turn
                        // 'HOL\r\nWKND' into 'HOLIDAYS\r\nWKND'. The cast to VARCHAR(MAX) gives
                        // REPLACE a plain string type to work on.
                        objSQL.Append(" UPDATE  [AJS_CALENDAR] SET " + strNL);
                        objSQL.Append("         [include_list]    = REPLACE(CAST([include_list] AS VARCHAR(MAX)),'" + L1000_EscapeSQLString(strOldName) + "','" + L1000_EscapeSQLString(IN_szNewCalendarName) + "' ) " + strNL);
                        objSQL.Append(" WHERE   [include_list] LIKE '%" + L1000_EscapeSQLString(strOldName) + "%'" + strNL);
                        objSQL.Append(" UPDATE  [AJS_CALENDAR] SET " + strNL);
                        objSQL.Append("         [exclude_list]    = REPLACE(CAST([exclude_list] AS VARCHAR(MAX)),'" + L1000_EscapeSQLString(strOldName) + "','" + L1000_EscapeSQLString(IN_szNewCalendarName) + "' ) " + strNL);
                        objSQL.Append(" WHERE   [exclude_list] LIKE '%" + L1000_EscapeSQLString(strOldName) + "%'" + strNL);
                        objDBOperation.C1020_UpdateData(objSQL.ToString(), out OUT_szError);
                        objSQL.Length = 0;
                        // The calendar row itself is renamed only when the list rewrite reported
                        // no error, so a failed list update leaves the old name in place and the
                        // method returns false.
                        if (string.IsNullOrEmpty(OUT_szError))
                        {
                            objSQL.Length = 0;
                            //update the calendar name
                            objSQL.Append(" UPDATE  [AJS_CALENDAR]  SET " + strNL);
                            objSQL.Append("         [name]         = '" + L1000_EscapeSQLString(IN_szNewCalendarName) + "', " + strNL);
                            objSQL.Append("         [modify_time]   = GETDATE() " + strNL);
                            objSQL.Append(" WHERE   [pckey]         = " + IN_iPCKey + strNL);

                            objDBOperation.C1020_UpdateData(objSQL.ToString(), out OUT_szError);
                            objSQL.Length = 0;

                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully renamed the Calendar");

                            // Reads back the stored modify_time so the caller gets the database's
                            // own timestamp, passed through L1140_FormatDate when it is not empty.
                            objSQL.Append(" SELECT  [modify_time] " + strNL);
                            objSQL.Append(" FROM    [AJS_CALENDAR] " + strNL);
                            objSQL.Append(" WHERE   [pckey] = " + IN_iPCKey + " " + strNL);

                            OUT_szModifiedTime = objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError).ToString();
                            if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                            {
                                OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                            }
                            objSQL.Length = 0;
                            blnIsRenameSuccessful = true;
                            // When dependents exist, OUT_szError carries an informational HTML
                            // message even though the method returns true, so callers must test
                            // the return value to tell success from failure.
                            if (!String.IsNullOrEmpty(strDependentJobs))
                            {
                                strDependentJobs = "Object '" + HttpUtility.HtmlEncode(strOldName) + "' is used in following objects and will be renamed accordingly:<br/><br/>" + strDependentJobs;
                                blnIsRenameSuccessful = true;
                                OUT_szError = strDependentJobs.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Duplicate name: the method returns false. The name is HTML-encoded in
                        // the user message but written raw to the log.
                        OUT_szError = "There is already an CALENDAR with this name ('" + HttpUtility.HtmlEncode(IN_szNewCalendarName) + "') ";

                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: There is already an calendar with this name ('" + IN_szNewCalendarName + "') ");


                    }
                }
            }
        }
        catch (Exception Ex)
        {
            // Exceptions are logged and their message replaces OUT_szError. The flag returned is
            // whatever had been reached, which is false until the rename has completed.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Ex, "Error in L2420_RenameCalendarDefinition");
            OUT_szError = Ex.Message;
        }
        finally
        {
            objSQL = null;
            objDBOperation = null;
        }
        return blnIsRenameSuccessful;
    }


    #endregion

    #region L2430_CheckDuplicateCalendarName
    /// <summary>
    /// Checks whether the calendar name already exists
    /// </summary>
    /// <param name="IN_szCalendarName">Name of the calendar</param>
    /// <param name="IN_iPCKey">PCKEY of the calendar</param>
    /// <param name="OUT_szError">Error message, if any</param>
    /// <returns>true or false</returns>
    public bool L2430_CheckDuplicateCalendarName(string IN_szCalendarName, int IN_iPCKey, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2430_CheckDuplicateCalendarName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szCalendarName", IN_szCalendarName.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        DBOperation objDBOperation;
        StringBuilder objSQL;
        bool blnIsDuplicate = false;
        OUT_szError = string.Empty;
        int iDuplicate;
        string strNL = "\r\n";
        try
        {
            // A null or empty name returns false, meaning no duplicate, without querying.
            if (!string.IsNullOrEmpty(IN_szCalendarName))
            {
                objDBOperation = new DBOperation(out OUT_szError);
                objSQL = new StringBuilder();
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    objSQL.Append(" SELECT  Count(1) " + strNL);
                    objSQL.Append(" FROM    [AJS_CALENDAR] " + strNL);
                    // The name is trimmed before the comparison, so ' Main ' is checked as 'Main'.
                    objSQL.Append(" WHERE   [NAME] = '" + L1000_EscapeSQLString(IN_szCalendarName.Trim()) + "'" + strNL);
                    // A positive key excludes the calendar's own row, for an edit. Zero or a
                    // negative key counts every row, for a new calendar.
                    if (IN_iPCKey > 0)
                    {
                        objSQL.Append(" AND   [PCKEY] <> " + IN_iPCKey + strNL);
                    }

                    // The COUNT scalar is converted to an int, and any count above zero marks a
                    // duplicate.
                    iDuplicate = Convert.ToInt32(objDBOperation.C1030_GetValue(objSQL.ToString(), out OUT_szError));
                    if (iDuplicate > 0)
                        blnIsDuplicate = true;
                }
            }
        }
        catch (Exception Ex)
        {
            // Exceptions are only logged: OUT_szError keeps its last value and the method returns
            // false, reporting no duplicate.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Ex, "Error in L2430_CheckDuplicateCalendarName");
        }
        finally
        {
            objDBOperation = null;
            objSQL = null;
        }
        return blnIsDuplicate;
    }


    #endregion

    #region L2440_ApplyQueueEngineLicense
    public bool L2440_ApplyQueueEngineLicense(string IN_szServer, string IN_szLicense, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2440_ApplyQueueEngineLicense");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szServer", IN_szServer);
        // The license key is logged only as asterisks, or as empty when none was given, so its
        // text never reaches the log.
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szLicenseKey", string.IsNullOrEmpty(IN_szLicense) ? string.Empty : "********");
       bool blnSuccess = false;
        OUT_szError = string.Empty;
        return blnSuccess;
    }

    #endregion

    /// <summary>
    /// Builds a JSON object describing which objects refer to the job template with this PCKEY and
    /// which data refers back from it. Returns an empty string if any step throws.
    /// </summary>
    public string L2110_GetDependedJobListAsJson(int IN_iPCKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2110_GetDependentJobListAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        string strDependentJobsJson = string.Empty;
        string strError = string.Empty;
        // strNL is empty here, unlike in the other methods. Each SQL fragment starts with a space,
        // so the statement still parses.
        string strNL = string.Empty;
        string strName = string.Empty;
        string strJobName = string.Empty;
        string strDependedJobs = string.Empty;
        string strDepMacros = string.Empty;
        string strAlertsList = string.Empty;
        string strQueueList = string.Empty;
        bool blnHasDepJobs = false;
        bool blnHasDepMacros = false;
        bool blnHasMonitoredJobsList = false;
        bool blnHasDepedMacros = false;
        bool blnHasAlertsList = false;
        bool blnHasQueueList = false;

        try
        {

            DBOperation objDBOperation = new DBOperation(out strError);
            StringBuilder objSQL = new StringBuilder();
            DataSet objDsDependencyDetails = new DataSet();
            DataSet objDsDepedentDetails = new DataSet();

            List<string> lstDependentJobList = new List<string>();
            List<string> lstDepedJobList = new List<string>();

            objSQL.Append(" SELECT  [NAME] " + strNL);
            objSQL.Append(" FROM    [AJS_JOB_TEMPLATE] " + strNL);
            objSQL.Append(" WHERE   [PCKEY] = " + IN_iPCKey + strNL);

            // The job name fetched here feeds the JSON JOB_NAME field and, uppercased, every
            // comparison below.
            strName = objDBOperation.C1030_GetValue(objSQL.ToString(), out strError).ToString();
            objSQL.Length = 0;

            // objSQL is reused as a string.Format template: literal JSON braces are doubled as {{
            // and }}, and {0} to {11} are filled in at the end.
            objSQL.Append("{{");
            // The job name is JavaScript-encoded for the JSON string, and its braces are then
            // doubled so string.Format emits them literally instead of reading them as
            // placeholders; e.g. 'A{1}' becomes 'A{{1}}' and comes out as 'A{1}'.
            objSQL.Append("\"JOB_NAME\":\"" + HttpUtility.JavaScriptStringEncode(strName).Replace("{", "{{").Replace("}", "}}") + "\",");
            objSQL.Append("\"DEPENDENCY_JOBS\":[{0}],");
            objSQL.Append("\"HAS_DEPENDENCY_JOB_TEMPLATE\":{1},");
            objSQL.Append("\"DEPENDENCY_MACROS\":[{2}],");
            objSQL.Append("\"HAS_DEPENDENCY_MACROS\":{3},");
            objSQL.Append("\"DEPENDED_JOBS\":[{4}],");
            objSQL.Append("\"HAS_DEPENDED_JOB_TEMPLATE\":{5},");
            objSQL.Append("\"DEPENDED_MACROS\":[{6}],");
            objSQL.Append("\"HAS_DEPENDED_MACROS\":{7},");
            objSQL.Append("\"ALERTS\":[{8}],");
            objSQL.Append("\"HAS_ALERTS\":{9},");
            objSQL.Append("\"QUEUE\":[{10}],");
            objSQL.Append("\"HAS_QUEUE\":{11}");
            objSQL.Append("}}");


            // The name is uppercased because every referring value below is uppercased before
            // comparison, so the matches ignore case.
            strName = strName.ToUpper();
            if (!string.IsNullOrEmpty(strName))
            {
                // Both lookups are skipped for an empty name. The datasets then stay empty, and
                // the JSON carries empty arrays and false flags.
                objDsDependencyDetails = L2110_GetDependencyJobs(strName, out strError);
                objDsDepedentDetails = L2110_GetDependedJobs(IN_iPCKey, strName);
            }

            if (objDsDepedentDetails != null && objDsDepedentDetails.Tables.Count > 0 && objDsDepedentDetails.Tables[0].Rows.Count > 0)
            {
                // L2110_GetDependedJobsList returns four strings that are placed unchanged between
                // brackets in the template, so each must already be a comma-separated list of JSON
                // values.
                strDependedJobs = L2110_GetDependedJobsList(objDsDepedentDetails, out strDepMacros, out strAlertsList, out strQueueList);
            }

            if (objDsDependencyDetails != null)
            {
                if (objDsDependencyDetails.Tables.Count > 0)
                {
                    // Every table of the dependency dataset is scanned. The checks that apply
                    // depend on which columns a table has, so job rows and macro rows share this
                    // loop.
                    foreach (DataTable _dt in objDsDependencyDetails.Tables)
                    {
                        foreach (DataRow _dr in _dt.Rows)
                        {
                            // Tables with a JOB_NAME column take the display name from NAME, and
                            // tables with MACRO take it from MACRO. A table with neither keeps the
                            // name from the previous row.
                            if (_dt.Columns.Contains("JOB_NAME"))
                            {
                                strJobName = _dr["NAME"].ToString();
                            }
                            else if (_dt.Columns.Contains("MACRO"))
                            {
                                strJobName = _dr["MACRO"].ToString();
                            }

                            string strDepJobsList;
                            if (_dt.Columns.Contains("job_dependency"))
                            {
                                if (!String.IsNullOrEmpty(_dr["job_dependency"].ToString()))
                                {
                                    strDepJobsList = _dr["job_dependency"].ToString();
                                    // job_dependency is split into CRLF lines. A line that is
                                    // exactly 'OR' is skipped; in every other line the sixth
                                    // space-separated token is compared with the job name, e.g. 'a
                                    // b c d e JOBX' matches job JOBX. A line with fewer than six
                                    // tokens throws and ends in the catch with an empty result.
                                    // The break adds each row at most once.
                                    string[] strDependency = strDepJobsList.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string strDepJobsLine in strDependency)
                                    {
                                        string strDepJobNames = strDepJobsLine;
                                        if (!strDepJobNames.Equals("OR") && strDepJobNames.Trim().Split(' ')[5].ToUpper().Equals(strName))
                                        {
                                            lstDependentJobList.Add("\"" + HttpUtility.JavaScriptStringEncode(strJobName) + " in 'Job Dependency'\"");
                                            break;
                                        }
                                    }
                                }
                            }

                            if (_dt.Columns.Contains("js_when_job_start"))
                            {
                                if (!string.IsNullOrEmpty(_dr["js_when_job_start"].ToString()))
                                {
                                    // A start notification matches only when the whole field
                                    // equals the job name, ignoring case.
                                    if (_dr["js_when_job_start"].ToString().ToUpper().Equals(strName))
                                    {
                                        lstDependentJobList.Add("\"" + HttpUtility.JavaScriptStringEncode(strJobName) + " in 'Notify When Job Starts'\"");
                                    }
                                }
                            }


                            if (_dt.Columns.Contains("js_when_job_abend"))
                            {
                                if (!string.IsNullOrEmpty(_dr["js_when_job_abend"].ToString()))
                                {
                                    // The same whole-field comparison is applied to the abend
                                    // notification field.
                                    if (_dr["js_when_job_abend"].ToString().ToUpper().Equals(strName))
                                    {
                                        lstDependentJobList.Add("\"" + HttpUtility.JavaScriptStringEncode(strJobName) + " in 'Notify If Structural Error Happens'\"");
                                    }
                                }
                            }

                            if (_dt.Columns.Contains("exit_code_handling"))
                            {
                                if (!String.IsNullOrEmpty(_dr["exit_code_handling"].ToString()))
                                {
                                    strDepJobsList = _dr["exit_code_handling"].ToString();
                                    string[] strDependency = strDepJobsList.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string strDepJobsLine in strDependency)
                                    {
                                        string strDepJobNames = strDepJobsLine;
                                        // Exit code handling uses the same CRLF split and one
                                        // entry per row, but takes the fifth token (index 4) and
                                        // skips no 'OR' lines. A line with fewer than five tokens
                                        // throws in the same way.
                                        if (strDepJobNames.Trim().Split(' ')[4].ToUpper().Equals(strName))
                                        {
                                            lstDependentJobList.Add("\"" + HttpUtility.JavaScriptStringEncode(strJobName) + " in 'Exit Code Handling'\"");
                                            break;
                                        }
                                    }
                                }
                            }

                            if (_dt.Columns.Contains("DEFINITION"))
                            {
                                if (!string.IsNullOrEmpty(_dr["DEFINITION"].ToString()))
                                {
                                    strDepJobsList = _dr["DEFINITION"].ToString();
                                    string[] strDependency = strDepJobsList.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string strDepJobsLine in strDependency)
                                    {
                                        // A macro DEFINITION refers to the job when a line's first
                                        // token is the job name. Matches go to the list emitted as
                                        // DEPENDENCY_MACROS, quoted and encoded but without a
                                        // context suffix.
                                        if (strDepJobsLine.Trim().Split(' ')[0].ToUpper().Equals(strName))
                                        {
                                            lstDepedJobList.Add("\"" + HttpUtility.JavaScriptStringEncode(strJobName) + "\"");
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            if (lstDependentJobList.Count > 0)
            {
                blnHasDepJobs = true;
                // Only the dependency-job list is sorted; the macro list keeps table and row
                // order.
                lstDependentJobList.Sort();
            }

            if (lstDepedJobList.Count > 0)
            {
                blnHasDepMacros = true;
            }
            // Each HAS_* flag simply records whether the matching list is non-empty.
            if (!string.IsNullOrEmpty(strDependedJobs))
            {
                blnHasMonitoredJobsList = true;
            }
            if (!string.IsNullOrEmpty(strDepMacros))
            {
                blnHasDepedMacros = true;
            }
            if (!string.IsNullOrEmpty(strAlertsList))
            {
                blnHasAlertsList = true;
            }
            if (!string.IsNullOrEmpty(strQueueList))
            {
                blnHasQueueList = true;
            }
            // Arguments follow the template order: {0}/{1} dependency jobs, {2}/{3} dependency
            // macros, {4}/{5} depended jobs, {6}/{7} depended macros, {8}/{9} alerts, {10}/{11}
            // queue. bool.ToString gives 'True' or 'False', which is lowered to JSON literals.
            // Only the queue list has its backslashes doubled.
            strDependentJobsJson = string.Format(objSQL.ToString(),
                            string.Join(",", lstDependentJobList.ToArray()), blnHasDepJobs.ToString().ToLower(),
                            string.Join(",", lstDepedJobList.ToArray()), blnHasDepMacros.ToString().ToLower(),
                            strDependedJobs, blnHasMonitoredJobsList.ToString().ToLower(),
                            strDepMacros, blnHasDepedMacros.ToString().ToLower(),
                            strAlertsList, blnHasAlertsList.ToString().ToLower(),
                            strQueueList.Replace(@"\", @"\\"), blnHasQueueList.ToString().ToLower());
        }
        catch (Exception Ex)
        {
            // Any failure, including a short dependency line, is logged and returns the initial
            // empty string, never partial JSON.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Ex, "Error in L2110_GetDependentJobListAsJson");
        }
        return strDependentJobsJson;
    }

    /// <summary>
    /// Returns the job template row that matches both name and PCKEY, but only if it has at least
    /// one of the listed dependency, notification, limit, queue or alert settings; otherwise the
    /// result table is empty.
    /// </summary>
    public DataSet L2110_GetDependedJobs(int IN_iPCKey, string IN_szJobName)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2110_GetDependedJobs");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        DataSet objDtset = new DataSet();
        StringBuilder objSQL = new StringBuilder();
        DBOperation objDBOperation;
        try
        {
            string strNL;
              string strError = string.Empty;
           strNL = "\r\n";
            objDBOperation = new DBOperation(out strError);

            // An empty name skips the query and returns a DataSet with no tables, which the JSON
            // builder treats as no depended data.
            if (!string.IsNullOrEmpty(IN_szJobName))
            {
                objSQL.Append(" SELECT\t    T1.[NAME], T1.[PCKEY], T1.[QUEUES],T1.[ALERT_WHEN_RUNS_OVER_LIMIT],T1.[ALERT_WHEN_JOB_LATE], " + strNL);
                objSQL.Append("              T1.[NOTIFY_WHEN_RUNS_OVER_LIMIT],T1.[JOB_LATE_LIMIT],T1.[JOB_START_LATE_LIMIT],T1.[JOB_END_LATE_LIMIT], " + strNL);
                objSQL.Append("              T1.[ALERT_WHEN_JOB_START_LATE],T1.[ALERT_WHEN_JOB_END_LATE],T1.[ALERT_WHEN_FILE_DEP_CHECK_1ST_UNMET], " + strNL);
                objSQL.Append("              T1.[ALERT_WHEN_FILE_DEP_CHECK_1ST_FAILS],T1.[ALERT_WHEN_FILE_DEP_CHECK_SATISFIED],T1.[JOB_DEPENDENCY], " + strNL);
                objSQL.Append("              T1.[ALERT_WHEN_JOB_DEP_CHECK_1ST_UNMET],T1.[ALERT_WHEN_JOB_DEP_CHECK_1ST_FAILS],T1.[ALERT_WHEN_JOB_DEP_CHECK_SATISFIED], " + strNL);
                objSQL.Append("              T1.[ALERT_WHEN_ODBC_DEP_CHECK_1ST_UNMET],T1.[ALERT_WHEN_ODBC_DEP_CHECK_1ST_FAILS],T1.[ALERT_WHEN_ODBC_DEP_CHECK_SATISFIED], " + strNL);
                objSQL.Append("              T1.[ALERT_WHEN_JOB_START],T1.[ALERT_WHEN_JOB_ABEND], " + strNL);
                objSQL.Append("              T1.[JS_WHEN_JOB_START], T1.[JS_WHEN_JOB_ABEND], T1.[EXIT_CODE_HANDLING], " + strNL);
                objSQL.Append("              T1.[NOTIFY_WHEN_JOB_START], T1.[NOTIFY_WHEN_JOB_ABEND] " + strNL);
                objSQL.Append(" FROM\t        [AJS_JOB_TEMPLATE] AS T1 " + strNL);
                objSQL.Append(" WHERE\t\t( (" + strNL);
                // Flag columns are compared with the string 'true'.
                objSQL.Append("     (T1.[USE_JOB_DEPENDENCY] =\t'true' ) " + strNL);
                objSQL.Append("     OR " + strNL);
                objSQL.Append("     (T1.[NOTIFY_WHEN_JOB_START] = 'true' )" + strNL);
                objSQL.Append("     OR " + strNL);
                objSQL.Append("     (T1.[NOTIFY_WHEN_JOB_ABEND] = 'true' )" + strNL);
                objSQL.Append("     OR " + strNL);
                objSQL.Append("     (T1.[EXIT_CODE_HANDLING] IS NOT NULL)" + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[NOTIFY_WHEN_RUNS_OVER_LIMIT] =   'true' ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[JOB_LATE_LIMIT]  =   'true' ) " + strNL);
                objSQL.Append("     OR " + strNL);
                objSQL.Append("     (T1.[JOB_START_LATE_LIMIT]  =   'true' ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[JOB_END_LATE_LIMIT]    =   'true' ) " + strNL);
                objSQL.Append("      OR " + strNL);
                // In LIKE, _ matches any single character, so this holds for any QUEUES value
                // containing '&QM' followed by at least one more character.
                objSQL.Append("     (T1.[QUEUES] LIKE '%&QM_%' ) " + strNL);
                objSQL.Append("      OR " + strNL);
                // Each alert text column counts only when it is neither NULL nor empty.
                objSQL.Append("     (T1.[alert_when_file_dep_check_1st_fails] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_file_dep_check_1st_fails] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_file_dep_check_1st_unmet] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_file_dep_check_1st_unmet] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_file_dep_check_satisfied] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_file_dep_check_satisfied] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_job_dep_check_1st_fails] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_job_dep_check_1st_fails] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_job_dep_check_1st_unmet] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_job_dep_check_1st_unmet] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_job_dep_check_satisfied] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_job_dep_check_satisfied] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_odbc_dep_check_1st_fails] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_odbc_dep_check_1st_fails] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_odbc_dep_check_1st_unmet] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_odbc_dep_check_1st_unmet] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("      OR " + strNL);
                objSQL.Append("     (T1.[alert_when_odbc_dep_check_satisfied] IS NOT NULL " + strNL);
                objSQL.Append("      AND T1.[alert_when_odbc_dep_check_satisfied] != '' " + strNL);
                objSQL.Append("     ) " + strNL);
                objSQL.Append("     ) " + strNL);
                // The surrounding parentheses make the name and key conditions apply to the whole
                // OR group, not only to its last term.
                objSQL.Append("     AND T1.[NAME] = '" + L1000_EscapeSQLString(IN_szJobName) + "' " + strNL);
                objSQL.Append("     AND T1.[PCKEY] =" + IN_iPCKey + strNL);
                objSQL.Append("     ) " + strNL);

                // Only the DataSet is returned, and the query error string stays local. After an
                // exception, callers receive the empty DataSet created at the start.
                objDtset = objDBOperation.C1010_GetData(objSQL.ToString(), out strError);
            }
        }
        catch (Exception Ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Ex, "Error in L2110_GetDependedJobs");
        }
        finally
        {
            // The builder is cleared in finally whether or not the query ran.
            objSQL.Length = 0;
            objDBOperation = null;
        }
        return objDtset;
    }
}
