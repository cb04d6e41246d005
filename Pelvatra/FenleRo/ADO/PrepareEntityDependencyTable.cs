/*
 * Builds the dependency table, with many rows per VALNEVO_CMDBX_ENTITY row, for the base class to
 * create.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntityDependencyTable : PrepareSqlTables
    {
        public PrepareEntityDependencyTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEPENDENCY") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityDependencyTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // RANK is NOT NULL with no default, so every insert must supply it. Nothing here makes
            // RANK unique per owner, so two rows of one entity may share a rank. The MOTHER_UUID
            // index follows the table because it cannot be built before the table exists.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEPENDENCY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYDEPENDENCY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_762F47E0-BDC7-4BE9-8545-D4D6BB984B52] ON [VALNEVO_CMDBX_ENTITY_DEPENDENCY] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
