// Stand-in for the host's runtime helpers (Rhino.Runtime.HostUtils): the stand-in host reports Windows.
namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static bool RunningOnWindows => true;
    public static bool RunningOnOSX => false;
  }
}
