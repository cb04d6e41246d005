/*
 * Saves baseline rule definitions of five kinds into the database, each keyed by rule name, with
 * one method per kind that follows the same steps. Each method opens a data context bound to the
 * audit user and looks the name up. It then refuses the save, updates the stored row of the
 * matching type, or adds a new row. The shared base columns come from AssignOmegaRuleBaseTable,
 * and the kind-specific columns are copied field by field in both the update delegate and the
 * new-record initializer, so a column added to a kind must be added in both places. Each method
 * returns the stored record's uuid.
 */
using PelvatraCommon;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon;
using PelvatraOmegaWebApiData;

namespace DalvoTia
{
	public partial class Api
	{
		/// <summary>
		/// Saves an SLA rule and returns the uuid of the stored row. The insert flag only forbids
		/// overwriting: with insert true an existing name throws, while with insert false and no
		/// row of that name a new row is still added. Every refusal or failed write is reported as
		/// MyUserException, and the using block disposes the context whichever way the method
		/// exits.
		/// </summary>
		private System.Guid SaveSLARule(OmegaBaselineRuleSLA rule, bool insert, OmegaDbAuditUser auditUser)
		{
            System.Guid rv;

            // One context serves both the lookup and the write; the converted audit user is handed
            // to the context here and again to Update and Add below.
            using (PelvatraOmega_DataContext ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
				OmegaBaselineRuleTable existingDef;
				
				// Any exception from the name lookup is treated the same as "not found", so a
				// failed lookup sends the method down the insert branch, where the result of Add
				// decides the outcome.
				try
				{
					existingDef = ctx.GetRuleByName(rule.name);
				}
				catch
				{
					existingDef = null;
				}

                // Example: with insert true and a row of the same name already stored, the call
                // stops here and nothing is written; with insert false the same case falls through
                // to an update.
                if (insert && existingDef != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingDef != null)
				{
					// The lookup returns the common base type, so the name may belong to a rule of
					// another kind; that case is refused rather than writing SLA columns onto a
					// row of a different type.
					if (!(existingDef is OmegaRuleSLATable))
						throw new MyUserException("Rule type does not match existing record");

					// Update receives the delegate that sets the columns on the row matched by the
					// name predicate and returns a count; zero or less means nothing changed and
					// is reported as a failure.
					if (PelvatraOmega_COPIA.Update(ctx, delegate(PelvatraOmega_DataContext ctx2, OmegaRuleSLATable rc)
					{
						// Base columns are assigned first; if the base helper also sets any column
						// assigned below, the line below wins.
						rc.AssignOmegaRuleBaseTable(rule);

						// The four SLA columns are copied as given, with no range checks on
						// timeout or retry_wait.
						rc.timeout = rule.timeout;
						rc.retry_wait = rule.retry_wait;
						rc.use_snmp = rule.use_snmp;
						rc.save_response_time = rule.save_response_time;

					}, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
						throw new MyUserException("Failed to update rule definition");

					// The returned uuid is the one read by the lookup before the update ran.
					rv = existingDef.uuid;
				}
                else
                {
                    // The new row gets its name and SLA columns from the initializer and its base
                    // columns from the call below, the reverse order of the update path.
                    OmegaRuleSLATable rec = new OmegaRuleSLATable { name = rule.name,
																		timeout = rule.timeout,
																		retry_wait = rule.retry_wait,
																		use_snmp = rule.use_snmp,
																		save_response_time = rule.save_response_time };

					rec.AssignOmegaRuleBaseTable(rule);

					// Add returns a count like Update; zero or less aborts with an exception and
					// no uuid is returned.
					if (PelvatraOmega_COPIA.Add(ctx, rec, GetDbAuditUser(auditUser)) <= 0)
						throw new MyUserException("Failed to insert new rule definition");

                    // uuid is read only after Add has succeeded, so the caller gets whatever value
                    // the record holds at that point.
                    rv = rec.uuid;
                }
            }

            return rv;
        }

		/// <summary>
		/// Saves a Reg rule with the same lookup, duplicate, type and write steps as SaveSLARule,
		/// requiring OmegaRuleRegTable as the stored type.
		/// </summary>
		private System.Guid SaveRegRule(OmegaBaselineRuleReg rule, bool insert, OmegaDbAuditUser auditUser)
		{
            System.Guid rv;

            using (PelvatraOmega_DataContext ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
				OmegaBaselineRuleTable existingDef;
				
				try
				{
					existingDef = ctx.GetRuleByName(rule.name);
				}
				catch
				{
					existingDef = null;
				}

                if (insert && existingDef != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingDef != null)
				{
					if (!(existingDef is OmegaRuleRegTable))
						throw new MyUserException("Rule type does not match existing record");

					if (PelvatraOmega_COPIA.Update(ctx, delegate(PelvatraOmega_DataContext ctx2, OmegaRuleRegTable rc)
					{
						rc.AssignOmegaRuleBaseTable(rule);

						// The two condition objects reg_1 and reg_2 are flattened into columns
						// suffixed 1 and 2. For example, reg_1.numeric_value_2 goes to
						// reg_numeric_value_1_2 and reg_2.numeric_value_1 goes to
						// reg_numeric_value_2_1.
						rc.logic_and = rule.logic_and;
						rc.fina = rule.fina;
						
						// reg_1 and reg_2 are dereferenced without a check, so both must be
						// non-null; a null slot raises NullReferenceException inside the update
						// instead of a MyUserException.
						rc.reg_loc_1 = rule.reg_1.loc;
						rc.reg_path_1 = rule.reg_1.path;
						rc.reg_type_1 = rule.reg_1.type;
						rc.reg_compare_1 = rule.reg_1.compare;
						rc.reg_numeric_value_1_1 = rule.reg_1.numeric_value_1;
						rc.reg_numeric_value_1_2 = rule.reg_1.numeric_value_2;
						rc.reg_string_value_1 = rule.reg_1.string_value;
						rc.match_case_1 = rule.reg_1.match_case;
						rc.match_whole_word_1 = rule.reg_1.match_whole_word;

						rc.reg_loc_2 = rule.reg_2.loc;
						rc.reg_path_2 = rule.reg_2.path;
						rc.reg_type_2 = rule.reg_2.type;
						rc.reg_compare_2 = rule.reg_2.compare;
						rc.reg_numeric_value_2_1 = rule.reg_2.numeric_value_1;
						rc.reg_numeric_value_2_2 = rule.reg_2.numeric_value_2;
						rc.reg_string_value_2 = rule.reg_2.string_value;
						rc.match_case_2 = rule.reg_2.match_case;
						rc.match_whole_word_2 = rule.reg_2.match_whole_word;

					}, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
						throw new MyUserException("Failed to update rule definition");

					rv = existingDef.uuid;
				}
                else
                {
                    // Same column mapping as the update delegate; the two lists must be kept in
                    // step when a condition field is added or renamed.
                    OmegaRuleRegTable rec = new OmegaRuleRegTable { name = rule.name,
																		fina = rule.fina,
																		logic_and = rule.logic_and,

																		reg_loc_1 = rule.reg_1.loc,
																		reg_path_1 = rule.reg_1.path,
																		reg_type_1 = rule.reg_1.type,
																		reg_compare_1 = rule.reg_1.compare,
																		reg_numeric_value_1_1 = rule.reg_1.numeric_value_1,
																		reg_numeric_value_1_2 = rule.reg_1.numeric_value_2,
																		reg_string_value_1 = rule.reg_1.string_value,
																		match_case_1 = rule.reg_1.match_case,
																		match_whole_word_1 = rule.reg_1.match_whole_word,

																		reg_loc_2 = rule.reg_2.loc,
																		reg_path_2 = rule.reg_2.path,
																		reg_type_2 = rule.reg_2.type,
																		reg_compare_2 = rule.reg_2.compare,
																		reg_numeric_value_2_1 = rule.reg_2.numeric_value_1,
																		reg_numeric_value_2_2 = rule.reg_2.numeric_value_2,
																		reg_string_value_2 = rule.reg_2.string_value,
																		match_case_2 = rule.reg_2.match_case,
																		match_whole_word_2 = rule.reg_2.match_whole_word };

					// As in every insert path here, the base columns are filled after the
					// initializer and before Add.
					rec.AssignOmegaRuleBaseTable(rule);

					if (PelvatraOmega_COPIA.Add(ctx, rec, GetDbAuditUser(auditUser)) <= 0)
						throw new MyUserException("Failed to insert new rule definition");

                    rv = rec.uuid;
                }
            }

            return rv;
        }

		/// <summary>
		/// Saves a printer rule with the same steps as SaveSLARule, requiring OmegaRulePrinterTable
		/// as the stored type.
		/// </summary>
		private System.Guid SavePrinterRule(OmegaBaselineRulePrinter rule, bool insert, OmegaDbAuditUser auditUser)
		{
            System.Guid rv;

            using (PelvatraOmega_DataContext ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
				OmegaBaselineRuleTable existingDef;
				
				try
				{
					existingDef = ctx.GetRuleByName(rule.name);
				}
				catch
				{
					existingDef = null;
				}

                if (insert && existingDef != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingDef != null)
				{
					if (!(existingDef is OmegaRulePrinterTable))
						throw new MyUserException("Rule type does not match existing record");

					if (PelvatraOmega_COPIA.Update(ctx, delegate(PelvatraOmega_DataContext ctx2, OmegaRulePrinterTable rc)
					{
						rc.AssignOmegaRuleBaseTable(rule);

						// The fifteen printer columns, fina included, are copied one for one with
						// no checks on their values; the same fifteen appear in the initializer
						// below.
						rc.queue_length = rule.queue_length;
						rc.queue_minute = rule.queue_minute;
						rc.job_blocked = rule.job_blocked;
						rc.include_paused_jobs = rule.include_paused_jobs;
						rc.printer_error = rule.printer_error;
						rc.paper_jam = rule.paper_jam;
						rc.out_of_paper = rule.out_of_paper;
						rc.paper_problem = rule.paper_problem;
						rc.output_bin_full = rule.output_bin_full;
						rc.status_not_available = rule.status_not_available;
						rc.no_toner = rule.no_toner;
						rc.out_of_memory = rule.out_of_memory;
						rc.offline = rule.offline;
						rc.door_open = rule.door_open;
						rc.fina = rule.fina;

					}, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
						throw new MyUserException("Failed to update rule definition");

					rv = existingDef.uuid;
				}
                else
                {
                    // The initializer sets the name plus the same fifteen columns as the update,
                    // so a renamed field must be changed in both lists.
                    OmegaRulePrinterTable rec = new OmegaRulePrinterTable { name = rule.name,
																			queue_length = rule.queue_length,
																			queue_minute = rule.queue_minute,
																			job_blocked = rule.job_blocked,
																			include_paused_jobs = rule.include_paused_jobs,
																			printer_error = rule.printer_error,
																			paper_jam = rule.paper_jam,
																			out_of_paper = rule.out_of_paper,
																			paper_problem = rule.paper_problem,
																			output_bin_full = rule.output_bin_full,
																			status_not_available = rule.status_not_available,
																			no_toner = rule.no_toner,
																			out_of_memory = rule.out_of_memory,
																			offline = rule.offline,
																			door_open = rule.door_open,
																			fina = rule.fina };

					rec.AssignOmegaRuleBaseTable(rule);

					if (PelvatraOmega_COPIA.Add(ctx, rec, GetDbAuditUser(auditUser)) <= 0)
						throw new MyUserException("Failed to insert new rule definition");

                    rv = rec.uuid;
                }
            }

            return rv;
        }

		/// <summary>
		/// Saves an AS400 status rule with the same steps as SaveSLARule, requiring
		/// OmegaRuleAS400StatusTable as the stored type.
		/// </summary>
		private System.Guid SaveAS400StatusRule(OmegaBaselineRuleAS400Status rule, bool insert, OmegaDbAuditUser auditUser)
		{
            System.Guid rv;

            using (PelvatraOmega_DataContext ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
				OmegaBaselineRuleTable existingDef;
				
				try
				{
					existingDef = ctx.GetRuleByName(rule.name);
				}
				catch
				{
					existingDef = null;
				}

                if (insert && existingDef != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingDef != null)
				{
					if (!(existingDef is OmegaRuleAS400StatusTable))
						throw new MyUserException("Rule type does not match existing record");

					if (PelvatraOmega_COPIA.Update(ctx, delegate(PelvatraOmega_DataContext ctx2, OmegaRuleAS400StatusTable rc)
					{
						rc.AssignOmegaRuleBaseTable(rule);

						// The columns come in groups of a condition, a value and its match_case
						// and match_whole_word flags. There is one group each for active job, TCP
						// stack, abnormal job queue, output queue, subsystem, job queue and
						// config, and all are copied without checks.
						rc.active_job_condition = rule.active_job_condition;
						rc.active_job_name = rule.active_job_name;
						rc.active_job_match_case = rule.active_job_match_case;
						rc.active_job_match_whole_word = rule.active_job_match_whole_word;
						rc.active_job_type = rule.active_job_type;
						rc.job_cpu = rule.job_cpu;
						rc.active_tcp_stack_condition = rule.active_tcp_stack_condition;
						rc.active_tcp_stack = rule.active_tcp_stack;
						rc.active_tcp_stack_match_case = rule.active_tcp_stack_match_case;
						rc.active_tcp_stack_match_whole_word = rule.active_tcp_stack_match_whole_word;
						rc.abnormal_job_queue_condition = rule.abnormal_job_queue_condition;
						rc.abnormal_job_queue = rule.abnormal_job_queue;
						rc.abnormal_job_queue_match_case = rule.abnormal_job_queue_match_case;
						rc.abnormal_job_queue_match_whole_word = rule.abnormal_job_queue_match_whole_word;
						rc.output_queue_condition = rule.output_queue_condition;
						rc.output_queue = rule.output_queue;
						rc.output_queue_match_case = rule.output_queue_match_case;
						rc.output_queue_match_whole_word = rule.output_queue_match_whole_word;
						rc.subsystem_condition = rule.subsystem_condition;
						rc.subsystem = rule.subsystem;
						rc.subsystem_match_case = rule.subsystem_match_case;
						rc.subsystem_match_whole_word = rule.subsystem_match_whole_word;
						rc.max_job_count = rule.max_job_count;
						rc.job_queue_condition = rule.job_queue_condition;
						rc.job_queue = rule.job_queue;
						rc.job_queue_match_case = rule.job_queue_match_case;
						rc.job_queue_match_whole_word = rule.job_queue_match_whole_word;
						rc.config_condition = rule.config_condition;
						rc.config = rule.config;
						rc.config_match_case = rule.config_match_case;
						rc.config_match_whole_word = rule.config_match_whole_word;
						rc.config_type = rule.config_type;
						rc.config_is_not = rule.config_is_not;
						rc.config_value = rule.config_value;
						rc.fina = rule.fina;
                        // fire_individual is written in both the update and the insert path, so an
                        // update replaces the stored value rather than keeping it.
                        rc.fire_individual = rule.fire_individual;

					}, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
						throw new MyUserException("Failed to update rule definition");

					rv = existingDef.uuid;
				}
                else
                {
                    // The initializer lists the same columns as the update delegate, with
                    // fire_individual placed just before fina, so both lists must be compared in
                    // full when one changes.
                    OmegaRuleAS400StatusTable rec = new OmegaRuleAS400StatusTable { name = rule.name,
																					active_job_condition = rule.active_job_condition,
																					active_job_name = rule.active_job_name,
																					active_job_match_case = rule.active_job_match_case,
																					active_job_match_whole_word = rule.active_job_match_whole_word,
																					active_job_type = rule.active_job_type,
																					job_cpu = rule.job_cpu,
																					active_tcp_stack_condition = rule.active_tcp_stack_condition,
																					active_tcp_stack = rule.active_tcp_stack,
																					active_tcp_stack_match_case = rule.active_tcp_stack_match_case,
																					active_tcp_stack_match_whole_word = rule.active_tcp_stack_match_whole_word,
																					abnormal_job_queue_condition = rule.abnormal_job_queue_condition,
																					abnormal_job_queue = rule.abnormal_job_queue,
																					abnormal_job_queue_match_case = rule.abnormal_job_queue_match_case,
																					abnormal_job_queue_match_whole_word = rule.abnormal_job_queue_match_whole_word,
																					output_queue_condition = rule.output_queue_condition,
																					output_queue = rule.output_queue,
																					output_queue_match_case = rule.output_queue_match_case,
																					output_queue_match_whole_word = rule.output_queue_match_whole_word,
																					subsystem_condition = rule.subsystem_condition,
																					subsystem = rule.subsystem,
																					subsystem_match_case = rule.subsystem_match_case,
																					subsystem_match_whole_word = rule.subsystem_match_whole_word,
																					max_job_count = rule.max_job_count,
																					job_queue_condition = rule.job_queue_condition,
																					job_queue = rule.job_queue,
																					job_queue_match_case = rule.job_queue_match_case,
																					job_queue_match_whole_word = rule.job_queue_match_whole_word,
																					config_condition = rule.config_condition,
																					config = rule.config,
																					config_match_case = rule.config_match_case,
																					config_match_whole_word = rule.config_match_whole_word,
																					config_type = rule.config_type,
																					config_is_not = rule.config_is_not,
																					config_value = rule.config_value,
                                                                                    fire_individual = rule.fire_individual,
																					fina = rule.fina };

					// Base columns are assigned after the initializer; if the helper also sets any
					// column listed above, its value is the one stored.
					rec.AssignOmegaRuleBaseTable(rule);

					if (PelvatraOmega_COPIA.Add(ctx, rec, GetDbAuditUser(auditUser)) <= 0)
						throw new MyUserException("Failed to insert new rule definition");

                    rv = rec.uuid;
                }
            }

            return rv;
        }

		/// <summary>
		/// Saves an AS400Perf rule with the same steps as SaveSLARule, requiring
		/// OmegaRuleAS400PerfTable as the stored type.
		/// </summary>
		private System.Guid SaveAS400PerfRule(OmegaBaselineRuleAS400Perf rule, bool insert, OmegaDbAuditUser auditUser)
		{
            System.Guid rv;

            using (PelvatraOmega_DataContext ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
				OmegaBaselineRuleTable existingDef;
				
				try
				{
					existingDef = ctx.GetRuleByName(rule.name);
				}
				catch
				{
					existingDef = null;
				}

                if (insert && existingDef != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingDef != null)
				{
					if (!(existingDef is OmegaRuleAS400PerfTable))
						throw new MyUserException("Rule type does not match existing record");

					if (PelvatraOmega_COPIA.Update(ctx, delegate(PelvatraOmega_DataContext ctx2, OmegaRuleAS400PerfTable rc)
					{
						rc.AssignOmegaRuleBaseTable(rule);

						// Counter, instance-match, scale and option columns are followed by
						// compare with value_1 and value_2, and then the five limit columns from
						// acceptable_operation to major_overload, all copied verbatim.
						rc.counter_name = rule.counter_name;
						rc.instance_name = rule.instance_name;
						rc.instance_condition = rule.instance_condition;
						rc.instance_match_case = rule.instance_match_case;
						rc.instance_match_whole_word = rule.instance_match_whole_word;
						rc.scale = rule.scale;
						rc.rule_option = rule.rule_option;
						rc.save_prd_only = rule.save_prd_only;
                        rc.fire_individual = rule.fire_individual;
						rc.compare = rule.compare;
						rc.value_1 = rule.value_1;
						rc.value_2 = rule.value_2;
						rc.acceptable_operation = rule.acceptable_operation;
						rc.approaching_limit = rule.approaching_limit;
						rc.at_limit = rule.at_limit;
						rc.exceed_limit = rule.exceed_limit;
						rc.major_overload = rule.major_overload;
						rc.fina = rule.fina;

					}, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
						throw new MyUserException("Failed to update rule definition");

					rv = existingDef.uuid;
				}
                else
                {
                    // Same columns as the update delegate, plus the name that the update never
                    // changes because the row is matched by it.
                    OmegaRuleAS400PerfTable rec = new OmegaRuleAS400PerfTable { name = rule.name,
																				counter_name = rule.counter_name,
																				instance_name = rule.instance_name,
																				instance_condition = rule.instance_condition,
																				instance_match_case = rule.instance_match_case,
																				instance_match_whole_word = rule.instance_match_whole_word,
																				scale = rule.scale,
																				rule_option = rule.rule_option,
																				save_prd_only = rule.save_prd_only,
                                                                                fire_individual = rule.fire_individual,
																				compare = rule.compare,
																				value_1 = rule.value_1,
																				value_2 = rule.value_2,
																				acceptable_operation = rule.acceptable_operation,
																				approaching_limit = rule.approaching_limit,
																				at_limit = rule.at_limit,
																				exceed_limit = rule.exceed_limit,
																				major_overload = rule.major_overload,
																				fina = rule.fina };

					// Base columns are filled last, just before the row is handed to Add.
					rec.AssignOmegaRuleBaseTable(rule);

					if (PelvatraOmega_COPIA.Add(ctx, rec, GetDbAuditUser(auditUser)) <= 0)
						throw new MyUserException("Failed to insert new rule definition");

                    // As in the other insert paths, a new row returns its own uuid after Add
                    // succeeds, while an update returns the uuid found by the lookup.
                    rv = rec.uuid;
                }
            }

            return rv;
        }
	}
}
