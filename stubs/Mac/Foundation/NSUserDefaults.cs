// Stand-in for macOS user defaults (Foundation.NSUserDefaults): values really kept by key, in memory for the process;
// the standard store and each named suite have their own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
  public enum NSUserDefaultsType
  {
    UserName,
    SuiteName
  }

  public class NSUserDefaults : NSObject
  {
    static readonly Dictionary<string, Dictionary<string, NSObject>> g_suites = new Dictionary<string, Dictionary<string, NSObject>>();
    readonly Dictionary<string, NSObject> m_values;

    public NSUserDefaults(string name, NSUserDefaultsType type)
    {
      lock (g_suites)
      {
        if (!g_suites.TryGetValue(name ?? string.Empty, out m_values))
          g_suites[name ?? string.Empty] = m_values = new Dictionary<string, NSObject>();
      }
    }

    public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults(null, NSUserDefaultsType.UserName);

    public NSObject this[string key]
    {
      get { lock (m_values) return m_values.TryGetValue(key, out var v) ? v : null; }
      set { lock (m_values) m_values[key] = value; }
    }

    public override NSObject ValueForKey(NSString key) => this[key];
    public override void SetValueForKey(NSObject value, NSString key) => this[key] = value;

    public NSDictionary DictionaryForKey(string key) => this[key] as NSDictionary;
    public string StringForKey(string key) => this[key]?.ToString();
    public bool BoolForKey(string key) => (this[key] as NSNumber)?.BoolValue ?? false;

    public void SetString(string value, string key) => this[key] = new NSString(value);
    public void SetBool(bool value, string key) => this[key] = new NSNumber(value);
    public void SetInt(nint value, string key) => this[key] = new NSNumber((int)value);
    public void SetDouble(double value, string key) => this[key] = new NSNumber(value);

    public void RemoveObject(string key)
    {
      lock (m_values) m_values.Remove(key);
    }

    public NSDictionary ToDictionary()
    {
      lock (m_values)
        return NSDictionary.FromObjectsAndKeys(m_values.Values.ToArray<object>(), m_values.Keys.ToArray<object>());
    }

    /// <summary>The values are kept in memory, so they are always in step.</summary>
    public bool Synchronize() => true;
  }
}
