/*
 * Supplies the statements and schema-check name for VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE, which
 * stores ENGINE names with an integer RANK for each network group, linked through MOTHER_UUID.
 */
using System.Collections.Generic;
using FenleRo.Common;
using PelvatraAtlas_DATA.Models;

namespace FenleRo.ADO
{
    public class PrepareNetworkGroupPreferredEngineTable : PrepareSqlTables
    {
        public PrepareNetworkGroupPreferredEngineTable(string connectionString)
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NetworkGroupPreferredEngineTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Creating this table fails unless VALNEVO_NETWORK_GROUP already exists, because of
            // the foreign key. Deleting a group cascades to its rows here. Nothing in this script
            // makes ENGINE or RANK unique per group, so duplicates are stored as given.
            return new List<string>
                {
                    #region table script

                    @"
CREATE TABLE [VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPPREFERREDENGINE_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_NETWORK_GROUP] ([UUID])
	ON DELETE CASCADE
)
"
                    , @"
CREATE INDEX [MOTHER_UUID_C3FEDD9C-114D-4EF3-8B06-4022F582E436] ON [VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
"
                    #endregion
                }
                .ToArray();
        }
    }
}
