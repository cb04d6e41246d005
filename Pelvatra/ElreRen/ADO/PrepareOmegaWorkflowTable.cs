/*
 * Two table builders, for VALNEVO_OMEGA_WORKFLOW and VALNEVO_OMEGA_NETWORK_SCAN. Each returns a
 * script that creates a table with audit and MD5 checksum columns and then a unique index on NAME,
 * which limits each table to one row per name. The network scan table also has a DISCRIMINATOR
 * column, through which several scan entity types share the one table.
 */
using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Holds the workflows, one row per workflow name.
    /// </summary>
    public class PrepareOmegaWorkflowTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // NAME, the two timestamps and the checksum are required; ENGINE and
            // FINAL_STATUS_ONE_UP_ALL_UP may be left null.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW](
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
	[NAME] [nvarchar](256) NOT NULL,
	[ENGINE] [nvarchar](256) NULL,
	[FINAL_STATUS_ONE_UP_ALL_UP] [int] NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_WORKFLOW] ON [VALNEVO_OMEGA_WORKFLOW] ([NAME] ASC)
"
            }.ToArray();
        }
    }

    /// <summary>
    /// Holds the network scans, one row per scan name.
    /// </summary>
    public class PrepareOmegaNetworkScanTable : PrepareSqlTables
    {
        public PrepareOmegaNetworkScanTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_NETWORK_SCAN")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaNetworkScanTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // DISCRIMINATOR defaults to 'omeganetworkscan', the value the context requires for the
            // base scan type. A row inserted without it is read back as OmegaNetworkScanTable,
            // while a row holding 'omeganetworkscanip' loads as OmegaNetworkScanIPTable. BUNDLED
            // defaults to 0, so leaving it out stores false.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_NETWORK_SCAN](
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
	[DISCRIMINATOR] [nvarchar](128) NOT NULL DEFAULT 'omeganetworkscan',
	[NAME] [nvarchar](256) NOT NULL,
	[RUN_ON_ENGINES] [ntext] NULL,
	[BUNDLED] [bit] NOT NULL DEFAULT 0,
	[ROWVERSION] [timestamp] NULL
)
"
                ,
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_NETWORK_SCAN] ON [VALNEVO_OMEGA_NETWORK_SCAN] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
