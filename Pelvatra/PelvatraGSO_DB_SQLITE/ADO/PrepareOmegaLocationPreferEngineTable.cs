/*
 * Supplies the SQLite statements for the per-location engine list: a child table tied to
 * VALNEVO_OMEGA_LOCATION through MOTHER_UUID, plus an index on that column for finding a
 * location's rows.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the generators a location prefers; they go with their location.
    /// </summary>
    public class PrepareOmegaLocationPreferEngineTable : PrepareSqlTables
    {
        /// <summary>
        /// Must match the table name mapped for OmegaLocationPreferEngineTable, whose mother_uuid
        /// the context makes the required foreign key.
        /// </summary>
        public PrepareOmegaLocationPreferEngineTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_LOCATION_PREFER_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLocationPreferEngineTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ON DELETE CASCADE removes a location's rows along with it only when SQLite foreign
            // keys are enabled on the connection.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_LOCATION_PREFER_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_LOCATION] ([UUID]) ON DELETE CASCADE
)
",
                @"
CREATE INDEX [IX_MOTHER_UUID_VALNEVO_OMEGA_LOCATION_PREFER_ENGINE] ON [VALNEVO_OMEGA_LOCATION_PREFER_ENGINE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
