// Stand-in for the host's settings store, numbers and enums (Rhino.PersistentSettings): doubles, integers held within
// limits, enum values by name, and reading an integer that may be missing.
using System;

namespace Rhino
{
  public partial class PersistentSettings
  {
    public double GetDouble(string key, double defaultValue) => Get(key, typeof(double), out var s) && SettingValue.TryGetDouble(s, out var d) ? d : defaultValue;
    public void SetDouble(string key, double value) => Set(key, typeof(double), SettingValue.DoubleToString(value));

    /// <summary>The stored integer, or the default when none is stored or the stored one lies outside the limits.</summary>
    public int GetInteger(string key, int defaultValue, int lowerBound, int upperBound)
    {
      var value = GetInteger(key, defaultValue);
      return value < lowerBound || value > upperBound ? defaultValue : value;
    }

    public bool TryGetInteger(string key, out int value)
    {
      value = 0;
      return Get(key, typeof(int), out var s) && SettingValue.TryGetInteger(s, out value);
    }

    public T GetEnumValue<T>(string key, T defaultValue) where T : struct, IConvertible =>
      Get(key, typeof(T), out var s) && Enum.TryParse(s, out T value) ? value : defaultValue;

    public void SetEnumValue<T>(string key, T value) where T : struct, IConvertible => Set(key, typeof(T), value.ToString());
  }
}
