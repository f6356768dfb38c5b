// Stand-in for the host's settings store (Rhino.PersistentSettings): reading values that may be missing, rectangles,
// doubles and points.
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

    public double GetDouble(string key, double defaultValue) => Get(key, typeof(double), out var s) && SettingValue.TryGetDouble(s, out var d) ? d : defaultValue;
    public void SetDouble(string key, double value) => Set(key, typeof(double), SettingValue.DoubleToString(value));

    public Point GetPoint(string key, Point defaultValue)
    {
      var parts = Get(key, typeof(Point), out var s) ? s.Split(',') : new string[0];
      return parts.Length == 2 && SettingValue.TryGetInteger(parts[0], out var x) && SettingValue.TryGetInteger(parts[1], out var y) ? new Point(x, y) : defaultValue;
    }

    public void SetPoint(string key, Point value) => Set(key, typeof(Point), SettingValue.PointToString(value));
  }
}
