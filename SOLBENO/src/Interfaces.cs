/*
 * Declares two contracts. One parses a JSON string into a connection string and extra settings,
 * then tests or clears a named SQL table. The other reports capability flags and unique key names.
 */
using System;

namespace SOLBENO
{
    public interface GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA_Interface
    {
        /// <summary>
        /// The bool result reports success. Both out values must be assigned before any
        /// implementation returns.
        /// </summary>
        bool Initialize(string Json, out String connectionString, out SOLVIRIA_InitExtra parameters);
        bool TestSqlTable(String connectionString, string sqlTable);
        void ClearSqlTable(string connectionString, string sqlTable, bool bUseTruncate);

    }

    public interface GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA_Object
    {
        bool UseBigIntId();
        bool StandardHeaderSupported();
        bool LockSupported();
        string[] GetUniqueKeys();
    }
}
