/*
 * Builds the table of extra SQL Server instances, with many rows per
 * VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS row, for the base class to create.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntitySQLOtherInstanceTable : PrepareSqlTables
    {
        public PrepareEntitySQLOtherInstanceTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntitySQLOtherInstanceTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key targets VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS, so that table must
            // already exist. Deleting an entity cascades to its SQL row and then to these rows.
            // TRUST_SERVER_CERTIFICATE and ENCRYPT are NOT NULL without defaults, so every insert
            // must give both.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[PORT] [int] NULL,
	[DATABASE] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,
	[TRUST_SERVER_CERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYSQLOTHERINSTANCE_ENTITYSQL_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_FF62409F-F311-4D7B-ACCC-589D066C285B] ON [VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
