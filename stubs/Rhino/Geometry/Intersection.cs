// Stand-in for the host's intersections (Rhino.Geometry.Intersect): line/line, line/plane, curve/surface (the curve
// cut into short pieces, each solved by the secant method on the signed distance to the surface), curve/brep face (the
// curve/surface points on the face) and mesh/line (each face split into triangles).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
  public class IntersectionEvent
  {
    internal double U, V;
    /// <summary>
    /// Every event is a single point: this stub never reports an overlap, whereas RhinoCommon gives
    /// overlap events where the curve runs along the other object.
    /// </summary>
    public bool IsPoint => true;
    public bool IsOverlap => false;
    public Point3d PointA { get; internal set; }
    public Point3d PointB { get; internal set; }
    public double ParameterA { get; internal set; }
    public void SurfacePointParameter(out double u, out double v) { u = U; v = V; }
  }

  /// <summary>Events with their parameters where the intersection found them; points alone otherwise.</summary>
  public partial class CurveIntersections : IEnumerable<IntersectionEvent>
  {
    readonly List<IntersectionEvent> m_events = new List<IntersectionEvent>();
    internal void Add(IntersectionEvent e) { m_events.Add(e); m_points.Add(e.PointA); }
    public IntersectionEvent this[int index] => index < m_events.Count ? m_events[index] : new IntersectionEvent { PointA = m_points[index], PointB = m_points[index] };
    public IEnumerator<IntersectionEvent> GetEnumerator() { for (var i = 0; i < Count; i++) yield return this[i]; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public static partial class Intersection
  {
    /// <summary>Parameters of the closest points of two lines; false when they are parallel or, with finite segments, too far apart.</summary>
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b, double tolerance, bool finiteSegments)
    {
      a = b = 0;
      var u = lineA.Direction;
      var v = lineB.Direction;
      var w = lineA.From - lineB.From;
      double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
      var den = uu * vv - uv * uv;
      if (uu <= 0 || vv <= 0 || Math.Abs(den) <= 1e-12 * uu * vv) return false;
      a = (uv * vw - vv * uw) / den;
      b = (uu * vw - uv * uw) / den;
      if (finiteSegments)
      {
        a = Math.Max(0, Math.Min(1, a));
        b = Math.Max(0, Math.Min(1, b));
        if (tolerance > 0 && lineA.PointAt(a).DistanceTo(lineB.PointAt(b)) > tolerance) return false;
      }
      return true;
    }

    public static bool LineLine(Line lineA, Line lineB, out double a, out double b) => LineLine(lineA, lineB, out a, out b, 0, false);

    public static bool LinePlane(Line line, Plane plane, out double lineParameter)
    {
      lineParameter = 0;
      var den = line.Direction * plane.ZAxis;
      if (Math.Abs(den) <= RhinoMath.ZeroTolerance) return false;
      lineParameter = (plane.Origin - line.From) * plane.ZAxis / den;
      return true;
    }

    /// <summary>
    /// The overlapTolerance argument is ignored, and no overlap is ever reported here, unlike
    /// RhinoCommon, which returns the portions where the curve lies along the surface as overlap
    /// events.
    /// </summary>
    public static CurveIntersections CurveSurface(Curve curve, Surface surface, double tolerance, double overlapTolerance)
    {
      var events = new CurveIntersections();
      double Side(double t, out double u, out double v)
      {
        var p = curve.PointAt(t);
        surface.ClosestPoint(p, out u, out v);
        return (p - surface.PointAt(u, v)) * surface.NormalAt(u, v);
      }
      const int pieces = 64;
      var d = curve.Domain;
      var t0 = d.T0;
      var f0 = Side(t0, out _, out _);
      for (var i = 1; i <= pieces; i++)
      {
        var t1 = d.ParameterAt((double)i / pieces);
        var f1 = Side(t1, out _, out _);
        if (f0 == 0 || f0 * f1 < 0)
        {
          double a = t0, fa = f0, b = t1, fb = f1, t = a, u = 0, v = 0;
          for (var k = 0; k < 60 && fa != 0; k++)
          {
            t = fb != fa ? b - fb * (b - a) / (fb - fa) : 0.5 * (a + b);
            if (t <= Math.Min(a, b) || t >= Math.Max(a, b)) t = 0.5 * (a + b);
            var ft = Side(t, out u, out v);
            if (Math.Abs(ft) <= 1e-12) break;
            if (fa * ft < 0) { b = t; fb = ft; } else { a = t; fa = ft; }
          }
          Side(t, out u, out v);
          var pt = curve.PointAt(t);
          if (pt.DistanceTo(surface.PointAt(u, v)) <= Math.Max(tolerance, 1e-6) * 10)
            events.Add(new IntersectionEvent { PointA = pt, PointB = surface.PointAt(u, v), ParameterA = t, U = u, V = v });
        }
        t0 = t1; f0 = f1;
      }
      return events;
    }

    public static bool CurveBrepFace(Curve curve, BrepFace face, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
    {
      // Overlap curves are always empty and the call always returns true in this stub, whereas
      // RhinoCommon gives the curve portions lying on the face and returns false when the
      // intersection fails.
      overlapCurves = new Curve[0];
      intersectionPoints = CurveSurface(curve, face.UnderlyingSurface(), tolerance, tolerance).Select(e => e.PointA).Where(face.OnFace).ToArray();
      return true;
    }

    /// <summary>Where the segment crosses the mesh's faces, in order along the segment, with the face of each point.</summary>
    public static Point3d[] MeshLine(Mesh mesh, Line line, out int[] faceIds)
    {
      var hits = new List<(double T, Point3d P, int F)>();
      for (var fi = 0; fi < mesh.Faces.Count; fi++)
      {
        var f = mesh.Faces[fi];
        var tris = f.IsQuad ? new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } } : new[] { new[] { f.A, f.B, f.C } };
        foreach (var tri in tris)
          if (LineTriangle(line, mesh.Vertices.Point3dAt(tri[0]), mesh.Vertices.Point3dAt(tri[1]), mesh.Vertices.Point3dAt(tri[2]), out var t))
          {
            hits.Add((t, line.PointAt(t), fi));
            break;
          }
      }
      hits.Sort((x, y) => x.T.CompareTo(y.T));
      faceIds = hits.Select(h => h.F).ToArray();
      return hits.Select(h => h.P).ToArray();
    }

    static bool LineTriangle(Line line, Point3d a, Point3d b, Point3d c, out double t)
    {
      t = 0;
      var d = line.Direction;
      var e1 = b - a;
      var e2 = c - a;
      var p = Vector3d.CrossProduct(d, e2);
      var det = e1 * p;
      if (Math.Abs(det) <= 1e-14) return false;
      var s = line.From - a;
      var u = (s * p) / det;
      if (u < -1e-9 || u > 1 + 1e-9) return false;
      var q = Vector3d.CrossProduct(s, e1);
      var v = (d * q) / det;
      if (v < -1e-9 || u + v > 1 + 1e-9) return false;
      t = (e2 * q) / det;
      return t >= -1e-9 && t <= 1 + 1e-9;
    }
  }
}
