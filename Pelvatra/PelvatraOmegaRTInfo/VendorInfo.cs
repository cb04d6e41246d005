using System.Collections.Generic;
using System.Linq;

namespace PelvatraOmegaRTInfo
{
    public class VendorInfoBase
    {
        /// <summary>
        /// Assembly prefix of the product's rules; null for the baseline.
        /// </summary>
        public string abbrev { get; set; }
        public string name { get; set; }

        /// <summary>
        /// SQL table holding the product's rules; null when it has none of its own.
        /// </summary>
        public string rule { get; set; }
    }

    /// <summary>
    /// The Pelvatra Omega products (tool sets) this release knows.
    /// </summary>
    public class VendorInfo : VendorInfoBase
    {
        private string prerequisiteXml;

        public static List<VendorInfo> GetVendors()
        {
            return new List<VendorInfo>
            {
                new VendorInfo { name = "Pelvatra Omega Baseline" },
                new VendorInfo { abbrev = "PelvatraOmegaforSNMP", name = "Pelvatra Omega for SNMP", rule = "VALNEVO_OMEGA_SNMP_RULE", prerequisiteXml = "<prerequisites />" },
                new VendorInfo { abbrev = "PelvatraOmegaforActiveDirectory", name = "Pelvatra Omega for Active Directory", rule = "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE",
                    prerequisiteXml = "<prerequisites><psmodule name=\"ActiveDirectory\" /></prerequisites>" },
                new VendorInfo { abbrev = "PelvatraOmegaforSQLServer", name = "Pelvatra Omega for SQL Server", rule = "VALNEVO_OMEGA_SQLSERVER_RULE",
                    prerequisiteXml = "<prerequisites><psmodule name=\"SqlServer\" /></prerequisites>" },
                new VendorInfo { abbrev = "PelvatraOmegaforOracle", name = "Pelvatra Omega for Oracle", rule = "VALNEVO_OMEGA_ORACLE_RULE", prerequisiteXml = "<prerequisites />" },
                new VendorInfo { abbrev = "PelvatraComplianceAutomator", name = "Pelvatra Compliance Automator", rule = "VALNEVO_OMEGA_COMPLIANCE_RULE", prerequisiteXml = "<prerequisites />" }
            };
        }

        /// <summary>
        /// What the product needs on a generator, as XML; null for an unknown product or the
        /// baseline.
        /// </summary>
        public static string GetPrequisiteXml(string vendorName)
        {
            return GetVendors().Where(m => string.Compare(m.name, vendorName, true) == 0).FirstOrDefault()?.prerequisiteXml;
        }
    }
}
