/*
 * Declares P/Invoke entry points into the native rhcommon_c library, all using the cdecl calling
 * convention. They cover a native print-info array (create, delete, count and item lookup),
 * reading a print info's page size, dpi and crop edges, and showing the print export dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ExportPDF
{
  /// <summary>
  /// Skips the runtime's unmanaged-code security check on each call into these functions.
  /// </summary>
  [SuppressUnmanagedCodeSecurity]
  class UnsafeNativeMethods
  {
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CRhinoPrintInfoArray_New();
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhinoPrintInfoArray_Delete(IntPtr p);
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int CRhinoPrintInfoArray_Count(IntPtr p);
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr CRhinoPrintInfoArray_Item(IntPtr p, int index);
    /// <summary>
    /// The native call fills the ref parameters, so callers pass variables to receive width,
    /// height, dpi and the four crop edges.
    /// </summary>
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void CRhinoPrintInfo_PageSize(IntPtr constPrintInfo, ref int pageWidth, ref int pageHeight, ref double dpi, ref int cropLeft, ref int cropTop, ref int cropRight, ref int cropBottom);
    /// <summary>
    /// The title is marshalled as a UTF-16 string and the flag as a single byte.
    /// </summary>
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    internal static extern IntPtr RhinoPrintExportDialog_Show2([MarshalAs(UnmanagedType.LPWStr)] string title, [MarshalAs(UnmanagedType.U1)] bool exportSelected, IntPtr constPtrPrintInfo);
  }
}
