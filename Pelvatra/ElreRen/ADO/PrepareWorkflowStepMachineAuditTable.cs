/*
 * Describes the SQL table that holds one audit row per machine within a workflow step audit,
 * giving the base preparer a two-statement creation script and the model type name used for its
 * schema check.
 */
using RalriTor;
using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareWorkflowStepMachineAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepMachineAuditTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT")
        {
        }

        protected override string[] GetCreationScript()
        {
            // The table statement must come before the index that targets it; its foreign key also
            // needs VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT to exist already, and cascade delete removes
            // a step's machine rows with it.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MACHINE] [nvarchar](256) NULL,
	[ACTION] [nvarchar](256) NULL,
	[STATUS] [nvarchar](256) NULL,
	[START_TIME_UTC] [datetime] NULL,
	[END_TIME_UTC] [datetime] NULL,
	[SUMMARY] [ntext] NULL,

	CONSTRAINT [FK_BRIBELIA_WORKFLOWSTEPMACHINEAUDIT_WORKFLOWSTEPAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ([UUID])
	ON DELETE CASCADE
)
",

                @"
CREATE INDEX [MOTHER_UUID_60C1D7FC-268D-4A11-B73B-5FDD6079BC26] ON [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepMachineAuditTable).Name;
        }
    }
}
