/*
 * Bevels selected topology edges of a Rhino mesh into strips of quads, working on a duplicate of
 * the source mesh. Beveller turns the edge list into a graph of BevelEdge and BevelVertex
 * elements, and splits the face fan around each vertex into BevelWedge groups bounded by bevel
 * edges; each wedge moves its faces' corners onto new crease vertices. Process then runs every
 * vertex (crease vertices, hole patches where three or more bevel edges meet, crack patches where
 * a bevel chain ends), then every edge (strip quads), then deferred flat-ended cracks, followed by
 * ngon cleanup, normals, unwelding, welding and ngon rebuilding. All elements read the settings
 * and both meshes through their Beveller and add geometry only through its AddNewVertex and
 * AddFace, which record modified vertices and faces for those later passes. Any changed setting
 * calls UnProcess, which discards the result and per-element caches so the next Process starts
 * over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace MeshUtilities
{
  internal class Beveller
  {
    /// <summary>
    /// NotProcessed is set by UnProcess (at construction and on every setting change); Succeeded is
    /// set at the end of a computing Process call.
    /// </summary>
    public enum EStatus { NotProcessed, Succeeded, Failed }
    private EStatus _status;

    /// <summary>
    /// Cross-section curve of the bevel at one vertex, running from one crease point to the other
    /// with the source vertex position as its middle control point; it reads Smoothness and
    /// RetainShape from the Beveller on every evaluation, so it follows the current settings.
    /// </summary>
    private class BevelCurve
    {
      Beveller _beveller;
      private Point3d _ptMid;
      private Point3d _pt0;
      private Point3d _pt1;

      public BevelCurve(Beveller beveller, Point3d ptMid, Point3d pt0, Point3d pt1)
      {
        _beveller = beveller;
        _ptMid = ptMid;
        _pt0 = pt0;
        _pt1 = pt1;
      }

      private Mesh Mesh => _beveller.Mesh;
      private double Smoothness => _beveller.Smoothness;
      private double Amount => _beveller.Amount;
      private bool Proportional => _beveller.Proportional;
      private bool RetainShape => _beveller.RetainShape;

      /// <summary>
      /// Maps t in [0,1] to a point on the profile: t = 0 gives _pt0, t = 1 gives _pt1, and t = 0.5
      /// lands on the point of each curve nearest _ptMid, so both halves of the parameter range are
      /// spent on their own side of the corner.
      /// </summary>
      public Point3d Evaluate(double t)
      {
        // Both crease points coincide, so every t yields that single point and no zero-length line
        // or curve is built.
        if(_pt0 == _pt1)
          return _pt0;
        // PolylineCurve built from three points has domain [0,2] with _ptMid at parameter 1, so t
        // * 2 puts t = 0.5 exactly on the sharp corner and spreads each leg over one half of t
        // regardless of its length.
        if(RetainShape)
          return (new PolylineCurve(new Point3d[] { _pt0, _ptMid, _pt1 })).PointAt(t * 2);
        LineCurve lc = new LineCurve(_pt0, _pt1);
        double lcMidT;
        // The chord's closest point to _ptMid splits the straight profile into two parts; its
        // normalized parameter becomes the target for t = 0.5.
        if(!lc.ClosestPoint(_ptMid, out lcMidT))
          throw new InvalidOperationException("Something wrong with the hard bevel curve");
        lcMidT = lc.Domain.NormalizedParameterAt(lcMidT);
        // Piecewise-linear remap of t around the split. With lcMidT = 0.4: t = 0.25 gives 2 * 0.25
        // * 0.4 = 0.2, and t = 0.75 gives 0.4 + 0.25 * 0.6 / 0.5 = 0.7; t = 1 gives 1.
        double lct = (t <= 0.5) ? 2 * t * lcMidT : lcMidT + (t - 0.5) * (1.0 - lcMidT) / 0.5;
        var lcP = lc.PointAtNormalizedLength(lct);
        // A quadratic Bezier with _ptMid as its middle control point does not pass through _ptMid,
        // so its closest point to _ptMid serves as the split, using the same remap as the chord.
        NurbsCurve nc = (new BezierCurve(new List<Point3d>() { _pt0, _ptMid, _pt1 })).ToNurbsCurve();
        double ncMidT;
        if(!nc.ClosestPoint(_ptMid, out ncMidT))
          throw new InvalidOperationException("Something wrong with the smooth bevel curve");
        ncMidT = nc.Domain.NormalizedParameterAt(ncMidT);
        double nct = (t <= 0.5) ? 2 * t * ncMidT : ncMidT + (t - 0.5) * (1.0 - ncMidT) / 0.5;
        var ncP = nc.PointAtNormalizedLength(nct);
        // Linear blend of the two profiles: Smoothness 0 gives the chord point, 1 the Bezier
        // point, 0.3 gives 70% chord and 30% Bezier.
        return Smoothness * ncP + (1.0 - Smoothness) * lcP;
      }
    }

    /// <summary>
    /// Represents a topology vertex at an end of at least one bevel edge; it owns the wedges around
    /// the vertex, builds the cross-section rows of points used by the strips and builds the
    /// patches that close holes and crack ends at this vertex.
    /// </summary>
    private class BevelVertex : BevelElement
    {
      private VertexNeighborhood _vertexNeighborhood;
      /// <summary>
      /// Cache of profile rows keyed by the face pair ordered (smaller, larger); filled lazily by
      /// NewEdgeVertexPoints and dropped by UnProcess.
      /// </summary>
      private Dictionary<IndexPair, Point3d[]> _newEdgeVertexPoints;
      /// <summary>
      /// Null until BuildElements; methods that iterate wedges need BuildElements to have run
      /// first.
      /// </summary>
      private List<BevelWedge> _wedges;
      private int _vertexIndex;

      public BevelVertex(int sourceVertexIndex, Beveller beveller) : base(beveller)
      {
        ConnectedEdges = new List<BevelEdge>();
        _vertexIndex = sourceVertexIndex;
        // Neighborhood of the vertex in the source mesh, computed once here and used to tell fully
        // manifold closed fans from other vertices.
        _vertexNeighborhood = new VertexNeighborhood(new MeshGeometry(SourceMesh), sourceVertexIndex);
        _wedges = null;
        _newEdgeVertexPoints = null;
      }

      /// <summary>
      /// Search downstream to first edge that has an angle between the faces 
      /// greater than normalLimitDeg or the edge turns more than turnLimitDeg relative to c(t)
      /// or is connected to more than 2 faces.
      /// </summary>
      public bool FindStripEdge(int ei, int fi, double normalLimitDeg, double turnLimitDeg, out int stripEdgeIndex)
      {
        // Only a vertex with exactly one bevel edge walks; any other vertex returns false. The
        // walk starts at face fi and steps across the vertex's edges face by face, comparing each
        // new face's normal against the fixed start normal n0, so gradual curvature accumulates
        // until it passes the limit.
        if(ei < 0 || ei >= SourceMesh.TopologyEdges.Count || fi < 0 || fi >= SourceMesh.Faces.Count)
          throw new ArgumentException("Invalid arguments for FindStripEdge");
        var te = SourceMesh.TopologyEdges.GetTopologyVertices(ei);
        if(te.I != VertexIndex && te.J != VertexIndex )
          throw new ArgumentException("Invalid arguments for FindStripEdge");
        if(!SourceMesh.TopologyEdges.GetConnectedFaces(ei).Contains(fi))
          throw new ArgumentException("Invalid arguments for FindStripEdge");

        // A normal limit of 5 degrees becomes a cosine of about 0.9962; a neighboring face whose
        // unit normal dots to less than this with n0 ends the search.
        double normalLimitCos = Math.Cos(normalLimitDeg * Math.PI / 180.0);
        double turnLimitRad = turnLimitDeg * Math.PI / 180.0;

        if(ConnectedEdges.Count == 1)
        {
          // c is the unit direction of the bevel edge line oriented for this vertex; a zero-length
          // edge cannot give a direction and the search fails.
          var excludedEdge = Utilities.OrientedEdgeLine(SourceMesh, ei, VertexIndex);
          var c = excludedEdge.Direction;
          if(!c.Unitize())
          {
            stripEdgeIndex = -1;
            return false;
          }
          var b = SourceMesh.Faces.GetFaceCenter(fi) - Utilities.TopVertexPoint(SourceMesh, VertexIndex);
          // Removing the component of b along c leaves a direction perpendicular to the edge
          // toward the center of face fi, so c and b form an orthonormal frame in which edge
          // turning is measured.
          b = b - (c * (c * b)); // makes it ortho
          if(!b.Unitize())
          {
            stripEdgeIndex = -1;
            return false;
          }
          Vector3f n0 = Utilities.FaceNormal(SourceMesh, fi, true);
          int currentEdgeIndex = ei;
          int currentFaceIndex = fi;
          while(true)
          {
            int ei1 = Utilities.OtherConnectedEdgeIndex(SourceMesh, VertexIndex, currentFaceIndex, currentEdgeIndex);
            // OtherConnectedEdgeIndex reports -1 when the face has no second edge at this vertex,
            // which the walk cannot continue from.
            if(ei1 == -1)
              throw new Exception("FindStripEdge internal error");
            // Coming back to the starting edge means the walk went fully round the vertex without
            // meeting a boundary, a non-manifold edge or a normal break.
            if(ei1 == ei)
            {
              stripEdgeIndex = -1;
              return false;
            }
            var l1 = Utilities.OrientedEdgeLine(SourceMesh, ei1, VertexIndex);
            var dir = l1.Direction;
            if(!dir.Unitize())
            {
              stripEdgeIndex = -1;
              return false;
            }
            // Atan2 of the components along b and c gives the angle of the candidate edge in the
            // c-b frame, in the range (-pi, pi].
            var angle = Math.Atan2(dir * b, dir * c);
            // Negative angles become pi - angle, which is above pi; for example -0.1 becomes about
            // 3.24. With the 170-degree limit callers pass (about 2.967 rad), any edge on the
            // negative side of the frame therefore ends the search with false.
            if(angle < 0)
              angle = Math.PI - angle;
            if(angle > turnLimitRad)
            {
              stripEdgeIndex = -1;
              return false;
            }
            var connectedFaces = Utilities.OtherConnectedFaces(new MeshGeometry(SourceMesh), ei1, currentFaceIndex);
            // An edge with no other face (naked) or several (non-manifold) ends the strip there.
            if(connectedFaces.Length != 1)
            {
              stripEdgeIndex =  ei1;
              return true;
            }
            else
            {
              Vector3f n1 = Utilities.FaceNormal(SourceMesh, connectedFaces[0], true);
              // A face with an invalid normal, or one bent away from the start face by more than
              // the limit, makes ei1 the strip edge.
              if(!n0.IsValid || !n1.IsValid || (n0 * n1) < normalLimitCos)
              {
                stripEdgeIndex =  ei1;
                return true;
              }
            }
            // Step across ei1 into its single other face and continue the walk from there.
            currentEdgeIndex = ei1;
            currentFaceIndex = connectedFaces[0];
          }
        }
        stripEdgeIndex = -1;
        return false;
      }

      /// <summary>
      /// Queries wedges at this vertex whether they have a crease vertex for the face given by the index
      /// </summary>
      /// <param name="faceIndex"></param>
      /// <returns>Index of the new vertex</returns>
      public int NewCreaseVertexIndex(int faceIndex)
      {
        // Each wedge answers -1 for faces outside its own face group, so the first non-negative
        // answer belongs to the wedge holding faceIndex; a face with no wedge, or whose crease
        // point is invalid, ends in the exception.
        foreach(var BW in _wedges)
        {
          int i = BW.NewCreaseVertexIndex(faceIndex);
          if(i != -1)
            return i;
        }
        throw new ArgumentException("No wedge has the given faceIndex");
      }

      /// <summary>
      /// Splits the fan around the vertex at the connected bevel edges into face groups and makes
      /// one wedge per group; every bevel edge must already be in ConnectedEdges, as
      /// Beveller.BuildElements links all edges before calling this.
      /// </summary>
      public void BuildElements()
      {
        _wedges = new List<BevelWedge>();
        foreach(var fg in _vertexNeighborhood.SplittedFaceGroups(ConnectedEdgeIndices))
        {
          BevelWedge wedge = new BevelWedge(this, fg._fis);
          _wedges.Add(wedge);
          wedge.BuildElements();
        }
      }

      /// <summary>
      /// If the vertex is a creased we will end up fiddling around a bit and to retain 
      /// some sanity the index will remain unchanged, but its associated vertex moved
      /// </summary>
      public void Process()
      {
        // Wedges run first so the face corners already sit on their crease vertices before the
        // hole and crack patches read those positions.
        foreach(var w in _wedges)
        {
          if(w.BevelVertex != this)
            throw new Exception("Connection between bevel vertex and bevel wedge broken");
          w.Process();
        }
        AngulateHole();
        AngulateCrack();
      }

      /// <summary>
      /// Returns the Segments + 1 profile points across the bevel at this vertex, from the crease
      /// vertex of fi0 to that of fi1. The row is computed once per unordered pair; for (7, 3) the
      /// key is (3, 7), the row is computed from face 3 to face 7, and a reversed copy is returned
      /// so index 0 still belongs to fi0.
      /// </summary>
      internal Point3d[] NewEdgeVertexPoints(int fi0, int fi1)
      {
        if(_newEdgeVertexPoints == null)
          _newEdgeVertexPoints = new Dictionary<IndexPair, Point3d[]>();
        bool flip = fi1 < fi0;
        IndexPair faceIndices = new IndexPair(Math.Min(fi0, fi1), Math.Max(fi0, fi1));
        Point3d[] points;
        if(!_newEdgeVertexPoints.TryGetValue(faceIndices, out points))
        {
          CalculateEdgeVertexPoints(faceIndices.I, faceIndices.J, out points);
          _newEdgeVertexPoints[faceIndices] = points;
        }
        if(flip)
        {
          Point3d[] outPoints = new Point3d[points.Length];
          for(int j = 0; j < points.Length; j++)
            outPoints[j] = points[points.Length - 1 - j];
          return outPoints;
        }
        return points;
      }

      /// <summary>
      /// Orders points lexicographically by X, then Y, then Z; equal points compare as 0.
      /// </summary>
      static int ComparePoints(Point3d a, Point3d b)
      {
        if(a.X < b.X) return -1;
        if(a.X > b.X) return 1;

        if(a.Y < b.Y) return -1;
        if(a.Y > b.Y) return 1;

        if(a.Z < b.Z) return -1;
        if(a.Z > b.Z) return 1;

        return 0;
      }


      /// <summary>
      /// Both ends are the crease vertices already placed in the target mesh for the two faces, and
      /// the source position of this vertex is the profile's middle control point.
      /// </summary>
      private void CalculateEdgeVertexPoints(int fi0, int fi1, out Point3d[] points)
      {
        int ci0 = NewCreaseVertexIndex(fi0);
        int ci1 = NewCreaseVertexIndex(fi1);
        Point3d vn0 = Utilities.VertexPoint(TargetMesh, ci0);
        Point3d vn1 = Utilities.VertexPoint(TargetMesh, ci1);
        Point3d p0 = Utilities.TopVertexPoint(SourceMesh, VertexIndex);

        // sort by coordinate values to keep vertex indexing across multiple faces in sync
        bool flip = ComparePoints(vn0, vn1) < 0;
        // The curve is always built from the lexicographically larger crease point to the smaller,
        // so a given pair of positions yields the same interior points no matter which face is
        // passed first; flip then stores them reversed so points[0] is still vn0.
        var bc = new BevelCurve(this.Beveller, p0, flip? vn1 : vn0, flip ? vn0 : vn1);
        // With Segments = 1 the row holds just the two crease points; with Segments = 2 it holds
        // three and the only interior point is evaluated at t = 0.5.
        int pointsCount = Beveller.Segments + 1;
        points = new Point3d[pointsCount];
        // The end points are copied from the crease vertices instead of evaluated, so they match
        // the existing target vertices exactly.
        points[flip? pointsCount-1 : 0] = flip ? vn1 : vn0;
        for(int i = 1; i < pointsCount-1; i++)
        {
          double t = (double)i / (double)(pointsCount-1);
          points[flip? pointsCount -1 -i : i] = bc.Evaluate(t);
        }
        points[flip ? 0 : pointsCount-1] = flip ? vn0 : vn1;
      }

      public List<BevelEdge> ConnectedEdges { get; set; }

      public List<int> ConnectedEdgeIndices
      {
        get
        {
          // A new list is built on each access, in the same order as ConnectedEdges.
          List<int> ceis = new List<int>();
          foreach(var BE in ConnectedEdges)
            ceis.Add(BE.EdgeIndex);
          return ceis;
        }
      }

      public int VertexIndex => _vertexIndex;

      /// <summary>
      /// Clears the per-wedge crease vertex caches and the profile row cache so the next Process
      /// recomputes them against the new target mesh.
      /// </summary>
      internal void UnProcess()
      {
        foreach(var BW in _wedges)
        {
          BW.UnProcess();
        }
        _newEdgeVertexPoints = null;
      }

      /// <summary>
      /// Returns the other bevel wedge sharing the given bevel edge on a fully manifold vertex
      /// </summary>
      /// <param name="prevWedge"></param>
      /// <param name="edge"></param>
      /// <returns></returns>
      internal BevelWedge NextBevelWedge(BevelWedge prevWedge, BevelEdge edge)
      {
        // Only valid on a vertex whose fan is one closed manifold group; it returns the wedge on
        // the other side of the given bevel edge.
        if(!prevWedge.BevelEdges.Contains(edge))
          throw new ArgumentException("Invalid arguments for NextBevelWedge");
        if(_vertexNeighborhood.FaceGroups.Count != 1 || _vertexNeighborhood.NakedEdges.Count != 0 || _vertexNeighborhood.NonManifoldEdges.Count != 0)
          throw new NotImplementedException("NextBevelWedge only works on fully manifold vertices.");
        foreach(var BW in _wedges)
        {
          if(BW.BevelEdges.Contains(edge) && BW != prevWedge)
            return BW;
        }
        throw new Exception("NextBevelWedge failed.");
      }

      /// <summary>
      /// Angulates the hole this vertex is part of (if it's completely manifold) according to how the bevel edges
      /// are oriented to the face normals.
      /// </summary>
      public void AngulateHole()
      {
        // Runs only where three or more bevel edges meet at a closed manifold fan. It walks once
        // round the vertex, bevel edge by bevel edge, collecting the profile row across each edge
        // together with its two faces and orientation flags, then fills the polygonal hole bounded
        // by these rows.
        if(_vertexNeighborhood.FaceGroups.Count == 1 && _vertexNeighborhood.NakedEdges.Count == 0 && _vertexNeighborhood.NonManifoldEdges.Count == 0 && ConnectedEdges.Count > 2)
        {
          // gather side strip info edge vertex indices
          List<List<Point3d>> sideLists = new List<List<Point3d>>();
          List<IndexPair> sideIndices = new List<IndexPair>();
          List<IndexPair> sideDirections = new List<IndexPair>();

          BevelWedge wedge = _wedges[0];
          // The walk starts at the first bevel edge of the first wedge; each step crosses one
          // bevel edge, so ConnectedEdges.Count steps bring it back to the start.
          BevelEdge edge = wedge.BevelEdges[0];

          // state: edge = start edge, wedge = start wedge (containing start edge in its bevel edges)
          for(int i = 0; i < ConnectedEdges.Count; i++)
          {
            BevelWedge nextWedge = NextBevelWedge(wedge, edge);
            int sharingEdgeIndex = edge.EdgeIndex;
            int fi0 = wedge.ConnectedFaceIndex(sharingEdgeIndex);
            int fi1 = nextWedge.ConnectedFaceIndex(sharingEdgeIndex);
            // The flag for fi1 is negated so that both flags express the same winding sense
            // relative to the edge direction leaving this vertex.
            bool reverse0 = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(SourceMesh), fi0, VertexIndex, edge.EdgeIndex);
            bool reverse1 = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(SourceMesh), fi1, VertexIndex, edge.EdgeIndex);

            var ps = NewEdgeVertexPoints(fi0, fi1);
            sideLists.Add(new List<Point3d>(ps));
            sideIndices.Add(new IndexPair(fi0, fi1));
            sideDirections.Add(new IndexPair(reverse0 ? 1 : 0, reverse1 ? 1 : 0));

            // advance to the next wedge
            var nextEdge = nextWedge.NextBevelEdge(edge);
            wedge = nextWedge;
            edge = nextEdge;
          }
          // All rows come from the same Segments value, so a differing length indicates broken row
          // construction.
          int pointsCount = sideLists[0].Count;
          foreach(var pl in sideLists)
          {
            if(pointsCount != pl.Count)
              throw new Exception("Inconsistent point counts.");
          }
          int sideCount = sideLists.Count;
          if(sideCount != ConnectedEdges.Count)
            throw new Exception("Wrong side count.");

          // create triangle vertices and faces in the Edges
          // as a very simple approach: create mitered quads in the center
          if(!Beveller.RetainShape)
          {
            // Rings need at least three points per row, i.e. Segments of 2 or more.
            if(pointsCount >= 3)
            {
              // One corner triangle per side joins the first two points of the current row to the
              // second-to-last point of the previous row; the winding is picked from the current
              // side's orientation flag.
              for(int i = 0; i < sideCount; i++)
              {
                List<Point3d> lCurrent = sideLists[i];
                List<Point3d> lPrev = sideLists[(i - 1 + sideCount) % sideCount];
                IndexPair iCurrent = sideIndices[i];
                IndexPair iPrev = sideIndices[(i - 1 + sideCount) % sideCount];
                IndexPair dCurrent = sideDirections[i];
                Point3d pC0 = lCurrent[0];
                Point3d pP1 = lPrev[pointsCount - 2];
                Point3d pC1 = lCurrent[1];
                int viC0 = Beveller.AddNewVertex(iCurrent.I, pC0);
                int viP1 = Beveller.AddNewVertex(iPrev.J, pP1);
                int viC1 = Beveller.AddNewVertex(iCurrent.I, pC1);
                if(dCurrent.I == 1)
                  Beveller.AddFace(viC0, viP1, viC1, new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));
                else
                  Beveller.AddFace(viC1, viP1, viC0, new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));
              }
              // Each pass adds one ring of quads, pairing points of the current row going inward
              // with points of the previous row going inward from its far end. With 7 points there
              // are (7 - 3) / 2 = 2 rings: the first uses current points 1, 2 and previous points
              // 5, 4, the second current 2, 3 and previous 4, 3.
              for(int i = 0; i < (pointsCount - 3) / 2; i++)
              {
                for(int s = 0; s < sideCount; s++)
                {
                  List<Point3d> lCurrent = sideLists[s];
                  List<Point3d> lPrev = sideLists[(s - 1 + sideCount) % sideCount];
                  IndexPair iCurrent = sideIndices[s];
                  IndexPair iPrev = sideIndices[(s - 1 + sideCount) % sideCount];
                  IndexPair dCurrent = sideDirections[s];
                  Point3d pC0 = lCurrent[1 + i];
                  Point3d pC1 = lCurrent[2 + i];
                  Point3d pP0 = lPrev[pointsCount - 1 - (1 + i)];
                  Point3d pP1 = lPrev[pointsCount - 1 - (2 + i)];
                  int viC0 = Beveller.AddNewVertex(iCurrent.I, pC0);
                  int viC1 = Beveller.AddNewVertex(iCurrent.I, pC1);
                  int viP0 = Beveller.AddNewVertex(iPrev.J, pP0);
                  int viP1 = Beveller.AddNewVertex(iPrev.J, pP1);
                  if(dCurrent.I == 1)
                    Beveller.AddFace(viC1, viC0, viP0, viP1, new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));
                  else
                    Beveller.AddFace(viP1, viP0, viC0, viC1, new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));
                }
              }
            }
          }

          // With RetainShape and an odd point count, each row's middle point is evaluated at t =
          // 0.5, which is the source vertex position, so the rows already meet there and no center
          // patch is built.
          if(!Beveller.RetainShape || pointsCount % 2 == 0)
          {
            if(pointsCount >= 2)
            {
              List<int> polyPointIndices = new List<int>();
              // For an even count above 2 the two middle points of each row are used, e.g. indices
              // 1 and 2 for 4 points; the second is skipped when it coincides with the first.
              if(pointsCount > 2 && pointsCount % 2 == 0)
              {
                for(int i = 0; i < sideCount; i++)
                {
                  Point3d p0 = sideLists[i][(pointsCount / 2) - 1];
                  Point3d p1 = sideLists[i][(pointsCount / 2) - 0];
                  int fi0 = sideIndices[i].I;
                  int fi1 = sideIndices[i].J;
                  int vi0 = Beveller.AddNewVertex(fi0, p0);
                  polyPointIndices.Add(vi0);
                  if(p0 != p1)
                  {
                    int vi1 = Beveller.AddNewVertex(fi1, p1);
                    polyPointIndices.Add(vi1);
                  }
                }
              }
              else
              {
                // Otherwise a single point per row is used: index 1 for both 2 and 3 points.
                for(int i = 0; i < sideCount; i++)
                {
                  Point3d p0 = sideLists[i][(pointsCount / 2)];
                  int fi1 = sideIndices[i].J;
                  int vi1 = Beveller.AddNewVertex(fi1, p0);
                  polyPointIndices.Add(vi1);
                }
              }
              // order of strips for constructing faces
              int lastVertexIndex = polyPointIndices.Count - 2;
              int lastSegmentIndex = lastVertexIndex / 2;
              int i0 = 1;
              for(int i = 0; i < lastSegmentIndex; i++)
              {
                // The winding of the whole center polygon follows the orientation flag of the
                // first side.
                if(sideDirections[0].I == 1)
                  Beveller.AddFace(polyPointIndices[i0], polyPointIndices[i0 - 1], polyPointIndices[1 + lastVertexIndex], polyPointIndices[0 + lastVertexIndex], new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));
                else
                  Beveller.AddFace(polyPointIndices[0 + lastVertexIndex], polyPointIndices[1 + lastVertexIndex], polyPointIndices[i0 - 1], polyPointIndices[i0], new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));
                lastVertexIndex--;
                i0++;
              }
              if(lastVertexIndex == i0) // middle polygon for odd side strips
              {
                if(sideDirections[0].I == 1)
                  Beveller.AddFace(polyPointIndices[i0], polyPointIndices[i0 - 1], polyPointIndices[1 + lastVertexIndex], new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));
                else
                  Beveller.AddFace(polyPointIndices[1 + lastVertexIndex], polyPointIndices[i0 - 1], polyPointIndices[i0], new BevelFaceRoot(ComponentIndexType.MeshTopologyVertex, VertexIndex, null));

              }
            }
          }
        }
      }

      /// <summary>
      /// Returns the index of the crack edge at this vertex if the vertex is fully manifold, surrounded by faces
      /// and connected to exactly one bevel edge.
      /// </summary>
      /// <returns>Edge index of the crack edge or -1 if not applicable</returns>
      public int CrackEdgeIndex()
      {
        // Applies only to a closed manifold fan with a single bevel edge, i.e. the end of a bevel
        // chain inside the surface. It returns the first other edge at the vertex whose two faces
        // received distinct crease vertices at different positions, which is where the surface
        // splits open beside the bevel end. Calling this may create crease vertices in the target
        // mesh.
        if(_vertexNeighborhood.FaceGroups.Count == 1 && _vertexNeighborhood.NakedEdges.Count == 0 && _vertexNeighborhood.NonManifoldEdges.Count == 0 && ConnectedEdges.Count == 1)
        {
          foreach(int nakedEI in SourceMesh.TopologyVertices.ConnectedEdges(VertexIndex))
          {
            if(nakedEI != ConnectedEdges[0].EdgeIndex)
            {
              // check that both faces have a valid crease point
              var faces = SourceMesh.TopologyEdges.GetConnectedFaces(nakedEI);
              if(faces.Length != 2)
                throw new Exception("All edges should be manifold and non-naked at this point");
              var t0 = NewCreaseVertexIndex(faces[0]);
              var t1 = NewCreaseVertexIndex(faces[1]);
              if((t0 != t1) && Utilities.VertexPoint(TargetMesh, t0) != Utilities.VertexPoint(TargetMesh, t1))
                return nakedEI;
            }
          }
        }
        return -1;
      }
      /// <summary>
      /// True only for a single bevel edge at a vertex with no naked edges; vertices with several
      /// face groups or non-manifold edges throw instead of answering.
      /// </summary>
      public bool IsClosedBevelEnd()
      {
        if(_vertexNeighborhood.FaceGroups.Count != 1)
          throw new NotImplementedException("Non manifold vertices not handled");
        if(_vertexNeighborhood.NonManifoldEdges.Count != 0)
          throw new NotImplementedException("Non manifold edges not handled");
        if(_vertexNeighborhood.NakedEdges.Count == 0 && ConnectedEdges.Count == 1)
        {
          return true;
        }
        return false;
      }
      /// <summary>
      /// Closes the opening beside a bevel chain end. When only this vertex claims the crack edge,
      /// the opening is a triangle fan from the profile row across the bevel edge to a crack tip
      /// point; when both ends claim it, the edge is recorded and its strip is built later once for
      /// both ends.
      /// </summary>
      private void AngulateCrack()
      {
        if(IsClosedBevelEnd())
        {
          var ei = CrackEdgeIndex();
          if(ei == -1)
            throw new Exception("Crack edge should have been found");

          List<BevelVertex> endVertices;
          if(!Beveller.IsCrackEdge(ei, out endVertices))
            throw new Exception("Error in crack detection");

          if(endVertices.Count == 1)// normal crack
          {
            // The crack tip lies at the far end of the crack edge.
            int pvi = Utilities.OtherTopVertexIndex(SourceMesh, ei, VertexIndex);
            if(pvi == -1)
              throw new Exception("Crack tip vertex should have been found");
            var crackFaces = SourceMesh.TopologyEdges.GetConnectedFaces(ei);
            if(crackFaces.Length != 2)
              throw new InvalidOperationException("At this point edge should be always connected to 2 faces");
            var bevelFaces = SourceMesh.TopologyEdges.GetConnectedFaces(ConnectedEdges[0].EdgeIndex);
            if(bevelFaces.Length != 2)
              throw new InvalidOperationException("BevelEdges should be always connected to 2 faces");
            var np = NewEdgeVertexPoints(bevelFaces[0], bevelFaces[1]);
            Point3d c;
            BevelVertex ev;
            // If the far end is itself a bevel vertex, the tip is the first point of its profile
            // row for the crack faces, i.e. its crease point for crackFaces[0]; otherwise the tip
            // is that vertex's source position.
            if(Beveller._bevelVertices.TryGetValue(pvi, out ev))
            {
              if(ev == null)
                throw new Exception("Null found from bevel vertex map");
              c = ev.NewEdgeVertexPoints(crackFaces[0], crackFaces[1])[0];
            }
            else
            { // pvi is not a bevel vertex (because crease is flat)
              c = Utilities.TopVertexPoint(SourceMesh, pvi);
            }

            if(_wedges.Count != 1)
              throw new InvalidOperationException("Expecting single wedge on this vertex");
            int[] nvis = new int[2];
            // Each crack face is matched to the bevel face it reaches first, so nvis[0] becomes
            // the crack face on the side of bevelFaces[0], which is the side where row np starts.
            if(_wedges[0].ClosestBevelEdge(crackFaces[0], out int nvi0) != ConnectedEdges[0])
              throw new InvalidOperationException("Confusion in bevel edges");
            if(_wedges[0].ClosestBevelEdge(crackFaces[1], out int nvi1) != ConnectedEdges[0])
              throw new InvalidOperationException("Confusion in bevel edges");

            if(nvi0 == bevelFaces[0] && nvi1 == bevelFaces[1])
            {
              nvis[0] = crackFaces[0];
              nvis[1] = crackFaces[1];
            }
            else if(nvi1 == bevelFaces[0] && nvi0 == bevelFaces[1])
            {
              nvis[0] = crackFaces[1];
              nvis[1] = crackFaces[0];
            }
            else
              throw new InvalidOperationException("Problem with bevel end");
            bool[] reversesOrientation = new bool[2];
            // The flag for nvis[0] is negated so both flags use the same winding sense along the
            // crack edge.
            reversesOrientation[0] = !Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(SourceMesh), nvis[0], VertexIndex, ei);
            reversesOrientation[1] = Utilities.IsFaceOrientedAlongEdgeFromTopVertex(new MeshGeometry(SourceMesh), nvis[1], VertexIndex, ei);

            List<int> vis = new List<int>();
            // The first half of the row is added through nvis[0], the rest through nvis[1]; with 3
            // points, index 0 goes to nvis[0] and indices 1 and 2 to nvis[1].
            for(int i = 0; i < np.Length; i++)
            {
              int fi = i < np.Length / 2 ? nvis[0] : nvis[1];
              int vi = Beveller.AddNewVertex(fi, np[i]);
              vis.Add(vi);
            }
            // check that the single vertex points match
            int c0 = Beveller.AddNewVertex(nvis[0], c);
            int c1 = Beveller.AddNewVertex(nvis[1], c);
            if(c0 == -1 || c1 == -1)
              throw new InvalidOperationException("Crack tip vertices invalid");
            if(c.DistanceTo(Utilities.VertexPoint(TargetMesh, c0)) > 0.0 || c.DistanceTo(Utilities.VertexPoint(TargetMesh, c1)) > 0.0)
              throw new InvalidOperationException("Crack tip position incorrect");

            // One triangle per row segment, fanned to the tip vertex of the same half of the row.
            for(int i = 0; i < np.Length - 1; i++)
            {
              int v0 = vis[i];
              int v1 = vis[i + 1];
              int v2 = i < np.Length / 2 ? c0 : c1;
              int ret = i < np.Length / 2 ? nvis[0] : nvis[1];
              // The face root names the crack face that does not touch the bevel edge at this
              // vertex, so RebuildNgons can merge the triangle with that face.
              if(Utilities.ConnectedEdges(SourceMesh, nvis[0], VertexIndex).Contains(ConnectedEdges[0].EdgeIndex))
                ret = nvis[1];
              else if(Utilities.ConnectedEdges(SourceMesh, nvis[1], VertexIndex).Contains(ConnectedEdges[0].EdgeIndex))
                ret = nvis[0];
              if(i < np.Length / 2 ? reversesOrientation[0] : reversesOrientation[1])
                Beveller.AddFace(v2, v1, v0, new BevelFaceRoot(ComponentIndexType.MeshFace, ret, null));
              else
                Beveller.AddFace(v0, v1, v2, new BevelFaceRoot(ComponentIndexType.MeshFace, ret, null));
            }
          }
          else// flat
          {
            // angulated later on in AngulateFlatEndedCracks
            Beveller.AddFlatEndedCrack(ei);
          }
        }
      }
    }

    /// <summary>
    /// A group of faces around a bevel vertex that lies between bevel edges; it finds the crease
    /// point for each of its faces and moves those faces' corners onto new target vertices.
    /// </summary>
    private class BevelWedge : BevelElement
    {
      /// <summary>
      /// Maps source face index to the crease vertex index in the target mesh; built lazily and
      /// dropped by UnProcess.
      /// </summary>
      private Dictionary<int, int> _newVertexIndices;
      private List<int> _faceIndices;
      private List<BevelEdge> _bevelEdges;
      private List<int> _nonManifoldEdges;
      private List<int> _nakedEdges;

      /// <summary>
      /// Creates a new bevel wedge around a bevel vertex and face indices given
      /// </summary>
      /// <param name="bevelVertex">The bevel vertex</param>
      /// <param name="faceIndices">Faces that are surfounding the bevel vertex</param>
      public BevelWedge(BevelVertex bevelVertex, List<int> faceIndices) : base(bevelVertex.Beveller)
      {
        BevelVertex = bevelVertex;
        _faceIndices = faceIndices;
        _bevelEdges = null;
        _nonManifoldEdges = null;
        _nakedEdges = null;
        _newVertexIndices = null;
      }

      /// <summary>
      /// Returns the wedge's other bevel edge when it has two, null when it has one, and throws
      /// when the given edge is not one of its bevel edges.
      /// </summary>
      public BevelEdge NextBevelEdge(BevelEdge prevBevelEdge)
      {
        if(_nonManifoldEdges.Count != 0)
          throw new NotImplementedException("Non-manifold edges not handled");
        // state: BevelWegde should have bevel edges that are connected to the BevelVertex and to faces
        // -> there's either 1 or 2 bevel edges in the wedge
        for(int i = 0; i < _bevelEdges.Count; i++)
        {
          if(_bevelEdges[i] == prevBevelEdge)
          {
            if(_bevelEdges.Count == 1) // plainly detached
              return null;
            if(_bevelEdges.Count == 2)
              return _bevelEdges[(i+1) % 2];
            throw new NotImplementedException("This is not handled and should not happen at the moment");
          }
        }
        throw new ArgumentException("Given bevel edge is not connected to this bewel wedge.");
      }

      /// <summary>
      /// Faces of the edge restricted to this wedge's face group.
      /// </summary>
      private int[] ConnectedFaces(int ei)
      {
        List<int> r = new List<int>();
        var lfi = SourceMesh.TopologyEdges.GetConnectedFaces(ei);
        foreach(int fi in lfi)
        {
          if(_faceIndices.Contains(fi))
          {
            r.Add(fi);
          }
        }
        return r.ToArray();
      }

      /// <summary>
      /// Returns the other edge of the given face at the bevel vertex and the angle between the two edges.
      /// </summary>
      /// <param name="fi"></param>
      /// <param name="ei"></param>
      /// <returns></returns>
      private int OtherConnectedEdge(int fi, int ei, out double angleRad)
      {
        // Finds the second edge of face fi at the bevel vertex and the angle between the two edge
        // lines, in [0, pi].
        if(!_faceIndices.Contains(fi))
          throw new ArgumentException("Invalid face index argument to MeasureAngle");
        var ret = Utilities.OtherConnectedEdgeIndex(SourceMesh, BevelVertex.VertexIndex, fi, ei);
        if(ret == -1)
          throw new ArgumentException("Invalid edge index argument to MeasureAngle");
        var eiLine = Utilities.OrientedEdgeLine(SourceMesh, ei, BevelVertex.VertexIndex);
        var otherLine = Utilities.OrientedEdgeLine(SourceMesh, ret, BevelVertex.VertexIndex);
        angleRad =  Vector3d.VectorAngle(eiLine.Direction, otherLine.Direction);
        if(angleRad == RhinoMath.UnsetValue)
          throw new Exception("Angle calculation failed");
        return ret;
      }

      /// <summary>
      /// Walks through the wedge face by face from the start edge to the end edge, summing the
      /// corner angle of each face crossed; where an edge leads into several faces every branch is
      /// tried and the smallest total wins. The depth counter, set to the wedge's face count by the
      /// caller, ends the walk if no path reaches the end edge. The face reported is the one that
      /// contains the end edge. Example: corners of 30 and 40 degrees between the edges give 70
      /// degrees.
      /// </summary>
      private bool MeasureAngle(int startEdgeIndex, int startFaceIndex, int endEdgeIndex, int chickenCounter, out double angleRad, out int adjacentFaceIndex)
      {
        if(startEdgeIndex == endEdgeIndex)
        {
          angleRad = 0;
          adjacentFaceIndex = startFaceIndex;
          return true;
        }
        if(chickenCounter == 0)
        {
          angleRad = 0;
          adjacentFaceIndex = -1;
          return false;
        }
        double thisLevelAngle;
        int nextEi = OtherConnectedEdge(startFaceIndex, startEdgeIndex, out thisLevelAngle);
        if(nextEi == endEdgeIndex)
        {
          angleRad = thisLevelAngle;
          adjacentFaceIndex = startFaceIndex;
          return true;
        }
        else
        {
          double minSoFar = double.MaxValue;
          int faceIdx = -1;
          foreach(var fi in ConnectedFaces(nextEi))
          {
            if(fi != startFaceIndex)
            {
              if(MeasureAngle(nextEi, fi, endEdgeIndex, chickenCounter - 1, out double d, out int fidx) && d < minSoFar)
              {
                minSoFar = d;
                faceIdx = fidx;
              }
            }
          }
          if(minSoFar != double.MaxValue)
          {
            angleRad = minSoFar + thisLevelAngle;
            adjacentFaceIndex = faceIdx;
            return true;
          }
          else
          {
            angleRad = 0.0;
            adjacentFaceIndex = -1;
            return false;
          }
        }
      }

      /// <summary>
      /// Tries every wedge face of ei0 as the walk's first step and keeps the smallest angle; an
      /// edge equal to the target with one face measures 0 at that face.
      /// </summary>
      private double MeasureAngle(int ei0, int ei1, out int adjacentFaceIndex)
      {
        int[] conf = ConnectedFaces(ei0);
        if(conf.Length == 0)
          throw new ArgumentException("Invalid argument to MeasureAngle");
        if(ei0 == ei1)
        {
          if(conf.Length == 1)
          {
            adjacentFaceIndex = conf[0];
            return 0.0;
          }
          else
          {
            throw new NotImplementedException("MeasureAngle implementiation not complete");
          }
        }

        double minSoFar = double.MaxValue;
        int faceIdx = -1;
        foreach(var fi in conf)
        {
          if(MeasureAngle(ei0, fi, ei1, _faceIndices.Count, out double d, out int fidx) && d < minSoFar)
          {
            minSoFar = d;
            faceIdx = fidx;
          }
        }
        if(minSoFar == double.MaxValue)
          throw new ArgumentException("Invalid argument to MeasureAngle");
        else
        {
          adjacentFaceIndex = faceIdx;
          return minSoFar;
        }
      }

      /// <summary>
      /// Returns the face index that has the top vertex of the given edge as one of its vertices
      /// and still is in this BevelWedge.
      /// </summary>
      /// <param name="edgeIndex">Edge that should be connected to the face to be retrieved.</param>
      /// <returns>Face index of the face that's connected to the given edge (will throw exception if zero or more than one match are found).</returns>
      internal int ConnectedFaceIndex(int edgeIndex)
      {
        // Requires exactly one face of the edge inside this wedge: none means the edge lies
        // outside, two means it is interior to the wedge.
        int fi = -1;
        var eifs = SourceMesh.TopologyEdges.GetConnectedFaces(edgeIndex);
        foreach(var eif in eifs)
        {
          if(_faceIndices.Contains(eif))
          {
            if(fi != - 1)
              throw new ArgumentException("Given edge is an inner edge of this bevel wedge");
            fi = eif;
          }
        }
        if(fi == -1)
          throw new ArgumentException("Given edge is not connected to this bevel wedge");
        return fi;
      }

      internal void UnProcess()
      {
        _newVertexIndices = null;
      }

      /// <summary>
      /// Finds the bevel edge closest in angle to face faceIndex and the wedge face next to that
      /// bevel edge. A face already touching a bevel edge is its own adjacent face; otherwise both
      /// of its edges at the vertex are measured against every bevel edge and the smallest angle
      /// wins.
      /// </summary>
      internal BevelEdge ClosestBevelEdge(int faceIndex, out int bevelEdgeAdjacentFaceIndex)
      {
        if(!_faceIndices.Contains(faceIndex))
          throw new ArgumentException("Invalid face index argument to ClosestBevelEdge");
        var ei = Utilities.ConnectedEdges(SourceMesh, faceIndex, BevelVertex.VertexIndex);

        // find sharing edge first (this should be a bit faster than the angle based search)
        foreach(var BE in _bevelEdges)
        {
          if(ei.I == BE.EdgeIndex || ei.J == BE.EdgeIndex)
          {
            bevelEdgeAdjacentFaceIndex = faceIndex;
            return BE;
          }
        }

        // if no sharing edge is found, do the angle based search
        double minSoFar = double.MaxValue;
        BevelEdge beMinSoFar = null;
        int afiMinSoFar = -1;
        foreach(var i in ei)
        {
          foreach(var BE in _bevelEdges)
          {
            int afi;
            double m = MeasureAngle(i, BE.EdgeIndex, out afi);
            if(m < minSoFar)
            {
              minSoFar = m;
              beMinSoFar = BE;
              afiMinSoFar = afi;
            }
          }
        }
        if(beMinSoFar == null)
          throw new Exception("ClosestBevelEdge failed");
        bevelEdgeAdjacentFaceIndex = afiMinSoFar;
        return beMinSoFar;
      }

      private List<int> NeighboringFaces(BevelEdge bevelEdge)
      {
        List<int> mfis = new List<int>();
        foreach(var fi in SourceMesh.TopologyEdges.GetConnectedFaces(bevelEdge.EdgeIndex))
        {
          if(_faceIndices.Contains(fi))
            mfis.Add(fi);
        }
        return mfis;
      }

      /// <summary>
      /// Calculates the position of the new vertex index given the face index of a triangle in the vertex neighborhood
      /// </summary>
      /// <param name="faceIndex"></param>
      /// <param name="creasesOut">Receives the crease lines used for the calculation</param>
      /// <returns></returns>
      public Point3d CreasePoint(int faceIndex, ref List<Line> creasesOut)
      {
        // Faces outside the wedge give Point3d.Unset, which NewCreaseVertexIndex turns into -1.
        if(!_faceIndices.Contains(faceIndex))
          return Point3d.Unset;

        if(_nonManifoldEdges.Count > 0)
          throw new NotImplementedException("CreasePoint not implemented for non-manifold edges");

        // With one bevel edge, the crease point slides along the strip edge: the nearest bevel
        // edge's ideal crease line is intersected with that strip edge as infinite lines, and the
        // point is taken on the strip edge.
        if(_bevelEdges.Count == 1)
        {
          var e0 = ClosestBevelEdge(faceIndex, out int adjacentFaceIndex);
          var le0 = e0.IdealCrease(adjacentFaceIndex, BevelVertex.VertexIndex);

          int stripEdgeIndex;
          // Without a strip edge found within 5 degrees of normal change and 170 degrees of turn,
          // the face's other edge at the vertex is used.
          if(!BevelVertex.FindStripEdge(e0.EdgeIndex, adjacentFaceIndex, 5.0, 170, out stripEdgeIndex))
          {
            stripEdgeIndex = Utilities.OtherConnectedEdgeIndex(SourceMesh, BevelVertex.VertexIndex, adjacentFaceIndex, e0.EdgeIndex);
          }
          var le1 = Utilities.OrientedEdgeLine(SourceMesh, stripEdgeIndex, BevelVertex.VertexIndex);

          double r0, r1;
          if(!Intersection.LineLine(le0, le1, out r0, out r1, 0.0, false))
            throw new NotImplementedException("Intersection error in CreasePoint not handled");

          creasesOut = new List<Line>();
          creasesOut.Add(le0);
          return le1.PointAt(r1);
        }
        else if(_bevelEdges.Count == 2)
        {
          // build ideal crease lines
          List<Line> ideal = new List<Line>();
          List<Line> orig = new List<Line>();
          foreach(var BE in _bevelEdges)
          {
            var lfi = NeighboringFaces(BE);
            // Each bevel edge must have exactly one face in this wedge; that face decides which
            // side of the edge the crease offset is taken on.
            if(lfi.Count != 1)
              throw new Exception("Internal face count error in CreasePoint");
            ideal.Add(BE.IdealCrease(lfi[0], BevelVertex.VertexIndex));
            orig.Add(BE.EdgeLine(BevelVertex.VertexIndex));
          }

          if(ideal.Count != 2)
            throw new Exception("Internal crease count error in CreasePoint");
          creasesOut = new List<Line>();
          creasesOut.Add(ideal[0]);
          creasesOut.Add(ideal[1]);
          // Crease lines that share an end point exactly give that point without intersecting.
          if(ideal[0].From == ideal[1].From)
            return ideal[0].From;
          if(ideal[0].From == ideal[1].To)
            return ideal[0].From;
          if(ideal[0].To == ideal[1].From)
            return ideal[0].To;
          if(ideal[0].To == ideal[1].To)
            return ideal[0].To;

          // quasi-tangents of the hard bevel
          if(orig[0].UnitTangent * orig[1].UnitTangent < -0.9)
          {
            Plane qPlane = new Plane(Utilities.TopVertexPoint(SourceMesh, BevelVertex.VertexIndex), orig[0].UnitTangent - orig[1].UnitTangent);
            if(qPlane.IsValid)
            {
              double t0, t1;
              if(Intersection.LinePlane(ideal[0], qPlane, out t0) && Intersection.LinePlane(ideal[1], qPlane, out t1))
              {
                return (ideal[0].PointAt(t0) + ideal[1].PointAt(t1)) / 2;
              }
            }
          }

          double r0, r1;
          // first, try the intersection with limit set to zero (for speed) - this works for planar case
          if(Intersection.LineLine(ideal[0], ideal[1], out r0, out r1, 0.0, false))
          {
            // In proportional mode the infinite-line intersection is accepted only if at least one
            // parameter is non-negative, i.e. not behind the start of both crease lines; otherwise
            // it is accepted as found.
            if(Beveller.Proportional)
            {
              if(r0 >= 0.0 || r1 >= 0.0)
                return (ideal[0].PointAt(r0) + ideal[1].PointAt(r1)) / 2;
            }
            else
              return (ideal[0].PointAt(r0) + ideal[1].PointAt(r1)) / 2;
          }
          // then, try the segment intersection if previous failed for some reason
          if(Intersection.LineLine(ideal[0], ideal[1], out r0, out r1, 0.0, true))
          {
            // The segment intersection returns the closest points within both segments; their
            // average is used.
            return (ideal[0].PointAt(r0) + ideal[1].PointAt(r1)) / 2;
          }
          // if that doesn't work either, find the nearest points to the lines and use their average
          else
          {
            var parDir = ideal[0].Direction;
            // IsParallelTo reports 1 or -1 for parallel or antiparallel directions, in which case
            // the nearest end-point pairing gives the point.
            if(parDir.IsParallelTo(ideal[1].Direction) != 0)
            {
              return ApproxClosestToLines(ideal);
            }
            else
            {
              // Both crease lines are added to the active Rhino document before throwing, so they
              // can be inspected there.
              Rhino.RhinoDoc.ActiveDoc.Objects.AddLine(ideal[0]);
              Rhino.RhinoDoc.ActiveDoc.Objects.AddLine(ideal[1]);
              throw new NotImplementedException("Crease point calculation not implemented for this corner case");
            }
          }
        }
        else
          throw new Exception("Internal edge count error in CreasePoint");
      }

      /// <summary>
      /// Projects each end point of one segment onto the other segment, keeps the pair with the
      /// smallest gap and returns its midpoint. Example: segments from (0,0,0) to (10,0,0) and from
      /// (2,1,0) to (12,1,0) give pairs of gap 1, and the first one found, (0,0,0) with (2,1,0),
      /// yields (1,0.5,0).
      /// </summary>
      private Point3d ApproxClosestToLines(List<Line> lines)
      {
        if(lines.Count != 2)
          throw new NotImplementedException("");
        var l0 = lines[0];
        var l1 = lines[1];
        int pairCount = 4;
        Point3d[,] pairs = new Point3d[pairCount, 2];
        pairs[0, 0] = l0.From;
        pairs[0, 1] = l1.ClosestPoint(l0.From, true);
        pairs[1, 0] = l0.To;
        pairs[1, 1] = l1.ClosestPoint(l0.To, true);
        pairs[2, 0] = l1.From;
        pairs[2, 1] = l0.ClosestPoint(l1.From, true);
        pairs[3, 0] = l1.To;
        pairs[3, 1] = l0.ClosestPoint(l1.To, true);
        double minDist = double.MaxValue;
        Point3d minPoint = Point3d.Unset;
        for(int i = 0; i < pairCount; i++)
        {
          double d = pairs[i, 0].DistanceTo(pairs[i, 1]);
          if(d < minDist)
          {
            minDist = d;
            minPoint = (pairs[i, 0] + pairs[i, 1]) / 2;
          }
        }
        return minPoint;
      }

      /// <summary>
      /// Returns and possibly creates a new crease vertex for the given face index if that index
      /// is in the set of face indices. Returns -1 otherwise.
      /// </summary>
      /// <param name="faceIndex"></param>
      /// <returns></returns>
      public int NewCreaseVertexIndex(int faceIndex)
      {
        // retrieve/lazy initialization
        if(_newVertexIndices == null)
          _newVertexIndices = new Dictionary<int, int>();

        int vertexIndex;

        // A cached index is checked against the current target vertex count before reuse.
        if(_newVertexIndices.TryGetValue(faceIndex, out vertexIndex))
        {
          if(vertexIndex < 0 || vertexIndex >= TargetMesh.Vertices.Count)
            throw new ArgumentException("Invalid vertex index found");
          return vertexIndex;
        }
        List<Line> lines = null;
        Point3d p = CreasePoint(faceIndex, ref lines);

        // An invalid crease point (face outside the wedge) is not cached, so each call for such a
        // face computes it again and returns -1.
        if(p.IsValid)
        {
          vertexIndex = Beveller.AddNewVertex(faceIndex, p);
          _newVertexIndices[faceIndex] = vertexIndex;
          if(vertexIndex < 0 || vertexIndex >= TargetMesh.Vertices.Count)
            throw new ArgumentException("Invalid vertex index added");
          return vertexIndex;
        }
        
        return -1;
      }

      public BevelVertex BevelVertex { get; private set; }

      /// <summary>
      /// Classifies the edges at the vertex that touch a face of this wedge: more than two faces
      /// marks it non-manifold, exactly one marks it naked. The vertex's bevel edges touching a
      /// wedge face become this wedge's bevel edges. It may run only once per wedge.
      /// </summary>
      public void BuildElements()
      {
        // initialize once
        if(_bevelEdges != null || _nonManifoldEdges != null || _nakedEdges != null || _newVertexIndices != null)
          throw new InvalidOperationException("BevelWedge not in valid state for BuildElements call");
        _bevelEdges = new List<BevelEdge>();
        _nonManifoldEdges = new List<int>();
        _nakedEdges = new List<int>();

        // build lists that depend on the assigned face indices
        foreach(int ei in SourceMesh.TopologyVertices.ConnectedEdges(BevelVertex.VertexIndex))
        {
          var eiCFs = SourceMesh.TopologyEdges.GetConnectedFaces(ei);
          foreach(int fi in eiCFs)
          {
            if(_faceIndices.Contains(fi))
            {
              if(eiCFs.Length > 2 && !_nonManifoldEdges.Contains(ei))
                _nonManifoldEdges.Add(ei);
              if(eiCFs.Length == 1 && !_nakedEdges.Contains(ei))
                _nakedEdges.Add(ei);
            }
          }
        }
        foreach(BevelEdge be in BevelVertex.ConnectedEdges)
        {
          var beCFs = SourceMesh.TopologyEdges.GetConnectedFaces(be.EdgeIndex);
          foreach(var fi in beCFs)
          {
            if(_faceIndices.Contains(fi))
            {
              if(!_bevelEdges.Contains(be))
                _bevelEdges.Add(be);
            }
          }
        }
      }

      /// <summary>
      /// Three layouts are handled: two bevel edges; one bevel edge plus one naked edge, where the
      /// bevel runs out to the boundary; and one bevel edge with no naked edge, whose remaining
      /// opening is closed by BevelVertex.AngulateCrack. Any other layout throws.
      /// </summary>
      public void Process()
      {
        // validate again
        if(_nonManifoldEdges.Count > 0)
          throw new NotImplementedException("Not implemented for wedges with non-manifold edges.");

        bool process = false;

        if(_bevelEdges.Count == 2)
        {
          if(_bevelEdges[0].EdgeIndex == _bevelEdges[1].EdgeIndex)
            throw new Exception("This should not happen");
          process = true;
        }
        else if(_bevelEdges.Count == 1 && _nakedEdges.Count == 1)
        {
          if(_bevelEdges[0].EdgeIndex == _nakedEdges[0])
            throw new Exception("This should not happen");
          process = true;
        }
        else if(_bevelEdges.Count == 1 && _nakedEdges.Count == 0)
        {
          process = true;
          // Hole end bevel handled in BevelVertex class
        }
        else
          throw new NotImplementedException("Not implemented for this special case.");

        if(process)
        {
          // Every face of the wedge has its corner at this vertex replaced by the face's crease
          // vertex in the target mesh; the target is a duplicate, so source face indices address
          // the same faces there.
          foreach(int fi in _faceIndices)
          {
            int ni = NewCreaseVertexIndex(fi);
            if(0 <= ni)
            {
              // move the vertex
              int oi = Utilities.VertexIndex(SourceMesh, fi, BevelVertex.VertexIndex);
              Beveller.SetFaceVertex(fi, oi, ni);
            }
          }
        }
      }

      public List<BevelEdge> BevelEdges => _bevelEdges;

    }

    /// <summary>
    /// Base for bevel elements, giving access to the owning Beveller and through it the source mesh
    /// and the result mesh.
    /// </summary>
    private class BevelElement
    {
      public BevelElement(Beveller beveller)
      {
        Beveller = beveller;
      }
      public Mesh SourceMesh => Beveller.Mesh;
      public Mesh TargetMesh => Beveller.TargetMesh;
      public Beveller Beveller { get; private set; }
    }

    /// <summary>
    /// One selected topology edge with exactly two faces; ConnectedVertices lists its two end bevel
    /// vertices in the order Beveller.BuildElements added them.
    /// </summary>
    private class BevelEdge : BevelElement
    {
      private int _edgeIndex;

      public BevelEdge(int sourceEdgeIndex, Beveller beveller) : base(beveller)
      {
        _edgeIndex = sourceEdgeIndex;
        ConnectedVertices = new List<BevelVertex>();
      }

      public List<BevelVertex> ConnectedVertices { get; set; }

      public int EdgeIndex => _edgeIndex;

      /// <summary>
      /// Gives the absolute cosine between this edge and another line, clamped to at most 1, so the
      /// result lies in [0,1] whatever the line directions; a zero-length line gives false.
      /// </summary>
      public bool AcuteAngleCos(Line otherLine, out double cosOut)
      {
        var o = Utilities.OrientedEdgeLine(SourceMesh, EdgeIndex, this.ConnectedVertices[0].VertexIndex);
        var ou = o.Direction;
        if(ou.Unitize())
        {
          Vector3d ou0 = otherLine.Direction;
          if(ou0.Unitize())
          {
            // this should be close to 1.0 (because the bevel offsets lines should be parallel)
            cosOut = Math.Min(1.0, Math.Abs(ou * ou0));
            return true;
          }
        }
        cosOut = 0;
        return false;
      }

      /// <summary>
      /// Returns the ideal bevel crease line for a given face index based on 
      /// the ends of the bevel line, the surface normals of faces and the positions
      /// of the adjacent bevel lines.
      /// </summary>
      /// <param name="faceIndex">Determines which side of the crease is calculated</param>
      /// <param name="startTvi">Determines which end of the bevel edge is taken as the base of the crease</param>
      /// <returns>The line representing the ideal crease line going down to the face normals and edge directions</returns>
      public Line IdealCrease(int faceIndex, int startTvi)
      {
        // Builds the crease line on face faceIndex: one point on a side edge at each end of the
        // bevel edge, offset inward by Amount. The side edge at each end is the face's other edge
        // there, replaced by the strip edge when FindStripEdge finds one.
        if(ConnectedVertices.Count != 2)
          throw new InvalidOperationException("BevelEdge has to be connected to 2 vertices");
        if(ConnectedVertices[0].VertexIndex != startTvi && ConnectedVertices[1].VertexIndex != startTvi)
          throw new ArgumentException("Invalid start top vertex index passed to IdealCrease");
        var fis = SourceMesh.TopologyEdges.GetConnectedFaces(EdgeIndex);
        if(fis.Length != 2)
          throw new InvalidOperationException("BevelEdge has to be connected to 2 faces");
        if(fis[0] != faceIndex && fis[1] != faceIndex)
          throw new ArgumentException("IdealCrease called with invalid face index");

        // both of the vertices of the edge line
        int currentEdgeVertIndex = ConnectedVertices[0].VertexIndex == startTvi ? 0 : 1;
        BevelVertex currentVert = ConnectedVertices[currentEdgeVertIndex];
        BevelVertex otherVert = ConnectedVertices[1 - currentEdgeVertIndex];
        int v0Idx = currentVert.VertexIndex;
        int v1Idx = otherVert.VertexIndex;
        // both of the edges from the edge vertices 
        int eiCurrent = Utilities.OtherConnectedEdgeIndex(SourceMesh, v0Idx, faceIndex, EdgeIndex);
        int eiOther = Utilities.OtherConnectedEdgeIndex(SourceMesh, v1Idx, faceIndex, EdgeIndex);
        int stripEdgeIndex;
        if(currentVert.FindStripEdge(EdgeIndex, faceIndex, 5.0, 170, out stripEdgeIndex))
          eiCurrent = stripEdgeIndex;
        if(otherVert.FindStripEdge(EdgeIndex, faceIndex, 5.0, 170, out stripEdgeIndex))
          eiOther = stripEdgeIndex;

        var l0 = Utilities.OrientedEdgeLine(SourceMesh, eiCurrent, v0Idx);
        var l1 = Utilities.OrientedEdgeLine(SourceMesh, eiOther, v1Idx);

        // Proportional mode places each point at the fraction Amount of its side line, capped at
        // 0.999; Amount 0.25 on a side of length 8 puts the point 2 units from the vertex.
        if(Beveller.Proportional)
        {
          Point3d q0 = l0.PointAt(Math.Min(Beveller.Amount, 0.999));
          Point3d q1 = l1.PointAt(Math.Min(Beveller.Amount, 0.999));
          return new Line(q0, q1);
        }

        // calculate t0 that ensures that the adjust normal surface distance is always the same no matter what the mutual angle of the neighboring faces is
        double c0f = 1.0;
        double c1f = 1.0;
        double cos;
        if(AcuteAngleCos(l0, out cos))
        {
          // r is the sine of the angle between the side edge and the bevel edge; dividing by it
          // makes the point's perpendicular distance from the edge line equal Amount. Below 0.3
          // (under about 17.5 degrees) the factor stays 1 so nearly parallel sides do not push the
          // point far out.
          double r = Math.Sqrt(Math.Max(0.0, 1.0 - (cos * cos)));
          if(r > 0.3)
            c0f = (1.0 / (r));
        }
        if(AcuteAngleCos(l1, out cos))
        {
          double r = Math.Sqrt(Math.Max(0.0, 1.0 - (cos * cos)));
          if(r > 0.3)
            c1f = (1.0 / (r));
        }
        // Example: Amount 1, a side edge at 30 degrees (r = 0.5, factor 2) and 10 units long gives
        // t = 0.2; the cap of 0.999 keeps the point short of the side's far end.
        double t0 = Math.Min((c0f * Beveller.Amount / l0.Length), 0.999);
        double t1 = Math.Min((c1f * Beveller.Amount / l1.Length), 0.999);

        Point3d p0 = l0.PointAt(t0);
        Point3d p1 = l1.PointAt(t1);
        return new Line(p0, p1);
      }

      public void BuildElements()
      {
      }

      /// <summary>
      /// Builds the strip of Segments quads along this edge between the profile rows at its two end
      /// vertices. Both rows are requested for the same face order (eic[0], eic[1]), so index i on
      /// each row lies on the same side of the edge.
      /// </summary>
      public void Process()
      {
        int[] eic;
        bool[] reverses;
        eic = SourceMesh.TopologyEdges.GetConnectedFaces(EdgeIndex, out reverses);
        if(ConnectedVertices.Count != 2)
          throw new InvalidOperationException("BevelEdge has to be connected to 2 vertices");
        if(eic.Length != 2)
          throw new InvalidOperationException("BevelEdge has to be connected to 2 faces");
        var pfs0 = ConnectedVertices[0].NewEdgeVertexPoints(eic[0], eic[1]);
        var pfs1 = ConnectedVertices[1].NewEdgeVertexPoints(eic[0], eic[1]);
        if(pfs0.Length < 2 || pfs0.Length != pfs1.Length)
          throw new Exception("Invalid number of edge points");

        List<int> vis0 = new List<int>();
        List<int> vis1 = new List<int>();
        for(int i = 0; i < pfs0.Length; i++)
        {
          // The first half of each row is added through face eic[0], the rest through eic[1]; with
          // Segments 3 the four points split as 2 and 2.
          int fi = i < pfs0.Length / 2 ? eic[0] : eic[1];
          //no cleanup but careful not to add or replace the vertices for an already moved vertex
          vis0.Add(Beveller.AddNewVertex(fi, pfs0[i]));
          vis1.Add(Beveller.AddNewVertex(fi, pfs1[i]));
        }

        for(int i = 0; i < vis0.Count - 1; i++)
        {
          int a = vis0[i];
          int b = vis0[i + 1];
          int c = vis1[i + 1];
          int d = vis1[i];
          // The root data holds both source faces and the segment number, which RebuildNgons uses
          // to group the strip faces.
          int[] dt = { eic[0], eic[1], i };

          // The winding follows the reverse flag of the face whose half the quad belongs to, with
          // the second flag negated.
          if(i < pfs0.Length / 2 ? reverses[0] : !reverses[1])
            Beveller.AddFace(a, b, c, d, new BevelFaceRoot(ComponentIndexType.MeshTopologyEdge, EdgeIndex, dt));
          else
            Beveller.AddFace(d, c, b, a, new BevelFaceRoot(ComponentIndexType.MeshTopologyEdge, EdgeIndex, dt));
        }
      }

      internal void UnProcess()
      {
      }

      public BevelVertex OtherConnectedVertex(int topVertexIndex)
      {
        if(ConnectedVertices.Count != 2)
          throw new Exception("Every bevel edge should be connected to 2 bevel vertices.");
        if(ConnectedVertices[0].VertexIndex == topVertexIndex)
          return ConnectedVertices[1];
        else if(ConnectedVertices[1].VertexIndex == topVertexIndex)
          return ConnectedVertices[0];
        else
          throw new ArgumentException("Bevel edge is not connected to given vertex.");
      }

      internal Line EdgeLine(int startTopVertexIndex)
      {
        return Utilities.OrientedEdgeLine(SourceMesh, EdgeIndex, startTopVertexIndex);
      }
    }
    /// <summary>
    /// Result mesh; null until Process duplicates the source mesh and again after UnProcess.
    /// </summary>
    private Mesh _bevelledMesh;
    private int _segments;
    private double _amount;
    private bool _amountIsProportional;
    private double _smoothness;
    private double _weldAngleDeg = 30.0;
    private bool _retainShape;
    /// <summary>
    /// Faces given new vertices or added, keyed by target face index; AddFace also passes through
    /// SetFace, so added faces are recorded here too.
    /// </summary>
    private Dictionary<int, bool> _modifiedFaces;
    private Dictionary<int, bool> _modifiedVertices;
    /// <summary>
    /// Parallel lists: entry i of _addedFaceRoots is the root of face _addedFaces[i].
    /// </summary>
    private List<int> _addedFaces;
    private List<BevelFaceRoot> _addedFaceRoots;
    /// <summary>
    /// Keyed by source topology edge index; created by BuildElements.
    /// </summary>
    private Dictionary<int, BevelEdge> _bevelEdges;
    /// <summary>
    /// Keyed by source topology vertex index; created by BuildElements.
    /// </summary>
    private Dictionary<int, BevelVertex> _bevelVertices;
    private bool _elementsBuilt;

    public Beveller(Mesh mesh, IEnumerable<int> edgeIndices)
    {
      Mesh = mesh;
      EdgeIndices = new List<int>(edgeIndices);
      // Starts every setting and cache in its unprocessed state before defaults are assigned
      // through the property setters.
      UnProcess();
      _bevelEdges = null; // create elements as needed
      _bevelVertices = null; // create elements as needed
      _elementsBuilt = false;
      // default values
      Segments = 1;
      Amount = 0.5;
      Smoothness = 0;
      WeldAngleDeg = 30.0;
      RetainShape = true;
      // modified elements are initialized as needed
      _modifiedFaces = null;
      _modifiedVertices = null;
      _addedFaces = null;
      _addedFaceRoots = null;
      _flatEndedCrackEdges = null;
    }

    public Mesh Mesh { get; private set; }
    public List<int> EdgeIndices { get; private set; }
    /// <summary>
    /// Each setter invalidates the result only when the value actually changes; Process must then
    /// be called again to get a new mesh.
    /// </summary>
    public int Segments { get { return _segments; } set { if(_segments != value) { _segments = value; UnProcess(); } } }
    public double Amount { get { return _amount; } set { if(_amount != value) { _amount = value; UnProcess(); } } }
    public bool Proportional { get { return _amountIsProportional; } set { if(_amountIsProportional != value) { _amountIsProportional = value; UnProcess(); } } }
    public double Smoothness { get { return _smoothness; } set { if(_smoothness != value) { _smoothness = value; UnProcess(); } } }
    public double WeldAngleDeg { get { return _weldAngleDeg; } set { if(_weldAngleDeg != value) { _weldAngleDeg = value; UnProcess(); } } }
    public bool RetainShape { get { return _retainShape; } set { if(_retainShape != value) { _retainShape = value; UnProcess(); } } }

    /// <summary>
    /// A bevel edge (on a bent plane) is a crack edge (flat ended) if any of its end vertices
    /// has an incident edge that is ready for angulation (processed).
    /// NOTE: This is quite good way to check if an edge has been a part of angulated ends
    /// but it won't help us to find the direction of the thing.
    /// </summary>
    /// <param name="edgeIndex"></param>
    /// <returns></returns>
    private bool IsCrackEdge(int edgeIndex, out List<BevelVertex> crackEndVertices)
    {
      // An edge that is itself a bevel edge is never a crack edge. Otherwise the end vertices that
      // are bevel vertices and name this edge as their crack edge are returned: one for a normal
      // crack, two for a flat-ended one.
      crackEndVertices = null;
      BevelEdge be;
      if(_bevelEdges.TryGetValue(edgeIndex, out be))
        return false;
      var etv = Mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
      foreach(int tvi in etv)
      {
        BevelVertex bv;
        if(_bevelVertices.TryGetValue(tvi, out bv))
        {
          if(edgeIndex == bv.CrackEdgeIndex())
          {
            if(crackEndVertices == null)
              crackEndVertices = new List<BevelVertex>();
            crackEndVertices.Add(bv);
          }
        }
      }
      return crackEndVertices != null;
    }

    /// <summary>
    /// Returns the smallest distance from the point to a bevel vertex at either end of the edge, or
    /// double.MaxValue if neither end is a bevel vertex; the vertex map exists only after
    /// BuildElements.
    /// </summary>
    public double DistanceToBevelVertex(int edgeIndex, Point3d point)
    {
      double distance = double.MaxValue;
      var lvis = Mesh.TopologyEdges.GetTopologyVertices(edgeIndex);
      foreach(int vi in lvis)
      {
        BevelVertex bv;
        if(_bevelVertices.TryGetValue(vi, out bv))
        {
          double d = point.DistanceTo(Utilities.TopVertexPoint(Mesh, bv.VertexIndex));
          if(d < distance)
            distance = d;
        }
      }
      return distance;
    }

    /// <summary>
    /// Crack edges whose strip is built once by AngulateFlatEndedCracks after all vertices and
    /// edges have run.
    /// </summary>
    private List<int> _flatEndedCrackEdges;

    /// <summary>
    /// Flat ended crack edges are edges that represent a crack that has been bevelled
    /// with the bevel normal to the surface. The matter appears flat at the end of such a crack
    /// So, both bevel vertices of that crack edge are isolated from each other, because
    /// there's no bevel edge (or strip) that would connect them. These have to be handled
    /// later on by creating an extra edge when one vertex is isolated from the other one.
    /// </summary>
    private void AddFlatEndedCrack(int crackEdgeIndex)
    {
      // Both end vertices of a flat-ended crack report it, so duplicates are ignored.
      if(_flatEndedCrackEdges == null)
        _flatEndedCrackEdges = new List<int>();
      if(!_flatEndedCrackEdges.Contains(crackEdgeIndex))
        _flatEndedCrackEdges.Add(crackEdgeIndex);
    }


    private void OnModifyFace(int faceIndex)
    {
      if(_modifiedFaces == null)
        _modifiedFaces = new Dictionary<int, bool>();
      _modifiedFaces[faceIndex] = true;
    }

    private void OnAddFace(int faceIndex, BevelFaceRoot root)
    {
      if(_addedFaces == null)
        _addedFaces = new List<int>();
      _addedFaces.Add(faceIndex);
      if(_addedFaceRoots == null)
        _addedFaceRoots = new List<BevelFaceRoot>();
      _addedFaceRoots.Add(root);
    }

    private void OnModifyVertex(int vertexIndex)
    {
      if(_modifiedVertices == null)
        _modifiedVertices = new Dictionary<int, bool>();
      _modifiedVertices[vertexIndex] = true;
    }

    /// <summary>
    /// A triangle is stored as a quad whose last two indices are equal.
    /// </summary>
    internal int AddFace(int vi0, int vi1, int vi2, BevelFaceRoot root)
    {
      return AddFace(vi0, vi1, vi2, vi2, root);
    }

    internal int AddFace(int vi0, int vi1, int vi2, int vi3, BevelFaceRoot root)
    {
      // Growing the face count by one appends a slot that SetFace fills right after.
      int fi = TargetMesh.Faces.Count++;
      SetFace(fi, vi0, vi1, vi2, vi3);
      OnAddFace(fi, root);
      return fi;
    }

    internal void SetFace(int fi, int vi0, int vi1, int vi2)
    {
      SetFace(fi, vi0, vi1, vi2, vi2);
    }

    internal void SetFace(int fi, int vi0, int vi1, int vi2, int vi3)
    {
      TargetMesh.Faces.SetFace(fi, vi0, vi1, vi2, vi3);
      OnModifyFace(fi);
    }

    /// <summary>
    /// Modifies the given mesh face vertex to the new vertex index while keeping faces oriented the same way
    /// </summary>
    /// <param name="faceIndex"></param>
    /// <param name="oldVertexIndex"></param>
    /// <param name="newVertexIndex"></param>
    internal void SetFaceVertex(int faceIndex, int oldVertexIndex, int newVertexIndex)
    {
      Utilities.SetMeshFaceVertex(TargetMesh, faceIndex, oldVertexIndex, newVertexIndex);
      OnModifyFace(faceIndex);
    }

    /// <summary>
    /// Adds a new vertex to a mesh by projecting it to the vertex plane of the given face index
    /// </summary>
    /// <param name="sourceFaceIndex"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    internal int AddNewVertex(int sourceFaceIndex, Point3d point)
    {
      // The new index is recorded as modified so RebuildNormals recomputes vertex normals.
      int vertexIndex = Utilities.AddNewMeshVertex(Mesh, TargetMesh, sourceFaceIndex, point);
      OnModifyVertex(vertexIndex);
      return vertexIndex;
    }

    /// <summary>
    /// Builds the element graph once per Beveller; settings changes do not rebuild it. Duplicate
    /// indices in EdgeIndices are skipped, and only edges with exactly two faces become bevel
    /// edges, each linked to its two end vertices. Vertices build their wedges only after every
    /// edge is linked.
    /// </summary>
    private void BuildElements()
    {
      if(_elementsBuilt)
        return;
      _bevelEdges = new Dictionary<int, BevelEdge>();
      _bevelVertices = new Dictionary<int, BevelVertex>();
      List<int> used = new List<int>(Mesh.TopologyEdges.Count);
      for(int i = 0; i < Mesh.TopologyEdges.Count; i++)
        used.Add(0);
      foreach(int ei in EdgeIndices)
      {
        if(used[ei] == 0)
        {
          var iPair = Mesh.TopologyEdges.GetTopologyVertices(ei);
          if(Mesh.TopologyEdges.GetConnectedFaces(ei).Length == 2)
          {
            BevelEdge be;
            if(!_bevelEdges.TryGetValue(ei, out be))
            {
              be = new BevelEdge(ei, this);
              _bevelEdges[ei] = be;
            }
            BevelVertex bv0;
            if(!_bevelVertices.TryGetValue(iPair[0], out bv0))
            {
              bv0 = new BevelVertex(iPair[0], this);
              _bevelVertices[iPair[0]] = bv0;
            }
            BevelVertex bv1;
            if(!_bevelVertices.TryGetValue(iPair[1], out bv1))
            {
              bv1 = new BevelVertex(iPair[1], this);
              _bevelVertices[iPair[1]] = bv1;
            }
            be.ConnectedVertices.Add(bv0);
            be.ConnectedVertices.Add(bv1);
            bv0.ConnectedEdges.Add(be);
            bv1.ConnectedEdges.Add(be);
          }
          used[ei] = 1;
        }
      }
      foreach(var bv in _bevelVertices.Values)
      {
        bv.BuildElements();
      }
      foreach(var be in _bevelEdges.Values)
      {
        be.BuildElements();
      }
      _elementsBuilt = true;
    }

    /// <summary>
    /// Available as soon as Process has duplicated the mesh, which elements need while Process is
    /// still running.
    /// </summary>
    public Mesh TargetMesh
    {
      get
      {
        if(_bevelledMesh == null)
          throw new InvalidOperationException("Process must be called before BevelledMesh");
        return _bevelledMesh;
      }
    }

    /// <summary>
    /// Returns the result only after a successful Process.
    /// </summary>
    public Mesh BevelledMesh
    {
      get
      {
        if(_bevelledMesh == null)
          throw new InvalidOperationException("Process must be called before BevelledMesh");
        if(!BevellingSucceeded)
          throw new InvalidOperationException("BevelledMesh can't be called if bevelling failed");
        return _bevelledMesh;
      }
    }

    /// <summary>
    /// Collects the topology vertices of every modified or added face in the result; all four
    /// corner slots are read, which for triangles repeats the third vertex harmlessly in the set.
    /// </summary>
    public HashSet<int> BevelTopVertices
    {
      get
      {
        if(_bevelledMesh == null)
          throw new InvalidOperationException("Process must be called before BevelledMesh");
        if(!BevellingSucceeded)
          throw new InvalidOperationException("BevelTopVertices can't be called if bevelling failed");
        HashSet<int> mesh2TopVert = new HashSet<int>();
        if(_modifiedFaces == null)
          return mesh2TopVert;
        foreach(var mfi in _modifiedFaces)
        {
          if(mfi.Value)
          {
            var mf = _bevelledMesh.Faces[mfi.Key];
            for(int i = 0; i < 4; i++)
            {
              int topIndex = _bevelledMesh.TopologyVertices.TopologyVertexIndex(mf[i]);
              mesh2TopVert.Add(topIndex);
            }
          }
        }
        return mesh2TopVert;
      }
    }

    public bool BevellingSucceeded => _status == EStatus.Succeeded;

    public EStatus Status => _status;

    /// <summary>
    /// For each bevel edge, collects the other edge of each of its faces at each of its ends, i.e.
    /// the edges flanking the bevel; elements are built on demand.
    /// </summary>
    public IEnumerable<int> PickEdgeIndices
    {
      get
      {
        List<int> pickEdges = new List<int>();
        BuildElements();
        foreach(var be in _bevelEdges.Values)
        {
          var faces = Mesh.TopologyEdges.GetConnectedFaces(be.EdgeIndex);
          var tvs = Mesh.TopologyEdges.GetTopologyVertices(be.EdgeIndex);
          foreach(int fi in faces)
          {
            foreach(int tvi in tvs)
            {
              int ei = Utilities.OtherConnectedEdgeIndex(Mesh, tvi, fi, be.EdgeIndex);
              if(!pickEdges.Contains(ei))
                pickEdges.Add(ei);
            }
          }
        }
        return pickEdges;
      }
    }

    /// <summary>
    /// Drops the result, the status and every record of modified and added geometry, and clears the
    /// caches in each element; the element graph itself is kept.
    /// </summary>
    private void UnProcess()
    {
      _bevelledMesh = null;
      _status = EStatus.NotProcessed;
      if(_bevelVertices != null)
      {
        foreach(var bv in _bevelVertices.Values)
          bv.UnProcess();
      }
      if(_bevelEdges != null)
      {
        foreach(var be in _bevelEdges.Values)
          be.UnProcess();
      }
      _modifiedFaces = null;
      _modifiedVertices = null;
      _addedFaces = null;
      _addedFaceRoots = null;
      _flatEndedCrackEdges = null;
    }

    public bool Process()
    {
      // Computes only when not yet processed; otherwise the stored status is returned without
      // work.
      if(_status == EStatus.NotProcessed)
      {
        _bevelledMesh = Mesh.DuplicateMesh();
        // get rid of some things that need to be regenerated at some point
        _bevelledMesh.ClearSurfaceData();
        // a little bit aggressive...

        BuildElements();

        // An Amount of zero or less leaves the duplicate unchanged, and it is still reported as
        // succeeded.
        if(this.Amount > 0.0)
        {
          // Vertices must run before edges, since edges read the profile rows whose end points are
          // the crease vertices the vertices create.
          foreach(var BV in _bevelVertices.Values)
          {
            BV.Process();
          }
          foreach(var BE in _bevelEdges.Values)
          {
            BE.Process();
          }
          AngulateFlatEndedCracks();
          CleanNgons();
          RebuildNormals();

          // unweld using unwelder
          double wa = WeldAngleDeg / 180.0 * Math.PI;
          // The face count before unwelding tells afterwards whether the unwelder changed the face
          // list.
          int original = _bevelledMesh.Faces.Count;

          if(_modifiedFaces != null)
          {
            MeshUnwelder u = new MeshUnwelder(_bevelledMesh, _modifiedFaces.Keys, wa);
            u.Execute();
          }

          // (re-)weld using welder, only if bevelling is successful up to this point
          if(_modifiedFaces != null && original == _bevelledMesh.Faces.Count) // could not be unwelded, do not weld either
          {
            MeshWelder w = new MeshWelder(_bevelledMesh, _modifiedFaces.Keys, wa);
            w.Execute();
          }

          if(original == _bevelledMesh.Faces.Count) // could not be unwelded, do not ngonize
          {
            RebuildNgons();
          }
        }
        _status = EStatus.Succeeded;
      }
      return BevellingSucceeded;
    }

    void CleanNgons()
    {
      // Runs only when the source has ngons: every source ngon containing a modified face is
      // dropped, and the rest are copied to the result.
      if(_modifiedFaces != null && Mesh.Ngons.Count > 0)
      {
        TargetMesh.Ngons.Clear();
        foreach(var ngon in Mesh.Ngons)
        {
          bool include = true;
          foreach(uint fii in ngon.FaceIndexList())
          {
            int fi = (int)fii;
            bool FIisModified;
            if(_modifiedFaces.TryGetValue(fi, out FIisModified) && FIisModified)
            {
              include = false;
              break;
            }
          }
          if(include)
            TargetMesh.Ngons.AddNgon(ngon);
        }
      }
    }

    void RebuildNgons()
    {
      // rebuild ngons
      if(_addedFaces != null && _addedFaceRoots != null)
      {
        if(_addedFaces.Count != _addedFaceRoots.Count)
          throw new Exception("Added face mismatch in Beveller");

        // Maps each target face to the face whose ngon it joins, -1 meaning not grouped yet.
        int[] multi = new int[TargetMesh.Faces.Count];
        Utilities.Fill(multi, -1);

        // 1) rebuild ngons
        for(int i = 0; i < _addedFaces.Count; i++)
        {
          int fi = _addedFaces[i];
          var comp = _addedFaceRoots[i]._ci;
          // Crack and flat-crack faces carry a face root, so they are grouped with that face,
          // which is marked as its own group.
          if(comp.ComponentIndexType == ComponentIndexType.MeshFace)
          {
            multi[fi] = comp.Index;
            multi[comp.Index] = comp.Index; // mark as handled too
          }
        }
        // mark all others as normal triangles (so no multiple faces are passed to RebuildNgons)
        for(int i = 0; i < Mesh.Faces.Count; i++)
        {
          if(TargetMesh.Ngons.NgonIndexFromFaceIndex(i) < 0)
            multi[i] = i;
        }

        NgonTool n = new NgonTool(TargetMesh);
        string add_log, remove_log;
        n.DoNgons(Mesh, new List<int>(multi), new List<int>(), out add_log, out remove_log);

        // 2) rebuild strip ngons
        Dictionary<int, int[]> bevelEdges = new Dictionary<int, int[]>();
        for(int i = 0; i < _addedFaces.Count; i++)
        {
          int fi = _addedFaces[i];
          var comp = _addedFaceRoots[i]._ci;
          if(comp.ComponentIndexType == ComponentIndexType.MeshTopologyEdge)
          {
            int[] data = _addedFaceRoots[i]._data;
            if(data != null && data.Length == 3) // index correction
            {
              int segment = data[2];
              int[] faceStrip;
              if(!bevelEdges.TryGetValue(comp.Index, out faceStrip))
              {
                faceStrip = new int[Segments];
                Utilities.Fill(faceStrip, -1);
                bevelEdges.Add(comp.Index, faceStrip);
              }
              faceStrip[segment] = fi;
            }
          }
        }

        List<int> stripEdges = new List<int>();
        foreach(int[] faceStrip in bevelEdges.Values)
        {
          // The edges shared by consecutive segment faces of a strip are passed on as strip edges.
          for(int i = 0; i + 1 < faceStrip.Length; i++)
          {
            if(faceStrip[i] != -1 && faceStrip[i + 1] != -1)
            {
              int ei = Utilities.ConnectingEdge(TargetMesh, faceStrip[i], faceStrip[i + 1]);
              if(ei >= 0)
                stripEdges.Add(ei);
            }
          }
        }

        // Each strip face is mapped to the two source faces it lies between.
        Dictionary<int, List<int>> multa = new Dictionary<int, List<int>>();
        for(int i = 0; i < _addedFaces.Count; i++)
        {
          int fi = _addedFaces[i];
          var comp = _addedFaceRoots[i]._ci;
          if(comp.ComponentIndexType == ComponentIndexType.MeshTopologyEdge)
          {
            int[] data = _addedFaceRoots[i]._data;
            if(data != null && data.Length == 3) // index correction
            {
              int left = data[0];
              int right = data[1];
              List<int> faces;
              if(!multa.TryGetValue(fi, out faces))
              {
                faces = new List<int>();
                multa.Add(fi, faces);
              }
              if(!faces.Contains(left))
                faces.Add(left);
              if(!faces.Contains(right))
                faces.Add(right);
            }
          }
        }
        n.DoNgons(Mesh, multa, stripEdges, out add_log, out remove_log);
      }
    }

    void RebuildNormals()
    {
      // Only when the source had a face normal for every face are the result's face normals
      // extended for added faces and recomputed for all modified ones.
      if(_modifiedFaces != null && Mesh.Faces.Count == Mesh.FaceNormals.Count)
      {
        if(TargetMesh.FaceNormals.Count < TargetMesh.Faces.Count)
        {
          for(int i = TargetMesh.FaceNormals.Count; i < TargetMesh.Faces.Count; i++)
          {
            TargetMesh.FaceNormals.AddFaceNormal(Utilities.FaceNormal(TargetMesh, i, false)); // these three possibly modified faces will be recomputed properly
          }
        }
        else if(TargetMesh.FaceNormals.Count > TargetMesh.Faces.Count)
        {
          throw new Exception("Too many face normals in RebuildNormals");
        }

        foreach(int mfi in _modifiedFaces.Keys)
        {
          var fn = Utilities.FaceNormal(TargetMesh, mfi, false);
          TargetMesh.FaceNormals.SetFaceNormal(mfi, fn);
        }
      }
      // Vertex normals are recomputed for the whole result once any vertex was added.
      if(_modifiedVertices != null)
      {
        TargetMesh.Normals.ComputeNormals();
      }
    }

    /// <summary>
    /// For each flat-ended crack, both ends are bevel vertices with a single bevel edge and the
    /// crack edge has exactly two faces. A strip of quads is built between the two ends' profile
    /// rows, requested in the same face order so indices line up, as in BevelEdge.Process.
    /// </summary>
    private void AngulateFlatEndedCracks()
    {
      if(_flatEndedCrackEdges != null)
      {
        foreach(int fci in _flatEndedCrackEdges)
        {
          BevelEdge be;
          if(_bevelEdges.TryGetValue(fci, out be))
            throw new Exception("Bevel edge found for a flat ended crack");
          var fcTv = Mesh.TopologyEdges.GetTopologyVertices(fci);
          BevelVertex b0;
          if(!_bevelVertices.TryGetValue(fcTv[0], out b0))
            throw new Exception("Bevel vertex not found for a flat ended crack end");
          if(b0.ConnectedEdges.Count != 1)
            throw new Exception("Invalid bevel edge count for bevel vertex at flat ended crack end");
          BevelVertex b1;
          if(!_bevelVertices.TryGetValue(fcTv[1], out b1))
            throw new Exception("Bevel vertex not found for a flat ended crack end");
          if(b1.ConnectedEdges.Count != 1)
            throw new Exception("Invalid bevel edge count for bevel vertex at flat ended crack end");
          bool[] reverses;
          var fcEf = Mesh.TopologyEdges.GetConnectedFaces(fci, out reverses);
          if(fcEf.Length < 2)
            throw new Exception("Flat ended crack found on a naked edge");
          if(fcEf.Length > 2)
            throw new Exception("Flat ended crack found on a non-manifold edge");
          Point3d[] pfs0 = b0.NewEdgeVertexPoints(fcEf[0], fcEf[1]);
          Point3d[] pfs1 = b1.NewEdgeVertexPoints(fcEf[0], fcEf[1]);
          if(pfs0.Length == 0 || pfs0.Length != pfs1.Length)
            throw new Exception("Insufficient edge vertex point count for flat ended crack");

          List<int> vis0 = new List<int>();
          List<int> vis1 = new List<int>();
          for(int i = 0; i < pfs0.Length; i++)
          {
            int fi = i < pfs0.Length / 2 ? fcEf[0] : fcEf[1];
            //no cleanup but careful not to add or replace the vertices for an already moved vertex
            vis0.Add(AddNewVertex(fi, pfs0[i]));
            vis1.Add(AddNewVertex(fi, pfs1[i]));
          }

          // Faces next to either end's bevel edge; if one crack face is among them, each quad is
          // rooted to the other crack face so RebuildNgons merges it there.
          List<int> vertexFis = new List<int>();
          vertexFis.AddRange(Mesh.TopologyEdges.GetConnectedFaces(b0.ConnectedEdgeIndices[0]));
          vertexFis.AddRange(Mesh.TopologyEdges.GetConnectedFaces(b1.ConnectedEdgeIndices[0]));

          for(int i = 0; i < vis0.Count - 1; i++)
          {
            int a = vis0[i];
            int b = vis0[i + 1];
            int c = vis1[i + 1];
            int d = vis1[i];
            int replacedFi = i < pfs0.Length / 2 ? fcEf[0] : fcEf[1];

            if(vertexFis.Contains(fcEf[0])) replacedFi = fcEf[1];
            else if(vertexFis.Contains(fcEf[1])) replacedFi = fcEf[0];

            // The winding follows the reverse flag of the face whose half the quad belongs to,
            // with the second flag negated.
            if(i < pfs0.Length / 2 ? reverses[0] : !reverses[1])
              AddFace(a, b, c, d, new BevelFaceRoot(ComponentIndexType.MeshFace, replacedFi, null));
            else
              AddFace(d, c, b, a, new BevelFaceRoot(ComponentIndexType.MeshFace, replacedFi, null));
          }
        }
      }
    }
  }
}
