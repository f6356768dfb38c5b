// Stand-in for the host's message box (Rhino.UI.Dialogs.ShowMessage) with an OK button only.
namespace Rhino.UI
{
  public static partial class Dialogs
  {
    public static ShowMessageResult ShowMessage(string message, string title) =>
      ShowMessage(message, title, ShowMessageButton.OK, ShowMessageIcon.None);
  }
}
