using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    /// <summary>
    /// Creates the licensed-product table, many rows per item, each owned by an
    /// VALNEVO_CMDBX_ENTITY row and removed with it by the cascading foreign key.
    /// </summary>
    public class PrepareEntityLicensedProductTable : PrepareSqlTables
    {
        public PrepareEntityLicensedProductTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT") { }

        public override string GetSchemaCheckObjectName()
        {
            return (typeof(EntityLicensedProductTable).Name);
        }

        /// <summary>
        /// The table must be created before its index, so the index statement comes second.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYLICENSEDPRODUCT_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_C4476FFB-9E3F-4C34-A416-22C3FE262278] ON [VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
