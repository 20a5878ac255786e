/*
 * Gives the rest of the program one static entry point for reading and writing two audit tables,
 * through either a SQL Server or a SQL Server Compact Entity Framework backend chosen at runtime.
 * Initialize picks a backend handler from the database type and has it turn JSON parameters into a
 * connection string and optional extra settings. It stores these in GlobalVariables, and the later
 * calls read g_db_type and g_connection_string from there, so Initialize has to run first.
 * GetDbContext builds the matching data context. Get, Query, Add, Update and Delete dispatch on
 * the generic type to one of the two tables, and most come as a pair: one overload takes a
 * caller's context, and the other opens and disposes its own. Private lock helpers stamp or clear
 * owner fields on an STLock record, using the current user, machine, domain and process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models.Helper;
using SOLBENO;
using MELLANO;
using CYSABEX;
using GarroLia;
using log4net;
using Newtonsoft.Json;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext;

namespace LANRIMEX
{
    public static class GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region Initialization


        /// <summary>
        /// Builds indented JSON for the SQL Server backend. Null parameters are dropped from the
        /// output, so a call with only a server and a database yields JSON holding just those two
        /// fields, while a given log flag adds a third.
        /// </summary>
        public static string GetSqlServerJson(string server,string database, string logon = null, string password = null, bool? log_sql_to_console = null)
        {
            var json_params = new SQLServerInitJson
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                log_sql_to_console = log_sql_to_console
            };

            return JsonConvert.SerializeObject(json_params, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Compact counterpart of GetSqlServerJson: the file path goes into the database field, and
        /// a null log flag is omitted from the JSON.
        /// </summary>
        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            var json_params = new SQLServerCompactInitJson
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };

            return JsonConvert.SerializeObject(json_params, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        public static int GetBatchUpdateSize()
        {
            // A configured size of zero or less falls back to 30, so 0 or -5 both give 30, while
            // 50 gives 50.
            return GlobalVariables.g_batch_update_size <= 0 ? 30 : GlobalVariables.g_batch_update_size;
        }

        public static string GetConnectionString()
        {
            // Returns whatever the backend handler wrote through its out parameter during
            // Initialize.
            return GlobalVariables.g_connection_string;
        }
         
        /// <summary>
        /// Initialize the DAL library for the given backend.
        /// </summary>
        /// <param name="type">Backend database type</param>
        /// <param name="Json">Backend initialization parameters in JSON</param>
        /// <returns>TRUE when succeeded, FALSE when failed. </returns>
        public static bool Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType type, string Json)
        {
            // Stays null unless the backend handler supplies extra settings.
            SOLVIRIA_InitExtra initEx = null;
            try
            {
                GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA_Interface backend_handler;

                // The handler chosen here parses Json; an unknown type logs and returns false
                // before any global value is written.
                switch (type)
                {
                    case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer:
                        backend_handler = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_MSSQL_SOLVIRIA();
                        break;

                    case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServerCompact:
                        backend_handler = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SCE_SOLVIRIA();
                        break;

                    default:
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // The type is stored before the handler runs, so later calls dispatch to this
                // backend even if the handler then reports failure.
                GlobalVariables.g_db_type = type;
                // The handler writes the connection string straight into the global through the
                // out argument, and initEx may come back null.
                bool result = backend_handler.Initialize(Json, out GlobalVariables.g_connection_string, out initEx);
                // Each extra setting replaces its global only when it has a value, so settings
                // missing from the JSON keep their earlier values.
                if (initEx != null)
                {
                    if (initEx.lock_stale_minutes != null) GlobalVariables.g_lock_stale_minutes = initEx.lock_stale_minutes.Value;
                    if (initEx.batch_update_size != null) GlobalVariables.g_batch_update_size = initEx.batch_update_size.Value;
                    if (initEx.log_sql_to_console != null) GlobalVariables.g_sql_log = initEx.log_sql_to_console.Value;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception during setup is logged at fatal level and turned into a false
                // return instead of being rethrown.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Test MS SQL backend
        /// </summary>
        /// <param name="connectionString">Connection string to test</param>
        /// <returns>TRUE if all succeeded, FALSE for any failed</returns>
        public static bool TestSqlBackend(out string connectionString)
        {
            // The out value is set before the try block, so the caller sees the connection string
            // that was tried even when the test fails.
            connectionString = GlobalVariables.g_connection_string;
            try
            {
                // GetDbContext throws when no backend has been set, and the empty catch turns
                // that, as well as any connection error, into false.
                using (var context = GetDbContext())
                {
                    // Opening and closing the connection checks that the server is reachable
                    // without running any query.
                    context.Database.Connection.Open();
                    context.Database.Connection.Close();
                    return true;
                }
            }
            catch 
            {
            }
            return false;
        }

        /// <summary>
        /// Creates a fresh handler for the stored backend type and asks it to test the table mapped
        /// to T; T must be one of the two table classes.
        /// </summary>
        public static bool CheckObjectDB<T>(bool bNoChildTable = false)
        {
            GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA_Interface backend_handler;

            // Unlike GetDbContext and ClearObjectDB, an uninitialized library is logged and
            // reported as false here rather than thrown.
            switch (GlobalVariables.g_db_type)
            {
                case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer:
                    backend_handler = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_MSSQL_SOLVIRIA();
                    break;

                case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServerCompact:
                    backend_handler = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SCE_SOLVIRIA();
                    break;

                default:
                    log.Error("DAL library has not been initialized yet");
                    return false;
            }

            // Maps each entity class to its table name by exact type; any other type reaches the
            // throw below.
            if (typeof(T) == typeof(AJS_AUDIT_LOGTable)) return backend_handler.TestSqlTable(GlobalVariables.g_connection_string, "AJS_AUDIT_LOG");
            if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable)) return backend_handler.TestSqlTable(GlobalVariables.g_connection_string, "GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT");

            throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Checks both tables in turn and stops at the first one that fails, logging which type
        /// failed; exceptions are logged and reported as false.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                if (!CheckObjectDB<AJS_AUDIT_LOGTable>(true)) {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(AJS_AUDIT_LOGTable));
                    return false;
                }
                if (!CheckObjectDB<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable>(true)) {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable));
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Clears the table mapped to T through the handler for the stored backend type; both an
        /// uninitialized library and an unknown T throw.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA_Interface backend_handler;
            switch (GlobalVariables.g_db_type)
            {
                case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer:
                    backend_handler = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_MSSQL_SOLVIRIA();
                    break;

                case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServerCompact:
                    backend_handler = new GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SCE_SOLVIRIA();
                    break;

                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }


            // Only these two entity classes map to a table here; the third argument is passed as
            // true for both.
            if (typeof(T) == typeof(AJS_AUDIT_LOGTable)) backend_handler.ClearSqlTable(GlobalVariables.g_connection_string, "AJS_AUDIT_LOG", true);
            else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable)) backend_handler.ClearSqlTable(GlobalVariables.g_connection_string, "GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT", true);
            else throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Reports the current UTC time as seen by the database server when the backend is SQL
        /// Server, and otherwise the local machine's UTC clock.
        /// </summary>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            // Preset to the local UTC time, so the Compact backend and the failure paths still
            // leave a usable value in the out parameter.
            SqlUtc = DateTime.UtcNow;
            try
            {
                if (GlobalVariables.g_db_type == GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer)
                {
                    // A SQL Server context is built directly here, because this path is reached
                    // only when the stored type is SQL Server.
                    using (var context = new MELLANO.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {
                        // GETUTCDATE is evaluated on the server, so the result follows the
                        // server's clock rather than this machine's.
                        var query = context.Database.SqlQuery<DateTime>("select GETUTCDATE();");  //get utc time on the SQL server 
                        // Enumerating runs the query, and the first row ends the method with true.
                        foreach (var utc in query)
                        {
                            SqlUtc = utc;
                            return true;
                        }
                        // Reached only when the query returns no row; SqlUtc then still holds the
                        // local time.
                        return false;
                    }
                }
                // For the Compact backend no query runs, and the local UTC preset is returned as a
                // success.
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Builds a new context for the stored backend on each call, and the caller must dispose
        /// it; the wrapper overloads below do this with using blocks.
        /// </summary>
        public static GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext GetDbContext(DbAuditUser auditUser = null)
        {
            GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context;

            switch (GlobalVariables.g_db_type)
            {
                case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer:
                    context = new MELLANO.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                case GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServerCompact:
                    context = new CYSABEX.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            // The audit user is stored on the context and is null when the caller gives none.
            context.auditUser = auditUser;
            return context;
        }

        #endregion

        #region Lock Manipulation


        /// <summary>
        /// Decides whether the caller may take the lock. It allows it when the record has no status
        /// or is Unlocked, when the current user, machine, domain and process already hold it, when
        /// no lock time is recorded, or when the lock is older than g_lock_stale_minutes. For
        /// example, with a 30-minute limit, a lock another process took 45 minutes ago gives 45
        /// &gt; 30 and succeeds, while one taken 20 minutes ago fails.
        /// </summary>
        static LockOperationStatus RequireLockHelper(STLock lck)
        {
            if (lck.status == null || lck.status.Value == LockStatus.Unlocked) return LockOperationStatus.Succeeded;
            if (lck.user == Environment.UserName && lck.machine == Environment.MachineName && lck.domain == Environment.UserDomainName && lck.process_id == Process.GetCurrentProcess().Id) return LockOperationStatus.Succeeded;
            if (lck.lock_time_utc == null) return LockOperationStatus.Succeeded;
            var ts = DateTime.UtcNow - lck.lock_time_utc.Value;
            // The comparison is strict, so a lock exactly as old as the limit still counts as
            // held.
            return ts.TotalMinutes > GlobalVariables.g_lock_stale_minutes ? LockOperationStatus.Succeeded : LockOperationStatus.Failed;
        }

        /// <summary>
        /// Takes the lock or throws. Failed is returned only when lock_time_utc has a value,
        /// because a null time succeeds earlier, so the message can format it. After a successful
        /// check, every owner field is overwritten with this process's identity and the current UTC
        /// time. The record is only changed in memory, so the caller must save it for the lock to
        /// take effect.
        /// </summary>
        private static LockOperationStatus RequireLock(STLock lck)
        {
            LockOperationStatus status = RequireLockHelper(lck);
            if (status == LockOperationStatus.Failed) throw new MyUserException(string.Format("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss")));
            if (status == LockOperationStatus.Stolen) log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            lck.status = LockStatus.Locked;
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            // The module is recorded as the file name of the entry assembly, without its
            // directory.
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            lck.process_id = Process.GetCurrentProcess().Id;
            lck.thread_id = Thread.CurrentThread.ManagedThreadId;
            lck.lock_time_utc = DateTime.UtcNow;
            return status;
        }

        /// <summary>
        /// Get an object using the filter function
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Filter function</param>
        /// <param name="requireLock">TRUE if lock is required</param>
        /// <returns>Object</returns>
        public static T Get<T>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {

            // Dispatch is by exact type, so subclasses of the table classes do not match. The
            // filter is recast to the concrete table's expression type, and that cast holds
            // because T is that type in this branch.
            if (typeof(T) == typeof(AJS_AUDIT_LOGTable))
            {
                Expression<Func<AJS_AUDIT_LOGTable, bool>> pred = pr as Expression<Func<AJS_AUDIT_LOGTable, bool>>;
                // FirstOrDefault runs the query and returns the first matching row, or null when
                // none matches.
                var data = context.ajs_audit_logs.Where(pred).FirstOrDefault();
                if (data == null) return null;
                // Neither table supports locks. Because the null check comes first, requireLock
                // set to true still returns null when nothing matches, and throws only when a row
                // is found.
                if (requireLock) throw new MyUserException(string.Format("Object does not support lock:{0}", typeof(AJS_AUDIT_LOGTable)));
                else return data as T;
            }
            else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable))
            {
                Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>> pred = pr as Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>>;
                var data = context.garmeto_argent_job_scheduler_auditaudits.Where(pred).FirstOrDefault();
                if (data == null) return null;
                if (requireLock) throw new MyUserException(string.Format("Object does not support lock:{0}", typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable)));
                else return data as T;
            }

            throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Get an object using the filter function
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Filter function</param>
        /// <param name="requireLock">TRUE if lock is required</param>
        /// <returns>Object</returns>   
        public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false) where T: class
        {
            // Opens and disposes its own context, so the returned entity is no longer tracked, and
            // changing it has no effect on the database.
            using (var context = GetDbContext())
            {
                return Get<T>(context, pr, requireLock);
            }
        }

        /// <summary>
        /// Returns false when the record is already unlocked. It returns true after setting the
        /// status to Unlocked when the current user, machine, domain and process own the lock, and
        /// throws, naming the holder, in any other case. Only the status changes; the previous
        /// owner fields stay in the record. The caller must save the record.
        /// </summary>
        static bool FreeLock(STLock lck)
        {
            if (lck.status == null || lck.status.Value == LockStatus.Unlocked) return false;
            if (lck.user == Environment.UserName && lck.machine == Environment.MachineName && lck.domain == Environment.UserDomainName && lck.process_id == Process.GetCurrentProcess().Id)
            {
                lck.status = LockStatus.Unlocked;
                return true;
            }
            throw new MyUserException(string.Format("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss")));
        }

        /// <summary>
        /// Release the lock of an object.  
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Filter function</param>
        public static void ReleaseLock<T>(Expression<Func<T, bool>> pr) where T : class
        {
            // A context is opened, but each branch throws, because neither table supports locks
            // and other types are unknown.
            using (var context = GetDbContext())
            {
                if (typeof(T) == typeof(AJS_AUDIT_LOGTable))
                {
                    throw new MyUserException(string.Format("Object does not support lock:{0}", typeof(AJS_AUDIT_LOGTable)));
                }
                else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable))
                {
                    throw new MyUserException(string.Format("Object does not support lock:{0}", typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable)));
                }
                else throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
            }
        }

        /// <summary>
        /// Get a list of objects using the filter function, the list could be empty.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Filter function</param>
        /// <returns>A collection of objects</returns>
        public static ICollection<T> Query<T>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, Expression<Func<T, bool>> pr = null) where T : class
        {
                // A null filter returns the whole table. ToList runs the query, and the cast to
                // ICollection<T> succeeds because the list's element type is T in this branch.
                if (typeof(T) == typeof(AJS_AUDIT_LOGTable))
                { 
                    if(pr == null) return context.ajs_audit_logs.ToList() as ICollection<T>;
                    // The filter is recast to the table's own expression type, which matches
                    // because T is that type here.
                    Expression<Func<AJS_AUDIT_LOGTable, bool>> pred = pr as Expression<Func<AJS_AUDIT_LOGTable, bool>>;
                    return context.ajs_audit_logs.Where(pred).ToList() as ICollection<T>;
                }
                else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable))
                { 
                    if(pr == null) return context.garmeto_argent_job_scheduler_auditaudits.ToList() as ICollection<T>;
                    Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>> pred = pr as Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>>;
                    return context.garmeto_argent_job_scheduler_auditaudits.Where(pred).ToList() as ICollection<T>;
                }

                throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Get a list of objects using the filter function, the list could be empty.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Filter function</param>
        /// <returns>A collection of objects</returns>
        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : class
        {
            // Results are loaded with ToList before the context is disposed, so the returned
            // collection stays usable afterwards.
            using (var context = GetDbContext())
            {
                return Query(context, pr);
            }
        }
        

        /// <summary>
        /// Get a list of objects using the filter function, the list could be empty.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <typeparam name="TBase">Base object type</typeparam>
        /// <param name="pr">Filter function</param>
        /// <returns>A collection of objects</returns>
        public static ICollection<T> Query<T, TBase>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, Expression<Func<TBase, bool>> pr = null) where T : class 
        {
            // Same as Query<T>, but the filter is typed on TBase. It is recast to the concrete
            // table's expression type, which matches when TBase is that same table class.
            if (typeof(T) == typeof(AJS_AUDIT_LOGTable))
            {
                if (pr == null) return context.ajs_audit_logs.ToList() as ICollection<T>;
                Expression<Func<AJS_AUDIT_LOGTable, bool>> pred = pr as Expression<Func<AJS_AUDIT_LOGTable, bool>>;
                return context.ajs_audit_logs.Where(pred).ToList() as ICollection<T>;
            }
            else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable))
            {
                if (pr == null) return context.garmeto_argent_job_scheduler_auditaudits.ToList() as ICollection<T>;
                Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>> pred = pr as Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>>;
                return context.garmeto_argent_job_scheduler_auditaudits.Where(pred).ToList() as ICollection<T>;
            }

            throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Get a list of objects using the filter function, the list could be empty.
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <typeparam name="TBase">Base object type</typeparam>
        /// <param name="pr">Filter function</param>
        /// <returns>A collection of objects</returns>
        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class
        {
            // Opens its own context and loads the results before disposing it.
            using (var context = GetDbContext())
            {
                return Query<T, TBase>(context, pr);
            }
        }


        #region CRUD

        /// <summary>
        /// Add a new object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="data">An object must derives from Object or Job</param>
        public static int Add<T>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, T data, DbAuditUser auditUser = null)
        {
            // A new Guid is written to uuid, replacing any value the caller set, before the row is
            // added. SaveChanges then writes it and returns the number of rows saved, normally 1.
            // The object passed in gets the new uuid, so the caller can read it afterwards.
            if (typeof(T) == typeof(AJS_AUDIT_LOGTable))
            {
                var d = data as AJS_AUDIT_LOGTable;
                d.uuid = Guid.NewGuid();

                context.ajs_audit_logs.Add(d);
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable))
            {
                var d = data as GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable;
                d.uuid = Guid.NewGuid();

                context.garmeto_argent_job_scheduler_auditaudits.Add(d);
                return context.SaveChanges();
            }

            throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Add a new object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="data">An object must derives from Object or Job</param>
        public static int Add<T>(T data, DbAuditUser auditUser = null)
        {
           // The audit user goes to the new context through GetDbContext, which is how it reaches
           // the data context in this overload.
           using (var context = GetDbContext(auditUser))
           {
              return Add<T>(context, data, auditUser);
           }
        }
        
        /// <summary>
        /// Process delegate to update data
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="data">Object instance</param>
        public delegate void ProcessData<T>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, T data) where T : class;


        /// <summary>
        /// Update object(s). Function of Func{T} will be invoked for each object
        /// We use two type parameters for the function to accommodate sub-type
        /// as the search filter function uses base type.
        /// </summary>
        /// <typeparam name="T">Object type, i.e., Job</typeparam> 
        /// <typeparam name="TBase">Base type, i.e., Object</typeparam>       
        /// <param name="func">Function to update object</param>
        /// <param name="pr">Filter function to locate the object</param>
        /// <param name="auditUser">The owner to record who deletes the object. The name should be eitehr UserType.Node or UserType.Console</param>
        /// <returns>Number of objects updated</returns>
        public static int Update<T, TBase>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class where TBase : class
        {
            // Counts the rows written across all matches.
            int n = 0;
            if (typeof(T) == typeof(AJS_AUDIT_LOGTable))
                { 
                    Expression<Func<AJS_AUDIT_LOGTable, bool>> pred = pr as Expression<Func<AJS_AUDIT_LOGTable, bool>>;
                    // The matches are loaded with ToList before the loop, so the query has
                    // finished before the callback runs and changes tracked entities.
                    foreach (var data in context.ajs_audit_logs.Where(pred).ToList())
                    {
                        func.Invoke(context, data as T);
                        // Saving after each callback commits each row separately. For example,
                        // three matches that each change one column give n = 3, and a callback
                        // that changes nothing adds 0. If a later save throws, the rows saved
                        // before it stay saved.
                        n += context.SaveChanges();
                    }
                    return n; 
                }
            else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable))
                { 
                    Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>> pred = pr as Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>>;
                    // Same per-row load, callback and save as the branch above, for the second
                    // table.
                    foreach (var data in context.garmeto_argent_job_scheduler_auditaudits.Where(pred).ToList())
                    {
                        func.Invoke(context, data as T);
                        n += context.SaveChanges();
                    }
                    return n; 
                }

            throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Update object(s). Function of Func{T} will be invoked for each object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="func">Function to update object</param>
        /// <param name="pr">Filter function to locate the object</param>
        /// <returns>Number of objects updated</returns>
        public static int Update<T, TBase>(ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class where TBase : class
        {
            // The audit user is attached to the new context and also passed on; the context is
            // disposed once every match has been processed.
            using (var context = GetDbContext(auditUser))
            {
                return Update(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        /// <summary>
        /// Update object(s). Function of Func{T} will be invoked for each object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="func">Function to update object</param>
        /// <param name="pr">Filter function to locate the object</param>
        /// <returns>Number of objects updated</returns>
        public static int Update<T>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
        {
            // Uses T as both the entity type and the filter type.
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Update object(s). Function of Func{T} will be invoked for each object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="func">Function to update object</param>
        /// <param name="pr">Filter function to locate the object</param>
        /// <returns>Number of objects updated</returns>
        public static int Update<T>(ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
        {
            // Passes T as both type arguments to the overload that opens its own context.
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Delete objects using the filter function. 
        /// </summary>
        /// <typeparam name="T">Object type, i.e., Job</typeparam> 
        /// <typeparam name="TBase">Base type, i.e., Object</typeparam> 
        /// <param name="pr">Filter function</param>
        /// <param name="auditUser">The owner to record who deletes the object. The name should be eitehr UserType.Node or UserType.Console</param>
        public static int Delete<T, TBase>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            // Loads all matches, marks each one Deleted, and removes them with a single
            // SaveChanges. It returns the number of rows deleted, which is 0 when nothing matches.
            if (typeof(T) == typeof(AJS_AUDIT_LOGTable))
            { 
                Expression<Func<AJS_AUDIT_LOGTable, bool>> pred = pr as Expression<Func<AJS_AUDIT_LOGTable, bool>>;
                var objs = context.ajs_audit_logs.Where(pred).ToList();
                // Setting the entry state to Deleted on rows the context already tracks removes
                // each of them on the next save.
                foreach (var o in objs) context.Entry(o).State = EntityState.Deleted;
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable))
            { 
                // Same load, mark and single save as the branch above, for the second table.
                Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>> pred = pr as Expression<Func<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable, bool>>;
                var objs = context.garmeto_argent_job_scheduler_auditaudits.Where(pred).ToList();
                foreach (var o in objs) context.Entry(o).State = EntityState.Deleted;
                return context.SaveChanges();
            }

            throw new MyUserException(string.Format("Unknown object type: {0}", typeof(T)));
        }

        /// <summary>
        /// Delete objects using the filter function. 
        /// </summary>
        /// <typeparam name="T">Object type, i.e., Job</typeparam>
        /// <param name="pr">Filter function</param>
        public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            // The audit user is attached to the new context, and the context is disposed after the
            // delete has been saved.
            using (var context = GetDbContext(auditUser))
            {
                return Delete<T, TBase>(context, pr, auditUser);
            }
        }

        /// <summary>
        /// Delete objects using the filter function. 
        /// </summary>
        /// <typeparam name="T">Object type, i.e., Job</typeparam>
        /// <param name="pr">Filter function</param>
        public static int Delete<T>(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            // Uses T as both the entity type and the filter type, with the caller's context.
            return Delete<T, T>(context, pr, auditUser);
        }

        /// <summary>
        /// Delete objects using the filter function. 
        /// </summary>
        /// <typeparam name="T">Object type, i.e., Job</typeparam>
        /// <param name="pr">Filter function</param>
        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            // Uses T as both type arguments and opens its own context through the overload above.
            return Delete<T, T>(pr, auditUser);
        }

        #endregion CRUD

        #endregion Lock Manipulation
    }
}
