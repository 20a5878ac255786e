/*
 * Makes sure a SQL Server table exists and that its columns match an Entity Framework model.
 * TestSqlTable calls CreateTable, which uses DoesTableExist to read the current column list
 * through ADO.NET schema queries. CreateTable then drops, truncates, keeps or creates the table
 * using the subclass's scripts. When columns were read, CheckTableStructure compares them with the
 * store-model entity named by GetSchemaCheckObjectName, adding missing columns and resizing sized
 * string and binary columns. The connection string, schema and table name set in the constructor
 * are shared by every step, each step opens its own connection, and failures are logged and
 * returned as false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity;
using SOLBENO;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common;
using System.Reflection;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using log4net;

namespace MELLANO
{
    namespace Common
    {
        /// <summary>
        /// Subclasses supply the creation scripts and the model entity name, and may list child
        /// tables that must be dropped along with this one.
        /// </summary>
        public abstract class PrepareSqlTables
        {
            /// <summary>
            /// One static logger per declaring type, shared by every instance and by the static
            /// helpers.
            /// </summary>
            private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            protected bool useInMemoryTable = false;

            public string connectionString { get; set; }
            public string schema { get; set; }
            public string sqlTable { get; set; }
            /// <summary>
            /// Recomputed on each read, so later changes to schema or sqlTable are reflected in
            /// every SQL statement built from it.
            /// </summary>
            public string FullSqlTable { get { return GetFullSqlTable(schema, sqlTable); } }

            /// <summary>
            /// With schema "dbo" and table "Jobs" this gives "dbo.Jobs"; a null or empty schema
            /// gives just "Jobs", leaving the server to resolve the schema.
            /// </summary>
            public static string GetFullSqlTable(string schema, string sqlTable)
            {
                if (string.IsNullOrEmpty(schema)) return sqlTable;

                return string.Format("{0}.{1}", schema, sqlTable);
            }

            /// <summary>
            /// CheckTableStructure compares this name, ignoring case, with the store-model entity
            /// type names; if none matches, that check returns false.
            /// </summary>
            public abstract string GetSchemaCheckObjectName();
            /// <summary>
            /// CreateTable runs each returned string as a separate command, in array order, on one
            /// open connection.
            /// </summary>
            protected abstract string[] GetCreationScript();

            /// <summary>
            /// The default null means there are no children; CreateTable drops any listed tables
            /// before the main table, and only when dropping is requested.
            /// </summary>
            public virtual string[] GetChildSqlTableNames()
            {
                return null;
            }

            public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            {
                this.connectionString = connectionString;
                this.schema = schema;
                this.sqlTable = sqlTable;
            }

            /// <summary>
            /// The given name is combined with this instance's schema, so it can drop tables other
            /// than sqlTable. Returns true only when the DROP command ran without throwing.
            /// </summary>
            public bool DropTable(string table)
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(this.connectionString))
                    {
                        string sql = string.Format("DROP TABLE {0}", GetFullSqlTable(this.schema, table));

                        SqlCommand command = new SqlCommand(sql, conn);

                        conn.Open();

                        command.ExecuteNonQuery();

                        log.WarnFormat("*** DROPPED SQL table: {0}", table);

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // ignored if table doesnt exist
                    if(CheckTableExist(this.connectionString, this.schema, table))
                    {
                        // This is reached only when the table still exists after a failed drop. A
                        // table that is already gone, or an existence check that itself fails,
                        // leaves the failure unlogged here.
                        log.FatalFormat("Unhandled Exception in {0}: {1}",
                            System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                    }
                }

                // Both logged and unlogged failures end here, so callers can't tell a missing
                // table from a real error by the result.
                return false;
            }

            /// <summary>
            /// When both flags are set, bDropTable wins and the table is rebuilt; bTruncateTable
            /// alone empties an existing table; with neither flag an existing table is left as is.
            /// The out list is non-null only when the table existed and its columns were read.
            /// </summary>
            public bool CreateTable(out List<ColumnInfo> columns, bool bTruncateTable = false, bool bDropTable = false)
            {
                // The out parameter must be assigned before any return path, including the ones
                // reached from the catch blocks.
                columns = null;

                try
                {
                    // DoesTableExist also returns false when its query fails, so a connection
                    // error sends control on to the creation scripts.
                    if (DoesTableExist(out columns))
                    {
                        if(bDropTable)
                        {
                            string[] children = GetChildSqlTableNames();
                            if(children != null && children.Length > 0)
                            {
                                foreach(string child in children)
                                    DropTable(child);
                            }

                            // The results of the child and main drops are not checked, so creation
                            // proceeds either way. columns still holds the list read before the
                            // drop.
                            DropTable(sqlTable);
                        }
                        else
                        {
                            if (bTruncateTable)
                            {
                                using (SqlConnection conn = new SqlConnection(this.connectionString))
                                {
                                    // Runs against FullSqlTable and returns true right away, so
                                    // the creation scripts are skipped.
                                    string sql = string.Format("TRUNCATE TABLE {0}", this.FullSqlTable);

                                    SqlCommand command = new SqlCommand(sql, conn);

                                    conn.Open();

                                    command.ExecuteNonQuery();

                                    return true;
                                }
                            }
                            else
                            {
                                log.DebugFormat("Sql table already exists: {0}", this.FullSqlTable);

                                // The table already exists and no flag is set: this counts as
                                // success, and columns is passed back for the structure check.
                                return true;
                            }
                        }
                    }

                    // A null array makes the foreach throw a NullReferenceException, which lands
                    // in the general catch and gives false.
                    string[] scripts = GetCreationScript();

                    using (SqlConnection conn = new SqlConnection(this.connectionString))
                    {
                        conn.Open();

                        // The scripts are not wrapped in a transaction, so if one fails, the ones
                        // before it stay applied.
                        foreach (string script in scripts)
                        {
                            new SqlCommand(script, conn).ExecuteNonQuery();
                        }

                        log.WarnFormat("*** CREATED SQL table: {0}", this.FullSqlTable);

                        return true;
                    }
                }
                catch (SqlException ex)
                {
                    // SQL errors are logged as errors with just the message; any other exception
                    // is logged as fatal with its stack trace.
                    log.ErrorFormat("Could not create SQL Table: {0} ({1})", this.FullSqlTable, ex.Message);
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                }

                return false;
            }


            /// <summary>
            /// Returns true when columns is null, or when the matching entity was fully processed.
            /// Returns false on the first failed statement, on an unexpected exception, or when no
            /// entity name matches.
            /// </summary>
            public bool CheckTableStructure(System.Data.Entity.DbContext context, List<ColumnInfo> columns)
            {
                try
                {
                    string modelTableName = GetSchemaCheckObjectName();

                    log.Info("Checking SQL Table".PairValues(FullSqlTable, 40));

                    // A null list means column info was not read, either because the table was
                    // just created or because the column query failed, so the check is skipped and
                    // counts as success.
                    if(columns == null)
                    {
                        log.Info("Result".PairValues("SKIPPED. See log for detail", 40));
                        
                        return true;
                    }

                    bool bChangeMade = false;
                    string sql;

                    // Reads the store-side (SSpace) model through the ObjectContext, so property
                    // and type names are database names such as "nvarchar" rather than CLR types.
                    foreach (var entitySet in ((IObjectContextAdapter)context).ObjectContext.MetadataWorkspace.GetItems(DataSpace.SSpace)
                               .Where(s => s.BuiltInTypeKind == BuiltInTypeKind.EntityType))
                    {
                        var entityType = entitySet as EntityType;

                        // Only the first entity whose name matches is processed, because the
                        // return after its loop ends the method.
                        if (string.Compare(entityType.Name, modelTableName, true) == 0)
                        {
                            foreach (var item in entityType.Properties)
                            {
                                // Resetting sql for each property ensures that only a statement
                                // built for this property gets executed below.
                                sql = string.Empty;
                                
                                // Column names are matched ignoring case, and the first match
                                // wins.
                                ColumnInfo columnInfo = columns.Where(c => string.Compare(c.name, item.Name, true) == 0).FirstOrDefault();

                                // ADD NEW COLUMN
                                if (columnInfo == null)
                                {
                                    // Sized and "(max)" forms reach this switch as separate type
                                    // names, so each has its own case.
                                    switch (item.TypeName.ToLower())
                                    {
                                        // For a property Name with MaxLength 50 on dbo.Jobs, this
                                        // gives "alter table dbo.Jobs add Name varchar(50) null".
                                        case "varchar":
                                            sql = string.Format("alter table {0} add {1} {2}({3}) null", this.FullSqlTable, item.Name,
                                                "varchar", item.MaxLength);
                                            break;
                                        case "varchar(max)":
                                            sql = string.Format("alter table {0} add {1} {2} null", this.FullSqlTable, item.Name,
                                                "varchar(max)");
                                            break;
                                        case "nvarchar":
                                            sql = string.Format("alter table {0} add {1} {2}({3}) null", this.FullSqlTable, item.Name,
                                                "nvarchar", item.MaxLength);
                                            break;
                                        case "nvarchar(max)":
                                            sql = string.Format("alter table {0} add {1} {2} null", this.FullSqlTable, item.Name,
                                                "nvarchar(max)");
                                            break;
                                        // The column is always added with precision 7, whatever
                                        // precision the model gives.
                                        case "datetime2":
                                            sql = string.Format("alter table {0} add {1} {2} null", this.FullSqlTable, item.Name,
                                                "datetime2(7)");
                                            break;
                                        case "int":
                                            sql = string.Format("alter table {0} add {1} {2} null", this.FullSqlTable, item.Name,
                                                "int");
                                            break;
                                        case "float":
                                            sql = string.Format("alter table {0} add {1} {2} null", this.FullSqlTable, item.Name,
                                                "float");
                                            break;
                                        // Unlike the other types, bit is added not null with
                                        // default 0, so existing rows get 0 instead of null.
                                        case "bit":
                                            sql = string.Format("alter table {0} add {1} {2} not null default 0", this.FullSqlTable, item.Name,
                                                "bit");
                                            break;
                                        case "varbinary":
                                            sql = string.Format("alter table {0} add {1} {2}({3}) null", this.FullSqlTable, item.Name,
                                                "varbinary", item.MaxLength);
                                            break;
                                        case "varbinary(max)":
                                            sql = string.Format("alter table {0} add {1} {2} null", this.FullSqlTable, item.Name,
                                                "varbinary(max)");
                                            break;
                                        case "uniqueidentifier":
                                            sql = string.Format("alter table {0} add {1} {2} null", this.FullSqlTable, item.Name,
                                                "uniqueidentifier");
                                            break;
                                        // An unsupported type leaves sql empty, so nothing runs
                                        // for this property and the loop moves on.
                                        default:
                                            log.ErrorFormat("Could not add column '{0}' ({1}) to SQL table {2}", 
                                                item.Name, item.TypeName, this.FullSqlTable);
                                            break;
                                    }

                                    // The warning is logged only when a statement was actually
                                    // built.
                                    if(!string.IsNullOrEmpty(sql))
                                        log.WarnFormat("*** Add Column".PairValues(string.Format("{0} ({1})", item.Name, item.TypeName), 40));
                                }
                                else if (columnInfo.width > 0 && item.MaxLength != null &&
                                    item.MaxLength != columnInfo.width)
                                {
                                    // This branch is reached for existing columns with a positive
                                    // stored width and a model MaxLength that differs, which can
                                    // make a column narrower as well as wider. Columns stored as
                                    // max report a width of -1 and are never altered. The branch
                                    // is chosen by the database type, not the model type.
                                    if(columnInfo.type.ToLower() == "nvarchar")
                                    {
                                        // Model lengths of 5000 or more become max. For example,
                                        // 6000 gives nvarchar(max), while width 100 with a model
                                        // length of 255 gives nvarchar(255).
                                        if (item.MaxLength >= 5000)
                                        {
                                            sql = string.Format("alter table {0} alter column {1} {2}", this.FullSqlTable, columnInfo.name,
                                                "nvarchar(max)");

                                            log.WarnFormat("*** Alter Column".PairValues(string.Format("{0} (Width {1} => max)", item.Name, columnInfo.width), 40));
                                        }
                                        else
                                        {
                                            sql = string.Format("alter table {0} alter column {1} {2}({3})", this.FullSqlTable, columnInfo.name,
                                                "nvarchar", item.MaxLength);

                                            log.WarnFormat("*** Alter Column".PairValues(string.Format("{0} (Width {1} => {2})", 
                                                item.Name, columnInfo.width, item.MaxLength), 40));
                                        }
                                    }
                                    else if(columnInfo.type.ToLower() == "varchar")
                                    {
                                        // The same threshold and rewrite as nvarchar, applied to
                                        // varchar columns.
                                        if (item.MaxLength >= 5000)
                                        {
                                            sql = string.Format("alter table {0} alter column {1} {2}", this.FullSqlTable, columnInfo.name,
                                                "varchar(max)");

                                            log.WarnFormat("*** Alter Column".PairValues(string.Format("{0} (Width {1} => max)", item.Name, columnInfo.width), 40));
                                        }
                                        else
                                        {
                                            sql = string.Format("alter table {0} alter column {1} {2}({3})", this.FullSqlTable, columnInfo.name,
                                                "varchar", item.MaxLength);

                                            log.WarnFormat("*** Alter Column".PairValues(string.Format("{0} (Width {1} => {2})",
                                                item.Name, columnInfo.width, item.MaxLength), 40));
                                        }
                                    }
                                    else if (columnInfo.type.ToLower() == "varbinary")
                                    {
                                        // The same threshold and rewrite, applied to varbinary
                                        // columns.
                                        if (item.MaxLength >= 5000)
                                        {
                                            sql = string.Format("alter table {0} alter column {1} {2}", this.FullSqlTable, columnInfo.name,
                                                "varbinary(max)");

                                            log.WarnFormat("*** Alter Column".PairValues(string.Format("{0} (Width {1} => max)", item.Name, columnInfo.width), 40));
                                        }
                                        else
                                        {
                                            sql = string.Format("alter table {0} alter column {1} {2}({3})", this.FullSqlTable, columnInfo.name,
                                                "varbinary", item.MaxLength);

                                            log.WarnFormat("*** Alter Column".PairValues(string.Format("{0} (Width {1} => {2})",
                                                item.Name, columnInfo.width, item.MaxLength), 40));
                                        }
                                    }
                                    else
                                    {
                                        // Other width-bearing types, such as char, are logged and
                                        // left unchanged.
                                        log.ErrorFormat("Could not alter column '{0}' ({1}) in SQL table {2}",
                                            columnInfo.name, columnInfo.type, this.FullSqlTable);
                                    }
                                }

                                // The statement runs on the context's connection string rather
                                // than this.connectionString, each on its own connection.
                                if (!string.IsNullOrEmpty(sql))
                                {
                                    try
                                    {
                                        using (SqlConnection conn = new SqlConnection(context.Database.Connection.ConnectionString))
                                        {
                                            // The flag is set before the command runs, but a
                                            // failure returns false anyway, so it only matters on
                                            // success.
                                            bChangeMade = true;

                                            SqlCommand command = new SqlCommand(sql, conn);

                                            conn.Open();

                                            command.ExecuteNonQuery();

                                            log.WarnFormat("Successfully executed: {0}", sql);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.ErrorFormat("SQL failed: {0} ({1})", sql, ex.ExceptionToString());

                                        // The first failing statement ends the check: earlier
                                        // changes stay applied and the remaining properties are
                                        // not examined.
                                        return false;
                                    }
                                }
                            }

                            // "OK" is logged only when no statement was run for any property.
                            if (!bChangeMade)
                            {
                                log.Info("Result".PairValues("OK", 40));
                            }

                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                }

                // This is also reached, without any log entry, when no model entity matches
                // modelTableName.
                return false;
            }
            
            /// <summary>
            /// A static check usable without an instance. A null schema puts no restriction on the
            /// schema, and any query failure also gives false.
            /// </summary>
            public static bool CheckTableExist(string connectionString, string schema, string sqlTable)
            {
                try
                {
                    using (SqlConnection conn = new SqlConnection(connectionString))
                    {
                        conn.Open();

                        // The restriction array gives catalog, schema and table in order; the null
                        // catalog means any catalog.
                        var tables = conn.GetSchema("TABLES", new string[] { null, schema, sqlTable});

                        return tables.Rows.Count > 0;
                    }
                }
                catch (SqlException ex)
                {
                    log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})", 
                        GetFullSqlTable(schema, sqlTable), ex.Message);
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                }

                return false;
            }


            /// <summary>
            /// Returns true whenever a table row is found, even if reading the columns then fails.
            /// In that case columns is null, or partly filled if a non-SQL exception hit mid-loop,
            /// because that catch is empty.
            /// </summary>
            protected bool DoesTableExist(out List<ColumnInfo> columns)
            {
                columns = null;

                try
                {
                    using (SqlConnection conn = new SqlConnection(this.connectionString))
                    {
                        conn.Open();

                        var tables = conn.GetSchema("TABLES", new string[] { null, this.schema, this.sqlTable });

                        if (tables.Rows.Count > 0)
                        {
                            try
                            {
                                var cols = conn.GetSchema("Columns", new string[] {
                                    null, this.schema, this.sqlTable});

                                columns = new List<ColumnInfo>();

                                foreach (DataRow row in cols.Rows)
                                {
                                    ColumnInfo info = new ColumnInfo()
                                    {
                                        name = row["COLUMN_NAME"] as string,
                                        type = row["DATA_TYPE"] as string
                                    };

                                    // For non-character types this value is DBNull, so width is
                                    // left unset and the column is never a resize candidate.
                                    object o = row["CHARACTER_MAXIMUM_LENGTH"];
                                    if (o is Int32)
                                        info.width = (Int32)o;

                                    columns.Add(info);
                                }
                            }
                            catch (SqlException ex)
                            {
                                log.ErrorFormat("Could not query column info for SQL Table: {0} ({1})",
                                    GetFullSqlTable(this.schema, this.sqlTable), ex.Message);
                            }
                            catch
                            {
                            }

                            // table exists
                            return true;
                        }

                        // No matching table row; query errors also fall through to false below, so
                        // "absent" and "unreachable" look the same to CreateTable.
                        return false;
                    }
                }
                catch (SqlException ex)
                {
                    log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})",
                        GetFullSqlTable(this.schema, this.sqlTable), ex.Message);
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}",
                        System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                }

                return false;
            }

            /// <summary>
            /// Creates the table if it is missing, never truncating or dropping it. The structure
            /// check runs only when an existing table's columns were read, and a newly created
            /// table counts as success.
            /// </summary>
            public bool TestSqlTable()
            {
                List<ColumnInfo> columns;

                if (!CreateTable(out columns))
                    return false;

                if(columns != null)
                {
                    // The context is disposed right after the structure check returns.
                    using (var context = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext(this.connectionString, false))
                    {
                        return CheckTableStructure(context, columns);
                    }
                }

                return true;
            }

        }
    }
}
