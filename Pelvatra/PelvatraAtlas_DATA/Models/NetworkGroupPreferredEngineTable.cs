/*
 * Ranks one engine name for a network group; rank is a plain int that defaults to 0.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE.
    /// </summary>
    public class NetworkGroupPreferredEngineTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string engine { get; set; }
        public int rank { get; set; }

        public virtual NetworkGroupTable parent { get; set; }
    }
}
