using System;
using System.Linq;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace MeshUtilities
{
  /// <summary>
  /// Higher level utility class for unwelding a bunch of quads 
  /// </summary>
  internal class MeshUnwelder
  {
    Mesh _mesh;
    int[] _facesToUnweld;
    double _angleTolRad;
    bool[] _faceModifiable;
    bool[] _vertexProtected;
    bool[] _edgeUnweldable;

    public MeshUnwelder(Mesh mesh, IEnumerable<int> facesToUnweld, double angleTolRad)
    {
      _mesh = mesh;
      // Copied into an array so a lazy or later-changed sequence cannot alter the faces used by
      // Process.
      _facesToUnweld = facesToUnweld.ToArray();
      _angleTolRad = angleTolRad;
    }
    /// <summary>
    /// Execution of unwelding
    /// Basically, we want to unweld edges that touch at least 1 non modifiable face across it
    /// Start out by marking vertices protected
    /// Then determine unweldable edges
    /// Then queue edge candidates for unwelding
    /// </summary>
    private void Process()
    {
      // Check that all faces to unweld are valid
      _faceModifiable = new bool[_mesh.Faces.Count];
      foreach (var fi in _facesToUnweld)
      {
        // Checked up front so a bad index throws before the mesh is touched.
        if (fi < 0 || fi >= _mesh.Faces.Count)
          throw new ArgumentException("Invalid face index input for mesh unwelder");
        _faceModifiable[fi] = true;
      }
      // protect vertices adjacent to unprocessed faces
      _vertexProtected = new bool[_mesh.Vertices.Count];
      for (int fi = 0; fi < _mesh.Faces.Count; fi++)
      {
        if (!_faceModifiable[fi])
        {
          // Reads four corners, so faces are taken as quads; a triangle's fourth slot repeats its
          // third vertex.
          for (int i = 0; i < 4; i++)
            _vertexProtected[_mesh.Faces[fi][i]] = true;
        }
      }
      // Determine unweldable edges
      _edgeUnweldable = new bool[_mesh.TopologyEdges.Count];
      for (int ei = 0; ei < _mesh.TopologyEdges.Count; ei++)
      {
        if (DetermineEdgeUnweldability(ei))
          _edgeUnweldable[ei] = true;
      }
      // Queue edges to unweld
      bool[] edgeQueued = new bool[_mesh.TopologyEdges.Count];
      List<int> edgesToUnweld = new List<int>();
      // Only edges of the chosen faces are queued, and the queued flags stop a shared edge being
      // added twice.
      foreach (var fi in _facesToUnweld)
      {
        foreach (var ei in _mesh.TopologyEdges.GetEdgesForFace(fi))
        {
          if (_edgeUnweldable[ei] && !edgeQueued[ei])
          {
            edgesToUnweld.Add(ei);
            edgeQueued[ei] = true;
          }
        }
      }
      // Unweld edges
      if (!_mesh.UnweldEdge(edgesToUnweld, true))
        return;
      // Cull unused vertices
      _mesh.Vertices.CullUnused();
    }
    private bool DetermineEdgeUnweldability(int ei)
    {
      // Edge needs to be interior edge
      var faceIndices = _mesh.TopologyEdges.GetConnectedFaces(ei);
      // Naked edges (one face) and non-manifold edges (three or more faces) are never unwelded.
      if (faceIndices.Length != 2)
        return false;
      // Next, determine why this edge shouldn't be unwelded
      // 1. At least one of them must be a modiﬁable face.
      if (!_faceModifiable[faceIndices[0]] && !_faceModifiable[faceIndices[1]])
        return false;
      // 2. The faces must face opposite ways along a shared edge
      // Get vertices top
      var topVertexIndices = _mesh.TopologyEdges.GetTopologyVertices(ei);
      // Retrieve orientation of two faces along edge
      var ofaa = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_mesh), faceIndices[0], topVertexIndices[0], ei);
      var ofab = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_mesh), faceIndices[1], topVertexIndices[0], ei);
      // 3. Faces don't have opposite edge directions
      if (ofaa == ofab)
        return false;
      // 4. Both faces do not have at least one protected vertex across the edge
      for (int i = 0; i < 2; i++)
      {
        var vi1 = Utilities.VertexIndex(_mesh, faceIndices[0], topVertexIndices[i]);
        var vi2 = Utilities.VertexIndex(_mesh, faceIndices[1], topVertexIndices[i]);
        // The same vertex index on both sides means this end is already welded per face, so
        // protection there does not block the edge.
        if (vi1 == vi2)
          continue;
        if (_vertexProtected[vi1] && _vertexProtected[vi2])
          return false;
      }
      // 5. normal deviation of faces
      Vector3f fn1 = Utilities.FaceNormal(_mesh, faceIndices[0], true);
      Vector3f fn2 = Utilities.FaceNormal(_mesh, faceIndices[1], true);
      // Unit normals give the cosine of the angle between faces; with a 30 degree tolerance, faces
      // under 30 degrees apart (dot above about 0.866) stay welded.
      if (fn1 * fn2 > Math.Cos(_angleTolRad))
        return false;
      // Success
      return true;
    }
    public void Execute()
    {
      Process();
    }
  }
}
