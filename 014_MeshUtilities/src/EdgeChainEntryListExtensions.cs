/*
 * Turns lists of edge-chain entries into walk order, and converts between edge chains and Rhino
 * mesh sub-object selections. Ordered indexes entries by vertex and classifies vertices of degree
 * one as ends and above two as junctions. It then walks either an open path from an end or a
 * closed loop back to its start, rebuilding each entry so its start vertex is the previous entry's
 * end. ToSortedEdgeChains feeds each object's selected mesh edges through EdgeChainCollection and
 * keeps the chains that order cleanly; ToMeshSubObjectSelection goes the other way for one chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace MeshUtilities
{
    static class EdgeChainEntryListExtensions
    {
        /// <summary>
        /// Returns null when junctions are present but not allowed. It throws on a duplicate edge,
        /// on junctions when they are allowed, and on any end count other than two or zero. New
        /// entries are built, so the input list keeps its order.
        /// </summary>
        static internal List<EdgeChainEntry> Ordered(this List<EdgeChainEntry> edgeChainEntries, bool bAllowJunctions)
        {
            var result = new List<EdgeChainEntry>();
            // Both maps hold positions in edgeChainEntries, not edge or vertex indices. vertexMap
            // lists every entry touching a vertex, while edgeMap only serves to detect repeated
            // edges.
            var edgeMap = new Dictionary<int, List<int>>();
            var vertexMap = new Dictionary<int, List<int>>();
            for (int i = 0; i < edgeChainEntries.Count; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    var vertexIndex = edgeChainEntries[i].VertexIndices[j];
                    List<int> indices;
                    if (!vertexMap.TryGetValue(vertexIndex, out indices))
                    {
                        indices = new List<int> { };
                        vertexMap[vertexIndex] = indices;
                    }
                    indices.Add(i);
                }
                var edgeIndex = edgeChainEntries[i].EdgeIndex;
                List<int> edgeIndices;
                if (!edgeMap.TryGetValue(edgeIndex, out edgeIndices))
                {
                    edgeIndices = new List<int> { };
                    edgeMap[edgeIndex] = edgeIndices;
                }
                else
                {
                    // A repeated edge would count twice toward the degree of both its vertices.
                    throw new Exception("Expecting no duplicate entries");
                }
                edgeIndices.Add(i);
            }
            var ends = new List<int> { };
            var junctions = new List<int> { };
            foreach (var vertexIndexListPair in vertexMap)
            {
                var vertexIndex = vertexIndexListPair.Key;
                var indices = vertexIndexListPair.Value;
                // Degree 1 marks a path end and more than 2 a branch; degree 2 is an ordinary
                // interior vertex.
                if (indices.Count == 1) ends.Add(vertexIndex);
                if (indices.Count > 2) junctions.Add(vertexIndex);
            }
            if (!bAllowJunctions && junctions.Count > 0)
            {
                return null;
            }
            // Open path. For example, entries (edge 5: 1-2) and (edge 7: 3-2) give vertexMap
            // {1:[0], 2:[0,1], 3:[1]}. Starting at end 1, the walk emits {5: 1→2}, passes through
            // vertex 2 to emit {7: 2→3}, and stops at end 3. Which end becomes the start follows
            // the dictionary's enumeration order.
            if (ends.Count == 2 && junctions.Count == 0)
            {
                var startVertexIndex = ends[0];
                var endVertexIndex = ends[1];
                // Despite its name, edgeIndex holds a position in edgeChainEntries; an end vertex
                // has exactly one such position.
                var edgeIndex = vertexMap[startVertexIndex][0];
                var currentVertexIndex = startVertexIndex;
                while (true)
                {
                    var edgeChainEntry = edgeChainEntries[edgeIndex];
                    // The next vertex is whichever end of the stored entry is not the current one,
                    // so input entries may point either way.
                    var newVertexIndex = (edgeChainEntry.StartVertexIndex != currentVertexIndex) ? edgeChainEntry.StartVertexIndex : edgeChainEntry.EndVertexIndex;
                    var newEdgeChainEntry = new EdgeChainEntry
                    {
                        EdgeIndex = edgeChainEntry.EdgeIndex,
                        StartVertexIndex = currentVertexIndex,
                        EndVertexIndex = newVertexIndex
                    };
                    result.Add(newEdgeChainEntry);
                    if (newVertexIndex == endVertexIndex) break;
                    // Every vertex passed before the far end must have degree 2, or the walk has
                    // left a simple path.
                    if (vertexMap[newVertexIndex].Count != 2)
                    {
                        throw new Exception("Internal error 1 in Ordered extension");
                    }
                    int nextEdgeIndex;

                    // Takes the entry at this vertex other than the one just walked.
                    if (vertexMap[newVertexIndex][0] == edgeIndex)
                    {
                        nextEdgeIndex = vertexMap[newVertexIndex][1];
                    }
                    else if (vertexMap[newVertexIndex][1] == edgeIndex)
                    {
                        nextEdgeIndex = vertexMap[newVertexIndex][0];
                    }
                    else
                    {
                        throw new Exception("Internal error 2 in Ordered extension");
                    }
                    // Records the following entry's mesh edge index. The final entry of the walk
                    // never reaches this line.
                    newEdgeChainEntry.ConnectedEdgeIndex = edgeChainEntries[nextEdgeIndex].EdgeIndex;
                    edgeIndex = nextEdgeIndex;
                    currentVertexIndex = newVertexIndex;
                }
            }
            else if (ends.Count == 0 && junctions.Count == 0)
            {
                // Closed loop: start and end are the same vertex, taken from the first entry, and
                // the walk stops on returning there.
                var startVertexIndex = edgeChainEntries[0].VertexIndices[0];
                var endVertexIndex = edgeChainEntries[0].VertexIndices[0];
                var edgeIndex = vertexMap[startVertexIndex][0];
                var currentVertexIndex = startVertexIndex;
                while (true)
                {
                    var edgeChainEntry = edgeChainEntries[edgeIndex];
                    var newVertexIndex = (edgeChainEntry.StartVertexIndex != currentVertexIndex) ? edgeChainEntry.StartVertexIndex : edgeChainEntry.EndVertexIndex;
                    var newEdgeChainEntry = new EdgeChainEntry
                    {
                        EdgeIndex = edgeChainEntry.EdgeIndex,
                        StartVertexIndex = currentVertexIndex,
                        EndVertexIndex = newVertexIndex
                    };
                    result.Add(newEdgeChainEntry);
                    if (newVertexIndex == endVertexIndex) break;
                    if (vertexMap[newVertexIndex].Count != 2)
                    {
                        throw new Exception("Internal error 1 in Ordered extension");
                    }
                    int nextEdgeIndex;

                    if (vertexMap[newVertexIndex][0] == edgeIndex)
                    {
                        nextEdgeIndex = vertexMap[newVertexIndex][1];
                    }
                    else if (vertexMap[newVertexIndex][1] == edgeIndex)
                    {
                        nextEdgeIndex = vertexMap[newVertexIndex][0];
                    }
                    else
                    {
                        throw new Exception("Internal error 2 in Ordered extension");
                    }
                    newEdgeChainEntry.ConnectedEdgeIndex = edgeChainEntries[nextEdgeIndex].EdgeIndex;
                    edgeIndex = nextEdgeIndex;
                    currentVertexIndex = newVertexIndex;
                }
            }

            else throw new NotImplementedException(string.Format("Ordered implementation missing for {0} ends and {1} junctions", ends.Count, junctions.Count));
            // Several separate cycles pass the degree checks, but only one is walked, so this
            // count check catches them.
            if (result.Count != edgeChainEntries.Count)
            {
                throw new Exception("Internal error 3 in Ordered extension");
            }
            return result;
        }

        /// <summary>
        /// Builds one ObjRef per entry, each pointing at that entry's topology edge on objectId,
        /// and wraps them as a topology-edge selection.
        /// </summary>
        internal static void ToMeshSubObjectSelection(this EdgeChain edgeChain, Guid objectId, out MeshSubObjectSelection meshSubObjectSelection)
        {
            var objRefs = new List<ObjRef> { };
            foreach (var entry in edgeChain.Entries)
            {
                var objRef = new ObjRef(objectId);
                objRef.SetSelectionComponent(new ComponentIndex(ComponentIndexType.MeshTopologyEdge, entry.EdgeIndex));
                objRefs.Add(objRef);
            }
            meshSubObjectSelection = new MeshSubObjectSelection(objRefs, ComponentIndexType.MeshTopologyEdge);
        }

        /// <summary>
        /// ids runs parallel to edgeChains and names the object each chain came from. Objects that
        /// yield no geometry are skipped without affecting cleanChainsOnly.
        /// </summary>
        internal static void ToSortedEdgeChains(this MeshSubObjectSelection meshSubObjectSelection, Rhino.RhinoDoc doc, out List<EdgeChain> edgeChains, out List<Guid> ids, out bool cleanChainsOnly)
        {
            cleanChainsOnly = true;
            edgeChains = new List<EdgeChain> { };
            ids = new List<Guid> { };
            foreach (var objectComponentIndex in meshSubObjectSelection.ObjectComponenIndices)
            {
                var geometry = Geometry.FromObject(doc.Objects.Find(objectComponentIndex.Key));
                if (geometry != null)
                {
                    var edgeChainCollection = new EdgeChainCollection(geometry);
                    foreach (var componentIndex in objectComponentIndex.Value)
                    {
                        var edgeIndex = componentIndex.Index;
                        var ends = geometry.TopologyEdges.GetTopologyVertices(edgeIndex);
                        edgeChainCollection.AddEdge(edgeIndex, ends[0], ends[1]);
                    }
                    for (int i = 0; i < edgeChainCollection.Count; i++)
                    {
                        // Only chains whose Order(false) succeeds are returned; one failure clears
                        // cleanChainsOnly, but the remaining chains are still collected.
                        if (edgeChainCollection[i].Order(false))
                        {
                            edgeChains.Add(edgeChainCollection[i]);
                            ids.Add(objectComponentIndex.Key);
                        }
                        else
                        {
                            // some are not clean, but do what you can
                            cleanChainsOnly = false;
                        }
                    }
                }
            }
        }
    }
}
