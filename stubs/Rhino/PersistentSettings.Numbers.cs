// Stand-in for the host's settings store, integers within limits and enums (Rhino.PersistentSettings): enum values are
// kept by name.
using System;

namespace Rhino
{
  public partial class PersistentSettings
  {
    /// <summary>The stored integer, or the default when none is stored or the stored one lies outside the limits.</summary>
    public int GetInteger(string key, int defaultValue, int lowerBound, int upperBound)
    {
      var value = GetInteger(key, defaultValue);
      return value < lowerBound || value > upperBound ? defaultValue : value;
    }

    /// <summary>The stored integer, or the default when none is stored or the stored one lies beyond the bound.</summary>
    public int GetInteger(string key, int defaultValue, int bound, bool boundIsLower)
    {
      var value = GetInteger(key, defaultValue);
      return boundIsLower ? (value < bound ? defaultValue : value) : (value > bound ? defaultValue : value);
    }

    public T GetEnumValue<T>(string key, T defaultValue) where T : struct, IConvertible =>
      Get(key, typeof(T), out var s) && Enum.TryParse(s, out T value) ? value : defaultValue;

    public void SetEnumValue<T>(string key, T value) where T : struct, IConvertible => Set(key, typeof(T), value.ToString());
  }
}
