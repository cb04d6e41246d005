/*
 * Declares the schema for VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT, whose rows are keyed by STEP under a
 * run recorded in VALNEVO_OMEGA_WORKFLOW_AUDIT. The constructor passes the table name to
 * PrepareSqlTables, GetSchemaCheckObjectName returns the WorkflowStepAuditTable type name, and
 * GetCreationScript returns the table statement and a MOTHER_UUID index.
 */
using System.Collections.Generic;
using PelvatraOmega_DATA.Models;
using ElreRen.Common;


namespace ElreRen.ADO
{
    public class PrepareWorkflowStepAuditTable : 
                        PrepareSqlTables
    {
                
        public PrepareWorkflowStepAuditTable(string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT" )
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof( WorkflowStepAuditTable ).Name;
        }
        
        /// <summary>
        /// STEP, SUCCESS and FAILURE are required ints. STEP is not unique within a run, so the
        /// schema allows repeated step numbers.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_OMEGA_WORKFLOW_AUDIT to exist first. Step rows are
            // deleted with their run through the cascade.
            return new List<string> {

@"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[STEP] [int] NOT NULL,
	[STATUS] [nvarchar](256) NULL,
	[LOGIC] [nvarchar](256) NULL,
	[SUCCESS] [int] NOT NULL,
	[FAILURE] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPAUDIT_WORKFLOWAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW_AUDIT] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_005031C7-7B8F-4018-B766-4CE788B0F0B1] ON [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ([MOTHER_UUID] ASC)
",


            }.ToArray();
        }

    }
}
