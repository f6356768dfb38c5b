// Stand-in for the Eto platform's calls that do work (see EtoPlatform.cs): a shown window loads the controls in it,
// Application.Invoke and AsyncInvoke run the action at once on the calling thread (there is no UI thread), a bitmap made
// from image data keeps the image (and so its size), a control's font starts as the system font, a window is on one
// screen, a fixed-mask text provider masks with the framework's MaskedTextProvider, a message box is printed and
// answered through MessageBoxShowing, Close closes a window (EtoPlatform.Closed.cs), and a timer ticks every Interval
// seconds on a pool thread until stopped.
using System;
using System.Collections.Generic;
using System.Linq;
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
      if (values.TryGetValue("StandIn.Mask", out var m) || (name == "Create" && call.MethodBase.DeclaringType == typeof(FixedMaskedTextProvider.IHandler)))
        return Mask(name, call, values, (System.ComponentModel.MaskedTextProvider)m, ref result);
      if (FontCall(name, call, values, ref result))
        return true;
      if ((call.MethodBase.DeclaringType == typeof(Grid.IHandler) || call.MethodBase.DeclaringType == typeof(GridView.IHandler)) && Selection(name, call, values, ref result))
        return true;
      switch (name)
      {
        case "get_RecurseToChildren":
          // As on a platform, loading a shown window loads the controls inside it: a container's own children.
          result = true;
          return true;
        case "get_VisualControls":
          result = (values.TryGetValue("Widget", out var c) ? (c as Container)?.Controls : null) ?? Enumerable.Empty<Control>();
          return true;
        case "Invoke":
        case "AsyncInvoke":
          (call.Args[0] as Action)?.Invoke();
          return true;
        case "Create" when call.MethodBase.DeclaringType == typeof(Eto.Drawing.Bitmap.IHandler) && call.Args[0] is System.IO.Stream stream:
          var image = new System.Drawing.Bitmap(stream);
          values["StandIn.Image"] = image;
          values["Size"] = new Eto.Drawing.Size(image.Width, image.Height);
          return true;
        case "ShowDialog" when values.TryGetValue("Text", out var text):
          RhinoApp.WriteLine("{0}", text);
          var buttons = values.TryGetValue("Buttons", out var b) ? (MessageBoxButtons)b : MessageBoxButtons.OK;
          result = MessageBoxShowing?.Invoke(text as string, buttons) ?? DialogResult.None;
          return true;
        case "get_Font" when !values.ContainsKey("Font") && ((System.Reflection.MethodInfo)call.MethodBase).ReturnType == typeof(Eto.Drawing.Font):
          // A control's font starts as the system font, as on a real platform.
          values["Font"] = result = new Eto.Drawing.Font(Eto.Drawing.SystemFont.Default);
          return true;
        case "get_Screen" when !values.ContainsKey("Screen") && ((System.Reflection.MethodInfo)call.MethodBase).ReturnType == typeof(Screen):
          // A window is on the one (undrawn) screen.
          values["Screen"] = result = new Screen((Screen.IHandler)new HandlerProxy(typeof(Screen.IHandler)).GetTransparentProxy());
          return true;
        case "Close":
          if (values.TryGetValue("Widget", out var w) && w is Window window)
            Close(window, values);
          return true;
        case "Start" when values.TryGetValue("Widget", out var t) && t is UITimer timer:
          var ms = (int)(1000 * (values.TryGetValue("Interval", out var s) ? (double)s : 1));
          values["StandIn.Timer"] = new Timer(_ => ((UITimer.ICallback)((Eto.ICallbackSource)timer).Callback).OnElapsed(timer, EventArgs.Empty), null, ms, ms);
          return true;
        case "Stop" when values.TryGetValue("StandIn.Timer", out var running):
          ((Timer)running).Dispose();
          values.Remove("StandIn.Timer");
          return true;
      }
      return false;
    }

    /// <summary>A fixed mask provider does its work with the framework's own MaskedTextProvider.</summary>
    static bool Mask(string name, IMethodCallMessage call, Dictionary<string, object> values, System.ComponentModel.MaskedTextProvider mask, ref object result)
    {
      switch (name)
      {
        case "Create":
          values["StandIn.Mask"] = new System.ComponentModel.MaskedTextProvider((string)call.Args[0], (System.Globalization.CultureInfo)call.Args[1] ?? System.Globalization.CultureInfo.CurrentCulture,
            (bool)call.Args[2], '_', '\0', (bool)call.Args[3]);
          return true;
        case "set_Text":
          mask.Set((string)call.Args[0] ?? "");
          return true;
        case "get_Text":
          result = mask.ToString(false, true);
          return true;
        case "get_DisplayText":
          result = mask.ToDisplayString();
          return true;
        case "get_MaskCompleted":
          result = mask.MaskCompleted;
          return true;
        case "get_IsEmpty":
          result = mask.AssignedEditPositionCount == 0;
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
  }
}
