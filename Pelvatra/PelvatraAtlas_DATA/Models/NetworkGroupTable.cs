/*
 * Maps one network group: its key, record_header and record_lock objects, RowVersion, descriptive
 * strings, and one string each for vmware, azure, xenserver, hyperv and snmp. Extended property
 * rows and preferred engine rows hang off it.
 */
using System;
using PelvatraCommon;
using System.Collections.Generic;

namespace PelvatraAtlas_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_NETWORK_GROUP.
    /// </summary>
    public class NetworkGroupTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public record_lock record_lock { get; set; } = new record_lock();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public string contact { get; set; }
        public string vmware { get; set; }
        public string azure { get; set; }
        public string xenserver { get; set; }
        public string hyperv { get; set; }
        public string snmp { get; set; }

        /// <summary>
        /// Both collections start empty; their items carry a parent property typed as
        /// NetworkGroupTable.
        /// </summary>
        public virtual ICollection<NetworkGroupExtendedPropertyTable> networkgroupextendedpropertys { get; set; } = new List<NetworkGroupExtendedPropertyTable>();
        public virtual ICollection<NetworkGroupPreferredEngineTable> networkgrouppreferredengines { get; set; } = new List<NetworkGroupPreferredEngineTable>();

        /// <summary>
        /// Hands the whole object to RecordHelper, as the other table classes with a checksum do.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
