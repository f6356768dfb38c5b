/*
 * Normal list read as Vector3f, set per index from Vector3d, and recomputed.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
  interface INormals
  {
    int Count { get; }
    Vector3f this[int index] { get; }
    void ComputeNormals();
    void SetNormal(int vi, Vector3d vector3d);
  }
}
