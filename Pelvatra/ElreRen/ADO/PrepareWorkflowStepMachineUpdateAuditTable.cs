/*
 * Describes the SQL table of update entries recorded under a machine audit row, supplying its
 * creation script and the model type name for the schema check, the same way as the machine audit
 * preparer.
 */
using RalriTor;
using ElreRen.Common;
using PelvatraOmega_DATA.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareWorkflowStepMachineUpdateAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepMachineUpdateAuditTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT")
        {
        }

        protected override string[] GetCreationScript()
        {
            // Each row's MOTHER_UUID points at VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT, so that table
            // must be created first; with both cascades, deleting a step audit row also clears its
            // machines' update rows.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[REVISION] [nvarchar](256) NULL,
	[ID] [nvarchar](256) NULL,
	[RESULT_CODE] [int] NULL,
	[STATUS] [nvarchar](256) NULL,

	CONSTRAINT [FK_BRIBELIA_WORKFLOWSTEPMACHINEUPDATEAUDIT_WORKFLOWSTEPMACHINEAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_DE7BC288-3832-467B-9CEB-BFBA26FA6D31] ON [VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepMachineUpdateAuditTable).Name;
        }
    }
}
