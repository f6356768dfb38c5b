/*
 * Answers face queries on a SubDGeometry's SubD through the IFaceList interface. Ids are checked
 * by looking up a face pointer and accepting it only when its Id equals the requested id. The
 * indexer skips that check and leaves the lookup to SubDGeomFace.
 */
using System;
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class SubDFaceList : IFaceList
    {
        public SubDGeometry Geometry { get; set; }


        public SubDFaceList(SubDGeometry geometry)
        {
            this.Geometry = geometry;
        }


        public int Count
        {
            get { return Geometry.SubD.Faces.Count; }
        }


        public IFace this[int faceId]
        {
            get
            {
                return new SubDGeomFace(Geometry, faceId);
            }
        }


        public Point3d GetFaceCenter(int faceId)
        {
            var subDFacePtr = SubDFacePtr.FromSubDAndId(Geometry.SubD, faceId);
            // A mismatched Id means there is no such face, so the call falls through to
            // ArgumentException.
            if (subDFacePtr.Id == faceId)
            {
                var vertexCount = 0;
                var center = Point3d.Origin;
                foreach (var p in subDFacePtr.Vertices )
                {
                    ++vertexCount;
                    center += p.Location;
                }

                if (vertexCount == 0)
                {
                    throw new Exception( "GetFaceCenter failed: no vertices");
                }

                // Plain vertex average: a quad at (0,0,0), (2,0,0), (2,2,0) and (0,2,0) sums to
                // (4,4,0) and gives (1,1,0).
                return center / vertexCount;
            }

            throw new ArgumentException("Invalid face id");
        }

        public bool IsValidFaceId(int faceId)
        {
            var subDFacePtr = SubDFacePtr.FromSubDAndId(Geometry.SubD, faceId);
            if (subDFacePtr.Id == faceId)
            {
                return true;
            }

            return false;
        }
    }
}
