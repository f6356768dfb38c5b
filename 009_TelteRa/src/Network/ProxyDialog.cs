/*
 * Builds a modal dialog that asks for a proxy username and password and returns true when the user
 * clicks Login and false on Cancel. A message naming the proxy address sits above a table of the
 * two fields and a remember checkbox, with the button row below. Both fields share one TextChanged
 * handler, which keeps Login disabled until each holds text. The controls are public so the caller
 * can read what was entered once the dialog closes.
 */
using System;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace TelteRa.Network
{
/// <summary>
/// Simple dialog for requesting username and password for proxy.
/// </summary>
class ProxyDialog : Dialog<bool>
{
    /// <summary>
    /// Only the constructor assigns these controls; callers read their values after the dialog
    /// returns.
    /// </summary>
    public Button OkButton { get; private set; }
    public Button CancelButton { get; private set; }
    public TextBox Username { get; private set; }
    public PasswordBox Password { get; private set; }
    public CheckBox RememberCredentials { get; private set; }
    /// <summary>
    /// Intializes a new instance of the dialog box to prompt for proxy authentication details
    /// </summary>
    /// <param name="proxyUri">The address of the proxy.</param>
    public ProxyDialog(Uri proxyUri)
    {
      // Starts disabled because both fields begin empty; _TextChanged enables it once both have
      // text.
      OkButton = new Button { Text = LOC.STR("Login"), Enabled = false };
      CancelButton = new Button { Text = LOC.STR("Cancel") };
      Username = new TextBox();
      Password = new PasswordBox();
      RememberCredentials = new CheckBox { Text = LOC.STR("Remember credentials."), ThreeState = false };
      Title = LOC.STR("Proxy Authentication Required");

      Username.Height = 20;
      // Copies the username height so the two input rows match.
      Password.Height = Username.Height;
      Username.TextChanged += _TextChanged;
      Password.TextChanged += _TextChanged;
      // The value passed to Close becomes the dialog's result, so true means the user chose to log
      // in.
      OkButton.Click += (sender, e) => Close(true);
      CancelButton.Click += (sender, e) => Close(false);

      // Lets Enter act as Login and Escape act as Cancel.
      DefaultButton = OkButton;
      AbortButton = CancelButton;

      // The null items stretch as spacers: one pushes the buttons to the bottom, the other pushes
      // them right; the null cell keeps the checkbox under the fields.
      Content = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Spacing = 10,
        Padding = 15,
        Items =
                {
                    LOC.STR(string.Format("The proxy {0} requires a username and password.", proxyUri.ToString())), 
                    new TableLayout 
                    { 
                        Spacing=new Size(10,10),
                        Padding=new Padding(0,10),
                        Rows = 
                        {
                            new TableRow(new TableCell(new Label{Text=LOC.STR("Username"), TextAlignment = TextAlignment.Right}),new TableCell(Username,true)),
                            
                            new TableRow(new TableCell(new Label{Text=LOC.STR("Password"), TextAlignment = TextAlignment.Right}),new TableCell(Password,true)),

                            new TableRow(null,new TableCell(RememberCredentials)),
                        }
                    },

                    null, 
                    new StackLayout 
                    { 
                        Orientation = Orientation.Horizontal, 
                        Spacing = 10, 
                        Items = 
                        { 
                            null, 
                            OkButton, 
                            CancelButton
                        }
                    },
                }
      };
    }
    private void _TextChanged(object sender, EventArgs e)
    {
      // For example, username "a" with an empty password leaves Login disabled, and clearing
      // either field later disables it again.
      OkButton.Enabled = !string.IsNullOrEmpty(Password.Text) && !string.IsNullOrEmpty(Username.Text);
    }
}



}
