/*
 * Adds mesh-based geometry queries to an EdgeChain and matches one chain against another. Points
 * and Normals sample the mesh at the chain's vertices, and SameOrientations compares two chains'
 * directions. MeasureMismatch pairs the edges of two equal-length chains by position and sums an
 * approximate twist angle and ruled-band area. FlipNRollToBestMatch uses Flip and Roll to try
 * every direction and starting edge, then keeps the lowest-scoring arrangement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace MeshUtilities
{
    class ExtendedEdgeChain: EdgeChain
    {
        /// <summary>
        /// Copies the chain through the base copy constructor. It also stores the mesh that its
        /// vertex and edge indices refer to, plus an object id.
        /// </summary>
        public ExtendedEdgeChain(EdgeChain chain, IGeometry mesh, Guid id): base(chain)
        {
            _mesh = mesh;
            Id = id;
        }

        public IGeometry Mesh
        {
            get
            {
                return _mesh;
            }
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// Yields EdgeCount + 1 points: the first entry's start, then each entry's end. A closed
        /// chain therefore repeats its first point at the end.
        /// </summary>
        public List<Point3d> Points
        {
            get
            {
                var result = new List<Point3d> { };
                for (int i = 0; i < EdgeCount; i++)
                {
                    var startIndex = _entries[i].StartVertexIndex;
                    var endIndex = _entries[i].EndVertexIndex;
                    if (i == 0)
                    {
                        var startPoint = Utilities.TopVertexPoint(Mesh, startIndex);
                        result.Add(startPoint);
                    }
                    var endPoint = Utilities.TopVertexPoint(Mesh, endIndex);
                    result.Add(endPoint);
                }
                return result;
            }
        }

        /// <summary>
        /// Yields one normal per vertex, EdgeCount + 1 in all. Each pass overwrites the slot
        /// appended by the previous pass with the unitized sum of the two adjacent edge normals,
        /// then appends its own edge normal. For edge normals n0 and n1 the result is [n0,
        /// unit(n0+n1), n1]. The two end slots are never averaged, even on a closed chain.
        /// </summary>
        public List<Vector3d> Normals
        {
            get
            {
                var result = new List<Vector3d> { };
                for (int i = 0; i < EdgeCount; i++)
                {
                    var iEdgeNormal = Utilities.EdgeNormal(Mesh, _entries[i].EdgeIndex);
                    if (i == 0)
                        result.Add(iEdgeNormal);
                    else
                    {
                        var iVertexNormal = result[i] + iEdgeNormal;
                        iVertexNormal.Unitize();
                        result[i] = iVertexNormal;
                    }
                    result.Add(iEdgeNormal);
                }
                return result;
            }
        }

        /// <summary>
        /// Normal of the first entry's edge; First() throws on an empty chain.
        /// </summary>
        public Vector3d StartNormal
        {
            get
            {
                var startEdgeIndex = _entries.First().EdgeIndex;
                var edgeNormal = Utilities.EdgeNormal(this.Mesh, startEdgeIndex);
                return edgeNormal;
            }
        }
        /// <summary>
        /// Returns false when the chains run opposite. If the start normals clearly point apart
        /// (dot below -0.1), the chains count as opposite only when their start-to-end chords point
        /// apart. Otherwise the ends are matched by distance. Take this chain from (0,0,0) to
        /// (10,0,0) and the other from (10,1,0) to (0,1,0): the crossed distances are 1 and 1
        /// against about 10.05 for matched ends, so the result is false.
        /// </summary>
        public bool SameOrientations(ExtendedEdgeChain other)
        {
            var points = new Point3d[] { StartPoint, EndPoint };
            var otherPoints = new Point3d[] { other.StartPoint, other.EndPoint };
            var vector = points[1] - points[0];
            var otherVector = otherPoints[1] - otherPoints[0];
            var startNormal = StartNormal;
            var otherStartNormal = other.StartNormal;
            Boolean reverseOrientation = false;
            if (startNormal * otherStartNormal < -0.1)
            {
                // edgeChains on opposite sides of a pleat
                if (vector * otherVector < 0)
                {
                    {
                        reverseOrientation = true;
                    }
                }
            }
            else if (Math.Min(points[0].DistanceTo(otherPoints[1]), points[1].DistanceTo(otherPoints[0]))
                  < Math.Min(points[0].DistanceTo(otherPoints[0]), points[1].DistanceTo(otherPoints[1])))
            {
                // reverse orientation 
                reverseOrientation = true;
            }

            return !reverseOrientation;
        }

        public Line GetEdgeLine(int index)
        {
            if(index < 0 || index >= _entries.Count)
            {
                throw new ArgumentException("Invalid index for ExtendedEdgeChain.GetEdgeLine");
            }
            var start = Utilities.TopVertexPoint(Mesh, _entries[index].StartVertexIndex);
            var end = Utilities.TopVertexPoint(Mesh, _entries[index].EndVertexIndex);
            return new Line(start, end);
        }

        /// <summary>
        /// Treats a.From, a.To, b.To, b.From as a quad and compares triangle normals sharing a
        /// side: A1 with B1 on the a.From–b.From side, and A2 with B2 on the a.To–b.To side. A
        /// flat, untwisted quad gives 1. A degenerate triangle whose cross product cannot be
        /// unitized makes that side count as 1.
        /// </summary>
        static double ApproxTweenSurfaceTwistCosine(Line a, Line b)
        {
            var A1 = Vector3d.CrossProduct(a.To - a.From, b.From - a.From);
            var A2 = Vector3d.CrossProduct(b.To - a.To, a.From - a.To);
            var B1 = Vector3d.CrossProduct(a.From - b.From, b.To - b.From);
            var B2 = Vector3d.CrossProduct(b.From - b.To, a.To - b.To);

            double cosine_a = A1.Unitize() && B1.Unitize() ? A1 * B1 : 1.0;
            double cosine_b = A2.Unitize() && B2.Unitize() ? A2 * B2 : 1.0;

            // Clamping to [-1, 1] keeps Math.Acos in MeasureMismatch from receiving a rounding
            // overshoot.
            return Math.Min(1.0, Math.Max(-1.0, Math.Min(cosine_a, cosine_b)));
        }

        /// <summary>
        /// Uses Heron's formula; sides 3, 4, 5 give s = 6 and sqrt(6·3·2·1) = 6. On near-collinear
        /// points rounding can push the product below zero, which is reported as zero area.
        /// </summary>
        static double TriangleArea(Point3d ptA, Point3d ptB, Point3d ptC)
        {
            double distAB = ptA.DistanceTo(ptB);
            double distBC = ptB.DistanceTo(ptC);
            double distCA = ptC.DistanceTo(ptA);

            double semiperimeter = (distAB + distBC + distCA) / 2;

            double area2 = semiperimeter * (semiperimeter - distAB) * (semiperimeter - distBC) * (semiperimeter - distCA);
            if (area2 < 0.0)
            {
                return 0.0;
            }
            return Math.Sqrt(area2);
        }

        /// <summary>
        /// Estimates the area of the ruled band between two segments by splitting it along the
        /// midline and recursing. With maxIterations 3 the band is cut into 2^3 = 8 strips, and
        /// each strip is estimated as a quad.
        /// </summary>
        static double ApproxTweenSurfaceArea(Line a, Line b, int maxIterations=3)
        {
            if (a.From == b.From && a.To == b.To) return 0.0;

            // Only reasonable thing to do when number iterations is zero
            if (maxIterations == 0)
            {
                // Each pair of linear segments represents a (potentially) non-planar quadrilateral.
                // Its area is approximated by averaging the areas of its two possible
                // triangulations.

                var ptA = a.From;
                var ptB = a.To;
                var ptC = b.To;
                var ptD = b.From;

                var areaABC = TriangleArea(ptA, ptB, ptC);
                var areaBCD = TriangleArea(ptB, ptC, ptD);
                var areaCDA = TriangleArea(ptC, ptD, ptA);
                var areaDAB = TriangleArea(ptD, ptA, ptB);
                // Each triangulation covers the quad once, so half the sum of all four triangles
                // is their mean.
                return (0.5 * (areaABC + areaBCD + areaCDA + areaDAB));
            }

            // The midline joins the midpoints of the two From ends and of the two To ends, halving
            // the band.
            var mid = new Line(0.5 * (a.From + b.From), 0.5 * (a.To + b.To));

            var areaAM = ApproxTweenSurfaceArea(a, mid, maxIterations - 1);
            var areaMB = ApproxTweenSurfaceArea(mid, b, maxIterations - 1);
            return areaAM + areaMB;
        }

        /// <summary>
        /// Shifts the start of a closed chain by one edge: entry 1 becomes first and the old first
        /// moves to the end. Entries are duplicated, so the previous list is left as it was.
        /// </summary>
        internal void Roll()
        {
            if (!IsClosed)
            {
                throw new Exception("Roll called on non-closed edge chain");
            }
            if (_entries.Count > 1)
            {
                var shiftedEdgeEntries = new List<EdgeChainEntry>();
                for (int i = 1; i < _entries.Count; i++)
                {
                    shiftedEdgeEntries.Add(_entries[i].Duplicate());
                }
                shiftedEdgeEntries.Add(_entries[0].Duplicate());
                _entries = shiftedEdgeEntries;
                // The new first entry's link is cleared, and the old first entry, now last, links
                // to the new first edge.
                _entries[0].ConnectedEdgeIndex = -1;
                _entries[_entries.Count - 1].ConnectedEdgeIndex = _entries[0].EdgeIndex;
            }
        }

        /// <summary>
        /// Reverses direction by copying entries in reverse order and flipping each one, so the old
        /// last edge becomes the first.
        /// </summary>
        internal void Flip()
        {
            var originalEntries = _entries;
            _entries = new List<EdgeChainEntry>();
            for (int i = originalEntries.Count - 1; i >= 0; i--)
            {
                var edgeToAdd = originalEntries[i].Duplicate();
                edgeToAdd.Flip();
                if (_entries.Count > 0)
                {
                    // The link comes from the inherited ConnectsTo, run on the entries already
                    // placed and looked up by the new entry's vertices.
                    edgeToAdd.ConnectedEdgeIndex = ConnectsTo(edgeToAdd.StartVertexIndex, edgeToAdd.EndVertexIndex).EdgeIndex;
                }
                else
                {
                    edgeToAdd.ConnectedEdgeIndex = -1;
                }
                _entries.Add(edgeToAdd);
            }
        }

        /// <summary>
        /// Edges are paired by position, so the scores depend on both chains' starting edge and
        /// direction. Twist sums Acos radians, and area sums the three-level band estimate.
        /// </summary>
        internal void MeasureMismatch(ExtendedEdgeChain otherEdgeChain, out double totalTwistAngle, out double totalArea)
        {
            if (this.Entries.Count != otherEdgeChain.Entries.Count)
            {
                throw new ArgumentException("Edge chain with incompatible entry count passed to MeasureMismatch");
            }
            totalTwistAngle = 0.0;
            totalArea = 0.0;
            for (int i = 0; i < this.Entries.Count; i++)
            {
                var line = this.GetEdgeLine(i);
                var otherLine = otherEdgeChain.GetEdgeLine(i);
                /// N.B. radian is not a distance compatible measure: will erase progress that looks best
                totalTwistAngle += Math.Acos(ApproxTweenSurfaceTwistCosine(line, otherLine));
                totalArea += ApproxTweenSurfaceArea(line, otherLine, 3);
            }
        }

        /// <summary>
        /// Tries both directions and every starting edge, 2 × EdgeCount candidates in all. Lowest
        /// total twist wins, and area only breaks exact ties. Roll throws on an open chain, so this
        /// completes only for closed chains.
        /// </summary>
        internal void FlipNRollToBestMatch(ExtendedEdgeChain referenceEdgeChain)
        {
            if (this.EdgeCount != referenceEdgeChain.EdgeCount)
            {
                throw new ArgumentException("Edge chain with incompatible edge count passed to FlipNRollToBestMatch");
            }
            ExtendedEdgeChain resultEdgeChain = null;
            double bestTwist = double.MaxValue;
            double bestArea = double.MaxValue;

            for (int i = 0; i < 2; i++)
            {
                var dup = new ExtendedEdgeChain(this.Duplicate(), this.Mesh, this.Id);
                if (i == 1)
                {
                    dup.Flip();
                }

                for (int j = 0; j < this.EdgeCount; j++)
                {
                    double newTwist;
                    double newArea;
                    dup.MeasureMismatch(referenceEdgeChain, out newTwist, out newArea);
                    if (newTwist < bestTwist)
                    {
                        resultEdgeChain = new ExtendedEdgeChain(dup.Duplicate(), dup.Mesh, dup.Id); // kludge needed as duplicate(chain) does not properly duplicate edge chains
                        bestTwist = newTwist;
                        bestArea = newArea;
                    }
                    else if (newTwist == bestTwist && newArea < bestArea)
                    {
                        resultEdgeChain = new ExtendedEdgeChain(dup.Duplicate(), dup.Mesh, dup.Id); // kludge needed as duplicate(chain) does not properly duplicate edge chains
                        bestTwist = newTwist;
                        bestArea = newArea;
                    }
                    // Rolling after each measurement visits every rotation once, and after
                    // EdgeCount rolls dup is back where it began.
                    dup.Roll();
                }
            }

            // The best candidate's entries replace this chain's; Mesh and Id are unchanged.
            this._entries = resultEdgeChain.Entries;
        }
    }
}
