/*
 * Wraps a Rhino mesh's vertex normals behind INormals; reads return single precision, while
 * SetNormal takes a double-precision vector and passes it to Mesh.Normals.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
    class MeshNormals: INormals
    {
        public Mesh Mesh { get; set; }

        public MeshNormals(Mesh mesh)
        {
            this.Mesh = mesh;
        }

        public int Count
        {
            get
            {
                return Mesh.Normals.Count;
            }
        }

        public Vector3f this[int index]
        {
            get
            {
                return Mesh.Normals[index];
            }
        }

        public void ComputeNormals()
        {
            Mesh.Normals.ComputeNormals();
        }
        public void SetNormal(int vi, Vector3d vector3d)
        {
            Mesh.Normals.SetNormal(vi, vector3d);
        }
    }
}
