/*
 * Face collection with count, indexed IFace access, id checks, face centers, and four-index face
 * adding that returns an int.
 */
using Rhino.Geometry;
using System.Collections.Generic;

namespace MeshUtilities
{
  interface IFaceList
  {
    int Count { get; }
    Point3d GetFaceCenter(int fi);
    IFace this[int index] { get; }
    bool IsValidFaceId(int faceId);
    List<int> FaceIds { get; }
    int AddFace(int vi0, int vi1, int vi2, int vi3);
  }
}
