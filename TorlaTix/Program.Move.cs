/*
 * Re-points generators to a different SQL Server database, and moves this machine's installation
 * folders to a new root. Both operations read their inputs from GlobalVariables and report bad
 * input as MyUserException. MoveSQLDatabase first checks the target database: its collation, its
 * required tables and its license rows. Only after that does it stop the generator services,
 * rewrite each generator's config files and registry values, and restart the services in a finally
 * block. MoveInstallPath stops the local service, then makes every registry lookup and
 * empty-folder check before copying anything. It then relocates each component, re-creates its
 * share, updates the registry and the engine row, and points the service at the new binary before
 * restarting it. Each operation ends by recording a user event that gives the old and new values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Repository;
using PelvatraCommon;
using PelvatraWin32APIHelper;
using PelvatraOmegaCommon;
using PelvatraOmegaCore;
using PelvatraGSOHelper;
using PelvatraOmegaDataLink;
using PelvatraSIEM_DATA.Models;
using PelvatraSIEM_DATA;
using PelvatraRTCore;
using PelvatraSIEM_DAL;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;
using PelvatraGSO_DAL;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using RalriTor;

namespace TorlaTix
{
    internal partial class Program
    {
        /// <summary>
        /// Each failed check throws before any generator is touched. The new settings come from
        /// GlobalVariables: server, database, account, password and the two TLS flags.
        /// </summary>
        private static void MoveSQLDatabase()
        {
            // Offload engines cannot run this operation.
            if (GlobalVariables.g_eEngineType == EngineType.Offload)
                throw new MyUserException("Machine '{0}' is NOT a Primary Generator or Secondary Generator", GlobalVariables.EngineName);

            // The new connection string is always built as SQL Server and probed with
            // SqlConnection, so other database types are rejected here.
            if (GlobalVariables.g_SQLDbCfgInfo.SqlType != SQLType.SQLSERVER)
                throw new MyUserException("Product does NOT use SQL Server");

            // Check that new database differs from the current one
            if (String.IsNullOrEmpty(GlobalVariables.g_new_sql_server))
                throw new MyUserException("Missing argument: /server");
            if (String.IsNullOrEmpty(GlobalVariables.g_new_sql_database))
                throw new MyUserException("Missing argument: /database");

            // Both names are compared ignoring case, and the move is refused only when both match.
            // For example, "SRV1"/"db1" against "srv1"/"DB1" throws, but changing only the
            // database is allowed.
            if (String.Compare(GlobalVariables.g_new_sql_server, GlobalVariables.g_SQLDbCfgInfo.SqlServer, true) == 0 &&
                String.Compare(GlobalVariables.g_new_sql_database, GlobalVariables.g_SQLDbCfgInfo.SqlDatabase, true) == 0)
                throw new MyUserException("The specified SQL Database is the same as the currently used one");

            // log_str is built after the using block below, so the data context has been disposed
            // before the audit entry is written.
            string old_conn_str, new_conn_str, log_str;
            // This context supplies the list of generators. The connection string taken from the
            // same class becomes the "old value" in the audit message.
            using (PelvatraGSO_DataContext PelvatraDbCtx = PelvatraGSO_COPIA.GetDbContext())
            {
                old_conn_str = PelvatraGSO_COPIA.GetConnectionString();

                // new_sqlinfo is set up through Clone with the current settings. Fields not
                // overwritten below, such as LogonOption and SqlType, keep their current values.
                SQLDbCfgInfo new_sqlinfo = new SQLDbCfgInfo();
                new_sqlinfo.Clone(GlobalVariables.g_SQLDbCfgInfo);
                new_sqlinfo.SqlServer = GlobalVariables.g_new_sql_server;
                new_sqlinfo.SqlDatabase = GlobalVariables.g_new_sql_database;

                // Logon and password come straight from the command-line globals and may be empty;
                // the next check handles that case.
                new_sqlinfo.SqlLogon = GlobalVariables.g_account;
                new_sqlinfo.SqlPassword = GlobalVariables.g_password;
                new_sqlinfo.TrustServerCertificate = GlobalVariables.g_TrustServerCertificate;
                new_sqlinfo.Encrypt = GlobalVariables.g_Encrypt;

                string encrypted_password;
                // If either the logon or the password is empty, a null password goes into the
                // connection string and into every config file. Otherwise the value from
                // EncryptOrDecryptPassword(..., false) is used in both places.
                if (String.IsNullOrEmpty(new_sqlinfo.SqlLogon) || String.IsNullOrEmpty(new_sqlinfo.SqlPassword))
                    encrypted_password = null;
                else
                    encrypted_password = Utilities.EncryptOrDecryptPassword(new_sqlinfo.SqlLogon, new_sqlinfo.SqlPassword, false);
                new_conn_str = Utilities.MakeConnectionString(PelvatraCommon.SQLType.SQLSERVER,
                        new_sqlinfo.SqlServer, new_sqlinfo.SqlDatabase, new_sqlinfo.LogonOption, new_sqlinfo.SqlLogon, encrypted_password,
                        new_sqlinfo.TrustServerCertificate, new_sqlinfo.Encrypt);

                // Check new database collation
                try
                {
                    string sql_collation;
                    // The collation comes back through the out parameter and is logged padded to
                    // width 40. Any exception is re-thrown, so a failed probe aborts before any
                    // service is stopped.
                    PelvatraCommon.Utilities.TestSQLCollation(new_conn_str, out sql_collation);
                    log.Info(Utilities.PairValues("SQL Collation", sql_collation, 40));
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // Check new database if ready
                try
                {
                    // This connection is opened separately from the data context. The first catch
                    // passes the validation messages below through unchanged; any other failure
                    // becomes a generic "Cannot connect" error.
                    using (SqlConnection cn = new SqlConnection(new_conn_str))
                    {
                        cn.Open();

                        // Check mandatory Pelvatra Omega database tables
                        string[] mandatory_table = new string[] {
                            "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH",
                            "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH",
                            "VALNEVO_OMEGA_ENGINE"
                        };
                        // GetSchema("Tables") returns one row per table. Each required name is
                        // matched against the table_name column ignoring case, and the first name
                        // not found throws.
                        DataTable schema = cn.GetSchema("Tables");
                        foreach (string table_name in mandatory_table)
                        {
                            bool found = false;
                            foreach (DataRow row in schema.Rows)
                            {
                                if (String.Compare((string)row["table_name"], table_name, true) == 0)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                                throw new MyUserException("Selected SQL Database does not contain Pelvatra Omega tables.\r\nNew Database should be restored from backup of current database.");
                        }

                        // Check mandatory Pelvatra Omega database rows
                        using (SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH", cn))
                        {
                            // COUNT(*) comes back as an int. A database that has the tables but an
                            // empty license table is rejected as well, with the same advice to
                            // restore from a backup.
                            int row_count = (int)cmd.ExecuteScalar();
                            if (row_count <= 0)
                                throw new MyUserException("Selected SQL Database does not contain Pelvatra Omega data.\r\nNew Database should be restored from backup of current database.");
                        }
                    }
                }
                catch (MyUserException ex)
                {
                    throw ex;
                }
                catch (Exception)
                {
                    // This also catches failures of GetSchema or ExecuteScalar, such as missing
                    // permissions, and reports them as a connection failure.
                    throw new MyUserException("Cannot connect to SQL Server Database {0} ({1})", new_sqlinfo.SqlDatabase, new_sqlinfo.SqlServer);
                }

                // Get all Generators
                List<OmegaMotorTable> allGenerators = PelvatraDbCtx.omegamotors.ToList();

                // Stop all Generator services
                StartStopGenerators(allGenerators, false);

                // Update all Generators
                try
                {
                    // allGenerators was read once with ToList, so the stop, the updates and the
                    // restart in the finally block all work on the same set of rows.
                    foreach (OmegaMotorTable generator in allGenerators)
                    {
                        // The NETBIOS value is preferred when it is not empty. For example, name
                        // "GEN-A" with an empty NETBIOS gives the host "GEN-A" for the UNC paths
                        // and the registry update.
                        string unc_netbios_name = String.IsNullOrEmpty(generator.NETBIOS) ? generator.name : generator.NETBIOS;

                        // Update Config.xml for Pelvatra Omega
                        string config_file_path = PelvatraCommon.Utilities.GetUNCPath(unc_netbios_name, generator.home_path, true);
                        // The config file is read from the generator's home folder over UNC and
                        // saved with the new server, database and credentials. SqlType stays at
                        // the current value, which the earlier check requires to be SQL Server.
                        SQLConfigInfo.SaveConfigXml(SQLConfigInfo.GetConfigXml(config_file_path),
                            GlobalVariables.g_SQLDbCfgInfo.SqlType,
                            new_sqlinfo.SqlServer, new_sqlinfo.SqlDatabase,
                            new_sqlinfo.LogonOption, new_sqlinfo.SqlLogon, encrypted_password, new_sqlinfo.TrustServerCertificate, new_sqlinfo.Encrypt);

                        // Update Registry for Pelvatra Omega
                        string reg_suffix = "PELVATRA_OMEGA";
                        // The suffix depends on the engine running this tool, not on the generator
                        // row. On a Secondary engine every generator gets the
                        // "PELVATRA_OMEGA@DAUGHTER" key.
                        if (GlobalVariables.g_eEngineType == EngineType.Secondary)
                            reg_suffix += "@DAUGHTER";
                        UpdateSQLRegHive(unc_netbios_name, reg_suffix, new_sqlinfo);

                        // The path to the alert component is computed for every generator but used
                        // only in the Primary branch.
                        config_file_path = PelvatraCommon.Utilities.GetUNCPath(unc_netbios_name, generator.aam_home_path, true);
                        // Only a Primary engine also updates the alert and forecaster configs and
                        // registry values of each generator.
                        if (GlobalVariables.g_eEngineType == EngineType.Primary)
                        {
                            // Update Config.xml for Pelvatra Alert Mechanism
                            SQLConfigInfo.SaveConfigXml(SQLConfigInfo.GetConfigXml(config_file_path),
                                GlobalVariables.g_SQLDbCfgInfo.SqlType,
                                new_sqlinfo.SqlServer, new_sqlinfo.SqlDatabase,
                                new_sqlinfo.LogonOption, new_sqlinfo.SqlLogon, encrypted_password, new_sqlinfo.TrustServerCertificate, new_sqlinfo.Encrypt);

                            // Update Registry for Pelvatra Alert Mechanism
                            UpdateSQLRegHive(unc_netbios_name, "PELVATRA_ALERT_MECHANISM", new_sqlinfo);

                            // Update Config.xml for Pelvatra Forecaster
                            config_file_path = PelvatraCommon.Utilities.GetUNCPath(unc_netbios_name, generator.aof_home_path, true);
                            SQLConfigInfo.SaveConfigXml(SQLConfigInfo.GetConfigXml(config_file_path),
                                GlobalVariables.g_SQLDbCfgInfo.SqlType,
                                new_sqlinfo.SqlServer, new_sqlinfo.SqlDatabase,
                                new_sqlinfo.LogonOption, new_sqlinfo.SqlLogon, encrypted_password, new_sqlinfo.TrustServerCertificate, new_sqlinfo.Encrypt);

                            // Update Registry for Pelvatra Forecaster
                            UpdateSQLRegHive(unc_netbios_name, "PELVATRA_OMEGA_FORECASTER", new_sqlinfo);

                            // If any update throws, the finally block still restarts every
                            // generator. Generators already processed keep the new settings, and
                            // the rest keep the old ones.
                            log.InfoFormat("UPDATED Primary Generator: {0}", generator.name);
                        }
                        else
                        {
                            log.InfoFormat("UPDATED Secondary Generator: {0}", generator.name);
                        }
                    }
                }
                finally
                {
                    // Start all Generator services
                    StartStopGenerators(allGenerators, true);
                }
            }

            // Placeholder {4} is "Secondary" for a Secondary engine and "Primary" otherwise.
            // Old and new connection strings are masked before they are logged.
            log_str = string.Format("SQL Connection String Changed for {4} Generators\r\nOld Value: {0}\r\nNew Value: {1}\r\nOperated By: {2}\r\nOperated At: {3}",
                Utilities.MaskConnectionString(old_conn_str, false), Utilities.MaskConnectionString(new_conn_str, true),
                Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, (GlobalVariables.g_eEngineType == EngineType.Secondary) ? "Secondary" : "Primary");

            // The audit row is written only after all generators have been restarted, and it goes
            // into the new database. The table name is formatted into the SQL as a constant, and
            // all values are passed as parameters.
            if (GlobalVariables.g_eEngineType == EngineType.Primary)
            {
                // Update new SQL database
                using (SqlConnection cn = new SqlConnection(new_conn_str))
                {
                    cn.Open();

                    // Insert user event into new SQL database
                    using (SqlCommand cmd = new SqlCommand(string.Format("INSERT INTO {0} ([UUID], [PRODUCT], [USER], [WORKSTATION], [SEVERITY], [SOURCE], [ENTITY], [EVENT_TIME_UTC], [MESSAGE]) " +
                            "VALUES (@UUID, @PRODUCT, @USER, @WORKSTATION, @SEVERITY, @SOURCE, @ENTITY, @EVENT_TIME_UTC, @MESSAGE)", "VALNEVO_OMEGA_USER_EVENT"), cn))
                    {
                        // Each event gets a fresh GUID and a UTC timestamp, and the severity is
                        // stored as the integer value of Important.
                        cmd.Parameters.Add(new SqlParameter("@UUID", Guid.NewGuid()));
                        cmd.Parameters.Add(new SqlParameter("@PRODUCT", "Pelvatra Omega"));
                        cmd.Parameters.Add(new SqlParameter("@USER", Environment.UserDomainName + "\\" + Environment.UserName));
                        cmd.Parameters.Add(new SqlParameter("@WORKSTATION", Environment.MachineName));
                        cmd.Parameters.Add(new SqlParameter("@SEVERITY", (int)UserEventSeverity.Important));
                        cmd.Parameters.Add(new SqlParameter("@SOURCE", "TorlaTix"));
                        cmd.Parameters.Add(new SqlParameter("@ENTITY", "SQL Database"));
                        cmd.Parameters.Add(new SqlParameter("@EVENT_TIME_UTC", DateTime.UtcNow));
                        cmd.Parameters.Add(new SqlParameter("@MESSAGE", log_str));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            else
            {
                // This is a Secondary Generator which has no access to new SQL database, write to Windows Event Log instead.
                LogUserEvent("Pelvatra Omega", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, (int)UserEventSeverity.Important,
                    "TorlaTix", "SQL Database", log_str);
            }
        }

        /// <summary>
        /// Moves the local installation under the root in g_value. Order matters: stop the service,
        /// run all checks, copy each component and re-point its share, registry and engine row,
        /// then re-point and start the service.
        /// </summary>
        private static void MoveInstallPath()
        {
            if (String.IsNullOrEmpty(GlobalVariables.g_value))
                throw new MyUserException("Missing argument: /path");

            // A missing root folder is created, along with any missing parent folders.
            if (!System.IO.Directory.Exists(GlobalVariables.g_value))
                System.IO.Directory.CreateDirectory(GlobalVariables.g_value);

            // Stop Omega service
            string service_name, service_display_name;
            GetLocalServiceNameString(out service_name, out service_display_name);
            log.InfoFormat("Stopping Windows service '{0}'...", service_display_name);
            // The true argument is passed to StopService, and then a fixed 10-second pause follows
            // before any files are read.
            ServiceInstaller.StopService(Environment.MachineName, service_name, true);
            System.Threading.Thread.Sleep(1000 * 10);
            log.Info("Stopped");

            // Collects the old home paths in copy order: alert, forecaster, then the main product.
            // The main product is always added, so the list ends with three entries on a Primary
            // engine and one otherwise.
            List<string> log_paths = new List<string>();

            string dest_path;
            // The folder suffix is empty when the engine name equals the machine name, ignoring
            // case. Otherwise it is "@" plus the engine name: engine "NODE2" on machine "HOST1"
            // gives "PelvatraOmega@NODE2".
            string config_folder_name = (String.Compare(GlobalVariables.EngineName, Environment.MachineName, true) == 0) ? string.Empty : "@" + GlobalVariables.EngineName;

            // For Primary Generator, also handle installations of Pelvatra Alert Mechanism and Pelvatra Forecaster.
            string aam_home_path = null, aof_home_path = null;
            // On a Primary engine, both extra components are located and their destinations
            // checked before anything is copied. A failed check therefore leaves no component
            // half-moved.
            if (GlobalVariables.g_eEngineType == EngineType.Primary)
            {
                // Determine location of Pelvatra Alert Mechanism
                if (!PelvatraCommon.Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", GlobalVariables.EngineName, out aam_home_path))
                    throw new MyUserException("Cannot determine Pelvatra Alert Mechanism Home Path");

                // Check if destination folder exists and is empty
                dest_path = System.IO.Path.Combine(GlobalVariables.g_value, "PelvatraAlertMechanism" + config_folder_name);
                // A destination that exists but is empty passes, and so does one that does not
                // exist. Any file or subfolder in it throws.
                if (System.IO.Directory.Exists(dest_path))
                {
                    if (System.IO.Directory.GetFiles(dest_path).Length > 0 ||
                        System.IO.Directory.GetDirectories(dest_path).Length > 0)
                        throw new MyUserException("Destination path is NOT empty ({0})", dest_path);
                }

                // Determine location of Pelvatra Forecaster
                if (!PelvatraCommon.Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.EngineName, out aof_home_path))
                    throw new MyUserException("Cannot determine Pelvatra Forecaster Home Path");

                // Check if destination folder exists and is empty
                dest_path = System.IO.Path.Combine(GlobalVariables.g_value, "PelvatraForecaster" + config_folder_name);
                if (System.IO.Directory.Exists(dest_path))
                {
                    if (System.IO.Directory.GetFiles(dest_path).Length > 0 ||
                        System.IO.Directory.GetDirectories(dest_path).Length > 0)
                        throw new MyUserException("Destination path is NOT empty ({0})", dest_path);
                }
            }

            // Determine location of Pelvatra Omega
            string home_path = null;
            string reg_key = "Software\\Pelvatra\\PELVATRA_OMEGA";
            // A Secondary engine keeps its Omega settings under the "@DAUGHTER" key, and the
            // registry update further down uses the same suffix.
            if (GlobalVariables.g_eEngineType == EngineType.Secondary)
                reg_key += "@DAUGHTER";
            // GetHomePathByReg reports success as a bool and returns the home path through the out
            // parameter, looked up under the engine name.
            if (!PelvatraCommon.Utilities.GetHomePathByReg(reg_key, GlobalVariables.EngineName, out home_path))
                throw new MyUserException("Cannot determine Pelvatra Omega Home Path");

            // Check if destination folder exists and is empty
            dest_path = System.IO.Path.Combine(GlobalVariables.g_value, "PelvatraOmega" + config_folder_name);
            if (System.IO.Directory.Exists(dest_path))
            {
                if (System.IO.Directory.GetFiles(dest_path).Length > 0 ||
                    System.IO.Directory.GetDirectories(dest_path).Length > 0)
                    throw new MyUserException("Destination path is NOT empty ({0})", dest_path);
            }

            // Handle Pelvatra Alert Mechanism and Pelvatra Forecaster for Primary Generator
            string reg_suffix;
            // Each component follows the same steps: copy the files, delete the old share by name,
            // re-create it on the new folder for Administrators, update the registry home path,
            // then update the engine row.
            if (GlobalVariables.g_eEngineType == EngineType.Primary)
            {
                // Copy Pelvatra Alert Mechanism files
                log.Info("Copying Pelvatra Alert Mechanism Files...");
                dest_path = System.IO.Path.Combine(GlobalVariables.g_value, "PelvatraAlertMechanism" + config_folder_name);
                PelvatraCommon.Utilities.CopyDirectory(aam_home_path, dest_path, true);

                PelvatraCommon.Utilities.DeleteShareFolder(GlobalVariables.AAMShare);
                PelvatraCommon.Utilities.PrepareShareFolder(dest_path, GlobalVariables.AAMShare, "Pelvatra Alert Mechanism share",
                    new string[] { "" }, new string[] { "Administrators" });

                // Update Registry for Pelvatra Alert Mechanism
                UpdateHomePathRegHive("PELVATRA_ALERT_MECHANISM", dest_path);

                using (PelvatraGSO_DataContext PelvatraDbCtx = PelvatraGSO_COPIA.GetDbContext())
                {
                    // The engine row is matched by name. If no row matches, only the database
                    // update is skipped; the files, share and registry have already been changed.
                    OmegaMotorTable my_motor = PelvatraDbCtx.omegamotors.Where(m => m.name == GlobalVariables.EngineName).FirstOrDefault();
                    if (my_motor != null)
                    {
                        my_motor.aam_home_path = dest_path;
                        PelvatraDbCtx.SaveChanges();
                    }
                }

                // The recorded path is the old one, which the final message tells the user to
                // remove by hand.
                log_paths.Add(aam_home_path);

                // Determine location of Pelvatra Forecaster
                if (!PelvatraCommon.Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.EngineName, out aof_home_path))
                    throw new MyUserException("Cannot determine Pelvatra Forecaster Home Path");

                // Copy Pelvatra Forecaster files
                log.Info("Copying Pelvatra Forecaster Files...");
                dest_path = System.IO.Path.Combine(GlobalVariables.g_value, "PelvatraForecaster" + config_folder_name);
                PelvatraCommon.Utilities.CopyDirectory(aof_home_path, dest_path, true);
                PelvatraCommon.Utilities.DeleteShareFolder(GlobalVariables.AOFShare);
                PelvatraCommon.Utilities.PrepareShareFolder(dest_path, GlobalVariables.AOFShare, "Pelvatra Forecaster share",
                    new string[] { "" }, new string[] { "Administrators" });

                // Update Registry for Pelvatra Forecaster
                UpdateHomePathRegHive("PELVATRA_OMEGA_FORECASTER", dest_path);

                using (PelvatraGSO_DataContext PelvatraDbCtx = PelvatraGSO_COPIA.GetDbContext())
                {
                    OmegaMotorTable my_motor = PelvatraDbCtx.omegamotors.Where(m => m.name == GlobalVariables.EngineName).FirstOrDefault();
                    if (my_motor != null)
                    {
                        my_motor.aof_home_path = dest_path;
                        PelvatraDbCtx.SaveChanges();
                    }
                }

                log_paths.Add(aof_home_path);
            }

            // Copy Pelvatra Omega files
            log.Info("Copying Pelvatra Omega Files...");
            dest_path = System.IO.Path.Combine(GlobalVariables.g_value, "PelvatraOmega" + config_folder_name);
            PelvatraCommon.Utilities.CopyDirectory(home_path, dest_path, true);
            PelvatraCommon.Utilities.DeleteShareFolder(GlobalVariables.OmegaShare);
            PelvatraCommon.Utilities.PrepareShareFolder(dest_path, GlobalVariables.OmegaShare, "Pelvatra Omega share",
                new string[] { "" }, new string[] { "Administrators" });

            // Update Registry for Pelvatra Omega
            reg_suffix = "PELVATRA_OMEGA";
            // The same suffix rule as for reg_key applies, so a Secondary engine updates its
            // "@DAUGHTER" entry.
            if (GlobalVariables.g_eEngineType == EngineType.Secondary)
                reg_suffix += "@DAUGHTER";
            UpdateHomePathRegHive(reg_suffix, dest_path);

            using (PelvatraGSO_DataContext PelvatraDbCtx = PelvatraGSO_COPIA.GetDbContext())
            {
                OmegaMotorTable my_motor = PelvatraDbCtx.omegamotors.Where(m => m.name == GlobalVariables.EngineName).FirstOrDefault();
                if (my_motor != null)
                {
                    my_motor.home_path = dest_path;
                    PelvatraDbCtx.SaveChanges();
                }
            }

            log_paths.Add(home_path);

            // Change service binary path
            log.InfoFormat("Configuring Service binary path: {0}", System.IO.Path.Combine(dest_path, "PelvatraOmegaSvc.exe"));
            // The service is pointed at the executable in the new folder before it starts, so it
            // runs from the copied files.
            ServiceInstaller.SetServicePath(Environment.MachineName, service_name, System.IO.Path.Combine(dest_path, "PelvatraOmegaSvc.exe"));
            log.Info("Configured");

            // Start Omega service
            log.InfoFormat("Starting Windows service '{0}'...", service_display_name);
            // StartService receives true and 30; the Started line is logged only if the call
            // returns without throwing.
            ServiceInstaller.StartService(Environment.MachineName, service_name, true, 30);
            log.Info("Started");

            // Log user event
            LogUserEvent("Pelvatra Omega", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, (int)UserEventSeverity.Important,
                "TorlaTix", "Installation Path", "Installation Path Changed for Local Generator '{2}'\r\nOld Value: {0}\r\nNew Value: {1}\r\nOperated By: {3}\r\nOperated At: {4}",
                home_path.Substring(0, home_path.Length - ("PelvatraOmega" + config_folder_name).Length - 1), GlobalVariables.g_value, GlobalVariables.EngineName,
                Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);

            // Three old paths (Primary engine) get a numbered list starting at 1, and a single
            // path gets the singular message.
            if (log_paths.Count > 1)
            {
                System.Console.WriteLine("*** Old Installation Paths are NOT deleted for safety purpose.\r\nThey can be removed after you have confirmed everything is working properly.");
                for (int i = 0; i < log_paths.Count; i++)
                {
                    System.Console.WriteLine("{0}. {1}", i + 1, log_paths[i]);
                }
            }
            else
            {
                System.Console.WriteLine("*** Old Installation Path is NOT deleted for safety purpose.\r\nIt can be removed after you have confirmed everything is working properly.\r\nOld Installation Path: {0}",
                    log_paths.First());
            }
            System.Console.WriteLine();
        }
    }
}
