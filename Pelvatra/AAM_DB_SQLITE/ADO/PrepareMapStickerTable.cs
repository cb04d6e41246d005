using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent MapSticker table hosted by a SQLITE database
    /// </summary>
    public class PrepareMapStickerTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareMapStickerTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MAP_STICKER")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // The table is checked against the MapStickerTable model type, so renaming that model
            // class changes which schema is checked for missing columns.
            return typeof(MapStickerTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // The table is created before its index, because CREATE INDEX fails on a table that
            // does not exist yet. MOTHER_UUID must match a row of VALNEVO_AAM_MAP, so that table
            // has to exist first. With cascade delete, removing a map also removes its stickers.
            // The index serves lookups by mother map.
            return new List<string>
            {

//VALNEVO_AAM_MAP_STICKER

@"
CREATE TABLE [VALNEVO_AAM_MAP_STICKER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TEXT] [ntext] NULL,
	[OWNER] [ntext] NULL,
	[LAST_WRITE_TIME] [datetime] NULL,
	[X] [float] NOT NULL,
	[Y] [float] NOT NULL,
	[COLOR] [nvarchar](32) NULL,
	[FONT] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_MAPSTICKER_MAP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MAP] ([UUID])
	ON DELETE CASCADE
)
",

// Indexes
@"
CREATE INDEX [MOTHER_UUID_CB6D3F1B-7A28-401E-A120-9FE9D59A381C] ON [VALNEVO_AAM_MAP_STICKER] ([MOTHER_UUID] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
