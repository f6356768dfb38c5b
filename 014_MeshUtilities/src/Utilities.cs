/*
 * Edits Rhino meshes in place or into copies. It blends new vertices, with their normals, texture
 * coordinates and colors, from weighted source vertices. It splits edges and re-facets the faces
 * around the splits, copies and appends meshes while keeping index maps, answers topology
 * questions, snaps vertices to other geometry, and runs the interactive prompts for picking mesh
 * edges and faces. The main edit path fills a split dictionary through AddEdgeSplitVertex on a
 * duplicate of the mesh. ApplyEdgeSplits then rewrites each split face in that duplicate, reusing
 * the face's own slot for its first piece, and NgonTool.DoNgons regroups the pieces. A second path
 * feeds ExtendedMeshEdgeSplitData to FaceTesselator, which uses one shared NewEdgeVertexMap so
 * faces on a common edge reuse its new vertices.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Collections;
using Input = Rhino.Input;

namespace MeshUtilities
{
    static class Utilities
    {
      /// <summary>
      /// Narrows t to float and forwards to the two-vertex float overload. vi0 and vi1 index
      /// sourceMesh, while the returned index belongs to targetMesh.
      /// </summary>
      public static int AddNewMeshVertex(Mesh sourceMesh, Mesh targetMesh, int vi0, int vi1, double t)
      {
        return AddNewMeshVertex(sourceMesh, targetMesh, vi0, vi1, (float)t);
      }

      // assumes each edge has exactly two top vertices
      internal static int CommonTopVertexIndex(IGeometry mesh, int ei0, int ei1)
      {
        // Returns the topology vertex that both edges share, testing ei0's first end before its
        // second, so two identical edges give ti0[0]. Throws when the edges share no end.
        var ti0 = mesh.TopologyEdges.GetTopologyVertices(ei0);
        var ti1 = mesh.TopologyEdges.GetTopologyVertices(ei1);
        if (ti0[0] == ti1[0] || ti0[0] == ti1[1]) return ti0[0];
        if (ti0[1] == ti1[0] || ti0[1] == ti1[1]) return ti0[1];
        throw new ArgumentException("Invalid arguments to CommonTopVertexIndex");
      }

      /// <summary>
      /// Linear interpolation with weight 1-t on vi0 and t on vi1, so t=0.25 places the point a
      /// quarter of the way from vi0 to vi1. t is not clamped, so values outside 0..1 extrapolate
      /// past an end.
      /// </summary>
      public static int AddNewMeshVertex(Mesh sourceMesh, Mesh targetMesh, int vi0, int vi1, float t)
      {
        return AddNewMeshVertex(sourceMesh, targetMesh, new int[] { vi0, vi1 }, new float[] { 1f - t, t });
      }

      /// <summary>
      /// Converts each double weight to float one by one. The float overload then checks that vis
      /// and the weights have the same length.
      /// </summary>
      public static int AddNewMeshVertex(Mesh sourceMesh, Mesh targetMesh, int[] vis, double[] dws)
      {
        var ws = new float[dws.Length];
        for (int i = 0; i < dws.Length; i++)
          ws[i] = (float)dws[i];
        return AddNewMeshVertex(sourceMesh, targetMesh, vis, ws);
      }

      /// <summary>
      /// Adds one vertex to targetMesh whose position is the weighted sum of the listed source
      /// vertices, and returns its index. Weights are used as given and not normalised, so
      /// {0.5,0.5} on (0,0,0) and (2,0,0) gives (1,0,0), but {1,1} would give (2,0,0). Normals,
      /// texture coordinates and colors are blended only when the source holds one per vertex. One
      /// value is appended to each such array, so the target arrays stay aligned only if they
      /// already matched its vertex count.
      /// </summary>
      public static int AddNewMeshVertex(Mesh sourceMesh, Mesh targetMesh, int[] vis, float[] ws)
      {
        // Rejects empty input and mismatched lengths before any index is read.
        if (vis.Length == 0 || vis.Length != ws.Length)
          throw new ArgumentException("Parameters vis and ws must have same length and at least 1 element");
        // Checks every source index up front, so a bad index fails before targetMesh is modified
        // at all.
        for (int i = 0; i < vis.Length; i++)
          if (vis[i] < 0 || vis[i] >= sourceMesh.Vertices.Count)
            throw new ArgumentException("Vertex indices in vis are invalid");
        // An attribute counts as present only when its count equals the vertex count; a partial
        // array is treated as absent and is not blended.
        var haveNormals = sourceMesh.Vertices.Count == sourceMesh.Normals.Count;
        var haveTexCoords = sourceMesh.Vertices.Count == sourceMesh.TextureCoordinates.Count;
        var haveColors = sourceMesh.Vertices.Count == sourceMesh.VertexColors.Count;
        // Starts at the origin so the loop builds a plain weighted sum of positions.
        var pt = Point3d.Origin;
        for (int i = 0; i < vis.Length; i++)
          pt += ws[i] * VertexPoint(sourceMesh, vis[i]);
        // The vertex is appended before its attributes, so newvi is also the slot each attribute
        // append lands in when the target arrays were aligned.
        var newvi = targetMesh.Vertices.Add(pt);
        if (haveNormals)
        {
          var n = Vector3d.Zero;
          for (int i = 0; i < vis.Length; i++)
            n += ws[i] * sourceMesh.Normals[vis[i]];
          // Unitize fails when the weighted normals cancel to zero. In that case the first source
          // vertex's normal is copied, so the normal array still gains exactly one entry.
          if (n.Unitize())
            targetMesh.Normals.Add(n);
          else
            targetMesh.Normals.Add(sourceMesh.Normals[vis[0]]);
        }
        if (haveTexCoords)
        {
          // Texture coordinates are blended per component in float, with the same weights as the
          // position.
          float u = 0f, v = 0f;
          for (int i = 0; i < vis.Length; i++)
          {
            // ReSharper disable PossibleLossOfFraction
            u += ws[i] * sourceMesh.TextureCoordinates[vis[i]].X;
            v += ws[i] * sourceMesh.TextureCoordinates[vis[i]].Y;
            // ReSharper restore PossibleLossOfFraction
          }
          targetMesh.TextureCoordinates.Add(u, v);
        }
        if (haveColors)
        {
          // Channels are summed as floats from byte values and truncated by the int cast, so 100
          // and 101 at weight 0.5 each give 100.5 and store 100. Color.FromArgb only accepts
          // 0..255, so weights that sum above 1 or are negative can push a channel out of range.
          float r = 0, g = 0, b = 0, a = 0;
          for (int i = 0; i < vis.Length; i++)
          {
            // ReSharper disable PossibleLossOfFraction
            r += ws[i] * sourceMesh.VertexColors[vis[i]].R;
            g += ws[i] * sourceMesh.VertexColors[vis[i]].G;
            b += ws[i] * sourceMesh.VertexColors[vis[i]].B;
            a += ws[i] * sourceMesh.VertexColors[vis[i]].A;
            // ReSharper restore PossibleLossOfFraction
          }
          // FromArgb takes alpha first, then red, green and blue.
          var cr = System.Drawing.Color.FromArgb((int)a, (int)r, (int)g, (int)b);
          targetMesh.VertexColors.Add(cr);
        }
        return newvi;
      }

      /// <summary>
      /// Naked here means exactly one connected face, so an edge with zero or three faces does not
      /// count as naked.
      /// </summary>
      internal static bool IsNakedEdge(Mesh mesh, int edgeIndex)
      {
        // ReSharper disable once MergeConditionalExpression
        return mesh.TopologyEdges.GetConnectedFaces(edgeIndex).Length == 1;
      }

      /// <summary>
      /// This overload leaves the test to the geometry's TopologyEdges.IsNaked instead of counting
      /// faces.
      /// </summary>
      internal static bool IsNakedEdge(IGeometry geometry, int edgeIndex)
      {
        return geometry.TopologyEdges.IsNaked(edgeIndex);
      }

      /// <summary>
      /// True only when every listed edge is naked. It stops at the first edge that is not, and an
      /// empty sequence yields true.
      /// </summary>
      internal static bool AreNakedEdges(IGeometry geometry, IEnumerable<int> edgeIndices)
      {
        foreach (var ei in edgeIndices)
          if (!IsNakedEdge(geometry, ei))
            return false;
        return true;
      }

      /// <summary>
      /// For a quad, returns the edge across from edgeIndex by stepping two places through the
      /// face's edge list, so position 1 maps to position 3. Triangles return -1. A quad whose edge
      /// list is not four long, or does not contain edgeIndex, throws.
      /// </summary>
      internal static int OppositeEdgeIndex(Mesh mesh, int faceIndex, int edgeIndex)
      {
        int opp = -1;
        if (mesh.Faces[faceIndex].IsQuad)
        {
          var eis = mesh.TopologyEdges.GetEdgesForFace(faceIndex);
          if (eis.Length == 4)
          {
            if (eis[0] == edgeIndex) return eis[2];
            if (eis[1] == edgeIndex) return eis[3];
            if (eis[2] == edgeIndex) return eis[0];
            if (eis[3] == edgeIndex) return eis[1];
            throw new ArgumentException("Mesh with invalid topology passed to OppositeEdgeIndex");
          }
          throw new ArgumentException("Mesh with invalid topology passed to OppositeEdgeIndex");
        }
        return opp;
      }

      /// <summary>
      /// Same rule as the Mesh overload, reading faces and edges through IGeometry; triangles give
      /// -1.
      /// </summary>
      internal static int OppositeEdgeIndex(IGeometry geometry, int faceId, int edgeId)
      {
        int opp = -1;
        if (geometry.Faces[faceId].IsQuad)
        {
          var eis = geometry.TopologyEdges.GetEdgesForFace(faceId);
          if (eis.Length == 4)
          {
            if (eis[0] == edgeId) return eis[2];
            if (eis[1] == edgeId) return eis[3];
            if (eis[2] == edgeId) return eis[0];
            if (eis[3] == edgeId) return eis[1];
            throw new ArgumentException("Geometry with invalid topology passed to OppositeEdgeIndex");
          }
          throw new ArgumentException("Geometry with invalid topology passed to OppositeEdgeIndex");
        }
        return opp;
      }

      /// <summary>
      /// Copies the listed source faces into newMesh, adding each source vertex once and reusing it
      /// through vertexMap for later faces. It then rebuilds each source ngon whose faces and
      /// boundary vertices were all copied. Per-vertex normals, texture coordinates and colors, and
      /// per-face normals, are copied only when the source has a full array of them.
      /// </summary>
      public static void CreateSubMesh(Mesh sourceMesh, Mesh newMesh, List<int> sourceFaceIndices)
      {
        var vertexMap = new Dictionary<int, int>();
        // faceMap gives the newMesh index of each copied source face and -1 for faces not copied;
        // the ngon pass relies on the -1.
        var faceMap = new int[sourceMesh.Faces.Count];
        Fill(faceMap, -1);
        foreach (var fi in sourceFaceIndices)
        {
          var face = sourceMesh.Faces[fi];
          var newface = new MeshFace();
          // All four corners are read even for triangles, whose fourth index repeats the third.
          // The repeated corner maps to the same new vertex, so the copy stays a triangle.
          for (int i = 0; i < 4; i++)
          {
            var vi = face[i];
            int vix = -1;
            if (!vertexMap.TryGetValue(vi, out vix))
            {
              // The new index is the count before Add, which matches the slot Add appends to.
              vix = newMesh.Vertices.Count;
              newMesh.Vertices.Add(VertexPoint(sourceMesh, vi));
              if (sourceMesh.Normals.Count == sourceMesh.Vertices.Count)
                newMesh.Normals.Add(sourceMesh.Normals[vi]);
              if (sourceMesh.TextureCoordinates.Count == sourceMesh.Vertices.Count)
                newMesh.TextureCoordinates.Add(sourceMesh.TextureCoordinates[vi]);
              if (sourceMesh.VertexColors.Count == sourceMesh.Vertices.Count)
                newMesh.VertexColors.Add(sourceMesh.VertexColors[vi]);
              vertexMap[vi] = vix;
            }
            newface[i] = vix;
          }
          // If a face index appears twice in sourceFaceIndices, the face is copied twice and
          // faceMap keeps the later copy.
          var mfi = newMesh.Faces.AddFace(newface);
          if (sourceMesh.FaceNormals.Count == sourceMesh.Faces.Count)
            newMesh.FaceNormals.AddFaceNormal(sourceMesh.FaceNormals[fi]);
          faceMap[fi] = mfi;
        }
        // An ngon is rebuilt only when every face and boundary vertex has a counterpart. A break
        // leaves one list short, and the count check below catches that.
        foreach (var ngon in sourceMesh.Ngons)
        {
          var vis = new List<int>();
          var fis = new List<int>();
          // ReSharper disable once LoopCanBeConvertedToQuery
          foreach (uint sfi in ngon.FaceIndexList())
          {
            var mfi = faceMap[sfi];
            if (mfi < 0) break; //Giving up if the mesh is incomplete
            fis.Add(mfi);
          }
          // ReSharper disable once LoopCanBeConvertedToQuery
          foreach (var svi in ngon.BoundaryVertexIndexList())
          {
            int vix;
            if (!vertexMap.TryGetValue((int)svi, out vix)) break; //Giving up if the mesh is incomplete
            vis.Add(vix);
          }
          // Comparing the gathered counts with the ngon's own counts shows whether either loop
          // stopped early.
          if (fis.Count == ngon.FaceCount && vis.Count == ngon.BoundaryVertexCount)
          {
            var mng = MeshNgon.Create(vis, fis);
            newMesh.Ngons.AddNgon(mng);
          }
        }
      }

      /// <summary>
      /// For a naked edge, returns a unit vector in the plane of its single face, at right angles
      /// to the edge. It is the cross product of the face normal with the edge direction as the
      /// face travels it. Edges with no faces or with two or more faces return the zero vector.
      /// </summary>
      internal static Vector3d EdgeNormal(IGeometry mesh, int ei)
      {
        if (mesh == null || !mesh.TopologyEdges.IsValidEdgeId(ei))
          throw new ArgumentException("Invalid arguments for EdgeNormal");
        bool[] reversed;
        var fis = mesh.TopologyEdges.GetConnectedFaces(ei, out reversed);
        // Only edges with exactly one face get a normal; interior and isolated edges return zero.
        if (fis.Length != 1) return Vector3d.Zero;
        var fn = (Vector3d)FaceNormal(mesh, fis[0]);
        var tan = mesh.TopologyEdges.EdgeLine(ei).UnitTangent;
        // -ctan equals the edge tangent when the face is not reversed on this edge and its
        // negation when it is, so it always follows the face's own traversal direction.
        var ctan = tan * (reversed[0] ? 1.0 : -1.0);
        var norm = Vector3d.CrossProduct(fn, -ctan);
        // A zero cross product, for example from a parallel face normal, makes Unitize fail, and
        // the zero vector is returned.
        norm.Unitize();
        return norm;
      }

      /// <summary>
      /// A null or empty list returns false without building anything. Otherwise an EdgeRing is
      /// seeded with the first listed edge, and its Complete method gets the whole list and
      /// supplies the result.
      /// </summary>
      internal static bool CompleteEdgeRing(IGeometry mesh, List<int> eis)
      {
        if (eis == null || eis.Count == 0) return false;
        var edgeRing = new EdgeRing(mesh, eis[0]);
        return edgeRing.Complete(eis);
      }


      /// <summary>
      /// True when any edge at topology vertex tvid has exactly one face, the same face-count rule
      /// as the Mesh overload of IsNakedEdge.
      /// </summary>
      internal static bool IsTopVertexConnectedToNakedEdges(Mesh mesh, int tvid)
      {
        foreach (var ei in mesh.TopologyVertices.ConnectedEdges(tvid))
          if (mesh.TopologyEdges.GetConnectedFaces(ei).Length == 1) return true;
        return false;
      }

      internal static bool IsFaceOrientedAlongEdgeFromTopVertex(IGeometry mesh, int faceIndex, int fromTopVertexIndex, int alongEdgeIndex)
      {
        if (!mesh.Faces.IsValidFaceId(faceIndex))
          throw new ArgumentException("Invalid face id passed to IsFaceOrientedAlongEdgeFromTopVertex");
        bool[] reversed;
        var eis = mesh.TopologyEdges.GetEdgesForFace(faceIndex, out reversed);
        for (int i = 0; i < eis.Length; i++)
        {
          var ei = eis[i];
          if (ei == alongEdgeIndex)
          {
            var tvis = mesh.TopologyEdges.GetTopologyVertices(ei);
            if (tvis.I == fromTopVertexIndex)
              return reversed[i];
            if (tvis.J == fromTopVertexIndex)
              return !reversed[i];
            throw new ArgumentException("Top vertex does not belong to edge");
          }
        }
        throw new ArgumentException("Edge does not belong to face");
      }

      /// <summary>
      /// One split location on an edge. _t is the fraction along the edge measured from topology
      /// vertex _tvi0, so the same point seen from the other end is 1-_t. CompareTo compares _t
      /// alone, so sorting is only meaningful when every point in a list uses the same _tvi0;
      /// SortedSplitPoints rewrites them to ensure that.
      /// </summary>
      internal class MeshEdgeSplitPoint : IComparable<MeshEdgeSplitPoint>
      {
        public int _tvi0;
        public double _t;
        public List<Point3d> _points;
        public MeshEdgeSplitPoint(int tvi0, double t)
        {
          this._tvi0 = tvi0;
          this._t = t;
          this._points = new List<Point3d>();
        }
        /// <summary>
        /// Copies the point list element by element, so the copy's list can change without touching
        /// the original.
        /// </summary>
        public MeshEdgeSplitPoint(MeshEdgeSplitPoint other)
          : this(other._tvi0, other._t)
        {
          foreach (var p3d in other._points) this._points.Add(p3d);
        }
        public int CompareTo(MeshEdgeSplitPoint other)
        {
          // A null other sorts before this one.
          if (other == null) return 1;
          return this._t.CompareTo(other._t);
        }
      }

      /// <summary>
      /// Returns an existing split point within tolerance of t, or appends a new one. A point
      /// stored from the same start vertex is compared on t directly; one stored from any other
      /// vertex is compared on 1-t. With tolerance 0.01, a stored (tvi0=5, t=0.3) matches a request
      /// (tvi0=8, t=0.7). This assumes both vertices are ends of the same edge.
      /// </summary>
      internal static MeshEdgeSplitPoint Add(this List<MeshEdgeSplitPoint> list, int tvi0, double t, double tolerance)
      {
        foreach (var sp in list)
        {
          if (sp._tvi0 == tvi0)
          {
            if (Math.Abs(sp._t - t) < tolerance) return sp;
          }
          else
          {
            if (Math.Abs(1.0 - sp._t - t) < tolerance) return sp;
          }
        }
        var newMesp = new MeshEdgeSplitPoint(tvi0, t);
        list.Add(newMesp);
        return newMesp;
      }

      /// <summary>
      /// Collects the split points of one topology edge. The tolerance is kept so that sorting can
      /// drop points lying too close to either end.
      /// </summary>
      internal class ExtendedMeshEdgeSplitData
      {
        private double _tol;
        public ExtendedMeshEdgeSplitData(int ei, double tol)
        {
          this.EdgeIndex = ei;
          this._tol = tol;
          this.SplitPoints = new List<MeshEdgeSplitPoint>();
        }
        public int EdgeIndex { get; private set; }
        public List<MeshEdgeSplitPoint> SplitPoints { get; set; }
        /// <summary>
        /// Returns copies of the split points, turned to start at tvi0 and sorted by t; SplitPoints
        /// itself is left unchanged. Points within _tol of either end are dropped, so with _tol
        /// 0.001 a point at t=0.9995 is excluded.
        /// </summary>
        public List<MeshEdgeSplitPoint> SortedSplitPoints(int tvi0)
        {
          var splits = new List<MeshEdgeSplitPoint>();
          foreach (var split in this.SplitPoints)
          {
            var s = new MeshEdgeSplitPoint(split);
            // Any stored start other than tvi0 is treated as the opposite end, so t becomes 1-t.
            if (s._tvi0 != tvi0) { s._t = 1.0 - s._t; s._tvi0 = tvi0; }
            if (s._t > _tol && s._t < 1.0 - _tol) splits.Add(s);
          }
          splits.Sort();
          return splits;
        }
      }

      /// <summary>
      /// Returns the entry for ei, first inserting a new one with the given tolerance if none
      /// exists. A later call with another tolerance does not change an existing entry.
      /// </summary>
      internal static ExtendedMeshEdgeSplitData LookUp(this Dictionary<int, ExtendedMeshEdgeSplitData> dictionary, int ei, double tolerance)
      {
        ExtendedMeshEdgeSplitData emesd;
        if (!dictionary.TryGetValue(ei, out emesd))
        {
          emesd = new ExtendedMeshEdgeSplitData(ei, tolerance);
          dictionary[ei] = emesd;
        }
        return emesd;
      }

      /// <summary>
      /// Order-free key for the edge between two mesh vertices. The smaller index always goes to
      /// vi0, so (7,3) and (3,7) build equal values, and default struct equality makes them the
      /// same dictionary key. Equal or negative indices throw.
      /// </summary>
      internal struct MeshEdgeVertexIndices
      {
        public int vi0;
        public int vi1;
        public MeshEdgeVertexIndices(int vi0, int vi1)
        {
          if (vi0 == vi1 || vi0 < 0 || vi1 < 0)
            throw new System.ArgumentException("Invalid arguments for MeshEdgeVertexIndices ctor");
          this.vi0 = Math.Min(vi0, vi1);
          this.vi1 = Math.Max(vi0, vi1);
        }
      }

      /// <summary>
      /// Records the topology edge a split belongs to and the index of the vertex created for that
      /// split in the target mesh.
      /// </summary>
      internal class MeshEdgeSplitData
      {
        public int EdgeIndex { get; set; }
        public int SplitVertexIndex { get; set; }
      }

      /// <summary>
      /// Describes one edge split: the edge, the start topology vertex, and a distance held either
      /// as a fraction of the edge or as an absolute length that is turned into a fraction when
      /// read. The default is proportional 0.5, the midpoint. Edge and start vertex can be reset
      /// between calls, so one instance serves many edges, and the distance mode stays as last set.
      /// </summary>
      internal class EdgeSplitArgs
      {
        private int _startTopVertexIndex;
        private double _proportionalDistance;
        private double _absoluteDistance;
        private bool _useProportionalDistance;
        private Vector3d _measurementDirection;

        /// <summary>
        /// The -1 defaults leave the args unusable until SourceEdgeIndex and StartTopVertexIndex
        /// are set; reading StartTopVertexIndex or EdgeLength before then throws.
        /// </summary>
        public EdgeSplitArgs(IGeometry sourceMesh, int sourceEdgeIndex = -1, int startTopVertexIndex = -1)
        {
          SourceMesh = sourceMesh;
          SourceEdgeIndex = sourceEdgeIndex;
          _startTopVertexIndex = startTopVertexIndex;
          _proportionalDistance = 0.5;
          _useProportionalDistance = true;
          _measurementDirection = Vector3d.Zero;
        }

        public IGeometry SourceMesh { get; set; }

        public int SourceEdgeIndex { get; set; }

        /// <summary>
        /// Validated when read rather than when set, so an out-of-range value only throws at its
        /// first use.
        /// </summary>
        public int StartTopVertexIndex
        {
          get
          {
            if (_startTopVertexIndex < 0 || _startTopVertexIndex >= SourceMesh.TopologyVertices.Count)
              throw new InvalidOperationException("StartTopVertexIndex called for invalid EdgeSplitArgs");
            return _startTopVertexIndex;
          }
          set { _startTopVertexIndex = value; }
        }

        /// <summary>
        /// Derived from the edge and the start vertex; it is -1 when the start vertex is not on the
        /// edge or either index is invalid.
        /// </summary>
        public int EndTopVertexIndex
        {
          get { return Utilities.OtherTopVertexIndex(SourceMesh, SourceEdgeIndex, StartTopVertexIndex); }
        }

        public double EdgeLength
        {
          get
          {
            if (SourceEdgeIndex < 0 || SourceEdgeIndex >= SourceMesh.TopologyEdges.Count)
              throw new InvalidOperationException("EdgeLength called for invalid EdgeSplitArgs");
            return SourceMesh.TopologyEdges.EdgeLine(SourceEdgeIndex).Length;
          }
        }

        /// <summary>
        /// In absolute mode the fraction is distance over the current edge length, read fresh each
        /// time, so 2.5 on an edge 10 long reads as 0.25. A zero-length edge divides by zero.
        /// </summary>
        public double ProportionalDistance
        {
          get { return _useProportionalDistance ? _proportionalDistance : _absoluteDistance / EdgeLength; }
          set
          {
            _proportionalDistance = value;
            _useProportionalDistance = true;
          }
        }

        /// <summary>
        /// Write-only setter; it switches to absolute mode until ProportionalDistance is assigned
        /// again.
        /// </summary>
        public double AbsoluteDistance
        {
          set
          {
            _absoluteDistance = value;
            _useProportionalDistance = false;
          }
        }

        public Vector3d MeasurementDirection
        {
          get { return _measurementDirection; }
          set { _measurementDirection = value; }
        }

        /// <summary>
        /// Lets the distance be measured along MeasurementDirection instead of along the edge. The
        /// factor is 1 over the dot product of the edge's unit tangent with the direction, so a
        /// cosine of 0.5 gives a factor of 2. A zero direction, or a cosine of 0.1 or less, keeps
        /// the factor at 1. The dot product is a true cosine only when MeasurementDirection is a
        /// unit vector.
        /// </summary>
        public double MeasurementDirectionCorrectionFactor
        {
          get
          {
            var factor = 1.0;
            if (_measurementDirection != Vector3d.Zero)
            {
              var start = Utilities.TopVertexPoint(SourceMesh, StartTopVertexIndex);
              var end = Utilities.TopVertexPoint(SourceMesh, EndTopVertexIndex);
              var line = new Line(start, end);
              var cosine = line.UnitTangent * _measurementDirection;
              if (cosine > 0.1) factor = 1.0 / cosine;
            }
            return factor;
          }
        }

        /// <summary>
        /// Point at factor times fraction along the edge from the start vertex, so fraction 0.25
        /// with factor 2 lands at the midpoint. When factor times fraction exceeds 1 the point lies
        /// past the end vertex.
        /// </summary>
        public Point3d SplitPoint
        {
          get
          {
            var start = Utilities.TopVertexPoint(SourceMesh, StartTopVertexIndex);
            var end = Utilities.TopVertexPoint(SourceMesh, EndTopVertexIndex);
            var factor = MeasurementDirectionCorrectionFactor;
            return (1.0 - factor * ProportionalDistance) * start + factor * ProportionalDistance * end;
          }
        }
      }

      /// <summary>
      /// Remembers the vertex created for the index-th split on the edge between two mesh vertices,
      /// so faces that share that edge reuse it. Keys do not depend on direction: looking up from
      /// the other end turns index into maxIndex-index.
      /// </summary>
      internal class NewEdgeVertexMap
      {
        private Dictionary<NewEdgeVertexKey, int> _map;

        public NewEdgeVertexMap()
        {
          _map = new Dictionary<NewEdgeVertexKey, int>();
        }

        public bool TryGetValue(int evi0, int evi1, int index, int maxIndex, out int newVertexIndex)
        {
          return _map.TryGetValue(new NewEdgeVertexKey(evi0, evi1, index, maxIndex), out newVertexIndex);
        }

        public void Add(int evi0, int evi1, int index, int maxIndex, int newVertexIndex)
        {
          _map.Add(new NewEdgeVertexKey(evi0, evi1, index, maxIndex), newVertexIndex);
        }

        internal class NewEdgeVertexKey
        {
          private int _evi0;
          private int _evi1;
          private int _index;

          /// <summary>
          /// Puts the smaller vertex first. When the pair is swapped, the index is counted from the
          /// other end, so with maxIndex 2 (three splits) index 0 seen from evi1 becomes index 2
          /// seen from evi0.
          /// </summary>
          public NewEdgeVertexKey(int evi0, int evi1, int index, int maxIndex)
          {
            if (evi0 <= evi1)
            {
              _evi0 = evi0;
              _evi1 = evi1;
              _index = index;
              return;
            }
            _evi0 = evi1;
            _evi1 = evi0;
            _index = maxIndex - index;
          }

          /// <summary>
          /// Summing the fields gives equal hashes for equal keys. Different keys may collide, and
          /// Equals then tells them apart.
          /// </summary>
          public override int GetHashCode()
          {
            return _evi0 + _evi1 + _index;
          }

          public override bool Equals(object obj)
          {
            return Equals(obj as NewEdgeVertexKey);
          }

          public bool Equals(NewEdgeVertexKey obj)
          {
            if (_evi0 != obj._evi0) return false;
            if (_evi1 != obj._evi1) return false;
            if (_index != obj._index) return false;
            return true;
          }
        }
      }

      /// <summary>
      /// Re-facets one source face in newMesh from the shared edge split data. Run gathers, for
      /// each side, the corner where it starts and its split points sorted from that corner. For
      /// quads it then tries, in this order, a full grid, a split corner, one split side and three
      /// split sides. Edge vertices go through the shared NewEdgeVertexMap, so the face on the
      /// other side of a split edge finds the same vertices.
      /// </summary>
      private class FaceTesselator
      {
        private Mesh _sourceMesh;
        private Mesh _newMesh;
        private int _fi;
        private Dictionary<int, ExtendedMeshEdgeSplitData> _edgeSplitData;
        private NewEdgeVertexMap _edgeVertexMap;
        private int[] _vi;
        /// <summary>
        /// _vi[i] is the corner where side i starts, and _sesps[i] holds that side's split points
        /// ordered from _vi[i] toward the next corner.
        /// </summary>
        private List<MeshEdgeSplitPoint>[] _sesps;

        public FaceTesselator(Mesh sourceMesh, Mesh newMesh, int fi, Dictionary<int, ExtendedMeshEdgeSplitData> edgeSplitData, NewEdgeVertexMap edgeVertexMap)
        {
          _sourceMesh = sourceMesh;
          _newMesh = newMesh;
          _fi = fi;
          _edgeSplitData = edgeSplitData;
          _edgeVertexMap = edgeVertexMap;
          _vi = null;
          _sesps = null;
        }

        /// <summary>
        /// Returns true when no side is split or a pattern succeeded. A quad that matches no
        /// pattern, or a triangle with any split, throws.
        /// </summary>
        public bool Run()
        {
          var face = _sourceMesh.Faces[_fi];
          var eis = _sourceMesh.TopologyEdges.GetEdgesForFace(_fi);
          var size = face.IsQuad ? 4 : 3;
          _sesps = new List<MeshEdgeSplitPoint>[size];
          _vi = new int[size];
          // Side i joins face corners i-1 and i, so _vi ends up holding the corners rotated by one
          // (for a quad face[3], face[0], face[1], face[2]) and side i runs from _vi[i] to
          // _vi[i+1]. The checks throw if eis[i] does not join those two corners.
          for (int i = 0; i < size; i++)
          {
            var prevVi = face[(i + size - 1) % size];
            var prevTvi = _sourceMesh.TopologyVertices.TopologyVertexIndex(prevVi);
            var vi = face[i];
            var tvi = _sourceMesh.TopologyVertices.TopologyVertexIndex(vi);
            var ei = eis[i];
            var edgeTvis = _sourceMesh.TopologyEdges.GetTopologyVertices(ei);
            if (edgeTvis.I != prevTvi && edgeTvis.J != prevTvi)
              throw new InvalidOperationException("AddEdgeSpits called with invalid edge split data or mesh topology");
            if (edgeTvis.I != tvi && edgeTvis.J != tvi)
              throw new InvalidOperationException("AddEdgeSpits called with invalid edge split data or mesh topology");
            ExtendedMeshEdgeSplitData emesd;
            // Split points are sorted from the side's start corner, so their indices grow toward
            // _vi[i+1].
            if (_edgeSplitData.TryGetValue(ei, out emesd))
              _sesps[i] = emesd.SortedSplitPoints(prevTvi);
            else
              _sesps[i] = new List<MeshEdgeSplitPoint>();
            _vi[i] = prevVi;
          }
          if (size == 4)
          {
            // A quad with no split on any side is left as it is.
            if (_sesps[0].Count == 0 && _sesps[1].Count == 0 && _sesps[2].Count == 0 && _sesps[3].Count == 0) return true;
            if (TessellateQuadGrid()) return true;
            if (TessellateQuadCorner()) return true;
            if (TessellateQuadSide()) return true;
            if (TessellateQuadThreeSides()) return true;
            throw new NotImplementedException("This case is not implemented yet");
          }
          // Triangles are handled only when none of their sides carries a split.
          if (_sesps[0].Count == 0 && _sesps[1].Count == 0 && _sesps[2].Count == 0) return true;
          throw new NotImplementedException("This case is not implemented yet");
        }

        /// <summary>
        /// Checks that the first count entries are non-negative and pairwise distinct, so {4,9,4}
        /// fails on the repeated 4. On failure it throws or returns false, as exceptionIfCheckFails
        /// selects.
        /// </summary>
        private bool CheckFaceVertices(int[] vi, int count, bool exceptionIfCheckFails = true)
        {
          if (vi.Length < count)
            throw new ArgumentException("Invalid args for CheckFaceVertices");
          for (int i = 0; i < count; i++)
          {
            if (vi[i] < 0)
            {
              if (exceptionIfCheckFails) throw new Exception("Invalid vertices");
              return false;
            }
            for (int j = i + 1; j < count; j++)
            {
              if (vi[i] == vi[j])
              {
                if (exceptionIfCheckFails) throw new Exception("Invalid vertices");
                return false;
              }
            }
          }
          return true;
        }

        private bool CheckFaceVertices(int[] vi)
        {
          return CheckFaceVertices(vi, vi.Length, true);
        }

        private bool CheckFaceVertices(int vi0, int vi1, int vi2, int vi3)
        {
          return CheckFaceVertices(new[] { vi0, vi1, vi2, vi3 });
        }

        private bool CheckFaceVertices(int vi0, int vi1, int vi2)
        {
          return CheckFaceVertices(new[] { vi0, vi1, vi2 });
        }

        /// <summary>
        /// Returns the vertex for the index-th split between mesh vertices evi0 and evi1, creating
        /// it at fraction t from evi0 on the first request. Requests from the other end reach the
        /// same key, so the first caller's t fixes the position.
        /// </summary>
        private int EdgeVertex(int evi0, int evi1, int index, int maxIndex, double t)
        {
          int vi;
          if (!_edgeVertexMap.TryGetValue(evi0, evi1, index, maxIndex, out vi))
          {
            vi = Utilities.AddNewMeshVertex(_sourceMesh, _newMesh, evi0, evi1, t);
            _edgeVertexMap.Add(evi0, evi1, index, maxIndex, vi);
          }
          return vi;
        }

        /// <summary>
        /// Maps a grid node to a mesh vertex. Corners return the face corners, nodes on a side
        /// return that side's shared edge vertex, and inner nodes get a new vertex blended from the
        /// four corners. Inner vertices are cached by (X,Y), so neighbouring cells share them.
        /// </summary>
        private int GridVertex(QuadGridVertex gridVertex, Dictionary<IndexPair, int> innerVertices, bool threeSides)
        {
          var corner = gridVertex.CornerIndex;
          if (0 <= corner) return _vi[corner];
          int n;
          var side = gridVertex.SideIndex(out n);
          if (0 <= side)
            return EdgeVertex(_vi[side], _vi[(side + 1) % 4], n, _sesps[side].Count - 1, _sesps[side][n]._t);
          var key = new IndexPair(gridVertex.X, gridVertex.Y);
          int vi;
          if (!innerVertices.TryGetValue(key, out vi))
          {
            // Each dw is one minus the side's split fraction at this node, and each corner weight
            // multiplies two adjacent terms. With every side split at 0.5, each dw is 0.5 and each
            // weight 0.25, which gives the face centre. In three-side mode side 2 has no splits,
            // so dw2 is taken as 1-dw0, the point on side 2 that mirrors side 0.
            var dw0 = 1.0 - _sesps[0][gridVertex.SideN(0)]._t;
            var dw1 = 1.0 - _sesps[1][gridVertex.SideN(1)]._t;
            var dw2 = threeSides ? 1.0 - dw0 : 1.0 - _sesps[2][gridVertex.SideN(2)]._t;
            var dw3 = 1.0 - _sesps[3][gridVertex.SideN(3)]._t;
            var dws = new[] { (float)(dw0 * (1 - dw3)), (float)(dw1 * (1 - dw0)), (float)(dw2 * (1 - dw1)), (float)(dw3 * (1 - dw2)) };
            vi = Utilities.AddNewMeshVertex(_sourceMesh, _newMesh, _vi, dws);
            innerVertices.Add(key, vi);
          }
          return vi;
        }

        /// <summary>
        /// Adds the quad for grid cell (x,y) with nodes (x,y), (x+1,y), (x+1,y+1), (x,y+1) in that
        /// order. Cell (0,0) overwrites the source face's own slot _fi; every other cell is
        /// appended.
        /// </summary>
        private void AddGridFace(int xCells, int yCells, int x, int y, Dictionary<IndexPair, int> innerVertices, bool threeSides)
        {
          var gridVertices = new[]
          {
            new QuadGridVertex(xCells, yCells, x, y),
            new QuadGridVertex(xCells, yCells, x + 1, y),
            new QuadGridVertex(xCells, yCells, x + 1, y + 1),
            new QuadGridVertex(xCells, yCells, x, y + 1)
          };
          var vis = new int[4];
          for (int k = 0; k < 4; k++)
          {
            vis[k] = GridVertex(gridVertices[k], innerVertices, threeSides);
            // Each new vertex is checked against the ones before it, so a repeated vertex throws
            // before the remaining corners are created.
            CheckFaceVertices(vis, k + 1);
          }
          CheckFaceVertices(vis);
          if (x == 0 && y == 0)
            _newMesh.Faces[_fi] = new MeshFace(vis[0], vis[1], vis[2], vis[3]);
          else
            _newMesh.Faces.AddFace(vis[0], vis[1], vis[2], vis[3]);
        }

        /// <summary>
        /// Applies when opposite sides carry equally many splits. With 2 splits on sides 0 and 2
        /// and 1 on sides 1 and 3, the face becomes a 3 by 2 grid of quads.
        /// </summary>
        private bool TessellateQuadGrid()
        {
          if (_sesps[0].Count != _sesps[2].Count || _sesps[1].Count != _sesps[3].Count) return false;
          var innerVertices = new Dictionary<IndexPair, int>();
          var xCells = _sesps[0].Count + 1;
          var yCells = _sesps[1].Count + 1;
          for (int x = 0; x < xCells; x++)
            for (int y = 0; y < yCells; y++)
              AddGridFace(xCells, yCells, x, y, innerVertices, false);
          return true;
        }

        /// <summary>
        /// Shifts corners and split lists by one, so the old side 1 becomes side 0. A pattern can
        /// then test side 0 alone and still try all four orientations; four calls restore the
        /// original order.
        /// </summary>
        private void Rotate()
        {
          if (_vi.Length != _sesps.Length)
            throw new InvalidOperationException("Rotate called for FaceTesselator in invalid state");
          var size = _vi.Length;
          var firstVi = _vi[0];
          var firstSesps = _sesps[0];
          for (int i = 1; i < size; i++)
          {
            _vi[i - 1] = _vi[i];
            _sesps[i - 1] = _sesps[i];
          }
          _vi[size - 1] = firstVi;
          _sesps[size - 1] = firstSesps;
        }

        /// <summary>
        /// Inner vertex k of the corner pattern, lying between the k-th split of sideA and the
        /// matching split of sideB counted from its far end. It uses the same product formula for
        /// the corner weights as GridVertex and is cached by k.
        /// </summary>
        private int CornerInnerVertex(Dictionary<int, int> innerVertices, int[] corners, List<MeshEdgeSplitPoint> sideA, List<MeshEdgeSplitPoint> sideB, int k)
        {
          int vi;
          if (!innerVertices.TryGetValue(k, out vi))
          {
            var dw0 = 1.0 - sideA[k]._t;
            var dw1 = sideB[sideB.Count - 1 - k]._t;
            var dw2 = sideA[k]._t;
            var dw3 = 1.0 - sideB[sideB.Count - 1 - k]._t;
            var dws = new[] { (float)(dw0 * (1 - dw3)), (float)(dw1 * (1 - dw0)), (float)(dw2 * (1 - dw1)), (float)(dw3 * (1 - dw2)) };
            vi = Utilities.AddNewMeshVertex(_sourceMesh, _newMesh, corners, dws);
            innerVertices.Add(k, vi);
          }
          return vi;
        }

        /// <summary>
        /// For each rotation r, matches side r and the side before it carrying equally many splits
        /// while the other two sides carry none. The corner quad at corners[0] replaces slot _fi.
        /// Two strips of quads then run along sideA and along sideB, and the last cell of each
        /// strip closes on corners[2].
        /// </summary>
        private bool TessellateQuadCorner()
        {
          for (int r = 0; r < 4; r++)
          {
            if (_sesps[r].Count == _sesps[(r + 3) % 4].Count && _sesps[(r + 1) % 4].Count == 0 && _sesps[(r + 2) % 4].Count == 0)
            {
              var innerVertices = new Dictionary<int, int>();
              var sideA = _sesps[r];
              var sideB = _sesps[(r + 3) % 4];
              var corners = new[] { _vi[r], _vi[(r + 1) % 4], _vi[(r + 2) % 4], _vi[(r + 3) % 4] };
              var vis = new[] { -1, -1, -1, -1 };
              vis[0] = corners[0];
              // sideA runs from corners[0] to corners[1], so its split 0 is the one nearest
              // corners[0].
              vis[1] = EdgeVertex(corners[0], corners[1], 0, sideA.Count - 1, sideA[0]._t);
              vis[2] = CornerInnerVertex(innerVertices, corners, sideA, sideB, 0);
              // sideB runs from corners[3] into corners[0], so its split nearest corners[0] is the
              // last one, and the key is given from corners[3].
              vis[3] = EdgeVertex(corners[3], corners[0], sideB.Count - 1, sideB.Count - 1, sideB[sideB.Count - 1]._t);
              CheckFaceVertices(vis);
              _newMesh.Faces[_fi] = new MeshFace(vis[0], vis[1], vis[2], vis[3]);

              for (int k = 0; k < sideA.Count; k++)
              {
                vis[0] = EdgeVertex(corners[0], corners[1], k, sideA.Count - 1, sideA[k]._t);
                if (k + 1 == sideA.Count)
                {
                  vis[1] = corners[1];
                  vis[2] = corners[2];
                }
                else
                {
                  vis[1] = EdgeVertex(corners[0], corners[1], k + 1, sideA.Count - 1, sideA[k + 1]._t);
                  vis[2] = CornerInnerVertex(innerVertices, corners, sideA, sideB, k + 1);
                }
                vis[3] = CornerInnerVertex(innerVertices, corners, sideA, sideB, k);
                CheckFaceVertices(vis);
                _newMesh.Faces.AddFace(vis[0], vis[1], vis[2], vis[3]);
              }

              for (int k = 0; k < sideA.Count; k++)
              {
                // Along sideB, keys are given from corners[0], so split k counts from that end and
                // its fraction is 1 minus sideB's fraction at Count-1-k. Key normalisation turns
                // this into the same key as the earlier lookup made from corners[3].
                vis[0] = EdgeVertex(corners[0], corners[3], k, sideB.Count - 1, 1.0 - sideB[sideB.Count - 1 - k]._t);
                vis[1] = CornerInnerVertex(innerVertices, corners, sideA, sideB, k);
                if (k + 1 == sideA.Count)
                {
                  vis[2] = corners[2];
                  vis[3] = corners[3];
                }
                else
                {
                  vis[2] = CornerInnerVertex(innerVertices, corners, sideA, sideB, k + 1);
                  // Same lookup as EdgeVertex, but the vertex is created measuring from corners[3]
                  // with sideB's own fraction, which is the same point EdgeVertex would place from
                  // corners[0].
                  if (!_edgeVertexMap.TryGetValue(corners[0], corners[3], k + 1, sideB.Count - 1, out vis[3]))
                  {
                    vis[3] = Utilities.AddNewMeshVertex(_sourceMesh, _newMesh, corners[3], corners[0], sideB[sideB.Count - 1 - (k + 1)]._t);
                    _edgeVertexMap.Add(corners[0], corners[3], k + 1, sideB.Count - 1, vis[3]);
                  }
                }
                CheckFaceVertices(vis);
                _newMesh.Faces.AddFace(vis[0], vis[1], vis[2], vis[3]);
              }
              return true;
            }
          }
          return false;
        }

        /// <summary>
        /// Matches a quad with splits on side r only. That side is fanned into triangles to the far
        /// corners, switching from corners[3] to corners[2] after the middle split. One more
        /// triangle, from the middle split to corners[2] and corners[3], replaces slot _fi, so n
        /// splits give n+2 triangles. With 3 splits the middle is 1, the first two fan triangles
        /// use corners[3] and the last two use corners[2].
        /// </summary>
        private bool TessellateQuadSide()
        {
          for (int r = 0; r < 4; r++)
          {
            if (_sesps[r].Count > 0 && _sesps[(r + 1) % 4].Count == 0 && _sesps[(r + 2) % 4].Count == 0 && _sesps[(r + 3) % 4].Count == 0)
            {
              var side = _sesps[r];
              var corners = new[] { _vi[r], _vi[(r + 1) % 4], _vi[(r + 2) % 4], _vi[(r + 3) % 4] };
              var vis = new[] { -1, -1, -1, -1 };
              // Index of the split where the fan switches apex; with a single split it is 0.
              var middle = (side.Count - 1) / 2;
              for (int i = 0; i < side.Count + 1; i++)
              {
                vis[0] = i == 0 ? corners[0] : EdgeVertex(corners[0], corners[1], i - 1, side.Count - 1, side[i - 1]._t);
                vis[1] = i == side.Count ? corners[1] : EdgeVertex(corners[0], corners[1], i, side.Count - 1, side[i]._t);
                vis[2] = i <= middle ? corners[3] : corners[2];
                CheckFaceVertices(vis[0], vis[1], vis[2]);
                _newMesh.Faces.AddFace(vis[0], vis[1], vis[2]);
              }
              vis[0] = EdgeVertex(corners[0], corners[1], middle, side.Count - 1, side[middle]._t);
              vis[1] = corners[2];
              vis[2] = corners[3];
              CheckFaceVertices(vis[0], vis[1], vis[2]);
              _newMesh.Faces[_fi] = new MeshFace(vis[0], vis[1], vis[2]);
              return true;
            }
          }
          return false;
        }

        /// <summary>
        /// Matches splits on side 0, equal counts on sides 1 and 3 and none on side 2, rotating one
        /// step after each failed test. Every row of cells except the top one is filled as in
        /// TessellateQuadGrid. The top row is then closed by triangles fanned to _vi[3] and _vi[2],
        /// plus one triangle linking them, so the unsplit side 2 gains no vertices.
        /// </summary>
        private bool TessellateQuadThreeSides()
        {
          for (int r = 0; r < 4; r++)
          {
            if (_sesps[0].Count > 0 && _sesps[1].Count == _sesps[3].Count && _sesps[2].Count == 0)
            {
              var innerVertices = new Dictionary<IndexPair, int>();
              var xCells = _sesps[0].Count + 1;
              var yCells = _sesps[1].Count + 1;
              // y stops one short of yCells, so the last row of cells, the one touching side 2, is
              // left for the triangles below.
              for (int x = 0; x < xCells; x++)
                for (int y = 0; y < yCells - 1; y++)
                  AddGridFace(xCells, yCells, x, y, innerVertices, true);
              // Picks the top node where the apex switches from _vi[3] to _vi[2], the same split
              // rule as TessellateQuadSide.
              var middle = (xCells - 2) / 2;
              var top = new int[xCells + 1];
              for (int x = 0; x <= xCells; x++)
                top[x] = GridVertex(new QuadGridVertex(xCells, yCells, x, yCells - 1), innerVertices, true);
              for (int x = 0; x < xCells; x++)
              {
                var apex = x <= middle ? _vi[3] : _vi[2];
                CheckFaceVertices(top[x], top[x + 1], apex);
                _newMesh.Faces.AddFace(top[x], top[x + 1], apex);
              }
              // This triangle joins the top node just right of the middle to both top corners and
              // closes the gap between the two fans.
              CheckFaceVertices(top[middle + 1], _vi[2], _vi[3]);
              _newMesh.Faces.AddFace(top[middle + 1], _vi[2], _vi[3]);
              return true;
            }
            Rotate();
          }
          return false;
        }

        /// <summary>
        /// A node (x,y) on an xCells by yCells grid laid over the quad, with x along side 0 and y
        /// along side 1. Sides 2 and 3 run back toward the start, so their split indices count from
        /// the far end.
        /// </summary>
        internal class QuadGridVertex
        {
          private readonly int _xCells;
          private readonly int _yCells;
          private readonly int _x;
          private readonly int _y;

          public QuadGridVertex(int xCells, int yCells, int x, int y)
          {
            _xCells = xCells;
            _yCells = yCells;
            _x = x;
            _y = y;
          }

          /// <summary>
          /// Corner 0 is (0,0), 1 is (xCells,0), 2 is (xCells,yCells) and 3 is (0,yCells); any
          /// other node gives -1.
          /// </summary>
          public int CornerIndex
          {
            get
            {
              if (_x == 0 && _y == 0) return 0;
              if (_x == _xCells && _y == 0) return 1;
              if (_x == _xCells && _y == _yCells) return 2;
              if (_x == 0 && _y == _yCells) return 3;
              return -1;
            }
          }

          /// <summary>
          /// Tests bottom, right, top and left in that order, so a corner node would report side 0
          /// or 1; GridVertex asks for CornerIndex first.
          /// </summary>
          public int SideIndex(out int n)
          {
            if (_y == 0) { n = SideN(0); return 0; }
            if (_x == _xCells) { n = SideN(1); return 1; }
            if (_y == _yCells) { n = SideN(2); return 2; }
            if (_x == 0) { n = SideN(3); return 3; }
            n = -1;
            return -1;
          }

          /// <summary>
          /// Position in that side's sorted split list. Sides 0 and 1 count from x or y minus one,
          /// sides 2 and 3 from the far end, so with xCells 3 the node x=1 is split 0 on side 0 and
          /// split 1 on side 2.
          /// </summary>
          public int SideN(int sideIndex)
          {
            if (sideIndex == 0) return _x - 1;
            if (sideIndex == 1) return _y - 1;
            if (sideIndex == 2) return _xCells - 1 - _x;
            if (sideIndex == 3) return _yCells - 1 - _y;
            return -1;
          }

          public int X
          {
            get { return _x; }
          }

          public int Y
          {
            get { return _y; }
          }
        }
      }

      /// <summary>
      /// Replaces a vertex index in a specified face
      /// </summary>
      internal static void SetMeshFaceVertex(Mesh mesh, int faceIndex, int oldVertexIndex, int newVertexIndex)
      {
        // Every corner equal to oldVertexIndex is replaced, so in a triangle whose repeated fourth
        // index is the old vertex, both C and D change.
        if (faceIndex < 0 || faceIndex >= mesh.Faces.Count)
          throw new ArgumentException("Invalid face index for SetMeshFaceVertex");
        if (oldVertexIndex < 0 || oldVertexIndex >= mesh.Vertices.Count)
          throw new ArgumentException("Invalid old vertex index for SetMeshFaceVertex");
        if (newVertexIndex < 0 || newVertexIndex >= mesh.Vertices.Count)
          throw new ArgumentException("Invalid new vertex index for SetMeshFaceVertex");
        // MeshFace is a struct, so mf is a copy and SetFace is what stores the change.
        var mf = mesh.Faces[faceIndex];
        if (mf.A == oldVertexIndex) mf.A = newVertexIndex;
        if (mf.B == oldVertexIndex) mf.B = newVertexIndex;
        if (mf.C == oldVertexIndex) mf.C = newVertexIndex;
        if (mf.D == oldVertexIndex) mf.D = newVertexIndex;
        mesh.Faces.SetFace(faceIndex, mf);
      }

      /// <summary>
      /// Solves for u and v in ptB-pt2 ≈ u(pt0-pt2)+v(pt1-pt2) by least squares, through
      /// (AᵀA)⁻¹Aᵀb, so a point off the triangle's plane is projected onto it. w=1-u-v is pt2's
      /// weight, and bc is {u,v,w} for pt0, pt1, pt2. For pt0=(1,0,0), pt1=(0,1,0), pt2 at the
      /// origin and ptB=(0.25,0.25,5) the result is {0.25,0.25,0.5}. A degenerate triangle leaves
      /// AᵀA singular, and the call returns false with bc null.
      /// </summary>
      internal static bool BarycentricCoordinates(Point3d pt0, Point3d pt1, Point3d pt2, Point3d ptB, out double[] bc)
      {
        var a0 = pt0 - pt2;
        var b0 = pt1 - pt2;
        var bb = ptB - pt2;
        var A0 = new Matrix(3, 2);
        A0[0, 0] = a0.X; A0[1, 0] = a0.Y; A0[2, 0] = a0.Z;
        A0[0, 1] = b0.X; A0[1, 1] = b0.Y; A0[2, 1] = b0.Z;
        var bb0 = new Matrix(3, 1);
        bb0[0, 0] = bb.X; bb0[1, 0] = bb.Y; bb0[2, 0] = bb.Z;
        var A0T = A0.Duplicate();
        if (!A0T.Transpose())
          throw new Exception("");

        var B = A0T * A0;
        if (!B.Invert(1e-10))
        {
          bc = null;
          return false;
        }
        var uv0 = B * A0T * bb0;
        var u = uv0[0, 0];
        var v = uv0[1, 0];
        // 1f is widened to double, so w keeps double precision.
        var w = 1f - u - v;
        bc = new[] { u, v, w };
        return true;
      }

      /// <summary>
      /// Accepts coordinates that each lie in [-tol, 1+tol] and whose sum is within tol of 1.
      /// Coordinates from BarycentricCoordinates sum to 1 up to rounding, so the range test is what
      /// separates inside from outside.
      /// </summary>
      internal static bool IsValidBarycentricCoordinate(double[] bc, double tol)
      {
        double sum = 0;
        for (int i = 0; i < bc.Length; i++)
        {
          if (bc[i] < -tol) return false;
          if (1 + tol < bc[i]) return false;
          sum += bc[i];
        }
        if (sum < 1 - tol) return false;
        if (sum > 1 + tol) return false;
        return true;
      }

      /// <summary>
      /// Copies one source vertex with weight 1, then sets the position again from VertexPoint, so
      /// the new vertex sits exactly on the source vertex.
      /// </summary>
      internal static int AddNewMeshVertex(Mesh sourceMesh, Mesh targetMesh, int sourceVertexIndex)
      {
        var newVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, new[] { sourceVertexIndex }, new[] { 1.0f });
        targetMesh.Vertices.SetVertex(newVertexIndex, VertexPoint(sourceMesh, sourceVertexIndex));
        return newVertexIndex;
      }

      /// <summary>
      /// Adds a vertex at point, taking its attributes from the source face through the point's
      /// barycentric coordinates in one of the face's triangles; the position is then overwritten
      /// with point itself. For a quad the triangles (0,1,2), (0,2,3), (0,1,3) and (1,2,3) are
      /// tried in that order, and the first that contains the point within 1e-10 is used.
      /// </summary>
      internal static int AddNewMeshVertex(Mesh sourceMesh, Mesh targetMesh, int sourceFaceIndex, Point3d point)
      {
        var face = sourceMesh.Faces[sourceFaceIndex];
        if (face.IsQuad)
        {
          double[] bc0, bc1, bc2, bc3;
          if (BarycentricCoordinates(VertexPoint(sourceMesh, face[0]), VertexPoint(sourceMesh, face[1]), VertexPoint(sourceMesh, face[2]), point, out bc0)
            && IsValidBarycentricCoordinate(bc0, 1e-10))
          {
            var newVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, new[] { face[0], face[1], face[2] }, bc0);
            targetMesh.Vertices.SetVertex(newVertexIndex, point);
            return newVertexIndex;
          }
          if (BarycentricCoordinates(VertexPoint(sourceMesh, face[0]), VertexPoint(sourceMesh, face[2]), VertexPoint(sourceMesh, face[3]), point, out bc1)
            && IsValidBarycentricCoordinate(bc1, 1e-10))
          {
            var newVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, new[] { face[0], face[2], face[3] }, bc1);
            targetMesh.Vertices.SetVertex(newVertexIndex, point);
            return newVertexIndex;
          }
          if (BarycentricCoordinates(VertexPoint(sourceMesh, face[0]), VertexPoint(sourceMesh, face[1]), VertexPoint(sourceMesh, face[3]), point, out bc2)
            && IsValidBarycentricCoordinate(bc2, 1e-10))
          {
            var newVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, new[] { face[0], face[1], face[3] }, bc2);
            targetMesh.Vertices.SetVertex(newVertexIndex, point);
            return newVertexIndex;
          }
          if (BarycentricCoordinates(VertexPoint(sourceMesh, face[1]), VertexPoint(sourceMesh, face[2]), VertexPoint(sourceMesh, face[3]), point, out bc3)
            && IsValidBarycentricCoordinate(bc3, 1e-10))
          {
            var newVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, new[] { face[1], face[2], face[3] }, bc3);
            targetMesh.Vertices.SetVertex(newVertexIndex, point);
            return newVertexIndex;
          }
          // If we got this far this means that the point lies partly outside each triangle. So we are going
          // to average four of the "approximate" baricentric values and use them as the final answer barycentric coordinates
          var result = new[] { 0.0, 0.0, 0.0, 0.0 };
          // When no triangle contains the point, each solved triangle's coordinates are put back
          // on their quad corners and averaged over the number solved. Each set sums to 1, so the
          // averaged weights still sum to 1. If no triangle could be solved, it throws.
          int iter = 0;
          if (bc0 != null)
          {
            result[0] += bc0[0];
            result[1] += bc0[1];
            result[2] += bc0[2];
            ++iter;
          }
          if (bc1 != null)
          {
            result[0] += bc1[0];
            result[2] += bc1[1];
            result[3] += bc1[2];
            ++iter;
          }
          if (bc2 != null)
          {
            result[0] += bc2[0];
            result[1] += bc2[1];
            result[3] += bc2[2];
            ++iter;
          }
          if (bc3 != null)
          {
            result[1] += bc3[0];
            result[2] += bc3[1];
            result[3] += bc3[2];
            ++iter;
          }
          if (iter == 0) throw new NotImplementedException("Some corner case possibly");
          result[0] /= iter;
          result[1] /= iter;
          result[2] /= iter;
          result[3] /= iter;
          var newResultVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, new[] { face[0], face[1], face[2], face[3] }, result);
          targetMesh.Vertices.SetVertex(newResultVertexIndex, point);
          return newResultVertexIndex;
        }
        // A triangle uses its solution without the range test, so a point outside it gets weights
        // below 0 or above 1. Only a degenerate triangle reaches the throw.
        var bc = new double[4];
        if (BarycentricCoordinates(VertexPoint(sourceMesh, face[0]), VertexPoint(sourceMesh, face[1]), VertexPoint(sourceMesh, face[2]), point, out bc))
        {
          var newVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, new[] { face[0], face[1], face[2] }, bc);
          targetMesh.Vertices.SetVertex(newVertexIndex, point);
          return newVertexIndex;
        }
        throw new NotImplementedException("Some corner case triangle possibly");
      }

      /// <summary>
      /// First topology edge shared by both faces, following fi0's edge order, or -1 when they
      /// share none.
      /// </summary>
      internal static int ConnectingEdge(Mesh mesh, int fi0, int fi1)
      {
        var evis0 = mesh.TopologyEdges.GetEdgesForFace(fi0);
        var evis1 = mesh.TopologyEdges.GetEdgesForFace(fi1);
        foreach (var evi0 in evis0)
          foreach (var evi1 in evis1)
            if (evi0 == evi1) return evi0;
        return -1;
      }

      /// <summary>
      /// Creates the split vertex for one edge in targetMesh for each distinct mesh-vertex pair the
      /// connected faces use along it. A welded edge therefore gets one vertex, reused through
      /// edgeSplitData, and an unwelded edge one per pair. The fraction is measured from
      /// StartTopVertexIndex. Only MeshGeometry is handled.
      /// </summary>
      internal static bool AddEdgeSplitVertex(EdgeSplitArgs edgeSplitArgs, Mesh targetMesh, Dictionary<MeshEdgeVertexIndices, MeshEdgeSplitData> edgeSplitData)
      {
        var meshGeometry = edgeSplitArgs.SourceMesh as MeshGeometry;
        if (meshGeometry == null)
          throw new NotImplementedException();
        var sourceMesh = meshGeometry.Mesh;
        var sourceEdgeIndex = edgeSplitArgs.SourceEdgeIndex;
        var newVertexIndices = new List<int>();
        // ReSharper disable once SuggestVarOrType_SimpleTypes
        foreach (var fi in sourceMesh.TopologyEdges.GetConnectedFaces(sourceEdgeIndex))
        {
          var f = sourceMesh.Faces[fi];
          var size = f.IsQuad ? 4 : 3;
          for (int i = 0; i < size; i++)
          {
            var vi0 = f[i];
            var vi1 = f[(i + 1) % size];
            var tvi0 = sourceMesh.TopologyVertices.TopologyVertexIndex(vi0);
            var tvi1 = sourceMesh.TopologyVertices.TopologyVertexIndex(vi1);
            var ei = sourceMesh.TopologyEdges.GetEdgeIndex(tvi0, tvi1);
            if (sourceEdgeIndex == ei)
            {
              // Both ends of the face's side must be the start or end vertex named in the args,
              // otherwise it throws.
              if (tvi0 != edgeSplitArgs.StartTopVertexIndex && tvi0 != edgeSplitArgs.EndTopVertexIndex)
                throw new ArgumentException("AddEdgeSplitVertex called with invalid EdgeSplitArgs");
              if (tvi1 != edgeSplitArgs.StartTopVertexIndex && tvi1 != edgeSplitArgs.EndTopVertexIndex)
                throw new ArgumentException("AddEdgeSplitVertex called with invalid EdgeSplitArgs");
              var mevi0 = new MeshEdgeVertexIndices(vi0, vi1);
              MeshEdgeSplitData med;
              if (!edgeSplitData.TryGetValue(mevi0, out med))
              {
                // The fraction is scaled by the direction factor, so 0.3 with factor 2 splits at
                // 0.6.
                var ps = edgeSplitArgs.ProportionalDistance * edgeSplitArgs.MeasurementDirectionCorrectionFactor;
                // t is measured from vi0, so 0.3 from the start vertex becomes 0.7 when vi0 is the
                // end vertex.
                var t = (edgeSplitArgs.StartTopVertexIndex == tvi0) ? ps : 1d - ps;
                med = new MeshEdgeSplitData { EdgeIndex = sourceEdgeIndex, SplitVertexIndex = AddNewMeshVertex(sourceMesh, targetMesh, vi0, vi1, (float)t) };
                edgeSplitData[mevi0] = med;
                newVertexIndices.Add(med.SplitVertexIndex);
              }
            }
          }
        }
        // Vertices made for different vertex pairs of the same edge are moved onto the first one,
        // so the copies coincide; each keeps the attributes blended for its own pair.
        if (newVertexIndices.Count > 1)
          for (int j = 1; j < newVertexIndices.Count; j++)
            targetMesh.Vertices.SetVertex(newVertexIndices[j], VertexPoint(targetMesh, newVertexIndices[0]));
        // Returns true in every case that does not throw.
        return true;
      }

      /// <summary>
      /// Returns the nearest of the closest points found on the referenced meshes, breps and
      /// surfaces; objects of other types or without geometry are skipped. With a null list, or
      /// when nothing yields a point, snapped_point stays the input point.
      /// </summary>
      internal static void RetopoSnapPoint(Point3d point, RhinoList<ObjRef> retopoSnapGeometryList, out Point3d snapped_point)
      {
        snapped_point = point;

        if (retopoSnapGeometryList != null)
        {
          var points = new List<Point3d>();
          foreach (var objRef in retopoSnapGeometryList)
          {
            var obj = objRef.Object();
            if (obj != null)
            {
              var mesh_object = obj as MeshObject;
              if (mesh_object != null)
              {
                var snapObjMesh = mesh_object.MeshGeometry;
                if (snapObjMesh != null)
                  points.Add(snapObjMesh.ClosestPoint(point));
              }
              else
              {
                var brep_object = obj as BrepObject;
                if (brep_object != null)
                {
                  var snapObjBrep = brep_object.BrepGeometry;
                  if (snapObjBrep != null)
                    points.Add(snapObjBrep.ClosestPoint(point));
                }
                else
                {
                  var surface_object = obj as SurfaceObject;
                  if (surface_object != null)
                  {
                    var snapObjSrf = surface_object.SurfaceGeometry;
                    double u, v;
                    if (snapObjSrf != null && snapObjSrf.ClosestPoint(point, out u, out v))
                      points.Add(snapObjSrf.PointAt(u, v));
                  }
                }
              }
            }
          }

          // find the closest point
          Point3d best_point = point;
          double best_distance = double.MaxValue;
          foreach (var pt in points)
          {
            // Squared distances rank the same as distances and avoid a square root.
            var distance = pt.DistanceToSquared(point);
            if (distance < best_distance)
            {
              best_distance = distance;
              best_point = pt;
            }
          }
          snapped_point = best_point;
        }
      }


      internal static bool AddEdgeSplitVertex(Mesh sourceMesh, int sourceEdgeIndex, Mesh targetMesh, Dictionary<MeshEdgeVertexIndices, MeshEdgeSplitData> edgeSplitData)
      {
        return AddEdgeSplitVertex(new EdgeSplitArgs(new MeshGeometry(sourceMesh), sourceEdgeIndex, sourceMesh.TopologyEdges.GetTopologyVertices(sourceEdgeIndex).I), targetMesh, edgeSplitData);
      }

      /// <summary>
      /// Splits every edge of the listed faces at its midpoint on a copy of the source mesh and
      /// rewrites the faces with ApplyEdgeSplits. Faces coming from unlisted source faces are then
      /// handed to NgonTool.DoNgons with their source indices. newVertexIndices gathers the split
      /// vertices and then the centre vertices ApplyEdgeSplits adds; newFaceMap lists, for each
      /// source face, the faces made from it.
      /// </summary>
      internal static bool SubdivideFaces(Mesh sourceMesh, out Mesh newMesh, List<int> sourceFaceIndices, 
        out Dictionary<int, List<int>> newFaceMap, out HashSet<int> newVertexIndices)
      {
        newMesh = sourceMesh.DuplicateMesh();
        // Surface parameters are cleared on the copy, since the vertices added below do not extend
        // them.
        newMesh.ClearSurfaceData();
        var edgeSplitData = new Dictionary<MeshEdgeVertexIndices, MeshEdgeSplitData>();

        // Insert all the missing edge split vertices
        foreach (var sfi in sourceFaceIndices)
        {
          foreach (var sei in sourceMesh.TopologyEdges.GetEdgesForFace(sfi))
          {
            // A shared edge is visited once per face, but edgeSplitData already holds its vertex
            // pair, so no second vertex is made.
            if (!AddEdgeSplitVertex(sourceMesh, sei, newMesh, edgeSplitData))
            {
              newFaceMap = null;
              newVertexIndices = null;
              return false;
            }
          }
        }

        newVertexIndices = new HashSet<int>();
        foreach (var kvp in edgeSplitData)
        {
          newVertexIndices.Add(kvp.Value.SplitVertexIndex);
        }
        newFaceMap = new Dictionary<int, List<int>>();

        // Apply the edge splitting algorithm
        if (!ApplyEdgeSplits(sourceMesh, newMesh, edgeSplitData, newVertexIndices, newFaceMap))
        {
          return false;
        }

        // ApplyEdgeSplits may have carried over unsplit ngons; all are cleared here before DoNgons
        // runs.
        newMesh.Ngons.Clear();
        var sourceFaceMap = new int[newMesh.Faces.Count];
        Fill(sourceFaceMap, -1);
        // Maps each new face back to its source face only for source faces outside the list;
        // pieces of listed faces keep -1.
        foreach (var faceMapRef in newFaceMap)
        {
          var sfi = faceMapRef.Key;
          if (!sourceFaceIndices.Contains(sfi))
            foreach (var nfi in faceMapRef.Value)
              sourceFaceMap[nfi] = sfi;
        }

        // Call subroutine untriangulate
        var ngonTool = new NgonTool(newMesh);

        string subdivide_message, subdivide_result;
        // The message and result from DoNgons are not read, and the method reports success
        // regardless.
        ngonTool.DoNgons(sourceMesh, new List<int>(sourceFaceMap), new List<int>(), out subdivide_message, out subdivide_result);

        return true;
      }

      internal static bool IsWeldedEdge(Mesh mesh, int eid)
      {
        return IsWeldedEdge(mesh, eid, false);
      }

      /// <summary>
      /// Collects, over every face on the edge, the distinct mesh vertices used at each end. The
      /// edge counts as welded when both ends use one vertex, or with allowHaldUnweld when either
      /// does. An edge with no faces gives counts of zero and is not welded.
      /// </summary>
      internal static bool IsWeldedEdge(Mesh mesh, int eid, bool allowHaldUnweld)
      {
        var vis = new List<int>[] { new List<int>(), new List<int>() };
        var tvi = mesh.TopologyEdges.GetTopologyVertices(eid);
        foreach (var fi in mesh.TopologyEdges.GetConnectedFaces(eid))
        {
          AddIfNotIncluded(vis[0], VertexIndex(mesh, fi, tvi[0]));
          AddIfNotIncluded(vis[1], VertexIndex(mesh, fi, tvi[1]));
        }
        return allowHaldUnweld ? vis[0].Count == 1 || vis[1].Count == 1 : vis[0].Count == 1 && vis[1].Count == 1;
      }

      /// <summary>
      /// Mesh vertex that face fi uses at topology vertex tvi, or -1 when tvi is not on the face.
      /// In a triangle the repeated fourth corner also matches and gives the same vertex.
      /// </summary>
      internal static int VertexIndex(Mesh mesh, int fi, int tvi)
      {
        var vi = -1;
        var tvis = mesh.Faces.GetTopologicalVertices(fi);
        for (int i = 0; i < tvis.Length; i++)
          if (tvis[i] == tvi) vi = mesh.Faces[fi][i];
        return vi;
      }

      /// <summary>
      /// Same lookup for both ends of an edge at once; an end not on the face stays -1.
      /// </summary>
      internal static IndexPair VertexIndices(Mesh mesh, int fi, int tvi0, int tvi1)
      {
        var vis = new IndexPair(-1, -1);
        var tvis = mesh.Faces.GetTopologicalVertices(fi);
        for (int i = 0; i < tvis.Length; i++)
        {
          if (tvis[i] == tvi0) vis.I = mesh.Faces[fi][i];
          if (tvis[i] == tvi1) vis.J = mesh.Faces[fi][i];
        }
        return vis;
      }

      /// <summary>
      /// Runs a FaceTesselator on every source face with one shared NewEdgeVertexMap. Then, for
      /// each split edge with two faces, each pair of matching split vertices, one per face's
      /// vertex pair, is moved to its midpoint so both sides line up. A split missing from the map
      /// throws.
      /// </summary>
      internal static bool ApplyEdgeSplits(Mesh sourceMesh, Mesh newMesh, Dictionary<int, ExtendedMeshEdgeSplitData> edgeSplitData)
      {
        var nevm = new NewEdgeVertexMap();

        // Tesselate (4-split) all quadrangles and triangulate all triangles
        for (int fi = 0; fi < sourceMesh.Faces.Count; fi++)
        {
          var ft = new FaceTesselator(sourceMesh, newMesh, fi, edgeSplitData, nevm);
          if (!ft.Run()) return false;
        }

        // Project split tris to the middle of the source mesh edges
        for (int ei = 0; ei < sourceMesh.TopologyEdges.Count; ei++)
        {
          ExtendedMeshEdgeSplitData emesd;
          if (edgeSplitData.TryGetValue(ei, out emesd))
          {
            var fis = sourceMesh.TopologyEdges.GetConnectedFaces(ei);
            if (fis.Length == 2)
            {
              var tvis = sourceMesh.TopologyEdges.GetTopologyVertices(ei);
              var vis0 = VertexIndices(sourceMesh, fis[0], tvis.I, tvis.J);
              var vis1 = VertexIndices(sourceMesh, fis[1], tvis.I, tvis.J);
              var sesps = emesd.SortedSplitPoints(tvis.I);
              for (int i = 0; i < sesps.Count; i++)
              {
                int vi0, vi1;
                if (nevm.TryGetValue(vis0.I, vis0.J, i, sesps.Count - 1, out vi0))
                {
                  if (nevm.TryGetValue(vis1.I, vis1.J, i, sesps.Count - 1, out vi1))
                  {
                    var p = 0.5 * (VertexPoint(newMesh, vi0) + VertexPoint(newMesh, vi1));
                    newMesh.Vertices.SetVertex(vi0, p);
                    newMesh.Vertices.SetVertex(vi1, p);
                  }
                  else throw new Exception("Edge split not done");
                }
                else throw new Exception("Edge split not done");
              }
            }
          }
        }

        return true;
      }

      // ReSharper disable once FunctionComplexityOverflow
      // ReSharper disable once CyclomaticComplexity
      // ReSharper disable once FunctionComplexityOverflow
      internal static bool ApplyEdgeSplits(Mesh sourceMesh, Mesh newMesh, Dictionary<MeshEdgeVertexIndices, MeshEdgeSplitData> edgeSplitData, HashSet<int> addedVertexIndices, Dictionary<int, List<int>> newFaceIndices = null)
      {
        // Rewrites each source face in newMesh according to how many of its sides have a split
        // vertex in edgeSplitData, looked up by the face's own mesh-vertex pair. A split face's
        // first piece overwrites its own slot and the rest are appended, so newMesh must start as
        // a copy of sourceMesh with the same face order. Quads with four splits become four quads
        // around a new centre, with one split three triangles, with three splits a quad and three
        // triangles, and with two splits two quads or four triangles.
        var haveReplacedFace = new bool[sourceMesh.Faces.Count];
        for (int sfi = 0; sfi < sourceMesh.Faces.Count; sfi++)
        {
          var f = sourceMesh.Faces[sfi];
          var size = f.IsQuad ? 4 : 3;
          var count = 0;
          // seis[i] is the split vertex on the side from corner i to corner i+1, or -1; svis[i] is
          // corner i.
          var seis = new int[size];
          var svis = new int[size];
          for (int i = 0; i < size; i++)
          {
            var vi0 = f[i];
            var vi1 = f[(i + 1) % size];
            MeshEdgeSplitData esd;
            if (edgeSplitData.TryGetValue(new MeshEdgeVertexIndices(vi0, vi1), out esd))
            {
              seis[i] = esd.SplitVertexIndex;
              ++count;
            }
            else seis[i] = -1;
            svis[i] = vi0;
          }
          // Faces appended after this count belong to this source face and are recorded in
          // newFaceIndices.
          var firstNewFace = newMesh.Faces.Count;
          if (f.IsQuad)
          {
            if (count == 4)
            {
              var v0s = VertexPoint(newMesh, svis[0]);
              var v1s = VertexPoint(newMesh, svis[1]);
              var v2s = VertexPoint(newMesh, svis[2]);
              var v3s = VertexPoint(newMesh, svis[3]);
              var v0n = VertexPoint(newMesh, seis[0]);
              var v1n = VertexPoint(newMesh, seis[1]);
              var v2n = VertexPoint(newMesh, seis[2]);
              var v3n = VertexPoint(newMesh, seis[3]);
              // Split fractions are recovered from positions in newMesh, so a split 3 units along
              // a side 12 long gives dw 0.75. The corner weights then use the same product formula
              // as FaceTesselator.
              var dw0 = 1.0 - ((v0s.DistanceTo(v0n) / v0s.DistanceTo(v1s)));
              var dw1 = 1.0 - ((v1s.DistanceTo(v1n) / v1s.DistanceTo(v2s)));
              var dw2 = 1.0 - ((v2s.DistanceTo(v2n) / v2s.DistanceTo(v3s)));
              var dw3 = 1.0 - ((v3s.DistanceTo(v3n) / v3s.DistanceTo(v0s)));
              var dwx0 = dw0 * (1 - dw3);
              var dwx1 = dw1 * (1 - dw0);
              var dwx2 = dw2 * (1 - dw1);
              var dwx3 = dw3 * (1 - dw2);
              var dwxr = new[] { dwx0, dwx1, dwx2, dwx3 };
              var dwfr = new[] { (float)dwxr[0], (float)dwxr[1], (float)dwxr[2], (float)dwxr[3] };
              // The centre is blended from sourceMesh's corners; svis index both meshes alike
              // because newMesh starts as a copy.
              var cr = AddNewMeshVertex(sourceMesh, newMesh, svis, dwfr);
              addedVertexIndices.Add(cr);
              newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0], cr, seis[3]);
              newMesh.Faces.AddFace(new MeshFace(svis[1], seis[1], cr, seis[0]));
              newMesh.Faces.AddFace(new MeshFace(svis[2], seis[2], cr, seis[1]));
              newMesh.Faces.AddFace(new MeshFace(svis[3], seis[3], cr, seis[2]));
              haveReplacedFace[sfi] = true;
            }
            else if (count == 1)
            {
              // One split: the split point fans to the two far corners, giving three triangles.
              if (seis[0] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0], svis[3]);
                newMesh.Faces.AddFace(new MeshFace(svis[2], svis[3], seis[0]));
                newMesh.Faces.AddFace(new MeshFace(svis[1], svis[2], seis[0]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[1] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[1], seis[1], svis[0]);
                newMesh.Faces.AddFace(new MeshFace(svis[3], svis[0], seis[1]));
                newMesh.Faces.AddFace(new MeshFace(svis[2], svis[3], seis[1]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[2] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[2], seis[2], svis[1]);
                newMesh.Faces.AddFace(new MeshFace(svis[0], svis[1], seis[2]));
                newMesh.Faces.AddFace(new MeshFace(svis[3], svis[0], seis[2]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[3] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[3], seis[3], svis[2]);
                newMesh.Faces.AddFace(new MeshFace(svis[1], svis[2], seis[3]));
                newMesh.Faces.AddFace(new MeshFace(svis[0], svis[1], seis[3]));
                haveReplacedFace[sfi] = true;
              }
            }
            else if (count == 3)
            {
              // Three splits: a quad spans from the unsplit side to the split facing it, and three
              // triangles fill the remaining corner.
              if (seis[3] == -1)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0], seis[2], svis[3]);
                newMesh.Faces.AddFace(new MeshFace(svis[1], seis[1], seis[0]));
                newMesh.Faces.AddFace(new MeshFace(seis[0], seis[1], seis[2]));
                newMesh.Faces.AddFace(new MeshFace(svis[2], seis[2], seis[1]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[0] == -1)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[1], seis[1], seis[3], svis[0]);
                newMesh.Faces.AddFace(new MeshFace(svis[2], seis[2], seis[1]));
                newMesh.Faces.AddFace(new MeshFace(seis[1], seis[2], seis[3]));
                newMesh.Faces.AddFace(new MeshFace(svis[3], seis[3], seis[2]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[1] == -1)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[2], seis[2], seis[0], svis[1]);
                newMesh.Faces.AddFace(new MeshFace(svis[3], seis[3], seis[2]));
                newMesh.Faces.AddFace(new MeshFace(seis[2], seis[3], seis[0]));
                newMesh.Faces.AddFace(new MeshFace(svis[0], seis[0], seis[3]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[2] == -1)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[3], seis[3], seis[1], svis[2]);
                newMesh.Faces.AddFace(new MeshFace(svis[0], seis[0], seis[3]));
                newMesh.Faces.AddFace(new MeshFace(seis[3], seis[0], seis[1]));
                newMesh.Faces.AddFace(new MeshFace(svis[1], seis[1], seis[0]));
                haveReplacedFace[sfi] = true;
              }
            }
            else if (count == 2)
            {
              // Two splits on opposite sides cut the quad into two quads; two splits on adjacent
              // sides give four triangles.
              if (seis[0] >= 0 && seis[2] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0], seis[2], svis[3]);
                newMesh.Faces.AddFace(new MeshFace(svis[1], svis[2], seis[2], seis[0]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[1] >= 0 && seis[3] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[1], seis[1], seis[3], svis[0]);
                newMesh.Faces.AddFace(new MeshFace(svis[2], svis[3], seis[3], seis[1]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[0] >= 0 && seis[1] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0],  svis[3]);
                newMesh.Faces.AddFace(new MeshFace(svis[1], seis[1], seis[0]));
                newMesh.Faces.AddFace(new MeshFace(svis[2], svis[3], seis[1]));
                newMesh.Faces.AddFace(new MeshFace(svis[3], seis[0], seis[1]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[1] >= 0 && seis[2] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[1], seis[1], svis[0]);
                newMesh.Faces.AddFace(new MeshFace(svis[2], seis[2], seis[1]));
                newMesh.Faces.AddFace(new MeshFace(svis[3], svis[0], seis[2]));
                newMesh.Faces.AddFace(new MeshFace(svis[0], seis[1], seis[2]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[2] >= 0 && seis[3] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[2], seis[2], svis[1]);
                newMesh.Faces.AddFace(new MeshFace(svis[3], seis[3], seis[2]));
                newMesh.Faces.AddFace(new MeshFace(svis[0], svis[1], seis[3]));
                newMesh.Faces.AddFace(new MeshFace(svis[1], seis[2], seis[3]));
                haveReplacedFace[sfi] = true;
              }
              else if (seis[3] >= 0 && seis[0] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[3], seis[3], svis[2]);
                newMesh.Faces.AddFace(new MeshFace(svis[0], seis[0], seis[3]));
                newMesh.Faces.AddFace(new MeshFace(svis[1], svis[2], seis[0]));
                newMesh.Faces.AddFace(new MeshFace(svis[2], seis[3], seis[0]));
                haveReplacedFace[sfi] = true;
              }
            }
          }
          else
          {
            if (count == 3)
            {
              // A fully split triangle is centred on its plain centroid, with weight one third on
              // each corner.
              var dws = new[] { 1f / 3f, 1f / 3f, 1f / 3f };
              var cr = AddNewMeshVertex(sourceMesh, newMesh, svis, dws);
              addedVertexIndices.Add(cr);
              newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0], cr, seis[2]);
              newMesh.Faces.AddFace(new MeshFace(svis[1], seis[1], cr, seis[0]));
              newMesh.Faces.AddFace(new MeshFace(svis[2], seis[2], cr, seis[1]));
              haveReplacedFace[sfi] = true;
            }
            else if (count == 1)
            {
              // One split: the split point joins the opposite corner, giving two triangles.
              if (seis[0] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0], svis[2]);
                newMesh.Faces.AddFace(new MeshFace(seis[0], svis[1], svis[2]));
              }
              else if (seis[1] >= 0)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[1], seis[1], svis[0]);
                newMesh.Faces.AddFace(new MeshFace(seis[1], svis[2], svis[0]));
              }
              else
              {
                newMesh.Faces[sfi] = new MeshFace(svis[2], seis[2], svis[1]);
                newMesh.Faces.AddFace(new MeshFace(seis[2], svis[0], svis[1]));
              }
              haveReplacedFace[sfi] = true;
            }
            else if (count == 2)
            {
              // Two splits: the corner between the split sides is cut off as a triangle, leaving a
              // quad.
              if (seis[2] == -1)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[0], seis[0], seis[1], svis[2]);
                newMesh.Faces.AddFace(new MeshFace(svis[1], seis[1], seis[0]));
              }
              else if (seis[0] == -1)
              {
                newMesh.Faces[sfi] = new MeshFace(svis[1], seis[1], seis[2], svis[0]);
                newMesh.Faces.AddFace(new MeshFace(svis[2], seis[2], seis[1]));
              }
              else
              {
                newMesh.Faces[sfi] = new MeshFace(svis[2], seis[2], seis[0], svis[1]);
                newMesh.Faces.AddFace(new MeshFace(svis[0], seis[0], seis[2]));
              }
              haveReplacedFace[sfi] = true;
            }
          }
          // Every source face gets an entry, split or not: its own index first, then any appended
          // faces.
          if (newFaceIndices != null)
          {
            var newlist = new List<int>();
            newlist.Add(sfi); // Original face maps to partially original face with a change
            for (int i = firstNewFace; i < newMesh.Faces.Count; i++)
            {
              newlist.Add(i);
            }
            newFaceIndices.Add(sfi, newlist);
          }
          // When the source keeps face normals, appended faces are given the source face's normal
          // until the counts match.
          if (sourceMesh.FaceNormals.Count == sourceMesh.Faces.Count)
            while (newMesh.FaceNormals.Count < newMesh.Faces.Count)
              newMesh.FaceNormals.AddFaceNormal(sourceMesh.FaceNormals[sfi]);
        }
        // Ngons are rebuilt only if newMesh had any. Each source ngon is copied as it is, and any
        // ngon containing a split face is dropped.
        if (newMesh.Ngons.Count > 0)
        {
          newMesh.Ngons.Clear();
          foreach (var ngon in sourceMesh.Ngons)
          {
            var haveReplacedFaceInNgon = false;
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var sfi in ngon.FaceIndexList())
            {
              var isfi = (int)sfi;
              if (haveReplacedFace[isfi])
                haveReplacedFaceInNgon = true;
            }
            if (!haveReplacedFaceInNgon)
            {
              newMesh.Ngons.AddNgon(ngon);
            }
          }
        }
        // Returns true in every case that does not throw.
        return true;
      }

      internal class FaceEdges
      {
        /// <summary>
        /// Edges of the face that do not touch topology vertex tvid; for a quad with tvid at a
        /// corner these are the two far edges.
        /// </summary>
        internal static List<int> ApartFromTopVertex(Mesh mesh, int fid, int tvid)
        {
          var result = new List<int>();
          var srcEIS = mesh.TopologyEdges.GetEdgesForFace(fid);
          foreach (var eid in srcEIS)
          {
            var tvis = mesh.TopologyEdges.GetTopologyVertices(eid);
            if (tvis[0] != tvid && tvis[1] != tvid) result.Add(eid);
          }
          return result;
        }
      }

      /// <summary>
      /// Wraps the mesh in MeshGeometry and forwards.
      /// </summary>
      public static int OtherTopVertexIndex(Mesh sourceMesh, int ei, int tvi)
      {
        return OtherTopVertexIndex(new MeshGeometry(sourceMesh), ei, tvi);
      }

      /// <summary>
      /// Other end of edge ei from tvi, or -1 for an invalid vertex or edge or a vertex not on the
      /// edge.
      /// </summary>
      public static int OtherTopVertexIndex(IGeometry sourceMesh, int ei, int tvi)
      {
        if (!sourceMesh.TopologyVertices.IsValidTopologyVertexId(tvi))
          return -1;
        if (!sourceMesh.TopologyEdges.IsValidEdgeId(ei))
          return -1;
        var vis = sourceMesh.TopologyEdges.GetTopologyVertices(ei);
        if (vis.I == tvi) return vis.J;
        if (vis.J == tvi) return vis.I;
        return -1;
      }

      public static int OtherConnectedEdgeIndex(Mesh sourceMesh, int tvi, int fi, int ei)
      {
        return OtherConnectedEdgeIndex(new MeshGeometry(sourceMesh), tvi, fi, ei);
      }

      /// <summary>
      /// First edge of face fi, other than ei, that touches tvi, or -1. When tvi is a corner of the
      /// face and ei one of its edges there, this is the face's other edge at that corner.
      /// </summary>
      public static int OtherConnectedEdgeIndex(IGeometry sourceMesh, int tvi, int fi, int ei)
      {
        if (!sourceMesh.TopologyVertices.IsValidTopologyVertexId(tvi))
          return -1;
        if (!sourceMesh.Faces.IsValidFaceId(fi))
          return -1;
        if (!sourceMesh.TopologyEdges.IsValidEdgeId(ei))
          return -1;

        var eis = sourceMesh.TopologyEdges.GetEdgesForFace(fi);
        foreach (var ei2 in eis)
        {
          if (ei2 != ei)
          {
            var vis = sourceMesh.TopologyEdges.GetTopologyVertices(ei2);
            if (vis.I == tvi) return ei2;
            if (vis.J == tvi) return ei2;
          }
        }
        return -1;
      }

      /// <summary>
      /// Faces on edge ei0 that also contain edge ei1.
      /// </summary>
      public static int[] ConnectedFaces(IGeometry mesh, int ei0, int ei1)
      {
        var result = new List<int>();
        var fis = mesh.TopologyEdges.GetConnectedFaces(ei0);
        foreach (var fi in fis)
        {
          var edges = new List<int>(mesh.TopologyEdges.GetEdgesForFace(fi));
          if (edges.Contains(ei1)) result.Add(fi);
        }
        return result.ToArray();
      }

      public static List<int> ConnectedNgonIndices(IGeometry mesh, int ei, out bool onlyNgons)
      {
        return ConnectedNgonIndices(mesh, mesh.TopologyEdges.GetConnectedFaces(ei), out onlyNgons);
      }

      /// <summary>
      /// Distinct ngon indices of the faces, in the order first seen. onlyNgons becomes false if
      /// any face belongs to no ngon and stays true for an empty face list.
      /// </summary>
      public static List<int> ConnectedNgonIndices(IGeometry mesh, int[] fis, out bool onlyNgons)
      {
        onlyNgons = true;
        var ngonIndices = new List<int>();
        foreach (var fi in fis)
        {
          var ngonIndex = mesh.Ngons.NgonIndexFromFaceIndex(fi);
          if (ngonIndex >= 0)
          {
            if (!ngonIndices.Contains(ngonIndex))
              ngonIndices.Add(ngonIndex);
          }
          else
          {
            onlyNgons = false;
          }
        }

        return ngonIndices;
      }

      public static List<int> ConnectedNgonIndices(IGeometry mesh, int ei)
      {
        bool onlyngons;
        return ConnectedNgonIndices(mesh, ei, out onlyngons);
      }


      /// <summary>
      /// Ngons touching both edges, each listed once; ei1 is not queried when ei0 touches no ngon.
      /// </summary>
      public static List<int> ConnectedNgons(IGeometry mesh, int ei0, int ei1)
      {
        var result = new List<int>();
        var ngonis0 = ConnectedNgonIndices(mesh, ei0);
        if (ngonis0.Count > 0)
        {
          var ngonis1 = ConnectedNgonIndices(mesh, ei1);
          if (ngonis1.Count > 0)
            foreach (var ngonIndex0 in ngonis0)
              foreach (var ngonIndex1 in ngonis1)
                if (ngonIndex0 == ngonIndex1 && !result.Contains(ngonIndex0))
                  result.Add(ngonIndex0);
        }
        return result;
      }

      /// <summary>
      /// Faces on edge ei except fi; if fi is not on the edge, all of them are returned.
      /// </summary>
      public static int[] OtherConnectedFaces(IGeometry mesh, int ei, int fi)
      {
        var result = new List<int>();
        var fis = mesh.TopologyEdges.GetConnectedFaces(ei);

        foreach (var fi2 in fis)
          if (fi2 != fi) result.Add(fi2);
        return result.ToArray();
      }

      /// <summary>
      /// Edges of face fi except ei.
      /// </summary>
      public static int[] OtherConnectedEdges(Mesh mesh, int fi, int ei)
      {
        var result = new List<int>();
        var eis = mesh.TopologyEdges.GetEdgesForFace(fi);
        foreach (var ei2 in eis)
          if (ei2 != ei) result.Add(ei2);
        return result.ToArray();
      }

      /// <summary>
      /// Unit normal from the cross product of the diagonals a→c and b→d, or Unset when they are
      /// parallel or zero. The triangle overload passes c twice, so the second vector becomes b→c.
      /// </summary>
      public static Vector3d Normal(Point3d a, Point3d b, Point3d c, Point3d d)
      {
        var vab = c - a;
        var vcd = d - b;
        var vn = Vector3d.CrossProduct(vab, vcd);
        return vn.Unitize() ? vn : Vector3d.Unset;
      }

      public static Vector3d Normal(Point3d a, Point3d b, Point3d c)
      {
        return Normal(a, b, c, c);
      }

      public static Vector3f FaceNormal(Mesh sourceMesh, int fi, bool bAllowLookup = true)
      {
        return FaceNormal(new MeshGeometry(sourceMesh), fi, bAllowLookup);
      }

      /// <summary>
      /// Uses the stored face normal when the mesh has one per face and lookup is allowed, and
      /// otherwise computes one from the corners. For a triangle D repeats C, so the diagonal
      /// formula still applies. Invalid ids and degenerate faces give Vector3f.Unset.
      /// </summary>
      public static Vector3f FaceNormal(IGeometry sourceMesh, int fi, bool bAllowLookup = true)
      {
        if (!sourceMesh.Faces.IsValidFaceId(fi)) return Vector3f.Unset;
        if (sourceMesh.FaceNormals.Count == sourceMesh.Faces.Count && bAllowLookup)
        {
          return sourceMesh.FaceNormals[fi];
        }
        else
        {
          var f = sourceMesh.Faces[fi];
          var n = Normal(VertexPoint(sourceMesh, f.A), VertexPoint(sourceMesh, f.B), VertexPoint(sourceMesh, f.C), VertexPoint(sourceMesh, f.D));
          if (n.IsValid) return new Vector3f((float)n.X, (float)n.Y, (float)n.Z);
          return Vector3f.Unset;
        }
      }

      /// <summary>
      /// Skips negative values and values already present, so -1 results from the lookups above are
      /// never added.
      /// </summary>
      internal static void IncludeIfValid(List<int> list, int value)
      {
        if (value >= 0 && !list.Contains(value)) list.Add(value);
      }

      /// <summary>
      /// A copy of the edge points ordered by distance from the given point, nearest first.
      /// </summary>
      internal static List<MeshEdgePoint> SortedList(List<MeshEdgePoint> points, Point3d from)
      {
        var sorted = new List<MeshEdgePoint>(points);
        // Distances are recomputed on each comparison, and List.Sort is not stable, so points at
        // equal distance have no fixed order.
        sorted.Sort((a, b) => a.Point.DistanceTo(from).CompareTo(b.Point.DistanceTo(from)));
        return sorted;
      }

      /// <summary>
      /// Inclusive range from start to end; passing end+1 as the exception leaves nothing out.
      /// </summary>
      internal static List<int> ListFromRange(int start, int end)
      {
        return ListFromRange(start, end, end + 1);
      }

      /// <summary>
      /// Inclusive range with one value left out, so (2,5,4) gives 2, 3, 5. The result is empty
      /// when start exceeds end.
      /// </summary>
      internal static List<int> ListFromRange(int start, int end, int except)
      {
        var result = new List<int>();
        if (start <= end)
          for (int i = start; i <= end; i++)
            if (i != except)
              result.Add(i);
        return result;
      }

      /// <summary>
      /// Splits every edge of the ring at the given distance on a copy of the mesh, measuring from
      /// each item's left topology vertex, and rewrites the faces with ApplyEdgeSplits.
      /// NgonTool.DoNgons then merges pieces of ring faces across the weldable edges found below.
      /// accessedTopVertexIndices holds the topology vertices of all new vertices when the rewrite
      /// succeeds.
      /// </summary>
      internal static bool InsertEdges(EdgeRing edgeRing, double distance, bool proportional, out Mesh resultMesh, out HashSet<int> accessedTopVertexIndices)
      {
        var meshGeometry = edgeRing.Mesh as MeshGeometry;
        if (meshGeometry == null) throw new NotImplementedException("SubD geometry not supported");
        var mesh = meshGeometry.Mesh;

        resultMesh = mesh.DuplicateMesh();
        resultMesh.ClearSurfaceData();

        // One EdgeSplitArgs serves every item; only edge and start vertex change per item, so the
        // distance mode set here applies to all.
        var esa = new EdgeSplitArgs(meshGeometry);
        if (proportional) esa.ProportionalDistance = distance;
        else esa.AbsoluteDistance = distance;
        var edgeSplitData = new Dictionary<MeshEdgeVertexIndices, MeshEdgeSplitData>();
        foreach (var eri in edgeRing.Items)
        {
          esa.SourceEdgeIndex = eri.EdgeIndex;
          esa.StartTopVertexIndex = eri.LeftTopVertexIndex;
          AddEdgeSplitVertex(esa, resultMesh, edgeSplitData);
        }

        var newVertexIndices = new HashSet<int>();
        // Only split indices that fall inside the result mesh are collected.
        foreach (var kvp in edgeSplitData)
          // ReSharper disable once CompareNonConstrainedGenericWithNull
          if (0 <= kvp.Value.SplitVertexIndex && kvp.Value.SplitVertexIndex < resultMesh.Vertices.Count)
            newVertexIndices.Add(kvp.Value.SplitVertexIndex);

        var newFaceMap = new Dictionary<int, List<int>>();
        var success = ApplyEdgeSplits(mesh, resultMesh, edgeSplitData, newVertexIndices, newFaceMap);


        // Maps each new face outside an ngon to its source face; ngon faces keep -1.
        var sourceFaceMap = new int[resultMesh.Faces.Count];
        Fill(sourceFaceMap, -1);
        foreach (var faceMapRef in newFaceMap)
        {
          var sfi = faceMapRef.Key;
          foreach (var nfi in faceMapRef.Value)
            if (resultMesh.Ngons.NgonIndexFromFaceIndex(nfi) == -1)
              sourceFaceMap[nfi] = sfi;
        }

        var weldableEis = new List<int>();
        // Weld all faces in the connected strip of faces together
        for (var ei = 0; ei < resultMesh.TopologyEdges.Count; ei++)
        {
          // Only add edges connecting two triangles (not satisfied by border edges)
          // and they also need to be connected to faces that we use the samp sourceFaceId as
          // the actual face that is being inserted edge loop on
          var connectedFaces = resultMesh.TopologyEdges.GetConnectedFaces(ei);
          if (connectedFaces.Length == 2 && -1 == resultMesh.Ngons.NgonIndexFromFaceIndex(connectedFaces[0]) && -1 == resultMesh.Ngons.NgonIndexFromFaceIndex(connectedFaces[1]) && ((sourceFaceMap[connectedFaces[0]] == sourceFaceMap[connectedFaces[1]]) && edgeRing.FaceIndices.Contains(sourceFaceMap[connectedFaces[0]])))
          {
            var tvis = resultMesh.TopologyEdges.GetTopologyVertices(ei);
            var vi00 = (VertexIndex(resultMesh, connectedFaces[0], tvis[0]));
            var vi01 = (VertexIndex(resultMesh, connectedFaces[1], tvis[0]));
            var vi10 = (VertexIndex(resultMesh, connectedFaces[0], tvis[1]));
            var vi11 = (VertexIndex(resultMesh, connectedFaces[1], tvis[1]));
            // Equal mesh vertices on both faces at both ends mean the edge is welded. Requiring
            // both ends to be new vertices limits the list to edges made by the rewrite.
            if (vi00 == vi01 && vi10 == vi11 
              && newVertexIndices.Contains(vi00) && newVertexIndices.Contains(vi10))
              weldableEis.Add(ei);
          }
        }

        accessedTopVertexIndices = new HashSet<int>();
        if (success)
        {
          foreach (var newVertexIndex in newVertexIndices)
          {
            var newVertexTVI = resultMesh.TopologyVertices.TopologyVertexIndex(newVertexIndex);
            accessedTopVertexIndices.Add(newVertexTVI);
          }
        }

        // DoNgons' error and warning are discarded, so the return value reflects ApplyEdgeSplits
        // alone.
        string error, warning;
        var ngonTool = new NgonTool(resultMesh);
        ngonTool.DoNgons(mesh, new List<int>(sourceFaceMap), weldableEis, out error, out warning);

        return success;
      }

      /// <summary>
      /// Same flow as the EdgeRing overload, but splits come from each item's stick edges on side
      /// 0, side 1 or both. Each split is measured along its stick's tangent, and weld candidates
      /// are limited to faces the loop reports as connected.
      /// </summary>
      internal static bool InsertEdges(NgonEdgeLoop edgeLoop, bool bLeft, bool bRight, double distance, bool proportional, out Mesh resultMesh, 
        out HashSet<int> accessedTopVertexIndices)
      {
        var meshGeometry = edgeLoop.Mesh as MeshGeometry;
        if (meshGeometry == null) throw new NotImplementedException();
        var mesh = meshGeometry.Mesh;
        resultMesh = mesh.DuplicateMesh();
        resultMesh.ClearSurfaceData();

        var esa = new EdgeSplitArgs(meshGeometry);
        if (proportional) esa.ProportionalDistance = distance;
        else esa.AbsoluteDistance = distance;
        var edgeSplitData = new Dictionary<MeshEdgeVertexIndices, MeshEdgeSplitData>();
        foreach (var item in edgeLoop.Items)
        {
          // When both sides are on, an edge found on both sides is split once, because
          // edgeSplitData already holds its vertex pair.
          if (bLeft)
          {
            foreach (var sei in item.StickEdges(0))
            {
              esa.SourceEdgeIndex = sei.EdgeIndex;
              esa.StartTopVertexIndex = sei.StartTopVertexIndex;
              // MeasurementDirection feeds MeasurementDirectionCorrectionFactor, so the distance
              // is taken along the stick's tangent rather than along the edge.
              esa.MeasurementDirection = sei.Tangent;
              AddEdgeSplitVertex(esa, resultMesh, edgeSplitData);
            }
          }
          if (bRight)
          {
            foreach (var sei in item.StickEdges(1))
            {
              esa.SourceEdgeIndex = sei.EdgeIndex;
              esa.StartTopVertexIndex = sei.StartTopVertexIndex;
              esa.MeasurementDirection = sei.Tangent;
              AddEdgeSplitVertex(esa, resultMesh, edgeSplitData);
            }
          }
        }

        var newVertexIndices = new HashSet<int>();
        foreach (var kvp in edgeSplitData)
          // ReSharper disable once CompareNonConstrainedGenericWithNull
          if (0 <= kvp.Value.SplitVertexIndex && kvp.Value.SplitVertexIndex < resultMesh.Vertices.Count)
            newVertexIndices.Add(kvp.Value.SplitVertexIndex);

        var newFaceMap = new Dictionary<int, List<int>>();
        var success = ApplyEdgeSplits(mesh, resultMesh, edgeSplitData, newVertexIndices, newFaceMap);


        var sourceFaceMap = new int[resultMesh.Faces.Count];
        Fill(sourceFaceMap, -1);
        foreach (var faceMapRef in newFaceMap)
        {
          var sfi = faceMapRef.Key;
          foreach (var nfi in faceMapRef.Value)
            if (resultMesh.Ngons.NgonIndexFromFaceIndex(nfi) == -1)
              sourceFaceMap[nfi] = sfi;
        }

        var weldableEis = new List<int>();
        // Weld all faces in the connected strip of faces together
        for (var ei = 0; ei < resultMesh.TopologyEdges.Count; ei++)
        {
          // Only add edges connecting two triangles (not satisfied by border edges)
          // and they also need to be connected to faces that we use the samp sourceFaceId as
          // the actual face that is being inserted edge loop on
          var connectedFaces = resultMesh.TopologyEdges.GetConnectedFaces(ei);
          if (connectedFaces.Length == 2 && -1 == resultMesh.Ngons.NgonIndexFromFaceIndex(connectedFaces[0]) && -1 == resultMesh.Ngons.NgonIndexFromFaceIndex(connectedFaces[1]) && ((sourceFaceMap[connectedFaces[0]] == sourceFaceMap[connectedFaces[1]]) && edgeLoop.IsConnectedFace(sourceFaceMap[connectedFaces[0]])))
          {
            var tvis = resultMesh.TopologyEdges.GetTopologyVertices(ei);
            var vi00 = (VertexIndex(resultMesh, connectedFaces[0], tvis[0]));
            var vi01 = (VertexIndex(resultMesh, connectedFaces[1], tvis[0]));
            var vi10 = (VertexIndex(resultMesh, connectedFaces[0], tvis[1]));
            var vi11 = (VertexIndex(resultMesh, connectedFaces[1], tvis[1]));
            if (vi00 == vi01 && vi10 == vi11 
              && newVertexIndices.Contains(vi00) && newVertexIndices.Contains(vi10))
              weldableEis.Add(ei);
          }
        }

        accessedTopVertexIndices = new HashSet<int>();
        if (success)
        {
          foreach (var newVertexIndex in newVertexIndices)
          {
            var newVertexTVI = resultMesh.TopologyVertices.TopologyVertexIndex(newVertexIndex);
            accessedTopVertexIndices.Add(newVertexTVI);
          }
        }

        string error, warning;
        var ngonTool = new NgonTool(resultMesh);
        ngonTool.DoNgons(mesh, new List<int>(sourceFaceMap), weldableEis, out error, out warning);

        return success;
      }

      /// <summary>
      /// Line from tvi0 to the other end of ei.
      /// </summary>
      public static Line OrientedEdgeLine(IGeometry geometry, int ei, int tvi0)
      {
        var tvi1 = OtherTopVertexIndex(geometry, ei, tvi0);
        return new Line(TopVertexPoint(geometry, tvi0), TopVertexPoint(geometry, tvi1));
      }

      /// <summary>
      /// When tvi0 is not on the edge, the other end is -1 and TopVertexPoint throws.
      /// </summary>
      public static Line OrientedEdgeLine(Mesh mesh, int ei, int tvi0)
      {
        var tvi1 = OtherTopVertexIndex(mesh, ei, tvi0);
        return new Line(TopVertexPoint(mesh, tvi0), TopVertexPoint(mesh, tvi1));
      }

      /// <summary>
      /// The two edges of face fi that meet at tvi, in the face's edge order. Throws unless two are
      /// found, and any further match is ignored.
      /// </summary>
      public static IndexPair ConnectedEdges(Mesh mesh, int fi, int tvi)
      {
        var edges = new IndexPair(-1, -1);
        var eis = mesh.TopologyEdges.GetEdgesForFace(fi);
        foreach (var ei in eis)
        {
          var vis = mesh.TopologyEdges.GetTopologyVertices(ei);
          if (vis.I == tvi || vis.J == tvi)
          {
            if (edges.I == -1) edges.I = ei;
            else if (edges.J == -1) edges.J = ei;
          }
        }
        if (edges.I == -1 || edges.J == -1) throw new ArgumentException("Invalid arguments for ConnectedEdges");
        return edges;
      }

      /// <summary>
      /// Recomputes all vertex normals, then puts back the old normal on every vertex not listed,
      /// so only the listed vertices change. Vertices beyond the old normal count keep the computed
      /// value.
      /// </summary>
      public static void RebuildVertexNormals(Mesh mesh, IEnumerable<int> vis)
      {
        var excepts = new bool[mesh.Vertices.Count];
        foreach (var vi in vis) excepts[vi] = true;
        var normals = new List<Vector3f>(mesh.Normals.Count);
        normals.AddRange(mesh.Normals);
        mesh.Normals.ComputeNormals();
        for (int i = 0; i < mesh.Vertices.Count; i++)
        {
          if (!excepts[i] && i < normals.Count) mesh.Normals.SetNormal(i, normals[i]);
        }
      }

      /// <summary>
      /// Same idea for face normals. When the mesh holds no full set, all face normals are computed
      /// and none are restored.
      /// </summary>
      public static void RebuildFaceNormals(Mesh mesh, IEnumerable<int> fis)
      {
        if (mesh.FaceNormals.Count != mesh.Faces.Count)
        {
          mesh.FaceNormals.ComputeFaceNormals();
          return;
        }
        var excepts = new bool[mesh.Faces.Count];
        foreach (var fi in fis) excepts[fi] = true;
        var faceNormals = new Vector3f[mesh.FaceNormals.Count];
        for (int i = 0; i < mesh.FaceNormals.Count; i++)
          faceNormals[i] = mesh.FaceNormals[i];
        mesh.FaceNormals.Clear();
        mesh.FaceNormals.ComputeFaceNormals();
        for (int i = 0; i < mesh.FaceNormals.Count; i++)
        {
          if (!excepts[i]) mesh.FaceNormals.SetFaceNormal(i, faceNormals[i]);
        }
      }

      /// <summary>
      /// Gathers every face that uses any mesh vertex of the given topology vertices, plus all
      /// corners of those faces, and recomputes normals only for them. Face normals are rebuilt
      /// before vertex normals; a null mesh from Geometry.GetMesh does nothing.
      /// </summary>
      public static void RebuildNeighborhoodNormals(IGeometry geometry, IEnumerable<int> topVertexIds)
      {
        var mesh = Geometry.GetMesh(geometry);
        if (mesh == null) return;
        var vidset = new HashSet<int>();
        var fidset = new HashSet<int>();
        foreach (var tvi in topVertexIds)
        {
          foreach (var vi in mesh.TopologyVertices.MeshVertexIndices(tvi))
          {
            foreach (var fi in mesh.Vertices.GetVertexFaces(vi))
            {
              fidset.Add(fi);
              // All four corners are added, which for a triangle repeats the third.
              for (int i = 0; i < 4; i++) vidset.Add(mesh.Faces[fi][i]);
            }
          }
        }
        RebuildFaceNormals(mesh, fidset);
        RebuildVertexNormals(mesh, vidset);
      }

      /// <summary>
      /// Reads double-precision coordinates when the mesh stores them, otherwise the float vertex
      /// widened to Point3d. A null mesh or an out-of-range index throws.
      /// </summary>
      public static Point3d VertexPoint(Mesh mesh, int vi)
      {
        if (null == mesh || vi < 0 || vi >= mesh.Vertices.Count)
          throw new ArgumentException("Invalid arguments to VertexPoint");
        return mesh.Vertices.UseDoublePrecisionVertices ? mesh.Vertices.Point3dAt(vi) : mesh.Vertices[vi];
      }

      public static Point3d VertexPoint(IGeometry geometry, int vi)
      {
        return geometry.VertexPoint(vi);
      }

      /// <summary>
      /// A topology vertex groups coincident mesh vertices, so its first mesh vertex gives its
      /// location.
      /// </summary>
      public static Point3d TopVertexPoint(Mesh mesh, int tvi)
      {
        if (null == mesh || tvi < 0 || tvi >= mesh.TopologyVertices.Count)
          throw new ArgumentException("Invalid arguments to TopVertexPoint");
        var vertexIndices = mesh.TopologyVertices.MeshVertexIndices(tvi);
        if (vertexIndices.Length == 0) throw new Exception("TopVertexPoint encountered topological vertex without mesh vertices");
        return VertexPoint(mesh, vertexIndices[0]);
      }

      public static Point3d TopVertexPoint(IGeometry geometry, int tvi)
      {
        return geometry.TopologyVertices.Point(tvi);
      }

      public static Line GetLine(Mesh mesh, int tviStart, int tviEnd)
      {
        return new Line(TopVertexPoint(mesh, tviStart), TopVertexPoint(mesh, tviEnd));
      }

      public static Line GetLine(IGeometry geometry, int tviStart, int tviEnd)
      {
        return new Line(geometry.TopologyVertices.Point(tviStart), geometry.TopologyVertices.Point(tviEnd));
      }

      /// <summary>
      /// Sorts object references into mesh edge and vertex lists. A mesh vertex is stored as a
      /// reference to its topology vertex, and other component types are dropped.
      /// </summary>
      internal class MeshSubObjRefExpert
      {
        public List<ObjRef> Edges { get; private set; }
        public List<ObjRef> Verts { get; private set; }

        public MeshSubObjRefExpert() : this(null, false) { }

        public MeshSubObjRefExpert(IEnumerable<ObjRef> objRefs, bool sortAndRemoveDuplicates)
        {
          Edges = new List<ObjRef>();
          Verts = new List<ObjRef>();
          if (objRefs != null)
          {
            Add(objRefs);
            if (sortAndRemoveDuplicates) SortAndRemoveDuplicates();
          }
        }

        public void Add(MeshObject meshObj, ComponentIndex ci, Mesh mesh)
        {
          if (ci.ComponentIndexType == ComponentIndexType.MeshTopologyEdge)
          {
            var edgeObjRef = new ObjRef(meshObj);
            edgeObjRef.SetSelectionComponent(ci);
            Edges.Add(edgeObjRef);
          }

          if (ci.ComponentIndexType == ComponentIndexType.MeshTopologyVertex)
          {
            var vertObjRef = new ObjRef(meshObj);
            vertObjRef.SetSelectionComponent(ci);
            Verts.Add(vertObjRef);
          }

          if (ci.ComponentIndexType == ComponentIndexType.MeshVertex)
          {
            // Storing the topology vertex lets picks on welded copies collapse to one entry after
            // SortAndRemoveDuplicates.
            var tvi = mesh.TopologyVertices.TopologyVertexIndex(ci.Index);
            var vertObjRef = new ObjRef(meshObj);
            vertObjRef.SetSelectionComponent(new ComponentIndex(ComponentIndexType.MeshTopologyVertex, tvi));
            Verts.Add(vertObjRef);
          }
        }

        public void Add(ObjRef objRef)
        {
          var meshObj = objRef.Object() as MeshObject;
          if (meshObj != null)
          {
            var mesh = meshObj.MeshGeometry;
            if (mesh != null) Add(meshObj, objRef.GeometryComponentIndex, mesh);
          }
        }

        public void Add(IEnumerable<ObjRef> objRefs)
        {
          foreach (var objRef in objRefs) Add(objRef);
        }

        public void SortAndRemoveDuplicates()
        {
          Utilities.SortAndRemoveDuplicates(this.Edges);
          Utilities.SortAndRemoveDuplicates(this.Verts); 
        }

        internal void Add(MeshObject meshObj, ComponentIndex[] cis, Mesh mesh)
        {
          foreach (var ci in cis) Add(meshObj, ci, mesh);
        }
      }

      internal class ObjRefComparer : IComparer<ObjRef>
      {
        /// <summary>
        /// Orders by object id, then component type, then component index; SortAndRemoveDuplicates
        /// relies on this order to make duplicates adjacent.
        /// </summary>
        public int Compare(ObjRef x, ObjRef y)
        {
          var objectIdComparison = x.ObjectId.CompareTo(y.ObjectId);
          if (objectIdComparison == 1) return 1;
          if (objectIdComparison == -1) return -1;
          if (x.GeometryComponentIndex.ComponentIndexType < y.GeometryComponentIndex.ComponentIndexType) return -1;
          if (x.GeometryComponentIndex.ComponentIndexType > y.GeometryComponentIndex.ComponentIndexType) return 1;
          if (x.GeometryComponentIndex.Index < y.GeometryComponentIndex.Index) return -1;
          if (x.GeometryComponentIndex.Index > y.GeometryComponentIndex.Index) return 1;
          return 0;
        }
      }

      internal class GetMeshEdgesSettings
      {
        private bool _edgeLoopMode;

        public bool EdgeLoopMode
        {
          get { return _edgeLoopMode; }
          set { _edgeLoopMode = value; }
        }
      }

      internal class GetMeshEdgesParameters
      {
        /// <summary>
        /// Defaults: manifold edges only, naked not required, preselection allowed, vertices not
        /// accepted, and edge loop mode off.
        /// </summary>
        public GetMeshEdgesParameters()
        {
          Prompt = string.Empty;
          OnlyManifold = true;
          OnlyNaked = false;
          AllowPreSelection = true;
          this.GetMeshEdgesSettings = new Utilities.GetMeshEdgesSettings();
          AcceptVertices = false;
        }

        public string Prompt { get; set; }
        public bool OnlyManifold { get; set; }
        public bool OnlyNaked { get; set; }
        public bool AllowPreSelection { get; set; }
        public GetMeshEdgesSettings GetMeshEdgesSettings { get; set; }
        public bool AcceptVertices { get; set; }
      }

      /// <summary>
      /// Picks mesh edges in one of two modes held in par.GetMeshEdgesSettings. Loop mode asks for
      /// an ngon edge loop, and if the user leaves it by picking, loop mode is switched off and
      /// plain edge picking follows. Plain mode offers an EdgeLoop option that switches to loop
      /// mode. The mode is written back to par, so the next call starts in the last mode used. On
      /// success the selection is filled, all objects are unselected, and GetResult.Object is
      /// returned.
      /// </summary>
      public static Input.GetResult GetMeshEdges(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode, ref MeshSubObjectSelection meshSubObjectSelection, GetMeshEdgesParameters par)
      {
        if (par.GetMeshEdgesSettings.EdgeLoopMode)
        {
          var objRefs = new List<ObjRef>();
          bool canceledByPicking;
          var getResult = GetNgonEdgeLoop.Get(doc, mode, objRefs, par.OnlyNaked, 25.0, true, out canceledByPicking);
          if (getResult == Input.GetResult.Object) meshSubObjectSelection = new MeshSubObjectSelection(objRefs, Geometry.EdgeComponentIndexTypeFilters);
          else
          {
            // Only an Option result raised by picking falls back to plain picking; any other
            // non-object result ends the call.
            if (getResult != Input.GetResult.Option || !canceledByPicking) return getResult;
            par.GetMeshEdgesSettings.EdgeLoopMode = false;
            using (var go = new GetEdges(par.Prompt, par.OnlyManifold, par.OnlyNaked, false, par.AcceptVertices))
            {
              go.EnablePreSelect(par.AllowPreSelection, true);
              getResult = go.GetMultiple(1, 0);
              if (getResult != Input.GetResult.Object) return getResult;
              if (par.AcceptVertices) meshSubObjectSelection = new MeshSubObjectSelection(go.Objects(), Geometry.EdgeAndVertexComponentIndexTypeFilters);
              else meshSubObjectSelection = new MeshSubObjectSelection(go.Objects(), Geometry.EdgeComponentIndexTypeFilters);
            }
          }
          doc.Objects.UnselectAll();
          return getResult;
        }
        using (var go = new GetEdges(par.Prompt, par.OnlyManifold, par.OnlyNaked, false, par.AcceptVertices))
        {
          go.EnablePreSelect(par.AllowPreSelection, true);
          var GetLocalNgonEdgeLoopOption = go.AddOption("EdgeLoop");
          var getResult = go.GetMultiple(1, 0);
          if (getResult == Input.GetResult.Option && GetLocalNgonEdgeLoopOption == go.Option().Index)
          {
            par.GetMeshEdgesSettings.EdgeLoopMode = true;
            var objRefs2 = new List<ObjRef>();
            getResult = GetNgonEdgeLoop.Get(doc, mode, objRefs2, par.OnlyNaked, 25.0);
            if (getResult == Input.GetResult.Object) meshSubObjectSelection = new MeshSubObjectSelection(objRefs2, Geometry.EdgeComponentIndexTypeFilters);
            // A failed or cancelled loop pick returns here, leaving EdgeLoopMode on for the next
            // call.
            if (getResult != Input.GetResult.Object) return getResult;
          }
          else if (getResult == Input.GetResult.Object)
          {
            if (par.AcceptVertices) meshSubObjectSelection = new MeshSubObjectSelection(go.Objects(), Geometry.EdgeAndVertexComponentIndexTypeFilters);
            else meshSubObjectSelection = new MeshSubObjectSelection(go.Objects(), Geometry.EdgeComponentIndexTypeFilters);
          }
          else return getResult;
          doc.Objects.UnselectAll();
        }
        return Input.GetResult.Object;
      }

      /// <summary>
      /// Repeats the face prompt until faces are picked, a face loop is chosen or the prompt ends
      /// otherwise; the AutoPull options only change settings and loop again. Options are rebuilt
      /// on each pass, so the offset and objects options show only while AutoPull is on. Ngons in
      /// the result are expanded to faces, and with showRetopoOption the toggle and offset values
      /// are saved on success.
      /// </summary>
      public static Input.GetResult GetMeshFaces(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode, 
        string prompt, ref MeshSubObjectSelection meshSubObjectSelection, bool allowPreSelection = true, bool showRetopoOption = false)
      {
        var option_retopo_snap = new Input.Custom.OptionToggle(RetopoSettings.Instance.RetopoSnapEnabled, "Off", "On");
        var option_retopo_offset = new Input.Custom.OptionDouble(RetopoSettings.Instance.RetopoOffset);

        using (var go = new Input.Custom.GetObject())
        {
          go.SetCommandPrompt(prompt);
          go.EnablePreSelect(allowPreSelection, true);
          go.GeometryFilter = Rhino.DocObjects.ObjectType.MeshFace;
          go.SubObjectSelect = true;

          Input.GetResult getResult;
          while (true)
          {
            go.ClearCommandOptions();
            var loopingOption = go.AddOption("FaceLoop");
            // -1 marks an option not added on this pass.
            var autoPullCurrentOption = -1;
            var autoPullOffsetOption = -1;
            var autoPullObjectsOption = -1;
            if (showRetopoOption)
            {
              autoPullCurrentOption = go.AddOptionToggle("AutoPull", ref option_retopo_snap);
              if (option_retopo_snap.CurrentValue)
              {
                autoPullOffsetOption = go.AddOptionDouble("AutoPullOffset", ref option_retopo_offset);
                autoPullObjectsOption = go.AddOption("AutoPullObjects");
              }
            }
            getResult = go.GetMultiple(1, 0);
            if (getResult == Input.GetResult.Option && loopingOption == go.Option().Index)
            {
              var objRefs = new List<ObjRef>();
              getResult = GetFaceLoop.Get(doc, mode, objRefs);
              if (getResult != Input.GetResult.Object) return getResult;
              meshSubObjectSelection = new MeshSubObjectSelection(objRefs, new[] { ComponentIndexType.MeshFace, ComponentIndexType.MeshNgon });
              break;
            }
            if (getResult == Input.GetResult.Option && autoPullCurrentOption == go.Option().Index)
            {
              if (showRetopoOption) RetopoSettings.Instance.RetopoSnapEnabled = option_retopo_snap.CurrentValue;
            }
            else if (getResult == Input.GetResult.Option && autoPullOffsetOption == go.Option().Index)
            {
              if (showRetopoOption) RetopoSettings.Instance.RetopoOffset = option_retopo_offset.CurrentValue;
            }
            else if (getResult == Input.GetResult.Option && autoPullObjectsOption == go.Option().Index)
            {
              if (showRetopoOption) RetopoSettings.SelectRetopoObjects(doc, mode, false, true);
            }
            else
            {
              if (getResult != Input.GetResult.Object) return getResult;
              meshSubObjectSelection = new MeshSubObjectSelection(go.Objects(), new[] { ComponentIndexType.MeshFace, ComponentIndexType.MeshNgon });
              break;
            }
          }
          doc.Objects.UnselectAll();
        }
        // Runs after the prompt, so picked ngons become their faces in the returned selection.
        meshSubObjectSelection.ConvertNgonsToFaces(doc);
        if (showRetopoOption)
        {
          RetopoSettings.Instance.RetopoSnapEnabled = option_retopo_snap.CurrentValue;
          RetopoSettings.Instance.RetopoOffset = option_retopo_offset.CurrentValue;
        }
        return Input.GetResult.Object;
      }

      /// <summary>
      /// Each step moves the last element to the front, so {a,b,c,d} rolled once gives {d,a,b,c}.
      /// Arrays of two or fewer elements are left unchanged.
      /// </summary>
      internal static void RollLeft<T>(T[] array, int count)
      {
        if (array.Length > 2)
          for (int i = 0; i < count; i++)
          {
            var tmp = array[array.Length - 1];
            for (int j = array.Length - 1; j > 0; j--)
              array[j] = array[j - 1];
            array[0] = tmp;
          }
      }

      /// <summary>
      /// Swaps 2-3, 0-3 or 
      /// trashes the face if 2 double vertices are on diagonal corners of the quad
      /// or none trash, none swap, 2 double vertices on a single edge - simply call face.fixquad() and return
      /// </summary>
      // ReSharper disable once TooManyDeclarations
      // ReSharper disable once FunctionComplexityOverflow
      internal static bool FixFace(Mesh mesh, ref MeshFace face, out bool trash)
      {
        // Finds quad corners that share a topology vertex. More than two such corners, or a repeat
        // across a diagonal, marks the face for removal. Two adjacent repeats are rolled to
        // positions 2 and 3 and given one mesh vertex, which turns the quad into a triangle with C
        // equal to D. Returns false when no corners repeat.
        trash = false; // By default we do not trash desnaked faces - only trash the ones we explicitly decide to

        var vis = new int[4];
        for (int i = 0; i < 4; i++) vis[i] = face[i];

        var tvis = new int[4];
        for (int i = 0; i < 4; i++) tvis[i] = mesh.TopologyVertices.TopologyVertexIndex(vis[i]);

        var drp = new bool[4];
        // drp marks every corner whose topology vertex also appears at another corner.
        for (int i = 0; i < 4; i++) for (int j = i + 1; j < 4; j++) if (tvis[i] == tvis[j]) { drp[i] = true;  drp[j] = true;  }

        // 0 1 2 3 - Trash conditions (clear !)

        // 2 vertices that are in the same spot
        var drpCnt = 0; for (int i = 0; i < 4; i++) if (drp[i]) ++drpCnt;
        // drpCnt counts marked corners, not pairs, so three coincident corners, or a triangle with
        // one more repeat, exceeds 2.
        if (drpCnt > 2) { trash = true; return true; }

        // Diagonal double points
        if ((drp[0] && drp[2]) || (drp[1] && drp[3])) { trash = true; return true; }

        // 0 1 2 3 - Potential fix conditions

        // So we have exactly 2 double points at this point - we could fix this face
        if (drpCnt != 2) return false;
        // Rolling by 2, 1 or 3 carries the repeated pair from positions 0-1, 1-2 or 3-0 to
        // positions 2-3; a pair already at 2-3 needs no roll.
        if (drp[0] && drp[1]) { RollLeft(vis, 2); RollLeft(tvis, 2); RollLeft(drp, 2); }
        else if (drp[1] && drp[2]) { RollLeft(vis, 1); RollLeft(tvis, 1); RollLeft(drp, 1); }
        else if (drp[3] && drp[0]) { RollLeft(vis, 3); RollLeft(tvis, 3); RollLeft(drp, 3); }

        // A triangle's repeated corner already has equal mesh indices. Otherwise two distinct mesh
        // vertices at one location are merged by reusing vis[2].
        if (vis[2] != vis[3]) 
        {
          if (tvis[2] != tvis[3]) throw new Exception("Internal face fixing error");
          vis[3] = vis[2];
        }
        for (int i = 0; i < 4; i++) face[i] = vis[i];
        return true;
      }


      /// <summary>
      /// Moves the given mesh vertices, then repairs or deletes each face touching a moved vertex
      /// whose corners now coincide. It optionally welds the faces around moved vertices and
      /// finally culls unused vertices. Returns true in every case that does not throw.
      /// </summary>
      public static bool MoveVertices(Mesh mesh, Dictionary<int, Point3d> vertexTargets, bool weld, double weldAngleTolRad)
      {
        foreach (var vt in vertexTargets)
          mesh.Vertices.SetVertex(vt.Key, vt.Value);
        // FixFace compares topology vertices, so topology must be rebuilt from the moved positions
        // before it runs.
        mesh.DestroyTopology();


        var trashIndices = new List<int>();
        for (var fi = 0; fi < mesh.Faces.Count; fi++)
        {
          var face = mesh.Faces[fi];
          if (vertexTargets.ContainsKey(face[0]) || vertexTargets.ContainsKey(face[1]) || vertexTargets.ContainsKey(face[2]) || vertexTargets.ContainsKey(face[3]))
          {
            bool trash;
            if (FixFace(mesh, ref face, out trash))
            {
              if (trash) trashIndices.Add(fi);
              else mesh.Faces.SetFace(fi, face);
            }
          }
        }
        // Faces are deleted only after the loop, so the indices gathered in trashIndices stay
        // valid while they are collected.
        mesh.DestroyTopology();
        if (trashIndices.Count > 0)
        {
          mesh.Faces.DeleteFaces(trashIndices);
          mesh.DestroyTopology();
        }
        if (weld)
        {
          var weldIndices = new List<int>();
          foreach (var vt in vertexTargets)
          {
            // Vertex indices still match vertexTargets here, because unused vertices are culled
            // only afterwards.
            var fis = mesh.Vertices.GetVertexFaces(vt.Key);
            if (null != fis)
              foreach (var fi in fis)
                if (!weldIndices.Contains(fi))
                  weldIndices.Add(fi);
          }
          var meshWelder = new MeshWelder(mesh, weldIndices, weldAngleTolRad);
          meshWelder.Execute();

        }
        // CullUnused renumbers the remaining vertices, so the keys of vertexTargets do not apply
        // to the mesh after this.
        mesh.Vertices.CullUnused();
        mesh.DestroyTopology();
        return true;
      }

      /// <summary>
      /// Expands each topology vertex to all of its mesh vertices, so welded copies move together.
      /// </summary>
      public static bool MoveTopVertices(Mesh mesh, Dictionary<int, Point3d> topVertexTargets, bool weld, double weldAngleTolRad)
      {
        var vertexTargets = new Dictionary<int, Point3d>();
        foreach (var tvt in topVertexTargets)
          foreach (var v in mesh.TopologyVertices.MeshVertexIndices(tvt.Key))
            vertexTargets.Add(v, tvt.Value);
        return MoveVertices(mesh, vertexTargets, weld, weldAngleTolRad);
      }




      /// <summary>
      /// Appends source's vertices, faces and ngons to target and returns, for each source vertex
      /// and face, its index in target. Normals, texture coordinates and face normals are kept only
      /// when both meshes have a full set; otherwise the target's own are cleared. Surface
      /// parameters are cleared, and vertex colors are not copied.
      /// </summary>
      public static void AppendMesh(Mesh target, Mesh source, out int[] sourceVertexMap, out int[] sourceFaceMap)
      {
        var haveNormals = target.Normals.Count == target.Vertices.Count && source.Normals.Count == source.Vertices.Count;
        var haveTextureCoordinates = target.TextureCoordinates.Count == target.Vertices.Count && source.TextureCoordinates.Count == source.Vertices.Count;
        var haveSurfaceParams = false;
        var haveFaceNormals = target.FaceNormals.Count == target.Faces.Count && source.FaceNormals.Count == source.Faces.Count;

        if (!haveNormals) target.Normals.Clear();
        if (!haveTextureCoordinates) target.TextureCoordinates.Clear();
        if (!haveSurfaceParams) target.ClearSurfaceData();
        if (!haveFaceNormals) target.FaceNormals.Clear();

        sourceVertexMap = new int[source.Vertices.Count];
        sourceFaceMap = new int[source.Faces.Count];

        for (int vi = 0; vi < source.Vertices.Count; vi++)
        {
          int newVertexId = target.Vertices.Count;
          target.Vertices.Add(VertexPoint(source, vi));
          if (haveNormals) target.Normals.Add(source.Normals[vi]);
          if (haveTextureCoordinates) target.TextureCoordinates.Add(source.TextureCoordinates[vi]);
          if (haveSurfaceParams) throw new NotImplementedException("Surface parameters not supported in AppendMesh");
          sourceVertexMap[vi] = newVertexId;
        }

        for (int fi = 0; fi < source.Faces.Count; fi++)
        {
          var newFaceId = target.Faces.Count;
          // Faces are remapped corner by corner; a triangle's repeated D maps to the same new
          // index, so it stays a triangle.
          var x = sourceVertexMap[source.Faces[fi].A];
          var y = sourceVertexMap[source.Faces[fi].B];
          var z = sourceVertexMap[source.Faces[fi].C];
          var w = sourceVertexMap[source.Faces[fi].D];
          target.Faces.AddFace(x, y, z, w);

          if (haveFaceNormals) target.FaceNormals.AddFaceNormal(source.FaceNormals[fi]);
          sourceFaceMap[fi] = newFaceId;
        }

        foreach (var originalNgon in source.Ngons)
        {
          var outVis = new List<int>();
          var outFis = new List<int>();
          // ReSharper disable once LoopCanBeConvertedToQuery
          foreach (var fi in originalNgon.FaceIndexList())
          {
            var mfi = sourceFaceMap[(int)fi];
            outFis.Add(mfi);
          }
          // ReSharper disable once LoopCanBeConvertedToQuery
          foreach (var vi in originalNgon.BoundaryVertexIndexList())
          {
            var mvi = sourceVertexMap[(int)vi];
            outVis.Add(mvi);
          }
          var newNgon = MeshNgon.Create(outVis, outFis);
          target.Ngons.AddNgon(newNgon);
        }
      }

      /// <summary>
      /// Index maps from one mesh's vertices, topology vertices, edges and faces to another mesh.
      /// They start as identity, and -1 marks an item with no counterpart.
      /// </summary>
      internal class MeshComponentMap
      {
        public MeshComponentMap(Mesh mesh)
        {
          VertexMap = new int[mesh.Vertices.Count];
          TopVertexMap = new int[mesh.TopologyVertices.Count];
          EdgeMap = new int[mesh.TopologyEdges.Count];
          FaceMap = new int[mesh.Faces.Count];
          SetIdentity();
        }
        public int[] VertexMap { get; set; }
        public int[] TopVertexMap { get; set; }
        public int[] EdgeMap { get; set; }
        public int[] FaceMap { get; set; }

        public void SetIdentity()
        {
          for (int i = 0; i < VertexMap.Length; i++) VertexMap[i] = i;
          for (int i = 0; i < TopVertexMap.Length; i++) TopVertexMap[i] = i;
          for (int i = 0; i < EdgeMap.Length; i++) EdgeMap[i] = i;
          for (int i = 0; i < FaceMap.Length; i++) FaceMap[i] = i;
        }

        /// <summary>
        /// Given VertexMap from source into target, derives TopVertexMap and EdgeMap. Each target
        /// topology vertex is traced back through its first mesh vertex to a source vertex, and
        /// each target edge is matched to the source edge between its traced ends. Items with no
        /// counterpart stay -1.
        /// </summary>
        public void RemapEdgesAndTopVertices(Mesh source, Mesh target)
        {
          if (source.Vertices.Count != this.VertexMap.Length) throw new ArgumentException("Vertex count mismatch in RemapEdgesAndTopVertices");
          if (source.Faces.Count != this.FaceMap.Length) throw new ArgumentException("Face count mismatch in RemapEdgesAndTopVertices");
          var inverseVertexMap = new int[target.Vertices.Count];
          Fill(inverseVertexMap, -1);
          for (int i = 0; i < source.Vertices.Count; i++)
          {
            var im = VertexMap[i];
            if (im != -1) inverseVertexMap[im] = i;
          }
          Fill(TopVertexMap, -1);
          for (int i = 0; i < target.TopologyVertices.Count; i++)
          {
            var vis = target.TopologyVertices.MeshVertexIndices(i);
            // Only the first mesh vertex of a target topology vertex is traced, so the topology
            // vertex is found only when that vertex came from source.
            var mvi = vis[0];
            var svi = inverseVertexMap[mvi];
            if (svi != -1)
            {
              var stvi = source.TopologyVertices.TopologyVertexIndex(svi);
              if (stvi < 0 || stvi >= source.TopologyVertices.Count)
                throw new Exception("Internal source mesh vertex error in RemapEdgesAndTopVertices");
              if (TopVertexMap[stvi] != -1 && TopVertexMap[stvi] != mvi)
                throw new Exception("Internal top vertex mismatch in RemapEdgesAndTopVertices");
              TopVertexMap[stvi] = i;
            }
          }
          var inverseTopVertexMap = new int[target.TopologyVertices.Count];
          Fill(inverseTopVertexMap, -1);
          for (int i = 0; i < source.TopologyVertices.Count; i++)
          {
            var tvi = TopVertexMap[i];
            if (tvi != -1) inverseTopVertexMap[tvi] = i;
          }
          Fill(EdgeMap, -1);
          for (int ei = 0; ei < target.TopologyEdges.Count; ei++)
          {
            var tvis = target.TopologyEdges.GetTopologyVertices(ei);
            var oldTvis = new IndexPair{I=inverseTopVertexMap[tvis.I], J=inverseTopVertexMap[tvis.J]};
            if (oldTvis.I == -1 || oldTvis.J == -1) continue; // Connection does not currently exist
            var oldEdgeIndex = source.TopologyEdges.GetEdgeIndex(oldTvis.I, oldTvis.J);
            if (oldEdgeIndex != -1) EdgeMap[oldEdgeIndex] = ei;
          }
        }
      }

      /// <summary>
      /// Builds the combined mesh on a duplicate and maps both inputs onto it, then puts it in
      /// target. The old target still acts as source for targetMap's remap, so the ref is replaced
      /// last. Target items keep their indices at the front, so targetMap's vertex and face maps
      /// stay identity.
      /// </summary>
      internal static void AppendMesh(ref Mesh target, Mesh source, out MeshComponentMap targetMap, out MeshComponentMap sourceMap)
      {
        var oldTarget = target.DuplicateMesh();
        targetMap = new MeshComponentMap(target);
        sourceMap = new MeshComponentMap(source);
        int[] svMap, sfMap;
        AppendMesh(oldTarget, source, out svMap, out sfMap);
        sourceMap.VertexMap = svMap;
        sourceMap.FaceMap = sfMap;
        targetMap.RemapEdgesAndTopVertices(target, oldTarget);
        sourceMap.RemapEdgesAndTopVertices(source, oldTarget);
        target = oldTarget;
      }

      /// <summary>
      /// Fills the given list with -1
      /// </summary>
      internal static void Fill(this int[] list, int value)
      {
        for (int i = 0; i < list.Length; i++) list[i] = -1;
      }

      /// <summary>
      /// Arithmetic mean; an empty list returns the origin instead of dividing by zero.
      /// </summary>
      internal static Point2d Average(this List<Point2d> list)
      {
        var res = Point2d.Origin;
        list.ForEach(pt => res += pt);
        return list.Count > 0 ? res / list.Count : res;
      }

      /// <summary>
      /// Same mean for 3D points; an empty list returns the origin.
      /// </summary>
      internal static Point3d Average(this List<Point3d> list)
      {
        var res = Point3d.Origin;
        list.ForEach(pt => res += pt);
        return list.Count > 0 ? res / list.Count : res;
      }

      // ReSharper disable once FunctionComplexityOverflow
      internal static bool InsertBetween(this List<int> list, int itemBefore, int itemAfter, List<int> items, out string error)
      {
        // Treats the list as a cycle and finds the first place where itemBefore and itemAfter are
        // neighbours in either order, including across the wrap from last to first. Items are then
        // inserted between them so they read from itemBefore toward itemAfter. With {1,2,3},
        // before 3, after 2 and items {9,8}, the pair is found reversed, so {8,9} goes in at 3's
        // index, giving {1,2,8,9,3}. Returns false with an error when the two are not neighbours.
        int i0 = -1, i1 = -1;
        var reversed = false;
        for (int i = 0; i < list.Count; i++)
        {
          var j = (i + 1) % list.Count;
          if (list[i] == itemBefore && list[j] == itemAfter)
          {
            i0 = i;
            i1 = j;
            reversed = false;
            break;
          }
          if (list[j] == itemBefore && list[i] == itemAfter)
          {
            i0 = j;
            i1 = i;
            reversed = true;
            break;
          }
        }
        if (i1 == -1 || i0 == -1)
        {
          error = "Invalid arguments for InsertBetween";
          return false;
        }

        // Across the wrap i1 is 0, so the items go to the front of the list, which in cycle order
        // still lies between the two.
        if (!reversed) list.InsertRange(i1, items);
        else
        {
          var reversedItems = new List<int>(items);
          reversedItems.Reverse();
          list.InsertRange(i0, reversedItems);
        }
        error = null;
        return true;
      }

      /// <summary>
      /// True when a and b are neighbours in either order, with last and first counting as
      /// neighbours. A one-element list matches when a and b both equal that element.
      /// </summary>
      internal static bool Consecutive(this List<int> list, int a, int b)
      {
        for (int i = 0; i < list.Count; i++)
        {
          if (list[i] == a && list[(i + 1) % list.Count] == b) return true;
          if (list[i] == b && list[(i + 1) % list.Count] == a) return true;
        }
        return false;
      }

      /// <summary>
      /// Uses a linear Contains, so each add scans the whole list.
      /// </summary>
      internal static void AddIfNotIncluded(this List<int> list, int a)
      {
        if (!list.Contains(a)) list.Add(a);
      }

      internal static void AddIfNotIncluded(this List<int> list, IList<int> otherList)
      {
        foreach (var a in otherList)
          AddIfNotIncluded(list, a);
      }

      internal static int AddFace(this Rhino.Geometry.Collections.MeshFaceList meshFaceList, MeshFace face, bool flipped)
      {
        // Flip reverses the corner order, turning the face over.
        return flipped ? meshFaceList.AddFace(face.Flip()) : meshFaceList.AddFace(face);
      }

      internal static void SortAndRemoveDuplicates(this List<ObjRef> list)
      {
        // After sorting, duplicates are adjacent. i steps back after each removal, so a run of
        // three or more collapses to one.
        list.Sort(new ObjRefComparer());
        for (int i = 0; i < list.Count - 1; i++)
        {
          if (list[i].ObjectId == list[i + 1].ObjectId)
            if (list[i].GeometryComponentIndex.ComponentIndexType == list[i + 1].GeometryComponentIndex.ComponentIndexType)
              if (list[i].GeometryComponentIndex.Index == list[i + 1].GeometryComponentIndex.Index)
              {
                list.RemoveAt(i + 1);
                i--;
              }
        }
      }

      /// <summary>
      /// Duplicates are entries with the same edge and the same start vertex, so one edge in both
      /// directions is kept twice. Returns whether the item was added.
      /// </summary>
      internal static bool AddIfNotIncluded(this List<NgonMeshStickEdge> list, NgonMeshStickEdge item)
      {
        foreach (var i in list) if (i.EdgeIndex == item.EdgeIndex && i.StartTopVertexIndex == item.StartTopVertexIndex) return false;
        list.Add(item);
        return true;
      }

      /// <summary>
      /// Handles meshes and breps only; other geometry gives Unset outputs and false. maxDistance
      /// is passed on to the library's search limit.
      /// </summary>
      internal static bool ClosestPoint(GeometryBase geometry, Point3d point, double maxDistance, out Point3d closestPoint, out Vector3d normalAtClosestPoint)
      {
        var mesh = geometry as Mesh;
        if (null != mesh)
        {
          return (mesh.ClosestPoint(point, out closestPoint, out normalAtClosestPoint, maxDistance) >= 0);
        }
        var brep = geometry as Brep;
        if (null != brep)
        {
          ComponentIndex ci;
          double s, t;
          return brep.ClosestPoint(point, out closestPoint, out ci, out s, out t, maxDistance, out normalAtClosestPoint);
        }
        closestPoint = Point3d.Unset;
        normalAtClosestPoint = Vector3d.Unset;
        return false;
      }

      /// <summary>
      /// The best distance so far becomes the search limit, so a later geometry only succeeds with
      /// a nearer point; the first search starts at double.MaxValue. Returns false when no geometry
      /// yields a point.
      /// </summary>
      internal static bool ClosestPoint(List<GeometryBase> geometries, Point3d point, out Point3d closestPoint, out Vector3d normalAtClosestPoint)
      {
        closestPoint = Point3d.Unset;
        normalAtClosestPoint = Vector3d.Unset;
        var minimumDistance = double.MaxValue;
        foreach (var geometry in geometries)
        {
          Point3d cpt;
          Vector3d nor;
          if (ClosestPoint(geometry, point, minimumDistance, out cpt, out nor))
          {
            var distToCurrentCPt = cpt.DistanceTo(point);
            if (distToCurrentCPt < minimumDistance)
            {
              minimumDistance = distToCurrentCPt;
              closestPoint = cpt;
              normalAtClosestPoint = nor;
            }
          }
        }
        return closestPoint.IsValid;
      }

      internal static bool RetopoSnap(Mesh mesh, IEnumerable<int> tvis, List<GeometryBase> snapTargets, double retopoOffset, out string error)
      {
        return RetopoSnap(new MeshGeometry(mesh), tvis, snapTargets, retopoOffset, out error);
      }

      /// <summary>
      /// Moves each listed topology vertex to the nearest point on the snap targets, offset by
      /// retopoOffset along the normal there, so an offset of 0.5 lifts it half a unit along that
      /// normal. A vertex with no closest point stays put. Each vertex is handled once, and normals
      /// around all handled vertices are rebuilt at the end. Returns true with a null error in
      /// every case that does not throw.
      /// </summary>
      internal static bool RetopoSnap(IGeometry mesh, IEnumerable<int> tvis, List<GeometryBase> snapTargets, double retopoOffset, out string error)
      {
        var snappedTvis = new HashSet<int>();
        foreach (var tvi in tvis)
        {
          if (snappedTvis.Contains(tvi)) continue;
          var point = TopVertexPoint(mesh, tvi);
          Point3d cpt;
          Vector3d nrm;
          if (ClosestPoint(snapTargets, point, out cpt, out nrm))
          {
            var pt = cpt + (retopoOffset * nrm);
            mesh.TopologyVertices.SetLocation(tvi, pt);
          }
          snappedTvis.Add(tvi);
        }
        RebuildNeighborhoodNormals(mesh, snappedTvis);
        error = null;
        return true;
      }

      internal static bool Contains(this List<NgonMeshEdge> list, NgonMeshEdge item, bool bMatchOrientation)
      {
        // Whether orientation must also match is left to NgonMeshEdge.IsSame.
        foreach (var i in list) if (i.IsSame(item, bMatchOrientation)) return true;
        return false;
      }

      /// <summary>
      /// Angle in degrees between two edges at tvi. Both lines start at tvi and the dot product is
      /// negated, so edges pointing the same way give 180, opposite edges give 0, and a right angle
      /// gives 90.
      /// </summary>
      internal static double MeshEdgeAngleDeg(IGeometry mesh, int tvi, int ei0, int ei1)
      {
        var l0 = Utilities.OrientedEdgeLine(mesh, ei0, tvi);
        var l1 = Utilities.OrientedEdgeLine(mesh, ei1, tvi);
        var dotProdRaw = -l0.UnitTangent * l1.UnitTangent;
        // Clamping stops rounding just past ±1 from making Acos return NaN.
        if (dotProdRaw < -1.0) dotProdRaw = -1.0;
        if (dotProdRaw > 1.0) dotProdRaw = 1.0;
        var angle = Math.Acos(dotProdRaw);
        var deg = angle / Math.PI * 180;
        return deg;
      }

      /// <summary>
      /// Walks around topVertex from startFace. It leaves each face by its other edge at the vertex
      /// and crosses into the single neighbouring face until it reaches endEdge. facesOut collects
      /// the faces visited and edgesOut the edges crossed, not counting startEdge or endEdge. It
      /// stops with false on a repeated face or edge, or an edge without exactly one other face.
      /// </summary>
      internal static bool ConnectingFacesAndEdges(IGeometry mesh, int topVertex, int startEdge, int endEdge, int startFace, out List<int> facesOut, out List<int> edgesOut)
      {
        edgesOut = new List<int>();
        facesOut = new List<int>();
        var prevEdge = startEdge;
        var currFace = startFace;
        while (true)
        {
          if (facesOut.Contains(currFace)) return false; // break possible circular loop
          facesOut.Add(currFace);
          var edge = OtherConnectedEdgeIndex(mesh, topVertex, currFace, prevEdge);
          if (edge == endEdge) return true; // objective reached
          if (edgesOut.Contains(edge)) return false; // break possible circular loop
          edgesOut.Add(edge);
          var faces = OtherConnectedFaces(mesh, edge, currFace);
          if (faces.Length != 1) return false; // Remark 1
          currFace = faces[0];
          prevEdge = edge;
        }
        // Remark 1. 
        // This is purposefully not optimized.
        // The number of connected faces to a selection edge should be zero or one
        // We do not allow multiple connected faces 
        // we return false as this could offer problems with non manifold topologies.
      }

      /// <summary>
      /// Bounding box of one mesh component. An out-of-range index or an unhandled component type
      /// leaves BoundingBox.Empty. An ngon's box is the union of its faces' boxes, found by
      /// recursion.
      /// </summary>
      internal static BoundingBox BoundingBox(Mesh mesh, ComponentIndex ci)
      {
        var bb = Rhino.Geometry.BoundingBox.Empty;
        if (ci.ComponentIndexType == ComponentIndexType.MeshVertex)
        {
          if (0 <= ci.Index && ci.Index < mesh.Vertices.Count)
            bb.Union(VertexPoint(mesh, ci.Index));
        }
        else if (ci.ComponentIndexType == ComponentIndexType.MeshTopologyVertex)
        {
          if (0 <= ci.Index && ci.Index < mesh.TopologyVertices.Count)
            bb.Union(TopVertexPoint(mesh, ci.Index));
        }
        else if (ci.ComponentIndexType == ComponentIndexType.MeshTopologyEdge)
        {
          if (0 <= ci.Index && ci.Index < mesh.TopologyEdges.Count)
          {
            bb.Union(TopVertexPoint(mesh, mesh.TopologyEdges.GetTopologyVertices(ci.Index).I));
            bb.Union(TopVertexPoint(mesh, mesh.TopologyEdges.GetTopologyVertices(ci.Index).J));
          }
        }
        else if (ci.ComponentIndexType == ComponentIndexType.MeshFace)
        {
          if (0 <= ci.Index && ci.Index < mesh.Faces.Count)
          {
            bb.Union(VertexPoint(mesh, mesh.Faces[ci.Index].A));
            bb.Union(VertexPoint(mesh, mesh.Faces[ci.Index].B));
            bb.Union(VertexPoint(mesh, mesh.Faces[ci.Index].C));
            bb.Union(VertexPoint(mesh, mesh.Faces[ci.Index].D));
          }
        }
        else if (ci.ComponentIndexType == ComponentIndexType.MeshNgon)
        {
          if (0 <= ci.Index && ci.Index < mesh.Ngons.Count)
          {
            // FaceIndexList is fetched again on each pass of this loop.
            for (int i = 0; i < mesh.Ngons[ci.Index].FaceCount; i++)
              bb.Union(BoundingBox(mesh, new ComponentIndex(ComponentIndexType.MeshFace, (int)mesh.Ngons[ci.Index].FaceIndexList()[i])));
          }
        }
        return bb;
      }

      // ReSharper disable once TooManyDeclarations
      // ReSharper disable once FunctionComplexityOverflow
      // ReSharper disable once InconsistentNaming
      internal static bool OrderEdgeIdsCCW(Mesh mesh, int tvi, List<int> eids)
      {
        // Rebuilds eids in the order of the face fan's outer vertices around tvi, after
        // MeshFaceFanTool has matched the fan's orientation. Listed edges that do not lead to an
        // outer vertex are left out of eids and make the result false. An invalid fan returns
        // false before eids is touched.
        var fan = new MeshFaceFanTool(mesh, tvi, mesh.TopologyVertices.ConnectedFaces(tvi));
        if (!fan.IsValid) return false;
        fan.MatchOrientation();

        var ceids = new List<int>(eids);
        eids.Clear();

        foreach (var v in fan.OuterVertices)
        {
          var eid = mesh.TopologyEdges.GetEdgeIndex(v, tvi);
          if (eid >= 0 && ceids.Contains(eid))
          {
            eids.Add(eid);
            // RemoveAll also drops repeated copies of the same edge, so each id appears once in
            // the result.
            ceids.RemoveAll(id => id == eid);
          }
        }

        return ceids.Count == 0;
      }
    }
}
