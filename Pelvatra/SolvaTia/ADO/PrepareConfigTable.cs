/*
 * Two PrepareSqlTables subclasses, one for settings and one for archive repositories. Each hands
 * the base constructor its SQL table name, reports its entity class name from
 * GetSchemaCheckObjectName, and returns a creation script. The script's first statement creates
 * the table and the second adds a unique index on the name column.
 */
using System.Collections.Generic;
using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;

namespace SolvaTia.ADO
{
    /// <summary>
    /// Creates the SIEM-Complete settings table, one row per setting name.
    /// </summary>
    public class PrepareConfigTable : PrepareSqlTables
    {
        public PrepareConfigTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_CONFIGURATION")
        {
        }

        /// <summary>
        /// Returns the entity class name ConfigTable, not the SQL table name.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(ConfigTable).Name;
        }

        /// <summary>
        /// Each array item is one statement, with the table before the index because the index
        /// needs it. MD5_CHECKSUM holds 32 characters, the length of a hex MD5 digest. The unique
        /// KEY_NAME index makes a second row with the same setting name fail.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_CONFIGURATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NOT NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_KEY_NAME_VALNEVO_SIEM_CONFIGURATION] ON [VALNEVO_SIEM_CONFIGURATION] ([KEY_NAME] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Creates the archive repository table, one row per repository name.
    /// </summary>
    public class PrepareArchiveRepositoryTable : PrepareSqlTables
    {
        public PrepareArchiveRepositoryTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_ARCHIVE_REPOSITORY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ArchiveRepositoryTable).Name;
        }

        /// <summary>
        /// SHARDING and SHARDING_UNIT default to 0, so an insert that leaves them out still meets
        /// NOT NULL. The unique index rejects a second repository with the same NAME.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_ARCHIVE_REPOSITORY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RETAIN_DAYS] [int] NOT NULL,
	[SHARDING] [int] NOT NULL DEFAULT 0,
	[SHARDING_UNIT] [int] NOT NULL DEFAULT 0
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_SIEM_ARCHIVE_REPOSITORY] ON [VALNEVO_SIEM_ARCHIVE_REPOSITORY] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
