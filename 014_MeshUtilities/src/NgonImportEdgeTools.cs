namespace MeshUtilities
{
  using System.Collections.Generic;
  using System.Linq;
  using Rhino;
  using Rhino.DocObjects;
  using Rhino.Geometry;
  using Rhino.Input;
  using Rhino.Input.Custom;

  /// <summary>
  /// Decides which target mesh edges must stay ngon boundaries when ngons are carried over from a
  /// source mesh; subclasses set the flags.
  /// </summary>
  abstract class NgonImportEdgeToolBase
  {
    protected Mesh _sourceMesh;
    protected Mesh _targetMesh;
    protected List<int> _forcedTargetNgonBoundaryEdges;
    protected int[] _sourceFaceNgonIndex;
    private bool[] _targetNgonBoundaryEdge;

    //
    // Abstract methods
    //

    protected abstract void GenerateTargetNgonBoundaryEdgeFlags();

    //
    // Setup
    //

    public NgonImportEdgeToolBase(Mesh sourceMesh, Mesh targetMesh, List<int> forcedTargetNgonBoundaryEdges)
    {
      _sourceMesh = sourceMesh;
      _targetMesh = targetMesh;
      _forcedTargetNgonBoundaryEdges = forcedTargetNgonBoundaryEdges;

      // Flags are built lazily on first access, so subclass fields set after the base constructor
      // are ready by then.
      _targetNgonBoundaryEdge = null; // triggers (re)generation of boundary edge flags

      CreateSourceMeshFaceNgonMap();
    }

    public bool[] TargetNgonBoundaryEdge
    {
      get
      {
        if (_targetNgonBoundaryEdge == null)
        {
          // The array is assigned before generation because the subclasses write through this
          // property, which would otherwise recurse.
          _targetNgonBoundaryEdge = new bool[_targetMesh.TopologyEdges.Count];
          GenerateTargetNgonBoundaryEdgeFlags();
        }
        return _targetNgonBoundaryEdge;
      }
    }

    /// <summary>Creates a map where _sourceFaceNgonIndex[sourceFaceIndex] returns the index of the ngon to which the source mesh face belongs, or -1 if it doesn't belong to any.</summary> 
    private void CreateSourceMeshFaceNgonMap()
    {
      // create _sourceFaceNgonIndex
      _sourceFaceNgonIndex = new int[_sourceMesh.Faces.Count];
      // Faces outside every ngon keep -1.
      Utilities.Fill(_sourceFaceNgonIndex, -1);
      for (int sni = 0; sni < _sourceMesh.Ngons.Count; ++sni)
      {
        MeshNgon ngon = _sourceMesh.Ngons[sni];
        foreach (uint fi in ngon.FaceIndexList())
        {
          // A face index past the source face count throws rather than corrupting the map.
          if (fi < 0 || fi >= _sourceFaceNgonIndex.Length)
            throw new System.Exception("NgonImportEdgeToolBase encountered invalid face index in source mesh ngon");
          // If a face is listed by several ngons, the last ngon wins.
          _sourceFaceNgonIndex[fi] = sni;
        }
      }
    }

    //
    // Utility methods
    //

    public bool IsTargetNgonBoundaryEdge(int targetEdgeIndex)
    {
      return TargetNgonBoundaryEdge[targetEdgeIndex];
    }

    public bool FacesCanBeInSameNgon(int fiA, int fiB)
    {
      // A face is always compatible with itself, even if its edges are boundaries.
      if (fiA == fiB)
        return true;

      // compute shared edges
      int[] targetEdgesA = _targetMesh.TopologyEdges.GetEdgesForFace(fiA);
      int[] targetEdgesB = _targetMesh.TopologyEdges.GetEdgesForFace(fiB);
      // Two faces conflict only when they share an edge flagged as a boundary; faces that share no
      // edge are always compatible.
      foreach (int targetEdgeA in targetEdgesA)
        foreach (int targetEdgeB in targetEdgesB)
          if (targetEdgeA == targetEdgeB && TargetNgonBoundaryEdge[targetEdgeA])
            return false;

      return true;
    }

    public bool CanBeInternalNgonEdge(int ei)
    {
      return !TargetNgonBoundaryEdge[ei];
    }

    /// <summary>
    /// An empty group accepts any face.
    /// </summary>
    public bool FaceCanBeAddedToNgon(int fiA, List<int> fisB)
    {
      foreach (int fiB in fisB)
        if (!FacesCanBeInSameNgon(fiA, fiB))
          return false;
      return true;
    }

    /// <summary>
    /// Every face of one group must be compatible with every face of the other, so cost grows with
    /// the product of sizes.
    /// </summary>
    public bool NgonsCanBeCombined(List<int> fisA, List<int> fisB)
    {
      foreach (int fiA in fisA)
        if (!FaceCanBeAddedToNgon(fiA, fisB))
          return false;
      return true;
    }
  }

  /// <summary>
  /// Uses a one-to-one map from target face to source face, with -1 marking faces that have no
  /// source.
  /// </summary>
  internal class BasicNgonImportTool : NgonImportEdgeToolBase
  {
    private List<int> _targetToSourceFaceMap; // maps targetmesh face index to ngon membership

    public BasicNgonImportTool(Mesh sourceMesh, Mesh targetMesh, List<int> targetToSourceFaceMap, List<int> forcedTargetNgonBoundaryEdges)
      : base(sourceMesh, targetMesh, forcedTargetNgonBoundaryEdges)
    {
      _targetToSourceFaceMap = targetToSourceFaceMap;
    }

    //
    // Abstract methods
    //

    protected override void GenerateTargetNgonBoundaryEdgeFlags()
    {
      // initialize from _forcedTargetNgonBoundaryEdges
      foreach (int tei in _forcedTargetNgonBoundaryEdges)
        TargetNgonBoundaryEdge[tei] = true;

      // check for defective/naked/non-manifold edges, or edges at ngon/non-ngon and ngon/ngon boundaries - they all must be marked as boundaries
      for (int ei = 0; ei < _targetMesh.TopologyEdges.Count; ++ei)
      {
        if (TargetNgonBoundaryEdge[ei])
          continue; // this edge is already known as a boundary; nothing to do

        // get connected faces and topological vertices for this edge, in topological order
        int[] fis = _targetMesh.TopologyEdges.GetConnectedFaces(ei);
        // Naked edges have one face and non-manifold edges more than two; neither may be inside an
        // ngon.
        if (fis.Length != 2)
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is defective/naked/non-manifold; only allow use as an ngon boundary
          continue;
        }
        else // with exactly two connected faces, the edge should be manifold
        {
          IndexPair viPair = _targetMesh.TopologyEdges.GetTopologyVertices(ei);
          IndexPair vi0 = Utilities.VertexIndices(_targetMesh, fis[0], viPair[0], viPair[1]);
          IndexPair vi1 = Utilities.VertexIndices(_targetMesh, fis[1], viPair[0], viPair[1]);
          // Both faces must see the edge's two vertices at the same mesh vertex indices; a split
          // in the vertex indices counts as a boundary.
          if (vi0[0] != vi1[0] || vi0[1] != vi1[1])
          {
            TargetNgonBoundaryEdge[ei] = true; // edge is defective/naked/non-manifold; only allow use as an ngon boundary
            continue;
          }
        }

        // Gets source face indices, not ngon indices; these are then looked up in the source ngon
        // map.
        int[] nis = new int[] { _targetToSourceFaceMap[fis[0]], _targetToSourceFaceMap[fis[1]] };
        if (nis[0] == -1 || nis[1] == -1)
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is at a surgically modified area and should not be allowed as a regular internal ngon edge
        }
        else if (_sourceFaceNgonIndex[nis[0]] == -1 && _sourceFaceNgonIndex[nis[0]] == -1)
        {
          // neither face belongs to a ngon; if both faces don't come from the same quad, this edge should be flagged as a tri/quad boundary edge
          if (nis[0] != nis[1])
            TargetNgonBoundaryEdge[ei] = true;
        }
        else // at least one quad does belong to a ngon; if the faces don't belong to the same ngon, this edge should be flagged as a ngon/ngon or tri/ngon or quad/ngon boundary edge
        {
          // Two faces in the same ngon give an internal edge; different ngons, or an ngon next to
          // a plain face, give a boundary.
          if (_sourceFaceNgonIndex[nis[0]] != _sourceFaceNgonIndex[nis[1]])
            TargetNgonBoundaryEdge[ei] = true;
        }
      }
    }
  }

  /// <summary>
  /// Uses a target face to list of candidate source faces map, for cases where one target face may
  /// match several source faces.
  /// </summary>
  class AdvancedNgonImportTool : NgonImportEdgeToolBase
  {
    private Dictionary<int, List<int>> _targetToSourceFaceMap; // maps targetmesh face index to list of pot. ngon membership
    /// <summary>
    /// With full match the candidate ngon sets must be equal; otherwise a shared element is enough.
    /// </summary>
    private bool _requireFullMatch; // if true, requires full match of two pot. membership maps for an "internal edge" to be defined, otherwise requires overlap

    public AdvancedNgonImportTool(Mesh sourceMesh, Mesh targetMesh, Dictionary<int, List<int>> targetToSourceFaceMap, List<int> forcedTargetNgonBoundaryEdges, bool requireFullMatch = false)
      : base(sourceMesh, targetMesh, forcedTargetNgonBoundaryEdges)
    {
      _targetToSourceFaceMap = targetToSourceFaceMap;
      _requireFullMatch = requireFullMatch;
    }

    //
    // Abstract methods
    //

    protected override void GenerateTargetNgonBoundaryEdgeFlags()
    {
      // initialize from _forcedTargetNgonBoundaryEdges
      foreach (int tei in _forcedTargetNgonBoundaryEdges)
        TargetNgonBoundaryEdge[tei] = true;

      for (int ei = 0; ei < _targetMesh.TopologyEdges.Count; ++ei)
      {
        if (TargetNgonBoundaryEdge[ei])
          continue; // this edge is already known as a boundary; nothing to do

        // get connected faces and topological vertices for this edge, in topological order
        int[] fis = _targetMesh.TopologyEdges.GetConnectedFaces(ei);
        if (fis.Length != 2)
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is defective/naked/non-manifold; only allow use as an ngon boundary
          continue;
        }
        else // with exactly two connected faces, the edge should be manifold
        {
          IndexPair viPair = _targetMesh.TopologyEdges.GetTopologyVertices(ei);
          IndexPair vi0 = Utilities.VertexIndices(_targetMesh, fis[0], viPair[0], viPair[1]);
          IndexPair vi1 = Utilities.VertexIndices(_targetMesh, fis[1], viPair[0], viPair[1]);
          if (vi0[0] != vi1[0] || vi0[1] != vi1[1])
          {
            TargetNgonBoundaryEdge[ei] = true; // edge is defective/naked/non-manifold; only allow use as an ngon boundary
            continue;
          }
        }

        List<int> pot_nis0;
        // A missing, empty or negative candidate list makes the edge a boundary.
        if (!_targetToSourceFaceMap.TryGetValue(fis[0], out pot_nis0))
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is at a surgically modified area and should not be allowed as a regular internal ngon edge
          continue;
        }
        else if (pot_nis0.Count == 0)
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is at a surgically modified area and should not be allowed as a regular internal ngon edge
          continue;
        }
        else if (pot_nis0.Exists(x => x < 0))
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is at a surgically modified area and should not be allowed as a regular internal ngon edge
          continue;
        }

        List<int> pot_nis1;
        if (!_targetToSourceFaceMap.TryGetValue(fis[1], out pot_nis1))
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is at a surgically modified area and should not be allowed as a regular internal ngon edge
          continue;
        }
        else if (pot_nis1.Count == 0)
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is at a surgically modified area and should not be allowed as a regular internal ngon edge
          continue;
        }
        else if (pot_nis1.Exists(x => x < 0))
        {
          TargetNgonBoundaryEdge[ei] = true; // edge is at a surgically modified area and should not be allowed as a regular internal ngon edge
          continue;
        }

        // the source face indices do not uniquely determine ngon memberships; we need to determine potential ngon memberships dynamically
        // for this edge to be considered an internal ngon edge, we require full match or overlap of the potential ngon index sets:

        // create a set of potential source ngon indices for each potential source face index
        HashSet<int> pot_ns0 = new HashSet<int>(); // potential source ngon indices corresponding to the first target mesh face
        foreach (int nj in pot_nis0)
          pot_ns0.Add(_sourceFaceNgonIndex[nj]);
        HashSet<int> pot_ns1 = new HashSet<int>(); // potential source ngon indices corresponding to the second target mesh face
        foreach (int nj in pot_nis1)
          pot_ns1.Add(_sourceFaceNgonIndex[nj]);

        // determine if two target quads can share a ngon using the sets pot_ns0 and pot_ns1 of potential source ngon indices corresponding to each of the faces
        // the symbol -1 in pot_ns0 and pot_ns1 indicates that the target quad has no exactly matching source quad in any of the ngons that the source and target mesh contain - it's a special quad

        // determine if only quad (not ngon) matches are possible 
        bool pot_ns0_only_contains_unknowns = pot_ns0.Contains(-1);
        // True when the set has an entry other than -1.
        bool pot_ns0_contains_ngons = pot_ns0.Count > (pot_ns0_only_contains_unknowns ? 1 : 0);
        // True only for the set {-1}, meaning no candidate face lies in any ngon.
        bool pot_ns0_can_only_be_unknown = pot_ns0_only_contains_unknowns && !pot_ns0_contains_ngons;
        bool pot_ns1_only_contains_unknowns = pot_ns1.Contains(-1);
        bool pot_ns1_contains_ngons = pot_ns1.Count > (pot_ns1_only_contains_unknowns ? 1 : 0);
        bool pot_ns1_can_only_be_unknown = pot_ns1_only_contains_unknowns && !pot_ns1_contains_ngons;

        // logic:
        // if both faces can only be unknown, the potential source face sets are compared instead of the ngon sets
        if (pot_ns0_can_only_be_unknown && pot_ns1_can_only_be_unknown) 
        {
          // Compares candidate face sets, because comparing two {-1} ngon sets would always match.
          // For example {3,4} and {4,5} overlap but are not equal.
          if (_requireFullMatch)
          {
            HashSet<int> pot_nis0_set = new HashSet<int>(pot_nis0);
            HashSet<int> pot_nis1_set = new HashSet<int>(pot_nis1);
            if (!pot_nis0_set.SetEquals(pot_nis1_set))
              TargetNgonBoundaryEdge[ei] = true;
          }
          else
          {
            HashSet<int> pot_nis0_set = new HashSet<int>(pot_nis0);
            HashSet<int> pot_nis1_set = new HashSet<int>(pot_nis1);
            if (!pot_nis0_set.Overlaps(pot_nis1_set))
              TargetNgonBoundaryEdge[ei] = true;
          }
        }
        // otherwise the potential ngon index sets are compared, using SetEquals (for strict compatibility) or Overlaps (for partial compatibility)
        else 
        {
          if (_requireFullMatch)
          {
            if (!pot_ns0.SetEquals(pot_ns1))
              TargetNgonBoundaryEdge[ei] = true;
          }
          else
          {
            if (!pot_ns0.Overlaps(pot_ns1))
              TargetNgonBoundaryEdge[ei] = true;
          }
        }
      }
    }
  }
}
