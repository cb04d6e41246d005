using System;
using PelvatraCommon;
using PelvatraDbAudit;

namespace AOF_DATA.Models
{
    /// <summary>
    /// Who created and last changed a row, and when (UTC), with the MD5 checksum of its content.
    /// </summary>
    public class record_header
    {
        public DateTime create_time_utc { get; set; }
        public string create_user { get; set; }
        public string create_machine { get; set; }
        public string create_domain { get; set; }
        public DateTime modify_time_utc { get; set; }
        public string modify_user { get; set; }
        public string modify_machine { get; set; }
        public string modify_domain { get; set; }
        public string md5_checksum { get; set; }

        /// <summary>
        /// Stamps the row as changed now by the operator (see RecordHelper.GetOperator); a new row,
        /// or one never stamped, also gets its creator.
        /// </summary>
        public void Initialize(bool bNew = false, DbAuditUser auditUser = null, bool bMachineAccount = false)
        {
            string user, domain, machine;
            RecordHelper.GetOperator(auditUser, bMachineAccount, out user, out domain, out machine);

            DateTime now = DateTime.UtcNow;
            if (bNew || create_time_utc == default(DateTime))
            {
                create_time_utc = now;
                create_user = user;
                create_domain = domain;
                create_machine = machine;
            }

            modify_time_utc = now;
            modify_user = user;
            modify_domain = domain;
            modify_machine = machine;
        }
    }
}
