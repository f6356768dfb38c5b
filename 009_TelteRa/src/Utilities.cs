using System;
using System.Diagnostics;

namespace TelteRa
{
  public static class Utilities
  {
    /// <summary>
    /// Opens a web address or file with what the system uses for it: the shell on Windows, xdg-open elsewhere. A
    /// failure to open is written to the trace and otherwise ignored, as the user can still copy the address.
    /// </summary>
    public static void OpenResourceWithSystem(string resource)
    {
      try
      {
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
          Process.Start(resource);
        else
          Process.Start(new ProcessStartInfo("xdg-open", "\"" + resource + "\"") { UseShellExecute = false })?.WaitForExit();
      }
      catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is InvalidOperationException)
      {
        Trace.WriteLine("Unable to open " + resource + ": " + e.Message);
      }
    }
  }
}
