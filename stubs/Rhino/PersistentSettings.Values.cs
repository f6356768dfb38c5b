// Stand-in for more of the host's settings store (Rhino.PersistentSettings): doubles and points, as invariant text.
using System.Drawing;

namespace Rhino
{
  public partial class PersistentSettings
  {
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
