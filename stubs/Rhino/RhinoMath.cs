// Stand-in for the host's numeric helpers (Rhino.RhinoMath).
using System;

namespace Rhino
{
  public static partial class RhinoMath
  {
    public const double UnsetValue = -1.23432101234321e+308;
    public const double ZeroTolerance = 2.3283064365386962890625e-10;
    public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsInfinity(x) && !double.IsNaN(x);
    public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
  }
}
