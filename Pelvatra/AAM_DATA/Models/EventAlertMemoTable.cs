/*
 * Records one alert submitted for an event instance: its name, its UTC submit time, and a fire
 * time that stays null until set. It also keeps an integer status, flags for escalation and
 * resolution, and a memo.
 */
using System;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_CONSOLE_ALERT_MEMO.
    /// </summary>
    public class EventAlertMemoTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string alert { get; set; }
        public DateTime alert_submit_time_utc { get; set; }
        public DateTime? alert_fire_time_utc { get; set; }
        public int status { get; set; }
        public bool escalation { get; set; }
        public bool resolved { get; set; }
        public string memo { get; set; }

        public virtual EventInstanceTable parent { get; set; }
    }
}
