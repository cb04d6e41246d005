// Stands in for System.EnterpriseServices.Internal.Publish of .NET Framework (not in .NET): only
// GacInstall. .NET has no global assembly cache, so it reports that, as the caller expects a
// failure to be reported.
using System;

namespace System.EnterpriseServices.Internal
{
    public class Publish
    {
        public void GacInstall(string assemblyPath)
        {
            throw new PlatformNotSupportedException(string.Format("No global assembly cache to install {0} into: .NET loads assemblies from the program folder", assemblyPath));
        }
    }
}
