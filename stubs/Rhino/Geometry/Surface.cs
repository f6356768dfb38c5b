// Stand-in for the host's surfaces and brep faces (Rhino.Geometry.Surface, PlaneSurface, BrepFace) and the closest
// points of a brep: the stand-in's breps are planar, so each has one face, its loops' plane trimmed by the loops (a
// point counts as on the face when an odd number of loops surround it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public abstract partial class Surface : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Surface;
    public abstract Point3d PointAt(double u, double v);
    public abstract Vector3d NormalAt(double u, double v);
    public abstract bool ClosestPoint(Point3d testPoint, out double u, out double v);
  }

  public partial class PlaneSurface : Surface
  {
    readonly Plane m_plane;
    public PlaneSurface(Plane plane) { m_plane = plane; }
    public override Point3d PointAt(double u, double v) => m_plane.PointAt(u, v);
    public override Vector3d NormalAt(double u, double v) => m_plane.ZAxis;
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v) => m_plane.ClosestParameter(testPoint, out u, out v);
    public override GeometryBase Duplicate() => new PlaneSurface(m_plane);
  }

  public partial class BrepFace : Surface
  {
    readonly PlaneSurface m_surface;
    readonly Plane m_plane;
    readonly List<List<Point2d>> m_loops;
    readonly Curve[] m_curves;

    internal BrepFace(Brep brep, Curve[] loops)
    {
      Brep = brep;
      m_curves = loops;
      Plane.FitPlaneToPoints(loops[0].SamplePoints(), out m_plane);
      m_surface = new PlaneSurface(m_plane);
      m_loops = loops.Select(c => c.SamplePoints().Select(p => UV(p)).ToList()).ToList();
    }

    public Brep Brep { get; }
    /// <summary>
    /// This is always 0, since the brep here has a single face, whereas the host gives each face
    /// its own index in the brep.
    /// </summary>
    public int FaceIndex => 0;
    public Surface UnderlyingSurface() => m_surface;
    public override Point3d PointAt(double u, double v) => m_surface.PointAt(u, v);
    public override Vector3d NormalAt(double u, double v) => m_surface.NormalAt(u, v);
    public override GeometryBase Duplicate() => m_surface.Duplicate();

    Point2d UV(Point3d p) { m_plane.ClosestParameter(p, out var u, out var v); return new Point2d(u, v); }

    internal bool OnFace(Point3d p)
    {
      var q = UV(p);
      var crossings = 0;
      foreach (var loop in m_loops)
        for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
          if ((loop[i].Y > q.Y) != (loop[j].Y > q.Y) && q.X < (loop[j].X - loop[i].X) * (q.Y - loop[i].Y) / (loop[j].Y - loop[i].Y) + loop[i].X)
            crossings++;
      return crossings % 2 == 1;
    }

    /// <summary>The point's foot on the plane when it lies on the face, else the nearest point of the loops.</summary>
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v)
    {
      var p = m_plane.ClosestPoint(testPoint);
      // The loops count here. The host's BrepFace.ClosestPoint is inherited from Surface and works
      // on the untrimmed surface.
      if (!OnFace(p))
        p = m_curves.Select(c => c.ClosestPoint(testPoint, out var t) ? c.PointAt(t) : Point3d.Unset)
                    .OrderBy(q => q.DistanceTo(testPoint)).First();
      return m_plane.ClosestParameter(p, out u, out v);
    }
  }

  public partial class Brep
  {
    /// <summary>
    /// Each access builds a new face list and a new face, whereas the host's Faces returns the
    /// brep's own face list.
    /// </summary>
    public Collections.BrepFaceList Faces => new Collections.BrepFaceList(new List<BrepFace> { new BrepFace(this, m_loops) });

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(m_loops.SelectMany(c => c.SamplePoints()));

    public Point3d ClosestPoint(Point3d testPoint) =>
      ClosestPoint(testPoint, out var p, out _, out _, out _, 0, out _) ? p : Point3d.Unset;

    /// <summary>The closest point over all faces, within maximumDistance when that is positive.</summary>
    public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
    {
      closestPoint = Point3d.Unset; ci = ComponentIndex.Unset; s = t = RhinoMath.UnsetValue; normal = Vector3d.Unset;
      var best = double.MaxValue;
      foreach (var f in Faces)
      {
        if (!f.ClosestPoint(testPoint, out var u, out var v)) continue;
        var p = f.PointAt(u, v);
        var d = p.DistanceTo(testPoint);
        if (d >= best || (maximumDistance > 0 && d > maximumDistance)) continue;
        best = d; closestPoint = p; s = u; t = v; normal = f.NormalAt(u, v);
        ci = new ComponentIndex(ComponentIndexType.BrepFace, f.FaceIndex);
      }
      return closestPoint.IsValid;
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public class BrepFaceList : IEnumerable<BrepFace>
  {
    readonly List<BrepFace> m_faces;
    internal BrepFaceList(List<BrepFace> faces) { m_faces = faces; }
    public int Count => m_faces.Count;
    public BrepFace this[int index] => m_faces[index];
    public IEnumerator<BrepFace> GetEnumerator() => m_faces.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
