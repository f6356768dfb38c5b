// Stand-in for more of the host's plane (Rhino.Geometry.Plane): a plane from a point and normal, distances and
// projections, and the plane fitted to points.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public enum PlaneFitResult
  {
    Success = 0,
    Inconsistent = 1,
    Failure = -1
  }

  public partial struct Plane
  {
    public Plane(Point3d origin, Vector3d normal) : this()
    {
      Origin = origin;
      var z = normal;
      if (!z.Unitize()) return;
      var x = Vector3d.CrossProduct(Math.Abs(z.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.XAxis, z);
      x.Unitize();
      XAxis = x;
      YAxis = Vector3d.CrossProduct(z, x);
      ZAxis = z;
    }

    public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };
    public Vector3d Normal => ZAxis;

    public double DistanceTo(Point3d testPoint) => (testPoint - Origin) * ZAxis;
    public Point3d ClosestPoint(Point3d testPoint) => testPoint - DistanceTo(testPoint) * ZAxis;
    public bool ClosestParameter(Point3d testPoint, out double s, out double t)
    {
      s = (testPoint - Origin) * XAxis;
      t = (testPoint - Origin) * YAxis;
      return IsValid;
    }

    /// <summary>The plane through the points' centre, its normal from the points taken in order as a polygon.</summary>
    public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
    {
      var pts = points.ToList();
      plane = Unset;
      if (pts.Count < 3) return PlaneFitResult.Failure;
      var c = new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z));
      var n = Vector3d.Zero;
      for (var i = 0; i < pts.Count; i++)
        n += Vector3d.CrossProduct(pts[i] - c, pts[(i + 1) % pts.Count] - c);
      if (!n.Unitize()) return PlaneFitResult.Failure;
      var fit = new Plane(c, n);
      plane = fit;
      var off = pts.Max(p => Math.Abs(fit.DistanceTo(p)));
      return off > 1e-8 * (1 + pts.Max(p => p.DistanceTo(c))) ? PlaneFitResult.Inconsistent : PlaneFitResult.Success;
    }
  }
}
