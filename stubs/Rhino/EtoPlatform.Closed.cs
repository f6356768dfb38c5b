// Stand-in for the Eto platform's closing of a modal window (see EtoPlatform.cs): once ShowModal returns, the window
// has closed, so it is told as a platform tells it (Closing, then Closed).
using System;
using System.ComponentModel;
using System.Reflection;

namespace Rhino.Runtime
{
  public partial class EtoPlatform
  {
    static void RaiseClosed(Eto.Forms.Window window)
    {
      if (window == null) return;
      var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
      typeof(Eto.Forms.Window).GetMethod("OnClosing", flags, null, new[] { typeof(CancelEventArgs) }, null)?.Invoke(window, new object[] { new CancelEventArgs() });
      typeof(Eto.Forms.Window).GetMethod("OnClosed", flags, null, new[] { typeof(EventArgs) }, null)?.Invoke(window, new object[] { EventArgs.Empty });
    }
  }
}
