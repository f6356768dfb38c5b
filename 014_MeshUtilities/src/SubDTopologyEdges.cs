/*
 * Exposes a SubD's edges through ITopologyEdges, using SubD edge ids directly as topology edge
 * indices. Each query looks up an edge or face pointer by id and goes on only when the pointer's
 * Id matches the request. Otherwise it throws ArgumentException, so callers can test ids first
 * with IsValidEdgeId. Face adjacency, endpoints, lines and the naked flag all come from that same
 * pointer.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino;

namespace MeshUtilities
{
    internal class SubDTopologyEdges : ITopologyEdges
    {
        public SubD SubD { get; set; }


        public SubDTopologyEdges(SubD subD)
        {
            SubD = subD;
        }


        #region ITopologyEdges Members


        public int Count
        {
            get { return SubD.Edges.Count; }
        }

        public IEnumerable<int> EdgeIds
        {
            // Returns a new enumerable on each call, and each one produces its own enumerator.
            get { return new SubDEdgeIds(SubD); }
        }

        public int[] GetConnectedFaces(int topologyEdgeIndex, out bool[] faceOrientationMatchesEdgeDirection)
        {
            var subDEdgePtr = SubDEdgePtr.FromSubDAndId(SubD, topologyEdgeIndex);
            if (subDEdgePtr.Id == topologyEdgeIndex)
            {
                // Both arrays are parallel: slot i describes the i-th face the edge reports.
                faceOrientationMatchesEdgeDirection = new bool[subDEdgePtr.FaceCount];
                var faceIds = new int[subDEdgePtr.FaceCount];
                for (var i = 0; i < subDEdgePtr.FaceCount; i++)
                {
                    var subDFace = subDEdgePtr.FaceAt(i);
                    faceIds[i] = subDFace.Id;
                    var found = false;
                    // Scans the face's edge list for this edge to read the direction flag that the
                    // face stores with it.
                    foreach (var ep in subDFace.Edges)
                    {
                        if (ep.Key.Id == topologyEdgeIndex)
                        {
                            faceOrientationMatchesEdgeDirection[i] = ep.Value;
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Reached only if an adjacent face does not list the edge back.
                        throw new Exception("Internal error in GetConnectedFaces");
                    }
                }

                return faceIds;
            }

            throw new ArgumentException("Invalid edge index");
        }

        public int[] GetConnectedFaces(int topologyEdgeIndex)
        {
            // The orientation flags are computed and then dropped.
            bool[] bTemp;
            return GetConnectedFaces(topologyEdgeIndex, out bTemp);
        }


        public Line EdgeLine(int topologyEdgeIndex)
        {
            var subDEdgePtr = SubDEdgePtr.FromSubDAndId(SubD, topologyEdgeIndex);
            if (subDEdgePtr.Id == topologyEdgeIndex)
            {
                return subDEdgePtr.Line;
            }

            throw new ArgumentException("Invalid edge index");
        }

        public IndexPair GetTopologyVertices(int topologyEdgeIndex)
        {
            var subDEdgePtr = SubDEdgePtr.FromSubDAndId(SubD, topologyEdgeIndex);
            if (subDEdgePtr.Id == topologyEdgeIndex)
            {
                // The pair order follows the edge's own direction, from VertexFrom to VertexTo.
                return new IndexPair(subDEdgePtr.VertexFrom.Id, subDEdgePtr.VertexTo.Id);
            }

            throw new ArgumentException("Invalid edge index");
        }


        public int[] GetEdgesForFace(int faceId)
        {
            var subDFacePtr = SubDFacePtr.FromSubDAndId(SubD, faceId);
            if (subDFacePtr.Id == faceId)
            {
                // Holds one edge per corner, in the face's corner order, so a quad yields four
                // ids.
                var edgeIndices = new int[subDFacePtr.EdgeVertexCount];
                for (var i = 0; i < subDFacePtr.EdgeVertexCount; i++)
                {
                    edgeIndices[i] = subDFacePtr.EdgeAt(i).Id;
                }

                return edgeIndices;
            }

            throw new ArgumentException("Invalid face index");
        }

        public bool IsNaked(int edgeId)
        {
            var subDEdgePtr = SubDEdgePtr.FromSubDAndId(SubD, edgeId);
            if (subDEdgePtr.Id == edgeId)
            {
                // Naked means exactly one face: an edge with no faces, or with two or more, is not
                // naked.
                return 1 == subDEdgePtr.FaceCount;
            }

            throw new ArgumentException("Invalid edge index");
        }


        public bool IsValidEdgeId(int edgeId)
        {
            var subDEdgePtr = SubDEdgePtr.FromSubDAndId(SubD, edgeId);
            // Uses the same round-trip id test that the other members apply before throwing.
            if (subDEdgePtr.Id == edgeId)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
