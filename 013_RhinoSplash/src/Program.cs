/*
 * Drives a splash window through SplashController from Rhino's startup Skin overrides. It shows
 * the window at launch or as a help screen, updates its status text during the license check and
 * plug-in loading, and hides it based on the main window's state. When RhinoApp.Initialized fires,
 * it signals that loading is complete. Program.DebugTrace writes lines tagged with the thread id
 * to the trace listeners.
 */
using System;
using Rhino;
using Rhino.Runtime;

namespace RhinoSplash
{
  internal static class Program
  {
    public static void DebugTrace(string msg)
    {
      int thread_id = System.Threading.Thread.CurrentThread.ManagedThreadId;
      // Formats the managed thread id as two digits, so thread 7 gives "Splash thread 07 : msg"
      // and lines from different threads can be told apart.
      System.Diagnostics.Trace.WriteLine(string.Format("Splash thread {0:00} : {1}", thread_id, msg));
    }
  }

  public class RhinoSplashSkin : Skin
  {
    public RhinoSplashSkin()
    {
      // Subscribing in the constructor ties load completion to Rhino raising Initialized; the
      // handler is not removed in this code.
      RhinoApp.Initialized += RhinoApp_Initialized;
    }

    public static void ShowException(Exception ex, string message)
    {
      HostUtils.ExceptionReport(ex);
    }

    protected override void ShowSplash()
    {
      try
      {
        // false opens the startup splash rather than the help screen, and ShowView turns AutoHide
        // on for it.
        SplashController.ShowView(false);

        Program.DebugTrace("Skin.ShowSplash()");
      }
      catch (Exception ex)
      {
        ShowException(ex, "Skin.ShowSplash()");
      }

      Program.DebugTrace("Skin.ShowSplash() returning");
    }

    protected override void ShowHelp()
    {
      SplashController.ShowView(true);
    }

    protected override void OnLicenseCheckCompleted()
    {
      SplashController.SetStatusText(Rhino.UI.Localization.LocalizeString("Rhino is Starting...", 26));

      SplashController.UpdateLicensePane();

      Program.DebugTrace("RhinoSplashSkin.OnLicenseCheckComplete() calling BeginIsUpdateAvailable()");
      // The update check starts only after licensing completes, once the status text and license
      // pane are refreshed.
      SplashController.Data.BeginIsUpdateAvailable();
    }

    protected override void HideSplash()
    {
      try
      {
        // A splash opened as a help screen stays up; only the startup splash is hidden here.
        if (SplashController.SplashShowingAsHelp)
        {
          return;
        }

        Program.DebugTrace("Skin.HideSplash() called");

        IntPtr mainhwnd = RhinoApp.MainWindowHandle();
        if (mainhwnd != IntPtr.Zero)
        {
          // An invisible or a disabled main window each lead to HideView; if both hold, the second
          // call returns early because the first already cleared SplashForm.
          if (!UnsafeNativeMethods.IsWindowVisible(mainhwnd))
          {
            SplashController.HideView();
          }

          if (!UnsafeNativeMethods.IsWindowEnabled(mainhwnd))
          {
            SplashController.HideView();
          }
        }
      }
      catch (Exception ex)
      {
        ShowException(ex, "Skin.HideSplash()");
      }
    }

    private string m_load_format_string;
    private string LoadPlugInFormatString()
    {
      // The localized format is fetched once and cached; an empty result is looked up again on the
      // next call.
      if (string.IsNullOrEmpty(m_load_format_string))
      {
        m_load_format_string = Rhino.UI.Localization.LocalizeString("Rhino is loading plug-in: {0}", 27);
      }
      return m_load_format_string;
    }

    protected override void OnBeginLoadPlugIn(string description)
    {
      SplashController.SetStatusText(string.Format(LoadPlugInFormatString(), description));
    }

    protected override void OnEndLoadAtStartPlugIns()
    {
      // Once all load-at-start plug-ins are done, the status changes and the form is asked to go
      // topmost.
      SplashController.MakeTopmost(Rhino.UI.Localization.LocalizeString("Preparing Viewports...", 58));
    }

    private void RhinoApp_Initialized(object sender, EventArgs e)
    {
      try
      {
        Program.DebugTrace("Skin.RhinoApp_Initialized() called");
        // Setting RhinoIsInitialized runs the command queue before the form, if one exists, is
        // told that loading finished.
        SplashController.RhinoLoadComplete();
      }
      catch (Exception ex)
      {
        ShowException(ex, "Skin.RhinoApp_Initialized()");
      }
    }
  }
}
