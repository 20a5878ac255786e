/*
 * Sets up and maintains a SQL Server Compact audit store. Initialize reads JSON settings, builds
 * the connection string, registers the Entity Framework configuration and creates the database
 * file when it is absent. TestSqlTable hands one of two known table names to its preparer class
 * for checking, and ClearSqlTable deletes every row of a named table. The connection string that
 * Initialize returns is what callers pass to the other two methods.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.IO;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common;
using Newtonsoft.Json;
using SOLBENO;
using System.Reflection;
using log4net;
using System.Data.SqlServerCe;
using CYSABEX.Common;
using CYSABEX.ADO;
using System.Data.Entity;

namespace CYSABEX
{
    public class GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SCE_SOLVIRIA : SOLBENO
        .GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA_Interface
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool Initialize(string Json, out string connectionString, out SOLBENO.SOLVIRIA_InitExtra parameters)
        {
            // Both outputs get defined values up front, so the catch path can return false without
            // leaving them unassigned.
            connectionString = string.Empty;
            parameters = null;
            try
            {
                SQLServerCompactInitJson obj =
                    ((SQLServerCompactInitJson)JsonConvert.DeserializeObject<SQLServerCompactInitJson>(Json));
                parameters = obj;
                connectionString = obj.MakeConnectionString();

                // The Entity Framework configuration is registered before the database file is
                // created.
                DbConfiguration.SetConfiguration(new DatabaseConfiguration());


                // An existing file is kept as it is and counts as success; only a missing file is
                // created, and the result of that creation is returned.
                if (File.Exists(obj.database) == false)
                {
                    return PrepareSqlTables.CreateDatabase(connectionString);
                }

                return true;
            }
            catch
            {
                // Any exception, from malformed JSON to a failed create, becomes false without
                // being logged.
                return false;
            }
        }

        /// <summary>
        /// Tests the given sql table
        /// </summary>
        public bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Names are compared exactly and case-sensitively; any other value, including null, is
            // logged and returns false.
            if (sqlTable == "AJS_AUDIT_LOG")
            {
                var prepareAJS_AUDIT_LOGTable = new PrepareAJS_AUDIT_LOGTable(connectionString);
                return prepareAJS_AUDIT_LOGTable.TestSqlTable();
            }
            else
                if (sqlTable == "GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT")
                {
                    var prepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable = new PrepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable(connectionString);
                    return prepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable.TestSqlTable();
                }
            log.ErrorFormat("Unknown table object {0}", sqlTable);
            return false;
        }

        public void ClearSqlTable(string connectionString, string sqlTable, bool bUseTruncate)
        {
            try
            {
                using (var conn = new SqlCeConnection(connectionString))
                {
                    // Closing brackets are doubled so the name stays one bracketed identifier,
                    // e.g. a]b becomes [a]]b]; a null name becomes empty.
                    var cmd = new SqlCeCommand(String.Format("DELETE FROM [{0}]", (sqlTable ?? string.Empty).Replace("]", "]]")), conn);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlCeException ex)
            {
                // Only SQL CE errors are wrapped with the table name; other exceptions propagate
                // unchanged.
                throw new MyUserException(String.Format("Could not truncate SQL Table: {0} ({1})", sqlTable, ex.Message));
            }
        }
    }
}
