/*
 * Tests the setup program in three ways. One runs the built SETUP executable and expects it to
 * exit at the .NET Framework check. One passes a JSON file that is not an Omega license to license
 * validation. One drives OmegaSetupCore's private database steps through reflection against SQLite
 * files in a temp folder. xUnit makes a new instance for each test, so each test gets its own
 * folder and remembers the culture it started with. Setup state is static in GlobalVariables, so
 * the database test sets every path and flag before calling any step.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AAM_DAL;
using AOF_DAL;
using CalneNia;
using PelvatraCommon;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA.Models;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;
using PelvatraOmegaRTInfo;
using PelvatraSetupCommon;
using Xunit;
using GlobalVariables = CalneNia.GlobalVariables;

namespace Pelvatra.Tests
{
    public class SetupTests : IDisposable
    {
        /// <summary>
        /// Created at construction with a "setup-" prefix and deleted with all its contents in
        /// Dispose.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("setup-").FullName;
        /// <summary>
        /// Captured before any test changes CurrentCulture, so the de-DE switch below does not leak
        /// into later tests.
        /// </summary>
        private readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            // Pooled SQLite connections can keep the .db files open, which would make the
            // recursive delete fail.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        private static string FindSetup()
        {
            string root = AppContext.BaseDirectory;
            // TrimEnd('/') drops the trailing separator so each GetDirectoryName call goes up one
            // folder instead of only removing the slash.
            while (!File.Exists(Path.Combine(root, "Pelvatra.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // The output folder relative to the test project, e.g. "bin/Debug/...". Reusing it
            // under SETUP picks the setup build from the same configuration.
            string bin = Path.GetRelativePath(Path.Combine(root, "tests", "Pelvatra.Tests"), AppContext.BaseDirectory);
            return Path.Combine(root, "SETUP", bin, "SETUP");
        }

        [Fact]
        public void Setup_StopsAtTheDotNetFrameworkCheck()
        {
            ProcessStartInfo info = new ProcessStartInfo(FindSetup(), new[] { "/install", "/lite" }) { RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                // Both streams are read to the end before waiting, so WaitForExit only confirms
                // that the process has ended.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(1, process.ExitCode);
                Assert.Contains(".Net Frameworks 4.5 or later", output);
                // The text "Administrator" must not appear, so the run has to end before anything
                // that prints it.
                Assert.DoesNotContain("Administrator", output);
            }
        }

        [Fact]
        public void TestSelectedLicense_RefusesFileThatIsNotALicense()
        {
            string file = Path.Combine(folder, "license.json");
            // Well-formed JSON with a far-future expiry and one product entry; the test expects it
            // to be refused as not an Omega license.
            File.WriteAllText(file, "{ \"license\": { \"expiration_utc\": \"2099-01-01T00:00:00Z\", \"products\": [ { \"name\": \"Pelvatra Omega Baseline\" } ] } }");
            var status = new System.Collections.Generic.List<LicensedProductStatus>();

            var ex = Assert.Throws<MyUserException>(() => OmegaSetupCore.TestSelectedLicense(file, ref status, out RTInfo rt, out string value, out string warning));
            Assert.Contains("not a Pelvatra Omega license", ex.Message);
        }

        private static void Call(string method, params object[] args)
        {
            try
            {
                // The target steps are private static, so they can only be reached through
                // reflection.
                typeof(OmegaSetupCore).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the exception the step itself threw, so tests see it instead of the
                // reflection wrapper.
                throw ex.InnerException;
            }
        }

        [Fact]
        public void InstallDatabaseSteps_MakeAndSeedLiteDatabases()
        {
            // The steps InstallOmega takes on a first Lite install of a Primary Generator, with the
            // rule processor service, on a machine whose decimal separator is a comma.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Every global must be set before the first Call, because the steps read their paths
            // and modes from these statics.
            GlobalVariables.g_eAAMServiceType = AAMCommon.AAMServiceType.StandaloneAAMService;
            GlobalVariables.g_bLiteLicense = true;
            GlobalVariables.g_SqlType = MySQLType.SQLITE;
            GlobalVariables.g_operation = SetupOper.INSTALL;
            GlobalVariables.g_OmegaInstallPath = Directory.CreateDirectory(Path.Combine(folder, "OMEGA")).FullName;
            GlobalVariables.g_AAMInstallPath = Directory.CreateDirectory(Path.Combine(folder, "AAM")).FullName;
            GlobalVariables.g_AOFInstallPath = Directory.CreateDirectory(Path.Combine(folder, "AOF")).FullName;
            GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = Path.Combine(GlobalVariables.g_OmegaInstallPath, "PelvatraOmega.db");
            GlobalVariables.g_SIEM_Database = Path.Combine(GlobalVariables.g_OmegaInstallPath, "PelvatraSIEMComplete.db");
            GlobalVariables.g_AAM_Database = Path.Combine(GlobalVariables.g_AAMInstallPath, "AAM.db");
            GlobalVariables.g_AOF_Database = Path.Combine(GlobalVariables.g_AOFInstallPath, "AOF.db");

            // Each COPIA initialiser runs before the Prepare step for its database.
            Call("InitializeCOPIA");
            Call("InitializeAAMCOPIA");
            Call("PrepareShareDatabase", true, false);
            Assert.Equal(GlobalVariables.EngineName, PelvatraGSO_COPIA.Query<OmegaMotorTable>().Single().name);
            Call("InitializeAOFCOPIA");
            Call("PrepareAOFDatabase", true);
            Call("PrepareOmegaDatabase", true);

            OmegaLicenseTable license = PelvatraOmega_COPIA.Query<OmegaLicenseTable>().Single();
            Assert.True(license.is_lite_license);
            Assert.Equal(DateTime.UtcNow.AddDays(14).Date, license.expiration_utc);
            Assert.Equal(2, PelvatraOmega_COPIA.Query<OmegaLicenseProductTable>().Count(m => m.abbrev != null));
            Assert.Contains(PelvatraOmega_COPIA.Query<OmegaRelatorTable>(), m => m.name == "ENTERPRISE_APPLICATION_OBJECT_STATUS" && m.bundled);
            // Checked again after the AOF and Omega steps to show that they leave the GSO engine
            // row unchanged.
            Assert.Equal(GlobalVariables.EngineName, PelvatraGSO_COPIA.Query<OmegaMotorTable>().Single().name);
            using (var aam = AAM_COPIA.GetDbContext())
                Assert.Contains(aam.configs, m => m.key_name == "DEFAULT_LOCATION" && m.key_value == "NYC,40.706193,-74.00916");
            using (var aof = AOF_COPIA.GetDbContext())
                Assert.Equal("DS_DEMO", aof.datastores.Single().name);
            // The database files must exist on disk as well as answer queries.
            foreach (string db in new[] { GlobalVariables.g_Omega_Database, GlobalVariables.g_SIEM_Database, GlobalVariables.g_AAM_Database, GlobalVariables.g_AOF_Database })
                Assert.True(File.Exists(db), db);
        }
    }
}
