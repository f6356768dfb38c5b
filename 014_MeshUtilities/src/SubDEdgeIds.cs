/*
 * Makes a SubD enumerable as a sequence of ints, handing each foreach a new SubDEdgeIdEnum over
 * the stored SubD; SubDTopologyEdges.EdgeIds returns one.
 */
using System.Collections;
using System.Collections.Generic;

using Rhino.Geometry;

namespace MeshUtilities
{
    class SubDEdgeIds : IEnumerable<int>, IEnumerable
    {
        private SubD _subd;

        public SubDEdgeIds(SubD subd)
        {
            _subd = subd;
        }

        public IEnumerator<int> GetEnumerator()
        {
            return new SubDEdgeIdEnum(_subd);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
