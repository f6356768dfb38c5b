using System;
using System.Drawing;
using System.Linq;
using AppKit;
using Foundation;
using Rhino.UI.Runtime;

namespace RhinoMac
{
  /// <summary>
  /// The host's platform services on the Mac, and the conversions the Mac services share.
  /// </summary>
  class MacPlatformService : PlatformServiceProviderExtension
  {
    /// <summary>
    /// The open Eto window whose native window has the handle; null for a zero handle or an unknown one.
    /// </summary>
    public override Eto.Forms.Window GetEtoWindow(IntPtr windowHandle)
    {
      if (windowHandle == IntPtr.Zero)
        return null;
      return Eto.Forms.Application.Instance?.Windows.FirstOrDefault(w => w.NativeHandle == windowHandle);
    }

    /// <summary>
    /// "major.minor.patch" of the running system, e.g. "14.2.1".
    /// </summary>
    public static string GetOperatingSystemVersion()
    {
      var version = NSProcessInfo.ProcessInfo.OperatingSystemVersion;
      return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.PatchVersion);
    }

    public static NSImage ToNSImage(Image image)
    {
      return View.ToNSImage(image);
    }

    /// <summary>
    /// Reads a colour archived in user defaults. False, with an empty colour, when the data holds none.
    /// </summary>
    public static bool TryGetColor(NSData data, out Color color)
    {
      var nscolor = data == null ? null : NSKeyedUnarchiver.UnarchiveObject(data) as NSColor;
      color = nscolor == null
        ? Color.Empty
        : Color.FromArgb(ToByte(nscolor.AlphaComponent), ToByte(nscolor.RedComponent), ToByte(nscolor.GreenComponent), ToByte(nscolor.BlueComponent));
      return nscolor != null;
    }

    static int ToByte(double component)
    {
      return (int)Math.Round(Math.Max(0, Math.Min(1, component)) * 255);
    }
  }
}
