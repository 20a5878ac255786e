using System.Data.Entity;
using GarroLia;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models;

namespace GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA
{
    /// <summary>
    /// Audit context shared by the SQL Server and SQL Server Compact backends; each backend maps
    /// the tables in its own derived class. The tables come from the ADO creation scripts, so no
    /// EF initializer creates or migrates anything.
    /// </summary>
    public abstract class GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext : DbAuditDataContext<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable>
    {
        public GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // EF looks initializers up by the concrete context type, which only the derived class knows.
            typeof(Database).GetMethod("SetInitializer").MakeGenericMethod(GetType()).Invoke(null, new object[] { null });
        }

        public DbSet<AJS_AUDIT_LOGTable> ajs_audit_logs { get; set; }

        public DbSet<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable> garmeto_argent_job_scheduler_auditaudits { get; set; }

        public override DbSet<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable> GetAuditEntities()
        {
            return garmeto_argent_job_scheduler_auditaudits;
        }
    }
}
