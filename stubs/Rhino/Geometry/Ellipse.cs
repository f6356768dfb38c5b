// Stand-in for the host's circle and ellipse (Rhino.Geometry.Circle, Ellipse): as NURBS curves they are the usual
// nine-point rational quadratic curve, parameterized by angle from 0 to 2π.
using System;

namespace Rhino.Geometry
{
  public partial struct Ellipse
  {
    public Plane Plane;
    public double Radius1, Radius2;

    public Ellipse(Plane plane, double radius1, double radius2) { Plane = plane; Radius1 = radius1; Radius2 = radius2; }

    public NurbsCurve ToNurbsCurve()
    {
      double[] xs = { 1, 1, 0, -1, -1, -1, 0, 1, 1 }, ys = { 0, 1, 1, 1, 0, -1, -1, -1, 0 };
      var curve = new NurbsCurve(3, true, 3, 9);
      for (var i = 0; i < 9; i++)
        curve.Points[i] = new ControlPoint(Plane.PointAt(Radius1 * xs[i], Radius2 * ys[i]), i % 2 == 1 ? Math.Sqrt(0.5) : 1.0);
      for (var i = 0; i < 10; i++)
        curve.Knots[i] = i / 2 * Math.PI / 2;
      return curve;
    }
  }

  public partial struct Circle
  {
    public Plane Plane;
    public double Radius;

    public Circle(Point3d center, double radius)
    {
      Plane = Plane.WorldXY;
      Plane.Origin = center;
      Radius = radius;
    }

    public bool IsValid => Radius > 0 && RhinoMath.IsValidDouble(Radius) && Plane.IsValid;

    /// <summary>The centre and axes move with the transform; one that stretches or skews the circle is refused.</summary>
    public bool Transform(Transform xform)
    {
      var rim = xform * Plane.PointAt(Radius, 0);
      var centre = xform * Plane.Origin;
      var side = xform * Plane.PointAt(0, Radius);
      if (Math.Abs(centre.DistanceTo(rim) - centre.DistanceTo(side)) > RhinoMath.SqrtEpsilon * Radius || Math.Abs((rim - centre) * (side - centre)) > RhinoMath.SqrtEpsilon * Radius * Radius)
        return false;
      if (!Plane.Transform(xform)) return false;
      Radius = Plane.Origin.DistanceTo(rim);
      return IsValid;
    }

    public NurbsCurve ToNurbsCurve() => new Ellipse(Plane, Radius, Radius).ToNurbsCurve();
  }
}
