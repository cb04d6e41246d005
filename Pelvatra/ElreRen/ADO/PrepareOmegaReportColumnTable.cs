/*
 * Declares the schema for VALNEVO_OMEGA_REPORT_COLUMN, whose rows are children of
 * VALNEVO_OMEGA_REPORT linked by MOTHER_UUID. Because of ON DELETE CASCADE, removing a report
 * removes its columns. The constructor gives the table name to PrepareSqlTables, and
 * GetCreationScript returns the table statement and an index on MOTHER_UUID.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareOmegaReportColumnTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaReportColumnTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_REPORT_COLUMN" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( OmegaReportColumnTable ).Name;
        }
        
        /// <summary>
        /// RANK is a required int, but nothing makes it unique per report, so two columns of one
        /// report can share a rank. THRESHOLD_VALUE is NOT NULL, while THRESHOLD_LESS_THAN may be
        /// NULL.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The index must come after the table. The foreign key needs VALNEVO_OMEGA_REPORT to
            // exist first.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_COLUMN](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[HIDE] [bit] NOT NULL,
	[REMOVE_HTML_TAG] [bit] NOT NULL,
	[COLUMN_HEADER_TEXT] [nvarchar](256) NULL,
	[WIDTH] [float] NULL,
	[COLUMN_DISPLAY_FORMAT] [nvarchar](256) NULL,
	[THRESHOLD_LESS_THAN] [bit] NULL,
	[THRESHOLD_VALUE] [float] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTCOLUMN_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_EF03D879-4FE3-450D-82B4-1784D350D659] ON [VALNEVO_OMEGA_REPORT_COLUMN] ([MOTHER_UUID] ASC)
",


            }.ToArray();
        }

    }
}
