// Stand-in for the host's numeric helpers (Rhino.RhinoMath): clamping.
namespace Rhino
{
  public static partial class RhinoMath
  {
    public static int Clamp(int value, int bounds1, int bounds2)
    {
      int min = System.Math.Min(bounds1, bounds2), max = System.Math.Max(bounds1, bounds2);
      return value < min ? min : value > max ? max : value;
    }
  }
}
