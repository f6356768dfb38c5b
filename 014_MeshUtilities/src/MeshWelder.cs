using System;
using System.Linq;
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
  /// <summary>
  /// Welds duplicate mesh vertices across edges shared by faces in the weld set, provided the face
  /// normals agree within the angle tolerance. Vertices used by any face outside the set are
  /// protected and never move.
  /// </summary>
  internal class MeshWelder
  {
    public MeshWelder(Mesh mesh, IEnumerable<int> facesToWeld, double angleTolRad)
    {
      _mesh = mesh;
      // The input is copied once here, so a lazy or one-shot enumerable is read exactly once.
      _facesToWeld = facesToWeld.ToArray();
      _angleTolRad = angleTolRad;
      _faceNgonMap = null;
      AllowNgonEdgeWeld = false;
    }

    public bool AllowNgonEdgeWeld { get; set; }

    /// <summary>
    /// The steps below run in order. Flags come first, then edge weldability, then weld groups,
    /// then the index map, then faces, ngons and normals. Each step reads the arrays built by the
    /// ones before it.
    /// </summary>
    void Process()
    {
      // Set up weld flag arrays.
      _faceModifiable = new bool[_mesh.Faces.Count];

      foreach (var fi in _facesToWeld)
      {
        // Out-of-range face indices are rejected before they are used to index the flag arrays.
        if (fi < 0 || fi >= _mesh.Faces.Count)
        {
          throw new ArgumentException("Invalid face index input for mesh welder");
        }
        _faceModifiable[fi] = true;
      }

      _vertexProtected = new bool[_mesh.Vertices.Count];

      for (int fi = 0; fi < _mesh.Faces.Count; ++fi)
      {
        if (!_faceModifiable[fi])
        {
          // All four corners are read. For a triangle the fourth index repeats the third, so
          // marking it again does no harm.
          for (int i = 0; i < 4; ++i)
          {
            _vertexProtected[_mesh.Faces[fi][i]] = true;
          }
        }
      }

      // Determine a priori which edges we can weld along.
      _edgeWeldable = new bool[_mesh.TopologyEdges.Count];
      for (int ei = 0; ei < _mesh.TopologyEdges.Count; ++ei)
      {
        // Weldability is decided against the unmodified mesh, before any face is remapped.
        if (DetermineEdgeWeldability(ei)) _edgeWeldable[ei] = true;
      }

      // Create an edge weld ordering -- a list of edge indices grouped by face.
      var edgeVisited = new bool[_mesh.TopologyEdges.Count];

      var edgeWeldOrder = new List<int>();
      // Edges are ordered by the faces that own them, and each edge appears once. This makes the
      // grouping below deterministic for a given input order.
      foreach(var fi in _facesToWeld)
      {
        var edgeIndices = _mesh.TopologyEdges.GetEdgesForFace(fi);
        foreach(var ei in edgeIndices)
        {
          if (_edgeWeldable[ei] && !edgeVisited[ei])
          {
            edgeWeldOrder.Add(ei);
            edgeVisited[ei] = true;
          }
        }
      }

      // Use the ordered list of edges to create groups along which to weld vertices.
      var vwg = new GroupTool();
      foreach(var ei in edgeWeldOrder)
      {
        // We can only weld ei if at least one of its vertices is not already in a protected group.
        var fis = _mesh.TopologyEdges.GetConnectedFaces(ei);
        var tvi = _mesh.TopologyEdges.GetTopologyVertices(ei);
        // Every edge in the order list was already checked to have exactly two faces, so the else
        // branch only fires if that check and this one disagree.
        if (fis.Length == 2)
        {
          foreach (var ti in tvi) // mesh topological vertex indices of edge endpoints
          {
            int vi0 = Utilities.VertexIndex(_mesh, fis[0], ti); // mesh vertex index of this occurrence of edge end
            int vi1 = Utilities.VertexIndex(_mesh, fis[1], ti); // mesh vertex index of other occurrence of edge end

            if (vi0 < 0 || vi1 < 0)
              throw new Exception("Faulty mesh topology encountered when creating vertex weld groups");

            if (vi0 != vi1)
            {
              var group0 = vwg.FindGroup(vi0);
              var group1 = vwg.FindGroup(vi1);
              // A connection is made if at least one side can still move. This keeps two protected
              // vertices out of one group, since welding them would merge two fixed positions.
              bool add0 = !ContainsProtectedVertexIndices(group0) && !_vertexProtected[vi0];
              bool add1 = !ContainsProtectedVertexIndices(group1) && !_vertexProtected[vi1];
              if (add0 || add1)
                vwg.AddConnection(vi0, vi1);
            }
          }
        }
        else
        {
          throw new Exception("All edges in weld order list should be manifold interior edges.");
        }
      }

      // Build the map translating from old to new vertex indices.
      var vMap = new int[_mesh.Vertices.Count(v => true)];
      for (int i = 0; i < _mesh.Vertices.Count(v => true); ++i)
        vMap[i] = i;
      for (int g = 0; g < vwg.Count; ++g)
      {
        var group = vwg[g];
        if (group.Count >= 2)
        {
          var dominateVertexIndex = group[0]; // Default, will get replaced by a protected one if it exists

          foreach (var vi in group)
          {
            // A protected vertex becomes the survivor so that faces outside the weld set keep
            // pointing at a vertex that still exists. The weld groups are meant to hold at most
            // one protected vertex.
            if (_vertexProtected[vi])
            {
              if (_vertexProtected[dominateVertexIndex])
              {
                if (vi != dominateVertexIndex)
                  throw new Exception("More than one protected vertex found in a vertex weld group");
              }

              dominateVertexIndex = vi;
            }
          }

          foreach (var vi in group)
          {
            vMap[vi] = dominateVertexIndex;
          }
        }
        else
        {
          // A group of fewer than two vertices would mean that GroupTool produced a group with no
          // connection behind it.
          throw new Exception("Invalid vertex weld group encountered");
        }
      }
            
      // Remap the vertex indices of all the faces we've agreed to modify.

      foreach(var fi in _facesToWeld)
      {
        // Only faces in the weld set are remapped. Faces outside it reference only protected
        // vertices, and those always map to themselves.
        var face = _mesh.Faces[fi];
        for (int i = 0; i < 4; ++i)
        {
          face[i] = vMap[face[i]];
        }
        _mesh.Faces.SetFace(fi, face);
      }

      // We have to also apply the weldings to ngons too...

      for (int ngonIndex = 0; ngonIndex < _mesh.Ngons.Count; ++ngonIndex)
      {
        var ngon = _mesh.Ngons[ngonIndex];

        bool ngonChanged = false;
        var newVertexIndexList = new List<int>();

        for (int i = 0; i < ngon.BoundaryVertexCount; ++i)
        {
          int oldVertexIndex = (int) ngon[i];
          int newVertexIndex = vMap[oldVertexIndex];
          newVertexIndexList.Add(newVertexIndex);
          if (oldVertexIndex != newVertexIndex)
            ngonChanged = true;
        }

        // An ngon is rewritten only when one of its boundary vertices actually moved. Its face
        // list is kept as it was.
        if (ngonChanged)
        {
          var faceIndices = new List<int>();
          foreach (var oldFaceIndex in ngon.FaceIndexList())
          {
            faceIndices.Add((int)oldFaceIndex);
          }
          ngon.Set(newVertexIndexList, faceIndices);
          _mesh.Ngons.SetNgon(ngonIndex, ngon);
        }
      }

      // Rebuild vertex normals for all welded vertices and their adjacent faces.
      var dirtyVIs = new List<int>();
      // A vertex is dirty when it was merged into another one, and so is the survivor it was
      // merged into. Face entries now reference the survivor, so the normals around it change.
      for (int i = 0; i < _mesh.Vertices.Count; ++i)
      {
        if (i != vMap[i])
        {
          dirtyVIs.Add(i);
          if (!dirtyVIs.Contains(vMap[i]))
            dirtyVIs.Add(vMap[i]);
        }
      }

      Utilities.RebuildVertexNormals(_mesh, dirtyVIs);

      // Culling has to come last, because it renumbers vertices and would invalidate vMap and the
      // dirty index list.
      _mesh.Vertices.CullUnused();
    }

    bool ContainsProtectedVertexIndices(List<int> vis)
    {
      if (vis != null)
      {
        foreach (var vi in vis)
        {
          if (_vertexProtected[vi])
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The map is built once and cached. A value of -1 means the face is in no ngon, and -2 means
    /// it is in more than one.
    /// </summary>
    void GenerateFaceNgonMap()
    {
      if (_faceNgonMap == null)
      {
        _faceNgonMap = new int[_mesh.Faces.Count];
        Utilities.Fill(_faceNgonMap, -1);
        for (int ngonIndex = 0; ngonIndex < _mesh.Ngons.Count; ++ngonIndex)
        {
          foreach (var faceIndex in _mesh.Ngons[ngonIndex].FaceIndexList())
          {
            if (_faceNgonMap[(int)faceIndex] == -1)
              _faceNgonMap[(int)faceIndex] = ngonIndex;
            else
              _faceNgonMap[(int)faceIndex] = -2; // denoting a multiply connected face
          }
        }
      }
    }

    bool DetermineEdgeWeldability(int ei)
    {
      var fis = _mesh.TopologyEdges.GetConnectedFaces(ei);
      // Naked edges and non-manifold edges are never welded.
      if (fis.Length != 2)
        return false;

      // Check ngon connectivity. No mixing of faces and faces connected to ngons allowed.

      if (!AllowNgonEdgeWeld)
      {
        GenerateFaceNgonMap();
        if (_faceNgonMap[fis[0]] == -2 || _faceNgonMap[fis[1]] == -2)
          return false; // One of edge's connected faces is part of more than one ngon
        // Two loose faces (-1, -1) or two faces of the same ngon pass this test. A face and an
        // ngon face, or faces of two different ngons, do not.
        if (_faceNgonMap[fis[0]] != _faceNgonMap[fis[1]])
          return false; // Mismatch between ngon connectivity of edge's connected faces
      }

      // Has to be modifiable.
      if (!_faceModifiable[fis[0]] && !_faceModifiable[fis[1]]) return false;

      // Have to have opposite (+,-) or (-,+) orientations along the edge.
      var ti = _mesh.TopologyEdges.GetTopologyVertices(ei);
      // Both faces are tested from the same end vertex. Consistently oriented neighbours run the
      // shared edge in opposite directions, so equal results mean a flipped normal.
      bool ornt0 = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_mesh), fis[0], ti[0], ei);
      bool ornt1 = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_mesh), fis[1], ti[0], ei);
      if (ornt0 == ornt1) return false;

      // Can't weld pairs of corresponding vertices that are both protected and not the 'same.'
      for (int i = 0; i < 2; ++i)
      {
        int vi0 = Utilities.VertexIndex(_mesh, fis[0], ti[i]);
        int vi1 = Utilities.VertexIndex(_mesh, fis[1], ti[i]);
        if (vi0 != vi1 && _vertexProtected[vi0] && _vertexProtected[vi1])
          return false;
      }

      var ffn0 = Utilities.FaceNormal(_mesh, fis[0], true);
      var ffn1 = Utilities.FaceNormal(_mesh, fis[1], true);
      // The unit normals' dot product is the cosine of the angle between them. For example, a
      // tolerance of 0.1 rad needs a dot of at least cos(0.1) ≈ 0.995.
      if (ffn0 * ffn1 < Math.Cos(_angleTolRad))
        return false;
      return true;
    }

    public void Execute()
    {
      Process();
    }

    private Mesh _mesh;
    private int[] _facesToWeld;
    private double _angleTolRad;
    // determined by _facesToWeld
    private bool[] _faceModifiable;
    // whether or not vertex can move
    private bool[] _vertexProtected;
    // only need to calculate these once
    private bool[] _edgeWeldable;
    // denotes map by face to ngon
    private int[] _faceNgonMap;
  }
}
