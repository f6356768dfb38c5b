// Stand-in for the host's runtime helpers (Rhino.Runtime.HostUtils): the stand-in host reports Windows, or the Mac
// when it acts as the Mac host.
namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static bool RunningOnWindows => !StandInHost.ActAsMac;
    public static bool RunningOnOSX => StandInHost.ActAsMac;
  }
}
