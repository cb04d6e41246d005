/*
 * Administrative commands for a generator installation. They act on several databases, each
 * through its own context, and on Windows services. Every command reads shared settings from
 * GlobalVariables: engine type, engine name, working mode, account, password and redirect email.
 * WipeSystem only proceeds while the stored working mode is SuspendedMode, and SetEngineMode is
 * the method here that writes that mode, so it has to run first. WipeSystem and SetServiceAccount
 * then hand generator records to StartStopGenerators or StartStopGenerator, and every successful
 * command ends with a LogUserEvent audit entry.
 */
using PelvatraCommon;
using PelvatraGSOHelper;
using PelvatraOmegaCommon;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace TorlaTix
{
    internal partial class Program
    {
        /// <summary>
        /// Deletes all control-information rows across the Atlas, GSO, AAM, CAL, SIEM and Omega
        /// stores after an interactive confirmation, then passes the generator list to
        /// StartStopGenerators. Only a primary installation in suspended mode gets past the guards.
        /// </summary>
        private static void WipeSystem()
        {
            // The engine-type check runs before anything is read or written, so a secondary or
            // offload installation leaves the system untouched.
            if (GlobalVariables.g_eEngineType != PelvatraOmegaCommon.EngineType.Primary)
                throw new MyUserException($"Current installation ({GlobalVariables.EngineName}) is not a primary Generator");

            // If the mode value is absent, the default NormalMode is compared instead, which is
            // not SuspendedMode, so the wipe is refused. Only an explicit SuspendedMode value lets
            // it continue.
            if (Helper.GetCommonMobarIntValue(PelvatraOmegaCommon.MagicWord.SYSTEM_WORKING_MODE, (int)PelvatraCommon.SystemWorkingMode.NormalMode) != (int)PelvatraCommon.SystemWorkingMode.SuspendedMode)
                throw new MyUserException("System Must Be In Suspended Mode First Before Wiping Out Control Information");

            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
            Console.WriteLine();
            Console.WriteLine();
            Console.Write($"Are You Sure To Continue (Y/N)? ");
            // A null ReadLine (end of input) becomes false through the null-coalescing operator
            // and counts as No. Input is upper-cased before the prefix test, so "y", "Yes" and
            // "YES" all continue, while an empty line or "n" aborts.
            if (!(Console.ReadLine()?.ToUpper().StartsWith("Y", StringComparison.Ordinal) ?? false))
            {
                Console.WriteLine();
                // Returning here skips both the deletions and the audit event.
                Console.Write($"System Is NOT Changed");
                return;
            }

            // Each DELETE is a separate ExecuteSqlCommand call, and each store has its own
            // context. If a later statement throws, the deletions already done stay in place, and
            // the remaining stores and the audit event are skipped as the exception propagates.
            using (var db = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
            {
                log.Info("Deleting CMDB-X...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_NETWORK_GROUP");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_CMDBX_ENTITY");
                log.Info("Deleted");

                log.Info("Deleting Monitoring Groups...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_MONITORING_GROUP");
                log.Info("Deleted");

                log.Info("Deleting Credentials...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_CREDENTIAL");
                log.Info("Deleted");
            }

            // Only the location and contact tables are cleared in this store. The omegamotors rows
            // survive, which is why they can be read again at the end.
            using (var db = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
            {
                log.Info("Deleting Locations...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_LOCATION");
                log.Info("Deleted");

                log.Info("Deleting Contacts...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_CONTACT");
                log.Info("Deleted");
            }

            using (var db = AAM_DAL.AAM_COPIA.GetDbContext())
            {
                log.Info("Deleting Pelvatra SuperMaps...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MAP");
                log.Info("Deleted");

                log.Info("Deleting Alerts...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_ALERT");
                log.Info("Deleted");

                log.Info("Deleting Macros...");
                // Every table in the macro group is cleared before the single "Deleted" log line.
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_ALERT");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_EMAIL");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_EVENT_ID");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_PROGRAM");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_SERVICE");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_SMS");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_USER");
                log.Info("Deleted");
            }

            using (var db = CAL_DAL.CAL_COPIA.GetDbContext())
            {
                log.Info("Deleting Calendars...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_CALENDAR");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_HOLIDAY");
                log.Info("Deleted");
            }

            using (var db = PelvatraSIEM_DAL.PelvatraSIEM_COPIA.GetDbContext())
            {
                log.Info("Deleting Archive Repository...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_SIEM_ARCHIVE_REPOSITORY");
                log.Info("Deleted");

                log.Info("Deleting Pelvatra SIEM-Complete Policies...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_SIEM_POLICY");
                log.Info("Deleted");
            }

            using (var db = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
            {
                log.Info("Deleting Relators...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_RELATOR");
                log.Info("Deleted");

                log.Info("Deleting Workflows...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_WORKFLOW");
                log.Info("Deleted");

                log.Info("Deleting Network Scans...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_NETWORK_SCAN");
                log.Info("Deleted");

                log.Info("Deleting Pelvatra Omega Baseline Rules...");
                db.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_BASELINE_RULE");
                log.Info("Deleted");

                // The vendor list supplies extra rule tables whose names come from vendor.rule and
                // are placed directly into the SQL text. Vendors with a null or empty rule have no
                // table and are skipped.
                foreach (var vendor in PelvatraOmegaRTInfo.VendorInfo.GetVendors())
                {
                    if (!string.IsNullOrEmpty(vendor.rule))
                    {
                        log.Info($"Deleting {vendor.name} Rules...");
                        db.Database.ExecuteSqlCommand($"DELETE FROM {vendor.rule}");
                        log.Info("Deleted");
                    }
                }
            }

            // The generator records are materialised with ToList inside a fresh GSO context, after
            // every deletion has succeeded.
            using (var db = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                StartStopGenerators(db.omegamotors.ToList());

            LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Product Administrator",
"Successfully *** WIPE CLEAN *** Control Information \r\nOperated By: {0} \r\nOperated At: {1}",
Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
        }

        /// <summary>
        /// Stores the working mode and the trial-mode email redirect held in GlobalVariables, then
        /// records an audit event whose wording depends on the mode. Only a primary installation
        /// may do this.
        /// </summary>
        private static void SetEngineMode()
        {
            if (GlobalVariables.g_eEngineType != PelvatraOmegaCommon.EngineType.Primary)
                throw new MyUserException($"Current installation ({GlobalVariables.EngineName}) is not a primary Generator");

            // Both values are written whatever the mode, so a null or empty g_additional_email
            // replaces any earlier redirect even when switching to normal or suspended mode.
            Helper.SetCommonMobarIntValue(PelvatraOmegaCommon.MagicWord.SYSTEM_WORKING_MODE, (int)GlobalVariables.g_EngineMode);
            Helper.SetCommonMobarStringValue(PelvatraOmegaCommon.MagicWord.TRAIL_MODE_EMAIL_REDIRECT, GlobalVariables.g_additional_email);
            // The switch only chooses the audit message; the stored values were already set above.
            switch (GlobalVariables.g_EngineMode)
            {
                case PelvatraCommon.SystemWorkingMode.SuspendedMode:
                    LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Product Administrator",
"Successfully set System to *** SUSPENDED MODE *** \r\nOperated By: {0} \r\nOperated At: {1}",
Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
                    break;
                case PelvatraCommon.SystemWorkingMode.TrialMode:
                    string additional;
                    // An empty redirect is reported as alerts stopped. A non-empty value V is
                    // reported as "Redirect Email Alert to V" inside the {0} placeholder.
                    if (string.IsNullOrEmpty(GlobalVariables.g_additional_email))
                        additional = "Email Alert Stopped";
                    else
                        additional = $"Redirect Email Alert to {GlobalVariables.g_additional_email}";

                    LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Product Administrator",
"Successfully set System to *** TRIAL MODE *** ({0})\r\nOperated By: {1} \r\nOperated At: {2}",
additional, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
                    break;
                // NormalMode and any other enum value not matched above are all logged as NORMAL
                // MODE.
                default:
                    LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Product Administrator",
"Successfully set System to NORMAL MODE\r\nOperated By: {0} \r\nOperated At: {1}",
Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
                    break;
            }
        }

        /// <summary>
        /// Makes the configured Windows account a Product Administrator in the GSO user table. It
        /// creates the row if it is missing, and clears lockout, failure count and MFA settings.
        /// </summary>
        private static void ResetAdmin()
        {
            if (GlobalVariables.g_eEngineType != PelvatraOmegaCommon.EngineType.Primary)
                throw new MyUserException($"Current installation ({GlobalVariables.EngineName}) is not a primary Generator");

            // With no account given, the account the service runs under is used. That fallback is
            // rejected when it ends in '$' (GMSA), because an explicit user is required; an
            // explicitly supplied account is not checked this way.
            if (string.IsNullOrEmpty(GlobalVariables.g_account))
            {
                GlobalVariables.g_account = GetServiceAccount();
                if (GlobalVariables.g_account.EndsWith("$"))
                    throw new MyUserException($"Service account '{GlobalVariables.g_account}' is a GMSA account. Please specify explicit user for Product Administrator");
            }

            // The context is opened with an audit identity built from the engine name and the
            // target account.
            using (var db = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext(GetDbAuditUser(GlobalVariables.EngineName, GlobalVariables.g_account)))
            {
                // Matching is done on the upper-cased name, so "Domain\admin" and "DOMAIN\ADMIN"
                // find the same row. FirstOrDefault yields null when none exists, which triggers
                // creation below.
                var user = db.omegausers.Where((m) => m.name == GlobalVariables.g_account.ToUpper()).FirstOrDefault();
                bool new_user = false;
                if (user == null)
                {
                    user = new PelvatraGSO_DATA.Models.OmegaUserTable()
                    {
                        uuid = Guid.NewGuid(),
                        original_name = GlobalVariables.g_account
                    };
                    // name is derived from original_name in the same upper-cased form the lookup
                    // uses, so a later reset finds this row again. original_name keeps the
                    // spelling as given.
                    user.name = user.original_name.ToUpper();
                    db.omegausers.Add(user);
                    new_user = true;
                }

                // These settings are applied to new and existing rows alike. roles is replaced
                // outright by "Administrator", so any other roles the user had are dropped.
                user.user_type = (int)PelvatraGSO_DATA.Models.OmegaUserTable.UserType.Windows;
                user.not_allowed = false;
                user.locked_out = false;
                user.failure_count = 0;
                user.roles = "Administrator";
                user.mfa_email = null;
                user.mfa_secret = null;
                // The header is initialised with the new-row flag, and the checksum is computed
                // last so it covers every field set above. A field changed after this line would
                // not match the stored checksum.
                user.record_header.Initialize(new_user);
                user.record_header.md5_checksum = user.calculateCheckSum();
                // Inserts the new row or updates the existing one in a single save.
                db.SaveChanges();

                LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName,
(int)PelvatraOmegaCommon.EventType.Administrator, "TorlaTix", "Product Administrator",
"Successfully reset Product Administrator\r\nWindows Account: {0}\r\nOperated By: {1} \r\nOperated At: {2}",
GlobalVariables.g_account, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
            }
        }

        /// <summary>
        /// Validates the target service account, then sets it as the logon account of generator
        /// services. An offload installation updates only its own service. Other installations walk
        /// the generator tables and update every non-remote machine, passing each one to
        /// StartStopGenerator.
        /// </summary>
        private static void SetServiceAccount()
        {
            uint reason_code;
            // The fallback to the current service account ends the command if that account is
            // GMSA, since there is no password to change.
            if (string.IsNullOrEmpty(GlobalVariables.g_account))
            {
                GlobalVariables.g_account = GetServiceAccount();
                if (GlobalVariables.g_account.EndsWith("$"))
                    throw new MyUserException($"Service account '{GlobalVariables.g_account}' is a GMSA account. No need to update password");
            }

            // An explicitly supplied GMSA account is checked with TestGMSA and needs no password.
            // Any other account must come with g_password and pass a logon test, and a failure
            // throws before any service is touched.
            if (GlobalVariables.g_account.EndsWith("$"))
            {
                GlobalVariables.TestGMSA(GlobalVariables.g_account);
            }
            else
            {
                if (string.IsNullOrEmpty(GlobalVariables.g_password))
                    throw new MyUserException($"Missing argument: /password");

                List<string> user_sids;
                if (!PelvatraWin32APIHelper.TestLogonUser.TestPassword(GlobalVariables.g_account, GlobalVariables.g_password, out user_sids, out reason_code))
                    throw new MyUserException($"Could not validate password for service account '{GlobalVariables.g_account}'. Please double check account and password");
            }

            if (GlobalVariables.g_eEngineType == PelvatraOmegaCommon.EngineType.Offload)
            {
                string remote_machine_name;
                // The case-insensitive match means machine "HOSTA" with EngineName "hosta" gives
                // an empty remote name; any other EngineName is passed on as the remote name.
                if (string.Compare(Environment.MachineName, GlobalVariables.EngineName, true) == 0)
                    remote_machine_name = string.Empty;
                else
                    remote_machine_name = GlobalVariables.EngineName;

                // The local service name is resolved here and used as the service to reconfigure
                // on this machine.
                GetLocalServiceNameString(out string resolved_name, out string local_description);

                // Failures are logged and swallowed, so the command returns normally even when the
                // service update fails.
                try
                {
                    PelvatraWin32APIHelper.ServiceInstaller.SetServiceStartName(Environment.MachineName, resolved_name, GlobalVariables.g_account, GlobalVariables.g_password);
                    StartStopGenerator(PelvatraOmegaCommon.EngineType.Offload, Environment.MachineName, remote_machine_name);

                    // The password is masked before it reaches the audit text. Placeholders {3},
                    // {4} and {5} take the product label, the account and the masked password.
                    LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Windows Service",
"Successfully update service account for {3}\r\nGenerator: {0}\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
GlobalVariables.EngineName, $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName,
"Pelvatra Omega Offload Generator", GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));

                }
                catch (Exception ex)
                {
                    log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}",
                        Environment.MachineName, "Pelvatra Omega Offload Generator", ex.ExceptionSimpleToString());
                }
            }
            else
            {
                // This branch covers primary and secondary installations. Each generator in the
                // GSO table is processed in name order.
                using (var db = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                {
                    foreach (var engine in db.omegamotors.OrderBy((m) => m.name).ToList())
                    {
                        string resolved_machine_name, remote_machine_name;
                        // With an empty NETBIOS, or one equal to the name ignoring case, the name
                        // is the machine to contact and there is no remote name. Otherwise, for
                        // example name "ALPHA-LONG" with NETBIOS "ALPHA", the machine contacted is
                        // "ALPHA" and "ALPHA-LONG" becomes the remote name.
                        if (string.IsNullOrEmpty(engine.NETBIOS) || string.Compare(engine.NETBIOS, engine.name, true) == 0)
                        {
                            resolved_machine_name = engine.name;
                            remote_machine_name = string.Empty;
                        }
                        else
                        {
                            resolved_machine_name = engine.NETBIOS;
                            remote_machine_name = engine.name;
                        }

                        // The service base name follows the current installation type: a secondary
                        // installation targets the secondary generator service, and anything else
                        // targets the main service. The remote name goes into the internal service
                        // string.
                        var service_name = Utilities.GetServiceInternalString(GlobalVariables.g_eEngineType == PelvatraOmegaCommon.EngineType.Secondary ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService", remote_machine_name);
                        // Each machine has its own try block, so one failure is logged and the
                        // loop moves on to the next generator.
                        try
                        {
                            PelvatraWin32APIHelper.ServiceInstaller.SetServiceStartName(resolved_machine_name, service_name, GlobalVariables.g_account, GlobalVariables.g_password);
                            StartStopGenerator(GlobalVariables.g_eEngineType, resolved_machine_name, remote_machine_name);

                            LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Windows Service",
"Successfully update service account for {3}\r\nGenerator: {0},\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
resolved_machine_name, $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName,
GlobalVariables.g_eEngineType == PelvatraOmegaCommon.EngineType.Secondary ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega",
GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));

                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}",
                                resolved_machine_name, GlobalVariables.g_eEngineType == PelvatraOmegaCommon.EngineType.Secondary ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega", ex.ExceptionSimpleToString());
                        }
                    }
                }

                // Only a primary installation also reconfigures the secondary generators listed in
                // the Omega store.
                if (GlobalVariables.g_eEngineType == PelvatraOmegaCommon.EngineType.Primary)
                {
                    using (var db = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                    {
                        foreach (var engine in db.omegadaughters.OrderBy((m) => m.name).ToList())
                        {
                            // Remote secondaries are skipped with a warning and are not changed by
                            // this run.
                            if (engine.remote)
                            {
                                log.WarnFormat("(Warning) *** Remote Secondary Generator '{0}' should be updated locally",
                                    engine.name);
                                continue;
                            }

                            string resolved_machine_name, remote_machine_name;
                            if (string.IsNullOrEmpty(engine.NETBIOS) || string.Compare(engine.NETBIOS, engine.name, true) == 0)
                            {
                                resolved_machine_name = engine.name;
                                remote_machine_name = string.Empty;
                            }
                            else
                            {
                                resolved_machine_name = engine.NETBIOS;
                                remote_machine_name = engine.name;
                            }

                            // Secondaries always get the secondary service name and the Secondary
                            // engine type, regardless of the current installation.
                            var service_name = Utilities.GetServiceInternalString("PelvatraSecondaryGeneratorService", remote_machine_name);
                            try
                            {
                                PelvatraWin32APIHelper.ServiceInstaller.SetServiceStartName(resolved_machine_name, service_name, GlobalVariables.g_account, GlobalVariables.g_password);
                                StartStopGenerator(PelvatraOmegaCommon.EngineType.Secondary, resolved_machine_name, remote_machine_name);

                                LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Windows Service",
"Successfully update service account for {3}\r\nGenerator: {0},\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
resolved_machine_name, $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName,
"Pelvatra Omega Secondary Generator",
GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));

                            }
                            catch (Exception ex)
                            {
                                log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}",
                                    resolved_machine_name, "Pelvatra Omega Secondary Generator", ex.ExceptionSimpleToString());
                            }
                        }
                    }
                }

                // Offload generators are processed for both primary and secondary installations,
                // since this block sits outside the primary-only check.
                using (var db = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    foreach (var engine in db.omegaagents.OrderBy((m) => m.name).ToList())
                    {
                        // As with secondaries, remote offload generators are only warned about and
                        // left unchanged.
                        if (engine.remote)
                        {
                            log.WarnFormat("(Warning) *** Remote Offload Generator '{0}' should be updated locally",
                                engine.name);
                            continue;
                        }

                        string resolved_machine_name, remote_machine_name;
                        if (string.IsNullOrEmpty(engine.NETBIOS) || string.Compare(engine.NETBIOS, engine.name, true) == 0)
                        {
                            resolved_machine_name = engine.name;
                            remote_machine_name = string.Empty;
                        }
                        else
                        {
                            resolved_machine_name = engine.NETBIOS;
                            remote_machine_name = engine.name;
                        }

                        // The offload service name is built with the same remote-name rule used
                        // for the other generator types.
                        var service_name = Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService", remote_machine_name);
                        try
                        {
                            PelvatraWin32APIHelper.ServiceInstaller.SetServiceStartName(resolved_machine_name, service_name, GlobalVariables.g_account, GlobalVariables.g_password);
                            StartStopGenerator(PelvatraOmegaCommon.EngineType.Offload, resolved_machine_name, remote_machine_name);

                            LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, (int)EventType.Administrator, "TorlaTix", "Windows Service",
"Successfully update service account for {3}\r\nGenerator: {0},\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
resolved_machine_name, $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName,
"Pelvatra Omega Offload Generator",
GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));

                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}",
                                resolved_machine_name, "Pelvatra Omega Offload Generator", ex.ExceptionSimpleToString());
                        }
                    }
                }
            }
        }
    }
}
