// Stand-in for the host's settings store (Rhino.PersistentSettings): reading values that may be missing, rectangles.
using System.Drawing;

namespace Rhino
{
  public partial class PersistentSettings
  {
    public bool TryGetString(string key, out string value) => Get(key, typeof(string), out value);

    public bool TryGetBool(string key, out bool value)
    {
      value = false;
      return Get(key, typeof(bool), out var s) && SettingValue.TryGetBool(s, out value);
    }

    public bool TryGetInteger(string key, out int value)
    {
      value = 0;
      return Get(key, typeof(int), out var s) && SettingValue.TryGetInteger(s, out value);
    }

    public Rectangle GetRectangle(string key, Rectangle defaultValue) =>
      Get(key, typeof(Rectangle), out var s) && SettingValue.TryGetRectangle(s, out var r) ? r : defaultValue;

    public void SetRectangle(string key, Rectangle value) => Set(key, typeof(Rectangle), SettingValue.RectangleToString(value));
  }
}
