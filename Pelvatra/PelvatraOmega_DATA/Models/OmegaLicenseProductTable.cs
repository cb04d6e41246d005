/*
 * Holds one product of a license row, named and abbreviated, with a nullable number for each kind
 * of object it covers, tied to its license by mother_uuid and parent.
 */
using System;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH.
    /// </summary>
    public class OmegaLicenseProductTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string abbrev { get; set; }
        /// <summary>
        /// Each of these numbers is nullable, so null (not given) stays distinct from 0.
        /// </summary>
        public int? windows { get; set; }
        public int? workstation { get; set; }
        public int? unix { get; set; }
        public int? ip { get; set; }
        public int? as400 { get; set; }
        public int? cluster { get; set; }
        public int? printer { get; set; }
        public int? xenhost { get; set; }
        public int? vmware_object { get; set; }
        public int? internet_object { get; set; }
        public int? office365 { get; set; }
        public int? sqlmi { get; set; }
        public int? link { get; set; }
        public int? eap { get; set; }
        public int? generic { get; set; }

        public virtual OmegaLicenseTable parent { get; set; }
    }
}
