/*
 * Works as a single HTTP endpoint. It reads every known parameter from the request first, checks a
 * key, then branches on the "action" value. Each branch makes one call on Functions, Encryption or
 * AUDIT_LOG and writes that call's result as the raw response body. Page_Load fills a set of
 * locals from Request, with defaults for absent values, so each switch branch picks only the ones
 * it needs, and several locals are reused as out targets. Except for GET_PUBLIC_KEY, GET_KEY_VALUE
 * and DEFAULT, a non-blank key must pass C5030_ValidateKey against the machine name before any
 * branch runs. Replies are plain strings whose fields are joined by "|||", mostly led by "True",
 * "False" or "Error:", and any exception during parsing or dispatch is caught and written as
 * "Error: " plus its message.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class _Service : System.Web.UI.Page
{
    /// <summary>
    /// Handles every request to this page in one pass: parse the parameters, check the key, run the
    /// chosen action and write its reply. Nothing is returned; the caller reads only the text
    /// written to Response.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The helpers start as null because the catch and finally blocks refer to them, and C#
        // needs locals used there to be definitely assigned even when the try block fails before
        // creating them.
        Functions objFunctions = null;
        Logger objLog = null;
        Encryption objEncryption = null;
        // String parameters default to string.Empty, so an absent parameter reaches the called
        // method as an empty string rather than null, and calls such as Trim() on these locals
        // cannot hit a null.
        string szAction = string.Empty, szMachineName = string.Empty;
        string szUserName = string.Empty, szPassword = string.Empty, szException = string.Empty, szName = string.Empty;
        string szKey = string.Empty, szJobName = string.Empty, szQEngine = string.Empty, szQueueName = string.Empty;
        string szStatus = string.Empty, szResult = string.Empty, szPCKeys = string.Empty, szJobNames = string.Empty,szServerHost=string.Empty;
        // szLicFile is filled from file_path and feeds three different actions: APPLY_LICENSE,
        // VALIDATE_FILE and GET_ARCHIVED_JOBS_LOG. szQESRight and szQEngineType come from se_right
        // and qe_rights, in that crossed order.
        string szControlStatus = string.Empty, szUniqueTime = string.Empty, szQESRight = string.Empty, szQEngineType = string.Empty, szLicFile = string.Empty;
        string szSortBy = string.Empty, szSortOrder = string.Empty, szXMLData = string.Empty, szOldName = string.Empty, szClassName = string.Empty, szJobLogJson = string.Empty;
        // szMessage is filled from the "filter" parameter and is passed on as the filter text to
        // the list, template and bulk job calls.
        string szMessage = string.Empty, szAuditDescription = string.Empty, szAuditAction = string.Empty;
        string szRunAt = string.Empty, szRepeatUnit = string.Empty, szRepeatUntil = string.Empty;

        bool bAdminUser = false;
        bool bStatus = false;
        // bPass starts true, so the three actions exempt from the key check below reach the switch
        // without any validation step.
        bool bPass = true, bIsDeleteJobs = false, bHasConfirmed = false, bJobLoaded = false, bIsHeld = false;

        // Numeric keys default to 0 and nMacroCategoryKey to -1. Guards such as nPCKey > 0
        // therefore treat an absent pc_key as invalid, and an absent macro_category reaches the
        // macro calls as -1.
        int nPCKey = 0, nValue = 0, nPageSize = 0, nPageNumber = 0, nServerType = 0, nMacroCategoryKey = -1;
        // These are long, but nVersion is filled through Convert.ToInt32, so a site_version
        // outside the Int32 range throws even though the variable could hold it.
        long nVersion = 0, nMinPCKey = 0, nMaxPCKey = 0;
        int nInterval = 0;
        try
        {
            // Encryption is created before anything else because the machine name has to be
            // decrypted for the session before the other helpers exist.
            objEncryption = new Encryption();
   
            // The Request indexer looks the name up across the query string, form, cookies and
            // server variables and returns null when it is absent. The null check keeps the
            // empty-string default in that case.
            if (Request["machine_name"] != null)
            {
                szMachineName = Request["machine_name"].ToString();
            }

            // This runs for every request, including exempt and failing ones, so the session's
            // RequestFrom is overwritten each time, even with the decryption of an empty machine
            // name.
            Session["RequestFrom"] = objEncryption.C5000_DecryptUsingDll(szMachineName);
            objFunctions = new Functions();
            objLog = new Logger();
            
            // A request without an action becomes DEFAULT, which skips the key check and only
            // writes "NO ACTION SPECIFIED". An action sent as an empty string is not exempt, so it
            // is key-checked and then matches no case.
            if (Request["action"] != null)
            {
                szAction = Request["action"].ToString();
            }
            else
            {
                szAction = "DEFAULT";
            }

            // An empty site_version is skipped, but a non-numeric one throws FormatException. That
            // jumps to the catch, so no action runs and the reply is "Error: " plus the parse
            // message.
            if (Request["site_version"] != null)
            {
                if (!string.IsNullOrEmpty(Request["site_version"].ToString()))
                {
                    nVersion = Convert.ToInt32(Request["site_version"].ToString());
                }
            }

            if (Request["server_name"] != null)
            {
                szServerHost = Request["server_name"].ToString();
            }

            if (Request["qe_name"] != null)
            {
                szQEngine = Request["qe_name"].ToString();
            }

            if (Request["job_name"] != null)
            {
                szJobName = Request["job_name"].ToString();
            }

            // job_number is kept as text in szJobLogJson and is used only by GET_JOBS_LOG.
            if (Request["job_number"] != null)
            {
                szJobLogJson = Request["job_number"].ToString();
            }
 
            if (Request["control_status"] != null)
            {
                szControlStatus = Request["control_status"].ToString();
            }

            if (Request["queue_name"] != null)
            {
                szQueueName = Request["queue_name"].ToString();
            }

            if (Request["user_name"] != null)
            {
                szUserName = Request["user_name"].ToString();
            }

            // The password is read for every request but only reaches C5020_ValidateUser in the
            // GET_KEY_VALUE branch.
            if (Request["password"] != null)
            {
                szPassword = Request["password"].ToString();
            }

            // The key is the value checked by C5030_ValidateKey for every non-exempt action.
            if (Request["key"] != null)
            {
                szKey = Request["key"].ToString();
            }

            if (Request["unique_time"] != null)
            {
                szUniqueTime = Request["unique_time"].ToString();
            }

            // job_pc_keys and job_names are passed on unsplit as single strings to the bulk hold,
            // release, rerun, run, cancel and delete calls.
            if (Request["job_pc_keys"] != null)
            {
                szPCKeys = Request["job_pc_keys"].ToString();
            }
            
            if (Request["job_names"] != null)
            {
                szJobNames = Request["job_names"].ToString();
            }

            if (Request["name"] != null)
            {
                szName = Request["name"].ToString();
            }

            if (Request["status"] != null)
            {
                szStatus = Request["status"].ToString();
            }
            
            // qe_rights goes to szQEngineType and se_right to szQESRight. Keep this mapping when
            // adding parameters, because every rights-aware call takes them in the order
            // szQESRight, szQEngineType.
            if (Request["qe_rights"] != null)
            {
                szQEngineType = Request["qe_rights"].ToString();
            }

            if (Request["se_right"] != null)
            {
                szQESRight = Request["se_right"].ToString();
            }

            if (Request["filter"] != null)
            {
                szMessage = Request["filter"].ToString();
            }

            // Unlike pc_key, page_size and page_number use int.Parse with no empty check. For
            // example "page_size=" with no value throws FormatException, and the whole request
            // answers with "Error: ..." even for actions that ignore paging.
            if (Request["page_size"] != null)
            {
                nPageSize = int.Parse(Request["page_size"].ToString());
            }

            if (Request["page_number"] != null)
            {
                nPageNumber = int.Parse(Request["page_number"].ToString());
            }

            if (Request["sort_by"] != null)
            {
                szSortBy = Request["sort_by"].ToString();
            }

            if (Request["sort_order"] != null)
            {
                szSortOrder = Request["sort_order"].ToString();
            }

            // The XML body read here goes unchanged to the save and update calls. Only
            // SAVE_JOB_DEFINITION and SAVE_JOB_CLASS check it for blankness before use.
            if (Request["job_xml_data"] != null)
            {
                szXMLData = Request["job_xml_data"].ToString();
            }

            if (Request["job_class"] != null)
            {
                szClassName = Request["job_class"].ToString();
            }

            if (Request["old_name"] != null)
            {
                szOldName = Request["old_name"].ToString();
            }

            // Convert.ToBoolean accepts "true" or "false" in any letter case. Any other text, such
            // as "1" or "yes", throws FormatException and fails the request.
            if (Request["has_confirmed"] != null)
            {
                if (!string.IsNullOrEmpty(Request["has_confirmed"].ToString()))
                {
                    bHasConfirmed = Convert.ToBoolean(Request["has_confirmed"].ToString());
                }
            }

            if (Request["is_delete_jobs"] != null)
            {
                if (!string.IsNullOrEmpty(Request["is_delete_jobs"].ToString()))
                {
                    bIsDeleteJobs = Convert.ToBoolean(Request["is_delete_jobs"].ToString());
                }
            }

            // pc_key is shared by the job, class, alert, macro and calendar actions.
            // COPY_JOB_CLASS later overwrites nPCKey through an out parameter.
            if (Request["pc_key"] != null)
            {
                if (!string.IsNullOrEmpty(Request["pc_key"].ToString()))
                {
                    nPCKey = Convert.ToInt32(Request["pc_key"].ToString());
                }
            }

            // An absent server_type leaves nServerType at 0, which passes the nServerType < 0
            // check in SAVE_JOB_CLASS.
            if (Request["server_type"] != null)
            {
                if (!string.IsNullOrEmpty(Request["server_type"].ToString()))
                {
                    nServerType = Convert.ToInt32(Request["server_type"].ToString());
                }
            }

            if (Request["file_path"] != null)
            {
                szLicFile = Request["file_path"].ToString();
            }

            // The minimum and maximum keys are parsed as Int64 and are used only as the range for
            // GET_ARCHIVED_JOBS_LIST.
            if (Request["min_pckey"] != null)
            {
                if (!string.IsNullOrEmpty(Request["min_pckey"].ToString()))
                {
                    nMinPCKey = Convert.ToInt64(Request["min_pckey"].ToString());
                }
            }

            if (Request["max_pckey"] != null)
            {
                if (!string.IsNullOrEmpty(Request["max_pckey"].ToString()))
                {
                    nMaxPCKey = Convert.ToInt64(Request["max_pckey"].ToString());
                }
            }

            // An empty or absent macro_category keeps -1. That value is passed to GET_MACRO_LIST,
            // DELETE_MACRO_DEFINITION and RENAME_MACRO_DEFINITION.
            if (Request["macro_category"] != null)
            {
                if (!string.IsNullOrEmpty(Request["macro_category"].ToString()))
                {
                    nMacroCategoryKey = Convert.ToInt32(Request["macro_category"].ToString());
                }
            }
            
            // The comparison is exact and case-sensitive: "True" sets bAdminUser, but "true" or
            // "TRUE" leave it false. job_loaded and held below need lowercase "true" instead.
            if (Request["admin_user"] != null)
            {
                if (Request["admin_user"].ToString().Equals("True"))
                {
                    bAdminUser = true;
                }
            }

            if (Request["job_loaded"] != null)
            {
                if (Request["job_loaded"].ToString().Equals("true"))
                {
                    bJobLoaded = true;
                }
            }

            // run_at, repeat_unit and repeat_until stay as unparsed text; only
            // SUBMIT_JOB_TO_SCHEDULE uses them.
            if (Request["run_at"] != null)
            {
                szRunAt = Request["run_at"].ToString();
            }

            if (Request["held"] != null)
            {
                if (Request["held"].ToString() == "true")
                {
                    bIsHeld = true;
                }
            }
            // interval has no empty check. "interval=" with no value makes Convert.ToInt32("")
            // throw FormatException and fails the request whatever the action.
            if (Request["interval"] != null)
            {
                nInterval = Convert.ToInt32(Request["interval"].ToString());
            }

            if (Request["repeat_unit"] != null)
            {
                szRepeatUnit = Request["repeat_unit"].ToString();
            }

            if (Request["repeat_until"] != null)
            {
                szRepeatUntil = Request["repeat_until"].ToString();
            }

            // Every action except the three named here must carry a key. For example action=QUEUES
            // with key="  " sets bPass to false, logs "Key Empty" and answers "Key Validation
            // Failed" without touching Functions.
            if (szAction != "GET_PUBLIC_KEY" && szAction != "GET_KEY_VALUE" && szAction != "DEFAULT")
            {
                // Trim makes a key of only whitespace count as empty.
                if (string.IsNullOrEmpty(szKey.Trim()))
                {
                    bPass = false;
                    // The log entry records the text "Key Empty" with the value "False" at
                    // LOG_LEVEL_LOW.
                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_LOW, "Key Empty", bPass.ToString());
                }
                else
                {
                    // Validity is left entirely to C5030_ValidateKey, which gets the key together
                    // with the machine name as received, not the decrypted value stored in the
                    // session.
                    bPass = objEncryption.C5030_ValidateKey(szKey, szMachineName);
                }
            }
           
            if (bPass)
            {
                // The QueueMacro list is fetched once per session and then reused. It runs before
                // the switch for every passing action, so if L2021_GetAllQEngineByMacro throws,
                // the catch answers every action with an error, including GET_PUBLIC_KEY.
                if (Session["QueueMacro"] == null)
                {
                    Session["QueueMacro"] = objFunctions.L2021_GetAllQEngineByMacro();
                }

                // The switch has no default case. A recognised key with an unknown action name
                // therefore ends with an empty response body.
                switch (szAction)
                {
                    case "APPLY_LICENSE":
                        // Only the return value is written; the exception text returned through
                        // szException is not sent in this branch.
                        Response.Write(objFunctions.L2440_ApplyQueueEngineLicense(szQEngine, szLicFile, out szException));
                        break;
                    case "JW1":
                        // The JW1 to JW4 branches write the JSON text returned by Functions
                        // unchanged. Only JW4 passes page size and page number.
                        Response.Write(objFunctions.L1110_GetWebConsoleAsJson(szQESRight, szQEngineType));
                        break;
                    case "JW2":
                        Response.Write(objFunctions.L1090_GetScheduleEngineJobsAsJson(szJobName, szQESRight, szQEngineType, szMessage, szSortBy, szSortOrder));
                        break;
                    case "JW3":
                        Response.Write(objFunctions.L1070_GetQueueEngineJobsAsJson(szQEngine, szQueueName, szJobName, szQESRight, szQEngineType, szMessage, szSortBy, szSortOrder));
                        break;
                    case "JW4":
                        Response.Write(objFunctions.L1050_GetJobsByJobNameAsJson(szJobName, szQEngine, szQueueName, szMessage, szSortBy, szSortOrder, nPageSize, nPageNumber));
                        break;
                    case "JW14":
                        // The doubled braces in the format string produce literal braces. For
                        // example a template list "A" and alert list "B" give
                        // {"templates":[A],"alert_macros":[B]}.
                        szResult = string.Format("{{\"templates\":[{0}],\"alert_macros\":[{1}]}}", objFunctions.L2032_GetJobTemplatesAsJson(0, true, szMessage), objFunctions.L2034_GetAlertMacroDetailsAsJson());
                        Response.Write(szResult);
                        break;
                    case "QUEUE_ENGINE":
                        Response.Write(objFunctions.L1030_GetQueueEnginesAsJson(szQESRight, szQEngineType));
                        break;
                    case "QUEUES":
                        Response.Write(objFunctions.L1020_GetQueuesAsJson(szQEngine));
                        break;                 
                    case "GET_PUBLIC_KEY":
                        Response.Write(objEncryption.C5010_GetPublicKey());
                        break;
                    case "GET_KEY_VALUE":
                        // GET_KEY_VALUE is exempt from the key check, so it runs with only user
                        // name, password, machine name and unique time. Its reply is the
                        // ValidateUser result, then "|||", then g_szSchedulingEngine.
                        szResult = objEncryption.C5020_ValidateUser(szUserName, szPassword, szMachineName, szUniqueTime) + "|||" + objFunctions.g_szSchedulingEngine.ToString();
                        Response.Write(szResult);
                        break;
                    case "GET_QUEUES":
                        // This is the only branch that serializes an object here with Json.NET;
                        // the others write strings the Functions methods already formatted.
                        Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(objFunctions.L2021_GetAllQueuesByQEngine(szQEngine)));
                        break;
                    case "ALERT_MACRO_QUEUES":
                        Response.Write(objFunctions.L2034_GetAlertMacroDetailsAsJson());
                        break;
                    case "HOLD_RELEASE":
                        // HOLD_RELEASE writes whatever L1130_HoldOrReleaseJob returns and has no
                        // separate error reply.
                        Response.Write(objFunctions.L1130_HoldOrReleaseJob(szQEngine, szQueueName, szJobName));
                        break;
                    case "HOLD":
                        // HOLD and CANCEL also pass szUserName; the other bulk actions do not. The
                        // reply pattern below is shared by all seven bulk job actions.
                        szResult = objFunctions.L1170_HoldJobs(szQEngine, szPCKeys, szJobNames, szQueueName, szStatus, szMessage, szQESRight, szQEngineType, bAdminUser, szUserName, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write(szResult);
                        }
                        else
                        {
                            // A READ_ONLY_RIGHT marker anywhere in the exception text still sends
                            // the result, followed by "|||READ_ONLY_RIGHT". For example result "2"
                            // gives "2|||READ_ONLY_RIGHT". Any other exception text is replaced by
                            // a bare "Error:" with no detail.
                            if (szException.IndexOf("READ_ONLY_RIGHT") > -1)
                            {
                                Response.Write(szResult + "|||READ_ONLY_RIGHT");
                            }
                            else
                            {
                                Response.Write("Error:");
                            }
                        }
                        break;
                    case "RELEASE":
                        // RELEASE follows the same reply pattern as HOLD but is the only bulk
                        // action that does not pass szStatus.
                        szResult = objFunctions.L2000_ReleaseJobs(szQEngine, szPCKeys, szJobNames, szQueueName, szMessage, szQESRight, szQEngineType, bAdminUser, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write(szResult);
                        }
                        else
                        {
                            if (szException.IndexOf("READ_ONLY_RIGHT") > -1)
                            {
                                Response.Write(szResult + "|||READ_ONLY_RIGHT");
                            }
                            else
                            {
                                Response.Write("Error:");
                            }
                        }                        
                        break;

                    case "RE_RUNJOBS":
                        // Rerun uses the same arguments and reply pattern as DELETE and the two
                        // run-now branches.
                        szResult = objFunctions.L2023_ReRunJobs(szQEngine, szPCKeys, szJobNames, szQueueName, szStatus, szMessage, szQESRight, szQEngineType, bAdminUser, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write(szResult);
                        }
                        else
                        {
                            if (szException.IndexOf("READ_ONLY_RIGHT") > -1)
                            {
                                Response.Write(szResult + "|||READ_ONLY_RIGHT");
                            }
                            else
                            {
                                Response.Write("Error:");
                            }
                        } 
                        break;

                    case "RUN_NOW_IAD":
                        szResult = objFunctions.L2024_RunNowIADJobs(szQEngine, szPCKeys, szJobNames, szQueueName, szStatus, szMessage, szQESRight, szQEngineType, bAdminUser, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write(szResult);
                        }
                        else
                        {
                            if (szException.IndexOf("READ_ONLY_RIGHT") > -1)
                            {
                                Response.Write(szResult + "|||READ_ONLY_RIGHT");
                            }
                            else
                            {
                                Response.Write("Error:");
                            }
                        }
                        break;
                    case "RUN_NOW_HD":
                        szResult =objFunctions.L2026_RunNowHDJobs(szQEngine, szPCKeys, szJobNames, szQueueName, szStatus, szMessage, szQESRight, szQEngineType, bAdminUser, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write(szResult);
                        }
                        else
                        {
                            if (szException.IndexOf("READ_ONLY_RIGHT") > -1)
                            {
                                Response.Write(szResult + "|||READ_ONLY_RIGHT");
                            }
                            else
                            {
                                Response.Write("Error:");
                            }
                        }
                        break;
                    case "CANCEL":
                        // CANCEL, like HOLD, also passes the user name to Functions.
                        szResult = objFunctions.L2028_CancelJobs(szQEngine, szPCKeys,szJobNames, szQueueName, szStatus, szMessage, szQESRight, szQEngineType, bAdminUser, szUserName, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write(szResult);
                        }
                        else
                        {
                            if (szException.IndexOf("READ_ONLY_RIGHT") > -1)
                            {
                                Response.Write(szResult + "|||READ_ONLY_RIGHT");
                            }
                            else
                            {
                                Response.Write("Error:");
                            }
                        }
                        break;
                case "DELETE":
                        szResult = objFunctions.L2030_DeleteJobs(szQEngine, szPCKeys, szJobNames, szQueueName, szStatus, szMessage, szQESRight, szQEngineType, bAdminUser, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write(szResult);
                        }
                        else
                        {
                            if (szException.IndexOf("READ_ONLY_RIGHT") > -1)
                            {
                                Response.Write(szResult + "|||READ_ONLY_RIGHT");
                            }
                            else
                            {
                                Response.Write("Error:");
                            }
                        }
                        break;
                    case "JOB_TEMPLATES":
                        Response.Write(objFunctions.L2032_GetJobTemplatesAsJson(0, false, szMessage));
                        break;
                    case "GET_JOBS" :
                        // Without pc_key this asks L2032_GetJobsAsJson for key 0.
                        Response.Write(objFunctions.L2032_GetJobsAsJson(nPCKey));
                        break;
                    case "GET_JOB_DEFINITION":
                        Response.Write(objFunctions.L2033_GetJobDefinitionAsJson(nPCKey));
                        break;
                    case "CHECK_DUPLICATE_JOB":
                        // A true status writes "True". A false status writes "False|||" plus the
                        // text returned through szResult, and the pc_key is passed along as well.
                        bStatus = objFunctions.L3020_CheckDuplicateJobName(szJobName, nPCKey, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True");
                        }
                        else
                        {
                            Response.Write("False|||"+ szResult);
                        }
                        break;
                    case "SAVE_JOB_DEFINITION":
                        // Blank or whitespace-only XML is rejected here, so
                        // L2050_SaveJobDefinition is never called without data.
                        if (!string.IsNullOrEmpty(szXMLData.Trim()))
                        {
                            // szJobName is overwritten by the out value, so the reply carries the
                            // saved name and not the job_name parameter, as
                            // "True|||<key>|||<name>".
                            bStatus = objFunctions.L2050_SaveJobDefinition(szXMLData, szUserName, out nValue, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + nValue + "|||" + szJobName);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Job data (XML) missing or invalid");
                        }
                        break;
                    case "DELETE_JOB_DEFINITION":
                        // The key must be positive. An absent pc_key leaves 0 and gets the fixed
                        // error without calling Functions.
                        if (nPCKey > 0)
                        {
                            bStatus = objFunctions.L2060_DeleteJobDefinition(nPCKey, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True");
                            }
                            else
                            {
                                // On failure the delete branches write szResult as it is, without
                                // the "Error: " prefix that the rename and copy branches add.
                                Response.Write(szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Job PCKey missing or invalid");
                        }
                        break;

                    case "RENAME_JOB_DEFINITION":
                        if (nPCKey > 0)
                        {
                            // szJobName is both the new name argument and the out target. Its
                            // value is passed in first, then replaced by the name the call
                            // reports, so the reply shows the final name.
                            bStatus = objFunctions.L2060_RenameJobDefinition(nPCKey, szJobName, szUserName, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + szJobName + "|||" + szResult);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Job PCKey missing or invalid");
                        }
                        break;
                    case "COPY_JOB_DEFINITION":
                        if (nPCKey > 0)
                        {
                            // szJobNames is reused as an out target here, so the reply's fourth
                            // field is whatever the copy call reports, not the job_names
                            // parameter.
                            bStatus = objFunctions.L2070_CopyJobDefinition(nPCKey, szJobName, szUserName, szServerHost, out nValue, out szJobNames, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||"+nValue+"|||"+ szJobName + "|||" + szJobNames);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Job PCKey missing or invalid");
                        }
                        break;
                    case "SAVE_JOB_CLASS":
                        // Saving a class needs non-blank XML, a non-blank user name and a server
                        // type of zero or more. An absent server_type counts as 0 and passes.
                        if (string.IsNullOrEmpty(szXMLData.Trim()) || string.IsNullOrEmpty(szUserName.Trim()) || nServerType<0)
                        {
                            Response.Write("Error: Job data (XML) missing or job class missing or server type missing or invalid");
                        }
                        else
                        {
                            bStatus = objFunctions.L3010_SaveJobClass(szXMLData, szUserName, nServerType, out nValue, out szClassName, out szResult);
                            if (!bStatus)
                            {
                                Response.Write("Error: " + szResult);
                            }
                            else
                            {
                                // On success the new key and class name are joined by a comma, not
                                // by "|||", for example "True|||12,Nightly".
                                Response.Write("True|||" + nValue + "," + szClassName);
                            }
                        }
                        break;
                    case "DELETE_JOB_CLASS":
                        // Only the class name is required. nPCKey may be 0 here and is passed
                        // through with the delete and confirmation flags.
                        if (!string.IsNullOrEmpty(szClassName.Trim()))
                        {
                            bStatus = objFunctions.L2080_DeleteJobClass(nPCKey, szClassName, nServerType, szUserName, bIsDeleteJobs, bHasConfirmed, out szResult, out szException);
                            if (!bStatus)
                            {
                                // "CONFIRM_DELETE" is written without the "Error: " prefix, so the
                                // reply can be told apart from an error. The next request's
                                // has_confirmed and is_delete_jobs values are what
                                // L2080_DeleteJobClass then receives.
                                if (szException == "CONFIRM_DELETE")
                                {
                                    Response.Write(szException);
                                }
                                else
                                {
                                    Response.Write("Error: " + szException);
                                }
                            }
                            else
                            {
                                // Success writes "True" alone, or "True|||" plus szResult when the
                                // call returned extra text.
                                if (!string.IsNullOrEmpty(szResult))
                                {
                                    Response.Write("True|||" + szResult);
                                }
                                else
                                {
                                    Response.Write("True");
                                }
                            }
                        }
                        else
                        {
                            Response.Write("Error: Class Name missing or invalid");
                        }
                        break;
                    case "RENAME_JOB_CLASS":
                        if (!string.IsNullOrEmpty(szClassName.Trim()))
                        {
                            // szOldName comes from old_name and szClassName holds the new name.
                            // The reply's second field is what the call returns through szJobName.
                            bStatus = objFunctions.L2090_RenameJobClass(nPCKey, szOldName, szClassName, nServerType, szUserName, out szJobName, out szException);
                            if (bStatus)
                            {
                                Response.Write("True|||" + szJobName );
                            }
                            else
                            {
                                Response.Write("Error: " + szException);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Class Name missing or invalid");
                        }
                        break;
                    case "COPY_JOB_CLASS":
                        // nPCKey is overwritten by the out key of the copied class, so any pc_key
                        // sent with this request is lost.
                        bStatus = objFunctions.L2120_CopyJobClass(szOldName, szClassName, szUserName, szServerHost, bJobLoaded, out nPCKey, out szResult, out szJobName, out szException);
                        bool bIsNewClass = false;
                        if (bStatus)
                        {
                            // A copy counts as new only when the call succeeds and reports a
                            // positive key. For example status true with key 0 still gives
                            // "False|||" plus szException.
                            bIsNewClass = nPCKey > 0;
                        }
                        if (!bIsNewClass)
                        {
                            Response.Write("False|||" + szException);
                        }
                        else
                        {
                            // bJobLoaded picks the last reply field: szResult when the job was
                            // marked loaded, otherwise szException.
                            if (bJobLoaded)
                            {
                                Response.Write("True|||" + nPCKey + "|||" + szJobName + "|||" + szResult);
                            }
                            else
                            {
                                Response.Write("True|||" + nPCKey + "|||" + szJobName + "|||" + szException);
                            }
                        }
                        break;
                    case "GET_JOB_CLASS_PROPERTY":
                        Response.Write(objFunctions.L2035_GetJobClassPropertyAsJson(nPCKey));
                        break;
                    case "VALIDATE_FILE":
                        // VALIDATE_FILE checks the file_path value. It answers "True", or
                        // "False|||" plus the reason.
                        bStatus = objFunctions.L3020_ValidateFile(szLicFile, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True");
                        }
                        else
                        {
                            Response.Write("False|||" + szResult);
                        }
                        break;
                    case "GET_ARCHIVED_JOBS_FOR_TREE":
                        Response.Write(objFunctions.L2032_GetArchivedJobsTreeAsJson());
                        break;
                    case "GET_ARCHIVED_JOBS_LIST":
                        // Archived jobs are listed for the key range from min_pckey to max_pckey
                        // with the same sort, paging and filter values as the live lists. Any
                        // exception text switches the reply to "False|||".
                        szResult = objFunctions.L2120_GetArchivedJobsListAsJson(nMinPCKey, nMaxPCKey, szSortBy, szSortOrder, nPageSize, nPageNumber, szMessage, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write("True|||" + szResult);
                        }
                        else
                        {
                            Response.Write("False|||" + szException);
                        }
                        break;
                    case "GET_JOBS_LOG":
                        // The job_number value held in szJobLogJson is passed with the engine and
                        // job name.
                        szResult = objFunctions.L2033_GetJobsLogJW4(szQEngine, szJobName, szJobLogJson, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write("True|||" + szResult);
                        }
                        else
                        {
                            Response.Write("False|||" + szException);
                        }
                        break;
                    case "GET_ARCHIVED_JOBS_LOG":
                        // The archived log is looked up by the file_path value.
                        szResult = objFunctions.L2033_GetArchivedJobsLog(szLicFile, out szException);
                        if (string.IsNullOrEmpty(szException))
                        {
                            Response.Write("True|||" + szResult);
                        }
                        else
                        {
                            Response.Write("False|||" + szException);
                        }
                        break;
                    case "GET_ALERTS_LIST":
                        Response.Write(objFunctions.L2090_GetAlertsListAsJSON());
                        break;
                    case "GET_ALERT_DEFINITION":
                        Response.Write(objFunctions.L2070_GetAlertDefinitionAsJson(nPCKey));
                        break;
                    case "SAVE_ALERT_DEFINITION":
                        // Unlike SAVE_JOB_DEFINITION, the alert, macro and calendar saves do not
                        // check for blank XML and leave that to Functions.
                        bStatus = objFunctions.L2100_SaveAlertDefinition(szXMLData, szUserName, out nValue, out szJobName, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True|||" + nValue + "|||" + szJobName);
                        }
                        else
                        {
                            Response.Write("Error: " + szResult);
                        }
                        break;
                    case "DELETE_ALERT_DEFINITION":
                        if (nPCKey > 0)
                        {
                            bStatus = objFunctions.L2110_DeleteAlertDefinition(nPCKey, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True");
                            }
                            else
                            {
                                Response.Write(szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Alert PCKey missing or invalid");
                        }
                        break;
                    case "COPY_ALERT_DEFINITION":
                        if (nPCKey > 0)
                        {
                            // Alert, macro and calendar copies and renames take their new name
                            // from the "name" parameter, whereas the job branches use job_name.
                            bStatus = objFunctions.L2120_CopyAlertDefinition(nPCKey, szName, szUserName, szServerHost, out nValue, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + nValue + "|||" + szJobName);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Job PCKey missing or invalid");
                        }
                        break;
                    case "RENAME_ALERT_DEFINITION":
                        if (nPCKey > 0)
                        {
                            bStatus = objFunctions.L2130_RenameAlertDefinition(nPCKey, szName, szUserName, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + szJobName + "|||" + szResult);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Job PCKey missing or invalid");
                        }
                        break;
                    case "CHECK_DUPLICATE_ALERT":
                        bStatus = objFunctions.L2180_CheckDuplicateAlertName(szName, nPCKey, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True");
                        }
                        else
                        {
                            Response.Write("False|||" + szResult);
                        }
                        break;
                    case "GET_MACRO_LIST":
                        Response.Write(objFunctions.L2150_GetMacroListAsJSON(nMacroCategoryKey));
                        break;
                    case "GET_MACRO_DEFINITION":
                        Response.Write(objFunctions.L2170_GetMacroDefinitionAsJson(nPCKey));
                        break;
                    case "SAVE_MACRO_DEFINITION":
                        bStatus = objFunctions.L2190_SaveMacroDefinition(szXMLData, szUserName, out nValue, out szJobName, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True|||" + nValue + "|||" + szJobName);
                        }
                        else
                        {
                            Response.Write("Error: " + szResult);
                        }
                        break;
                    case "DELETE_MACRO_DEFINITION":
                        if (nPCKey > 0)
                        {
                            // Macro deletion also passes the macro category, which is -1 when
                            // absent.
                            bStatus = objFunctions.L2310_DeleteMacroDefinition(nPCKey, nMacroCategoryKey, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True");
                            }
                            else
                            {
                                Response.Write(szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Alert PCKey missing or invalid");
                        }
                        break;
                    case "COPY_MACRO_DEFINITION":
                        if (nPCKey > 0)
                        {
                            bStatus = objFunctions.L2320_CopyMacroDefinition(nPCKey, szName, szUserName, szServerHost, out nValue, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + nValue + "|||" + szJobName);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Macro PCKey missing or invalid");
                        }
                        break;
                    case "RENAME_MACRO_DEFINITION":
                        if (nPCKey > 0)
                        {
                            // Macro rename also passes the macro category and the server host,
                            // which the alert and calendar renames do not.
                            bStatus = objFunctions.L2330_RenameMacroDefinition(nPCKey, nMacroCategoryKey, szName, szUserName, szServerHost, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + szJobName+"|||" + szResult);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Macro PCKey missing or invalid");
                        }
                        break;
                    case "CHECK_DUPLICATE_MACRO":
                        bStatus = objFunctions.L2340_CheckDuplicateMacroName(szName, nPCKey, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True");
                        }
                        else
                        {
                            Response.Write("False|||" + szResult);
                        }
                        break;
                    case "GET_CALENDAR_LIST":
                        // The out text from L2360_GetCalendarListAsJSON is discarded; only the
                        // returned JSON is written.
                        Response.Write(objFunctions.L2360_GetCalendarListAsJSON(out szResult));
                        break;
                    case "GET_CALENDAR_DEFINITION":
                        Response.Write(objFunctions.L2370_GetCalendarDefinitionAsJson(nPCKey));
                        break;
                    case "SAVE_CALENDAR_DEFINITION":
                        bStatus = objFunctions.L2380_SaveCalendarDefinition(szXMLData, szUserName, out nValue, out szJobName, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True|||" + nValue + "|||" + szJobName);
                        }
                        else
                        {
                            Response.Write("Error: " + szResult);
                        }
                        break;
                    case "DELETE_CALENDAR_DEFINITION":
                        if (nPCKey > 0)
                        {
                            bStatus = objFunctions.L2400_DeleteCalendarDefinition(nPCKey, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True");
                            }
                            else
                            {
                                Response.Write(szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Calendar PCKey missing or invalid");
                        }
                        break;
                    case "COPY_CALENDAR_DEFINITION":
                        if (nPCKey > 0)
                        {
                            // Calendar copy passes neither user name nor server host, unlike the
                            // alert and macro copies.
                            bStatus = objFunctions.L2410_CopyCalendarDefinition(nPCKey, szName, out nValue, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + nValue + "|||" + szJobName);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Calendar PCKey missing or invalid");
                        }
                        break;
                    case "RENAME_CALENDAR_DEFINITION":
                        if (nPCKey > 0)
                        {
                            bStatus = objFunctions.L2420_RenameCalendarDefinition(nPCKey, szName, out szJobName, out szResult);
                            if (bStatus)
                            {
                                Response.Write("True|||" + szJobName + "|||" + szResult);
                            }
                            else
                            {
                                Response.Write("Error: " + szResult);
                            }
                        }
                        else
                        {
                            Response.Write("Error: Calendar PCKey missing or invalid");
                        }
                        break;
                    case "CHECK_DUPLICATE_CALENDAR":
                        bStatus = objFunctions.L2430_CheckDuplicateCalendarName(szName, nPCKey, out szResult);
                        if (bStatus)
                        {
                            Response.Write("True");
                        }
                        else
                        {
                            Response.Write("False|||" + szResult);
                        }
                        break;
                    case "GET_JOB_DEPENDENCY_INFO":
                        Response.Write(objFunctions.L2110_GetDependedJobListAsJson(nPCKey));
                        break;
                    case "SUBMIT_JOB_TO_SCHEDULE":
                        // The submit call gets the raw schedule strings and the parsed hold flag
                        // and interval, and its return value is written unchanged.
                        Response.Write(objFunctions.L2130_SubmitJob(szQESRight, szQEngineType, bAdminUser, szJobName, szQueueName, szRunAt, bIsHeld, nInterval, szRepeatUnit, szRepeatUntil));
                        break;
                    case "GET_JOB_ATTRIBUTES":
                        // The four placeholders are filled in order with the job attributes, the
                        // alert macros, the calendar list and all jobs, giving one object such as
                        // {"job_attributes":X,"alert_macro":Y, "calendar":Z, "jobs":W}. The
                        // calendar call's out text goes into szException and is not used.
                        string szResultAsJSON = "{{\"job_attributes\":{0},\"alert_macro\":{1}, \"calendar\":{2}, \"jobs\":{3}}}";
                        szResult = string.Format(szResultAsJSON,
                                                    objFunctions.L2140_GetJobAttributes(nPCKey, szQESRight, szQEngineType, bAdminUser),
                                                    objFunctions.L2034_GetAlertMacroDetailsAsJson(),
                                                    objFunctions.L2360_GetCalendarListAsJSON(out szException),
                                                    objFunctions.L2160_GetAllJobsListAsJson()
                                                );
                        Response.Write(szResult);
                        break;
                    case "UPDATE_JOB_ATTRIBUTES":
                        Response.Write(objFunctions.L2150_UpdateJobAttributes(szXMLData, szServerHost, szQESRight, szQEngineType, bAdminUser));
                        break;
                    case "UPDATE_JOB_STATUS":
                        // szStatus is converted here, not during parsing. An absent status is the
                        // empty string, so Convert.ToInt32 throws and the reply becomes "Error:
                        // ...".
                        Response.Write(objFunctions.L2170_UpdateJobStatus(Convert.ToInt32(szStatus), nPCKey));
                        break;
                    case "QUEUE_ENGINE_QUEUES":
                        Response.Write(objFunctions.L2210_GetQueueEngineQueues(szQEngine));
                        break;
                    case "DEFAULT":
                        // This branch is reached only when the action parameter was absent, and it
                        // writes a fixed message.
                        Response.Write("NO ACTION SPECIFIED");
                        break;
                    case "AUDIT_LOG":
                        #region "AUDIT"
                        // The audit branch reads JSON and SETTINGS straight from Request here.
                        // Those two parameters are not parsed above, so an absent one is passed as
                        // null.
                        AUDIT_LOG audit = new AUDIT_LOG();
                        szAuditDescription = Request["JSON"];
                        szAuditAction = Request["SETTINGS"];
                        Response.Write(audit.L600_ParseJsonStringToAudit(szAuditDescription, szAuditAction));
                        #endregion
                        break;
                }
            }
            else
            {
                // Sent when a non-exempt action has a blank key or one that C5030_ValidateKey
                // rejects.
                Response.Write("Key Validation Failed");
            }

        }

        catch (Exception ex)
        {
            // Anything already written before the exception stays in the body, so this message may
            // follow partial output. Only the message goes to the client.
            Response.Write("Error: " + ex.Message.ToString());
            // The full exception text, with its stack trace, is logged at LOG_LEVEL_LOW.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_LOW, "Error:", ex.ToString());
        }
        finally
        {
            // The finally block runs after both success and failure and releases this request's
            // references to the three helpers.
            objFunctions = null;
            objEncryption = null;
            objLog = null;
        }
    }
}
