using System.Windows.Forms;

namespace ScriptEditor.Controls
{
  /// <summary>
  /// The "Run &amp; Debug" options: where a debug run stops, and what becomes of breakpoints on lines that cannot break.
  /// </summary>
  class DebuggerOptionsPage : UserControl
  {
    private readonly CheckBox chkBreakPerLine;
    private readonly CheckBox chkPreventInvalid;

    public DebuggerOptionsPage()
    {
      chkBreakPerLine = new CheckBox { Name = "chkBreakPerLine", Text = "Debug runs stop on every line", Dock = DockStyle.Top, Height = 24 };
      chkPreventInvalid = new CheckBox { Name = "chkPreventInvalid", Text = "Keep breakpoints on lines that cannot break, marked invalid", Dock = DockStyle.Top, Height = 24 };
      Controls.Add(chkPreventInvalid);
      Controls.Add(chkBreakPerLine);
      Padding = new Padding(8);
      chkBreakPerLine.Checked = Utility.PersistentSettings.BreakPoint_PerLine;
      chkPreventInvalid.Checked = Utility.PersistentSettings.BreakPoint_PreventInvalid;
    }

    public void SaveSettings()
    {
      Utility.PersistentSettings.BreakPoint_PerLine = chkBreakPerLine.Checked;
      Utility.PersistentSettings.BreakPoint_PreventInvalid = chkPreventInvalid.Checked;
    }
  }
}
