using System.Data.SqlClient;
using RalriTor;
using log4net;

using PelvatraSIEM_DATA.Models;
using SolvaTia.Common;
using System.Collections.Generic;

namespace SolvaTia.ADO
{
    #region Prepare Perf Mother Table

    /// <summary>
    /// A class returning the scripts to create PERF_VALUE_MOTHER table
    /// </summary>
    public class PreparePerfValueTable : PrepareSqlTables
    {
        /// <summary>
        /// This is the parent table for daily performance summaries, so it must exist before
        /// VALNEVO_SIEM_PERF_DAY_VALUE is created.
        /// </summary>
        public PreparePerfValueTable(string connectionString)
            : base(connectionString, null, "VALNEVO_SIEM_PERF_VALUE_MOTHER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfValueTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // A row identifies one counter series by machine, object, counter and optional
            // instance; only MACHINE is indexed, and nothing enforces uniqueness of the series.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_SIEM_PERF_VALUE_MOTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL
)
",
                @"
CREATE INDEX [IX_NAME_68EC3FDF-CB7F-4D20-8481-771756A4AC38] ON [VALNEVO_SIEM_PERF_VALUE_MOTHER] ([MACHINE] ASC)
"
            }.ToArray();
        }
    }
    #endregion
}
