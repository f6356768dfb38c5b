/*
 * Implements the Python script editor window for Rhino, which mirrors the open documents of
 * ScriptEditor.Model.Documents as editor tabs by listening to its document events, and shows
 * output, variables and a call stack in panels below the editor. To run a script,
 * ExecuteActiveScript saves everything and writes unsaved code to a temporary file. It then
 * minimizes the window and sends an -_EditPythonScript command through RhinoApp.RunScript, and a
 * callback registered with the plug-in restores the window when the command completes. While
 * debugging, DebugBreakpoint shows the stopped line and blocks on a Rhino command-line prompt. The
 * step handlers set m_result and send an empty Enter to end that prompt, and DebugBreakpoint
 * returns m_result. Editor font and tab conversion are static and stored in the plug-in settings,
 * and every open form is told of changes through the static EditorSettingsChange event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FindReplace;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Actions;
using ICSharpCode.TextEditor.Document;
using IronPython.Runtime.Exceptions;
using RhinoDLR_Python.Controls;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.Input.Custom;
using Ripe.SharpDev;
using static Ripe.SharpDev.CodeComplete;
using ScriptEditor.Controls;
using ScriptEditor.Model;
using Utility;
using RhinoWindows.Forms;

namespace RhinoDLR_Python
{
  /// <summary>
  /// The single editor window: the constructor stores itself in the static Instance, and closing
  /// the form only hides it (see OnFormClosing), so the same object and its open tabs survive
  /// between showings.
  /// </summary>
  class ScriptForm : Form
  {
    /// <summary>
    /// Singleton instance for this form
    /// </summary>
    public static ScriptForm Instance;

    /// <summary>
    /// Current debug state shared by the key, menu and toolbar handlers and by DebugBreakpoint;
    /// NotDebugging means idle, and SetupDebugging(true) moves it to Continue.
    /// </summary>
    private StepResult m_result;
    /// <summary>
    /// True only while DebugBreakpoint is waiting on its prompt; OnResetPython and the Tools menu
    /// use it to refuse an engine reset in that state.
    /// </summary>
    private bool m_bInBreakPoint;
    /// <summary>
    /// Settings key under which OnFormClosing saves the window bounds and OnFormLoad reads them
    /// back.
    /// </summary>
    private const string FORMLOCATION = "ScriptForm_Location";
    /// <summary>
    /// Settings key for the width of the left splitter panel that holds the library browser.
    /// </summary>
    private const string SPLITTERWIDTH = "ScriptForm_Splitter1Width";
    /// <summary>
    /// When true, WriteOutput also sends its text to the Rhino command history, not only to the
    /// output box.
    /// </summary>
    bool m_bWriteToRhinoApp = true;
    /// <summary>
    /// Cached editor font, loaded on first read of EditorFont and replaced by its setter.
    /// </summary>
    private static Font m_editor_font;
    /// <summary>
    /// Three-state cache for the tab setting: 0 means not read yet, 1 means convert tabs to spaces,
    /// 2 means keep tabs.
    /// </summary>
    private static int m_convert_tabs_to_spaces;
    /// <summary>
    /// One search provider shared by all tabs; it is taken from the first tab page created and
    /// moved to whichever document becomes active.
    /// </summary>
    private SearchProvider m_searchBox;
    /// <summary>
    /// Window state saved just before a run minimizes the form, so OnPythonCommandComplete can put
    /// back a maximized window.
    /// </summary>
    private FormWindowState m_restore_state;
    /// <summary>
    /// Set after the first failed browser launch from the output box, so the error message is shown
    /// only once.
    /// </summary>
    private bool m_bLaunchExceptionOccured;
    /// <summary>
    /// Id of the document whose code was last written to the temporary script file; used to map the
    /// temporary path back to that document's tab.
    /// </summary>
    private static Guid g_tempScriptId = Guid.Empty;

    /// <summary>
    /// Used when the form is closed to bring Rhino's main window to the front again.
    /// </summary>
    [DllImport("user32.dll")]
    static extern bool BringWindowToTop(IntPtr hWnd);

    /// <summary>
    /// Called right before a script is started so that any mouse capture held by this window is
    /// released first.
    /// </summary>
    [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool ReleaseCapture();

    /// <summary>
    /// Editor font shared by all tabs; the getter builds it lazily, the setter stores it and
    /// notifies every form.
    /// </summary>
    public static Font EditorFont
    {
      get
      {
        // Only the first read touches the settings; later reads return the cached font.
        if (m_editor_font == null)
        {
          Rhino.PersistentSettings settings = IronPythonPlugIn.thePlugIn.Settings;
          string font_name;
          int font_size;
          // Both the name and the size must be stored; if either is missing, or the Font
          // constructor throws for them, the code falls through to the default font.
          if (settings.TryGetString("Editor_FontName", out font_name) &&
              settings.TryGetInteger("Editor_FontSize", out font_size))
          {
            try
            {
              m_editor_font = new Font(font_name, font_size);
            }
            catch (Exception)
            {
              m_editor_font = null;
            }
          }
          // Fallback: use the font of a fresh DefaultTextEditorProperties, so the getter returns a
          // font when no usable setting exists.
          if (m_editor_font == null)
          {
            ICSharpCode.TextEditor.Document.DefaultTextEditorProperties editor_properties = new DefaultTextEditorProperties();
            m_editor_font = editor_properties.Font;
          }
        }
        return m_editor_font;
      }
      // Expects a non-null font, since its Name and Size are written to the settings.
      set
      {
        m_editor_font = value;
        // The event is raised before the settings are written; handlers read EditorFont and so get
        // the new cached value at once.
        ScriptForm.EditorSettingsChange(null, EventArgs.Empty);
        Rhino.PersistentSettings settings = IronPythonPlugIn.thePlugIn.Settings;
        settings.SetString("Editor_FontName", m_editor_font.Name);
        // The size is stored as a whole number, so a 10.5 point font is saved as 10 and comes back
        // as 10 on the next start.
        settings.SetInteger("Editor_FontSize", (int)m_editor_font.Size);
      }
    }

    /// <summary>
    /// True when typed tabs should become spaces; the default, with no stored value, is true.
    /// </summary>
    public static bool ConvertTabsToSpaces
    {
      get
      {
        // A missing setting leaves the cache at 0, so the settings are read again on every call
        // until a value exists.
        if (m_convert_tabs_to_spaces == 0)
        {
          bool convert;
          if (IronPythonPlugIn.thePlugIn.Settings.TryGetBool("Editor_ConvertTabsToSpaces", out convert))
            m_convert_tabs_to_spaces = convert ? 1 : 2;
        }
        // Both 0 (unknown) and 1 count as true, which makes converting the default.
        return m_convert_tabs_to_spaces < 2;
      }
      // Skips the notify and save when the value would not change: true is ignored while the cache
      // is 0 or 1, false is ignored while it is 2.
      set
      {
        if (value)
        {
          if (m_convert_tabs_to_spaces < 2)
            return;
        }
        else
        {
          if (m_convert_tabs_to_spaces == 2)
            return;
        }
        // Cache is updated before the event so handlers reading ConvertTabsToSpaces see the new
        // value.
        m_convert_tabs_to_spaces = value ? 1 : 2;
        // Pushes the new setting to every open form's tabs through
        // ScriptForm_EditorSettingsChange.
        ScriptForm.EditorSettingsChange(null, EventArgs.Empty);
        IronPythonPlugIn.thePlugIn.Settings.SetBool("Editor_ConvertTabsToSpaces", value);
      }
    }
    /// <summary>
    /// Static event raised by the EditorFont and ConvertTabsToSpaces setters; each ScriptForm
    /// subscribes in its constructor.
    /// </summary>
    public static event EventHandler EditorSettingsChange;
    /// <summary>
    /// Pass-through to the Dpi helper, kept as a static member of the form.
    /// </summary>
    public static int ScreenDpi()
    {
      return Dpi.ScreenDpi();
    }
    /// <summary>
    /// Pass-through to the Dpi helper.
    /// </summary>
    public static int DpiScale()
    {
      return Dpi.DpiScale();
    }
    /// <summary>
    /// Pass-through to the Dpi helper.
    /// </summary>
    public static bool DpiScaleIsOne()
    {
      return Dpi.DpiScaleIsOne();
    }
    /// <summary>
    /// Scales a pixel size by the screen DPI through the Dpi helper; used for the toolbar image
    /// size and icon sizes.
    /// </summary>
    public static int ScaleInt(int x)
    {
      return Dpi.ScaleInt(x);
    }

    /// <summary>
    /// Computes number * numerator / denominator rounded to the nearest integer with a 64-bit
    /// intermediate, returning -1 when the denominator is zero or the result is too large for an
    /// int.
    /// </summary>
    private static int MulDiv(int number, int numerator, int denominator)
    {
      if (denominator == 0)
      {
        return -1;
      }

      // The sign bit of the XOR is set when an odd count of the three inputs is negative, which is
      // the sign of the result; the magnitudes are then worked on as positives.
      var sign = number ^ numerator ^ denominator;

      long a = Math.Abs(number);
      long b = Math.Abs(numerator);
      long c = Math.Abs(denominator);
      // Adding half the divisor before the integer division rounds half up: MulDiv(10, 3, 4) gives
      // (30 + 2) / 4 = 8 for 7.5, and MulDiv(-10, 3, 4) gives -8.
      long d = (a*b + (c >> 1))/c;

      // A magnitude above int.MaxValue does not fit, so -1 is returned instead of a wrapped value.
      return d > 0x7fffffff
        ? -1
        : (int)(sign < 0 ? -d : d);
    }

    /// <summary>
    /// Builds the designer layout, wires the tab control to its panel, scales the toolbar, and
    /// subscribes to the document and settings events that keep tabs in step with the document
    /// model.
    /// </summary>
    public ScriptForm()
    {
      // Set first so that code reaching ScriptForm.Instance during setup already sees this form.
      ScriptForm.Instance = this;
      this.InitializeComponent();
      // The file tab control shows only tabs; the editor of the selected document is placed in
      // m_script_panel.
      this.m_script_tab_control.SetEditorPanel(this.m_script_panel);
      // Help text from the library browser is routed into the output box.
      this.libraryBrowserControl1.PostHelpString += new Action<string>(this.HelpString);
      // The Edit menu reuses the editor's context menu, so both show the same items and
      // ScriptFormKeyDownEvent finds their shortcuts under the Edit menu.
      this.m_editToolStripMenuItem.DropDown = this.m_editMenu;
      // Skipped in the designer: the toolbar image size is scaled for DPI and the placeholder
      // images are replaced by icons.
      if (!this.DesignMode)
      {
        int cx = ScaleInt(m_standard_toolbar.ImageScalingSize.Width);
        int cy = ScaleInt(m_standard_toolbar.ImageScalingSize.Height);
        m_standard_toolbar.ImageScalingSize = new System.Drawing.Size(cx, cy);
        LoadIcons();
      }

      // Name changes and modified-state changes both only need the window title refreshed.
      ScriptEditor.Model.DocumentEvents.OnDocumentModifiedStateChange += new Action<Guid>(DocumentEvents_OnDocumentStateChange);
      ScriptEditor.Model.DocumentEvents.OnDocumentNameChange += new Action<Guid>(DocumentEvents_OnDocumentStateChange);
      // New and opened documents each get a tab; close removes it; activation selects it.
      ScriptEditor.Model.DocumentEvents.OnNewDocument += new Action<Guid>(DocumentEvents_OnNewDocument);
      ScriptEditor.Model.DocumentEvents.OnSetActiveDocument += new Action<Guid>(DocumentEvents_OnSetActiveDocument);
      ScriptEditor.Model.DocumentEvents.OnCloseDocument += new Action<Guid>(DocumentEvents_OnCloseDocument);
      ScriptEditor.Model.DocumentEvents.OnOpenDocument += new Action<Guid>(DocumentEvents_OnOpenDocument);
      // Added after InitializeComponent attached ScriptFormKeyDownEvent, so the menu shortcut
      // search runs first and can mark the key handled before this handler sees it.
      KeyDown += ScriptForm_KeyDown;
      // Subscribes to the static settings event so font and tab changes reach this form's tabs.
      EditorSettingsChange += this.ScriptForm_EditorSettingsChange;
    }

    /// <summary>
    /// Replaces the designer's placeholder images with embedded icon resources, loaded at a
    /// DPI-scaled 24 pixels for toolbar items and 16 pixels for menu items.
    /// </summary>
    void LoadIcons()
    {
      // Example: at a scale of one these are 24 and 16 pixels; ScaleInt raises them for higher DPI
      // screens.
      int toolbarIconSize = ScaleInt(24);
      int menuIconSize = ScaleInt(16);
      this.m_btnNewFile.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.New.ico", toolbarIconSize);
      this.m_btnOpenFile.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Open.ico", toolbarIconSize);
      this.m_btnSaveFile.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Save.ico", toolbarIconSize);
      this.m_btnSaveFileAs.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.SaveAs.ico", toolbarIconSize);
      this.m_btnSaveAllFiles.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.SaveAll.ico", toolbarIconSize);
      this.m_btnRunScript.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Debug.ico", toolbarIconSize);
      this.m_btnToggleBreakPoint.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Breakpoint.ico", toolbarIconSize);
      this.m_btnStepInto.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StepIn.ico", toolbarIconSize);
      this.m_btnStepOver.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StepOver.ico", toolbarIconSize);
      this.m_btnStepOut.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StepOut.ico", toolbarIconSize);
      this.m_btnStopDebug.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Stop.ico", toolbarIconSize);
      this.btnFind.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Find.ico", toolbarIconSize);
      this.m_btnHelp.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Help.ico", toolbarIconSize);
      this.btnFindNext.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.FindNext.ico", toolbarIconSize);
      this.btnFindPrevious.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.FindPrevious.ico", toolbarIconSize);
      // These two drop-down items sit under toolbar split buttons, so they get the toolbar size
      // rather than the menu size.
      this.runScriptToolStripMenuItem1.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StartWithoutDebug.ico", toolbarIconSize);
      this.m_ClearAllToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.ClearAllBreakpoints.ico", toolbarIconSize);
      this.newToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.New.ico", menuIconSize);
      this.openToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Open.ico", menuIconSize);
      this.saveToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Save.ico", menuIconSize);
      this.saveAsToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.SaveAs.ico", menuIconSize);
      this.saveAllToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.SaveAll.ico", menuIconSize);
      this.printToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Print.ico", menuIconSize);
      this.m_menu_item_undo.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Undo.ico", menuIconSize);
      this.m_menu_item_redo.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Redo.ico", menuIconSize);
      this.CutToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Cut.ico", menuIconSize);
      this.toolStripMenuItem1.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Copy.ico", menuIconSize);
      this.PasteToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Paste.ico", menuIconSize);
      this.DeleteToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Delete.ico", menuIconSize);
      this.FindToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Find.ico", menuIconSize);
      this.FindNextToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.FindNext.ico", menuIconSize);
      this.FindPreviousToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.FindPrevious.ico", menuIconSize);
      this.m_mnuStartDebugging.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Debug.ico", menuIconSize);
      this.startWithoutDebuggingToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StartWithoutDebug.ico", menuIconSize);
      this.m_mnuStepInto.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StepIn.ico", menuIconSize);
      this.m_mnuStepOver.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StepOver.ico", menuIconSize);
      this.m_mnuStepOut.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.StepOut.ico", menuIconSize);
      this.toggleBreakpointToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Breakpoint.ico", menuIconSize);
      this.clearAllBreakpointsToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.ClearAllBreakpoints.ico", menuIconSize);
      this.m_mnuStopDebug.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Stop.ico", menuIconSize);
      this.pathsToolStripMenuItem.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Options.ico", menuIconSize);
      this.m_mnuResetScriptEngine.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Reset.ico", menuIconSize);
      this.python_help_contents_menu_item.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Help.ico", menuIconSize);
      this.python_help_basics_menu_item.Image   = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Web.ico", menuIconSize);
      this.python_help_online_menu_item.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Web.ico", menuIconSize);
      this.python_help_samples_menu_item.Image  = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Web.ico", menuIconSize);
      this.python_help_discourse_menu_item.Image = Rhino.UI.DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Discourse.ico", menuIconSize);
    }

    /// <summary>
    /// Second key handler: while debugging, F10 and F11 step the debugger; any other key not
    /// already handled is passed to the selected editor tab.
    /// </summary>
    void ScriptForm_KeyDown(object sender, KeyEventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage == null)
        return;
      // F10 and F11 pass through ScriptFormKeyDownEvent (they are not in its unmodified-key list)
      // and are taken here only during a debug session.
      if (m_result != StepResult.NotDebugging)
      {
        if (e.KeyData == Keys.F10)
        {
          e.Handled = true;
          this.OnDebugStepOver(sender, e);
          return;
        }
        if (e.KeyData == Keys.F11)
        {
          e.Handled = true;
          this.OnDebugStepIn(sender, e);
          return;
        }
      }
      // Keys already consumed as menu shortcuts by ScriptFormKeyDownEvent are not forwarded, so a
      // shortcut does not also edit the text.
      if (!e.Handled)
        tabPage.ProcessKeyDown(e);
    }

    /// <summary>
    /// Receives help text posted by the library browser and replaces the whole output box with it.
    /// </summary>
    void HelpString(string text)
    {
      this.m_richTextBox.Text = text;
    }

    /// <summary>
    /// Restores saved layout, enables IntelliClunk, and makes sure at least one document is open
    /// when the form first loads.
    /// </summary>
    void OnFormLoad(object sender, EventArgs e)
    {
      // Setting Checked raises CheckedChanged, which runs OnIntelliclunkCheckChanged and turns
      // Intellisense on.
      this.useIntelliClunkToolStripMenuItem.Checked = true;
      Utility.MRUFileServer.InitializeMRUFileServer();
      Rhino.PersistentSettings settings = IronPythonPlugIn.thePlugIn.Settings;

      // Saved bounds are used only when they lie completely inside the virtual screen, so a window
      // saved on a monitor that is now gone is left at its default place.
      Rectangle rect = settings.GetRectangle(ScriptForm.FORMLOCATION, Rectangle.Empty);
      if (!rect.IsEmpty)
      {
        if (SystemInformation.VirtualScreen.Contains(rect))
          this.Bounds = rect;
      }
      // Default 195 matches the designer width; a stored value of 10 or less is ignored so the
      // browser panel is not restored collapsed.
      int splitter_w = settings.GetInteger(SPLITTERWIDTH, 195);
      if (splitter_w > 10)
        this.splitContainer1.SplitterDistance = splitter_w;

      // With no documents open, up to MRU.FilesAtStart recent files (default 3) are opened, or one
      // new empty document when the recent list is empty.
      if (ScriptEditor.Model.Documents.DocumentCount < 1)
      {
        if (Utility.MRUFileServer.MruRecordCount() > 0)
        {
          List<FileInfo> mru_list = MRUFileServer.GetMRURecords();
          int max_file_count = settings.GetInteger("MRU.FilesAtStart", 3);
          // Runs from the last kept index down to 0, so entry 0 is opened last and is the only one
          // made active; with 5 entries and a limit of 3 it opens indexes 2, 1, 0.
          for (int i = (mru_list.Count < max_file_count ? mru_list.Count : max_file_count) - 1; i >= 0; i--)
          {
            ScriptEditor.Model.Documents.OpenDocument(mru_list[i].FullName, i ==0);
          }
        }
        else
          ScriptEditor.Model.Documents.NewDocument("", true);
      }
      else
      {
        // Documents already exist when the form is shown again, so only the tab selection, search
        // target and title are re-synced to the active one.
        ScriptEditor.Model.ScriptDocument active_doc = ScriptEditor.Model.Documents.ActiveDocument;
        if (active_doc!=null)
          DocumentEvents_OnSetActiveDocument(active_doc.Id);
      }
      // The window icon is loaded at the system small icon width.
      if (!this.DesignMode)
      {
        int small_icon_w = System.Windows.Forms.SystemInformation.SmallIconSize.Width;
        Icon newIcon = Rhino.UI.DrawingUtilities.LoadIconWithScaleDown(
          "RhinoDLR_Python.Resources.Python.ico", small_icon_w);
        this.Icon = newIcon;
      }
    }

    /// <summary>
    /// Applies the current static font and tab setting to every editor tab and repaints it.
    /// </summary>
    void ScriptForm_EditorSettingsChange(object sender, EventArgs e)
    {
      Font font = EditorFont;
      bool convert_tabs_to_spaces = ConvertTabsToSpaces;
      for (int i = 0; i < m_script_tab_control.TabPages.Count; i++)
      {
        EditorTabPage editor_tab = m_script_tab_control.TabPages[i] as EditorTabPage;
        if (editor_tab != null)
        {
          editor_tab.TextEditorProperties.Font = font;
          editor_tab.ConvertTabsToSpaces = convert_tabs_to_spaces;
          editor_tab.Refresh();
        }
      }
    }

    /// <summary>
    /// Linear search of the tabs for the document id; returns -1 when no tab shows that document.
    /// </summary>
    private int TabPageIndexForDocument(Guid documentId)
    {
      for (int i = 0; i < m_script_tab_control.TabPages.Count; i++)
      {
        EditorTabPage editor_tab = m_script_tab_control.TabPages[i] as EditorTabPage;
        if (editor_tab != null)
        {
          if (editor_tab.DocumentId == documentId)
            return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Creates the editor tab for a document from the model, using the current font and tab setting
    /// and the shared edit context menu; an unknown id adds nothing.
    /// </summary>
    private void AddPageForDocument(Guid documentId)
    {
      ScriptDocument document = Documents.DocumentFromId(documentId);
      if (document != null)
      {
        EditorTabPage tabPage = new EditorTabPage(document, WriteHelpCallback);
        tabPage.TextEditorProperties.Font = EditorFont;
        tabPage.ConvertTabsToSpaces = ConvertTabsToSpaces;
        tabPage.ContextMenuStrip = m_editMenu;

        m_script_tab_control.TabPages.Add(tabPage);
        // Only the first tab's search provider is kept; ChangeSearchReplaceTarget later moves that
        // one provider between tabs.
        if (m_searchBox == null)
          m_searchBox = tabPage.SearchProvider;
      }
    }

    /// <summary>
    /// Tabs write help text through this callback; it replaces the output box text.
    /// </summary>
    private void WriteHelpCallback(String s)
    {
      this.m_richTextBox.Text = s;
    }

    /// <summary>
    /// Removes the tab of a closed document; an id with no tab is ignored.
    /// </summary>
    void DocumentEvents_OnCloseDocument(Guid script_id)
    {
      int index = TabPageIndexForDocument(script_id);
      if (index >= 0)
      {
        m_script_tab_control.TabPages.RemoveAt(index);
      }
    }


    /// <summary>
    /// New documents get a tab the same way opened ones do.
    /// </summary>
    void DocumentEvents_OnNewDocument(Guid script_id)
    {
      AddPageForDocument(script_id);
    }

    /// <summary>
    /// Opened documents get a tab the same way new ones do.
    /// </summary>
    void DocumentEvents_OnOpenDocument(Guid script_id)
    {
      AddPageForDocument(script_id);
    }

    /// <summary>
    /// Selects the tab of the newly active document, then retargets the shared search box and
    /// refreshes the title.
    /// </summary>
    void DocumentEvents_OnSetActiveDocument(Guid script_id)
    {
      int index = TabPageIndexForDocument(script_id);
      if (index >= 0)
      {
        m_script_tab_control.SelectedIndex = index;
      }
      ChangeSearchReplaceTarget();
      UpdateTitle();
    }

    /// <summary>
    /// Moves the shared search provider from its previous tab to the active document's tab; it
    /// expects m_searchBox to have been set by AddPageForDocument and the active document to have a
    /// tab.
    /// </summary>
    private void ChangeSearchReplaceTarget()
    {
      ScriptDocument script = Documents.ActiveDocument;
      if (script != null)
      {
        // The old target is detached first so that only one tab refers to the provider at a time.
        EditorTabPage tabPage = m_searchBox.Target as EditorTabPage;
        if (tabPage != null)
          tabPage.SearchProvider = null;
        int tabIndex = TabPageIndexForDocument(script.Id);
        EditorTabPage searchBoxTabPage = m_script_tab_control.TabPages[tabIndex] as EditorTabPage;
        if (searchBoxTabPage != null)
        {
          m_searchBox.Target = searchBoxTabPage;
          searchBoxTabPage.SearchProvider = m_searchBox;
        }

      }
    }

    /// <summary>
    /// Shows the full path of a saved document, or its display name when it has no path; with no
    /// active document the title is left as it is.
    /// </summary>
    private void UpdateTitle()
    {
      ScriptDocument script = Documents.ActiveDocument;
      if (script != null)
      {
        string title = Rhino.UI.LOC.STR("Rhino Python Editor - ");
        if (string.IsNullOrEmpty(script.FullPath))
          this.Text = title + script.DisplayName;
        else
          this.Text = title + script.FullPath;
      }
    }

    /// <summary>
    /// Both name and modified-state changes only affect the title.
    /// </summary>
    void DocumentEvents_OnDocumentStateChange(Guid script_id)
    {
      UpdateTitle();
    }

    /// <summary>
    /// Sets whether output is echoed to Rhino and returns the previous setting so a caller can
    /// restore it afterwards.
    /// </summary>
    public bool   WriteOutputToRhinoAppWrite( bool enable ) {
      bool bCurState = this.m_bWriteToRhinoApp;
      this.m_bWriteToRhinoApp = enable;
      return bCurState;
    }

    /// <summary>
    /// Appends text to the output box and, when enabled, to the Rhino command history.
    /// </summary>
    public void WriteOutput(string constructedString)
    {
      // A leading four-character " |  " prefix is dropped once: " |  x = 1" becomes "x = 1".
      if (constructedString.StartsWith(" |  "))
        constructedString = constructedString.Substring(4);
      if (null != this.m_richTextBox)
        this.m_richTextBox.AppendText(constructedString);
      if (this.m_bWriteToRhinoApp) Rhino.RhinoApp.Write(constructedString);
    }

    /// <summary>
    /// The form is never really closed: every path cancels the close and either hides the form or
    /// leaves it open.
    /// </summary>
    void OnFormClosing(object sender, FormClosingEventArgs e)
    {
      // While debugging, closing first asks whether to stop; answering No keeps the form open and
      // the session running.
      if (m_result != StepResult.NotDebugging)
      {
        string message = Rhino.UI.LOC.STR("Stop debugging?");
        string caption = Rhino.UI.LOC.STR("Currently debugging");
        if (Rhino.UI.Dialogs.ShowMessage(message, caption, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question) == Rhino.UI.ShowMessageResult.Yes)
        {
          // Yes marks the session ended, hides the form, and sends an empty Enter to Rhino so the
          // pending debug prompt in DebugBreakpoint ends and returns NotDebugging.
          m_result = StepResult.NotDebugging;
          this.Hide();
          e.Cancel = true;
          Rhino.RhinoApp.SendKeystrokes("", true);
          return;
        }
        else
        {
          e.Cancel = true;
          return;
        }
      }

      // Normal close: hide instead of close, save bounds and splitter width for the next
      // OnFormLoad, and bring the Rhino main window back to the front.
      this.Hide();
      e.Cancel = true;
      Rhino.PersistentSettings settings = IronPythonPlugIn.thePlugIn.Settings;
      settings.SetRectangle(ScriptForm.FORMLOCATION, this.Bounds);
      settings.SetInteger(ScriptForm.SPLITTERWIDTH, splitContainer1.SplitterDistance);
      ScriptForm.BringWindowToTop(Rhino.RhinoApp.MainWindowHandle());
    }

    /// <summary>
    /// Creates a document through the new-file dialog; any exception is shown with its stack trace
    /// and also passed to Rhino's exception report.
    /// </summary>
    void OnFileNew(object sender, EventArgs e)
    {
      try
      {
        ScriptEditor.Model.Documents.NewDocument(FileNewForm.ShowFileNewDialog);
      }
      catch (Exception ex)
      {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLine("Exception Occured " + ex.Message);
        sb.AppendLine(ex.StackTrace);
        System.Windows.Forms.MessageBox.Show(sb.ToString(), "Exception Occured");
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// The document model shows the open dialog; the tab appears when OnOpenDocument fires.
    /// </summary>
    void OnFileOpen(object sender, EventArgs e)
    {
      ScriptEditor.Model.Documents.OpenDocument(this);
    }

    /// <summary>
    /// Closing goes through the model's close helper; the tab itself is removed later by
    /// DocumentEvents_OnCloseDocument.
    /// </summary>
    void OnFileClose(object sender, EventArgs e)
    {
      ScriptEditor.Model.ScriptDocument activeDoc = Documents.ActiveDocument;
      if (activeDoc == null)
        return;
      Documents.ScriptCloseEventHelper(activeDoc.Id);
    }

    /// <summary>
    /// Save and Save As differ only in the flag passed, true for the Save As item.
    /// </summary>
    void OnFileSave(object sender, EventArgs e)
    {
      ScriptEditor.Model.ScriptDocument activeDoc = Documents.ActiveDocument;
      if (activeDoc == null)
        return;
      ScriptEditor.Model.Documents.SaveDocument(activeDoc.Id, false);
    }

    void OnFileSaveAs(object sender, EventArgs e)
    {
      ScriptEditor.Model.ScriptDocument activeDoc = Documents.ActiveDocument;
      if (activeDoc == null)
        return;
      ScriptEditor.Model.Documents.SaveDocument(activeDoc.Id, true);
    }

    /// <summary>
    /// Saves every open document with the flag false, as the menu and toolbar Save All items do.
    /// </summary>
    void OnFileSaveAll(object sender, EventArgs e)
    {
      Documents.SaveAll(false);
    }

    /// <summary>
    /// F5 path from the menu when idle; debugging is only really turned on if some document has
    /// breakpoints.
    /// </summary>
    void OnDebugScript(object sender, EventArgs e)
    {
      this.ExecuteActiveScript(sender, true);
    }

    /// <summary>
    /// Runs the active script with debugging off.
    /// </summary>
    void OnRunScript(object sender, EventArgs e)
    {
      this.ExecuteActiveScript(sender, false);
    }

    /// <summary>
    /// Runs the active document's code through the -_EditPythonScript command, either from its
    /// saved file or from a temporary file, and minimizes the form until the command completes.
    /// </summary>
    void ExecuteActiveScript(object sender, bool enableDebugging)
    {
      ScriptEditor.Model.ScriptDocument activeDoc = Documents.ActiveDocument;
      string code = null;
      if (activeDoc != null)
      {
        code = activeDoc.SourceCode;
      }
      // A missing active document and an empty document both show the same message and start
      // nothing.
      if (string.IsNullOrEmpty(code))
      {
        Rhino.UI.Dialogs.ShowMessage("No script to run", "Run Python Script");
      }
      else
      {
        this.ClearOutputBox();

        // Everything is saved first, so a document with a path is run from what is now on disk.
        Documents.SaveAll(true);

        string code_def;
        // When the code is a command definition with a non-empty definition, the temporary file
        // gets an extra final line that calls RunCommand(True).
        bool code_is_def = DynamicCommand.IsCodeDefinition(code, out code_def);
        bool should_be_reloaded = (code_is_def && !string.IsNullOrEmpty(code_def));

        string path = activeDoc.FullPath;
        // Unsaved documents are written to the temporary script path; if writing fails an error
        // goes to the command line and the run stops before the window is minimized.
        if (string.IsNullOrEmpty(path))
        {
          path = ScriptEditor.Model.ScriptDocument.TempScriptPath;
          try
          {
            StreamWriter stream_writer = File.CreateText(path);
            stream_writer.Write(code);
            if (should_be_reloaded)
            {
              stream_writer.WriteLine();
              stream_writer.WriteLine("RunCommand(True)");
            }
            stream_writer.Close();
          }
          catch (Exception)
          {
            Rhino.RhinoApp.WriteLine("Error creating temporary script");
            return;
          }
          // Remembered so tracebacks and breakpoints in the temporary file can be mapped back to
          // this document's tab.
          g_tempScriptId = activeDoc.Id;
        }

        // Registered before the command starts; OnPythonCommandComplete restores the window and
        // removes this callback again.
        IronPythonPlugIn.thePlugIn.SetCommandCompleteCallback(OnPythonCommandComplete);
        m_restore_state = WindowState;
        WindowState = FormWindowState.Minimized;
        // A debug request only turns Debugging=On when at least one open document has a
        // breakpoint; otherwise the script runs with Debugging=Off.
        bool debugging = enableDebugging;
        if (debugging)
        {
          debugging = false;
          List<ScriptDocument> openDocuments = Documents.OpenDocuments;
          for (int i = 0; i < openDocuments.Count; i++)
          {
            int[] breakPointLines = openDocuments[i].GetBreakPointLines();
            if ((breakPointLines != null) && (breakPointLines.Length != 0))
            {
              debugging = true;
              break;
            }
          }
        }
        // The dash prefix runs the command without its dialog; the script path is passed between a
        // line with "(" and a line with ")".
        string command = "-_EditPythonScript Debugging=On \n(\n" + path + "\n)\n";
        if (!debugging)
        {
          command = "-_EditPythonScript Debugging=Off \n(\n" + path + "\n)\n";
        }

        // Releases mouse capture before Rhino starts processing the command.
        ReleaseCapture();
        Rhino.RhinoApp.RunScript(command, true);
      }
    }

    /// <summary>
    /// Runs once when the Python command finishes: restores a window that is still minimized, then
    /// unregisters itself.
    /// </summary>
    private void OnPythonCommandComplete(object sender, EventArgs e)
    {
      if (this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
      {
        // 10-21-08 If WindowState was maximized before making it minimized,
        // restore it to maximized after the command becomes complete.
        this.WindowState = (m_restore_state == System.Windows.Forms.FormWindowState.Maximized)
          ? System.Windows.Forms.FormWindowState.Maximized
          : System.Windows.Forms.FormWindowState.Normal;
      }
      // Clearing the callback makes it one-shot; the next run registers it again.
      IronPythonPlugIn.thePlugIn.SetCommandCompleteCallback(null);
    }

    /// <summary>
    /// Close is turned into a hide by OnFormClosing.
    /// </summary>
    void OnFileExit(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Resetting the background also clears the error marker that OnTextBoxDoubleClick checks.
    /// </summary>
    public void ClearOutputBox()
    {
      this.m_richTextBox.Clear();
      this.m_richTextBox.BackColor = System.Drawing.SystemColors.Control;
    }

    /// <summary>
    /// Removes the first line of help text beginning with "Help on ": "Help on function f:\n\nf(x)"
    /// becomes "f(x)".
    /// </summary>
    public void FormatOutputBoxForHelp()
    {
      string s = m_richTextBox.Text;
      if (s.StartsWith("Help on ", StringComparison.InvariantCultureIgnoreCase))
      {
        // With no newline IndexOf returns -1, so index is 0 and the whole text is kept, only
        // trimmed.
        int index = s.IndexOf('\n')+1;
        s = s.Substring(index).Trim();
        m_richTextBox.Text = s;
      }
    }

    /// <summary>
    /// Clears the output box and its error color.
    /// </summary>
    void OnClearOutput(object sender, EventArgs e)
    {
      ClearOutputBox();
    }

    /// <summary>
    /// Copies the selected output text.
    /// </summary>
    void OnCopyOutput(object sender, EventArgs e)
    {
      m_richTextBox.Copy();
    }

    /// <summary>
    /// Undo in the selected tab; does nothing with no tab.
    /// </summary>
    void OnEditUndo(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      tabPage?.Undo();
    }

    /// <summary>
    /// Redo in the selected tab; does nothing with no tab.
    /// </summary>
    void OnEditRedo(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      tabPage?.Redo();
    }

    /// <summary>
    /// The editor's clipboard handler methods take event-style arguments, so null is passed for
    /// both.
    /// </summary>
    void OnEditCut(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        tabPage.ActiveTextAreaControl.TextArea.ClipboardHandler.Cut(null, null);
    }

    /// <summary>
    /// Copies the editor selection through the clipboard handler.
    /// </summary>
    void OnEditCopy(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        tabPage.ActiveTextAreaControl.TextArea.ClipboardHandler.Copy(null, null);
    }

    /// <summary>
    /// Pastes into the editor through the clipboard handler.
    /// </summary>
    void OnEditPaste(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        tabPage.ActiveTextAreaControl.TextArea.ClipboardHandler.Paste(null, null);
    }

    /// <summary>
    /// Deletes through the clipboard handler.
    /// </summary>
    void OnEditDelete(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        tabPage.ActiveTextAreaControl.TextArea.ClipboardHandler.Delete(null, null);
    }

    /// <summary>
    /// Selects all text through the clipboard handler.
    /// </summary>
    void OnEditSelectAll(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        tabPage.ActiveTextAreaControl.TextArea.ClipboardHandler.SelectAll(null, null);
    }

    /// <summary>
    /// Removes the selection without changing the text.
    /// </summary>
    void OnEditSelectNone(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        tabPage.ActiveTextAreaControl.TextArea.SelectionManager.ClearSelection();
    }

    /// <summary>
    /// Enables Undo and Redo each time the edit menu opens; both are disabled for read-only
    /// documents, which includes every page while debugging.
    /// </summary>
    void OnEditOpening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage == null)
        return;
      bool readOnly = tabPage.Document.ReadOnly;
      if (readOnly || !tabPage.Document.UndoStack.CanUndo)
        this.m_menu_item_undo.Enabled = false;
      else
        this.m_menu_item_undo.Enabled = true;
      if (readOnly || !tabPage.Document.UndoStack.CanRedo)
        this.m_menu_item_redo.Enabled = false;
      else
        this.m_menu_item_redo.Enabled = true;
    }

    /// <summary>
    /// Indents the selection; with no selection it does nothing.
    /// </summary>
    void OnEditIndentBlock(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
      {
        TextArea textArea = tabPage.ActiveTextAreaControl.TextArea;
        if (textArea.SelectionManager.HasSomethingSelected)
        {
          bool allowIndent = true;
          // A selection inside a single line gets the indentation string inserted at the start of
          // the line, and the selection end moves right by its length: end column 9 with
          // four-space indentation becomes 13.
          if (textArea.SelectionManager.SelectionCollection.Count == 1)
          {
            ICSharpCode.TextEditor.Document.ISelection selection = textArea.SelectionManager.SelectionCollection[0];
            if (selection.StartPosition.Y == selection.EndPosition.Y)
            {
              int offset = tabPage.Document.GetLineSegment(selection.StartPosition.Y).Offset;
              string indentation = ICSharpCode.TextEditor.Actions.Tab.GetIndentationString(tabPage.Document);
              tabPage.Document.Insert(offset, indentation);
              ICSharpCode.TextEditor.TextLocation endLocation = new ICSharpCode.TextEditor.TextLocation(selection.EndPosition.Column + indentation.Length, selection.EndPosition.Line);
              selection.EndPosition = endLocation;
              allowIndent = false;
            }
          }
          // Multi-line selections, and several selections, are indented by sending Tab to the
          // editor.
          if (allowIndent)
            tabPage.ActiveTextAreaControl.TextArea.ExecuteDialogKey(Keys.Tab);
        }
      }
    }

    /// <summary>
    /// Shift+Tab sent to the editor removes one indentation level from the selected lines.
    /// </summary>
    void OnEditUnindentBlock(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        tabPage.ActiveTextAreaControl.TextArea.ExecuteDialogKey(Keys.Shift | Keys.Tab);
    }

    /// <summary>
    /// Prefixes the selected lines, or the caret line, with '#' through CommentSelection.
    /// </summary>
    void OnEditCommentBlock(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        new CommentSelection().Execute(tabPage.ActiveTextAreaControl.TextArea);
    }

    /// <summary>
    /// Removes one '#' from commented lines through UncommentSelection.
    /// </summary>
    void OnEditUncomment(object sender, EventArgs e)
    {
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
        new UncommentSelection().Execute(tabPage.ActiveTextAreaControl.TextArea);
    }

    /// <summary>
    /// Opens the tab's search box pre-filled with the current selection and its start position.
    /// </summary>
    void OnFindAndReplace(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        SearchProvider searchBox = tabpage.SearchProvider;
        searchBox.Show(searchBox.ActionGetCurrentSelection(tabpage), searchBox.ActionGetCurrentSelectionStart(tabpage));
      }
    }

    /// <summary>
    /// Repeats the last search downwards in the selected tab.
    /// </summary>
    void OnEditFindNext(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
        tabpage.SearchProvider.FindNext(SearchDirection.Down);
    }

    /// <summary>
    /// Repeats the last search upwards in the selected tab.
    /// </summary>
    void OnEditFindPrevious(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
        tabpage.SearchProvider.FindNext(SearchDirection.Up);
    }

    /// <summary>
    /// Shows the options dialog owned by this form.
    /// </summary>
    void OnOptionsPaths(object sender, EventArgs e)
    {
      OptionsForm.ShowOptionsDialog(this);
    }

    /// <summary>
    /// Flipping Checked raises CheckedChanged, which updates Intellisense.Enabled in
    /// OnIntelliclunkCheckChanged.
    /// </summary>
    void OnOptionsIntelliClunk(object sender, EventArgs e)
    {
      this.useIntelliClunkToolStripMenuItem.Checked = !this.useIntelliClunkToolStripMenuItem.Checked;
    }

    /// <summary>
    /// Opens the web help or the local help file, chosen by the plug-in's
    /// UseOnlineHelpForRhinoScriptSyntax setting.
    /// </summary>
    void OnHelpShowChm(object sender, EventArgs e)
    {
      if (IronPythonPlugIn.thePlugIn.UseOnlineHelpForRhinoScriptSyntax)
      {
        LaunchWebpage("http://developer.example/api/RhinoScriptSyntax/");
      }
      else
      {
        ShowHelpChm();
      }
    }

    /// <summary>
    /// Packs the library browser's selected module and method into a tuple; either part can be
    /// null.
    /// </summary>
    private Tuple<string, string> getSelectedModuleAndMethod()
    {
      string selectedModule;
      string selectedMethod;
      libraryBrowserControl1.GetSelectedMethod(out selectedModule, out selectedMethod);

      return Tuple.Create(selectedModule, selectedMethod);
    }

    /// <summary>
    /// F1 help: the web address gets a "#module-method" anchor only when both a module and a method
    /// are selected in the library browser.
    /// </summary>
    private void ScriptForm_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      string url = "http://developer.example/api/RhinoScriptSyntax/";
      var selected = getSelectedModuleAndMethod();
      if ((selected.Item1 != null) && (selected.Item2 != null))
      {
        url = "http://developer.example/api/RhinoScriptSyntax/#" + selected.Item1 + "-" + selected.Item2;
      }

      if (IronPythonPlugIn.thePlugIn.UseOnlineHelpForRhinoScriptSyntax)
      {
        LaunchWebpage(url);
      }
      else
      {
        ShowHelpChm();
      }
    }

    /// <summary>
    /// Opens the fundamentals guide in the default browser.
    /// </summary>
    void OnHelpBasics(object sender, EventArgs e)
    {
      LaunchWebpage("http://developer.example/guides/rhinopython/#fundamentals");
    }

    /// <summary>
    /// Opens the online guides in the default browser.
    /// </summary>
    void OnHelpOnline(object sender, EventArgs e)
    {
      LaunchWebpage("http://developer.example/guides/rhinopython");
    }

    /// <summary>
    /// Opens the online samples in the default browser.
    /// </summary>
    void OnHelpSamplesOnline(object sender, EventArgs e)
    {
      LaunchWebpage("http://developer.example/samples/#rhinopython");
    }

    /// <summary>
    /// Opens the forum in the default browser.
    /// </summary>
    void OnHelpDiscourse(object sender, EventArgs e)
    {
      LaunchWebpage("https://forum.example/c/scripting");
    }

    /// <summary>
    /// Process.Start with an address opens it in the default handler; failures are reported to
    /// Rhino instead of thrown.
    /// </summary>
    static void LaunchWebpage(string url)
    {
      try
      {
        Process.Start(url);
      }
      catch (Exception e)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(e);
      }
    }

    /// <summary>
    /// Opens the web help page for a function; returns early unless both module and method are
    /// non-empty.
    /// </summary>
    public void ShowOnlineHelp(string module, string method)
    {
      if (string.IsNullOrEmpty(module) || string.IsNullOrEmpty(method))
        return;
      LaunchWebpage("http://developer.example/api/RhinoScriptSyntax/#" + module + "-" + method);
    }

    /// <summary>
    /// Opens the local help file found next to the plug-in assembly, at a function's topic when one
    /// can be chosen; nothing happens when the file is missing.
    /// </summary>
    public void ShowHelpChm()
    {
      string assembly_dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      if (string.IsNullOrWhiteSpace(assembly_dir))
      {
        return;
      }
      string chm_path = Path.Combine(assembly_dir, "RhinoIronPython.chm");
      if (File.Exists(chm_path))
      {
        try
        {
          // Topic choice: the library browser selection wins; otherwise the word under the editor
          // caret is used if the editor has focus.
          string selected_scriptsyntax_node = this.libraryBrowserControl1.SelectedRhinoScriptNode();
          if (string.IsNullOrEmpty(selected_scriptsyntax_node))
          {
            TextArea textArea = m_script_tab_control.SelectedTab.ActiveTextAreaControl.TextArea;
            if (textArea.Focused)
            {
              try
              {
                int lineNumber = textArea.Document.GetLineNumberForOffset(textArea.Caret.Offset);
                string word = textArea.Document.GetLineSegment(lineNumber).GetWord(textArea.Caret.Column).Word;
                // The caret word must be longer than 4 characters and be known to Intellisense as
                // a RhinoScriptSyntax function before it is used as the topic.
                if ((word != null) && (word.Length > 4))
                {
                  if (Ripe.SharpDev.CodeComplete.Intellisense.IsRhinoScriptSyntaxFunction(word))
                    selected_scriptsyntax_node = word;
                }
              }
              catch (Exception e)
              {
                Rhino.Runtime.HostUtils.ExceptionReport(e);
              }
            }
          }

          // With no topic the help file opens at its start; with one, hh.exe is given the file and
          // a Functions page, so "AddLine" opens "/Functions/AddLine.htm" inside it.
          if (string.IsNullOrEmpty(selected_scriptsyntax_node))
          {
            Process.Start(chm_path);
          }
          else
          {
            ProcessStartInfo p = new ProcessStartInfo("hh.exe");
            string arg = string.Format("mk:@MSITStore:{0}::/Functions/{1}.htm", chm_path, selected_scriptsyntax_node);
            p.Arguments = arg;
            Process.Start(p);
          }
        }
        catch (Exception e)
        {
          Rhino.Runtime.HostUtils.ExceptionReport(e);
        }
      }
    }

    /// <summary>
    /// Opens the sample file whose path was stored in the menu item's Tag by BuildSamplesMenu.
    /// </summary>
    void SamplesItemClickedEvent(object sender, EventArgs e)
    {
      ToolStripMenuItem item = sender as ToolStripMenuItem;
      if (item != null)
      {
        string path = item.Tag as string;
        if (!string.IsNullOrEmpty(path))
        {
          Documents.OpenDocument(path, true);
        }
      }
    }

    /// <summary>
    /// Builds a tooltip from the comment block at the top of a file: lines starting with "##" are
    /// skipped, other "#" lines lose one '#' and are trimmed, and the first non-comment line ends
    /// it.
    /// </summary>
    string GetToolTip(string filename)
    {
      string toolTip = null;
      try
      {
        string[] lines = System.IO.File.ReadAllLines(filename);
        for (int i = 0; i < lines.Length; i++)
        {
          // Example: "# Draws a box", "## note", "#  in 3D", "import x" gives the tooltip "Draws a
          // box\nin 3D".
          if (!lines[i].StartsWith("#"))
            break;
          if (lines[i].StartsWith("##"))
            continue;
          string line = lines[i].Substring(1).Trim();
          if (toolTip == null)
            toolTip = line;
          else
            toolTip += "\n" + line;
        }
      } catch { }
      // Null when the file has no leading comment lines or cannot be read, since read errors are
      // swallowed.
      return toolTip;
    }

    /// <summary>
    /// Builds the Samples submenu lazily the first time the Help menu opens; once filled it is left
    /// alone until OnRecycleSamples empties it.
    /// </summary>
    void helpToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
    {
      if (this.openSampleToolStripMenuItem.DropDownItems == null || this.openSampleToolStripMenuItem.DropDownItems.Count > 0)
        return;
      this.BuildSamplesMenu();
    }

    /// <summary>
    /// Fills the Samples submenu with one item per .py file in the samples folder, an Advanced
    /// submenu for the "advanced" subfolder, then a separator and a Reset Samples item.
    /// </summary>
    void BuildSamplesMenu()
    {
      List<ToolStripMenuItem> menu_items = new List<ToolStripMenuItem>();
      List<ToolStripMenuItem> advanced_menu_items = new List<ToolStripMenuItem>();
      EventHandler del = new EventHandler(this.SamplesItemClickedEvent);
      string samples_dir = IronPythonPlugIn.thePlugIn.SamplesDirectory();

      if (System.IO.Directory.Exists(samples_dir))
      {
        var files = System.IO.Directory.GetFiles(samples_dir);
        if (files != null && files.Length >= 1)
        {
          for (int i = 0; i < files.Length; i++)
          {
            if (!files[i].EndsWith(".py", StringComparison.InvariantCultureIgnoreCase))
              continue;
            string filename = System.IO.Path.GetFileNameWithoutExtension(files[i]);
            // The number is the file's index among all files, so skipped non-.py files leave gaps:
            // files a.py, b.txt, c.py give "1 a" and "3 c".
            ToolStripMenuItem item = new ToolStripMenuItem(string.Format("{0} {1}", i + 1, filename));
            string tip = GetToolTip(files[i]);
            if (!string.IsNullOrEmpty(tip))
              item.ToolTipText = tip;
            item.Click += del;
            item.Tag = files[i];
            menu_items.Add(item);
          }

          // The advanced folder is looked at only inside this branch, so it is only reached when
          // the main samples folder has at least one file.
          samples_dir = System.IO.Path.Combine(samples_dir, "advanced");
          if (System.IO.Directory.Exists(samples_dir)) 
          {
            files = System.IO.Directory.GetFiles(samples_dir);
            if (files != null && files.Length >= 1)
            {
              for (int i = 0; i < files.Length; i++)
              {
                if (!files[i].EndsWith(".py", StringComparison.InvariantCultureIgnoreCase))
                  continue;
                string filename = System.IO.Path.GetFileNameWithoutExtension(files[i]);
                ToolStripMenuItem item = new ToolStripMenuItem(string.Format("{0} {1}", i + 1, filename));
                string tip = GetToolTip(files[i]);
                if (!string.IsNullOrEmpty(tip))
                  item.ToolTipText = tip;
                item.Tag = files[i];
                item.Click += del;
                advanced_menu_items.Add(item);
              }
            }
          }
        }
      }

      // The Advanced submenu is added after the top-level samples and only when it has items.
      if (advanced_menu_items.Count > 0)
      {
        ToolStripMenuItem item = new ToolStripMenuItem("Advanced");
        item.DropDownItems.AddRange(advanced_menu_items.ToArray());
        menu_items.Add(item);
      }

      this.openSampleToolStripMenuItem.DropDownItems.AddRange(menu_items.ToArray());
      this.openSampleToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
      
      ToolStripMenuItem recycleMenuItem = new ToolStripMenuItem(Rhino.UI.LOC.STR("Reset Samples"), null, new EventHandler(this.OnRecycleSamples));
      recycleMenuItem.ToolTipText = Rhino.UI.LOC.STR("Reset samples to their original state");
      this.openSampleToolStripMenuItem.DropDownItems.Add(recycleMenuItem);
    }

    /// <summary>
    /// Empties the Samples submenu (including this item) and writes the samples to the samples
    /// folder again; the next Help menu opening rebuilds the list.
    /// </summary>
    void OnRecycleSamples(object sender, EventArgs e)
    {
      openSampleToolStripMenuItem.DropDownItems.Clear();
      IronPythonPlugIn.thePlugIn.WriteSamplesTo(IronPythonPlugIn.thePlugIn.SamplesDirectory());
    }

    /// <summary>
    /// Shows a script exception in the output box with the error background, as the message
    /// followed by the Python stack trace.
    /// </summary>
    public void ShowException(Exception ex)
    {
      m_richTextBox.Clear();
      m_richTextBox.BackColor = ErrorColor();

      string s = RhinoPython.PythonScriptScope.GetStackTrace(ex).Trim();
      string output = string.Format("Message: {0}\n\n{1}", ex.Message, s);
      // When the trace already ends with the message, the trace alone is shown so the message does
      // not appear twice.
      if (s.EndsWith(ex.Message))
        output = s;
      m_richTextBox.Text = output;

      if (string.IsNullOrEmpty(s))
        return;
      // We write out the temp script file instead of using custom line numbers
      int index = s.LastIndexOf("TempScript.py", StringComparison.Ordinal);
      if (index > 0)
        index = s.IndexOf("line ", index, StringComparison.Ordinal);
      if (index > 0)
      {
        int start = index + "line ".Length;
        int end = s.IndexOf(',', start);
        int line_num;
        if (end > start &&
            int.TryParse(s.Substring(start, end - start), out line_num))
        {
        }
      }
    }

    /// <summary>
    /// Double-clicking a traceback line in an error display opens the file it names and moves the
    /// caret to its line.
    /// </summary>
    void OnTextBoxDoubleClick(Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // The error background set by ShowException is the only signal that the output box holds a
      // traceback.
      if (m_richTextBox.BackColor != ErrorColor())
        return;

      int line_start = m_richTextBox.GetCharIndexFromPosition(e.Location);
      int line_index = m_richTextBox.GetLineFromCharIndex(line_start);
      var lines = m_richTextBox.Lines;
      if (lines == null || line_index < 0 || line_index >= lines.Length)
      {
        return;
      }
      string line = m_richTextBox.Lines[line_index];
      if (string.IsNullOrEmpty(line))
        return;

      line = line.Trim();
      int lineNumber = 0;
      int comma = line.IndexOf(',');
      if (line.StartsWith("line ") && comma > 5)
      {
        int len = comma - "line ".Length;
        // line number is 0 based!!
        if (int.TryParse(line.Substring("line ".Length, len).Trim(), out lineNumber))
          --lineNumber;
      }

      // The file path is the text between the first two double quotes on the line, and it must
      // exist on disk.
      int quote_start = line.IndexOf("\"", StringComparison.Ordinal);
      if (quote_start < 0)
        return;
      int quote_end = line.IndexOf("\"", quote_start + 1, StringComparison.Ordinal);
      if (quote_end <= quote_start)
        return;
      string filePath = line.Substring(quote_start + 1, quote_end - quote_start - 1);
      if (!File.Exists(filePath))
        return;

      // The temporary script is not opened as a file; its path maps back to the document that was
      // run, via g_tempScriptId.
      Guid activated_document = filePath.EndsWith("TempScript.py") ? g_tempScriptId : Documents.OpenDocument(filePath, true);
      if (activated_document != Guid.Empty)
      {
        EditorTabPage editor_tab = m_script_tab_control.SelectedTab;
        if (editor_tab != null)
        {
          // Moves the caret in the selected tab, which opening or activating the document is
          // expected to have made current.
          editor_tab.ActiveTextAreaControl.Caret.Line = lineNumber;
          editor_tab.Focus();
        }
      }
    }

    /// <summary>
    /// Background color of the output box while it shows an exception; also tested by
    /// OnTextBoxDoubleClick.
    /// </summary>
    static Color ErrorColor()
    {
      return Color.MistyRose;
    }

    /// <summary>
    /// Depth-first search of a menu item and its submenus for a matching ShortcutKeys value; a
    /// match is clicked and reported as found.
    /// </summary>
    bool KeyDownHelper(ToolStripMenuItem menuitem, Keys k)
    {
      if (menuitem.ShortcutKeys == k)
      {
        // The F1 help item is reported as matched but not clicked here.
        if ( menuitem != this.python_help_contents_menu_item )
          menuitem.PerformClick();
        return true;
      }
      int count = menuitem.DropDownItems.Count;
      for (int i = 0; i < count; i++)
      {
        ToolStripMenuItem submenu = menuitem.DropDownItems[i] as ToolStripMenuItem;
        if (submenu != null)
        {
          if (KeyDownHelper(submenu, k))
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// First key handler, run through KeyPreview: maps keys to menu shortcuts so they work while
    /// the editor has focus.
    /// </summary>
    void ScriptFormKeyDownEvent(Object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // General hack. Typically, return and space are intended for the textbox and not the form.
      // This avoids some weirdness that occurs when modifying script and pressing return or space.
      if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
        return;

      // Ctrl+Tab moves to the next open document; the key then still goes through the shortcut
      // search below.
      if (e.Control && e.KeyCode == Keys.Tab)
      {
        ScriptEditor.Model.Documents.SetActiveFileToNext();
      }

      // Unmodified keys other than F1, F3, F5, F9, Delete and Backspace are left for the editor,
      // so plain typing is never searched as a shortcut.
      if (ModifierKeys == Keys.None &&
          e.KeyCode != Keys.F1 && e.KeyCode != Keys.F3 && e.KeyCode != Keys.F5 && e.KeyCode != Keys.F9 &&
          e.KeyCode != Keys.Delete && e.KeyCode != Keys.Back)
      {
        return;
      }

      // Every top-level menu is searched, including Edit, whose drop-down is the shared edit menu;
      // Ctrl+S, for example, clicks Save and is marked handled so the tab does not see it.
      int count = this.menuStrip1.Items.Count;
      for (int i = 0; i < count; i++)
      {
        ToolStripMenuItem item = this.menuStrip1.Items[i] as ToolStripMenuItem;
        if (item != null && KeyDownHelper(item, e.KeyData))
        {
          e.Handled = true;
          break;
        }
      }
    }

    /// <summary>
    /// Rebuilds the Recent Files list each time it opens, limited by the MRU.FilesInList setting
    /// (default 10).
    /// </summary>
    void OnRecentScriptsOpening(object sender, EventArgs e)
    {
      ToolStripDropDownItem dropdown = sender as ToolStripDropDownItem;
      if (dropdown != null)
      {
        int max_file_count = IronPythonPlugIn.thePlugIn.Settings.GetInteger("MRU.FilesInList", 10);
        MRUFileServer.BuildMRUMenuItems(dropdown, max_file_count);
      }
    }

    /// <summary>
    /// Clears the recent-files records.
    /// </summary>
    void OnClearMruList(object sender, EventArgs e)
    {
      MRUFileServer.ClearAllMruRecords();
    }

    /// <summary>
    /// Keeps Intellisense in step with the IntelliClunk check mark.
    /// </summary>
    void OnIntelliclunkCheckChanged(object sender, EventArgs e)
    {
      Intellisense.Enabled = this.useIntelliClunkToolStripMenuItem.Checked;
    }

    /// <summary>
    /// Single-clicking an output line that begins with "http:" opens it; only that prefix is
    /// recognized.
    /// </summary>
    void OnTextBoxClick(Object sender, System.Windows.Forms.MouseEventArgs e)
    {
      int line_start = m_richTextBox.GetCharIndexFromPosition(e.Location);
      int line_index = m_richTextBox.GetLineFromCharIndex(line_start);
      var lines = m_richTextBox.Lines;
      if (lines == null || line_index < 0 || line_index >= lines.Length)
      {
        return;
      }
      string line = m_richTextBox.Lines[line_index];
      if (string.IsNullOrEmpty(line))
        return;

      if (line.StartsWith("http:"))
      {
        try
        {
          Process.Start(line);
        }
        catch(Exception)
        {
          // The failure message is shown only for the first failed launch.
          if (!m_bLaunchExceptionOccured)
            Rhino.UI.Dialogs.ShowMessage("Unable to launch browser", "Error");
          m_bLaunchExceptionOccured = true;
        }
      }
    }

    /// <summary>
    /// Gives keyboard focus to the selected editor tab once the form is shown.
    /// </summary>
    void ScriptForm_Shown(object sender, EventArgs e)
    {
      Control target = this.m_script_tab_control.SelectedTab;
      if (target != null)
        target.Focus();
    }

    /// <summary>
    /// Toggles a breakpoint at the caret in the selected tab.
    /// </summary>
    void OnToggleBreakPoint(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
        tabpage.ToggleBreakPoint();
    }

    /// <summary>
    /// Clears the selected tab's breakpoints.
    /// </summary>
    void OnClearAllBreakpoints(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
        tabpage.ClearAllBreakPoints();
    }

    /// <summary>
    /// Shuts down the Python host so it starts fresh on next use; refused while stopped at a
    /// breakpoint.
    /// </summary>
    void OnResetPython(object sender, EventArgs e)
    {
      if (m_bInBreakPoint)
      {
        string message = Rhino.UI.LOC.STR("Engine can not be reset while debugging");
        string caption = Rhino.UI.LOC.STR("Reset Engine");
        Rhino.UI.Dialogs.ShowMessage(message, caption);
      }
      else
      {
        RhinoPython.Host.ShutDown();
        this.m_richTextBox.Text = Rhino.UI.LOC.STR("PYTHON ENGINE RESET");
      }
    }

    /// <summary>
    /// Current debug state, read-only from outside the form.
    /// </summary>
    public StepResult DebuggingState { get { return m_result; } }

    /// <summary>
    /// Same as SetupDebugging(false).
    /// </summary>
    public void SetDebuggingOff()
    {
      SetupDebugging(false);
    }

    /// <summary>
    /// Switches the form between debugging and idle: step and stop controls follow the flag, pages
    /// become read-only while debugging, and the call stack list is emptied either way.
    /// </summary>
    public void SetupDebugging(bool on)
    {
      // The state is reset to idle first; only the debugging branch sets it to Continue.
      m_bInBreakPoint = false;
      m_result = StepResult.NotDebugging;
      m_btnStepInto.Enabled = on;
      m_btnStepOut.Enabled = on;
      m_btnStepOver.Enabled = on;
      m_btnStopDebug.Enabled = on;

      m_mnuStepInto.Enabled = on;
      m_mnuStepOut.Enabled = on;
      m_mnuStepOver.Enabled = on;
      m_mnuStopDebug.Enabled = on;

      this.m_listCallStack.Items.Clear();
      this.m_script_tab_control.SetAllPagesReadOnly(on);
      if (on)
      {
        m_result = StepResult.Continue;
        m_btnRunScript.ToolTipText = Rhino.UI.LOC.STR("Continue [F5]");
        m_mnuStartDebugging.Text = Rhino.UI.LOC.STR("Continue");
        // Index 1 is the Variables panel; idle switches back to index 0, the Output panel.
        this.m_panelTabs.SelectedIndex = 1;
      }
      else
      {
        m_btnRunScript.ToolTipText = Rhino.UI.LOC.STR("Start Debugging [F5]");
        m_mnuStartDebugging.Text = Rhino.UI.LOC.STR("Start Debugging");
        EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
        // -1 removes the current-line marker left from the last stop.
        if (tabPage != null)
          tabPage.SetActiveBreakPoint(-1);

        this.m_debugVariableList.SetTracebackFrame(null);
        this.m_panelTabs.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Called at a debug stop: shows the stopped line, variables and call stack, then waits on a
    /// command-line prompt and returns the chosen step action.
    /// </summary>
    public StepResult DebugBreakpoint(TraceBackFrame frame, string scriptPath, int lineNumber, Guid startScriptId)
    {
      m_bInBreakPoint = true;
      if (this.WindowState == FormWindowState.Minimized)
        this.WindowState = FormWindowState.Normal;


      // A stop in the temporary script activates the document that was run instead of opening the
      // temporary file.
      if (scriptPath == ScriptDocument.TempScriptPath)
        Documents.SetActiveDoc(startScriptId);
      else
        Documents.OpenDocument(scriptPath, true);
      this.m_script_tab_control.SetAllPagesReadOnly(true);
      EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
      if (tabPage != null)
      {
        --lineNumber;
        ICSharpCode.TextEditor.TextLocation pos = new ICSharpCode.TextEditor.TextLocation(0, lineNumber);
        tabPage.ActiveTextAreaControl.Caret.Position = pos;
        tabPage.SetActiveBreakPoint(lineNumber);

        tabPage.Focus();
      }
      this.m_debugVariableList.SetTracebackFrame(frame);
      this.m_listCallStack.Items.Clear();
      // Walks f_back from the current frame outwards, so the innermost frame is the first list
      // entry.
      for (TraceBackFrame f = frame; f != null; f = f.f_back)
      {
        string s = f.f_code.co_filename;
        int line = (int)f.f_lineno;
        CallstackItem item = new CallstackItem(s, line);
        this.m_listCallStack.Items.Add(item);
      }
      // Prompt echo is turned off during the prompt and turned back on afterwards only if it was
      // on before.
      bool echo = Rhino.ApplicationSettings.AppearanceSettings.EchoPromptsToHistoryWindow;
      if (echo)
        Rhino.ApplicationSettings.AppearanceSettings.EchoPromptsToHistoryWindow = false;
      GetOption go = new GetOption();
      go.SetCommandPrompt(@"python debug");
      int option_cont = go.AddOption("Continue");
      int option_stepin = go.AddOption("StepInto");
      int option_stepover = go.AddOption("StepOver");
      int option_stepout = go.AddOption("StepOut");
      int option_to_end = go.AddOption("RunToEnd");
      int option_stop = go.AddOption("Stop");
      // Accepting nothing lets the empty Enter sent by SendKeystrokes end the prompt; transparent
      // commands are blocked while it waits.
      go.AcceptNothing(true);
      go.EnableTransparentCommands(false);
      Rhino.Input.GetResult result = go.Get();
      if (echo)
        Rhino.ApplicationSettings.AppearanceSettings.EchoPromptsToHistoryWindow = true;
      // Only an option click sets the result here; an Enter leaves m_result as set by the button
      // or key handler that sent it, for example StepOver from F10.
      if (result == Rhino.Input.GetResult.Option)
      {
        // Break is the default for any option index not listed below.
        m_result = StepResult.Break;
        int opt = go.OptionIndex();
        if (option_cont == opt)
          m_result = StepResult.Continue;
        else if (option_stepin == opt)
          m_result = StepResult.StepIn;
        else if (option_stepover == opt)
          m_result = StepResult.StepOver;
        else if (option_stepout == opt)
          m_result = StepResult.StepOut;
        else if (option_to_end == opt)
          m_result = StepResult.RunToEnd;
        else if (option_stop == opt)
          m_result = StepResult.Break;
      }
      go.Dispose();
      // The current-line marker is removed before control returns to the running script.
      if (tabPage != null)
        tabPage.SetActiveBreakPoint(-1);
      m_bInBreakPoint = false;
      return m_result;
    }

    /// <summary>
    /// F5 and the run button: when idle this starts a debug run, otherwise it resumes from the
    /// current stop.
    /// </summary>
    void OnDebugContinue(object sender, EventArgs e)
    {
      if (m_result == StepResult.NotDebugging)
        OnDebugScript(sender, e);
      else
      {
        m_result = StepResult.Continue;
        Rhino.RhinoApp.SendKeystrokes("", true);
      }
    }

    /// <summary>
    /// Step handlers do nothing when idle; otherwise they set the next action and send Enter to end
    /// DebugBreakpoint's prompt.
    /// </summary>
    void OnDebugStepIn(object sender, EventArgs e)
    {
      if (m_result == StepResult.NotDebugging)
        return;
      m_result = StepResult.StepIn;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    /// <summary>
    /// Sets StepOut and ends the pending prompt.
    /// </summary>
    void OnDebugStepOut(object sender, EventArgs e)
    {
      if (m_result == StepResult.NotDebugging)
        return;
      m_result = StepResult.StepOut;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    /// <summary>
    /// Sets StepOver and ends the pending prompt.
    /// </summary>
    void OnDebugStepOver(object sender, EventArgs e)
    {
      if (m_result == StepResult.NotDebugging)
        return;
      m_result = StepResult.StepOver;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    /// <summary>
    /// Stop is passed to DebugBreakpoint's caller as Break.
    /// </summary>
    void OnDebugStop(object sender, EventArgs e)
    {
      if (m_result == StepResult.NotDebugging)
        return;
      m_result = StepResult.Break;
      Rhino.RhinoApp.SendKeystrokes("", true);
    }

    class CallstackItem
    {
      readonly int m_line;
      readonly string m_path;
      public CallstackItem(string path, int line) { m_path = path; m_line = line; }
      public override string ToString()
      {
        if (string.IsNullOrWhiteSpace(m_path))
          return "";
        try
        {
          string s = System.IO.Path.GetFileName(m_path);
          return string.Format("{0} | line {1}", s, m_line);
        }
        catch (Exception)
        {

        }
        return string.Format("{0} | line {1}", m_path, m_line);
      }

      public int Line { get { return m_line; } }
      public string FullPath { get { return m_path; } }
    }

    /// <summary>
    /// Double-clicking a call stack entry opens its file and moves the caret to the entry's 1-based
    /// line converted to a 0-based row.
    /// </summary>
    void CallstackItemDoubleClick(object sender, EventArgs e)
    {
      ListBox listbox = sender as ListBox;
      if (listbox != null)
      {
        CallstackItem item = listbox.SelectedItem as CallstackItem;
        if (item != null)
        {
          if (Documents.OpenDocument(item.FullPath, true) != Guid.Empty)
          {
            EditorTabPage tabPage = this.m_script_tab_control.SelectedTab;
            if (tabPage != null)
            {
              tabPage.ActiveTextAreaControl.Caret.Line = item.Line-1;
              tabPage.Focus();
            }
          }
        }
      }
    }

    /// <summary>
    /// Edit action that puts '#' at column 0 of each selected line, or of the caret line when
    /// nothing is selected, as one undo group so one Undo reverts it.
    /// </summary>
    class CommentSelection : AbstractEditAction
    {
      public override void Execute(ICSharpCode.TextEditor.TextArea textArea)
      {
        if (textArea.SelectionManager.SelectionIsReadonly)
          return;
        textArea.BeginUpdate();
        textArea.Document.UndoStack.StartUndoGroup();
        if (textArea.SelectionManager.HasSomethingSelected)
        {
          foreach (ICSharpCode.TextEditor.Document.ISelection selection in textArea.SelectionManager.SelectionCollection)
          {
            int startLine = selection.StartPosition.Y;
            int endLine = selection.EndPosition.Y;
            // A selection ending at column 0 does not include that last line: rows 2 to 5 ending
            // at column 0 comment rows 2 to 4.
            if (selection.EndPosition.X == 0)
              endLine -= 1;
            Convert(textArea.Document, startLine, endLine);
          }
        }
        else
        {
          int line = textArea.Caret.Line;
          Convert(textArea.Document, line, line);
        }
        textArea.Document.UndoStack.EndUndoGroup();
        textArea.Caret.ValidateCaretPos();
        textArea.EndUpdate();
        textArea.Refresh();
      }

      /// <summary>
      /// Inserts '#' at the start of every line from endLine back to startLine.
      /// </summary>
      private void Convert(ICSharpCode.TextEditor.Document.IDocument document, int startLine, int endLine)
      {
        for (int i = endLine; i >= startLine; i--)
        {
          ICSharpCode.TextEditor.Document.LineSegment seg = document.GetLineSegment(i);
          document.Insert(seg.Offset, "#");
        }
      }
    }

    /// <summary>
    /// Edit action that removes one '#' from each selected line, or the caret line, as one undo
    /// group.
    /// </summary>
    class UncommentSelection : AbstractEditAction
    {
      public override void Execute(ICSharpCode.TextEditor.TextArea textArea)
      {
        if (textArea.SelectionManager.SelectionIsReadonly)
          return;
        textArea.BeginUpdate();
        textArea.Document.UndoStack.StartUndoGroup();
        if (textArea.SelectionManager.HasSomethingSelected)
        {
          foreach (ICSharpCode.TextEditor.Document.ISelection selection in textArea.SelectionManager.SelectionCollection)
          {
            int startLine = selection.StartPosition.Y;
            int endLine = selection.EndPosition.Y;
            // As in CommentSelection, a selection ending at column 0 leaves its last line out.
            if (selection.EndPosition.X == 0)
              endLine -= 1;
            Convert(textArea.Document, startLine, endLine);
          }
        }
        else
        {
          int line = textArea.Caret.Line;
          Convert(textArea.Document, line, line);
        }
        textArea.Document.UndoStack.EndUndoGroup();
        textArea.Caret.ValidateCaretPos();
        textArea.EndUpdate();
        textArea.Refresh();
      }

      /// <summary>
      /// Lines whose trimmed text starts with '#' lose their first '#'; "    # x = 1" becomes "
      /// x = 1", and empty lines are skipped.
      /// </summary>
      private void Convert(ICSharpCode.TextEditor.Document.IDocument document, int startLine, int endLine)
      {
        for (int i = endLine; i >= startLine; i--)
        {
          ICSharpCode.TextEditor.Document.LineSegment seg = document.GetLineSegment(i);
          if (seg == null || seg.Length == 0)
            continue;
          string line = document.GetText(seg.Offset, seg.Length);
          if (line.Trim().StartsWith("#", StringComparison.OrdinalIgnoreCase))
          {
            int ch = line.IndexOf('#');
            string newline = line.Remove(ch, 1);
            document.Replace(seg.Offset, seg.Length, newline);
          }
        }
      }
    }

    /// <summary>
    /// Flips each fold separately, so open folds close and closed folds open, then asks the folding
    /// manager to update the view.
    /// </summary>
    void OnEditToggleOutlining(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        IList<FoldMarker> list = tabpage.Document.FoldingManager.FoldMarker;
        if (list != null)
        {
          for (int i = 0; i < list.Count; i++)
          {
            list[i].IsFolded = !list[i].IsFolded;
          }
          tabpage.Document.FoldingManager.UpdateFoldings(null, null);
        }
        tabpage.ActiveTextAreaControl.Refresh();
        tabpage.Focus();
      }
    }

    /// <summary>
    /// Folds every fold marker, then updates the view and returns focus to the editor.
    /// </summary>
    void OnEditCollapseOutlining(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        IList<FoldMarker> list = tabpage.Document.FoldingManager.FoldMarker;
        if (list != null)
        {
          for (int i = 0; i < list.Count; i++)
          {
            list[i].IsFolded = true;
          }
          tabpage.Document.FoldingManager.UpdateFoldings(null, null);
        }
        tabpage.ActiveTextAreaControl.Refresh();
        tabpage.Focus();
      }
    }

    /// <summary>
    /// Runs the editor's lower-case action on the active text area.
    /// </summary>
    void OnEditToLowerCase(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        ToLowerCase action = new ToLowerCase();
        action.Execute(tabpage.ActiveTextAreaControl.TextArea);
      }
    }

    /// <summary>
    /// Runs the editor's upper-case action on the active text area.
    /// </summary>
    void OnEditToUpperCase(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        ToUpperCase action = new ToUpperCase();
        action.Execute(tabpage.ActiveTextAreaControl.TextArea);
      }
    }

    /// <summary>
    /// Runs the editor's leading-whitespace removal action.
    /// </summary>
    void OnEditRemoveLeadingSpaces(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        RemoveLeadingWS action = new RemoveLeadingWS();
        action.Execute(tabpage.ActiveTextAreaControl.TextArea);
      }
    }

    /// <summary>
    /// Runs the editor's trailing-whitespace removal action.
    /// </summary>
    void OnEditRemoveTrailingSpaces(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        RemoveTrailingWS action = new RemoveTrailingWS();
        action.Execute(tabpage.ActiveTextAreaControl.TextArea);
      }
    }

    /// <summary>
    /// Runs the editor's action that turns leading spaces into tabs.
    /// </summary>
    void OnEditConvertSpacesToTabs(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        ConvertLeadingSpacesToTabs action = new ConvertLeadingSpacesToTabs();
        action.Execute(tabpage.ActiveTextAreaControl.TextArea);
      }
    }

    /// <summary>
    /// Runs the editor's action that turns leading tabs into spaces.
    /// </summary>
    void OnEditConvertTabsToSpaces(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        ConvertLeadingTabsToSpaces action = new ConvertLeadingTabsToSpaces();
        action.Execute(tabpage.ActiveTextAreaControl.TextArea);
      }
    }

    /// <summary>
    /// Matches the check in OnResetPython by disabling the reset item while stopped at a
    /// breakpoint.
    /// </summary>
    void OnToolsMenuOpening(object sender, EventArgs e)
    {
      this.m_mnuResetScriptEngine.Enabled = !this.m_bInBreakPoint;
    }

    /// <summary>
    /// Prints the selected tab's document with the printer chosen in the print dialog.
    /// </summary>
    private void printToolStripMenuItem_Click(object sender, EventArgs e)
    {
      EditorTabPage tabpage = this.m_script_tab_control.SelectedTab;
      if (tabpage != null)
      {
        PrintDialog dialog = new PrintDialog();
        if (dialog.ShowDialog() == DialogResult.OK)
        {
          tabpage.PrintDocument.PrinterSettings = dialog.PrinterSettings;
          tabpage.PrintDocument.Print();
        }
      }
    }

    /// <summary>
    /// Resets the engine, then starts a debug run of the active script.
    /// </summary>
    private void OnDebugScriptReset(object sender, EventArgs e)
    {
      this.OnResetPython(sender, e);
      this.OnDebugScript(sender, e);
    }

    /// <summary>
    /// When the window gets focus, reloads the selected document if it changed on disk.
    /// </summary>
    private void ScriptForm_Activated(object sender, EventArgs e)
    {
      EditorTabPage editTab = this.m_script_tab_control.SelectedTab;
      if (editTab == null)
        return;
      if (Documents.DocumentFromId(editTab.DocumentId).ModifiedExternally)
        Documents.ReloadDocument(this.m_script_tab_control.SelectedTab.DocumentId, true);
    }

    private void ScriptForm_Deactivate(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Reloads a document changed on disk only when it is the one shown in the selected tab.
    /// </summary>
    void DocumentEvents_OnDocumentModifiedExternally(Guid obj)
    {
      if (this.m_script_tab_control.SelectedTab.DocumentId == obj)
        Documents.ReloadDocument(obj, true);
    }

    /// <summary>
    /// Disposes the designer's components container before the base form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: menus with their shortcut keys (searched by KeyDownHelper), the toolbar
    /// whose placeholder images LoadIcons replaces, the splitters, and the Output, Variables and
    /// Call Stack panels; step and stop items start disabled until SetupDebugging(true).
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
      System.Windows.Forms.ToolStripMenuItem exitIronPythonToolStripMenuItem;
      System.Windows.Forms.ToolStripSeparator ToolStripSeparator11;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptForm));
      this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
      this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
      this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.saveAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.m_mru_menu = new System.Windows.Forms.ToolStripMenuItem();
      this.clearListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
      this.clearListToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.m_btnNewFile = new System.Windows.Forms.ToolStripButton();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.m_editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_mnuStartDebugging = new System.Windows.Forms.ToolStripMenuItem();
      this.startWithoutDebuggingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
      this.m_mnuStepInto = new System.Windows.Forms.ToolStripMenuItem();
      this.m_mnuStepOver = new System.Windows.Forms.ToolStripMenuItem();
      this.m_mnuStepOut = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
      this.toggleBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearAllBreakpointsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator22 = new System.Windows.Forms.ToolStripSeparator();
      this.m_mnuStopDebug = new System.Windows.Forms.ToolStripMenuItem();
      this.optionsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.pathsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
      this.useIntelliClunkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_mnuResetScriptEngine = new System.Windows.Forms.ToolStripMenuItem();
      this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.python_help_contents_menu_item = new System.Windows.Forms.ToolStripMenuItem();
      this.openSampleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.python_help_online_menu_item = new System.Windows.Forms.ToolStripMenuItem();
      this.python_help_samples_menu_item = new System.Windows.Forms.ToolStripMenuItem();
      this.python_help_discourse_menu_item = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator24 = new System.Windows.Forms.ToolStripSeparator();
      this.python_help_basics_menu_item = new System.Windows.Forms.ToolStripMenuItem();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.m_outputContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.m_splitContainer = new System.Windows.Forms.SplitContainer();
      this.m_script_panel = new System.Windows.Forms.Panel();
      this.m_panelTabs = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.m_richTextBox = new System.Windows.Forms.RichTextBox();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.tabPage3 = new System.Windows.Forms.TabPage();
      this.m_listCallStack = new System.Windows.Forms.ListBox();
      this.m_standard_toolbar = new System.Windows.Forms.ToolStrip();
      this.m_btnOpenFile = new System.Windows.Forms.ToolStripButton();
      this.m_btnSaveFile = new System.Windows.Forms.ToolStripButton();
      this.m_btnSaveFileAs = new System.Windows.Forms.ToolStripButton();
      this.m_btnSaveAllFiles = new System.Windows.Forms.ToolStripButton();
      this.btnFind = new System.Windows.Forms.ToolStripSplitButton();
      this.btnFindNext = new System.Windows.Forms.ToolStripMenuItem();
      this.btnFindPrevious = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
      this.m_btnRunScript = new System.Windows.Forms.ToolStripSplitButton();
      this.runScriptToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator23 = new System.Windows.Forms.ToolStripSeparator();
      this.debugResetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_btnToggleBreakPoint = new System.Windows.Forms.ToolStripSplitButton();
      this.m_ClearAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.m_btnStepInto = new System.Windows.Forms.ToolStripButton();
      this.m_btnStepOver = new System.Windows.Forms.ToolStripButton();
      this.m_btnStepOut = new System.Windows.Forms.ToolStripButton();
      this.m_btnStopDebug = new System.Windows.Forms.ToolStripButton();
      this.m_btnHelp = new System.Windows.Forms.ToolStripButton();
      this.m_editMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.m_menu_item_undo = new System.Windows.Forms.ToolStripMenuItem();
      this.m_menu_item_redo = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
      this.CutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.PasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.DeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
      this.SelectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.SelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.CommentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.UncommentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
      this.IndentBlockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.UnindentBlockToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
      this.ToLowerCaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToUpperCaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
      this.RemoveLeadingSpacesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.RemoveTrailingSpacesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator20 = new System.Windows.Forms.ToolStripSeparator();
      this.ConvertSpacesToTabsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ConvertTabsToSpacesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
      this.FindToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.FindNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.FindPreviousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToolStripSeparator21 = new System.Windows.Forms.ToolStripSeparator();
      this.OutliningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ToggleAllOutliningToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.CollapseToDefinitionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearOutputToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.libraryBrowserControl1 = new RhinoDLR_Python.Controls.LibraryBrowserCtrl();
      this.m_script_tab_control = new ScriptEditor.Controls.FileTabControl();
      this.m_debugVariableList = new ScriptEditor.Controls.DebugVariableList();
      fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      exitIronPythonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      ToolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
      this.menuStrip1.SuspendLayout();
      this.m_outputContextMenu.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).BeginInit();
      this.m_splitContainer.Panel1.SuspendLayout();
      this.m_splitContainer.Panel2.SuspendLayout();
      this.m_splitContainer.SuspendLayout();
      this.m_panelTabs.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.tabPage3.SuspendLayout();
      this.m_standard_toolbar.SuspendLayout();
      this.m_editMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // fileToolStripMenuItem
      // 
      fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.toolStripSeparator6,
            this.closeToolStripMenuItem,
            this.toolStripSeparator7,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.saveAllToolStripMenuItem,
            this.toolStripSeparator1,
            this.printToolStripMenuItem,
            this.toolStripSeparator3,
            this.m_mru_menu,
            this.toolStripSeparator9,
            exitIronPythonToolStripMenuItem});
      fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
      fileToolStripMenuItem.Text = "File";
      // 
      // newToolStripMenuItem
      // 
      this.newToolStripMenuItem.Name = "newToolStripMenuItem";
      this.newToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
      this.newToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      this.newToolStripMenuItem.Text = "New...";
      this.newToolStripMenuItem.Click += new System.EventHandler(this.OnFileNew);
      // 
      // openToolStripMenuItem
      // 
      this.openToolStripMenuItem.Name = "openToolStripMenuItem";
      this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
      this.openToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      this.openToolStripMenuItem.Text = "Open...";
      this.openToolStripMenuItem.Click += new System.EventHandler(this.OnFileOpen);
      // 
      // toolStripSeparator6
      // 
      this.toolStripSeparator6.Name = "toolStripSeparator6";
      this.toolStripSeparator6.Size = new System.Drawing.Size(192, 6);
      // 
      // closeToolStripMenuItem
      // 
      this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
      this.closeToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      this.closeToolStripMenuItem.Text = "Close";
      this.closeToolStripMenuItem.Click += new System.EventHandler(this.OnFileClose);
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      this.toolStripSeparator7.Size = new System.Drawing.Size(192, 6);
      // 
      // saveToolStripMenuItem
      // 
      this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
      this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
      this.saveToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      this.saveToolStripMenuItem.Text = "Save";
      this.saveToolStripMenuItem.Click += new System.EventHandler(this.OnFileSave);
      // 
      // saveAsToolStripMenuItem
      // 
      this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
      this.saveAsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
      this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      this.saveAsToolStripMenuItem.Text = "Save As...";
      this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.OnFileSaveAs);
      // 
      // saveAllToolStripMenuItem
      // 
      this.saveAllToolStripMenuItem.Name = "saveAllToolStripMenuItem";
      this.saveAllToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      this.saveAllToolStripMenuItem.Text = "Save All";
      this.saveAllToolStripMenuItem.Click += new System.EventHandler(this.OnFileSaveAll);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(192, 6);
      // 
      // printToolStripMenuItem
      // 
      this.printToolStripMenuItem.Name = "printToolStripMenuItem";
      this.printToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      this.printToolStripMenuItem.Text = "Print...";
      this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(192, 6);
      // 
      // m_mru_menu
      // 
      this.m_mru_menu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearListToolStripMenuItem,
            this.toolStripSeparator4});
      this.m_mru_menu.Name = "m_mru_menu";
      this.m_mru_menu.Size = new System.Drawing.Size(195, 22);
      this.m_mru_menu.Text = "Recent Files";
      this.m_mru_menu.DropDownOpening += new System.EventHandler(this.OnRecentScriptsOpening);
      // 
      // clearListToolStripMenuItem
      // 
      this.clearListToolStripMenuItem.Name = "clearListToolStripMenuItem";
      this.clearListToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
      this.clearListToolStripMenuItem.Text = "Clear List";
      this.clearListToolStripMenuItem.Click += new System.EventHandler(this.OnClearMruList);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      this.toolStripSeparator4.Size = new System.Drawing.Size(119, 6);
      // 
      // toolStripSeparator9
      // 
      this.toolStripSeparator9.Name = "toolStripSeparator9";
      this.toolStripSeparator9.Size = new System.Drawing.Size(192, 6);
      // 
      // exitIronPythonToolStripMenuItem
      // 
      exitIronPythonToolStripMenuItem.Name = "exitIronPythonToolStripMenuItem";
      exitIronPythonToolStripMenuItem.Size = new System.Drawing.Size(195, 22);
      exitIronPythonToolStripMenuItem.Text = "Exit";
      exitIronPythonToolStripMenuItem.Click += new System.EventHandler(this.OnFileExit);
      // 
      // ToolStripSeparator11
      // 
      ToolStripSeparator11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
      ToolStripSeparator11.Name = "ToolStripSeparator11";
      ToolStripSeparator11.Size = new System.Drawing.Size(6, 31);
      // 
      // clearListToolStripMenuItem1
      // 
      this.clearListToolStripMenuItem1.Name = "clearListToolStripMenuItem1";
      this.clearListToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
      this.clearListToolStripMenuItem1.Text = "Clear List";
      this.clearListToolStripMenuItem1.Click += new System.EventHandler(this.OnClearMruList);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      this.toolStripSeparator5.Size = new System.Drawing.Size(149, 6);
      // 
      // m_btnNewFile
      // 
      this.m_btnNewFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnNewFile.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnNewFile.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnNewFile.Name = "m_btnNewFile";
      this.m_btnNewFile.Size = new System.Drawing.Size(28, 28);
      this.m_btnNewFile.Text = "New Script";
      this.m_btnNewFile.Click += new System.EventHandler(this.OnFileNew);
      // 
      // menuStrip1
      // 
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            fileToolStripMenuItem,
            this.m_editToolStripMenuItem,
            this.debugToolStripMenuItem,
            this.optionsToolStripMenuItem1,
            this.helpToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
      this.menuStrip1.Size = new System.Drawing.Size(853, 24);
      this.menuStrip1.TabIndex = 6;
      this.menuStrip1.Text = "menuStrip1";
      // 
      // m_editToolStripMenuItem
      // 
      this.m_editToolStripMenuItem.Name = "m_editToolStripMenuItem";
      this.m_editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
      this.m_editToolStripMenuItem.Text = "Edit";
      // 
      // debugToolStripMenuItem
      // 
      this.debugToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_mnuStartDebugging,
            this.startWithoutDebuggingToolStripMenuItem,
            this.toolStripSeparator10,
            this.m_mnuStepInto,
            this.m_mnuStepOver,
            this.m_mnuStepOut,
            this.toolStripSeparator12,
            this.toggleBreakpointToolStripMenuItem,
            this.clearAllBreakpointsToolStripMenuItem,
            this.toolStripSeparator22,
            this.m_mnuStopDebug});
      this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
      this.debugToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
      this.debugToolStripMenuItem.Text = "Debug";
      // 
      // m_mnuStartDebugging
      // 
      this.m_mnuStartDebugging.Name = "m_mnuStartDebugging";
      this.m_mnuStartDebugging.ShortcutKeys = System.Windows.Forms.Keys.F5;
      this.m_mnuStartDebugging.Size = new System.Drawing.Size(261, 22);
      this.m_mnuStartDebugging.Text = "Start Debugging";
      this.m_mnuStartDebugging.Click += new System.EventHandler(this.OnDebugContinue);
      // 
      // startWithoutDebuggingToolStripMenuItem
      // 
      this.startWithoutDebuggingToolStripMenuItem.Name = "startWithoutDebuggingToolStripMenuItem";
      this.startWithoutDebuggingToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F5)));
      this.startWithoutDebuggingToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
      this.startWithoutDebuggingToolStripMenuItem.Text = "Start Without Debugging";
      this.startWithoutDebuggingToolStripMenuItem.Click += new System.EventHandler(this.OnRunScript);
      // 
      // toolStripSeparator10
      // 
      this.toolStripSeparator10.Name = "toolStripSeparator10";
      this.toolStripSeparator10.Size = new System.Drawing.Size(258, 6);
      // 
      // m_mnuStepInto
      // 
      this.m_mnuStepInto.Enabled = false;
      this.m_mnuStepInto.Name = "m_mnuStepInto";
      this.m_mnuStepInto.ShortcutKeys = System.Windows.Forms.Keys.F11;
      this.m_mnuStepInto.Size = new System.Drawing.Size(261, 22);
      this.m_mnuStepInto.Text = "Step Into";
      this.m_mnuStepInto.Click += new System.EventHandler(this.OnDebugStepIn);
      // 
      // m_mnuStepOver
      // 
      this.m_mnuStepOver.Enabled = false;
      this.m_mnuStepOver.Name = "m_mnuStepOver";
      this.m_mnuStepOver.ShortcutKeys = System.Windows.Forms.Keys.F10;
      this.m_mnuStepOver.Size = new System.Drawing.Size(261, 22);
      this.m_mnuStepOver.Text = "Step Over";
      this.m_mnuStepOver.Click += new System.EventHandler(this.OnDebugStepOver);
      // 
      // m_mnuStepOut
      // 
      this.m_mnuStepOut.Enabled = false;
      this.m_mnuStepOut.Name = "m_mnuStepOut";
      this.m_mnuStepOut.Size = new System.Drawing.Size(261, 22);
      this.m_mnuStepOut.Text = "Step Out";
      this.m_mnuStepOut.Click += new System.EventHandler(this.OnDebugStepOut);
      // 
      // toolStripSeparator12
      // 
      this.toolStripSeparator12.Name = "toolStripSeparator12";
      this.toolStripSeparator12.Size = new System.Drawing.Size(258, 6);
      // 
      // toggleBreakpointToolStripMenuItem
      // 
      this.toggleBreakpointToolStripMenuItem.Name = "toggleBreakpointToolStripMenuItem";
      this.toggleBreakpointToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F9;
      this.toggleBreakpointToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
      this.toggleBreakpointToolStripMenuItem.Text = "Toggle Breakpoint";
      this.toggleBreakpointToolStripMenuItem.Click += new System.EventHandler(this.OnToggleBreakPoint);
      // 
      // clearAllBreakpointsToolStripMenuItem
      // 
      this.clearAllBreakpointsToolStripMenuItem.Name = "clearAllBreakpointsToolStripMenuItem";
      this.clearAllBreakpointsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.F9)));
      this.clearAllBreakpointsToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
      this.clearAllBreakpointsToolStripMenuItem.Text = "Clear All Breakpoints";
      this.clearAllBreakpointsToolStripMenuItem.Click += new System.EventHandler(this.OnClearAllBreakpoints);
      // 
      // toolStripSeparator22
      // 
      this.toolStripSeparator22.Name = "toolStripSeparator22";
      this.toolStripSeparator22.Size = new System.Drawing.Size(258, 6);
      // 
      // m_mnuStopDebug
      // 
      this.m_mnuStopDebug.Enabled = false;
      this.m_mnuStopDebug.Name = "m_mnuStopDebug";
      this.m_mnuStopDebug.Size = new System.Drawing.Size(261, 22);
      this.m_mnuStopDebug.Text = "Stop Debugging";
      this.m_mnuStopDebug.Click += new System.EventHandler(this.OnDebugStop);
      // 
      // optionsToolStripMenuItem1
      // 
      this.optionsToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pathsToolStripMenuItem,
            this.toolStripSeparator13,
            this.useIntelliClunkToolStripMenuItem,
            this.m_mnuResetScriptEngine});
      this.optionsToolStripMenuItem1.Name = "optionsToolStripMenuItem1";
      this.optionsToolStripMenuItem1.Size = new System.Drawing.Size(47, 20);
      this.optionsToolStripMenuItem1.Text = "Tools";
      this.optionsToolStripMenuItem1.DropDownOpening += new System.EventHandler(this.OnToolsMenuOpening);
      // 
      // pathsToolStripMenuItem
      // 
      this.pathsToolStripMenuItem.Name = "pathsToolStripMenuItem";
      this.pathsToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
      this.pathsToolStripMenuItem.Text = "Options...";
      this.pathsToolStripMenuItem.Click += new System.EventHandler(this.OnOptionsPaths);
      // 
      // toolStripSeparator13
      // 
      this.toolStripSeparator13.Name = "toolStripSeparator13";
      this.toolStripSeparator13.Size = new System.Drawing.Size(171, 6);
      // 
      // useIntelliClunkToolStripMenuItem
      // 
      this.useIntelliClunkToolStripMenuItem.Name = "useIntelliClunkToolStripMenuItem";
      this.useIntelliClunkToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
      this.useIntelliClunkToolStripMenuItem.Text = "IntelliClunk";
      this.useIntelliClunkToolStripMenuItem.CheckedChanged += new System.EventHandler(this.OnIntelliclunkCheckChanged);
      this.useIntelliClunkToolStripMenuItem.Click += new System.EventHandler(this.OnOptionsIntelliClunk);
      // 
      // m_mnuResetScriptEngine
      // 
      this.m_mnuResetScriptEngine.Name = "m_mnuResetScriptEngine";
      this.m_mnuResetScriptEngine.Size = new System.Drawing.Size(174, 22);
      this.m_mnuResetScriptEngine.Text = "Reset Script Engine";
      this.m_mnuResetScriptEngine.Click += new System.EventHandler(this.OnResetPython);
      // 
      // helpToolStripMenuItem
      // 
      this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.python_help_contents_menu_item,
            this.openSampleToolStripMenuItem,
            this.toolStripSeparator2,
            this.python_help_basics_menu_item,
            this.python_help_online_menu_item,
            this.python_help_samples_menu_item,
            this.toolStripSeparator24,
            this.python_help_discourse_menu_item});
      this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
      this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
      this.helpToolStripMenuItem.Text = "Help";
      this.helpToolStripMenuItem.DropDownOpening += new System.EventHandler(this.helpToolStripMenuItem_DropDownOpening);
      // 
      // python_help_contents_menu_item
      // 
      this.python_help_contents_menu_item.Name = "python_help_contents_menu_item";
      this.python_help_contents_menu_item.ShortcutKeys = System.Windows.Forms.Keys.F1;
      this.python_help_contents_menu_item.Size = new System.Drawing.Size(285, 22);
      this.python_help_contents_menu_item.Text = "Help Topics...";
      this.python_help_contents_menu_item.Click += new System.EventHandler(this.OnHelpShowChm);
      // 
      // openSampleToolStripMenuItem
      // 
      this.openSampleToolStripMenuItem.Name = "openSampleToolStripMenuItem";
      this.openSampleToolStripMenuItem.Size = new System.Drawing.Size(285, 22);
      this.openSampleToolStripMenuItem.Text = "Samples";
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(282, 6);
      // 
      // python_help_online_menu_item
      // 
      this.python_help_online_menu_item.Name = "python_help_online_menu_item";
      this.python_help_online_menu_item.Size = new System.Drawing.Size(285, 22);
      this.python_help_online_menu_item.Text = "Rhino.Python Online...";
      this.python_help_online_menu_item.Click += new System.EventHandler(this.OnHelpOnline);
      // 
      // python_help_samples_menu_item
      // 
      this.python_help_samples_menu_item.Name = "python_help_samples_menu_item";
      this.python_help_samples_menu_item.Size = new System.Drawing.Size(285, 22);
      this.python_help_samples_menu_item.Text = "Rhino.Python Samples...";
      this.python_help_samples_menu_item.Click += new System.EventHandler(this.OnHelpSamplesOnline);
      // 
      // python_help_discourse_menu_item
      // 
      this.python_help_discourse_menu_item.Name = "python_help_discourse_menu_item";
      this.python_help_discourse_menu_item.Size = new System.Drawing.Size(285, 22);
      this.python_help_discourse_menu_item.Text = "Rhino.Python Discussion on Discourse...";
      this.python_help_discourse_menu_item.Click += new System.EventHandler(this.OnHelpDiscourse);
      // 
      // toolStripSeparator24
      // 
      this.toolStripSeparator24.Name = "toolStripSeparator24";
      this.toolStripSeparator24.Size = new System.Drawing.Size(282, 6);
      // 
      // python_help_basics_menu_item
      // 
      this.python_help_basics_menu_item.Name = "python_help_basics_menu_item";
      this.python_help_basics_menu_item.Size = new System.Drawing.Size(285, 22);
      this.python_help_basics_menu_item.Text = "Rhino.Python Fundamentals...";
      this.python_help_basics_menu_item.Click += new System.EventHandler(this.OnHelpBasics);
      // 
      // statusStrip1
      // 
      this.statusStrip1.Location = new System.Drawing.Point(0, 585);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(853, 22);
      this.statusStrip1.TabIndex = 7;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // m_outputContextMenu
      // 
      this.m_outputContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.clearToolStripMenuItem});
      this.m_outputContextMenu.Name = "m_outputContextMenu";
      this.m_outputContextMenu.Size = new System.Drawing.Size(103, 48);
      // 
      // copyToolStripMenuItem
      // 
      this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
      this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
      this.copyToolStripMenuItem.Text = "Copy";
      this.copyToolStripMenuItem.Click += new System.EventHandler(this.OnCopyOutput);
      // 
      // clearToolStripMenuItem
      // 
      this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
      this.clearToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
      this.clearToolStripMenuItem.Text = "Clear";
      this.clearToolStripMenuItem.Click += new System.EventHandler(this.OnClearOutput);
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.splitContainer1.Location = new System.Drawing.Point(0, 55);
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.libraryBrowserControl1);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.m_splitContainer);
      this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(1);
      this.splitContainer1.Size = new System.Drawing.Size(853, 530);
      this.splitContainer1.SplitterDistance = 195;
      this.splitContainer1.TabIndex = 11;
      // 
      // m_splitContainer
      // 
      this.m_splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.m_splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
      this.m_splitContainer.Location = new System.Drawing.Point(1, 1);
      this.m_splitContainer.Name = "m_splitContainer";
      this.m_splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // m_splitContainer.Panel1
      // 
      this.m_splitContainer.Panel1.Controls.Add(this.m_script_panel);
      this.m_splitContainer.Panel1.Controls.Add(this.m_script_tab_control);
      // 
      // m_splitContainer.Panel2
      // 
      this.m_splitContainer.Panel2.Controls.Add(this.m_panelTabs);
      this.m_splitContainer.Size = new System.Drawing.Size(652, 528);
      this.m_splitContainer.SplitterDistance = 369;
      this.m_splitContainer.TabIndex = 9;
      // 
      // m_script_panel
      // 
      this.m_script_panel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_script_panel.Location = new System.Drawing.Point(0, 26);
      this.m_script_panel.Margin = new System.Windows.Forms.Padding(0);
      this.m_script_panel.Name = "m_script_panel";
      this.m_script_panel.Size = new System.Drawing.Size(650, 341);
      this.m_script_panel.TabIndex = 2;
      // 
      // m_panelTabs
      // 
      this.m_panelTabs.Alignment = System.Windows.Forms.TabAlignment.Bottom;
      this.m_panelTabs.Controls.Add(this.tabPage1);
      this.m_panelTabs.Controls.Add(this.tabPage2);
      this.m_panelTabs.Controls.Add(this.tabPage3);
      this.m_panelTabs.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_panelTabs.Location = new System.Drawing.Point(0, 0);
      this.m_panelTabs.Name = "m_panelTabs";
      this.m_panelTabs.SelectedIndex = 0;
      this.m_panelTabs.Size = new System.Drawing.Size(650, 153);
      this.m_panelTabs.TabIndex = 2;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.m_richTextBox);
      this.tabPage1.Location = new System.Drawing.Point(4, 4);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.Size = new System.Drawing.Size(642, 127);
      this.tabPage1.TabIndex = 0;
      this.tabPage1.Text = "Output";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // m_richTextBox
      // 
      this.m_richTextBox.BackColor = System.Drawing.SystemColors.Control;
      this.m_richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_richTextBox.ContextMenuStrip = this.m_outputContextMenu;
      this.m_richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_richTextBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.m_richTextBox.Location = new System.Drawing.Point(0, 0);
      this.m_richTextBox.Name = "m_richTextBox";
      this.m_richTextBox.ReadOnly = true;
      this.m_richTextBox.Size = new System.Drawing.Size(642, 127);
      this.m_richTextBox.TabIndex = 1;
      this.m_richTextBox.TabStop = false;
      this.m_richTextBox.Text = "";
      this.m_richTextBox.WordWrap = false;
      this.m_richTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnTextBoxClick);
      this.m_richTextBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnTextBoxDoubleClick);
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this.m_debugVariableList);
      this.tabPage2.Location = new System.Drawing.Point(4, 4);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.Size = new System.Drawing.Size(642, 127);
      this.tabPage2.TabIndex = 1;
      this.tabPage2.Text = "Variables";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // tabPage3
      // 
      this.tabPage3.Controls.Add(this.m_listCallStack);
      this.tabPage3.Location = new System.Drawing.Point(4, 4);
      this.tabPage3.Name = "tabPage3";
      this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage3.Size = new System.Drawing.Size(642, 127);
      this.tabPage3.TabIndex = 2;
      this.tabPage3.Text = "Call Stack";
      this.tabPage3.UseVisualStyleBackColor = true;
      // 
      // m_listCallStack
      // 
      this.m_listCallStack.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_listCallStack.FormattingEnabled = true;
      this.m_listCallStack.Location = new System.Drawing.Point(3, 3);
      this.m_listCallStack.Name = "m_listCallStack";
      this.m_listCallStack.Size = new System.Drawing.Size(636, 121);
      this.m_listCallStack.TabIndex = 0;
      this.m_listCallStack.DoubleClick += new System.EventHandler(this.CallstackItemDoubleClick);
      // 
      // m_standard_toolbar
      // 
      this.m_standard_toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.m_standard_toolbar.ImageScalingSize = new System.Drawing.Size(24, 24);
      this.m_standard_toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_btnNewFile,
            this.m_btnOpenFile,
            this.m_btnSaveFile,
            this.m_btnSaveFileAs,
            this.m_btnSaveAllFiles,
            ToolStripSeparator11,
            this.btnFind,
            this.toolStripSeparator8,
            this.m_btnRunScript,
            this.m_btnToggleBreakPoint,
            this.m_btnStepInto,
            this.m_btnStepOver,
            this.m_btnStepOut,
            this.m_btnStopDebug,
            this.m_btnHelp});
      this.m_standard_toolbar.Location = new System.Drawing.Point(0, 24);
      this.m_standard_toolbar.Name = "m_standard_toolbar";
      this.m_standard_toolbar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.m_standard_toolbar.Size = new System.Drawing.Size(853, 31);
      this.m_standard_toolbar.TabIndex = 23;
      this.m_standard_toolbar.Text = "Tools";
      // 
      // m_btnOpenFile
      // 
      this.m_btnOpenFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnOpenFile.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnOpenFile.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnOpenFile.Name = "m_btnOpenFile";
      this.m_btnOpenFile.Size = new System.Drawing.Size(28, 28);
      this.m_btnOpenFile.Text = "Open Script";
      this.m_btnOpenFile.ToolTipText = "Open Script...";
      this.m_btnOpenFile.Click += new System.EventHandler(this.OnFileOpen);
      // 
      // m_btnSaveFile
      // 
      this.m_btnSaveFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnSaveFile.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnSaveFile.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnSaveFile.Name = "m_btnSaveFile";
      this.m_btnSaveFile.Size = new System.Drawing.Size(28, 28);
      this.m_btnSaveFile.Text = "Save Script";
      this.m_btnSaveFile.ToolTipText = "Save Script";
      this.m_btnSaveFile.Click += new System.EventHandler(this.OnFileSave);
      // 
      // m_btnSaveFileAs
      // 
      this.m_btnSaveFileAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnSaveFileAs.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnSaveFileAs.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnSaveFileAs.Name = "m_btnSaveFileAs";
      this.m_btnSaveFileAs.Size = new System.Drawing.Size(28, 28);
      this.m_btnSaveFileAs.Text = "Save Script As...";
      this.m_btnSaveFileAs.Click += new System.EventHandler(this.OnFileSaveAs);
      // 
      // m_btnSaveAllFiles
      // 
      this.m_btnSaveAllFiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnSaveAllFiles.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnSaveAllFiles.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnSaveAllFiles.Name = "m_btnSaveAllFiles";
      this.m_btnSaveAllFiles.Size = new System.Drawing.Size(28, 28);
      this.m_btnSaveAllFiles.Text = "Save All Scripts";
      this.m_btnSaveAllFiles.ToolTipText = "Save all Scripts";
      this.m_btnSaveAllFiles.Click += new System.EventHandler(this.OnFileSaveAll);
      // 
      // btnFind
      // 
      this.btnFind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btnFind.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFindNext,
            this.btnFindPrevious});
      this.btnFind.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.btnFind.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.btnFind.Name = "btnFind";
      this.btnFind.Size = new System.Drawing.Size(40, 28);
      this.btnFind.Text = "Find...";
      this.btnFind.ButtonClick += new System.EventHandler(this.OnFindAndReplace);
      // 
      // btnFindNext
      // 
      this.btnFindNext.Name = "btnFindNext";
      this.btnFindNext.Size = new System.Drawing.Size(145, 22);
      this.btnFindNext.Text = "Find Next";
      this.btnFindNext.Click += new System.EventHandler(this.OnEditFindNext);
      // 
      // btnFindPrevious
      // 
      this.btnFindPrevious.Name = "btnFindPrevious";
      this.btnFindPrevious.Size = new System.Drawing.Size(145, 22);
      this.btnFindPrevious.Text = "Find Previous";
      this.btnFindPrevious.Click += new System.EventHandler(this.OnEditFindPrevious);
      // 
      // toolStripSeparator8
      // 
      this.toolStripSeparator8.Name = "toolStripSeparator8";
      this.toolStripSeparator8.Size = new System.Drawing.Size(6, 31);
      // 
      // m_btnRunScript
      // 
      this.m_btnRunScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnRunScript.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runScriptToolStripMenuItem1,
            this.toolStripSeparator23,
            this.debugResetToolStripMenuItem});
      this.m_btnRunScript.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnRunScript.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnRunScript.Name = "m_btnRunScript";
      this.m_btnRunScript.Size = new System.Drawing.Size(40, 28);
      this.m_btnRunScript.Text = "Continue";
      this.m_btnRunScript.ToolTipText = "Start Debugging";
      this.m_btnRunScript.ButtonClick += new System.EventHandler(this.OnDebugContinue);
      // 
      // runScriptToolStripMenuItem1
      // 
      this.runScriptToolStripMenuItem1.Name = "runScriptToolStripMenuItem1";
      this.runScriptToolStripMenuItem1.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F5)));
      this.runScriptToolStripMenuItem1.Size = new System.Drawing.Size(286, 22);
      this.runScriptToolStripMenuItem1.Text = "Start Without Debugging";
      this.runScriptToolStripMenuItem1.Click += new System.EventHandler(this.OnRunScript);
      // 
      // toolStripSeparator23
      // 
      this.toolStripSeparator23.Name = "toolStripSeparator23";
      this.toolStripSeparator23.Size = new System.Drawing.Size(283, 6);
      // 
      // debugResetToolStripMenuItem
      // 
      this.debugResetToolStripMenuItem.Name = "debugResetToolStripMenuItem";
      this.debugResetToolStripMenuItem.Size = new System.Drawing.Size(286, 22);
      this.debugResetToolStripMenuItem.Text = "Reset Script Engine and Start Debugging";
      this.debugResetToolStripMenuItem.Click += new System.EventHandler(this.OnDebugScriptReset);
      // 
      // m_btnToggleBreakPoint
      // 
      this.m_btnToggleBreakPoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnToggleBreakPoint.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ClearAllToolStripMenuItem});
      this.m_btnToggleBreakPoint.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnToggleBreakPoint.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnToggleBreakPoint.Name = "m_btnToggleBreakPoint";
      this.m_btnToggleBreakPoint.Size = new System.Drawing.Size(40, 28);
      this.m_btnToggleBreakPoint.Text = "Toggle Breakpoint";
      this.m_btnToggleBreakPoint.ToolTipText = "Toggle Breakpoint";
      this.m_btnToggleBreakPoint.ButtonClick += new System.EventHandler(this.OnToggleBreakPoint);
      // 
      // m_ClearAllToolStripMenuItem
      // 
      this.m_ClearAllToolStripMenuItem.Name = "m_ClearAllToolStripMenuItem";
      this.m_ClearAllToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.F9)));
      this.m_ClearAllToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
      this.m_ClearAllToolStripMenuItem.Text = "Clear All Breakpoints";
      this.m_ClearAllToolStripMenuItem.Click += new System.EventHandler(this.OnClearAllBreakpoints);
      // 
      // m_btnStepInto
      // 
      this.m_btnStepInto.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnStepInto.Enabled = false;
      this.m_btnStepInto.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnStepInto.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnStepInto.Name = "m_btnStepInto";
      this.m_btnStepInto.Size = new System.Drawing.Size(28, 28);
      this.m_btnStepInto.Text = "Step Into";
      this.m_btnStepInto.ToolTipText = "Step Into [F11]";
      this.m_btnStepInto.Click += new System.EventHandler(this.OnDebugStepIn);
      // 
      // m_btnStepOver
      // 
      this.m_btnStepOver.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnStepOver.Enabled = false;
      this.m_btnStepOver.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnStepOver.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnStepOver.Name = "m_btnStepOver";
      this.m_btnStepOver.Size = new System.Drawing.Size(28, 28);
      this.m_btnStepOver.Text = "Step Over";
      this.m_btnStepOver.ToolTipText = "Step Over [F10]";
      this.m_btnStepOver.Click += new System.EventHandler(this.OnDebugStepOver);
      // 
      // m_btnStepOut
      // 
      this.m_btnStepOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnStepOut.Enabled = false;
      this.m_btnStepOut.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnStepOut.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnStepOut.Name = "m_btnStepOut";
      this.m_btnStepOut.Size = new System.Drawing.Size(28, 28);
      this.m_btnStepOut.Text = "Step Out";
      this.m_btnStepOut.Click += new System.EventHandler(this.OnDebugStepOut);
      // 
      // m_btnStopDebug
      // 
      this.m_btnStopDebug.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnStopDebug.Enabled = false;
      this.m_btnStopDebug.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnStopDebug.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnStopDebug.Name = "m_btnStopDebug";
      this.m_btnStopDebug.Size = new System.Drawing.Size(28, 28);
      this.m_btnStopDebug.Text = "Stop";
      this.m_btnStopDebug.Click += new System.EventHandler(this.OnDebugStop);
      // 
      // m_btnHelp
      // 
      this.m_btnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_btnHelp.Image = global::RhinoDLR_Python.Properties.Resources.Image;
      this.m_btnHelp.ImageTransparentColor = System.Drawing.Color.Transparent;
      this.m_btnHelp.Name = "m_btnHelp";
      this.m_btnHelp.Size = new System.Drawing.Size(28, 28);
      this.m_btnHelp.Text = "Help";
      this.m_btnHelp.ToolTipText = "Help Topics";
      this.m_btnHelp.Click += new System.EventHandler(this.OnHelpShowChm);
      // 
      // m_editMenu
      // 
      this.m_editMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_menu_item_undo,
            this.m_menu_item_redo,
            this.ToolStripSeparator14,
            this.CutToolStripMenuItem,
            this.toolStripMenuItem1,
            this.PasteToolStripMenuItem,
            this.DeleteToolStripMenuItem,
            this.ToolStripSeparator15,
            this.SelectAllToolStripMenuItem,
            this.SelectionToolStripMenuItem,
            this.ToolStripSeparator16,
            this.FindToolStripMenuItem,
            this.FindNextToolStripMenuItem,
            this.FindPreviousToolStripMenuItem,
            this.ToolStripSeparator21,
            this.OutliningToolStripMenuItem,
            this.clearOutputToolStripMenuItem1});
      this.m_editMenu.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
      this.m_editMenu.Name = "EditMenuStrip";
      this.m_editMenu.Size = new System.Drawing.Size(214, 354);
      this.m_editMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnEditOpening);
      // 
      // m_menu_item_undo
      // 
      this.m_menu_item_undo.Name = "m_menu_item_undo";
      this.m_menu_item_undo.ShortcutKeyDisplayString = "Ctrl+Z";
      this.m_menu_item_undo.Size = new System.Drawing.Size(213, 22);
      this.m_menu_item_undo.Text = "Undo";
      this.m_menu_item_undo.Click += new System.EventHandler(this.OnEditUndo);
      // 
      // m_menu_item_redo
      // 
      this.m_menu_item_redo.Name = "m_menu_item_redo";
      this.m_menu_item_redo.ShortcutKeyDisplayString = "Ctrl+Y";
      this.m_menu_item_redo.Size = new System.Drawing.Size(213, 22);
      this.m_menu_item_redo.Text = "Redo";
      this.m_menu_item_redo.Click += new System.EventHandler(this.OnEditRedo);
      // 
      // ToolStripSeparator14
      // 
      this.ToolStripSeparator14.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
      this.ToolStripSeparator14.Name = "ToolStripSeparator14";
      this.ToolStripSeparator14.Size = new System.Drawing.Size(210, 6);
      // 
      // CutToolStripMenuItem
      // 
      this.CutToolStripMenuItem.Name = "CutToolStripMenuItem";
      this.CutToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+X";
      this.CutToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.CutToolStripMenuItem.Text = "Cut";
      this.CutToolStripMenuItem.Click += new System.EventHandler(this.OnEditCut);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      this.toolStripMenuItem1.ShortcutKeyDisplayString = "Ctrl+C";
      this.toolStripMenuItem1.Size = new System.Drawing.Size(213, 22);
      this.toolStripMenuItem1.Text = "Copy";
      this.toolStripMenuItem1.Click += new System.EventHandler(this.OnEditCopy);
      // 
      // PasteToolStripMenuItem
      // 
      this.PasteToolStripMenuItem.Name = "PasteToolStripMenuItem";
      this.PasteToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
      this.PasteToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.PasteToolStripMenuItem.Text = "Paste";
      this.PasteToolStripMenuItem.Click += new System.EventHandler(this.OnEditPaste);
      // 
      // DeleteToolStripMenuItem
      // 
      this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
      this.DeleteToolStripMenuItem.ShortcutKeyDisplayString = "Del";
      this.DeleteToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.DeleteToolStripMenuItem.Text = "Delete";
      this.DeleteToolStripMenuItem.Click += new System.EventHandler(this.OnEditDelete);
      // 
      // ToolStripSeparator15
      // 
      this.ToolStripSeparator15.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
      this.ToolStripSeparator15.Name = "ToolStripSeparator15";
      this.ToolStripSeparator15.Size = new System.Drawing.Size(210, 6);
      // 
      // SelectAllToolStripMenuItem
      // 
      this.SelectAllToolStripMenuItem.Name = "SelectAllToolStripMenuItem";
      this.SelectAllToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+A";
      this.SelectAllToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.SelectAllToolStripMenuItem.Text = "Select All";
      this.SelectAllToolStripMenuItem.Click += new System.EventHandler(this.OnEditSelectAll);
      // 
      // SelectionToolStripMenuItem
      // 
      this.SelectionToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.SelectionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CommentToolStripMenuItem,
            this.UncommentToolStripMenuItem,
            this.toolStripSeparator17,
            this.IndentBlockToolStripMenuItem,
            this.UnindentBlockToolStripMenuItem,
            this.ToolStripSeparator18,
            this.ToLowerCaseToolStripMenuItem,
            this.ToUpperCaseToolStripMenuItem,
            this.ToolStripSeparator19,
            this.RemoveLeadingSpacesToolStripMenuItem,
            this.RemoveTrailingSpacesToolStripMenuItem,
            this.toolStripSeparator20,
            this.ConvertSpacesToTabsToolStripMenuItem,
            this.ConvertTabsToSpacesToolStripMenuItem});
      this.SelectionToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.SelectionToolStripMenuItem.Name = "SelectionToolStripMenuItem";
      this.SelectionToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.SelectionToolStripMenuItem.Text = "Selection";
      this.SelectionToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
      // 
      // CommentToolStripMenuItem
      // 
      this.CommentToolStripMenuItem.Name = "CommentToolStripMenuItem";
      this.CommentToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.C)));
      this.CommentToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.CommentToolStripMenuItem.Text = "Comment";
      this.CommentToolStripMenuItem.Click += new System.EventHandler(this.OnEditCommentBlock);
      // 
      // UncommentToolStripMenuItem
      // 
      this.UncommentToolStripMenuItem.Name = "UncommentToolStripMenuItem";
      this.UncommentToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.U)));
      this.UncommentToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.UncommentToolStripMenuItem.Text = "Uncomment";
      this.UncommentToolStripMenuItem.Click += new System.EventHandler(this.OnEditUncomment);
      // 
      // toolStripSeparator17
      // 
      this.toolStripSeparator17.Name = "toolStripSeparator17";
      this.toolStripSeparator17.Size = new System.Drawing.Size(212, 6);
      // 
      // IndentBlockToolStripMenuItem
      // 
      this.IndentBlockToolStripMenuItem.Name = "IndentBlockToolStripMenuItem";
      this.IndentBlockToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.IndentBlockToolStripMenuItem.Text = "Indent Block";
      this.IndentBlockToolStripMenuItem.Click += new System.EventHandler(this.OnEditIndentBlock);
      // 
      // UnindentBlockToolStripMenuItem
      // 
      this.UnindentBlockToolStripMenuItem.Name = "UnindentBlockToolStripMenuItem";
      this.UnindentBlockToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.UnindentBlockToolStripMenuItem.Text = "Unindent Block";
      this.UnindentBlockToolStripMenuItem.Click += new System.EventHandler(this.OnEditUnindentBlock);
      // 
      // ToolStripSeparator18
      // 
      this.ToolStripSeparator18.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
      this.ToolStripSeparator18.Name = "ToolStripSeparator18";
      this.ToolStripSeparator18.Size = new System.Drawing.Size(212, 6);
      // 
      // ToLowerCaseToolStripMenuItem
      // 
      this.ToLowerCaseToolStripMenuItem.Name = "ToLowerCaseToolStripMenuItem";
      this.ToLowerCaseToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.ToLowerCaseToolStripMenuItem.Text = "To Lower Case";
      this.ToLowerCaseToolStripMenuItem.Click += new System.EventHandler(this.OnEditToLowerCase);
      // 
      // ToUpperCaseToolStripMenuItem
      // 
      this.ToUpperCaseToolStripMenuItem.Name = "ToUpperCaseToolStripMenuItem";
      this.ToUpperCaseToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.ToUpperCaseToolStripMenuItem.Text = "To Upper Case";
      this.ToUpperCaseToolStripMenuItem.Click += new System.EventHandler(this.OnEditToUpperCase);
      // 
      // ToolStripSeparator19
      // 
      this.ToolStripSeparator19.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
      this.ToolStripSeparator19.Name = "ToolStripSeparator19";
      this.ToolStripSeparator19.Size = new System.Drawing.Size(212, 6);
      // 
      // RemoveLeadingSpacesToolStripMenuItem
      // 
      this.RemoveLeadingSpacesToolStripMenuItem.Name = "RemoveLeadingSpacesToolStripMenuItem";
      this.RemoveLeadingSpacesToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.RemoveLeadingSpacesToolStripMenuItem.Text = "Remove Leading Spaces";
      this.RemoveLeadingSpacesToolStripMenuItem.Click += new System.EventHandler(this.OnEditRemoveLeadingSpaces);
      // 
      // RemoveTrailingSpacesToolStripMenuItem
      // 
      this.RemoveTrailingSpacesToolStripMenuItem.Name = "RemoveTrailingSpacesToolStripMenuItem";
      this.RemoveTrailingSpacesToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.RemoveTrailingSpacesToolStripMenuItem.Text = "Remove Trailing Spaces";
      this.RemoveTrailingSpacesToolStripMenuItem.Click += new System.EventHandler(this.OnEditRemoveTrailingSpaces);
      // 
      // toolStripSeparator20
      // 
      this.toolStripSeparator20.Name = "toolStripSeparator20";
      this.toolStripSeparator20.Size = new System.Drawing.Size(212, 6);
      // 
      // ConvertSpacesToTabsToolStripMenuItem
      // 
      this.ConvertSpacesToTabsToolStripMenuItem.Name = "ConvertSpacesToTabsToolStripMenuItem";
      this.ConvertSpacesToTabsToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.ConvertSpacesToTabsToolStripMenuItem.Text = "Convert Spaces To Tabs";
      this.ConvertSpacesToTabsToolStripMenuItem.Click += new System.EventHandler(this.OnEditConvertSpacesToTabs);
      // 
      // ConvertTabsToSpacesToolStripMenuItem
      // 
      this.ConvertTabsToSpacesToolStripMenuItem.Name = "ConvertTabsToSpacesToolStripMenuItem";
      this.ConvertTabsToSpacesToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
      this.ConvertTabsToSpacesToolStripMenuItem.Text = "Convert Tabs To Spaces";
      this.ConvertTabsToSpacesToolStripMenuItem.Click += new System.EventHandler(this.OnEditConvertTabsToSpaces);
      // 
      // ToolStripSeparator16
      // 
      this.ToolStripSeparator16.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
      this.ToolStripSeparator16.Name = "ToolStripSeparator16";
      this.ToolStripSeparator16.Size = new System.Drawing.Size(210, 6);
      // 
      // FindToolStripMenuItem
      // 
      this.FindToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.FindToolStripMenuItem.Name = "FindToolStripMenuItem";
      this.FindToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
      this.FindToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.FindToolStripMenuItem.Text = "Find and Replace...";
      this.FindToolStripMenuItem.Click += new System.EventHandler(this.OnFindAndReplace);
      // 
      // FindNextToolStripMenuItem
      // 
      this.FindNextToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.FindNextToolStripMenuItem.Name = "FindNextToolStripMenuItem";
      this.FindNextToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3;
      this.FindNextToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.FindNextToolStripMenuItem.Text = "Find Next...";
      this.FindNextToolStripMenuItem.Click += new System.EventHandler(this.OnEditFindNext);
      // 
      // FindPreviousToolStripMenuItem
      // 
      this.FindPreviousToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.FindPreviousToolStripMenuItem.Name = "FindPreviousToolStripMenuItem";
      this.FindPreviousToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.F3)));
      this.FindPreviousToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.FindPreviousToolStripMenuItem.Text = "Find Previous...";
      this.FindPreviousToolStripMenuItem.Click += new System.EventHandler(this.OnEditFindPrevious);
      // 
      // ToolStripSeparator21
      // 
      this.ToolStripSeparator21.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
      this.ToolStripSeparator21.Name = "ToolStripSeparator21";
      this.ToolStripSeparator21.Size = new System.Drawing.Size(210, 6);
      // 
      // OutliningToolStripMenuItem
      // 
      this.OutliningToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToggleAllOutliningToolStripMenuItem,
            this.CollapseToDefinitionsToolStripMenuItem});
      this.OutliningToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.OutliningToolStripMenuItem.Name = "OutliningToolStripMenuItem";
      this.OutliningToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
      this.OutliningToolStripMenuItem.Text = "Outlining";
      // 
      // ToggleAllOutliningToolStripMenuItem
      // 
      this.ToggleAllOutliningToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.ToggleAllOutliningToolStripMenuItem.Name = "ToggleAllOutliningToolStripMenuItem";
      this.ToggleAllOutliningToolStripMenuItem.Size = new System.Drawing.Size(314, 22);
      this.ToggleAllOutliningToolStripMenuItem.Text = "Toggle Outlining";
      this.ToggleAllOutliningToolStripMenuItem.Click += new System.EventHandler(this.OnEditToggleOutlining);
      // 
      // CollapseToDefinitionsToolStripMenuItem
      // 
      this.CollapseToDefinitionsToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.CollapseToDefinitionsToolStripMenuItem.Name = "CollapseToDefinitionsToolStripMenuItem";
      this.CollapseToDefinitionsToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+Minus Key";
      this.CollapseToDefinitionsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.OemMinus)));
      this.CollapseToDefinitionsToolStripMenuItem.Size = new System.Drawing.Size(314, 22);
      this.CollapseToDefinitionsToolStripMenuItem.Text = "Collapse to Definitions";
      this.CollapseToDefinitionsToolStripMenuItem.Click += new System.EventHandler(this.OnEditCollapseOutlining);
      // 
      // clearOutputToolStripMenuItem1
      // 
      this.clearOutputToolStripMenuItem1.Name = "clearOutputToolStripMenuItem1";
      this.clearOutputToolStripMenuItem1.Size = new System.Drawing.Size(213, 22);
      this.clearOutputToolStripMenuItem1.Text = "Clear Output";
      this.clearOutputToolStripMenuItem1.Click += new System.EventHandler(this.OnClearOutput);
      // 
      // libraryBrowserControl1
      // 
      this.libraryBrowserControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.libraryBrowserControl1.Location = new System.Drawing.Point(0, 0);
      this.libraryBrowserControl1.Name = "libraryBrowserControl1";
      this.libraryBrowserControl1.Size = new System.Drawing.Size(195, 530);
      this.libraryBrowserControl1.TabIndex = 10;
      // 
      // m_script_tab_control
      // 
      this.m_script_tab_control.AllowDrop = true;
      this.m_script_tab_control.Dock = System.Windows.Forms.DockStyle.Top;
      this.m_script_tab_control.Location = new System.Drawing.Point(0, 0);
      this.m_script_tab_control.Name = "m_script_tab_control";
      this.m_script_tab_control.SelectedIndex = -1;
      this.m_script_tab_control.Size = new System.Drawing.Size(650, 26);
      this.m_script_tab_control.TabIndex = 1;
      this.m_script_tab_control.TabStop = false;
      this.m_script_tab_control.Text = "fileTabControl1";
      // 
      // m_debugVariableList
      // 
      this.m_debugVariableList.Dock = System.Windows.Forms.DockStyle.Fill;
      this.m_debugVariableList.Location = new System.Drawing.Point(0, 0);
      this.m_debugVariableList.Margin = new System.Windows.Forms.Padding(0);
      this.m_debugVariableList.Name = "m_debugVariableList";
      this.m_debugVariableList.Size = new System.Drawing.Size(642, 127);
      this.m_debugVariableList.TabIndex = 0;
      // 
      // ScriptForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(853, 607);
      this.Controls.Add(this.splitContainer1);
      this.Controls.Add(this.m_standard_toolbar);
      this.Controls.Add(this.menuStrip1);
      this.Controls.Add(this.statusStrip1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MainMenuStrip = this.menuStrip1;
      this.Name = "ScriptForm";
      this.ShowInTaskbar = true;
      this.Text = "Rhino.Python";
      this.Activated += new System.EventHandler(this.ScriptForm_Activated);
      this.Deactivate += new System.EventHandler(this.ScriptForm_Deactivate);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
      this.Load += new System.EventHandler(this.OnFormLoad);
      this.Shown += new System.EventHandler(this.ScriptForm_Shown);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ScriptForm_HelpRequested);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ScriptFormKeyDownEvent);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.m_outputContextMenu.ResumeLayout(false);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.m_splitContainer.Panel1.ResumeLayout(false);
      this.m_splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).EndInit();
      this.m_splitContainer.ResumeLayout(false);
      this.m_panelTabs.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      this.tabPage3.ResumeLayout(false);
      this.m_standard_toolbar.ResumeLayout(false);
      this.m_standard_toolbar.PerformLayout();
      this.m_editMenu.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Container for designer components such as the context menus; disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Main menu bar; ScriptFormKeyDownEvent searches its items for shortcut keys.
    /// </summary>
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.SplitContainer m_splitContainer;
    private System.Windows.Forms.ToolStripMenuItem m_editToolStripMenuItem;
    /// <summary>
    /// Output box: script output, help text, and exceptions shown with the error background.
    /// </summary>
    private System.Windows.Forms.RichTextBox m_richTextBox;
    private System.Windows.Forms.ContextMenuStrip m_outputContextMenu;
    private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem pathsToolStripMenuItem;
    /// <summary>
    /// IntelliClunk check item; its CheckedChanged handler sets Intellisense.Enabled.
    /// </summary>
    private System.Windows.Forms.ToolStripMenuItem useIntelliClunkToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
    /// <summary>
    /// F1 help item; KeyDownHelper matches its shortcut but does not click it.
    /// </summary>
    private System.Windows.Forms.ToolStripMenuItem python_help_contents_menu_item;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem python_help_discourse_menu_item;
    private System.Windows.Forms.ToolStripMenuItem python_help_basics_menu_item;
    /// <summary>
    /// Samples submenu, filled on demand by BuildSamplesMenu and emptied by OnRecycleSamples.
    /// </summary>
    private System.Windows.Forms.ToolStripMenuItem openSampleToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem m_mru_menu;
    private System.Windows.Forms.ToolStripMenuItem clearListToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private RhinoDLR_Python.Controls.LibraryBrowserCtrl libraryBrowserControl1;
    /// <summary>
    /// Outer splitter; its SplitterDistance is saved on close and restored on load.
    /// </summary>
    private System.Windows.Forms.SplitContainer splitContainer1;
    /// <summary>
    /// File tab control holding one EditorTabPage per open document.
    /// </summary>
    private ScriptEditor.Controls.FileTabControl m_script_tab_control;
    private System.Windows.Forms.Panel m_script_panel;
    /// <summary>
    /// Toolbar whose image size is scaled in the constructor.
    /// </summary>
    private System.Windows.Forms.ToolStrip m_standard_toolbar;
    private System.Windows.Forms.ToolStripButton m_btnSaveFile;
    private System.Windows.Forms.ToolStripSplitButton btnFind;
    private System.Windows.Forms.ToolStripMenuItem btnFindNext;
    private System.Windows.Forms.ToolStripMenuItem btnFindPrevious;
    private System.Windows.Forms.ToolStripMenuItem clearListToolStripMenuItem1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    /// <summary>
    /// Editor context menu, also used as the Edit menu's drop-down.
    /// </summary>
    private System.Windows.Forms.ContextMenuStrip m_editMenu;
    private System.Windows.Forms.ToolStripMenuItem m_menu_item_undo;
    private System.Windows.Forms.ToolStripMenuItem m_menu_item_redo;
    private System.Windows.Forms.ToolStripSeparator ToolStripSeparator14;
    private System.Windows.Forms.ToolStripMenuItem CutToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem PasteToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem DeleteToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator ToolStripSeparator15;
    private System.Windows.Forms.ToolStripMenuItem SelectAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem SelectionToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem IndentBlockToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem UnindentBlockToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem CommentToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem UncommentToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator ToolStripSeparator18;
    private System.Windows.Forms.ToolStripMenuItem ToLowerCaseToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem ToUpperCaseToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator ToolStripSeparator19;
    private System.Windows.Forms.ToolStripMenuItem RemoveLeadingSpacesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem RemoveTrailingSpacesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem ConvertSpacesToTabsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem ConvertTabsToSpacesToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator ToolStripSeparator16;
    private System.Windows.Forms.ToolStripMenuItem FindToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem FindNextToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem FindPreviousToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator ToolStripSeparator21;
    private System.Windows.Forms.ToolStripMenuItem OutliningToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem ToggleAllOutliningToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem CollapseToDefinitionsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem clearOutputToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem python_help_online_menu_item;
    private System.Windows.Forms.ToolStripMenuItem python_help_samples_menu_item;
    /// <summary>
    /// Reset item, disabled while stopped at a breakpoint.
    /// </summary>
    private System.Windows.Forms.ToolStripMenuItem m_mnuResetScriptEngine;
    private System.Windows.Forms.ToolStripMenuItem debugToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem m_mnuStartDebugging;
    private System.Windows.Forms.ToolStripMenuItem m_mnuStepInto;
    private System.Windows.Forms.ToolStripMenuItem m_mnuStepOut;
    private System.Windows.Forms.ToolStripMenuItem m_mnuStepOver;
    private System.Windows.Forms.ToolStripMenuItem m_mnuStopDebug;
    private System.Windows.Forms.ToolStripButton m_btnStepInto;
    private System.Windows.Forms.ToolStripButton m_btnStepOver;
    private System.Windows.Forms.ToolStripButton m_btnStepOut;
    private System.Windows.Forms.ToolStripButton m_btnStopDebug;
    /// <summary>
    /// Bottom panel tabs: index 0 Output, 1 Variables, 2 Call Stack.
    /// </summary>
    private System.Windows.Forms.TabControl m_panelTabs;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TabPage tabPage2;
    /// <summary>
    /// Shows the variables of the frame passed to SetTracebackFrame; cleared with null when
    /// debugging ends.
    /// </summary>
    private ScriptEditor.Controls.DebugVariableList m_debugVariableList;
    private System.Windows.Forms.TabPage tabPage3;
    /// <summary>
    /// Call stack entries filled by DebugBreakpoint, innermost frame first.
    /// </summary>
    private System.Windows.Forms.ListBox m_listCallStack;
    private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    /// <summary>
    /// Run button; SetupDebugging changes its tooltip between Start Debugging and Continue.
    /// </summary>
    private System.Windows.Forms.ToolStripSplitButton m_btnRunScript;
    private System.Windows.Forms.ToolStripMenuItem debugResetToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem runScriptToolStripMenuItem1;
    private System.Windows.Forms.ToolStripButton m_btnNewFile;
    private System.Windows.Forms.ToolStripButton m_btnOpenFile;
    private System.Windows.Forms.ToolStripButton m_btnSaveFileAs;
    private System.Windows.Forms.ToolStripButton m_btnSaveAllFiles;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
    private System.Windows.Forms.ToolStripMenuItem m_ClearAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripSplitButton m_btnToggleBreakPoint;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
    private System.Windows.Forms.ToolStripMenuItem startWithoutDebuggingToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
    private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
    private System.Windows.Forms.ToolStripMenuItem saveAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator20;
    private System.Windows.Forms.ToolStripMenuItem toggleBreakpointToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem clearAllBreakpointsToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator22;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator23;
    private System.Windows.Forms.ToolStripButton m_btnHelp;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator24;
  }
}
