/*
 * Prepares a SQL Server Compact table whose creation script and model entity name come from a
 * subclass. CreateTable reads the table and its columns through DoesTableExist, then keeps it,
 * empties it, or drops it (child tables first) and rebuilds it from the script. TestSqlTable links
 * the steps: it calls CreateTable and, only when the table already existed and its columns were
 * read, opens an Entity Framework context and passes those columns to CheckTableStructure. That
 * method adds missing columns and resizes nvarchar/ntext ones to match the model. Most methods
 * that touch the database log their exceptions and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Reflection;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common;

namespace CYSABEX.Common
{
    public abstract class PrepareSqlTables
    {
        /// <summary>
        /// Static, so one logger, named after the declaring type, is shared by every instance of
        /// every subclass.
        /// </summary>
        static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region class Properties
        public string connectionString { get; set; }
        public string schema { get; set; }
        public string sqlTable { get; set; }
        /// <summary>
        /// Rebuilt on every read from schema and sqlTable, so changing either property changes the
        /// name used by later commands.
        /// </summary>
        public string FullSqlTable
        {
            get
            {
                return GetFullSqlTable(schema, sqlTable);
            }
        }

        /// <summary>
        /// Name of the entity type in the store model that CheckTableStructure compares with the
        /// live columns; the match ignores case.
        /// </summary>
        public abstract string GetSchemaCheckObjectName();

        /// <summary>
        /// Example: schema "dbo" and table "Jobs" give "dbo.Jobs"; a null or empty schema gives
        /// "Jobs" alone. Names go into the SQL text exactly as given, without brackets.
        /// </summary>
        public static string GetFullSqlTable(string schema, string sqlTable)
        {
            if (string.IsNullOrEmpty(schema))
                return sqlTable;

            return string.Format("{0}.{1}", schema, sqlTable);
        }
        #endregion

        /// <summary>
        /// Tables that CreateTable drops before this one when asked to drop it. The default null,
        /// and an empty array, both mean there are none.
        /// </summary>
        public virtual string[] GetChildSqlTableNames()
        {
            return null;
        }
        protected bool useInMemoryTable = false;

        #region abstract class methods
        /// <summary>
        /// CreateTable runs each string as its own command, in array order, on one connection. An
        /// exception stops the remaining commands, and the earlier ones stay applied.
        /// </summary>
        abstract protected string[] GetCreationScript();
        #endregion

        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
        {
            this.connectionString = connectionString;
            this.schema = schema;
            this.sqlTable = sqlTable;

        }

        /// <summary>
        /// The name is qualified with this instance's schema, so child tables are assumed to be in
        /// the same schema. If the drop fails, the method checks whether the table still exists and
        /// logs only in that case. Dropping a missing table therefore returns false without a fatal
        /// log entry.
        /// </summary>
        public bool DropTable(string table)
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    SqlCeCommand cmd = new SqlCeCommand(string.Format("DROP TABLE {0}", GetFullSqlTable(schema, table)), conn);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    log.WarnFormat("*** DROPPED SQL table: {0}", table);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Table may not exist
                if (CheckTableExist(connectionString, schema, table))
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when the table was kept, emptied or created, and false on any exception.
        /// columns is filled only when the table already existed. After a drop and rebuild, it
        /// still holds the list read before the drop. bDropTable takes precedence over
        /// bTruncateTable.
        /// </summary>
        public bool CreateTable(out List<ColumnInfo> columns, bool bTruncateTable = false, bool bDropTable = false)
        {
            columns = null;
            try
            {
                if (DoesTableExist(out columns))
                {
                    if (bDropTable)
                    {
                        // Drop any child tables
                        string[] ctables = GetChildSqlTableNames();
                        if (ctables != null && ctables.Length > 0)
                        {
                            foreach (string s in ctables)
                            {
                                DropTable(s);
                            }
                        }
                        // There is no return here, so control falls through to the creation script
                        // and the table is rebuilt.
                        DropTable(sqlTable);
                    }
                    else
                    {
                        if(bTruncateTable)
                        {
                            using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                            {
                                // DELETE removes every row but keeps the structure, so the columns
                                // list read above still describes the table.
                                SqlCeCommand cmd = new SqlCeCommand(string.Format("DELETE FROM {0}", FullSqlTable), conn);
                                conn.Open();
                                cmd.ExecuteNonQuery();
                            }
                            return true;
                        }
                        else
                        {
                            log.DebugFormat("Sql table already exists: {0}", FullSqlTable);
                            return true;
                        }
                    }
                }

                // Reached when the table was not found or was just dropped.
                string[] script = GetCreationScript();
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    foreach(string cmd in script)
                    {
                        using (SqlCeCommand command = new SqlCeCommand(cmd, conn))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    log.WarnFormat("*** CREATED SQL table: {0}", FullSqlTable);
                    return true;
                }
            }
            catch (SqlCeException ex)
            {
                log.ErrorFormat("Could not create SQL Table: {0} ({1})", FullSqlTable, ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns true at once when columns is null, because the table was just created from the
        /// script. Otherwise it looks for the store entity whose name matches
        /// GetSchemaCheckObjectName and walks that entity's properties. Missing columns are added.
        /// Width differences on nvarchar and ntext columns are altered. The first statement that
        /// fails returns false, and earlier alterations stay applied. If no entity matches, the
        /// loop ends and the method returns false.
        /// </summary>
        public bool CheckTableStructure(DbContext context, List<ColumnInfo> columns)
        {
            try
            {
                string fullSqlTableSchemaObject = GetSchemaCheckObjectName();
                log.Info(Utilities.PairValues("Checking SQL Table", FullSqlTable, 40));

                if (columns == null) // Table did not exist, so already verified
                {
                    log.Info(Utilities.PairValues("Result", "SKIPPED. See log for detail", 40));
                    return true;
                }

                bool bTableAltered = false;
                // Store-space (SSpace) metadata describes the tables as the database sees them, so
                // TypeName holds provider type names such as "nvarchar".
                var metadata = (context as IObjectContextAdapter).ObjectContext.MetadataWorkspace;
                var mytables = metadata.GetItems(DataSpace.SSpace).Where(s => s.BuiltInTypeKind == BuiltInTypeKind.EntityType).ToList();
                foreach (EntityType t in mytables)
                {
                    if (string.Compare(t.Name, fullSqlTableSchemaObject, true) == 0)
                    {
                        foreach (EdmProperty item in t.Properties)
                        {
                            string sql = string.Empty;

                            // Columns are matched by name, ignoring case. Columns that exist in
                            // the table but not in the model are left untouched.
                            ColumnInfo col = columns.Where(c => string.Compare(c.name, item.Name, true) == 0).FirstOrDefault();
                            if (col == null)
                            {
                                switch (item.TypeName.ToLower())
                                {
                                    case "nvarchar":
                                        sql = string.Format("alter table {0} add {1} nvarchar({2}) null", FullSqlTable, item.Name, item.MaxLength);
                                        break;
                                    case "ntext":
                                        sql = string.Format("alter table {0} add {1} ntext null", FullSqlTable, item.Name);
                                        break;
                                    case "datetime":
                                        sql = string.Format("alter table {0} add {1} datetime null", FullSqlTable, item.Name);
                                        break;
                                    case "int":
                                        sql = string.Format("alter table {0} add {1} int null", FullSqlTable, item.Name);
                                        break;
                                    case "float":
                                        sql = string.Format("alter table {0} add {1} float null", FullSqlTable, item.Name);
                                        break;
                                    case "bit":
                                        // Unlike the other added columns, bit is added as not null
                                        // with a default of 0, which gives existing rows a value.
                                        sql = string.Format("alter table {0} add {1} bit not null default 0", FullSqlTable, item.Name);
                                        break;
                                    case "image":
                                        sql = string.Format("alter table {0} add {1} image null", FullSqlTable, item.Name);
                                        break;
                                    case "uniqueidentifier":
                                        sql = string.Format("alter table {0} add {1} uniqueidentifier null", FullSqlTable, item.Name);
                                        break;
                                    // An unsupported type leaves sql empty, so nothing runs for
                                    // this property and the loop moves on.
                                    default:
                                        log.ErrorFormat("Could not add column '{0}' ({1}) to SQL table {2}", item.Name, item.TypeName, FullSqlTable);
                                        break;
                                }
                                if (!string.IsNullOrEmpty(sql))
                                {
                                    log.WarnFormat(Utilities.PairValues("*** Add Column", string.Format("{0} ({1})", item.Name, item.TypeName), 40));
                                }
                            }
                            else if (col.width > 0 && item.MaxLength != null && item.MaxLength != col.width)
                            {
                                // This branch is reached only when the table reports a positive
                                // width and the model's MaxLength differs from it. Example: an
                                // nvarchar(100) column with a model length of 255 becomes
                                // nvarchar(255); with a model length of 8000 it becomes ntext,
                                // because the cut-off is 5000.
                                if (col.type.ToLower() == "nvarchar")
                                {
                                    if (item.MaxLength >= 5000)
                                    {
                                        sql = string.Format("alter table {0} alter column {1} ntext", FullSqlTable, col.name);
                                        log.WarnFormat(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => max)", item.Name, col.width), 40));
                                    }
                                    else
                                    {
                                        sql = string.Format("alter table {0} alter column {1} nvarchar({2})", FullSqlTable, col.name, item.MaxLength);
                                        log.WarnFormat(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => {2})", item.Name, col.width, item.MaxLength), 40));
                                    }
                                }
                                else if (col.type.ToLower() == "ntext")
                                {
                                    // The reverse case: an ntext column with a model length below
                                    // 5000 is narrowed. For example, a length of 200 gives
                                    // nvarchar(200). A length of 5000 or more leaves the column as
                                    // it is.
                                    if (item.MaxLength < 5000)
                                    {
                                        sql = string.Format("alter table {0} alter column {1} nvarchar({2})", FullSqlTable, col.name, item.MaxLength);
                                        log.WarnFormat(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => {2})", item.Name, col.width, item.MaxLength), 40));
                                    }
                                }
                                else if (col.type.ToLower() == "image")
                                {
                                    //no biggie
                                }
                                else
                                {
                                    log.ErrorFormat("Could not alter column '{0}' ({1}) in SQL table {2}", col.name, col.type, FullSqlTable);
                                }
                            }

                            // At most one statement per property is run, each on its own
                            // connection opened from the context's connection string.
                            if (!string.IsNullOrEmpty(sql))
                            {
                                try
                                {
                                    using (SqlCeConnection conn = new SqlCeConnection(context.Database.Connection.ConnectionString))
                                    {
                                        bTableAltered = true;
                                        SqlCeCommand cmd = new SqlCeCommand(sql, conn);
                                        conn.Open();
                                        cmd.ExecuteNonQuery();
                                        log.WarnFormat("Successfully executed: {0}", sql);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.ErrorFormat("SQL failed: {0} ({1})", sql, ex.ExceptionToString());
                                    return false;
                                }
                            }
                        }
                        // "OK" is logged only when nothing was changed; each change was already
                        // logged as a warning above.
                        if (!bTableAltered)
                            log.Info(Utilities.PairValues("Result", "OK", 40));

                        // Returns after the first matching entity, so any later entity with the
                        // same name is never examined.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// The GetSchema restrictions are catalog (null), schema and table name; any matching row
        /// means the table exists. A failed query is logged and also gives false, the same result
        /// as a missing table.
        /// </summary>
        public static bool CheckTableExist(string connectionString, string schema, string sqlTable)
        {
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    return (conn.GetSchema("TABLES", new string[] { null, schema, sqlTable }).Rows.Count > 0);
                }
            }
            catch (SqlCeException ex)
            {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})", GetFullSqlTable(schema, sqlTable), ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever the table is found, even if reading its columns fails. In that
        /// case columns may be null (the query threw before the list was created) or hold only part
        /// of the rows.
        /// </summary>
        protected bool DoesTableExist(out List<ColumnInfo> columns)
        {
            columns = null;
            try
            {
                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {
                    conn.Open();
                    if (conn.GetSchema("TABLES", new string[] { null, schema, sqlTable }).Rows.Count > 0)
                    {
                        try
                        {
                            DataTable dt = conn.GetSchema("Columns", new string[] { null, schema, sqlTable });
                            columns = new List<ColumnInfo>();
                            foreach (DataRow row in dt.Rows)
                            {
                                ColumnInfo cur = new ColumnInfo { name = row["COLUMN_NAME"] as string, type = row["DATA_TYPE"] as string };
                                // Width is set only when the value is a boxed int. Other values,
                                // such as a DBNull for non-character types, leave width at 0.
                                // CheckTableStructure skips its width comparison for those
                                // columns.
                                object widthObj = row["CHARACTER_MAXIMUM_LENGTH"];
                                if (widthObj is int)
                                    cur.width = (int)widthObj;
                                columns.Add(cur);
                            }
                        }
                        catch (SqlCeException ex)
                        {
                            log.ErrorFormat("Could not query column info for SQL Table: {0} ({1})", GetFullSqlTable(schema, sqlTable), ex.Message);
                        }
                        catch
                        {
                            //not an error
                        }

                        // Returned whether or not the column read succeeded, because the table
                        // itself was found.
                        return true;
                    }
                }
            }
            catch (SqlCeException ex)
            {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})", GetFullSqlTable(schema, sqlTable), ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Creates the database file described by the connection string. Any engine error is logged
        /// and returns false.
        /// </summary>
        public static bool CreateDatabase(string connectionString)
        {
            try
            {
                SqlCeEngine engine = new SqlCeEngine(connectionString);
                engine.CreateDatabase();
                return true;
            }
            catch (SqlCeException ex)
            {
                log.ErrorFormat("Could not create database ({0})", ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Uses CreateTable's defaults, so an existing table is neither emptied nor dropped. A null
        /// columns list means the table was just created from the script, so the structure check is
        /// skipped and true is returned. The context is disposed once the check finishes.
        /// </summary>
        public bool TestSqlTable()
        {
            List<ColumnInfo> columns;
            if (!CreateTable(out columns))
                return false;

            if (columns == null)
                return true;

            using (GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext(connectionString, false))
            {
                return CheckTableStructure(context, columns);
            }
        }
    }
}
