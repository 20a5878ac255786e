/*
 * Carries job data from queries to views as plain string properties: one group of counts per job
 * status plus a total, and one group describing a single job, such as key, name, class, number,
 * status, queue, times and return code. Every value, whether a count, a time or a code, is held as
 * a string, so callers format values before setting them and must parse them to compute anything.
 * No property validates or derives anything; each one reads or writes its own backing field, and
 * an unset property returns null.
 */
using System.Web;

/// <summary>
/// Job class
/// </summary>
public class Job
{
    // Jobs count
    private string iTotalCount;
    /// <summary>
    /// Per-status counts are strings, so summing them needs int.Parse or TryParse, and nothing ties
    /// their total to total_count.
    /// </summary>
    private string iReadyCount;
    private string iPendingCount;
    private string iRunningCount;
    private string iAbortedCount;
    private string iCompletedCount;
    private string iFailedCount;
    private string iAbendedCount;
    private string iCancelledCount;
    private string iHeldCount;
    private string iProcessingCount;
    private string iFailedtostartCount;
    private string iSuspendCount;
    private string iSubmittingCount;
    private string iGuiEditingCount;
    private string iDependencyCount;
    private string iOverLimitCount;
    private string iNotLicensedCount;

    // Job Fields
    private string iReturnCode;
    /// <summary>
    /// Times are stored as already formatted text; the format is whatever the caller used, so
    /// comparing times means parsing them back.
    /// </summary>
    private string objDtCreateTime;
    private string objDtLastRunTime;
    private string objDtNestRunTime;
    private string objDtRunTime;
    private string objAverageExecutionTime;
    private string szPckey;
    private string szJobName;
    private string szJobClass;
    private string szJobNumber;
    private string szStatus;
    private string szQueue;
    private string szQueueEngine;

    // Return to view, place holders to display in job related views
    public string pckey
    {
        get { return szPckey; }
        set { szPckey = value; }
    }
    public string create_time
    {
        get { return objDtCreateTime; }
        set { objDtCreateTime = value; }
    }
    public string job_name
    {
        get { return szJobName; }
        set { szJobName = value; }
    }
    public string job_class
    {
        get { return szJobClass; }
        set { szJobClass = value; }
    }
    public string job_number
    {
        get { return szJobNumber; }
        set { szJobNumber = value; }
    }
    public string ready_count
    {
        get { return iReadyCount; }
        set { iReadyCount = value; }
    }
    public string pending_count
    {
        get { return iPendingCount; }
        set { iPendingCount = value; }
    }
    public string running_count
    {
        get { return iRunningCount; }
        set { iRunningCount = value; }
    }
    public string aborted_count
    {
        get { return iAbortedCount; }
        set { iAbortedCount = value; }
    }
    public string completed_count
    {
        get { return iCompletedCount; }
        set { iCompletedCount = value; }
    }
    public string failed_count
    {
        get { return iFailedCount; }
        set { iFailedCount = value; }
    }
    public string abended_count
    {
        get { return iAbendedCount; }
        set { iAbendedCount = value; }
    }
    public string cancelled_count
    {
        get { return iCancelledCount; }
        set { iCancelledCount = value; }
    }
    public string held_count
    {
        get { return iHeldCount; }
        set { iHeldCount = value; }
    }
    public string processing_count
    {
        get { return iProcessingCount; }
        set { iProcessingCount = value; }
    }
    public string failed_to_start_count
    {
        get { return iFailedtostartCount; }
        set { iFailedtostartCount = value; }
    }
    public string suspend_count
    {
        get { return iSuspendCount; }
        set { iSuspendCount = value; }
    }
    public string submitting_count
    {
        get { return iSubmittingCount; }
        set { iSubmittingCount = value; }
    }
    /// <summary>
    /// Property name as it stands is the one views bind to; it reads and writes iGuiEditingCount.
    /// </summary>
    public string guieditng_count
    {
        get { return iGuiEditingCount; }
        set { iGuiEditingCount = value; }
    }
    public string dependency_count
    {
        get { return iDependencyCount; }
        set { iDependencyCount = value; }
    }
    public string over_limit_count
    {
        get { return iOverLimitCount; }
        set { iOverLimitCount = value; }
    }
    public string not_licensed_count
    {
        get { return iNotLicensedCount; }
        set { iNotLicensedCount = value; }
    }
    /// <summary>
    /// Set on its own by the caller, not computed from the per-status counts.
    /// </summary>
    public string total_count
    {
        get { return iTotalCount; }
        set { iTotalCount = value; }
    }
    public string last_run_time
    {
        get { return objDtLastRunTime; }
        set { objDtLastRunTime = value; }
    }
    /// <summary>
    /// Backed by objDtNestRunTime; the getter and setter pass the string through unchanged.
    /// </summary>
    public string next_run_time
    {
        get { return objDtNestRunTime; }
        set { objDtNestRunTime = value; }
    }
    public string status
    {
        get { return szStatus; }
        set { szStatus= value; }
    }
    public string run_time
    {
        get { return objDtRunTime; }
        set { objDtRunTime = value; }
    }
    public string queue
    {
        get { return szQueue; }
        set { szQueue = value; }
    }

    // "1" : Windows, "3": SUN, "4": HP, "5"AIX, "6": Linux
    public string queue_engine
    {
        // Stored as a string code, and no check limits it to the values listed above.
        get { return szQueueEngine; }
        set { szQueueEngine = value; }
    }

    public string average_execution_time
    {
        get { return objAverageExecutionTime; }
        set { objAverageExecutionTime = value; }
    }
    /// <summary>
    /// Held as a string, so an empty or non-numeric value passes through without error.
    /// </summary>
    public string return_code
    {
        get { return iReturnCode; }
        set { iReturnCode = value; }
    }

}
