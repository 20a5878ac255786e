/*
 * Builds a JSON text of jobs, grouped by queue engine, from the caller's rights, filter, sort
 * field and sort order. The filter arrives as XML and is parsed into a JobFilter. That filter
 * feeds L2022_GetAllAllowedQueueEngineList, which yields a SQL condition over allowed engines, and
 * then L1060_GetQueueEngineJobs, which returns the grouped job lists. Queue-engine masks from the
 * filter are OR-ed onto that condition before the fetch. Each group and job is then written by
 * hand into a StringBuilder, with L1140_FormatDate and L1000_EscapeJsonString formatting values,
 * and any exception is logged and turned into an empty string.
 */
using Microsoft.CSharp;
using Newtonsoft.Json;
using System;
using C2003 = System.Collections.Specialized;
using C2013 = System.Data.SqlClient;
public partial class Functions
{
    #region L1070_GetQueueEngineJobsAsJson
    /// ****************************************************************************************
    /// *  NAME         : L1070_GetQueueEngineJobsAsJson                                         *
    /// *  ABSTRACT     : gets the jobs list for the given queue and the user security profile   *
    /// *  INPUT        : queue engine, queue, job name, rights, filter and sort options         *
    /// *  OUTPUT       : returns jobs json string for the given queue and user security profile *
    /// ****************************************************************************************
   public string L1070_GetQueueEngineJobsAsJson(String IN_szQueueEngineName, 
       String IN_szQueueName, 
       String IN_szJobName, 
       String IN_szSERight, 
       String IN_szQERights, 
       String IN_szFilter, 
       String IN_szSortBy, 
       String IN_szSortOrder)
    {
        // Logs entry and every input at debug level before any work, so a failed call still
        // records what it was asked to do.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L1070_GetQueueEngineJobsAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueEngineName", IN_szQueueEngineName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQueueName", IN_szQueueName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szJobName", IN_szJobName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSERight", IN_szSERight);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQERights", IN_szQERights);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szFilter", IN_szFilter);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortBy", IN_szSortBy);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szSortOrder", IN_szSortOrder);

        // lCount counts jobs written in the current group and lArrayCount counts groups written;
        // each decides whether a comma is needed before the next element.
        long lCount;
        long lArrayCount;
        System.Text.StringBuilder szJobListBuilder = new System.Text.StringBuilder();
        lArrayCount = 0;
        lCount = 0;

        // Declared outside the try so the finally block can drop the reference.
        System.Collections.Generic.List<QUEUE_ENGINE_JOBS> lstQueueEngineJobsList = null;
        try
        {

            // The instance created here is replaced at once by the parsed result on the next line.
            JobFilter objJobFilter = new JobFilter();
            // If parsing throws, or later member access on the result throws, control goes to the
            // catch and the method returns an empty string.
            objJobFilter = JobFilter.FromXmlString(IN_szFilter);

            // The returned text is a SQL condition over allowed queue engines. If it stays empty
            // after the masks below are added, no jobs are fetched.
            string szQueueEngineFleetQuery = L2022_GetAllAllowedQueueEngineList(IN_szSERight,
                                                                                         IN_szQERights,
                                                                                         "QUEUE_ENGINE",
                                                                                         "QUEUES",
                                                                                         objJobFilter,
                                                                                         false,
                                                                                         true,
                                                                                         false);
            
            // Only the first SchedulingEngines entry is read. If that collection is empty the
            // indexer throws, and the method returns an empty string.
            foreach (String szFleet in objJobFilter.QueueEngineMasks.SchedulingEngines[0].QueueEngine)
            {
                if (!String.IsNullOrEmpty(szFleet))
                {
                    // Single quotes are doubled to keep the mask inside the SQL literal; for mask
                    // A'B this appends " OR QUEUE_ENGINE LIKE '%A''B%'". Blank masks are skipped,
                    // so no LIKE '%%' term is added.
                    szQueueEngineFleetQuery = szQueueEngineFleetQuery + " OR QUEUE_ENGINE LIKE '%" + szFleet.Replace("'", "''") + "%'";
                }
            }
            #region Use Stored Procedure

            // Masks are only ever appended, so an empty query here means neither the rights nor
            // the filter produced a condition.
            if (!String.IsNullOrEmpty(szQueueEngineFleetQuery))
            {


                lstQueueEngineJobsList = L1060_GetQueueEngineJobs(IN_szQueueEngineName,
                                                                  IN_szQueueName,
                                                                  IN_szJobName,
                                                                  szQueueEngineFleetQuery,
                                                                  objJobFilter,
                                                                   IN_szSortBy,
                                                                   IN_szSortOrder);


                // The output is a comma-separated run of group objects with no enclosing array
                // brackets, so a caller that needs a JSON array must add them.
                foreach (QUEUE_ENGINE_JOBS objQueueEngineJobs in lstQueueEngineJobsList)
                {
                    // Reset for each group so the first job of every group gets no leading comma.
                    lCount = 0;

                    // True from the second group on, which puts a comma between groups.
                    if (!(lArrayCount < 1))
                    {
                        szJobListBuilder.Append(",");
                    }

                    szJobListBuilder.Append("{");
                    // The group name is written as-is, while job_name and queue below go through
                    // L1000_EscapeJsonString.
                    szJobListBuilder.Append("\"Queue_Engine\":\"" + objQueueEngineJobs.name + "\",");
                    szJobListBuilder.Append("\"jobs\":[");

                    // Each job becomes one object, and its counts are written as quoted strings,
                    // not JSON numbers.
                    foreach (Job objJobs in objQueueEngineJobs.Jobs)
                    {
                        if (!(lCount < 1))
                        {
                            szJobListBuilder.Append(",");
                        }

                        szJobListBuilder.Append("{");
                        szJobListBuilder.Append("\"create_time\":\"" + L1140_FormatDate(objJobs.create_time) + "\",");
                        szJobListBuilder.Append("\"job_name\":\"" + L1000_EscapeJsonString(objJobs.job_name) + "\",");
                        szJobListBuilder.Append("\"total_count\":\"" + objJobs.total_count + "\",");
                        szJobListBuilder.Append("\"completed_count\":\"" + objJobs.completed_count + "\",");
                        szJobListBuilder.Append("\"ready_count\":\"" + objJobs.ready_count + "\",");
                        szJobListBuilder.Append("\"held_count\":\"" + objJobs.held_count + "\",");
                        szJobListBuilder.Append("\"dependency_count\":\"" + objJobs.dependency_count + "\",");
                        szJobListBuilder.Append("\"others\":[");
                        // szDelimiter stays empty until the first status is written, so the others
                        // array never starts with a comma.
                        String szDelimiter = String.Empty;
                        // A status is emitted only when its count text is not exactly "0". For
                        // pending "2" and failed "1" with every other count "0", others becomes
                        // [{"Pending":"2"},{"Failed":"1"}].
                        if (objJobs.pending_count != "0")
                        {
                            szJobListBuilder.Append("{\"Pending\":\"" + objJobs.pending_count + "\"}");
                            szDelimiter = ",";
                        }

                        if (objJobs.running_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Running\":\"" + objJobs.running_count + "\"}");
                            szDelimiter = ",";
                        }
                        if (objJobs.aborted_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Aborted\":\"" + objJobs.aborted_count + "\"}");
                            szDelimiter = ",";
                        }
                        if (objJobs.failed_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Failed\":\"" + objJobs.failed_count + "\"}");
                            szDelimiter = ",";
                        }
                        if (objJobs.abended_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Abended\":\"" + objJobs.abended_count + "\"}");
                            szDelimiter = ",";
                        }
                        if (objJobs.cancelled_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Cancelled\":\"" + objJobs.cancelled_count + "\"}");
                            szDelimiter = ",";
                        }
                        if (objJobs.processing_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Processing\":\"" + objJobs.processing_count + "\"}");
                            szDelimiter = ",";
                        }
                        if (objJobs.failed_to_start_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Failed To Start\":\"" + objJobs.failed_to_start_count + "\"}");
                            szDelimiter = ",";
                        }
                        if (objJobs.suspend_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Suspended\":\"" + objJobs.suspend_count + "\"}");
                            szDelimiter = ",";
                        }

                        if (objJobs.submitting_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Submitting\":\"" + objJobs.submitting_count + "\"}");
                            szDelimiter = ",";
                        }

                        if (objJobs.over_limit_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Over Limit\":\"" + objJobs.over_limit_count + "\"}");
                            szDelimiter = ",";
                        }

                        // This is the last status checked, so the delimiter needs no update
                        // afterwards.
                        if (objJobs.not_licensed_count != "0")
                        {
                            szJobListBuilder.Append(szDelimiter + "{\"Not Licensed\":\"" + objJobs.not_licensed_count + "\"}");
                        }

                        // Closes others and goes on to the timing fields. The final field has no
                        // trailing comma, which keeps each job object valid JSON.
                        szJobListBuilder.Append("],");
                        szJobListBuilder.Append("\"last_run_time\":\"" + L1140_FormatDate(objJobs.last_run_time) + "\",");
                        szJobListBuilder.Append("\"next_run_time\":\"" + L1140_FormatDate(objJobs.next_run_time) + "\",");
                        szJobListBuilder.Append("\"queue\":\"" + L1000_EscapeJsonString(objJobs.queue) + "\",");
                        szJobListBuilder.Append("\"average_execution_time\":\"" + objJobs.average_execution_time + "\"");
                        szJobListBuilder.Append("}");
                        // Incremented only after a job object is closed, so the next job is
                        // preceded by a comma.
                        lCount++;
                    }
                    szJobListBuilder.Append("]");
                    szJobListBuilder.Append("}");
                    // Counted after the group closes, so any later group gets a separator.
                    lArrayCount++;
                }
            }

            #endregion
        }
        catch (System.Exception objException)
        {
            // The error is logged at low level and swallowed, so the caller sees an empty string,
            // not an exception.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L1070_GetQueueEngineJobsAsJson");
            // Clears any partly written JSON so a half-built group is never returned.
            szJobListBuilder.Length = 0;

        }
        finally
        {
            // Drops the list reference whether the build succeeded or failed.
            lstQueueEngineJobsList = null;
            
        }
        // Empty when no engine condition was built, no groups came back, or an error occurred.
        return szJobListBuilder.ToString();
    }
    #endregion
    
}
