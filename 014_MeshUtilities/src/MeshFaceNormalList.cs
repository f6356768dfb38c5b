/*
 * Wraps a Rhino mesh's face normals behind IFaceNormalList, passing every read, recompute, clear
 * and set straight to Mesh.FaceNormals without caching anything.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
    class MeshFaceNormalList : IFaceNormalList
    {
        public Mesh Mesh { get; set; }

        public MeshFaceNormalList(Mesh mesh)
        {
            this.Mesh = mesh;
        }

        public int Count
        {
            get
            {
                return Mesh.FaceNormals.Count;
            }
        }

        public Vector3f this[int index]
        {
            get
            {
                return Mesh.FaceNormals[index];
            }
        }

        public void ComputeFaceNormals()
        {
            Mesh.FaceNormals.ComputeFaceNormals();
        }
        public void Clear()
        {
            Mesh.FaceNormals.Clear();
        }
        /// <summary>
        /// Takes a double-precision vector even though the indexer returns single-precision ones,
        /// so a reversed Vector3d can be passed in directly.
        /// </summary>
        public void SetFaceNormal(int fi, Vector3d flippedFaceNormal)
        {
            Mesh.FaceNormals.SetFaceNormal(fi, flippedFaceNormal);
        }
    }
}
