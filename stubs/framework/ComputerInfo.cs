// Stands in for Microsoft.VisualBasic.Devices.ComputerInfo of .NET Framework (not in .NET):
// only OSFullName, taken from the runtime's description of the operating system.
using System.Runtime.InteropServices;

namespace Microsoft.VisualBasic.Devices
{
    public class ComputerInfo
    {
        public string OSFullName
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }
}
