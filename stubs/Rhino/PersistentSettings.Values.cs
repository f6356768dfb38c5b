// Stand-in for the host's settings store (Rhino.PersistentSettings): strings, integers and rectangles by key.
using System.Drawing;

namespace Rhino
{
  public partial class PersistentSettings
  {
    bool TryGet<T>(string key, out T value)
    {
      var found = m_values.TryGetValue(key, out var v) && v is T;
      value = found ? (T)v : default(T);
      return found;
    }

    public bool TryGetBool(string key, out bool value) => TryGet(key, out value);
    public bool TryGetString(string key, out string value) => TryGet(key, out value);
    public void SetString(string key, string value) => m_values[key] = value;
    public bool TryGetInteger(string key, out int value) => TryGet(key, out value);
    public int GetInteger(string key, int defaultValue) => Get(key, defaultValue);
    public void SetInteger(string key, int value) => m_values[key] = value;
    public Rectangle GetRectangle(string key, Rectangle defaultValue) => Get(key, defaultValue);
    public void SetRectangle(string key, Rectangle value) => m_values[key] = value;
  }
}
