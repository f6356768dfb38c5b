// Stand-in for the host's surfaces and boundary representations (Rhino.Geometry.Surface, Brep, BrepFace): the members
// the mesh tools call on AutoPull targets. A surface type supplies its own evaluation; a brep face is its surface
// (the stand-in keeps no trims), and the brep answers through its faces.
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

  public partial class BrepFace : Surface
  {
    readonly Surface m_surface;
    internal BrepFace(Brep brep, int index, Surface surface) { Brep = brep; FaceIndex = index; m_surface = surface; }
    public Brep Brep { get; }
    public int FaceIndex { get; }
    public Surface UnderlyingSurface() => m_surface;
    public override Point3d PointAt(double u, double v) => m_surface.PointAt(u, v);
    public override Vector3d NormalAt(double u, double v) => m_surface.NormalAt(u, v);
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v) => m_surface.ClosestPoint(testPoint, out u, out v);
    public override GeometryBase Duplicate() => m_surface.Duplicate();
    public override BoundingBox GetBoundingBox(bool accurate) => m_surface.GetBoundingBox(accurate);
  }

  public partial class Brep : GeometryBase
  {
    readonly List<BrepFace> m_faces = new List<BrepFace>();
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Brep;
    public Collections.BrepFaceList Faces => new Collections.BrepFaceList(m_faces);

    internal BrepFace AddFace(Surface surface)
    {
      var face = new BrepFace(this, m_faces.Count, surface);
      m_faces.Add(face);
      return face;
    }

    public override GeometryBase Duplicate()
    {
      var rc = new Brep();
      foreach (var f in m_faces) rc.AddFace((Surface)f.UnderlyingSurface().Duplicate());
      return rc;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      var bb = BoundingBox.Empty;
      foreach (var f in m_faces) bb.Union(f.GetBoundingBox(accurate));
      return bb;
    }

    public Point3d ClosestPoint(Point3d testPoint) =>
      ClosestPoint(testPoint, out var p, out _, out _, out _, 0, out _) ? p : Point3d.Unset;

    /// <summary>The closest point over all faces, within maximumDistance when that is positive.</summary>
    public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
    {
      closestPoint = Point3d.Unset; ci = ComponentIndex.Unset; s = t = RhinoMath.UnsetValue; normal = Vector3d.Unset;
      var best = double.MaxValue;
      foreach (var f in m_faces)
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
