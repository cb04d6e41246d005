/*
 * Declares the schema for VALNEVO_OMEGA_EASY_AUTOMATOR. The constructor passes the table name to
 * PrepareSqlTables, GetSchemaCheckObjectName returns the name of the OmegaEasyAutomatorTable model
 * type, and GetCreationScript returns the CREATE TABLE statement and then a unique index on NAME.
 * The table declares no foreign key of its own.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    /// <summary>
    /// Holds scheduled report delivery settings. There are no foreign keys; groups point here only
    /// by name, through VALNEVO_OMEGA_REPORT_GROUP.EASY_AUTOMATOR.
    /// </summary>
    public class PrepareOmegaEasyAutomatorTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaEasyAutomatorTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_EASY_AUTOMATOR" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( OmegaEasyAutomatorTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // Many columns are NOT NULL without defaults, so every insert must set them:
            // MODIFY_TIME_UTC, MD5_CHECKSUM, REPEAT_EVERY_UNIT, EMAIL_TYPE, IMPORTANCE,
            // EXPORT_FORMAT and the bit flags. ROWVERSION is a SQL Server timestamp, which the
            // server fills on insert and update and which cannot be set explicitly. The unique
            // NAME index makes a second row with an existing name fail to insert. EXECUTE_TIME and
            // REPEAT_UNTIL hold at most 8 characters.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_EASY_AUTOMATOR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[ASSIGN_TO] [nvarchar](256) NULL,
	[EXECUTE_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	[CALENDAR] [ntext] NULL,
	[EMAIL_TYPE] [int] NOT NULL,
	[IMPORTANCE] [int] NOT NULL,
	[EMAIL_REPORT_TO] [ntext] NULL,
	[EMAIL_REPORT_CC] [ntext] NULL,
	[EMAIL_REPORT_BCC] [ntext] NULL,
	[SUBJECT] [ntext] NULL,
	[MESSAGE] [ntext] NULL,
	[INCLUDE_RUNTIME_MESSAGES] [bit] NOT NULL,
	[SEND_AS_ATTACHMENT] [bit] NOT NULL,
	[UNC_PATH] [nvarchar](512) NULL,
	[EXPORT_FORMAT] [int] NOT NULL,
	[SEND_SINGLE_MESSAGE] [bit] NOT NULL,
	[APPEND_TIMESTAMP] [bit] NOT NULL,
	[USE_PLAIN_TEXT] [bit] NOT NULL,
	[DISABLED] [bit] NOT NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME_E4C82792-2A73-4C32-83A2-AE38C20A2C71] ON [VALNEVO_OMEGA_EASY_AUTOMATOR] ([NAME] ASC)
",


            }.ToArray();
        }

    }
}
