using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    /// <summary>
    /// Creates the role table, many named rows per item, each removed along with its owning
    /// VALNEVO_CMDBX_ENTITY row through ON DELETE CASCADE.
    /// </summary>
    public class PrepareEntityRoleTable : PrepareSqlTables
    {
        public PrepareEntityRoleTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_ROLE") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityRoleTable).Name);
        }

        /// <summary>
        /// The index on MOTHER_UUID follows the table it indexes.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_ROLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYROLE_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_A79460A1-3EBF-497E-B650-5EB64BDAA226] ON [VALNEVO_CMDBX_ENTITY_ROLE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
