using GarroLia;

namespace GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models
{
    /// <summary>
    /// Change history of the audited tables (GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT); its columns
    /// are those of DbAuditTableBase.
    /// </summary>
    public class GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable : DbAuditTableBase
    {
    }
}
