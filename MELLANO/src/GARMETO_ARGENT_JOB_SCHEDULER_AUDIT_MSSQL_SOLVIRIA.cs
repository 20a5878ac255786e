/*
 * Implements the SOLBENO audit-store interface for SQL Server. Initialize turns a JSON settings
 * string into a connection string and extra parameters, creates the target database through master
 * when sys.databases has no entry for it, and installs the Entity Framework configuration.
 * TestSqlTable picks a preparer class by table name, and ClearSqlTable empties a dbo table with
 * TRUNCATE or DELETE.
 */
using System;

using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Common;
using System.Transactions;

using System.Reflection;
using System.Linq;

using log4net;      // https://logging.apache.org/log4net/

using SOLBENO;

using Newtonsoft.Json;

using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common;
using MELLANO.ADO;

namespace MELLANO
{
	public class GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_MSSQL_SOLVIRIA : SOLBENO.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA_Interface
	{
		// Object reference to Logging object
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Initialize SQL parameters for SQL Conncetions
		/// </summary>
		public bool Initialize(string Json, out string connectionString, out SOLVIRIA_InitExtra parameters)
		{
			// Defaults are assigned first so the out values are defined even when deserialization
			// throws and false is returned.
			connectionString = string.Empty;
			parameters = null;
            try
            {
				SQLServerInitJson j = (SQLServerInitJson)JsonConvert.DeserializeObject<SQLServerInitJson>(Json);
				parameters = (SOLVIRIA_InitExtra)j;
                // Built before database is switched below, so the returned string targets the
                // configured database rather than master.
                connectionString = j.MakeConnectionString();

                /* --------------------------------------------
				 * Creation of database if it does not exist... 
				 * --------------------------------------------
				 */
                string dbName = j.database;
                try
                {
                    // The database is overwritten with master so the existence check and CREATE
                    // DATABASE run where the target may not yet exist; the original name is kept
                    // in dbName.
                    j.database = "master";
                    string masterConnectionString = j.MakeConnectionString();

                    // Stays true when ExecuteScalar returns null because no row matched.
                    bool creationOfDatabaseIsRequired = true;
                    using (SqlConnection connection = new SqlConnection(masterConnectionString))
                    {
                        // open the database connection
                        connection.Open();

                        // try to get database_id from master database
                        using (SqlCommand sqlCommand = new SqlCommand("SELECT database_id FROM sys.databases WHERE Name = @NAME", connection))
                        {
                            // A null name is sent as DBNull, which matches no row.
                            sqlCommand.Parameters.Add(new SqlParameter("@NAME", (object)dbName ?? DBNull.Value));

                            object queryResult = sqlCommand.ExecuteScalar();
                            if (queryResult != null)
                            {
                                int databaseId;
                                int.TryParse(queryResult.ToString(), out databaseId
                                );
                                // A failed parse leaves databaseId at 0, which counts as missing;
                                // an id of 7 gives 7 <= 0 false and skips creation.
                                creationOfDatabaseIsRequired = (databaseId <= 0);
                            }
                        }

                        // create database if it does not exist
                        if (creationOfDatabaseIsRequired)
                        {
                            // Same bracket quoting as the schema code: each ']' in the name is
                            // doubled.
                            using (SqlCommand sqlCommand = new SqlCommand(string.Format("CREATE DATABASE [{0}]", (dbName ?? string.Empty).Replace("]", "]]")), connection))
                            {
                                sqlCommand.ExecuteNonQuery();
                                log.WarnFormat("*** CREATED DATABASE: {0}", dbName);
                            }
                        }
                    }
                }
                catch (SqlException Ex)
                {
                    // Only SqlExceptions are caught here, so a failed check or creation is logged
                    // and Initialize still goes on to return true; other exceptions reach the
                    // outer catch.
                    log.ErrorFormat("*** Could not check existence of database: {0} ({1})", dbName, Ex.Message);
                }

				// --------------------------------------------------

				// NOTE: Need to set this as the fist operation, before TestSQLTable is called
				DbConfiguration.SetConfiguration(new DatabaseConfiguration());
				return true;
			}
			catch
			{
				// Any other failure, including malformed JSON, is swallowed and reported only as
				// false.
				return false;
			}
		}

		public bool TestSqlTable(string connectionString, string sqlTable)
		{
			// Names are compared exactly, so case must match; each known name gets its own
			// preparer built from the connection string.
			if (sqlTable == "AJS_AUDIT_LOG")
			{
				PrepareAJS_AUDIT_LOGTable T = new PrepareAJS_AUDIT_LOGTable(connectionString);
				return T.TestSqlTable();
			}
			else if (sqlTable == "GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT")
			{
				PrepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable T = new PrepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable(connectionString);
				return T.TestSqlTable();
			}

			// Unrecognised names are logged and reported as a failed test rather than thrown.
			log.ErrorFormat("Unknown table object {0}", sqlTable);
			return false;
		}

		public void ClearSqlTable(string connectionString, string sqlTable, bool bUseTruncate)
		{
			try
			{
				using (SqlConnection connection = new SqlConnection(connectionString))
				{
					string quotedTable = (sqlTable ?? string.Empty).Replace("]", "]]");
					string SQL;
					// The flag chooses between TRUNCATE TABLE and a plain DELETE of every row;
					// both target the dbo schema with the bracket-quoted name.
					if (bUseTruncate) SQL = String.Format("TRUNCATE TABLE [dbo].[{0}]", quotedTable);
                    else SQL = String.Format("DELETE FROM [dbo].[{0}]", quotedTable);

                    SqlCommand command = new SqlCommand(SQL, connection);
					connection.Open();
					command.ExecuteNonQuery();
				}
			}
			catch (SqlException Ex)
			{
				// SQL errors are rethrown as MyUserException carrying the table name and server
				// message; other exceptions propagate unchanged.
				throw new MyUserException(String.Format("Could not truncate SQL Table: [dbo].{0} ({1})", sqlTable, Ex.Message));
			}
		}
	}
}
