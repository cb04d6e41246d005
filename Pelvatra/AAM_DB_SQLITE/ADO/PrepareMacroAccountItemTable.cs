using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Macro Account Item table hosted by a SQLITE database
    /// </summary>
    public class PrepareMacroAccountItemTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareMacroAccountItemTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_ACCOUNT_ITEM")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // The table is checked against the MacroAccountItemTable model type, so this name must
            // stay in step with that model.
            return typeof(MacroAccountItemTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // MOTHER_UUID must match a row of VALNEVO_AAM_MACRO_ACCOUNT, so that table has to be
            // prepared first. With cascade delete, removing an account also removes its items.
            // TYPE and RANK are NOT NULL, so every item must supply both. The index serves lookups
            // of items by their account.
            return new List<string>
            {

//VALNEVO_AAM_MACRO_ACCOUNT_ITEM

@"
CREATE TABLE [VALNEVO_AAM_MACRO_ACCOUNT_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_AAM_MACROACCOUNTITEM_MACROACCOUNT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_MACRO_ACCOUNT] ([UUID])
	ON DELETE CASCADE
)
",

// Indexes
@"
CREATE INDEX [MOTHER_UUID_77665980-637F-4FF3-A24E-92C995685869] ON [VALNEVO_AAM_MACRO_ACCOUNT_ITEM] ([MOTHER_UUID] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
