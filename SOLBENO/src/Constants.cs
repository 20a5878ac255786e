/*
 * Holds two table names as compile-time constants, which C# inlines into the code that uses them.
 */
namespace SOLBENO
{
    public static class Constants
    {
        public const string AJS_AUDIT_LOGTable = "AJS_AUDIT_LOG";

        public const string GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable = "GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT";
    }
}
