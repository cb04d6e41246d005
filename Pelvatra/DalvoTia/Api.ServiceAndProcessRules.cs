/*
 * Saves SSL certificate, down, service and process rule definitions by name. Each of the four
 * methods follows the same pattern: open an audited database context, look up an existing rule row
 * by name, then either update that row or insert a new one, and return a uuid. The insert flag
 * only forbids overwriting. When it is true and the name exists, the call fails; when it is false
 * and no row exists, a new row is still inserted. Updates go through PelvatraOmega_COPIA.Update
 * with a delegate that copies the request onto the row and rebuilds child lists. Inserts build a
 * fresh row for PelvatraOmega_COPIA.Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelvatraCommon;
using RalriTor;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon;
using PelvatraOmegaWebApiData;

namespace DalvoTia {
  public partial class Api {

    /// <summary>
    /// Returns the uuid of the SSL certificate rule row that was updated or inserted. Every refusal
    /// or write failure is raised as MyUserException.
    /// </summary>
    private Guid SaveSSLCertRule(OmegaBaselineRuleSSLCert rule, bool insert, OmegaDbAuditUser auditUser) {
      // The lookup, the type check and the write all use this one context, which is disposed when
      // the block ends. GetDbAuditUser is called again for each write call.
      using (var context = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
        OmegaBaselineRuleTable dbRule;

        // Any exception from the name lookup is handled the same way as finding no rule, so the
        // method continues on the insert path.
        try {
          dbRule = SDKRuleMarshalExtension.GetRuleByName(context, rule.name);
        } catch {
          dbRule = null;
        }

        // Only an explicit insert is refused on a name clash. With insert false and an existing
        // name, the call updates that row.
        if (insert && dbRule != null) {
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        }

        Guid ruleUuid;
        if (dbRule != null) {
          // update
          if (!(dbRule is OmegaRuleSSLCertTable)) {
            throw new MyUserException("Rule type does not match existing record");
          }

          // AssignOmegaRuleBaseTable copies the common base fields first, then the SSL-specific
          // fields are assigned. Rows are matched by name, and a non-positive result from Update
          // is reported as a failure.
          if (PelvatraOmega_COPIA.Update<OmegaRuleSSLCertTable, OmegaBaselineRuleTable>(context, delegate(PelvatraOmega_DataContext ctx, OmegaRuleSSLCertTable rc) {
            // OmegaRuleSSLCertTable
            rc.AssignOmegaRuleBaseTable(rule);
            rc.untrusted = rule.untrusted;
            rc.expiring = rule.expiring;
            rc.expired = rule.expired;
            rc.SSLMode = rule.SSLMode;
            rc.service = rule.service;
            rc.port = rule.port;
            rc.fina = rule.fina;
          }, x => (x.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
            throw new MyUserException("Failed to update rule definition");
          }
          // On update, the uuid is taken from the row found by the lookup, not from anything
          // Update returns.
          ruleUuid = dbRule.uuid;
        } else {
          // insert
          var record = new OmegaRuleSSLCertTable {
            name = rule.name, untrusted = rule.untrusted, expired = rule.expired, expiring = rule.expiring,
            SSLMode = rule.SSLMode, service = rule.service, port = rule.port, fina = rule.fina
          };

          // The shared base fields are copied onto the new record the same way as on the update
          // path.
          record.AssignOmegaRuleBaseTable(rule);

          // A non-positive result from Add is reported as a failure. The returned uuid is whatever
          // record.uuid holds after Add returns.
          if (PelvatraOmega_COPIA.Add(context, record, GetDbAuditUser(auditUser)) <= 0) {
            throw new MyUserException("Failed to insert new rule definition");
          }
          ruleUuid = record.uuid;
        }

        return ruleUuid;
      }
    }
    
    /// <summary>
    /// Returns the uuid of the down rule row that was saved. Besides the scalar fields, this method
    /// also replaces two ordered child lists: TCP scripts and cascaded logic steps.
    /// </summary>
    private Guid SaveDownRule(OmegaBaselineRuleDown rule, bool insert, OmegaDbAuditUser auditUser) {
      using (var context = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
        OmegaBaselineRuleTable dbRule;

        // As in the other save methods, a throwing lookup is handled as no match and leads to the
        // insert path.
        try {
          dbRule = SDKRuleMarshalExtension.GetRuleByName(context, rule.name);
        } catch {
          dbRule = null;
        }

        if (insert && dbRule != null) {
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        }

        Guid ruleUuid;
        if (dbRule != null) {
          // update
          if (!(dbRule is OmegaRuleDownTable)) {
            throw new MyUserException("Rule type does not match existing record");
          }

          // Inside the delegate the whole rule is overwritten from the request: base fields, every
          // down-rule field, and then both child lists.
          if (PelvatraOmega_COPIA.Update<OmegaRuleDownTable, OmegaBaselineRuleTable>(context, delegate(PelvatraOmega_DataContext ctx, OmegaRuleDownTable rc) {
            // OmegaRuleDownTable
            rc.AssignOmegaRuleBaseTable(rule);
            rc.option = rule.option;
            rc.use_snmp = rule.use_snmp;
            rc.exist_file_path = rule.exist_file_path;
            rc.save_response_time = rule.save_response_time;
            rc.rpc_packet_privacy = rule.rpc_packet_privacy;
            rc.ping_first = rule.ping_first;
            rc.double_check = rule.double_check;
            rc.final_method = rule.final_method;
            rc.final_unc_path = rule.final_unc_path;
            rc.api_timeout = rule.api_timeout;
            rc.api_retry = rule.api_retry;
            rc.ignore_error_codes = rule.ignore_error_codes;
            rc.ping_blast_count = rule.ping_blast_count;
            rc.ping_blast_buffer_size = rule.ping_blast_buffer_size;
            rc.ping_blast_ttl = rule.ping_blast_ttl;
            rc.ping_blast_loss = rule.ping_blast_loss;
            rc.ping_blast_latency = rule.ping_blast_latency;
            rc.tcp_port = rule.tcp_port;
            rc.ssl = rule.ssl;
            rc.query_hardware = rule.query_hardware;
            rc.query_hardware_hours = rule.query_hardware_hours;

            // scripts
            if (rule.tcp_scripts == null) {
              // A null tcp_scripts only sets the navigation property to null; no existing script
              // rows are marked Deleted in this branch.
              rc.omegaruledownscripts = null;
            } else {
              if (rc.omegaruledownscripts != null) {
                // ToList takes a copy first, because marking an entity Deleted can remove it from
                // the navigation collection being looped over. Each old script row is deleted, not
                // merged with the new ones.
                foreach (var script in rc.omegaruledownscripts.ToList()) {
                  context.Entry(script).State = System.Data.Entity.EntityState.Deleted;
                }
              }

              // Ranks are 1-based and follow request order: three scripts get ranks 1, 2 and 3. An
              // empty list deletes all old scripts and adds none.
              var rank = 0;
              rc.omegaruledownscripts = new List<OmegaRuleDownScriptTable>();
              foreach (var one in rule.tcp_scripts) {
                var child = new OmegaRuleDownScriptTable {
                  rank = ++rank,
                  send = one.send,
                  keywords = one.keywords,
                  match_case = one.match_case,
                  use_regexp = one.use_regexp,
                  end_with_newline = one.end_with_newline
                };
                rc.omegaruledownscripts.Add(child);
              }
            }

            // cascaded logic
            if (rule.cascaded_logic == null) {
              // A null cascaded_logic nulls the navigation property without marking the old logic
              // rows Deleted.
              rc.omegaruledowncascadelogics = null;
            } else {
              if (rc.omegaruledowncascadelogics != null) {
                // Old cascade logic rows are deleted through a copied list, for the same reason as
                // the scripts above.
                foreach (var down in rc.omegaruledowncascadelogics.ToList()) {
                  context.Entry(down).State = System.Data.Entity.EntityState.Deleted;
                }
              }

              // This rank restarts at 0 and is separate from the script rank. Two logic steps get
              // ranks 1 and 2, whatever the number of scripts.
              var rank = 0;
              rc.omegaruledowncascadelogics = new List<OmegaRuleDownCascadeLogicTable>();
              foreach (var one in rule.cascaded_logic) {
                var child = new OmegaRuleDownCascadeLogicTable {
                  rank = ++rank,
                  option = one.option,
                  parameters = one.parameters,
                  success = one.success,
                  failure = one.failure
                };
                rc.omegaruledowncascadelogics.Add(child);
              }
            }
          }, x => (x.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
            // Raised when Update reports no affected result for the named down rule.
            throw new MyUserException("Failed to update rule definition");
          }
          ruleUuid = dbRule.uuid;
        } else {
          // insert
          var record = new OmegaRuleDownTable {
            name = rule.name, option = rule.option, use_snmp = rule.use_snmp, exist_file_path = rule.exist_file_path,
            save_response_time = rule.save_response_time, rpc_packet_privacy = rule.rpc_packet_privacy,
            ping_first = rule.ping_first, double_check = rule.double_check, api_timeout = rule.api_timeout,
            api_retry = rule.api_retry, ignore_error_codes = rule.ignore_error_codes, final_method = rule.final_method,
            final_unc_path = rule.final_unc_path, ping_blast_count = rule.ping_blast_count,
            ping_blast_buffer_size = rule.ping_blast_buffer_size, ping_blast_ttl = rule.ping_blast_ttl,
            ping_blast_loss = rule.ping_blast_loss, ping_blast_latency = rule.ping_blast_latency
          };
          
          // The insert path sets tcp_port, ssl, query_hardware and query_hardware_hours after the
          // initializer. A new row ends up with the same field set that the update delegate
          // writes.
          record.AssignOmegaRuleBaseTable(rule);

          record.tcp_port = rule.tcp_port;
          record.ssl = rule.ssl;
          record.query_hardware = rule.query_hardware;
          record.query_hardware_hours = rule.query_hardware_hours;
          // A new row has no old children to delete, so the lists are built directly with the same
          // 1-based ranking as the update path.
          if (rule.tcp_scripts == null) {
            record.omegaruledownscripts = null;
          } else {
            record.omegaruledownscripts = new List<OmegaRuleDownScriptTable>();
            var rank = 0;
            foreach (var one in rule.tcp_scripts) {
              var child = new OmegaRuleDownScriptTable {
                rank = ++rank,
                send = one.send,
                keywords = one.keywords,
                match_case = one.match_case,
                use_regexp = one.use_regexp,
                end_with_newline = one.end_with_newline
              };
              record.omegaruledownscripts.Add(child);
            }
          }
          // The cascade logic list is ranked from 1 in request order, independently of the
          // scripts.
          if (rule.cascaded_logic == null) {
            record.omegaruledowncascadelogics = null;
          } else {
            record.omegaruledowncascadelogics = new List<OmegaRuleDownCascadeLogicTable>();
            var rank = 0;
            foreach (var one in rule.cascaded_logic) {
              var child = new OmegaRuleDownCascadeLogicTable {
                rank = ++rank,
                option = one.option,
                parameters = one.parameters,
                success = one.success,
                failure = one.failure
              };
              record.omegaruledowncascadelogics.Add(child);
            }
          }

          // The script and cascade logic children are attached to the record before Add, so they
          // are passed to Add together with the rule.
          if (PelvatraOmega_COPIA.Add(context, record, GetDbAuditUser(auditUser)) <= 0) {
            throw new MyUserException("Failed to insert new rule definition");
          }
          ruleUuid = record.uuid;
        }

        return ruleUuid;
      }
    }

    /// <summary>
    /// Returns the uuid of the service rule row that was saved. The rule's list of individual
    /// services is replaced wholesale on update.
    /// </summary>
    private Guid SaveServiceRule(OmegaBaselineRuleService rule, bool insert, OmegaDbAuditUser auditUser) {
      using (var context = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
        OmegaBaselineRuleTable dbRule;

        try {
          // A lookup that throws is handled as no existing rule, so the method goes on to insert.
          dbRule = SDKRuleMarshalExtension.GetRuleByName(context, rule.name);
        } catch {
          dbRule = null;
        }

        if (insert && dbRule != null) {
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        }

        Guid ruleUuid;
        if (dbRule != null) {
          // update
          if (!(dbRule is OmegaRuleServiceTable)) {
            throw new MyUserException("Rule type does not match existing record");
          }

          // The delegate copies the base fields and the service state, method and action fields,
          // then rebuilds the service list.
          if (PelvatraOmega_COPIA.Update<OmegaRuleServiceTable, OmegaBaselineRuleTable>(context, delegate(PelvatraOmega_DataContext ctx, OmegaRuleServiceTable rc) {
            // OmegaRuleServiceTable
            rc.AssignOmegaRuleBaseTable(rule);
            rc.stalled = rule.stalled;
            rc.installed = rule.installed;
            rc.not_installed = rule.not_installed;
            rc.running = rule.running;
            rc.stopped = rule.stopped;
            rc.paused = rule.paused;
            rc.start_pending = rule.start_pending;
            rc.stop_pending = rule.stop_pending;
            rc.continue_pending = rule.continue_pending;
            rc.pause_pending = rule.pause_pending;
            rc.method = rule.method;
            rc.check_auto_start = rule.check_auto_start;
            rc.auto_name_pattern = rule.auto_name_pattern;
            rc.auto_name_use_regexp = rule.auto_name_use_regexp;
            rc.action = rule.action;
            rc.fire_even_corrected = rule.fire_even_corrected;
            rc.fire_individual = rule.fire_individual;
            rc.fina = rule.fina;
            rc.ignore_disabled = rule.ignore_disabled;
            rc.ignore_delay_start = rule.ignore_delay_start;

            // services
            if (rule.omegaruleoneservices == null) {
              // A null service list in the request sets the navigation property to null and does
              // not mark the old service rows Deleted.
              rc.omegaruleoneservices = null;
            } else {
              if (rc.omegaruleoneservices != null) {
                // Each existing service row is marked Deleted through a copied list, so the
                // navigation collection is not looped over while it changes.
                foreach (var svc in rc.omegaruleoneservices.ToList()) {
                  context.Entry(svc).State = System.Data.Entity.EntityState.Deleted;
                }
              }

              // Unlike the down rule's children, service entries get no rank here; only the four
              // listed fields are copied per entry.
              rc.omegaruleoneservices = new List<OmegaRuleOneServiceTable>();
              foreach (var one in rule.omegaruleoneservices) {
                var child = new OmegaRuleOneServiceTable {
                  display_name = one.display_name,
                  service_name = one.service_name,
                  use_regexp = one.use_regexp,
                  use_macro = one.use_macro
                };
                rc.omegaruleoneservices.Add(child);
              }
            }
          }, x => (x.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
            throw new MyUserException("Failed to update rule definition");
          }
          // On update, the uuid returned is that of the row found by name.
          ruleUuid = dbRule.uuid;
        } else {
          // insert
          var record = new OmegaRuleServiceTable {
            name = rule.name, stalled = rule.stalled, installed = rule.installed, not_installed = rule.not_installed,
            running = rule.running, stopped = rule.stopped, paused = rule.paused, start_pending = rule.start_pending,
            stop_pending = rule.stop_pending, continue_pending = rule.continue_pending, pause_pending = rule.pause_pending,
            method = rule.method, check_auto_start = rule.check_auto_start, auto_name_pattern = rule.auto_name_pattern,
            auto_name_use_regexp = rule.auto_name_use_regexp, action = rule.action, fire_even_corrected = rule.fire_even_corrected,
            fire_individual = rule.fire_individual, fina = rule.fina, ignore_disabled = rule.ignore_disabled,
            ignore_delay_start = rule.ignore_delay_start
          };

          record.AssignOmegaRuleBaseTable(rule);
          // A null request list leaves the new record with a null service list; an empty list
          // gives an empty one.
          if (rule.omegaruleoneservices == null) {
            record.omegaruleoneservices = null;
          } else {
            record.omegaruleoneservices = new List<OmegaRuleOneServiceTable>();
            foreach (var one in rule.omegaruleoneservices) {
              var child = new OmegaRuleOneServiceTable {
                display_name = one.display_name,
                service_name = one.service_name,
                use_regexp = one.use_regexp,
                use_macro = one.use_macro
              };
              record.omegaruleoneservices.Add(child);
            }
          }

          // Inserts the service rule together with its service children, failing on a non-positive
          // result.
          if (PelvatraOmega_COPIA.Add(context, record, GetDbAuditUser(auditUser)) <= 0) {
            throw new MyUserException("Failed to insert new rule definition");
          }
          ruleUuid = record.uuid;
        }

        return ruleUuid;
      }
    }

    /// <summary>
    /// Returns the uuid of the process rule row that was saved. The rule's list of individual
    /// processes is replaced on update the same way as the service list above.
    /// </summary>
    private Guid SaveProcRule(OmegaBaselineRuleProc rule, bool insert, OmegaDbAuditUser auditUser) {
      using (var context = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
        OmegaBaselineRuleTable dbRule;

        try {
          // A lookup exception is handled as no match, which sends the call to the insert path.
          dbRule = SDKRuleMarshalExtension.GetRuleByName(context, rule.name);
        } catch {
          dbRule = null;
        }

        if (insert && dbRule != null) {
          throw new MyUserException("Duplicated rule name '{0}'", rule.name);
        }

        Guid ruleUuid;
        if (dbRule != null) {
          // update
          if (!(dbRule is OmegaRuleProcTable)) {
            throw new MyUserException("Rule type does not match existing record");
          }

          // The comparison fields op, value_1 and value_2 are copied as they are; no validation of
          // them happens in this method.
          if (PelvatraOmega_COPIA.Update<OmegaRuleProcTable, OmegaBaselineRuleTable>(context, delegate(PelvatraOmega_DataContext ctx, OmegaRuleProcTable rc) {
            // OmegaRuleProcTable
            rc.AssignOmegaRuleBaseTable(rule);
            rc.stopped = rule.stopped;
            rc.op = rule.op;
            rc.value_1 = rule.value_1;
            rc.value_2 = rule.value_2;
            rc.method = rule.method;
            rc.fire_individual = rule.fire_individual;
            rc.fina = rule.fina;

            // procs
            if (rule.omegaruleoneprocs == null) {
              // A null process list only nulls the navigation property; existing process rows are
              // not marked Deleted here.
              rc.omegaruleoneprocs = null;
            } else {
              if (rc.omegaruleoneprocs != null) {
                // Old process rows are marked Deleted through a ToList copy before the replacement
                // list is assigned.
                foreach (var proc in rc.omegaruleoneprocs.ToList()) {
                  context.Entry(proc).State = System.Data.Entity.EntityState.Deleted;
                }
              }
              
              // New process entries carry name, parameter and the regexp and macro flags, with no
              // rank.
              rc.omegaruleoneprocs = new List<OmegaRuleOneProcTable>();
              foreach (var one in rule.omegaruleoneprocs) {
                var child = new OmegaRuleOneProcTable {
                  name = one.name,
                  parameter = one.parameter, 
                  use_regexp = one.use_regexp,
                  use_macro = one.use_macro
                };
                rc.omegaruleoneprocs.Add(child);
              }
            }
          }, x => (x.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
            throw new MyUserException("Failed to update rule definition");
          }
          ruleUuid = dbRule.uuid;
        } else {
          // insert
          var record = new OmegaRuleProcTable {
            name = rule.name, stopped = rule.stopped, op = rule.op, value_1 = rule.value_1, value_2 = rule.value_2,
            method = rule.method, fire_individual = rule.fire_individual, fina = rule.fina
          };

          record.AssignOmegaRuleBaseTable(rule);
          // On insert, the process list is built straight from the request, or left null when the
          // request has none.
          if (rule.omegaruleoneprocs == null) {
            record.omegaruleoneprocs = null;
          } else {
            record.omegaruleoneprocs = new List<OmegaRuleOneProcTable>();
            foreach (var one in rule.omegaruleoneprocs) {
              var child = new OmegaRuleOneProcTable {
                name = one.name,
                parameter = one.parameter,
                use_regexp = one.use_regexp,
                use_macro = one.use_macro
              };
              record.omegaruleoneprocs.Add(child);
            }
          }

          // Inserts the process rule with its children, and raises an error when Add returns zero
          // or less.
          if (PelvatraOmega_COPIA.Add(context, record, GetDbAuditUser(auditUser)) <= 0) {
            throw new MyUserException("Failed to insert new rule definition");
          }
          ruleUuid = record.uuid;
        }

        return ruleUuid;
      }
    }

  }
}
