using System;
using System.Windows.Forms;

namespace RhinoDLR_Python
{
  /// <summary>The host's main window as the owner of the plug-in's windows; null while the host shows none.</summary>
  static class Win32Wrapper
  {
    class Owner : IWin32Window
    {
      public IntPtr Handle => Rhino.RhinoApp.MainWindowHandle();
    }

    public static IWin32Window MainWindow => Rhino.RhinoApp.MainWindowHandle() == IntPtr.Zero ? null : new Owner();
  }
}
