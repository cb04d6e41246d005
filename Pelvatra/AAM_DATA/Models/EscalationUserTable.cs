/*
 * Holds one user of an event instance's escalation, with an integer type code, reached from the
 * instance through its escalationusers collection.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_ESCALATION_USER.
    /// </summary>
    public class EscalationUserTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int type { get; set; }
        public string user { get; set; }

        public virtual EventInstanceTable parent { get; set; }
    }
}
