// Stand-in for the host's settings store, continued (Rhino.PersistentSettings): strings and named child sections.
using System.Collections.Generic;

namespace Rhino
{
  public partial class PersistentSettings
  {
    readonly Dictionary<string, PersistentSettings> m_children = new Dictionary<string, PersistentSettings>();

    public string GetString(string key, string defaultValue) => Get(key, defaultValue);
    public void SetString(string key, string value) => m_values[key] = value;

    public PersistentSettings AddChild(string key)
    {
      lock (m_children)
      {
        if (!m_children.TryGetValue(key, out var child))
          m_children[key] = child = new PersistentSettings();
        return child;
      }
    }
  }
}
