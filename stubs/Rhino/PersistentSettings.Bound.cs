// Stand-in for the host's settings store, integers with one limit (Rhino.PersistentSettings.GetInteger with a bound).
namespace Rhino
{
  public partial class PersistentSettings
  {
    /// <summary>The stored integer, or the default when none is stored or the stored one lies beyond the bound.</summary>
    public int GetInteger(string key, int defaultValue, int bound, bool boundIsLower) =>
      boundIsLower ? GetInteger(key, defaultValue, bound, int.MaxValue) : GetInteger(key, defaultValue, int.MinValue, bound);
  }
}
