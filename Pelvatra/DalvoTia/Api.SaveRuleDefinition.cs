using System;
using PelvatraCommon;
using PelvatraDbAudit;
using PelvatraOmegaWebApiData;

namespace DalvoTia
{
    /// <summary>
    /// The rule-definition side of the Omega web API.
    /// </summary>
    public partial class Api
    {
        /// <summary>
        /// Saves a rule definition by the kind of rule it is. With insert true a rule of that name
        /// must not exist yet; otherwise the rule is updated, or created when missing. Returns the
        /// uuid of the stored rule.
        /// </summary>
        public Guid SaveRuleDefinition(OmegaBaselineRule rule, bool insert, OmegaDbAuditUser auditUser)
        {
            switch (rule)
            {
                case OmegaBaselineRuleSLA r: return SaveSLARule(r, insert, auditUser);
                case OmegaBaselineRuleReg r: return SaveRegRule(r, insert, auditUser);
                case OmegaBaselineRulePrinter r: return SavePrinterRule(r, insert, auditUser);
                case OmegaBaselineRuleAS400Status r: return SaveAS400StatusRule(r, insert, auditUser);
                case OmegaBaselineRuleAS400Perf r: return SaveAS400PerfRule(r, insert, auditUser);
                case OmegaBaselineRuleSSLCert r: return SaveSSLCertRule(r, insert, auditUser);
                case OmegaBaselineRuleDown r: return SaveDownRule(r, insert, auditUser);
                case OmegaBaselineRuleService r: return SaveServiceRule(r, insert, auditUser);
                case OmegaBaselineRuleProc r: return SaveProcRule(r, insert, auditUser);
                case OmegaBaselineRuleAS400Text r: return SaveAS400TextRule(r, insert, auditUser);
                case OmegaBaselineRuleAS400MsgQ r: return SaveAS400MsgQRule(r, insert, auditUser);
                case OmegaBaselineRuleWUS r: return SaveWUSRule(r, insert, auditUser);
                case OmegaBaselineRuleConnect r: return SaveConnectRule(r, insert, auditUser);
                case OmegaBaselineRuleFile r: return SaveFileRule(r, insert, auditUser);
                case OmegaBaselineRuleCommand r: return SaveCommandRule(r, insert, auditUser);
                default: throw new MyUserException("Unknown rule type");
            }
        }

        /// <summary>
        /// The web user as the audit log records them.
        /// </summary>
        private DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            return new DbAuditUser()
            {
                user = auditUser?.user,
                workstation = auditUser?.workstation,
                objectname = "Rule Definition",
                level = DbAuditLogLevel.GENERAL
            };
        }
    }
}
