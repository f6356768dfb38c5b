// Stand-in for more of the host's settings store (Rhino.PersistentSettings): strings, integers, doubles and points.
using System.Drawing;

namespace Rhino
{
  public partial class PersistentSettings
  {
    public string GetString(string key, string defaultValue) => Get(key, defaultValue);
    public void SetString(string key, string value) => m_values[key] = value;
    public int GetInteger(string key, int defaultValue) => Get(key, defaultValue);
    public void SetInteger(string key, int value) => m_values[key] = value;
    public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
    public void SetDouble(string key, double value) => m_values[key] = value;
    public Point GetPoint(string key, Point defaultValue) => Get(key, defaultValue);
    public void SetPoint(string key, Point value) => m_values[key] = value;
  }
}
