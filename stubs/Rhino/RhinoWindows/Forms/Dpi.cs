// Stand-in for the host's Windows DPI helpers (RhinoWindows.Forms.Dpi): the screen's DPI against 96.
using System;
using System.Drawing;

namespace RhinoWindows.Forms
{
  public static class Dpi
  {
    static int g_dpi;

    public static int ScreenDpi()
    {
      if (g_dpi == 0)
        using (var g = Graphics.FromHwnd(IntPtr.Zero))
          g_dpi = Math.Max(96, (int)g.DpiX);
      return g_dpi;
    }

    /// <summary>The scale in percent (100 at 96 DPI).</summary>
    public static int DpiScale() => ScreenDpi() * 100 / 96;
    public static bool DpiScaleIsOne() => DpiScale() == 100;
    public static int ScaleInt(int x) => x * DpiScale() / 100;
  }
}
