using System;
using System.Collections.Generic;

namespace GarroLia
{
    /// <summary>
    /// Row Key combined with entity name and primary key
    /// </summary>
    public class DbAuditRowKey : IEquatable<DbAuditRowKey>
    {
        /// <summary>
        /// Name of the entity
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// Primary key of the entity
        /// </summary>
        public Guid PrimaryKey { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entityName">Name of the entity</param>
        /// <param name="primaryKey">Primary key of the entity</param>
        public DbAuditRowKey(string entityName, Guid primaryKey)
        {
            EntityName = entityName;
            PrimaryKey = primaryKey;
        }

        /// <summary>
        /// Hash code for a row key
        /// </summary>
        public override int GetHashCode()
        {
            // The text is upper-cased so the hash agrees with Equals, which ignores case in the
            // name.
            string keyStr = EntityName + "\t" + PrimaryKey.ToString();
            return keyStr.ToUpper().GetHashCode();
        }

        /// <summary>
        /// If these 2 row keys are equal
        /// </summary>
        /// <param name="obj">row key to math</param>
        public override bool Equals(object obj) => Equals(obj as DbAuditRowKey);

        /// <summary>
        /// If these 2 row keys are equal
        /// </summary>
        /// <param name="obj">row key to math</param>
        public bool Equals(DbAuditRowKey obj) => obj != null && string.Compare(obj.EntityName, EntityName, true) == 0 && obj.PrimaryKey == PrimaryKey;
    }

    /// <summary>
    /// Audit values for changed property
    /// </summary>
    public class DbAuditValue
    {
        /// <summary>
        /// Property name
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Original property value 
        /// </summary>
        public string originalValue { get; set; }

        /// <summary>
        /// New property value
        /// </summary>
        public string currentValue { get; set; }
    }

    /// <summary>
    /// Audit info for each row
    /// </summary>
    public class DbAuditLog
    {
        /// <summary>
        /// Row key combined with name and primary key
        /// </summary>
        public DbAuditRowKey rowKey { get; set; }

        /// <summary>
        /// Operation
        /// </summary>
        public DbAuditLogOperation operation { get; set; }

        /// <summary>
        /// Audit values for changed properties
        /// </summary>
        public List<DbAuditValue> values { get; set; }
    }

    /// <summary>
    /// Audit user information
    /// </summary>
    public class DbAuditUser
    {
        /// <summary>
        /// The user being audited
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// The workstation being used
        /// </summary>
        public string workstation { get; set; }
    }
}
