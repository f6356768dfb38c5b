/*
 * A dialog shown when no licence could be leased: a word-wrapping message above a row of three
 * action buttons, then a row with Try Again and Close. Only Close is wired here. The message label
 * and the other four buttons are exposed so the caller can set the text and attach the actions.
 */
using Eto.Forms;

namespace ZooClient.EtoUI
{
  /// <summary>Says why no licence could be leased, with the ways out: add a licence, join or ask a team, or try again.</summary>
  class CloudZooLeaseErrorModal : Dialog
  {
    public CloudZooLeaseErrorModal()
    {
      Title = Rhino.UI.Localization.LocalizeString("Licensing", 7);
      Message = new Label { Wrap = WrapMode.Word };
      AddLicenseButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Add a License", 75) };
      JoinTeamButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Join a Team", 76) };
      ContactAdminsButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Contact Team Admins", 77) };
      TryAgainButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Try Again", 25) };
      var closeButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Close", 78) };
      closeButton.Click += (sender, e) => Close();
      // Making Close the abort button lets Escape close the dialog too.
      AbortButton = closeButton;
      // The leading null in the bottom row is a spacer that pushes Try Again and Close to the
      // right.
      Content = new StackLayout
      {
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          Message,
          new StackLayout { Orientation = Orientation.Horizontal, Spacing = 10, Items = { AddLicenseButton, JoinTeamButton, ContactAdminsButton } },
          new StackLayout { Orientation = Orientation.Horizontal, Spacing = 10, Items = { null, TryAgainButton, closeButton } }
        }
      };
    }

    public Label Message { get; }
    public Button AddLicenseButton { get; }
    public Button JoinTeamButton { get; }
    public Button ContactAdminsButton { get; }
    public Button TryAgainButton { get; }
  }
}
