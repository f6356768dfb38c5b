// Stand-in for the host's surfaces between curves (Rhino.Geometry.Brep.CreateFromSweep with two rails,
// CreateFromLoft, JoinBreps; NurbsSurface.CreateNetworkSurface). The stand-in's breps are planar: a sweep or loft
// between curves lying in one plane is the planar region they bound (two closed curves: the ring between them; open
// ones: the loop of the first, then the second run back); between curves out of plane there is none. A network
// surface is not built, and breps are not joined.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public enum LoftType { Normal = 0, Loose = 1, Tight = 2, Straight = 3, Developable = 4, Uniform = 5 }

  public partial class Brep
  {
    public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool closed, double tolerance) =>
      Between(rail1, rail2, tolerance);

    public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, Curve shape, bool closed, double tolerance) =>
      Between(rail1, rail2, tolerance);

    public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
    {
      var list = curves.ToList();
      return list.Count == 2 ? Between(list[0], list[1], RhinoMath.SqrtEpsilon) : new Brep[0];
    }

    /// <summary>The breps as given (copies): the stand-in does not join.</summary>
    public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance) => brepsToJoin.Select(b => (Brep)b.Duplicate()).ToArray();

    /// <summary>The planar region the two curves bound; none when they are not in one plane.</summary>
    static Brep[] Between(Curve a, Curve b, double tolerance)
    {
      if (a == null || b == null) return new Brep[0];
      Curve[] loops;
      if (a.IsClosed && b.IsClosed)
        loops = new[] { a.DuplicateCurve(), b.DuplicateCurve() };
      else
      {
        var pa = a.SamplePoints();
        var pb = b.SamplePoints();
        if (pb[0].DistanceTo(pa[pa.Count - 1]) > pb[pb.Count - 1].DistanceTo(pa[pa.Count - 1])) pb.Reverse();
        var loop = pa.Concat(pb).ToList();
        loop.Add(loop[0]);
        loops = new Curve[] { new PolylineCurve(loop) };
      }
      var points = loops.SelectMany(c => c.SamplePoints()).ToList();
      if (Plane.FitPlaneToPoints(points, out var plane) == PlaneFitResult.Failure || points.Any(p => Math.Abs(plane.DistanceTo(p)) > Math.Max(tolerance, 1e-8)))
        return new Brep[0];
      return CreatePlanarBreps(loops, tolerance) ?? new Brep[0];
    }
  }

  public class NurbsSurface : Surface
  {
    NurbsSurface() { }

    /// <summary>The stand-in builds no network surfaces: null, with error 1.</summary>
    public static NurbsSurface CreateNetworkSurface(IEnumerable<Curve> curves, int continuity, double edgeTolerance, double interiorTolerance, double angleTolerance, out int error)
    {
      error = 1;
      return null;
    }

    public override Point3d PointAt(double u, double v) => Point3d.Unset;
    public override Vector3d NormalAt(double u, double v) => Vector3d.Unset;
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v) { u = v = RhinoMath.UnsetValue; return false; }
    public override GeometryBase Duplicate() => new NurbsSurface();
    public Brep ToBrep() => null;
  }
}
