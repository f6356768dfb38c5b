// Stand-in for the host's command dialog (Rhino.UI.Forms.CommandDialog): an Eto dialog whose result is a command
// result, with the host's OK/Cancel/Apply/Help buttons under the content. OK and Apply push bound values to the data
// context and close with Success; Cancel closes with Cancel. Shown semi-modally it is shown modally.
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;

namespace Rhino.UI.Forms
{
  public partial class CommandDialog : Dialog<Result>
  {
    [Flags]
    public enum ShowButtons { None = 0, OK = 1, Cancel = 2, Apply = 4, Help = 8, OKCancel = OK | Cancel, OKCancelHelp = OK | Cancel | Help }

    public static ShowButtons DefaultShowButtons => ShowButtons.OKCancel;

    ShowButtons m_buttons = DefaultShowButtons;
    Control m_content;
    readonly TableLayout m_layout = new TableLayout { Padding = 0, Spacing = new Size(6, 6) };

    public CommandDialog()
    {
      Result = Result.Cancel;
      OkButton = new Button { Text = "OK" };
      CancelButton = new Button { Text = "Cancel" };
      ApplyButton = new Button { Text = "Apply" };
      HelpButton = new Button { Text = "Help" };
      OkButton.Click += (s, e) => { Apply(); Close(Result.Success); };
      ApplyButton.Click += (s, e) => Apply();
      CancelButton.Click += (s, e) => Close(Result.Cancel);
      HelpButton.Click += (s, e) => HelpButtonClick?.Invoke(this, EventArgs.Empty);
      DefaultButton = OkButton;
      AbortButton = CancelButton;
      base.Content = m_layout;
      Layout();
    }

    public event EventHandler HelpButtonClick;

    public Button OkButton { get; }
    public Button CancelButton { get; }
    public Button ApplyButton { get; }
    public Button HelpButton { get; }
    public bool UpdateSourceOnApply { get; set; }

    public bool ShowHelpButton
    {
      get => (m_buttons & ShowButtons.Help) != 0;
      set => Buttons = value ? m_buttons | ShowButtons.Help : m_buttons & ~ShowButtons.Help;
    }

    public ShowButtons Buttons
    {
      get => m_buttons;
      set { m_buttons = value; Layout(); }
    }

    public new Control Content
    {
      get => m_content;
      set { m_content = value; Layout(); }
    }

    /// <summary>A row of the caller's own in place of the standard buttons.</summary>
    public Control CommandButtonsRow
    {
      get => m_buttons_row;
      set { m_buttons_row = value; Layout(); }
    }

    Control m_buttons_row;

    void Layout()
    {
      var buttons = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 6 };
      foreach (var (flag, button) in new[] { (ShowButtons.OK, OkButton), (ShowButtons.Cancel, CancelButton), (ShowButtons.Apply, ApplyButton), (ShowButtons.Help, HelpButton) })
        if ((m_buttons & flag) != 0) buttons.Items.Add(button);
      m_layout.Rows.Clear();
      m_layout.Rows.Add(new TableRow(m_content) { ScaleHeight = true });
      m_layout.Rows.Add(new TableRow(m_buttons_row ?? buttons));
    }

    /// <summary>Pushes the values of the dialog's controls to the bound data context.</summary>
    void Apply()
    {
      if (UpdateSourceOnApply) UpdateBindings(BindingUpdateMode.Source);
    }

    public Result ShowSemiModal(RhinoDoc doc, Window parent) => ShowModal(parent);
  }
}
