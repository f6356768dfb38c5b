using Eto.Forms;

namespace ValidationClient.UI
{
  /// <summary>
  /// The progress modal's cancel button, and the "log in now?" question it can turn into while a task waits for the
  /// user's permission to open the browser.
  /// </summary>
  public partial class ProgressModal
  {
    Control m_progress_content;
    Button m_yes_button, m_no_button;

    public Button CancelButton => (Button)AbortButton;
    public Button YesButton => m_yes_button ?? (m_yes_button = new Button { Text = Rhino.UI.Localization.LocalizeString("Yes", 10) });
    public Button NoButton => m_no_button ?? (m_no_button = new Button { Text = Rhino.UI.Localization.LocalizeString("No", 12) });

    public void SwitchToNotLoggedInLayout()
    {
      if (m_progress_content == null)
        m_progress_content = Content;
      Content = new StackLayout
      {
        Padding = 10,
        Spacing = 10,
        Items =
        {
          Rhino.UI.Localization.LocalizeString("You are not logged in. Do you want to log in now?", 24),
          new StackLayout { Orientation = Orientation.Horizontal, Spacing = 10, Items = { null, YesButton, NoButton } }
        }
      };
    }

    public void SwitchToProgressLayout()
    {
      if (m_progress_content != null)
        Content = m_progress_content;
    }
  }
}
