/*
 * Writes the service executable's configuration file and connects the setup's data layers, driven
 * entirely by values read from GlobalVariables. ConfigureOmegaSvcMainExe loads the app settings
 * for the install path and inserts or overwrites keys chosen by engine type, remote mode, mother
 * alias and location, then saves the file once at the end. InitializeCOPIA builds a connection
 * JSON for the configured SQL backend type and uses it to initialize the Omega, SIEM and GSO data
 * layers. Only a failed Omega connection raises an exception; the SIEM and GSO results are not
 * checked.
 */
using AAMCommon;
using AAM_DAL;
using AOF_DAL;
using PelvatraCommon;
using RalriTor;
using PelvatraDbAudit;
using PelvatraGSOHelper;
using PelvatraGSO_DAL;
using PelvatraOmegaCommon;
using PelvatraOmegaCore;
using PelvatraOmegaDataLink;
using PelvatraOmega_DAL;
using PelvatraPrerequisiteTest;
using PelvatraSIEM_DAL;
using PelvatraSetupCommon;
using PelvatraWin32APIHelper;
using CAL_DAL;
using log4net;
using System;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Every key is written with the same pattern: add it when absent, otherwise overwrite its
        /// value. Re-running therefore gives the same file, but keys that no branch touches keep
        /// whatever value they already had.
        /// </summary>
        private static void ConfigureOmegaSvcMainExe()
        {
            // Edits to oConfig stay in memory until the single Save call at the end of the method.
            System.Configuration.Configuration oConfig = GlobalVariables.GetOmegaSvcMainConfiguration(GlobalVariables.g_OmegaInstallPath);
            // A Primary engine has no mother, so only the location is written for it.
            if (GlobalVariables.g_eOmegaServiceType != EngineType.Primary)
            {
                // The null check picks between adding a new element and updating the existing one,
                // so the key ends up with exactly the value given here.
                if (oConfig.AppSettings.Settings["mother"] == null)
                {
                    oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("mother", GlobalVariables.OmegaMother));
                }
                else
                {
                    oConfig.AppSettings.Settings["mother"].Value = GlobalVariables.OmegaMother;
                }
                if (oConfig.AppSettings.Settings["remote"] == null)
                {
                    // The nested conditional resolves as follows: Remote false gives "false";
                    // Remote true with UseHttp false gives "true"; Remote and UseHttp with
                    // UseHttps false gives "http"; all three true gives "https".
                    oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("remote", GlobalVariables.Remote ? GlobalVariables.UseHttp ? GlobalVariables.UseHttps ? "https"
                        : "http" : "true" : "false"));
                }
                else
                {
                    oConfig.AppSettings.Settings["remote"].Value = GlobalVariables.Remote ? GlobalVariables.UseHttp ? GlobalVariables.UseHttps ? "https"
                        : "http" : "true" : "false";
                }
                // Only Secondary engines reach this block; other non-Primary engine types get
                // mother, remote, the mother URL or share, and location, but not these keys.
                if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
                {
                    System.Configuration.KeyValueConfigurationElement oAcceptTrustedGenerators = oConfig.AppSettings.Settings["accept_trusted_generators"];
                    // If EngineName is "SRV01" on machine "SRV01", the value is "ssl". Any other
                    // engine name gives "disabled". The comparison is case-sensitive, so "srv01"
                    // on "SRV01" also gives "disabled".
                    string sValue = GlobalVariables.EngineName != Environment.MachineName ? "disabled" : "ssl";
                    if (oAcceptTrustedGenerators == null)
                    {
                        oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("accept_trusted_generators", sValue));
                    }
                    else
                    {
                        oConfig.AppSettings.Settings["accept_trusted_generators"].Value = sValue;
                    }
                    // DISABLE_SYSLOG is only ever set to "yes". When the names match, an existing
                    // DISABLE_SYSLOG entry is left as it is rather than removed.
                    if (GlobalVariables.EngineName != Environment.MachineName)
                    {
                        if (oConfig.AppSettings.Settings["DISABLE_SYSLOG"] == null)
                        {
                            oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("DISABLE_SYSLOG", "yes"));
                        }
                        else
                        {
                            oConfig.AppSettings.Settings["DISABLE_SYSLOG"].Value = "yes";
                        }
                    }
                }

                // The test is true only for a non-empty alias that differs from g_Mother ignoring
                // case. For example, g_Mother "host1" with alias "HOST1" compares equal and writes
                // nothing. The values written come from OmegaMotherUrl or OmegaMotherShare, not
                // from the alias itself.
                if (!String.IsNullOrEmpty(GlobalVariables.g_MotherAlias) && (String.Compare(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias, true) != 0))
                {
                    // Remote mode writes mother_base_url and share mode writes mother_share. The
                    // key belonging to the other mode is not removed.
                    if (GlobalVariables.Remote)
                    {
                        if (oConfig.AppSettings.Settings["mother_base_url"] == null)
                        {
                            oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("mother_base_url", GlobalVariables.OmegaMotherUrl));
                        }
                        else
                        {
                            oConfig.AppSettings.Settings["mother_base_url"].Value = GlobalVariables.OmegaMotherUrl;
                        }
                    }
                    else
                    {
                        if (oConfig.AppSettings.Settings["mother_share"] == null)
                        {
                            oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("mother_share", GlobalVariables.OmegaMotherShare));
                        }
                        else
                        {
                            oConfig.AppSettings.Settings["mother_share"].Value = GlobalVariables.OmegaMotherShare;
                        }
                    }
                }

                // A null or empty ComputerLocation leaves any existing location entry unchanged.
                if (!String.IsNullOrEmpty(GlobalVariables.ComputerLocation))
                {
                    if (oConfig.AppSettings.Settings["location"] == null)
                    {
                        oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("location", GlobalVariables.ComputerLocation));
                    }
                    else
                    {
                        oConfig.AppSettings.Settings["location"].Value = GlobalVariables.ComputerLocation;
                    }
                }
            }
            else
            {
                // A Primary engine gets the same location handling as the other branch, and
                // nothing else from this part of the method.
                if (!String.IsNullOrEmpty(GlobalVariables.ComputerLocation))
                {
                    if (oConfig.AppSettings.Settings["location"] == null)
                    {
                        oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("location", GlobalVariables.ComputerLocation));
                    }
                    else
                    {
                        oConfig.AppSettings.Settings["location"].Value = GlobalVariables.ComputerLocation;
                    }
                }
            }

            // This repeats the alias test from above, restricted to Secondary engines, and adds
            // the AAM and AOF keys after the mother keys.
            if ((GlobalVariables.g_eOmegaServiceType == EngineType.Secondary) && !String.IsNullOrEmpty(GlobalVariables.g_MotherAlias) && (String.Compare(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias, true) != 0))
            {
                if (GlobalVariables.Remote)
                {
                    if (oConfig.AppSettings.Settings["AAM_base_url"] == null)
                    {
                        // In remote mode both AAM_base_url and AOF_base_url receive the same
                        // OmegaMotherUrl. Share mode uses two separate values, AAMMotherShare and
                        // AOFMotherShare.
                        oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("AAM_base_url", GlobalVariables.OmegaMotherUrl));
                    }
                    else
                    {
                        oConfig.AppSettings.Settings["AAM_base_url"].Value = GlobalVariables.OmegaMotherUrl;
                    }
                }
                else
                {
                    if (oConfig.AppSettings.Settings["AAM_share"] == null)
                    {
                        oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("AAM_share", GlobalVariables.AAMMotherShare));
                    }
                    else
                    {
                        oConfig.AppSettings.Settings["AAM_share"].Value = GlobalVariables.AAMMotherShare;
                    }
                }

                if (GlobalVariables.Remote)
                {
                    if (oConfig.AppSettings.Settings["AOF_base_url"] == null)
                    {
                        oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("AOF_base_url", GlobalVariables.OmegaMotherUrl));
                    }
                    else
                    {
                        oConfig.AppSettings.Settings["AOF_base_url"].Value = GlobalVariables.OmegaMotherUrl;
                    }
                }
                else
                {
                    if (oConfig.AppSettings.Settings["AOF_share"] == null)
                    {
                        oConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("AOF_share", GlobalVariables.AOFMotherShare));
                    }
                    else
                    {
                        oConfig.AppSettings.Settings["AOF_share"].Value = GlobalVariables.AOFMotherShare;
                    }
                }
            }

            // Save writes every change made above to disk; returning before this call would
            // discard all of them.
            oConfig.Save();
        }

        /// <summary>
        /// Connects the Omega, SIEM and GSO data layers for the backend selected in g_SqlType, and
        /// throws if the Omega connection cannot be made.
        /// </summary>
        private static void InitializeCOPIA()
        {
            string sJson;
            bool bConnected;

            // This flag is set before any data layer below is initialized.
            DbConfigurationUsingModelStore.bDisabled = true;

            log.InfoFormat("Pelvatra Omega Database: {0}", GlobalVariables.GetOmegaDatabase());

            // All AAM connection values come from g_AAM_SQLDbCfgInfo when it exists. When it is
            // null, each value falls back to the general SQL globals, and the database name comes
            // from GetAAMDatabase().
            string sAAM_SqlServer = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_SqlServer : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlServer;
            string sAAM_SqlDatabase = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.GetAAMDatabase() : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlDatabase;
            string sAAM_SqlLogon = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_SqlLogon : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlLogon;
            string sAAM_SqlPassword = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_SqlPassword : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlPassword;
            bool bAAM_TrustServerCertificate = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_TrustServerCertificate : GlobalVariables.g_AAM_SQLDbCfgInfo.TrustServerCertificate;
            bool bAAM_Encrypt = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_Encrypt : GlobalVariables.g_AAM_SQLDbCfgInfo.Encrypt;
            // The result is null when there is no AAM configuration or its LogonOption is unset;
            // otherwise it is the enum's description text.
            string sAAM_SQLMILogonOption = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? null : GlobalVariables.g_AAM_SQLDbCfgInfo.LogonOption == null ? null : PelvatraCommon.Utilities.GetEnumDescription(GlobalVariables.g_AAM_SQLDbCfgInfo.LogonOption.GetValueOrDefault());

            switch (GlobalVariables.g_SqlType)
            {
                // An unrecognized SqlType falls through to the SQL Server branch together with
                // MsSQLServer.
                case MySQLType.MsSQLServer:
                default:
                    // The Omega connection JSON is built with the AAM-derived logon option
                    // sAAM_SQLMILogonOption, combined with the general server and credential
                    // globals.
                    sJson = PelvatraOmega_COPIA.GetSqlServerJson(GlobalVariables.g_SqlServer, GlobalVariables.GetOmegaDatabase(), sAAM_SQLMILogonOption, GlobalVariables.g_SqlLogon,
                        GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt, null);
                    // Only this return value is captured; it alone decides whether the method
                    // throws at the end.
                    bConnected = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DAL.PelvatraOmega_DBType.SqlServer, sJson, GlobalVariables.g_ConnectionStringExtra,
                        null);

                    // SIEM reuses the Omega JSON here, so in SQL Server mode it connects to the
                    // Omega database. The file-based branches instead give SIEM its own
                    // GetSIEMDatabase() file.
                    PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DAL.PelvatraSIEM_DBType.SqlServer, sJson, GlobalVariables.g_ConnectionStringExtra, null);

                    // sJson is overwritten with the AAM connection, which the GSO layer uses
                    // rather than the Omega one.
                    sJson = AAM_COPIA.GetSqlServerJson(sAAM_SqlServer, sAAM_SqlDatabase, sAAM_SQLMILogonOption, sAAM_SqlLogon, sAAM_SqlPassword, bAAM_TrustServerCertificate, bAAM_Encrypt, null);
                    PelvatraGSO_COPIA.Initialize(PelvatraGSO_DAL.PelvatraGSO_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra, null);
                    break;
                case MySQLType.SqlServerCompact:
                    sJson = PelvatraOmega_COPIA.GetSqlServerCompactJson(GlobalVariables.GetOmegaDatabase(), null);
                    bConnected = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DAL.PelvatraOmega_DBType.SqlServerCompact, sJson, GlobalVariables.g_ConnectionStringExtra, null);

                    sJson = PelvatraSIEM_COPIA.GetSqlServerCompactJson(GlobalVariables.GetSIEMDatabase(), null);
                    PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DAL.PelvatraSIEM_DBType.SqlServerCompact, sJson, GlobalVariables.g_ConnectionStringExtra, null);

                    // For Compact and SQLite, only the AAM database name is used. It is either
                    // GetAAMDatabase() or the SqlDatabase field of the AAM configuration.
                    sJson = AAM_COPIA.GetSqlServerCompactJson(sAAM_SqlDatabase, null);
                    PelvatraGSO_COPIA.Initialize(PelvatraGSO_DAL.PelvatraGSO_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra, null);
                    break;
                case MySQLType.SQLITE:
                    sJson = PelvatraOmega_COPIA.GetSqliteJson(GlobalVariables.GetOmegaDatabase(), null);
                    bConnected = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DAL.PelvatraOmega_DBType.Sqlite, sJson, GlobalVariables.g_ConnectionStringExtra, null);

                    sJson = PelvatraSIEM_COPIA.GetSqliteJson(GlobalVariables.GetSIEMDatabase(), null);
                    PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DAL.PelvatraSIEM_DBType.Sqlite, sJson, GlobalVariables.g_ConnectionStringExtra, null);

                    sJson = AAM_COPIA.GetSqliteJson(sAAM_SqlDatabase, null);
                    PelvatraGSO_COPIA.Initialize(PelvatraGSO_DAL.PelvatraGSO_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra, null);
                    break;
            }

            // bConnected is assigned in every switch branch, so this test always reflects the
            // Omega Initialize result.
            if (!bConnected)
            {
                throw new ApplicationException("Failed to connect to SQL backend of Pelvatra Omega");
            }
        }
    }
}
