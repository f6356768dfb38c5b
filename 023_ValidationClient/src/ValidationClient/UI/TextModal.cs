/*
 * Builds a 480 by 120 confirmation dialog with a message label and OK and Cancel buttons. The
 * message text and click handling are left to the caller through the exposed properties. Cancel is
 * also the abort button.
 */
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.Text;

namespace ValidationClient.UI
{
  public class TextModal : Dialog
  {
    public Label Message { get; private set; }
    public Button CancelButton { get; private set; }
    public Button ConfirmButton { get; private set; }

    public TextModal(bool centerOnScreen = true)
    {
      ClientSize = new Size(480, 120);

      if (centerOnScreen)
      {
        var screenRect = base.Screen.Bounds;
        // Uses the fixed client size so the dialog's centre lands on the middle of the screen the
        // dialog belongs to.
        Location = new Eto.Drawing.Point((int)screenRect.MiddleX - ClientSize.Width / 2, (int)screenRect.MiddleY - ClientSize.Height / 2);
      }
      CancelButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 108) };
      ConfirmButton = new Button { Text = Rhino.UI.Localization.LocalizeString("OK", 4) };
      AbortButton = CancelButton;

      Message = new Label();

      StackLayoutItem buttonLeft;
      StackLayoutItem buttonRight;
      // On Mac, Cancel comes first in the button stack; elsewhere, OK comes first.
      if (Eto.Forms.Application.Instance.Platform.IsMac)
      {
        buttonLeft = CancelButton;
        buttonRight = ConfirmButton;
      }
      else
      {
        buttonLeft = ConfirmButton;
        buttonRight = CancelButton;
      }
      // An empty non-expanding first item and a null spacer after the message push the buttons to
      // the bottom. The two buttons stack vertically and align to the right.
      Content = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
          {
            new StackLayoutItem { Control = null, Expand = false },
            Message,
            null,
            new StackLayout
            {
              Orientation = Orientation.Vertical,              
              HorizontalContentAlignment = HorizontalAlignment.Right,
              Items =
              {
                  buttonLeft,
                  buttonRight
              }
            }
          }
      };
    }
  }
}
