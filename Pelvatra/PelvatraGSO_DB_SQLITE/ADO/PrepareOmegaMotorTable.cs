/*
 * Supplies the SQLite statements for the generators table: the common record columns, path, share,
 * sizing, status, time zone and location fields, and a unique index on NAME so each generator name
 * appears once.
 */
using System.Collections.Generic;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DB_SQLITE.Common;

namespace PelvatraGSO_DB_SQLITE.ADO
{
    /// <summary>
    /// Creates the SQLite table of the Primary Generators of the pool, one row per generator name.
    /// </summary>
    public class PrepareOmegaMotorTable : PrepareSqlTables
    {
        /// <summary>
        /// The table is VALNEVO_OMEGA_ENGINE while the model is OmegaMotorTable; both names must
        /// match the SQLite context's mapping.
        /// </summary>
        public PrepareOmegaMotorTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaMotorTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // WEIGHT, STATUS, TZ_BIAS and the bit columns take their stated defaults only for
            // inserts that leave those columns out; HEARTBEAT, CORE and MEMORY are nullable, so a
            // generator may have no recorded heartbeat or size.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_ENGINE](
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
	[NETBIOS] [nvarchar](256) NULL,
	[CLUSTER] [nvarchar](256) NULL,
	[HOME_PATH] [nvarchar](512) NULL,
	[AAM_HOME_PATH] [nvarchar](512) NULL,
	[AOF_HOME_PATH] [nvarchar](512) NULL,
	[CORE] [int] NULL,
	[MEMORY] [int] NULL,
	[HEARTBEAT] [datetime] NULL,
	[SHARE] [nvarchar](256) NULL,
	[AAM_SHARE] [nvarchar](256) NULL,
	[AOF_SHARE] [nvarchar](256) NULL,
	[VERSION] [nvarchar](64) NULL,
	[WEIGHT] [int] NOT NULL DEFAULT 100,
	[STATUS] [int] NOT NULL DEFAULT 0,
	[RUNNING] [bit] NOT NULL DEFAULT 0,
	[ACTIVE] [bit] NOT NULL DEFAULT 0,
	[TZ] [nvarchar](256) NULL,
	[USE_DST] [bit] NOT NULL DEFAULT 0,
	[TZ_BIAS] [int] NOT NULL DEFAULT 0,
	[LOCATION] [nvarchar](256) NULL,
	[DR_BACKUP_ENGINE] [bit] NOT NULL DEFAULT 0
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME_VALNEVO_OMEGA_ENGINE] ON [VALNEVO_OMEGA_ENGINE] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
