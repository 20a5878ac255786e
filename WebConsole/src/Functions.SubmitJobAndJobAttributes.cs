/*
 * Two console entry points over the job tables return a JSON object string, or the plain text
 * "TRUE" after a successful submit. L2130_SubmitJob works out which queues a job template targets,
 * or uses a queue the caller names. It checks the caller's rights and that the queue exists, then
 * copies any optional schedule overrides onto a SubmitJob object before the final submit call.
 * L2140_GetJobAttributes reads one AJS_JOB row, checks rights the same way and refuses jobs whose
 * status does not allow editing. For an editable job it returns the row as JSON and sets the row's
 * status to ST_UNINITIALIZED, so the next call for that job gets the 'GUI Editing' warning. Both
 * methods turn error level 1 from L2180_CheckPermission into a Denied warning and level 2 into a
 * Read-Only warning.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using LANRIMEX;
using VALNEVO_WEB_AGS_REGLib;
using System.Data.SqlClient;
using System.Linq.Expressions;
using GarroLia;

public partial class Functions
{
	// ================================================= 
	// PROGRAM NAME: L2130_SubmitJob
	// DESCRIPTION: Submit job VB API
	// ================================================= 
	public string L2130_SubmitJob(
	   string IN_szSERight
	   , string IN_szQERights
	   , bool IN_bIsAdmin
	   , string IN_szJobName
	   , string IN_szSpecificQueue
	   , string IN_szRunJobAt
	   , bool IN_bHeldMode
	   , int IN_iInterval
	   , string IN_szUnit
	   , string IN_szUntil
	   )
	{
		objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2121_SubmitJob");
		// Every input is logged at debug level before any work is done, so a failed call can be
		// matched to the arguments that caused it.
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSpecificQueue", IN_szSpecificQueue);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szRunJobAt", IN_szRunJobAt);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bHeldMode", IN_bHeldMode.ToString());
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iInterval", IN_iInterval.ToString());
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szUnit", IN_szUnit);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szUntil", IN_szUntil);

		ajs_AOLib.SubmitJob objSubmitJob;
		bool v_blnWarning = false;
		DataSet dsJobTemplate;
		DBOperation objDBOperation;
		StringBuilder szStrSQL;

		bool v_blnCheckpermission = true;
		int v_intErrLevel, v_intInterval2;
		string v_szDBerrmsg = string.Empty;
		string v_szQueues = string.Empty;
		string v_szWarning = string.Empty;
		string v_szOutput = string.Empty;
		string v_szCrLf = "\r\n";

		v_blnCheckpermission = true;

		v_blnWarning = false;
		v_intInterval2 = 0;
		// The -1 start value is never read; the out parameter of L2180_CheckPermission overwrites
		// it before it is tested.
		v_intErrLevel = -1;

		try
		{
			// Create object for SubmitJob
			objSubmitJob = new ajs_AOLib.SubmitJobClass();

			// DBOperation reports a failure through v_szDBerrmsg instead of throwing. When that
			// message is non-empty the template lookup is skipped, and v_szQueues stays empty
			// unless the caller names a specific queue.
			objDBOperation = new DBOperation(out v_szDBerrmsg);
			szStrSQL = new StringBuilder();

			// Get Queues information
			if (string.IsNullOrEmpty(v_szDBerrmsg))
			{
				szStrSQL.Append("  SELECT [QUEUES] " + v_szCrLf);
				szStrSQL.Append("  FROM 	[AJS_JOB_TEMPLATE] " + v_szCrLf);
				// Single quotes in the name are doubled so the name stays one SQL literal, e.g.
				// Daily'Run becomes 'Daily''Run'. A null name becomes an empty string, which only
				// matches a template whose name is empty.
				szStrSQL.Append("  WHERE 	[NAME] = '" + (IN_szJobName ?? string.Empty).Replace("'", "''") + "' ");

				dsJobTemplate = objDBOperation.C1010_GetData(szStrSQL.ToString(), out v_szDBerrmsg);

				// Only the first matching row is read. A failed query or a missing template leaves
				// v_szQueues empty.
				if (String.IsNullOrEmpty(v_szDBerrmsg) && dsJobTemplate != null && dsJobTemplate.Tables.Count > 0 && dsJobTemplate.Tables[0].Rows.Count > 0)
				{
					// Get Queues information
					if (!System.DBNull.Value.Equals(dsJobTemplate.Tables[0].Rows[0]["QUEUES"]))
					{
						// A NULL QUEUES column is skipped by the check above, so v_szQueues keeps
						// its empty value.
						v_szQueues = dsJobTemplate.Tables[0].Rows[0]["QUEUES"].ToString();
					}
				}
			}

			// Assign queue name
			if (!string.IsNullOrEmpty(IN_szSpecificQueue))
			{
				// A queue named by the caller replaces the template's queues for the permission
				// check and queue validation below, and is also set on the submit object further
				// down.
				v_szQueues = IN_szSpecificQueue; //if user key-in a specific queue name while run a job
			}

			//check permission
			v_blnCheckpermission = L2180_CheckPermission(IN_szSERight, IN_szQERights, v_szQueues, IN_bIsAdmin, out v_intErrLevel);

			// Only error levels 1 and 2 return early. A failed check with any other level falls
			// through to queue validation.
			if (v_blnCheckpermission == false)
			{
				if (v_intErrLevel == 1)
				{
					v_szOutput = "{\"warning\":\"Denied (You do not have the rights to modify this record due to access permission)\"}";
					return v_szOutput;
				}

				if (v_intErrLevel == 2)
				{
					v_szOutput = "{\"warning\":\"Read-Only (You do not have the rights to modify this record due to access permission)\"}";
					return v_szOutput;
				}
			}

			// Validate Queue - check valid job queue
			v_blnWarning = L2220_ValidateQueue(v_szQueues, out v_szWarning);

			// L2220_ValidateQueue returns false for an unknown queue. Its out value is
			// JSON-escaped and named in the warning text.
			if (v_blnWarning == false)
			{
				v_szOutput = string.Format("{{\"warning\":\"Queue '{0}' is not found\"}}", L1000_EscapeJsonString(v_szWarning));
				return v_szOutput;
			}

			// Set job properties
			// Optional override the value for a specific queue
			if (!string.IsNullOrEmpty(IN_szSpecificQueue)) // if queue name is empty, will not override job's queue name
			{
				// With no specific queue, the submit object's Queue is left unset here, so it
				// keeps whatever value it already has.
				objSubmitJob.Queue = IN_szSpecificQueue;
			}

			// Optional override the time to submit job (run job at). Date time format is '2008-04-15 15:22:00'
			if (!string.IsNullOrEmpty(IN_szRunJobAt)) // if run job at is empty, will not override job's run job at time
			{
				// Convert.ToDateTime parses using the current culture. An unparseable string
				// throws a FormatException, which the catch below turns into an error object.
				objSubmitJob.RunJobAt = Convert.ToDateTime(IN_szRunJobAt);
			}

			// Optional override repeated job every unit and interval. 
			// Convert IN_szUnit and IN_iInterval to minute before pass to objSubmitJob.EveryMinute
			// E.g. Units: Minutes, Hours, Days. Interval: 10 (== every 10 mins)
			if (!string.IsNullOrEmpty(IN_szUnit) && IN_iInterval != 0) // if unit or interval value is empty, will not override job's EveryMinute
			{
				// ToUpper makes the unit match case-insensitive. For example, "hours" with
				// interval 3 gives 60 * 3 = 180 minutes.
				if (IN_szUnit.ToUpper().Equals("MINUTES"))
				{
					v_intInterval2 = IN_iInterval; // 1 min = 1 min						
				}

				if (IN_szUnit.ToUpper().Equals("HOURS"))
				{
					v_intInterval2 = 60 * IN_iInterval; // 1 hour = 60 minutes		
				}

				if (IN_szUnit.ToUpper().Equals("DAYS"))
				{
					// For example, 2 days gives 1440 * 2 = 2880 minutes.
					v_intInterval2 = 1440 * IN_iInterval; // 1 day = 24 hours x 60 mins
				}

				// A unit other than Minutes, Hours or Days leaves v_intInterval2 at 0, and that 0
				// is still assigned to EveryMinute.
				objSubmitJob.EveryMinute = v_intInterval2;
			}

			// Optional override every job submitted until this specific date
			if (!string.IsNullOrEmpty(IN_szUntil)) // if until field value is empty, will not override job's JobRunUntil
			{
				// Parsed the same way as RunJobAt; a bad date also ends in the catch block.
				objSubmitJob.RunJobUntil = Convert.ToDateTime(IN_szUntil);
			}

			// The held flag is passed to the submit object as an integer, 1 for held and 0 for not
			// held.
			objSubmitJob.HeldMode = IN_bHeldMode ? 1 : 0;

			// Submit job
			if (!string.IsNullOrEmpty(IN_szJobName))
			{
				// This call comes last, so every override above must already be set on the object.
				// An empty job name skips the call, yet the method still returns "TRUE".
				objSubmitJob.SubmitJob(IN_szJobName);
			}

			// "TRUE" is plain text, not JSON like every other result, so callers have to test for
			// it separately.
			v_szOutput = "TRUE";
		}
		catch (Exception ex)
		{
			objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "ERROR in L2121_SubmitJob");
			// Failures from date parsing, the permission check, validation or submission all end
			// here and are returned as an error object holding the exception message.
			v_szOutput = string.Format("{{\"error\":\"{0}\"}}", ex.Message);
		}
		finally
		{
			objSubmitJob = null;
			dsJobTemplate = null;
			objDBOperation = null;
			szStrSQL = null;
		}

		return v_szOutput;
	}

	// ================================================= 
	// PROGRAM NAME: L2140_GetJobAttributes
	// DESCRIPTION: Get job attributes VB API
	// ================================================= 
	public string L2140_GetJobAttributes(int IN_iPCKey, string IN_szSERight, string IN_szQERights, bool IN_bIsAdmin)
	{
		objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2140_GetJobAttributes");
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
		objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_bIsAdmin", IN_bIsAdmin.ToString());

		bool v_blnIsAdmin = false;
		bool v_blnCheckpermission = true;
		bool v_blnWaitingDependency = false;

		DataSet dsResult;
		DBOperation objDBOperation;
		RegistryReading objRegistryReading;
		StringBuilder szStrSQL, szJsonBuilder;

		int v_intJobStatus;
		int v_intErrLevel = 0;
		// -1 marks that no row has been read yet. It matches none of the status cases, so a
		// missing row is never relabelled as ST_WAITING.
		v_intJobStatus = -1;

		string[] arrQueues = new string[0];
		string[] arrQueueEngine = new string[0];
		string szJobName, szJobNumber, v_szQueue, v_szDBerrmsg, v_szJobFile;
		string v_szOutput = string.Empty;
		string v_szDBerrmsg_temp = string.Empty;
		string v_szDataOutput = string.Empty;
		string v_szWarning = string.Empty;
		string v_szQueues, v_szCrLf;

		v_szDBerrmsg_temp = string.Empty;
		szJobName = string.Empty;
		v_szDBerrmsg = string.Empty;

		v_szWarning = string.Empty;
		v_szJobFile = string.Empty;
		v_szQueues = string.Empty;
		v_szQueue = string.Empty;

		v_blnCheckpermission = true;
		v_blnWaitingDependency = false;
		v_szCrLf = "\r\n";

		try
		{
			// Create StringBuilder object
			szJsonBuilder = new StringBuilder();
			szStrSQL = new StringBuilder();

			// When the constructor sets v_szDBerrmsg, the whole query block is skipped and the
			// final check returns that message as an error object.
			objDBOperation = new DBOperation(out v_szDBerrmsg);
			objRegistryReading = new RegistryReading();

			// Retrieve list of queues
			if (!string.IsNullOrEmpty(IN_szQERights))
			{
				arrQueues = IN_szQERights.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			}

			// Get list of queue engine servers
			arrQueueEngine = objRegistryReading.C4020_GetQueueEngineServers();

			if (string.IsNullOrEmpty(v_szDBerrmsg))
			{
				szStrSQL.Append(" SELECT  [PCKEY],[NAME],[CLASS],[JOB_FILE],[JOB_PARAMS],[QUEUES],[LOG_OPTION],[LOG_FILE], " + v_szCrLf);
				szStrSQL.Append("         [DETECT_IO_INPUT],[DETECT_MSGBOX],[NO_JOB_MONITOR],[USE_EXITCODE_FILE],[STATUS],[JOBNUMBER], " + v_szCrLf);
				szStrSQL.Append("         [RUN_JOB_AFTER],[EXECUTE_TIME_LIMIT],[EXECUTE_TIME_LIMIT_HOUR],[EXECUTE_TIME_LIMIT_MINUTE], " + v_szCrLf);
				szStrSQL.Append("         [EXECUTE_CPUTIME_LIMIT],[EXECUTE_CPUTIME_LIMIT_HOUR],[EXECUTE_CPUTIME_LIMIT_MINUTE],[EXECUTE_CPUTIME_LIMIT_SECOND], " + v_szCrLf);
				szStrSQL.Append("         [FILE_DEPENDENCY],[JOB_DEPENDENCY],[ODBC_DEPENDENCY],[ODBC_SOURCE],[ODBC_SQL],[ODBC_CHECKROW_OPTION]," + v_szCrLf);
				szStrSQL.Append("         [ODBC_CHECKROW_COUNT],[USE_FILE_DEPENDENCY],[USE_JOB_DEPENDENCY],[USE_ODBC_DEPENDENCY],[WAIT_DEPENDENCY] " + v_szCrLf);
				szStrSQL.Append(" FROM    [AJS_JOB] " + v_szCrLf);
				// IN_iPCKey is an int, so only digits are appended to the query.
				szStrSQL.Append(" WHERE   [PCKEY] = " + IN_iPCKey);

				// Get job details
				dsResult = objDBOperation.C1010_GetData(szStrSQL.ToString(), out v_szDBerrmsg);

				// Check permission
				if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
				{
					// Permission is only checked when a row exists. A missing row goes on to the
					// "deleted or not available" error further down.
					v_blnCheckpermission = L2180_CheckPermission(IN_szSERight, IN_szQERights, dsResult.Tables[0].Rows[0]["QUEUES"].ToString(), IN_bIsAdmin, out v_intErrLevel);

					// As in L2130_SubmitJob, only levels 1 and 2 return early; any other failed
					// level continues on to the status checks.
					if (v_blnCheckpermission == false)
					{
						if (v_intErrLevel == 1)
						{
							v_szOutput = "{\"warning\":\"Denied (You do not have the rights to modify this record due to access permission)\"}";
							return v_szOutput;
						}

						if (v_intErrLevel == 2)
						{
							v_szOutput = "{\"warning\":\"Read-Only (You do not have the rights to modify this record due to access permission)\"}";
							return v_szOutput;
						}
					}
				}

				if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
				{
					szJobName = dsResult.Tables[0].Rows[0]["NAME"].ToString();
					// Line breaks in the queue list become spaces and the text is JSON-escaped,
					// because it is placed inside the warning messages below.
					v_szQueue = L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["QUEUES"].ToString().Replace("\r\n", " "));
					szJobNumber = dsResult.Tables[0].Rows[0]["JOBNUMBER"].ToString();
					// A NULL status gives an empty string here, and Convert.ToInt32 of an empty
					// string throws; the catch block reports that as an error.
					v_intJobStatus = Convert.ToInt32(dsResult.Tables[0].Rows[0]["STATUS"].ToString());

					// Check waiting dependency
					if ((Convert.ToBoolean(dsResult.Tables[0].Rows[0]["USE_FILE_DEPENDENCY"].ToString()) ||
						Convert.ToBoolean(dsResult.Tables[0].Rows[0]["USE_JOB_DEPENDENCY"].ToString()) ||
						Convert.ToBoolean(dsResult.Tables[0].Rows[0]["USE_ODBC_DEPENDENCY"].ToString())) &&
						Convert.ToBoolean(dsResult.Tables[0].Rows[0]["WAIT_DEPENDENCY"].ToString()))
					{
						// The job counts as waiting when WAIT_DEPENDENCY is true and at least one
						// dependency kind is enabled. For example, USE_JOB_DEPENDENCY True with
						// WAIT_DEPENDENCY True sets the flag, while all three USE_ flags False
						// never does.
						v_blnWaitingDependency = true;
					}

					// Job number
					if (szJobNumber == "-1")
					{
						// A job number of "-1" means there is no number, so nothing is shown. Any
						// other value goes through L2140_GetJobNumber and is wrapped in
						// parentheses for the warning texts.
						szJobNumber = string.Empty;
					}
					else
					{
						szJobNumber = L2140_GetJobNumber(szJobNumber);
						szJobNumber = string.Format("({0})", szJobNumber);
					}

					// Check job status
					if (v_intJobStatus == (int)EJobStatus.ST_UNINITIALIZED)
					{
						// ST_UNINITIALIZED is the status this method itself writes at the end. A
						// second open of the same job stops here until something else changes the
						// status.
						v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} is under 'GUI Editing', hence cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
						return v_szOutput;
					}

					// Only ST_SCHEDULED and ST_COMPLETED go on to the JSON output. Every other
					// status gets a warning with refresh set to true.
					if (v_intJobStatus != (int)EJobStatus.ST_SCHEDULED && v_intJobStatus != (int)EJobStatus.ST_UNINITIALIZED && v_intJobStatus != (int)EJobStatus.ST_COMPLETED)
					{
						switch (v_intJobStatus)
						{
							case (int)EJobStatus.ST_LOADING:
							case (int)EJobStatus.ST_READY:
							case (int)EJobStatus.ST_HELD:
							case (int)EJobStatus.ST_RUN:

								// A held job that is waiting on dependencies is reported as
								// checking dependencies. Loading, ready, running, and other held
								// jobs are reported as under execution.
								if ((int)EJobStatus.ST_HELD == v_intJobStatus && v_blnWaitingDependency)
								{
									v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} is checking for dependency and should not be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								}
								else
								{
									v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} is under execution and should not be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								}

								break;

							case (int)EJobStatus.ST_SUBMISSION_FAILED:
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} has status as 'Failed To Start', hence cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;

							case (int)EJobStatus.ST_DELETE_RUN:
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} has status as 'Cancelled', hence cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;

							case (int)EJobStatus.ST_END:
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} is ended and cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;

							case (int)EJobStatus.ST_ABORT:
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} has status as 'Aborted', hence cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;

							case (int)EJobStatus.ST_ERROR:
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} has status as 'Failed', hence cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;

							case (int)EJobStatus.ST_ABEND:
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} has status as 'Abended', hence cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;

							case (int)EJobStatus.ST_IN_WAIT:
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} has status as 'Suspended', hence cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;

							default:
								// Any status without its own message, including ST_WAITING, gets
								// this generic refusal.
								v_szOutput = string.Format("{{\"warning\":\"'{0}' {1} on server {2} cannot be edited\", \"refresh\":\"true\"}}", szJobName, szJobNumber, v_szQueue);
								break;
						}

						// Every branch of the switch sets v_szOutput, so each status that reaches
						// the switch returns here.
						if (!string.IsNullOrEmpty(v_szOutput)) // return warning message if job is running or loading
						{
							return v_szOutput;
						}
					}
				}

				// When the query returned no DataSet and no error message, this block is skipped
				// and the method returns an empty string.
				if (string.IsNullOrEmpty(v_szDBerrmsg) && dsResult != null)
				{
					// A scheduled job waiting on dependencies is shown as ST_WAITING in the JSON
					// only; the update below writes ST_UNINITIALIZED to the row, not ST_WAITING.
					if (v_intJobStatus == (int)EJobStatus.ST_SCHEDULED && v_blnWaitingDependency)
					{
						v_intJobStatus = (int)EJobStatus.ST_WAITING;
					}

					// Build up data output
					if (dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
					{
						szJsonBuilder.Append("{");
						// Every value is written as a JSON string through L1000_EscapeJsonString.
						// Path, parameter, dependency and SQL fields go through
						// L1000_ReplaceDoubleQuote first.
						szJsonBuilder.Append("\"PCKEY\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["PCKEY"].ToString()) + "\",");
						szJsonBuilder.Append("\"NAME\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["NAME"].ToString()) + "\",");
						szJsonBuilder.Append("\"CLASS\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["CLASS"].ToString()) + "\",");
						// STATUS takes the adjusted v_intJobStatus rather than the raw column, so
						// the caller can see ST_WAITING.
						szJsonBuilder.Append("\"STATUS\":\"" + L1000_EscapeJsonString(v_intJobStatus.ToString()) + "\",");
						szJsonBuilder.Append("\"JOB_FILE\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["JOB_FILE"].ToString())) + "\",");					
						szJsonBuilder.Append("\"JOB_PARAMS\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["JOB_PARAMS"].ToString())) + "\",");
						szJsonBuilder.Append("\"QUEUES\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["QUEUES"].ToString()) + "\",");
						szJsonBuilder.Append("\"LOG_OPTION\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["LOG_OPTION"].ToString()) + "\",");
						szJsonBuilder.Append("\"LOG_FILE\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["LOG_FILE"].ToString())) + "\",");
						szJsonBuilder.Append("\"DETECT_IO_INPUT\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["DETECT_IO_INPUT"].ToString()) + "\",");
						szJsonBuilder.Append("\"DETECT_MSGBOX\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["DETECT_MSGBOX"].ToString()) + "\",");
						szJsonBuilder.Append("\"NO_JOB_MONITOR\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["NO_JOB_MONITOR"].ToString()) + "\",");
						szJsonBuilder.Append("\"USE_EXITCODE_FILE\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["USE_EXITCODE_FILE"].ToString()) + "\",");
						// RUN_JOB_AFTER is formatted by L1140_FormatDate instead of being passed
						// through L1000_EscapeJsonString.
						szJsonBuilder.Append("\"RUN_JOB_AFTER\":\"" + L1140_FormatDate(dsResult.Tables[0].Rows[0]["RUN_JOB_AFTER"].ToString()) + "\",");
						szJsonBuilder.Append("\"EXECUTE_TIME_LIMIT\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["EXECUTE_TIME_LIMIT"].ToString()) + "\",");
						szJsonBuilder.Append("\"EXECUTE_TIME_LIMIT_HOUR\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["EXECUTE_TIME_LIMIT_HOUR"].ToString()) + "\",");
						szJsonBuilder.Append("\"EXECUTE_TIME_LIMIT_MINUTE\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["EXECUTE_TIME_LIMIT_MINUTE"].ToString()) + "\",");
						szJsonBuilder.Append("\"EXECUTE_CPUTIME_LIMIT\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["EXECUTE_CPUTIME_LIMIT"].ToString()) + "\",");
						szJsonBuilder.Append("\"EXECUTE_CPUTIME_LIMIT_HOUR\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["EXECUTE_CPUTIME_LIMIT_HOUR"].ToString()) + "\",");
						szJsonBuilder.Append("\"EXECUTE_CPUTIME_LIMIT_MINUTE\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["EXECUTE_CPUTIME_LIMIT_MINUTE"].ToString()) + "\",");
						szJsonBuilder.Append("\"EXECUTE_CPUTIME_LIMIT_SECOND\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["EXECUTE_CPUTIME_LIMIT_SECOND"].ToString()) + "\",");
						szJsonBuilder.Append("\"FILE_DEPENDENCY\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["FILE_DEPENDENCY"].ToString())) + "\",");
						szJsonBuilder.Append("\"JOB_DEPENDENCY\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["JOB_DEPENDENCY"].ToString())) + "\",");
						szJsonBuilder.Append("\"ODBC_DEPENDENCY\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["ODBC_DEPENDENCY"].ToString())) + "\",");
						szJsonBuilder.Append("\"ODBC_SOURCE\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["ODBC_SOURCE"].ToString())) + "\",");
						szJsonBuilder.Append("\"ODBC_SQL\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dsResult.Tables[0].Rows[0]["ODBC_SQL"].ToString())) + "\",");
						szJsonBuilder.Append("\"ODBC_CHECKROW_OPTION\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["ODBC_CHECKROW_OPTION"].ToString()) + "\",");
						// This last field has no trailing comma, so the closing brace that follows
						// produces a valid object.
						szJsonBuilder.Append("\"ODBC_CHECKROW_COUNT\":\"" + L1000_EscapeJsonString(dsResult.Tables[0].Rows[0]["ODBC_CHECKROW_COUNT"].ToString()) + "\"");
						szJsonBuilder.Append("}");

						v_szDataOutput = szJsonBuilder.ToString();

						// Update job status to GUI editing
						szStrSQL.Length = 0;
						szStrSQL.Append(" UPDATE [AJS_JOB] SET " + v_szCrLf);
						szStrSQL.Append(" [MODIFY_TIME] = GETDATE(), " + v_szCrLf);
						// Writing ST_UNINITIALIZED and stamping both times marks the job as being
						// edited in the GUI. The status check near the top of this method relies
						// on that mark to refuse a second edit.
						szStrSQL.Append(" [STATUS] = " + (int)EJobStatus.ST_UNINITIALIZED + ", " + v_szCrLf);
						szStrSQL.Append(" [JOB_EDIT_TIME] = GETDATE()" + v_szCrLf);
						szStrSQL.Append(" WHERE [PCKEY] = " + IN_iPCKey);

						// If this update fails, its message replaces the JSON already built and
						// the caller gets an error object instead.
						objDBOperation.C1020_UpdateData(szStrSQL.ToString(), out v_szDBerrmsg);
					}
					else
					{
						// No row for the key means the job was removed or never existed, and that
						// is reported as an error.
						v_szDBerrmsg = "The selected Job is either deleted or not available in database";
					}
				}
			}
		}
		catch (Exception ex)
		{
			objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "ERROR in L2140_GetJobAttributes");
			// Exceptions end up in the same variable as database errors, so both reach the caller
			// the same way.
			v_szDBerrmsg = ex.Message.ToString();
		}
		finally
		{
			szJsonBuilder = null;
		}

		// An error message always wins over data. Otherwise the result is the JSON built above, or
		// an empty string when no row was processed.
		if (!string.IsNullOrEmpty(v_szDBerrmsg))
		{
			v_szOutput = "{\"error\":\"" + v_szDBerrmsg + "\"}";
		}
		else
		{
			v_szOutput = v_szDataOutput;
		}

		return v_szOutput;
	}
}
