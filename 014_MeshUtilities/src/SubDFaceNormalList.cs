/*
 * Gives a SubD an IFaceNormalList that holds no normals: Count is zero and every index lookup
 * throws, whatever the face id.
 */
using System;
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class SubDFaceNormalList : IFaceNormalList
    {
        public SubD SubD { get; set; }


        public SubDFaceNormalList(SubD subd)
        {
            SubD = subd;
        }


        public int Count => 0;


        public Vector3f this[int faceId]
        {
            get
            {
                throw new Exception("Invalid call");
            }
        }
    }
}
