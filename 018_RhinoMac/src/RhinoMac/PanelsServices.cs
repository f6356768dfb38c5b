using System;
using Eto;
using RhinoMac.Controls;
using Rhino.UI;
using Eto.Forms;
using System.Runtime.InteropServices;
using Eto.Mac;
using Eto.Mac.Forms;
using AppKit;

namespace RhinoMac
{
  class PanelsServices : IPanelsService
  {
    internal delegate IntPtr TextFieldWillReturnFiledEditorDelegate(IntPtr nsTextField);
    /// <summary>
    /// Kept in a static field so the delegate given to native code is not garbage collected while
    /// native code still holds it.
    /// </summary>
    internal static TextFieldWillReturnFiledEditorDelegate g_text_field_will_return_field_editor = null;


    /// <summary>
    /// IsSubclassOf is false for the type itself, so Control or NSView exactly is rejected. The
    /// message is filled in whatever the result.
    /// </summary>
    public bool SupportedType(Type type, out string exceptionMessage)
    {
      exceptionMessage = "panelType must be derived from MonoMac.AppKit.NSView or Eto.Forms.Controls";
      return type.IsSubclassOf(typeof(Eto.Forms.Control)) || type.IsSubclassOf(typeof(AppKit.NSView));
    }

    #region Changed from NSWindow.WillReturnFieldEditor
    // Mac TextFields are NSTextField. They are actually a container for an NSCell which you
    // can get at via the Cell property. When a user selects a text field containing
    // text, the NSWindow.WillReturnFieldEditor delegate method is called. This let's you
    // return your own subclassed NSText editor object (reused for each TextField) for
    // editing the text.
    static IntPtr TextFieldWillReturnFiledEditorProc(IntPtr nsTextField)
    {
      // A zero return means no field editor was supplied for this text field.
      var field_editor = Eto.Forms.XamMac2Helpers.GetFieldEditor(nsTextField);
      if (field_editor != null)
        return field_editor.Handle;

      return IntPtr.Zero;
    }
    #endregion

    internal static void SetHooks()
    {
      // Created only once. Repeated calls register the same delegate instance again.
      if( g_text_field_will_return_field_editor == null)
        g_text_field_will_return_field_editor = TextFieldWillReturnFiledEditorProc;

      UnsafeNativeMethods.RUI_SetTextFieldWillReturnFieldEditorProc(g_text_field_will_return_field_editor);
    }

    #region IPanelsService Members

    public void ChangePanelIcon(Guid panelId, System.Drawing.Icon icon)
    {
    }

    public void DestroyNativeWindow(Object host, Object nativeObject, Boolean disposeOfNativeObject)
    {
      // When host and native object are the same instance, it is disposed only once. The native
      // object is disposed only when asked for.
      var dispose_both = disposeOfNativeObject && (host != nativeObject);
      var disposeable = host as IDisposable;
      if (null != disposeable)
        disposeable.Dispose();

      disposeable = dispose_both ? (nativeObject as IDisposable) : null;
      if (null != disposeable)
        disposeable.Dispose();
    }

    public void SetF1Hook(object nativeObject, EventHandler hook)
    {
    }

    #endregion
  }
}
