/*
 * Declares the schema for VALNEVO_OMEGA_WORKFLOW_AUDIT, the parent of
 * VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT, so this script must run before that one. GetCreationScript
 * returns the table statement followed by a non-unique index on WORKFLOW.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareWorkflowAuditTable : 
                        PrepareSqlTables
    {
                
        public PrepareWorkflowAuditTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_WORKFLOW_AUDIT" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( WorkflowAuditTable ).Name;
        }
        
        protected override string[] GetCreationScript()
        {
            // START_TIME_UTC and END_TIME_UTC may be NULL. STATUS is a required string of up to
            // 256 characters rather than a bit.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[WORKFLOW] [nvarchar](256) NOT NULL,
	[JOB_NUMBER] [int] NULL,
	[GENERATOR] [nvarchar](256) NULL,
	[START_TIME_UTC] [datetime] NULL,
	[END_TIME_UTC] [datetime] NULL,
	[STATUS] [nvarchar](256) NOT NULL,
	[NOTIFICATIONS] [ntext] NULL,
	[WARNINGS_AND_ERRORS] [ntext] NULL,
	[TASK_LOG] [ntext] NULL
)
",
@"
CREATE INDEX [IX_WORKFLOW_6943842E-7C1A-457C-A32F-D400CCB9E823] ON [VALNEVO_OMEGA_WORKFLOW_AUDIT] ([WORKFLOW] ASC)
",


            }.ToArray();
        }

    }
}
