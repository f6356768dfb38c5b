// Stand-in for the Eto platform's modal windows (see EtoPlatform.cs): a window shown modally is told Shown, then
// ModalShowing, where a test or the example may answer it. Nobody else answers, so a window still open is then closed
// as by its close box, unless it shows work in progress (a progress bar): that one stays up until its code closes it
// or its work is done, and one that refuses to close until its code closes it, as on a platform. A window is told
// Closing and Closed once.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Eto.Forms;

namespace Rhino.Runtime
{
  public partial class EtoPlatform
  {
    static void ShowModal(Window window, Dictionary<string, object> values)
    {
      if (window == null) return;
      var closed = Closed(values);
      // A window shown again starts open; one its code closed before it was shown stays closed.
      if (values.ContainsKey("StandIn.Shown")) closed.Reset();
      values["StandIn.Shown"] = true;
      Callback(window).OnShown(window, EventArgs.Empty);
      ModalShowing?.Invoke(window);
      // As a modal loop does, the thread keeps taking its window messages (work awaited on it continues there). The
      // window is closed as by its close box once it shows no work in progress (at once, or when its work is done).
      var busy = true;
      while (!closed.IsSet)
      {
        var was_busy = busy;
        busy = window.Children.OfType<ProgressBar>().Any(p => p.Visible);
        if (was_busy && !busy) Close(window, values);
        if (!closed.Wait(15) && System.Threading.SynchronizationContext.Current is System.Windows.Forms.WindowsFormsSynchronizationContext)
          System.Windows.Forms.Application.DoEvents();
      }
    }

    /// <summary>As a platform does, a window about to close asks its Closing handlers, which may refuse, then tells Closed.</summary>
    static void Close(Window window, Dictionary<string, object> values)
    {
      lock (values)
      {
        if (Closed(values).IsSet) return;
        var closing = new CancelEventArgs();
        Callback(window).OnClosing(window, closing);
        if (closing.Cancel) return;
        Callback(window).OnClosed(window, EventArgs.Empty);
        Closed(values).Set();
      }
    }

    static Window.ICallback Callback(Window window) => (Window.ICallback)((Eto.ICallbackSource)window).Callback;
  }
}
