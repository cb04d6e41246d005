/*
 * Builds the table of extra Oracle instances, with many rows per Oracle settings row, for the base
 * class to create.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntityOracleOtherInstanceTable : PrepareSqlTables
    {
        public PrepareEntityOracleOtherInstanceTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityOracleOtherInstanceTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // MOTHER_UUID points at VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS, not at the entity table,
            // so that table must exist before this script runs or the foreign key fails. Deleting
            // an entity cascades to its Oracle row and from there to these rows.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PORT] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[LOGON] [nvarchar](256) NULL,
	[PASSWORD] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYORACLEOTHERINSTANCE_ENTITYORACLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_125A0B18-31A7-4AA0-8E11-A6D8724384FA] ON [VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
