/*
 * Row types for a location and the engine names it prefers. Each preference row points back to its
 * location through mother_uuid and parent. The location keeps these rows in
 * omegalocationpreferengines, which starts as an empty list, so a new location can take engines
 * without a null check.
 */
using System;
using System.Collections.Generic;
using PelvatraCommon;

namespace PelvatraGSO_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_LOCATION, with the generators its nodes prefer.
    /// </summary>
    public class OmegaLocationTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string city { get; set; }
        public string region { get; set; }
        public string country { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public bool valid_geo { get; set; }

        public virtual ICollection<OmegaLocationPreferEngineTable> omegalocationpreferengines { get; set; } = new List<OmegaLocationPreferEngineTable>();

        /// <summary>
        /// Same helper DbAudit uses to fill an empty md5_checksum before a save.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_LOCATION_PREFER_ENGINE.
    /// </summary>
    public class OmegaLocationPreferEngineTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string engine { get; set; }

        public virtual OmegaLocationTable parent { get; set; }
    }
}
