using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_RELATOR_MGROUP: a monitoring group a relator watches, the generator
    /// that runs it with its backups (comma list), and nodes left out (comma list).
    /// </summary>
    public class OmegaRelatorMGroupTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string mgroup { get; set; }
        public string exclude_nodes { get; set; }
        public string engine { get; set; }
        public string backup_engines { get; set; }

        public virtual OmegaRelatorTable parent { get; set; }
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_RELATOR_SCHEDULE. repeat_every 0 runs once; dynamic spreads the
    /// start times.
    /// </summary>
    public class OmegaRelatorScheduleTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int repeat_every { get; set; }
        public bool dynamic { get; set; }

        public virtual OmegaRelatorTable parent { get; set; }
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_RELATOR_ESCALATION: an alert fired when a problem lasts.
    /// </summary>
    public class OmegaRelatorEscalationTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public int fire_after_minutes { get; set; }
        public string alert { get; set; }

        public virtual OmegaRelatorTable parent { get; set; }
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_RELATOR_NOTIFICATION: an alert fired when a problem is resolved.
    /// </summary>
    public class OmegaRelatorNotificationTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string alert { get; set; }

        public virtual OmegaRelatorTable parent { get; set; }
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_RELATOR_ALERT: an alert fired when a rule breaks.
    /// </summary>
    public class OmegaRelatorAlertTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string alert { get; set; }

        public virtual OmegaRelatorTable parent { get; set; }
    }
}
