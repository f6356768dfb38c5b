using AppKit;

namespace RhinoMac.Runtime
{
  partial class RhinoDialogHandler
  {
    /// <summary>
    /// A sheet on the owner window while the application is active and the owner is key; otherwise a separate
    /// window. Either way the host's loop runs until the dialog closes.
    /// </summary>
    void ShowSemiModal()
    {
      Widget.Closed += RhinoHandleClosed;
      var owner = Control.OwnerWindow;
      if (owner != null && owner.IsKeyWindow && NSApplication.SharedApplication.IsActive)
        RhinoRunSheet();
      else
        RhinoRun();
    }
  }
}
