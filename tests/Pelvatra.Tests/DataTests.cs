/*
 * Tests that each module's database layer builds its SQLite schema, reports one progress message
 * per table, and then validates that schema against its data model. The tests also cover one
 * entity's full save, load, update and delete cycle. Each module is set up through its static
 * Initialize and then CheckDatabase, selected by a short name in the two switch helpers.
 * ReadTables reads the resulting file directly to confirm what was created. Every test works
 * inside its own temporary folder, which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using AAM_DAL;
using AOFCommon;
using AOF_DAL;
using AOF_DATA;
using AOF_DATA.Models;
using CAL_DAL;
using PelvatraAtlas_DAL;
using PelvatraComplianceAutomator_DAL;
using PelvatraOmega_DAL;
using PelvatraOmegaforActiveDirectory_DAL;
using PelvatraOmegaforOracle_DAL;
using PelvatraOmegaforSQLServer_DAL;
using PelvatraSIEM_DAL;
using RalriTor;
using Xunit;

namespace Pelvatra.Tests
{
    public class DataTests : IDisposable
    {
        /// <summary>
        /// A new Guid makes the folder unique per instance, and xUnit builds a new class instance
        /// for every test case, so the database files of different cases never collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DataTests" + Guid.NewGuid().ToString("N"));

        public DataTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the .db files open, and the recursive delete on
            // the next line would then fail; clearing the pools first releases them.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Calls the matching module's Initialize with a SQLite type and the given connection JSON,
        /// forwarding progress so a test can collect the messages. Any name not matched, such as
        /// "ActiveDirectory", falls to the default branch.
        /// </summary>
        private static bool Initialize(string db, string json, UpdateProgressMessage progress)
        {
            switch (db)
            {
                case "AAM": return AAM_COPIA.Initialize(AAM_DBType.SQLite, json, null, progress);
                case "AOF": return AOF_COPIA.Initialize(AOF_DBType.SQLITE, json, null, progress);
                case "CAL": return CAL_COPIA.Initialize(CAL_DBType.SQLite, json, null, progress);
                case "Atlas": return PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, json, null, progress);
                case "Omega": return PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.Sqlite, json, null, progress);
                case "SIEM": return PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.Sqlite, json, null, progress);
                case "SQLServer": return PelvatraOmegaforSQLServer_COPIA.Initialize(PelvatraOmegaforSQLServer_DBType.Sqlite, json, null, progress);
                case "ComplianceAutomator": return PelvatraComplianceAutomator_COPIA.Initialize(PelvatraComplianceAutomator_DBType.Sqlite, json, null, progress);
                case "Oracle": return PelvatraOmegaforOracle_COPIA.Initialize(PelvatraOmegaforOracle_DBType.Sqlite, json, null, progress);
                default: return PelvatraOmegaforActiveDirectory_COPIA.Initialize(PelvatraOmegaforActiveDirectory_DBType.Sqlite, json, null, progress);
            }
        }

        /// <summary>
        /// Uses the same name mapping as Initialize, so a test must pass the same name to both for
        /// the check to run against the database it initialized.
        /// </summary>
        private static bool CheckDatabase(string db)
        {
            switch (db)
            {
                case "AAM": return AAM_COPIA.CheckDatabase();
                case "AOF": return AOF_COPIA.CheckDatabase();
                case "CAL": return CAL_COPIA.CheckDatabase();
                case "Atlas": return PelvatraAtlas_COPIA.CheckDatabase();
                case "Omega": return PelvatraOmega_COPIA.CheckDatabase();
                case "SIEM": return PelvatraSIEM_COPIA.CheckDatabase();
                case "SQLServer": return PelvatraOmegaforSQLServer_COPIA.CheckDatabase();
                case "ComplianceAutomator": return PelvatraComplianceAutomator_COPIA.CheckDatabase();
                case "Oracle": return PelvatraOmegaforOracle_COPIA.CheckDatabase();
                default: return PelvatraOmegaforActiveDirectory_COPIA.CheckDatabase();
            }
        }

        /// <summary>
        /// Returns the name of every entry sqlite_master lists with type 'table', read straight
        /// from the file so the result does not depend on the module's own code.
        /// </summary>
        private static List<string> ReadTables(string file)
        {
            List<string> tables = new List<string>();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            using (SQLiteCommand command = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table'", connection))
            {
                connection.Open();
                using (SQLiteDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
            }
            return tables;
        }

        /// <summary>
        /// The count is the number of tables each module is expected to create in an empty file;
        /// for example "CAL" expects 2 tables and therefore 2 progress messages on each
        /// CheckDatabase call.
        /// </summary>
        [Theory]
        [InlineData("AAM", 27)]
        [InlineData("AOF", 13)]
        [InlineData("CAL", 2)]
        [InlineData("Atlas", 28)]
        [InlineData("Omega", 48)]
        [InlineData("SIEM", 17)]
        [InlineData("SQLServer", 2)]
        [InlineData("ComplianceAutomator", 2)]
        [InlineData("Oracle", 4)]
        [InlineData("ActiveDirectory", 4)]
        public void CheckDatabase_CreatesEveryTableThenChecksThem(string db, int count)
        {
            string file = Path.Combine(folder, db + ".db");
            List<string> messages = new List<string>();
            // Every module receives the connection JSON built by AAM_COPIA.GetSqliteJson for its
            // own file.
            Assert.True(Initialize(db, AAM_COPIA.GetSqliteJson(file), messages.Add));

            // The file is new, so this first check is the call that creates the tables.
            Assert.True(CheckDatabase(db));
            List<string> tables = ReadTables(file);
            Assert.Equal(count, tables.Count);
            // Stripping the "Prepared SQL table: " prefix and sorting both sides requires exactly
            // one message per created table. An extra message, a missing one or a repeated one
            // makes the sequences differ.
            Assert.Equal(tables.OrderBy(m => m), messages.Select(m => m.Replace("Prepared SQL table: ", "")).OrderBy(m => m));

            // The tables exist now, so each is checked against the data model.
            messages.Clear();
            // On the second call the tables already exist, and the count assertion below shows
            // that one message is still reported for each table.
            Assert.True(CheckDatabase(db));
            Assert.Equal(count, messages.Count);
        }

        [Fact]
        public void CheckDatabase_FailsOnTableLackingModelColumn()
        {
            // The table is created by hand before Initialize, so CheckDatabase finds it already
            // present instead of creating it.
            string file = Path.Combine(folder, "CAL.db");
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            using (SQLiteCommand command = new SQLiteCommand("CREATE TABLE VALNEVO_HOLIDAY (UUID uniqueidentifier PRIMARY KEY, NAME nvarchar(256))", connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            List<string> messages = new List<string>();
            // Initialize still succeeds, which shows that the column mismatch is only detected by
            // CheckDatabase.
            Assert.True(CAL_COPIA.Initialize(CAL_DBType.SQLite, AAM_COPIA.GetSqliteJson(file), null, messages.Add));

            Assert.False(CAL_COPIA.CheckDatabase());
            // The mismatched table is the last one reported.
            Assert.Equal("Prepared SQL table: VALNEVO_HOLIDAY", messages.Last());
        }

        [Fact]
        public void AOF_DataContext_AddsFindsUpdatesAndDeletesDataStore()
        {
            // This Initialize call passes no progress callback.
            Assert.True(AOF_COPIA.Initialize(AOF_DBType.SQLITE, AOF_COPIA.GetSqliteJson(Path.Combine(folder, "AOF.db")), null));
            Assert.True(AOF_COPIA.CheckDatabase());
            Guid uuid = Guid.NewGuid();
            // Each step uses its own context, so every read comes from the database rather than
            // from entities an earlier context is already tracking.
            using (AOF_DataContext context = AOF_COPIA.GetDbContext())
            {
                DataStoreTable store = new DataStoreTable { uuid = uuid, name = "Store", sharding = 1 };
                // The chained assignment gives the create and modify times the same value.
                store.record_header.create_time_utc = store.record_header.modify_time_utc = DateTime.UtcNow;
                store.record_header.md5_checksum = "0123456789abcdef0123456789abcdef";
                store.datastorecustomintervals.Add(new DataStoreCustomIntervalTable { uuid = Guid.NewGuid(), interval = 5, interval_unit = (int)DS_INTERVAL.MINUTE });
                // Adding only the store also inserts the interval, because it is reachable through
                // the store's datastorecustomintervals collection.
                context.datastores.Add(store);
                context.SaveChanges();
            }

            using (AOF_DataContext context = AOF_COPIA.GetDbContext())
            {
                // Include loads the intervals together with the store; without it the collection
                // would not be filled from this query.
                DataStoreTable store = context.datastores.Include(m => m.datastorecustomintervals).Single(m => m.uuid == uuid);
                Assert.Equal(5, store.datastorecustomintervals.Single().interval);
                store.description = "changed";
                context.SaveChanges();
            }

            using (AOF_DataContext context = AOF_COPIA.GetDbContext())
            {
                DataStoreTable store = context.datastores.Single(m => m.uuid == uuid);
                Assert.Equal("changed", store.description);
                context.datastores.Remove(store);
                context.SaveChanges();
                // Only the store was removed, so the empty interval table shows that its rows were
                // deleted along with their parent.
                Assert.False(context.datastores.Any());
                Assert.False(context.datastorecustomintervals.Any());
            }
        }
    }
}
