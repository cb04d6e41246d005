using System.Linq;

namespace ATMCommon
{
    public static class Constants
    {
        /// <summary>
        /// Display name of a device port: its index, interface name and port name, the empty and
        /// repeated ones left out, joined by " - " (e.g. "10101 - Gi1/0/1").
        /// </summary>
        public static string GetPortName(string ifindex, string ifname, string port)
        {
            return string.Join(" - ", new string[] { ifindex, ifname, port }.Where(m => !string.IsNullOrEmpty(m)).Distinct());
        }
    }
}
