// Stand-in for the host's build date and UI-thread members (Rhino.RhinoApp): no build date (the stand-in is a developer
// build), and running work on the host's UI thread, the thread that made the main window.
using System;
using System.Windows.Forms;

namespace Rhino
{
  public static partial class RhinoApp
  {
    /// <summary>DateTime.MinValue marks a developer build.</summary>
    public static DateTime BuildDate => DateTime.MinValue;

    /// <summary>Lets the host handle the window messages waiting on this thread.</summary>
    public static void Wait() => Application.DoEvents();

    /// <summary>Runs the method on the host's UI thread: at once when called there, else queued to it.</summary>
    public static void InvokeOnUiThread(Delegate method, params object[] args)
    {
      var main = (Control)RhinoWindows.RhinoWinApp.MainWindow;
      if (main.InvokeRequired)
        main.BeginInvoke(method, args);
      else
        method.DynamicInvoke(args);
    }
  }
}
