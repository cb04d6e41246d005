/*
 * Gives each alert kind its own class over the shared VALNEVO_AAM_ALERT columns, so Entity
 * Framework can load a row as the kind its discriminator names. All of these classes except
 * AlertUnixActionTable have empty bodies.
 */
namespace AAM_DATA.Models
{
    // The kinds of alert in VALNEVO_AAM_ALERT besides AlertEmailTable, told apart by DISCRIMINATOR.
    public class AlertBeepTable : AlertTable
    {
    }

    public class AlertCommandTable : AlertTable
    {
    }

    public class AlertEventLogTable : AlertTable
    {
    }

    public class AlertHelpDeskTable : AlertTable
    {
    }

    public class AlertMessageTable : AlertTable
    {
    }

    public class AlertPSTable : AlertTable
    {
    }

    public class AlertRebootTable : AlertTable
    {
    }

    public class AlertServiceTable : AlertTable
    {
    }

    public class AlertSMSTable : AlertTable
    {
    }

    public class AlertSqlTable : AlertTable
    {
    }

    public class AlertSnmpTable : AlertTable
    {
    }

    public class AlertTeamsTable : AlertTable
    {
    }

    public class AlertServiceNowTable : AlertTable
    {
    }

    public class AlertServiceManagerTable : AlertTable
    {
    }

    public class AlertOpsGenieTable : AlertTable
    {
    }

    public class AlertTweetTable : AlertTable
    {
    }

    /// <summary>
    /// Under that mapping, 2 selects SUNOS and 5 selects SCO, while 0, 1, 6 or any other value
    /// falls to LINUX.
    /// </summary>
    public class AlertUnixActionTable : AlertTable
    {
        /// <summary>
        /// The UNIX flavour: 2 SUNOS, 3 AIX, 4 HPUX, 5 SCO, any other LINUX.
        /// </summary>
        public int? Category { get; set; }
    }

    public class AlertWMIActionTable : AlertTable
    {
    }
}
