/*
 * Drives /cmdbx /sync and /cmdbx /redundant against the engine's Atlas tables. Seed empties every
 * entity and monitoring group and saves the given rows, so each test starts from a known set.
 * Cmdbx runs the tool with /cmdbx first and the password switch last, and Entities and Group read
 * the results back untracked. Each helper that opens a context calls engine.Initialize first. The
 * tests check the console output, any CSV the tool writes, and the rows that remain.
 */
using PelvatraCommon;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelvatraAtlas_DAL;
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;
using Xunit;

namespace Pelvatra.Tests
{
    /// <summary>
    /// /cmdbx /sync /csv and /cmdbx /redundant on the engine's Atlas tables (AAM.db).
    /// </summary>
    [Collection("TorlaTix")]
    public class TorlaTixCmdbxTests
    {
        readonly TorlaTixEngine engine;

        public TorlaTixCmdbxTests(TorlaTixEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Empties CMDB-X and the monitoring groups, then saves the given rows.
        /// </summary>
        void Seed(params object[] rows)
        {
            engine.Initialize();
            using (PelvatraAtlas_DataContext context = PelvatraAtlas_COPIA.GetDbContext())
            {
                // Every row is loaded and marked for removal, including rows from earlier tests,
                // and the new rows are added in the same SaveChanges.
                context.entitys.RemoveRange(context.entitys.ToList());
                context.monitoringgroups.RemoveRange(context.monitoringgroups.ToList());
                foreach (object row in rows)
                {
                    // Anything that is not an EntityTable is cast to MonitoringGroupTable, so any
                    // other row type throws InvalidCastException.
                    if (row is EntityTable entity)
                    {
                        // Callers leave uuid unset, and each row gets a fresh one here.
                        entity.uuid = Guid.NewGuid();
                        entity.record_header.Initialize();
                        context.entitys.Add(entity);
                    }
                    else
                    {
                        MonitoringGroupTable group = (MonitoringGroupTable)row;
                        group.uuid = Guid.NewGuid();
                        group.record_header.Initialize();
                        context.monitoringgroups.Add(group);
                    }
                }
                context.SaveChanges();
            }
        }

        Dictionary<string, EntityTable> Entities()
        {
            engine.Initialize();
            using (PelvatraAtlas_DataContext context = PelvatraAtlas_COPIA.GetDbContext())
                return context.entitys.AsNoTracking().ToList().ToDictionary(m => m.name);
        }

        MonitoringGroupTable Group(string name)
        {
            engine.Initialize();
            using (PelvatraAtlas_DataContext context = PelvatraAtlas_COPIA.GetDbContext())
                return context.monitoringgroups.AsNoTracking().Single(m => m.name == name);
        }

        (int ExitCode, string Output) Cmdbx(params string[] args)
        {
            return engine.Run(new[] { "/cmdbx" }.Concat(args).Append("/Pelvatra_Password:" + engine.Password).ToArray());
        }

        [Fact]
        public void SyncImportsEachKindIntoGroupAndRemovesUnlisted()
        {
            // OLD01 is missing from the CSV and gets removed; KEEP01 is listed and stays as it
            // was.
            Seed(new UnixServerTable { name = "OLD01", network_group = "First Network Group" },
                 new UnixServerTable { name = "KEEP01", network_group = "First Network Group" });
            string csv = Path.Combine(engine.Home, "sync.csv");
            // Type is matched without regard to case (Windows, windows, UNIX), and the unknown
            // type toaster skips its row. Traced: WIN01 takes Domain, OS and OSVer, lnx01 takes
            // IP_Address, sw01 takes Vendor, and the internet object with SubType mail is stored
            // with type 1.
            File.WriteAllText(csv, "Name,Type,SubType,OS,OSVer,Domain,IP_Address,Vendor\n" +
                "WIN01,Windows,,Windows Server 2022,21H2,LAB,,\n" +
                "lnx01,UNIX,,Ubuntu,24.04,,127.0.0.1,\n" +
                "sw01,ip,,,,,,Cisco\n" +
                "https://intra,internet_object,mail,,,,,\n" +
                "gen01,generic,,,,,,\n" +
                "KEEP01,windows,,,,,,\n" +
                "bad01,toaster,,,,,,\n");

            var (code, output) = Cmdbx("/sync", "/csv:" + csv, "/group:Lab");

            Assert.True(code == 0, output);
            Assert.Contains("IGNORED. bad01 (Unknown Type: toaster", output);
            Assert.Contains("IGNORED. KEEP01 already exists", output);
            Assert.Contains("Following machines are removed from CMDB-X: OLD01", output);
            var entities = Entities();
            Assert.Equal(new[] { "KEEP01", "WIN01", "gen01", "https://intra", "lnx01", "sw01" }, entities.Keys.OrderBy(m => m, StringComparer.Ordinal));
            Assert.IsAssignableFrom<WindowServerTable>(entities["WIN01"]);
            Assert.Equal(("LAB", "Windows Server 2022", "21H2"), (entities["WIN01"].domain, entities["WIN01"].OS, entities["WIN01"].version));
            Assert.Equal("127.0.0.1", Assert.IsAssignableFrom<UnixServerTable>(entities["lnx01"]).alternative_ipaddress);
            Assert.Equal("Cisco", Assert.IsAssignableFrom<IpDeviceTable>(entities["sw01"]).vendor);
            Assert.Equal(1, Assert.IsAssignableFrom<InternetObjectTable>(entities["https://intra"]).type);
            Assert.IsAssignableFrom<GenericObjectTable>(entities["gen01"]);
            // /group:Lab sets network_group on the imported rows only.
            Assert.All(entities.Values.Where(m => m.name != "KEEP01"), m => Assert.Equal("Lab", m.network_group));
            // An existing node is neither changed nor moved.
            Assert.IsAssignableFrom<UnixServerTable>(entities["KEEP01"]);
            Assert.Equal("First Network Group", entities["KEEP01"].network_group);
        }

        [Fact]
        public void SyncRefusesCsvWithoutSubTypeColumn()
        {
            Seed(new WindowServerTable { name = "WIN01" });
            string csv = Path.Combine(engine.Home, "nosubtype.csv");
            // Without a SubType column the whole file is rejected, so nothing is imported or
            // removed.
            File.WriteAllText(csv, "Name,Type\nWIN02,Windows\n");

            var (code, output) = Cmdbx("/sync", "/csv:" + csv);

            Assert.Contains("Failed to import CSV. Exception: File content is invalid", output);
            Assert.Equal(new[] { "WIN01" }, Entities().Keys);
        }

        [Fact]
        public void SyncRemovesNothingWhenARowHasNoName()
        {
            Seed(new WindowServerTable { name = "WIN01" });
            string csv = Path.Combine(engine.Home, "shortrow.csv");
            // Columns are found by header name, since Name comes third here; the second data row
            // has only a Type and so has no Name.
            File.WriteAllText(csv, "Type,SubType,Name\nwindows,,WIN02\nwindows\n");

            var (code, output) = Cmdbx("/sync", "/csv:" + csv);

            Assert.True(code == 0, output);
            Assert.DoesNotContain("removed from CMDB-X", output);
            // WIN02 is still imported, and WIN01 is kept although it is not listed, because a row
            // without a name stops the removal step.
            Assert.Equal(new[] { "WIN01", "WIN02" }, Entities().Keys.OrderBy(m => m));
        }

        static object[] WindowsDuplicates()
        {
            // SRV01 and srv01.lab.local share NETBIOS SRV01, while app02.lab.local and APP02
            // differ only in case. WEB03 has no twin, and the Unix srv01 is not a Windows machine.
            // Both groups name nodes that a merge removes.
            return new object[]
            {
                new WindowServerTable { name = "SRV01", NETBIOS = "SRV01" },
                new WindowServerTable { name = "srv01.lab.local", NETBIOS = "SRV01", FQDN = "srv01.lab.local", domain = "LAB", OS = "Windows Server 2022" },
                new WindowServerTable { name = "app02.lab.local", NETBIOS = "app02", domain = "LAB" },
                new WindowServerTable { name = "APP02", NETBIOS = "APP02" },
                new WindowServerTable { name = "WEB03", NETBIOS = "WEB03" },
                new UnixServerTable { name = "srv01" },
                new MonitoringGroupTable { name = "Static", include_nodes_string = "WEB03,srv01.lab.local", exclude_nodes_string = "app02.lab.local" },
                new MonitoringGroupTable { name = "Dynamic", dynamic = true, include_nodes_string = "srv01.lab.local" }
            };
        }

        [Fact]
        public void RedundantListWritesSetsToCsv()
        {
            Seed(WindowsDuplicates());
            string csv = Path.Combine(engine.Home, "redundant.csv");

            var (code, output) = Cmdbx("/redundant", "/list", "/csv:" + csv);

            Assert.True(code == 0, output);
            Assert.Contains("Found 2 redundant Windows machine sets.", output);
            Assert.Contains("1. APP02 - APP02,app02.lab.local", output);
            Assert.Contains("2. SRV01 - SRV01,srv01.lab.local", output);
            // Each set's member list contains commas, so it is written quoted in the second
            // column.
            Assert.Equal(new[] { "Name,Redudant", "APP02,\"APP02,app02.lab.local\"", "SRV01,\"SRV01,srv01.lab.local\"" }, File.ReadAllLines(csv));
            // Listing saves nothing: all six seeded entities remain.
            Assert.Equal(6, Entities().Count);
        }

        [Fact]
        public void RedundantSimulateChangesNothingAndMergeMergesAndFixesGroups()
        {
            Seed(WindowsDuplicates());

            var (code, output) = Cmdbx("/redundant", "/simulate");

            Assert.True(code == 0, output);
            Assert.Contains("(SIMULATION) MERGED Windows machine 'SRV01' (Removed: srv01.lab.local)", output);
            Assert.Contains("(SIMULATION) UPDATED Monitoring Group 'Static' (Machine: SRV01)", output);
            // A simulation prints what it would do but saves nothing, so both the entities and the
            // group are unchanged.
            Assert.Equal(6, Entities().Count);
            Assert.Equal("WEB03,srv01.lab.local", Group("Static").include_nodes_string);

            (code, output) = Cmdbx("/redundant", "/merge");

            Assert.True(code == 0, output);
            Assert.Contains("MERGED Windows machine 'APP02' (Removed: app02.lab.local)", output);
            var entities = Entities();
            // Traced: app02.lab.local and srv01.lab.local are removed, APP02 and SRV01 stay, and
            // the Unix srv01 is untouched.
            Assert.Equal(new[] { "APP02", "SRV01", "WEB03", "srv01" }, entities.Keys.OrderBy(m => m, StringComparer.Ordinal));
            // SRV01 had no FQDN, domain or OS, and takes them from the removed srv01.lab.local.
            Assert.Equal(("srv01.lab.local", "LAB", "Windows Server 2022"), (entities["SRV01"].FQDN, entities["SRV01"].domain, entities["SRV01"].OS));
            MonitoringGroupTable group = Group("Static");
            // In a static group, removed names give way to the kept ones: the include list
            // WEB03,srv01.lab.local becomes SRV01,WEB03, and the exclude list app02.lab.local
            // becomes APP02.
            Assert.Equal(("SRV01,WEB03", "APP02"), (group.include_nodes_string, group.exclude_nodes_string));
            // The dynamic group keeps its include list as it was.
            Assert.Equal("srv01.lab.local", Group("Dynamic").include_nodes_string);
        }

        [Fact]
        public void RedundantIncludeIpOnUnixJoinsNamesWithSameAddress()
        {
            // localhost and lnx-a (listed by address) resolve alike; ghost.invalid resolves to
            // nothing; the IP device is named by that address.
            Seed(new UnixServerTable { name = "lnx-a", alternative_ipaddress = "127.0.0.1" },
                 new UnixServerTable { name = "localhost" },
                 new UnixServerTable { name = "ghost.invalid" },
                 new IpDeviceTable { name = "127.0.0.1" });

            // /unix with /include_ip groups names that resolve to the same address, here including
            // the IP device named 127.0.0.1.
            var (code, output) = Cmdbx("/redundant", "/unix", "/include_ip");

            Assert.True(code == 0, output);
            // ghost.invalid does not resolve, yet no failure is reported.
            Assert.DoesNotContain("Failed", output);
            // The set is named after whichever of lnx-a and localhost was read first.
            Assert.Matches("Found redundant machine set: (lnx-a|localhost) - 127.0.0.1,lnx-a,localhost\n", output);
        }
    }
}
