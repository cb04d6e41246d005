/*
 * Gives the members of the record_header and record_lock complex types fixed upper-case column
 * names, so every entity that embeds them stores them under the same columns.
 */
using System.Data.Entity;

namespace RalriTor
{
    /// <summary>
    /// MapRecordColumns extends DbModelBuilder, so it is called as
    /// modelBuilder.MapRecordColumns(flag) while a model is being configured.
    /// </summary>
    public static class RecordColumns
    {
        /// <summary>
        /// Maps the record_header members (and the record_lock ones, with the LOCK_ prefix) onto
        /// the columns of the row that holds them.
        /// </summary>
        public static void MapRecordColumns(this DbModelBuilder modelBuilder, bool bRecordLock)
        {
            // A ComplexType configuration applies to every entity that embeds the type, so one
            // call per member is enough. Without it, EF6 would name the column after the complex
            // property, e.g. record_header_create_time_utc instead of CREATE_TIME_UTC.
            modelBuilder.ComplexType<record_header>().Property(c => c.create_time_utc).HasColumnName("CREATE_TIME_UTC");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_user).HasColumnName("CREATE_USER");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_machine).HasColumnName("CREATE_MACHINE");
            modelBuilder.ComplexType<record_header>().Property(c => c.create_domain).HasColumnName("CREATE_DOMAIN");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_time_utc).HasColumnName("MODIFY_TIME_UTC");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_user).HasColumnName("MODIFY_USER");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_machine).HasColumnName("MODIFY_MACHINE");
            modelBuilder.ComplexType<record_header>().Property(c => c.modify_domain).HasColumnName("MODIFY_DOMAIN");
            modelBuilder.ComplexType<record_header>().Property(c => c.md5_checksum).HasColumnName("MD5_CHECKSUM");
            // When bRecordLock is false the method stops here, and record_lock members get no
            // explicit names, so EF's default naming applies to any model that still embeds them.
            if (!bRecordLock)
                return;
            // Each lock member gets the LOCK_ prefix, e.g. user becomes LOCK_USER, which keeps it
            // apart from the header's CREATE_USER and MODIFY_USER in the same row.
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
        }
    }
}
