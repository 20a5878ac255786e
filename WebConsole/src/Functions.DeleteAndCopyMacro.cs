/*
 * Deletes a stored macro definition only when no other object still refers to it, and copies a
 * macro definition under a new name. Deletion reads the macro name by key and asks
 * L2300_GetDependencyMacro for possible users. The first returned table is searched per category
 * in job-related columns, and the second in alert columns. Each match adds an HTML line to a
 * message that blocks the delete. Copying checks that the new name is unused, inserts a copy with
 * INSERT…SELECT, and returns the new key and its formatted modify time. Both methods report
 * problems through an out error string and catch every exception.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Net.Mail;
using System.Xml.Serialization;
using LANRIMEX;

public partial class Functions
{
    /// <summary>
    /// Delete the Macro Definiton Object from Pelvatra databases
    /// </summary>
    public bool L2310_DeleteMacroDefinition(int IN_iPCKey, int IN_iMacroCategory, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2310_DeleteMacroDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

        DBOperation objDB;
        StringBuilder sbQuery;
        DataSet dsValues;
        // Stays false on every path except a successful DELETE, so each early exit or error
        // returns false.
        bool blnStatus = false;
        // iExitCount works as a per-row flag for exit-code matches and is reset to zero after each
        // use, so one row's match never carries into the next row.
        int iCount = 0, iExitCount = 0;
        string[] arrValues, arrExitValues;
        string strNewLine = "\r\n";
        // Each database call overwrites this error string, and the checks after those calls read
        // it to decide whether to go on.
        OUT_szError = string.Empty;
        string strMacroName = string.Empty, strMacroToCheck = string.Empty, strMacroType = string.Empty;
        string strObjectName = string.Empty, strExitValue = string.Empty, strExitAction = string.Empty, strUsedIn = string.Empty;

        try
        {
            // A key of zero or less skips all work and returns false with an empty error.
            if (IN_iPCKey > 0)
            {
                // The constructor reports failure through the error string rather than by
                // throwing; an empty string means the connection object can be used.
                objDB = new DBOperation(out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    sbQuery = new StringBuilder();
                    sbQuery.Append(" SELECT [MACRO] " + strNewLine);
                    sbQuery.Append("	FROM  [AJS_MACRO] " + strNewLine);
                    sbQuery.Append("	WHERE [PCKEY]	= " + IN_iPCKey + strNewLine);

                    // This read only proves that the key exists; the macro name itself is taken by
                    // the next call.
                    dsValues = objDB.C1010_GetData(sbQuery.ToString(), out OUT_szError);
                    if (dsValues == null || dsValues.Tables.Count == 0 || dsValues.Tables[0].Rows.Count == 0)
                    {
                        // Reports a missing row or an empty result with a fixed message instead of
                        // going on with an empty name.
                        OUT_szError = "The selected Macro is either deleted or not available in database.";
                        return false;
                    }

                    // Runs the same query text again through C1030_GetValue to get the macro name
                    // as one value; the builder is then emptied.
                    strMacroName = objDB.C1030_GetValue(sbQuery.ToString(), out OUT_szError).ToString();
                    sbQuery.Length = 0;

                    iCount = strMacroName.Length;
                    // For category 6 the first character is dropped before the dependency lookup,
                    // e.g. "XABC" (length 4) becomes Substring(1, 3) = "ABC".
                    if (IN_iMacroCategory == 6)
                        strMacroName = strMacroName.Substring(1, iCount - 1);
                    // The returned DataSet is read as two tables: table 0 holds objects with NAME,
                    // MACRO_NAME and category-specific columns, and table 1 holds alert rows.
                    dsValues = L2300_GetDependencyMacro(strMacroName, out OUT_szError);
                    arrExitValues = new string[0];
                    // If the lookup reports an error nothing is deleted, and that error is
                    // returned with false.
                    if (string.IsNullOrEmpty(OUT_szError))
                    {
                        if (dsValues != null && dsValues.Tables.Count > 0 && dsValues.Tables[0].Rows.Count > 0)
                        {
                            // The upper-cased name is used only in the exit-code checks, which
                            // compare case-insensitively; the other checks compare exactly against
                            // the row's MACRO_NAME.
                            strMacroToCheck = strMacroName.ToUpper();
                            foreach (DataRow dr in dsValues.Tables[0].Rows)
                            {
                                // NAME labels the object in the blocking message, and several
                                // lines may carry the same name when one object uses the macro in
                                // more than one place.
                                strObjectName = dr["NAME"].ToString();

                                // Category 2 compares six alert columns exactly with MACRO_NAME,
                                // and each match appends its own line.
                                if (IN_iMacroCategory == 2) //job template
                                {
                                    if (!string.IsNullOrEmpty(dr["alert_when_job_start"].ToString()))
                                    {
                                        if (dr["alert_when_job_start"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify when Job starts)" + "<br />";
                                    }
                                    if (!string.IsNullOrEmpty(dr["alert_when_job_abend"].ToString()))
                                    {
                                        if (dr["alert_when_job_abend"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify if structural error happens)" + "<br />";
                                    }
                                    if (!string.IsNullOrEmpty(dr["alert_when_runs_over_limit"].ToString()))
                                    {
                                        if (dr["alert_when_runs_over_limit"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify if Job runs more than x hours x minutes)" + "<br />";
                                    }
                                    if (!string.IsNullOrEmpty(dr["alert_when_job_late"].ToString()))
                                    {
                                        if (dr["alert_when_job_late"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify if Job is late more than x hours x minutes)" + "<br />";
                                    }
                                    if (!string.IsNullOrEmpty(dr["alert_when_job_start_late"].ToString()))
                                    {
                                        if (dr["alert_when_job_start_late"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify if Job has not started by time)" + "<br />";
                                    }
                                    if (!string.IsNullOrEmpty(dr["alert_when_job_end_late"].ToString()))
                                    {
                                        if (dr["alert_when_job_end_late"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify if Job has not ended by time)" + "<br />";
                                    }
                                    if (!string.IsNullOrEmpty(dr["exit_code_handling"].ToString()))
                                    {
                                        // The exit-code text is split into lines on CRLF, and
                                        // empty lines are dropped.
                                        arrValues = dr["exit_code_handling"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (string strValue in arrValues)
                                        {
                                            strExitValue = strValue;
                                            // Only the fifth space-separated token is checked. For
                                            // example, "1 2 3 4 myMacro" gives five tokens, and
                                            // token [4] upper-cased is "MYMACRO". Because Split('
                                            // ') keeps empty entries, a double space shifts the
                                            // positions.
                                            if (strExitValue.Trim().Split(' ').Length > 4)
                                            {
                                                if (strExitValue.Trim().Split(' ')[4].ToUpper().Equals(strMacroToCheck))
                                                {
                                                    // Stops at the first matching line, so an object is
                                                    // listed once for exit-code handling however many
                                                    // lines name the macro.
                                                    iExitCount++;
                                                    break;
                                                }
                                            }
                                        }
                                        // The reset lets the next row start from zero.
                                        if (iExitCount > 0)
                                        {
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Exit code handling)" + "<br/>";
                                            iExitCount = 0;
                                        }
                                    }
                                }
                                else if (IN_iMacroCategory == 4) //schedule object
                                {
                                    // For category 4 the queue list has its CRLFs replaced by
                                    // spaces and is then split on spaces. Each trimmed token is
                                    // compared exactly, and the first match ends the scan.
                                    if (!string.IsNullOrEmpty(dr["queues"].ToString()))
                                    {
                                        arrValues = new string[0];
                                        strExitAction = dr["queues"].ToString();
                                        strExitAction = strExitAction.Replace("\r\n", " ");
                                        arrValues = strExitAction.ToString().Split(' ');
                                        for (int iCnt = 0; iCnt < arrValues.Length; iCnt++)
                                        {
                                            arrValues[iCnt] = arrValues[iCnt].Trim();
                                            if (arrValues[iCnt].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            {
                                                strUsedIn = strUsedIn + strObjectName + "(Job Template: server\\queue)" + "<br />";
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (IN_iMacroCategory == 5) //job definition
                                {
                                    // Category 5 checks the two js_ alert columns with exact
                                    // equality and then scans exit-code handling the same way as
                                    // category 2.
                                    if (!string.IsNullOrEmpty(dr["js_when_job_start"].ToString()))
                                    {
                                        if (dr["js_when_job_start"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify when Job starts)" + "<br />";
                                    }
                                    if (!string.IsNullOrEmpty(dr["js_when_job_abend"].ToString()))
                                    {
                                        if (dr["js_when_job_abend"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Notify if structural error happens)" + "<br />";
                                    }
                                    // This is the same fifth-token scan as in category 2, with the
                                    // same once-per-object listing and counter reset.
                                    if (!string.IsNullOrEmpty(dr["exit_code_handling"].ToString()))
                                    {
                                        arrValues = dr["exit_code_handling"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                        foreach (string strValue in arrValues)
                                        {
                                            strExitValue = strValue;
                                            if (strExitValue.Trim().Split(' ').Length > 4)
                                            {
                                                if (strExitValue.Trim().Split(' ')[4].ToUpper().Equals(strMacroToCheck))
                                                {
                                                    iExitCount++;
                                                    break;
                                                }
                                            }
                                        }
                                        if (iExitCount > 0)
                                        {
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Exit code handling)" + "<br/>";
                                            iExitCount = 0;
                                        }
                                    }
                                }
                                else if (IN_iMacroCategory == 6) //job definition
                                {
                                    // Category 6 uses a substring search, so the macro name found
                                    // anywhere inside the job file, parameters or log file path
                                    // counts as a use.
                                    if (!string.IsNullOrEmpty(dr["job_file"].ToString()))
                                    {
                                        if (dr["job_file"].ToString().IndexOf(dr["MACRO_NAME"].ToString()) > -1)
                                        {
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Job file)" + "<br />";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(dr["job_params"].ToString()))
                                    {
                                        if (dr["job_params"].ToString().IndexOf(dr["MACRO_NAME"].ToString()) > -1)
                                        {
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Job params)" + "<br />";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(dr["log_file"].ToString()))
                                    {
                                        if (dr["log_file"].ToString().IndexOf(dr["MACRO_NAME"].ToString()) > -1)
                                        {
                                            strUsedIn = strUsedIn + strObjectName + "(Job Template: Log file)" + "<br />";
                                        }
                                    }
                                }
                            }
                        }

                        // Alert rows are walked for every category, but only categories 0, 1 and 3
                        // have checks that can add lines.
                        if (dsValues != null && dsValues.Tables.Count > 0 && dsValues.Tables[1].Rows.Count > 0)
                        {
                            // Fills the comparison name when table 0 had no rows and the earlier
                            // assignment was skipped.
                            if (string.IsNullOrEmpty(strMacroToCheck))
                                strMacroToCheck = strMacroName;
                            foreach (DataRow drAlert in dsValues.Tables[1].Rows)
                            {
                                // Alert rows are labelled by their alert column rather than NAME.
                                strObjectName = drAlert["alert"].ToString();
                                if (IN_iMacroCategory == 0) //Alert object
                                {
                                    // For category 0 the phone value is split on spaces, and a
                                    // trimmed token must equal MACRO_NAME exactly.
                                    if (!string.IsNullOrEmpty(drAlert["phone"].ToString()))
                                    {
                                        arrValues = new string[0];
                                        strExitAction = drAlert["phone"].ToString();
                                        arrValues = strExitAction.Split(' ');
                                        for (int iCnt = 0; iCnt < arrValues.Length; iCnt++)
                                        {
                                            arrValues[iCnt] = arrValues[iCnt].Trim();
                                            if (arrValues[iCnt].ToString().Equals(drAlert["MACRO_NAME"].ToString()))
                                            {
                                                strUsedIn = strUsedIn + strObjectName + "(alert: pager)" + "<br />";
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (IN_iMacroCategory == 1) //Email object
                                {
                                    // For category 1 the recipients are split on semicolons and
                                    // trimmed, so "a; MAC ;b" yields "MAC" as a match for a macro
                                    // named MAC.
                                    if (!string.IsNullOrEmpty(drAlert["email_to"].ToString()))
                                    {
                                        arrValues = new string[0];
                                        strExitAction = drAlert["email_to"].ToString();
                                        arrValues = strExitAction.Split(';');
                                        for (int iCnt = 0; iCnt < arrValues.Length; iCnt++)
                                        {
                                            arrValues[iCnt] = arrValues[iCnt].Trim();
                                            if (arrValues[iCnt].ToString().Equals(drAlert["MACRO_NAME"].ToString()))
                                            {
                                                strUsedIn = strUsedIn + strObjectName + "(alert: email:to)" + "<br />";
                                                break;
                                            }
                                        }
                                    }
                                    // The cc list is checked separately, so a macro named in both
                                    // to and cc produces two lines.
                                    if (!string.IsNullOrEmpty(drAlert["email_cc"].ToString()))
                                    {
                                        arrValues = new string[0];
                                        strExitAction = drAlert["email_cc"].ToString();
                                        arrValues = strExitAction.Split(';');
                                        for (int iCnt = 0; iCnt < arrValues.Length; iCnt++)
                                        {
                                            arrValues[iCnt] = arrValues[iCnt].Trim();
                                            if (arrValues[iCnt].ToString().Equals(drAlert["MACRO_NAME"].ToString()))
                                            {
                                                strUsedIn = strUsedIn + strObjectName + "(alert: email:cc)" + "<br />";
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (IN_iMacroCategory == 3) //Message object
                                {
                                    // For category 3 the whole send-to value must equal
                                    // MACRO_NAME; no splitting is done.
                                    if (!string.IsNullOrEmpty(drAlert["message_sendto"].ToString()))
                                    {
                                        if (drAlert["message_sendto"].ToString().Equals(drAlert["MACRO_NAME"].ToString()))
                                            strUsedIn = strUsedIn + strObjectName + "(alert: Windows Message)" + "<br />";
                                    }
                                }
                            }
                        }

                        // The header is added once, and only when at least one use was found.
                        if (!string.IsNullOrEmpty(strUsedIn))
                            strUsedIn = "Unable to DELETE object '" + strMacroName + "' because it is used in following objects:" + "<br />" + strUsedIn;
                        // The row is deleted only when no use was found.
                        if (string.IsNullOrEmpty(strUsedIn))
                        {
                            sbQuery = new StringBuilder();
                            sbQuery.Append(" DELETE  FROM    [AJS_MACRO] " + strNewLine);
                            sbQuery.Append(" WHERE   [PCKEY] = " + IN_iPCKey + " " + strNewLine);

                            // Success is judged solely by an empty error string from the update.
                            objDB.C1020_UpdateData(sbQuery.ToString(), out OUT_szError);
                            if (string.IsNullOrEmpty(OUT_szError))
                            {
                                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully deleted from AJS_MACRO");
                                blnStatus = true;
                            }
                        }
                        else
                        {
                            // The blocking message, with its <br /> separators, goes back to the
                            // caller as the error along with false.
                            OUT_szError = strUsedIn.ToString();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged, and its message is returned with false.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2310_DeleteMacroDefinition");
            OUT_szError = ex.Message;
        }
        return blnStatus;
    }

    /// <summary>
    /// Copies the macro details to a new object.
    /// </summary>
    /// <param name="IN_iPCKey">Existing macro PCKEY</param>
    /// <param name="IN_szNewMacroName">Macro name for the new object</param>
    /// <param name="IN_szOwner">Work station linked user</param>
    /// <param name="IN_szServer">Work station name</param>
    /// <param name="OUT_iNewPCKey">Newly created macro PC Key</param>
    /// <param name="OUT_szModifiedTime">Un-formatted modified date time</param>
    /// <param name="OUT_szError">Error description</param>
    /// <returns>TRUE/FALSE</returns>
    public bool L2320_CopyMacroDefinition(int IN_iPCKey, string IN_szNewMacroName, string IN_szOwner, string IN_szServer,
        out int OUT_iNewPCKey, out string OUT_szModifiedTime, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2320_CopyMacroDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewMacroName", IN_szNewMacroName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szOwner", IN_szOwner);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szServer", IN_szServer);
        // Both objects are cleared in the finally block.
        DBOperation objDB = null;
        StringBuilder sbQuery = null;
        bool blnStatus = false;
        int iNewPCKey, iCount;
        string strNewLine = "\r\n";
        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        // These defaults stay in place on every path that does not reach the insert, so callers
        // see -1 and an empty time on failure.
        OUT_iNewPCKey = -1;
        try
        {
            // Needs a positive source key and a non-empty new name; otherwise the method returns
            // false with an empty error.
            if (IN_iPCKey > 0 && !string.IsNullOrEmpty(IN_szNewMacroName))
            {
                objDB = new DBOperation(out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    sbQuery = new StringBuilder();
                    sbQuery.Append(" SELECT  Count(1) " + strNewLine);
                    sbQuery.Append(" FROM    [AJS_MACRO] " + strNewLine);
                    // The new name is escaped with L1000_EscapeSQLString before being embedded,
                    // and the server's collation decides whether names differing only in case
                    // count as equal.
                    sbQuery.Append(" WHERE   [macro] = '" + L1000_EscapeSQLString(IN_szNewMacroName) + "' " + strNewLine);
                    // The scalar count comes back as an object and is converted through its string
                    // form.
                    iCount = Convert.ToInt32(objDB.C1030_GetValue(sbQuery.ToString(), out OUT_szError).ToString());
                    sbQuery.Length = 0;
                    // An existing name skips the copy and returns false. The error stays empty
                    // unless the count query set one.
                    if (iCount <= 0)
                    {
                        // INSERT…SELECT copies definition, category, js_option and description
                        // from the source row and sets new create and modify times, name, owner
                        // and node. OUTPUT INSERTED.pckey makes the new key the query's value.
                        sbQuery.Append(" INSERT INTO [AJS_MACRO] ( " + strNewLine);
                        sbQuery.Append("             [create_time], [modify_time], [macro], [definition], [category], " + strNewLine);
                        sbQuery.Append("             [js_option], [description], [ownername], [fromnode] " + strNewLine);
                        sbQuery.Append("             ) OUTPUT INSERTED.pckey " + strNewLine);
                        sbQuery.Append(" SELECT      GETDATE(), GETDATE(), '" + L1000_EscapeSQLString(IN_szNewMacroName) + "', " + strNewLine);
                        sbQuery.Append("             [definition], [category], [js_option], [description], " + strNewLine);
                        sbQuery.Append("             '" + L1000_EscapeSQLString(IN_szOwner) + "', " + strNewLine);
                        sbQuery.Append("             '" + L1000_EscapeSQLString(IN_szServer) + "' " + strNewLine);
                        sbQuery.Append(" FROM        [AJS_MACRO] " + strNewLine);
                        sbQuery.Append(" WHERE       [pckey] = " + IN_iPCKey);

                        // This scalar is the key produced by the OUTPUT clause; it is stored in
                        // the out parameter before the time is read.
                        iNewPCKey = Convert.ToInt32(objDB.C1030_GetValue(sbQuery.ToString(), out OUT_szError));
                        sbQuery.Length = 0;
                        OUT_iNewPCKey = iNewPCKey;
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully copied the Macro definition");

                        // The modify time is read back from the row, so the caller gets the value
                        // the server set with GETDATE().
                        sbQuery.Append(" SELECT  [modify_time] " + strNewLine);
                        sbQuery.Append(" FROM    [AJS_MACRO] " + strNewLine);
                        sbQuery.Append(" WHERE   [pckey] = " + iNewPCKey + " " + strNewLine);

                        OUT_szModifiedTime = objDB.C1030_GetValue(sbQuery.ToString(), out OUT_szError).ToString();
                        if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                        {
                            // Only a non-empty value is passed to L1140_FormatDate; an empty
                            // result is returned as it is.
                            OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                        }
                        // Success is reported once the insert and the read-back finish without an
                        // exception.
                        blnStatus = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and its message returned. OUT_iNewPCKey keeps whatever value
            // it had when the exception was thrown.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2320_CopyMacroDefinition");
            OUT_szError = ex.Message;
        }
        finally
        {
            sbQuery = null;
            objDB = null;
        }
        return blnStatus;
    }
}
