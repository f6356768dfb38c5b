// Stand-in for the host's numeric helpers (Rhino.RhinoMath): unit scales and the unset index.
using System;

namespace Rhino
{
  public static partial class RhinoMath
  {
    public const double SqrtEpsilon = 1.490116119385e-07;
    public const int UnsetIntIndex = int.MinValue + 1;

    /// <summary>The factor that turns a length in one unit system into the other; 1 where either has no unit.</summary>
    public static double UnitScale(UnitSystem from, UnitSystem to) => Meters(from) / Meters(to);

    static double Meters(UnitSystem units)
    {
      switch (units)
      {
        case UnitSystem.Angstroms: return 1e-10;
        case UnitSystem.Nanometers: return 1e-9;
        case UnitSystem.Microns: return 1e-6;
        case UnitSystem.Millimeters: return 1e-3;
        case UnitSystem.Centimeters: return 1e-2;
        case UnitSystem.Decimeters: return 0.1;
        case UnitSystem.Meters: return 1.0;
        case UnitSystem.Dekameters: return 10.0;
        case UnitSystem.Hectometers: return 100.0;
        case UnitSystem.Kilometers: return 1e3;
        case UnitSystem.Megameters: return 1e6;
        case UnitSystem.Gigameters: return 1e9;
        case UnitSystem.Microinches: return 2.54e-8;
        case UnitSystem.Mils: return 2.54e-5;
        case UnitSystem.Inches: return 0.0254;
        case UnitSystem.Feet: return 0.3048;
        case UnitSystem.Yards: return 0.9144;
        case UnitSystem.Miles: return 1609.344;
        case UnitSystem.PrinterPoints: return 0.0254 / 72.0;
        case UnitSystem.PrinterPicas: return 0.0254 / 6.0;
        case UnitSystem.NauticalMile: return 1852.0;
        default: return 1.0;
      }
    }
  }
}
