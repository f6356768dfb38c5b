// Stand-in for the host's settings store (Rhino.PersistentSettings): values kept for the session as text by key, in
// nested groups. Where the host's platform keeps settings itself (its settings service), each value set is handed
// to it, a value not yet held is asked of it, and deletions are passed on to it.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Runtime;

namespace Rhino
{
  public class PlugInSettings
  {
    internal PlugInSettings(Guid plugInId) { PlugInId = plugInId; }
    public Guid PlugInId { get; }
  }

  public partial class PersistentSettings
  {
    static ISettingsService g_service;
    static bool g_service_asked;

    public PersistentSettings() : this(Guid.Empty) { }
    internal PersistentSettings(Guid plugInId) : this(new PlugInSettings(plugInId), null, null) { }

    internal PersistentSettings(PlugInSettings parent, PersistentSettings owner, string key)
    {
      Parent = parent;
      Owner = owner;
      Key = key;
    }

    public PlugInSettings Parent { get; }
    public PersistentSettings Owner { get; }
    public string Key { get; }
    public bool IsCommandsSettings { get; internal set; }
    public Dictionary<string, SettingValue> Settings { get; } = new Dictionary<string, SettingValue>();
    public Dictionary<string, PersistentSettings> Children { get; } = new Dictionary<string, PersistentSettings>();
    public bool SyncKeys { get; set; } = true;
    public bool SyncChildKeys { get; set; } = true;

    internal static ISettingsService Service
    {
      get
      {
        if (!g_service_asked)
        {
          g_service_asked = true;
          var service = HostUtils.GetPlatformService<ISettingsService>();
          g_service = service != null && service.SupportsPlist ? service : null;
        }
        return g_service;
      }
    }

    public void DeleteItem(string key)
    {
      Settings.Remove(key);
      Service?.DeleteItem(this, key);
    }

    public bool GetBool(string key, bool defaultValue) => Get(key, typeof(bool), out var s) && SettingValue.TryGetBool(s, out var b) ? b : defaultValue;
    public int GetInteger(string key, int defaultValue) => Get(key, typeof(int), out var s) && SettingValue.TryGetInteger(s, out var i) ? i : defaultValue;

    public void SetBool(string key, bool value) => Set(key, typeof(bool), SettingValue.BoolToString(value));
    public void SetInteger(string key, int value) => Set(key, typeof(int), SettingValue.IntegerToString(value));
    public void SetColor(string key, Color value) => Set(key, typeof(Color), SettingValue.ColorToString(value));
    public void SetStringList(string key, string[] value) => Set(key, typeof(string[]), PersistentSettingsConverter.ToString(value));
    public void SetStringDictionary(string key, KeyValuePair<string, string>[] value) =>
      Set(key, typeof(KeyValuePair<string, string>[]), PersistentSettingsConverter.ToString(value));

    /// <summary>A value this session has not held yet is asked of the platform's store, which adds it when found.</summary>
    internal bool Get(string key, Type type, out string valueString)
    {
      if (!Settings.ContainsKey(key))
        Service?.TryGetPlistValue(this, key, k => Add(k, type));
      valueString = Settings.TryGetValue(key, out var value) ? value.ValueString : null;
      return valueString != null;
    }

    internal void Set(string key, Type type, string valueString)
    {
      if (!Settings.TryGetValue(key, out var value))
        value = Add(key, type);
      if (Service != null)
        Service.SetValue(value, valueString);
      else
        value.ValueString = valueString;
    }

    SettingValue Add(string key, Type type) => Settings[key] = new SettingValue(this, key, type);
  }
}
