/*
 * Exposes a Rhino mesh's ngons through INgonList and INgon. The list hands out a new MeshGeomNgon
 * for each index, and that ngon reads Mesh.Ngons again on every call rather than storing the ngon.
 */
using System;
using Rhino.Geometry;

namespace MeshUtilities
{
    class MeshNgonList : INgonList
    {
        public Mesh Mesh { get; private set; }

        public MeshNgonList(Mesh mesh)
        {
            this.Mesh = mesh;
        }

        public INgon this[int index]
        {
            get
            {
                return new MeshGeomNgon(Mesh, index);
            }
        }

        public int Count
        {
            get
            {
                return Mesh.Ngons.Count;
            }
        }

        public int NgonIndexFromFaceIndex(int faceIndex)
        {
            return Mesh.Ngons.NgonIndexFromFaceIndex(faceIndex);
        }

        /// <summary>
        /// Checks only that the id lies in the range 0 to Count - 1 for the current ngon count.
        /// </summary>
        public bool IsValidNgonId(int ngonId)
        {
            if (ngonId >= 0 && ngonId < this.Mesh.Ngons.Count)
            {
                return true;
            }
            return false;
        }
    }

    class MeshGeomNgon : INgon
    {
        public Mesh Mesh { get; set; }
        public int NgonIndex { get; set; }

        public MeshGeomNgon(Mesh mesh, int ngonIndex)
        {
            this.Mesh = mesh;
            this.NgonIndex = ngonIndex;
        }

        /// <summary>
        /// Returns Rhino's boundary vertex indices as they are, as unsigned integers.
        /// </summary>
        public uint[] BoundaryVertexIndexList()
        {
            return Mesh.Ngons[NgonIndex].BoundaryVertexIndexList();
        }
    }
}
