/*
 * Builds the script for a table that attaches comments, keyed by event identifier, to a parent
 * rule row. The table and its rows are tied to the rule the same way as the parameter table, with
 * a cascading foreign key and an index on MOTHER_UUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalriTor;
using PelvatraComplianceAutomator_DATA.Models;
using SydaLin.Common;

namespace SydaLin.ADO
{
   public class PrepareOmegaSDKRuleWindowsEventLogCommentTable : PrepareSqlTables
   {
      #region Methods.Private.Constructors

      /// <summary>
      /// Passes no schema, only the fixed table name, to the base class.
      /// </summary>
      public PrepareOmegaSDKRuleWindowsEventLogCommentTable(string connectionString)
         : base(connectionString, null, "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT")
      {
      }

      #endregion

      #region Methods.Private.CheckTable

      public override string GetSchemaCheckObjectName()
      {
         // The fully qualified name selects the model type from
         // PelvatraComplianceAutomator_DATA.Models. Its short name keys the schema check.
         return typeof(PelvatraComplianceAutomator_DATA.Models.OmegaSDKRuleWindowsEventLogCommentTable).Name;
      }

      #endregion

      #region Methods.Private.CreateTable

      protected override string[] GetCreationScript()
      {
         List<string> script = new List<string>();

         // EVENT_ID is stored as text rather than a number, and both value columns are capped at
         // 256 characters.
         script.Add(@"
CREATE TABLE [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EVENT_ID] [nvarchar](256) NULL,
	[COMMENT] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTCOMPLIANCEAUTOMATOR_OMEGASDKRULEWINDOWSEVENTLOGCOMMENT_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_COMPLIANCE_RULE] ([UUID])
	ON DELETE CASCADE
)
");
         // This statement must run after CREATE TABLE, which creates the table it indexes.
         script.Add(@"
CREATE INDEX [MOTHER_UUID_20F08B64-2997-4824-A39B-400C4F6F9A4D] ON [VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT] ([MOTHER_UUID] ASC)
");

         return script.ToArray();
      }

      #endregion
   }
}
