/*
 * Seeds the shared databases during setup. PrepareShareDatabase first requires the AAM, Atlas,
 * Calendar and GSO stores each to pass their check. For a StandaloneAAMService it then adds or
 * refreshes this engine's row and gives every engine row the same cluster name. After that it runs
 * a fixed sequence of sections. Most read a bundled JSON file into an entity list, stamp each
 * entry with a fresh header and checksum, and then either clear and bulk-insert it or merge it row
 * by row; the rest build default rows in code. Progress is reported between sections through
 * g_fnShowProgress, and each file section catches and logs its own exceptions.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.VisualBasic.Devices;
using System.Reflection;
using System.Linq.Expressions;

using Microsoft.Win32;
using PelvatraCommon;
using PelvatraDbAudit;
using log4net;
using Newtonsoft.Json;

using PelvatraAtlas_DATA;
using PelvatraAtlas_DAL;
using CAL_DAL;
using PelvatraGSO_DAL;

using PelvatraOmegaDataLink;
using AOF_DAL;

using AAM_DATA;
using AAM_DATA.Models;
using CAL_DATA;
using PelvatraGSO_DATA;
using PelvatraAtlas_DATA.Models;
using CAL_DATA.Models;
using log4net.Appender;
using PelvatraGSO_DATA.Models;
using PelvatraSetupCommon;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {

        /// <summary>
        /// Prepares the shared databases and seeds the bundled definitions.
        /// </summary>
        private static void PrepareShareDatabase(bool bResetData, bool bOmegaDaughter)
        {
            // Sets up the four shared databases, registers this engine when it runs as
            // StandaloneAAMService, then loads the bundled definitions. With bResetData true, each area is
            // cleared and reseeded from the bundled files. With it false, bundled entries are
            // merged in without overwriting stored rows. With bOmegaDaughter true, the method
            // stops after the engine registration.
            int offset = 1;

            // The first progress call starts at 0 and passes a format string with the database
            // name as its argument; every later call passes only a percentage and null. How the
            // {0} placeholder is filled is up to the delegate in g_fnShowProgress. The
            // null-conditional call skips every report when no delegate is set, so the method also
            // runs without a progress display.
            GlobalVariables.g_fnShowProgress?.Invoke(0, "Preparing Pelvatra Alert Mechanism SQL database ({0})...", "Pelvatra Alert Mechanism");
            // The databases are checked in the order AAM, Atlas, Calendar, GSO. The first failure
            // throws, so no engine is registered and nothing is seeded unless all four pass.
            if (!AAM_DAL.AAM_COPIA.CheckDatabase())
            {
                // MyUserException gets a format-style message and a separate argument here, while
                // the other three checks pass a ready-made message. The throw ends the method at
                // once, so the caller sees this failure directly rather than through the log used
                // by the file sections further down.
                throw new MyUserException("Failed to prepare {0} database", "Pelvatra Alert Mechanism");
            }

            if (!PelvatraAtlas_DAL.PelvatraAtlas_COPIA.CheckDatabase())
            {
                throw new MyUserException("Failed to prepare Pelvatra Atlas database");
            }

            if (!CAL_DAL.CAL_COPIA.CheckDatabase())
            {
                throw new MyUserException("Failed to prepare Pelvatra Calendar database");
            }

            // GSO is checked last, yet it holds the engine table that the registration below reads
            // and writes and the location and common settings written at the end. The registration
            // therefore runs only after this check has returned true.
            if (!PelvatraGSO_DAL.PelvatraGSO_COPIA.CheckDatabase())
            {
                throw new MyUserException("Failed to prepare Pelvatra GSO database");
            }

            //The engine is also registered here to note that the
            // user could have created the database from scratch (unlike from a
            // backup)
            if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.StandaloneAAMService)
            {
                {
                    // Only a StandaloneAAMService registers itself here. The engine row is
                    // found by GlobalVariables.EngineName, so two machines sharing an engine name
                    // share one row.
                    OmegaMotorTable omotor = PelvatraGSO_DAL.PelvatraGSO_COPIA.Get<OmegaMotorTable>(e => e.name == GlobalVariables.EngineName);
                    // Get returns the matching row or null. A null result builds a complete row,
                    // and any other result sends control to the Update in the else branch, which
                    // uses the same name predicate. Both branches therefore key on
                    // GlobalVariables.EngineName and not on uuid.
                    if (omotor == null)
                    {
                        // tz_bias is the UTC offset in minutes in effect at install time, with
                        // daylight saving included. A New York install gives -240 in July and -300
                        // in January. use_dst only records whether the zone has daylight saving.
                        omotor = new OmegaMotorTable()
                        {
                            uuid = System.Guid.NewGuid(),
                            name = GlobalVariables.EngineName,
                            weight = 100,
                            NETBIOS = System.Environment.MachineName,
                            home_path = GlobalVariables.g_OmegaInstallPath,
                            version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(),
                            TZ = TimeZoneInfo.Local.DisplayName,
                            use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime,
                            tz_bias = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes,
                            location = GlobalVariables.ComputerLocation,
                            dr_backup_engine = GlobalVariables.g_bDR,
                            status = (int)Constants.EngineStatus.PRIMARY_GENERATOR,
                            running = false,
                            active = false,
                            heartbeat = DateTime.UtcNow
                        };
                        // The new row is written here before the cluster update that follows. It
                        // is built without a cluster value, so the cluster update below can reach
                        // it as well as the other engine rows.
                        PelvatraGSO_DAL.PelvatraGSO_COPIA.Add(omotor);
                    }
                    else
                    {
                        // An existing engine row refreshes only its install path, version and DR
                        // flag. Its uuid, weight, location and time zone fields stay as stored.
                        PelvatraGSO_DAL.PelvatraGSO_COPIA.Update<OmegaMotorTable>((context, m) =>
                        {
                            m.home_path = GlobalVariables.g_OmegaInstallPath;
                            m.version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                            m.dr_backup_engine = GlobalVariables.g_bDR;
                        }, m => m.name == GlobalVariables.EngineName);
                    }

                    // A null or empty configured name falls back to the default cluster name.
                    string ClusterName;
                    // IsNullOrEmpty treats null and the empty string alike. A name made only of
                    // spaces counts as set and is written to the engine rows as given.
                    if (string.IsNullOrEmpty(GlobalVariables.g_ClusterName))
                        ClusterName = "Pelvatra Advanced Clustering";
                    else
                        ClusterName = GlobalVariables.g_ClusterName;
                    // This update matches every engine row whose cluster differs, not only this
                    // engine's row. Afterwards all registered engines carry the same cluster name.
                    // With g_ClusterName empty, every row is set to "Pelvatra Advanced Clustering".
                    PelvatraGSO_DAL.PelvatraGSO_COPIA.Update<OmegaMotorTable>((context, e) =>
                    {
                        // The lambda writes the local ClusterName, the same value used in the
                        // filter predicate. The value written and the value tested cannot differ
                        // even if the global changes while Update runs.
                        e.cluster = ClusterName;
                    }, e => e.cluster != ClusterName);
                }
            }

            // Each progress call reports the same value, g_OrgProgessPer + offset, with no
            // message. For example, with g_OrgProgessPer at 40 every later step reports 41.
            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            // A daughter install keeps the databases it shares and stops here. It gets the engine
            // registration above but none of the bundled or default data below.
            if (bOmegaDaughter)
            {
                // Returning here also skips every reset clear below, so bResetData has no effect
                // on a daughter install. Its other engines, alerts, definitions and settings stay
                // as stored, and the progress value reported just above is the last one it sends.
                return;
            }

            if (bResetData)
            {
                // On reset, the other engines, event console entries, entities, alerts and macro
                // programs are emptied before any reseeding. This engine's row stays.
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Delete<OmegaMotorTable>(e => e.name != GlobalVariables.EngineName);
                // Event console entries and entities are emptied here and are not reloaded from
                // any file. The only entity this method puts back is this computer, added in the
                // network group section near the end and only on this reset path.
                AAM_DAL.AAM_COPIA.ClearObjectDB<EventConsoleTable>();
                PelvatraAtlas_DAL.PelvatraAtlas_COPIA.ClearObjectDB<EntityTable>();
                // All alert types live in the one alerts set and it is cleared only here. The
                // per-type reset branches below call AddRange without clearing, so they rely on
                // this clear having run earlier in the same reset.
                AAM_DAL.AAM_COPIA.ClearObjectDB<AlertTable>();
                // Macro programs are cleared together with the alerts. The six macro sections
                // further down clear and reload their own tables separately, each inside its own
                // try, so a failure in one macro file does not affect the others.
                AAM_DAL.AAM_COPIA.ClearObjectDB<MacroProgramTable>();

                GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

                // The GSO definitions are loaded only on a reset; a normal run leaves them
                // untouched. The clear sits outside the try, so a failure reading or saving the
                // file leaves the table empty.
                PelvatraGSO_DAL.PelvatraGSO_COPIA.ClearObjectDB<OmegaGSOTable>();
                // Everything from reading gso.json through SaveChanges sits in this try. An
                // exception at any step is logged in the catch, and execution moves on to the
                // holiday section.
                try
                {
                    // A file holding JSON null gives a null list, and the ForEach throws into the
                    // catch below.
                    List<OmegaGSOTable> objects = JsonConvert.DeserializeObject<List<OmegaGSOTable>>(GetJsonStreamReader("AAM", "gso.json").ReadToEnd());
                    // ForEach changes each deserialized object in place, so the list passed to
                    // AddRange already carries the new headers and checksums. Unlike every later
                    // file section, GSO entries are not flagged bundled.
                    objects.ForEach(m =>
                    {
                        // The header is initialized before the checksum is computed from the
                        // record. RowVersion from the file is cleared so no stored version value
                        // is sent with the insert.
                        m.record_header.Initialize();
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;
                    }
                    );
                    // Each section opens its own context in a using block, which disposes it when
                    // the block ends. No entity tracked in one section is still attached when the
                    // next section starts, and every lookup sees what earlier sections saved.
                    using (PelvatraGSO_DataContext context = PelvatraGSO_DAL.PelvatraGSO_COPIA.GetDbContext())
                    {
                        // AddRange with one SaveChanges inserts the whole list in a single Entity
                        // Framework transaction: either all rows go in or none do.
                        context.omegagsos.AddRange(objects);
                        context.SaveChanges();
                        // The logged count is the length of the deserialized list, and it is
                        // written only after SaveChanges has returned. For a gso.json holding 40
                        // definitions the message reads "record count: 40".
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted GSO Definitions (record count: {0})", objects.Count()));
                    }
                }
                catch (Exception ex)
                {
                    // Only log.Error records the failure. Nothing is rethrown, so setup goes on
                    // and the caller gets no sign that this section failed.
                    log.Error(ex.ToString());
                }
            }

            // From here on, each section runs on both the reset and the merge paths unless it is
            // wrapped in its own bResetData test. The holiday, calendar, monitoring group, alert
            // and macro sections run on both paths; the known applications, maps, network group,
            // location and settings run only on reset.
            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Every holiday loaded from the bundle is flagged bundled. The merge branch below
                // uses that flag to mark matching stored rows the same way.
                List<HolidayTable> objects = JsonConvert.DeserializeObject<List<HolidayTable>>(GetJsonStreamReader("AAM", "holiday.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;

                }
                );
                // Reset and merge handle the same prepared list differently. Reset inserts every
                // entry, including two entries that share a name. Merge skips any entry whose uuid
                // or name is already stored.
                if (bResetData)
                {
                    // On reset the holidays are cleared before the bundled list is added. The
                    // clear runs inside the try, so a file that fails to read leaves the stored
                    // holidays in place.
                    CAL_DAL.CAL_COPIA.ClearObjectDB<HolidayTable>();
                    using (CAL_DataContext context = CAL_DAL.CAL_COPIA.GetDbContext())
                    {
                        // AddRange stages all holidays and SaveChanges writes them in one call.
                        // The clear just above has already run when this save starts, so the
                        // stored holidays are gone before the new ones are committed.
                        context.holidays.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Holiday Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    // One context serves the whole loop. A row returned by the lookup is the
                    // instance this context tracks, which is why setting bundled and calling
                    // SaveChanges updates that row without any explicit update call.
                    using (CAL_DataContext context = CAL_DAL.CAL_COPIA.GetDbContext())
                    {
                        foreach (HolidayTable entry in objects)
                        {
                            // An entry matches on uuid or name. A missing entry is inserted. A
                            // matching row is never overwritten; it is only flagged bundled if it
                            // was not. Example: 12 bundled holidays with 4 already stored by name
                            // adds 8 rows, and the 4 keep their stored content.
                            HolidayTable existing = context.holidays.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            // Each insert is saved before the next lookup, so two file entries
                            // with the same name are handled in turn. The first is inserted with
                            // bundled set, and the second then finds it and changes nothing
                            // because its match is already flagged.
                            if (existing == null)
                            {
                                context.holidays.Add(entry);
                                // Saving after each entry means the entries added before a failing
                                // one stay committed. The exception leaves the loop, the remaining
                                // entries are skipped, and the catch below only logs it.
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                // Only the flag changes. The stored row's other fields stay as
                                // they were, and its md5_checksum is not recomputed after this
                                // edit.
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A holiday failure is logged and the calendar section still runs, so calendars
                // can load in the same run even when the holidays did not.
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Calendars follow the holiday rules: cleared and reloaded on reset, otherwise
                // merged on uuid or name without overwriting stored rows.
                List<CalendarTable> objects = JsonConvert.DeserializeObject<List<CalendarTable>>(GetJsonStreamReader("AAM", "calendar.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    // This clear is reached only after the bundled calendar file has been read and
                    // prepared.
                    CAL_DAL.CAL_COPIA.ClearObjectDB<CalendarTable>();
                    using (CAL_DataContext context = CAL_DAL.CAL_COPIA.GetDbContext())
                    {
                        // With reset, every calendar goes in with one save, and the message is
                        // logged only after that save returns. A calendar.json of 6 entries
                        // therefore logs "record count: 6".
                        context.calendars.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Calendar Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (CAL_DataContext context = CAL_DAL.CAL_COPIA.GetDbContext())
                    {
                        foreach (CalendarTable entry in objects)
                        {
                            // The calendar lookup searches calendars only, so a calendar and a
                            // holiday can share a name and neither affects the other's merge.
                            CalendarTable existing = context.calendars.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.calendars.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                // The save here writes the changed flag on the one tracked
                                // calendar. Rows the loop inserted earlier were already saved by
                                // their own calls, so nothing else is pending.
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Calendar errors are logged the same way, and the known application defaults that
                // follow still run when bResetData is true.
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            if (bResetData)
            {
                // This section and the map, network group, location and config sections after it
                // sit outside any try. A failure in them throws out of the method instead of being
                // logged like the file-based sections.
                PelvatraAtlas_DAL.PelvatraAtlas_COPIA.ClearObjectDB<OmegaKnownApplicationTable>();
                using (PelvatraAtlas_DataContext context = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                {
                    // The four names are fixed in code and do not depend on any bundled file. Each
                    // reset adds these same four rows after the clear above.
                    string[] known_applications = 
                    {
                        "IIS",
                        "Exchange",
                        "SQL Server",
                        "Oracle"
                    };
                    foreach (string application in known_applications)
                    {
                        OmegaKnownApplicationTable entry = new OmegaKnownApplicationTable();
                        // Each known application gets a new uuid on every reset, so references to
                        // the old uuids do not carry over.
                        entry.uuid = Guid.NewGuid();
                        entry.name = application;
                        // The header is initialized and the checksum computed only after uuid and
                        // name are assigned, so the checksum is taken from the finished entry.
                        entry.record_header.Initialize();
                        entry.record_header.md5_checksum = entry.calculateCheckSum();
                        context.omegaknownapplications.Add(entry);
                    }
                    // All four applications are saved together, after the loop.
                    context.SaveChanges();
                }
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Monitoring groups come from the Atlas folder rather than the AAM folder used by
                // the other files.
                List<MonitoringGroupTable> objects = JsonConvert.DeserializeObject<List<MonitoringGroupTable>>(GetJsonStreamReader("Atlas", "mgroup.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    // Unlike the known applications, a failing monitoring group file is logged and
                    // the stored groups are left as they were.
                    PelvatraAtlas_DAL.PelvatraAtlas_COPIA.ClearObjectDB<MonitoringGroupTable>();
                    using (PelvatraAtlas_DataContext context = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                    {
                        // The bundled groups are saved first, so the lookup below can find a
                        // &MG_DEMO that came from mgroup.json and reuse it instead of adding a
                        // second group with that name.
                        context.monitoringgroups.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Monitoring Group Definitions (record count: {0})", objects.Count()));

                        //We also add the sample monitoring group here.
                        MonitoringGroupTable MGroup = context.monitoringgroups.Where(s => s.name == "&MG_DEMO").FirstOrDefault();
                        // A null result means neither mgroup.json nor any row still in the table
                        // supplied &MG_DEMO, so a new group is built. Otherwise the row that was
                        // found is edited in place.
                        if (MGroup == null)
                        {
                            // The new demo group sets only uuid and name here, and its node string
                            // comes next. It is not flagged bundled, whereas a &MG_DEMO taken from
                            // the file keeps the bundled flag set during preparation.
                            MGroup = new MonitoringGroupTable()
                            {
                                uuid = Guid.NewGuid(),
                                name = "&MG_DEMO"
                            };
                            // The demo group includes only the machine running setup.
                            MGroup.include_nodes_string = Environment.MachineName;
                            MGroup.record_header.Initialize();
                            MGroup.record_header.md5_checksum = MGroup.calculateCheckSum();
                            context.monitoringgroups.Add(MGroup);
                        }
                        else
                        {
                            // The reused row keeps its uuid but is pointed at this machine, and
                            // any sql_query it carried is dropped. The existing header is
                            // reinitialized with Initialize(false), while a new row gets
                            // Initialize().
                            MGroup.include_nodes_string = Environment.MachineName;
                            MGroup.sql_query = null;
                            MGroup.record_header.Initialize(false);
                            MGroup.record_header.md5_checksum = MGroup.calculateCheckSum();
                        }

                        // This SaveChanges writes either the new demo group or the edits to the
                        // reused one. The bundled groups were already committed by the earlier
                        // call, so a failure here leaves them in place.
                        context.SaveChanges();
                    }
                }
                else
                {
                    // On a merge run the demo group is neither created nor changed. Only the
                    // bundled groups are looked up and either added or flagged.
                    using (PelvatraAtlas_DataContext context = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                    {
                        foreach (MonitoringGroupTable entry in objects)
                        {
                            // The merge matches on uuid or name. A stored user group with a
                            // bundled group's name is flagged bundled and keeps its own content.
                            MonitoringGroupTable existing = context.monitoringgroups.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.monitoringgroups.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Beep alerts are the first alert type loaded. With reset, they go into the alerts
                // set emptied earlier in this reset.
                List<AlertBeepTable> objects = JsonConvert.DeserializeObject<List<AlertBeepTable>>(GetJsonStreamReader("AAM", "alert_beep.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    // alert_type is always overwritten from the class, so a tag in the file has no
                    // effect.
                    m.alert_type = "BEEP";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // No clear precedes this AddRange; it appends to the shared alerts set.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        // The log message calls these System Alarm alerts, while the rows carry
                        // the BEEP tag, so the text in the log differs from the value stored in
                        // alert_type.
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted System Alarm Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // existing is declared as AlertTable so that it can hold a match of any
                        // alert type. Only its bundled flag is read and set.
                        foreach (AlertBeepTable entry in objects)
                        {
                            // The lookup runs against the shared alerts set, so a uuid or name
                            // used by an alert of any type counts as existing. For example, a
                            // bundled beep alert is skipped when a command alert already has its
                            // name.
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                // The new row goes into the shared alerts set with the other alert
                                // types, and the BEEP tag set during preparation is the alert_type
                                // it carries.
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here leaves the alerts inserted earlier in this run as they are and
                // does not stop the command alerts below.
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Command alerts take the same path. alert_type "COMMAND" is forced, and the merge
                // lookup covers alerts of every type.
                List<AlertCommandTable> objects = JsonConvert.DeserializeObject<List<AlertCommandTable>>(GetJsonStreamReader("AAM", "alert_command.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "COMMAND";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // With reset, the command alerts join the beep alerts already inserted
                        // into the same set in this run. The alerts set is cleared once, before
                        // the GSO section, and not again.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted System Command Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertCommandTable entry in objects)
                        {
                            // Beep alerts are merged first, so a bundled command alert whose name
                            // matches a beep alert is skipped here. That beep row already has
                            // bundled set, so nothing changes.
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Email alerts: alert_type "EMAIL" is forced, and they share the alerts set and
                // its uuid and name lookup.
                List<AlertEmailTable> objects = JsonConvert.DeserializeObject<List<AlertEmailTable>>(GetJsonStreamReader("AAM", "alert_email.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "EMAIL";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // Email definitions go into the shared alerts set with one save. A failure
                        // here undoes only this list, and the beep and command alerts committed by
                        // earlier saves remain.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted System Email Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertEmailTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Event log alerts are read from alert_evtlog.json and tagged "EVENTLOG".
                List<AlertEventLogTable> objects = JsonConvert.DeserializeObject<List<AlertEventLogTable>>(GetJsonStreamReader("AAM", "alert_evtlog.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "EVENTLOG";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Event Log Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertEventLogTable entry in objects)
                        {
                            // Every alert type uses the same uuid-or-name lookup across the alerts
                            // set. If two alert files use the same uuid, only the entry from the
                            // file loaded first is inserted.
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Help desk alerts are tagged "HELPDESK" and merged against all stored alerts.
                List<AlertHelpDeskTable> objects = JsonConvert.DeserializeObject<List<AlertHelpDeskTable>>(GetJsonStreamReader("AAM", "alert_helpdesk.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "HELPDESK";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // The reset branches for the alert types differ only in the list type and
                        // the logged wording, here "Help Desk Alert Definitions". Each one appends
                        // to the set without a clear of its own.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Help Desk Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertHelpDeskTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Message alerts are tagged "MESSAGE".
                List<AlertMessageTable> objects = JsonConvert.DeserializeObject<List<AlertMessageTable>>(GetJsonStreamReader("AAM", "alert_message.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "MESSAGE";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted System Message Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertMessageTable entry in objects)
                        {
                            // The message alerts are compared against every alert type already
                            // merged in this run, beep through help desk, as well as the rows
                            // stored before setup began.
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // PS alerts are tagged "PS".
                List<AlertPSTable> objects = JsonConvert.DeserializeObject<List<AlertPSTable>>(GetJsonStreamReader("AAM", "alert_ps.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "PS";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted PS Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertPSTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            // For example, suppose a user renamed one of the bundled PS alerts but
                            // kept its uuid. The uuid still matches, so the renamed row is kept
                            // and flagged instead of a second copy being added.
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Reboot alerts are tagged "REBOOT".
                List<AlertRebootTable> objects = JsonConvert.DeserializeObject<List<AlertRebootTable>>(GetJsonStreamReader("AAM", "alert_reboot.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "REBOOT";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Reboot Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertRebootTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                // Inserts here do not check alert_type. The uuid-or-name lookup
                                // above is the only test that keeps a reboot alert from going in
                                // twice.
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Service alerts are tagged "SERVICE".
                List<AlertServiceTable> objects = JsonConvert.DeserializeObject<List<AlertServiceTable>>(GetJsonStreamReader("AAM", "alert_service.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "SERVICE";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Service Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertServiceTable entry in objects)
                        {
                            // The lookup is run by the database, so the name comparison follows
                            // the database's own collation. Whether "Service" matches "service"
                            // depends on that setting and not on C# string rules.
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // SMS alerts are tagged "SMS".
                List<AlertSMSTable> objects = JsonConvert.DeserializeObject<List<AlertSMSTable>>(GetJsonStreamReader("AAM", "alert_sms.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    // SMS alerts and SMS macros are kept apart. These rows go into the alerts set
                    // with the SMS tag, while sms_macro.json later fills the separate macrosmss
                    // table.
                    m.alert_type = "SMS";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted SMS Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertSMSTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // SQL alerts are tagged "SQL".
                List<AlertSqlTable> objects = JsonConvert.DeserializeObject<List<AlertSqlTable>>(GetJsonStreamReader("AAM", "alert_sql.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    // The SQL tag marks alert rows in the AAM database. It is unrelated to the
                    // known application named SQL Server written earlier to the Atlas database.
                    m.alert_type = "SQL";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted SQL Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertSqlTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // The file name is alert_trap.json, but the entries are tagged "SNMP".
                List<AlertSnmpTable> objects = JsonConvert.DeserializeObject<List<AlertSnmpTable>>(GetJsonStreamReader("AAM", "alert_trap.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "SNMP";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // The SNMP trap alerts are appended like the others. The log message says
                        // "SNMP Trap Alert Definitions", while the rows carry the tag SNMP.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted SNMP Trap Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertSnmpTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Teams alerts are tagged "TEAMS".
                List<AlertTeamsTable> objects = JsonConvert.DeserializeObject<List<AlertTeamsTable>>(GetJsonStreamReader("AAM", "alert_teams.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "TEAMS";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // A file holding an empty JSON array gives an empty list. The reset branch
                        // then saves nothing and logs "record count: 0", and the merge loop does
                        // not run.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Teams Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertTeamsTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // ServiceNow alerts are tagged "SERVICENOW".
                List<AlertServiceNowTable> objects = JsonConvert.DeserializeObject<List<AlertServiceNowTable>>(GetJsonStreamReader("AAM", "alert_servicenow.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "SERVICENOW";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted ServiceNow Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertServiceNowTable entry in objects)
                        {
                            // As an example of a merge, take 5 bundled ServiceNow alerts with 2 of
                            // them already stored by uuid. Three rows are added, each with its own
                            // save, and the 2 stored rows are flagged only if they were not
                            // flagged before.
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Service Manager alerts are tagged "SERVICEMANAGER".
                List<AlertServiceManagerTable> objects = JsonConvert.DeserializeObject<List<AlertServiceManagerTable>>(GetJsonStreamReader("AAM", "alert_servicemanager.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "SERVICEMANAGER";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Service Manager Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertServiceManagerTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                // Entries added here carry bundled true from preparation, so a
                                // later merge run finds them by uuid or name and leaves them
                                // unchanged.
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // OpsGenie alerts are tagged "OPSGENIE".
                List<AlertOpsGenieTable> objects = JsonConvert.DeserializeObject<List<AlertOpsGenieTable>>(GetJsonStreamReader("AAM", "alert_opsgenie.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "OPSGENIE";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // The OpsGenie list is saved in one call on reset. If that save fails, no
                        // OpsGenie row is added, and the types before it stay as committed.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted OpsGenie Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertOpsGenieTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Tweet alerts are tagged "TWEET".
                List<AlertTweetTable> objects = JsonConvert.DeserializeObject<List<AlertTweetTable>>(GetJsonStreamReader("AAM", "alert_tweet.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "TWEET";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Tweet Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertTweetTable entry in objects)
                        {
                            // Tweet alerts follow the same merge: insert when nothing matches by
                            // uuid or name, otherwise flag the stored row if it is not yet
                            // bundled.
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // UNIX action alerts are the only type that also sets a subtype, derived from
                // Category.
                List<AlertUnixActionTable> objects = JsonConvert.DeserializeObject<List<AlertUnixActionTable>>(GetJsonStreamReader("AAM", "alert_unix.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "UNIX";
                    // Category maps to alert_subtype as 5 to SCO, 2 to SUNOS, 3 to AIX and 4 to
                    // HPUX. Any other value, 0 and 1 included, gives LINUX.
                    m.alert_subtype = m.Category == 5 ? "SCO" : m.Category == 2 ? "SUNOS" : m.Category == 3 ? "AIX" : m.Category == 4 ? "HPUX" : "LINUX";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted UNIX Action Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertUnixActionTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                // The stored row carries alert_type UNIX together with the derived
                                // alert_subtype, so UNIX alerts with different Category values
                                // still share one alert type.
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // WMI action alerts are tagged "WMI" and are the last alert type loaded.
                List<AlertWMIActionTable> objects = JsonConvert.DeserializeObject<List<AlertWMIActionTable>>(GetJsonStreamReader("AAM", "alert_wmi.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.alert_type = "WMI";
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // WMI definitions are the last batch added to the shared alerts set on
                        // reset.
                        context.alerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted WMI Action Alert Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (AlertWMIActionTable entry in objects)
                        {
                            AlertTable existing = context.alerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.alerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Macro definitions have no alert_type. Each macro set has its own table and is
                // cleared inside its own reset branch.
                List<MacroAlertTable> objects = JsonConvert.DeserializeObject<List<MacroAlertTable>>(GetJsonStreamReader("AAM", "alert_macro.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    // Unlike the alerts, each macro table is cleared just before it is reloaded. A
                    // macro file that fails to read therefore leaves that table as stored.
                    AAM_DAL.AAM_COPIA.ClearObjectDB<MacroAlertTable>();
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        // Alert macros go into macroalerts, a table of their own, so this AddRange
                        // does not touch the alerts set filled above.
                        context.macroalerts.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Alert Macro Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (MacroAlertTable entry in objects)
                        {
                            // The merge matches on uuid or name within the alert macros only.
                            MacroAlertTable existing = context.macroalerts.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.macroalerts.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed alert macro file is logged, and the email macro section still runs.
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Email macros follow the same clear-and-reload or merge rules.
                List<MacroEmailTable> objects = JsonConvert.DeserializeObject<List<MacroEmailTable>>(GetJsonStreamReader("AAM", "email_macro.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    AAM_DAL.AAM_COPIA.ClearObjectDB<MacroEmailTable>();
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.macroemails.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Email Macro Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (MacroEmailTable entry in objects)
                        {
                            // The lookup searches macroemails only, so an email macro can share a
                            // name with an alert macro or an alert and still be inserted.
                            MacroEmailTable existing = context.macroemails.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.macroemails.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // SMS macros follow the same rules.
                List<MacroSMSTable> objects = JsonConvert.DeserializeObject<List<MacroSMSTable>>(GetJsonStreamReader("AAM", "sms_macro.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    AAM_DAL.AAM_COPIA.ClearObjectDB<MacroSMSTable>();
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.macrosmss.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted SMS Macro Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (MacroSMSTable entry in objects)
                        {
                            // The SMS macro merge is limited to macrosmss. An SMS alert with the
                            // same name does not block an SMS macro.
                            MacroSMSTable existing = context.macrosmss.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.macrosmss.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // User macros follow the same rules.
                List<MacroUserTable> objects = JsonConvert.DeserializeObject<List<MacroUserTable>>(GetJsonStreamReader("AAM", "user_macro.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    AAM_DAL.AAM_COPIA.ClearObjectDB<MacroUserTable>();
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.macrousers.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted User Macro Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (MacroUserTable entry in objects)
                        {
                            // User macros are merged against macrousers alone, each insert saved
                            // before the next lookup, so a user macro saved before a failing entry
                            // stays.
                            MacroUserTable existing = context.macrousers.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.macrousers.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Service macros follow the same rules.
                List<MacroServiceTable> objects = JsonConvert.DeserializeObject<List<MacroServiceTable>>(GetJsonStreamReader("AAM", "service_macro.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    AAM_DAL.AAM_COPIA.ClearObjectDB<MacroServiceTable>();
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.macroservices.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Service Macro Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (MacroServiceTable entry in objects)
                        {
                            // Service macros are looked up in macroservices only. A service alert
                            // with the same name does not count as a match here.
                            MacroServiceTable existing = context.macroservices.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.macroservices.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            try
            {
                // Event ID macros are the last bundled file loaded.
                List<MacroEventIDTable> objects = JsonConvert.DeserializeObject<List<MacroEventIDTable>>(GetJsonStreamReader("AAM", "eid_macro.json").ReadToEnd());
                objects.ForEach(m =>
                {
                    m.record_header.Initialize();
                    m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                }
                );
                if (bResetData)
                {
                    AAM_DAL.AAM_COPIA.ClearObjectDB<MacroEventIDTable>();
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        context.macroeventids.AddRange(objects);
                        context.SaveChanges();
                        MainAppDomainLogWebApiMessage(OmegaErrLevel.level_info, string.Format("Successfully inserted Event ID Macro Definitions (record count: {0})", objects.Count()));
                    }
                }
                else
                {
                    using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext())
                    {
                        foreach (MacroEventIDTable entry in objects)
                        {
                            // Event ID macros are merged against macroeventids alone. This is the
                            // last merge loop in the method; what follows runs only on reset.
                            MacroEventIDTable existing = context.macroeventids.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (existing == null)
                            {
                                context.macroeventids.Add(entry);
                                context.SaveChanges();
                            }
                            else if (false == existing.bundled)
                            {
                                existing.bundled = true;
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.ToString());
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            if (bResetData)
            {
                // All maps are cleared before the three defaults are added. Any map a user created
                // is lost on reset.
                AAM_DAL.AAM_COPIA.ClearObjectDB<MapTable>();
                // Exactly one of HOME_MAP and OFFICE is marked default: HOME_MAP when a Google API
                // key is set, OFFICE otherwise. The topology map is marked default in both cases.
                SuperMapTable superMap = new SuperMapTable()
                {
                    uuid = Guid.NewGuid(),
                    name = "HOME_MAP",
                    default_map = !string.IsNullOrEmpty(GlobalVariables.g_GoogleAPIKey)
                };
                // The map rows are added without record headers or checksums, unlike the
                // definitions above.
                AAM_DAL.AAM_COPIA.Add(superMap);

                // OFFICE carries a background image and a 1024 by 768 size, while HOME_MAP sets
                // neither. Its default flag is always the opposite of HOME_MAP's.
                SuperMapTable otherMap = new SuperMapTable()
                {
                    uuid = Guid.NewGuid(),
                    name = "OFFICE",
                    background = "offices.jpg",
                    map_width = 1024,
                    map_height = 768,
                    default_map = string.IsNullOrEmpty(GlobalVariables.g_GoogleAPIKey)
                };
                // Each map goes through its own Add call, and no try surrounds this section, so an
                // exception from any of them ends the method without reaching the settings
                // sections.
                AAM_DAL.AAM_COPIA.Add(otherMap);

                // Each reset builds all three maps with new uuids from Guid.NewGuid, so stored
                // references to earlier map uuids do not match the new rows.
                TopologyMapTable topoMap = new TopologyMapTable()
                {
                    uuid = Guid.NewGuid(),
                    name = "MY_NETWORK",
                    background = "offices.jpg",
                    map_width = 1024,
                    map_height = 768,
                    default_map = true
                };
                // The topology map reuses the office background at the same 1024 by 768 size.
                AAM_DAL.AAM_COPIA.Add(topoMap);
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            if (bResetData)
            {
                // This section writes to the Atlas database, while the location written next goes
                // to the GSO database, so each uses its own DAL.
                using (PelvatraAtlas_DataContext context = PelvatraAtlas_DAL.PelvatraAtlas_COPIA.GetDbContext())
                {
                    // The network group is found by name and created only when missing, so an
                    // existing "First Network Group" is reused.
                    NetworkGroupTable group = context.networkgroups.Where(s => s.name == "First Network Group").FirstOrDefault();
                    if (group == null)
                    {
                        group = new NetworkGroupTable()
                        {
                            uuid = Guid.NewGuid(),
                            name = "First Network Group",
                            location = GlobalVariables.ComputerLocation
                        };
                        // The header and checksum are set only on a new group. A group that
                        // already exists is reused exactly as stored.
                        group.record_header.Initialize();
                        group.record_header.md5_checksum = group.calculateCheckSum();
                        context.networkgroups.Add(group);
                        // The group is saved before the computer is built, and the computer refers
                        // to it by name.
                        context.SaveChanges();
                    }
                    //Add in the current computer
                    WindowServerTable myComputer = context.entitys.OfType<WindowServerTable>().Where(s => s.name == System.Environment.MachineName).FirstOrDefault();
                    // The computer is looked up by machine name among Windows server entities and
                    // added only when none is found. A rerun therefore does not add a second entry
                    // for this machine.
                    if (null == myComputer)
                    {

                        // ComputerInfo from Microsoft.VisualBasic.Devices supplies the full OS
                        // name. IsWorkstation on that string sets is_workstation.
                        ComputerInfo info = new ComputerInfo();
                        // network_group holds the group's name string, not its uuid. location
                        // reuses ComputerLocation, the same value given to the group and to the
                        // location row written next.
                        myComputer = new WindowServerTable()
                        {
                            uuid = Guid.NewGuid(),
                            name = System.Environment.MachineName,
                            domain = System.Environment.UserDomainName,
                            OS = info.OSFullName,
                            is_64_bit = System.Environment.Is64BitOperatingSystem,
                            network_group = group.name,
                            location = GlobalVariables.ComputerLocation,
                            entity_type = "windows",
                            is_workstation = info.OSFullName.IsWorkstation()
                        };

                        // A lite license seeds the computer with no licensed product. Otherwise
                        // one baseline product is attached, with mother_uuid pointing at the
                        // computer's uuid.
                        if (false == GlobalVariables.g_bLiteLicense)
                        {
                            // The list is created only in this branch. With a lite license,
                            // entitylicensedproducts is left as the constructor set it.
                            myComputer.entitylicensedproducts = new List<EntityLicensedProductTable>();
                            myComputer.entitylicensedproducts.Add(new EntityLicensedProductTable() { mother_uuid = myComputer.uuid, Vendor = "Pelvatra Omega Baseline" });
                        }

                        // The header and checksum are set after the licensed product list is
                        // attached.
                        myComputer.record_header.Initialize();
                        myComputer.record_header.md5_checksum = myComputer.calculateCheckSum();

                        context.entitys.Add(myComputer);
                        // The computer and any licensed product are saved together.
                        context.SaveChanges();
                    }
                }
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            if (bResetData)
            {
                // The location table is only checked, not cleared, so other locations survive a
                // reset. Only the row named after this computer's location is replaced below.
                PelvatraGSO_DAL.PelvatraGSO_COPIA.CheckObjectDB<OmegaLocationTable>();
                // valid_geo is true on both branches below, including the one that uses the fixed
                // fallback coordinates.
                OmegaLocationTable loc = new OmegaLocationTable()
                {
                    uuid = Guid.NewGuid(),
                    name = GlobalVariables.ComputerLocation,
                    valid_geo = true
                };
                // When geolocation is determined, the location takes the detected city, region,
                // country and coordinates; otherwise it gets fixed fallback values.
                if (GlobalVariables.g_GeoLocationDetermined)
                {
                    loc.city = GlobalVariables.g_Computer_City;
                    loc.region = GlobalVariables.g_Computer_Region;
                    loc.country = GlobalVariables.g_Computer_Country;
                    loc.latitude = GlobalVariables.g_Computer_Latitude;
                    loc.longitude = GlobalVariables.g_Computer_Longitude;
                }
                else
                {
                    //Default lat-long values are for NYC
                    loc.city = "New York City";
                    loc.region = "New York";
                    loc.country = "United States";
                    loc.latitude = 40.706193;
                    // The fallback row is still named after ComputerLocation but holds New York
                    // City details, so its name and its city can differ.
                    loc.longitude = -74.00916;
                }

                // Delete followed by Add replaces a row of the same name with one that has a new
                // uuid. With no such row, this is a plain insert.
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Delete<OmegaLocationTable>(m => m.name == loc.name);
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Add<OmegaLocationTable>(loc);
            }

            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);

            if (bResetData)
            {
                // This clears every AAM setting before the defaults are written, DEFAULT_LOCATION
                // and GOOGLE_API_KEY included.
                AAM_DAL.AAM_COPIA.ClearObjectDB<ConfigTable>();
                // The empty string is only a starting value, and both branches below overwrite it
                // before the setting is added.
                string DefaultLocation = "";
                // g_GeoLocationDetermined is the same flag that chose the location row's values
                // above, so DEFAULT_LOCATION and the location row are built from the same source.
                if(GlobalVariables.g_GeoLocationDetermined)
                {
                    // The result is "CITY,latitude,longitude", for example "PARIS,48.85,2.35".
                    // ToUpper needs g_Computer_City to be non-null once geolocation is marked
                    // determined. The numbers always take a dot as decimal separator.
                    DefaultLocation = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", GlobalVariables.g_Computer_City.ToUpper(), GlobalVariables.g_Computer_Latitude, GlobalVariables.g_Computer_Longitude);
                }
                else
                {
                    // The fallback gives "NYC,40.706193,-74.00916". This matches the fallback
                    // coordinates of the location row above.
                    DefaultLocation = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", "NYC", 40.706193, -74.00916);
                }
                // Every setting written in this section uses key_type 2, both here and in the
                // common settings below.
                AAM_DAL.AAM_COPIA.Add(new ConfigTable() { uuid = Guid.NewGuid(), key_name = "DEFAULT_LOCATION", key_value = DefaultLocation, key_type = 2 });

                // GOOGLE_API_KEY is written only when a key is set. With no key, the setting is
                // absent and the OFFICE map is the default.
                AAM_DAL.AAM_COPIA.Delete<ConfigTable>(m => m.key_name == "GOOGLE_API_KEY");
                if(string.IsNullOrEmpty(GlobalVariables.g_GoogleAPIKey) == false)
                {
                    // The key is stored under the same IsNullOrEmpty test that made HOME_MAP the
                    // default map, so the map default and this setting always agree.
                    AAM_DAL.AAM_COPIA.Add(new ConfigTable() { uuid = Guid.NewGuid(), key_name = "GOOGLE_API_KEY", key_value = GlobalVariables.g_GoogleAPIKey, key_type = 2 });
                }

                // Common settings in the GSO database are cleared and rewritten with four
                // defaults.
                PelvatraGSO_DAL.PelvatraGSO_COPIA.ClearObjectDB<CommonConfigTable>();
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable() { uuid = Guid.NewGuid(), key_name = "TEST_PASSWORD", key_value = "Pelvatra Omega", key_type = 2 });
                // Each common setting is written as a plain string value, such as "No" and "Smart"
                // here, and each gets a new uuid on every reset.
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable() { uuid = Guid.NewGuid(), key_name = "SECURITY_USE_DEMO_ACCOUNTS", key_value = "No", key_type = 2 });
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable() { uuid = Guid.NewGuid(), key_name = "SECURITY_MODE", key_value = "Smart", key_type = 2 });
                List<string> allowed_groups = new List<string>() { "Administrators", "Users" };
                // The joined value is "Administrators,Users".
                PelvatraGSO_DAL.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable() { uuid = Guid.NewGuid(), key_name = "SECURITY_USE_WINDOWS_GROUPS", key_value = string.Join(",", allowed_groups), key_type = 2 });
            }

            // The last progress call is made on every path except the daughter return.
            GlobalVariables.g_fnShowProgress?.Invoke(GlobalVariables.g_OrgProgessPer + offset, null);
        }
    }
}
