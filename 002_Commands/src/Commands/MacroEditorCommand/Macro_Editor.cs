/*
 * Provides a dockable panel for editing and running Rhino macros, the view model behind it, and a
 * command that shows or hides the panel. Every panel instance binds to one lazily created static
 * view model, so the text and button state are shared. Setting MacroText turns the Run and Delete
 * buttons on or off and swaps their icons. Run passes either the selected text or the whole macro
 * to the native toolbar-button handler. The command opens the panel when run interactively and
 * offers a Yes, No or Toggle visibility option when scripted.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using UI = Rhino.UI;
using UiLOC = Rhino.UI.Localization;

namespace Commands.Commands.MacroEditorCommand
{
  /// <summary>
  /// The panel's identity comes from this Guid, which PanelId reads back through the type.
  /// </summary>
  [Guid("52606b82-9bc4-493a-b2b4-d2073d995529")]
  public class MacroEditorPanel : Panel, IPanel
  {
    static MacroEditorViewModel g_view_model;
    /// <summary>
    /// Created on first access and kept for the life of the process, so text typed in one panel
    /// instance is still there in the next.
    /// </summary>
    static MacroEditorViewModel ViewModel => g_view_model ?? (g_view_model = new MacroEditorViewModel());

    public static Guid PanelId => typeof(MacroEditorPanel).GUID;

    public MacroEditorPanel()
    {
      DataContext = ViewModel;

      var run_button = NewImageButton(UiLOC.LocalizeString("Run",650));
      // The run is queued through AsyncInvoke, so the macro starts only after the click event has
      // been handled.
      run_button.Click += (sender, e) => Application.Instance.AsyncInvoke(() => ViewModel.RunMacro());
      run_button.BindDataContext(c => c.Enabled, (MacroEditorViewModel m) => m.EnableRun);
      run_button.BindDataContext(c => c.Image, (MacroEditorViewModel m) => m.RunImage);

      var clear_button = NewImageButton(UiLOC.LocalizeString("Delete", 651));
      clear_button.Click += (sender, e) => ViewModel.DeleteMacro();
      clear_button.BindDataContext(c => c.Enabled, (MacroEditorViewModel m) => m.EnableClear);
      clear_button.BindDataContext(c => c.Image, (MacroEditorViewModel m) => m.ClearImage);

      // At this point the clear button's height is the 16 set in NewImageButton, so the help image
      // is sized 16 by 16.
      var help_height = clear_button.Height;
      var help_button = new ImageView
      {
        ToolTip = UiLOC.LocalizeString("Help", 652),
        Size = new Size(help_height, help_height)
      };
      help_button.BindDataContext(c => c.Image, (MacroEditorViewModel m) => m.HelpImage);
      help_button.MouseUp += (sender, e) => OnClickHelp();

      // Create a button to launch help.
      var help_link = new Button();
  #pragma warning disable 612
      help_link.Text = help_link.ToolTip = UiLOC.LocalizeString("Help", 652);
  #pragma warning restore 612

      if (HostUtils.RunningOnOSX)
      help_link.Style = "mac-help";
      help_link.Click += (sender, args) => OnClickHelp();

      // On Mac the help text button is used and elsewhere the image view; the trailing null cell
      // takes the leftover width.
      var buttons_layout = new TableLayout
      {
        Spacing = new Size(4, 0),
        Padding = new Padding(4, 4, 4, 0),
        Rows = { 
          Platform.IsMac
            ? new TableRow(run_button, clear_button, help_link, null)
            : new TableRow(run_button, clear_button, help_button, null)
        }
      };

      m_macro_text_area = new TextArea { Wrap = false };

      var text_area_layout = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(m_macro_text_area))
        },
        Padding = new Padding(4) 
      };

      m_macro_text_area.BindDataContext(c => c.Text, (MacroEditorViewModel m) => m.MacroText);
      // The selection is copied into the view model on every change, so RunMacro can run only the
      // selected part.
      m_macro_text_area.SelectionChanged += (sender, args) => ViewModel.SelectedText = m_macro_text_area.SelectedText;

      // compose main layout by adding buttons layout and TextArea layout from above
      Content = new TableLayout
      {
        Rows =
        {
          new TableRow(buttons_layout),
          new TableRow(text_area_layout)
        }
      };

      m_macro_text_area.Focus();
    }

    readonly TextArea m_macro_text_area;

    ImageButton NewImageButton(string toolTipText)
    {
      return new ImageButton
      {
        Size = new Size(16, 16),
        ToolTip = toolTipText
      };
    }

    static void OnClickHelp()
    {
      RhinoHelp.Show("information/rhinoscripting.htm");
    }

    // implements IPanel
    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      // Focus is given back to the text area only when the panel is shown through the Show reason.
      if (reason == ShowPanelReason.Show)
        m_macro_text_area.Focus();
    }
    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason) { }
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument) { }
  }

  class MacroEditorViewModel : Rhino.UI.ViewModel
  {
    #region internal

    /// <summary>
    /// Each array has two slots, with index 0 for the disabled icon and index 1 for the enabled
    /// one.
    /// </summary>
    static readonly Icon[] g_run_icons = new Icon[2];
    static readonly Icon[] g_clear_icons = new Icon[2];

    bool m_enable_run;
    bool m_enable_clear;
    static Image g_help_image;
    string m_macro_text;
    string m_selected_text;
    /// <summary>
    /// Both buttons start with disabled icons, matching EnableRun and EnableClear, which start
    /// false.
    /// </summary>
    Image m_run_image = GetRunIcon(false);
    Image m_clear_image = GetClearIcon(false);

    public void RunMacro()
    {
      string macro = SanatizeMacroString(MacroText);
      string selection = SanatizeMacroString(SelectedText);
      // The selection wins when it has non-whitespace text; with the text "A\nB" and "B" selected,
      // only "B" runs.
      string str_target = string.IsNullOrWhiteSpace(selection) ? macro : selection;
      if (string.IsNullOrWhiteSpace(str_target))
        return;

      RhinoApp.SetFocusToMainWindow();
      UnsafeNativeMethods.CRhinoUiToolBarManager_OnToolBarButtonClicked(str_target, null);
    }

    string SanatizeMacroString(string str)
    {
      // Null becomes an empty string; each line ending becomes a single line feed, so "a\r\nb" turns
      // into "a\nb".
      return str?.Trim().Replace("\r\n", "\n").Replace("\r", "\n") ?? string.Empty;
    }

    public void DeleteMacro()
    {
      // If the text was already empty, the setter changes nothing, so the flags and the Windows
      // icons are reset explicitly below.
      MacroText = string.Empty;

      if (HostUtils.RunningOnWindows)
      {
        RunImage = GetRunIcon(false);
        ClearImage = GetClearIcon(false);
      }

      EnableRun = false;
      EnableClear = false;
    }

    public static Icon IconFromResource(string res)
    {
      // A name such as "play.png" is loaded from this assembly as "Commands.Resources.play.png".
      return Icon.FromResource($"Commands.Resources.{res}", typeof(MacroEditorViewModel).Assembly);
    }

    public static Icon GetRunIcon(bool enabled)
    {
      int index = enabled ? 1 : 0;
      // Off Windows, both states use the same Mac icon, so only the Enabled binding tells them
      // apart there.
      string res = enabled 
        ? HostUtils.RunningOnWindows ? "play.png" : "play_mac.png"
        : HostUtils.RunningOnWindows ? "play_gray.png" : "play_mac.png";
      return g_run_icons[index] ?? IconFromResource(res);
    }

    public static Icon GetClearIcon(bool enabled)
    {
      int index = enabled ? 1 : 0;
      string res = enabled 
        ? HostUtils.RunningOnWindows ? "delete.png" : "delete_mac.png"
        : HostUtils.RunningOnWindows ? "delete_gray.png" : "delete_mac.png";
      return g_clear_icons[index] ?? IconFromResource(res);
    }

    #endregion

    public bool EnableRun
    {
      get { return m_enable_run; }
      set
      {
        SetProperty(value, ref m_enable_run);
      }
    }

    public bool EnableClear
    {
      get { return m_enable_clear; }
      set
      {
        SetProperty(value, ref m_enable_clear);
      }
    }

    public Image RunImage
    {
      get { return m_run_image; }
      set { SetProperty(value, ref m_run_image); }
    }

    public Image ClearImage
    {
      get { return m_clear_image; }
      set { SetProperty(value, ref m_clear_image); }
    }

    public Image HelpImage => g_help_image ?? (g_help_image = IconFromResource("question.png"));

    public string MacroText
    {
      // The getter never returns null, so bindings and RunMacro always get a string.
      get { return m_macro_text ?? string.Empty; }
      set
      {
        // set text and early out if nothing changed
        if (!SetProperty(value, ref m_macro_text))
          return;

        // if text isn't empty or null enable run and clear
        bool enable = !string.IsNullOrWhiteSpace(m_macro_text);
        EnableRun = EnableClear = enable;
        RunImage = GetRunIcon(enable);
        ClearImage = GetClearIcon(enable);
      }
    }

    public string SelectedText
    {
      get { return m_selected_text ?? string.Empty; }
      set { SetProperty(value, ref m_selected_text); }
    }
  }

  [CommandStyle(Style.DoNotRepeat)]
  [Guid("A2B6FE36-461D-4260-A892-493EAC72CDFD")]
  public class MacroEditorCommand : Rhino.Commands.Command
  {
    public override string EnglishName => LOC.COMMANDNAME("MacroEditor");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The command's help is requested on every run, looked up by this class's Guid.
      DoHelp();

      if (mode == RunMode.Interactive)
      {
        // If the panel is already visible, an interactive run changes nothing and still returns
        // Success.
        if (!Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
        {
          Panels.OpenPanel(MacroEditorPanel.PanelId);
          return Result.Success;
        }
      }
      else if (mode == RunMode.Scripted)
      {
        var list = new[] 
        {
          UiLOC.LocalizeCommandOptionValue("Yes",636), 
          UiLOC.LocalizeCommandOptionValue("No",637), 
          UiLOC.LocalizeCommandOptionValue("Toggle",649) 
        };
        while (true)
        {
          // The default entry reflects the current state: Yes when the panel is visible, No
          // otherwise.
          int index = Panels.IsPanelVisible(MacroEditorPanel.PanelId, true) ? 0 : 1;
          var go = new GetOption();
          go.SetCommandPrompt(UiLOC.LocalizeString("Choose MacroEditor option", 638));
          go.AddOptionList(UiLOC.LocalizeCommandOptionName("Visible",635), list, index);
          // Pressing Enter ends the loop with Success; any other non-option result cancels the
          // command.
          go.AcceptNothing(true);
          var res = go.Get();
          if (res != GetResult.Option)
          {
            if (res != GetResult.Nothing)
              return Result.Cancel;
            break;
          }

          var opt = go.Option();
          if (opt.Index == 0)
            return Result.Failure;

          index = opt.CurrentListOptionIndex;
          // Entry 0 (Yes) opens the panel, entry 1 (No) closes it, and entry 2 (Toggle) flips it.
          // Visibility is re-read on each pass, so the next prompt shows the new state.
          if (index == 0)
          {
            if (!Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
              Panels.OpenPanel(MacroEditorPanel.PanelId);
          }
          else if (index == 1)
          {
            if (Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
              Panels.ClosePanel(MacroEditorPanel.PanelId);
          }
          else
          {
            if (Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
              Panels.ClosePanel(MacroEditorPanel.PanelId);
            else
              Panels.OpenPanel(MacroEditorPanel.PanelId);
          }
        }
      }

      return Result.Success;
    }

    public static void DoHelp()
    {
      DisplayHelp(typeof(MacroEditorCommand).GUID);
    }
  }
}
