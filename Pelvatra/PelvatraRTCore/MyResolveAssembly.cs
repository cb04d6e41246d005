using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PelvatraCommon;

namespace PelvatraRTCore
{
    public static class MyResolveAssembly
    {
        /// <summary>
        /// Lets the program load product assemblies it was not built with: a name the runtime
        /// cannot resolve is looked up as &lt;name&gt;.dll in the program's folder and in Pelvatra
        /// Omega's home folder.
        /// </summary>
        public static void HookAssemblyResolveEvent(AppDomain domain)
        {
            domain.AssemblyResolve += (sender, args) =>
            {
                string fileName = new AssemblyName(args.Name).Name + ".dll";
                foreach (string folder in GetProbingFolders())
                {
                    string path = Path.Combine(folder, fileName);
                    if (File.Exists(path))
                        return Assembly.LoadFrom(path);
                }

                return null;
            };
        }

        private static IEnumerable<string> GetProbingFolders()
        {
            yield return Utilities.GetCurrentAssemblyDirectory();

            string homePath;
            if (Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_OMEGA", Environment.MachineName, out homePath))
                yield return homePath;
        }
    }
}
