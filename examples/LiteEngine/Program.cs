// Example of the database steps of a Lite Primary install, which the product runs only inside
// setup: the databases in the engine folder, the tables of the Lite licence's products, and the
// engine's LOGS folder. Usage: LiteEngine <engine folder>
using System;
using System.IO;
using AAM_DAL;
using AOF_DAL;
using CAL_DAL;
using PelvatraAtlas_DAL;
using PelvatraGSO_DAL;
using PelvatraOmega_DAL;
using PelvatraOmegaforActiveDirectory_DAL;
using PelvatraSIEM_DAL;

class Program
{
    static int Main(string[] args)
    {
        string home = Path.GetFullPath(args[0]);
        string omega = PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(home, "PelvatraOmega.db")), aam = AAM_COPIA.GetSqliteJson(Path.Combine(home, "AAM.db"));
        (string, Func<bool>)[] steps =
        {
            ("Omega in PelvatraOmega.db", () => PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.Sqlite, omega, null, Console.WriteLine) && PelvatraOmega_COPIA.CheckDatabase()),
            ("SIEM in PelvatraSIEMComplete.db", () => PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.Sqlite, PelvatraSIEM_COPIA.GetSqliteJson(Path.Combine(home, "PelvatraSIEMComplete.db")), null, Console.WriteLine) && PelvatraSIEM_COPIA.CheckDatabase()),
            ("AAM in AAM.db", () => AAM_COPIA.Initialize(AAM_DBType.SQLite, aam, null, Console.WriteLine) && AAM_COPIA.CheckDatabase()),
            ("Atlas in AAM.db", () => PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, aam, null, Console.WriteLine) && PelvatraAtlas_COPIA.CheckDatabase()),
            ("CAL in AAM.db", () => CAL_COPIA.Initialize(CAL_DBType.SQLite, aam, null, Console.WriteLine) && CAL_COPIA.CheckDatabase()),
            ("GSO in AAM.db", () => PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, aam, null, Console.WriteLine) && PelvatraGSO_COPIA.CheckDatabase()),
            ("AOF in AOF.db", () => AOF_COPIA.Initialize(AOF_DBType.SQLITE, AOF_COPIA.GetSqliteJson(Path.Combine(home, "AOF.db")), null, Console.WriteLine) && AOF_COPIA.CheckDatabase()),
            // The Lite licence's products: Active Directory keeps its rules in the Omega file,
            // SNMP has no tables of its own.
            ("Pelvatra Omega for Active Directory in PelvatraOmega.db", () => PelvatraOmegaforActiveDirectory_COPIA.Initialize(PelvatraOmegaforActiveDirectory_DBType.Sqlite, omega, null, Console.WriteLine) && PelvatraOmegaforActiveDirectory_COPIA.CheckDatabase()),
            ("LOGS", () => Directory.CreateDirectory(Path.Combine(home, "LOGS")).Exists),
        };
        foreach (var (name, step) in steps)
        {
            if (!step())
            {
                Console.WriteLine("Failed to prepare {0} ({1})", name, home);
                return 1;
            }
            Console.WriteLine("Prepared {0}", name);
        }
        return 0;
    }
}
