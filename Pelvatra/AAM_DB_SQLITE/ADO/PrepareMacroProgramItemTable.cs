using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Macro Program Item table hosted by a SQLITE database
    /// </summary>
    public class PrepareMacroProgramItemTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareMacroProgramItemTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_PROGRAM_ITEM")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // The table is checked against the MacroProgramItemTable model type, so this name must
            // stay in step with that model.
            return typeof(MacroProgramItemTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // MOTHER_UUID must match a row of VALNEVO_AAM_MACRO_PROGRAM, so that table has to be
            // prepared first. With cascade delete, removing a program also removes its items. RANK
            // is NOT NULL, and nothing here forces it to be unique within a program. The index
            // serves lookups of items by their program.
            return new List<string>
            {

//VALNEVO_AAM_MACRO_PROGRAM_ITEM

@"
CREATE TABLE [VALNEVO_AAM_MACRO_PROGRAM_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_AAM_MACROPROGRAMITEM_MACROPROGRAM_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MACRO_PROGRAM] ([UUID])
	ON DELETE CASCADE
)
",

// Indexes
@"
CREATE INDEX [MOTHER_UUID_230BAB73-378F-4E4D-8A3C-3D72A7D483AF] ON [VALNEVO_AAM_MACRO_PROGRAM_ITEM] ([MOTHER_UUID] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
