/*
 * Holds one keyword of a daughter event, tied to its event row by mother_uuid and the parent
 * reference.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD.
    /// </summary>
    public class OmegaDaughterEventKeywordTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string keyword { get; set; }

        public virtual OmegaDaughterEventTable parent { get; set; }
    }
}
