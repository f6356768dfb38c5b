/*
 * Reports fixed macOS values for installation type and edition, and builds the product name and
 * build number from the operating system version string.
 */
using Rhino.Runtime;
using System;

namespace RhinoMac.Runtime
{
  class MacOperatingSystemInformation : IOperatingSystemInformation
  {
    public string InstallationType
    {
      get { return "Client"; }
    }

    public string Edition
    {
      get { return "macOS"; }
    }

    public string ProductName
    {
      get { return string.Format("macOS {0}", Version); }
    }

    public string Version 
    {
      get { return MacPlatformService.GetOperatingSystemVersion(); }
    }

    public string BuildNumber
    {
      // The build number is the same string as the version.
      get { return Version; }
    }
  }
}
