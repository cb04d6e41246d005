/*
 * Seeds bundled sample data into two databases: baseline rules of one chosen derived type, SIEM
 * policies, and reports. Each method reads a JSON resource through GetJsonStreamReader and
 * deserializes it into a list. It then resets each record's header, checksum and RowVersion and
 * marks the record bundled. After that it either replaces the existing rows in one context
 * (refresh) or merges the entries one by one. In merge mode, a row that matches by uuid or name is
 * never overwritten; at most its bundled flag is set. Exceptions outside the per-insert save are
 * logged as a read failure rather than passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using PelvatraCommon;
using PelvatraOmega_DATA;
using PelvatraOmega_DAL;
using PelvatraOmega_DATA.Models;
using PelvatraSIEM_DATA;
using PelvatraSIEM_DATA.Models;
using PelvatraSIEM_DAL;
using PelvatraPrerequisiteXml;
using PelvatraPrerequisiteTest;
using Newtonsoft.Json;
using PelvatraDbAudit;
using RalriTor;
using log4net;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// The resource name comes from the lowercased name, so "Firewall" reads
        /// "Baseline.firewall.json"; displayName appears only in log text. T must derive from
        /// OmegaBaselineRuleTable, and refresh removes only rows of type T, so other rule types in
        /// the same set survive.
        /// </summary>
        private static void SeedOneRuleTable<T>(string name, string displayName, bool bRefresh)
            where T : OmegaBaselineRuleTable
        {
            // Insert sample definitions into Omega Control Centre database
            try
            {
                // If the JSON is the literal null, the list is null and the ForEach below throws;
                // the outer catch then logs it as a read failure.
                var entries = JsonConvert.DeserializeObject<List<T>>(GetJsonStreamReader("Omega", $"Baseline.{name.ToLower()}.json").ReadToEnd());

                entries.ForEach(m =>
                {
                    // The checksum is computed after header initialization, so it reflects the
                    // initialized header rather than any header values read from the JSON.
                    m.record_header.Initialize(true, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    // Clearing RowVersion keeps any row version present in the JSON from being
                    // sent with the new rows.
                    m.RowVersion = null;
                    m.bundled = true;
                });

                // Refresh saves the removal and the insert separately. If the second SaveChanges
                // throws, the removal is already committed, and the outer catch logs it as a read
                // failure.
                if (bRefresh)
                {
                    using (var dbContext = PelvatraOmega_COPIA.GetDbContext())
                    {
                        var list = dbContext.omegabaselinerules.OfType<T>().ToList();
                        dbContext.omegabaselinerules.RemoveRange(list);
                        dbContext.SaveChanges();

                        dbContext.omegabaselinerules.AddRange(entries);
                        dbContext.SaveChanges();

                        log.InfoFormat("Successfully inserted sample {0} Rules (record count: {1})", displayName, entries.Count());
                    }
                }
                else
                {
                    // A fresh context per entry means a failed Add is discarded with its context,
                    // so it is not retried by the next entry's SaveChanges.
                    foreach (var entry in entries)
                    {
                        using (var dbContext = PelvatraOmega_COPIA.GetDbContext())
                        {
                            // The lookup runs over the whole rule set, not just type T. A rule of
                            // another type with the same name therefore counts as present and may
                            // get flagged bundled. If the uuid and the name match different rows,
                            // FirstOrDefault returns whichever comes first.
                            var current = dbContext.omegabaselinerules.Where(m =>
                                (m.uuid == entry.uuid)
                                || (m.name == entry.name)
                            ).FirstOrDefault();

                            if (current == null)
                            {
                                dbContext.omegabaselinerules.Add(entry);
                                // This stays 0 when SaveChanges throws, which routes the failure
                                // to the "Failed to add" log line below.
                                int nSavedChanges = 0;
                                try
                                {
                                    nSavedChanges = dbContext.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.ExceptionToString());
                                }

                                // SaveChanges returns the number of rows written, so any positive
                                // count means the insert went through.
                                if (nSavedChanges > 0)
                                {
                                    log.InfoFormat("Added sample Rule: {0}", entry.name);
                                }
                                else
                                {
                                    log.InfoFormat("Failed to add sample Rule: {0}", entry.name);
                                }
                            }
                            else if (!current.bundled)
                            {
                                // Only the flag changes; the stored row keeps its own content,
                                // even if it differs from the JSON. This save is outside the inner
                                // try, so an exception here skips all remaining entries and lands
                                // in the outer catch.
                                current.bundled = true;
                                dbContext.SaveChanges();
                                log.InfoFormat("Flagged sample Rule: {0}", entry.name);
                            }
                            else
                            {
                                // Already-bundled rows are left untouched, so later edits to the
                                // JSON do not reach them outside refresh mode.
                                log.InfoFormat("SKIPPED sample Rule: {0}", entry.name);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception detail is dropped here, and database errors from the refresh path
                // or the flagging save produce this same read-failure message.
                log.ErrorFormat("Failed to read sample {0} Rules", displayName);
            }
        }

        /// <summary>
        /// This follows the same flow as the rule seeding, but reads "policy.json" from the SIEM
        /// resources and writes to the SIEM context. Refresh removes every policy row, with no type
        /// filter, including policies that were never bundled.
        /// </summary>
        private static void SeedPolicyTable(bool bRefresh)
        {
            // Insert sample SIEM policies into Omega Control Centre database
            try
            {
                var entries = JsonConvert.DeserializeObject<List<PolicyTable>>(GetJsonStreamReader("SIEM", "policy.json").ReadToEnd());

                entries.ForEach(m =>
                {
                    m.record_header.Initialize(true, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bRefresh)
                {
                    using (var dbContext = PelvatraSIEM_COPIA.GetDbContext())
                    {
                        var list = dbContext.policys.ToList();
                        dbContext.policys.RemoveRange(list);
                        dbContext.SaveChanges();

                        dbContext.policys.AddRange(entries);
                        dbContext.SaveChanges();

                        log.InfoFormat("Successfully inserted sample SIEM policies (record count: {0})", entries.Count());
                    }
                }
                else
                {
                    foreach (var entry in entries)
                    {
                        using (var dbContext = PelvatraSIEM_COPIA.GetDbContext())
                        {
                            // Matching on uuid or name means a renamed policy with the same uuid,
                            // or a different policy with the same name, is treated as already
                            // present.
                            var current = dbContext.policys.Where(m =>
                                (m.uuid == entry.uuid)
                                || (m.name == entry.name)
                            ).FirstOrDefault();

                            if (current == null)
                            {
                                dbContext.policys.Add(entry);
                                int nSavedChanges = 0;
                                try
                                {
                                    nSavedChanges = dbContext.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.ExceptionToString());
                                }

                                if (nSavedChanges > 0)
                                {
                                    log.InfoFormat("Added sample SIEM policy: {0}", entry.name);
                                }
                                else
                                {
                                    log.InfoFormat("Failed to add sample SIEM policy: {0}", entry.name);
                                }
                            }
                            else if (!current.bundled)
                            {
                                current.bundled = true;
                                // As with rules, an exception from this save aborts the rest of
                                // the loop and is reported only as a read failure.
                                dbContext.SaveChanges();
                                log.InfoFormat("Flagged sample SIEM policy: {0}", entry.name);
                            }
                            else
                            {
                                log.InfoFormat("SKIPPED sample SIEM policy: {0}", entry.name);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any deserialization or database error ends here without its detail.
                log.Error("Failed to read sample SIEM policies");
            }
        }

        /// <summary>
        /// Reads the fixed resource "Reporter.report.json" and writes to the Omega reports set. In
        /// refresh mode, every stored report is deleted before the bundled ones are inserted,
        /// including reports that were never bundled.
        /// </summary>
        private static void SeedReportTable(bool bRefresh)
        {
            // Insert sample reports into Omega Control Centre database
            try
            {
                var entries = JsonConvert.DeserializeObject<List<OmegaReportTable>>(GetJsonStreamReader("Omega", $"Reporter.report.json").ReadToEnd());

                entries.ForEach(m =>
                {
                    m.record_header.Initialize(true, null, false);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bRefresh)
                {
                    using (var dbContext = PelvatraOmega_COPIA.GetDbContext())
                    {
                        var list = dbContext.omegareports.ToList();
                        dbContext.omegareports.RemoveRange(list);
                        dbContext.SaveChanges();

                        dbContext.omegareports.AddRange(entries);
                        dbContext.SaveChanges();

                        log.InfoFormat("Successfully inserted sample reports (record count: {0})", entries.Count());
                    }
                }
                else
                {
                    foreach (var entry in entries)
                    {
                        using (var dbContext = PelvatraOmega_COPIA.GetDbContext())
                        {
                            // The uuid-or-name match lets an existing report with either field
                            // equal block the insert, so the JSON entry is skipped or only
                            // flagged.
                            var current = dbContext.omegareports.Where(m =>
                                (m.uuid == entry.uuid)
                                || (m.name == entry.name)
                            ).FirstOrDefault();

                            if (current == null)
                            {
                                dbContext.omegareports.Add(entry);
                                int nSavedChanges = 0;
                                try
                                {
                                    nSavedChanges = dbContext.SaveChanges();
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex.ExceptionToString());
                                }

                                if (nSavedChanges > 0)
                                {
                                    log.InfoFormat("Added sample report: {0}", entry.name);
                                }
                                else
                                {
                                    log.InfoFormat("Failed to add sample report: {0}", entry.name);
                                }
                            }
                            else if (!current.bundled)
                            {
                                // Only the bundled flag is saved, and outside the inner try, so a
                                // failure here stops processing the remaining reports.
                                current.bundled = true;
                                dbContext.SaveChanges();
                                log.InfoFormat("Flagged sample Report: {0}", entry.name);
                            }
                            else
                            {
                                log.InfoFormat("SKIPPED sample Report: {0}", entry.name);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Reached for deserialization failures, the refresh saves and flagging saves
                // alike, and the message does not distinguish them.
                log.Error("Failed to read sample reports");
            }
        }
    }
}
