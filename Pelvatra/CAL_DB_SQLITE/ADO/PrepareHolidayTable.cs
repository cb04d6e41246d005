/*
 * Supplies the setup details for the VALNEVO_HOLIDAY table: its name, the model type name used for
 * schema checks, and the SQL that creates the table and a unique index on its names.
 */
using CAL_DATA.Models;
using CAL_DB_SQLITE.Common;
using System.Collections.Generic;

namespace CAL_DB_SQLITE.ADO
{
    public class PrepareHolidayTable : PrepareSqlTables
    {
        /// <summary>
        /// A null schema is passed, leaving the table addressed by its bare name.
        /// </summary>
        public PrepareHolidayTable(string connectionString) : base(connectionString, null, "VALNEVO_HOLIDAY")
        {
        }

        /// <summary>
        /// Yields "HolidayTable", the model type's short name without its namespace.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(HolidayTable).Name;
        }

        /// <summary>
        /// Same layout as the calendar script: the shared create, modify, lock and checksum
        /// columns, then holiday fields; the unique NAME index follows the table it references, so
        /// inserting a duplicate holiday name fails.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_HOLIDAY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[HOLIDAY_OPTION] [int] NOT NULL,
	[MONTH] [int] NOT NULL,
	[DAY] [int] NOT NULL,
	[YEAR] [int] NULL,
	[MONTH_WEEKDAY] [int] NOT NULL,
	[MONTH_WEEKDAY_NUMBER] [int] NOT NULL,
	[MONTH_OF_WEEKDAY] [int] NOT NULL,
	[PS_SCRIPT] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",

                @"
CREATE UNIQUE INDEX [IX_NAME_474A7E4B-1EBD-4F67-A655-0FBC38490331] ON [VALNEVO_HOLIDAY] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
