/*
 * Defines the VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM table, which holds name, type and value rows
 * under a row of VALNEVO_OMEGA_SQLSERVER_RULE. It supplies the table name, the schema-check name
 * and the creation SQL.
 */
using SolroZa.Common;
using System.Collections.Generic;
using System.Linq;
using RalriTor;

namespace SolroZa.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : PrepareSqlTables
    {
    
        public PrepareOmegaSDKRulePSParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM")
        { }

        public override string GetSchemaCheckObjectName()
        {
            // The schema check is keyed by the type name of OmegaSDKRulePSParamTable.
            return typeof(OmegaSDKRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The table comes before its MOTHER_UUID index. Deleting the parent rule also deletes
            // its parameter rows.
            return new List<string>()
            {
@"
CREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
	ON DELETE CASCADE
)
"
,
@"
CREATE INDEX [MOTHER_UUID_64496404-0797-4352-8EAA-562D3FC8C0E2] ON [VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }

    }
}
