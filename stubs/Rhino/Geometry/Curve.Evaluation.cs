// Stand-in for more of the host's curve base (Rhino.Geometry.Curve): the domain, points and tangents at parameters,
// the point at a fraction of the length, and control-point curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public abstract partial class Curve
  {
    public Interval Domain => new Interval(DomainStart, DomainEnd);
    public Point3d PointAt(double t) => Evaluate(t);

    public Vector3d TangentAt(double t)
    {
      var h = 1e-6 * Math.Max(1, DomainEnd - DomainStart);
      var v = Evaluate(Math.Min(DomainEnd, t + h)) - Evaluate(Math.Max(DomainStart, t - h));
      v.Unitize();
      return v;
    }

    /// <summary>The point at the given fraction of the curve's length, measured along chords between dense samples.</summary>
    public Point3d PointAtNormalizedLength(double length)
    {
      var ts = SampleParameters().ToList();
      var dense = new List<double> { ts[0] };
      for (var i = 1; i < ts.Count; i++)
        for (var k = 1; k <= 32; k++)
          dense.Add(ts[i - 1] + (ts[i] - ts[i - 1]) * k / 32);
      var points = dense.Select(Evaluate).ToList();
      var cumulative = new double[points.Count];
      for (var i = 1; i < points.Count; i++)
        cumulative[i] = cumulative[i - 1] + points[i - 1].DistanceTo(points[i]);
      var target = Math.Max(0, Math.Min(1, length)) * cumulative[cumulative.Length - 1];
      for (var i = 1; i < points.Count; i++)
        if (cumulative[i] >= target)
        {
          var segment = cumulative[i] - cumulative[i - 1];
          var f = segment > 0 ? (target - cumulative[i - 1]) / segment : 0;
          return Evaluate(dense[i - 1] + f * (dense[i] - dense[i - 1]));
        }
      return PointAtEnd;
    }

    public static NurbsCurve CreateControlPointCurve(IEnumerable<Point3d> points) => CreateControlPointCurve(points, 3);

    /// <summary>A non-rational curve on the points with clamped uniform knots on [0, 1].</summary>
    public static NurbsCurve CreateControlPointCurve(IEnumerable<Point3d> points, int degree)
    {
      var pts = points.ToList();
      if (pts.Count < 2) return null;
      degree = Math.Max(1, Math.Min(degree, pts.Count - 1));
      var curve = new NurbsCurve(3, false, degree + 1, pts.Count);
      for (var i = 0; i < pts.Count; i++) curve.Points[i] = pts[i];
      // The host's knot form: degree copies of each end.
      var spans = pts.Count - degree;
      for (var i = 0; i < curve.Knots.Count; i++) curve.Knots[i] = Math.Max(0, Math.Min(spans, i - degree + 1)) / (double)spans;
      return curve;
    }
  }
}
