using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace MeshUtilities
{
    /// <summary>
    /// Code for rotating faces in a nice connected set
    /// </summary>
    internal class MeshFaceAutoOrient
    {
        /// <summary>
        /// Mesh being oriented; faces not listed in _facesToOrient act as fixed faces whose
        /// orientation is taken as given.
        /// </summary>
        IGeometry _mesh;
        List<int> _facesToOrient;
        /// <summary>
        /// Keyed by every face to orient; false until the face has been given a flip decision.
        /// Faces absent from this map count as fixed.
        /// </summary>
        Dictionary<int, bool> _processed;
        /// <summary>
        /// Flip decision per oriented face; fixed faces never appear here, so IsFlipSet treats them
        /// as not flipped.
        /// </summary>
        Dictionary<int, bool> _flip;

        /// <summary>
        /// Orient a set of faces which might touch each other.
        /// </summary>
        /// <param name="mesh">mesh to orient faces of</param>
        internal static void Orient(IGeometry mesh, List<int> facesToOrient)
        {
            MeshFaceAutoOrient mtool = new MeshFaceAutoOrient(mesh, facesToOrient);
            mtool.Run();
        }

        /// <summary>
        /// Orients every face reachable from fixedFaceIndex, keeping that one face as it is.
        /// </summary>
        internal static void Orient(IGeometry mesh, int fixedFaceIndex)
        {
            MeshFaceAutoOrient mtool = new MeshFaceAutoOrient(mesh, fixedFaceIndex);
            mtool.Run();
        }

        /// <summary>
        /// Make the faces of a Mesh all nicely aligned and uniformly oriented
        /// </summary>
        internal static void Orient(IGeometry geometry)
        {
            if (geometry.Faces.FaceIds.Count > 0)
            {
                // Pick just the first face to be the 'fixed' face and then
                // the tool will work on everything that it can reach starting from such a face.
                // If there is more than one connected section then it will just work on the one
                // with the fixed face and ignore the others.
                MeshFaceAutoOrient mtool = new MeshFaceAutoOrient(geometry, geometry.Faces.FaceIds[0]);
                mtool.Run();
            }
        }

        /// <summary>
        /// Every face except fixedFaceIndex is to be oriented, so that face is the only fixed one.
        /// </summary>
        public MeshFaceAutoOrient(IGeometry mesh, int fixedFaceIndex)
           : this(mesh, mesh.Faces.FaceIds.Where(a => a != fixedFaceIndex))
        {

        }

        /// <summary>
        /// The list is copied, so later changes to the caller's sequence do not affect the run.
        /// </summary>
        public MeshFaceAutoOrient(IGeometry mesh, IEnumerable<int> facesToOrient)
        {
            _mesh = mesh;
            _facesToOrient = facesToOrient.ToList();
            _processed = null;
        }

        public void Run()
        {
            // At least one face must stay outside the list to act as a starting orientation; with
            // none, nothing could ever be oriented.
            if (_facesToOrient.Count >= _mesh.Faces.Count)
            {
                return; // can't work with all faces on mesh because there are none to treat as fixed
            }

            Initialize();

            // Each pass orients faces that touch an already oriented or fixed face across a
            // two-face edge. Faces that fail are retried in the next pass. The loop ends on the
            // first pass that orients nothing, so faces not connected to any fixed face stay
            // untouched.
            while (true)
            {
                // Stays true only when this pass orients no face, which is the stop condition.
                bool noneOriented = true;
                List<int> notDone = new List<int>();

                foreach (int fi in _facesToOrient)
                {
                    if (!IsOrientationDefined(fi))
                    {
                        bool success = OrientFace(fi);

                        if (!success)
                        {
                            notDone.Add(fi);
                        }
                        else
                        {
                            noneOriented = false;
                        }
                    }
                }

                if (noneOriented)
                {
                    break;
                }

                // Only the faces still undecided are retried, so each pass gets shorter or the
                // loop ends.
                _facesToOrient = notDone;
            }

            // Flips are applied only after all decisions are made, because OrientFace compares
            // against the stored, unflipped face windings.
            foreach (var flip in _flip)
            {
                int fi = flip.Key;
                if (flip.Value)
                {
                    _mesh.Faces[fi].Flip();

                    IFace meshFace = _mesh.Faces[fi];
                    // Face normals are only adjusted when there is one per face; otherwise
                    // indexing by fi could go out of range.
                    if (_mesh.Faces.Count == _mesh.FaceNormals.Count)
                    {
                        // reverse precomputed Mesh Face Normals since we just flipped this face.
                        // If we don't the normals would need to be recomputed anyway, so this is
                        // not breaking anything
                        Vector3d flippedFaceNormal = _mesh.FaceNormals[fi];
                        flippedFaceNormal.Reverse();
                        _mesh.FaceNormals.SetFaceNormal(fi, flippedFaceNormal);
                    }

                    // Vertex normals are checked only when there is one per vertex.
                    if (_mesh.HasNormals)
                    {
                        int vertexCount = meshFace.VertexCount;
                        for (int i = 0; i < vertexCount; i++)
                        {
                            int vi = meshFace.VertexId(i);
                            Vector3d faceNormal = Utilities.FaceNormal(_mesh, fi, true);
                            Vector3d facevNormal = _mesh.Normals[vi];

                            // If face and normal are pointing in different direction also 
                            // flip vertex normal since it might have been shared by other
                            // faces which matched orientation with fixed or previously 
                            // fixed face.
                            if (faceNormal * facevNormal < 0)
                            {
                                _mesh.Normals.SetNormal(vi, -facevNormal);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether fi must be flipped, using the first edge it shares with exactly one
        /// other face whose orientation is already known. Returns false if no such edge exists yet.
        /// Edges shared by three or more faces are skipped.
        /// </summary>
        private bool OrientFace(int fi)
        {
            // Callers must only pass faces that are still undecided.
            if (IsOrientationDefined(fi))
            {
                throw new ArgumentException("Oriented face index passed to OrientFace");
            }

            // For each edge of fi
            //	If edge has only one other connected face, and orientation defined for other face
            //		calculate flip and set it

            // Return value is whether we managed to set the orientation of fi

            bool isSuccess = false;

            foreach (int ei in _mesh.TopologyEdges.GetEdgesForFace(fi))
            {
                int[] connectedFaceIndices = Utilities.OtherConnectedFaces(_mesh, ei, fi);

                if (connectedFaceIndices.Length == 1)
                {
                    int oi = connectedFaceIndices[0];

                    if (IsOrientationDefined(oi))
                    {
                        // Both faces are tested against the same start vertex, so the two results
                        // can be compared directly.
                        int tvid = _mesh.TopologyEdges.GetTopologyVertices(ei).I;
                        bool sameOrientationT = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(_mesh, fi, tvid, ei);
                        bool sameOrientationO = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(_mesh, oi, tvid, ei);

                        // Two faces that run the shared edge the same way have opposite windings,
                        // so fi needs the opposite flip state to oi.
                        if (sameOrientationT == sameOrientationO)
                        {
                            SetFlip(fi, !IsFlipSet(oi)); // reverse orientation of 'oi' compared to 'fi'
                        }
                        else
                        {
                            SetFlip(fi, IsFlipSet(oi)); // match orientation of 'oi' compared to 'fi'
                        }

                        isSuccess = true;
                        break;
                    }
                }
            }

            return isSuccess;
        }

        private void Initialize()
        {
            _processed = new Dictionary<int, bool>();
            _flip = new Dictionary<int, bool>();
            foreach (int fi in _facesToOrient)
            {
                _processed.Add(fi, false);
            }
        }

        /// <summary>
        /// Fixed means the face was never listed for orientation.
        /// </summary>
        private bool IsFixedFace(int fi)
        {
            return !_processed.ContainsKey(fi);
        }

        private bool IsOrientationDefined(int fi)
        {
            if (IsFixedFace(fi))
            {
                return true;
            }
            else
            {
                bool done;
                if (_processed.TryGetValue(fi, out done))
                {
                    return done;
                }
                return true;
            }
        }

        private bool IsFlipSet(int fi)
        {
            bool flip;
            if (_flip.TryGetValue(fi, out flip))
            {
                return flip;
            }
            return false;
        }

        /// <summary>
        /// Each face may be decided only once; a second decision, or one for a fixed face, throws.
        /// </summary>
        private void SetFlip(int fi, bool flip)
        {
            if (_flip.ContainsKey(fi) || IsOrientationDefined(fi))
            {
                throw new ArgumentException("Invalid face index passed to SetFlip");
            }
            _flip.Add(fi, flip);
            // Marks the face as decided so later passes and neighbours can orient against it.
            _processed[fi] = true;
        }
    }
}
