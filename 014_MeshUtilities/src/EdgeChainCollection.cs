/*
 * Groups mesh topology edges into connected EdgeChain objects over one shared IGeometry, taking
 * the edges one at a time. Each new edge is ignored if a chain already holds it. Otherwise it
 * starts a new chain, is attached to the one chain touching its vertices, or joins two such chains
 * into one. The chains can then be ordered in place with OrderAll, or searched for the
 * geometrically longest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace MeshUtilities
{
    class EdgeChainCollection
    {
        public IGeometry Mesh { get; private set; }

        List<EdgeChain> chains = new List<EdgeChain> { };

        public EdgeChainCollection(IGeometry mesh)
        {
            Mesh = mesh;
        }

        public int Count
        {
            get
            {
                return chains.Count;
            }
        }

        public EdgeChain this[int index]
        {
            get
            {
                return chains[index];
            }
        }

        /// <summary>
        /// Looks up the edge's two topology vertices on Mesh and passes them on as start and end.
        /// </summary>
        public void AddEdge(int edgeIndex)
        {
            var ends = Mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
            AddEdge(edgeIndex, ends[0], ends[1]);
        }

        /// <summary>
        /// The chains touching either end vertex decide the outcome. No chain gives a new
        /// single-edge chain, one chain gets the edge connected to it, and two chains are bridged
        /// by the edge.
        /// </summary>
        public void AddEdge(int edgeIndex, int startVertexIndex, int endVertexIndex)
        {
            if (chains.Count == 0)
            {
                chains.Add(new EdgeChain(this.Mesh, edgeIndex, startVertexIndex, endVertexIndex));
                return;
            }
            var localChain = FindEdge(edgeIndex);
            if (localChain == null)
            {
                var localChains = ConnectsTo(startVertexIndex, endVertexIndex);
                if (localChains.Length == 0)
                {
                    chains.Add(new EdgeChain(this.Mesh, edgeIndex, startVertexIndex, endVertexIndex));
                    return;
                }
                if (localChains.Length == 1)
                {
                    localChains[0].Connect(edgeIndex, startVertexIndex, endVertexIndex);
                    return;
                }
                if (localChains.Length == 2)
                {
                    // The second chain leaves the list, and after the bridging edge is connected
                    // its entries are appended to the first, so one merged chain remains.
                    chains.Remove(localChains[1]);
                    localChains[0].Connect(edgeIndex, startVertexIndex, endVertexIndex);
                    localChains[0].Append(localChains[1]);
                    return;
                }
                // Reached when three or more chains meet the edge's end vertices; no merge is
                // attempted then.
                throw new NotImplementedException("This should not be possible");
            }
        }

        /// <summary>
        /// Linear scan that returns the first chain holding the edge, or null.
        /// </summary>
        internal EdgeChain FindEdge(int edgeIndex)
        {
            foreach (var chain in chains)
            {
                if (chain.HasEdge(edgeIndex))
                {
                    return chain;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every chain whose ConnectsTo reports a match at the given vertices; the array
        /// may be empty.
        /// </summary>
        internal EdgeChain[] ConnectsTo(int startVertexIndex, int endVertexIndex)
        {
            var result = new List<EdgeChain>();
            foreach (var chain in chains)
            {
                if (chain.ConnectsTo(startVertexIndex, endVertexIndex) != null)
                {
                    result.Add(chain);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Returns null for an empty collection. Because the comparison is strict, the earliest
        /// chain wins on equal lengths.
        /// </summary>
        internal EdgeChain LongestChain()
        {
            EdgeChain longestChain = null;
            double longestLength = 0.0;
            foreach (var chain in chains)
            {
                var chainLength = chain.GeometricLength;
                if (longestChain == null || chainLength > longestLength)
                {
                    longestChain = chain;
                    longestLength = chainLength;
                }
            }
            return longestChain;
        }

        /// <summary>
        /// Every chain is ordered even after one fails; the result is false if any Order call
        /// returned false.
        /// </summary>
        internal bool OrderAll(bool bAllowJunctions)
        {
            var bRet = true;
            foreach (var chain in chains)
            {
                if (!chain.Order(bAllowJunctions))
                {
                    bRet = false;
                }
            }
            return bRet;
        }
    }
}
