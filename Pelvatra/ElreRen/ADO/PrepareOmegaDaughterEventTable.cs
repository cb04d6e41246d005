/*
 * Declares the schema for VALNEVO_OMEGA_DAUGHTER_EVENT, the parent that
 * VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD references, so this script must run before the keyword
 * table's. GetCreationScript returns the table statement followed by a non-unique index on
 * MACHINE.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareOmegaDaughterEventTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaDaughterEventTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_DAUGHTER_EVENT" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( OmegaDaughterEventTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // EVENT_TIME_UTC and FIRE_INDIVIDUAL are NOT NULL and have no defaults, so every
            // insert must supply both.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_DAUGHTER_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime] NOT NULL,
	[FIRE_INDIVIDUAL] [bit] NOT NULL
)
",
@"
CREATE INDEX [IX_NAME_19E14270-B540-4CEE-8776-8A6906B03E51] ON [VALNEVO_OMEGA_DAUGHTER_EVENT] ([MACHINE] ASC)
",


            }.ToArray();
        }

    }
}
