// Stand-in for the desktop's browser: InstallOnPath puts an "xdg-open" first on this process's PATH that hands the
// address to "Servers open", which fetches the page (following redirects), as a browser would.
using System;
using System.Diagnostics;
using System.IO;

namespace StandIn.Servers
{
  public static class StandInBrowser
  {
    public static void InstallOnPath()
    {
      var folder = Path.Combine(Path.GetTempPath(), "standin-browser-" + Process.GetCurrentProcess().Id);
      Directory.CreateDirectory(folder);
      var script = Path.Combine(folder, "xdg-open");
      File.WriteAllText(script, "#!/bin/sh\nexec mono \"" + typeof(StandInBrowser).Assembly.Location + "\" open \"$1\"\n");
      Process.Start(new ProcessStartInfo("chmod", "+x \"" + script + "\"") { UseShellExecute = false }).WaitForExit();
      Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }
  }
}
