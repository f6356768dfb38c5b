/*
 * Works out which topology edges are ngon boundaries and answers boundary questions around
 * vertices. The constructor marks naked edges, edges with no faces or more than two, and edges
 * whose two faces do not lie in exactly one shared ngon. It also marks every edge of each ngon's
 * outline, so edges inside a single ngon stay unmarked. NgonMeshEdge uses these queries, and
 * GetEdges in turn builds runs through NgonMeshEdge.Create.
 */
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeshUtilities
{
    class EasyIntBoolMap
    {
        public EasyIntBoolMap()
        {
        }
    }

    class NgonMeshHelper
    {
        IGeometry _mesh;
        HashSet<int> _boundaryEdges;
        public NgonMeshHelper(IGeometry mesh)
        {
            _mesh = mesh;
            // One flag per ngon, so each outline is traced only once, on the first interior edge
            // found in it.
            var ngonsAdded = new bool[_mesh.Ngons.Count];
            _boundaryEdges = new HashSet<int>();
            foreach (int i in _mesh.TopologyEdges.EdgeIds)
            {
                if (!_boundaryEdges.Contains(i))
                {
                    int[] faceIndices = _mesh.TopologyEdges.GetConnectedFaces(i);
                    if (faceIndices.Length == 1)
                        _boundaryEdges.Add(i);
                    else if (faceIndices.Length == 2)
                    {
                        var ngonIndices = Utilities.ConnectedNgonIndices(_mesh, faceIndices, out bool inNgon);
                        if (!inNgon)
                            _boundaryEdges.Add(i);
                        else if (ngonIndices.Count != 1)
                            _boundaryEdges.Add(i);
                        else if (!ngonsAdded[ngonIndices[0]])
                        {
                            // Consecutive outline vertices, wrapping from last to first through
                            // the modulo, give the outline edges once mapped to topology vertices.
                            uint[] ngonVertices = _mesh.Ngons[ngonIndices[0]].BoundaryVertexIndexList();
                            for (int j = 0; j < ngonVertices.Length; j++)
                            {
                                int iTop1 = _mesh.TopologyVertices.TopologyVertexIndex((int)ngonVertices[j]);
                                int iTop2 = _mesh.TopologyVertices.TopologyVertexIndex((int)ngonVertices[(j + 1) % ngonVertices.Length]);
                                int iEdge = _mesh.TopologyEdges.GetEdgeIndex(iTop1, iTop2);
                                _boundaryEdges.Add(iEdge);
                            }
                            ngonsAdded[ngonIndices[0]] = true;
                        }
                    }
                    else
                        _boundaryEdges.Add(i);
                }
            }
        }

        public List<int> BoundaryEdges(int topVertexIndex)
        {
            List<int> ret = new List<int>();
            int[] connectedEdges = _mesh.TopologyVertices.ConnectedEdges(topVertexIndex);
            foreach (int i in connectedEdges)
            {
                if (IsBoundaryEdge(i))
                {
                    ret.Add(i);
                }
            }
            return ret;
        }

        public int NextBoundaryEdge(int topVertexIndex, int startEdgeIndex, int startFaceIndex)
        {
            // Returns the first boundary edge met going round topVertexIndex from startEdgeIndex
            // through startFaceIndex, with no target edge given (-1). Returns -1 if none is met.
            List<int> faceIndices, edgeIndices;
            Utilities.ConnectingFacesAndEdges(_mesh, topVertexIndex, startEdgeIndex, -1, startFaceIndex, out faceIndices, out edgeIndices);
            foreach (int i in edgeIndices)
            {
                if (IsBoundaryEdge(i))
                {
                    return i;
                }
            }
            return -1;
        }

        public IGeometry Mesh
        { get { return _mesh; } }
        public List<NgonMeshEdge> GetEdges(int topVertexIndex, int ignoreEdgeIndex, double cornerAngleTolDeg)
        {
            // Builds one run with NgonMeshEdge.Create for each boundary edge at the vertex except
            // ignoreEdgeIndex. Runs equal in either direction to one already listed are dropped.
            // Throws for an invalid vertex.
            if (!_mesh.TopologyVertices.IsValidTopologyVertexId(topVertexIndex))
                throw new ArgumentException("Invalid vertex argument");

            int[] connectedEdges = _mesh.TopologyVertices.ConnectedEdges(topVertexIndex);

            List<NgonMeshEdge> ret = new List<NgonMeshEdge>();
            foreach (int i in connectedEdges)
            {
                if (IsBoundaryEdge(i) && i != ignoreEdgeIndex)
                {
                    NgonMeshEdge ngonMeshEdge = NgonMeshEdge.Create(this, i, topVertexIndex, cornerAngleTolDeg);
                    if (!Utilities.Contains(ret, ngonMeshEdge, false))
                        ret.Add(ngonMeshEdge);
                }
            }
            return ret;
        }
        public bool IsBoundaryEdge(int edgeIndex)
        { return _boundaryEdges.Contains(edgeIndex); }
    }
}
