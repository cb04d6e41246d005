using System.Data.Entity;
using RalriTor;
using CAL_DATA.Models;

namespace CAL_DB_SQLITE
{
    /// <summary>
    /// The Pelvatra Calendar tables of a SQLite database.
    /// </summary>
    [DbConfigurationType(@"RalriTor.SqliteDbConfiguration, RalriTor")]
    public class CAL_DataContext : global::CAL_DATA.CAL_DataContext
    {
        public CAL_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // Only the Prepare*Table classes create the schema; Entity Framework never does.
            Database.SetInitializer<CAL_DataContext>(null);
        }

        /// <summary>
        /// Maps every entity onto its SQLite table. A property takes the column of its own name
        /// (SQLite compares names without case), so only other names are given.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.MapRecordColumns(true);

            modelBuilder.Entity<CalendarTable>().ToTable("VALNEVO_CALENDAR").HasKey(c => c.uuid);
            modelBuilder.Entity<HolidayTable>().ToTable("VALNEVO_HOLIDAY").HasKey(c => c.uuid);
        }
    }
}
