/*
 * Exposes a Rhino mesh's face list through the IFaceList interface. Each call is forwarded to the
 * wrapped Mesh, so code written against IFaceList can read, index and add faces without using
 * Rhino face types.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class MeshFaceList : IFaceList
    {
        public Mesh Mesh { get; set; }

        public MeshFaceList(Mesh mesh)
        {
            this.Mesh = mesh;
        }
        
        public int Count
        {
            get
            {
                return Mesh.Faces.Count;
            }
        }

        /// <summary>
        /// Builds a new list holding 0 to Count - 1 on each read, so the ids are always contiguous
        /// and the caller owns the returned list.
        /// </summary>
        public List<int> FaceIds
        {
            get
            {
                List<int> faceIds = new List<int>();
                for (int id = 0; id < Mesh.Faces.Count; id++)
                {
                    faceIds.Add(id);
                }

                return faceIds;
            }
        }

        /// <summary>
        /// Returns a new wrapper on each access that holds the index, not a copy of the face, so
        /// later edits to that face show through it.
        /// </summary>
        public IFace this[int index]
        {
            get
            {
                return new MeshGeomFace(Mesh, index);
            }
        }

        public Point3d GetFaceCenter(int fi)
        {
            return Mesh.Faces.GetFaceCenter(fi);
        }

        /// <summary>
        /// Return true of faceId references valid face in this collection
        /// </summary>
        public bool IsValidFaceId(int faceId)
        {
            if (faceId >= 0 && faceId < Mesh.Faces.Count)
                return true;
            return false;
        }

        public int AddFace(int vi0, int vi1, int vi2, int vi3)
        {
            return Mesh.Faces.AddFace(vi0, vi1, vi2, vi3);
        }
    }
}
