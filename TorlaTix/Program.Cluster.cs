/*
 * Rewrites stored generator references in two command handlers on the partial Program class, both
 * reading their inputs from GlobalVariables and reporting user-facing failures as MyUserException.
 * SetClusterName renames the cluster of the current generator and of every generator sharing it.
 * For a Secondary Generator it first asks the mother generator, over HTTP(S) or an SSL socket, for
 * the clusters other pools use, and refuses a name already taken. It then saves, writes an event
 * log entry and calls StartStopGenerators. FixGenerator replaces an old generator name with a new
 * one in relators, workflows, network scans, CMDB-X node preferences and location preferences,
 * each in its own context.
 */
using PelvatraAtlas_DATA;
using PelvatraAtlas_DATA.Models;
using PelvatraAtlas_DAL;
using PelvatraAtlasCommon;
using PelreVel;
using PelvatraCommon;
using RalriTor;
using PelvatraDbAudit;
using PelvatraEngineCache;
using PelvatraGSO_DAL;
using PelvatraGSO_DATA;
using PelvatraGSO_DATA.Models;
using PelvatraGSOHelper;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using PelvatraOmegaCommon;
using PelvatraOmegaCore;
using PelvatraOmegaDataLink;
using CsvHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Renames the cluster given by g_value for this generator; validation and the uniqueness
        /// check all run before any database write, so a rejected name leaves nothing changed.
        /// </summary>
        private static void SetClusterName()
        {

            // g_value holds the new cluster name; an empty value stops the command before any
            // lookup.
            if (string.IsNullOrEmpty(GlobalVariables.g_value))
                throw new MyUserException("Missing argument: /name: xxxx");

            if (GlobalVariables.g_eEngineType == EngineType.Offload)
                throw new MyUserException("Pelvatra Advanced Clustering is not available for Offload Generator");

            string usedClusterName;
            using (var c = PelvatraGSO_COPIA.GetDbContext())
            {
                // Reads the current cluster of this generator; usedClusterName later selects every
                // generator to rename, not just this one.
                var thisEngine = c.omegamotors.Where(m => m.name == GlobalVariables.EngineName).FirstOrDefault();
                if (thisEngine == null)
                    throw new MyUserException("Generator '{0}' does not exist in selected pool", GlobalVariables.EngineName);
                usedClusterName = thisEngine.cluster;
            }
            // The comparison ignores case, so changing only the casing (for example "east" to
            // "EAST") returns here without saving anything.
            if (string.Compare(usedClusterName, GlobalVariables.g_value, true) == 0)
            {
                log.InfoFormat("Custer name is not changed ({0})", usedClusterName);
                return;
            }

            // Only a Secondary Generator checks the name against other pools; a Primary Generator
            // goes straight to the update.
            if (GlobalVariables.g_eEngineType == EngineType.Secondary)
            {
                List<string> clusters;

                #region Get All Exiting Daughter Clustsers

                #region Get App.config server

                bool UseRemote = false;
                bool UseHttp = false;
                bool UseHttps = false;
                int SSLPort = 0;
                string ServerUrl = string.Empty;
                string server = GlobalVariables.g_configuration.AppSettings.Settings["mother"]?.Value;
                string remote = GlobalVariables.g_configuration.AppSettings.Settings["remote"]?.Value;
                // An empty setting, "true" or "false", or any other text leaves UseHttp false,
                // which selects the SSL socket path below; only "http" or "https" (any case)
                // select HTTP.
                if (string.IsNullOrEmpty(remote))
                {
                    UseRemote = false;
                }
                else if (remote.ToLower() == "http")
                {
                    UseRemote = true;
                    UseHttp = true;
                    UseHttps = false;
                }
                else if (remote.ToLower() == "https")
                {
                    UseRemote = true;
                    UseHttp = true;
                    UseHttps = true;
                }
                else if (!bool.TryParse(remote, out UseRemote))
                {
                    UseRemote = false;
                }

                if (!UseHttp)
                {
                    // On the socket path the port comes from mother_ssl_port, defaulting to 6101
                    // when absent; text that is not an integer aborts the command.
                    remote = System.Configuration.ConfigurationManager.AppSettings["mother_ssl_port"];
                    if (string.IsNullOrEmpty(remote))
                    {
                        SSLPort = 6101;
                    }
                    else if (!int.TryParse(remote, out SSLPort))
                    {
                        throw new MyUserException("Invalid port format in app.config: {0}", remote);
                    }
                }
                else
                {
                    // On the HTTP path a configured mother_base_url overrides the URL built from
                    // the "mother" server name.
                    ServerUrl = System.Configuration.ConfigurationManager.AppSettings["mother_base_url"];
                }
                #endregion
                if (UseHttp)
                {
                    string baseUrl = ServerUrl;
                    if (string.IsNullOrEmpty(baseUrl))
                        baseUrl = string.Format("{2}://{0}:{1}", server, 6100, UseHttps? "https" : "http");
                    try
                    {
                        using (var httpclient = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) })
                        {
                            httpclient.BaseAddress = new Uri(baseUrl);
                            httpclient.DefaultRequestHeaders.Accept.Clear();
                            httpclient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            // Every request carries the OmegaUser header from AWSHttpHeader
                            // alongside the JSON Accept header.
                            httpclient.DefaultRequestHeaders.Add("OmegaUser", AWSHttpHeader.GetOmegaUser());
                            Task<HttpResponseMessage> task;
                            task = httpclient.GetAsync("api/Daughters/GetDaughterClusters");
                            // Blocks until the response arrives or the 30 second timeout elapses.
                            task.Wait();
                            if (!task.Result.IsSuccessStatusCode)
                                throw new MyUserException("Could not access Mother Generator ({0})", baseUrl);
                            clusters = task.Result.ParseHttpResponse <List<string>>();
                        }
                    }
                    catch
                    {
                        // This catch also takes the exception thrown for a non-success status, so
                        // every HTTP-path failure, timeouts and bad URLs included, reaches the
                        // user as this one message.
                        throw new MyUserException("Could not access Mother Generator ({0})", baseUrl);
                    }

                }
                else
                {
                    using (MyIpport ssl = new MyIpport())
                    {
                        try
                        {
                            // Connects, sends the getDaughterClusters request, then blocks on
                            // eventDone until the reply has filled status and data.
                            ssl.ConnectSSL(server, SSLPort);
                            ssl.SendReqData(SSLServerRequest.getDaughterClusters, null);
                            ssl.eventDone.WaitOne();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException(ex.ExceptionSimpleToString());
                        }
                        if (ssl.status != SSLClientStatus.Success)
                            throw new MyUserException(string.IsNullOrEmpty(ssl.data) ? "Unknown" : ssl.data);

                        // With TypeNameHandling.None, type names embedded in the JSON are not
                        // honoured, so the reply can only become a plain list of strings.
                        clusters = JsonConvert.DeserializeObject<List<string>>(ssl.data, new JsonSerializerSettings()
                        {
                            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
                        });                       
                    }
                }

                #endregion

                // Matching ignores case, so "East" collides with an existing "EAST".
                if (clusters.Any(m => string.Compare(m, GlobalVariables.g_value, true) == 0))
                {
                    throw new MyUserException("Cluster name '{0}' has been used by other pools", GlobalVariables.g_value);
                }
           }

            var engineTypeLabel = GlobalVariables.g_eEngineType == EngineType.Secondary ? "Secondary Generator" : "Primary Generator";

            // The audit user is built from this generator's name and the new cluster name, tagging
            // the writes below.
            using (var c = PelvatraGSO_COPIA.GetDbContext(GetDbAuditUser(GlobalVariables.EngineName, GlobalVariables.g_value)))
            {
                // Selects every generator still on the old cluster, so a rename moves the whole
                // cluster.
                var allSameCluster = c.omegamotors.Where(m => m.cluster == usedClusterName).ToList();

                allSameCluster.ForEach(m =>
                {
                    m.cluster = GlobalVariables.g_value;
                    // The header is reinitialised and the checksum recomputed after the cluster is
                    // set, so the stored checksum covers the new value; computing it first would
                    // leave a checksum that no longer matches the record.
                    m.record_header.Initialize(false, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                });
                // SaveChanges returns the number of entries written; zero means no generator row
                // was updated, which is reported as an error.
                var intRes = c.SaveChanges();
                if (intRes < 1)
                {
                    throw new MyUserException("No record is changed. Something is wrong. Try again");                    
                }

                // Placeholders {0} to {5} are old name, new name, label, affected count, user and
                // machine; "Operated At" receives the machine name.
                LogUserEvent("Pelvatra Omega", System.Environment.UserDomainName + "\\" + System.Environment.UserName, System.Environment.MachineName, (int)EventLogEntryType.Warning, "TorlaTix", engineTypeLabel,
                    "Cluster Name Changed for {2}" + "\r\n" + 
                    "Old Value: {0}" + "\r\n" +
                    "New Value: {1} " + "\r\n" +
                    "Total Affected: {3:n0}" + "\r\n" +
                    "Operated By: {4}" + "\r\n" +
                    "Operated At: {5}",
                    usedClusterName, GlobalVariables.g_value, engineTypeLabel, intRes,
                    System.Environment.UserDomainName + "\\" + System.Environment.UserName, System.Environment.MachineName);

                // Runs with the renamed generator list only after the change has been saved.
                StartStopGenerators(allSameCluster);

            }
        }
        /// <summary>
        /// Primary-only command that points references at the /new generator name wherever they
        /// name the /old one, saving each changed record on its own.
        /// </summary>
        private static void FixGenerator()
        {
            if(GlobalVariables.g_eEngineType != EngineType.Primary)
            {
                throw new MyUserException("Machine '{0}' is NOT a Primary Generator", GlobalVariables.EngineName);
            }
            if (string.IsNullOrEmpty(GlobalVariables.g_old_value))
            {
                throw new MyUserException("Missing argument: /old");
            }
            if (string.IsNullOrEmpty(GlobalVariables.g_new_value))
            {
                throw new MyUserException("Missing argument: /new");                
            }
            // Names differing only in case count as equal, because every later comparison also
            // ignores case.
            if (string.Compare(GlobalVariables.g_new_value, GlobalVariables.g_old_value, true) == 0)
            {
                throw new MyUserException("New and Old Generator names are the same");
            }

            // A missing old generator only warns, so references to a generator that no longer
            // exists can still be moved.
            if (!ValidateEngine(GlobalVariables.g_old_value))
            {
                log.WarnFormat("Found NO Generator with OLD name '{0}'", GlobalVariables.g_old_value);
            }
            if (!ValidateEngine(GlobalVariables.g_new_value))
            {                
                throw new MyUserException("Found NO Generator with NEW name '{0}'", GlobalVariables.g_new_value);
            }
            ///FIX relators
            var auditUser = GetDbAuditUser(GlobalVariables.EngineName, GlobalVariables.g_new_value);

            bool engineFound = false;
            // Looks up the new name among generators, then daughters, then agents; the first hit
            // wins, and its stored spelling replaces g_new_value so every write below uses the
            // database form of the name.
            using (var c = PelvatraGSO_COPIA.GetDbContext(auditUser))
            {
                var a = c.omegamotors.Where(m => m.name == GlobalVariables.g_new_value).FirstOrDefault();
                if (a != null)
                {
                    GlobalVariables.g_new_value = a.name;
                    engineFound = true;
                }
            }
            if (!engineFound)
            {
                using (var c = PelvatraOmega_COPIA.GetDbContext(auditUser))
                {
                    var a = c.omegadaughters.Where(m => m.name == GlobalVariables.g_new_value).FirstOrDefault();
                    if (a != null)
                    {
                        GlobalVariables.g_new_value = a.name;
                        engineFound = true;
                    }
                }
            }
            if (!engineFound)
            {
                using (var c = PelvatraOmega_COPIA.GetDbContext(auditUser))
                {
                    var a = c.omegaagents.Where(m => m.name == GlobalVariables.g_new_value).FirstOrDefault();
                    if (a != null)
                    {
                        GlobalVariables.g_new_value = a.name;
                        engineFound = true;
                    }
                }
            }

            if (!engineFound)
            {
                throw new MyUserException("Invalid Generator name: {0}", GlobalVariables.g_new_value);
            }
            // All updates use the audit user built from this generator and the new name.
            using (var c = PelvatraOmega_COPIA.GetDbContext(auditUser))
            {                
                // Contains on backup_engines is a substring test, so an old name "gen1" also
                // fetches groups listing "gen10"; the exact per-item comparison below keeps those
                // unchanged.
                var relators = c.omegarelators
                    .Where(m => m.omegarelatormgroups.Any(x => x.engine == GlobalVariables.g_old_value || x.backup_engines.Contains(GlobalVariables.g_old_value))).ToList();
                bool hasChanged = false;
                foreach(var a in relators)
                {
                    bool hasFieldChanges = false;
                    foreach (var b in a.omegarelatormgroups)
                    {
                        // A primary engine match ignores case, unlike the query that fetched the
                        // relators.
                        if(string.Compare(b.engine, GlobalVariables.g_old_value, true) == 0)
                        {
                            b.engine = GlobalVariables.g_new_value;
                            hasFieldChanges = true;
                        }
                        bool backupUpdated = false;
                        if (!string.IsNullOrEmpty(b.backup_engines))
                        {
                            List<string> backups = new List<string>();
                            // Backups are split on commas and trimmed; when one matches, the list
                            // is rejoined without spaces, e.g. "gen1, gen2" with old "gen1" and
                            // new "gen9" becomes "gen9,gen2".
                            foreach (var backup in b.backup_engines.Split(',').Select(p => p.Trim()).ToList())
                            {
                                if(string.Compare(backup, GlobalVariables.g_old_value, true) == 0)
                                {
                                    backups.Add(GlobalVariables.g_new_value);
                                    backupUpdated = true;
                                }
                                else
                                {
                                    backups.Add(backup);
                                }
                            }
                            // An untouched list is left as stored, spacing included, so relators
                            // that only matched by substring are not rewritten.
                            if (backupUpdated)
                            {
                                b.backup_engines = string.Join(",", backups);
                                hasFieldChanges = true;
                            }
                        }
                    }
                    // The header and checksum are refreshed after all groups of the relator
                    // changed, then saved at once, so the checksum reflects every replaced name.
                    if (hasFieldChanges)
                    {
                        a.record_header.Initialize(false, null, false);
                        a.record_header.md5_checksum = a.calculateCheckSum();
                        c.SaveChanges();
                        log.InfoFormat("UPDATED Relator: {0}", a.name);
                        hasChanged = true;
                    }

                }
                if (!hasChanged)
                    log.Info("NO CHANGE in Relators");

            }
            using (var c = PelvatraOmega_COPIA.GetDbContext(auditUser))
            {
                // Workflows are matched on the whole engine value, so every fetched workflow is
                // updated without a further check.
                var workflows = c.omegaworkflows.Where(m => m.engine == GlobalVariables.g_old_value).ToList();
                bool hasChanged = false;
                foreach (var a in workflows)
                {
                        hasChanged = true;
                        a.engine = GlobalVariables.g_new_value;
                        a.record_header.Initialize(false, null, false);
                        a.record_header.md5_checksum = a.calculateCheckSum();
                        c.SaveChanges();
                        log.InfoFormat("UPDATED Workflow: {0}", a.name);
                }
                if (!hasChanged)
                    log.Info("NO CHANGE in Workflows");

            }
            using (var c = PelvatraOmega_COPIA.GetDbContext(auditUser))
            {
                // Like backup_engines, this is a substring match; the split and exact comparison
                // below decide whether a scan actually changes.
                var scans = c.omeganetworkscans.Where(m=>m.run_on_engines.Contains(GlobalVariables.g_old_value)).ToList();
                bool hasChanged = false;
                foreach (var a in scans)
                {
                    var engines = a.run_on_engines.Split(',').Select(p => p.Trim()).ToList();
                    List<string> newEngines = new List<string>();
                    bool engineChanged = false;
                    foreach (var engine in engines)
                    {
                        if(string.Compare(engine,GlobalVariables.g_old_value,true) == 0)
                        {
                            engineChanged = true;
                            newEngines.Add(GlobalVariables.g_new_value);
                        }
                        else
                        {
                            newEngines.Add(engine);
                        }
                    }
                    if (engineChanged)
                    {
                        // Rejoined with bare commas only when an entry was replaced; other scans
                        // keep their stored text.
                        a.run_on_engines = string.Join(",", newEngines);
                        a.record_header.Initialize(false, null, false);
                        a.record_header.md5_checksum = a.calculateCheckSum();
                        c.SaveChanges();
                        log.InfoFormat("UPDATED Network Scan: {0}", a.name);
                        hasChanged = true;
                    }
                }
                if (!hasChanged)
                    log.Info("NO CHANGE in Network Scans");

            }
            using (var c = PelvatraAtlas_COPIA.GetDbContext(auditUser))
            {
                // Only nodes whose preferred engines equal the old name are fetched, so each
                // fetched node has at least one entry to replace.
                var entities = c.entitys.Where(m => m.entitypreferredengines.Any(x => x.engine == GlobalVariables.g_old_value)).ToList();
                bool hasChanged = false;
                foreach (var a in entities)
                {
                    // Every preferred entry equal to the old name on the node is replaced before
                    // its checksum is recomputed.
                    a.entitypreferredengines.Where(m => m.engine == GlobalVariables.g_old_value).ToList().ForEach(m => m.engine = GlobalVariables.g_new_value);
                    a.record_header.Initialize(false, null, false);
                    a.record_header.md5_checksum = a.calculateCheckSum();
                    c.SaveChanges();
                    log.InfoFormat("UPDATED Preferred Generator in CMDB-X Node: {0}", a.name);
                    hasChanged = true;
                }
                if (!hasChanged)
                    log.Info("NO CHANGE in Preferred Generator in CMDB-X");

            }
            using (var c = PelvatraGSO_COPIA.GetDbContext(auditUser))
            {
                // Locations follow the same pattern as CMDB-X nodes: exact match on the preferred
                // engine, replace, refresh checksum, save.
                var locations = c.omegalocations.Where(m => m.omegalocationpreferengines.Any(x => x.engine == GlobalVariables.g_old_value)).ToList();
                bool hasChanged = false;
                foreach (var a in locations)
                {
                    a.omegalocationpreferengines.Where(m => m.engine == GlobalVariables.g_old_value).ToList().ForEach(m => m.engine = GlobalVariables.g_new_value);
                    a.record_header.Initialize(false, null, false);
                    a.record_header.md5_checksum = a.calculateCheckSum();
                    c.SaveChanges();
                    log.InfoFormat("UPDATED Preferred Generator in Location: {0}", a.name);
                    hasChanged = true;
                }
                if (!hasChanged)
                    log.Info("NO CHANGE in Preferred Generator in Locations");

            }

            // The event is logged even when every area reported no change, since it records the
            // request rather than a count.
            LogUserEvent("Pelvatra Omega", System.Environment.UserDomainName + "\\" + System.Environment.UserName, System.Environment.MachineName, (int)EventLogEntryType.Warning, "TorlaTix", "Generator",
                "Generator Name Replaced for Relators, Workflow, Network Scan and Preferred Generators" + "\r\n" +
                    "Old Value: {0}" + "\r\n" +
                    "New Value: {1} " + "\r\n" +                    
                    "Operated By: {2}" + "\r\n" +
                    "Operated At: {3}",
                    GlobalVariables.g_old_value, GlobalVariables.g_new_value,                    
                    System.Environment.UserDomainName + "\\" + System.Environment.UserName, System.Environment.MachineName);
        }
    }
}
