/*
 * Supplies the creation script for the map table and names MapTable as the model class its schema
 * is checked against; both go to the base PrepareSqlTables.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the console maps, one row per name; DISCRIMINATOR tells their
    /// kinds apart.
    /// </summary>
    public class PrepareMapTable : PrepareSqlTables
    {
        public PrepareMapTable(string connectionString) : base(connectionString, null, "VALNEVO_AAM_MAP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MapTable).Name;
        }

        /// <summary>
        /// Returns two statements: the table, whose DISCRIMINATOR holds the 'supermap' or
        /// 'topologymap' values AAM_DataContext maps, and a unique index on NAME, so a second map
        /// with an existing name is rejected on insert.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_AAM_MAP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[BACKGROUND] [nvarchar](512) NULL,
	[MAP_WIDTH] [int] NOT NULL,
	[MAP_HEIGHT] [int] NOT NULL,
	[DEFAULT_MAP] [bit] NOT NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_AAM_MAP] ON [VALNEVO_AAM_MAP] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
