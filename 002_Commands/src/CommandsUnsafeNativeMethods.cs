/*
 * Declares cdecl entry points in the native rhcommon_c library that install callbacks: one call
 * hands over four managed delegates together, and the other two register a raw function pointer
 * for a properties-editor page identified by a Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Commands
{
  internal static class CommandsUnsafeNativeMethods
  {
    /// <summary>
    /// Delegates handed to native code must stay referenced on the managed side for as long as it
    /// may call them, or the garbage collector can free them.
    /// </summary>
    [DllImport("rhcommon_c", EntryPoint = "CRhCmnCommandsCallbacks_SetHooks", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhCmnCommandsCallbacks_SetHooks(
      global::Commands.Commands.ShowBlockProperties.ShowBlockPropertiesCallback blockProperties,
      global::Commands.Commands.InsertCommand.DropFileOnRhinoCallback dropFileOnRhino,
      CommandsPlugIn.GetTextFieldCallback getTextField,
      global::Commands.UI.AnnotationStyles.StyleOptionsDialogPage.IsAnnotationStylePageDelegate isAnnotationStylePage);

    [DllImport("rhcommon_c", EntryPoint = "RhCmn_PropertiesEditor_SetDisplayPageHook", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void RhCmn_PropertiesEditor_SetDisplayPageHook(Guid id, IntPtr proc);

    [DllImport("rhcommon_c", EntryPoint = "RhCmn_PropertiesEditor_SetLoadPagesHook", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void RhCmn_PropertiesEditor_SetLoadPagesHook(Guid id, IntPtr proc);
  }
}
