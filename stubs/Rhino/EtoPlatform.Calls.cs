// Stand-in for the Eto platform's calls that do work (see EtoPlatform.cs): Application.Invoke and AsyncInvoke run the
// action at once on the calling thread (there is no UI thread), a message box is printed and answered through
// MessageBoxShowing, and Close is recorded so a test can wait, as a user would, until the code closes a modal.
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Eto.Forms;

namespace Rhino.Runtime
{
  public partial class EtoPlatform
  {
    /// <summary>Raised for each message box with its text and buttons; a handler may give the button pressed.</summary>
    public static event Func<string, MessageBoxButtons, DialogResult?> MessageBoxShowing;

    static bool Answer(string name, IMethodCallMessage call, Dictionary<string, object> values, ref object result)
    {
      switch (name)
      {
        case "Invoke":
        case "AsyncInvoke":
          (call.Args[0] as Action)?.Invoke();
          return true;
        case "ShowDialog" when values.TryGetValue("Text", out var text):
          RhinoApp.WriteLine("{0}", text);
          var buttons = values.TryGetValue("Buttons", out var b) ? (MessageBoxButtons)b : MessageBoxButtons.OK;
          result = MessageBoxShowing?.Invoke(text as string, buttons) ?? DialogResult.None;
          return true;
        case "Close":
          Closed(values).Set();
          return true;
      }
      return false;
    }

    static ManualResetEventSlim Closed(Dictionary<string, object> values)
    {
      lock (values)
      {
        if (!values.TryGetValue("StandIn.Closed", out var e))
          values["StandIn.Closed"] = e = new ManualResetEventSlim();
        return (ManualResetEventSlim)e;
      }
    }

    /// <summary>Waits until the window's code closes it (or the time is up); true when it was closed.</summary>
    public static bool WaitUntilClosed(Window window, TimeSpan timeout)
    {
      var proxy = RemotingServices.GetRealProxy(window.Handler) as HandlerProxy;
      return proxy != null && Closed(proxy.Values).Wait(timeout);
    }
  }
}
