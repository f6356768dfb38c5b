// Stand-in for the host's dialog helpers (Rhino.UI.Dialogs): there is no splash to close; a message box goes to the
// command line and, for a test, to Dialogs.MessageShowing, which may give the answer.
using System;

namespace Rhino.UI
{
  public enum ShowMessageButton { OK = 0, OKCancel = 1, AbortRetryIgnore = 2, YesNoCancel = 3, YesNo = 4, RetryCancel = 5 }
  public enum ShowMessageIcon { None = 0, Error = 0x10, Question = 0x20, Warning = 0x30, Information = 0x40, Exclamation = 0x30 }
  public enum ShowMessageResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }

  public static partial class Dialogs
  {
    /// <summary>Stand-in only: raised with each message shown; a handler may answer, else the first button is taken.</summary>
    public static event Func<string, ShowMessageButton, ShowMessageResult?> MessageShowing;

    public static void KillSplash() { }

    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
      RhinoApp.WriteLine(message);
      var answer = MessageShowing?.Invoke(message, buttons);
      if (answer.HasValue) return answer.Value;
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

  public static partial class Fonts
  {
    public static System.Drawing.Font BoldHeadingFont => new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 12, System.Drawing.FontStyle.Bold);
  }
}

namespace Rhino.UI.Runtime
{
  public static class PlatformServiceProviderStandIn
  {
    /// <summary>The stand-in host draws no window, so there is nothing to bring to the front.</summary>
    public static void BringCurrentProcessToForeground(this PlatformServiceProvider service) { }
  }
}
