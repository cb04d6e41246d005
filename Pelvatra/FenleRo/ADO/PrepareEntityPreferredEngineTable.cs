/*
 * Builds the preferred-engine table, with many ranked rows per VALNEVO_CMDBX_ENTITY row, for the
 * base class to create.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    public class PrepareEntityPreferredEngineTable : PrepareSqlTables
    {
        public PrepareEntityPreferredEngineTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityPreferredEngineTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // ENGINE and RANK are both NOT NULL with no defaults, so each insert must set them. No
            // unique constraint stops one entity from listing the same engine or the same rank
            // twice. The index comes second because it needs the table.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYPREFERREDENGINE_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_C36C2B6C-286C-42D8-A9C6-466AAABF96CB] ON [VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
