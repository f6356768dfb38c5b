// Stand-in for the host's native side calling a plug-in's hooks (rhcommon_c's RhCmn_Call*): a file dropped on the main
// window, the block properties the Insert command asks for, the text-field builder, and whether an options page is
// the page of an annotation style. Each goes through the native library to the managed function the plug-in set.
using System;
using System.Runtime.InteropServices;
using Rhino.Commands;
using Rhino.Runtime.InteropWrappers;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    static extern int RhCmn_CallBlockProperties(IntPtr parent, IntPtr args);
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    static extern int RhCmn_CallDropFile(uint document, IntPtr fileName);
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    [return: MarshalAs(UnmanagedType.I1)]
    static extern bool RhCmn_CallTextField(IntPtr result, int x, int y);
    [DllImport("rhcommon_c", CallingConvention = CallingConvention.Cdecl)]
    static extern int RhCmn_CallIsStylePage(IntPtr page, Guid styleId);

    /// <summary>A file dropped on the main window over the active document; Nothing when no plug-in takes drops.</summary>
    public static Result DropFile(string path)
    {
      using (var name = new StringHolder())
      {
        StringWrapper.SetStringOnPointer(name.NonConstPointer(), path);
        var rc = RhCmn_CallDropFile(RhinoDoc.ActiveDoc.RuntimeSerialNumber, name.ConstPointer());
        return rc < 0 ? Result.Nothing : (Result)rc;
      }
    }

    /// <summary>The text field built at the screen point (-1, -1 for none); null when cancelled or no plug-in builds one.</summary>
    public static string GetTextField(int x, int y)
    {
      using (var result = new StringHolder())
        return RhCmn_CallTextField(result.NonConstPointer(), x, y) ? result.ToString() : null;
    }

    /// <summary>Whether the page is the page of the annotation style with the id.</summary>
    public static bool IsAnnotationStylePage(UI.OptionsDialogPage page, Guid styleId)
    {
      var handle = GCHandle.Alloc(page);
      try { return RhCmn_CallIsStylePage(GCHandle.ToIntPtr(handle), styleId) != 0; }
      finally { handle.Free(); }
    }

    /// <summary>The block properties of an Insert's argument block; Nothing when no plug-in shows them.</summary>
    internal static Result ShowBlockProperties(IntPtr insertArgs)
    {
      var rc = RhCmn_CallBlockProperties(IntPtr.Zero, insertArgs);
      return rc < 0 ? Result.Nothing : (Result)rc;
    }
  }
}
