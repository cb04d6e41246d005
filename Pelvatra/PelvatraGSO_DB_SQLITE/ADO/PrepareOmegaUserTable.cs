/*
 * Supplies the SQLite statements for the product users table: the common record columns, the
 * sign-in and role fields of OmegaUserTable, and a unique index on NAME.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the product users, one row per user name.
    /// </summary>
    public class PrepareOmegaUserTable : PrepareSqlTables
    {
        /// <summary>
        /// Must match the table name the SQLite context maps OmegaUserTable to.
        /// </summary>
        public PrepareOmegaUserTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_USER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaUserTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index compares with SQLite's default binary collation, so 'ADMIN' and
            // 'admin' count as different names; USER_TYPE, NOT_ALLOWED, LOCKED_OUT and
            // FAILURE_COUNT are NOT NULL without defaults, matching the model's non-nullable int
            // and bool properties.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_USER](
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
	[ORIGINAL_NAME] [nvarchar](256) NULL,
	[USER_TYPE] [int] NOT NULL,
	[NOT_ALLOWED] [bit] NOT NULL,
	[LOCKED_OUT] [bit] NOT NULL,
	[FAILURE_COUNT] [int] NOT NULL,
	[ROLES] [ntext] NULL,
	[MFA_EMAIL] [nvarchar](256) NULL,
	[MFA_SECRET] [nvarchar](256) NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_USER] ON [VALNEVO_OMEGA_USER] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
