/*
 * Dissolves selected interior mesh edges by building a new mesh in which the faces around each
 * dissolved edge chain are replaced by new faces. CheckInputs can vet a selection first: two faces
 * per edge, no non-manifold edges or split face groups at the endpoints, unbranched chains, and
 * naked boundaries touched only at chain ends. Run does not call it. Run fills face, edge and
 * top-vertex tag dictionaries plus per-vertex Advisor associations, copies every face that needs
 * no handling, then runs fixed passes: chain ends on naked boundaries, face pairs across a
 * dissolving edge, vertices with two dissolving edges, interior chain ends, and leftover regions.
 * The passes share vertexMapInToOut and faceMap and set IsHandled on the faces they replace, which
 * later passes test; ngons are then rebuilt through the maps and face normals recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;

namespace MeshUtilities
{
  /// <summary>
  /// Holds one input mesh and one edge selection; CheckInputs and Run both read these two fields,
  /// and Run writes its result into a separately created mesh.
  /// </summary>
  class EdgeDissolver
  {
    /// <summary>
    /// Every face, vertex, edge and top-vertex index used in this class refers to this mesh until
    /// it is translated through vertexMapInToOut or faceMap in Run.
    /// </summary>
    private Mesh _meshIn;
    /// <summary>
    /// Topology edge indices, enumerated several times in CheckInputs and again in Run, so a lazily
    /// evaluated sequence is evaluated anew on each pass.
    /// </summary>
    private IEnumerable<int> _edgeIds;

    /// <summary>
    /// Averages the normals of all mesh vertices that share the topology vertex, then moves the
    /// vertex point along that direction; e.g. normals (0,0,1) and (1,0,0) sum to (1,0,1), unitize
    /// to about (0.707,0,0.707), and an offset of 2 moves the point by about (1.414,0,1.414).
    /// </summary>
    private Point3d OffsetTopVertexPoint(int tvid, double offset)
    {
      Point3d pt0 = Utilities.TopVertexPoint(_meshIn, tvid);
      Vector3d sum = Vector3d.Zero;
      foreach (int vid in _meshIn.TopologyVertices.MeshVertexIndices(tvid))
      {
        // Normals are indexed by mesh vertex index, which is valid only when the normal list has
        // one entry per vertex; otherwise no normal is added to the sum.
        if (_meshIn.Normals != null && _meshIn.Normals.Count == _meshIn.Vertices.Count)
        {
          sum += _meshIn.Normals[vid];
        }
      }
      sum.Unitize();
      return pt0 + sum * offset;
    }

    /// <summary>
    /// Builds a line between the two end top vertices of the edge, each moved by the same offset
    /// along its averaged vertex normal.
    /// </summary>
    private Line OffsetEdgeLine(int eid, double offset)
    {
      IndexPair ne = _meshIn.TopologyEdges.GetTopologyVertices(eid);
      return new Line(OffsetTopVertexPoint(ne[0], offset), OffsetTopVertexPoint(ne[1], offset));
    }

    /// <summary>
    /// Moves the face center along the normal that Utilities.FaceNormal returns for the face,
    /// scaled by offset.
    /// </summary>
    private Point3d OffsetFaceCenter(int fid, double offset)
    {
      Point3d fc = _meshIn.Faces.GetFaceCenter(fid);
      Vector3d n = Utilities.FaceNormal(_meshIn, fid, true);
      Point3d rc = fc + n * offset;
      return rc;
    }

    /// <summary>
    /// Only stores the references; nothing is validated or copied, so later changes to the edge
    /// collection are seen by CheckInputs and Run.
    /// </summary>
    public EdgeDissolver(Mesh meshIn, IEnumerable<int> edgeIds)
    {
      _meshIn = meshIn;
      _edgeIds = edgeIds;
    }

    /// <summary>
    /// Tests the rules in a fixed order and returns false with the message of the first rule that
    /// fails; on success the message is empty.
    /// </summary>
    public bool CheckInputs(out string sProblemOut)
    {
      // all edges are manifold
      foreach (int edgeId in _edgeIds)
      {
        // Exactly two faces are required, so naked edges (one face) and non-manifold edges (three
        // or more) are both rejected.
        if (_meshIn.TopologyEdges.GetConnectedFaces(edgeId).Length !=2)
        {
          sProblemOut = @"Selected edges need to be manifold and non-naked";
          return false;
        }
      }
      // all top vertices connected to non-manifold edges are not connected to 
      // selected edges
      foreach (int edgeId in _edgeIds)
      {
        // Both end top vertices of each selected edge are examined, so a vertex shared by two
        // selected edges is checked twice.
        foreach (int tvid in _meshIn.TopologyEdges.GetTopologyVertices(edgeId))
        {
          VertexNeighborhood vn = new VertexNeighborhood(new MeshGeometry(_meshIn), tvid);
          if (vn.NonManifoldEdges.Count > 0)
          {
            sProblemOut = @"Selected edges can't be connected to non-manifold edges.";
            return false;
          }
          // More than one face group around the vertex means its faces do not form one connected
          // patch, which is rejected.
          if (vn.FaceGroups.Count > 1)
          {
            sProblemOut = @"Vertices on edges can't be connected to other mesh boundaries or patches.";
            return false;
          }
        }        
      }
      // edges form open or closed chains
      EdgeChainCollection ecc = new EdgeChainCollection(new MeshGeometry(_meshIn));
      // All selected edges go into one collection so OrderAll can link them into chains through
      // shared vertices.
      foreach (int edgeId in _edgeIds)
      {
        ecc.AddEdge(edgeId);
      }
      // OrderAll failing is reported as a branch, i.e. a vertex where the selected edges cannot be
      // ordered into simple chains.
      if (false == ecc.OrderAll(false))
      {
        sProblemOut = @"Selected edges must form chains without branches";
        return false;
      }
      // all top vertices on naked edges are on chain ends

      for (int chainIndex=0; chainIndex < ecc.Count; chainIndex++ )
      {
        EdgeChain ec = ecc[chainIndex];
        for (int i = 0; i < ec.VertexCount; i++)
        {          
          // On a closed chain every vertex is tested; on an open chain only the interior ones,
          // e.g. with 4 vertices only indices 1 and 2, so the two ends may lie on a naked
          // boundary.
          if (ec.IsClosed || ((i != 0) && (i != (ec.VertexCount - 1))))
          {
            int tvi = ec.TopVertexIndex(i);
            if (Utilities.IsTopVertexConnectedToNakedEdges(_meshIn, tvi))
            {
              sProblemOut = @"Only edge chain ends can be connected to vertices on naked edges";
              return false;
            }
          }
        }
      }

      // An empty message together with true signals that every rule passed.
      sProblemOut = "";
      return true;
    }

    /// <summary>
    /// Copies an input vertex into targetMesh the first time it is requested and records the index
    /// pair; every later request for the same input vertex returns the recorded index, so faces
    /// that shared a vertex in the input still share it in the output.
    /// </summary>
    protected int AddMeshVertex(Mesh targetMesh, int vidIn, Dictionary<int, int> vertexMapInToOut)
    {
      int vidOut;
      if (!vertexMapInToOut.TryGetValue(vidIn, out vidOut))
      {
        vidOut = Utilities.AddNewMeshVertex(_meshIn, targetMesh, vidIn);
        vertexMapInToOut.Add(vidIn, vidOut);
      }
      return vidOut;
    }

    /// <summary>
    /// Builds meshOut in two steps: tagging the input, then rebuilding. The only return is true;
    /// the consistency checks in the naked-end pass throw instead of returning false.
    /// </summary>
    public bool Run(out Mesh meshOut)
    {
      // Run does not call CheckInputs, so an unvetted selection reaches the tagging below
      // unchanged.
      IEnumerable<int> allEdgeIds = _edgeIds;

      // The three tag dictionaries are keyed by input face, edge and top-vertex index; Get is
      // called for ids that have no earlier access, while TryGetValue is used where an id may have
      // no entry.
      FaceTagDictionary faceTags = new FaceTagDictionary(_meshIn);
      EdgeTagDictionary edgeTags = new EdgeTagDictionary(_meshIn);
      TopVertexTagDictionary vertexTags = new TopVertexTagDictionary(_meshIn);

      // Step 1/2: Initialize and gather base data

      foreach (int edgeId in allEdgeIds)
      {
        // Edges that do not have exactly two faces are skipped and get no dissolving tag.
        int[] connectedFaceIds = _meshIn.TopologyEdges.GetConnectedFaces(edgeId);
        if (connectedFaceIds.Length == 2)
        {
          // Marks the edge itself, both its faces and both its end vertices; every face around
          // either end vertex is flagged NeedsHandling, which keeps it out of the plain copy in
          // step 2.
          edgeTags.Get(edgeId).SetDissolving();
          foreach (int fid in connectedFaceIds)
          {
            faceTags.Get(fid).ConnectWithDissolvingEdge(edgeId);
          }
          IndexPair tvids = _meshIn.TopologyEdges.GetTopologyVertices(edgeId);
          foreach (int tvid in tvids)
          {
            TopVertexTag topVertexTag = vertexTags.Get(tvid);
            topVertexTag.ConnectWithDissolvingEdge(edgeId);
            topVertexTag.SetDissolving();
            // On a regular quad grid, dissolving one interior edge flags 4 + 4 - 2 = 6 faces,
            // because the two faces along the edge surround both of its ends.
            foreach (int cfid in _meshIn.TopologyVertices.ConnectedFaces(tvid))
            {
              faceTags.Get(cfid).NeedsHandling = true;
            }
          }
        }
      }

      // Walks each tagged face's edges as a cycle, pairing edge i with edge (i+1) mod n; for a
      // quad, edge 3 pairs with edge 0, so both neighbours of a dissolving edge within the face
      // record it.
      foreach (FaceTag faceTag in faceTags.Values)
      {
        int[] edgeIds = _meshIn.TopologyEdges.GetEdgesForFace(faceTag.Id);
        for (int i = 0; i < edgeIds.Length; i++)
        {
          int[] pairOfEdgeIds = new int[] { edgeIds[i], edgeIds[(i + 1) % edgeIds.Length] };
          EdgeTag[] pairOfEdgeTags = new EdgeTag[] { edgeTags.Get(pairOfEdgeIds[0]), edgeTags.Get(pairOfEdgeIds[1]) };
          if (pairOfEdgeTags[0].IsDissolving)
          {
            // Example: in a quad whose edge 0 dissolves, the pairs (0,1) and (3,0) make edges 1
            // and 3 record edge 0.
            pairOfEdgeTags[1].ConnectWithDissolvingEdge(pairOfEdgeIds[0]);
          }
          if (pairOfEdgeTags[1].IsDissolving)
          {
            pairOfEdgeTags[0].ConnectWithDissolvingEdge(pairOfEdgeIds[1]);
          }
        }
      }

      // For each vertex on a dissolving edge, looks at the non-dissolving edges leaving it and
      // decides whether such an edge can be faded with its faces.
      foreach (TopVertexTag vertexTag in vertexTags.Values)
      {
        if (vertexTag.ConnectedDissolvingEdges.Count > 0)
        {
          // vertex is connected to at least one dissolving edge
          // check for other edges 
          foreach (int eid in _meshIn.TopologyVertices.ConnectedEdges(vertexTag.Id))
          {
            EdgeTag edgeTag = edgeTags.Get(eid);
            if (false == edgeTag.IsDissolving)
            {
              // Counts the edge's endpoints that touch a dissolving edge; a count of 1 means the
              // edge leaves the chain rather than bridging two chain vertices.
              int dissolvingVertexCount = 0;
              foreach (int vid in _meshIn.TopologyEdges.GetTopologyVertices(edgeTag.Id))
              {
                TopVertexTag tvt;
                if (vertexTags.TryGetValue(vid, out tvt))
                {
                  if (tvt.ConnectedDissolvingEdges.Count > 0)
                  {
                    dissolvingVertexCount++;
                  }
                }
              }
              if (dissolvingVertexCount == 1)
              {
                // edgeTag is connecting to vertex with several dissolving edge, but it is not dissolving
                // check if connected faces will fade
                bool hasNonFadableFace = false;
                // A face with no tag counts as non-fadable, so an edge reaching untagged faces
                // keeps its state.
                bool hasFadableFace = false;
                foreach (int fid in _meshIn.TopologyEdges.GetConnectedFaces(edgeTag.Id))
                {
                  FaceTag ft;
                  if (faceTags.TryGetValue(fid, out ft))
                  {
                    if (ft.IsFadable)
                    {
                      hasFadableFace = true;
                    }
                    else
                    {
                      hasNonFadableFace = true;
                    }
                  }
                  else
                  {
                    hasNonFadableFace = true;
                  }
                }
                // Fadable only when at least one connected face is fadable and none is non-fadable
                // or untagged.
                if (hasFadableFace && !hasNonFadableFace)
                {
                  edgeTag.SetFadable();
                }
              }
            }
          }
        }
      }
      

      //set associations for dissolving edges
      foreach (EdgeTag dissolvingEdgeTag in edgeTags.Values.Where(t => t.IsDissolving))
      {
        // For each dissolving edge, gives the Advisor at each end the two vertices that lie across
        // from it on either side; e.g. edge A-B between faces (A,B,C,D) and (B,A,F,E): at A the
        // other edges are D-A and A-F, so A's Advisor associates D with F, and B's associates C
        // with E.
        int dissolvingEdgeId = dissolvingEdgeTag.Id;
        int[] otherFaceIds = _meshIn.TopologyEdges.GetConnectedFaces(dissolvingEdgeId);
        if (otherFaceIds.Length == 2)
        {
          // only associate non-naked dissolving edges
          IndexPair dissolvingTvts = _meshIn.TopologyEdges.GetTopologyVertices(dissolvingEdgeId);
          // Order of the four entries: end 0 in face 0, end 0 in face 1, end 1 in face 0, end 1 in
          // face 1; the arrays that follow keep this order.
          int[] otherEdgeIds = new int[] { Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[0], otherFaceIds[0], dissolvingEdgeId),
                                         Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[0], otherFaceIds[1], dissolvingEdgeId),
                                         Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[1], otherFaceIds[0], dissolvingEdgeId),
                                         Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[1], otherFaceIds[1], dissolvingEdgeId)};
          int[] otherEdge1TvtIds = new int[] { Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[0], dissolvingTvts[0]), 
                                             Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[1], dissolvingTvts[0])};           
          int[] otherEdge2TvtIds = new int[] { Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[2], dissolvingTvts[1]), 
                                               Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[3], dissolvingTvts[1])};
          // VertexIndex resolves each top vertex to the mesh vertex that the given face uses, so
          // unwelded corners pick the copy belonging to that face.
          int[] otherEdge1VertIds = new int[] { Utilities.VertexIndex(_meshIn, otherFaceIds[0], otherEdge1TvtIds[0]), Utilities.VertexIndex(_meshIn, otherFaceIds[1], otherEdge1TvtIds[1]) };
          int[] otherEdge2VertIds = new int[] { Utilities.VertexIndex(_meshIn, otherFaceIds[0], otherEdge2TvtIds[0]), Utilities.VertexIndex(_meshIn, otherFaceIds[1], otherEdge2TvtIds[1]) };
          
          vertexTags.Get(dissolvingTvts[0]).Advisor.AssociateVertices(otherEdge1VertIds[0], otherEdge1VertIds[1]);
          vertexTags.Get(dissolvingTvts[1]).Advisor.AssociateVertices(otherEdge2VertIds[0], otherEdge2VertIds[1]);
        }
      }

      // Step 2/2: Rebuild mesh
      meshOut = new Mesh();
      // Maps input mesh vertex index to output index; filled through AddMeshVertex by every pass,
      // handed to StripTessellator, and read directly when ngons are rebuilt.
      Dictionary<int, int> vertexMapInToOut = new Dictionary<int, int>();
      // Records which output face or faces replace each input face; the ngon rebuild reads it
      // through ValueOut and ValuesOut.
      TwoWayMap faceMap = new TwoWayMap();
      // Untagged faces, and tagged faces without NeedsHandling, are copied as they are, with their
      // vertices remapped into meshOut.
      for (int fid = 0; fid < _meshIn.Faces.Count; fid++)
      {
        FaceTag faceTag;
        if (faceTags.TryGetValue(fid, out faceTag) && faceTag.NeedsHandling)
        {
          // face will get tesselated
          // this will be handled below
        }
        else
        {
          MeshFace faceIn = _meshIn.Faces[fid];
          MeshFace faceOut = new MeshFace();
          // All four corner slots are copied; for a triangle D equals C, so both map to the same
          // output vertex and the face stays a triangle.
          for (int i = 0; i < 4; i++)
          {
            int vidIn = faceIn[i];
            int vidOut = AddMeshVertex(meshOut, vidIn, vertexMapInToOut);
            faceOut[i] = vidOut;
          }
          int fidOut = meshOut.Faces.AddFace(faceOut);
          faceMap.MapInToOut(fid, fidOut);
        }
      }

      // Handles chain ends that sit on a naked boundary: a vertex with one dissolving edge whose
      // neighbourhood contains naked edges.
      foreach (TopVertexTag vertexTag in vertexTags.Values)
      {
        if (vertexTag.ConnectedDissolvingEdges.Count == 1)
        {
          VertexNeighborhood vn = new VertexNeighborhood(new MeshGeometry(_meshIn), vertexTag.Id);
          if (vn.NakedEdges.Count > 0)
          {
            int dissolvingEdgeId = vertexTag.ConnectedDissolvingEdges[0];
            EdgeTag dissolvingEdgeTag = edgeTags.Get(dissolvingEdgeId);
            // The dissolving edge must cut the faces around the vertex into exactly two groups,
            // one per side; any other count throws.
            List<FaceGroup> connectedGroups = vn.SplittedFaceGroups(vertexTag.ConnectedDissolvingEdges);
            if (connectedGroups.Count != 2)
            {
              throw new Exception("Internal error 26 in EdgeDissolver.Run");
            }
            // One fan per side around the vertex; both must be valid or the pass throws.
            MeshFaceFanTool[] fans = new MeshFaceFanTool[] { new MeshFaceFanTool(_meshIn, vertexTag.Id, connectedGroups[0]._fis), new MeshFaceFanTool(_meshIn, vertexTag.Id, connectedGroups[1]._fis) };
            if (!fans[0].IsValid || !fans[1].IsValid)
            {
              throw new Exception("Internal error 37 in EdgeDissolver.Run");
            }
            // Each fan is flipped if needed so that both end on the same outer vertex, where they
            // meet across the dissolving edge; if they still differ, or that vertex is not tagged
            // dissolving, the pass throws.
            if (!fans[0].OuterVertices.Contains(fans[1].OuterVertices.Last()))
            {
              fans[1].Flip();
            }
            if (!fans[1].OuterVertices.Contains(fans[0].OuterVertices.Last()))
            {
              fans[0].Flip();
            }
            if (fans[0].OuterVertices.Last() != fans[1].OuterVertices.Last())
            {
              throw new Exception("Internal error 45 in EdgeDissolver.Run");
            }
            if (!vertexTags.Get(fans[0].OuterVertices.Last()).IsDissolving)
            {
              throw new Exception("Internal error 51 in EdgeDissolver.Run");
            }
            // we only need to tesselate the strip, the edge tesselations was done before
            StripTessellator.StripSide[] sides = new StripTessellator.StripSide[2];
            for (int sideIndex = 0; sideIndex < 2; sideIndex++)
            {
              // A single-face side is described by the mesh and its first outer vertex alone; a
              // larger side uses its fan without the last face.
              if (connectedGroups[sideIndex]._fis.Count == 1)
              {
                sides[sideIndex] = new StripTessellator.StripSide(_meshIn, fans[sideIndex].OuterVertices[0]);
              }
              else
              {
                sides[sideIndex] = new StripTessellator.StripSide(fans[sideIndex].WithoutLastFace());
              }
            }
            StripTessellator stripTessellator = new StripTessellator(_meshIn);
            stripTessellator.LeftSide = sides[0];
            stripTessellator.RightSide = sides[1];
            stripTessellator.Advisor = vertexTag.Advisor;
            // The tessellator writes into meshOut through the shared maps; only when it reports
            // success are both groups' faces marked handled, otherwise they remain for later
            // passes.
            bool didTesselate = stripTessellator.Tessellate(meshOut, vertexMapInToOut, faceMap);
            if (didTesselate)
            {
              for (int j = 0; j < 2; j++)
              {
                foreach (int fid in connectedGroups[j]._fis)
                {
                  faceTags.Get(fid).IsHandled = true;
                }
              }              
            }
          }
        }
      }

      // Merges the two faces along a dissolving edge into one face when each of them touches only
      // this one dissolving edge.
      foreach (EdgeTag dissolvingEdgeTag in edgeTags.Values.Where(t=>t.IsDissolving))
      {
        int dissolvingEdgeId = dissolvingEdgeTag.Id;
        int[] faceIds = _meshIn.TopologyEdges.GetConnectedFaces(dissolvingEdgeId);
        if (faceIds.Length == 2 && faceTags.Get(faceIds[0]).ConnectedDissolvingEdges.Count ==1 && faceTags.Get(faceIds[1]).ConnectedDissolvingEdges.Count == 1)
        {
          // only associate non-naked dissolving edges
          IndexPair dissolvingTvts = _meshIn.TopologyEdges.GetTopologyVertices(dissolvingEdgeId);
          // other edges:
          int[] otherEdgeIds = new int[] { Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[0], faceIds[0], dissolvingEdgeId),
                                         Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[0], faceIds[1], dissolvingEdgeId),
                                         Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[1], faceIds[0], dissolvingEdgeId),
                                         Utilities.OtherConnectedEdgeIndex(_meshIn, dissolvingTvts[1], faceIds[1], dissolvingEdgeId)
          };
          // These mirror the association pass: the far vertices of the other edges at each end of
          // the dissolving edge become the corners of the merged face.
          int[] otherEdge1TvtIds = new int[] { Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[0], dissolvingTvts[0]), 
                                             Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[1], dissolvingTvts[0])};           
          int[] otherEdge2TvtIds = new int[] { Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[2], dissolvingTvts[1]), 
                                               Utilities.OtherTopVertexIndex(_meshIn, otherEdgeIds[3], dissolvingTvts[1])};
          int[] otherEdge1VertIds = new int[] { Utilities.VertexIndex(_meshIn, faceIds[0], otherEdge1TvtIds[0]), Utilities.VertexIndex(_meshIn, faceIds[1], otherEdge1TvtIds[1]) };
          int[] otherEdge2VertIds = new int[] { Utilities.VertexIndex(_meshIn, faceIds[0], otherEdge2TvtIds[0]), Utilities.VertexIndex(_meshIn, faceIds[1], otherEdge2TvtIds[1]) };          

          // check mesh winding
          bool flipFace = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), faceIds[0], dissolvingTvts[0], dissolvingEdgeId);

          MeshFace[] quadFaces = new MeshFace[] {_meshIn.Faces[faceIds[0]], _meshIn.Faces[faceIds[1]]};
          if (quadFaces[0].IsQuad && quadFaces[1].IsQuad)
          {
            // Corners run end-0 side in face 0, face 1, then end-1 side in face 1, face 0; in the
            // A-B example the merged face is D, F, E, C, and both input faces map to it.
            MeshFace quadFaceInMap = new MeshFace(otherEdge1VertIds[0], otherEdge1VertIds[1], otherEdge2VertIds[1], otherEdge2VertIds[0]);
            MeshFace quadFaceOutMap = new MeshFace();
            for (int fv = 0; fv < 4; fv++)
            {
              int fvidIn = quadFaceInMap[fv];
              int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
              quadFaceOutMap[fv] = fvidOut;
            }
            int quadFaceOutId = Utilities.AddFace(meshOut.Faces, quadFaceOutMap, flipFace);
            faceMap.MapInToOut(faceIds[0], quadFaceOutId);
            faceMap.MapInToOut(faceIds[1], quadFaceOutId);
          }
          else if (!quadFaces[0].IsTriangle || !quadFaces[1].IsTriangle)
          {
            // create and try to fix quads (may be ngons in meshIn) and add fixed face
            MeshFace meshFace = new MeshFace(otherEdge1VertIds[0], otherEdge1VertIds[1], otherEdge2VertIds[1], otherEdge2VertIds[0]);
            for (int fv = 0; fv < 4; fv++)
            {
              int fvidIn = meshFace[fv];
              int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
              meshFace[fv] = fvidOut;
            }
            bool fixFlag;
            // The candidate face goes through FixFace first and is added only when FixFace reports
            // fixFlag as false.
            Utilities.FixFace(meshOut, ref meshFace, out fixFlag);
            if (!fixFlag)
            {
              int meshFaceOutId = Utilities.AddFace(meshOut.Faces, meshFace, flipFace);
              faceMap.MapInToOut(faceIds[0], meshFaceOutId);
              faceMap.MapInToOut(faceIds[1], meshFaceOutId);
            }
          }
          // Both faces are marked handled whichever branch ran, so the passes that test IsHandled
          // leave them alone.
          faceTags.Get(faceIds[0]).IsHandled = true;
          faceTags.Get(faceIds[1]).IsHandled = true;
        }
      }

      // Handles chain vertices with two dissolving edges, using only those faces around them that
      // still need handling.
      foreach (TopVertexTag vertexTag in vertexTags.Values.Where(a=> a.IsDissolving && a.ConnectedDissolvingEdges.Count == 2))
      {
        List<int> dissolvingFaceIds = new List<int>();
        List<int> handlableFaceIds = new List<int>();
        foreach (int faceId in _meshIn.TopologyVertices.ConnectedFaces(vertexTag.Id))
        {
          if (faceTags.Get(faceId).NeedsHandling && !faceTags.Get(faceId).IsHandled)
          {
            handlableFaceIds.Add(faceId);
            // Collects the dissolving edge ids of those faces; the pass continues only when none
            // remain, i.e. the faces along the chain edges were already handled and only faces
            // touching the chain at this vertex are left.
            Utilities.AddIfNotIncluded(dissolvingFaceIds, faceTags.Get(faceId).ConnectedDissolvingEdges);
          }
        }
        if (handlableFaceIds.Count > 0 && dissolvingFaceIds.Count == 0)
        {
          // Each face is added on its own first so that isolated faces still form a group, then
          // faces sharing an edge are joined.
          GroupTool grouptool = new GroupTool();
          for (int i = 0; i < handlableFaceIds.Count; i++)
          {
            grouptool.AddConnection(handlableFaceIds[i], handlableFaceIds[i]);
            for (int j = i + 1; j < handlableFaceIds.Count; j++)
            {
              if (0 <= Utilities.ConnectingEdge(_meshIn, handlableFaceIds[i], handlableFaceIds[j]))
              {
                grouptool.AddConnection(handlableFaceIds[i], handlableFaceIds[j]);
              }
            }
          }
          // With one group, every face in it gets its corner at this vertex moved to a vertex the
          // Advisor associated with one of the face's corners.
          if (grouptool.Count == 1)
          {
            int meshVertexId = -1;
            int topVertexId = -1;
            // meshVertexId and topVertexId are declared outside this loop, so a face with no
            // association of its own keeps the value found for an earlier face of the group.
            foreach (int faceId in grouptool[0])
            {
              MeshFace meshFace = _meshIn.Faces[faceId];
              for (int i = 0; i < 4; i++)
              {
                // Prefers a mesh vertex associated directly with a corner, stopping at the first
                // corner with exactly one association; otherwise it remembers a top vertex
                // associated with that corner's top vertex.
                List<int> meshVertexIds = vertexTag.Advisor.AssociatedVertices(meshFace[i]);
                if (meshVertexIds.Count >= 1)
                {
                  meshVertexId = meshVertexIds[0];
                }
                if (meshVertexIds.Count == 1)
                {
                  break;
                }
                List<int> topVertexIds = vertexTag.Advisor.AssociatedTopVertices(_meshIn.TopologyVertices.TopologyVertexIndex(meshFace[i]));
                if (topVertexIds.Count >= 1)
                {
                  topVertexId = topVertexIds[0];
                }
              }
              // No associated mesh vertex was found, but an associated top vertex was.
              if (meshVertexId < 0 && topVertexId >= 0)
              {
                // a mesh vertex of topVertexId; like the other corners, the loop below maps it into meshOut
                meshVertexId = _meshIn.TopologyVertices.MeshVertexIndices(topVertexId)[0];
              }
              // Corners whose top vertex is this vertex get the found vertex, then all four
              // corners are remapped into meshOut; a triangle's repeated last corner is replaced
              // along with its copy.
              if (meshVertexId >= 0)
              {
                // replace top vertex with the new point and subdivide according to map
                MeshFace meshFaceWithAdditionalVertexOut = new MeshFace(meshFace[0], meshFace[1], meshFace[2], meshFace[3]);
                for (int i = 0; i < 4; i++)
                {
                  if (_meshIn.TopologyVertices.TopologyVertexIndex(meshFaceWithAdditionalVertexOut[i]) == vertexTag.Id)
                  {
                    meshFaceWithAdditionalVertexOut[i] = meshVertexId;
                  }
                }

                // add missing top vertices
                for (int fv = 0; fv < 4; fv++)
                {
                  int fvidIn = meshFaceWithAdditionalVertexOut[fv];
                  int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
                  meshFaceWithAdditionalVertexOut[fv] = fvidOut;
                }
                int meshFaceWithAdditionalVertexOutId = meshOut.Faces.AddFace(meshFaceWithAdditionalVertexOut);
                faceMap.MapInToOut(faceId, meshFaceWithAdditionalVertexOutId);
                faceTags.Get(faceId).IsHandled = true;
              }
            }
          }
          // With two groups, one fan per side is built and the sides are stitched by quads that
          // each replace one face from each fan.
          if (grouptool.Count == 2)
          {
            // Step: subdivide edges in face, then generate fan to tvt on other side, matching edges
            MeshFaceFanTool[] fans = new MeshFaceFanTool[] { new MeshFaceFanTool(_meshIn, vertexTag.Id, grouptool[0]), new MeshFaceFanTool(_meshIn, vertexTag.Id, grouptool[1]) };
            if (fans[0].IsValid && fans[1].IsValid && fans[0].VertexCount > 0 && fans[1].VertexCount > 0)
            {
              // Flips the second fan when its first outer vertex is not associated with the first
              // fan's, then requires both the first and the last outer vertices to be associated
              // before stitching.
              if (!vertexTag.Advisor.AssociatedTopVertices(fans[0].TopVertexId(0)).Contains(fans[1].TopVertexId(0)))
              {
                fans[1].Flip();
              }
              if (vertexTag.Advisor.AssociatedTopVertices(fans[0].TopVertexId(0)).Contains(fans[1].TopVertexId(0)) && vertexTag.Advisor.AssociatedTopVertices(fans[0].TopVertexId(fans[0].VertexCount - 1)).Contains(fans[1].TopVertexId(fans[1].VertexCount - 1)))
              {
                // pos holds the current outer-edge position in each fan; prevMeshV keeps the far
                // vertices of the last stitched edges for the remainder loops.
                int[] pos = new int[2];
                int[] prevMeshV = new int[] { -1, -1 };
                bool flipped = false;
                // main strip part
                while ((pos[0] < fans[0].OuterEdges.Count) && (pos[1] < fans[1].OuterEdges.Count))
                {
                  // Each step takes the next outer edge of each fan; the quad runs from fan 0's
                  // edge start, to its end, to fan 1's edge end, to fan 1's edge start.
                  int[] edgeIds = new int[] { fans[0].OuterEdges[pos[0]], fans[1].OuterEdges[pos[1]] };
                  int[] edgeFaces = new int[] { fans[0].EdgeFace(edgeIds[0]), fans[1].EdgeFace(edgeIds[1]) };
                  int[] tvtIds = new int[] { fans[0].TopVertexId(pos[0]), fans[1].TopVertexId(pos[1]) };
                  int[] nextTvtIds = new int[] { fans[0].TopVertexId(pos[0] + 1), fans[1].TopVertexId(pos[1] + 1) };
                  int[] meshIds = new int[] { Utilities.VertexIndex(_meshIn, edgeFaces[0], tvtIds[0]), Utilities.VertexIndex(_meshIn, edgeFaces[1], tvtIds[1]) };
                  prevMeshV[0] = Utilities.VertexIndex(_meshIn, edgeFaces[0], nextTvtIds[0]);
                  prevMeshV[1] = Utilities.VertexIndex(_meshIn, edgeFaces[1], nextTvtIds[1]);
                  // Orientation comes from fan 0's face along its outer edge; both input faces map
                  // to the one new quad.
                  flipped = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), edgeFaces[0], tvtIds[0], edgeIds[0]);
                  MeshFace quadFaceInMap = new MeshFace(meshIds[0], prevMeshV[0], prevMeshV[1], meshIds[1]);
                  MeshFace quadFaceOutMap = new MeshFace();
                  for (int fv = 0; fv < 4; fv++)
                  {
                    int fvidIn = quadFaceInMap[fv];
                    int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
                    quadFaceOutMap[fv] = fvidOut;
                  }
                  int quadFaceOutId = Utilities.AddFace(meshOut.Faces, quadFaceOutMap, flipped);
                  faceMap.MapInToOut(edgeFaces[0], quadFaceOutId);
                  faceMap.MapInToOut(edgeFaces[1], quadFaceOutId);
                  faceTags.Get(edgeFaces[0]).IsHandled = true;
                  faceTags.Get(edgeFaces[1]).IsHandled = true;
                  pos[0]++;
                  pos[1]++;
                }

                // strip remainders if any
                while (pos[0] < fans[0].OuterEdges.Count)
                {
                  int[] edgeIds = new int[] { fans[0].OuterEdges[pos[0]], -1 };
                  int[] edgeFaces = new int[] { fans[0].EdgeFace(edgeIds[0]), -1 };
                  int[] tvtIds = new int[] { fans[0].TopVertexId(pos[0]), -1 };
                  int[] nextTvtIds = new int[] { fans[0].TopVertexId(pos[0] + 1), -1 };
                  int[] meshIds = new int[] { Utilities.VertexIndex(_meshIn, edgeFaces[0], tvtIds[0]), prevMeshV[1] };
                  prevMeshV[0] = Utilities.VertexIndex(_meshIn, edgeFaces[0], nextTvtIds[0]);
                  prevMeshV[1] = prevMeshV[1];
                  flipped = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), edgeFaces[0], tvtIds[0], edgeIds[0]);
                  MeshFace quadFaceInMap = new MeshFace(meshIds[0], prevMeshV[0], prevMeshV[1], meshIds[1]);
                  MeshFace quadFaceOutMap = new MeshFace();
                  for (int fv = 0; fv < 4; fv++)
                  {
                    int fvidIn = quadFaceInMap[fv];
                    int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
                    quadFaceOutMap[fv] = fvidOut;
                  }
                  // Unlike the main strip, the remainder faces are flipped with MeshFace.Flip
                  // before AddFace applies the orientation flag.
                  int quadFaceOutId = Utilities.AddFace(meshOut.Faces, quadFaceOutMap.Flip(), flipped);
                  faceMap.MapInToOut(edgeFaces[0], quadFaceOutId);
                  faceTags.Get(edgeFaces[0]).IsHandled = true;
                  pos[0]++;
                }

                while (pos[1] < fans[1].OuterEdges.Count)
                {
                  int[] edgeIds = new int[] { -1, fans[1].OuterEdges[pos[1]] };
                  int[] edgeFaces = new int[] { -1, fans[1].EdgeFace(edgeIds[1]) };
                  int[] tvtIds = new int[] { -1, fans[1].TopVertexId(pos[1]) };
                  int[] nextTvtIds = new int[] { -1, fans[1].TopVertexId(pos[1] + 1) };
                  int[] meshIds = new int[] { prevMeshV[0], Utilities.VertexIndex(_meshIn, edgeFaces[1], tvtIds[1]) };
                  prevMeshV[0] = prevMeshV[0];
                  prevMeshV[1] = Utilities.VertexIndex(_meshIn, edgeFaces[1], nextTvtIds[1]);
                  flipped = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), edgeFaces[1], tvtIds[1], edgeIds[1]);
                  MeshFace quadFaceInMap = new MeshFace(meshIds[1], prevMeshV[1], prevMeshV[0], meshIds[0]);
                  MeshFace quadFaceOutMap = new MeshFace();
                  for (int fv = 0; fv < 4; fv++)
                  {
                    int fvidIn = quadFaceInMap[fv];
                    int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
                    quadFaceOutMap[fv] = fvidOut;
                  }
                  int quadFaceOutId = Utilities.AddFace(meshOut.Faces, quadFaceOutMap.Flip(), flipped);
                  faceMap.MapInToOut(edgeFaces[1], quadFaceOutId);
                  faceTags.Get(edgeFaces[1]).IsHandled = true;
                  pos[1]++;
                }
              }
            }
          }
        }
      }

      // Handles chain ends inside the surface: vertices with one dissolving edge and no naked
      // edges around them.
      foreach (TopVertexTag tvt in vertexTags.Values.Where(tvt => tvt.IsDissolving && tvt.ConnectedDissolvingEdges.Count == 1))
      {
        VertexNeighborhood vn = new VertexNeighborhood(new MeshGeometry(_meshIn), tvt.Id);
        if (vn.NakedEdges.Count == 0)
        {
          int dissolvingEdgeId = tvt.ConnectedDissolvingEdges[0];
          int[] dissolvingFaceIds = _meshIn.TopologyEdges.GetConnectedFaces(dissolvingEdgeId);

          List<int> nondissolvingWeldedEdgeIds = new List<int>();
          List<int> nondissolvingNonWeldedEdgeIds = new List<int>();
          GroupTool grouptool = new GroupTool();
          // Every face around the vertex is seeded as its own group, and faces are joined across
          // welded edges other than the dissolving edge, so groups are bounded by the dissolving
          // edge and by unwelded edges.
          foreach (int edgeId in vn.Edges)
          {
            int[] connectedFaceIds = _meshIn.TopologyEdges.GetConnectedFaces(edgeId);
            grouptool.AddConnection(connectedFaceIds[0], connectedFaceIds[0]);
            grouptool.AddConnection(connectedFaceIds[1], connectedFaceIds[1]);
            if (edgeId != dissolvingEdgeId)
            {
              // The edge list used for the closing disk below gets every non-dissolving edge that
              // is unwelded or has a fadable face.
              if (Utilities.IsWeldedEdge(_meshIn, edgeId))
              {
                grouptool.AddConnection(connectedFaceIds[0], connectedFaceIds[1]);
              }
              else if (!(faceTags.Get(connectedFaceIds[0]).IsFadable || faceTags.Get(connectedFaceIds[1]).IsFadable))
              {
                nondissolvingNonWeldedEdgeIds.Add(edgeId);
              }
              if (!Utilities.IsWeldedEdge(_meshIn, edgeId) || faceTags.Get(connectedFaceIds[0]).IsFadable || faceTags.Get(connectedFaceIds[1]).IsFadable)
              {
                nondissolvingWeldedEdgeIds.Add(edgeId);
              }
            }
          }
          for (int fi = 0; fi < grouptool.Count; fi++)
          {
            List<int> faceGroup = new List<int>(grouptool[fi]);
            // The two faces on the dissolving edge are dropped from each group; an emptied group
            // is skipped.
            faceGroup.RemoveAll(fid => dissolvingFaceIds.Contains(fid));
            if (faceGroup.Count > 0)
            {
              MeshFaceFanTool fanTool = new MeshFaceFanTool(_meshIn, tvt.Id, faceGroup);
              if (fanTool.IsValid)
              {
                List<int> pipeOuterVertexIds = new List<int>();

                StripTessellator.StripSide side = new StripTessellator.StripSide(fanTool);
                for (int i = 0; i < side.TopVertices.Count; i++)
                {
                  int tvi = side.TopVertices[i];
                  // Clamps the face index so that vertices past the last face are looked up in the
                  // last face; e.g. with 3 faces, i = 3 and i = 4 both read Faces[2].
                  int fid = side.Faces[Math.Min(i, side.Faces.Count - 1)];
                  int vid = Utilities.VertexIndex(_meshIn, fid, tvi);
                  pipeOuterVertexIds.Add(vid);
                }
                // Repeating the first vertex closes the ring, and position k in the list stays
                // equal to polyline point k.
                pipeOuterVertexIds.Add(pipeOuterVertexIds[0]);

                Polyline polygon = new Polyline();
                foreach (int vid in pipeOuterVertexIds)
                {
                  polygon.Add(Utilities.VertexPoint(_meshIn, vid));
                }
                // Mesh.CreateFromClosedPolyline fills the ring; when it returns null the group is
                // left unhandled for later passes.
                Mesh pipeSideMesh = Mesh.CreateFromClosedPolyline(polygon);
                if (null != pipeSideMesh)
                {
                  bool flipped = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), side.Faces[0], side.TopVertices[0], side.Edges[0]);

                  List<int> newPipeFaceIds = new List<int>();
                  foreach (MeshFace meshFace in pipeSideMesh.Faces)
                  {
                    // Each face index of the fill mesh is taken as a ring position and translated
                    // through pipeOuterVertexIds into an input vertex, then into meshOut.
                    MeshFace faceInMap = new MeshFace(pipeOuterVertexIds[meshFace.A], pipeOuterVertexIds[meshFace.B], pipeOuterVertexIds[meshFace.C], pipeOuterVertexIds[meshFace.D]);
                    MeshFace faceOutMap = new MeshFace();
                    for (int fv = 0; fv < 4; fv++)
                    {
                      int fvidIn = faceInMap[fv];
                      int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
                      faceOutMap[fv] = fvidOut;
                    }
                    newPipeFaceIds.Add(Utilities.AddFace(meshOut.Faces, faceOutMap.Flip(), flipped));
                  }

                  foreach (int fid in faceGroup)
                  {
                    // Every face of the group maps to the whole list of fill faces.
                    faceMap.MapInToOut(fid, newPipeFaceIds);
                    faceTags.Get(fid).IsHandled = true;
                  }
                }
              }
            }
          }

          // generate disk to close tvt
          if (nondissolvingWeldedEdgeIds.Count > 2)
          {
            // Closes the vertex with a disk when at least three edges qualify; edges are ordered
            // counterclockwise around it, and each contributes its far vertex as used by its first
            // connected face.
            Utilities.OrderEdgeIdsCCW(_meshIn, tvt.Id, nondissolvingWeldedEdgeIds);
            List<int> vertexIds = new List<int>();
            foreach (int edgeId in nondissolvingWeldedEdgeIds)
            {
              int topVertexIndex = Utilities.OtherTopVertexIndex(_meshIn, edgeId, tvt.Id);
              int vertexId = Utilities.VertexIndex(_meshIn, _meshIn.TopologyEdges.GetConnectedFaces(edgeId)[0], topVertexIndex);
              vertexIds.Add(vertexId);
            }
            vertexIds.Add(vertexIds.First());
            Polyline polygon = new Polyline();
            foreach (int vid in vertexIds)
            {
              polygon.Add(Utilities.VertexPoint(_meshIn, vid));
            }
            Mesh pipeSideMesh = Mesh.CreateFromClosedPolyline(polygon);
            if (null != pipeSideMesh)
            {
              foreach (MeshFace meshFace in pipeSideMesh.Faces)
              {
                MeshFace faceInMap = new MeshFace(vertexIds[meshFace.A], vertexIds[meshFace.B], vertexIds[meshFace.C], vertexIds[meshFace.D]);
                MeshFace faceOutMap = new MeshFace();
                for (int fv = 0; fv < 4; fv++)
                {
                  int fvidIn = faceInMap[fv];
                  int fvidOut = AddMeshVertex(meshOut, fvidIn, vertexMapInToOut);
                  faceOutMap[fv] = fvidOut;
                }
                // Disk faces are added without an orientation flag and get no faceMap entry.
                meshOut.Faces.AddFace(faceOutMap);
              }
            }
          }
        }
      }

      // Groups the faces that still need handling and are unhandled, joining two of them when they
      // share an edge; only edges present in edgeTags are looked at.
      GroupTool surfaceFaceIdGroup = new GroupTool();
      foreach (EdgeTag edgeTag in edgeTags.Values)
      {
        int[] connectedFaceIds = _meshIn.TopologyEdges.GetConnectedFaces(edgeTag.Id).Where(fid => {FaceTag faceTag; return faceTags.TryGetValue(fid, out faceTag) && faceTag.NeedsHandling && !faceTag.IsHandled;}).ToArray();
        if (connectedFaceIds.Length == 2)
        {
          surfaceFaceIdGroup.AddConnection(connectedFaceIds[0], connectedFaceIds[1]);
        }
        else if (connectedFaceIds.Length == 1)
        {
          surfaceFaceIdGroup.AddConnection(connectedFaceIds[0], connectedFaceIds[0]);
        }
      }
      for (int i = 0; i < surfaceFaceIdGroup.Count; i++)
      {
        List<int> faceIdGroup = surfaceFaceIdGroup[i];
        // Counts how many group faces use each edge; edges used once form the boundary of the
        // group, e.g. two quads sharing an edge give seven edges, six of them boundary.
        Dictionary<int, int> edgeFaceCounts = new Dictionary<int, int>();
        Dictionary<int, int> edgeToOneOfFaceIds = new Dictionary<int, int>();
        foreach (int faceId in faceIdGroup)
        {
          foreach (int edgeId in _meshIn.TopologyEdges.GetEdgesForFace(faceId))
          {
            if (!edgeFaceCounts.ContainsKey(edgeId))
            {
              edgeFaceCounts.Add(edgeId, 0);
            }
            edgeFaceCounts[edgeId]++;
            if (!edgeToOneOfFaceIds.ContainsKey(edgeId))
            {
              edgeToOneOfFaceIds.Add(edgeId, faceId);
            }
          }
        }
        // Keeps, for each boundary top vertex, the mesh vertex used by one face of the group,
        // which the new faces later use.
        Dictionary<int, int> topVertexIdToOneOfVertices = new Dictionary<int, int>();
        EdgeChainCollection ecc = new EdgeChainCollection(new MeshGeometry(_meshIn));
        foreach (KeyValuePair<int, int> edgeCountPair in edgeFaceCounts)
        {
          if (edgeCountPair.Value == 1)
          {
            int edgeId = edgeCountPair.Key;
            ecc.AddEdge(edgeId);
            int faceId = edgeToOneOfFaceIds[edgeId];
            foreach (int tvid in _meshIn.TopologyEdges.GetTopologyVertices(edgeId))
            {
              if (!topVertexIdToOneOfVertices.ContainsKey(tvid))
              {
                int vertexId = Utilities.VertexIndex(_meshIn, faceId, tvid);
                topVertexIdToOneOfVertices.Add(tvid, vertexId);
              }
            }
          }
        }
        // Continues only when the boundary orders into exactly one closed chain.
        if (ecc.OrderAll(false) && ecc.Count == 1 && ecc[0].IsClosed)
        {
          List<int> boundaryPolyTvts = new List<int>();
          List<Point3d> boundaryPolyPoints = new List<Point3d>();
          for (int pv = 0; pv < ecc[0].VertexCount; pv++)
          {
            int tvid = ecc[0].TopVertexIndex(pv);
            TopVertexTag tvt;
            // Dissolving vertices drop out of the boundary polygon, so the region is refilled
            // without the chain vertices that lay on it.
            if (!vertexTags.TryGetValue(tvid, out tvt) || !tvt.IsDissolving)
            {
              boundaryPolyTvts.Add(tvid);
              boundaryPolyPoints.Add(Utilities.TopVertexPoint(_meshIn, tvid));
            }
          }
          Polyline polygon = new Polyline(boundaryPolyPoints);
          polygon.Add(boundaryPolyPoints.First());
          Mesh pipeSideMesh = Mesh.CreateFromClosedPolyline(polygon);

          if (null != pipeSideMesh)
          {
            // Orientation is taken from the first boundary edge within one face of the group that
            // uses it.
            bool flipped = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_meshIn), edgeToOneOfFaceIds[ecc[0].Entries[0].EdgeIndex], ecc[0].Entries[0].StartVertexIndex, ecc[0].Entries[0].EdgeIndex);
            List<int> newFaceIds = new List<int>();
            foreach (MeshFace meshFace in pipeSideMesh.Faces)
            {
              MeshFace faceInMap = new MeshFace(meshFace.A, meshFace.B, meshFace.C, meshFace.D);
              MeshFace faceOutMap = new MeshFace();
              for (int fv = 0; fv < 4; fv++)
              {
                // Each fill-mesh index is read as a position in boundaryPolyTvts, resolved to the
                // recorded mesh vertex, and remapped into meshOut.
                int fvidInTvt = boundaryPolyTvts[faceInMap[fv]];
                int fvidInVert = topVertexIdToOneOfVertices[fvidInTvt];
                int fvidOut = AddMeshVertex(meshOut, fvidInVert, vertexMapInToOut);
                faceOutMap[fv] = fvidOut;
              }
              newFaceIds.Add(Utilities.AddFace(meshOut.Faces, faceOutMap, flipped));
            }
            foreach (int fid in faceIdGroup)
            {
              faceMap.MapInToOut(fid, newFaceIds);
              faceTags.Get(fid).IsHandled = true;
            }
          }          
        }
      }

      // handle ngons
      List<MeshNgon> unhandledNgons = new List<MeshNgon>();

      // Ngons whose faces all kept their plain copies are rebuilt one to one; ngons touching a
      // face that needed handling are collected for regrouping.
      foreach (MeshNgon ngon in _meshIn.Ngons)
      {
        bool isNgonAffected = false;
        List<int> faceIds = ngon.FaceIndexList().ToList().ConvertAll(a => (Int32)a);
        foreach (int faceId in faceIds)
        {
          FaceTag faceTag;
          if (faceTags.TryGetValue(faceId, out faceTag) && faceTag.NeedsHandling)
          {
            isNgonAffected = true;
          }
        }
        if (isNgonAffected)
        { 
          // ngon holds an affected face and needs to be handled separately
          unhandledNgons.Add(ngon);
        }
        else
        {
          // new vertex indexes:
          List<int> newVertexIndexes = new List<int>();
          foreach (uint vid in ngon.BoundaryVertexIndexList())
          {
            // The indexer is safe here because faces without NeedsHandling were all copied in the
            // first rebuild loop, so their vertices are in the map.
            newVertexIndexes.Add(vertexMapInToOut[(int)vid]);
          }
          // new face indexes:
          List<int> newFaceIndexes = new List<int>();
          foreach (int fid in faceIds)
          {
            // ValueOut gives the single output face that the plain copy recorded for each face.
            newFaceIndexes.Add(faceMap.ValueOut(fid));
          }
          MeshNgon newNgon = MeshNgon.Create(newVertexIndexes, newFaceIndexes);
          meshOut.Ngons.AddNgon(newNgon);
        }
      }
      // create muliple ngons connected to any unhandled face
      GroupTool ngonHandler = new GroupTool();
      // Gathers all output faces that replace the faces of an unhandled ngon; faces without
      // replacements give null and are skipped.
      foreach (MeshNgon unhandledNgon in unhandledNgons)
      {
        List<int> unhandledFaceIds = unhandledNgon.FaceIndexList().ToList().ConvertAll(a => (Int32)a);

        List<int> newFaceIds = new List<int>();
        foreach (int fid in unhandledFaceIds)
        {
          List<int> newIds = faceMap.ValuesOut(fid);
          if (null != newIds)
          {
            foreach (int nfid in newIds)
            {
              newFaceIds.AddRange(newIds);
            }
          }
        }
        foreach (int nfid in newFaceIds)
        {
          // Ties every output face to the ngon's first one, so ngonHandler's groups follow these
          // connections.
          ngonHandler.AddConnection(newFaceIds[0], nfid);
        }
      }
      for (int i = 0; i < ngonHandler.Count; i++ )
      {
        List<int> newFaceIds = ngonHandler[i];
        NgonTool ngonTool = new NgonTool(meshOut);
        MeshNgon newNgon;
        // CreateNgonFromFaces may fail for a group, and only a valid ngon is added.
        bool newNgonValid = ngonTool.CreateNgonFromFaces(newFaceIds, out newNgon);

        if (newNgonValid)
        {
          meshOut.Ngons.AddNgon(newNgon);
        }
      }

      // Recomputes face normals once every pass and the ngon rebuild have added their faces to
      // meshOut.
      meshOut.FaceNormals.ComputeFaceNormals();

      return true;
    }    
  }
}
