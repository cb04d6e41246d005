using System.IO;

namespace PelvatraSetupCommon
{
    /// <summary>
    /// Where the Alert Mechanism and Forecaster go when the Omega configuration names no share:
    /// beside the Omega folder, e.g. C:\Pelvatra\OMEGA gives C:\Pelvatra\AAM (AAM@ALIAS with an
    /// engine alias).
    /// </summary>
    public static class OmegaDefaults
    {
        public static string GetDefaultAAMInstallPath(string alias, string omegaInstallPath)
        {
            return GetDefaultInstallPath("AAM", alias, omegaInstallPath);
        }

        public static string GetDefaultAOFInstallPath(string alias, string omegaInstallPath)
        {
            return GetDefaultInstallPath("AOF", alias, omegaInstallPath);
        }

        private static string GetDefaultInstallPath(string folder, string alias, string omegaInstallPath)
        {
            if (string.IsNullOrEmpty(omegaInstallPath))
                return null;

            string path = Path.Combine(Path.GetDirectoryName(omegaInstallPath.TrimEnd('\\', '/')), folder);
            return string.IsNullOrEmpty(alias) ? path : path + "@" + alias;
        }
    }
}
