/*
 * Declares the schema for VALNEVO_OMEGA_WUS, with the same create and modify columns, MD5_CHECKSUM
 * and ROWVERSION as the report group and automator tables. GetCreationScript returns a single
 * statement, so this is the only table in these files that is created without any index, not even
 * on TITLE.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareWindowsUpdateManagerTable : 
                        PrepareSqlTables
    {
                
        public PrepareWindowsUpdateManagerTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_WUS" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( WindowsUpdateManagerTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // OK_TO_UPDATE and TITLE_IS_REGEX are nullable bits, so readers must handle NULL as
            // well as 0 and 1. TITLE is required but not unique.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_WUS](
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
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime] NULL,
	[OPTIONAL] [bit] NOT NULL,
	[OK_TO_UPDATE] [bit] NULL,
	[TITLE_IS_REGEX] [bit] NULL
)
",


            }.ToArray();
        }

    }
}
