using AppKit;
using Eto.Forms;
using Eto.Mac.Forms;
using Rhino;
using System;

namespace RhinoMac.Runtime
{
  partial class RhinoDialogHandler : DialogHandler
  {
    /// <summary>
    /// Set each time a Rhino loop starts. While it is set, restarts go to this session instead of
    /// Eto.
    /// </summary>
    RhinoModalEventArgs m_rhino_session;

    /// <summary>
    /// Gets/sets whether this window is semi-modal.
    /// </summary>
    /// <description>
    /// Semi-modal windows are shown as a sheet window when the Rhino main window is currently focused, but as
    /// a separate window when the Mac window manager has focused another application.
    /// </description>
    public bool IsSemiModal
    {
      get;
      set;
    }

    public RhinoDoc Document
    {
      get;
      set;
    }

    public override void ShowModal()
    {
      if (IsSemiModal)
      {
        ShowSemiModal();
        return;
      }
      base.ShowModal();
    }

    public override bool RestartModal(Action action)
    {
      if (m_rhino_session != null)
      {
        // Restarts the running Rhino session without raising its event.
        m_rhino_session.Restart(action, raiseEvent: false);
        return true;
      }
      return base.RestartModal(action);
    }

    void RhinoHandleClosed(object sender, EventArgs e)
    {
      if (m_rhino_session != null)
      {
        m_rhino_session.Stop();
      }

      // The handler removes itself, so it runs once per close.
      Widget.Closed -= RhinoHandleClosed;
    }

    void RhinoRunSheet()
    {
      var parent = Control.OwnerWindow;
      // Document must be set before showing. A null Document throws here.
      var sn = Document.RuntimeSerialNumber;
      m_rhino_session = new RhinoModalEventArgs(sn, Widget, Control, isModal: true, isSheet: true);
      m_rhino_session.CanRestart = true;

      //  this is the only call different from base ShowSheet implementation
      //  We need to run an internal Rhino event loop here instead of going
      //  with the native AppKit NSApplication.BeginSheet call.
      m_rhino_session.RunSheet(parent);
    }

    void RhinoRun()
    {
      var sn = Document.RuntimeSerialNumber;
      m_rhino_session = new RhinoModalEventArgs(sn, Widget, Control, isModal: true, isSheet: false);
      m_rhino_session.CanRestart = true;

      //  this is the only call different from base `ShowModal` implementation
      //  We need to run an internal Rhino event loop here instead of going
      //  with the native AppKit NSWindow.ShowModal call.
      m_rhino_session.RunModal();
    }

    class RhinoModalEventArgs : ModalEventArgs
    {
      public uint DocumentSerialNumber { get; private set; }

      public RhinoModalEventArgs(uint doc_serial_number, Eto.Forms.Window window, NSWindow nativeWindow, bool isModal = false, bool isSheet = false) :
        base(window, nativeWindow, isModal, isSheet)
      {
        DocumentSerialNumber = doc_serial_number;
      }

      protected override bool RunSessionInternal()
      {
        // Rhino's semi-modal loop is tied to the document serial number and the parent window.
        // AppKit's modal state is stopped once it returns.
        IntPtr parent_window = NativeWindow.Handle;
        UnsafeNativeMethods.RUI_ShowSemiModalMessageLoop(DocumentSerialNumber, parent_window);

        NSApplication.SharedApplication.StopModal();

        return false;
      }
    }
  }
}
