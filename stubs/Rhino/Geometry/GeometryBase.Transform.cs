// Stand-in for the host's geometry transform (Rhino.Geometry.GeometryBase.Transform, Mesh.Transform): each kind of
// geometry the stand-in holds is moved by its own Transform; a mesh moves its vertices and recomputes its normals.
namespace Rhino.Geometry
{
  public abstract partial class GeometryBase
  {
    public bool Transform(Transform xform)
    {
      switch (this)
      {
        case Curve curve: return curve.Transform(xform);
        case Mesh mesh: return mesh.Transform(xform);
        case TextEntity text: return text.Transform(xform);
      }
      return TransformGeometry(xform);
    }

    /// <summary>Kinds without a Transform of their own move here; false where nothing can be moved.</summary>
    protected virtual bool TransformGeometry(Transform xform) => false;
  }

  public partial class Mesh
  {
    public new bool Transform(Transform xform)
    {
      for (var i = 0; i < Vertices.Count; i++)
        Vertices.SetVertex(i, xform * Vertices.Point3dAt(i));
      if (Normals.Count > 0) Normals.ComputeNormals();
      if (FaceNormals.Count > 0) FaceNormals.ComputeFaceNormals();
      return true;
    }
  }
}
