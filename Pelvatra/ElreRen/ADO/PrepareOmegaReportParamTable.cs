using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    /// <summary>
    /// Holds the named parameters of a report. Each row belongs to one VALNEVO_OMEGA_REPORT row
    /// through MOTHER_UUID, so that table must exist before this script runs.
    /// </summary>
    public class PrepareOmegaReportParamTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaReportParamTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_REPORT_PARAM" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The value is the model class name, so renaming OmegaReportParamTable changes this
            // string.
            return typeof( OmegaReportParamTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // The table script comes before the index script because the index refers to the
            // table. Deleting a report deletes its parameters through the cascade.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[TYPE] [nvarchar](16) NULL,
	[VALUE] [ntext] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPARAM_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_56F0F002-76E3-4EAE-B7AE-E35DD858C561] ON [VALNEVO_OMEGA_REPORT_PARAM] ([MOTHER_UUID] ASC)
",


            }.ToArray();
        }

    }
}
