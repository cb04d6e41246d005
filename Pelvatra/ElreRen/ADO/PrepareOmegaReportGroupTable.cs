/*
 * Declares the schema for VALNEVO_OMEGA_REPORT_GROUP. The constructor passes the table name to
 * PrepareSqlTables, GetSchemaCheckObjectName returns the OmegaReportGroupTable type name, and
 * GetCreationScript returns the CREATE TABLE statement followed by a unique index on NAME. The
 * table has no foreign keys of its own, and its EASY_AUTOMATOR column is plain text.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    /// <summary>
    /// Holds report groups, with their cover page, header, footer and logo settings. This is the
    /// parent of VALNEVO_OMEGA_REPORT_GROUP_ITEM, so it must be created before that table.
    /// </summary>
    public class PrepareOmegaReportGroupTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaReportGroupTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_REPORT_GROUP" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives only the short class name, so renaming the model class
            // changes this value.
            return typeof( OmegaReportGroupTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // The unique NAME index rejects a second group with an existing name. USE_COVER_PAGE,
            // COVER_CONTENT_TYPE, COVER_LANDSCAPE, USE_TABLE_CONTENT and LOGO_KEEP_RATIO are NOT
            // NULL with no default, so each insert must set them. The logo size columns and
            // TIMEOUT may be NULL. ROWVERSION is a SQL Server timestamp that the server sets on
            // each insert and update.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_GROUP](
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
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[USE_COVER_PAGE] [bit] NOT NULL,
	[COVER_RDL] [ntext] NULL,
	[COVER_CONTENT_TYPE] [int] NOT NULL,
	[COVER_TITLE_1] [ntext] NULL,
	[COVER_TITLE_2] [ntext] NULL,
	[COVER_TITLE_3] [ntext] NULL,
	[COVER_LANDSCAPE] [bit] NOT NULL,
	[COVER_HEADER] [ntext] NULL,
	[COVER_FOOTER] [ntext] NULL,
	[USE_TABLE_CONTENT] [bit] NOT NULL,
	[HEADER] [ntext] NULL,
	[FOOTER] [ntext] NULL,
	[LOGO_NAME] [nvarchar](256) NULL,
	[LOGO_POSITION] [int] NULL,
	[LOGO_KEEP_RATIO] [bit] NOT NULL,
	[LOGO_WIDTH_PER] [int] NULL,
	[LOGO_HEIGHT_PER] [int] NULL,
	[CUSTOM_FILE_NAME] [nvarchar](256) NULL,
	[TIMEOUT] [int] NULL,
	[EASY_AUTOMATOR] [nvarchar](256) NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME_C528D943-B841-4B8E-B3A3-9A3D77BC5121] ON [VALNEVO_OMEGA_REPORT_GROUP] ([NAME] ASC)
",


            }.ToArray();
        }

    }
}
