/*
 * Wraps a mesh behind one contract that splits it into topology edges, topology vertices, faces,
 * ngons, face normals, normals and vertices, each as its own interface. It gives the Rhino
 * ComponentIndexType for edges, faces, topology vertices and ngons, and adds RhinoDoc operations
 * keyed by object Guid for adding, replacing and display overrides. Duplicate, NewEmpty and Append
 * build new geometry or merge it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
  interface IGeometry
  {
    ITopologyEdges TopologyEdges { get; }
    ITopologyVertices TopologyVertices { get; }
    IFaceList Faces { get; }
    INgonList Ngons { get; }
    IFaceNormalList FaceNormals { get; }
    Point3d VertexPoint(int vertexIndex);
    ComponentIndex EdgeComponentIndex(int edgeId);
    ComponentIndexType EdgeComponentIndexType { get; }
    ComponentIndexType FaceComponentIndexType { get; }
    ComponentIndexType TopologyVertexComponentIndexType { get; }
    ComponentIndexType NgonComponentIndexType { get; }
    Mesh Mesh { get; }
    INormals Normals { get; }
    bool HasNormals { get; }
    IVertices Vertices { get; }
    IGeometry Duplicate();
    /// <summary>
    /// The validity check returns its text through the out log string.
    /// </summary>
    bool IsValidWithLog(out string log);
    bool ReplaceObject(RhinoDoc doc, Guid objectId);
    Guid AddObject(RhinoDoc doc);
    void SetAsDisplayOverride(RhinoDoc doc, Guid objectId);
    void ClearDisplayOverride(RhinoDoc doc, Guid objectId);
    IGeometry NewEmpty();
    void Append(IGeometry geometry);
    void RebuildNormals();
    /// <summary>
    /// addedVertexIds is an out HashSet, so every implementation must assign it before returning.
    /// </summary>
    void AddQuadGrid(Point3d[,] pts, out System.Collections.Generic.HashSet<int> addedVertexIds);
  }
}
