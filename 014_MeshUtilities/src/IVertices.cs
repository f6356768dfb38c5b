using Rhino.Geometry;

namespace MeshUtilities
{
  interface IVertices
  {
    int Count { get; }
    /// <summary>
    /// Index refers to the mesh vertex list, not the topology vertices.
    /// </summary>
    Point3d Point(int index);

    /// <summary>add a vertex and return its index</summary>
    int Add(Point3d point);
  }
}
