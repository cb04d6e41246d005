using System.Data.Entity;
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

            modelBuilder.ComplexType<record_header>().Property(c => c.create_time_utc).HasColumnName("CREATE_TIME_UTC");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_user).HasColumnName("CREATE_USER");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_machine).HasColumnName("CREATE_MACHINE");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_domain).HasColumnName("CREATE_DOMAIN");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_time_utc).HasColumnName("MODIFY_TIME_UTC");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_user).HasColumnName("MODIFY_USER");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_machine).HasColumnName("MODIFY_MACHINE");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_domain).HasColumnName("MODIFY_DOMAIN");
            modelBuilder.ComplexType<record_header>().Property(c => c.md5_checksum).HasColumnName("MD5_CHECKSUM");
            modelBuilder.ComplexType<record_lock>().Property(c => c.status).HasColumnName("LOCK_STATUS");
            modelBuilder.ComplexType<record_lock>().Property(c => c.component).HasColumnName("LOCK_COMPONENT");
            modelBuilder.ComplexType<record_lock>().Property(c => c.user_type).HasColumnName("LOCK_USER_TYPE");
            modelBuilder.ComplexType<record_lock>().Property(c => c.user).HasColumnName("LOCK_USER");
            modelBuilder.ComplexType<record_lock>().Property(c => c.domain).HasColumnName("LOCK_DOMAIN");
            modelBuilder.ComplexType<record_lock>().Property(c => c.machine).HasColumnName("LOCK_MACHINE");
            modelBuilder.ComplexType<record_lock>().Property(c => c.module).HasColumnName("LOCK_MODULE");
            modelBuilder.ComplexType<record_lock>().Property(c => c.process_id).HasColumnName("LOCK_PROCESS_ID");
            modelBuilder.ComplexType<record_lock>().Property(c => c.thread_id).HasColumnName("LOCK_THREAD_ID");
            modelBuilder.ComplexType<record_lock>().Property(c => c.lock_time_utc).HasColumnName("LOCK_TIME_UTC");

            modelBuilder.Entity<CalendarTable>().ToTable("VALNEVO_CALENDAR").HasKey(c => c.uuid);
            modelBuilder.Entity<HolidayTable>().ToTable("VALNEVO_HOLIDAY").HasKey(c => c.uuid);
        }
    }
}
