// Stand-in for the host's closed-curve orientation (Rhino.Geometry.Curve.ClosedCurveOrientation): the sign of the
// area the curve's samples enclose, seen from above the world xy plane.
namespace Rhino.Geometry
{
  public enum CurveOrientation
  {
    Undefined = 0,
    Clockwise = -1,
    CounterClockwise = 1
  }

  public abstract partial class Curve
  {
    public CurveOrientation ClosedCurveOrientation()
    {
      if (!IsClosed)
        return CurveOrientation.Undefined;
      var points = SamplePoints();
      var area = 0.0;
      for (int i = 0; i + 1 < points.Count; i++)
        area += points[i].X * points[i + 1].Y - points[i + 1].X * points[i].Y;
      return area > 0 ? CurveOrientation.CounterClockwise : area < 0 ? CurveOrientation.Clockwise : CurveOrientation.Undefined;
    }
  }
}
