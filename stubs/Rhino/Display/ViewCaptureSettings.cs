// Stand-in for the host's view capture settings (Rhino.Display.ViewCaptureSettings): one page of a print or export,
// as the host's native print info holds it (see stubs/rhcommon_c): the media size and resolution, the drawn area,
// the view and whether only selected objects are drawn.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Rhino.Display
{
  public partial class ViewCaptureSettings
  {
    /// <summary>The native print info's layout (stubs/rhcommon_c/rhcommon_c.c).</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PrintInfo
    {
      public int Width, Height;
      public double Dpi;
      public int CropLeft, CropTop, CropRight, CropBottom;
      public int View;
      public int SelectedOnly;
    }

    readonly PrintInfo m_info;
    IntPtr m_native;

    internal ViewCaptureSettings(PrintInfo info) { m_info = info; }

    ~ViewCaptureSettings()
    {
      if (m_native != IntPtr.Zero)
        Marshal.FreeHGlobal(m_native);
    }

    public bool IsValid => m_info.Width > 0 && m_info.Height > 0 && m_info.Dpi > 0 && m_info.View >= 0;
    public Size MediaSize => new Size(m_info.Width, m_info.Height);
    public double Resolution => m_info.Dpi;
    public Rectangle CropRectangle => Rectangle.FromLTRB(m_info.CropLeft, m_info.CropTop, m_info.CropRight, m_info.CropBottom);
    internal int ViewIndex => m_info.View;
    internal bool DrawSelectedObjectsOnly => m_info.SelectedOnly != 0;

    internal static ViewCaptureSettings FromPointer(IntPtr pointer) =>
      pointer == IntPtr.Zero ? null : new ViewCaptureSettings(Marshal.PtrToStructure<PrintInfo>(pointer));

    /// <summary>A native print info holding these settings, made once and kept as long as they are.</summary>
    internal IntPtr NativePointer()
    {
      if (m_native == IntPtr.Zero)
      {
        m_native = Marshal.AllocHGlobal(Marshal.SizeOf<PrintInfo>());
        Marshal.StructureToPtr(m_info, m_native, false);
      }
      return m_native;
    }
  }
}
