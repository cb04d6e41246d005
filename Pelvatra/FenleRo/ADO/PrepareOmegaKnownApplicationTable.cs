/*
 * Supplies the statements and schema-check name for the VALNEVO_KNOWN_APPLICATION table; the class
 * and model names carry an Omega prefix that the table name lacks. It passes the connection string
 * and table name to PrepareSqlTables and returns a table script followed by a unique NAME index.
 */
using System.Collections.Generic;
using FenleRo.Common;
using PelvatraAtlas_DATA.Models;

namespace FenleRo.ADO
{
    public class PrepareOmegaKnownApplicationTable : PrepareSqlTables
    {
        public PrepareOmegaKnownApplicationTable(string connectionString)
            : base(connectionString, null, "VALNEVO_KNOWN_APPLICATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaKnownApplicationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The table holds only the CREATE_, MODIFY_, LOCK_, checksum and rowversion columns
            // plus NAME and DESCRIPTION. The unique index makes an insert with an existing NAME
            // fail. By default SQL Server backs the UUID primary key with a clustered index.
            return new List<string>
                {
                    #region table script

                    @"
CREATE TABLE [VALNEVO_KNOWN_APPLICATION](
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
	[DESCRIPTION] [ntext] NULL
)
"
                    , @"
CREATE UNIQUE INDEX [IX_NAME_A94EA1F4-A14B-49AE-ABED-DAEC7FCECEDD] ON [VALNEVO_KNOWN_APPLICATION] ([NAME] ASC)
"
                    #endregion
                }
                .ToArray();
        }
    }
}
