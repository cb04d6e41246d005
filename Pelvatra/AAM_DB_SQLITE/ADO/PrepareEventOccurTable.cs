/*
 * Describes the SQLite table VALNEVO_AAM_OCCUR, a small table that counts occurrences of a keyword
 * per relator, rule category, rule, machine and vendor. The constructor passes the connection
 * string, a null schema and the table name to the shared base, and the overrides give the model
 * type name and the SQL statements.
 */
using System.Collections.Generic;
using AAM_DATA.Models;
using AAM_DB_SQLITE.Common;

namespace AAM_DB_SQLITE.ADO
    {
    /// <summary>
    /// Prepares everything about the ValneVo Agent Monitor Occur table hosted by a SQLITE database
    /// </summary>
    public class PrepareEventOccurTable : Common.PrepareSqlTables
        {
        /// <summary>
        /// The public constructor
        /// </summary>
        /// <param name="connectionString">THe SQL server connection string</param>
        public PrepareEventOccurTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_OCCUR")
                {
                }

        //*****************************************************************************************************************
        public override string GetSchemaCheckObjectName()
            {
            // Returns "EventOccurTable", the model's simple type name without its namespace.
            return typeof(EventOccurTable).Name;
            }

        //*****************************************************************************************************************
        protected override string[] GetCreationScript()
        {
#pragma warning disable IDE0300 // Simplify collection initialization
            // Only UUID and OCCURRENCE are NOT NULL. The index on RULE then MACHINE is not unique,
            // so several rows may share the same rule, machine and keyword.
            return new List<string>
            {

//VALNEVO_AAM_OCCUR

@"
CREATE TABLE [VALNEVO_AAM_OCCUR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[OCCURRENCE] [int] NOT NULL
)
",

// Indexes
@"
CREATE INDEX [IX_RULE_NAME_E1493E11-D5D5-407C-A1A1-25CF35B26246] ON [VALNEVO_AAM_OCCUR] ([RULE] ASC, [MACHINE] ASC)
",
            }.ToArray();
#pragma warning restore IDE0300 // Simplify collection initialization
            }
        }
    }
