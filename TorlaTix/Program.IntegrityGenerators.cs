/*
 * Runs a series of integrity checks on the generator machines and on system settings. Each check
 * first logs a numbered test case through LogTestCase, then writes Info, Warn or Error lines to
 * log4net. Most findings that need attention are also added as IntegrityEntity rows to the shared
 * GlobalVariables.g_integrity_entities list, stamped with the current TestCount and
 * GlobalVariables.g_integrity_testgroup. Generator rows are read fresh from the PelvatraGSO and
 * PelvatraOmega database contexts, and settings come from Link and Helper lookups. Remote machines
 * are probed through UNC paths and the native GetDiskFreeSpaceEx and NetRemoteTOD calls. Every
 * check except the share test catches its own exceptions and logs them as Fatal, so a failing
 * check does not stop the checks run after it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using PelvatraCommon;
using RalriTor;
using PelreVel;
using PelvatraGSOHelper;
using PelvatraOmega_DAL;
using PelvatraOmegaDataLink;
using PelvatraOmegaCommon;
using PelvatraEngineCache;
using Link = PelvatraOmegaDataLink.Link;
using Helper = PelvatraGSOHelper.Helper;

namespace TorlaTix
{
    internal partial class Program
    {
        /// <summary>
        /// Checks whether the schedule share of each peer primary generator can be reached from
        /// this machine. Results go only to the log; no IntegrityEntity is recorded. This method
        /// has no catch, so a database or path-building exception propagates to the caller.
        /// </summary>
        private static void TestGeneratorShares(ref int TestCount)
        {
            // The context is disposed at the end of the using block, and the rows are materialised
            // with ToList before anything else runs.
            using (var DbPelvatraGso = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
            {
                List<PelvatraGSO_DATA.Models.OmegaMotorTable> targets = DbPelvatraGso.omegamotors.ToList();
                // Zero or one generator row means there is no peer to check. The method returns
                // before LogTestCase is called, so no test case header is written for this check.
                if (targets.Count<=1)
                {
                    return;
                }

                LogTestCase(ref TestCount, "Generator Shares");

                // Rows whose name equals GlobalVariables.EngineName are skipped, so only peers are
                // visited, even though the count check above covered the whole table.
                foreach (PelvatraGSO_DATA.Models.OmegaMotorTable target in targets.Where(m=>m.name!=GlobalVariables.EngineName).ToList())
                {
                    // Name still goes to GetMotorShare when NETBIOS is set; only the host part of
                    // the path prefers NETBIOS.
                    string Name=target.name;
                    string NETBIOS=target.NETBIOS;
                    // For example, NETBIOS "GENB" and name "gen-b" give \\GENB\ followed by the
                    // share name that Utilities.GetMotorShare returns for ("gen-b", "GENB",
                    // "PelvatraOmega"). With NETBIOS empty, the host part becomes gen-b.
                    string ScheduleShare = $@"\\{(string.IsNullOrEmpty(NETBIOS) ? Name : NETBIOS)}\{Utilities.GetMotorShare(Name, NETBIOS, "PelvatraOmega")}";
                    // Directory.Exists returns false rather than throwing when the path is
                    // unreachable or access is denied, so every failure ends up as the same
                    // warning line.
                    if (!Directory.Exists(ScheduleShare))
                    {
                        log.WarnFormat("Failed to access peer Generator share: {0}", ScheduleShare);
                    }
                    else
                    {
                        log.InfoFormat("Successfully access peer Generator share: {0}", ScheduleShare);
                    }
                }
            }
        }


        /// <summary>
        /// Checks every primary, secondary and offload generator for heartbeat age, processor
        /// cores, physical memory and free space on the installation drive. Each problem becomes
        /// one Warning IntegrityEntity. A single try covers all three loops, so an exception stops
        /// the remaining generators and groups, but entities already added stay in the list.
        /// </summary>
        private static void TestGenerator(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Generator Hardware and Status");
            try
            {
                using (var DbPelvatraGso = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                {
                    // Primary generators come from the PelvatraGSO context, and every row is
                    // checked, including this engine's own row.
                    List<PelvatraGSO_DATA.Models.OmegaMotorTable> targets = DbPelvatraGso.omegamotors.ToList();
                    foreach (PelvatraGSO_DATA.Models.OmegaMotorTable target in targets)
                    {
                        // issues and categories are parallel lists. Every Add to one is paired
                        // with an Add to the other, because the loop at the end of the iteration
                        // reads both by the same index.
                        List <string> issues = new List<string>();
                        List<string> categories = new List<string>();

                        // target health
                        if (!target.heartbeat.HasValue)
                        {
                            // A null heartbeat means the generator has never reported, which is
                            // counted as an Infrastructure issue.
                            var issue = "*** NEVER ONLINE ***";
                            issues.Add(issue);
                            categories.Add("Infrastructure");
                            log.WarnFormat("(Warning) {0} (Primary Generator) - Never Online", target.name);
                        }
                        else
                        {
                            // A five-minute grace is added before the comparison. For example, a
                            // heartbeat of 10:00 checked at 10:04 is Online, while at 10:06 it is
                            // OFFLINE. Because the value is compared with UtcNow, it is treated as
                            // UTC.
                            DateTime? heartbeat = target.heartbeat?.AddMinutes(5);
                            var utcnow = DateTime.UtcNow;
                            // heartbeat is non-null in this branch, so this is a real time
                            // comparison and not the lifted-null false result.
                            if (heartbeat < utcnow)
                            {
                                var issue = "*** OFFLINE ***";
                                issues.Add(issue);
                                categories.Add("Infrastructure");
                                log.WarnFormat("(Warning) {0} (Primary Generator) - {1}", target.name, issue);
                            }
                            else
                            {
                                log.InfoFormat("{0} (Primary Generator) - Online", target.name);
                            }
                        }

                        // hardware checks
                        if (!target.core.HasValue)
                        {
                            // An unknown core count is only logged. It adds no issue, so it never
                            // produces an entity.
                            log.WarnFormat("(Warning) {0} (Primary Generator) - Processor# Core#: Unknown", target.name);
                        }
                        else if (target.core < 8)
                        {
                            // Fewer than 8 cores is an issue; for example, core 4 yields
                            // "Processor Core# = 4 (<8)". Exactly 8 passes.
                            var issue = $"Processor Core# = {target.core:n0} (<8)";
                            issues.Add(issue);
                            categories.Add("Processor");
                            log.WarnFormat("(Warning) {0} (Primary Generator) - {1}", target.name, issue);
                        }
                        else
                        {
                            log.InfoFormat("{0} (Primary Generator) - Processor Core#: {1:n0}", target.name, target.core);
                        }

                        // memory is divided by 1024 and rounded up before it is compared with 16,
                        // and the quotient is reported as GB. For example, 15360 gives 15 and a
                        // Memory issue, while 15361 gives 15.0009, which rounds up to 16 and
                        // passes. A null value is only logged, like the core count.
                        if (!target.memory.HasValue)
                        {
                            log.WarnFormat("(Warning) {0} (Primary Generator) - Physical Memory: Unknown", target.name);
                        }
                        else if (Math.Ceiling((double)target.memory.Value / 1024) < 16)
                        {
                            var issue = $"Physical Memory = {Math.Ceiling((double)target.memory.Value / 1024):n0} GB (<16)";
                            issues.Add(issue);
                            categories.Add("Memory");
                            log.WarnFormat("(Warning) {0} (Primary Generator) - {1}", target.name, issue);
                        }
                        else
                        {
                            log.InfoFormat("{0} (Primary Generator) - Physical Memory = {1:n0} GB", target.name, Math.Ceiling((double)target.memory.Value / 1024));
                        }

                        // free space
                        if (!string.IsNullOrEmpty(target.home_path))
                        {
                            // This try wraps both the UNC path construction and the native call.
                            // Any failure there is reduced to one warning line, no Free Space
                            // issue, and the loop continues.
                            try
                            {
                                // The same host choice as the share test: NETBIOS when it is set,
                                // otherwise the row's name.
                                var name = string.IsNullOrEmpty(target.NETBIOS) ? target.name : target.NETBIOS;
                                // Only the third out value, the total free bytes on the volume, is
                                // used. A false return is turned into an exception so that it
                                // reaches the catch below.
                                if (!GetDiskFreeSpaceEx(Utilities.GetUNCPath(name, target.home_path, true), out ulong _, out ulong _, out ulong freeBytes))
                                {
                                    throw new Exception();
                                }
                                // Integer division rounds down. 64424509440 bytes is exactly 60 GB
                                // and passes, while one byte less gives 59 and raises an issue.
                                var freeGB = freeBytes / 1024 / 1024 / 1024;
                                if (freeGB < 60)
                                {
                                    var issue = $"Free Space ({target.home_path}) = {freeGB:n0} GB (<60)";
                                    issues.Add(issue);
                                    categories.Add("Free Space");
                                    log.WarnFormat("(Warning) {0} (Primary Generator) - {1}", target.name, issue);
                                }
                                else
                                {
                                    log.InfoFormat("{0} (Primary Generator) - Free Space ({1}) = {2:n0} GB", target.name, target.home_path, freeGB);
                                }
                            }
                            catch
                            {
                                // When free space cannot be read, only a log line is written and
                                // nothing is added to the issue list.
                                log.WarnFormat("(Warning) *** Could not determine free space of installation drive for Primary Generator '{0}'", target.name);
                            }
                        }

                        // One entity is written per issue, with Keywords "Hardware," plus its
                        // category. For example, an offline generator with 12 GB of memory
                        // produces two entities, Infrastructure and Memory.
                        for (var i = 0; i < issues.Count; i++)
                        {
                            var description = issues[i];
                            var category = categories[i];
                            // TestCount holds the value left by LogTestCase above, so every entity
                            // from this method carries the same test case number.
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Primary Generator",
                                ObjectName = target.name,
                                Keywords = $"Hardware,{category}",
                                Description = description
                            });
                        }
                    }
                }
                // now test Generator integrity
                using (var DbPelvatraOmega = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    // now get info of daughters
                    List<PelvatraOmega_DATA.Models.OmegaDaughterTable> DTargets = DbPelvatraOmega.omegadaughters.ToList();
                    // Secondary generators come from the PelvatraOmega context, whereas the
                    // primaries come from PelvatraGSO. The checks and thresholds are the same; only
                    // the labels and Location differ.
                    foreach (PelvatraOmega_DATA.Models.OmegaDaughterTable target in DTargets)
                    {
                        // Same parallel-list rule as for primaries: each issue has its category at
                        // the same index.
                        List<string> issues = new List<string>();
                        List<string> categories = new List<string>();

                        // target health
                        if (!target.heartbeat.HasValue)
                        {
                            var issue = "*** NEVER ONLINE ***";
                            issues.Add(issue);
                            categories.Add("Infrastructure");
                            log.WarnFormat("(Warning) {0} (Secondary Generator) - Never Online", target.name);
                        }
                        else
                        {
                            // Same five-minute grace against UtcNow. A null heartbeat was already
                            // handled above, so this comparison always has a value.
                            DateTime? heartbeat = target.heartbeat?.AddMinutes(5);
                            if (heartbeat < DateTime.UtcNow)
                            {
                                var issue = "*** OFFLINE ***";
                                issues.Add(issue);
                                categories.Add("Infrastructure");
                                log.WarnFormat("(Warning) {0} (Secondary Generator) - {1}", target.name, issue);
                            }
                            else
                            {
                                log.InfoFormat("{0} (Secondary Generator) - Online", target.name);
                            }
                        }

                        // hardware checks
                        if (!target.core.HasValue)
                        {
                            log.WarnFormat("(Warning) {0} (Secondary Generator) - Processor# Core#: Unknown", target.name);
                        }
                        else if (target.core < 8)
                        {
                            var issue = $"Processor Core# = {target.core:n0} (<8)";
                            issues.Add(issue);
                            categories.Add("Processor");
                            log.WarnFormat("(Warning) {0} (Secondary Generator) - {1}", target.name, issue);
                        }
                        else
                        {
                            log.InfoFormat("{0} (Secondary Generator) - Processor Core#: {1:n0}", target.name, target.core);
                        }

                        if (!target.memory.HasValue)
                        {
                            log.WarnFormat("(Warning) {0} (Secondary Generator) - Physical Memory: Unknown", target.name);
                        }
                        else if (Math.Ceiling((double)target.memory.Value / 1024) < 16)
                        {
                            var issue = $"Physical Memory = {Math.Ceiling((double)target.memory.Value / 1024):n0} GB (<16)";
                            issues.Add(issue);
                            categories.Add("Memory");
                            log.WarnFormat("(Warning) {0} (Secondary Generator) - {1}", target.name, issue);
                        }
                        else
                        {
                            log.InfoFormat("{0} (Secondary Generator) - Physical Memory = {1:n0} GB", target.name, Math.Ceiling((double)target.memory.Value / 1024));
                        }

                        // free space
                        if (!string.IsNullOrEmpty(target.home_path))
                        {
                            try
                            {
                                // The host name for the UNC path again prefers NETBIOS over name.
                                var name = string.IsNullOrEmpty(target.NETBIOS) ? target.name : target.NETBIOS;
                                if (!GetDiskFreeSpaceEx(Utilities.GetUNCPath(name, target.home_path, true), out ulong _, out ulong _, out ulong freeBytes))
                                {
                                    throw new Exception();
                                }
                                var freeGB = freeBytes / 1024 / 1024 / 1024;
                                if (freeGB < 60)
                                {
                                    var issue = $"Free Space ({target.home_path}) = {freeGB:n0} GB (<60)";
                                    issues.Add(issue);
                                    categories.Add("Free Space");
                                    log.WarnFormat("(Warning) {0} (Secondary Generator) - {1}", target.name, issue);
                                }
                                else
                                {
                                    log.InfoFormat("{0} (Secondary Generator) - Free Space ({1}) = {2:n0} GB", target.name, target.home_path, freeGB);
                                }
                            }
                            catch
                            {
                                // For secondary generators this failure is logged at Info level
                                // rather than Warn. As with primaries, no entity is recorded.
                                log.InfoFormat("*** Could not determine free space of installation drive for Secondary Generator '{0}'", target.name);
                            }
                        }

                        // Entities for secondary generators use Location "Secondary Generator".
                        // Otherwise they have the same shape as the primary ones.
                        for (var i = 0; i < issues.Count; i++)
                        {
                            var description = issues[i];
                            var category = categories[i];
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Secondary Generator",
                                ObjectName = target.name,
                                Keywords = $"Hardware,{category}",
                                Description = description
                            });
                        }
                    }
                    // now get info of agents
                    List<PelvatraOmega_DATA.Models.OmegaAgentTable> ATargets = DbPelvatraOmega.omegaagents.ToList();
                    // Rows from omegaagents are reported as "Offload Generator" and go through the
                    // same checks and thresholds as the other two groups.
                    foreach (PelvatraOmega_DATA.Models.OmegaAgentTable target in ATargets)
                    {
                        List<string> issues = new List<string>();
                        List<string> categories = new List<string>();

                        // target health
                        if (!target.heartbeat.HasValue)
                        {
                            var issue = "*** NEVER ONLINE ***";
                            issues.Add(issue);
                            categories.Add("Infrastructure");
                            log.WarnFormat("(Warning) {0} (Offload Generator) - Never Online", target.name);
                        }
                        else
                        {
                            // As above, a heartbeat older than five minutes relative to UtcNow
                            // counts as OFFLINE.
                            DateTime? heartbeat = target.heartbeat?.AddMinutes(5);
                            if (heartbeat < DateTime.UtcNow)
                            {
                                var issue = "*** OFFLINE ***";
                                issues.Add(issue);
                                categories.Add("Infrastructure");
                                log.WarnFormat("(Warning) {0} (Offload Generator) - {1}", target.name, issue);
                            }
                            else
                            {
                                log.InfoFormat("{0} (Offload Generator) - Online", target.name);
                            }
                        }

                        // hardware checks
                        if (!target.core.HasValue)
                        {
                            log.WarnFormat("(Warning) {0} (Offload Generator) - Processor# Core#: Unknown", target.name);
                        }
                        else if (target.core < 8)
                        {
                            var issue = $"Processor Core# = {target.core:n0} (<8)";
                            issues.Add(issue);
                            categories.Add("Processor");
                            log.WarnFormat("(Warning) {0} (Offload Generator) - {1}", target.name, issue);
                        }
                        else
                        {
                            log.InfoFormat("{0} (Offload Generator) - Processor Core#: {1:n0}", target.name, target.core);
                        }

                        if (!target.memory.HasValue)
                        {
                            log.WarnFormat("(Warning) {0} (Offload Generator) - Physical Memory: Unknown", target.name);
                        }
                        else if (Math.Ceiling((double)target.memory.Value / 1024) < 16)
                        {
                            var issue = $"Physical Memory = {Math.Ceiling((double)target.memory.Value / 1024):n0} GB (<16)";
                            issues.Add(issue);
                            categories.Add("Memory");
                            log.WarnFormat("(Warning) {0} (Offload Generator) - {1}", target.name, issue);
                        }
                        else
                        {
                            log.InfoFormat("{0} (Offload Generator) - Physical Memory = {1:n0} GB", target.name, Math.Ceiling((double)target.memory.Value / 1024));
                        }

                        // free space
                        if (!string.IsNullOrEmpty(target.home_path))
                        {
                            try
                            {
                                var name = string.IsNullOrEmpty(target.NETBIOS) ? target.name : target.NETBIOS;
                                if (!GetDiskFreeSpaceEx(Utilities.GetUNCPath(name, target.home_path, true), out ulong _, out ulong _, out ulong freeBytes))
                                {
                                    throw new Exception();
                                }
                                var freeGB = freeBytes / 1024 / 1024 / 1024;
                                if (freeGB < 60)
                                {
                                    var issue = $"Free Space ({target.home_path}) = {freeGB:n0} GB (<60)";
                                    issues.Add(issue);
                                    categories.Add("Free Space");
                                    log.WarnFormat("(Warning) {0} (Offload Generator) - {1}", target.name, issue);
                                }
                                else
                                {
                                    log.InfoFormat("{0} (Offload Generator) - Free Space ({1}) = {2:n0} GB", target.name, target.home_path, freeGB);
                                }
                            }
                            catch
                            {
                                // Logged at Info level with no entity, the same as for secondary
                                // generators.
                                log.InfoFormat("*** Could not determine free space of installation drive for Offload Generator '{0}'", target.name);
                            }
                        }

                        for (var i = 0; i < issues.Count; i++)
                        {
                            var description = issues[i];
                            var category = categories[i];
                            // Entities for offload generators use Location "Offload Generator".
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Offload Generator",
                                ObjectName = target.name,
                                Keywords = $"Hardware,{category}",
                                Description = description
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller goes on to its next test.
                // Generators not yet visited are simply not checked.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }


        /// <summary>
        /// Warns only when both HEARTBEAT_EVENT_1 and HEARTBEAT_EVENT_2 are empty or null. A value
        /// in either one counts as enabled. The values themselves are not validated.
        /// </summary>
        private static void TestHeartbeat(ref int TestCount)
        {
            LogTestCase(ref TestCount, "System Heartbeat Configuration");
            try
            {
                string sEvent1 = Link.GetMobarStringValue("HEARTBEAT_EVENT_1", string.Empty);
                string sEvent2 = Link.GetMobarStringValue("HEARTBEAT_EVENT_2", string.Empty);

                // With one event set and the other empty, this condition is false and the Info
                // branch runs.
                if (string.IsNullOrEmpty(sEvent1) && string.IsNullOrEmpty(sEvent2))
                {
                    var sDescription = "System Heartbeat Is Not Configured";
                    log.WarnFormat("(Warning) System - {0}", sDescription);
                    // At most one entity per run, filed under Location "System" with the heartbeat
                    // keywords.
                    GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                    {
                        TestCase = TestCount,
                        TestGroup = GlobalVariables.g_integrity_testgroup,
                        Severity = "Warning",
                        Location = "System",
                        ObjectName = "System Configuration",
                        Keywords = "System,Configuration,Heartbeat",
                        Description = sDescription
                    });
                }
                else
                {
                    log.InfoFormat("System - System Heartbeat Is Enabled");
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Treats any non-empty SNAPSHOT_SCHEDULE_TIME as a configured snapshot. The text is not
        /// parsed as a time.
        /// </summary>
        private static void TestSnapshot(ref int TestCount)
        {
            LogTestCase(ref TestCount, "System Snapshot Configuration");
            try
            {
                string scheduletime = Link.GetMobarStringValue("SNAPSHOT_SCHEDULE_TIME", string.Empty);

                // Null and empty are handled the same way; both produce the single Warning entity
                // below.
                if (string.IsNullOrEmpty(scheduletime))
                {
                    var sDescription = "Automatic System Snapshot Is Not Configured";
                    log.WarnFormat("(Warning) System - {0}", sDescription);
                    GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                    {
                        TestCase = TestCount,
                        TestGroup = GlobalVariables.g_integrity_testgroup,
                        Severity = "Warning",
                        Location = "System",
                        ObjectName = "System Snapshot",
                        Keywords = "System,Configuration,Snapshot",
                        Description = sDescription
                    });
                }
                else
                {
                    log.InfoFormat("System - Automatic System Snapshot Is Enabled");
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Same pattern as the snapshot check, but for RECYCLE_SCHEDULE_TIME. Only emptiness is
        /// tested.
        /// </summary>
        private static void TestRecycle(ref int TestCount)
        {
            LogTestCase(ref TestCount, "System Recycle Configuration");
            try
            {
                string scheduletime = Link.GetMobarStringValue("RECYCLE_SCHEDULE_TIME", string.Empty);

                // Any non-empty value, whatever its format, takes the enabled branch.
                if (string.IsNullOrEmpty(scheduletime))
                {
                    var sDescription = "System Recycle Is Not Configured";
                    log.WarnFormat("(Warning) System - {0}", sDescription);
                    GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                    {
                        TestCase = TestCount,
                        TestGroup = GlobalVariables.g_integrity_testgroup,
                        Severity = "Warning",
                        Location = "System",
                        ObjectName = "System Recycle",
                        Keywords = "System,Configuration,Recycle",
                        Description = sDescription
                    });
                }
                else
                {
                    log.InfoFormat("System - System Recycle Is Enabled");
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs two independent checks, one on the mail generator configuration and one on the
        /// internal recipient list. Up to two entities can be added under the same TestCount.
        /// </summary>
        private static void TestInternalEmailAddress(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Email Address for Internal Events");
            try
            {
                // When MailConfig is null, the null-conditional gives null, which does not equal
                // true, so a missing configuration is reported as Not Configured.
                if (PelvatraUrgentMessage.GlobalVariables.MailConfig?.IsConfigured==true)
                {
                    log.InfoFormat("System - Email Generator Is Configured");
                }
                else
                {
                    var sDescription = "Email Generator Is Not Configured";
                    log.WarnFormat("(Warning) System - {0}", sDescription);
                    GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                    {
                        TestCase = TestCount,
                        TestGroup = GlobalVariables.g_integrity_testgroup,
                        Severity = "Warning",
                        Location = "System",
                        ObjectName = "Email Generator",
                        Keywords = "System,Configuration,Email",
                        Description = sDescription
                    });
                }
                // Internal
                string InternalEmialAddress = Helper.GetCommonMobarStringValue("URGENT_MAIL_RECIPIENTS",null);

                // The recipient setting is only tested for emptiness. Its contents are not parsed
                // as addresses.
                if (string.IsNullOrEmpty(InternalEmialAddress))
                {
                    var sDescription = "Email Address for Internal Events Is Not Configured";
                    log.WarnFormat("(Warning) System - {0}", sDescription);
                    GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                    {
                        TestCase = TestCount,
                        TestGroup = GlobalVariables.g_integrity_testgroup,
                        Severity = "Warning",
                        Location = "System",
                        ObjectName = "Email Address for Internal Events",
                        Keywords = "System,Configuration,Internal Event,Email Address",
                        Description = sDescription
                    });
                }
                else
                {
                    log.InfoFormat("System - Email Address for Internal Events Is Configured");
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }        

        /// <summary>
        /// Reads the clock of every primary generator over the network and compares it with this
        /// machine's UTC time. A gap of 60 seconds or more is recorded as an Error entity; machines
        /// that cannot be read are only logged.
        /// </summary>
        private static void TestGeneratorTimeDiff(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Server Time Difference of Pooled Generators");
            try
            {
                using (var DbPelvatraGso = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                {
                    List<PelvatraGSO_DATA.Models.OmegaMotorTable> targets = DbPelvatraGso.omegamotors.ToList();
                    // Unlike the share test, LogTestCase has already run here, so a
                    // single-generator installation still shows the test case header followed by
                    // SKIPPED.
                    if (targets.Count <= 1)
                    {
                        log.InfoFormat("SKIPPED - Single Generator Installation");
                        // ignore single generator installation
                        return;
                    }
                    // Every row is visited, including this engine's own, whose remote time call
                    // goes to its own host name.
                    foreach (PelvatraGSO_DATA.Models.OmegaMotorTable target in targets)
                    {
                        // The host is chosen the same way as in the other checks: NETBIOS when it
                        // is set, otherwise the name.
                        var machine = string.IsNullOrEmpty(target.NETBIOS) ? target.name : target.NETBIOS;
                        string server = $@"\\{machine}";

                        // pinvoke call to remote machine
                        structTIME_OF_DAY_INFO tod = new structTIME_OF_DAY_INFO();
                        IntPtr ptr = IntPtr.Zero;

                        int ret;
                        try
                        {
                            // On success NetRemoteTOD returns 0 and points ptr at a buffer it
                            // allocated, which is freed below.
                            ret = NetRemoteTOD(server, ref ptr);
                        }
                        catch (DllNotFoundException)
                        {
                            // No netapi32 here (not Windows): this server's time cannot be read
                            ret = -1;
                        }
                        // Any non-zero code, including the -1 set when the DLL is missing, skips
                        // this machine after an error log line and records no entity.
                        if (ret != 0)
                        {
                            log.ErrorFormat("(Error) *** Could not read Server Time from Generator '{0}'", machine);
                            continue;
                        }
                        // The structure is copied out of the native buffer first, so the buffer
                        // can be released afterwards. Reading ptr after NetApiBufferFree would
                        // touch freed memory.
                        tod = (structTIME_OF_DAY_INFO)Marshal.PtrToStructure(ptr, typeof(structTIME_OF_DAY_INFO));
                        DateTime dtUtcNow = DateTime.UtcNow;
                        // The fields are treated as UTC and used only down to whole seconds, so
                        // the difference has about one second of resolution.
                        DateTime dtTime = new DateTime(tod.itod_year, tod.itod_month, tod.itod_day,
                                    tod.itod_hours, tod.itod_mins, tod.itod_secs, DateTimeKind.Utc);
                        // The absolute value makes fast and slow clocks count the same. Remote
                        // 12:00:45 against local 12:00:00 gives 45, as does 11:59:15.
                        var tDif = Math.Abs(dtTime.Subtract(dtUtcNow).TotalSeconds);

                        NetApiBufferFree(ptr);

                        // The bound is exclusive: a gap of exactly 60 seconds takes the Error
                        // branch.
                        if (tDif < 60)
                        {
                            log.InfoFormat("{0} - Server Time: {1} (Diff: {2:n2} seconds)", target.name, dtTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), tDif);
                        }
                        else
                        {
                            var description = $"{target.name} - Significant Server Time Difference: {tDif:n0} seconds (> 60)";
                            log.WarnFormat("(Warning) {0} - Significant Server Time Difference: {1:n0} seconds (> 60)", target.name, tDif);

                            // These entities use Severity "Error", unlike the Warning entities
                            // from the hardware checks, and Location "Primary Generator".
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Primary Generator",
                                ObjectName = target.name,
                                Keywords = $"Server Time Differnce",
                                Description = description
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Finds licensed nodes that have no connectivity poll in the last hour by comparing
        /// PelvatraAtlas licensing with PelvatraOmega SLA status rows. The result is only logged;
        /// no IntegrityEntity is added.
        /// </summary>
        private static void TestSLAStatus(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relator With Connectivity Test");
            try
            {
                // tabulate all entities that have a record in the entitylicensedproducttable in PelvatraAtlas database
                string[] licensednodes;
                using (var DbPelvatraAtlas = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                {
                    // A node counts as licensed when its entity has at least one
                    // entitylicensedproducts row. Only the names are kept.
                    licensednodes = DbPelvatraAtlas.entitys.Where(m => m.entitylicensedproducts.Any()).Select(m => m.name).ToArray();
                }

                // get all entities that have entries in SLAStatus table in PelvatraOmega database
                List<string> monitorednodes;
                using (var DbPelvatraOmega = PelvatraOmega_DAL.PelvatraOmega_COPIA.GetDbContext())
                {
                    // The cutoff is one hour before the current UTC time, and a poll exactly at
                    // the cutoff still counts as recent.
                    DateTime utcCutoff = DateTime.UtcNow.Subtract(TimeSpan.FromHours(1));
                    // Distinct collapses the many poll rows per machine into one name each.
                    monitorednodes = DbPelvatraOmega.omegaslastatuss.Where(m => m.last_poll_time_utc >= utcCutoff).Select(m => m.machine).Distinct().ToList();
                }

                // Except compares names without regard to case and also drops duplicates from the
                // licensed side. For example, licensed {A, b, C} minus monitored {B} leaves {A,
                // C}.
                var licensednotmonitored = licensednodes.Except(monitorednodes, StringComparer.OrdinalIgnoreCase).ToList();
                // Sorting gives the numbered warning list a stable, readable order.
                licensednotmonitored.Sort();

                // An empty difference means every licensed node was polled within the hour.
                if (licensednotmonitored.Count <= 0)
                {
                    log.InfoFormat("All License Nodes are monitored for connectity status");
                }
                else if (licensednotmonitored.Count == 1)
                {
                    // A single missing node is named inline instead of as a one-item list.
                    log.WarnFormat(
                        "Global Status might not be working. Node '{0}' is licensed but NOT monitored for connectivity status in past one hour.",
                        licensednotmonitored.First());
                }
                else
                {
                    // For two or more nodes, each is appended on its own line, numbered from 1;
                    // for example, "1. A" and then "2. C".
                    string warnings = "Global Status might not be working. Following nodes are licensed but NOT monitored for connectivity status in past one hour";
                    for (int i = 0; i < licensednotmonitored.Count; i++)
                    {
                        warnings = warnings + Environment.NewLine + string.Format("{0}. {1}", i + 1, licensednotmonitored[i]);
                    }
                    log.Warn(warnings);
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
