// Stand-in for the desktop's browser: InstallOnPath puts the folder of the stand-in opener ("xdg-open", built beside
// this assembly) first on this process's PATH; it hands an address to "Servers open", which fetches the page
// (following redirects), as a browser would.
using System;
using System.IO;

namespace StandIn.Servers
{
  public static class StandInBrowser
  {
    public static void InstallOnPath()
    {
      var folder = Path.GetDirectoryName(typeof(StandInBrowser).Assembly.Location);
      Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }
  }
}
