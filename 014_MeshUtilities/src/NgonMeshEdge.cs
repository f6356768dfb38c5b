/*
 * Treats a run of topology edges along ngon boundaries as one long edge. It also keeps, for each
 * of its two sides, the flanking faces, the ring edges at both ends, the "stick" edges with their
 * tangents, and the faces those edges touch. Create grows the run from one seed boundary edge with
 * FollowNgonBoundary. It must then call GenerateFaceIndices, GenerateRingEdgeIndices and
 * GenerateRingEdges, in that order, because each step reads what the one before filled. Reverse
 * and Flip change all per-side data together so it stays matched to the run's direction. Next,
 * Prev and AdjacentEdges move between runs through NgonMeshHelper.GetEdges.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MeshUtilities
{
    class NgonMeshEdge
    {
        /// <summary>
        /// The same object as _ngonMeshHelper.Mesh; IsAdjacentTo compares this reference to decide
        /// whether two runs belong to one mesh.
        /// </summary>
        IGeometry _mesh;
        NgonMeshHelper _ngonMeshHelper;

        /// <summary>
        /// _edgeIndices[i] joins _topVertexIndices[i] and _topVertexIndices[i + 1], so once built
        /// the vertex list is always one entry longer than the edge list.
        /// </summary>
        List<int> _edgeIndices;
        List<int> _topVertexIndices;
        
        List<int>[] _faceIndices; // face indices on each side of ngon edge
        int[] _startRingEdgeIndices; // index of the ring edge connected to the first
        // ngon vertex of the start vertex. One index per side of an ngon edge (nominally this
        // ngon edge generates a ring - through a quad mesh face - on each side of itself)
        int[] _endRingEdgeIndices; // index of the ring edge connected to the second
        // ngon vertex of the end vertex. One index per side of an ngon edge 

        List<NgonMeshStickEdge>[] _stickEdges; // "Stickiest" edges that need to align to each other
        /// <summary>
        /// Per side, the faces gathered by GenerateRingEdges. It is filled through AddIfNotIncluded
        /// and read by IsConnectedFace.
        /// </summary>
        List<int>[] _connectedFaceIndices;

        /// <summary>
        /// Gives every per-side container two empty entries and sets the ring edge indices to -1,
        /// meaning none. The run itself starts empty, so the Start and End properties only work
        /// after Create or the copy constructor has filled the vertex and edge lists.
        /// </summary>
        NgonMeshEdge(NgonMeshHelper ngonMeshHelper)
        {
            _ngonMeshHelper = ngonMeshHelper;
            _mesh = ngonMeshHelper.Mesh;
            _edgeIndices = new List<int>();
            _topVertexIndices = new List<int>();
            _faceIndices = new List<int>[] { new List<int>(), new List<int>() };
            _startRingEdgeIndices = new int[] { -1, -1 };
            _endRingEdgeIndices = new int[] { -1, -1 };
            _stickEdges = new List<NgonMeshStickEdge>[] { new List<NgonMeshStickEdge>(), new List<NgonMeshStickEdge>() };
            _connectedFaceIndices = new List<int>[] { new List<int>(), new List<int>() };
        }

        /// <summary>
        /// side is 0 or 1. A result of -1 means GenerateRingEdgeIndices found no ring edge there.
        /// </summary>
        internal int StartRingEdgeIndex(int side)
        {
            return _startRingEdgeIndices[side];
        }

        internal int EndRingEdgeIndex(int side)
        {
            return _endRingEdgeIndices[side];
        }

        internal List<NgonMeshStickEdge> StickEdges(int side)
        {
            return _stickEdges[side];
        }

        /// <summary>
        /// Fills _stickEdges[side] and _connectedFaceIndices[side] by going round each top vertex
        /// of the run on this side. The order is: the start ring edge, the edges around the start
        /// vertex, the edges between consecutive run edges at each inner vertex, the edges around
        /// the end vertex, and last the end ring edge. Each stick edge stores ComputeTangent for
        /// its vertex position. It needs the face and ring edge indices already built. A side with
        /// no ring edges and no faces is left empty; every other mix not handled throws.
        /// </summary>
        void GenerateRingEdges(NgonMeshHelper meshHelper, int side)
        {
            if (StartRingEdgeIndex(side) >= 0 && EndRingEdgeIndex(side) >= 0)
            {
                // start with the start ring edge
                _stickEdges[side].Add(new NgonMeshStickEdge(StartTopVertexIndex, StartRingEdgeIndex(side), ComputeTangent(side, 0)));
                Utilities.AddIfNotIncluded(_connectedFaceIndices[side], StartFaceIndex(side));

                // A -1 among this side's faces means GenerateFaceIndices lost the side part way
                // along the run, and this branch has no way to join the pieces.
                if (_faceIndices[side].Exists(fi => fi == -1))
                {
                    // This happens when there is an internal ngon and the ngon edge
                    // generates more than one ring on one side. I.e. it's "fan" has more than
                    // one quad row
                    throw new NotImplementedException("This case in GenerateRingEdges is not implemented (1)");

                }
                else
                {

                    List<int> faceIndices, edgeIndices;
                    if (Utilities.ConnectingFacesAndEdges(_mesh, StartTopVertexIndex, StartEdgeIndex,
                        StartRingEdgeIndex(side), StartFaceIndex(side), out faceIndices, out edgeIndices))
                    {
                        // Only the start vertex's results are reversed. The ring edge added first
                        // is then followed by these edges in the opposite order to the one the
                        // call returned; the inner and end vertices add in returned order.
                        edgeIndices.Reverse();
                        faceIndices.Reverse();
                        foreach (int edgeIndex in edgeIndices)
                            Utilities.AddIfNotIncluded(_stickEdges[side], new NgonMeshStickEdge(StartTopVertexIndex,
                            edgeIndex, ComputeTangent(side, 0)));
                        foreach (int faceIndex in faceIndices)
                            Utilities.AddIfNotIncluded(_connectedFaceIndices[side], faceIndex);
                    }
                    else
                        throw new Exception("Internal error in GenerateRingEdges (1)");

                    // Inner vertices only. Index i pairs incoming edge i-1 with outgoing edge i,
                    // starting from the face that flanks edge i-1 on this side. For a run of 4
                    // vertices this visits i = 1 and i = 2.
                    for (int i = 1; i < _topVertexIndices.Count - 1; i++)
                    {
                        if (Utilities.ConnectingFacesAndEdges(_mesh, _topVertexIndices[i], _edgeIndices[i - 1],
                            _edgeIndices[i], _faceIndices[side][i - 1],
                            out faceIndices, out edgeIndices))
                        {
                            foreach (int edgeIndex in edgeIndices)
                                Utilities.AddIfNotIncluded(_stickEdges[side], new NgonMeshStickEdge(_topVertexIndices[i],
                                edgeIndex, ComputeTangent(side, i)));
                            Utilities.AddIfNotIncluded(_connectedFaceIndices[side], _faceIndices[side][i - 1]);
                            foreach (int faceIndex in faceIndices)
                                Utilities.AddIfNotIncluded(_connectedFaceIndices[side], faceIndex);
                        }
                        else
                            throw new Exception("Internal error in GenerateRingEdges (1)");
                    }
                    if (Utilities.ConnectingFacesAndEdges(_mesh, EndTopVertexIndex, EndEdgeIndex,
                        EndRingEdgeIndex(side), EndFaceIndex(side),
                        out faceIndices, out edgeIndices))
                    {
                        foreach (int edgeIndex in edgeIndices)
                            Utilities.AddIfNotIncluded(_stickEdges[side], new NgonMeshStickEdge(EndTopVertexIndex, edgeIndex, ComputeTangent(side, _topVertexIndices.Count - 1)));
                        foreach (int faceIndex in faceIndices)
                            Utilities.AddIfNotIncluded(_connectedFaceIndices[side], faceIndex);
                    }
                    else
                        throw new Exception("Internal error in GenerateRingEdges (1)");


                    // The end ring edge goes last, so the list runs from the start ring edge to
                    // the end ring edge; EdgeRingChainLines joins entries in exactly this order.
                    Utilities.AddIfNotIncluded(_stickEdges[side], new NgonMeshStickEdge(EndTopVertexIndex,
                       EndRingEdgeIndex(side), ComputeTangent(side, _topVertexIndices.Count - 1)));
                    Utilities.AddIfNotIncluded(_connectedFaceIndices[side], EndFaceIndex(side));
                }

            }
            else
            {
                // Both ring edges are missing here; the case where only one of them is missing
                // falls to the final else and throws.
                if (StartRingEdgeIndex(side) < 0 && EndRingEdgeIndex(side) < 0)
                {
                    // No propagation to this side
                    if (_faceIndices[side].Exists(fi => fi != -1))
                    {
                        // This happens when there is an internal ngon and the ngon edge
                        // generates more than one ring on one side. I.e. it's "fan" has more than
                        // one quad row
                        //
                        throw new NotImplementedException("This case in GenerateRingEdges is not implemented (2)");

                    }
                    else
                    {

                        // In this case this ngon edge is a dead end. Nothing to do
                        // Note that the situation where part of an ngon fan is a dead end is handled
                        // by the if condition above. That is an inner part of a fan that has a dead end
                        // end generates more than 1 quad ring. Note that this implies a "fan" of quad faces
                        // as viewed at the top vertex. As such it's members are contained by separate
                        // ngons - that's why they are considered fans. The prior case checks against
                        // having multiple internal fans propagating to the same side, which will be a hard
                        // case.

                    }
                }
                else
                {
                    throw new NotImplementedException("This case in GenerateRingEdges is not implemented (3)");
                }
            }
        }

        // side must be 0 or 1
        // index must be between 0 and _faceIndices[side].Count - 1  (inclusive)
        Vector3d EdgeTangent(int side, int index)
        {
            // Returns the unit direction that lies in the side's face, runs perpendicular to run
            // edge index, and points from the edge toward the face centre. A missing face (-1)
            // gives the zero vector, and so does a cross product that cannot be unitized.
            int faceIndex = _faceIndices[side][index];
            if (faceIndex == -1)
            {
                return Vector3d.Zero;
            }
            int edgeIndex = _edgeIndices[index];
            Line edgeLine = _mesh.TopologyEdges.EdgeLine(edgeIndex);
            Vector3d faceNormal = new Vector3d(Utilities.FaceNormal(_mesh, faceIndex, true));
            Point3d faceCenter = _mesh.Faces.GetFaceCenter(faceIndex);
            Point3d edgeCenter = edgeLine.BoundingBox.Center;
            Vector3d tangent = Vector3d.CrossProduct(faceNormal, edgeLine.UnitTangent);
            Vector3d faceVector = faceCenter - edgeCenter;
            // A negative dot product means the tangent points away from the face. Flipping it
            // makes every tangent on a side point into that side's faces, which lets
            // ComputeTangent add two of them.
            if (tangent * faceVector < 0)
                tangent.Reverse();
            if (!tangent.Unitize())
                return Vector3d.Zero;
            return tangent;
        }

        // side must be 0 or 1
        // index must be between 0 and _topVertexIndices.Count-1  (inclusive)
        Vector3d ComputeTangent(int side, int index)
        {
            // At the two ends the tangent is the ring edge direction, oriented from the end vertex
            // by OrientedEdgeLine, or zero if there is no ring edge. At an inner vertex it is the
            // unitized sum of the in-face tangents of the two run edges that meet there. For
            // example, with 3 vertices, index 1 adds EdgeTangent(side, 0) and EdgeTangent(side,
            // 1).
            if (index == 0)
            {
                int ringEdgeIndex = StartRingEdgeIndex(side);
                if (ringEdgeIndex >= 0)
                {
                    Line edgeLine = Utilities.OrientedEdgeLine(_mesh, ringEdgeIndex, StartTopVertexIndex);
                    return edgeLine.UnitTangent;
                }
                else
                {
                    return Vector3d.Zero;

                }
            }
            else if (index == _topVertexIndices.Count - 1)
            {
                int ringEdgeIndex = EndRingEdgeIndex(side);
                if (ringEdgeIndex >= 0)
                {
                    Line edgeLine = Utilities.OrientedEdgeLine(_mesh, ringEdgeIndex, EndTopVertexIndex);
                    return edgeLine.UnitTangent;
                }
                else
                {
                    return Vector3d.Zero;

                }
            }
            else
            {
                Vector3d prevEdgeTangent = EdgeTangent(side, index - 1);
                Vector3d nextEdgeTangent = EdgeTangent(side, index);
                Vector3d tangent = prevEdgeTangent + nextEdgeTangent;
                // Both edges are in the plane of the same mesh quad, and they are oriented
                // in the same way relative to the ngon edge so they should add. Unless they
                // are at 90 degrees. In that case they won't add and there is no single tangent
                // for this ng, on this side in this position.
                if (tangent.Unitize())
                    return tangent;
                else
                    return Vector3d.Zero;
            }
        }

        internal bool IsConnectedFace(int faceIndex)
        {
            // Checks the faces gathered on both sides, so a face counts whichever side collected
            // it.
            return _connectedFaceIndices[0].Contains(faceIndex) | _connectedFaceIndices[1].Contains(faceIndex);

        }
        
        /// <summary>
        /// Copies the contents of each list into the new lists built by the chained constructor.
        /// Reversing or flipping the copy then leaves the source's lists in their original order.
        /// </summary>
        private NgonMeshEdge(NgonMeshEdge source): this (source._ngonMeshHelper)
        {
            _edgeIndices.AddRange(source._edgeIndices);
            _topVertexIndices.AddRange(source._topVertexIndices);
            _faceIndices[0].AddRange(source._faceIndices[0]);
            _faceIndices[1].AddRange(source._faceIndices[1]);
            _startRingEdgeIndices[0] = source._startRingEdgeIndices[0];
            _startRingEdgeIndices[1] = source._startRingEdgeIndices[1];
            _endRingEdgeIndices[0] = source._endRingEdgeIndices[0];
            _endRingEdgeIndices[1] = source._endRingEdgeIndices[1];
            _stickEdges[0].AddRange(source._stickEdges[0]);
            _stickEdges[1].AddRange(source._stickEdges[1]);
            _connectedFaceIndices[0].AddRange(source._connectedFaceIndices[0]);
            _connectedFaceIndices[1].AddRange(source._connectedFaceIndices[1]);
        }

        /// <summary>
        /// Builds one line for each pair of consecutive stick edges on the side, from the split
        /// point on the first edge to the split point on the next. For example, 5 stick edges give
        /// at most 4 lines, and a pair with a negative edge index is skipped. Each split is set up
        /// from the stick edge's top vertex, with its stored tangent as the measurement direction.
        /// offsetAmount becomes a proportional or an absolute distance depending on
        /// proportionalOffset.
        /// </summary>
        internal List<Line> EdgeRingChainLines(int side, bool proportionalOffset, double offsetAmount)
        {

            List<Line> ret = new List<Line>();

            List<NgonMeshStickEdge> edges = StickEdges(side);
            for (int i = 0; i < edges.Count - 1; i++)
            {
                NgonMeshStickEdge currentEdge = edges[i];
                NgonMeshStickEdge nextEdge = edges[i + 1];
                Line l = Line.Unset;
                if (currentEdge.EdgeIndex >= 0 && nextEdge.EdgeIndex >= 0)
                {
                    Utilities.EdgeSplitArgs args1 = new Utilities.EdgeSplitArgs(_mesh, currentEdge.EdgeIndex,
                        currentEdge.StartTopVertexIndex);
                    Utilities.EdgeSplitArgs args2 = new Utilities.EdgeSplitArgs(_mesh, nextEdge.EdgeIndex,
                        nextEdge.StartTopVertexIndex);

                    args1.MeasurementDirection = currentEdge.Tangent;
                    args2.MeasurementDirection = nextEdge.Tangent;

                    if (proportionalOffset)
                    {
                        args1.ProportionalDistance = offsetAmount;
                        args2.ProportionalDistance = offsetAmount;
                    }
                    else
                    {
                        args1.AbsoluteDistance = offsetAmount;
                        args2.AbsoluteDistance = offsetAmount;
                    }
                    l.From = args1.SplitPoint;
                    l.To = args2.SplitPoint;
                    ret.Add(l);
                }
            }

            return ret;
        }
        public List<Line> Lines
        {
            get
            {
                // One line for each run edge, between consecutive top vertices. The list is empty
                // when there are fewer than two vertices.
                List<Line> ret = new List<Line>();
                for (int i = 0; i < _topVertexIndices.Count - 1; i++)
                {
                    ret.Add(Utilities.GetLine(_mesh, _topVertexIndices[i], _topVertexIndices[i + 1]));
                }
                return ret;
            }
        }

        public List<int> EdgeIndices
        {
            // Returns the internal list itself, so any change a caller makes alters this edge.
            get { return _edgeIndices; }
        }

        public int StartTopVertexIndex
        {
            // Only valid after the run is filled. Create always leaves at least two vertices and
            // one edge.
            get { return _topVertexIndices[0]; }
        }

        public int EndTopVertexIndex
        {
            get { return _topVertexIndices[_topVertexIndices.Count - 1]; }
        }

        public int StartEdgeIndex
        {
            get { return _edgeIndices[0]; }
        }

        public int EndEdgeIndex
        {
            get { return _edgeIndices[_edgeIndices.Count - 1]; }
        }

        /// <summary>
        /// Returns -1 for a side other than 0 or 1, or when the side has no faces yet. A stored -1
        /// also means there is no face at that position.
        /// </summary>
        public int StartFaceIndex(int side)
        {

            if (side < 0 || side >= 2)
                return -1;

            if (_faceIndices[side].Count < 1)
                return -1;

            return _faceIndices[side][0];
        }

        public int EndFaceIndex(int side)
        {
            if (side < 0 || side >= 2)
                return -1;

            if (_faceIndices[side].Count < 1)
                return -1;
            return _faceIndices[side][_faceIndices[side].Count - 1];
        }

        /// <summary>
        /// Walking the run the other way round puts each flanking face on the opposite side. So
        /// Reverse reverses every list, exchanges the start and end ring edge arrays, and then Flip
        /// swaps the two sides. Example: start {a,b} and end {c,d} become start {d,c} and end
        /// {b,a}.
        /// </summary>
        public void Reverse()
        {
            _edgeIndices.Reverse();
            _topVertexIndices.Reverse();
            _faceIndices[0].Reverse();
            _faceIndices[1].Reverse();

            int[] temp = _startRingEdgeIndices;
            _startRingEdgeIndices = _endRingEdgeIndices;
            _endRingEdgeIndices = temp;
            _stickEdges[0].Reverse();
            _stickEdges[1].Reverse();
            _connectedFaceIndices[0].Reverse();
            _connectedFaceIndices[1].Reverse();
            Flip();
        }

        public NgonMeshEdge Reversed()
        {
            // Works on a copy, so this edge is left unchanged.
            NgonMeshEdge ret = new NgonMeshEdge(this);
            ret.Reverse();
            return ret;
        }
        /// <summary>
        /// Swaps side 0 and side 1 data while keeping the direction of the run. The ring edge
        /// arrays are swapped element by element; the list arrays are swapped by reference.
        /// </summary>
        public void Flip()
        {
            List<int> temp = _faceIndices[0];
            _faceIndices[0] = _faceIndices[1];
            _faceIndices[1] = temp;
            int tempInt = _startRingEdgeIndices[0];
            _startRingEdgeIndices[0] = _startRingEdgeIndices[1];
            _startRingEdgeIndices[1] = tempInt;
            tempInt = _endRingEdgeIndices[0];
            _endRingEdgeIndices[0] = _endRingEdgeIndices[1];
            _endRingEdgeIndices[1] = tempInt;
            List<NgonMeshStickEdge> tempEdges = _stickEdges[0];
            _stickEdges[0] = _stickEdges[1];
            _stickEdges[1] = tempEdges;
            List<int> tempInts = _connectedFaceIndices[0];
            _connectedFaceIndices[0] = _connectedFaceIndices[1];
            _connectedFaceIndices[1] = tempInts;

        }

        void GenerateFaceIndices()  // I.e. which face is on which side of an ngon edge
        {
            // The order of GetConnectedFaces decides which face seeds side 0. On a naked first
            // edge side 1 starts as -1; an edge with no faces throws.
            int[] connectedFaces = _mesh.TopologyEdges.GetConnectedFaces(_edgeIndices[0]);
            _faceIndices[0].Clear();
            _faceIndices[1].Clear();
            if (connectedFaces.Length >= 2)
            {
                _faceIndices[0].Add(connectedFaces[0]);
                _faceIndices[1].Add(connectedFaces[1]);
            }
            else if (connectedFaces.Length >= 1)
            {
                _faceIndices[0].Add(connectedFaces[0]);
                _faceIndices[1].Add(-1);
            }
            else
                throw new Exception("No connected faces for a mesh edge!");
            // Extends both sides one face per edge, so that _faceIndices[side][i] flanks
            // _edgeIndices[i]. A side with a known previous face goes round the shared vertex and
            // keeps the last face reached, or records -1 if that walk fails. A side whose previous
            // face was -1 takes any connected face of the next edge not already claimed at this
            // vertex, or -1 if none is left.
            for (int i = 1; i < _edgeIndices.Count; i++)
            {
                int topVertexIndex = _topVertexIndices[i];
                int prevEdgeIndex = _edgeIndices[i - 1];
                int edgeIndex = _edgeIndices[i];
                List<int> addedFaces = new List<int>();
                for (int side = 0; side < 2; side++)
                {
                    int prevFaceIndex = _faceIndices[side][_faceIndices[side].Count - 1];
                    if (prevFaceIndex >= 0)
                    {
                        List<int> faceIndices, edgeIndices;
                        if (Utilities.ConnectingFacesAndEdges(_mesh, topVertexIndex,
                            prevEdgeIndex, edgeIndex, prevFaceIndex,
                            out faceIndices, out edgeIndices))
                        {
                            int faceIndex = faceIndices[faceIndices.Count - 1];
                            _faceIndices[side].Add(faceIndex);
                            addedFaces.Add(faceIndex);
                        }
                        else
                        {
                            _faceIndices[side].Add(-1);
                        }
                    }

                }
                for (int side = 0; side < 2; side++)
                {
                    // This only holds when the first loop added nothing for the side, which
                    // happens when its previous face was -1.
                    if (_faceIndices[side].Count < i + 1)
                    {
                        List<int> candidateFaces = new List<int>(_mesh.TopologyEdges.GetConnectedFaces(edgeIndex));
                        foreach (int faceIndex in addedFaces)
                        {
                            // Removing the faces already claimed at this vertex stops both sides
                            // from getting the same face.
                            candidateFaces.Remove(faceIndex);
                        }
                        if (candidateFaces.Count > 0)
                        {
                            _faceIndices[side].Add(candidateFaces[0]);
                            addedFaces.Add(candidateFaces[0]);
                        }
                        else
                        {
                            _faceIndices[side].Add(-1);

                        }
                    }
                }
            }
        }

        public bool IsSame(NgonMeshEdge otherEdge, bool bMatchOrientation)
        {
            // Compares only the end vertices and the end edges, not the inner edges. With
            // bMatchOrientation false it also tries this run reversed, and that call passes true
            // so the recursion stops after one level.
            if (StartTopVertexIndex == otherEdge.StartTopVertexIndex && EndTopVertexIndex == otherEdge.EndTopVertexIndex &&
                StartEdgeIndex == otherEdge.StartEdgeIndex && EndEdgeIndex == otherEdge.EndEdgeIndex)
                return true;
            if (!bMatchOrientation)
            {
                return Reversed().IsSame(otherEdge, true);
            }
            else
            {
                return false;
            }
        }

        public List<NgonMeshEdge> AdjacentEdges(NgonMeshEdge ignoreThis, double cornerAngleTolDeg)
        {
            // Builds, through GetEdges, a run for every other boundary edge at this run's start
            // vertex. It skips the run on the same start edge and any run matching ignoreThis in
            // either direction, and keeps the runs that IsAdjacentTo accepts. Each candidate goes
            // through the full Create, so every call builds and walks several runs.
            List<NgonMeshEdge> ret2 = new List<NgonMeshEdge>();
            List<NgonMeshEdge> ret = _ngonMeshHelper.GetEdges(StartTopVertexIndex, StartEdgeIndex, cornerAngleTolDeg);
            foreach (NgonMeshEdge edge in ret)
            {
                if (edge.StartEdgeIndex != StartEdgeIndex && (ignoreThis == null || !edge.IsSame(ignoreThis, false)))

                {
                    if (IsAdjacentTo(edge))
                    {
                        ret2.Add(edge);
                    }
                }
            }
            return ret2;
        }

        public List<NgonMeshEdge> AdjacentEdges(double cornerAngleTolDeg)
        {
            return AdjacentEdges(null, cornerAngleTolDeg);
        }
        public bool IsAdjacentTo(NgonMeshEdge otherEdge, out int connectingTopVertexIndex)
        {
            // Two runs are adjacent when they share an end vertex and their edges there share a
            // face or an ngon; the shared vertex is reported, otherwise -1. Ends that do not match
            // are handled by reversing one or both runs until the shared vertex is the start of
            // both, so only the first branch does the face test.
            if (_mesh != otherEdge._mesh)
                throw new ArgumentException("Ngon edges need to be associated to same mesh");

            if (StartTopVertexIndex == otherEdge.StartTopVertexIndex)
            {
                if (Utilities.ConnectedFaces(_mesh, StartEdgeIndex, otherEdge.StartEdgeIndex).Length > 0)
                {
                    connectingTopVertexIndex = StartTopVertexIndex;
                    return true;
                }
                else if (Utilities.ConnectedNgons(_mesh, StartEdgeIndex, otherEdge.StartEdgeIndex).Count > 0)
                {
                    connectingTopVertexIndex = StartTopVertexIndex;
                    return true;
                }
                else
                {
                    connectingTopVertexIndex = -1;
                    return false;
                }

            }
            else if (StartTopVertexIndex == otherEdge.EndTopVertexIndex)
            {
                return IsAdjacentTo(otherEdge.Reversed(), out connectingTopVertexIndex);
            }
            else if (EndTopVertexIndex == otherEdge.StartTopVertexIndex)
            {
                return Reversed().IsAdjacentTo(otherEdge, out connectingTopVertexIndex);
            }
            else if (EndTopVertexIndex == otherEdge.EndTopVertexIndex)
            {

                return Reversed().IsAdjacentTo(otherEdge.Reversed(), out connectingTopVertexIndex);
            }
            else
            {
                connectingTopVertexIndex = -1;
                return false;
            }
        }
        public bool IsAdjacentTo(NgonMeshEdge otherEdge)
        {
            int connectingTopVertexIndex;
            return IsAdjacentTo(otherEdge, out connectingTopVertexIndex);
        }


        public static List<int> FollowNgonBoundary(NgonMeshHelper ngonMeshHelper, int edgeIndex, int topVertexIndex,
            int stopBeforeEdgeIndex, double cornerAngleTolDeg)
        {
            IGeometry geometry = ngonMeshHelper.Mesh;
            // Returns the boundary edges that continue on from edgeIndex through topVertexIndex,
            // in walk order. It goes on only when exactly one other boundary edge meets the vertex
            // and that edge is not stopBeforeEdgeIndex. When the vertex has two boundary edges,
            // the angle MeshEdgeAngleDeg reports must also be within cornerAngleTolDeg, so a sharp
            // corner ends the run. It then recurses from the far vertex of the chosen edge.
            if (edgeIndex < 0 || edgeIndex >= geometry.TopologyEdges.Count)
                throw new ArgumentException("Invalid edge argument to FollowNgonBoundary");

            IndexPair edgeVertices = geometry.TopologyEdges.GetTopologyVertices(edgeIndex);
            if (edgeVertices[0] != topVertexIndex && edgeVertices[1] != topVertexIndex)
                throw new ArgumentException("Invalid top vertex argument to FollowNgonBoundary");

            if (!ngonMeshHelper.IsBoundaryEdge(edgeIndex))
                throw new ArgumentException("Non ngon boundary edge passed to FollowNgonBoundary");

            List<int> boundaryEdges = ngonMeshHelper.BoundaryEdges(topVertexIndex);
            List<int> otherEdges = new List<int>();
            foreach (int boundaryEdge in boundaryEdges)
            {
                if (boundaryEdge != edgeIndex)
                    otherEdges.Add(boundaryEdge);
            }

            List<int> ret = new List<int>();
            if (otherEdges.Count == 1 && otherEdges[0] != stopBeforeEdgeIndex)
            {
                if (boundaryEdges.Count != 2 ||
                    Utilities.MeshEdgeAngleDeg(geometry, topVertexIndex, edgeIndex, otherEdges[0]) <= cornerAngleTolDeg)
                {
                    ret.Add(otherEdges[0]);
                    int nextTopVertexIndex = Utilities.OtherTopVertexIndex(geometry, otherEdges[0], topVertexIndex);
                    ret.AddRange(FollowNgonBoundary(ngonMeshHelper, otherEdges[0], nextTopVertexIndex,
                        stopBeforeEdgeIndex, cornerAngleTolDeg));
                }
            }
            return ret;
        }

        public static NgonMeshEdge Create(NgonMeshHelper ngonMeshHelper, int edgeIndex, int startTopVertexIndex, double cornerAngleTolDeg)
        {
            IGeometry mesh = ngonMeshHelper.Mesh;
            // Checks that the edge exists, touches the start vertex and is a boundary edge. A run
            // is grown along the boundary only when every connected face lies in an ngon; any
            // other case, including an edge with no faces, stays a single edge. Both paths then
            // run the three Generate steps, side 0 before side 1.
            if (!mesh.TopologyEdges.IsValidEdgeId(edgeIndex))
                throw new ArgumentException("Invalid edge argument to NgonMeshEdge.Create");

            IndexPair indexPair = mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
            if (indexPair[0] != startTopVertexIndex && indexPair[1] != startTopVertexIndex)
                throw new ArgumentException("Invalid start vertex argument to NgonMeshEdge.Create");

            if (!ngonMeshHelper.IsBoundaryEdge(edgeIndex))
                throw new ArgumentException("Non ngon boundary edge passed to NgonMeshEdge.Create");

            int[] connectedFaces = mesh.TopologyEdges.GetConnectedFaces(edgeIndex);

            bool inNgon = false;
            bool outsideNgon = false;
            for (int i = 0; i < connectedFaces.Length; i++)
            {
                if (-1 != mesh.Ngons.NgonIndexFromFaceIndex(connectedFaces[i]))
                {
                    inNgon = true;
                }
                else
                {
                    outsideNgon = true;
                }
            }
            if (inNgon && !outsideNgon)
            {
                NgonMeshEdge ngonMeshEdge = new NgonMeshEdge(ngonMeshHelper);
                ngonMeshEdge._edgeIndices.Add(edgeIndex);
                ngonMeshEdge._topVertexIndices.Add(startTopVertexIndex);
                ngonMeshEdge._topVertexIndices.Add(Utilities.OtherTopVertexIndex(mesh, edgeIndex, startTopVertexIndex));

                // Passing the seed edge as the stop edge ends the walk round a closed ngon outline
                // before it comes back to the seed.
                var backwardEdgeIndices = FollowNgonBoundary(ngonMeshHelper, edgeIndex, startTopVertexIndex,
                    edgeIndex, cornerAngleTolDeg);

                // Each backward edge is put at the front together with its far vertex, so after
                // this loop index 0 is the new start.
                foreach (int prevEdgeIndex in backwardEdgeIndices)
                {
                    ngonMeshEdge._edgeIndices.Insert(0, prevEdgeIndex);
                    ngonMeshEdge._topVertexIndices.Insert(0,
                        Utilities.OtherTopVertexIndex(mesh, prevEdgeIndex, ngonMeshEdge._topVertexIndices[0]));
                }
                // The forward walk stops before the current first edge, so on a closed loop the
                // backward and forward walks never claim the same edge.
                foreach (int nextEdgeIndex in FollowNgonBoundary(ngonMeshHelper, edgeIndex, Utilities.OtherTopVertexIndex(mesh, edgeIndex, startTopVertexIndex), ngonMeshEdge._edgeIndices[0], cornerAngleTolDeg))
                {
                    ngonMeshEdge._edgeIndices.Add(nextEdgeIndex);
                    ngonMeshEdge._topVertexIndices.Add(Utilities.OtherTopVertexIndex(mesh, nextEdgeIndex, ngonMeshEdge._topVertexIndices[ngonMeshEdge._topVertexIndices.Count - 1]));
                }

                ngonMeshEdge.GenerateFaceIndices();
                ngonMeshEdge.GenerateRingEdgeIndices(ngonMeshHelper);
                ngonMeshEdge.GenerateRingEdges(ngonMeshHelper, 0);
                ngonMeshEdge.GenerateRingEdges(ngonMeshHelper, 1);
                return ngonMeshEdge;
            }


            else
            {
                // These collection initializers add to the lists the constructor created; they do
                // not replace those lists.
                NgonMeshEdge simpleEdge = new NgonMeshEdge(ngonMeshHelper)
                {
                    _edgeIndices =
                {
                    edgeIndex
                },
                    _topVertexIndices =
                {
                    startTopVertexIndex, Utilities.OtherTopVertexIndex(mesh, edgeIndex, startTopVertexIndex)
                }
                };
                simpleEdge.GenerateFaceIndices();
                simpleEdge.GenerateRingEdgeIndices(ngonMeshHelper);
                simpleEdge.GenerateRingEdges(ngonMeshHelper, 0);
                simpleEdge.GenerateRingEdges(ngonMeshHelper, 1);
                return simpleEdge;
            }
        }

        private void GenerateRingEdgeIndices(NgonMeshHelper ngonMeshHelper)
        {
            // For each side, finds the boundary edge reached by going round the start vertex from
            // the start edge through the side's first face. It does the same at the end vertex
            // with the side's last face, and stores -1 where the side has no face. It needs at
            // least one face entry per side, which GenerateFaceIndices always adds.
            for (int i = 0; i < 2; i++)
            {
                if (_faceIndices[i][0] != -1)
                {
                    _startRingEdgeIndices[i] = ngonMeshHelper.NextBoundaryEdge(StartTopVertexIndex,
                        StartEdgeIndex, _faceIndices[i][0]);
                }
                else
                {
                    _startRingEdgeIndices[i] = -1;
                }
                if (_faceIndices[i][_faceIndices[i].Count - 1] != -1)
                {
                    _endRingEdgeIndices[i] = ngonMeshHelper.NextBoundaryEdge(EndTopVertexIndex,
                        EndEdgeIndex, _faceIndices[i][_faceIndices[i].Count - 1]);
                }
                else
                {
                    _endRingEdgeIndices[i] = -1;
                }
            }
        }

        public NgonMeshEdge Prev(double cornerAngleTolDeg)
        {
            // Reverses the run, steps past its end, and reverses the result so it runs in this
            // run's direction; a null result passes through unchanged.
            NgonMeshEdge res = Reversed().Next(cornerAngleTolDeg);
            return res?.Reversed();
        }
        public NgonMeshEdge Next(double cornerAngleTolDeg)
        {
            // Finds the run that continues past the end vertex, or returns null. It gives up at a
            // vertex with non-manifold edges, with more than one face group, or with more than
            // three other runs. The candidates are the runs adjacent to the end vertex's
            // neighbours but not adjacent to this run. Exactly one candidate must remain, and when
            // only one run leaves the vertex its angle must also be within tolerance.
            var nextEdges = _ngonMeshHelper.GetEdges(EndTopVertexIndex, EndEdgeIndex, cornerAngleTolDeg);
            VertexNeighborhood vertexNeighborhood = new VertexNeighborhood(_mesh, EndTopVertexIndex);
            if (vertexNeighborhood.NonManifoldEdges.Count > 0)
                return null;
            if (vertexNeighborhood.FaceGroups.Count > 1)
                return null;
            if (nextEdges.Count > 3)
                return null;
            List<NgonMeshEdge> adjList = new List<NgonMeshEdge>();
            // Reversing makes the end vertex the start, which is where AdjacentEdges looks for
            // neighbours.
            foreach (NgonMeshEdge edge1 in Reversed().AdjacentEdges(cornerAngleTolDeg))
            {
                foreach (NgonMeshEdge edge2 in edge1.AdjacentEdges(this, cornerAngleTolDeg))
                {
                    if (!IsAdjacentTo(edge2) && !Utilities.Contains(adjList, edge2, false))
                        adjList.Add(edge2);
                }
            }
            if (adjList.Count == 1)
            {
                if (nextEdges.Count != 1 || Utilities.MeshEdgeAngleDeg(_mesh, EndTopVertexIndex, EndEdgeIndex, adjList[0].StartEdgeIndex) <= cornerAngleTolDeg)
                {
                    return adjList[0];
                }
            }
            return null;
        }
    }
}
