/*
 * Adds change auditing to an Entity Framework DbContext. When an audit user is set, SaveChanges
 * first reads the change tracker for modified, added and deleted entities and builds a per-row
 * list of changed property values. Each state gets its own dictionary, keyed by entity name and
 * Guid key. The business changes are then saved. If any rows were affected, one audit row of type
 * T per collected row is written, with all of them sharing one batch id. Derived classes supply
 * the audit DbSet and call PrepareAuditModelBuilder while building the model. With no audit user,
 * the only extra step is filling empty Guid uuid values on added entities.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure.Annotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace GarroLia
{
    internal static class ExceptionExtensions
    {
        /// <summary>
        /// Deep ToString method for production use.
        /// Handle exceptions that refer to inner exceptions. 
        /// </summary>
        /// <param name="ex">any exception caller wants audit.</param>
        public static string ExceptionToString(this Exception ex)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(ex.Message);

            if (ex.InnerException != null)
            {
                sb.AppendLine("------------------------- Inner Exception: ----------------------------");
                // Recursion walks the whole InnerException chain, so the result lists every
                // message from outermost to innermost, separated by the divider line; stack traces
                // are not included.
                sb.AppendLine(ExceptionToString(ex.InnerException));
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Base class for generating audit tables in an exiting DB
    /// </summary>
    /// <typeparam name="T">Audit table type, which should be inherited from DbAuditTableBase</typeparam>
    public abstract class DbAuditDataContext<T> : DbContext where T : DbAuditTableBase, new()
    {
        /// <summary>
        /// User name of current audit
        /// </summary>
        public DbAuditUser auditUser;

        /// <summary>
        /// Initialize DbAuditContext with a connection string and a flag for logging
        /// Call this constructor in constructors of derived classes.
        /// You should always call SetAuditUser to set audit user before making any changes of audited entities
        /// </summary>
        /// <param name="connectionString">DB connection string</param>
        /// <param name="bLog">true to log sqls of auditting operations</param>
        public DbAuditDataContext(string connectionString, bool bLog)
        {
            // Passing null turns off database initialization for the closed type
            // DbAuditDataContext<T>, so EF does not try to create or migrate the database for that
            // type.
            Database.SetInitializer<DbAuditDataContext<T>>(null);

            // Overwrites the connection string after base construction, so the string passed here
            // decides which database is used.
            Database.Connection.ConnectionString = connectionString;

            // With logging on, every SQL command EF sends is echoed to the console, including the
            // audit inserts.
            if (bLog)
                Database.Log = Console.Write;
        }

        /// <summary>
        /// Get an EntitySet representing AuditTable
        /// </summary>
        /// <returns>A DbSet of Audit table</returns>
        public abstract DbSet<T> GetAuditEntities();

        /// <summary>
        /// Prepare Audit table when EF builds the model
        /// </summary>
        /// <param name="modelBuilder">the DbModelBuilder object</param>
        /// <param name="auditTable">Audit table name</param>
        protected virtual void PrepareAuditModelBuilder(DbModelBuilder modelBuilder, string auditTable)
        {
            // All audit fields map onto the single table named by auditTable, keyed by uuid; key
            // and batch Guids are assigned in code (DatabaseGeneratedOption.None), never by the
            // database.
            modelBuilder.Entity<T>().ToTable(auditTable)
                .HasKey(c => c.uuid);

            modelBuilder.Entity<T>()
                .Property(c => c.uuid)
                .HasColumnName("UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<T>()
                .Property(c => c.name)
                .HasColumnName("NAME")
                .HasMaxLength(256)
                .IsRequired();
            modelBuilder.Entity<T>()
                .Property(c => c.batch_uuid)
                .HasColumnName("BATCH_UUID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            modelBuilder.Entity<T>()
                .Property(c => c.user)
                .HasColumnName("USER")
                .HasMaxLength(256);
            modelBuilder.Entity<T>()
                .Property(c => c.workstation)
                .HasColumnName("WORKSTATION")
                .HasMaxLength(256);
            // datetime2 holds the full range and precision of the DateTime.UtcNow values written
            // by SaveAuditLogs.
            modelBuilder.Entity<T>()
                .Property(c => c.event_time_utc)
                .HasColumnName("EVENT_TIME_UTC")
                .HasColumnType("datetime2")
                .IsRequired();
            modelBuilder.Entity<T>()
                .Property(c => c.operation)
                .HasColumnName("OPERATION")
                .HasMaxLength(256)
                .IsRequired();
            modelBuilder.Entity<T>()
                .Property(c => c.primary_key)
                .HasColumnName("PRIMARY_KEY")
                .IsRequired();
            // Left unbounded because it holds the indented JSON list of changed values, which
            // grows with the number of properties.
            modelBuilder.Entity<T>()
                .Property(c => c.values)
                .HasColumnName("VALUES")
                .IsMaxLength();

            // Indexes the NAME column so audit rows can be looked up by entity name.
            modelBuilder.Entity<T>().HasIndex("IX_NAME", e => e.Property(x => x.name));
        }

        private object GetPrimaryKeyValue(DbEntityEntry entry)
        {
            // The key is read through the ObjectStateManager so any entity type works, but only
            // the first key member is returned, so a composite key contributes only its first
            // part.
            var objectStateEntry = ((IObjectContextAdapter)this).ObjectContext.ObjectStateManager.GetObjectStateEntry(entry.Entity);
            return objectStateEntry.EntityKey.EntityKeyValues[0].Value;
        }

        private bool IgnoredProp(string prop)
        {
            // The name is lower-cased before the check, so e.g. "RowVersion" or "Modify_Time_UTC"
            // are skipped too.
            return (new string[] { "record_header", "record_lock", "create_time_utc", "modify_time_utc", "rowversion" }).Contains(prop.ToLower());
        }

        private void PopulateAuditLogs(ref Dictionary<DbAuditRowKey, DbAuditLog> dictAuditLog, System.Data.Entity.EntityState state)
        {
            try
            {
                DbAuditLogOperation op;
                // Any state other than Added or Deleted becomes UPDATE, so logs built here never
                // carry NONE.
                switch (state)
                {
                    case System.Data.Entity.EntityState.Added:
                        op = DbAuditLogOperation.ADD;
                        break;
                    case System.Data.Entity.EntityState.Deleted:
                        op = DbAuditLogOperation.DELETE;
                        break;
                    case System.Data.Entity.EntityState.Modified:
                    default:
                        op = DbAuditLogOperation.UPDATE;
                        break;
                }

                var ps = from p in ChangeTracker.Entries() where p.State == state select p;
                // ToList snapshots the entries before the loop writes uuid values back into
                // entities.
                foreach (var entry in ps.ToList())
                {
                    object keyValue;
                    // Added entities have only a temporary EF key, so the key is read from a uuid
                    // property instead; an entity without one is audited under Guid.Empty.
                    if (state == System.Data.Entity.EntityState.Added)
                    {
                        var pi = (entry.Entity).GetType().GetProperty("uuid");
                        if (pi == null)
                            keyValue = Guid.Empty;
                        else
                        {
                            keyValue = pi.GetValue(entry.Entity, null);
                            // An empty uuid gets a fresh Guid written back before the insert, so
                            // the stored row and its audit row carry the same key.
                            if ((keyValue is Guid) && ((Guid)keyValue) == Guid.Empty)
                            {
                                keyValue = Guid.NewGuid();
                                
                                //Set uuid = keyValue
                                pi.SetValue(entry.Entity, keyValue, null);
                            }
                        }
                    }
                    else keyValue = GetPrimaryKeyValue(entry);
                    
                    // Entities whose key is not a Guid, such as int identity keys, produce no
                    // audit log at all.
                    if (keyValue is Guid)
                    {
                        DbAuditLog log;
                        // GetObjectType maps EF proxy types back to the entity class, so the
                        // recorded name is the class name.
                        var rowKey = new DbAuditRowKey(ObjectContext.GetObjectType(entry.Entity.GetType()).Name, (Guid)keyValue);
                        // A missing key makes the indexer throw, and the catch creates and stores
                        // a new log; names compare case-insensitively through DbAuditRowKey.
                        try
                        {
                            log = dictAuditLog[rowKey];
                        }
                        catch
                        {
                            log = new DbAuditLog { rowKey = rowKey, operation = op, values = new List<DbAuditValue>() };
                            dictAuditLog[rowKey] = log;
                        }

                        IEnumerable<string> pni;
                        // Deleted entries have no current values, so their property names come
                        // from OriginalValues.
                        if (state == System.Data.Entity.EntityState.Deleted) pni = entry.OriginalValues.PropertyNames;
                        else pni = entry.CurrentValues.PropertyNames;

                        foreach (var p in pni)
                        {
                            if (!this.IgnoredProp(p))
                            {
                                // For Added rows the original stays null and for Deleted rows the
                                // current stays null, so each non-null property shows up with one
                                // side null.
                                string orivalue = null, curvalue = null;

                                if (state != System.Data.Entity.EntityState.Added)
                                    orivalue = entry.OriginalValues[p]?.ToString();
                                if (state != System.Data.Entity.EntityState.Deleted)
                                    curvalue = entry.CurrentValues[p]?.ToString();

                                // Values are compared as strings. For a Modified row where Name
                                // goes "a"→"b" and Qty stays 5, only Name is recorded. Null
                                // properties of Added or Deleted rows are skipped, since null
                                // equals null.
                                if (orivalue != curvalue)
                                {
                                    var aud = new DbAuditValue { PropertyName = p, originalValue = orivalue, currentValue = curvalue };
                                    log.values.Add(aud);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only printed: the rest of the entries in this state are skipped, and
                // SaveChanges still saves the business changes.
                Console.WriteLine(ex.ExceptionToString());
            }
        }

        private void SaveAuditLogs(Dictionary<DbAuditRowKey, DbAuditLog> dictAuditLog, Guid batchId)
        {
            try
            {
                foreach (var log in dictAuditLog.Values)
                {
                    if (log.operation != DbAuditLogOperation.NONE)
                    {
                        // Each log becomes one new T. Its user and workstation come from
                        // auditUser, which SaveChanges only reaches with a non-null value. The
                        // event time is taken when the audit row is built.
                        var obj = new T
                        {
                            uuid = Guid.NewGuid(),
                            batch_uuid = batchId,
                            name = log.rowKey.EntityName,
                            primary_key = log.rowKey.PrimaryKey,
                            user = auditUser.user,
                            workstation = auditUser.workstation,
                            event_time_utc = DateTime.UtcNow
                        };

                        switch (log.operation)
                        {
                            case DbAuditLogOperation.ADD:
                                obj.operation = "Insert";
                                break;
                            case DbAuditLogOperation.DELETE:
                                obj.operation = "Delete";
                                break;
                            case DbAuditLogOperation.UPDATE:
                                obj.operation = "Update";
                                break;
                        }

                        // Stored as a JSON array of objects with PropertyName, originalValue and
                        // currentValue.
                        obj.values = JsonConvert.SerializeObject(log.values, Formatting.Indented);

                        GetAuditEntities().Add(obj);
                    }
                }

                // Goes through BaseSaveChanges rather than the override, so audit rows are not
                // themselves audited.
                BaseSaveChanges();
            }
            catch (Exception ex)
            {
                // By this point the business changes are already committed, so a failure here only
                // loses audit rows.
                Console.WriteLine(ex.ExceptionToString());
            }
        }

        private int BaseSaveChanges()
        {
            try
            {
                // This is the one place that reaches DbContext.SaveChanges; both the normal and
                // the audit paths come through here so they get the enriched exceptions.
                return base.SaveChanges();
            }
            catch (DbEntityValidationException ex)
            {
                // Retrieve the error messages as a list of strings.
                var errorMessages = ex.EntityValidationErrors
                        .SelectMany(x => x.ValidationErrors)
                        .Select(x => x.ErrorMessage);

                // Join the list to a single string.
                var fullErrorMessage = string.Join("; ", errorMessages);

                // Combine the original exception message with the new one.
                var exceptionMessage = ex.Message + " The validation errors are: " + fullErrorMessage;

                // Throw a new DbEntityValidationException with the improved exception message.
                throw new DbEntityValidationException(exceptionMessage, ex.EntityValidationErrors);
            }
            catch (System.Data.Entity.Core.EntitySqlException ex)
            {
                // EntitySqlException derives from EntityException, so it must be caught first;
                // both are rethrown as EntityException carrying the flattened message chain.
                throw new System.Data.Entity.Core.EntityException(ex.ExceptionToString());
            }
            catch (System.Data.Entity.Core.EntityException ex)
            {
                throw new System.Data.Entity.Core.EntityException(ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Override DbContext.SaveChanges to do audit attach
        /// </summary>
        /// <returns>Number of records affected</returns>
        public override int SaveChanges()
        {
            int res = 0;
            
            // Without an audit user, nothing is audited; added entities only get a fresh Guid in
            // an empty uuid property, as in PopulateAuditLogs.
            if (auditUser == null)
            {
                var ps = from p in ChangeTracker.Entries() where p.State == System.Data.Entity.EntityState.Added select p;
                foreach (var entry in ps.ToList())
                {
                    var pi = (entry.Entity).GetType().GetProperty("uuid");
                    if (pi != null)
                    {
                        var keyValue = pi.GetValue(entry.Entity, null);
                        if ((keyValue is Guid) && ((Guid)keyValue) == Guid.Empty)
                        {
                            keyValue = Guid.NewGuid();

                            //Set uuid = keyValue
                            pi.SetValue(entry.Entity, keyValue, null);
                        }
                    }
                }

                res = BaseSaveChanges();
            }
            else
            {
                var updateLogs = new Dictionary<DbAuditRowKey, DbAuditLog>();
                var insertLogs = new Dictionary<DbAuditRowKey, DbAuditLog>();
                var deleteLogs = new Dictionary<DbAuditRowKey, DbAuditLog>();

                // Collection must run before the save, because saving resets original values,
                // marks rows Unchanged and detaches deleted ones.
                this.PopulateAuditLogs(ref updateLogs, System.Data.Entity.EntityState.Modified);
                this.PopulateAuditLogs(ref insertLogs, System.Data.Entity.EntityState.Added);
                this.PopulateAuditLogs(ref deleteLogs, System.Data.Entity.EntityState.Deleted);

                res = this.BaseSaveChanges();

                // Audit rows are written only when the save affected rows, and all three
                // dictionaries share one batch id.
                if (res > 0)
                {
                    var batchId = Guid.NewGuid();

                    // Each non-empty dictionary is saved in its own call, so up to three audit
                    // saves follow one business save.
                    if (updateLogs.Count() > 0) this.SaveAuditLogs(updateLogs, batchId);
                    if (insertLogs.Count() > 0) this.SaveAuditLogs(insertLogs, batchId);
                    if (deleteLogs.Count() > 0) this.SaveAuditLogs(deleteLogs, batchId);
                }
            }
            
            // The count covers only the business changes, not the audit rows.
            return res;
        }
    }
}
