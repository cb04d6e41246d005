/*
 * Declares the schema for VALNEVO_OMEGA_REPORT_GROUP_ITEM, which holds NAME and RANK entries under
 * a parent row in VALNEVO_OMEGA_REPORT_GROUP. GetCreationScript returns the table statement
 * followed by the MOTHER_UUID index, and GetSchemaCheckObjectName returns the
 * OmegaReportGroupItemTable type name.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareOmegaReportGroupItemTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaReportGroupItemTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_REPORT_GROUP_ITEM" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( OmegaReportGroupItemTable ).Name;
        }
        
        /// <summary>
        /// NAME is plain nvarchar data with no foreign key, so the schema does not check that it
        /// matches any other row. Neither NAME nor RANK is unique within a group.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The foreign key targets VALNEVO_OMEGA_REPORT_GROUP, which must exist first. Deleting
            // a group removes its items through the cascade.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_GROUP_ITEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTGROUPITEM_OMEGAREPORTGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT_GROUP] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_5DC3DB2E-6E5E-4212-B598-FA7B02B5525A] ON [VALNEVO_OMEGA_REPORT_GROUP_ITEM] ([MOTHER_UUID] ASC)
",


            }.ToArray();
        }

    }
}
