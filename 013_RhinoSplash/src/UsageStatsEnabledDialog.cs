/*
 * A fixed-size notice with the message filling the window and an OK button along the bottom. Enter
 * presses OK, which closes the dialog with DialogResult.OK.
 */
using System.Windows.Forms;

namespace RhinoSplash
{
  /// <summary>Tells the user, once, that anonymous usage statistics are sent.</summary>
  internal class UsageStatsEnabledDialog : OneTimeDialog
  {
    public UsageStatsEnabledDialog()
    {
      Text = "Usage Statistics";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      var message = new Label
      {
        Text = "Anonymous usage statistics are sent to help improve this program. No model data or personal information is included.\r\n\r\nYou can turn this off in the Options.",
        Dock = DockStyle.Fill,
        Padding = new Padding(12)
      };
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 30 };
      Controls.Add(message);
      // OK is added after the fill-docked message, so its bottom dock is laid out first and the
      // message fills the rest.
      Controls.Add(ok);
      AcceptButton = ok;
    }
  }
}
