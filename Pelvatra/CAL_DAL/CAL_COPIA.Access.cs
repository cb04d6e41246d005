using PelvatraCommon;

namespace CAL_DAL
{
    public static partial class CAL_COPIA
    {
        /// <summary>
        /// A new context on the database that Initialize opened; the caller disposes it.
        /// </summary>
        public static CAL_DATA.CAL_DataContext GetDbContext()
        {
            return new CAL_DB_SQLITE.CAL_DataContext(connectionString, false);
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
