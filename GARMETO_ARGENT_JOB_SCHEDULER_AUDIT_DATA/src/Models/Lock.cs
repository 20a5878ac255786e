using System;

namespace GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models.Helper
{
    public enum LockUserType { SYSTEM }

    public enum LockComponentType { ARGENT }

    public enum LockStatus { Unlocked, Locked }

    public enum LockOperationStatus { Succeeded, Failed, Stolen }

    /// <summary>
    /// Lock of a record: who holds it, from where and since when. It is changed in place, and the
    /// change reaches the database when the record's context is saved.
    /// </summary>
    public class STLock
    {
        public LockStatus? status { get; set; }
        public LockComponentType component { get; set; }
        public LockUserType user_type { get; set; }
        public string user { get; set; }
        public string machine { get; set; }
        public string domain { get; set; }
        public string module { get; set; }
        public int? process_id { get; set; }
        public int? thread_id { get; set; }
        public DateTime? lock_time_utc { get; set; }
    }
}
