// Stand-in for the host's settings store, continued (Rhino.PersistentSettings): strings and named child sections.
using System.Collections.Generic;

namespace Rhino
{
  public partial class PersistentSettings
  {
    public string GetString(string key, string defaultValue) => Get(key, typeof(string), out var s) ? s : defaultValue;
    public void SetString(string key, string value) => Set(key, typeof(string), value);

    public PersistentSettings AddChild(string key)
    {
      lock (Children)
      {
        if (!Children.TryGetValue(key, out var child))
          Children[key] = child = new PersistentSettings(Parent, this, key);
        return child;
      }
    }

    public void DeleteChild(string key)
    {
      lock (Children) Children.Remove(key);
      Service?.DeleteChild(this, key);
    }
  }
}
