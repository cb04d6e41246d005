/*
 * Saves baseline rule definitions of six kinds (AS400 text, AS400 message queue, WUS, connect,
 * file and command) as rows in the Omega database, each through its own private method on the
 * partial Api class. Every method follows the same path: it opens a data context for the audit
 * user, looks the rule up by name, and rejects a name clash when the caller asked for an insert.
 * Otherwise it updates the existing row in place or adds a new one. An update requires the stored
 * row to be of the same table subtype as the rule being saved, and each method returns the uuid of
 * the row it wrote. Nothing is shared between calls; each one opens and disposes its own context.
 */
using PelvatraCommon;
using PelvatraOmega_DATA;
using PelvatraOmega_DATA.Models;
using PelvatraOmega_DAL;
using PelvatraOmegaCommon;
using PelvatraOmegaWebApiData;
using System;

namespace DalvoTia
{
    public partial class Api
    {
        /// <summary>
        /// Upserts an AS400 text rule and returns its row uuid. With insert true, an existing rule
        /// of the same name is an error. With insert false, a missing rule is still added, so false
        /// means update or create rather than update only. For example, insert false with name X
        /// absent takes the insert branch and returns the new row's uuid.
        /// </summary>
        private Guid SaveAS400TextRule(OmegaBaselineRuleAS400Text rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Holds the stored rule with the same name, or null when the lookup found nothing or
            // threw. It is typed as the base table so that a rule of any kind can come back and be
            // checked below.
            OmegaBaselineRuleTable checkRule;
            Guid ruleUuid;
            // The context is opened for the audit user and disposed when the using block ends,
            // including when any of the exceptions below are thrown.
            using (PelvatraOmega_DataContext db = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Any exception from the name lookup is swallowed and treated the same as no such
                // rule, so a lookup failure leads into the insert branch rather than stopping the
                // save.
                try
                {
                    checkRule = db.GetRuleByName(rule.name);
                }
                catch
                {
                    checkRule = null;
                }

                // A caller that asked for a fresh insert must not silently overwrite an existing
                // rule. The name is the only key checked here.
                if (insert && checkRule != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                // A non-null record here means insert was false, so the existing row is updated in
                // place.
                if (checkRule != null)
                {
                    //update
                    if (!(checkRule is OmegaRuleAS400TextTable))
                    {
                        // The name belongs to a rule of another kind. Updating it through this
                        // table type would mix the columns of two rule kinds, so the save stops
                        // instead.
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Update is given a delegate that copies the incoming values onto the loaded
                    // row and a filter that selects rows by name, the same key used for the lookup
                    // above. A result of zero or less is taken to mean nothing was written.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleAS400TextTable, OmegaBaselineRuleTable>(
                        db,
                        delegate (PelvatraOmega_DataContext ctx, OmegaRuleAS400TextTable rc)
                        {
                            // Shared base-rule fields are copied through AssignOmegaRuleBaseTable,
                            // then each text-specific field is copied one by one. A new field on
                            // this rule model has to be added both here and in the insert
                            // initializer below, or it will be saved on only one of the two paths.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.object_name = rule.object_name;
                            rc.instance_name = rule.instance_name;
                            rc.instance_condition = rule.instance_condition;
                            rc.instance_match_case = rule.instance_match_case;
                            rc.instance_match_whole_word = rule.instance_match_whole_word;
                            rc.condition = rule.condition;
                            rc.value = rule.value;
                            rc.match_case = rule.match_case;
                            rc.match_whole_word = rule.match_whole_word;
                            rc.fire_individual = rule.fire_individual;
                            rc.fina = rule.fina;
                        },
                        m => m.name == rule.name,
                        GetDbAuditUser(auditUser),
                        false
                    ) <= 0)
                    {
                        // A count of zero or less from Update becomes a user-facing error; the
                        // using block still disposes the context.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The uuid comes from the row found by the name lookup, so an update keeps the
                    // identity the record already had.
                    ruleUuid = checkRule.uuid;
                }
                else
                {
                    //insert
                    OmegaRuleAS400TextTable newRule = new OmegaRuleAS400TextTable
                    {
                        name = rule.name,
                        object_name = rule.object_name,
                        instance_name = rule.instance_name,
                        instance_condition = rule.instance_condition,
                        instance_match_case = rule.instance_match_case,
                        instance_match_whole_word = rule.instance_match_whole_word,
                        condition = rule.condition,
                        value = rule.value,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        fire_individual = rule.fire_individual,
                        fina = rule.fina
                    };
                    // This runs after the object initializer, so for any field that both the
                    // initializer and AssignOmegaRuleBaseTable set, the value from
                    // AssignOmegaRuleBaseTable wins.
                    newRule.AssignOmegaRuleBaseTable(rule);
                    // Add writes the new row under the audit user, and a result of zero or less
                    // counts as failure.
                    if (PelvatraOmega_COPIA.Add(
                        db,
                        newRule,
                        GetDbAuditUser(auditUser)
                        ) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read after Add has returned, so it reflects the object's state
                    // after the write.
                    ruleUuid = newRule.uuid;
                }
            }
            // Both branches either assign ruleUuid or throw, so it is always set by the time
            // execution reaches this line outside the using block.
            return ruleUuid;
        }

        /// <summary>
        /// Saves an AS400 message-queue rule using the same lookup, duplicate check, type check and
        /// update-or-insert flow as the text rule. Insert false with no existing record still
        /// creates one. The type check is against OmegaRuleAS400MsgQTable, so a same-named rule of
        /// another kind is refused.
        /// </summary>
        private Guid SaveAS400MsgQRule(OmegaBaselineRuleAS400MsgQ rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable checkRule;
            Guid ruleUuid;
            using (PelvatraOmega_DataContext db = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                try
                {
                    // A failed lookup is treated as an absent rule, which sends the save into the
                    // insert branch.
                    checkRule = db.GetRuleByName(rule.name);
                }
                catch
                {
                    checkRule = null;
                }

                // Only the name is compared, so a clash with a rule of any kind, not just
                // message-queue rules, blocks an insert.
                if (insert && checkRule != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (checkRule != null)
                {
                    //update
                    if (!(checkRule is OmegaRuleAS400MsgQTable))
                    {
                        // The row exists but holds another rule kind, so its columns cannot be
                        // overwritten with message-queue fields.
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The row selected by the name filter is the one whose type was just checked,
                    // because both use the rule name as the key.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleAS400MsgQTable, OmegaBaselineRuleTable>(
                        db,
                        delegate (PelvatraOmega_DataContext ctx, OmegaRuleAS400MsgQTable rc)
                        {
                            rc.AssignOmegaRuleBaseTable(rule);

                            // The message-queue fields below match the set in the insert
                            // initializer. Both lists have to change together, or the insert and
                            // update paths will store different columns.
                            rc.queue_name = rule.queue_name;
                            rc.job_name = rule.job_name;
                            rc.message_id = rule.message_id;
                            rc.condition = rule.condition;
                            rc.value = rule.value;
                            rc.match_case = rule.match_case;
                            rc.match_whole_word = rule.match_whole_word;
                            rc.past = rule.past;
                            rc.past_unit = rule.past_unit;
                            rc.severity_compare = rule.severity_compare;
                            rc.severity_value_1 = rule.severity_value_1;
                            rc.severity_value_2 = rule.severity_value_2;
                            rc.fina = rule.fina;
                        },
                        m => m.name == rule.name,
                        GetDbAuditUser(auditUser),
                        false
                    ) <= 0)
                    {
                        // Zero or fewer rows reported by Update is surfaced to the caller as an
                        // update failure.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The existing row's uuid is returned, not a new one.
                    ruleUuid = checkRule.uuid;
                }
                else
                {
                    //insert
                    OmegaRuleAS400MsgQTable newRule = new OmegaRuleAS400MsgQTable
                    {
                        name = rule.name,
                        queue_name = rule.queue_name,
                        job_name = rule.job_name,
                        message_id = rule.message_id,
                        condition = rule.condition,
                        value = rule.value,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        past = rule.past,
                        past_unit = rule.past_unit,
                        severity_compare = rule.severity_compare,
                        severity_value_1 = rule.severity_value_1,
                        severity_value_2 = rule.severity_value_2,
                        fina = rule.fina,
                    };
                    // Base fields are applied after the initializer, so on a field both of them
                    // set, the base assignment is the one stored.
                    newRule.AssignOmegaRuleBaseTable(rule);
                    if (PelvatraOmega_COPIA.Add(
                        db,
                        newRule,
                        GetDbAuditUser(auditUser)
                        ) <= 0)
                    {
                        // Zero or fewer rows reported by Add is surfaced as an insert failure.
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read from the entity after Add, so it is whatever the object
                    // holds once it has been written.
                    ruleUuid = newRule.uuid;
                }
            }
            // Reached only when one of the branches assigned ruleUuid; every failure path throws
            // before this line.
            return ruleUuid;
        }

        /// <summary>
        /// Saves a WUS rule with the same name-keyed upsert as the other rule kinds, refusing a
        /// duplicate on insert and a kind mismatch on update. The row's uuid is returned either
        /// way.
        /// </summary>
        private Guid SaveWUSRule(OmegaBaselineRuleWUS rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable checkRule;
            Guid ruleUuid;
            using (PelvatraOmega_DataContext db = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                try
                {
                    // Any exception here is mapped to null, so it cannot be told apart from a rule
                    // that does not exist.
                    checkRule = db.GetRuleByName(rule.name);
                }
                catch
                {
                    checkRule = null;
                }

                if (insert && checkRule != null)
                {
                    // Insert was requested but the name is already taken, so nothing is written.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (checkRule != null)
                {
                    //update
                    if (!(checkRule is OmegaRuleWUSTable))
                    {
                        // A stored rule with this name exists but is not a WUS row, so it is left
                        // unchanged.
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // A result of zero or less counts as a failed update; the filter picks rows by
                    // name.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleWUSTable, OmegaBaselineRuleTable>(
                        db,
                        delegate (PelvatraOmega_DataContext ctx, OmegaRuleWUSTable rc)
                        {
                            rc.AssignOmegaRuleBaseTable(rule);

                            // The WUS-specific settings are copied after the base fields. The
                            // insert initializer below lists the same set, and the two must be
                            // kept in step.
                            rc.option = rule.option;
                            rc.KB = rule.KB;
                            rc.kb_compare = rule.kb_compare;
                            rc.match_case = rule.match_case;
                            rc.match_whole_word = rule.match_whole_word;
                            rc.ignore_driver = rule.ignore_driver;
                            rc.ignore_older_than_days = rule.ignore_older_than_days;
                            rc.ps_remoting = rule.ps_remoting;
                            rc.include_non_msi = rule.include_non_msi;
                            rc.repository = rule.repository;
                            rc.save_prd_only = rule.save_prd_only;
                            rc.fina = rule.fina;
                        },
                        m => m.name == rule.name,
                        GetDbAuditUser(auditUser),
                        false
                    ) <= 0)
                    {
                        // Update reported no rows written, so the caller gets an error rather than
                        // a uuid.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The uuid of the matched existing row is returned.
                    ruleUuid = checkRule.uuid;
                }
                else
                {
                    //insert
                    OmegaRuleWUSTable newRule = new OmegaRuleWUSTable
                    {
                        name = rule.name,
                        option = rule.option,
                        KB = rule.KB,
                        kb_compare = rule.kb_compare,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        ignore_driver = rule.ignore_driver,
                        ignore_older_than_days = rule.ignore_older_than_days,
                        ps_remoting = rule.ps_remoting,
                        include_non_msi = rule.include_non_msi,
                        repository = rule.repository,
                        save_prd_only = rule.save_prd_only,
                        fina = rule.fina,
                    };
                    // Applied after the initializer, so its values take precedence for any field
                    // that both of them set.
                    newRule.AssignOmegaRuleBaseTable(rule);
                    if (PelvatraOmega_COPIA.Add(
                        db,
                        newRule,
                        GetDbAuditUser(auditUser)
                        ) <= 0)
                    {
                        // Add reported no rows written, so the new rule is treated as not saved.
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // Read after Add, so it holds the value on the entity once it has been
                    // written.
                    ruleUuid = newRule.uuid;
                }
            }
            // Always assigned on reaching here, since every other path has thrown.
            return ruleUuid;
        }

        /// <summary>
        /// Saves a connect rule with the same name-keyed upsert as the other kinds. It rejects a
        /// duplicate on insert and a kind mismatch on update, and returns the written row's uuid.
        /// </summary>
        private Guid SaveConnectRule(OmegaBaselineRuleConnect rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable checkRule;
            Guid ruleUuid;
            using (PelvatraOmega_DataContext db = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                try
                {
                    // A lookup that throws is treated as not found, and the method goes on to
                    // insert.
                    checkRule = db.GetRuleByName(rule.name);
                }
                catch
                {
                    checkRule = null;
                }

                if (insert && checkRule != null)
                {
                    // Because the check uses only the name, an insert is blocked by a rule of any
                    // kind with that name.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (checkRule != null)
                {
                    //update
                    if (!(checkRule is OmegaRuleConnectTable))
                    {
                        // The named row is a different rule kind, so it is not updated as a
                        // connect rule.
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Update copies the values through the delegate onto the row selected by name;
                    // a result of zero or less is a failure.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleConnectTable, OmegaBaselineRuleTable>(
                        db,
                        delegate (PelvatraOmega_DataContext ctx, OmegaRuleConnectTable rc)
                        {
                            rc.AssignOmegaRuleBaseTable(rule);

                            // The connect rule has a small set of its own fields: the connection,
                            // the endpoint, and an error-code comparison with two values. The same
                            // five are set in the insert initializer.
                            rc.connect = rule.connect;
                            rc.endpoint = rule.endpoint;
                            rc.errcode_compare = rule.errcode_compare;
                            rc.errcode_1 = rule.errcode_1;
                            rc.errcode_2 = rule.errcode_2;
                        },
                        m => m.name == rule.name,
                        GetDbAuditUser(auditUser),
                        false
                    ) <= 0)
                    {
                        // Update reported no rows written, so the connect rule save fails with a
                        // user error.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The existing row keeps its uuid, and that uuid is returned.
                    ruleUuid = checkRule.uuid;
                }
                else
                {
                    //insert
                    OmegaRuleConnectTable newRule = new OmegaRuleConnectTable
                    {
                        name = rule.name,
                        connect = rule.connect,
                        endpoint = rule.endpoint,
                        errcode_compare = rule.errcode_compare,
                        errcode_1 = rule.errcode_1,
                        errcode_2 = rule.errcode_2,
                    };
                    // Runs after the initializer, so the base assignment wins on any field they
                    // share.
                    newRule.AssignOmegaRuleBaseTable(rule);
                    if (PelvatraOmega_COPIA.Add(
                        db,
                        newRule,
                        GetDbAuditUser(auditUser)
                        ) <= 0)
                    {
                        // Add reported no rows written, so the insert fails with a user error.
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is taken from the new entity after Add.
                    ruleUuid = newRule.uuid;
                }
            }
            return ruleUuid;
        }

        /// <summary>
        /// Saves a file rule, the kind with the most fields, with the same name-keyed upsert. It
        /// refuses a duplicate on insert and a kind mismatch on update, and returns the uuid of the
        /// row written.
        /// </summary>
        private Guid SaveFileRule(OmegaBaselineRuleFile rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable checkRule;
            Guid ruleUuid;
            using (PelvatraOmega_DataContext db = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                try
                {
                    // A lookup exception is swallowed and handled as a missing rule.
                    checkRule = db.GetRuleByName(rule.name);
                }
                catch
                {
                    checkRule = null;
                }

                if (insert && checkRule != null)
                {
                    // A clash on name alone, with a rule of any kind, blocks the insert.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (checkRule != null)
                {
                    //update
                    if (!(checkRule is OmegaRuleFileTable))
                    {
                        // The named row is not a file rule, so the update is refused.
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The delegate copies the fields onto the row matched by name; a result of
                    // zero or less is treated as failure.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleFileTable, OmegaBaselineRuleTable>(
                        db,
                        delegate (PelvatraOmega_DataContext ctx, OmegaRuleFileTable rc)
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            // The file-specific settings follow and are copied one by one: the
                            // location and name matching, the traversal flags, and the existence,
                            // change, size and time tests. The insert initializer repeats the same
                            // list, so a field added to one list but not the other is saved on
                            // only one path.
                            rc.container = rule.container;
                            rc.subfolder = rule.subfolder;
                            rc.subfolder_use_regex = rule.subfolder_use_regex;
                            rc.subfolder_match_one = rule.subfolder_match_one;
                            rc.object_name = rule.object_name;
                            rc.object_name_use_regex = rule.object_name_use_regex;
                            rc.use_utc = rule.use_utc;
                            rc.use_yesterday = rule.use_yesterday;
                            rc.object_is_folder = rule.object_is_folder;
                            rc.dir_traverse = rule.dir_traverse;
                            rc.ignore_hidden = rule.ignore_hidden;
                            rc.latest_only = rule.latest_only;
                            rc.fire_individual = rule.fire_individual;
                            rc.save_sla = rule.save_sla;
                            rc.logic_and = rule.logic_and;
                            rc.test_exist = rule.test_exist;
                            rc.test_object_changed = rule.test_object_changed;
                            rc.or_test_object_changed = rule.or_test_object_changed;
                            rc.changed_minutes = rule.changed_minutes;
                            rc.test_changed_use_content = rule.test_changed_use_content;
                            rc.test_object_size = rule.test_object_size;
                            rc.size_unit = rule.size_unit;
                            rc.size_compare = rule.size_compare;
                            rc.size_value_1 = rule.size_value_1;
                            rc.size_value_2 = rule.size_value_2;
                            rc.test_object_time = rule.test_object_time;
                            rc.object_time_compare = rule.object_time_compare;
                            rc.object_time_days = rule.object_time_days;
                            rc.object_time_hours = rule.object_time_hours;
                            rc.object_time_minutes = rule.object_time_minutes;
                            rc.save_since_create_time = rule.save_since_create_time;
                            rc.save_prd_only = rule.save_prd_only;
                        },
                        m => m.name == rule.name,
                        GetDbAuditUser(auditUser),
                        false
                    ) <= 0)
                    {
                        // No rows were written by Update, so the file rule save fails with a user
                        // error.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The existing record's uuid is returned, so the rule keeps its identity.
                    ruleUuid = checkRule.uuid;
                }
                else
                {
                    //insert
                    OmegaRuleFileTable newRule = new OmegaRuleFileTable
                    {
                        name = rule.name,
                        container = rule.container,
                        subfolder = rule.subfolder,
                        subfolder_use_regex = rule.subfolder_use_regex,
                        subfolder_match_one = rule.subfolder_match_one,
                        object_name = rule.object_name,
                        object_name_use_regex = rule.object_name_use_regex,
                        use_utc = rule.use_utc,
                        use_yesterday = rule.use_yesterday,
                        object_is_folder = rule.object_is_folder,
                        dir_traverse = rule.dir_traverse,
                        ignore_hidden = rule.ignore_hidden,
                        latest_only = rule.latest_only,
                        fire_individual = rule.fire_individual,
                        save_sla = rule.save_sla,
                        logic_and = rule.logic_and,
                        test_exist = rule.test_exist,
                        test_object_changed = rule.test_object_changed,
                        or_test_object_changed = rule.or_test_object_changed,
                        changed_minutes = rule.changed_minutes,
                        test_changed_use_content = rule.test_changed_use_content,
                        test_object_size = rule.test_object_size,
                        size_unit = rule.size_unit,
                        size_compare = rule.size_compare,
                        size_value_1 = rule.size_value_1,
                        size_value_2 = rule.size_value_2,
                        test_object_time = rule.test_object_time,
                        object_time_compare = rule.object_time_compare,
                        object_time_days = rule.object_time_days,
                        object_time_hours = rule.object_time_hours,
                        object_time_minutes = rule.object_time_minutes,
                        save_since_create_time = rule.save_since_create_time,
                        save_prd_only = rule.save_prd_only,
                    };
                    // This follows the large initializer, so the base assignment overrides any
                    // field that both of them set.
                    newRule.AssignOmegaRuleBaseTable(rule);
                    if (PelvatraOmega_COPIA.Add(
                        db,
                        newRule,
                        GetDbAuditUser(auditUser)
                        ) <= 0)
                    {
                        // No rows were written by Add, so the insert fails with a user error.
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // Taken from the entity after Add has written it.
                    ruleUuid = newRule.uuid;
                }
            }
            // Only reached when one of the branches set ruleUuid.
            return ruleUuid;
        }

        /// <summary>
        /// Saves a command rule with the same name-keyed upsert as the other kinds. It refuses a
        /// duplicate on insert and a kind mismatch on update, and returns the uuid of the row it
        /// wrote.
        /// </summary>
        private Guid SaveCommandRule(OmegaBaselineRuleCommand rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable checkRule;
            Guid ruleUuid;
            using (PelvatraOmega_DataContext db = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                try
                {
                    // A lookup exception is treated as no existing rule, so the method goes on to
                    // insert.
                    checkRule = db.GetRuleByName(rule.name);
                }
                catch
                {
                    checkRule = null;
                }

                if (insert && checkRule != null)
                {
                    // Insert was requested and the name is already in use by some rule, so nothing
                    // is saved.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (checkRule != null)
                {
                    //update
                    if (!(checkRule is OmegaRuleCommandTable))
                    {
                        // A rule of another kind holds this name, so it is not overwritten with
                        // command fields.
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Update applies the delegate to the row selected by name; zero or fewer rows
                    // written is a failure.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleCommandTable, OmegaBaselineRuleTable>(
                        db,
                        delegate (PelvatraOmega_DataContext ctx, OmegaRuleCommandTable rc)
                        {
                            rc.AssignOmegaRuleBaseTable(rule);

                            // The command-specific fields cover the command itself, its
                            // parameters, remoting and timeout, the exit code and output
                            // conditions, the group comparison, the save options, the script and
                            // the advanced filter. The insert initializer lists the same fields
                            // and must be kept in step with this list.
                            rc.command = rule.command;
                            rc.parameters = rule.parameters;
                            rc.use_ps_remoting = rule.use_ps_remoting;
                            rc.timeout = rule.timeout;
                            rc.fina = rule.fina;
                            rc.exitcode = rule.exitcode;
                            rc.condition = rule.condition;
                            rc.value = rule.value;
                            rc.logic_and = rule.logic_and;
                            rc.match_case = rule.match_case;
                            rc.match_whole_word = rule.match_whole_word;
                            rc.group = rule.group;
                            rc.group_compare = rule.group_compare;
                            rc.group_value_1 = rule.group_value_1;
                            rc.group_value_2 = rule.group_value_2;
                            rc.perf_value = rule.perf_value;
                            rc.save_prd_only = rule.save_prd_only;
                            rc.save_sla = rule.save_sla;
                            rc.exclude = rule.exclude;
                            rc.script = rule.script;
                            rc.advanced_filter = rule.advanced_filter;
                        },
                        m => m.name == rule.name,
                        GetDbAuditUser(auditUser),
                        false
                    ) <= 0)
                    {
                        // Update reported nothing written, so the command rule save fails with a
                        // user error.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The uuid of the existing row is returned unchanged.
                    ruleUuid = checkRule.uuid;
                }
                else
                {
                    //insert
                    OmegaRuleCommandTable newRule = new OmegaRuleCommandTable
                    {
                        name = rule.name,
                        command = rule.command,
                        parameters = rule.parameters,
                        use_ps_remoting = rule.use_ps_remoting,
                        timeout = rule.timeout,
                        fina = rule.fina,
                        exitcode = rule.exitcode,
                        condition = rule.condition,
                        value = rule.value,
                        logic_and = rule.logic_and,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        group = rule.group,
                        group_compare = rule.group_compare,
                        group_value_1 = rule.group_value_1,
                        group_value_2 = rule.group_value_2,
                        perf_value = rule.perf_value,
                        save_prd_only = rule.save_prd_only,
                        save_sla = rule.save_sla,
                        exclude = rule.exclude,
                        script = rule.script,
                        advanced_filter = rule.advanced_filter,
                    };
                    // Applied after the initializer, so its value wins for any field that both of
                    // them assign.
                    newRule.AssignOmegaRuleBaseTable(rule);
                    if (PelvatraOmega_COPIA.Add(
                        db,
                        newRule,
                        GetDbAuditUser(auditUser)
                        ) <= 0)
                    {
                        // Add reported nothing written, so the insert fails with a user error.
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // Read from the new entity once Add has returned.
                    ruleUuid = newRule.uuid;
                }
            }
            // Every path that reaches this line has assigned ruleUuid; all the others have thrown.
            return ruleUuid;
        }
    }
}
