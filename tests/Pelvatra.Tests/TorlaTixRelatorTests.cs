/*
 * Tests the tool's /relator job by seeding relators into the shared engine's Omega database,
 * running the job, and reading the relators back to check each switch. NewRelator builds a relator
 * in pool 2 with an initialized header and a matching checksum. Seed and Relator first call
 * engine.Initialize, so this process's DALs point at the engine's databases before writing or
 * reading. Run appends the engine's password to every call. Seeded relators stay in the shared
 * database, so each test uses its own name prefix.
 */
using PelvatraCommon;
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA.Models;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;
using Xunit;

namespace Pelvatra.Tests
{
    /// <summary>
    /// /relator on relators seeded into the engine's Omega database.
    /// </summary>
    [Collection("TorlaTix")]
    public class TorlaTixRelatorTests
    {
        readonly TorlaTixEngine engine;

        public TorlaTixRelatorTests(TorlaTixEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// The checksum is taken after the header is initialized. pool_id 2 is the value that
        /// /pool_dynamic is later seen to change.
        /// </summary>
        static OmegaRelatorTable NewRelator(string name, string folder = null)
        {
            OmegaRelatorTable r = new OmegaRelatorTable { uuid = Guid.NewGuid(), name = name, folderPath = folder, pool_id = 2 };
            r.record_header.Initialize(true);
            r.record_header.md5_checksum = r.calculateCheckSum();
            return r;
        }

        /// <summary>
        /// Re-points the DALs before writing, whatever an earlier test pointed them at.
        /// </summary>
        void Seed(params OmegaRelatorTable[] relators)
        {
            engine.Initialize();
            using (var ctx = PelvatraOmega_COPIA.GetDbContext())
            {
                ctx.omegarelators.AddRange(relators);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Includes are needed because the context is disposed on return. Single throws unless
        /// exactly one relator has the name.
        /// </summary>
        OmegaRelatorTable Relator(string name)
        {
            engine.Initialize();
            using (var ctx = PelvatraOmega_COPIA.GetDbContext())
                return ctx.omegarelators.Include(m => m.omegarelatormgroups).Include(m => m.omegarelatorschedules).Single(m => m.name == name);
        }

        (int ExitCode, string Output) Run(params string[] args)
        {
            // The password switch is always added last, after the job's own switches.
            return engine.Run(args.Append("/Pelvatra_Password:" + engine.Password).ToArray());
        }

        [Fact]
        public void ModesChangeRelatorsByNameAndFile()
        {
            // Mode3 starts in test mode, so the /production step has one to switch back.
            OmegaRelatorTable m3 = NewRelator("Mode3");
            m3.testmode = true;
            Seed(NewRelator("Mode1"), NewRelator("Mode2"), m3);
            string file = Path.Combine(engine.Home, "relator-names.txt");
            // One name per line; the padded " Mode3 " must still match.
            File.WriteAllLines(file, new[] { "Mode2", " Mode3 " });

            // /name takes comma-separated names.
            var (code, output) = Run("/relator", "/name:Mode1,Mode2", "/test_mode");
            Assert.True(code == 0, output);
            Assert.Contains("Successfully Set Relator 'Mode1' to Test Mode", output);
            Assert.True(Relator("Mode1").testmode && Relator("Mode2").testmode);

            // "@" makes /name read names from the file. Mode1 is not listed there, so it stays in
            // test mode.
            Assert.Equal(0, Run("/relator", "/name:@" + file, "/production").ExitCode);
            Assert.True(Relator("Mode1").testmode);
            Assert.False(Relator("Mode2").testmode || Relator("Mode3").testmode);

            // "; " also separates names. Mode1 and Mode3 get 30 minutes and a start time.
            Assert.Equal(0, Run("/relator", "/name:Mode1; Mode3", "/suspend:30").ExitCode);
            Assert.Equal(30, Relator("Mode3").suspend_minutes);
            Assert.NotNull(Relator("Mode1").suspend_start_time_utc);

            // Mode2 was never suspended, so reactivating leaves it and its audit trail alone.
            (code, output) = Run("/relator", "/name:Mode1,Mode2,Mode3", "/reactivate");
            Assert.True(code == 0, output);
            Assert.DoesNotContain("'Mode2' to Reactivated Mode", output);
            Assert.Null(Relator("Mode2").suspend_minutes);
            // A reactivated relator gets suspend_minutes 0, while the never-suspended Mode2 keeps
            // null.
            Assert.Equal(0, Relator("Mode1").suspend_minutes);
            Assert.Null(Relator("Mode3").suspend_start_time_utc);
            // Exactly two reactivation audit events, for Mode1 and Mode3, reach the GSO user
            // events.
            using (var ctx = PelvatraGSO_COPIA.GetDbContext())
                Assert.Equal(2, ctx.omegauserevents.Count(m => m.message.Contains("to Reactivated Mode") && m.message.Contains("'Mode")));
        }

        [Fact]
        public void FolderSelectsRelatorsForDynamicAndOfflineSettings()
        {
            // "fleet" without a wildcard matches only Fold1's folder Ops\Fleet, ignoring case.
            // "Fleet*" also matches Ops\Fleet2, and Other is never matched.
            OmegaRelatorTable f1 = NewRelator("Fold1", "Ops\\Fleet"), f2 = NewRelator("Fold2", "Ops\\Fleet2"), f3 = NewRelator("Fold3", "Other");
            // Fold1 starts with offline testing off and has an SLA_ rule, so
            // /not_test_offline_node turns it back to false. Fold2's CPU_ rule gets true.
            f1.not_run_rules_on_inaccessible_node = true;
            f1.omegarelatorrules.Add(new OmegaRelatorRuleTable { uuid = Guid.NewGuid(), rule = "SLA_Ping" });
            f2.omegarelatorrules.Add(new OmegaRelatorRuleTable { uuid = Guid.NewGuid(), rule = "CPU_Load" });
            foreach (var r in new[] { f1, f2, f3 })
                r.omegarelatorschedules.Add(new OmegaRelatorScheduleTable { uuid = Guid.NewGuid(), repeat_every = 5 });
            Seed(f1, f2, f3);

            var (code, output) = Run("/relator", "/name:fleet", "/folder", "/pool_dynamic");
            Assert.True(code == 0, output);
            // /pool_dynamic stores pool_id -1 on matched relators; the others keep 2.
            Assert.Equal(new int?[] { -1, 2, 2 }, new[] { "Fold1", "Fold2", "Fold3" }.Select(m => Relator(m).pool_id));

            Assert.Equal(0, Run("/relator", "/name:Fleet*", "/folder", "/schedule_dynamic").ExitCode);
            Assert.Equal(new[] { true, true, false }, new[] { "Fold1", "Fold2", "Fold3" }.Select(m => Relator(m).omegarelatorschedules.Single().dynamic));

            // An SLA_ rule needs its offline nodes tested; other rules don't.
            Assert.Equal(0, Run("/relator", "/name:Fleet*", "/folder", "/not_test_offline_node").ExitCode);
            Assert.Equal(new[] { false, true, false }, new[] { "Fold1", "Fold2", "Fold3" }.Select(m => Relator(m).not_run_rules_on_inaccessible_node));
        }

        [Fact]
        public void AssignMovesNamedMGroupsToKnownGenerator()
        {
            engine.Initialize();
            using (var ctx = PelvatraGSO_COPIA.GetDbContext())
            {
                // RELGEN-B is registered as a generator; RELGEN-A is not, yet it already appears
                // on Asg1's groups.
                OmegaMotorTable motor = new OmegaMotorTable { uuid = Guid.NewGuid(), name = "RELGEN-B" };
                motor.record_header.Initialize(true);
                motor.record_header.md5_checksum = motor.calculateCheckSum();
                ctx.omegamotors.Add(motor);
                ctx.SaveChanges();
            }
            OmegaRelatorTable a1 = NewRelator("Asg1"), a2 = NewRelator("Asg2");
            a1.omegarelatormgroups.Add(new OmegaRelatorMGroupTable { uuid = Guid.NewGuid(), mgroup = "MG-X", engine = "RELGEN-A" });
            a1.omegarelatormgroups.Add(new OmegaRelatorMGroupTable { uuid = Guid.NewGuid(), mgroup = "MG-Y", engine = "RELGEN-A" });
            // Asg2 already has MG-X on RELGEN-B, so /assign reports no change for it.
            a2.omegarelatormgroups.Add(new OmegaRelatorMGroupTable { uuid = Guid.NewGuid(), mgroup = "MG-X", engine = "RELGEN-B" });
            Seed(a1, a2);

            // /assign takes group~generator and applies to every matched relator that has that
            // group.
            var (code, output) = Run("/relator", "/name:Asg*", "/assign:MG-X~RELGEN-B");
            Assert.True(code == 0, output);
            Assert.Contains("No Change in Relator 'Asg2'", output);
            Assert.Equal("RELGEN-B", Relator("Asg1").omegarelatormgroups.Single(m => m.mgroup == "MG-X").engine);

            (code, output) = Run("/relator", "/name:Asg1", "/assign:MG-Y~NoSuchGenerator");
            Assert.NotEqual(0, code);
            Assert.Contains("Invalid Generator name: NoSuchGenerator", output);
            // An assign to an unknown generator fails and leaves the group on its old generator.
            Assert.Equal("RELGEN-A", Relator("Asg1").omegarelatormgroups.Single(m => m.mgroup == "MG-Y").engine);
        }

        [Fact]
        public void UnknownRelatorOrMissingFileChangesNothing()
        {
            Seed(NewRelator("Known1"));

            // An unknown name is not an error; the run exits 0 and sets nothing.
            var (code, output) = Run("/relator", "/name:Known2", "/test_mode");
            Assert.True(code == 0, output);
            Assert.DoesNotContain("Successfully Set Relator", output);

            (code, output) = Run("/relator", "/name:@" + Path.Combine(engine.Home, "no-such-list.txt"), "/test_mode");
            Assert.NotEqual(0, code);
            Assert.Contains("File does not exist", output);
            // A missing list file stops the run before any relator changes.
            Assert.False(Relator("Known1").testmode);
        }

        [Fact]
        public void BackupOperationsNeedBkuAndStartTheBackupProgram()
        {
            string csv = Path.Combine(engine.Home, "relator-show.csv");
            // /show fails without /bku.
            var (code, output) = Run("/relator", "/show:production", "/csv:" + csv);
            Assert.NotEqual(0, code);
            Assert.Contains("Missing argument: /bku", output);

            (code, output) = Run("/relator", "/cross_check_and_sync", "/bku:one.bku,two.bku", "/csv:" + csv);
            // Only the first .bku is used. The run names PelvatraOmegaBKU.exe, exits non-zero, and
            // writes no CSV.
            Assert.NotEqual(0, code);
            Assert.Contains("Restore Relator Generator Settings from Pelvatra AT Backup (one.bku)", output);
            Assert.Contains("PelvatraOmegaBKU.exe", output);
            Assert.DoesNotContain("(two.bku)", output);
            Assert.False(File.Exists(csv));

            // A pattern that matches no relator restores none, so the backup program is not started.
            (code, output) = Run("/relator", "/restore_engine", "/bku:one.bku", "/name:NoSuchRelator*");
            // The unmatched pattern is echoed in the message.
            Assert.Contains("*** No matching Relator is found (NoSuchRelator*)", output);
            Assert.DoesNotContain("PelvatraOmegaBKU.exe", output);
        }
    }
}
