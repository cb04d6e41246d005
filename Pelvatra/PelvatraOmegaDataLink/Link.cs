using System;
using PelvatraCommon;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;

namespace PelvatraOmegaDataLink
{
    /// <summary>
    /// The settings ("Mobar") in the Pelvatra Omega database, and where an installed product
    /// keeps its database.
    /// </summary>
    public static class Link
    {
        /// <summary>
        /// The setting's text; defaultValue when the setting is not there.
        /// </summary>
        public static string GetMobarStringValue(string keyName, string defaultValue)
        {
            OmegaConfigTable config = PelvatraOmega_COPIA.Get<OmegaConfigTable>(m => m.key_name == keyName);
            return config?.key_value ?? defaultValue;
        }

        /// <summary>
        /// Fills info with the SQL settings of the Omega engine installed in installPath (a
        /// Secondary Generator keeps them under PELVATRA_OMEGA@DAUGHTER). False when they cannot
        /// be read; with bThrowIfNotFound that throws.
        /// </summary>
        public static bool GetOmegaSqlSettings(bool bSecondary, ref SQLDbCfgInfo info, bool bThrowIfNotFound, string installPath)
        {
            return GetSqlSettings(bSecondary ? @"Software\Pelvatra\PELVATRA_OMEGA@DAUGHTER" : @"Software\Pelvatra\PELVATRA_OMEGA", info, bThrowIfNotFound, installPath);
        }

        public static bool GetAAMSqlSettings(ref SQLDbCfgInfo info, bool bThrowIfNotFound, string installPath)
        {
            return GetSqlSettings(@"Software\Pelvatra\PELVATRA_ALERT_MECHANISM", info, bThrowIfNotFound, installPath);
        }

        public static bool GetAOFSqlSettings(ref SQLDbCfgInfo info, bool bThrowIfNotFound, string installPath)
        {
            return GetSqlSettings(@"Software\Pelvatra\PELVATRA_OMEGA_FORECASTER", info, bThrowIfNotFound, installPath);
        }

        private static bool GetSqlSettings(string regKey, SQLDbCfgInfo info, bool bThrowIfNotFound, string installPath)
        {
            SQLType sqlType = SQLType.Native;
            SQLMILogonOption? logonOption = null;
            string sqlServer = null, sqlDatabase = null, sqlLogon = null, sqlPassword = null, extra = null;
            bool trustServerCertificate = false, encrypt = false;
            if (!Utilities.GetSqlSettingsByReg(regKey, ref sqlType, ref sqlServer, ref sqlDatabase, ref logonOption, ref sqlLogon, ref sqlPassword,
                ref trustServerCertificate, ref encrypt, ref extra, Environment.MachineName))
            {
                if (bThrowIfNotFound)
                    throw new MyUserException("Could not read the SQL settings of {0} (HKLM\\{1})", installPath, regKey);
                return false;
            }

            info.SqlType = sqlType;
            info.SqlServer = sqlServer;
            info.SqlDatabase = sqlDatabase;
            info.LogonOption = logonOption;
            info.SqlLogon = sqlLogon;
            info.SqlPassword = sqlPassword;
            info.TrustServerCertificate = trustServerCertificate;
            info.Encrypt = encrypt;
            return true;
        }
    }
}
