/*
 * Modal dialog that asks for a new script's name. ShowFileNewDialog opens it over the editor
 * window, then fills the event args: whether to create the script, the trimmed name and empty
 * script text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ScriptEditor.Model;

namespace RhinoDLR_Python
{
  /// <summary>Asks for the name of a new script.</summary>
  class FileNewForm : Form
  {
    readonly TextBox m_name = new TextBox { Text = "untitled", Dock = DockStyle.Top };

    /// <summary>
    /// The constructor is private, so the form opens only through ShowFileNewDialog.
    /// </summary>
    FileNewForm()
    {
      Text = "New Python Script";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MinimizeBox = MaximizeBox = ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(300, 64);
      Padding = new Padding(6);
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 34) };
      var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(216, 34) };
      Controls.AddRange(new Control[] { m_name, ok, cancel });
      // Enter presses OK and Escape presses Cancel; each button's DialogResult closes the form.
      AcceptButton = ok;
      CancelButton = cancel;
    }

    public static void ShowFileNewDialog(object sender, NewScriptUserInterfaceArgs e)
    {
      using (var form = new FileNewForm())
      {
        // A name that trims to nothing counts as cancelled even after OK.
        e.CreateScript = form.ShowDialog(ScriptForm.Instance) == DialogResult.OK && form.m_name.Text.Trim().Length > 0;
        // FileName is set even when CreateScript is false.
        e.FileName = form.m_name.Text.Trim();
        e.Script = "";
      }
    }
  }
}
