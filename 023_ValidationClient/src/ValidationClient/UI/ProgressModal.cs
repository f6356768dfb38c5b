/*
 * Builds a modal dialog with an indeterminate progress bar, a message, and a hidden read-only URL
 * box beside hidden Copy URL and browser-fallback buttons that callers can reveal through the
 * public properties. Cancel closes the dialog and is also the abort button, so pressing Escape
 * dismisses it as well.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.Text;

namespace ValidationClient.UI
{
  public partial class ProgressModal : AutoSizingDialog<bool>
  {
    public Label MessageLabel { get; set; }
    public TextArea URLLabel { get; set; }
    public Button BrowserDidntOpenButton { get; set; }
    public Button CopyButton { get; set; }
    public ProgressModal(string message, bool centerOnScreen=true)
    {
      // A height of -1 leaves the height to the layout, so only the 520 width is fixed here.
      ClientSize = new Size(520, -1);

      if (centerOnScreen)
      {
        var screenRect = base.Screen.Bounds;
        Location = new Eto.Drawing.Point((int)screenRect.MiddleX - ClientSize.Width / 2, (int)screenRect.MiddleY - ClientSize.Height / 2);
      }

      var cancelButton = new Button(); cancelButton.Click += (sender, e) => Close(); cancelButton.Text = Rhino.UI.Localization.LocalizeString("Cancel", 107);

      CopyButton = new Button() { Visible = false };

      // Copies whatever the URL box holds at click time; URLLabel is assigned a few lines later,
      // which works because the lambda reads it only when the button is clicked.
      CopyButton.Click += (sender, e) => { new Clipboard().Text = URLLabel.Text; };
      CopyButton.Text = Rhino.UI.Localization.LocalizeString("Copy URL", 456);
      
      BrowserDidntOpenButton = new Button() { Text = Rhino.UI.Localization.LocalizeString("My Browser Didn't Open...", 457), Visible = false };

      MessageLabel = new Label() { Text = message };
      // A fully transparent background makes the read-only text area read like a label until a URL
      // is shown in it.
      URLLabel = new TextArea() { BackgroundColor = new Eto.Drawing.Color(0, 0, 0, 0), Visible = false, ReadOnly = true };

      AbortButton = cancelButton;

      StackLayoutItem buttonLeft;
      StackLayoutItem buttonMid;
      StackLayoutItem buttonRight;
      // Mac puts Cancel at the left of the row; other platforms put Copy URL at the left and
      // Cancel at the right.
      if (Eto.Forms.Application.Instance.Platform.IsMac)
      {
        buttonLeft = cancelButton;
        buttonMid = BrowserDidntOpenButton;
        buttonRight = CopyButton;
      }
      else
      {
        buttonLeft = CopyButton;
        buttonMid = BrowserDidntOpenButton;
        buttonRight = cancelButton;
      }

      // The null first item in the horizontal button row is a stretching spacer that pushes the
      // three buttons to the right edge.
      this.Content = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
          {
            new ProgressBar { Indeterminate = true },
            new StackLayoutItem { Control = MessageLabel, Expand = true},
            new StackLayoutItem { Control = URLLabel, Expand = true},
            new StackLayout
            {
              Padding = 0,
              Spacing = 10,
              Orientation = Orientation.Horizontal,
              Items =
              {
                  null,
                  buttonLeft,
                  buttonMid,
                  buttonRight
              }
            }
          }
      };
    }

    private void CancelButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void CopyButtonClick(object sender, EventArgs e)
    {
      new Clipboard().Text = URLLabel.Text;
    }
  }
}
