using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
  /// <summary>
  /// Groups the faces around one topology vertex into connected sets and lists its naked and
  /// non-manifold edges; results are computed lazily and cached on first use.
  /// </summary>
  class VertexNeighborhood
  {
    readonly IGeometry _mesh;
    readonly int _tvi;

    List<FaceGroup> _faceGroups;
    List<int> _nonManifoldEdges;
    List<int> _nakedEdges;
    int _edgeCount;

    public VertexNeighborhood(IGeometry mesh, int tvi)
    {
      _mesh = mesh;
      _tvi = tvi;

      // Null lists mark the cache as not yet built; Initialize fills all three together.
      _faceGroups = null;
      _nonManifoldEdges = null;
      _nakedEdges = null;
      _edgeCount = 0;
    }

    /// <summary>
    /// Compute splitted face groups around a vertex.
    /// Face sub-groups are split according to a list of given edges.
    /// </summary>
    /// <param name="splittingEdgeIndices">
    /// A list of edge indices for face sub-group splitting.
    /// </param>
    /// <returns>
    /// A list of contiguous splitted face groups in the retained order.
    /// </returns>
    public List<FaceGroup> SplittedFaceGroups(IList<int> splittingEdgeIndices)
    {
      var splittedFaceGroups = new List<FaceGroup>();

      // Ensures the cached edge data exists, though the split result below is built independently
      // of it.
      Initialize();

      var connections = new GroupTool();

      // Pre-fill the connection map with every face as its own pair so that
      // even faces touching the vertex across only a *splitting* edge still
      // show up as separate groups.
      foreach (var fi in _mesh.TopologyVertices.ConnectedFaces(_tvi))
        connections.AddConnection(fi, fi);

      // Then record chain-links across the *retained* edges: consecutive
      // faces around each edge are joined into one chain.
      foreach (var ei in _mesh.TopologyVertices.ConnectedEdges(_tvi))
      {
        // An edge in the splitting list adds no link, so faces meeting only across it stay in
        // separate groups.
        if (!splittingEdgeIndices.Contains(ei))
        {
          var fis = _mesh.TopologyEdges.GetConnectedFaces(ei);
          // A non-manifold edge with three or more faces is linked as a chain, so all its faces
          // end up in one group.
          for (int j = 0; j + 1 < fis.Length; j++)
            connections.AddConnection(fis[j], fis[j + 1]);
        }
      }

      for (int i = 0; i < connections.Count; i++)
      {
        var conns = connections[i];
        // Only non-empty entries become groups; group ids are assigned sequentially from zero.
        if (conns.Count > 0) // why this happens?
          splittedFaceGroups.Add(new FaceGroup(splittedFaceGroups.Count, conns));
      }

      return splittedFaceGroups;
    }

    /// <summary>
    /// Builds all cached lists once; later calls return early because none of the lists is null any
    /// more.
    /// </summary>
    void Initialize()
    {
      if (_faceGroups == null || _nonManifoldEdges == null || _nakedEdges == null)
      {
        _faceGroups = new List<FaceGroup>();
        _nonManifoldEdges = new List<int>();
        _nakedEdges = new List<int>();

        var connections = new GroupTool();

        var edgeIndices = _mesh.TopologyVertices.ConnectedEdges(_tvi);

        foreach (var ei in edgeIndices)
        {
          var fis = _mesh.TopologyEdges.GetConnectedFaces(ei);
          // A single face on an edge makes it naked; the self-link keeps that face present as a
          // group even with no neighbor.
          if (fis.Length == 1)
          {
            connections.AddConnection(fis[0], fis[0]);
            _nakedEdges.Add(ei);
          }
          else
          {
            for (int j = 0; j + 1 < fis.Length; j++)
              connections.AddConnection(fis[j], fis[j + 1]);
            // Any edge without exactly one or two faces is recorded as non-manifold, including one
            // with zero faces.
            if (fis.Length != 2)
              _nonManifoldEdges.Add(ei);
          }
        }
        // Counts every connected edge, naked and non-manifold ones included.
        _edgeCount = edgeIndices.Length;

        for (int i = 0; i < connections.Count; i++)
        {
          var conns = connections[i];
          if (conns.Count > 0) // why this happens?
            _faceGroups.Add(new FaceGroup(_faceGroups.Count, conns));
        }
      }
    }

    /// <summary>
    /// Retrieve unique face indices into a set of sub-groups.
    /// </summary>
    public List<FaceGroup> FaceGroups
    {
      get
      {
        Initialize();
        return _faceGroups;
      }
    }

    public List<int> NonManifoldEdges
    {
      get
      {
        Initialize();
        return _nonManifoldEdges;
      }
    }

    /// <summary>
    /// exposed for top-bottom distinction on naked edge
    /// </summary>
    public List<int> NakedEdges
    {
      get
      {
        Initialize();
        return _nakedEdges;
      }
    }

    /// <summary>
    /// Retrieve edge indices around the vertex.
    /// </summary>
    public int[] Edges
    {
      // Not cached: each access queries the mesh topology again.
      get { return _mesh.TopologyVertices.ConnectedEdges(_tvi); }
    }

    /// <summary>
    /// Retrieve the number of edges connected to the vertex.
    /// </summary>
    public int EdgeCount
    {
      get
      {
        Initialize();
        return _edgeCount;
      }
    }
  }
}
