/*
 * Supplies the statements and schema-check name for VALNEVO_NETWORK_GROUP. The extended-property
 * and preferred-engine tables reference this table through their MOTHER_UUID foreign keys.
 * GetCreationScript returns the table definition followed by a unique index on NAME.
 */
using System.Collections.Generic;
using FenleRo.Common;
using PelvatraAtlas_DATA.Models;

namespace FenleRo.ADO
{
    public class PrepareNetworkGroupTable : PrepareSqlTables
    {
        public PrepareNetworkGroupTable(string connectionString)
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the simple name of NetworkGroupTable, so the string changes with any rename
            // of that class.
            return typeof(NetworkGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // This script must run before the two child tables are created, since their foreign
            // keys name this table. SQL Server fills the ROWVERSION column, of type timestamp, on
            // every insert and update. The index name contains hyphens, which is why it is
            // bracketed.
            return new List<string>
                {
                    #region table script

                    @"
CREATE TABLE [VALNEVO_NETWORK_GROUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[LOCATION] [nvarchar](256) NULL,
	[CONTACT] [nvarchar](256) NULL,
	[VMWARE] [nvarchar](256) NULL,
	[AZURE] [nvarchar](256) NULL,
	[XENSERVER] [nvarchar](256) NULL,
	[HYPERV] [nvarchar](256) NULL,
	[SNMP] [nvarchar](256) NULL
)
"
                    , @"
CREATE UNIQUE INDEX [IX_NAME_C53DCE8A-2E47-4D52-9A31-549D425D6DA2] ON [VALNEVO_NETWORK_GROUP] ([NAME] ASC)
"
                    #endregion
                }
                .ToArray();
        }
    }
}
