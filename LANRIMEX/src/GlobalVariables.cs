/*
 * Holds process-wide settings in static fields that any code in the assembly can read or change.
 * They start with no database type, an empty connection string, system and ARGENT lock owners, 30
 * for stale lock minutes and batch size, and SQL logging off.
 */
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models.Helper;

namespace LANRIMEX
{
    internal static class GlobalVariables
    {
        public static GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType g_db_type = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.NONE;
        public static string g_connection_string = string.Empty;
        public static LockUserType g_lock_user_type = LockUserType.SYSTEM;
        public static LockComponentType g_lock_component_type = LockComponentType.ARGENT;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
    }
}
