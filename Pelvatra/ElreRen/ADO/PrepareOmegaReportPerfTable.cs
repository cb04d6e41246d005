/*
 * Declares the schema for VALNEVO_OMEGA_REPORT_PERF_OBJECT, whose rows hang off
 * VALNEVO_OMEGA_REPORT through MOTHER_UUID and are removed with their report by ON DELETE CASCADE.
 * GetCreationScript returns the table statement and the MOTHER_UUID index, and the report table
 * must exist before it runs.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareOmegaReportPerfTable : 
                        PrepareSqlTables
    {
                
        public PrepareOmegaReportPerfTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_REPORT_PERF_OBJECT" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( OmegaReportPerfTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // PERF_OBJECT and PERF_COUNTER are required, while PERF_INSTANCE may be NULL.
            // FILTER_UPPER is a nullable bit, so it has three states: NULL, 0 and 1.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_PERF_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PERF_OBJECT] [nvarchar](256) NOT NULL,
	[PERF_COUNTER] [nvarchar](256) NOT NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[USE_REGEX] [bit] NOT NULL,
	[EXCLUDED] [bit] NOT NULL,
	[SCALE] [int] NULL,
	[THRESHOLD] [int] NULL,
	[FILTER_UPPER] [bit] NULL,
	[FILTER_VALUE] [int] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPERF_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_E2B6D886-7545-4138-AC26-8221372D21EE] ON [VALNEVO_OMEGA_REPORT_PERF_OBJECT] ([MOTHER_UUID] ASC)
",


            }.ToArray();
        }

    }
}
