/*
 * Face normals are read as Vector3f, set from Vector3d, recomputed or cleared.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
  interface IFaceNormalList
  {
    int Count { get; }
    Vector3f this[int index] { get; }
    void ComputeFaceNormals();
    void Clear();
    void SetFaceNormal(int fi, Vector3d flippedFaceNormal);
  }
}
