/*
 * Supplies the creation scripts for a watermark table that holds one last-data-point text per
 * policy, and the model type name for the structure check.
 */
using System.Data.SqlClient;
using RalriTor;
using log4net;

using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;
using System.Collections.Generic;

namespace SolvaTia.ADO
{
    #region Prepare WaterMark Table

    /// <summary>
    /// a Class returning the scripts to create WaterMarkTable
    /// </summary>
    public class PrepareWaterMarkTable : PrepareSqlTables
    {
        public PrepareWaterMarkTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_WATERMARK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WaterMarkTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index on POLICY_UUID allows at most one row per policy. Unlike the
            // parameter table there is no foreign key, so removing a policy leaves its row in
            // place.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_WATERMARK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[POLICY_UUID] [uniqueidentifier] NOT NULL,
	[LAST_DATA_POINT] [ntext] NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_POLICY_074863AB-7D43-43E2-A246-36ADD9E81492] ON [VALNEVO_SIEM_WATERMARK] ([POLICY_UUID] ASC)
"
            }.ToArray();
        }

    }
    #endregion

}
