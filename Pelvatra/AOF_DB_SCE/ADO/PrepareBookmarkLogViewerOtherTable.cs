/*
 * Supplies the SQL Server creation script for rows of name, value and match options that belong to
 * a console bookmark row. It passes its connection string and table name to the PrepareSqlTables
 * base. The script's three statements build the table, tie MOTHER_UUID to a bookmark UUID, and
 * index MOTHER_UUID.
 */
using AOF_DATA.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareBookmarkLogViewerOtherTable : PrepareSqlTables
    {
        public PrepareBookmarkLogViewerOtherTable(string connectionString)
            : base(connectionString, null, "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(BookmarkLogViewerOtherTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key names the bookmark table, so that table must already exist when this
            // ALTER runs. Because of ON DELETE CASCADE, deleting a bookmark also removes its rows
            // here.
            return new List<string>(){
@"
CREATE TABLE [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[CONDITION] [int] NOT NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[MATCH_WHOLE_WORDS] [bit] NOT NULL
)
",
@"
ALTER TABLE [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] ADD CONSTRAINT [FK_AOF_BOOKMARKLOGVIEWEROTHER_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] ([MOTHER_UUID] ASC)
"
}.ToArray();
        }
    }
}
