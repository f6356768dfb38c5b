// Stand-in for the host's interop helpers (Rhino.Runtime.Interop) that pass view capture settings to and from the
// native library.
using System;
using Rhino.Display;

namespace Rhino.Runtime
{
  public static partial class Interop
  {
    public static ViewCaptureSettings ViewCaptureFromPointer(IntPtr ptr) => ViewCaptureSettings.FromPointer(ptr);
    public static IntPtr NativeNonConstPointer(ViewCaptureSettings settings) => settings.NativePointer();
  }
}
