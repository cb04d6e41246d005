/*
 * Builds the SQL Server table for named rows that each belong to one VALNEVO_CMDBX_ENTITY row. It
 * gives the base class the table name, the model type name and the statements to run.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    /// <summary>
    /// Creates the application table, many named rows per item, each deleted by cascade when its
    /// owning VALNEVO_CMDBX_ENTITY row is deleted.
    /// </summary>
    public class PrepareEntityApplicationTable : PrepareSqlTables
    {
        public PrepareEntityApplicationTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_APPLICATION") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityApplicationTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // The table statement comes before the index because CREATE INDEX fails on a missing
            // table. SQL Server does not index foreign key columns by itself, so this index serves
            // lookups by owner and cascading deletes.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_APPLICATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYAPPLICATION_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_6AF4DF94-07EB-4AA4-B971-6AA127617821] ON [VALNEVO_CMDBX_ENTITY_APPLICATION] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
