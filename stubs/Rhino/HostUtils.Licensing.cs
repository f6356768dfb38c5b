// Stand-in for the host's runtime helpers used by the licence client (Rhino.Runtime.HostUtils): this machine's name and
// a device id made from it, and whether code runs inside the host (it does).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static bool RunningInRhino => true;
    public static string DeviceName => Environment.MachineName;
    public static Guid DeviceId
    {
      get
      {
        using (var md5 = MD5.Create())
          return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)));
      }
    }
  }
}
