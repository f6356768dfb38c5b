// Stand-in for the host's interop wrappers (Rhino.Runtime.InteropWrappers): a string holder is a native cell holding a
// pointer to a UTF-16 string (or zero), which native code and the host's managed side both read and set; the simple
// arrays are growable lists behind a handle.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringHolder : IDisposable
  {
    IntPtr m_cell;

    public StringHolder()
    {
      m_cell = Marshal.AllocHGlobal(IntPtr.Size);
      Marshal.WriteIntPtr(m_cell, IntPtr.Zero);
    }

    ~StringHolder() { Dispose(); }

    public IntPtr ConstPointer() => m_cell;
    public IntPtr NonConstPointer() => m_cell;

    public void Dispose()
    {
      if (m_cell == IntPtr.Zero) return;
      StringWrapper.SetStringOnPointer(m_cell, null);
      Marshal.FreeHGlobal(m_cell);
      m_cell = IntPtr.Zero;
      GC.SuppressFinalize(this);
    }

    public override string ToString() => GetString(m_cell);

    /// <summary>The text held in the cell, or null for none.</summary>
    public static string GetString(IntPtr pStringHolder)
    {
      if (pStringHolder == IntPtr.Zero) return null;
      var text = Marshal.ReadIntPtr(pStringHolder);
      return text == IntPtr.Zero ? null : Marshal.PtrToStringUni(text);
    }
  }

  public class StringWrapper
  {
    /// <summary>Puts a copy of the text in the cell, freeing what it held.</summary>
    public static void SetStringOnPointer(IntPtr pString, string s)
    {
      if (pString == IntPtr.Zero) return;
      var old = Marshal.ReadIntPtr(pString);
      if (old != IntPtr.Zero) Marshal.FreeHGlobal(old);
      Marshal.WriteIntPtr(pString, s == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(s));
    }
  }

  /// <summary>A list behind a handle, as the host's native arrays are handed around by pointer.</summary>
  public abstract class SimpleArray<T> : IDisposable
  {
    GCHandle m_handle;
    internal readonly List<T> Items = new List<T>();

    protected SimpleArray() { m_handle = GCHandle.Alloc(this); }

    public int Count => Items.Count;
    public IntPtr ConstPointer() => GCHandle.ToIntPtr(m_handle);
    public IntPtr NonConstPointer() => GCHandle.ToIntPtr(m_handle);
    public T[] ToArray() => Items.ToArray();

    internal static List<T> FromPointer(IntPtr pointer) => ((SimpleArray<T>)GCHandle.FromIntPtr(pointer).Target).Items;

    public void Dispose()
    {
      if (m_handle.IsAllocated) m_handle.Free();
    }
  }

  public class SimpleArrayInt : SimpleArray<int> { }

  public class SimpleArrayDouble : SimpleArray<double> { }

  public class ClassArrayString : SimpleArray<string> { }
}
