/*
 * Holds one name and value string pair, exposed as policyparams on PelvatraSIEM_DataContext, with
 * a virtual parent reference to PolicyTable.
 */
using System;

namespace PelvatraSIEM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_SIEM_POLICY_PARAM.
    /// </summary>
    public class PolicyParamTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string name { get; set; }
        public string value { get; set; }

        public virtual PolicyTable parent { get; set; }
    }
}
