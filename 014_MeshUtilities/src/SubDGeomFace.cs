/*
 * Presents one SubD face as an IFace, resolving its pointer once through Geometry.FaceById at
 * construction; vertex ids come from that pointer by corner index.
 */
using System;
using Rhino.Geometry;

namespace MeshUtilities
{
    class SubDGeomFace : IFace
    {
        public SubDGeometry Geometry { get; set; }
        public int FaceId { get; set; }
        SubDFacePtr FacePtr { get; set; }

        public SubDGeomFace(SubDGeometry geometry, int faceId)
        {
            Geometry = geometry;
            FaceId = faceId;
            FacePtr = geometry.FaceById(faceId);
        }


        public int VertexCount => FacePtr.EdgeVertexCount;

        public int VertexId(int index)
        {
            if ( index >= 0 && index < VertexCount )
            {
                return FacePtr.VertexAt(index).Id;
            }

            throw new ArgumentOutOfRangeException("Invalid index");
        }

        /// <summary>
        /// Indexes clamp to the last corner, so on a triangle D repeats C (Min(3, 2) = 2); a face
        /// with no corners gives index -1 and throws.
        /// </summary>
        public int A => VertexId(Math.Min(0, VertexCount - 1));

        public int B => VertexId(Math.Min(1, VertexCount - 1));

        public int C => VertexId(Math.Min(2, VertexCount - 1));

        public int D => VertexId(Math.Min(3, VertexCount - 1));
        public bool IsQuad => VertexCount == 4;
    }
}
