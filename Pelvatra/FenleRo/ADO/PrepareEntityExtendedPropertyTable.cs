/*
 * Hands the base class the table name, the model type name and a table-plus-index script for
 * key/value rows that hang off VALNEVO_CMDBX_ENTITY.
 */
using PelvatraAtlas_DATA.Models;
using FenleRo.Common;
using System.Collections.Generic;
using System.Linq;

namespace FenleRo.ADO
{
    /// <summary>
    /// Creates the extended-property table holding key/value rows per item, each owned by an
    /// VALNEVO_CMDBX_ENTITY row and removed with it.
    /// </summary>
    public class PrepareEntityExtendedPropertyTable : PrepareSqlTables
    {
        public PrepareEntityExtendedPropertyTable(string connectionString) : base(connectionString, null, "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY") { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class name, not the SQL table name passed to the base constructor.
            return (typeof(EntityExtendedPropertyTable).Name);
        }

        protected override string[] GetCreationScript()
        {
            // Nothing makes VENDOR and KEY unique per owner, so duplicate keys for one entity are
            // accepted. VALUE is ntext and so can hold text longer than 256 characters.
            return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [ntext] NULL,

	CONSTRAINT [FK_WELVOTO_ENTITYEXTENDEDPROPERTY_ENTITY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
	ON DELETE CASCADE
)
", @"
CREATE INDEX [MOTHER_UUID_A97881D8-EA19-4BF1-8720-122165ABB295] ON [VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
