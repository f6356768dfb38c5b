/*
 * Supplies an INgonList for a SubD that holds no ngons: Count is zero, every face maps to ngon -1
 * and no id is valid.
 */
using Rhino.Geometry;

namespace MeshUtilities
{
    internal class SubDNgonList : INgonList
    {
        public SubD SubD { get; set; }

        public SubDNgonList(SubD subD)
        {
            SubD = subD;
        }


        public int Count => 0;


        public int NgonIndexFromFaceIndex(int faceIndex)
        {
            return -1;
        }

        public bool IsValidNgonId(int ngonId)
        {
            return false;
        }

    }
}
