// Stand-in for the host's Windows application object (RhinoWindows.RhinoWinApp): its main window is a plain form that
// owns the plug-ins' tool windows; the stand-in host never shows it.
using System.Windows.Forms;

namespace RhinoWindows
{
  public static class RhinoWinApp
  {
    static Form g_main_window;

    public static IWin32Window MainWindow
    {
      get
      {
        if (g_main_window == null)
        {
          g_main_window = new Form { Text = "Main window", ShowInTaskbar = false };
          g_main_window.CreateControl();
        }
        return g_main_window;
      }
    }
  }
}
