/*
 * Builds the one-to-one SQL Server settings table, which shares its UUID with a
 * VALNEVO_CMDBX_ENTITY row.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntitySQLTable : PrepareSqlTables
    {
        public PrepareEntitySQLTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntitySQLTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // This table must exist before VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE, which
            // references it. The two bit flags are NOT NULL with no defaults, while
            // SQL_IMPERSONATION has no counterpart in the instance table.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[SQL_IMPERSONATION] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYSQL_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}.ToArray();
        }
    }
}
