// Stand-in for the Objective-C runtime bindings (ObjCRuntime): selectors and classes by name, and the runtime's
// exception hook (no native code runs here, so nothing raises it).
using System;
using System.Collections.Generic;

namespace ObjCRuntime
{
  public class Selector
  {
    static readonly Dictionary<string, IntPtr> g_handles = new Dictionary<string, IntPtr>();

    public Selector(string name) { Name = name; }
    public string Name { get; }
    public IntPtr Handle => GetHandle(Name);

    public static IntPtr GetHandle(string name)
    {
      lock (g_handles)
      {
        if (!g_handles.TryGetValue(name, out var handle))
          g_handles[name] = handle = new IntPtr(g_handles.Count + 1);
        return handle;
      }
    }
  }

  public class Class
  {
    public Class(string name) { Name = name; }
    public string Name { get; }
  }

  public enum MarshalManagedExceptionMode
  {
    Default,
    UnwindNativeCode,
    ThrowObjectiveCException,
    Abort,
    Disable
  }

  public class MarshalManagedExceptionEventArgs : EventArgs
  {
    public Exception Exception { get; set; }
    public MarshalManagedExceptionMode ExceptionMode { get; set; }
  }

  public delegate void MarshalManagedExceptionHandler(object sender, MarshalManagedExceptionEventArgs args);

  public static class Runtime
  {
    public static event MarshalManagedExceptionHandler MarshalManagedException;
  }
}
