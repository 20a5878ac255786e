/*
 * Renames a macro record and carries the new name into the job-template and alert columns listed
 * in its update batch. It also reads calendar records, either as DataSets or as a JSON tree. Each
 * method opens its own DBOperation, builds SQL text in a StringBuilder with "\r\n" line ends, and
 * reports failures through an out error string or a logged exception instead of throwing. The
 * rename first rejects a name held by another record. It then scans dependents through
 * L2300_GetDependencyMacro only to build a message, rewrites the references in one batch, and
 * updates the macro row last. L2360_GetCalendarListAsJSON gets its rows from
 * L2350_GetCalendarList, and L2340_CheckDuplicateMacroName runs a duplicate test like the rename's
 * on its own.
 */
using System;
using System.Data;
using System.Text;
using LANRIMEX.M_9000_AJS_DAL;
using LANRIMEX;

/// <summary>
/// Functions Module
/// </summary>
public partial class Functions
{
    /// <summary>
    /// Returns true once the reference batch reports no error. It returns false with OUT_szError
    /// empty when IN_iPCKey is not positive. It returns false with a message when the name is
    /// taken, DBOperation reports an error, the dependency lookup fails, or an exception is caught.
    /// On success OUT_szError may still carry an HTML list of dependents, so callers must test the
    /// return value, not the error string. OUT_szModifiedTime receives the stored modify_time after
    /// formatting.
    /// </summary>
    public bool L2330_RenameMacroDefinition(int IN_iPCKey, int IN_iMacroCategory, string IN_szNewMacroName, string IN_szOwner, string IN_szServer, out string OUT_szModifiedTime, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2330_RenameMacroDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewMacroName", IN_szNewMacroName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szOwner", IN_szOwner);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szServer", IN_szServer);
        DBOperation objDB;
        StringBuilder sbSQL;
        DataSet objDataSet;
        // result is set to true only in the success branch after the reference updates, so every
        // early exit reports failure.
        bool result = false;
        int intLen = 0;
        int intChkDup = 0;
        string[] arrObj;
        string[] arrObjValue;
        // Each SQL fragment ends with CRLF, so the concatenated statements stay on separate lines
        // in the batch text sent to the server.
        string strCRLF = "\r\n";
        OUT_szError = string.Empty;
        string strOldMacroName = string.Empty;
        string strTmpOldMacroName = string.Empty;
        string strMacroName = string.Empty;
        // strUsedByObj holds the alert name of the current alert row. strUsingAlert collects one
        // HTML line per dependent found, across both dependency tables.
        string strUsedByObj = string.Empty;
        string strUsingAlert = string.Empty;
        string strTemp = string.Empty;
        string strSqlOldMacroName = string.Empty;
        string strSqlNewMacroName = string.Empty;
        // The macro row keeps the full new name; only the reference updates use a trimmed one.
        string strFullNewMacroName = IN_szNewMacroName;
        OUT_szModifiedTime = string.Empty;

        try
        {
            // A non-positive key skips all work, leaving result false and OUT_szError empty, so
            // the caller gets a failure with no message.
            if (IN_iPCKey > 0)
            {
                // DBOperation reports connection setup problems through its out parameter, and
                // every later step depends on that value being empty.
                objDB = new DBOperation(out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    sbSQL = new StringBuilder();
                    //Check for any macro exists with requested macro name
                    sbSQL.Append(" SELECT  Count(1) " + strCRLF);
                    sbSQL.Append(" FROM    [AJS_MACRO] " + strCRLF);
                    // Counts macros already named IN_szNewMacroName, using the full name before
                    // any event prefix is dropped. The record being renamed is excluded, so
                    // renaming a macro to its current name is not a conflict. Example: pckey 7
                    // named ABC renamed to ABC gives a count of 0 and the rename proceeds.
                    sbSQL.Append(" WHERE   [macro] = '" + L1000_EscapeSQLString(IN_szNewMacroName) + "' " + strCRLF);
                    sbSQL.Append(" AND     [pckey] <> " + IN_iPCKey + strCRLF);

                    // C1030_GetValue returns a single scalar; ToString followed by Convert.ToInt32
                    // turns the COUNT into an int.
                    intChkDup = Convert.ToInt32(objDB.C1030_GetValue(sbSQL.ToString(), out OUT_szError).ToString());
                    // Setting Length to 0 empties the shared builder so the next statement does
                    // not carry this query's text.
                    sbSQL.Length = 0;
                    
                    // A count of zero lets the rename continue. Any positive count goes to the
                    // else branch, which sets the duplicate message and returns false.
                    if (intChkDup <= 0)
                    {
                        sbSQL.Append(" SELECT [MACRO] " + strCRLF);
                        sbSQL.Append("  FROM  [AJS_MACRO] " + strCRLF);
                        // Reads the current name before anything changes, because it is needed
                        // both to find dependents and as the search text in the reference updates.
                        sbSQL.Append("  WHERE [PCKEY]\t= " + IN_iPCKey + strCRLF);

                        //Get old macro name
                        strOldMacroName = objDB.C1030_GetValue(sbSQL.ToString(), out OUT_szError).ToString();
                        sbSQL.Length = 0;

                        // For event macros the first character of both the old and new names is
                        // dropped. The shortened names are used for the dependency lookup and the
                        // reference updates, while the macro row later gets strFullNewMacroName.
                        // Example: old "#OLD" and new "#NEW" become "OLD" and "NEW", a job_file of
                        // "run OLD" becomes "run NEW", and the macro row stores "#NEW". An empty
                        // name makes Substring throw, and the catch turns that into OUT_szError.
                        if (IN_iMacroCategory == (int)conConstants.MacroType.CONST_EVENT)
                        {
                            intLen = strOldMacroName.Length;
                            strOldMacroName = strOldMacroName.Substring(1, intLen - 1);
                            intLen = IN_szNewMacroName.Length;
                            IN_szNewMacroName = IN_szNewMacroName.Substring(1, intLen - 1);
                        }

                        // The code reads the returned DataSet as two tables. Table 0 holds
                        // job-template rows with NAME, MACRO_NAME and the template columns
                        // compared below. Table 1 holds alert rows with an alert column and the
                        // alert address columns.
                        objDataSet = L2300_GetDependencyMacro(strOldMacroName, out OUT_szError);
                        arrObj = new string[0];
                        // A dependency-lookup error stops the rename before any update runs,
                        // leaving result false and the lookup's message in OUT_szError.
                        if (string.IsNullOrEmpty(OUT_szError))
                        {
                            //Begin : Additional step to check the object, its using the selected macro
                            if (objDataSet != null && objDataSet.Tables.Count > 0)
                            {
                                if (objDataSet.Tables[0].Rows.Count > 0)
                                {
                                    strTmpOldMacroName = strOldMacroName.ToUpper();
                                    // Each template row adds one line per matching column, so a
                                    // template that uses the macro in two alert slots appears
                                    // twice.
                                    foreach (DataRow dr in objDataSet.Tables[0].Rows)
                                    {
                                        // NAME is the template name shown in the report line,
                                        // while MACRO_NAME is the value compared against the
                                        // template's columns.
                                        strMacroName = dr["NAME"].ToString();
                                        // Only the columns tied to the macro's category are
                                        // checked here. A category with no case adds nothing to
                                        // the list but still gets the full update batch.
                                        switch (IN_iMacroCategory)
                                        {
                                            case (int)conConstants.MacroType.CONST_MESSAGE:
                                                // Message macros are matched by exact,
                                                // case-sensitive equality of each of the six alert
                                                // columns against MACRO_NAME.
                                                if (!string.IsNullOrEmpty(dr["alert_when_job_start"].ToString()))
                                                {
                                                    if (dr["alert_when_job_start"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify when Job starts)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["alert_when_job_abend"].ToString()))
                                                {
                                                    if (dr["alert_when_job_abend"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify if structural error happens)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["alert_when_runs_over_limit"].ToString()))
                                                {
                                                    if (dr["alert_when_runs_over_limit"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify if Job runs more than x hours x minutes)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["alert_when_job_late"].ToString()))
                                                {
                                                    if (dr["alert_when_job_late"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify if Job is late more than x hours x minutes)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["alert_when_job_start_late"].ToString()))
                                                {
                                                    if (dr["alert_when_job_start_late"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify if Job has not started by time)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["alert_when_job_end_late"].ToString()))
                                                {
                                                    if (dr["alert_when_job_end_late"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify if Job has not ended by time)<br />";
                                                    }
                                                }
                                                break;
                                            // Server macros are matched as whole words inside
                                            // queues: line breaks become spaces, the text is split
                                            // on single spaces, and each piece is trimmed.
                                            // Example: "SRV\Q1\r\nMAC1" becomes "SRV\Q1 MAC1",
                                            // splits into "SRV\Q1" and "MAC1", and matches MAC1.
                                            // The break after the first match keeps the row from
                                            // being listed twice.
                                            case (int)conConstants.MacroType.CONST_SERVER:
                                                if (!string.IsNullOrEmpty(dr["queues"].ToString()))
                                                {
                                                    arrObjValue = new string[0];
                                                    strTemp = dr["queues"].ToString();
                                                    strTemp = strTemp.Replace(strCRLF, " ");
                                                    string strQueue = strTemp.ToString();
                                                    arrObjValue = strQueue.Split(' ');

                                                    for (int i = 0; i < arrObjValue.Length; i++)
                                                    {
                                                        arrObjValue[i] = arrObjValue[i].Trim();
                                                        // Equals here is ordinal and case-sensitive, so MAC1
                                                        // does not match mac1.
                                                        if (arrObjValue[i].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                        {
                                                            strUsingAlert = strUsingAlert + strMacroName + "(Job Template: server\\queue)<br />";
                                                            break;
                                                        }
                                                    }
                                                }
                                                break;
                                            // Job-script macros compare the two js_ columns
                                            // exactly, using the same labels as the message case.
                                            case (int)conConstants.MacroType.CONST_JOB_SCRIPT:
                                                if (!string.IsNullOrEmpty(dr["js_when_job_start"].ToString()))
                                                {
                                                    if (dr["js_when_job_start"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify when Job starts)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["js_when_job_abend"].ToString()))
                                                {
                                                    if (dr["js_when_job_abend"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Notify if structural error happens)<br />";
                                                    }
                                                }
                                                break;
                                            // Event macros match anywhere inside job_file,
                                            // job_params or log_file through IndexOf, so a name
                                            // embedded in a longer path or argument string counts.
                                            case (int)conConstants.MacroType.CONST_EVENT:
                                                if (!string.IsNullOrEmpty(dr["job_file"].ToString()))
                                                {
                                                    if (dr["job_file"].ToString().IndexOf(dr["MACRO_NAME"].ToString()) > -1)
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Job file)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["job_params"].ToString()))
                                                {
                                                    if (dr["job_params"].ToString().IndexOf(dr["MACRO_NAME"].ToString()) > -1)
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Job params)<br />";
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(dr["log_file"].ToString()))
                                                {
                                                    if (dr["log_file"].ToString().IndexOf(dr["MACRO_NAME"].ToString()) > -1)
                                                    {
                                                        strUsingAlert = strUsingAlert + strMacroName + "(Job Template: Log file)<br />";
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                            // The second table carries alert rows, whose address columns are
                            // checked against MACRO_NAME in the same report-only way.
                            if (objDataSet != null && objDataSet.Tables.Count > 0)
                            {
                                if (objDataSet.Tables[1].Rows.Count > 0)
                                {
                                    if (string.IsNullOrEmpty(strTmpOldMacroName))
                                    {
                                        strTmpOldMacroName = strOldMacroName;
                                    }
                                    foreach (DataRow dr in objDataSet.Tables[1].Rows)
                                    {
                                        // Alert rows are reported under their alert name, not a
                                        // template name.
                                        strUsedByObj = dr["alert"].ToString();
                                        switch (IN_iMacroCategory)
                                        {
                                            case (int)conConstants.MacroType.CONST_PAGER:
                                                // Pager macros are split out of phone on spaces, so
                                                // "P1 P2" lists the alert when MACRO_NAME is P1 or
                                                // P2. Unlike queues, line breaks are not turned into
                                                // spaces first.
                                                if (!string.IsNullOrEmpty(dr["phone"].ToString()))
                                                {
                                                    arrObjValue = new string[0];
                                                    arrObjValue = dr["phone"].ToString().Split(' ');
                                                    for (int i = 0; i < arrObjValue.Length; i++)
                                                    {
                                                        arrObjValue[i] = arrObjValue[i].Trim();
                                                        if (arrObjValue[i].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                        {
                                                            strUsingAlert = strUsingAlert + strUsedByObj + "(alert: pager)<br />";
                                                            break;
                                                        }
                                                    }
                                                }
                                                break;
                                            case (int)conConstants.MacroType.CONST_EMAIL:
                                                // Email addresses are separated by semicolons and
                                                // trimmed, so "a; MAC1" still matches MAC1. The to
                                                // and cc columns are checked separately and can each
                                                // add a line.
                                                if (!string.IsNullOrEmpty(dr["email_to"].ToString()))
                                                {
                                                    arrObjValue = new string[0];
                                                    arrObjValue = dr["email_to"].ToString().Split(';');
                                                    for (int i = 0; i < arrObjValue.Length; i++)
                                                    {
                                                        arrObjValue[i] = arrObjValue[i].Trim();
                                                        if (arrObjValue[i].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                        {
                                                            strUsingAlert = strUsingAlert + strUsedByObj + "(alert: email:to)<br />";
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (!string.IsNullOrEmpty(dr["email_cc"].ToString()))
                                                {
                                                    arrObjValue = new string[0];
                                                    arrObjValue = dr["email_cc"].ToString().Split(';');
                                                    for (int i = 0; i < arrObjValue.Length; i++)
                                                    {
                                                        arrObjValue[i] = arrObjValue[i].Trim();
                                                        if (arrObjValue[i].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                        {
                                                            strUsingAlert = strUsingAlert + strUsedByObj + "(alert: email:cc)<br />";
                                                            break;
                                                        }
                                                    }
                                                }
                                                break;
                                            case (int)conConstants.MacroType.CONST_WINDOWS_MESSAGE:
                                                // Windows message recipients hold a single value and
                                                // are matched exactly.
                                                if (!string.IsNullOrEmpty(dr["message_sendto"].ToString()))
                                                {
                                                    if (dr["message_sendto"].ToString().Equals(dr["MACRO_NAME"].ToString()))
                                                    {
                                                        strUsingAlert = strUsingAlert + strUsedByObj + "(alert: Windows Message)<br />";
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                            //End : Additional step to check the object, its using the selected macro

                            strSqlOldMacroName = L1000_EscapeSQLString(strOldMacroName);
                            // Both names are escaped once with L1000_EscapeSQLString and reused in
                            // every statement of the batch. For event macros these are the
                            // shortened names.
                            strSqlNewMacroName = L1000_EscapeSQLString(IN_szNewMacroName);

                            //Update the macro name in all macro's using the macro
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            // Single-value columns are updated only where they equal the old name
                            // exactly, and the whole value is set to the new name.
                            sbSQL.Append("         [alert_when_job_start]  = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [alert_when_job_start]  = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [alert_when_job_abend]  = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [alert_when_job_abend]  = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [alert_when_runs_over_limit]    = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [alert_when_runs_over_limit]    = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [alert_when_job_late]   = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [alert_when_job_late]   = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [alert_when_job_start_late] = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [alert_when_job_start_late] = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET  " + strCRLF);
                            sbSQL.Append("         [alert_when_job_end_late]   = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [alert_when_job_end_late]   = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [js_when_job_start]     = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [js_when_job_start]     = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET  " + strCRLF);
                            sbSQL.Append("         [js_when_job_abend]     = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [js_when_job_abend]     = '" + strSqlOldMacroName + "' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            // List and free-text columns use REPLACE on the value cast to
                            // VARCHAR(MAX), for rows whose value contains the old name, and
                            // REPLACE rewrites every occurrence. Example: queues "SRV\Q1 OLD",
                            // with OLD renamed to NEW, becomes "SRV\Q1 NEW".
                            sbSQL.Append("         [queues]    = REPLACE(CAST([queues] AS VARCHAR(MAX)),'" + strSqlOldMacroName + "','" + strSqlNewMacroName + "' ) " + strCRLF);
                            sbSQL.Append(" WHERE   [queues] LIKE '%" + strSqlOldMacroName + "%' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [job_file]    = REPLACE(CAST([job_file] AS VARCHAR(MAX)),'" + strSqlOldMacroName + "','" + strSqlNewMacroName + "' ) " + strCRLF);
                            sbSQL.Append(" WHERE   [job_file] LIKE '%" + strSqlOldMacroName + "%' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [job_params]    = REPLACE(CAST([job_params] AS VARCHAR(MAX)),'" + strSqlOldMacroName + "','" + strSqlNewMacroName + "' ) " + strCRLF);
                            sbSQL.Append(" WHERE   [job_params] LIKE '%" + strSqlOldMacroName + "%' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_JOB_TEMPLATE] SET " + strCRLF);
                            sbSQL.Append("         [log_file]    = REPLACE(CAST([log_file] AS VARCHAR(MAX)),'" + strSqlOldMacroName + "','" + strSqlNewMacroName + "' ) " + strCRLF);
                            sbSQL.Append(" WHERE   [log_file] LIKE '%" + strSqlOldMacroName + "%' " + strCRLF);
                            // Alert columns follow the same split: phone and the two email columns
                            // get substring replacement, while message_sendto is matched exactly.
                            sbSQL.Append(" UPDATE  [AJS_ALERT] SET " + strCRLF);
                            sbSQL.Append("         [phone]    = REPLACE(CAST([phone] AS VARCHAR(MAX)),'" + strSqlOldMacroName + "','" + strSqlNewMacroName + "' ) " + strCRLF);
                            sbSQL.Append(" WHERE   [phone] LIKE '%" + strSqlOldMacroName + "%' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_ALERT] SET " + strCRLF);
                            sbSQL.Append("         [email_to]    = REPLACE(CAST([email_to] AS VARCHAR(MAX)),'" + strSqlOldMacroName + "','" + strSqlNewMacroName + "' ) " + strCRLF);
                            sbSQL.Append(" WHERE   [email_to] LIKE '%" + strSqlOldMacroName + "%' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_ALERT] SET " + strCRLF);
                            sbSQL.Append("         [email_cc]    = REPLACE(CAST([email_cc] AS VARCHAR(MAX)),'" + strSqlOldMacroName + "','" + strSqlNewMacroName + "' ) " + strCRLF);
                            sbSQL.Append(" WHERE   [email_cc] LIKE '%" + strSqlOldMacroName + "%' " + strCRLF);
                            sbSQL.Append(" UPDATE  [AJS_ALERT] SET  " + strCRLF);
                            sbSQL.Append("         [message_sendto]        = '" + strSqlNewMacroName + "' " + strCRLF);
                            sbSQL.Append(" WHERE   [message_sendto]        = '" + strSqlOldMacroName + "' " + strCRLF);

                            // All the UPDATE statements go to the server in this one call. The
                            // batch runs for every category, not only the one whose dependents
                            // were listed.
                            objDB.C1020_UpdateData(sbSQL.ToString(), out OUT_szError);
                            sbSQL.Length = 0;

                            // The macro row is renamed only after the reference batch reports no
                            // error, so a failed batch leaves the macro under its old name.
                            if (string.IsNullOrEmpty(OUT_szError))
                            {
                                sbSQL.Length = 0;
                                sbSQL.Append(" UPDATE  [AJS_MACRO]  SET " + strCRLF);
                                // The stored name is the full new name, including any first
                                // character dropped for event macros. The owner is replaced, and
                                // modify_time is set from the database clock.
                                sbSQL.Append("         [macro]         = '" + L1000_EscapeSQLString(strFullNewMacroName) + "', " + strCRLF);
                                sbSQL.Append("         [ownername]     = '" + L1000_EscapeSQLString(IN_szOwner) + "', " + strCRLF);
                                sbSQL.Append("         [modify_time]   = GETDATE() " + strCRLF);
                                sbSQL.Append(" WHERE   [pckey]         = " + IN_iPCKey + strCRLF);

                                objDB.C1020_UpdateData(sbSQL.ToString(), out OUT_szError);
                                sbSQL.Length = 0;

                                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully renamed the Macro");

                                //Fetching Last modify date
                                sbSQL.Append(" SELECT  [modify_time] " + strCRLF);
                                // modify_time is read back, not computed locally, so
                                // OUT_szModifiedTime matches what GETDATE() stored. An empty
                                // result is returned unformatted.
                                sbSQL.Append(" FROM    [AJS_MACRO] " + strCRLF);
                                sbSQL.Append(" WHERE   [pckey] = " + IN_iPCKey + " " + strCRLF);
                                OUT_szModifiedTime = objDB.C1030_GetValue(sbSQL.ToString(), out OUT_szError).ToString();
                                if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                                {
                                    OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                                }
                                sbSQL.Length = 0;

                                result = true;
                                // Example: renaming OLD when template T1 uses it in its abend slot
                                // yields "Object 'OLD' is used in following objects and will be
                                // renamed accordingly:" followed by "T1(Job Template: Notify if
                                // structural error happens)<br />".
                                if (!string.IsNullOrEmpty(strUsingAlert))
                                {
                                    strUsingAlert = "Object '" + strOldMacroName + "' is used in following objects and will be renamed accordingly:<br/><br/>" + strUsingAlert;
                                    result = true;
                                    OUT_szError = strUsingAlert.ToString();
                                }
                            }
                        }
                    }
                    else
                    {
                        // The duplicate message quotes the full requested name, and the method
                        // returns false.
                        OUT_szError = "There is already an MACRO with this name ('" + IN_szNewMacroName + "') ";
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Error: There is already an macro with this name ('" + IN_szNewMacroName + "') ");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including a Substring failure on an empty event name or a failed
            // conversion of a query result, ends with result false and the exception message in
            // OUT_szError.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2330_RenameMacroDefinition");
            OUT_szError = ex.Message;
        }

        return result;
    }

    /// <summary>
    /// Returns true when a macro other than IN_iPCKey already uses the trimmed name. A key of 0 or
    /// less checks against all macros, as for a new record. An empty name, a connection error or
    /// any exception yields false. Exceptions are only logged, so OUT_szError keeps whatever
    /// DBOperation or the query set.
    /// </summary>
    public bool L2340_CheckDuplicateMacroName(string IN_szMacroName, int IN_iPCKey, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2180_CheckDuplicateMacroName");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szMacroName", IN_szMacroName.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        DBOperation objDB;
        StringBuilder sbSQL;
        bool blnResult = false;
        OUT_szError = string.Empty;
        int intResult;
        string strCRLF = "\r\n";

        try
        {
            if (!string.IsNullOrEmpty(IN_szMacroName))
            {
                objDB = new DBOperation(out OUT_szError);
                sbSQL = new StringBuilder();
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    sbSQL.Append(" SELECT  Count(1) " + strCRLF);
                    sbSQL.Append(" FROM    [AJS_MACRO] " + strCRLF);
                    // The name is trimmed before comparing, unlike L2330_RenameMacroDefinition,
                    // which compares the name as passed. Example: " ABC " is looked up as "ABC".
                    sbSQL.Append(" WHERE   [MACRO] = '" + L1000_EscapeSQLString(IN_szMacroName.Trim()) + "'" + strCRLF);
                    // Excluding the current key lets an edited macro keep its own name without
                    // being reported as a duplicate.
                    if (IN_iPCKey > 0)
                    {
                        sbSQL.Append(" AND   [PCKEY] <> " + IN_iPCKey + strCRLF);
                    }
                    // The scalar goes straight to Convert.ToInt32, and any count above zero sets
                    // the result to true.
                    intResult = Convert.ToInt32(objDB.C1030_GetValue(sbSQL.ToString(), out OUT_szError));
                    if (intResult > 0)
                    {
                        blnResult = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2340_CheckDuplicateMacroName");
        }
        finally
        {
            // Clearing the locals in finally does not affect the returned value.
            objDB = null;
            sbSQL = null;
        }

        return blnResult;
    }

    /// <summary>
    /// Returns every calendar except those of type 3, sorted by type and then name, or null when an
    /// exception occurs. Errors reported through strErr are not passed back. Only the list columns
    /// are selected; L2360_GetCalendarDefinition reads the full definition of one calendar.
    /// </summary>
    public DataSet L2350_GetCalendarList()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2350_GetCalendarList");
        StringBuilder objSQL;
        DBOperation objDB;
        DataSet objDataset = null;
        string strCRLF;
        string strErr = string.Empty;

        strCRLF = "\r\n";
        try
        {
            objSQL = new StringBuilder();
            objDB = new DBOperation(out strErr);
            objSQL.Append(" SELECT      M.[type], M.[pckey], M.[name], M.[modify_time], M.[description] " + strCRLF);
            objSQL.Append(" FROM        [AJS_CALENDAR] M " + strCRLF);
            // Type 3 is left out of the list; L2360_GetCalendarDefinition reaches that record when
            // asked for key 0.
            objSQL.Append(" WHERE       M.[type] <> 3 " + strCRLF);
            objSQL.Append(" ORDER BY    M.[type] ASC, M.[name] ASC ");
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());
            // C1010_GetData runs the query and returns the result set. strErr is filled on failure
            // but is not returned, so the caller sees only the DataSet.
            objDataset = objDB.C1010_GetData(objSQL.ToString(), out strErr);
            if (objDataset != null)
            {
                if (objDataset.Tables.Count > 0)
                {
                    if (objDataset.Tables[0].Rows.Count > 0)
                    {
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objData", objDataset.Tables[0].Rows.Count.ToString());
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2350_GetCalendarList");
        }
        finally
        {
            objSQL = null;
            objDB = null;
        }
        return objDataset;
    }

    /// <summary>
    /// Builds the calendar tree as a hand-written JSON string. It has a root with open_state and
    /// has_calendars flags and a calendar array with one group per type 0, 1 and 2, named
    /// Definition, Every and Period, each holding its items. Returns an empty string when the list
    /// is null or has no rows. On an exception the error is logged and the text built so far is
    /// returned, with OUT_szError left empty.
    /// </summary>
    public string L2360_GetCalendarListAsJSON(out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2360_GetCalendarListAsJSON");
        OUT_szError = string.Empty;
        StringBuilder objSbResult = null;
        StringBuilder objSbLst;
        DataSet objDs;
        DataRow[] objDr;
        // The array index doubles as the calendar type code, so position 0 is type 0. Type 3 never
        // appears because the list query excludes it.
        string[] arrCalendarType = { "Definition", "Every", "Period" };

        try
        {
            objSbResult = new StringBuilder();   // store result string

            objDs = L2350_GetCalendarList();
            if (objDs != null)
            {
                if (objDs.Tables.Count > 0)
                {
                    if (objDs.Tables[0].Rows.Count > 0)
                    {
                        objSbLst = new StringBuilder();  // string builder for calendar list
                        objSbResult.Append("{");
                        objSbResult.Append("\"open_state\":false,");
                        if (objDs.Tables[0].Rows.Count > 0)
                        {
                            objSbResult.Append("\"has_calendars\":true,");
                        }
                        else
                        {
                            objSbResult.Append("\"has_calendars\":false,");
                        }
                        objSbResult.Append("\"calendar\":[");
                        // A group is written for each entry of arrCalendarType even when it has no
                        // rows. Such a group gets an empty items array and has_calendars false.
                        for (int i = 0; i < arrCalendarType.Length; i++)
                        {
                            if (i > 0)
                            {
                                objSbResult.Append(",");
                            }
                            // Each group header carries the ###HAS_CATEGORY### marker because
                            // whether the type has rows is known only after filtering. The doubled
                            // braces are literal braces in string.Format, and type is written as a
                            // quoted string such as "0".
                            objSbResult.Append(string.Format("{{\"type\":\"{0}\",\"name\":\"{1}\",\"has_calendars\":###HAS_CATEGORY###,\"open_state\":false,\"items\":[", i, arrCalendarType[i].ToString()));
                            objSbLst.Length = 0;
                            // DataTable.Select filters the rows already loaded, so no extra query
                            // runs per type.
                            objDr = objDs.Tables[0].Select("type = " + i);
                            foreach (DataRow dr in objDr)
                            {
                                // objSbLst is emptied for each group, so a comma goes before every
                                // item except the first one in that group.
                                if (objSbLst.Length > 0)
                                {
                                    objSbLst.Append(",");
                                }
                                objSbLst.Append("{");
                                // A null pckey drops that key from the item entirely. A null name,
                                // date or description is written as an empty string, so every item
                                // has those three keys.
                                if (!DBNull.Value.Equals(dr["pckey"]))
                                {
                                    objSbLst.Append("\"pckey\":\"" + dr["pckey"].ToString() + "\",");
                                }
                                if (!DBNull.Value.Equals(dr["name"]))
                                {
                                    // Name and description go through L1000_ReplaceDoubleQuote and
                                    // then L1000_EscapeJsonString before being placed between
                                    // quotes.
                                    objSbLst.Append("\"name\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["name"].ToString())) + "\",");
                                }
                                else
                                {
                                    objSbLst.Append("\"name\":\"\",");
                                }
                                if (!DBNull.Value.Equals(dr["modify_time"]))
                                {
                                    // Dates are formatted with L1140_FormatDate, the same helper
                                    // the rename uses for OUT_szModifiedTime.
                                    objSbLst.Append("\"date\":\"" + L1140_FormatDate(dr["modify_time"].ToString()) + "\",");
                                }
                                else
                                {
                                    objSbLst.Append("\"date\":\"\",");
                                }
                                if (!DBNull.Value.Equals(dr["description"]))
                                {
                                    objSbLst.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["description"].ToString())) + "\"");
                                }
                                else
                                {
                                    objSbLst.Append("\"description\":\"\"");
                                }
                                objSbLst.Append("}");
                            }
                            // The closing ]} ends both the items array and the group object opened
                            // by the header.
                            objSbLst.Append("]}");
                            objSbResult.Append(objSbLst.ToString());
                            // Replace acts on the whole builder, but only one marker exists at
                            // this point because each is replaced before the next header is
                            // appended. Example: Definition with two rows becomes true, and Every
                            // with none becomes false.
                            objSbResult.Replace("###HAS_CATEGORY###", objDr.Length > 0 ? "true" : "false");
                        }
                        // Closes the calendar array and the root object. With three groups the
                        // text has the shape
                        // {"open_state":false,"has_calendars":true,"calendar":[{...},{...},{...}]}.
                        objSbResult.Append("]}");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2360_GetCalendarListAsJSON");
        }
        // objSbResult is created at the start of the try, so this returns an empty string when no
        // rows were found.
        return objSbResult.ToString();
    }

    /// <summary>
    /// Returns the full definition row for one calendar. When IN_iPCKey is 0 it first looks up the
    /// key of the type 3 calendar, which L2350_GetCalendarList leaves out. The result is null when
    /// an exception occurs and may hold an empty table when no row has the key. Errors in strErr
    /// are not returned.
    /// </summary>
    public DataSet L2360_GetCalendarDefinition(int IN_iPCKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2360_GetCalendarDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        StringBuilder objSQL;
        DBOperation objDB;
        DataSet objDataset = null;
        string strCRLF;
        string strErr = string.Empty;

        strCRLF = "\r\n";
        try
        {
            objSQL = new StringBuilder();
            objDB = new DBOperation(out strErr);
            // Only a key of exactly 0 triggers the lookup; a negative key goes straight into the
            // main query.
            if (IN_iPCKey == 0)
            {
                objSQL.Append("SELECT pckey from AJS_CALENDAR WHERE type=3");
                // The lookup's scalar replaces the parameter and becomes the key for the main
                // query.
                IN_iPCKey = Convert.ToInt32(objDB.C1030_GetValue(objSQL.ToString(), out strErr));
            }
            // The builder is cleared whether or not the lookup ran, so the main query always
            // starts from empty text.
            objSQL.Length = 0;
            objSQL.Append(" SELECT [pckey], [modify_time], [name], [description], [type], [include_list], [exclude_list], " + strCRLF);
            // w1 through w52 and wlast are read as separate columns, along with the day, weekday,
            // month and holiday options.
            objSQL.Append("\t\t[every_option], [w1], [w2], [w3], [w4], [w5], [w6], [w7], [w8], [w9], [w10], [w11], [w12], [w13], " + strCRLF);
            objSQL.Append(" \t[w14], [w15], [w16], [w17], [w18], [w19], [w20], [w21], [w22], [w23], [w24], [w25], [w26], [w27], " + strCRLF);
            objSQL.Append(" \t[w28], [w29], [w30], [w31], [w32], [w33], [w34], [w35], [w36], [w37], [w38], [w39], [w40], [w41], " + strCRLF);
            objSQL.Append(" \t[w42], [w43], [w44], [w45], [w46], [w47], [w48], [w49], [w50], [w51], [w52], [wlast], [day_option], " + strCRLF);
            objSQL.Append(" \t[sunday], [monday], [tuesday], [wednesday], [thursday], [friday], [saturday], [year_option], [january], " + strCRLF);
            // The feburary column is aliased as february, so callers read that value under the
            // name february.
            objSQL.Append(" \t[feburary] AS 'february', [march], [april], [may], [june], [july], [august], [september], [october], [november], " + strCRLF);
            objSQL.Append(" \t[december], [period], [holiday_option] " + strCRLF);
            objSQL.Append(" FROM\t[AJS_CALENDAR] " + strCRLF);
            // The key is an int, so it is written into the SQL text without quotes.
            objSQL.Append(" WHERE \t[pckey] = " + IN_iPCKey);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());
            objDataset = objDB.C1010_GetData(objSQL.ToString(), out strErr);
            if (objDataset != null)
            {
                if (objDataset.Tables.Count > 0)
                {
                    if (objDataset.Tables[0].Rows.Count > 0)
                    {
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objData", objDataset.Tables[0].Rows.Count.ToString());
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2360_GetCalendarDefinition");
        }
        finally
        {
            objSQL = null;
            objDB = null;
        }
        return objDataset;
    }
}
