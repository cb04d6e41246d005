using System;
using PelvatraDbAudit;
using RalriTor;

namespace PelvatraCommon
{
    public static class RecordHeaderExtensions
    {
        /// <summary>
        /// Stamps the row as changed now by the operator (see RecordHelper.GetOperator); a new row,
        /// or one never stamped, also gets its creator.
        /// </summary>
        public static void Initialize(this record_header header, bool bNew = false, DbAuditUser auditUser = null, bool bMachineAccount = false)
        {
            string user, domain, machine;
            RecordHelper.GetOperator(auditUser, bMachineAccount, out user, out domain, out machine);

            DateTime now = DateTime.UtcNow;
            if (bNew || header.create_time_utc == default(DateTime))
            {
                header.create_time_utc = now;
                header.create_user = user;
                header.create_domain = domain;
                header.create_machine = machine;
            }

            header.modify_time_utc = now;
            header.modify_user = user;
            header.modify_domain = domain;
            header.modify_machine = machine;
        }
    }
}
