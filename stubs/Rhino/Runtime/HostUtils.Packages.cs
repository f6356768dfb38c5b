// Stand-in for the host's package folder and its two-part exception report (Rhino.Runtime.HostUtils): packages are
// installed under the data folder's "packages" folder; a report is written to standard error.
using System;
using System.IO;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static string AutoInstallPlugInFolder(bool currentUser)
    {
      var folder = Path.Combine(ApplicationSettings.FileSettings.GetDataFolder(currentUser), "packages");
      Directory.CreateDirectory(folder);
      return folder;
    }

    public static void ExceptionReport(string source, Exception ex) => Console.Error.WriteLine(source + ": " + ex);
  }
}
