// Stand-in for the host's unit systems (Rhino.UnitSystem).
namespace Rhino
{
  /// <summary>
  /// Lacks RhinoCommon's AstronomicalUnits, LightYears and Parsecs members (23 to 25).
  /// </summary>
  public enum UnitSystem
  {
    None = 0,
    Microns = 1,
    Millimeters = 2,
    Centimeters = 3,
    Meters = 4,
    Kilometers = 5,
    Microinches = 6,
    Mils = 7,
    Inches = 8,
    Feet = 9,
    Miles = 10,
    CustomUnits = 11,
    Angstroms = 12,
    Nanometers = 13,
    Decimeters = 14,
    Dekameters = 15,
    Hectometers = 16,
    Megameters = 17,
    Gigameters = 18,
    Yards = 19,
    PrinterPoints = 20,
    PrinterPicas = 21,
    NauticalMile = 22,
    Unset = 255
  }
}
