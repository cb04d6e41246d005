/*
 * Checks the shared GSO database for engines that are already registered before this machine is
 * set up, in three variants. TestOmegaSql also initializes the Omega and SIEM libraries and reads
 * each peer's service configuration, while TestAAMSql and TestAOFSql initialize GSO only. Each
 * variant sets the database libraries up for the configured SQL type, looks for the engine table,
 * and then compares every other engine row's version and time zone with this machine's. The
 * results go into shared GlobalVariables fields (g_bFirstMotor, g_ClusterName, g_bDR and, for
 * Omega, g_Mother) instead of being returned, and only success or an error message comes back.
 * RaiseSqlTableCreateError reports a table creation failure and then throws.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using PelvatraCommon;
using RalriTor;
using PelvatraSetupCommon;
using PelvatraGSO_DAL;
using PelvatraOmega_DAL;
using PelvatraSIEM_DAL;
using PelvatraSIEM_DATA;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;
using PelvatraAtlas_DAL;
using PelvatraOmega_DATA;
using PelvatraAtlas_DATA;
using PelvatraOmegaCommon;
using PelvatraWin32APIHelper;
using System.Security.Principal;


namespace CalneNia
{
    public static partial class OmegaSetupCore
    {

		/// <summary>
		/// Decides whether this machine is the first engine on the shared database or joins
		/// existing peers, and whether it becomes a DR backup. Returns false with err set on a
		/// library setup failure, an Agent peer, a role mismatch, an unreachable peer, a version
		/// mismatch or a time zone conflict. Any other exception inside the try also returns
		/// false with err set.
		/// </summary>
		public static bool TestOmegaSql(out string err)
		{
			// err starts empty because the finally block below uses an empty err to mean success.
			// Every failure path inside the try sets a message first, so the log line is skipped
			// on failure.
			err = string.Empty;

			// This is set before any library is initialized and is not reset anywhere in this
			// method.
			DbConfigurationUsingModelStore.bDisabled = true;
            // Because default shares the SQL Server branch, any g_SqlType value not listed here is
            // handled as SQL Server.
            switch (GlobalVariables.g_SqlType)
			{
				case MySQLType.MsSQLServer:
				default:
					{
						// One JSON string is passed to all three libraries. The managed-instance
						// logon option is passed as the enum's description text, or null when no
						// option is set.
						string sJson = PelvatraOmega_COPIA.GetSqlServerJson(GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption.HasValue ? Utilities.GetEnumDescription<SQLMILogonOption>(GlobalVariables.g_SMILogonOption.Value) : null, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt, null);
						// The Omega and GSO libraries' results decide failure. The SIEM result is
						// not checked.
						bool bInitialized = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SqlServer, sJson, GlobalVariables.g_ConnectionStringExtra);
						// Compound &= on a bool always evaluates its right side, so GSO is
						// initialized even if Omega failed. For example, Omega false and GSO true
						// gives false.
						bInitialized &= PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra);
						PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SqlServer, sJson, GlobalVariables.g_ConnectionStringExtra);
						if (!bInitialized)
						{
							err = "Failed to initialize database library";
							return false;
						}
						break;
					}
				// The Compact and SQLite branches build their JSON from g_SqlDatabase alone, so
				// the server, logon and encryption settings are not used for these types.
				case MySQLType.SqlServerCompact:
					{
						string sJson = PelvatraOmega_COPIA.GetSqlServerCompactJson(GlobalVariables.g_SqlDatabase, null);
						bool bInitialized = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SqlServerCompact, sJson, GlobalVariables.g_ConnectionStringExtra);
						bInitialized &= PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra);
						PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SqlServerCompact, sJson, GlobalVariables.g_ConnectionStringExtra);
						if (!bInitialized)
						{
							err = "Failed to initialize database library";
							return false;
						}
						break;
					}
				case MySQLType.SQLITE:
					{
						string sJson = PelvatraOmega_COPIA.GetSqliteJson(GlobalVariables.g_SqlDatabase, null);
						bool bInitialized = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.Sqlite, sJson, GlobalVariables.g_ConnectionStringExtra);
						bInitialized &= PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra);
						PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.Sqlite, sJson, GlobalVariables.g_ConnectionStringExtra);
						if (!bInitialized)
						{
							err = "Failed to initialize database library";
							return false;
						}
						break;
					}
			}
			//use GSO database to check primary and secondary gs. Can NOT check Omega because each server has its own Omega database
			try
			{
                // The SQL type is converted to SQLType by its integer value, so the two enums need
                // matching numbers for the same database kind. A missing engine table means no
                // engine has registered yet, so this machine is the first.
                if (PrepareSqlTables.CheckTableExist(((int)GlobalVariables.g_SqlType).Int2Enum<SQLType>(), PelvatraGSO_COPIA.GetConnectionString(), GlobalVariables.GetDBSchema(), "VALNEVO_OMEGA_ENGINE") == false)
                    GlobalVariables.g_bFirstMotor = true;
                else
                {
                    var info = PelvatraGSO_COPIA.Query<OmegaMotorTable>(null).ToList();
                    // An empty table, or a table whose only row carries this machine's own name (a
                    // reinstall), still counts as the first engine. The name test is an ordinary
                    // case-sensitive string comparison.
                    if (info.Count <= 0)
                        GlobalVariables.g_bFirstMotor = true;
                    else if (info.Count == 1 && info.First().name == GlobalVariables.EngineName)
                        GlobalVariables.g_bFirstMotor = true;
                    else
                    {
                        GlobalVariables.g_bFirstMotor = false;
                        // Both cluster fields start from the first row. The loop below overwrites
                        // g_ClusterName with each peer's non-empty cluster, so the last such peer
                        // wins, while g_UsedDaughterClusterName keeps the first row's value.
                        GlobalVariables.g_ClusterName = GlobalVariables.g_UsedDaughterClusterName = info.First().cluster;
						string cur_ver = Assembly.GetEntryAssembly().GetName().Version.ToString();
						// The local zone is compared by its display text together with whether it
						// supports daylight saving time.
						string cur_tz = TimeZoneInfo.Local.DisplayName;
                        bool cur_tz_use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime;
						// A null flag means no sample has been taken yet. Only the first Primary
						// peer and the first DR peer are recorded, and later peers of each kind
						// are not checked against them.
						string prim_tz = null;
                        bool? prim_tz_use_dst = null;
                        string dr_tz = null;
						bool? dr_tz_use_dst = null;
                        foreach (var engine in info)
                        {
                            // This machine's own row is skipped, so a reinstall never compares the
                            // machine with itself.
                            if (engine.name == GlobalVariables.EngineName)
                                continue;
							try
							{
								//check if any peer engine is an Agent
								var config = GlobalVariables.GetOmegaSvcConfiguration(Utilities.GetRemoteEngineShare(engine.name, engine.NETBIOS, engine.home_path, engine.share, "PelvatraOmega"));
								// The value is upper-cased, so "agent" and "Agent" both match. If
								// the "type" key is missing, s_type becomes null and the peer is
								// treated as a non-Secondary peer in the checks below.
								var s_type = config.AppSettings.Settings["type"]?.Value.ToUpper();
                                if (s_type == "AGENT")
                                {
									err = string.Format("Machine {0} is labelled as an Offload Generator. System Configuration is corrupted.", engine.name);
									return false;
                                }
                                //if GlobalVariables.g_eOmegaServiceType == PRIMARY (var not set) or AGENT, the peer check need PRIMARY and AGENT
                                //if GlobalVariables.g_eOmegaServiceType == SECONDARY, the peer check need SECONDARY only
                                if (s_type == "SECONDARY")
                                {
	                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
	                                {
		                                err = string.Format("Wrong SQL Database. It is used by Secondary Generators. Primary Generator cannot be added to this pool.");
		                                return false;
	                                }
                                }
                                else
                                {
	                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Secondary)
	                                {
		                                err = string.Format("Wrong SQL Database. It is used by Primary Generators. Secondary Generator cannot be added to this pool.");
		                                return false;
	                                }
                                }

                                // Every accessible peer overwrites g_Mother in turn, so the last
                                // one's value remains. The value is null if that peer has no
                                // "mother" key.
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.Primary)
									GlobalVariables.g_Mother = config.AppSettings.Settings["mother"]?.Value.ToUpper();
							}
			                catch (Exception ex)
			                {
								// Exceptions from this inner block end the method here with the
								// peer's name in the message. They never reach the outer catch.
								err = string.Format("Peer Generator {0} is not accessible. Exception: {1}", engine.name, ex.ExceptionSimpleToString());
								return false;
			                }
							//check cluster
                            if (!string.IsNullOrEmpty(engine.cluster))
                                GlobalVariables.g_ClusterName = engine.cluster;
                            //check version
							if (!string.IsNullOrEmpty(engine.version) && engine.version != cur_ver)
							{
								err = string.Format("Found Argent Omega Pooled Generator '{0}' running in different version: {1}", engine.name, engine.version);
								return false;
							}
						    //check time zone
							//will never use FIPS/RFC setting to override so skipped here
							if (engine.dr_backup_engine && dr_tz_use_dst == null)
                            {
                                dr_tz = engine.TZ;
                                dr_tz_use_dst = engine.use_dst;
                            }
						    else if (!engine.dr_backup_engine && prim_tz_use_dst == null)
                            {
                                prim_tz = engine.TZ;
                                prim_tz_use_dst = engine.use_dst;
                            }
                        }

						// When both kinds were sampled, this machine joins whichever group shares
						// its zone and DST flag. Example: Primary "(UTC-05:00) Eastern" with DST,
						// DR "(UTC-08:00) Pacific" with DST, local Pacific with DST; the first
						// test fails and the second matches, so g_bDR becomes true. If no peer was
						// sampled at all, g_bDR keeps the value it had before this call.
						if (prim_tz_use_dst != null && dr_tz_use_dst != null)
                        {
	                        if (prim_tz == cur_tz && prim_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = false;
	                        else if (dr_tz == cur_tz && dr_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = true;
	                        else
	                        {
		                        // If neither group matches and both groups share one zone, the
		                        // message names that single zone. Otherwise it lists both.
		                        if (prim_tz == dr_tz && prim_tz_use_dst == dr_tz_use_dst)
		                        {
			                        err = string.Format("Installed Argent Omega Pooled Generators (both Primary and DR Backup) are running with different Time Zone Settings: {0} (DST {1})", prim_tz, prim_tz_use_dst == true ? "enabled" : "disabled");
									return false;
		                        }

		                        err = string.Format("Installed Argent Omega Pooled Generators are running with different Time Zone Settings. Primary: {0} (DST {1}). DR Backup: {2} (DST {3})", prim_tz, prim_tz_use_dst == true ? "enabled" : "disabled", dr_tz, dr_tz_use_dst == true ? "enabled" : "disabled");
		                        return false;
	                        }
                        }
                        else if (prim_tz_use_dst != null )
                        {
	                        if (prim_tz == cur_tz && prim_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = false;
	                        else
		                        GlobalVariables.g_bDR = true;
                        }
                        else if (dr_tz_use_dst != null)
                        {
	                        if (dr_tz == cur_tz && dr_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = true;
	                        else
		                        GlobalVariables.g_bDR = false;
                        }

                        // The user is told only when this machine becomes a DR backup. The Primary
                        // outcome is silent.
                        if (GlobalVariables.g_bDR == true)
                            GlobalVariables.g_fnDisplayMessage("Argent Omega Generator is to be installed as DR Backup Generator");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed query, returns false with err set. Early
                // "return false" statements inside the try bypass this catch.
                err = string.Format("Failed to query installed Generators. Exception: {0}", ex.ExceptionSimpleToString());
                return false;
            }
            finally
            {
	            //print log
	            if (string.IsNullOrEmpty(err))
	            {
		            // finally runs on every exit from the try, including the early returns.
		            // Because of the err check, only a successful run writes the first or
		            // additional engine line.
		            if (GlobalVariables.g_bFirstMotor == true)
			            log.Info("This is the first Generator to install in the environment");
		            else
			            log.Info("This is an additional Pooled Generator to install in the environment");
	            }
            }

			// This point is reached only when no check failed. The caller reads the chosen role
			// from the GlobalVariables fields set above.
			return true;
		}

        /// <summary>
        /// Follows the same first-engine and DR decision as TestOmegaSql but initializes only the
        /// GSO library. It skips the peer configuration read, so there is no Agent or role check
        /// and g_Mother is not set.
        /// </summary>
        public static bool TestAAMSql(out string err)
        {
            err = string.Empty;

            DbConfigurationUsingModelStore.bDisabled = true;
            switch (GlobalVariables.g_SqlType)
            {
                case MySQLType.MsSQLServer:
                default:
                    {
                        // The JSON here comes from the GSO library's own builder, because Omega is
                        // not initialized on this path.
                        string sJson = PelvatraGSO_COPIA.GetSqlServerJson(GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption.HasValue ? Utilities.GetEnumDescription<SQLMILogonOption>(GlobalVariables.g_SMILogonOption.Value) : null, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt, null);
                        // Only the GSO result is checked, so a failure here returns before the try
                        // and the finally log never runs.
                        if (!PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra))
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }

                        break;
                    }
                case MySQLType.SqlServerCompact:
                    {
                        string sJson = PelvatraGSO_COPIA.GetSqlServerCompactJson(GlobalVariables.g_SqlDatabase, null);
                        if (!PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra))
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                    }
                case MySQLType.SQLITE:
                    {
                        string sJson = PelvatraGSO_COPIA.GetSqliteJson(GlobalVariables.g_SqlDatabase, null);
                        if (!PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra))
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                    }
            }
            try
            {
                // The same engine table as in TestOmegaSql is consulted, so all three setup paths
                // see the same set of registered engines.
                if (PrepareSqlTables.CheckTableExist(((int)GlobalVariables.g_SqlType).Int2Enum<SQLType>(), PelvatraGSO_COPIA.GetConnectionString(), GlobalVariables.GetDBSchema(), "VALNEVO_OMEGA_ENGINE") == false)
                    GlobalVariables.g_bFirstMotor = true;
                else
                {
                    var info = PelvatraGSO_COPIA.Query<OmegaMotorTable>(null).ToList();
                    if (info.Count <= 0)
                        GlobalVariables.g_bFirstMotor = true;
                    else if (info.Count == 1 && info.First().name == GlobalVariables.EngineName)
                        GlobalVariables.g_bFirstMotor = true;
                    else
                    {
                        GlobalVariables.g_bFirstMotor = false;
						// Only g_ClusterName is seeded here. g_UsedDaughterClusterName is left
						// untouched on this path.
						GlobalVariables.g_ClusterName = info.First().cluster;
						string cur_ver = Assembly.GetEntryAssembly().GetName().Version.ToString();
						string cur_tz = TimeZoneInfo.Local.DisplayName;
                        bool cur_tz_use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime;
						string prim_tz = null;
                        bool? prim_tz_use_dst = null;
                        string dr_tz = null;
						bool? dr_tz_use_dst = null;
                        // Peers are checked only for version and time zone, because no
                        // configuration is read on this path.
                        foreach (var engine in info)
                        {
                            if (engine.name == GlobalVariables.EngineName)
                                continue;
							//check version
							if (!string.IsNullOrEmpty(engine.version) && engine.version != cur_ver)
							{
								err = string.Format("Found Argent Omega Pooled Generator '{0}' running in different version: {1}", engine.name, engine.version);
								return false;
							}
						    //check time zone
							//will never use FIPS/RFC setting to override so skipped here
							if (engine.dr_backup_engine && dr_tz_use_dst == null)
                            {
                                dr_tz = engine.TZ;
                                dr_tz_use_dst = engine.use_dst;
                            }
						    else if (!engine.dr_backup_engine && prim_tz_use_dst == null)
                            {
                                prim_tz = engine.TZ;
                                prim_tz_use_dst = engine.use_dst;
                            }
                        }

						// Uses the same decision table as TestOmegaSql, and g_bDR also keeps its
						// earlier value when no peer was sampled.
						if (prim_tz_use_dst != null && dr_tz_use_dst != null)
                        {
	                        if (prim_tz == cur_tz && prim_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = false;
	                        else if (dr_tz == cur_tz && dr_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = true;
	                        else
	                        {
		                        if (prim_tz == dr_tz && prim_tz_use_dst == dr_tz_use_dst)
		                        {
			                        err = string.Format("Installed Argent Alert Mechanism Pooled Generators (both Primary and DR Backup) are running with different Time Zone Settings: {0} (DST {1})", prim_tz, prim_tz_use_dst == true ? "enabled" : "disabled");
									return false;
		                        }

		                        err = string.Format("Installed Argent Alert Mechanism Pooled Generators are running with different Time Zone Settings. Primary: {0} (DST {1}). DR Backup: {2} (DST {3})", prim_tz, prim_tz_use_dst == true ? "enabled" : "disabled", dr_tz, dr_tz_use_dst == true ? "enabled" : "disabled");
		                        return false;
	                        }
                        }
                        else if (prim_tz_use_dst != null )
                        {
	                        if (prim_tz == cur_tz && prim_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = false;
	                        else
		                        GlobalVariables.g_bDR = true;
                        }
                        else if (dr_tz_use_dst != null)
                        {
	                        if (dr_tz == cur_tz && dr_tz_use_dst == cur_tz_use_dst)
		                        GlobalVariables.g_bDR = true;
	                        else
		                        GlobalVariables.g_bDR = false;
                        }

                        // The DR notice names Alert Mechanism, and this is the only user-visible
                        // difference from the Omega path's decision.
                        if (GlobalVariables.g_bDR == true)
                            GlobalVariables.g_fnDisplayMessage("Argent Alert Mechanism Generator is to be installed as DR Backup Generator");
                    }
                }
            }
            catch (Exception ex)
            {
                err = string.Format("Failed to query installed Generators. Exception: {0}", ex.ExceptionSimpleToString());
                return false;
            }
            finally
            {
	            //print log
	            if (string.IsNullOrEmpty(err))
	            {
		            // As in the other variants, this line is logged only when err is still empty
		            // after the try.
		            if (GlobalVariables.g_bFirstMotor == true)
			            log.Info("This is the first Generator to install in the environment");
		            else
			            log.Info("This is an additional Pooled Generator to install in the environment");
	            }
            }

            return true;
        }

		/// <summary>
		/// Matches TestAAMSql step for step, using GSO only and checking only version and time
		/// zone. The difference lies in the text of the messages it produces.
		/// </summary>
		public static bool TestAOFSql(out string err)
		{
			err = string.Empty;

			DbConfigurationUsingModelStore.bDisabled = true;
			switch (GlobalVariables.g_SqlType)
			{
				case MySQLType.MsSQLServer:
				default:
					{
						string sJson = PelvatraGSO_COPIA.GetSqlServerJson(GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption.HasValue ? Utilities.GetEnumDescription<SQLMILogonOption>(GlobalVariables.g_SMILogonOption.Value) : null, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt, null);
						if (!PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MsSQLServer, sJson, GlobalVariables.g_ConnectionStringExtra))
						{
							err = "Failed to initialize database library";
							return false;
						}

						break;
					}
				case MySQLType.SqlServerCompact:
					{
						string sJson = PelvatraGSO_COPIA.GetSqlServerCompactJson(GlobalVariables.g_SqlDatabase, null);
						if (!PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.MS_SQLCE, sJson, GlobalVariables.g_ConnectionStringExtra))
						{
							err = "Failed to initialize database library";
							return false;
						}
						break;
					}
				case MySQLType.SQLITE:
					{
						string sJson = PelvatraGSO_COPIA.GetSqliteJson(GlobalVariables.g_SqlDatabase, null);
						if (!PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, sJson, GlobalVariables.g_ConnectionStringExtra))
						{
							err = "Failed to initialize database library";
							return false;
						}
						break;
					}
			}
			try
			{
				// An empty or missing engine table makes this machine the first engine, exactly as
				// in the other two variants.
				if (PrepareSqlTables.CheckTableExist(((int)GlobalVariables.g_SqlType).Int2Enum<SQLType>(), PelvatraGSO_COPIA.GetConnectionString(), GlobalVariables.GetDBSchema(), "VALNEVO_OMEGA_ENGINE") == false)
					GlobalVariables.g_bFirstMotor = true;
				else
				{
					var info = PelvatraGSO_COPIA.Query<OmegaMotorTable>(null).ToList();
					if (info.Count <= 0)
						GlobalVariables.g_bFirstMotor = true;
					else if (info.Count == 1 && info.First().name == GlobalVariables.EngineName)
						GlobalVariables.g_bFirstMotor = true;
					else
					{
						GlobalVariables.g_bFirstMotor = false;
						GlobalVariables.g_ClusterName = info.First().cluster;
						string cur_ver = Assembly.GetEntryAssembly().GetName().Version.ToString();
						string cur_tz = TimeZoneInfo.Local.DisplayName;
						bool cur_tz_use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime;
						string prim_tz = null;
						bool? prim_tz_use_dst = null;
						string dr_tz = null;
						bool? dr_tz_use_dst = null;
						// A version mismatch ends the method at the first differing peer. The
						// peers after it are not checked.
						foreach (var engine in info)
						{
							if (engine.name == GlobalVariables.EngineName)
								continue;
							//check version
							if (!string.IsNullOrEmpty(engine.version) && engine.version != cur_ver)
							{
								err = string.Format("Found Argent Omega Pooled Generator '{0}' running in different version: {1}", engine.name, engine.version);
								return false;
							}
							//check time zone
							//will never use FIPS/RFC setting to override so skipped here
							if (engine.dr_backup_engine && dr_tz_use_dst == null)
							{
								dr_tz = engine.TZ;
								dr_tz_use_dst = engine.use_dst;
							}
							else if (!engine.dr_backup_engine && prim_tz_use_dst == null)
							{
								prim_tz = engine.TZ;
								prim_tz_use_dst = engine.use_dst;
							}
						}

						// The decision table is the same as in TestOmegaSql. A local zone that
						// matches neither sampled group fails with the error messages below.
						if (prim_tz_use_dst != null && dr_tz_use_dst != null)
						{
							if (prim_tz == cur_tz && prim_tz_use_dst == cur_tz_use_dst)
								GlobalVariables.g_bDR = false;
							else if (dr_tz == cur_tz && dr_tz_use_dst == cur_tz_use_dst)
								GlobalVariables.g_bDR = true;
							else
							{
								if (prim_tz == dr_tz && prim_tz_use_dst == dr_tz_use_dst)
								{
									err = string.Format("Installed Argent Forecaster Pooled Generators (both Primary and DR Backup) are running with different Time Zone Settings: {0} (DST {1})", prim_tz, prim_tz_use_dst == true ? "enabled" : "disabled");
									return false;
								}

								err = string.Format("Installed Argent Forecaster Pooled Generators are running with different Time Zone Settings. Primary: {0} (DST {1}). DR Backup: {2} (DST {3})", prim_tz, prim_tz_use_dst == true ? "enabled" : "disabled", dr_tz, dr_tz_use_dst == true ? "enabled" : "disabled");
								return false;
							}
						}
						else if (prim_tz_use_dst != null)
						{
							if (prim_tz == cur_tz && prim_tz_use_dst == cur_tz_use_dst)
								GlobalVariables.g_bDR = false;
							else
								GlobalVariables.g_bDR = true;
						}
						else if (dr_tz_use_dst != null)
						{
							if (dr_tz == cur_tz && dr_tz_use_dst == cur_tz_use_dst)
								GlobalVariables.g_bDR = true;
							else
								GlobalVariables.g_bDR = false;
						}

						if (GlobalVariables.g_bDR == true)
							GlobalVariables.g_fnDisplayMessage("Argent Forecaster Generator is to be installed as DR Backup Generator");
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception from the table check, the query or the loop returns false here,
				// with the exception text in err.
				err = string.Format("Failed to query installed Generators. Exception: {0}", ex.ExceptionSimpleToString());
				return false;
			}
			finally
			{
				//print log
				if (string.IsNullOrEmpty(err))
				{
					if (GlobalVariables.g_bFirstMotor == true)
						log.Info("This is the first Generator to install in the environment");
					else
						log.Info("This is an additional Pooled Generator to install in the environment");
				}
			}

			return true;
		}

		/// <summary>
		/// Shows the message through the display callback only when that callback is set, because
		/// of the ?. operator. It then always throws, so a call to it never returns normally.
		/// </summary>
		private static void RaiseSqlTableCreateError(PrepareSqlTables table)
		{
			// FullSqlTable supplies the table name that is quoted in the message.
			string strProblem = "Failed to create table '" + table.FullSqlTable + "'";
			GlobalVariables.g_fnDisplayMessage?.Invoke(strProblem);
			// The thrown ApplicationException carries the same text that was displayed, so a
			// caller that catches it can report it without rebuilding the message.
			throw new ApplicationException(strProblem);
		}
	}
}
