// Stand-in for the host's UI helpers (Rhino.UI): localization gives the English text, the main Eto window is a plain
// form, help pages are only named.
using System;

namespace Rhino.UI
{
  public static partial class Localization
  {
    public static string LocalizeString(string english, int contextId) => english;
  }

  public static partial class RhinoEtoApp
  {
    static Eto.Forms.Window g_main_window;
    public static Eto.Forms.Window MainWindow => g_main_window ?? (g_main_window = new Eto.Forms.Form { Title = "Main window" });
  }

  public static class RhinoHelp
  {
    public static bool Show(string helpTopicLink)
    {
      RhinoApp.WriteLine("Help: {0}", helpTopicLink);
      return true;
    }
  }
}

namespace Rhino.UI.Runtime
{
  public abstract class PlatformServiceProvider
  {
    /// <summary>The host's platform services, set by the platform's start; without one, callers take their fallbacks.</summary>
    public static PlatformServiceProvider Service { get; set; }
    public abstract Eto.Forms.Window GetEtoWindow(IntPtr windowHandle);
  }
}
