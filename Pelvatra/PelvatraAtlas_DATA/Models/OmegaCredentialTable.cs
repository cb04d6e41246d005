/*
 * Base row for a credential, holding uuid, record_header, record_lock, RowVersion, name and
 * description; each credential kind derives from it and adds its own fields.
 */
using System;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_CREDENTIAL.
    /// </summary>
    public class OmegaCredentialTable
    {
        public const string TableName = "VALNEVO_CREDENTIAL";

        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }
}
