/*
 * Lets native code create the UI holder: SetCppHooks passes a callback to native code, and each
 * call of that callback builds a new EtoCollapsibleSectionHolder and returns its native pointer.
 */
using System;
using Rhino.UI.Controls;


namespace RhinoMac.Controls
{
  class ContentUICreator
  {
    #region callbacks from C++ for creating the UI content window
    /// <summary>
    /// Kept in a static field so that the delegate handed to native code stays referenced.
    /// </summary>
    internal static CollapsibleSectionHolderImpl.CREATEFROMCPPPROC create_from_cpp_proc = Windows_CreateFromCppProc;
    static IntPtr Windows_CreateFromCppProc(IntPtr hwndParent)
    {
      ICollapsibleSectionHolder section = null;
      section = new EtoCollapsibleSectionHolder();
      return section.CppPointer;
    }
    #endregion

    internal static void SetCppHooks()
    {
      UnsafeNativeMethods.RHC_Rdk_UiHolder_SetPlatformCallbacks(create_from_cpp_proc);
    }
  }
}
