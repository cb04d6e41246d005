/*
 * Supplies the SQLite statements for the contacts table: the common record columns, the contact
 * fields, and a unique index on NAME.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the contacts, one row per contact name.
    /// </summary>
    public class PrepareOmegaContactTable : PrepareSqlTables
    {
        /// <summary>
        /// Must match the table name the SQLite context maps OmegaContactTable to.
        /// </summary>
        public PrepareOmegaContactTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_CONTACT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class's name, not the table name.
            return typeof(OmegaContactTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index uses SQLite's default binary collation, so it rejects only names
            // equal byte for byte; SQLite also does not enforce the declared nvarchar lengths.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_CONTACT](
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
	[POINTOFCONTACT] [nvarchar](256) NULL,
	[CONTACTEMAIL] [nvarchar](256) NULL,
	[SYSTEMOWNER] [nvarchar](256) NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_CONTACT] ON [VALNEVO_OMEGA_CONTACT] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
