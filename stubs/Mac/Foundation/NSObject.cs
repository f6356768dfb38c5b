// Stand-in for the Objective-C object model of the macOS bindings (Foundation.NSObject and its attributes): each
// object gets a handle of its own; key-value coding and selectors reach the members marked with [Export].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using ObjCRuntime;

namespace Foundation
{
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
  public class ExportAttribute : Attribute
  {
    public ExportAttribute(string selector) { Selector = selector; }
    public string Selector { get; }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public class RegisterAttribute : Attribute
  {
    public RegisterAttribute(string name) { Name = name; }
    public string Name { get; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public class PreserveAttribute : Attribute
  {
    public bool Conditional { get; set; }
  }

  public class NSObject : IDisposable
  {
    static long g_next_handle;

    public NSObject() { Handle = new IntPtr(Interlocked.Increment(ref g_next_handle)); }
    public NSObject(IntPtr handle) { Handle = handle; }

    public IntPtr Handle { get; }
    public IntPtr SuperHandle => Handle;
    protected bool IsDirectBinding { get; set; } = true;
    public Class Class => new Class(ClassName);
    protected virtual string ClassName => GetType().Name;

    /// <summary>Key-value coding: the property exported under the key.</summary>
    public virtual NSObject ValueForKey(NSString key) => ExportedProperty(key)?.GetValue(this) as NSObject;
    public virtual void SetValueForKey(NSObject value, NSString key) => ExportedProperty(key)?.SetValue(this, value);

    public void SetValuesForKeysWithDictionary(NSDictionary keyedValues)
    {
      foreach (var pair in keyedValues)
        SetValueForKey(pair.Value, (NSString)pair.Key);
    }

    public virtual NSObject MutableCopy() => (NSObject)MemberwiseClone();

    /// <summary>Sends the selector to the method exported under its name.</summary>
    public NSObject PerformSelector(Selector selector, NSObject argument)
    {
      var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == selector.Name);
      if (method == null) throw new InvalidOperationException("unrecognized selector sent to instance: " + selector.Name);
      return method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { argument }) as NSObject;
    }

    PropertyInfo ExportedProperty(NSString key) =>
      GetType().GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ExportAttribute>()?.Selector == key.ToString());

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) { }
  }

  public class NSString : NSObject
  {
    readonly string m_value;
    public NSString(string value) { m_value = value ?? string.Empty; }
    public override string ToString() => m_value;
    public override bool Equals(object obj) => obj is NSString s && s.m_value == m_value;
    public override int GetHashCode() => m_value.GetHashCode();
    public static implicit operator string(NSString value) => value?.m_value;
    public static explicit operator NSString(string value) => value == null ? null : new NSString(value);
  }

  public class NSNumber : NSObject
  {
    readonly double m_value;
    readonly bool m_is_bool;
    public NSNumber(int value) { m_value = value; }
    public NSNumber(double value) { m_value = value; }
    public NSNumber(bool value) { m_value = value ? 1 : 0; m_is_bool = true; }

    // Booleans and numbers are told apart by their class, as on macOS.
    protected override string ClassName => m_is_bool ? "__NSCFBoolean" : "__NSCFNumber";
    public int Int32Value => (int)m_value;
    public double DoubleValue => m_value;
    public bool BoolValue => m_value != 0;
    public override string ToString() => m_value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
    public override bool Equals(object obj) => obj is NSNumber n && n.m_value == m_value;
    public override int GetHashCode() => m_value.GetHashCode();
  }

  public class NSData : NSObject
  {
    public NSData(byte[] bytes) { Bytes = bytes ?? new byte[0]; }
    public byte[] Bytes { get; }
  }

  public class NSDate : NSObject
  {
    public static NSDate DistantFuture { get; } = new NSDate();
  }

  public enum NSRunLoopMode
  {
    Default,
    EventTracking,
    ModalPanel
  }

  public class NSNotification : NSObject
  {
    public NSNotification(string name, NSObject obj) { Name = name; Object = obj; }
    public string Name { get; }
    public NSObject Object { get; }
  }

  public class NSBundle : NSObject
  {
    public static NSBundle MainBundle { get; } = new NSBundle();
    public string BundlePath => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
  }

  public struct NSOperatingSystemVersion
  {
    public long Major, Minor, PatchVersion;
  }

  /// <summary>Reports the system the process runs on.</summary>
  public class NSProcessInfo : NSObject
  {
    public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();
    public NSOperatingSystemVersion OperatingSystemVersion
    {
      get
      {
        var v = Environment.OSVersion.Version;
        return new NSOperatingSystemVersion { Major = v.Major, Minor = Math.Max(v.Minor, 0), PatchVersion = Math.Max(v.Build, 0) };
      }
    }
  }
}
