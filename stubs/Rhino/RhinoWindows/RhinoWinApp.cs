// Stand-in for the host's Windows application object (RhinoWindows.RhinoWinApp): its main window is a plain form that
// owns the plug-ins' tool windows; the stand-in host never shows it.
using System.Windows.Forms;

namespace RhinoWindows
{
  public static class RhinoWinApp
  {
    static Form g_main_window;

    /// <summary>Stand-in only: the main window's handle once it is made, else zero.</summary>
    internal static System.IntPtr MainWindowHandle { get; private set; }

    public static IWin32Window MainWindow
    {
      get
      {
        if (g_main_window == null)
        {
          g_main_window = new Form { Text = "Main window", ShowInTaskbar = false };
          g_main_window.CreateControl();
          MainWindowHandle = g_main_window.Handle;
        }
        return g_main_window;
      }
    }
  }
}
