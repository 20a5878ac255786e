/*
 * Checks whether a SQL Server schema exists and creates one owned by dbo, reporting the outcome as
 * a bool instead of throwing. Both public methods open their own connection and hand the lookup to
 * the private ExistSchema overload, so CreateSchema checks its result on the same connection.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using log4net;      // https://logging.apache.org/log4net/

using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common;

namespace MELLANO.Common
{
	public class PrepareSqlSchema
	{
		// Object reference to Logging object
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
        /// ExistSchema
		/// </summary>
		private static bool ExistSchema(SqlConnection connection, string schema)
		{
			// SQL and other errors are logged and fall through to false, so a false result can
			// mean either a missing schema or a failed query.
			try
			{
				using (SqlCommand sqlCommand = new SqlCommand("SELECT schema_name FROM information_schema.schemata WHERE schema_name = @NAME", connection))
				{
					sqlCommand.Parameters.Add( new SqlParameter("@NAME", schema) ); 

					using (SqlDataReader reader = sqlCommand.ExecuteReader(CommandBehavior.SequentialAccess))
					{
                        // HasRows is true when at least one schemata row matches the name; no
                        // column is read before the reader is disposed.
                        return reader.HasRows;
					}
				}
			}
			catch (SqlException Ex)
			{
				log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, Ex.Message);
			}
			catch (Exception Ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, Utilities.GetExceptionString(Ex));
				log.FatalFormat("Exception Trace: {0}", Ex.StackTrace);
			}

            return false;
		}

		public static bool ExistSchema(string connectionString, string schema)
		{
			try
			{
				using (SqlConnection connection = new SqlConnection(connectionString))
				{
					// open the database connection
					connection.Open();

					// The caller-facing overload only adds connection handling; a connection
					// failure is logged here and also yields false.
					return ExistSchema(connection, schema);
				}
			}
			catch (SqlException Ex)
			{
				log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, Ex.Message);
			}
			catch (Exception Ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, Utilities.GetExceptionString(Ex));
				log.FatalFormat("Exception Trace: {0}", Ex.StackTrace);
			}

            return false;
		}

		public static bool CreateSchema(string connectionString, string schema)
		{
			try
			{
				using (SqlConnection connection = new SqlConnection(connectionString))
				{
					// open the database connection
					connection.Open();
					// The name is wrapped in brackets with each ']' doubled, so a]b becomes
					// [a]]b], and null becomes an empty name. If the schema already exists SQL
					// Server raises an error, which the SqlException handler logs before returning
					// false.
					using (SqlCommand sqlCommand = new SqlCommand(string.Format("CREATE SCHEMA [{0}] AUTHORIZATION [dbo]", (schema ?? string.Empty).Replace("]", "]]")), connection))
					{
						sqlCommand.ExecuteNonQuery();
						// Re-queries on the open connection, so true means the schema is visible
						// afterwards, not merely that the statement ran.
						return ExistSchema(connection, schema);
					}
				}
			}
			catch (SqlException Ex)
			{
				log.ErrorFormat("Could not query info for SQL schema: {0} ({1})", schema, Ex.Message);
			}
			catch (Exception Ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, Utilities.GetExceptionString(Ex));
				log.FatalFormat("Exception Trace: {0}", Ex.StackTrace);
			}

            return false;
		}
	}
}
