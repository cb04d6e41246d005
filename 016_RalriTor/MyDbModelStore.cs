using System;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Reflection;
using log4net;

namespace RalriTor
{
    /// <summary>
    /// Keeps the compiled model of each data context as an .edmx file in a folder, so a program
    /// does not build it again at every start.
    /// </summary>
    public class MyDbModelStore : DefaultDbModelStore
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public MyDbModelStore(string location)
            : base(location)
        {
        }

        /// <summary>
        /// Deletes the stored models in a folder, so the programs there build them from their new
        /// assemblies. A file that cannot be deleted is logged and left.
        /// </summary>
        public static void RemoveEdmx(string path)
        {
            if (!System.IO.Directory.Exists(path))
                return;

            foreach (string file in System.IO.Directory.GetFiles(path, "*.edmx"))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    log.WarnFormat("Could not delete model file {0}: {1}", file, ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// The SQLite configuration with the models kept in the program folder. Setup sets bDisabled
    /// so that it never writes models into folders it replaces.
    /// </summary>
    public class DbConfigurationUsingModelStore : SqliteDbConfiguration
    {
        public static bool bDisabled = false;

        public DbConfigurationUsingModelStore()
        {
            if (!bDisabled)
                SetModelStore(new MyDbModelStore(AppContext.BaseDirectory));
        }
    }
}
