// Stand-in for the host's unit names (Rhino.UI.Localization.UnitSystemName): English names and abbreviations.
namespace Rhino.UI
{
  public static partial class Localization
  {
    public static string UnitSystemName(UnitSystem units, bool capitalize, bool singular, bool abbreviate)
    {
      if (abbreviate)
        switch (units)
        {
          case UnitSystem.Millimeters: return "mm";
          case UnitSystem.Centimeters: return "cm";
          case UnitSystem.Meters: return "m";
          case UnitSystem.Kilometers: return "km";
          case UnitSystem.Inches: return "in";
          case UnitSystem.Feet: return "ft";
        }
      var name = units.ToString();
      if (singular && name.EndsWith("s")) name = name.Substring(0, name.Length - 1);
      return capitalize ? name : name.ToLowerInvariant();
    }
  }
}
