/*
 * Five table builders for the child tables of VALNEVO_OMEGA_RELATOR, all built the same way: a
 * fixed table name goes to the PrepareSqlTables base, the schema check is pointed at the matching
 * entity class, and the creation script returns two statements. The first creates the table with a
 * UUID key, a MOTHER_UUID that references the relator's UUID with ON DELETE CASCADE, and the
 * child's own columns. The second indexes MOTHER_UUID, so the children of one relator are found
 * without scanning the whole table. The notification and alert tables have the same columns and
 * differ only in name.
 */
using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Holds the monitoring groups of a relator; they go with the relator by cascade.
    /// </summary>
    public class PrepareOmegaRelatorMGroupTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes null as the second base argument; the table name has to equal the one
        /// PelvatraOmega_DataContext maps OmegaRelatorMGroupTable to, or reads and writes would
        /// target a table this class never created.
        /// </summary>
        public PrepareOmegaRelatorMGroupTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_MGROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields the entity class name, "OmegaRelatorMGroupTable"; because it comes from
            // typeof, it stays correct if the class is renamed.
            return typeof(OmegaRelatorMGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The order of the two statements matters: the index statement names the table, so it
            // can only run after the CREATE TABLE.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_MGROUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MGROUP] [nvarchar](256) NOT NULL,
	[EXCLUDE_NODES] [ntext] NULL,
	[ENGINE] [nvarchar](256) NULL,
	[BACKUP_ENGINES] [ntext] NULL,
	FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID]) ON DELETE CASCADE
)
"
                ,
                @"
CREATE INDEX [IX_MOTHER_UUID_VALNEVO_OMEGA_RELATOR_MGROUP] ON [VALNEVO_OMEGA_RELATOR_MGROUP] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds the schedules of a relator; they go with the relator by cascade.
    /// </summary>
    public class PrepareOmegaRelatorScheduleTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorScheduleTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_SCHEDULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorScheduleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // REPEAT_EVERY and DYNAMIC are NOT NULL and have no default, so every insert has to
            // supply both.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_SCHEDULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[REPEAT_EVERY] [int] NOT NULL,
	[DYNAMIC] [bit] NOT NULL,
	FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID]) ON DELETE CASCADE
)
"
                ,
                @"
CREATE INDEX [IX_MOTHER_UUID_VALNEVO_OMEGA_RELATOR_SCHEDULE] ON [VALNEVO_OMEGA_RELATOR_SCHEDULE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds the escalation alerts of a relator; they go with the relator by cascade.
    /// </summary>
    public class PrepareOmegaRelatorEscalationTable : PrepareSqlTables
    {
        /// <summary>
        /// A relator can own several escalation rows; deleting the relator removes them through the
        /// declared cascade whenever SQLite has foreign key enforcement turned on.
        /// </summary>
        public PrepareOmegaRelatorEscalationTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_ESCALATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorEscalationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // FIRE_AFTER_MINUTES and ALERT are required on every row; each escalation is its own
            // row under the shared MOTHER_UUID.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_ESCALATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[FIRE_AFTER_MINUTES] [int] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID]) ON DELETE CASCADE
)
"
                ,
                @"
CREATE INDEX [IX_MOTHER_UUID_VALNEVO_OMEGA_RELATOR_ESCALATION] ON [VALNEVO_OMEGA_RELATOR_ESCALATION] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds the resolution alerts of a relator; they go with the relator by cascade.
    /// </summary>
    public class PrepareOmegaRelatorNotificationTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorNotificationTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_NOTIFICATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorNotificationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Same columns as the alert table; only the table and index names differ, and those
            // names are what keep the two sets of alerts apart.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_NOTIFICATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID]) ON DELETE CASCADE
)
"
                ,
                @"
CREATE INDEX [IX_MOTHER_UUID_VALNEVO_OMEGA_RELATOR_NOTIFICATION] ON [VALNEVO_OMEGA_RELATOR_NOTIFICATION] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds the alerts of a relator; they go with the relator by cascade.
    /// </summary>
    public class PrepareOmegaRelatorAlertTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorAlertTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The index name embeds the table name because index names must be unique across a
            // SQLite database; reusing another child table's index name would make this CREATE
            // INDEX fail.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID]) ON DELETE CASCADE
)
"
                ,
                @"
CREATE INDEX [IX_MOTHER_UUID_VALNEVO_OMEGA_RELATOR_ALERT] ON [VALNEVO_OMEGA_RELATOR_ALERT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
