/*
 * Declares the schema for VALNEVO_PENDING_UPDATE, a standalone table with no foreign keys.
 * GetCreationScript returns the table statement and an index on MACHINE, and
 * GetSchemaCheckObjectName returns the PendingUpdateTable type name.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PreparePendingUpdateTable : 
                        PrepareSqlTables
    {
                
        public PreparePendingUpdateTable(string connectionString)
            : base( connectionString, null, "VALNEVO_PENDING_UPDATE" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( PendingUpdateTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // The MACHINE index is not unique, so a machine can have many rows. Nothing stops two
            // rows from sharing the same MACHINE and TITLE.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_PENDING_UPDATE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[QUERY_TIME_UTC] [datetime] NULL,
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime] NULL,
	[OPTIONAL] [bit] NOT NULL
)
",
@"
CREATE INDEX [IX_MACHINE_2062E20A-C490-4EE9-A01F-3C17AEB8FD6D] ON [VALNEVO_PENDING_UPDATE] ([MACHINE] ASC)
",


            }.ToArray();
        }

    }
}
