/*
 * Builds output mesh faces along a strip bounded by two chains of input-mesh edges, a left side
 * and a right side. StripSide holds one chain as topology vertices, edges and the face on each
 * edge. VertexLinkAdvice records which input vertices are linked, so that a side made of a single
 * topology vertex can be resolved to a preferred mesh vertex. Tessellate pairs the two chains edge
 * by edge into quads and closes the longer chain with triangles. It copies each input vertex into
 * the output mesh once and records which input faces fed each output face. LeftSide and RightSide
 * must be assigned before Tessellate is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.Geometry;

namespace MeshUtilities
{
  class StripTessellator
  {
    /// <summary>
    /// One side of the strip. Faces[i] is the face on Edges[i], and the edge runs from
    /// TopVertices[i] to TopVertices[i + 1]. So TopVertices always has one more entry than Edges,
    /// and a side with no edges is a lone vertex.
    /// </summary>
    internal class StripSide
    {
      private List<int> _eids;
      private List<int> _fids;
      private Mesh _mesh;
      private List<int> _tvids;

      /// <summary>
      /// Creates a degenerate side: one top vertex and no edges or faces.
      /// </summary>
      public StripSide(Mesh mesh, int tvid)
      {
        _mesh = mesh;
        _tvids = new List<int>();
        _eids = new List<int>();
        _fids = new List<int>();
        _tvids.Add(tvid);
      }

      /// <summary>
      /// Copies the outer edges of the fan in order, together with the start vertex and the face of
      /// each edge. It then appends LastTopVertexId so the vertex list ends one past the edge list.
      /// </summary>
      public StripSide(MeshFaceFanTool mfft)
      {
        _mesh = mfft.Mesh;
        _tvids = new List<int>();
        _eids = new List<int>();
        _fids = new List<int>();

        for (var i = 0; i < mfft.OuterEdges.Count; i++)
        {
          _tvids.Add(mfft.TopVertexId(i));
          _eids.Add(mfft.OuterEdges[i]);
          _fids.Add(mfft.EdgeFace(mfft.OuterEdges[i]));
        }
        _tvids.Add(mfft.LastTopVertexId);
      }

      public List<int> Edges
      {
        get { return _eids; }
      }

      public List<int> Faces
      {
        get { return _fids; }
      }

      public List<int> TopVertices
      {
        get { return _tvids; }
      }
    }

    /// <summary>
    /// Stores symmetric links between input vertices, both as mesh-vertex indices and as the
    /// topology vertices they belong to.
    /// </summary>
    internal class VertexLinkAdvice
    {
      private Dictionary<int, List<int>> _topVertexAssociations;
      private Dictionary<int, List<int>> _vertexAssociations;
      private Mesh _mesh;

      public VertexLinkAdvice(Mesh mesh)
      {
        _mesh = mesh;
        _topVertexAssociations = new Dictionary<int, List<int>>();
        _vertexAssociations = new Dictionary<int, List<int>>();
      }

      /// <summary>
      /// Records the link in both directions and at both levels. For example, linking mesh vertices
      /// 2 and 9 makes each appear in the other's list, and the same happens for their topology
      /// vertices.
      /// </summary>
      public void AssociateVertices(int vi0, int vi1)
      {
        List<int> vis;

        if (!_vertexAssociations.TryGetValue(vi0, out vis))
        {
          vis = new List<int>();
          _vertexAssociations.Add(vi0, vis);
        }
        Utilities.AddIfNotIncluded(vis, vi1);

        if (!_vertexAssociations.TryGetValue(vi1, out vis))
        {
          vis = new List<int>();
          _vertexAssociations.Add(vi1, vis);
        }
        Utilities.AddIfNotIncluded(vis, vi0);

        var tvi0 = _mesh.TopologyVertices.TopologyVertexIndex(vi0);
        var tvi1 = _mesh.TopologyVertices.TopologyVertexIndex(vi1);
        if (!_topVertexAssociations.TryGetValue(tvi0, out vis))
        {
          vis = new List<int>();
          _topVertexAssociations.Add(tvi0, vis);
        }
        Utilities.AddIfNotIncluded(vis, tvi1);

        if (!_topVertexAssociations.TryGetValue(tvi1, out vis))
        {
          vis = new List<int>();
          _topVertexAssociations.Add(tvi1, vis);
        }
        Utilities.AddIfNotIncluded(vis, tvi0);
      }

      /// <summary>
      /// Returns the stored list itself, so a caller's changes to it alter the stored links. An
      /// unknown vertex yields a new empty list.
      /// </summary>
      public List<int> AssociatedVertices(int vi)
      {
        List<int> vis;
        if (_vertexAssociations.TryGetValue(vi, out vis))
          return vis;

        return new List<int>();
      }

      public List<int> AssociatedTopVertices(int tvi)
      {
        List<int> vis;
        if (_topVertexAssociations.TryGetValue(tvi, out vis))
          return vis;

        return new List<int>();
      }
    }

    private Mesh _meshIn;
    public StripSide LeftSide;
    public StripSide RightSide;
    public VertexLinkAdvice Advisor;

    public StripTessellator(Mesh inputMesh)
    {
      _meshIn = inputMesh;
      Advisor = new VertexLinkAdvice(inputMesh);
    }

    /// <summary>
    /// Always returns true. The vertexMapInToOut map may be shared between calls, so that an input
    /// vertex reached twice maps to the same output vertex. The vi array carries the far-end mesh
    /// vertex of the latest step on each side into the next step.
    /// </summary>
    public bool Tessellate(Mesh meshOut, Dictionary<int, int> vertexMapInToOut, TwoWayMap faceMap)
    {
      int[] counter = new int[2];
      int[] vi = new int[] {-1, -1};


      // A single-vertex side never enters the loops below, so its mesh vertex must be chosen here.
      // If no candidate has a link, the last candidate visited is kept.
      if (LeftSide.TopVertices.Count == 1)
      {
        // Left stripside has no edges, only a single top vertex.
        // Prefer a mesh vertex on the left side that has an associated vertex.
        foreach (var vil in _meshIn.TopologyVertices.MeshVertexIndices(LeftSide.TopVertices[0]))
        {
          vi[0] = vil;
          if (Advisor.AssociatedVertices(vil).Count > 0)
            break;

        }
      }

      if (RightSide.TopVertices.Count == 1)
      {
        // Right stripside has no edges, only a single top vertex.
        // Prefer a mesh vertex on the right side that has an associated vertex.
        foreach (var vir in _meshIn.TopologyVertices.MeshVertexIndices(RightSide.TopVertices[0]))
        {
          vi[1] = vir;
          if (Advisor.AssociatedVertices(vir).Count > 0)
            break;

        }
      }

      var flip = false;

      // Each step joins the current left edge and the current right edge into one quad, with the
      // far ends taken from vi. With 3 left edges and 1 right edge, this loop runs once and the
      // loop after it runs twice.
      while (counter[0] < LeftSide.Edges.Count && counter[1] < RightSide.Edges.Count)
      {

        int[] eid = {LeftSide.Edges[counter[0]], RightSide.Edges[counter[1]]};
        int[] fi = {LeftSide.Faces[counter[0]], RightSide.Faces[counter[1]]};
        int[] tvi0 = {LeftSide.TopVertices[counter[0]], RightSide.TopVertices[counter[1]]};
        int[] tvi1 = {LeftSide.TopVertices[counter[0] + 1], RightSide.TopVertices[counter[1] + 1]};

        // Topology vertices are turned into mesh vertices through the face on the edge, because
        // one topology vertex can stand for several mesh vertices.
        int[] vi0 = new int[] {Utilities.VertexIndex(_meshIn, fi[0], tvi0[0]), Utilities.VertexIndex(_meshIn, fi[1], tvi0[1])};

        vi[0] = Utilities.VertexIndex(_meshIn, fi[0], tvi1[0]);
        vi[1] = Utilities.VertexIndex(_meshIn, fi[1], tvi1[1]);

        // Winding follows the left face's orientation relative to its edge, so the output face
        // keeps the input's facing.
        flip = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), fi[0], tvi0[0], eid[0]);

        var tri = new MeshFace(vi0[0], vi[0], vi[1], vi0[1]);

        // Each of the four corners is rewritten from an input index to an output index, and an
        // output vertex is added the first time an input vertex is seen.
        for (var i = 0; i < 4; i++)
        {
          var vertexOutId = tri[i];
          int newVertexOutId;
          if (!vertexMapInToOut.TryGetValue(vertexOutId, out newVertexOutId))
          {
            newVertexOutId = Utilities.AddNewMeshVertex(_meshIn, meshOut, vertexOutId);
            vertexMapInToOut.Add(vertexOutId, newVertexOutId);
          }
          tri[i] = newVertexOutId;
        }

        var outIdx = Utilities.AddFace(meshOut.Faces, tri, flip);
        // Both input faces are mapped to the single output face that replaces them.
        faceMap.MapInToOut(fi[0], outIdx);
        faceMap.MapInToOut(fi[1], outIdx);

        counter[0]++;
        counter[1]++;
      }

      // Left edges left over fan out to the right side's last vertex. That vertex fills both the
      // third and fourth corners, so each face is a triangle.
      while (counter[0] < LeftSide.Edges.Count)
      {
        int[] eid = {LeftSide.Edges[counter[0]], -1};
        int[] fi = {LeftSide.Faces[counter[0]], -1};
        int[] tvi0 = {LeftSide.TopVertices[counter[0]], -1};
        int[] tvi1 = {LeftSide.TopVertices[counter[0] + 1], -1};

        int[] vi0 = new int[] {Utilities.VertexIndex(_meshIn, fi[0], tvi0[0]), vi[1]};

        vi[0] = Utilities.VertexIndex(_meshIn, fi[0], tvi1[0]);

        vi[1] = vi[1];

        flip = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), fi[0], tvi0[0], eid[0]);

        var tri = new MeshFace(vi0[0], vi[0], vi[1], vi0[1]);

        for (var i = 0; i < 4; i++)
        {
          var vertexOutId = tri[i];
          int newVertexOutId;
          if (!vertexMapInToOut.TryGetValue(vertexOutId, out newVertexOutId))
          {
            newVertexOutId = Utilities.AddNewMeshVertex(_meshIn, meshOut, vertexOutId);
            vertexMapInToOut.Add(vertexOutId, newVertexOutId);
          }
          tri[i] = newVertexOutId;
        }

        var outIdx = Utilities.AddFace(meshOut.Faces, tri, flip);
        faceMap.MapInToOut(fi[0], outIdx);

        counter[0]++;
      }

      // Right edges left over fan out to the left side's last vertex. The corners are ordered so
      // the repeated vertex again lands in the last two slots.
      while (counter[1] < RightSide.Edges.Count)
      {
        int[] eid = {-1, RightSide.Edges[counter[1]]};
        int[] fi = {-1, RightSide.Faces[counter[1]]};
        int[] tvi0 = {-1, RightSide.TopVertices[counter[1]]};
        int[] tvi1 = {-1, RightSide.TopVertices[counter[1] + 1]};
        
        int[] vi0 = new int[] {vi[0], Utilities.VertexIndex(_meshIn, fi[1], tvi0[1])};
        vi[0] = vi[0];
        vi[1] = Utilities.VertexIndex(_meshIn, fi[1], tvi1[1]);

        // Here the right face decides winding, because no left face takes part in these steps.
        flip = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), fi[1], tvi0[1], eid[1]);

        var tri = new MeshFace(vi0[1], vi[1], vi[0], vi0[0]);

        for (var i = 0; i < 4; i++)
        {
          var vertexOutId = tri[i];
          int newVertexOutId;
          if (!vertexMapInToOut.TryGetValue(vertexOutId, out newVertexOutId))
          {
            newVertexOutId = Utilities.AddNewMeshVertex(_meshIn, meshOut, vertexOutId);
            vertexMapInToOut.Add(vertexOutId, newVertexOutId);
          }
          tri[i] = newVertexOutId;
        }

        var outIdx = Utilities.AddFace(meshOut.Faces, tri, flip);
        faceMap.MapInToOut(fi[1], outIdx);
        counter[1]++;
      }
      return true;
    }
  }
}
