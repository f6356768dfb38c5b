/*
 * Declares native functions of the host's C library, all using cdecl: two register managed
 * callbacks, and the rest report property changes, create or fetch views, and run a semi-modal
 * message loop.
 */
using System;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;

namespace RhinoMac
{
  /// <summary>
  /// Entry points of the host's native library that the Mac layer calls.
  /// </summary>
  static class UnsafeNativeMethods
  {
    /// <summary>
    /// Every entry point below binds through this one library name.
    /// </summary>
    const string Lib = "rhcommon_c";

    /// <summary>
    /// The native side keeps the delegate's function pointer, so the caller must keep the delegate
    /// alive while it stays registered.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void RHC_Rdk_UiHolder_SetPlatformCallbacks(CollapsibleSectionHolderImpl.CREATEFROMCPPPROC createFromCpp);

    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void RUI_SetTextFieldWillReturnFieldEditorProc(PanelsServices.TextFieldWillReturnFiledEditorDelegate proc);

    /// <summary>
    /// CharSet.Unicode passes propertyName as a UTF-16 string.
    /// </summary>
    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    internal static extern void RUI_ValueChanged(IntPtr pController, string propertyName);

    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    internal static extern IntPtr RUI_CreateView(string nib, Guid plugInId, string title, string identifier, IntPtr image, IntPtr window);

    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr RUI_GetView(IntPtr pController);

    [DllImport(Lib, CallingConvention = CallingConvention.Cdecl)]
    internal static extern void RUI_ShowSemiModalMessageLoop(uint documentSerialNumber, IntPtr parentWindow);
  }
}
