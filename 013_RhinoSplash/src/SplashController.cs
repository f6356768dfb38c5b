/*
 * Static owner of the single Splash form: it creates, shows and tears down the window, relays
 * status text and license updates to it, and marshals calls onto the form's thread through
 * Control.Invoke. SplashForm is the shared state; most members return quietly when it is null, and
 * clearing it marks the old form as closing. Flipping RhinoIsInitialized to true runs the
 * CommandScheduler queue. AutoHide, ChildDialogVisible, initialization and the template setting
 * together decide, through IsOkToHideView, whether the view may close.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace RhinoSplash
{
  static class SplashController
  {
    /// <summary>
    /// Taken only in HideView around the read-and-clear of SplashForm, so two concurrent HideView
    /// calls cannot both get the same form.
    /// </summary>
    static readonly object m_lock_target = new object();

    public static SplashData Data
    {
      get { return SplashData.Instance; }
    }

    public static CommandScheduler Commands
    {
      get { return CommandScheduler.Instance; }
    }

    public static bool ChildDialogVisible { get; set; }

    static bool m_rhino_is_initialized = false;
    static Splash _splash;

    static Splash SplashForm
    {
      get { return _splash; }
      set
      {
        // Only the change from a live form to null sets FormIsClosing; assigning null when already
        // null does nothing extra.
        if (value == null && _splash != null)
        {
          _splash.FormIsClosing = true;
          Program.DebugTrace("Splash is null");
        }
        _splash = value;
      }
    }

    public static bool RecentFileExists
    {
      get
      {
        var files = Rhino.ApplicationSettings.FileSettings.RecentlyOpenedFiles();
        bool rc = false;
        // True if any entry is non-blank; an empty list or all-blank paths give false.
        foreach (var filepath in files)
        {
          if (!string.IsNullOrWhiteSpace(filepath))
            rc = true;
        }
        return rc;
      }
    }

    public static bool IsOkToHideView
    {
      get
      {
        // Hiding needs AutoHide, completed initialization, no open child dialog and a non-blank
        // TemplateFile setting; a blank template alone keeps the splash up.
        if (AutoHide && RhinoIsInitialized)
        {
          if (ChildDialogVisible)
            return false;

          string template = Rhino.ApplicationSettings.FileSettings.TemplateFile;
          if (string.IsNullOrWhiteSpace(template))
          {
            return false;
          }

          return true;
        }
        return false;
      }
    }

    public static bool AutoHide { get; set; }

    public static string GetFileOnCommandLine()
    {
      var args = Environment.GetCommandLineArgs();
      // Index 0 is the executable path, so scanning starts at 1; arguments starting with / or -
      // are skipped, the first existing file wins, otherwise null.
      for (int i = 1; i < args.Length; i++)
      {
        string arg = args[i];
        if (!arg.StartsWith("/") && !arg.StartsWith("-") && System.IO.File.Exists(arg))
        {
          return arg;
        }
      }
      return null;
    }

    public static bool IsFileOnCommandLine()
    {
      return !String.IsNullOrEmpty(GetFileOnCommandLine());
    }

    public static void SetFileToOpen(string filename)
    {
      if (null == SplashForm)
        return;
      SplashForm.SetFileToOpen(filename);
    }

    public static void ViewInvoke(MethodInvoker invoker)
    {
      Program.DebugTrace("ViewInvoke() Checking if SplashForm == null");
      if (null == SplashForm)
      {
        return;
      }
      Program.DebugTrace("ViewInvoke() Checking if SplashForm IsHandleCreated");
      // Invoke needs a window handle; without one the delegate is dropped without running.
      if (!SplashForm.IsHandleCreated)
        return;

      try
      {
        Program.DebugTrace("ViewInvoke() calling SplashForm.Invoke()");
        // Invoke blocks until the delegate has run on the form's thread;
        // InvalidAsynchronousStateException, raised when that thread is gone, is logged and
        // swallowed.
        SplashForm.Invoke(invoker);
        Program.DebugTrace("ViewInvoke() Invoke Complete");

      }
      catch (InvalidAsynchronousStateException)
      {
        Program.DebugTrace("Caught InvalidAsynchronousStateException");
      }
    }

    public static void DisableSplash()
    {
      if (null == SplashForm)
        return;

      ViewInvoke(SplashForm.DisableMainBodyPanel);
    }

    public static void EnableSplash()
    {
      if (null == SplashForm)
        return;

      ViewInvoke(SplashForm.EnableMainBodyPanel);
    }

    public static void SetStatusText(string text)
    {
      if (SplashForm != null)
      {
        SplashForm.SetStatusText(text);
      }
    }

    public static void MakeTopmost(string statusText)
    {
      if (SplashForm != null)
      {
        SplashForm.MakeTopmost(statusText);
      }
    }

    public static void RhinoLoadComplete()
    {
      RhinoIsInitialized = true;
      Program.DebugTrace("SplashController.RhinoLoadComplete() called");
      if (SplashForm != null)
      {
        SplashForm.RhinoLoadComplete();
      }
    }

    public static void ShowFileOpenDialog()
    {
      // While this is true, IsOkToHideView returns false and ShowView ignores help requests.
      ChildDialogVisible = true;
      // create a System.Windows.Forms.OpenFileDialog
      // with filter for this version of Rhino
      var types = SplashData.GetSupportedFileTypes();
      var dlg = new OpenFileDialog();
      StringBuilder filter = new StringBuilder();
      // Entries are joined with |, so two entries A and B give "A|B"; a null list yields an empty
      // filter.
      if (types != null)
      {
        foreach (var item in types)
        {
          if (filter.Length > 0)
            filter.Append("|");
          filter.Append(item);
        }
      }
      dlg.Filter = filter.ToString();
      if (DialogResult.OK == dlg.ShowDialog(SplashForm))
      {
        Commands.OpenFile(dlg.FileName);
      }
      IntPtr mainhwnd = Rhino.RhinoApp.MainWindowHandle();
      if (mainhwnd != IntPtr.Zero)
      {
        // Re-enables Rhino's main window once the modal dialog has closed.
        UnsafeNativeMethods.EnableWindow(mainhwnd, true);
      }
      ChildDialogVisible = false;
    }

    public static void UpdateLicensePane()
    {
      if (null == SplashForm)
        return;
      SplashForm.RefreshLicenseDetailsPane();
      SplashForm.InitializeLicensePane();
    }

    public static void DestroyView()
    {
      // Drops the reference without closing the form; the setter marks the old form as closing.
      SplashForm = null;
    }

    private static void SafeShowView(bool asHelpScreen)
    {
      if (null == SplashForm)
      {
        // A new form is topmost only while Rhino is still initializing.
        SplashForm = new Splash()
        {
          TopMost = !SplashController.RhinoIsInitialized
        };
        SplashForm.InitializeView();
      }
      SplashForm.ShowingAsHelp = asHelpScreen;
      if (asHelpScreen)
      {
        Program.DebugTrace("-- Showing Help UI --");
        // Modal over Rhino's main window, so this returns only after the help screen closes.
        SplashForm.ShowDialog(RhinoWindows.RhinoWinApp.MainWindow);
        return;
      }

      // ShowDialog throws on an already visible form, hence the check.
      if (!SplashForm.Visible)
        SplashForm.ShowDialog();
    }

    public static void ShowView(bool asHelpScreen)
    {
      // The startup splash auto-hides; a help screen does not.
      AutoHide = !asHelpScreen;

      // Asking for help while a form exists closes it first so a fresh one is built, unless a
      // child dialog is open, in which case nothing happens.
      if (asHelpScreen && SplashForm != null)
      {
        if (ChildDialogVisible)
          return;

        HideView();
      }

      if (SplashForm == null)
      {
        Program.DebugTrace("SplashController::SplashForm.ShowView() SplashForm == null");
        SafeShowView(asHelpScreen);
        return;
      }

      // Without a handle there is no thread to marshal to, so the form is shown on the calling
      // thread.
      if (!SplashForm.IsHandleCreated)
      {
        Program.DebugTrace("SplashController::SplashForm.ShowView() SplashForm != null; IsHandleCreated == false");
        SafeShowView(asHelpScreen);
        return;
      }

      ViewInvoke(() => SafeShowView(asHelpScreen));
    }

    public static bool SplashShowingAsHelp
    {
      get
      {
        return SplashForm != null && SplashForm.ShowingAsHelp;
      }
    }

    public static void HideView()
    {
      Program.DebugTrace("SplashController.HideView() starting");
      try
      {
        Splash existing;

        // Reading and clearing under the lock hands the form to one caller; a form with no handle
        // is forgotten but not closed.
        lock (m_lock_target)
        {
          existing = SplashForm;
          SplashForm = null;

          if (existing != null && !existing.IsHandleCreated)
          {
            existing = null;
          }
        }

        if (existing == null)
          return;

        // Hide and Close run on the form's thread; an InvalidOperationException here is reported
        // to Rhino and not rethrown.
        existing.Invoke(new MethodInvoker(
          delegate
          {
            Program.DebugTrace("SplashController.HideView() MethodInvoker starting");
            if (existing != null)
            {
              Program.DebugTrace("SplashController.HideView() MethodInvoker calling Splash.Hide()");
              existing.Hide();
              Program.DebugTrace("SplashController.HideView() MethodInvoker calling Splash.Close()");
              existing.Close();
            }
            Program.DebugTrace("SplashController.HideView() MethodInvoker complete");
          }));

      }
      catch (InvalidOperationException ex)
      {
        Program.DebugTrace("SplashController.HideView() exception caught: " + ex.Message);
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      Program.DebugTrace("SplashController.HideView() ending");
    }

    public static void SetActiveTab(Tabs activeTab)
    {
      // Requires a live SplashForm; there is no null check here.
      SplashForm.SetActiveTab(activeTab);
    }

    public static bool RhinoIsInitialized
    {
      get { return m_rhino_is_initialized; }
      set
      {
        // Only a change of value acts, so the queue runs on the false-to-true transition and a
        // repeated true does nothing.
        if (value != m_rhino_is_initialized)
        {
          m_rhino_is_initialized = value;
          if (m_rhino_is_initialized && Commands != null)
          {
            Commands.ExecuteCommandQueue();
          }
        }
      }
    }
  }
}
