/*
 * Supplies the SQLite statements for the audit table, whose rows carry no record columns or
 * checksum; the index on EVENT_TIME_UTC is not unique, so many entries may share a time.
 */
using System.Collections.Generic;
using PelvatraDbAudit;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the audited data changes, one row per changed record.
    /// </summary>
    public class PrepareDbAuditLogTable : PrepareSqlTables
    {
        /// <summary>
        /// Must match the table name the SQLite context maps DbAuditLog to.
        /// </summary>
        public PrepareDbAuditLogTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_AUDIT_LOG")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(DbAuditLog).Name;
        }

        protected override string[] GetCreationScript()
        {
            // BATCH_UUID is NOT NULL, which SaveAuditLogs meets by stamping each entry before
            // adding it.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_AUDIT_LOG](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[BATCH_UUID] [uniqueidentifier] NOT NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[OBJECT_NAME] [nvarchar](256) NULL,
	[TABLE_NAME] [nvarchar](256) NULL,
	[OPERATION] [nvarchar](32) NULL,
	[RECORD_NAME] [nvarchar](256) NULL
)
",
                @"
CREATE INDEX [IX_EVENT_TIME_UTC_VALNEVO_OMEGA_AUDIT_LOG] ON [VALNEVO_OMEGA_AUDIT_LOG] ([EVENT_TIME_UTC] ASC)
"
            }.ToArray();
        }
    }
}
