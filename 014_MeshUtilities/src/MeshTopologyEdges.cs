/*
 * Forwards topology edge queries for a Rhino mesh to Mesh.TopologyEdges behind ITopologyEdges. On
 * top of that it adds a naked-edge test through Utilities, an edge lookup that also reports
 * direction, a range check, and an enumerable of all edge ids. The enumerable is built from two
 * nested classes: MeshEdgeIds creates a new MeshEdgeIdEnum for each enumeration, and that
 * enumerator steps through 0 to Count - 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class MeshTopologyEdges:ITopologyEdges
    {
        public Mesh Mesh { get; set; }

        public MeshTopologyEdges(Mesh mesh)
        {
            this.Mesh = mesh;
        }

        public int[] GetConnectedFaces(int topologyEdgeIndex)
        {
            return Mesh.TopologyEdges.GetConnectedFaces(topologyEdgeIndex);
        }

        public int[] GetConnectedFaces(int topologyEdgeIndex, out bool[] faceOrientationMatchesEdgeDirection)
        {
            return Mesh.TopologyEdges.GetConnectedFaces(topologyEdgeIndex, out faceOrientationMatchesEdgeDirection);
        }

        public int Count {
            get
            {
                return Mesh.TopologyEdges.Count;
            }
        }

        public Line EdgeLine(int topologyEdgeIndex)
        {
            return Mesh.TopologyEdges.EdgeLine(topologyEdgeIndex);
        }

        public IEnumerable<int> EdgeIds
        {
            get
            {
                return new MeshEdgeIds(Mesh);
            }
        }

        public IndexPair GetTopologyVertices(int topologyEdgeIndex)
        {
            return Mesh.TopologyEdges.GetTopologyVertices(topologyEdgeIndex);
        }

        public int[] GetEdgesForFace(int faceIndex)
        {
            return Mesh.TopologyEdges.GetEdgesForFace(faceIndex);
         }

        public bool IsNaked(int edgeIndex)
        {
            return Utilities.IsNakedEdge(Mesh,edgeIndex);
        }

        public int GetEdgeIndex(int tvi0, int tvi1)
        {
            return Mesh.TopologyEdges.GetEdgeIndex(tvi0, tvi1);
        }

        /// <summary>
        /// Reports whether the stored edge runs from tvi0 to tvi1. For an edge stored as (5, 9),
        /// asking with (5, 9) gives true and asking with (9, 5) gives false; a negative index,
        /// meaning no edge was found, also gives false.
        /// </summary>
        public int GetEdgeIndex(int tvi0, int tvi1, out bool sameOrientation)
        {
            int edgeIndex = GetEdgeIndex(tvi0, tvi1);
            sameOrientation = edgeIndex >= 0 && Mesh.TopologyEdges.GetTopologyVertices(edgeIndex).I == tvi0;
            return edgeIndex;
        }
        
        /// <summary>
        /// Valid ids are 0 to Count - 1 for the current topology, and anything else returns false.
        /// </summary>
        public bool IsValidEdgeId(int edgeId)
        {
            if (edgeId < 0)
            {
                return false;
            }
            if (edgeId >= Mesh.TopologyEdges.Count)
            {
                return false;
            }
            return true;
        }

        public int[] GetEdgesForFace(int faceId, out bool[] sameOrientation)
        {
            return Mesh.TopologyEdges.GetEdgesForFace(faceId, out sameOrientation);
        }

        /// <summary>
        /// Enumerable view of the edge ids; each GetEnumerator call returns an independent
        /// enumerator positioned before the first id.
        /// </summary>
        class MeshEdgeIds:IEnumerable<int>
        {
            Mesh _mesh;
            public MeshEdgeIds(Mesh mesh)
            {
                _mesh = mesh;
            }

            public IEnumerator<int> GetEnumerator()
            {
                return new MeshEdgeIdEnum(_mesh);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        class MeshEdgeIdEnum : IEnumerator<int>
        {
            Mesh _mesh;
            int _nextId;

            public MeshEdgeIdEnum(Mesh mesh)
            {
                _mesh = mesh;
                _nextId = -1;
            }

            /// <summary>
            /// The count is read again on every step, so enumeration stops at the edge count
            /// current at that moment rather than a count taken at the start.
            /// </summary>
            public bool MoveNext()
            {
                _nextId++;
                return _nextId < _mesh.TopologyEdges.Count;
            }

            public void Reset()
            {
                _nextId = -1;
            }

            public int Current
            {
                get 
                {
                    // Before the first MoveNext, or after MoveNext returns false, the position
                    // lies outside 0 to Count - 1, so reading Current throws.
                    if( 0 <= _nextId && _nextId < _mesh.TopologyEdges.Count )
                    {
                        return _nextId; 
                    }
                    throw new InvalidOperationException();
                }
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }

            #region IDisposable Support

            private bool disposedValue = false; // To detect redundant calls

            /// <summary>
            /// Releases the mesh reference and rewinds the position once; repeat calls do nothing
            /// because disposedValue stays set.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    _mesh = null;
                    _nextId = -1;
                }
                disposedValue = true;
            }

            ~MeshEdgeIdEnum()
            {
                Dispose(false);
            }

            //
            // This code added to correctly implement the disposable pattern.
            public void Dispose()
            {
                // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion
        }
    }
}
