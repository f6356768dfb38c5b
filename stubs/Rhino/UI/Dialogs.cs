// Stand-in for the host's message box (Rhino.UI.Dialogs.ShowMessage): the message goes to the command line and the
// answer is the first button.
namespace Rhino.UI
{
  public enum ShowMessageButton { OK = 0, OKCancel = 1, AbortRetryIgnore = 2, YesNoCancel = 3, YesNo = 4, RetryCancel = 5 }
  public enum ShowMessageIcon { None = 0, Error = 0x10, Question = 0x20, Warning = 0x30, Information = 0x40, Exclamation = 0x30 }
  public enum ShowMessageResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }

  public static partial class Dialogs
  {
    public static ShowMessageResult ShowMessage(string message, string title) =>
      ShowMessage(message, title, ShowMessageButton.OK, ShowMessageIcon.None);

    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
      RhinoApp.WriteLine("[{0}] {1}", title, message);
      switch (buttons)
      {
        case ShowMessageButton.AbortRetryIgnore: return ShowMessageResult.Abort;
        case ShowMessageButton.YesNo:
        case ShowMessageButton.YesNoCancel: return ShowMessageResult.Yes;
        case ShowMessageButton.RetryCancel: return ShowMessageResult.Retry;
        default: return ShowMessageResult.OK;
      }
    }
  }
}
