/*
 * Maps one known application: key, record_header and record_lock, RowVersion, name and
 * description, with calculateCheckSum delegating to RecordHelper.
 */
using System;
using PelvatraCommon;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_KNOWN_APPLICATION.
    /// </summary>
    public class OmegaKnownApplicationTable
    {
        /// <summary>
        /// This has no initialiser, so the caller must assign uuid.
        /// </summary>
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string description { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
