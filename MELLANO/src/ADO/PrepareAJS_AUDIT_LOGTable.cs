/*
 * Describes the dbo.AJS_AUDIT_LOG table to the shared PrepareSqlTables base class. The constructor
 * supplies the connection, schema and table name, and the two overrides supply a type name for the
 * schema check and the statement that creates the table.
 */
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models;
using MELLANO.Common;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace MELLANO.ADO
{
    public class PrepareAJS_AUDIT_LOGTable : PrepareSqlTables
    {
        public PrepareAJS_AUDIT_LOGTable(string connectionString)
            : base(connectionString, "dbo", "AJS_AUDIT_LOG")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class's simple name without its namespace, so the value follows
            // any rename of that type.
            return typeof(AJS_AUDIT_LOGTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // One CREATE TABLE statement. UUID is the primary key, SQL Server fills ROWVERSION
            // itself, and the six FIELD columns are nullable 256-character text.
            return new List<string>
            {
                 @"
CREATE TABLE [dbo].[AJS_AUDIT_LOG](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[AUDIT_VERB_VC256] [nvarchar](256) NOT NULL,
	[UTC_TIMESTAMP] [datetime2](7) NOT NULL,
	[CREATE_MACHINE_VC256] [nvarchar](256) NULL,
	[CHANGING_USER_VC256] [nvarchar](256) NULL,
	[FIELD_1_VC256] [nvarchar](256) NULL,
	[FIELD_2_VC256] [nvarchar](256) NULL,
	[FIELD_3_VC256] [nvarchar](256) NULL,
	[FIELD_4_VC256] [nvarchar](256) NULL,
	[FIELD_5_VC256] [nvarchar](256) NULL,
	[FIELD_6_VC256] [nvarchar](256) NULL
)
"
            }.ToArray();
        }
    }
}
