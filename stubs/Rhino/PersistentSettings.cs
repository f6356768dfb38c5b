// Stand-in for the host's settings store (Rhino.PersistentSettings): values kept for the session, by key.
using System.Collections.Generic;

namespace Rhino
{
  public partial class PersistentSettings
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    T Get<T>(string key, T defaultValue) => m_values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

    public bool GetBool(string key, bool defaultValue) => Get(key, defaultValue);
    public void SetBool(string key, bool value) => m_values[key] = value;
  }
}
