/*
 * A dialog with a message, an optional indeterminate progress bar that starts hidden, a list that
 * takes the spare height, and Cancel and OK buttons. OK does not close the dialog; it raises
 * OnTryAgainButtonClicked, so the subscriber reads EntityList and decides what happens next.
 * Cancel and Escape close it.
 */
using System;
using Eto.Forms;

namespace ZooClient.EtoUI
{
  /// <summary>Asks the user to pick one entry (for example the account or team to lease a licence from).</summary>
  class DropdownModal : Dialog
  {
    public event EventHandler<EventArgs> OnTryAgainButtonClicked;

    public DropdownModal(string message, bool hasLoadingControl)
    {
      EntityList = new ListBox();
      var okButton = new Button { Text = Rhino.UI.Localization.LocalizeString("OK", 13) };
      okButton.Click += (sender, e) => OnTryAgainButtonClicked?.Invoke(this, EventArgs.Empty);
      var cancelButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 14) };
      cancelButton.Click += (sender, e) => Close();
      // Enter triggers OK, so it raises the event rather than closing.
      DefaultButton = okButton;
      AbortButton = cancelButton;
      var layout = new StackLayout { Padding = 10, Spacing = 10, HorizontalContentAlignment = HorizontalAlignment.Stretch };
      layout.Items.Add(new Label { Text = message });
      if (hasLoadingControl)
        layout.Items.Add(new ProgressBar { Indeterminate = true, Visible = false });
      // true lets the list stretch to fill the dialog's spare height.
      layout.Items.Add(new StackLayoutItem(EntityList, true));
      layout.Items.Add(new StackLayout { Orientation = Orientation.Horizontal, Spacing = 10, Items = { null, cancelButton, okButton } });
      Content = layout;
    }

    public ListBox EntityList { get; }
  }
}
