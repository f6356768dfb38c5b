// Stand-in for the host's pick button helper (Rhino.UI.EtoExtensions.PushPickButton): the real host hides the dialog
// while the handler picks in the views; the stand-in has no views to show, so the handler runs at once.
using System;

namespace Rhino.UI
{
  public static partial class EtoExtensions
  {
    public static void PushPickButton(this Eto.Forms.Window window, EventHandler<EventArgs> handler) => handler?.Invoke(window, EventArgs.Empty);
  }
}
