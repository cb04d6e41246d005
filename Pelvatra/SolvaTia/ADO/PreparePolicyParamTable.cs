using System.Collections.Generic;
using System.Data.SqlClient;
using RalriTor;
using SolvaTia.Common;
using PelvatraSIEM_DATA.Models;
using log4net;

namespace SolvaTia.ADO
{
    /// <summary>
    /// a Class returning the scripts to create POLICY_PARAM table
    /// </summary>
    public class PreparePolicyParamTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name must match the one the parameter foreign key references, so this table
        /// has to be prepared after VALNEVO_SIEM_POLICY.
        /// </summary>
        public PreparePolicyParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_POLICY_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PolicyParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ON DELETE CASCADE removes a policy's parameters when the policy row is deleted; the
            // MOTHER_UUID index serves that lookup and per-policy reads.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_POLICY_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[VALUE] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTSIEM_POLICYPARAM_POLICY_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_SIEM_POLICY] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_9BDB9947-1EAE-48BF-A463-DF0EF30CB0DA] ON [VALNEVO_SIEM_POLICY_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
