/*
 * Shared view-model base for the annotation-style pages. It holds the host's native window handle,
 * finds an Eto parent window from that handle, and shows warning and yes/no message boxes owned by
 * it. It also tracks a Modified flag that raises ModifiedChanged when it changes. RunScript is
 * virtual and returns Result.Nothing in this class.
 */
using System;
using Rhino.UI;
using Rhino.Commands;
using Rhino;
using static Rhino.UI.Annotations.Conversions;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Display;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI.Annotations;

namespace Commands.UI.AnnotationStyles
{
  internal class BaseViewModel : ViewModel
  {
    IntPtr m_window_handle;
    public IntPtr WindowHandle
    {
      get { return m_window_handle; }
      set
      {
        SetProperty(value, ref m_window_handle);
      }
    }

    Eto.Forms.Window m_eto_window;
    public Eto.Forms.Window EtoParentWindow
    {
      get 
      {
        // A window set through the internal setter takes precedence. Otherwise the window is
        // looked up from the handle once and cached. While the handle is zero the getter returns
        // null, and the lookup is tried again on a later read.
        return (m_eto_window != null || WindowHandle == IntPtr.Zero) ?
          m_eto_window : (m_eto_window = Rhino.UI.Runtime.PlatformServiceProvider.Service.GetEtoWindow(m_window_handle));
      }
      internal set 
      {
        m_eto_window = value;
      }
    }

    public void ErrorMessage(string message, string title = null)
    {
      Dialogs.ShowMessage(WindowHandle, message, String.IsNullOrEmpty(title) ? Rhino.UI.Localization.LocalizeString("Annotation Style Error", this, 751) : title, ShowMessageButton.OK, ShowMessageIcon.Warning);
    }

    public bool QuestionMessageBox(bool defaultToYes, string message, string title = null)
    {
      // When defaultToYes is true, the first button (Yes in a YesNo box) is the default, and
      // otherwise No is; the method returns true only for a Yes answer.
      ShowMessageResult rc = Dialogs.ShowMessage(WindowHandle, message, String.IsNullOrEmpty(title) ? Rhino.UI.Localization.LocalizeString("Annotation Style", this, 1108) : title, ShowMessageButton.YesNo, ShowMessageIcon.Question, defaultToYes ? ShowMessageDefaultButton.Button1 : ShowMessageDefaultButton.Button2);
      return (rc == ShowMessageResult.Yes);
    }

    public event EventHandler<EventArgs> ModifiedChanged;

    bool m_modified = false;
    public bool Modified
    {
      get { return m_modified; }
      set
      {
        // The event fires only when SetProperty reports a change, so assigning the current value
        // again raises nothing.
        if (SetProperty(value, ref m_modified))
          ModifiedChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public virtual Result RunScript(RhinoDoc doc, RunMode mode)
    {
      return Result.Nothing;
    }
  }
}
