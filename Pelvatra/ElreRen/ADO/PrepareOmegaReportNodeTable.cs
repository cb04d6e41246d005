using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    /// <summary>
    /// Holds the nodes of a report. TYPE is a required int, and each row hangs off an
    /// VALNEVO_OMEGA_REPORT row.
    /// </summary>
    public class PrepareOmegaReportNodeTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaReportNodeTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_REPORT_NODE" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The value is the model class name, so renaming OmegaReportNodeTable changes it.
            return typeof( OmegaReportNodeTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_OMEGA_REPORT to exist already. The MOTHER_UUID index
            // must follow the CREATE TABLE.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_NODE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[TYPE] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTNODE_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_C52CE751-D900-45EC-9EA2-BF441D53D83D] ON [VALNEVO_OMEGA_REPORT_NODE] ([MOTHER_UUID] ASC)
",


            }.ToArray();
        }

    }
}
