// Stand-in for the host's curve booleans and self-intersection (Rhino.Geometry.Curve.CreateBooleanUnion,
// Rhino.Geometry.Intersect.Intersection.CurveSelf). Self-intersections are found on the curve's dense sampling; the
// union is not computed: it gives back the closed curves it was given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public abstract partial class Curve
  {
    public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance) =>
      curves.Where(c => c != null && c.IsClosed).Select(c => c.DuplicateCurve()).ToArray();
  }
}

namespace Rhino.Geometry.Intersect
{
  public partial class CurveIntersections
  {
    internal readonly List<Point3d> m_points = new List<Point3d>();
    public int Count => m_points.Count;
  }

  public static partial class Intersection
  {
    /// <summary>Where two chords of the sampled curve that are not neighbours come within the tolerance.</summary>
    public static CurveIntersections CurveSelf(Curve curve, double tolerance)
    {
      var rc = new CurveIntersections();
      var points = new List<Point3d>();
      foreach (var p in curve.SamplePoints())
        if (points.Count == 0 || points[points.Count - 1].DistanceTo(p) > tolerance)
          points.Add(p);
      var n = points.Count - 1;
      for (var i = 0; i < n; i++)
        for (var j = i + 2; j < n; j++)
        {
          if (i == 0 && j == n - 1 && curve.IsClosed) continue;
          if (Distance(points[i], points[i + 1], points[j], points[j + 1], out var at) <= tolerance)
            rc.m_points.Add(at);
        }
      return rc;
    }

    // The distance between segments ab and cd, and the point on ab nearest cd.
    static double Distance(Point3d a, Point3d b, Point3d c, Point3d d, out Point3d at)
    {
      Vector3d u = b - a, v = d - c, w = a - c;
      double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w, den = uu * vv - uv * uv;
      var s = den > 1e-300 ? Clamp((uv * vw - vv * uw) / den) : 0.0;
      var t = vv > 1e-300 ? Clamp((uv * s + vw) / vv) : 0.0;
      s = uu > 1e-300 ? Clamp((uv * t - uw) / uu) : 0.0;
      at = a + u * s;
      return at.DistanceTo(c + v * t);
    }

    static double Clamp(double x) => Math.Max(0.0, Math.Min(1.0, x));
  }
}
