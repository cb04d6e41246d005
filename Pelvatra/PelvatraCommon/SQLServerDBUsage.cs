using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using log4net;

namespace PelvatraCommon
{
    public class DriveUsageInfo
    {
        public char DriveName { get; set; }
        public long FreeSpaceMB { get; set; }
        public long DriveSpaceMB { get; set; }
    }

    /// <summary>
    /// Space and version facts of the product's SQL Server database. Each call returns false when
    /// the facts could not be read.
    /// </summary>
    public static class SQLServerDBUsage
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// sqlVersionValid is false for versions before SQL Server 2008 R2 (10.50).
        /// </summary>
        public static bool GetSqlVersion(string connectionString, out string sqlVersion, out bool sqlVersionValid)
        {
            sqlVersion = null;
            sqlVersionValid = false;
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand("SELECT CONVERT(nvarchar(128), SERVERPROPERTY('ProductVersion'))", conn))
                {
                    conn.Open();
                    // A DBNull result becomes null, and this method then returns false.
                    sqlVersion = cmd.ExecuteScalar() as string;
                }

                Version version;
                // "10.50.1600.1" is valid and "10.0.5500.0" is not. A text that does not parse is
                // counted as not valid.
                sqlVersionValid = Version.TryParse(sqlVersion, out version) && version >= new Version(10, 50);
                // True whenever a version text came back, even one too old or unparsable.
                return sqlVersion != null;
            }
            catch (Exception ex)
            {
                log.DebugFormat("Could not read SQL Server version: {0}", ex.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// unlimitedGrowth is true when a file of the database may grow without a maximum size;
        /// diskNames are the drive letters holding the database files.
        /// </summary>
        public static bool UseUnlimitedGrowth(string connectionString, out bool unlimitedGrowth, out List<char> diskNames)
        {
            unlimitedGrowth = false;
            diskNames = new List<char>();
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand("SELECT physical_name, max_size, growth FROM sys.database_files", conn))
                {
                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string physicalName = reader.GetString(0);
                            // max_size -1 means no size limit, but only a file with nonzero growth
                            // can actually grow.
                            if ((int)reader["max_size"] == -1 && (int)reader["growth"] != 0)
                                unlimitedGrowth = true;

                            // Only paths such as "D:\..." add a drive. Each letter is listed once,
                            // in uppercase.
                            char drive = char.ToUpper(physicalName[0]);
                            if (physicalName.Length > 1 && physicalName[1] == ':' && diskNames.IndexOf(drive) < 0)
                                diskNames.Add(drive);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                log.DebugFormat("Could not read database files: {0}", ex.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// Size and free space of each drive holding a file of the SQL Server instance.
        /// </summary>
        public static bool GetDiskFreeSpace(string connectionString, out List<DriveUsageInfo> driveUsage)
        {
            driveUsage = new List<DriveUsageInfo>();
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand("SELECT DISTINCT vs.volume_mount_point, vs.total_bytes, vs.available_bytes FROM sys.master_files f CROSS APPLY sys.dm_os_volume_stats(f.database_id, f.file_id) vs", conn))
                {
                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            driveUsage.Add(new DriveUsageInfo
                            {
                                DriveName = char.ToUpper(reader.GetString(0)[0]),
                                DriveSpaceMB = Convert.ToInt64(reader[1]) / 1024 / 1024,
                                FreeSpaceMB = Convert.ToInt64(reader[2]) / 1024 / 1024
                            });
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                log.DebugFormat("Could not read drive space: {0}", ex.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// Used and free bytes of the data files, the log files and the FILESTREAM (large data set)
        /// files of the database.
        /// </summary>
        public static bool GetDBUsage(string connectionString, out double dataUsed, out double dataFree, out double logUsed, out double logFree, out double largeDatasetUsed, out double largeDatasetFree)
        {
            // All outputs stay 0 when the query fails.
            dataUsed = dataFree = logUsed = logFree = largeDatasetUsed = largeDatasetFree = 0;
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand("SELECT type, CAST(size AS bigint) * 8192, CAST(ISNULL(FILEPROPERTY(name, 'SpaceUsed'), 0) AS bigint) * 8192 FROM sys.database_files", conn))
                {
                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            double size = Convert.ToDouble(reader[1]);
                            double used = Convert.ToDouble(reader[2]);
                            // Type 0 is data, 1 is log and 2 is FILESTREAM. Other types are not
                            // counted, and several files of one type add up.
                            switch (Convert.ToInt32(reader[0]))
                            {
                                case 0: dataUsed += used; dataFree += size - used; break;
                                case 1: logUsed += used; logFree += size - used; break;
                                case 2: largeDatasetUsed += used; largeDatasetFree += size - used; break;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                log.DebugFormat("Could not read database usage: {0}", ex.ExceptionSimpleToString());
                return false;
            }
        }
    }
}
