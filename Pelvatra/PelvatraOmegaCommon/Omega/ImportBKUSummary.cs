using System;
using System.Collections.Generic;

namespace PelvatraOmegaCommon.Omega
{
    /// <summary>
    /// The outcome of a rule import: the counts, the rules only listed, and where each imported
    /// rule came from and went to.
    /// </summary>
    public class ImportBKUSummary
    {
        public Dictionary<string, string> definedRules = new Dictionary<string, string>();
        public int excluded;
        public int skipped;
        public int failed;
        public int added;
        public int updated;
        public List<string> ps = new List<string>();
        public List<string> down = new List<string>();
        public List<ImportBKUGSO> gso = new List<ImportBKUGSO>();

        public ImportBKUSummary()
        {
        }

        public ImportBKUSummary(ImportBKUSummary other)
        {
            definedRules = new Dictionary<string, string>(other.definedRules);
            excluded = other.excluded;
            skipped = other.skipped;
            failed = other.failed;
            added = other.added;
            updated = other.updated;
            ps = new List<string>(other.ps);
            down = new List<string>(other.down);
            gso = new List<ImportBKUGSO>(other.gso);
        }
    }

    /// <summary>
    /// One imported rule: its uuid and folder in the export, and its uuid and folder in Omega.
    /// </summary>
    public class ImportBKUGSO
    {
        public string name { get; set; }
        public Guid AT_object_uuid { get; set; }
        public string AT_object_folderPath { get; set; }
        public string AT_top_folderPath { get; set; }
        public Guid Omega_object_uuid { get; set; }
        public Guid Omega_folder_uuid { get; set; }
    }

    /// <summary>
    /// What the Omega service keeps of the work its web-API objects do for it.
    /// </summary>
    public class OmegaWebApiHost
    {
        /// <summary>
        /// Summary of the last rule import.
        /// </summary>
        public ImportBKUSummary bku { get; set; }
    }
}
