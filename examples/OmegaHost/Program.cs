// Example of the hosts of the web-API parts, which this repository does not hold: the Omega
// service (rule saves of DalvoTia, rule import of FenvaNix) and the Atlas work-order worker
// (connectivity tests of AldeZo). Usage: OmegaHost <folder> <rule export.xml> <node>...
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AldeZo;
using DalvoTia;
using FenvaNix;
using PelvatraAtlas_DAL;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon.Omega;
using PelvatraOmegaWebApiData;
using PelvatraOmegaWebDefender_DAL;

class Program
{
    static int Main(string[] args)
    {
        string omegaJson = PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(args[0], "PelvatraOmega.db"));
        if (!PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.Sqlite, omegaJson, null) || !PelvatraOmega_COPIA.CheckDatabase()
            || !PelvatraOmegaWebDefender_COPIA.Initialize(omegaJson, null) || !PelvatraOmegaWebDefender_COPIA.CheckDatabase()
            || !PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(args[0], "AAM.db")), null) || !PelvatraAtlas_COPIA.CheckDatabase())
            return 1;

        Guid uuid = new Api().SaveRuleDefinition(new OmegaBaselineRuleSLA { name = "Web SLA", timeout = 30 }, false, new OmegaDbAuditUser { user = Environment.UserName, workstation = Environment.MachineName });
        Console.WriteLine("Saved rule 'Web SLA': {0}", uuid);

        OmegaWebApiHost host = new OmegaWebApiHost();
        bool bImported = new OmegaWebApi(host).ImportATRules(args[1], false, false, null, null, null, null);
        Console.WriteLine("Import {0}: {1} added, {2} updated, {3} skipped, {4} failed", bImported ? "done" : "failed", host.bku.added, host.bku.updated, host.bku.skipped, host.bku.failed);

        TestConnectReqData req = new TestConnectReqData();
        req.Machines.AddRange(args.Skip(2));
        Thread worker = new Thread(TestConnect.DoProcessOneTestConnectReq);
        worker.Start(req);
        worker.Join();
        Console.WriteLine(req.StatusText);
        return 0;
    }
}
