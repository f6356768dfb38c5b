using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace MeshUtilities
{
  public class NgonTool
  {
    private Mesh _mesh;

    public NgonTool(Mesh mesh)
    {
      _mesh = mesh;
    }

    /// <param name="fis">Assumes fis indices refer to a rectangular collection of faces</param>
    public bool CreateNgonFromFaces(List<int> fis, out MeshNgon ngon)
    {
      // find out edge topology
      int[] contribCount = new int[_mesh.TopologyEdges.Count];
      int[] associatedFaceIndex = new int[_mesh.TopologyEdges.Count];
      Utilities.Fill(associatedFaceIndex, -1);
      List<int> edges = new List<int>();
      foreach (int fi in fis)
      {
        int[] ei5 = _mesh.TopologyEdges.GetEdgesForFace(fi); // non-deprecated face edge function not available in Rhino5
        foreach (int ei in ei5)
        {
          if (!edges.Contains(ei))
            edges.Add(ei);
          ++contribCount[ei];
          // Any adjacent face works, since it is only used to turn a topology vertex into a mesh
          // vertex index.
          associatedFaceIndex[ei] = fi; // store just *any* of the faces
        }
      }

      // find boundary edges of this collection of faces
      List<int> boundaryEdges = new List<int>();
      // An edge used by only one face of the group lies on the group's outline.
      foreach (int ei in edges)
        if (contribCount[ei] == 1)
          boundaryEdges.Add(ei);

      // create an edge chain connecting the boundary edges
      EdgeChainCollection temporaryCollection = new EdgeChainCollection(new MeshGeometry(_mesh));
      foreach (int ei in boundaryEdges)
      {
        IndexPair vi = _mesh.TopologyEdges.GetTopologyVertices(ei);
        temporaryCollection.AddEdge(ei, vi[0], vi[1]);
      }
      EdgeChain chain = null;
      if (temporaryCollection.Count == 1)
        chain = temporaryCollection[0];
      else // find longest chain in temporaryCollection (note: cannot assume it's temporaryCollection[0] ...)
      {
        // Holes or separate pieces give several chains; only the longest becomes the ngon outline.
        chain = temporaryCollection.LongestChain();
        if (chain == null) // chains merge into loop that belongs to another chain; cannot convert collection of faces to ngon
        {
          ngon = null;
          return false;
        }
      }

      // order the chain so we can use the implicit ordering for defining the ngon boundary; this step shouldn't be needed (LongestChain should already return a sorted chain)
      if (!chain.Order(false))
      {
        ngon = null;
        return false;
      }

      // create a mesh ngon from the edge chain and the corresponding collection of faces
      List<int> boundaryVertices = new List<int>();
      foreach (EdgeChainEntry entry in chain.Entries)
      {
        int fi = associatedFaceIndex[entry.EdgeIndex];
        // Each boundary vertex is taken as a mesh vertex index from a face touching that edge,
        // which MeshNgon.Create needs.
        int vi = Utilities.VertexIndex(_mesh, fi, entry.StartVertexIndex);
        boundaryVertices.Add(vi);
      }

      ngon = MeshNgon.Create(boundaryVertices, fis);
      return ngon != null;
    }

    /// <summary>
    /// Groups target faces across edges allowed inside ngons, then adds one ngon per group. Failed
    /// groups only give a warning and the method still returns true.
    /// </summary>
    private bool DoNgons(Mesh sourceMesh, NgonImportEdgeToolBase ngonEdgeTool, out string error, out string warning)
    {
      // this set is used to avoid checking faces for adjacency more than once
      bool[] inspectedIfBoundaryEdge = new bool[_mesh.TopologyEdges.Count];
      List<int> facesInNgon = new List<int>(); // face indices for all faces that belong to a matching ngon
      GroupTool groupTool = new GroupTool(); // stores connected groups of faces

      // loop through all the quads
      for (int fi = 0; fi < _mesh.Faces.Count; ++fi)
      {
        int[] ei = _mesh.TopologyEdges.GetEdgesForFace(fi);
        foreach (int edgeIndex in ei)
        {
          if (!inspectedIfBoundaryEdge[edgeIndex])
          {
            int[] otherFaceIndices = Utilities.OtherConnectedFaces(new MeshGeometry(_mesh), edgeIndex, fi);
            if (ngonEdgeTool.CanBeInternalNgonEdge(edgeIndex))
            {
              // An internal edge must have exactly one other face.
              if (otherFaceIndices.Length != 1)
              {
                error = "Internal error in DoNgons: non-manifold or naked edges should not be allowed as internal ngon edges";
                warning = null;
                return false;
              }
              {
                List<int> groupA = groupTool.FindGroup(fi);
                List<int> groupB = groupTool.FindGroup(otherFaceIndices[0]);
                if (groupA == null && groupB == null)
                {
                  groupTool.AddConnection(fi, otherFaceIndices[0]);
                }
                else if (groupB == null)
                {
                  if (ngonEdgeTool.FaceCanBeAddedToNgon(otherFaceIndices[0], groupA))
                    groupTool.AddConnection(fi, otherFaceIndices[0]);
                }
                else if (groupA == null)
                {
                  if (ngonEdgeTool.FaceCanBeAddedToNgon(fi, groupB))
                    groupTool.AddConnection(fi, otherFaceIndices[0]);
                }
                else
                {
                  // Both groups exist only if groupA and groupB are both non-null; earlier
                  // branches handle the cases where either one is null. Faces already in one group
                  // are connected already.
                  if (groupA != groupB && ngonEdgeTool.NgonsCanBeCombined(groupA, groupB))
                    groupTool.AddConnection(fi, otherFaceIndices[0]);
                }

                // This list is filled but never read here.
                facesInNgon.Add(otherFaceIndices[0]);
              }
            }
            inspectedIfBoundaryEdge[edgeIndex] = true;
          }
        }
      }

      // construct ngons based on groupTool
      int creationErrors = 0;
      for (int i = 0; i < groupTool.Count; ++i)
      {
        List<int> group = groupTool[i];
        MeshNgon ngon;
        if (CreateNgonFromFaces(group, out ngon))
          _mesh.Ngons.AddNgon(ngon);
        else
          ++creationErrors;
      }

      // done
      error = "";
      warning = ((creationErrors != 0) ? string.Format("Internal error in DoNgons: creation of {0} ngon(s) failed", creationErrors) : null);
      return true;
    }

    public bool DoNgons(Mesh sourceMesh, List<int> targetToSourceFaceMap, List<int> forcedTargetNgonBoundaryEdges, out string error, out string warning)
    {
      BasicNgonImportTool ngonEdgeTool = new BasicNgonImportTool(sourceMesh, _mesh, targetToSourceFaceMap, forcedTargetNgonBoundaryEdges);
      return DoNgons(sourceMesh, ngonEdgeTool, out error, out warning);
    }

    public bool DoNgons(Mesh sourceMesh, Dictionary<int, List<int>> targetToSourceFaceMap, List<int> forcedTargetNgonBoundaryEdges, out string error, out string warning)
    {
      // Advanced import is always called with overlap matching, not full match.
      AdvancedNgonImportTool ngonEdgeTool = new AdvancedNgonImportTool(sourceMesh, _mesh, targetToSourceFaceMap, forcedTargetNgonBoundaryEdges, false);
      return DoNgons(sourceMesh, ngonEdgeTool, out error, out warning);
    }
  }
}
