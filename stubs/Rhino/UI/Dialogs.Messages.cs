// Stand-in for more of the host's message boxes and edit box (Rhino.UI.Dialogs): every form of ShowMessage prints and
// answers as Dialogs.ShowMessage does; the edit box reads the typed text.
using System;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.UI
{
  public enum ShowMessageDefaultButton { Button1 = 0, Button2 = 0x100, Button3 = 0x200 }

  [Flags]
  public enum ShowMessageOptions { None = 0, SetForeground = 0x10000, DefaultDesktopOnly = 0x20000, TopMost = 0x40000, RightAlign = 0x80000, RtlReading = 0x100000, ServiceNotification = 0x200000 }

  public enum ShowMessageMode { ApplicationModal = 0, SystemModal = 0x1000, TaskModal = 0x2000 }

  public static partial class Dialogs
  {
    public static ShowMessageResult ShowMessage(object parent, string message, string title, ShowMessageButton buttons, ShowMessageIcon icon) =>
      ShowMessage(message, title, buttons, icon);

    public static ShowMessageResult ShowMessage(object parent, string message, string title, ShowMessageButton buttons, ShowMessageIcon icon, ShowMessageDefaultButton defaultButton) =>
      ShowMessage(message, title, buttons, icon);

    public static ShowMessageResult ShowMessage(object parent, string message, string title, ShowMessageButton buttons, ShowMessageIcon icon,
      ShowMessageDefaultButton defaultButton, ShowMessageOptions options, ShowMessageMode mode) => ShowMessage(message, title, buttons, icon);

    /// <summary>Asks for a text on the command line; false when cancelled.</summary>
    public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
    {
      text = defaultText;
      var gs = new GetString();
      gs.SetCommandPrompt(string.IsNullOrEmpty(message) ? title : message);
      gs.AcceptNothing(true);
      var rc = gs.Get();
      if (rc == GetResult.String) text = gs.StringResult();
      return rc == GetResult.String || rc == GetResult.Nothing;
    }
  }

}

namespace Rhino.UI
{
  public static class PlatformServiceProviderWindows
  {
    /// <summary>The stand-in host shows no document properties window.</summary>
    public static Eto.Forms.Window GetRhinoDocumentPropertiesWindow(this Runtime.PlatformServiceProvider service, object page) => null;
  }
}
