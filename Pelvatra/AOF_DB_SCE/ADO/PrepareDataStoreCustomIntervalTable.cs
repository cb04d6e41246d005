/*
 * Supplies the creation script for custom interval rows owned by a datastore row. Rows link
 * through MOTHER_UUID with a cascading foreign key, and the script indexes that column.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareDataStoreCustomIntervalTable : PrepareSqlTables
    {
        public PrepareDataStoreCustomIntervalTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(DataStoreCustomIntervalTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The ALTER names the datastore table, so the datastore table's script must run before
            // this one. Deleting a datastore row removes its interval rows. INTERVAL,
            // INTERVAL_UNIT and KEEP_SHARDING have no DEFAULT, so every insert must set them.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[KEEP_SHARDING] [int] NOT NULL
)
",
@"
ALTER TABLE [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] ADD CONSTRAINT [FK_AOF_DATASTORECUSTOMINTERVAL_DATASTORE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_DATASTORE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
}
