using System;
using PelvatraCommon;

namespace PelvatraOmega_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_OMEGA_WORKFLOW, with the generator that runs it.
    /// </summary>
    public class OmegaWorkflowTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string engine { get; set; }
        public int? final_status_one_up_all_up { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// A row of VALNEVO_OMEGA_NETWORK_SCAN, with the generators that run it (comma list).
    /// </summary>
    public class OmegaNetworkScanTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public string name { get; set; }
        public string run_on_engines { get; set; }
        public bool bundled { get; set; }
        public byte[] RowVersion { get; set; }

        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    // The kinds of network scan, told apart by DISCRIMINATOR.
    public class OmegaNetworkScanADTable : OmegaNetworkScanTable
    {
    }

    public class OmegaNetworkScanPrinterTable : OmegaNetworkScanTable
    {
    }

    public class OmegaNetworkScanClusterTable : OmegaNetworkScanTable
    {
    }

    public class OmegaNetworkScanIPTable : OmegaNetworkScanTable
    {
    }

    public class OmegaNetworkScanSnmpTable : OmegaNetworkScanTable
    {
    }

    public class OmegaNetworkScanVimTable : OmegaNetworkScanTable
    {
    }
}
