/*
 * Registers a per-document panel the first time the command runs, then opens it. Each
 * MultiDocPanel gets its view model from the document's runtime data, which creates one on the
 * first request, so later panels built for the same document share that model. Two text boxes and
 * a message area bind two-way to the model. The panel's show, hide and close callbacks write to
 * Message, which keeps a numbered log with the newest entry first and echoes entries that are not
 * blank to the command line. The panel's buttons swap the panel icon and open or close the
 * settings panel owned by TestRhinoUiSettings.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.UI;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestMultiDocPanel : Command
  {
    /// <summary>
    /// Static, so it is shared by all command instances for the process and stops the panel type
    /// from being registered twice.
    /// </summary>
    static bool g_panel_registered;

    public TestMultiDocPanel()
    {
    }

    public override string EnglishName => "TestMultiDocPanel";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RegisterPanel();

      // The GUID comes from the Guid attribute on MultiDocPanel.
      Panels.OpenPanel(typeof(MultiDocPanel).GUID);

      return Result.Success;
    }

    void RegisterPanel()
    {
      if (g_panel_registered)
        return;
      
      var icon = CommandsPlugIn.GetIcon("ico_gear_hot.ico");
      // PerDoc registration asks Rhino for document-specific panel instances, which is why
      // MultiDocPanel's constructor takes a RhinoDoc.
      Panels.RegisterPanel(PlugIn, typeof(MultiDocPanel), "TestMultiDocPanel", icon, PanelType.PerDoc);

      g_panel_registered = true;
    }
  }

  class MulitDocPanelModel : ViewModel
  {
    /// <summary>
    /// The counter is shared by all models, and the pre-increment makes the first
    /// RuntimeSerialNumber 1.
    /// </summary>
    static uint g_next_runtime_serial_number;
    static uint g_message_count;
    int m_message_line_number;

    public MulitDocPanelModel(uint documentSerailNumber)
    {
      RuntimeSerialNumber = ++g_next_runtime_serial_number;
      SerialNumber = documentSerailNumber;
    }

    uint RuntimeSerialNumber { get; }
   
    /// <summary>
    /// Copies only the two text values; Message and both serial numbers stay as they are.
    /// </summary>
    public void From(MulitDocPanelModel source)
    {
      Text1 = source.Text1;
      Text2 = source.Text2;
    }

    /// <summary>
    /// Raises change notifications without changing values, so bound controls re-read Text1 and
    /// Text2.
    /// </summary>
    public void Refresh()
    {
      RaisePropertyChanged(() => Text1);
      RaisePropertyChanged(() => Text2);
    }

    string m_text1 = string.Empty;
    public string Text1
    {
      get => m_text1;
      set => SetProperty(value, ref m_text1);
    }

    string m_text2 = string.Empty;
    public string Text2
    {
      get => m_text2;
      set => SetProperty(value, ref m_text2);
    }

    string m_message = string.Empty;
    public string Message
    {
      get => m_message;
      set
      {
        // Trace: the log is empty and "A" is set, giving "1: A"; then "B" gives "2: B" followed by
        // a newline and "1: A". A null or empty value gives just "3: " and drops the earlier
        // lines.
        var text = $"{++m_message_line_number}: {value ?? string.Empty}";

        if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(m_message))
          text += Environment.NewLine + m_message;

        SetProperty(text, ref m_message);

        // Echo format is global count, then this model's runtime serial, then the value, e.g.
        // "5::2::PanelShown(...)".
        if (!string.IsNullOrWhiteSpace(value))
          RhinoApp.WriteLine($"{++g_message_count}::{RuntimeSerialNumber}::{value}");
      }
    }

    /// <summary>
    /// The document's runtime serial, which is separate from RuntimeSerialNumber, the count of
    /// model instances.
    /// </summary>
    public uint SerialNumber { get; private set; }
  }

  /// <summary>
  /// Each instance takes the next X from a static counter starting at 1.
  /// </summary>
  class SomeTestClass
  {
    static int g_next_x;
    
    public SomeTestClass()
    {
      X = ++g_next_x;
    }

    public int X{ get; set; }

    public override string ToString()
    {
      return $"[SomeTestClass: X={X}]";
    }

  }

  [Guid("750ea1d6-a559-4596-a961-5fb1de833953")]
  public class MultiDocPanel : Scrollable, IPanel
  {
    /// <summary>
    /// Starts at 1 and is post-incremented, so the first panel logs as 1.
    /// </summary>
    static uint g_next_runtime_sn = 1;

    uint m_runtime_sn;
    
    public MultiDocPanel(RhinoDoc doc)
    {
      m_hot_icon = true;
      // Falls back to 0 for the log line and the label when there is no document.
      var doc_sn = doc?.RuntimeSerialNumber ?? 0;
      m_runtime_sn = g_next_runtime_sn++;
      RhinoApp.WriteLine($"{m_runtime_sn}->new MultiDocPanel({doc_sn})");

      var model = doc?.RuntimeData.GetValue(typeof(MulitDocPanelModel),
        rhinoDoc => new MulitDocPanelModel(rhinoDoc.RuntimeSerialNumber));
      
      ViewModel = model;
      // BindDataContext bindings resolve against DataContext, so the model has to be set here
      // before the bindings are created.
      DataContext = model;
      
      Border = BorderType.None;

      Text1 = new TextBox();
      Text1.TextBinding.BindDataContext((MulitDocPanelModel m) => m.Text1, DualBindingMode.TwoWay);

      Text2 = new TextBox();
      Text2.TextBinding.BindDataContext((MulitDocPanelModel m) => m.Text2, DualBindingMode.TwoWay);

      var textArea = new TextArea {Wrap = false};
      textArea.TextBinding.BindDataContext((MulitDocPanelModel m) => m.Message, DualBindingMode.TwoWay);
      
      Button change_icon_button = new Button { Text = "Change Icon" };
      change_icon_button.Click += (sender, args) => 
      {
        // m_hot_icon starts true, so the first click loads "ico_gear.ico" and the next loads
        // "ico_gear_hot.ico", alternating from then on.
        var icon_postfix = m_hot_icon ? "" : "_hot";
        m_hot_icon = !m_hot_icon;

        var icon = CommandsPlugIn.GetIcon($"ico_gear{icon_postfix}.ico");
        Panels.ChangePanelIcon(typeof(MultiDocPanel), icon);
      };

      var settings_panel = typeof(RhinoUiSettingsPanel);

      Button close_settings_button = new Button { Text = "Close Settings Panel" };
      close_settings_button.Click += (sender, args) => Panels.ClosePanel(settings_panel);

      var set_active_check = new CheckBox{ Text = "Make active tab when opening"};
      var open_here_check = new CheckBox { Text = "Open in this container", Checked = true};

      Button open_settings_panel = new Button { Text = "Open Settings Panel" };
      open_settings_panel.Click += (sender, args) =>
      {
        // Registers the settings panel before opening it; when Instance is null, the
        // null-conditional call skips registration.
        TestRhinoUiSettings.Instance?.RegisterPanel();
        // Finds the dock bar holding this panel type so the settings panel can be opened in the
        // same container.
        var doc_panls_id = Panels.PanelDockBar(GetType());
        // Checked is a nullable bool, so comparing it with true treats an indeterminate state as
        // unchecked.
        if (open_here_check.Checked == true)
          Panels.OpenPanel(doc_panls_id, settings_panel, set_active_check.Checked == true);
        else
          Panels.OpenPanel(settings_panel, set_active_check.Checked == true);
      };

      // The text area's row has ScaleHeight, so it takes the extra vertical space while the other
      // rows keep their natural height.
      MainLayout = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5,5),
        Rows =
        {
          new Label{Text = "Panel System Test"},
          new Label{Text = $"Doc SN: {doc_sn}"},
          Text1,
          Text2,
          new TableRow(textArea) {ScaleHeight = true},
          change_icon_button,
          close_settings_button,
          open_settings_panel,
          set_active_check,
          open_here_check
        }
      };
      Content = MainLayout;

      UnLoad += (sender, args) =>
      {
      };
    }

    internal MulitDocPanelModel ViewModel { get; private set; }

    public TableLayout MainLayout { get; set; }

    public TextBox Text1 { get; set; }

    public TextBox Text2 { get; set; }
    bool m_hot_icon;

    /// <summary>
    /// Logs the serial Rhino passes in next to the model's own serial, showing which document's
    /// model this panel instance is using.
    /// </summary>
    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      ViewModel.Message = $"PanelShown({documentSerialNumber}, {reason}) ViewModel({ViewModel.SerialNumber})";
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      ViewModel.Message = $"PanelHidden({documentSerialNumber}, {reason}) ViewModel({ViewModel.SerialNumber})";
    }

    /// <summary>
    /// onDocumentClose is not included in the logged message.
    /// </summary>
    public void PanelClosing(uint documentSerialNumber, bool onDocumentClose)
    {
      ViewModel.Message = $"PanelClosing({documentSerialNumber}) ViewModel({ViewModel.SerialNumber})";
    }
  }
}
