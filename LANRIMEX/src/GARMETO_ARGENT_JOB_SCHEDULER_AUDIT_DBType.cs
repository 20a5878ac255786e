/*
 * Database backends the audit data can target; NONE (-1) marks no backend chosen.
 */
namespace LANRIMEX
{
    public enum GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType { NONE = -1, SQLServer = 0, SQLServerCompact = 1 };
}
