// Stand-in for the host's diagnostics (Rhino.Runtime.HostUtils.DebugString, ExceptionReport): written to standard
// error.
using System;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static void DebugString(string msg) => Console.Error.WriteLine(msg);
    public static void ExceptionReport(Exception ex) => Console.Error.WriteLine(ex);
  }
}
