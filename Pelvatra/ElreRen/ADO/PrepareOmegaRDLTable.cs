using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    /// <summary>
    /// Its table name uses the PELVATRA_ prefix, not VALNEVO_ like the others here. The table has no
    /// foreign keys, so it can be created in any order.
    /// </summary>
    public class PrepareOmegaRDLTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaRDLTable(string connectionString)
            : base( connectionString, null, "PELVATRA_OMEGA_RDL" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The value is the model class name, so renaming OmegaRDLTable changes it.
            return typeof( OmegaRDLTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // The unique index on NAME rejects a second row with the same name. MD5_CHECKSUM is
            // limited to 32 characters, which is the length of an MD5 hex string.
            return new List<string> {

@"
CREATE TABLE [PELVATRA_OMEGA_RDL](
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
	[RDL] [ntext] NULL,
	[BUILT_IN] [bit] NOT NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME_1C8B68B4-9443-4099-9542-5B831B48EFF7] ON [PELVATRA_OMEGA_RDL] ([NAME] ASC)
",


            }.ToArray();
        }

    }
}
