/*
 * Handles the alert definitions kept in the AJS_ALERT table: deleting, copying, renaming, and
 * checking a name for duplicates. Each method opens its own DBOperation, builds SQL text line by
 * line in a StringBuilder and runs it through C1010_GetData, C1020_UpdateData or C1030_GetValue.
 * Results come back as a bool, with any message in OUT_szError. Delete and rename run the same
 * dependency scan over the data returned by L2120_GetDependencyAlert: job template rows in its
 * first table and macro rows in its second. Delete refuses when any dependent is found, while
 * rename rewrites the dependents to the new name. Copy and rename first make sure the target name
 * is free, and both return the row's modify_time as read back from the database.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Data;
using System.Text;
using System.Xml.Xsl;
using System.Windows.Forms;
using System.Net.Sockets;

public partial class Functions
{
  /// <summary>Deletes the Alert from AJS_ALERT.</summary>    
  /// <param name="IN_iPCKey">Primary key of the ALERT to be deleted.</param>     
  /// <param name="OUT_szError">Error message (if any) returned by the DB.</param>         
  /// <returns>Logical value (true/false) indicating the success of the operation.</returns>         
  public bool L2110_DeleteAlertDefinition(int IN_iPCKey, out string OUT_szError)
  {     
    // Deletion runs in three steps. It reads the alert's name by key, scans the dependency data
    // for any job template or macro that still names it, and deletes the row only when the scan
    // found nothing. The method returns true only after the DELETE reports no error. Otherwise it
    // returns false, with OUT_szError holding a database message, a not-found message, or an HTML
    // list of dependent objects.
    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2110_DeleteAlertDefinition");
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

    DBOperation objDBOperation = null;
    StringBuilder stbuilder = null;
    DataSet dsResult = null;
    // blnResult stays false on every path except a successful DELETE, so any early exit or
    // exception gives false.
    bool blnResult = false;
    // iResult acts as a per-template flag for the exit-code scan; it is reset to zero after each
    // template that matched, so one template's match does not carry into the next.
    int iResult = 0;
    string[] arrstrSlicedString, arrstrSpaceSeparatedContent, arrstrSpaceSeparatedContent1;
    // Every generated SQL line ends with CRLF, and the same two characters are used below to split
    // the multi-line exit-code and macro definitions.
    string strNewLine = "\r\n";
    OUT_szError = String.Empty;
    string strAlert = String.Empty;
    string strALERT = String.Empty;
    string strDependentObjectName = String.Empty;
    string strDependencyAlert = String.Empty;
    string strLine = String.Empty;

    try
    {
        // A key of zero or below skips all database work; the method then returns false with
        // OUT_szError still empty.
        if (IN_iPCKey > 0)
        {
            objDBOperation = new DBOperation(out OUT_szError);
            // DBOperation reports a construction failure through its out parameter, so every later
            // step is guarded by that string being empty.
            if (String.IsNullOrEmpty(OUT_szError))
            {
                stbuilder = new StringBuilder();
                stbuilder.Append(" SELECT [ALERT] " + strNewLine);
                stbuilder.Append("  FROM  [AJS_ALERT] " + strNewLine);
                stbuilder.Append("  WHERE [PCKEY]	= " + IN_iPCKey + strNewLine);
                dsResult = objDBOperation.C1010_GetData(stbuilder.ToString(), out OUT_szError);
                // An empty result means no row has this key, which the caller sees as false with a
                // readable message instead of a database error.
                if(dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                {
                    OUT_szError = "The selected Alert is either deleted or not available in database.";
                    return false;
                }
                // The same SELECT text is run again through the scalar helper to get the ALERT
                // value itself as a string; this is the name that dependents store.
                strAlert = objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError).ToString();
                stbuilder.Length = 0;
                // The dependency lookup replaces OUT_szError; if it reports an error, the whole
                // scan and the delete are skipped and the method returns false with that error.
                dsResult = L2120_GetDependencyAlert(strAlert, out OUT_szError);

                arrstrSlicedString = new string[0];

                //got result - make sure this alert is not used in other Job Template's ALERT field
                if (String.IsNullOrEmpty(OUT_szError))
                {
                    // Table 0 is read as job template rows with a NAME column, the
                    // exit_code_handling text, five alert columns and an ALERT_NAME column to
                    // compare them with.
                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        // Upper-casing once here lets the exit-code and macro scans match the name
                        // without regard to case, whereas the alert columns further down are
                        // compared exactly.
                        strALERT = strAlert.ToUpper();
                        foreach (DataRow drJobTemplate in dsResult.Tables[0].Rows)
                        {
                            // The template name is HTML-encoded because it is built into a message
                            // that uses br tags for line breaks.
                            strDependentObjectName = HttpUtility.HtmlEncode(drJobTemplate["NAME"].ToString());
                            if (!String.IsNullOrEmpty(drJobTemplate["exit_code_handling"].ToString()))
                            {
                                // exit_code_handling holds one rule per CRLF-separated line;
                                // RemoveEmptyEntries drops blank lines so they are never
                                // tokenized.
                                arrstrSlicedString = drJobTemplate["exit_code_handling"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string strSlicedString in arrstrSlicedString)
                                {
                                    strLine = strSlicedString;
                                    // The alert name is looked for as the fifth space-separated
                                    // token. For "0 0 Fire Alert NIGHTLY" the tokens are 0, 0,
                                    // Fire, Alert, NIGHTLY, and index 4 is compared. Split(' ')
                                    // keeps empty tokens, so a double space shifts the positions;
                                    // lines with fewer than five tokens are skipped.
                                    if (strLine.Trim().Split(' ').Length > 4)
                                    {
                                        if (strLine.Trim().Split(' ')[4].ToUpper().Equals(strALERT))
                                        {
                                            iResult++;
                                            // One matching rule is enough to list the template
                                            // once, so its remaining lines are not examined.
                                            break;
                                        }
                                    }
                                }
                                if (iResult > 0)
                                {
                                    strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Exit code handling)<br/>";
                                    iResult = 0;
                                }
                            }
                            if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_start"].ToString()))
                            {
                                // alert_when_job_start and alert_when_job_abend each hold a single
                                // name, compared in full and case-sensitively with ALERT_NAME.
                                if (drJobTemplate["alert_when_job_start"].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                                {
                                    strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify when Job starts)<br />";
                                }
                            }
                            if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_abend"].ToString()))
                            {
                                if (drJobTemplate["alert_when_job_abend"].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                                {
                                    strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if structural error happens)<br />";
                                }
                            }
                            if (!String.IsNullOrEmpty(drJobTemplate["alert_when_runs_over_limit"].ToString()))
                            {
                                arrstrSpaceSeparatedContent1 = new string[0];
                                // The over-limit, late, start-late and end-late columns hold
                                // comma-separated names. Each piece is trimmed before comparison,
                                // so "A1, NIGHTLY" matches NIGHTLY. The loop stops at the first
                                // match, so a template is listed at most once per column.
                                arrstrSpaceSeparatedContent1 = drJobTemplate["alert_when_runs_over_limit"].ToString().Split(',');
                                for (int iLoop = 0; iLoop < arrstrSpaceSeparatedContent1.Length; iLoop++ )
                                {
                                    arrstrSpaceSeparatedContent1[iLoop] = arrstrSpaceSeparatedContent1[iLoop].Trim();
                                    if (arrstrSpaceSeparatedContent1[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                                    {
                                        strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job runs more than x hours x minutes)<br />";
                                        break;
                                    }
                                }                                
                            }
                            if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_late"].ToString()))
                            {
                                arrstrSpaceSeparatedContent1 = new string[0];
                                // Same comma-list check as for the over-limit column, applied to
                                // alert_when_job_late.
                                arrstrSpaceSeparatedContent1 = drJobTemplate["alert_when_job_late"].ToString().Split(',');
                                for (int iLoop = 0; iLoop < arrstrSpaceSeparatedContent1.Length; iLoop++)
                                {
                                    arrstrSpaceSeparatedContent1[iLoop] = arrstrSpaceSeparatedContent1[iLoop].Trim();
                                    if (arrstrSpaceSeparatedContent1[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                                    {
                                        strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job is late more than x hours x minutes)<br />";
                                        break;
                                    }
                                }  
                            }
                            if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_start_late"].ToString()))
                            {
                                arrstrSpaceSeparatedContent1 = new string[0];
                                // Same comma-list check, applied to alert_when_job_start_late.
                                arrstrSpaceSeparatedContent1 = drJobTemplate["alert_when_job_start_late"].ToString().Split(',');
                                for (int iLoop = 0; iLoop < arrstrSpaceSeparatedContent1.Length; iLoop++)
                                {
                                    arrstrSpaceSeparatedContent1[iLoop] = arrstrSpaceSeparatedContent1[iLoop].Trim();
                                    if (arrstrSpaceSeparatedContent1[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                                    {
                                        strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job has not started by time)<br />";
                                        break;
                                    }
                                }  
                            }
                            if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_end_late"].ToString()))
                            {
                                arrstrSpaceSeparatedContent1 = new string[0];
                                // Same comma-list check, applied to alert_when_job_end_late.
                                arrstrSpaceSeparatedContent1 = drJobTemplate["alert_when_job_end_late"].ToString().Split(',');
                                for (int iLoop = 0; iLoop < arrstrSpaceSeparatedContent1.Length; iLoop++)
                                {
                                    arrstrSpaceSeparatedContent1[iLoop] = arrstrSpaceSeparatedContent1[iLoop].Trim();
                                    if (arrstrSpaceSeparatedContent1[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                                    {
                                        strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job has not ended by time)<br />";
                                        break;
                                    }
                                }  
                            }
                        }
                    }
                    //check in AJS_MACRO
                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[1].Rows.Count > 0)
                    {
                        arrstrSpaceSeparatedContent = new string[0];
                        // strALERT is only filled inside the job-template branch, so it is set
                        // here when that branch did not run.
                        if (string.IsNullOrEmpty(strALERT))
                        {
                            strALERT = strAlert.ToUpper();
                        }
                        foreach (DataRow drMacro in dsResult.Tables[1].Rows)
                        {                
                            strDependentObjectName = HttpUtility.HtmlEncode(drMacro["MACRO"].ToString());
                            if (!String.IsNullOrEmpty(drMacro["DEFINITION"].ToString()))
                            {
                                // Each CRLF line of a macro definition refers to the alert when
                                // its first space-separated token, after trimming, equals the name
                                // ignoring case. For the line "nightly mail" and alert NIGHTLY,
                                // the token upper-cases to NIGHTLY and the macro is listed.
                                arrstrSpaceSeparatedContent = drMacro["DEFINITION"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string strSlicedString in arrstrSpaceSeparatedContent)
                                {
                                    strLine = strSlicedString;
                                    if (strLine.Trim().Split(' ')[0].ToUpper().Equals(strALERT))
                                    {
                                        strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Macro: Alert)<br />";
                                        // Listing stops at the first matching line, so each macro
                                        // appears once.
                                        break;
                                    }
                                }// end of foreach
                            }
                        }
                    }
                    //append strDependencyAlert messages
                    if (!String.IsNullOrEmpty(strDependencyAlert))
                    {
                        // The heading is added only when at least one dependent was found, so an
                        // empty strDependencyAlert at the next check still means nothing refers to
                        // the alert.
                        strDependencyAlert = "Unable to DELETE object '" + HttpUtility.HtmlEncode(strAlert) + "' because it is used in following objects:<br />" + strDependencyAlert;
                    }
                    if (String.IsNullOrEmpty(strDependencyAlert)) //no dependencies exist, now delete the Alert from AJS_ALERT TABLE
                    {
                        stbuilder = new StringBuilder();
                        stbuilder.Append(" DELETE  FROM    [AJS_ALERT] " + strNewLine);
                        stbuilder.Append(" WHERE   [PCKEY] = '" + IN_iPCKey + "' " + strNewLine);
                        // C1020_UpdateData signals failure through OUT_szError, so success is
                        // judged from that string being empty.
                        objDBOperation.C1020_UpdateData(stbuilder.ToString(), out OUT_szError);
                        if (String.IsNullOrEmpty(OUT_szError))
                        {
                            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully deleted from AJS_ALERT");
                            blnResult = true;
                        }
                    }
                    else //there are some dependencies, cannot delete the Alert from AJS_ALERT TABLE
                    {
                        // The dependency list is returned through OUT_szError while the result
                        // stays false, so the caller can show it as the reason the delete was
                        // refused.
                        OUT_szError = strDependencyAlert.ToString();
                    }
                }
            }
        }
    }
    catch (Exception ex)
    {
        // Any exception ends with false and the exception message in OUT_szError.
        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2110_DeleteAlertDefinition");
        OUT_szError = ex.Message;
    }
    return blnResult;
}// eom


  /// <summary>Saves the ALERT as a new ALERT in the DB.</summary>     
  /// <param name="IN_iPCKey">Primary key of the ALERT that is to be copied.</param>     
  /// <param name="IN_szNewJobName">Name of the ALERT that we want to save the existing ALERT as.</param>     
  /// <param name="IN_szOwner">Owner of the ALERT.</param> 
  /// <param name="IN_szServer">FROMNODE.</param>     
  /// <param name="OUT_iNewPCKey">PrimaryKey of the newly created ALERT.</param>  
  /// <param name="OUT_szModifiedTime">Formatted MODIFIED_TIME.</param>   
  /// <param name="OUT_szError">Error message (if any) returned by the DB.</param>         
  /// <returns>Logical value (true/false) indicating the success of the operation.</returns> 
  public bool L2120_CopyAlertDefinition(int IN_iPCKey, string IN_szNewJobName, string IN_szOwner, string IN_szServer, out int OUT_iNewPCKey, out string OUT_szModifiedTime, out string OUT_szError)
  {
    // Copies an existing alert under a new name with one INSERT ... SELECT, so every setting
    // column is taken from the source row on the database side. The new name must not already
    // exist. On success, OUT_iNewPCKey holds the inserted key and OUT_szModifiedTime the new row's
    // formatted modify_time.
    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2120_CopyAlertDefinition");
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewJobName", IN_szNewJobName);
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szOwner", IN_szOwner);
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szServer", IN_szServer);
    
    DBOperation objDBOperation = null;
    StringBuilder stbuilder = null;
    bool blnResult = false;
    int iKey, iCount;
    string strNewLine = "\r\n";
    OUT_szError = String.Empty;
    OUT_szModifiedTime = String.Empty;
    // -1 marks that no row was created; it stays so on every path that ends before the insert.
    OUT_iNewPCKey = -1;

    try
    {
        // A non-positive key or an empty new name returns false without a message.
        if (IN_iPCKey > 0 && !String.IsNullOrEmpty(IN_szNewJobName))
        {
            objDBOperation = new DBOperation(out OUT_szError);
            if (String.IsNullOrEmpty(OUT_szError))
            {
                stbuilder = new StringBuilder();
                stbuilder.Append(" SELECT  Count(1) " + strNewLine);
                stbuilder.Append(" FROM    [AJS_ALERT] " + strNewLine);
                // Name values pass through L1000_EscapeSQLString before being placed between
                // single quotes in the SQL text.
                stbuilder.Append(" WHERE   [alert] = '" + L1000_EscapeSQLString(IN_szNewJobName) + "' " + strNewLine);
                iCount = Convert.ToInt32(objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError).ToString());
                stbuilder.Length = 0;
                // Any existing row with the same name blocks the copy. No key is excluded here,
                // because the copy is always a new row.
                if (!(iCount > 0))
                {
                    stbuilder.Append(" INSERT INTO     [AJS_ALERT]( " + strNewLine);
                    stbuilder.Append("                 [alert], [priority], [description], [use_beep], [use_command], [use_email], [use_message], [use_pager], [use_tag], " + strNewLine);
                    stbuilder.Append("                 [email_attach], [email_cc], [email_include_detail_option], [email_include_log], [email_message], " + strNewLine);
                    stbuilder.Append("                 [email_subject], [email_to],[email_type], " + strNewLine);
                    stbuilder.Append("                 [phone], [pagerid], [baudrate], [comport], [pager_type], [retry_if_fail], [retry_delay], [retry_times], [text_limit], " + strNewLine);
                    stbuilder.Append("                 [include_detail_option], [init_string], [debug_filespec], [end_string], [debug_level], [data_bit],[stop_bit], " + strNewLine);
                    stbuilder.Append("                 [parity], [flow_control], [parity_check], [timing_cap], [dial_type], " + strNewLine);
                    stbuilder.Append("                 [bell_duration], [bell_frequency], [bell_repeat], " + strNewLine);
                    stbuilder.Append("                 [command_line_1], [command_line_2], [command_line_3], [command_line_4], [command_line_5], " + strNewLine);
                    stbuilder.Append("                 [message_message], [message_sendto], [message_include_detail_option], " + strNewLine);
                    stbuilder.Append("                 [tag_alert], [tag_comment], [tag_include_detail], [tag_message], [tag_server], [tag_summary], " + strNewLine);
                    stbuilder.Append("                 [create_time], [modify_time], [ownername], [fromnode] " + strNewLine);
                    // OUTPUT INSERTED.pckey makes the INSERT return the new key as its result,
                    // which the scalar call reads, so no second query is needed to find the row
                    // just added.
                    stbuilder.Append("                 )    OUTPUT INSERTED.pckey   " + strNewLine);
                    stbuilder.Append(" SELECT	 " + strNewLine);
                    stbuilder.Append("                 '" + L1000_EscapeSQLString(IN_szNewJobName) + "', " + strNewLine);
                    stbuilder.Append("                 A.priority, A.description, A.use_beep, A.use_command, A.use_email, A.use_message, A.use_pager, A.use_tag, " + strNewLine);
                    stbuilder.Append("                 A.email_attach, A.email_cc, A.email_include_detail_option, A.email_include_log, A.email_message, A.email_subject, A.email_to, A.email_type, " + strNewLine);
                    stbuilder.Append("                 A.phone, A.pagerid, A.baudrate, A.comport, A.pager_type, A.retry_if_fail, A.retry_delay, A.retry_times, A.text_limit, A.include_detail_option, " + strNewLine);
                    stbuilder.Append("                 A.init_string, A.debug_filespec, A.end_string, A.debug_level, A.data_bit, A.stop_bit, A.parity, A.flow_control, A.parity_check, A.timing_cap, A.dial_type, " + strNewLine);
                    stbuilder.Append("                 A.bell_duration, A.bell_frequency, A.bell_repeat, " + strNewLine);
                    stbuilder.Append("                 A.command_line_1, A.command_line_2, A.command_line_3, A.command_line_4, A.command_line_5, " + strNewLine);
                    stbuilder.Append("                 A.message_message, A.message_sendto, A.message_include_detail_option, " + strNewLine);
                    stbuilder.Append("                 A.tag_alert, A.tag_comment, A.tag_include_detail, A.tag_message, A.tag_server, A.tag_summary, " + strNewLine);
                    // Both create_time and modify_time are set to the database server's current
                    // time, while ownername and fromnode come from the caller rather than the
                    // source row.
                    stbuilder.Append("                 GETDATE(), GETDATE(), " + strNewLine);
                    stbuilder.Append("                 '" + L1000_EscapeSQLString(IN_szOwner) + "', " + strNewLine);
                    stbuilder.Append("                 '" + L1000_EscapeSQLString(IN_szServer) + "' " + strNewLine);
                    stbuilder.Append(" FROM	        [AJS_ALERT] A " + strNewLine);
                    // The source row is chosen by its key, so each call inserts at most one row.
                    stbuilder.Append(" WHERE           A.[pckey] = " + IN_iPCKey);
                    iKey = Convert.ToInt32(objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError));
                    stbuilder.Length = 0;
                    OUT_iNewPCKey = iKey;
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully copied the Alert definition");

                    stbuilder.Append(" SELECT  [modify_time] " + strNewLine);
                    stbuilder.Append(" FROM    [AJS_ALERT] " + strNewLine);
                    stbuilder.Append(" WHERE   [pckey] = " + iKey + " " + strNewLine);
                    // modify_time is read back rather than computed locally, so the caller gets
                    // the server-side timestamp; it is passed through L1140_FormatDate only when
                    // not empty.
                    OUT_szModifiedTime = objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError).ToString();
                    if (!String.IsNullOrEmpty(OUT_szModifiedTime))
                    {
                        OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);                
                    }
                    blnResult = true;
                }
                else
                {
                    // A taken name returns false with this message and inserts nothing.
                    OUT_szError = "There is already an alert with this name ('" + IN_szNewJobName + "') ";
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: There is already an alert with this name ('" + IN_szNewJobName + "') ");
                }
            }
        }
    }
    catch (Exception ex)
    {
        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2120_CopyAlertDefinition");
        OUT_szError = ex.Message;
    }
    finally
    {
        stbuilder = null;
        objDBOperation = null;
    }
    return blnResult;
}// eom
  /// <summary>Renames the Alert in AJS_ALERT TABLE.</summary>     
  /// <param name="IN_iPCKey">Primary key of the Alert that is to be renamed.</param>     
  /// <param name="IN_szNewAlertName">New name of the Alert.</param>     
  /// <param name="IN_szOwner">Owner of the Alert.</param>
  /// <param name="OUT_szModifiedTime">Formatted MODIFIED_TIME.</param>   
  /// <param name="OUT_szError">Error message (if any) returned by the DB.</param>         
  /// <returns>Logical value (true/false) indicating the success of the operation.</returns> 
  public bool L2130_RenameAlertDefinition(int IN_iPCKey, string IN_szNewAlertName, string IN_szOwner, out string OUT_szModifiedTime, out string OUT_szError)
  {
    // Renames an alert and carries the new name into the objects that refer to it. It first makes
    // sure no other alert has the new name, then builds updates for six job template columns and
    // for macro definitions and sends them as one batch. Only after that batch reports no error
    // does it rename the AJS_ALERT row and stamp owner and modify time.
    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2130_RenameAlertDefinition");
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewAlertName", IN_szNewAlertName);
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szOwner", IN_szOwner);
    
    DBOperation objDBOperation = null;
    StringBuilder stbuilder = null;
    StringBuilder stbuilder1 = null;
    DataSet dsResult = null;
    bool blnResult = false;
    // iIsAlertUsed counts other alerts with the new name; iCount flags an exit-code match per
    // template; iResult counts matching lines per macro.
    int iIsAlertUsed = 0;
    int iCount = 0;
    int iResult = 0;
    string[] arrstrNewLineSeparatedContent, arrstrSpaceSeparatedContent, arrstrCommaSeparatedContent;
    string strNewLine = "\r\n";
    OUT_szError = String.Empty;
    string strAlert = String.Empty;
    string strALERT = String.Empty;
    string strDependentObjectName = String.Empty;
    string strDependencyAlert = String.Empty;
    // strListOfJobsAndMacros collects the rewritten definition of the current macro and is emptied
    // after that macro's UPDATE is queued.
    string strListOfJobsAndMacros = String.Empty;
    string strLine = String.Empty;
    OUT_szModifiedTime = String.Empty;
    
    try
    {
      if (IN_iPCKey > 0 && !String.IsNullOrEmpty(IN_szNewAlertName))
      {
        objDBOperation = new DBOperation(out OUT_szError);

        if (String.IsNullOrEmpty(OUT_szError))
        {
          stbuilder = new StringBuilder();
          // stbuilder1 gathers one UPDATE per macro so the macro rewrites can be appended to the
          // job template statements and sent in the same call.
          stbuilder1 = new StringBuilder();
          stbuilder.Append(" SELECT  Count(1) " + strNewLine);
          stbuilder.Append(" FROM    [AJS_ALERT] " + strNewLine);
          stbuilder.Append(" WHERE   [alert] = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "' " + strNewLine);
          // Excluding the alert's own key lets it keep its current name without being reported as
          // a duplicate of itself.
          stbuilder.Append(" AND     [pckey] <> " + IN_iPCKey + strNewLine);
          iIsAlertUsed = Convert.ToInt32(objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError).ToString());
          stbuilder.Length = 0;

          if (!(iIsAlertUsed > 0))
          {
            stbuilder.Append(" SELECT  [ALERT] " + strNewLine);
            stbuilder.Append(" FROM    [AJS_ALERT] " + strNewLine);
            stbuilder.Append(" WHERE   [PCKEY] = " + IN_iPCKey + strNewLine);
            // The old name is needed both to find dependents and as the value the job template
            // updates search for.
            strAlert = objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError).ToString();

            dsResult = L2120_GetDependencyAlert(strAlert, out OUT_szError);
            stbuilder.Length = 0;

            arrstrSpaceSeparatedContent = new string[0];

            //got result - make sure this alert is not used in other objects
            if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
            {
                strALERT = strAlert.ToUpper();
                foreach (DataRow drJobTemplate in dsResult.Tables[0].Rows)
                {
                    strDependentObjectName = HttpUtility.HtmlEncode(drJobTemplate["NAME"].ToString());
                    if (!String.IsNullOrEmpty(drJobTemplate["exit_code_handling"].ToString()))
                    {
                        arrstrNewLineSeparatedContent = drJobTemplate["exit_code_handling"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string strSpcSeparatedContent in arrstrNewLineSeparatedContent)
                        {
                            strLine = strSpcSeparatedContent;
                            // Same five-token rule as in the delete: the fifth space-separated
                            // token of a trimmed rule line is compared with the upper-cased old
                            // name.
                            if (strLine.Trim().Split(' ').Length > 4)
                            {
                                if (strLine.Trim().Split(' ')[4].ToUpper().Equals(strALERT))
                                {
                                    iCount++;
                                    break;
                                }
                            }
                        }
                        // A template is reported once for exit-code use, and the flag is cleared
                        // for the next template.
                        if (iCount > 0)
                        {
                            strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Exit code handling)<br/>";
                            iCount = 0;
                        }
                    }
                    if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_start"].ToString()))
                    {
                        if (drJobTemplate["alert_when_job_start"].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                        {
                            strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify when Job starts)<br />";
                        }
                    }
                    if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_abend"].ToString()))
                    {
                        if (drJobTemplate["alert_when_job_abend"].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                        {
                            strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if structural error happens)<br />";
                        }
                    }
                    if (!String.IsNullOrEmpty(drJobTemplate["alert_when_runs_over_limit"].ToString()))
                    {
                        arrstrCommaSeparatedContent = new string[0];
                        arrstrCommaSeparatedContent = drJobTemplate["alert_when_runs_over_limit"].ToString().Split(',');
                        for (int iLoop = 0; iLoop < arrstrCommaSeparatedContent.Length; iLoop++)
                        {
                            arrstrCommaSeparatedContent[iLoop] = arrstrCommaSeparatedContent[iLoop].Trim();
                            if (arrstrCommaSeparatedContent[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                            {
                                strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job runs more than x hours x minutes)<br />";
                                break;
                            }
                        }                        
                    }
                    if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_late"].ToString()))
                    {
                        arrstrCommaSeparatedContent = new string[0];
                        arrstrCommaSeparatedContent = drJobTemplate["alert_when_job_late"].ToString().Split(',');
                        for (int iLoop = 0; iLoop < arrstrCommaSeparatedContent.Length; iLoop++)
                        {
                            arrstrCommaSeparatedContent[iLoop] = arrstrCommaSeparatedContent[iLoop].Trim();
                            if (arrstrCommaSeparatedContent[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                            {
                                strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job is late more than x hours x minutes)<br />";
                                break;
                            }
                        }  
                    }
                    if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_start_late"].ToString()))
                    {
                        arrstrCommaSeparatedContent = new string[0];
                        arrstrCommaSeparatedContent = drJobTemplate["alert_when_job_start_late"].ToString().Split(',');
                        for (int iLoop = 0; iLoop < arrstrCommaSeparatedContent.Length; iLoop++)
                        {
                            arrstrCommaSeparatedContent[iLoop] = arrstrCommaSeparatedContent[iLoop].Trim();
                            if (arrstrCommaSeparatedContent[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                            {
                                strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job has not started by time)<br />";
                                break;
                            }
                        }  
                    }
                    if (!String.IsNullOrEmpty(drJobTemplate["alert_when_job_end_late"].ToString()))
                    {
                        arrstrCommaSeparatedContent = new string[0];
                        arrstrCommaSeparatedContent = drJobTemplate["alert_when_job_end_late"].ToString().Split(',');
                        for (int iLoop = 0; iLoop < arrstrCommaSeparatedContent.Length; iLoop++)
                        {
                            arrstrCommaSeparatedContent[iLoop] = arrstrCommaSeparatedContent[iLoop].Trim();
                            if (arrstrCommaSeparatedContent[iLoop].ToString().Equals(drJobTemplate["ALERT_NAME"].ToString()))
                            {
                                strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Job Template: Notify if Job has not ended by time)<br />";
                                break;
                            }
                        }  
                    }
                }
            }
            if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[1].Rows.Count > 0)
            {
                arrstrNewLineSeparatedContent = new string[0];
                if (string.IsNullOrEmpty(strALERT))
                {
                    strALERT = strAlert.ToUpper();
                }
                // Every macro with a non-empty definition gets an UPDATE queued, whether or not
                // any of its lines matched, so unmatched macros are written back in their rebuilt
                // form.
                foreach (DataRow drMacro in dsResult.Tables[1].Rows)
                {                    
                    if (!String.IsNullOrEmpty(drMacro["DEFINITION"].ToString()))
                    {
                        arrstrNewLineSeparatedContent = drMacro["DEFINITION"].ToString().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        strDependentObjectName = HttpUtility.HtmlEncode(drMacro["MACRO"].ToString());
                        foreach (string strNAString in arrstrNewLineSeparatedContent)
                        {
                            strLine = strNAString;
                            arrstrSpaceSeparatedContent = new string[0];
                            // Each line is trimmed, split on single spaces and rejoined with
                            // single spaces, so inner spacing survives but leading and trailing
                            // blanks do not. With old name NIGHTLY and new name DAILY, "  nightly
                            // mail ops\r\n\r\nother x" is written back as "DAILY mail ops\r\nother
                            // x", and the blank line is dropped by the split.
                            arrstrSpaceSeparatedContent = strLine.Trim().Split(' ');
                            if (strLine.Trim().Split(' ')[0].ToUpper().Equals(strALERT))
                            {
                                // Only the first token is replaced, and it takes the new name
                                // exactly as the caller gave it.
                                arrstrSpaceSeparatedContent[0] = IN_szNewAlertName;
                                iResult++;
                            }
                            // A CRLF is added only between lines, so the rebuilt definition has no
                            // leading or trailing line break.
                            if (!string.IsNullOrEmpty(strListOfJobsAndMacros))
                            {
                                strListOfJobsAndMacros += "\r\n";
                            }
                            strListOfJobsAndMacros += String.Join(" ", arrstrSpaceSeparatedContent);                            
                        }//end of foreach
                        // A macro is reported once however many of its lines matched, and iResult
                        // is reset for the next macro.
                        if (iResult > 0)
                        {
                            strDependencyAlert = strDependencyAlert + strDependentObjectName + "(Macro: Alert)<br />";
                            iResult = 0;
                        }
                        stbuilder1.Append(" UPDATE [AJS_MACRO] SET [DEFINITION] ='" + L1000_EscapeSQLString(strListOfJobsAndMacros) + "'" + strNewLine);
                        stbuilder1.Append(" WHERE  [PCKEY] = " + drMacro["PCKEY"] + strNewLine);
                        strListOfJobsAndMacros = string.Empty;
                    }
                }
            }
            // Each statement from here sets one alert column of AJS_JOB_TEMPLATE to the new name
            // on rows where that column equals the old name.
            stbuilder.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strNewLine);
            stbuilder.Append("         [alert_when_job_start]  = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "' " + strNewLine);
            stbuilder.Append(" WHERE   [alert_when_job_start]  = '" + L1000_EscapeSQLString(strAlert) + "' " + strNewLine);
            stbuilder.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strNewLine);
            stbuilder.Append("         [alert_when_job_abend]  = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "' " + strNewLine);
            stbuilder.Append(" WHERE   [alert_when_job_abend]  = '" + L1000_EscapeSQLString(strAlert) + "' " + strNewLine);
            stbuilder.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strNewLine);
            stbuilder.Append("         [alert_when_runs_over_limit]    = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "' " + strNewLine);
            stbuilder.Append(" WHERE   [alert_when_runs_over_limit]    = '" + L1000_EscapeSQLString(strAlert) + "' " + strNewLine);
            stbuilder.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strNewLine);
            stbuilder.Append("         [alert_when_job_late]   = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "' " + strNewLine);
            stbuilder.Append(" WHERE   [alert_when_job_late]   = '" + L1000_EscapeSQLString(strAlert) + "' " + strNewLine);
            stbuilder.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strNewLine);
            stbuilder.Append("         [alert_when_job_start_late] = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "' " + strNewLine);
            stbuilder.Append(" WHERE   [alert_when_job_start_late] = '" + L1000_EscapeSQLString(strAlert) + "' " + strNewLine);
            stbuilder.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET  " + strNewLine);
            stbuilder.Append("         [alert_when_job_end_late]   = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "' " + strNewLine);
            stbuilder.Append(" WHERE   [alert_when_job_end_late]   = '" + L1000_EscapeSQLString(strAlert) + "' " + strNewLine);
            stbuilder.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strNewLine);
            // In exit-code rules the name is replaced inside the text, turning "Fire Alert OLD "
            // into "Fire Alert NEW ". The trailing space is part of the pattern, so "Fire Alert
            // OLD 2" changes while "Fire Alert OLDER 2" does not. The LIKE limits the update to
            // rows containing the pattern.
            stbuilder.Append("         [EXIT_CODE_HANDLING]    = REPLACE(CAST([EXIT_CODE_HANDLING] AS VARCHAR(MAX)),'Fire Alert " + L1000_EscapeSQLString(strAlert) + " ','Fire Alert " + L1000_EscapeSQLString(IN_szNewAlertName) + " ' ) " + strNewLine);
            stbuilder.Append(" WHERE   [EXIT_CODE_HANDLING] LIKE '%' + 'Fire Alert " + L1000_EscapeSQLString(strAlert) + " ' + '%' " + strNewLine);
            // Macro updates follow all job template statements in the same batch.
            stbuilder.Append(stbuilder1.ToString());
            objDBOperation.C1020_UpdateData(stbuilder.ToString(), out OUT_szError); //Rename Alert in Dependent Job Templates
            stbuilder.Length = 0;
            // The alert row is renamed only when the dependent updates reported no error, so a
            // failed batch leaves AJS_ALERT under its old name.
            if (String.IsNullOrEmpty(OUT_szError))
            {
              stbuilder.Length = 0;
              stbuilder.Append(" UPDATE  [AJS_ALERT]  SET " + strNewLine);
              stbuilder.Append("         [alert]         = '" + L1000_EscapeSQLString(IN_szNewAlertName) + "', " + strNewLine);
              stbuilder.Append("         [ownername]     = '" + L1000_EscapeSQLString(IN_szOwner) + "', " + strNewLine);
              // Along with the name, ownername is replaced with IN_szOwner and modify_time with
              // the server's current time.
              stbuilder.Append("         [modify_time]   = GETDATE() " + strNewLine);
              stbuilder.Append(" WHERE   [pckey]         = " + IN_iPCKey + strNewLine);
              objDBOperation.C1020_UpdateData(stbuilder.ToString(), out OUT_szError);
            
              stbuilder.Length = 0;
              objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully renamed the Alert");

              stbuilder.Append(" SELECT  [modify_time] " + strNewLine);
              stbuilder.Append(" FROM    [AJS_ALERT] " + strNewLine);
              stbuilder.Append(" WHERE   [pckey] = " + IN_iPCKey + " " + strNewLine);
              // modify_time is read back to return the database time of the rename, formatted by
              // L1140_FormatDate when not empty.
              OUT_szModifiedTime = objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError).ToString();
              if (!String.IsNullOrEmpty(OUT_szModifiedTime))
              {
                  OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);                
              }
              stbuilder.Length = 0;

              blnResult = true;
              // When dependents were found, the method still returns true but puts an HTML notice
              // in OUT_szError. Callers must therefore use the return value, not an empty
              // OUT_szError, to decide whether the rename succeeded.
              if (!String.IsNullOrEmpty(strDependencyAlert))
              {
                  strDependencyAlert = "Object '" + HttpUtility.HtmlEncode(strAlert) + "' is used in following objects and will be renamed accordingly:<br/><br/>" + strDependencyAlert;
                  blnResult = true;
                  OUT_szError = strDependencyAlert.ToString();
              }
            }
          }
          else
          {
            // A name taken by another alert returns false with this message and changes nothing.
            OUT_szError = "There is already an ALERT with this name ('" + IN_szNewAlertName + "') ";
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: There is already an alert with this name ('" + IN_szNewAlertName + "') ");
          }
        }
      }
    }
    catch (Exception ex)
    {
      // Any exception gives false with the exception message in OUT_szError.
      objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2060_RenameJobDefinition");
      OUT_szError = ex.Message;
    }
    finally
    {
        stbuilder = null;
        stbuilder1 = null;
        objDBOperation = null;
    }
    return blnResult;
}// eom

  
  /// <summary>Checks wether the specified ALERT name is a duplicate one.</summary>     
  /// <param name="IN_szAlertName">Field Value : Alert Name.</param>  
  /// <param name="IN_iPCKey">Primary key of the Alert.</param>     
  /// <param name="OUT_szError">Error message (if any) returned by the DB.</param>         
  /// <returns>Logical value (true/false) indicating whether the specified ALERT name is duplicate or not.</returns>         
public bool L2180_CheckDuplicateAlertName(string IN_szAlertName, int IN_iPCKey, out string OUT_szError)
{   
    // Returns true when an alert already uses the trimmed name. With a positive key, that alert's
    // own row is excluded, so an existing alert keeping its name is not a duplicate. A key of zero
    // or below checks against all rows, as for an alert not yet saved.
    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2180_CheckDuplicateAlertName");
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szAlertName", IN_szAlertName.ToString());
    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

    DBOperation objDBOperation = null;
    StringBuilder stbuilder = null;
    bool blnResult = false;
    OUT_szError = string.Empty;
    int iCount;
    string strNewLine=  "\r\n";

    try
    {
        // An empty name returns false without querying.
        if (!string.IsNullOrEmpty(IN_szAlertName))
        {
            objDBOperation = new DBOperation(out OUT_szError);
            stbuilder = new StringBuilder();
            if (string.IsNullOrEmpty(OUT_szError))
            {
                stbuilder.Append(" SELECT  Count(1) " + strNewLine);
                stbuilder.Append(" FROM    [AJS_ALERT] " + strNewLine);
                stbuilder.Append(" WHERE   [ALERT] = '" + L1000_EscapeSQLString(IN_szAlertName.Trim()) + "'" + strNewLine);
                if (IN_iPCKey > 0)
                {
                    stbuilder.Append(" AND   [PCKEY] <> " + IN_iPCKey + strNewLine);
                }
                // Count(1) yields the number of rows with that name; any count above zero means
                // the name is taken.
                iCount = Convert.ToInt32(objDBOperation.C1030_GetValue(stbuilder.ToString(), out OUT_szError));
                if (iCount > 0)
                {
                    blnResult = true;
                }
            }
        }
    }
    catch (Exception ex)
    {
        // On an exception the error is only logged: the method returns false, and OUT_szError
        // keeps whatever value it held when the exception was thrown.
        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2180_CheckDuplicateAlertName");        
    }
    finally
    {
        objDBOperation = null;
        stbuilder = null;
    }
    return blnResult;
}//eom
}
