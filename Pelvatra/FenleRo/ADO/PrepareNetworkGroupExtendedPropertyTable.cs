/*
 * Supplies the statements and schema-check name for VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY, a
 * child table of VENDOR, KEY and VALUE rows that point at VALNEVO_NETWORK_GROUP through
 * MOTHER_UUID.
 */
using System.Collections.Generic;
using FenleRo.Common;
using PelvatraAtlas_DATA.Models;

namespace FenleRo.ADO
{
    public class PrepareNetworkGroupExtendedPropertyTable : PrepareSqlTables
    {
        public PrepareNetworkGroupExtendedPropertyTable(string connectionString)
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NetworkGroupExtendedPropertyTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_NETWORK_GROUP to exist already, and ON DELETE CASCADE
            // removes a group's property rows when that group is deleted. KEY is bracketed because
            // it is a T-SQL reserved word. The MOTHER_UUID index is not unique, so one group may
            // hold many properties.
            return new List<string>
                {
                    #region table script

                    @"
CREATE TABLE [VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [ntext] NULL,

	CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPEXTENDEDPROPERTY_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_NETWORK_GROUP] ([UUID])
	ON DELETE CASCADE
)
"
                    , @"
CREATE INDEX [MOTHER_UUID_D6A42E32-8C7F-4C47-82E5-30869DFC7439] ON [VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
"
                    #endregion
                }
                .ToArray();
        }
    }
}
