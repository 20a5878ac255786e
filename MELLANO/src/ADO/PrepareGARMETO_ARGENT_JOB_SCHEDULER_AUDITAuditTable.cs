/*
 * Describes the dbo.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT table to the PrepareSqlTables base.
 * The overrides supply the model type name used for the schema check and an ordered list of
 * creation statements.
 */
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models;
using MELLANO.Common;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace MELLANO.ADO
{
    public class PrepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable : PrepareSqlTables
    {
        public PrepareGARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable(string connectionString)
            : base(connectionString, "dbo", "GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Uses the simple name of the audit model class, not the table name passed to the base
            // constructor.
            return typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The statements are in order: the table must exist before the non-unique index on
            // NAME can be built on it. VALUES is nvarchar(max), so it holds text of any length.
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[BATCH_UUID] [uniqueidentifier] NOT NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime2](7) NOT NULL,
	[OPERATION] [nvarchar](256) NOT NULL,
	[PRIMARY_KEY] [uniqueidentifier] NOT NULL,
	[VALUES] [nvarchar](max) NULL
)
",
                 @"
CREATE INDEX [IX_NAME] ON [dbo].[GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_AUDIT] ([NAME] ASC)
"


            }.ToArray();
        }
    }
}
