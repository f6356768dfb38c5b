// Stand-in for the host's geometry transforms (Rhino.Geometry.GeometryBase.Transform) for the kinds the document's
// blocks hold: meshes, hatches, planar surfaces and block instances (curves and text transform themselves).
using System.Linq;

namespace Rhino.Geometry
{
  public abstract partial class GeometryBase
  {
    /// <summary>False for kinds the stand-in cannot transform.</summary>
    public virtual bool Transform(Transform xform) => false;
  }

  public partial class Mesh
  {
    public override bool Transform(Transform xform)
    {
      for (var i = 0; i < Vertices.Count; i++)
      {
        var p = xform * Vertices.Point3dAt(i);
        Vertices[i] = new Point3f((float)p.X, (float)p.Y, (float)p.Z);
      }
      if (Normals.Count > 0) Normals.ComputeNormals();
      if (FaceNormals.Count > 0) FaceNormals.ComputeFaceNormals();
      return true;
    }
  }

  public partial class Hatch
  {
    public override bool Transform(Transform xform) => m_outer.Concat(m_inner).All(c => c.Transform(xform));
  }

  public partial class Brep
  {
    public override bool Transform(Transform xform) => m_loops.All(c => c.Transform(xform));
  }

  public partial class InstanceReferenceGeometry
  {
    public override bool Transform(Transform xform)
    {
      Xform = xform * Xform;
      return true;
    }
  }
}
