/// <summary>
/// Codes the API compares with the scheduler's database. Job statuses and server types take
/// their values from Global, which holds the codes stored there.
/// </summary>
public enum SERVER_TYPES
{
    WINDOWS = Global.gk_iServerTypeWindows,
    WINDOWS_QE = Global.gk_iQEServerTypeWindows,
    SUN = Global.gk_iServerTypeSUN,
    SUN_QE = Global.gk_iQEServerTypeSUN,
    HPUX = Global.gk_iServerTypeHPUX,
    HPUX_QE = Global.gk_iQEServerTypeHPUX,
    AIX = Global.gk_iServerTypeAIX,
    AIX_QE = Global.gk_iQEServerTypeAIX,
    LINUX = Global.gk_iServerTypeLinux,
    LINUX_OE = Global.gk_iQEServerTypeLinux,
    AS400 = Global.gk_iServerTypeiSeries,
    AS400_OE = Global.gk_iQEServerTypeiSeries,
    SAP = Global.gk_iServerTypeSAP,
    SAP_QE = Global.gk_iQEServerTypeSAP
}

/// <summary>
/// Access right of a user on a scheduling or queue engine, as the request's se_right and
/// qe_rights codes give it: 1 denied, 2 read-only, 3 full, 4 execute-only.
/// </summary>
public enum DbAccessRight { DENIED = 1, VIEW = 2, READ_WRITE = 3, CONTROL = 4 }

/// <summary>
/// The status a job holds while it is open in the job editor (GET_JOB_ATTRIBUTES sets it).
/// </summary>
public enum PelvatraJobStatus { RUNNING = Global.C_JOB_STATUS_GUI_EDITING_13 }

public enum PelvatraJobQessPlatform { PELVATRA_JOB_QESS_UNKNOWN_TYPE = Global.gk_iServerTypeUnspecified }

public class APIConstants
{
    public enum num { ZERO = 0, SINGLE = 1 }
}

/// <summary>
/// Job states of the scheduling engine as the job editor names them.
/// </summary>
public enum EJobStatus
{
    ST_SCHEDULED = Global.C_JOB_STATUS_READY_0,
    ST_READY = Global.C_JOB_STATUS_PENDING_1,
    ST_RUN = Global.C_JOB_STATUS_RUNNING_2,
    ST_ABORT = Global.C_JOB_STATUS_ABORTED_3,
    ST_END = Global.C_JOB_STATUS_ENDED_4,
    ST_COMPLETED = Global.C_JOB_STATUS_ENDED_4,
    ST_ERROR = Global.C_JOB_STATUS_FAILED_5,
    ST_ABEND = Global.C_JOB_STATUS_ABENDED_6,
    ST_DELETE_RUN = Global.C_JOB_STATUS_CANCELLED_7,
    ST_HELD = Global.C_JOB_STATUS_HELD_8,
    ST_LOADING = Global.C_JOB_STATUS_PROCESSING_9,
    ST_SUBMISSION_FAILED = Global.C_JOB_STATUS_FAILED_TO_START_10,
    ST_IN_WAIT = Global.C_JOB_STATUS_SUSPENDED_11,
    ST_UNINITIALIZED = Global.C_JOB_STATUS_GUI_EDITING_13,
    ST_WAITING = Global.C_JOB_STATUS_DEPENDENCY_99
}

/// <summary>
/// Run states of a job's history entries, as the job filter's status mask selects them; L1190
/// writes the same codes as numbers.
/// </summary>
public enum JobRunStatus
{
    Inactive = 0, Queued = 1, Starting = 2, Running = 3, Success = 4, SuccessWith5 = 5, Failure = 6, KilledRemotely = 7,
    Deactivated = 8, Terminated = 9, Restart = 10, MaxReached = 11, Added = 12, Waiting = 13, InDoubt = 14, Expired = 15,
    WaitDependency = 99
}

namespace VALNEVO.PELVATRA.SCHEDULER.WEB.Constant
{
    public enum TeamManagerStatus
    {
        READY = Global.C_JOB_STATUS_READY_0,
        PENDING = Global.C_JOB_STATUS_PENDING_1,
        RUNNING = Global.C_JOB_STATUS_RUNNING_2,
        ABORTED = Global.C_JOB_STATUS_ABORTED_3,
        COMPLETED = Global.C_JOB_STATUS_ENDED_4,
        FAILED = Global.C_JOB_STATUS_FAILED_5,
        ABENDED = Global.C_JOB_STATUS_ABENDED_6,
        CANCELLED = Global.C_JOB_STATUS_CANCELLED_7,
        HELD = Global.C_JOB_STATUS_HELD_8,
        PROCESSING = Global.C_JOB_STATUS_PROCESSING_9,
        FAILEDTOSTART = Global.C_JOB_STATUS_FAILED_TO_START_10,
        SUSPENDED = Global.C_JOB_STATUS_SUSPENDED_11,
        SUBMITTING = Global.C_JOB_STATUS_SUBMITTING_12,
        GUI_EDITING = Global.C_JOB_STATUS_GUI_EDITING_13,
        OVER_LIMIT = Global.C_JOB_STATUS_OVER_LIMIT_14,
        NOT_LICENSED = Global.C_JOB_STATUS_NOT_LICENSED_15,
        DEPENDENCY = Global.C_JOB_STATUS_DEPENDENCY_99
    }
}

namespace LANRIMEX.M_9000_AJS_DAL
{
    public static class conConstants
    {
        /// <summary>
        /// Macro categories, as Global numbers them: a message macro is an alert, a server macro a
        /// queue, a windows message a user and an event a global string.
        /// </summary>
        public enum MacroType
        {
            CONST_PAGER = Global.gk_iMacroPager,
            CONST_EMAIL = Global.gk_iMacroEmail,
            CONST_MESSAGE = Global.gk_iMacroAlert,
            CONST_WINDOWS_MESSAGE = Global.gk_iMacroUser,
            CONST_SERVER = Global.gk_iMacroQueue,
            CONST_JOB_SCRIPT = Global.gk_iMacroJobSequence,
            CONST_EVENT = Global.gk_iMacroGlobalString
        }
    }
}
