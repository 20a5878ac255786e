/*
 * Supplies table definitions for two SQL Server Compact audit tables, one per class derived from
 * Common.PrepareSqlTables. Each constructor hands the base the connection string, a null second
 * argument and the table name. Each class names a data model type for schema checks and returns
 * its creation SQL as an ordered array of statements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlServerCe;
using log4net;
using SOLBENO;

namespace CYSABEX.ADO
{
    public class PrepareAJS_AUDIT_LOGTable : Common.PrepareSqlTables
    {
        public PrepareAJS_AUDIT_LOGTable(string connectionString)
            : base(connectionString, null, "AJS_AUDIT_LOG")
        {
        }

        /// <summary>
        /// Returns only the simple type name of the model class, without its namespace.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models.AJS_AUDIT_LOGTable).Name; }

        protected override string[] GetCreationScript()
        {
            List<string> File = new List<string>();
            // The timestamp column is filled by the database engine and changes whenever the row
            // is updated.
            File.Add(@"
CREATE TABLE [AJS_AUDIT_LOG](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[AUDIT_VERB_VC256] [nvarchar](256) NOT NULL,
	[UTC_TIMESTAMP] [datetime] NOT NULL,
	[CREATE_MACHINE_VC256] [nvarchar](256) NULL,
	[CHANGING_USER_VC256] [nvarchar](256) NULL,
	[FIELD_1_VC256] [nvarchar](256) NULL,
	[FIELD_2_VC256] [nvarchar](256) NULL,
	[FIELD_3_VC256] [nvarchar](256) NULL,
	[FIELD_4_VC256] [nvarchar](256) NULL,
	[FIELD_5_VC256] [nvarchar](256) NULL,
	[FIELD_6_VC256] [nvarchar](256) NULL
)
");
            return File.ToArray();
        }
    }

    public class PrepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable : Common.PrepareSqlTables
    {
        public PrepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable(string connectionString)
            : base(connectionString, null, "GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT")
        {
        }

        public override string GetSchemaCheckObjectName() { return typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models.GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable).Name; }

        protected override string[] GetCreationScript()
        {
            List<string> File = new List<string>();
            // VALUES is ntext, so unlike the 256-character columns it has no length cap here.
            File.Add(@"
CREATE TABLE [GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[BATCH_UUID] [uniqueidentifier] NOT NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[OPERATION] [nvarchar](256) NOT NULL,
	[PRIMARY_KEY] [uniqueidentifier] NOT NULL,
	[VALUES] [ntext] NULL
)
");
            // This is a separate array element placed after CREATE TABLE, because the index refers
            // to the table, which must exist first.
            File.Add(@"
CREATE INDEX [IX_NAME] ON [GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT] ([NAME] ASC)
");
            return File.ToArray();
        }
    }
}
