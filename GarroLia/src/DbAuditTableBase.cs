using System;

namespace GarroLia
{
    /// <summary>
    /// Base class for all audit tables
    /// </summary>
    public class DbAuditTableBase
    {
        /// <summary>
        /// Unique key
        /// </summary>
        public Guid uuid { get; set; }

        /// <summary>
        /// Name of the table
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Unique transaction id for a group of changes
        /// </summary>
        public Guid batch_uuid { get; set; }

        /// <summary>
        /// User ID
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// Computer name
        /// </summary>
        public string workstation { get; set; }

        /// <summary>
        /// UTC Event Date Time
        /// </summary>
        public DateTime event_time_utc { get; set; }

        /// <summary>
        /// Operation
        /// </summary>
        public string operation { get; set; }

        /// <summary>
        /// Primary key of modified row
        /// </summary>
        public Guid primary_key { get; set; }

        /// <summary>
        /// Current and Previous Values for Changed Properties
        /// </summary>
        public string values { get; set; }
    }
}
