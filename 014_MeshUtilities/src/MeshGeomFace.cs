/*
 * Presents one face of a Rhino mesh as an IFace by keeping the mesh and a face index, and reading
 * Mesh.Faces again on every access, so values always reflect the face currently at that index.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class MeshGeomFace : IFace
    {
        public Mesh Mesh { get; set; }
        public int FaceIndex { get; set; }

        public MeshGeomFace(Mesh mesh, int faceIndex)
        {
            this.Mesh = mesh;
            this.FaceIndex = faceIndex;
        }

        public int A
        {
            get
            {
                return Mesh.Faces[FaceIndex].A;
            }
        }

        public int B
        {
            get
            {
                return Mesh.Faces[FaceIndex].B;
            }
        }

        public int C
        {
            get
            {
                return Mesh.Faces[FaceIndex].C;
            }
        }

        public int D
        {
            get
            {
                return Mesh.Faces[FaceIndex].D;
            }
        }

        public bool IsQuad
        {
            get
            {
                return Mesh.Faces[FaceIndex].IsQuad;
            }
        }

        public int VertexCount
        {
            get
            {
                // A triangle's D repeats C, so only the quad flag decides whether three or four
                // corners count.
                return Mesh.Faces[FaceIndex].IsQuad ? 4 : 3;
            }
        }

        public void Flip()
        {
            // MeshFace is a struct, so Flip returns a reversed copy, and that copy must be written
            // back with SetFace for the mesh to change.
            MeshFace flipped = Mesh.Faces[FaceIndex].Flip();
            Mesh.Faces.SetFace(FaceIndex, flipped);
        }

        public int VertexId(int index)
        {
            return Mesh.Faces[FaceIndex][index];
        }
    }
}
