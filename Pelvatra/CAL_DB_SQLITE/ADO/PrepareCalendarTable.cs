/*
 * Supplies the setup details for the VALNEVO_CALENDAR table to the shared table-preparation base:
 * the table name, the model type name used for schema checks, and the SQL that creates the table
 * and its name index.
 */
using CAL_DATA.Models;
using CAL_DB_SQLITE.Common;
using System.Collections.Generic;

namespace CAL_DB_SQLITE.ADO
{
    public class PrepareCalendarTable : PrepareSqlTables
    {
        /// <summary>
        /// Passes a null schema, so the table is addressed by its bare name VALNEVO_CALENDAR.
        /// </summary>
        public PrepareCalendarTable(string connectionString) : base(connectionString, null, "VALNEVO_CALENDAR")
        {
        }

        /// <summary>
        /// Returns the short type name of the CalendarTable model without its namespace, that is,
        /// the string "CalendarTable".
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(CalendarTable).Name;
        }

        /// <summary>
        /// Returns two statements: the CREATE TABLE, then a unique index on NAME that makes
        /// inserting a second calendar with the same name fail; the index references the table, so
        /// it comes second.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // The bracketed SQL Server style type names are accepted by SQLite, which derives each
            // column's type affinity from the declared name.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_CALENDAR](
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
	[BASE_OPTION] [int] NOT NULL,
	[MONTH] [int] NOT NULL,
	[DAY] [int] NOT NULL,
	[YEAR] [int] NULL,
	[DAY_INTERVAL] [int] NOT NULL,
	[START_DATE_TIME] [datetime] NULL,
	[SUNDAY] [bit] NOT NULL,
	[MONDAY] [bit] NOT NULL,
	[TUESDAY] [bit] NOT NULL,
	[WEDNESDAY] [bit] NOT NULL,
	[THURSDAY] [bit] NOT NULL,
	[FRIDAY] [bit] NOT NULL,
	[SATURDAY] [bit] NOT NULL,
	[MONTHLY_OPTION] [int] NOT NULL,
	[MONTH_DATE] [int] NOT NULL,
	[MONTH_WEEKDAY] [int] NOT NULL,
	[MONTH_WEEKDAY_NUMBER] [int] NOT NULL,
	[JANUARY] [bit] NOT NULL,
	[FEBRUARY] [bit] NOT NULL,
	[MARCH] [bit] NOT NULL,
	[APRIL] [bit] NOT NULL,
	[MAY] [bit] NOT NULL,
	[JUNE] [bit] NOT NULL,
	[JULY] [bit] NOT NULL,
	[AUGUST] [bit] NOT NULL,
	[SEPTEMBER] [bit] NOT NULL,
	[OCTOBER] [bit] NOT NULL,
	[NOVEMBER] [bit] NOT NULL,
	[DECEMBER] [bit] NOT NULL,
	[PS_SCRIPT] [ntext] NULL,
	[OTHER_CALENDARS] [ntext] NULL,
	[EXCLUDE_CALENDARS] [ntext] NULL,
	[EXCLUDE] [bit] NOT NULL,
	[HOLIDAY_OPTION] [int] NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",

                @"
CREATE UNIQUE INDEX [IX_NAME_03AE73D3-786D-4BFA-8BBD-54ED8AC81E4D] ON [VALNEVO_CALENDAR] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
