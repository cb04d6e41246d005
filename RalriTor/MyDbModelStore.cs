using System;
using System.IO;
using System.Reflection;
using log4net;

namespace RalriTor
{
    /// <summary>
    /// The compiled models of the data contexts, kept as .edmx files in a program folder.
    /// </summary>
    public static class MyDbModelStore
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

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
    /// Setup sets bDisabled so that no model is written into folders it replaces. Every data
    /// context of this build uses SqliteDbConfiguration, which keeps no models.
    /// </summary>
    public static class DbConfigurationUsingModelStore
    {
        public static bool bDisabled = false;
    }
}
