/*
 * Builds the one-to-one Oracle settings table, which shares its UUID with a VALNEVO_CMDBX_ENTITY
 * row.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntityOracleTable : PrepareSqlTables
    {
        public PrepareEntityOracleTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityOracleTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // This table must be created before VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE, whose
            // foreign key references its UUID. The entity row must exist before a row is inserted
            // here, and every column except UUID may be NULL.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYORACLE_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
"}.ToArray();
        }
    }
}
