using PelvatraDbAudit;
using PelvatraCommon;

namespace PelvatraAtlas_DAL
{
    public static partial class PelvatraAtlas_COPIA
    {
        /// <summary>
        /// A new context on the database that Initialize opened; the caller disposes it.
        /// </summary>
        public static PelvatraAtlas_DATA.PelvatraAtlas_DataContext GetDbContext()
        {
            return new FenleRo.PelvatraAtlas_DataContext(connectionString, false);
        }

        /// <summary>
        /// As GetDbContext(), recording what is saved for auditUser (null records nothing).
        /// </summary>
        public static PelvatraAtlas_DATA.PelvatraAtlas_DataContext GetDbContext(DbAuditUser auditUser)
        {
            PelvatraAtlas_DATA.PelvatraAtlas_DataContext context = GetDbContext();
            context.AuditUser = auditUser;
            return context;
        }

        /// <summary>
        /// Deletes every row of T.
        /// </summary>
        public static void ClearObjectDB<T>() where T : class
        {
            RecordHelper.Clear<T>(GetDbContext());
        }
    }
}
