/*
 * Adds a tangent vector to an oriented edge. Vector3d is a struct, so the stored value is a copy.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
  internal class NgonMeshStickEdge : OrientedEdge
  {
    public NgonMeshStickEdge( int startTvi, int ei, Vector3d tangent )
      : base(startTvi, ei)
    {
      _tangent = tangent;
    }

    public Vector3d Tangent
    {
      get { return _tangent; }
    }

    Vector3d _tangent;
  }
}
