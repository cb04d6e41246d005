using System;
using System.Diagnostics;
using System.IO;
using AAM_DAL;
using AOF_DAL;
using CAL_DAL;
using PelvatraAtlas_DAL;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraGSOHelper;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon;
using PelvatraSIEM_DAL;
using Xunit;

// The DALs keep one database per process (static), so tests that point them at their own files
// must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pelvatra.Tests
{
    /// <summary>
    /// A Lite Primary engine folder in a temporary directory: the built tool (its own files copied,
    /// the libraries linked) beside the shipped PelvatraOmegaSvc.exe.config, and the SQLite
    /// databases and LOGS folder that examples/LiteEngine made, as README lays it out.
    /// </summary>
    public class TorlaTixEngine : IDisposable
    {
        public string Home { get; } = Directory.CreateTempSubdirectory("torlatix-").FullName;

        public TorlaTixEngine()
        {
            // The tool's build output (same configuration as this test build).
            string testBin = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string config = Path.GetFileName(Path.GetDirectoryName(testBin));
            string root = testBin;
            while (!File.Exists(Path.Combine(root, "Pelvatra.sln")))
                root = Path.GetDirectoryName(root);
            string toolBin = Path.Combine(root, "TorlaTix", "bin", config, "net10.0");

            // The tool takes its own folder as the engine home, so it must live there.
            foreach (string file in Directory.GetFiles(toolBin))
            {
                string target = Path.Combine(Home, Path.GetFileName(file));
                if (file.EndsWith(".db"))
                    continue;
                if (Path.GetFileName(file).StartsWith("TorlaTix") || file.EndsWith(".config"))
                    File.Copy(file, target);
                else
                    File.CreateSymbolicLink(target, file);
            }
            foreach (string dir in Directory.GetDirectories(toolBin))
                Directory.CreateSymbolicLink(Path.Combine(Home, Path.GetFileName(dir)), dir);

            // Its databases and LOGS, made as README makes them: the LiteEngine example run on it.
            var (code, output) = Start(Path.Combine(root, "examples", "LiteEngine", "bin", config, "net10.0", "LiteEngine"), null, Home);
            Assert.True(code == 0, output);
            Initialize();
        }

        /// <summary>
        /// Points this process's DALs at the engine's databases.
        /// </summary>
        public void Initialize()
        {
            string aam = AAM_COPIA.GetSqliteJson(Path.Combine(Home, "AAM.db"));
            PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.Sqlite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(Home, "PelvatraOmega.db")), null);
            PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.Sqlite, PelvatraSIEM_COPIA.GetSqliteJson(Path.Combine(Home, "PelvatraSIEMComplete.db")), null);
            PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, aam, null);
            AAM_COPIA.Initialize(AAM_DBType.SQLite, aam, null);
            PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, aam, null);
            CAL_COPIA.Initialize(CAL_DBType.SQLite, aam, null);
            AOF_COPIA.Initialize(AOF_DBType.SQLITE, AOF_COPIA.GetSqliteJson(Path.Combine(Home, "AOF.db")), null);
        }

        /// <summary>
        /// The password jobs ask for: the engine's TEST_PASSWORD setting, else its default.
        /// </summary>
        public string Password
        {
            get
            {
                Initialize();
                string password = Helper.GetCommonMobarStringValue("TEST_PASSWORD");
                return string.IsNullOrEmpty(password) ? "Pelvatra Omega" : password;
            }
        }

        /// <summary>
        /// Runs the tool in the engine folder; returns its exit code and what it printed.
        /// </summary>
        public (int ExitCode, string Output) Run(params string[] args)
        {
            return Start(Path.Combine(Home, "TorlaTix"), null, args);
        }

        /// <summary>
        /// Runs a program in the engine folder with input, if any, typed on its standard input;
        /// one still running after two minutes is killed.
        /// </summary>
        public (int ExitCode, string Output) Start(string program, string input, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(program) { WorkingDirectory = Home, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            using (Process p = Process.Start(info))
            {
                var stdout = p.StandardOutput.ReadToEndAsync();
                var stderr = p.StandardError.ReadToEndAsync();
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                if (!p.WaitForExit(120000))
                    p.Kill(true);
                p.WaitForExit();
                return (p.ExitCode, stdout.Result + stderr.Result);
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Home, true); } catch { }
        }
    }

    [CollectionDefinition("TorlaTix")]
    public class TorlaTixCollection : ICollectionFixture<TorlaTixEngine>
    {
    }

    [Collection("TorlaTix")]
    public class TorlaTixTests
    {
        readonly TorlaTixEngine engine;

        public TorlaTixTests(TorlaTixEngine engine)
        {
            this.engine = engine;
        }

        [Fact]
        public void HelpPrintsUsage()
        {
            var (code, output) = engine.Run("/help");
            Assert.Equal(0, code);
            Assert.Contains("/change_generator_mode [/normal|/suspend|/trial]", output);
            Assert.Contains("/integrity [/all]", output);
        }

        [Theory]
        [InlineData(null, "Missing argument: /Pelvatra_Password")]
        [InlineData("/Pelvatra_Password:wrong", "Invalid Pelvatra Password")]
        public void JobRefusesMissingOrWrongPassword(string password, string message)
        {
            var (code, output) = password == null ? engine.Run("/change_generator_mode", "/trial") : engine.Run("/change_generator_mode", "/trial", password);
            Assert.NotEqual(0, code);
            Assert.Contains(message, output);
            // The refusal tells nothing of the engine's own password.
            Assert.DoesNotContain("Hash", output);
        }

        [Fact]
        public void ChangeGeneratorModeSuspendStoresMode()
        {
            var (code, output) = engine.Run("/change_generator_mode", "/suspend", "/Pelvatra_Password:" + engine.Password);
            Assert.True(code == 0, output);
            engine.Initialize();
            Assert.Equal((int)SystemWorkingMode.SuspendedMode, Helper.GetCommonMobarIntValue(MagicWord.SYSTEM_WORKING_MODE, (int)SystemWorkingMode.NormalMode));
        }

        [Fact]
        public void OperationOutsideThisBuildIsRefused()
        {
            var (code, output) = engine.Run("/purge", "/compliance", "/batch:500", "/Pelvatra_Password:" + engine.Password);
            Assert.NotEqual(0, code);
            Assert.Contains("Operation is not part of this build: /purge", output);
        }
    }
}
