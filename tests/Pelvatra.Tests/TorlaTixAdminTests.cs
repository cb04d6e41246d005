/*
 * Runs TorlaTix administration jobs end to end against the engine shared by the TorlaTix
 * collection, whose tests xUnit runs one at a time. Each test seeds rows straight into the GSO or
 * Omega data contexts. It then runs the tool through engine.Run, or through engine.Start when
 * prompts must be answered on standard input. Finally it checks the exit code, the console output
 * and the rows left behind, calling engine.Initialize before it opens the contexts again. Tests
 * that change the working mode end in normal mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA.Models;
using PelvatraGSOHelper;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;
using PelvatraOmegaCommon;
using Xunit;

namespace Pelvatra.Tests
{
    /// <summary>
    /// The administration jobs of TorlaTix: product administrator, cluster, mode, generator
    /// rename, patch list, the menu, WIPE, and the jobs only Windows or SQL Server can finish.
    /// </summary>
    [Collection("TorlaTix")]
    public class TorlaTixAdminTests
    {
        /// <summary>
        /// Supplies the tool's Home folder, its Password, and Run and Start, which launch the tool
        /// and return its exit code and output.
        /// </summary>
        readonly TorlaTixEngine engine;
        /// <summary>
        /// Built once from the engine's password; most jobs get it as their last argument, while
        /// the /wipe runs go without it.
        /// </summary>
        readonly string passwordSwitch;

        public TorlaTixAdminTests(TorlaTixEngine engine)
        {
            this.engine = engine;
            passwordSwitch = "/Pelvatra_Password:" + engine.Password;
        }

        /// <summary>
        /// A new row as the product saves one: creator stamped, checksum set.
        /// </summary>
        static T Stamped<T>(T row)
        {
            // dynamic lets one helper serve every row type that has a record_header and
            // calculateCheckSum; a type without them fails only at run time. The checksum is taken
            // last, after the caller's fields and the header are set.
            dynamic r = row;
            ((RalriTor.record_header)r.record_header).Initialize(true);
            r.record_header.md5_checksum = r.calculateCheckSum();
            return row;
        }

        static void AddMotor(PelvatraGSO_DATA.PelvatraGSO_DataContext c, string name, string cluster)
        {
            // The generator is looked up by name, so a test can reuse one already saved; a new one
            // gets a fresh uuid.
            OmegaMotorTable motor = c.omegamotors.FirstOrDefault(m => m.name == name);
            if (motor == null)
                c.omegamotors.Add(motor = new OmegaMotorTable { uuid = Guid.NewGuid(), name = name });
            // The cluster is set on both found and new rows, and the row is stamped again after
            // the change.
            motor.cluster = cluster;
            Stamped(motor);
        }

        static string LastUserEvent()
        {
            // Returns the message of the newest user event by event_time_utc; First throws when
            // the table is empty.
            using (var c = PelvatraGSO_COPIA.GetDbContext())
                return c.omegauserevents.OrderByDescending(m => m.event_time_utc).First().message;
        }

        [Fact]
        public void AdministratorResetsOrCreatesTheUser()
        {
            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
            {
                // ALICE starts locked out, with three failures, two roles and an MFA secret, so
                // the reset has each of these to undo; the job is given the lower-case account
                // alice.
                var alice = new OmegaUserTable { uuid = Guid.NewGuid(), name = "ALICE", original_name = "alice", locked_out = true, failure_count = 3, roles = "Operator,Viewer", mfa_secret = "s" };
                c.omegausers.Add(Stamped(alice));
                c.SaveChanges();
            }

            // An existing account: the checks further down expect the roles to be Administrator,
            // the account unlocked, the failure count 0 and the MFA secret cleared.
            var (code, output) = engine.Run("/administrator", "/account:alice", passwordSwitch);
            Assert.True(code == 0, output);
            (code, output) = engine.Run("/administrator", "/reset", "/account:Bob", passwordSwitch);
            Assert.True(code == 0, output);
            Assert.Contains("Windows Account: Bob", LastUserEvent());

            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
            {
                var alice = c.omegausers.Single(m => m.name == "ALICE");
                Assert.Equal(("Administrator", false, 0, null), (alice.roles, alice.locked_out, alice.failure_count, alice.mfa_secret));
                var bob = c.omegausers.Single(m => m.name == "BOB");
                Assert.Equal(("Bob", "Administrator"), (bob.original_name, bob.roles));
                // A non-null create_user shows that the new row was stamped with a creator.
                Assert.NotNull(bob.record_header.create_user);
            }

            // Without /account the service's logon account is asked of the Windows SCM.
            (code, output) = engine.Run("/administrator", passwordSwitch);
            Assert.NotEqual(0, code);
            Assert.Contains("Windows Service Control Manager is not available", output);
        }

        [Fact]
        public void ClusterRenamesEveryGeneratorOfTheCluster()
        {
            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
            {
                // The local machine's own generator shares PoolA with GEN-B; GEN-C sits in another
                // cluster.
                AddMotor(c, Environment.MachineName, "PoolA");
                AddMotor(c, "GEN-B", "PoolA");
                AddMotor(c, "GEN-C", "PoolC");
                c.SaveChanges();
            }

            // /cluster renames the running machine's cluster for every generator in it, here the
            // local one and GEN-B, hence Total Affected: 2.
            var (code, output) = engine.Run("/cluster", "/name:PoolZ", passwordSwitch);
            Assert.True(code == 0, output);
            Assert.Contains("Total Affected: 2", output);
            Assert.Contains("Please restart manually", output);

            // Only the letter case differs: nothing is written.
            (code, output) = engine.Run("/cluster", "/name:poolz", passwordSwitch);
            Assert.Equal(0, code);
            Assert.Contains("Custer name is not changed (PoolZ)", output);

            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
            {
                var clusters = c.omegamotors.Where(m => m.name == "GEN-B" || m.name == "GEN-C" || m.name == Environment.MachineName).ToDictionary(m => m.name, m => m.cluster);
                // Traced: PoolA became PoolZ for the local machine and GEN-B, while GEN-C keeps
                // PoolC.
                Assert.Equal(new[] { "PoolZ", "PoolZ", "PoolC" }, new[] { clusters[Environment.MachineName], clusters["GEN-B"], clusters["GEN-C"] });
            }
        }

        [Fact]
        public void ChangeGeneratorModeTrialRedirectsMailThenNormal()
        {
            // /trial with /email stores the trial mode and the redirect address as common settings
            // and logs the change as a user event.
            var (code, output) = engine.Run("/change_generator_mode", "/trial", "/email:ops@example.com", passwordSwitch);
            Assert.True(code == 0, output);
            engine.Initialize();
            // -1 is the default for a missing setting, so an unset mode cannot pass this check.
            Assert.Equal((int)SystemWorkingMode.TrialMode, Helper.GetCommonMobarIntValue(MagicWord.SYSTEM_WORKING_MODE, -1));
            Assert.Equal("ops@example.com", Helper.GetCommonMobarStringValue(MagicWord.TRAIL_MODE_EMAIL_REDIRECT));
            Assert.Contains("TRIAL MODE *** (Redirect Email Alert to ops@example.com)", LastUserEvent());

            (code, output) = engine.Run("/change_generator_mode", "/normal", passwordSwitch);
            Assert.True(code == 0, output);
            engine.Initialize();
            Assert.Equal((int)SystemWorkingMode.NormalMode, Helper.GetCommonMobarIntValue(MagicWord.SYSTEM_WORKING_MODE, -1));
            // Switching to /normal clears the redirect address.
            Assert.True(string.IsNullOrEmpty(Helper.GetCommonMobarStringValue(MagicWord.TRAIL_MODE_EMAIL_REDIRECT)));

            (code, output) = engine.Run("/change_generator_mode", passwordSwitch);
            Assert.NotEqual(0, code);
            Assert.Contains("Missing argument: [/normal | /suspend | /trial]", output);
        }

        [Fact]
        public void ChangeGeneratorReplacesTheOldNameEverywhere()
        {
            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
            {
                // GEN-NEW exists as a generator and GEN-OLD does not, which the first run below
                // only warns about.
                AddMotor(c, "GEN-NEW", null);
                var location = new OmegaLocationTable { uuid = Guid.NewGuid(), name = "LOC-GEN" };
                // The preferred engine of a location lives in the GSO database, while the
                // workflows, scans and relators below live in Omega; the checks read both.
                location.omegalocationpreferengines.Add(new OmegaLocationPreferEngineTable { uuid = Guid.NewGuid(), engine = "GEN-OLD" });
                c.omegalocations.Add(Stamped(location));
                c.SaveChanges();
            }
            using (var c = PelvatraOmega_COPIA.GetDbContext())
            {
                // WF-OTHER uses GEN-OLDER, which begins with GEN-OLD, to show that only whole
                // names are replaced.
                foreach (var (name, engineName) in new[] { ("WF-OLD", "GEN-OLD"), ("WF-OTHER", "GEN-OLDER") })
                {
                    var workflow = new OmegaWorkflowTable { uuid = Guid.NewGuid(), name = name, engine = engineName };
                    c.omegaworkflows.Add(Stamped(workflow));
                }
                // A comma list with spaces; it is read back as GEN-NEW,GEN-OLDER, with the order
                // kept and the spaces gone.
                var scan = new OmegaNetworkScanTable { uuid = Guid.NewGuid(), name = "SCAN-GEN", run_on_engines = "GEN-OLD, GEN-OLDER" };
                c.omeganetworkscans.Add(Stamped(scan));
                var relator = new OmegaRelatorTable { uuid = Guid.NewGuid(), name = "REL-GEN" };
                // Both the main engine and the backup list name GEN-OLD.
                relator.omegarelatormgroups.Add(new OmegaRelatorMGroupTable { uuid = Guid.NewGuid(), mgroup = "MG", engine = "GEN-OLD", backup_engines = "GEN-B, GEN-OLD" });
                c.omegarelators.Add(Stamped(relator));
                c.SaveChanges();
            }

            // GEN-OLD is no generator any more: that only warns.
            var (code, output) = engine.Run("/change_generator", "/old:GEN-OLD", "/new:GEN-NEW", passwordSwitch);
            Assert.True(code == 0, output);
            Assert.Contains("Found NO Generator with OLD name 'GEN-OLD'", output);

            (code, output) = engine.Run("/change_generator", "/old:GEN-OLD", "/new:GEN-NONE", passwordSwitch);
            Assert.NotEqual(0, code);
            Assert.Contains("Found NO Generator with NEW name 'GEN-NONE'", output);

            engine.Initialize();
            using (var c = PelvatraOmega_COPIA.GetDbContext())
            {
                Assert.Equal("GEN-NEW", c.omegaworkflows.Single(m => m.name == "WF-OLD").engine);
                Assert.Equal("GEN-OLDER", c.omegaworkflows.Single(m => m.name == "WF-OTHER").engine);
                Assert.Equal("GEN-NEW,GEN-OLDER", c.omeganetworkscans.Single(m => m.name == "SCAN-GEN").run_on_engines);
                var mgroup = c.omegarelators.Single(m => m.name == "REL-GEN").omegarelatormgroups.Single();
                // GEN-B, GEN-OLD became GEN-B,GEN-NEW: the old entry is swapped in place.
                Assert.Equal(("GEN-NEW", "GEN-B,GEN-NEW"), (mgroup.engine, mgroup.backup_engines));
            }
            using (var c = PelvatraGSO_COPIA.GetDbContext())
                Assert.Equal("GEN-NEW", c.omegalocations.Single(m => m.name == "LOC-GEN").omegalocationpreferengines.Single().engine);
        }

        [Fact]
        public void PatchKeepsTheListedFilesThatExist()
        {
            File.WriteAllText(Path.Combine(engine.Home, "a.dll"), "");
            File.WriteAllText(Path.Combine(engine.Home, "b.dll"), "");
            // The existing list holds a comment line, b.dll (which exists) and gone.dll (which
            // does not).
            File.WriteAllLines(Path.Combine(engine.Home, "package.patch"), new[] { "# patched files", "b.dll", "gone.dll" });

            // /file takes names separated by ';'. Traced: gone.dll and missing.dll are dropped
            // because Home has no such files, the comment line goes too, and the list ends as
            // a.dll then b.dll.
            var (code, output) = engine.Run("/patch", "/file:a.dll;missing.dll", passwordSwitch);
            Assert.True(code == 0, output);
            Assert.Equal(new[] { "a.dll", "b.dll" }, File.ReadAllLines(Path.Combine(engine.Home, "package.patch")));
        }

        [Fact]
        public void InteractiveMenuRunsTheChosenJob()
        {
            // The menu waits for a key (Console.ReadKey), which needs a terminal: script(1) gives
            // the tool one and types what it reads.
            var (code, output) = engine.Start("script", "9\nx1\nMenuAdmin\nx8\n", "-qec", "./TorlaTix", "/dev/null");
            Assert.True(code == 0, output);
            Assert.Contains("*** Invalid Input ***", output);
            Assert.Contains("Successfully reset Product Administrator", output);

            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
                Assert.Equal("Administrator", c.omegausers.Single(m => m.name == "MENUADMIN").roles);
        }

        [Fact]
        public void WipeNeedsSuspendedModeAndAYes()
        {
            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
            {
                foreach (string name in new[] { "WIPE-LOC-1", "WIPE-LOC-2" })
                {
                    var location = new OmegaLocationTable { uuid = Guid.NewGuid(), name = name };
                    c.omegalocations.Add(Stamped(location));
                }
                c.SaveChanges();
            }
            using (var c = PelvatraOmega_COPIA.GetDbContext())
            {
                var workflow = new OmegaWorkflowTable { uuid = Guid.NewGuid(), name = "WIPE-WF" };
                c.omegaworkflows.Add(Stamped(workflow));
                var relator = new OmegaRelatorTable { uuid = Guid.NewGuid(), name = "WIPE-REL" };
                relator.omegarelatorrules.Add(new OmegaRelatorRuleTable { uuid = Guid.NewGuid(), rule = "WIPE-RULE" });
                c.omegarelators.Add(Stamped(relator));
                c.SaveChanges();
            }

            // The job checks the stored working mode, so the test sets it directly through Helper.
            Helper.SetCommonMobarIntValue(MagicWord.SYSTEM_WORKING_MODE, (int)SystemWorkingMode.NormalMode);
            var (code, output) = engine.Run("/wipe");
            Assert.NotEqual(0, code);
            Assert.Contains("System Must Be In Suspended Mode First", output);

            engine.Initialize();
            Helper.SetCommonMobarIntValue(MagicWord.SYSTEM_WORKING_MODE, (int)SystemWorkingMode.SuspendedMode);
            (code, output) = engine.Start(Path.Combine(engine.Home, "TorlaTix"), "n\n", "/wipe");
            Assert.Contains("System Is NOT Changed", output);
            engine.Initialize();
            using (var c = PelvatraGSO_COPIA.GetDbContext())
                Assert.Equal(2, c.omegalocations.Count(m => m.name.StartsWith("WIPE-")));

            (code, output) = engine.Start(Path.Combine(engine.Home, "TorlaTix"), "y\n", "/wipe");
            Assert.True(code == 0, output);
            Assert.Contains("Deleting Pelvatra Omega for SNMP Rules...", output);
            engine.Initialize();
            Assert.Contains("*** WIPE CLEAN ***", LastUserEvent());
            using (var c = PelvatraGSO_COPIA.GetDbContext())
                Assert.Equal(0, c.omegalocations.Count());
            using (var c = PelvatraOmega_COPIA.GetDbContext())
            {
                Assert.Equal(0, c.omegaworkflows.Count());
                // The relator's rules go with it (ON DELETE CASCADE).
                Assert.Equal(0, c.omegarelatorrules.Count());
            }
            // Back to normal mode, since the mode lives in the engine data that the other tests of
            // this collection share.
            Helper.SetCommonMobarIntValue(MagicWord.SYSTEM_WORKING_MODE, (int)SystemWorkingMode.NormalMode);
        }

        /// <summary>
        /// These jobs finish only through Windows (SCM, logon, registry, shares) or SQL Server;
        /// on a Lite engine here they stop where the product stops.
        /// </summary>
        [Theory]
        [InlineData("/service", "/account:svc", "/password:pw", "Could not validate password for service account 'svc'", 1)]
        [InlineData("/move_path", "/path:moved", "", "Unhandled Exception in MainHelper: [System.PlatformNotSupportedException] ServiceController", 1)]
        [InlineData("/change_sql_database", "/server:sql1", "/database:omega", "Product does NOT use SQL Server", 1)]
        [InlineData("/fix_logon_logoff_sql_index", "", "", "SKIPPED. Product is not using SQL Server as backend", 0)]
        public void WindowsOrSqlServerJobStops(string job, string arg1, string arg2, string message, int exitCode)
        {
            // Empty InlineData slots are dropped, so the tool never gets an empty argument; the
            // password switch always goes last.
            var (code, output) = engine.Run(new[] { job, arg1, arg2, passwordSwitch }.Where(m => m.Length > 0).ToArray());
            // Three of the jobs stop with exit code 1; the SQL index fix only reports that it
            // skipped and exits with 0.
            Assert.True(code == exitCode, output);
            Assert.Contains(message, output);
        }
    }
}
