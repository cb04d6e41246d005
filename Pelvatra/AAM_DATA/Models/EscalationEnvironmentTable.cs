/*
 * Holds one key and value pair of an event instance's escalation environment, reached from the
 * instance through its escalationenvironments collection.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT.
    /// </summary>
    public class EscalationEnvironmentTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string key { get; set; }
        public string value { get; set; }

        public virtual EventInstanceTable parent { get; set; }
    }
}
