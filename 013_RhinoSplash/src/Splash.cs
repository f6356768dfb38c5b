/*
 * Runs a borderless, initially transparent startup window that fades in, shows news, tips,
 * templates, recent files and license details, and fades out once the host application is
 * initialized or its main window becomes disabled. Two timers drive its life: the autohide timer
 * polls the main window and starts the fade-out, and the fade timer steps Opacity while
 * re-stacking the splash against the main window on every tick. A custom WndProc, switched on
 * after load, keeps the splash's z-order tied to the main window. The public updaters marshal
 * themselves onto the UI thread with Invoke and do nothing once FormIsClosing is true.
 * SplashController supplies the data, commands and startup state, and its Data and Commands must
 * exist before InitializeView is called.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Resources;
using System.Threading.Tasks;
using System.Globalization;
using System.Diagnostics;

using Rhino;
using Rhino.UI;
using RhinoSplash.Properties;
using RhinoWindows.Forms;
using RhinoWindows.WindowsLocalization;

namespace RhinoSplash 
{
  /// <summary>
  /// Sealed WinForms form; its visibility and stacking are controlled through Opacity, TopMost and
  /// direct SetWindowPos calls rather than Show and Hide.
  /// </summary>
  sealed class Splash : Form
  {
    /// <summary>
    /// Polling period in milliseconds while the host is still starting; it drops to the next value
    /// once RhinoIsInitialized is true.
    /// </summary>
    const int AUTOHIDE_TIMER_INTERVAL = 2000;
    const int AUTOHIDE_TIMER_INTERVAL_AFTER_INITINSTANCE = 200;
    const int FADE_TIMER_INTERVAL = 50;
    /// <summary>
    /// Fade durations are in milliseconds and are divided by the fade timer interval to get the
    /// per-tick opacity step.
    /// </summary>
    const double FADEOUT_DURATION = 500;
    const double FADEIN_DURATION = 300;

    /// <summary>
    /// Created in the constructor and owned by components, so Dispose also disposes it; its Tick
    /// handler is attached in Splash_Load.
    /// </summary>
    readonly Timer m_fade_timer;

    /// <summary>
    /// When true, the marshalled UI updaters and TurnOnWndProc return without touching controls.
    /// </summary>
    internal bool FormIsClosing;
    Timer m_autohide_timer;
    /// <summary>
    /// Direction of the current fade: true raises Opacity toward 1, false lowers it toward 0.
    /// </summary>
    bool m_fading_in;
    /// <summary>
    /// Set once a serial number has been read, after which RefreshLicenseDetailsPane returns at
    /// once.
    /// </summary>
    bool m_b_license_is_initialized;
    System.Drawing.Bitmap ImgBtnClose { get; }
    System.Drawing.Bitmap ImgBtnCloseHot { get; }

    static Color DimTextColor
    {
      get { return System.Drawing.Color.DarkGray; }
    }

    public bool ShowingAsHelp { get; set; }
    bool UseCustomWndProc { get; set; }
    /// <summary>
    /// Copy of the window handle kept so code can test for a live handle without reading Handle,
    /// which would create one; it is zero before creation and after destruction.
    /// </summary>
    IntPtr m_safe_handle = IntPtr.Zero;

    /// <summary>
    /// Loads the two close-button icons at a DPI-scaled 20 pixels and pins the button to the
    /// top-right corner of the form.
    /// </summary>
    public Splash()
    {
      FormUtilities.Initialize(this);
      InitializeComponent();
      m_fade_timer = new Timer(components);

      System.Reflection.Assembly assembly = this.GetType().Assembly;

      var img_size = Dpi.ScaleInt(20);
      ImgBtnClose = DrawingUtilities.LoadBitmapWithScaleDown("RhinoSplash.Resources.splash_close.ico", img_size, assembly);
      ImgBtnCloseHot = DrawingUtilities.LoadBitmapWithScaleDown("RhinoSplash.Resources.splash_close_mouseover.ico", img_size, assembly);
      m_btnClose.BackgroundImage = ImgBtnClose;
      m_btnClose.Size = new Size(ImgBtnClose.Height, ImgBtnClose.Width);
      m_btnClose.Top = 0;
      m_btnClose.Left = this.Width - m_btnClose.Width;
    }

    /// <summary>
    /// Records the handle as soon as it exists so PushOnTopOfMainFrame and WndProc can use it.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      m_safe_handle = this.Handle;
    }

    /// <summary>
    /// Clears the copy before the base handling so no later z-order call targets a dead handle.
    /// </summary>
    protected override void OnHandleDestroyed(EventArgs e)
    {
      m_safe_handle = IntPtr.Zero;
      base.OnHandleDestroyed(e);
    }

    /// <summary>
    /// Stops both timers so no tick fires against a form that is closing.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      if (m_autohide_timer != null)
        m_autohide_timer.Stop();
      if (m_fade_timer != null)
        m_fade_timer.Stop();
      base.OnClosing(e);
    }

    /// <summary>
    /// Only acts after UseCustomWndProc is turned on, while a handle exists, and when the form is
    /// neither shown as help nor topmost; every message still reaches base.WndProc afterwards.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      if (UseCustomWndProc && m_safe_handle != IntPtr.Zero && m.Msg == 0x46 && !ShowingAsHelp && !TopMost)
      {
        var app_hwnd = RhinoApp.MainWindowHandle();
        if (app_hwnd != IntPtr.Zero)
        {
          // The message parameter is read as a WINDOWPOS, edited in place and written back, so the
          // stacking the system applies is the altered one.
          var winpos = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));
          if ((winpos.flags & 4) == 0)
          {
            // The insertion target is taken from the main window with GetWindow argument 3; it is
            // written only when it differs from the splash itself, because inserting a window
            // after itself makes no sense.
            var hWndInsertAfter = UnsafeNativeMethods.GetWindow(app_hwnd, 3);
            if (hWndInsertAfter != m_safe_handle)
            {
              winpos.hwndInsertAfter = hWndInsertAfter;
              Marshal.StructureToPtr(winpos, m.LParam, true);
            }
          }
        }
      }
      base.WndProc(ref m);
    }

    /// <summary>
    /// Called from both timer ticks; it does nothing as help, before the host is initialized, or
    /// without a handle, and hides the view outright if the main window is disabled.
    /// </summary>
    void PushOnTopOfMainFrame()
    {
      if (ShowingAsHelp || !SplashController.RhinoIsInitialized || m_safe_handle == IntPtr.Zero)
        return;

      var app_hwnd = RhinoApp.MainWindowHandle();
      if (app_hwnd == IntPtr.Zero)
        return;

      if (!UnsafeNativeMethods.IsWindowEnabled(app_hwnd))
      {
        // main window is disabled, we can safely hide the view
        SplashController.HideView();
        return;
      }

      // A topmost splash is first dropped out of the topmost band and the main window is placed
      // behind it, unless a child dialog is up, in which case the whole step is skipped.
      if (TopMost)
      {
        if (SplashController.ChildDialogVisible)
          return;

        // The TopMost property is only changed on the UI thread; the SetWindowPos calls below work
        // from any thread.
        if (!InvokeRequired)
          TopMost = false;

        UnsafeNativeMethods.SetWindowPos(m_safe_handle, new IntPtr(-2), 0, 0, 0, 0, 0x001B);
        UnsafeNativeMethods.SetWindowPos(app_hwnd, m_safe_handle, 0, 0, 0, 0, 0x001B);
      }

      // If the window GetWindow reports for the main window is not the splash, the splash is moved
      // there, and a visible child dialog, located the same way from the splash, is moved along so
      // it stays directly after it.
      var parent_hwnd = UnsafeNativeMethods.GetWindow(app_hwnd, 3);
      if (parent_hwnd != m_safe_handle)
      {
        IntPtr child_hwnd = IntPtr.Zero;
        if (SplashController.ChildDialogVisible)
          child_hwnd = UnsafeNativeMethods.GetWindow(m_safe_handle, 3);
        UnsafeNativeMethods.SetWindowPos(m_safe_handle, parent_hwnd, 0, 0, 0, 0, 0x001B);
        if (child_hwnd != IntPtr.Zero)
          UnsafeNativeMethods.SetWindowPos(child_hwnd, m_safe_handle, 0, 0, 0, 0, 0x001B);
      }
      // Queued on the UI thread rather than called directly so the custom WndProc starts only
      // after the main window has shown.
      RhinoApp.InvokeOnUiThread(new Action(TurnOnWndProc));
    }

    void TurnOnWndProc()
    {
      if (FormIsClosing)
        return;
      // wait for main window to finish showing
      RhinoApp.Wait();

      // Now that the main window is visible, turn on the custom WndProc.
      UseCustomWndProc = true;
    }

    /// <summary>
    /// Hover swaps between the two icons loaded in the constructor.
    /// </summary>
    void m_btnClose_MouseEnter(object sender, EventArgs e)
    {
      m_btnClose.BackgroundImage = ImgBtnCloseHot;
    }

    void m_btnClose_MouseLeave(object sender, EventArgs e)
    {
      m_btnClose.BackgroundImage = ImgBtnClose;
    }

    public void SetActiveTab(Tabs activeTab)
    {
      m_TabPanel.ActiveTab = activeTab;
    }

    /// <summary>
    /// Picks the resource whose name starts with the given name, case-insensitively, and whose "@"
    /// suffix is the smallest size not below the current DPI scale; keys without a suffix count as
    /// size 100.
    /// </summary>
    static Image LoadDpiAwareImage(string name)
    {
      int dpi_scale = Dpi.DpiScale();

      var rm = new ResourceManager("RhinoSplash.Properties.Resources", typeof(Splash).Assembly);

      var resourceSet = rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

      string candidate_key = null;
      int candidate_key_size = 0;

      // Example with scale 150 and keys RhinoWipLogo@100, RhinoWipLogo@150 and RhinoWipLogo@200:
      // the first is too small, 150 is kept, and 200 loses because it is larger, so
      // RhinoWipLogo@150 is returned.
      string lower_name = name.ToLowerInvariant();

      foreach (System.Collections.DictionaryEntry entry in resourceSet)
      {
        string key = (string)entry.Key;

        string baseName = "";
        int size = 100;

        var parts = key.Split(new[] { '@' });

        if (parts.Length >= 1)
          baseName = parts[0];
        if (parts.Length >= 2)
          int.TryParse(parts[1], out size);

        // Prefix matching means longer names that begin with the requested name also qualify.
        if (baseName.ToLowerInvariant().StartsWith(lower_name) && size >= dpi_scale)
        {
          // we found one
          if (size < candidate_key_size || candidate_key_size == 0)
          {
            candidate_key_size = size;
            candidate_key = key;
          }
        }
      }

      // Null means nothing met the scale, and the caller then keeps the image already in the
      // picture box.
      if (candidate_key != null)
        return (Image)Resources.ResourceManager.GetObject(candidate_key);

      return null;
    }

    /// <summary>
    /// Sets up position, feeds, fonts, event subscriptions and timers, then chooses the starting
    /// tab; it runs once when the form first loads.
    /// </summary>
    void Splash_Load(object sender, EventArgs e)
    {
      Trace.WriteLine("Splash_Load() - setting initial position");
      SetInitialPosition();

      // The feed tasks are handed over unawaited, so the RSS views receive the tasks while they
      // are still running.
      Task<List<LinkData>> get_news_task = SplashController.Data.GetNewsItemsAsync();
      m_RssNews.SetRssData(get_news_task);

      Task<List<LinkData>> get_tips_task = SplashController.Data.GetTipsItemsAsync();
      m_RssTips.SetRssData(get_tips_task);

      // Fonts
      labelNews.Font = Rhino.UI.Fonts.BoldHeadingFont;
      labelTips.Font = Rhino.UI.Fonts.BoldHeadingFont;
      label_copyright.Font = Rhino.UI.Fonts.SmallFont;
      labelRhinoIsStarting.Font = Rhino.UI.Fonts.NormalFont;
      label5.Font = Rhino.UI.Fonts.NormalFont;
      m_txtLicenseInfo.Font = Rhino.UI.Fonts.SmallFont;

      var image = LoadDpiAwareImage("RhinoWipLogo");
      if (image != null)
        logo_image.Image = image;

      this.LocalizeForm();
      label_copyright.Text = label_copyright.Text.Replace("[YEAR]", 2019.ToString());

      // listen for any updates from Data
      SplashController.Data.UpdateIsAvailable += ShowUpdateAvailableUserInterface;
      // listen for any commands (such as opening new files)
      SplashController.Commands.RhinoCommandEnqueued += SplashController.DisableSplash;

      // With a file on the command line, its thumbnail is set before the body is disabled, because
      // DisableMainBodyPanel only shows the wait panel when that thumbnail already has a filename.
      if (!ShowingAsHelp && SplashController.IsFileOnCommandLine())
      {
        SetFileToOpen(SplashController.GetFileOnCommandLine());
        DisableMainBodyPanel();
        SplashController.Commands.ScheduleCloseSplash();
      }
      else
      {
        EnableMainBodyPanel();
      }


      // If showing as a status bar panel, we do not need timers
      if (!ShowingAsHelp)
      {
        // In help mode no autohide timer exists, so the window never fades out on its own; every
        // later use of the field checks for null or help mode.
        m_autohide_timer = new Timer(components)
        {
          Interval = AUTOHIDE_TIMER_INTERVAL
        };
        m_autohide_timer.Tick += AutohideTimerTick;
      }
      m_fade_timer.Tick += FadeTimerTick;
      m_fade_timer.Interval = FADE_TIMER_INTERVAL;


      // The startup progress bar and status text are meaningless when the form is reopened as
      // help.
      progressBar2.Visible = !ShowingAsHelp;
      labelRhinoIsStarting.Visible = !ShowingAsHelp;

      m_TabPanel.TabActivated += TabActivated;
      m_TabPanel.TabDeactivated += TabDeactivated;


      // Stretches the body panel from its top edge to the bottom of the form.
      MainBodyPanel.Height = Height - MainBodyPanel.Top;

      m_TemplatePanel.TemplateList.LinkClicked += TemplateList_LinkClicked;

      // Evaluation builds, or expiring non-beta licenses with fewer than 90 days left, open on the
      // License tab; RefreshLicenseDetailsPane repeats the same test once license data arrives.
      if (RhinoApp.InstallationType == Rhino.ApplicationSettings.Installation.Evaluation
        || RhinoApp.InstallationType == Rhino.ApplicationSettings.Installation.EvaluationTimed
        || (RhinoApp.LicenseExpires &&
           RhinoApp.InstallationType != Rhino.ApplicationSettings.Installation.Beta &&
           RhinoApp.DaysUntilExpiration < 90))
      {
        // Make the license page the active tab.
        SetActiveTab(Tabs.License);
      }
      else
      {
        // Otherwise Recent is shown only if a recent file exists, falling back to New.
        SetActiveTab(SplashController.RecentFileExists ? Tabs.Recent : Tabs.New);
      }
    }

    /// <summary>
    /// Centers the form on the working area of the screen that holds the main window's saved
    /// position, or falls back to the system's screen centering when no saved position is returned.
    /// </summary>
    private void SetInitialPosition()
    {
      System.Drawing.Rectangle rect;
      if (Rhino.ApplicationSettings.AppearanceSettings.InitialMainWindowPosition(out rect))
      {
        var bounds = Screen.GetWorkingArea(rect);
        StartPosition = FormStartPosition.Manual;
        // Example: a working area at x 0 and 1920 wide with an 800 wide form gives x equal to
        // (1920 minus 800) divided by 2, which is 560.
        System.Drawing.Point location = new System.Drawing.Point(bounds.Location.X + (bounds.Width - this.Width) / 2, bounds.Location.Y + (bounds.Height - this.Height) / 2);
        this.Location = location;
      }
      else
      {
        StartPosition = FormStartPosition.CenterScreen;
      }
    }

    /// <summary>
    /// Every 50 ms tick re-stacks the window, then moves Opacity one step toward its target; the
    /// timer stops at either end.
    /// </summary>
    void FadeTimerTick(object sender, EventArgs e)
    {
      PushOnTopOfMainFrame();
      // During fade-out the form drops topmost once the host is initialized, and holds at 0.99
      // while the cursor is over it, so a hovering user keeps it visible.
      if (!m_fading_in)
      {
        if (TopMost && SplashController.RhinoIsInitialized)
          TopMost = false;
        // Make sure the user does not have the mouse over the window before fading out.
        // This will prevent the window from fading-out if the user is interacting with it.
        // However, a click anywhere or a document load will force it out.
        var cursor_pos = Cursor.Position;
        if (DesktopBounds.Contains(cursor_pos))
        {
          Opacity = 0.99;
          return;
        }
      }

      // A visible child dialog freezes the fade in either direction at 0.99.
      if (SplashController.ChildDialogVisible)
      {
        Opacity = 0.99;
        return;
      }

      double opacity = Opacity;

      // Near full opacity during fade-in, the topmost state is released so the splash stops
      // covering other windows.
      if (m_fading_in && opacity > 0.9)
        TopMost = false;

      // Calculate the change in opacity over the duration
      double timer_iterations_in_the_fade = (m_fading_in ? FADEIN_DURATION : FADEOUT_DURATION) / m_fade_timer.Interval;
      // Fade-in takes 300 divided by 50, which is 6 ticks, so the step is one sixth, about 0.167;
      // fade-out takes 500 divided by 50, which is 10 ticks, so the step is minus 0.1.
      double valueToAddFromOpacityPerTimerFire = m_fading_in ? 1 / timer_iterations_in_the_fade : -1 / timer_iterations_in_the_fade;

      opacity += valueToAddFromOpacityPerTimerFire;
      if (opacity <= 0)
        opacity = 0;
      if (opacity >= 1)
        opacity = 1;

      Opacity = opacity;

      // Reaching zero ends the fade and hands the window to the controller to hide.
      if (opacity < 0.0001)
      {
        Program.DebugTrace("Opacity of 0 reached");
        m_fade_timer.Stop();
        SplashController.HideView();
      }

      // Reaching full opacity ends the fade-in and shows the usage-statistics dialog modally over
      // the splash if it has not been shown before.
      if (opacity > 0.9999)
      {
        m_fade_timer.Stop();

        var dlg = new UsageStatsEnabledDialog();
        if (!dlg.HasBeenShown)
          dlg.ShowDialog(this);
      }
    }

    /// <summary>
    /// Polls every 2000 ms until the host is initialized, then every 200 ms; each later tick calls
    /// BeginFade, so a fade-in still in progress is switched to fade-out.
    /// </summary>
    void AutohideTimerTick(object sender, EventArgs e)
    {
      PushOnTopOfMainFrame();

      // Just to be safe...
      IntPtr hWnd = RhinoApp.MainWindowHandle();
      if (hWnd == IntPtr.Zero)
        return;

      // Check for when the opengl preview loads
      // We can't use Rhino.RhinoApp.LoadSequenceCompleted
      // event, so just watch for EnableWindow(hWnd, false)
      if (!UnsafeNativeMethods.IsWindowEnabled(hWnd))
      {
        m_autohide_timer.Stop();
        SplashController.HideView();
        return;
      }

      // Before initialization the only way out is the disabled-main-window case above.
      if (!SplashController.RhinoIsInitialized)
        return;

      m_autohide_timer.Interval = AUTOHIDE_TIMER_INTERVAL_AFTER_INITINSTANCE;
      if (!ShowingAsHelp && !SplashController.ChildDialogVisible)
        BeginFade();
    }

    /// <summary>
    /// The designer already sets Opacity to 0; it is set again here before the fade-in starts so
    /// the window cannot flash at full opacity.
    /// </summary>
    void Splash_Shown(object sender, EventArgs e)
    {
      if (!ShowingAsHelp)
      {
        if (m_autohide_timer != null)
          m_autohide_timer.Start();
      }
      Opacity = 0; // opacity should start out 0 until fading in starts
      m_fading_in = true;
      m_fade_timer.Start();
    }

    /// <summary>
    /// Draws a one-pixel border; width and height are reduced by one because DrawRectangle covers
    /// width plus one pixels.
    /// </summary>
    void Splash_Paint(object sender, PaintEventArgs e)
    {
      Rectangle r = ClientRectangle;
      r.Width -= 1;
      r.Height -= 1;
      e.Graphics.DrawRectangle(new Pen(UiColors.Border, 1), r);
    }

    /// <summary>
    /// Losing activation starts a fade-out, but only when the controller allows hiding and not in
    /// help mode.
    /// </summary>
    void Splash_Deactivate(object sender, EventArgs e)
    {
      if (!ShowingAsHelp && SplashController.IsOkToHideView)
        BeginFade();
    }

    void TemplateList_LinkClicked(object sender, LinkClickedEventArgs e)
    {
      Program.DebugTrace("View.Splash.TemplateList_LinkClicked() called");
      SplashController.Commands.OpenTemplateFile(e.Url);
    }

    /// <summary>
    /// Each known tab hides its own panel; any other tab value, including None, throws.
    /// </summary>
    void TabDeactivated(object sender, TabDeactivatedEventArgs e)
    {
      if (e.tab == Tabs.New)
      {
        m_TemplatePanel.Visible = false;
        return;
      }
      if (e.tab == Tabs.Recent)
      {
        m_ThumbnailView.Visible = false;
        return;
      }
      if (e.tab == Tabs.License)
      {
        m_LicensePanel.Visible = false;
        return;
      }
      throw new Exception("Unexpected tab: " + e.tab);
    }

    /// <summary>
    /// The recent-files view is built and filled only the first time its tab is activated, and is
    /// simply shown again afterwards.
    /// </summary>
    void TabActivated(object sender, TabActivatedEventArgs e)
    {
      Program.DebugTrace("TabActivated()");
      if (e.tab == Tabs.New)
      {
        m_TemplatePanel.Visible = true;
      }
      if (e.tab == Tabs.License)
      {
        m_LicensePanel.Visible = true;
      }
      if (e.tab == Tabs.Recent)
      {
        if (!m_ThumbnailView.Constructed)
        {
          m_ThumbnailView.Construct();
          ShowRecentFileList();
        }
        m_ThumbnailView.Visible = true;
      }
    }

    void Splash_FormClosed(object sender, FormClosedEventArgs e)
    {
      Program.DebugTrace("View.Splash.Splash_FormClosed called");
      SplashController.DestroyView();
    }

    /// <summary>
    /// Only Alt+O is handled, opening the file dialog; every other key returns without effect.
    /// </summary>
    void Splash_KeyDown(object sender, KeyEventArgs e)
    {
      Program.DebugTrace("View.Splash.Splash_KeyDown() called");
      if (!e.Alt)
        return;
      switch (e.KeyCode)
      {
        case Keys.O:
          SplashController.Commands.ShowOpenDialog();
          break;
      }
    }

    /// <summary>
    /// Update notifications can arrive off the UI thread, so the slide-in is marshalled with Invoke
    /// when needed.
    /// </summary>
    void ShowUpdateAvailableUserInterface()
    {
      Program.DebugTrace("View.Splash.Data_UpdateIsAvailable() called");

      if (InvokeRequired)
        Invoke(new MethodInvoker(m_panel_UpdateAvailable.SlideIn));
      else
        m_panel_UpdateAvailable.SlideIn();
    }

    /// <summary>
    /// Re-enters itself on the UI thread when called from elsewhere; the closing check comes first
    /// so no Invoke is attempted on a closing form.
    /// </summary>
    public void DisableMainBodyPanel()
    {
      if (FormIsClosing)
        return;
      Program.DebugTrace("View.Splash.DisableMainBodyPanel() called");
      if (InvokeRequired)
      {
        Program.DebugTrace("View.Splash.DisableMainBodyPanel() invoking self");
        Invoke(new Action(DisableMainBodyPanel));
        return;
      }
      else
      {
        // The wait panel appears only before initialization and only when SetFileToOpen has given
        // the opening thumbnail a filename.
        MainBodyPanel.Enabled = false;
        // Bring up the waiting panel before Rhino finishes opening - 
        // this will make it so the translucent thumbnail box is not
        // visible if the user chooses a thumbnail
        if (!SplashController.RhinoIsInitialized)
          if (!string.IsNullOrEmpty(m_opening_thumbnail?.Filename))
            // The thumbnail exists, transition to show that the document
            // is loading.
          {
            WaitPanel.Visible = true;
            WaitPanel.TabIndex = 1000;
          }
      }
      Program.DebugTrace("View.Splash.DisableMainBodyPanel() returning");
    }

    /// <summary>
    /// Re-enables the body and hides the wait panel, marshalling itself the same way
    /// DisableMainBodyPanel does.
    /// </summary>
    public void EnableMainBodyPanel()
    {
      if (FormIsClosing)
        return;
      Program.DebugTrace("View.Splash.EnableMainBodyPanel() called");
      if (InvokeRequired)
      {
        Program.DebugTrace("View.Splash.EnableMainBodyPanel() invoking self");
        Invoke(new Action(EnableMainBodyPanel));
        return;
      }
      else
      {
        MainBodyPanel.Enabled = true;
        WaitPanel.Visible = false;
      }
      Program.DebugTrace("View.Splash.EnableMainBodyPanel() returning");
    }

    /// <summary>
    /// Called when the host finishes loading; it turns on the custom WndProc directly because the
    /// main window is already up.
    /// </summary>
    public void RhinoLoadComplete()
    {

      if (!ShowingAsHelp)
      {
        if (m_safe_handle != IntPtr.Zero)
        {
          UseCustomWndProc = true;
          IntPtr app_hwnd = RhinoApp.MainWindowHandle();
          // A disabled main window with no child dialog means something modal has taken over, so
          // the view is hidden and the status controls are left unchanged.
          if (!SplashController.ChildDialogVisible && app_hwnd != IntPtr.Zero && !UnsafeNativeMethods.IsWindowEnabled(app_hwnd))
          {
            SplashController.HideView();
            return;
          }
        }
      }

      if (InvokeRequired)
        Invoke(new Action(RhinoLoadCompleteHelper));
      else
      {
        if (FormIsClosing)
          return;
        RhinoLoadCompleteHelper();
      }
    }

    /// <summary>
    /// Hides the startup progress bar and status label on the UI thread.
    /// </summary>
    private void RhinoLoadCompleteHelper()
    {
      if (FormIsClosing)
        return;
      progressBar2.Visible = false;
      labelRhinoIsStarting.Visible = false;
    }

    private void m_txtLicenseInfo_MouseEnter(object sender, EventArgs e)
    {
      m_txtLicenseInfo.ForeColor = Color.Black;
    }

    private void m_txtLicenseInfo_MouseLeave(object sender, EventArgs e)
    {
      m_txtLicenseInfo.ForeColor = DimTextColor;
    }

    private void m_btnClose_Click(object sender, EventArgs e)
    {
      Close();
      SplashController.DestroyView();
    }

    private void m_panel_UpdateAvailable_UpdateAvailable()
    {
      Program.DebugTrace("View.Splash.m_panel_UpdateAvailable_UpdateAvailable() called");
      SplashController.Commands.InstallUpdatesAndRestart();
    }

    /// <summary>
    /// Every paint retries the license summary until a serial number has been read, then the call
    /// returns at once.
    /// </summary>
    private void MainBodyPanel_Paint(object sender, PaintEventArgs e)
    {
      RefreshLicenseDetailsPane();
      Rectangle outerBorderRectangle = MainBodyPanel.ClientRectangle;
      // The border is drawn one pixel inside the panel on every side.
      outerBorderRectangle.Offset(1, 1);
      outerBorderRectangle.Width -= 2;
      outerBorderRectangle.Height -= 2;
      var outer = Color.DarkGray;
      e.Graphics.DrawRectangle(new Pen(outer, 1), outerBorderRectangle);
    }

    /// <summary>
    /// Throws unless the controller's Data and Commands already exist, then links the update
    /// panel's request to install-and-restart.
    /// </summary>
    public void InitializeView()
    {
      // Connect the model to the view
      if (SplashController.Data == null)
        throw new Exception("SplashController.Data must be initialized prior to initializing the View");
      if (SplashController.Commands == null)
        throw new Exception("SplashController.Commands must be initialized prior to initializing the View");
      m_panel_UpdateAvailable.UpdateAvailable += m_panel_UpdateAvailable_UpdateAvailable;
    }

    /// <summary>
    /// Does nothing when the form is already transparent, so a hidden splash is not faded again.
    /// </summary>
    void BeginFade()
    {
      if (Opacity < 0.0001)
        return;
      m_fading_in = false;
      m_fade_timer.Start();
    }

    /// <summary>
    /// Lets the splash appear without taking focus from the main window.
    /// </summary>
    protected override bool ShowWithoutActivation
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The closing check runs only on the marshalled path; a direct call on the UI thread sets the
    /// text unconditionally.
    /// </summary>
    public void SetStatusText(string text)
    {
      if (InvokeRequired)
        Invoke(new MethodInvoker(() =>
        {
          if (FormIsClosing)
            return;
          labelRhinoIsStarting.Text = text;
        } ));
      else
        labelRhinoIsStarting.Text = text;
    }

    /// <summary>
    /// Makes the form topmost and updates the status text in one UI-thread step.
    /// </summary>
    public void MakeTopmost(string statusText)
    {
      if (InvokeRequired)
        Invoke(new MethodInvoker(() =>
        {
          if (FormIsClosing)
            return;
          TopMost = true;
          labelRhinoIsStarting.Text = statusText;
        } ));
      else
      {
        TopMost = true;
        labelRhinoIsStarting.Text = statusText;
      }
    }

    /// <summary>
    /// Loads the controller's recent-file list into the thumbnail view and forces a repaint.
    /// </summary>
    void ShowRecentFileList()
    {
      m_ThumbnailView.SetFiles(SplashController.Data.RecentFiles);
      m_ThumbnailView.Invalidate();
    }

    /// <summary>
    /// Marshals by calling itself again inside the invoked delegate, which then takes the direct
    /// branch.
    /// </summary>
    public void SetFileToOpen(string filename)
    {
      Program.DebugTrace("View.Splash.SetFileToOpen() called");
      if (InvokeRequired)
      {
        Program.DebugTrace("View.Splash.SetFileToOpen() invoking self");
        Invoke(new MethodInvoker(() =>
        {
          if (FormIsClosing)
            return;
          SetFileToOpen(filename);
        } ));
        return;
      }
      else
      {
        m_opening_thumbnail.SetFile(filename);
      }
      Program.DebugTrace("View.Splash.SetFileToOpen() returning");
    }

    /// <summary>
    /// Called from RefreshLicenseDetailsPane once a serial number is known; it initializes the
    /// license panel and repaints the form.
    /// </summary>
    public void InitializeLicensePane()
    {
      if (InvokeRequired)
      {
        Invoke(new Action(InitializeLicensePane));
      }
      else
      {
        if (FormIsClosing)
          return;
        m_LicensePanel.Init();
        Invalidate();
      }
    }

    /// <summary>
    /// Builds the multi-line license summary: login line for cloud licenses, build line,
    /// installation type and serial, then licensee name and organization.
    /// </summary>
    public void RefreshLicenseDetailsPane()
    {
      if (m_b_license_is_initialized)
        return;

      if (FormIsClosing)
        return;

      Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() called");

      if (InvokeRequired)
      {
        Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() invoking self");
        Invoke(new Action(RefreshLicenseDetailsPane));
        return;
      }
      else
      {
        // Checked again on the UI thread because the flag can change between the first check and
        // the marshalled call.
        if (m_b_license_is_initialized)
        {
          Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() returning");
          return;
        }

        var sb = new System.Text.StringBuilder();
        if (RhinoApp.IsCloudZooNode)
        {
          if (RhinoApp.UserIsLoggedIn)
            sb.Append(Localization.LocalizeString("Logged in as ", 24) + RhinoApp.LoggedInUserName);
          else
            sb.Append(Localization.LocalizeString("You are not logged in.", 25));
          sb.Append("\r\n");
        }
        Version version = RhinoApp.Version;
        sb.Append(Localization.LocalizeString("Work In Progress", 73));
        sb.Append("\r\n(");
        // A build date equal to DateTime.MinValue prints "Developer Build"; otherwise the four
        // version parts and the short build date are printed.
        if (RhinoApp.BuildDate == DateTime.MinValue)
          sb.Append("Developer Build");
        else
        {
          sb.Append(String.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision)).Append(", ");
          sb.Append(RhinoApp.BuildDate.ToShortDateString());
        }

        sb.Append(")");
        sb.Append("\r\n");
        if (RhinoApp.IsCloudZooNode)
        {
          userAvatarBox.Image = RhinoApp.LoggedInUserAvatar;
          // Removing the handler before adding it keeps one subscription however many times this
          // branch runs.
          userAvatarBox.Click -= UserAvatarBox_Click;
          userAvatarBox.Click += UserAvatarBox_Click;
          m_txtLicenseInfo.Location = new System.Drawing.Point(userAvatarBox.Location.X + userAvatarBox.Width, userAvatarBox.Location.Y);
          userAvatarBox.Show();
        }
        else
        {
          m_txtLicenseInfo.Location = userAvatarBox.Location;
          userAvatarBox.Hide();
        }

        string serialNumber = RhinoApp.SerialNumber;

        // An empty serial leaves the flag false, so the next paint tries again; cloud licenses
        // show an invalid-lease message, others a retrieving message.
        if (string.IsNullOrEmpty(serialNumber))
        {
          sb.Append(RhinoApp.IsCloudZooNode ? Localization.LocalizeString("Invalid License Lease", 29) : Localization.LocalizeString("Retrieving license from License Manager...", 37));

        }
        else
        {
          sb.Append(RhinoApp.InstallationTypeString + " ");
          sb.Append("\r\n");
          // Do not show the serial number if licensed from the Zoo
          if (!RhinoApp.IsCloudZooNode)
            sb.Append(Localization.LocalizeString("SN: ", 48)).Append(serialNumber);
          InitializeLicensePane();
          m_b_license_is_initialized = true;
        }

        var user_name = RhinoApp.LicenseUserName;
        var user_org = RhinoApp.LicenseUserOrganization;
        // Name and organization are joined with ", " only when both are present; either one alone
        // is printed without a separator.
        var b_name = !String.IsNullOrEmpty(user_name);
        var b_org = !String.IsNullOrEmpty(user_org);

        // Do not show the user name or org is licensed through the Zoo.
        if (!RhinoApp.IsCloudZooNode)
        {
          sb.Append("\r\n");

          if (b_name)
            sb.Append(user_name);

          if (b_org)
          {
            if (b_name)
              sb.Append(", ");
            sb.Append(user_org);
          }
        }

        // Same condition as in Splash_Load, so a license that turns out to be expiring switches
        // the form to the License tab.
        if (RhinoApp.InstallationType == Rhino.ApplicationSettings.Installation.Evaluation
          || RhinoApp.InstallationType == Rhino.ApplicationSettings.Installation.EvaluationTimed
          || (RhinoApp.LicenseExpires &&
             RhinoApp.InstallationType != Rhino.ApplicationSettings.Installation.Beta &&
             RhinoApp.DaysUntilExpiration < 90))
        {
          SetActiveTab(Tabs.License);
        }

        m_txtLicenseInfo.Text = sb.ToString();
      }
      Program.DebugTrace("View.Splash.RefreshLicenseDetailsPane() returning");
    }

    private void UserAvatarBox_Click(object sender, EventArgs e)
    {
      System.Diagnostics.Process.Start("https://accounts.example");
    }

    /// <summary>
    /// Wired to the form and many child controls so a left-button press anywhere on them drags the
    /// borderless window.
    /// </summary>
    private void DragForm(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
        return;

      //While the mouse button is down, simulate the Title Bar being down.  
      //This will let the user drag the form even though we have taken away 
      //the title bar
      const int WM_NCLBUTTONDOWN = 0xA1;
      const int HT_CAPTION = 0x2;
      // Mouse capture is released first so the system can take over the drag after the caption-hit
      // message is sent.
      UnsafeNativeMethods.ReleaseCapture();
      UnsafeNativeMethods.SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
    }

    // =========================================================================
    // Cleanup
    // =========================================================================

    protected override void Dispose(bool disposing)
    {
      // Disposing components also disposes the tooltip and both timers, which were created with it
      // as their container.
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    // =========================================================================
    // Required designer variable.
    private IContainer components;

    #region Windows Form Designer generated code

    /// <summary>
    /// Builds the control tree: localized layout comes from the form's resources, the form starts
    /// with no border, no taskbar entry and opacity 0, and many controls share the DragForm mouse
    /// handler.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
      this.MainBodyPanel = new System.Windows.Forms.Panel();
      this.m_panel_UpdateAvailable = new RhinoSplash.UpdateAvailableControl();
      this.labelRhinoIsStarting = new System.Windows.Forms.Label();
      this.progressBar2 = new System.Windows.Forms.ProgressBar();
      this.m_LicensePanel = new RhinoSplash.LicensePanel();
      this.m_TemplatePanel = new RhinoSplash.TemplatePanel();
      this.m_ThumbnailView = new RhinoSplash.ThumbnailView();
      this.WaitPanel = new System.Windows.Forms.Panel();
      this.label5 = new System.Windows.Forms.Label();
      this.m_opening_thumbnail = new RhinoSplash.Thumbnail();
      this.label_copyright = new System.Windows.Forms.Label();
      this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.labelTips = new System.Windows.Forms.Label();
      this.labelNews = new System.Windows.Forms.Label();
      this.m_txtLicenseInfo = new System.Windows.Forms.TextBox();
      this.m_TabPanel = new RhinoSplash.TabPanel();
      this.m_RssTips = new RhinoSplash.RssView();
      this.m_RssNews = new RhinoSplash.RssView();
      this.userAvatarBox = new System.Windows.Forms.PictureBox();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.m_btnClose = new System.Windows.Forms.Button();
      this.logo_image = new System.Windows.Forms.PictureBox();
      this.MainBodyPanel.SuspendLayout();
      this.WaitPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.userAvatarBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.logo_image)).BeginInit();
      this.SuspendLayout();
      // 
      // MainBodyPanel
      // 
      resources.ApplyResources(this.MainBodyPanel, "MainBodyPanel");
      this.MainBodyPanel.BackColor = System.Drawing.Color.White;
      this.MainBodyPanel.Controls.Add(this.m_panel_UpdateAvailable);
      this.MainBodyPanel.Controls.Add(this.labelRhinoIsStarting);
      this.MainBodyPanel.Controls.Add(this.progressBar2);
      this.MainBodyPanel.Controls.Add(this.logo_image);
      this.MainBodyPanel.Controls.Add(this.m_LicensePanel);
      this.MainBodyPanel.Controls.Add(this.m_TemplatePanel);
      this.MainBodyPanel.Controls.Add(this.m_ThumbnailView);
      this.MainBodyPanel.Controls.Add(this.WaitPanel);
      this.MainBodyPanel.Name = "MainBodyPanel";
      this.MainBodyPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MainBodyPanel_Paint);
      this.MainBodyPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_panel_UpdateAvailable
      // 
      resources.ApplyResources(this.m_panel_UpdateAvailable, "m_panel_UpdateAvailable");
      this.m_panel_UpdateAvailable.BackColor = System.Drawing.Color.Transparent;
      this.m_panel_UpdateAvailable.Name = "m_panel_UpdateAvailable";
      this.m_panel_UpdateAvailable.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // labelRhinoIsStarting
      // 
      resources.ApplyResources(this.labelRhinoIsStarting, "labelRhinoIsStarting");
      this.labelRhinoIsStarting.BackColor = System.Drawing.Color.Transparent;
      this.labelRhinoIsStarting.ForeColor = System.Drawing.Color.Gray;
      this.labelRhinoIsStarting.Name = "labelRhinoIsStarting";
      this.labelRhinoIsStarting.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // progressBar2
      // 
      resources.ApplyResources(this.progressBar2, "progressBar2");
      this.progressBar2.MarqueeAnimationSpeed = 30;
      this.progressBar2.Name = "progressBar2";
      this.progressBar2.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.m_toolTip.SetToolTip(this.progressBar2, resources.GetString("progressBar2.ToolTip"));
      this.progressBar2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_LicensePanel
      // 
      resources.ApplyResources(this.m_LicensePanel, "m_LicensePanel");
      this.m_LicensePanel.BackColor = System.Drawing.Color.Transparent;
      this.m_LicensePanel.Name = "m_LicensePanel";
      this.m_LicensePanel.Subtitle = "from the license manager.\r\nPlease wait...";
      this.m_LicensePanel.Title = "Retrieving license";
      this.m_LicensePanel.TitleColor = System.Drawing.Color.Green;
      // 
      // m_TemplatePanel
      // 
      this.m_TemplatePanel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.m_TemplatePanel, "m_TemplatePanel");
      this.m_TemplatePanel.Name = "m_TemplatePanel";
      // 
      // m_ThumbnailView
      // 
      resources.ApplyResources(this.m_ThumbnailView, "m_ThumbnailView");
      this.m_ThumbnailView.BackColor = System.Drawing.Color.Transparent;
      this.m_ThumbnailView.Name = "m_ThumbnailView";
      // 
      // WaitPanel
      // 
      this.WaitPanel.BackColor = System.Drawing.Color.White;
      this.WaitPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.WaitPanel.Controls.Add(this.label5);
      this.WaitPanel.Controls.Add(this.m_opening_thumbnail);
      resources.ApplyResources(this.WaitPanel, "WaitPanel");
      this.WaitPanel.Name = "WaitPanel";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // m_opening_thumbnail
      // 
      resources.ApplyResources(this.m_opening_thumbnail, "m_opening_thumbnail");
      this.m_opening_thumbnail.BackColor = System.Drawing.Color.White;
      this.m_opening_thumbnail.Filename = "";
      this.m_opening_thumbnail.Index = -1;
      this.m_opening_thumbnail.Name = "m_opening_thumbnail";
      // 
      // label_copyright
      // 
      resources.ApplyResources(this.label_copyright, "label_copyright");
      this.label_copyright.ForeColor = System.Drawing.Color.DarkGray;
      this.label_copyright.Name = "label_copyright";
      this.label_copyright.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_toolTip
      // 
      this.m_toolTip.AutoPopDelay = 5000;
      this.m_toolTip.InitialDelay = 350;
      this.m_toolTip.ReshowDelay = 100;
      this.m_toolTip.ShowAlways = true;
      // 
      // labelTips
      // 
      resources.ApplyResources(this.labelTips, "labelTips");
      this.labelTips.ForeColor = System.Drawing.Color.Black;
      this.labelTips.Name = "labelTips";
      this.labelTips.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // labelNews
      // 
      resources.ApplyResources(this.labelNews, "labelNews");
      this.labelNews.ForeColor = System.Drawing.Color.Black;
      this.labelNews.Name = "labelNews";
      this.labelNews.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_txtLicenseInfo
      // 
      resources.ApplyResources(this.m_txtLicenseInfo, "m_txtLicenseInfo");
      this.m_txtLicenseInfo.BackColor = System.Drawing.Color.WhiteSmoke;
      this.m_txtLicenseInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_txtLicenseInfo.ForeColor = System.Drawing.Color.DarkGray;
      this.m_txtLicenseInfo.Name = "m_txtLicenseInfo";
      this.m_txtLicenseInfo.ReadOnly = true;
      this.m_txtLicenseInfo.TabStop = false;
      this.m_txtLicenseInfo.MouseEnter += new System.EventHandler(this.m_txtLicenseInfo_MouseEnter);
      this.m_txtLicenseInfo.MouseLeave += new System.EventHandler(this.m_txtLicenseInfo_MouseLeave);
      // 
      // m_TabPanel
      // 
      this.m_TabPanel.ActiveTab = RhinoSplash.Tabs.None;
      resources.ApplyResources(this.m_TabPanel, "m_TabPanel");
      this.m_TabPanel.BackColor = System.Drawing.Color.WhiteSmoke;
      this.m_TabPanel.Name = "m_TabPanel";
      this.m_TabPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // m_RssTips
      // 
      resources.ApplyResources(this.m_RssTips, "m_RssTips");
      this.m_RssTips.Name = "m_RssTips";
      // 
      // m_RssNews
      // 
      resources.ApplyResources(this.m_RssNews, "m_RssNews");
      this.m_RssNews.Name = "m_RssNews";
      // 
      // userAvatarBox
      // 
      resources.ApplyResources(this.userAvatarBox, "userAvatarBox");
      this.userAvatarBox.Name = "userAvatarBox";
      this.userAvatarBox.TabStop = false;
      // 
      // pictureBox2
      // 
      this.pictureBox2.Image = global::RhinoSplash.Properties.Resources.Rhino_Title_Block;
      resources.ApplyResources(this.pictureBox2, "pictureBox2");
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.TabStop = false;
      // 
      // m_btnClose
      // 
      resources.ApplyResources(this.m_btnClose, "m_btnClose");
      this.m_btnClose.BackColor = System.Drawing.Color.Transparent;
      this.m_btnClose.FlatAppearance.BorderColor = System.Drawing.Color.WhiteSmoke;
      this.m_btnClose.FlatAppearance.BorderSize = 0;
      this.m_btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.WhiteSmoke;
      this.m_btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
      this.m_btnClose.Name = "m_btnClose";
      this.m_btnClose.TabStop = false;
      this.m_btnClose.UseVisualStyleBackColor = false;
      this.m_btnClose.Click += new System.EventHandler(this.m_btnClose_Click);
      this.m_btnClose.MouseEnter += new System.EventHandler(this.m_btnClose_MouseEnter);
      this.m_btnClose.MouseLeave += new System.EventHandler(this.m_btnClose_MouseLeave);
      // 
      // logo_image
      // 
      resources.ApplyResources(this.logo_image, "logo_image");
      this.logo_image.Image = global::RhinoSplash.Properties.Resources.RhinoLogo;
      this.logo_image.Name = "logo_image";
      this.logo_image.TabStop = false;
      this.logo_image.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      // 
      // Splash
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ControlBox = false;
      this.Controls.Add(this.userAvatarBox);
      this.Controls.Add(this.m_txtLicenseInfo);
      this.Controls.Add(this.pictureBox2);
      this.Controls.Add(this.m_btnClose);
      this.Controls.Add(this.m_TabPanel);
      this.Controls.Add(this.MainBodyPanel);
      this.Controls.Add(this.labelTips);
      this.Controls.Add(this.m_RssTips);
      this.Controls.Add(this.labelNews);
      this.Controls.Add(this.m_RssNews);
      this.Controls.Add(this.label_copyright);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "Splash";
      this.Opacity = 0D;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Deactivate += new System.EventHandler(this.Splash_Deactivate);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Splash_FormClosed);
      this.Load += new System.EventHandler(this.Splash_Load);
      this.Shown += new System.EventHandler(this.Splash_Shown);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.Splash_Paint);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Splash_KeyDown);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragForm);
      this.MainBodyPanel.ResumeLayout(false);
      this.WaitPanel.ResumeLayout(false);
      this.WaitPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.userAvatarBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.logo_image)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    private System.Windows.Forms.Button m_btnClose;
    private UpdateAvailableControl m_panel_UpdateAvailable;
    /// <summary>
    /// Public, unlike the other controls; TabActivated constructs it lazily on the first visit to
    /// the Recent tab.
    /// </summary>
    public ThumbnailView m_ThumbnailView;
    private System.Windows.Forms.Panel MainBodyPanel;
    private System.Windows.Forms.Label label_copyright;
    private System.Windows.Forms.Panel WaitPanel;
    private TabPanel m_TabPanel;
    private TemplatePanel m_TemplatePanel;
    private System.Windows.Forms.ToolTip m_toolTip;
    /// <summary>
    /// Holds the file being opened; its filename decides whether DisableMainBodyPanel shows the
    /// wait panel.
    /// </summary>
    private Thumbnail m_opening_thumbnail;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ProgressBar progressBar2;
    private System.Windows.Forms.Label labelRhinoIsStarting;
    private System.Windows.Forms.Label labelTips;
    private RssView m_RssTips;
    private System.Windows.Forms.Label labelNews;
    private RssView m_RssNews;
    private System.Windows.Forms.PictureBox logo_image;
    private System.Windows.Forms.PictureBox pictureBox2;
    private System.Windows.Forms.TextBox m_txtLicenseInfo;
    private LicensePanel m_LicensePanel;
    private System.Windows.Forms.PictureBox userAvatarBox;
  }
}
