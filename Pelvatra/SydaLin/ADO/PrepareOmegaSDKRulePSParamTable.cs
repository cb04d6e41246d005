/*
 * Builds the SQL Server script for a table of named, typed parameter values that belong to a
 * parent rule row, so that deleting the rule also deletes its parameters. The base class receives
 * the table name, and the script is returned as separate statements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalriTor;
using SydaLin.Common;

namespace SydaLin.ADO
{
   public class PrepareOmegaSDKRulePSParamTable : PrepareSqlTables
   {
      #region Methods.Private.Constructors

      /// <summary>
      /// Passes no schema, only the fixed table name, to the base class.
      /// </summary>
      public PrepareOmegaSDKRulePSParamTable(string connectionString)
         : base(connectionString, null, "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM")
      {
      }

      #endregion

      #region Methods.Private.CheckTable

      public override string GetSchemaCheckObjectName()
      {
         // The schema check is keyed by the short name of the RalriTor model type, not by the SQL
         // table name.
         return typeof(RalriTor.OmegaSDKRulePSParamTable).Name;
      }

      #endregion

      #region Methods.Private.CreateTable

      protected override string[] GetCreationScript()
      {
         List<string> script = new List<string>();

         script.Add(@"
CREATE TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])
	ON DELETE CASCADE
)
");
         // This statement must follow CREATE TABLE because it names that table. The index speeds
         // lookups of parameters by parent rule.
         script.Add(@"
CREATE INDEX [MOTHER_UUID_BAA9E7B4-7094-4267-904B-9E6384F95D21] ON [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
");

         return script.ToArray();
      }

      #endregion
   }
}
