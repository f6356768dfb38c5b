using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
    /// <summary>
    /// Analyses a fan of faces around one common topology vertex. It builds the single ordered
    /// chain of outer edges that those faces form away from that vertex. Results are computed
    /// lazily on first use of IsValid.
    /// </summary>
    internal class MeshFaceFanTool
    {
        /// <summary>
        /// The face ids are kept as a lazy sequence and read again on each Process call and in
        /// WithoutLastFace.
        /// </summary>
        public MeshFaceFanTool(Mesh mesh, int commonTvid, IEnumerable<int> fanFids)
        {
            _mesh = mesh;
            _commonTvid = commonTvid;
            _fanFids = fanFids;
            _processed = false;
            _outerEdgeIds = null;
            _edgeFaceMap = null;
        }

        public Mesh Mesh { get { return _mesh; } }

        /// <summary>
        /// This is the only action that doesn't require knowledge of the direction that matches top vertex (see TopVertexId below)
        /// </summary>
        public void Flip()
        {
            if (!IsValid)
            {
                throw new Exception("Flip called on invalid MeshFaceFanTool");
            }

            // Reversing the chain and negating every direction flag walks the same outer vertices
            // in the opposite order.
            _outerEdgeIds.Reverse();
            _outerEdgeDirMatch.Reverse();

            for (int ei = 0; ei < _outerEdgeDirMatch.Count; ei++)
            {
                _outerEdgeDirMatch[ei] = !_outerEdgeDirMatch[ei];
            }
        }

        /// <summary>
        /// Returns the fan face owning outer edge eid; throws for edges not on the outer chain.
        /// </summary>
        public int EdgeFace(int eid)
        {
            if (!IsValid)
            {
                throw new Exception("EdgeFace called on invalid MeshFaceFanTool");
            }

            int fid;
            if (_edgeFaceMap.TryGetValue(eid, out fid))
            {
                return fid;
            }

            throw new ArgumentException("MeshFaceFanTool.EdgeFace called with invalid eid");
        }

        /// <summary>
        /// Builds a fan from the same faces minus the one owning the last outer edge, ordered to
        /// start at the same outer vertex as this fan.
        /// </summary>
        public MeshFaceFanTool WithoutLastFace()
        {
            // A fan with one face would have nothing left after removing it.
            if (System.Linq.Enumerable.Count(_fanFids) == 1)
            {
                throw new Exception("WithoutLastFace called on single face MeshFaceFanTool");
            }

            Process();

            // Cache this in case it get's modified when generating returned MeshFaceFanTool and it is flipped afterwards if needed.
            int lastFaceId = _edgeFaceMap[_outerEdgeIds.Last()];

            IEnumerable<int> remainingFaceIds =
                _fanFids.Where(fid => fid != lastFaceId);

            MeshFaceFanTool meshFaceFanTool = new MeshFaceFanTool(_mesh, _commonTvid, remainingFaceIds);

            // Adding the last face could have reoriented edge shared by second to last face.
            // This will realign orientation with original.
            if (meshFaceFanTool.OuterVertices[0] != this.OuterVertices[0])
            {
                meshFaceFanTool.Flip();
                if (meshFaceFanTool.OuterVertices[0] != this.OuterVertices[0])
                {
                    throw new Exception("Internal error 33 in MeshFaceFanTool.WithoutLastFace");
                }
            }

            return meshFaceFanTool;
        }

        /// <summary>
        /// Reading IsValid triggers Process, so every accessor that checks it also builds the
        /// cached results.
        /// </summary>
        public bool IsValid { get { Process(); return _isValid; } }
        public int LastTopVertexId { get { return OuterVertices.Last(); } }
        public List<int> OuterEdges { get { if (!IsValid) { throw new Exception("OuterEdges called on invalid MeshFaceFanTool"); } return _outerEdgeIds; } }
        /// <summary>
        /// A chain of n edges has n + 1 vertices, for example 3 edges give 4 outer vertices. An
        /// empty chain gives 0.
        /// </summary>
        public int VertexCount { get { if (!IsValid) { throw new Exception("VertexCount called on invalid MeshFaceFanTool"); } if (OuterEdges.Count > 0) return OuterEdges.Count + 1; return 0; } }

        public IList<int> OuterVertices
        {
            get
            {
                var outerVertices = new List<int>();
                for (int outerVertexIndex = 0; outerVertexIndex < VertexCount; outerVertexIndex++)
                {
                    outerVertices.Add(TopVertexId(outerVertexIndex));
                }
                return outerVertices;
            }
        }

        /// <summary>
        /// Return top vertex id. Unlike TVI this vertex is always oriented in the order faces would have if you traveled ccw around the fan base vertex.
        ///
        /// If you were positioned within one of the fan faces and faced the common vertex then the order of returned vertex would be as you faced.
        /// </summary>
        public int TopVertexId(int index)
        {
            if (!IsValid)
            {
                throw new Exception("TopVertexId called on invalid MeshFaceFanTool");
            }

            if (index < 0 || index >= VertexCount)
            {
                throw new ArgumentOutOfRangeException("MeshFaceFanTool.TopVertexId called with invalid index");
            }

            // Index 0 reads the start of edge 0; index k > 0 reads the end of edge k - 1. For
            // example, with 3 edges index 3 is the end of edge 2.
            int outerIndex = (index == 0) ? 0 : index - 1;
            int turnToSecondVertexInEdge = (index == 0) ? 0 : 1;
            bool meshOrientation = (turnToSecondVertexInEdge == 0);

            IndexPair topVertexIndices = _mesh.TopologyEdges.GetTopologyVertices(_outerEdgeIds[outerIndex]);
            bool outerMeshOrientation = _outerEdgeDirMatch[outerIndex];

            return (outerMeshOrientation == meshOrientation) ? topVertexIndices.I : topVertexIndices.J;
        }

        /// <summary>
        /// Try to make face fan have same orientation as meshes. This is done since IndexPair equality test will fail
        /// if equivalent edge between faces have opposite orientations.
        /// </summary>
        public void MatchOrientation()
        {
            if (!HasMatchingOrientation())
            {
                Flip();
            }
        }

        /// <summary>
        /// Check if mesh edge between the first two top vertices has matching orientation with mesh. See MatchOrientation.
        /// </summary>
        public bool HasMatchingOrientation()
        {
            // With fewer than two outer vertices there is no edge to test, so the fan counts as
            // matching.
            if (VertexCount >= 2)
            {
                int topVertexId1 = TopVertexId(0);
                int topVertexId2 = TopVertexId(1);

                int edgeId = _mesh.TopologyEdges.GetEdgeIndex(topVertexId1, topVertexId2);

                int faceId;
                // Only outer edges owned by a fan face are checked; any other edge leaves the
                // result true.
                if (edgeId >= 0 && _edgeFaceMap.TryGetValue(edgeId, out faceId))
                {
                    if (!Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(_mesh), faceId, topVertexId1, edgeId))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #region Private Stuff
        Mesh _mesh;
        int _commonTvid;
        IEnumerable<int> _fanFids;

        bool _processed;

        bool _isValid;
        List<int> _outerEdgeIds;
        List<bool> _outerEdgeDirMatch;
        Dictionary<int, int> _edgeFaceMap;

        /// <summary>
        /// Builds the outer chain once. On any failure _processed stays false, so a later call runs
        /// the whole analysis again.
        /// </summary>
        private void Process()
        {
            if (!_processed)
            {
                _outerEdgeIds = new List<int>();
                _edgeFaceMap = new Dictionary<int, int>();
                _outerEdgeDirMatch = new List<bool>();

                Dictionary<int, List<int>> edgeFaces = new Dictionary<int, List<int>>();

                foreach (int fi in _fanFids)
                {
                    // Only edges not touching the common vertex are collected, so the spokes
                    // between neighbouring fan faces are left out.
                    foreach (int ei in Utilities.FaceEdges.ApartFromTopVertex(_mesh, fi, _commonTvid))
                    {
                        List<int> faces;
                        if (!edgeFaces.TryGetValue(ei, out faces))
                        {
                            faces = new List<int>();
                            edgeFaces.Add(ei, faces);
                        }
                        faces.Add(fi);
                    }
                }

                // Collect up all subsets of edges that are naked edges and order them so
                // they they have matching orientation
                // Only remains to check if a polyline has been found at least.

                EdgeChainCollection edgeChainCollection = new EdgeChainCollection(new MeshGeometry(_mesh));
                foreach (KeyValuePair<int, List<int>> edgeFaceKeyValue in edgeFaces)
                {
                    var edgeId = edgeFaceKeyValue.Key;
                    var faces = edgeFaceKeyValue.Value;

                    // An outer edge must belong to exactly one fan face; an edge shared by two fan
                    // faces makes the fan invalid.
                    if (faces.Count == 1)
                    {
                        var tvis = _mesh.TopologyEdges.GetTopologyVertices(edgeId);
                        edgeChainCollection.AddEdge(edgeId, tvis.I, tvis.J);
                        _edgeFaceMap.Add(edgeId, faces[0]);
                    }
                    else
                    {
                        _isValid = _processed = false;
                        return;
                    }
                }

                // The outer edges must join into one chain; separate pieces mean the faces do not
                // form a single fan.
                if (edgeChainCollection.Count != 1) // there must be only one edge chain formed by faces in fan
                {
                    _isValid = _processed = false;
                    return;
                }

                // Order the mesh boundary edges so that they have
                // the same direction as the mesh boundary edges.
                var edgeChain = edgeChainCollection[0];

                if (!edgeChain.Order(false))
                {
                    _isValid = _processed = false;
                    return;
                }

                foreach (var entry in edgeChain.Entries)
                {
                    _outerEdgeIds.Add(entry.EdgeIndex);
                }

                // Get orientation of edges in edge chain. Do it on the outer loop since it might have different
                // orientation than the edges the mesh.

                if (_outerEdgeIds.Count > 0)
                {
                    if (_outerEdgeIds.Count == 1)
                    {
                        // A single edge has no neighbour to set its direction against, so its
                        // stored direction is taken as the chain direction.
                        _outerEdgeDirMatch.Add(true); // because mesh is always consistent so all naked edges are ccw oriented by definition
                    }
                    else
                    {
                        IndexPair edge0 = _mesh.TopologyEdges.GetTopologyVertices(_outerEdgeIds[0]);
                        IndexPair edge1 = _mesh.TopologyEdges.GetTopologyVertices(_outerEdgeIds[1]);
                        // Edge 0 runs forward when its end vertex is shared with edge 1.
                        if (edge0[1] == edge1[0] || edge0[1] == edge1[1])
                        {
                            _outerEdgeDirMatch.Add(true);
                        }
                        else
                        {
                            _outerEdgeDirMatch.Add(false);
                        }

                        for (int outer = 1; outer < _outerEdgeIds.Count; outer++)
                        {
                            IndexPair current = _mesh.TopologyEdges.GetTopologyVertices(_outerEdgeIds[outer]);
                            IndexPair previous = _mesh.TopologyEdges.GetTopologyVertices(_outerEdgeIds[outer - 1]);
                            // The vertex where the previous edge ends in chain order must be where
                            // the current edge starts or ends; that decides the current edge's
                            // direction flag.
                            int common = previous[_outerEdgeDirMatch[outer - 1] ? 1 : 0];
                            if (current[0] == common)
                            {
                                _outerEdgeDirMatch.Add(true);
                            }
                            else if (current[1] == common)
                            {
                                _outerEdgeDirMatch.Add(false);
                            }
                            else
                            {
                                throw new Exception("Internal error in MeshFaceFanTool.Process");
                            }
                        }
                    }
                }

                _isValid = true;
                _processed = true;
            }
        }
        #endregion
    }
}
