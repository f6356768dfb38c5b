using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;

namespace MeshUtilities
{
  /// <summary>
  /// A point on a wire path across a mesh. In use it is either a MeshVertexPoint on a topology
  /// vertex or a MeshEdgePoint on a topology edge; ConnectedFaces rejects any other type.
  /// </summary>
  class MeshWirePoint
  {
    /// <summary>
    /// Maps a face index to the vertex index assigned for that face. It is created on the first
    /// assignment.
    /// </summary>
    Dictionary<int, int> _newVertices;
    
    #region Public properties
    /// <summary>
    /// The location of the point on the mesh.
    /// </summary>
    public Point3d Point { get; set; }

    public int Index { get; set; }

    public bool IsIntermediate { get; set; }

    public MeshWirePoint()
    {
      IsIntermediate = false;
    }

    /// <summary>
    /// Returns the index of the new vertex assigned to the original mesh face.
    /// </summary>
    /// <param name="fi"></param>
    /// <returns></returns>
    public int NewVertexIndex(int fi)
    {
      if (_newVertices == null)
      {
        // -1 means no vertex has been assigned for face fi.
        return -1;
      }

      int value;
      if (_newVertices.TryGetValue(fi, out value))
      {
        return value;
      }

      return -1;
    }

    public void SetNewVertexIndex(int fi, int nvi)
    {
      // Each face can be assigned only once. Storing -1 as nvi would read back as unassigned.
      if (-1 != NewVertexIndex(fi))
      {
        throw new Exception("Attempt to set new vertex index twice for same face");
      }

      if (_newVertices == null)
      {
        _newVertices = new Dictionary<int, int>();
      }

      _newVertices.Add(fi, nvi);
    }
    #endregion

    /// <summary>
    /// Builds a plane through the start-to-end segment along the view direction, so points on it
    /// fall on the screen line through start and end.
    /// </summary>
    internal static bool CreateRoutePlane(Mesh mesh, MeshWirePoint start, 
      MeshWirePoint end, RhinoViewport viewport,
      out Plane routePlane)
    {
      if (viewport.IsParallelProjection)
      {
        // The plane comes out invalid when the segment is zero length or parallel to the camera
        // direction.
        var normal = Vector3d.CrossProduct(end.Point - start.Point, viewport.CameraDirection);
        normal.Unitize();
        routePlane = new Plane(start.Point, normal);
        return routePlane.IsValid;
      }

      if (viewport.IsPerspectiveProjection)
      {
        // For perspective views the plane passes through start, end and the camera. If the three
        // are collinear the fit fails and the plane is Unset.
        if (Plane.FitPlaneToPoints(
          new Point3d[] { end.Point, start.Point, viewport.CameraLocation },
          out routePlane) != PlaneFitResult.Success)
        {
          routePlane = Plane.Unset;
        }
        return routePlane.IsValid;
      }

      throw new NotImplementedException("MeshWirePoint.CreateRoutePlane not implemented for this projection");
    }

    internal static bool IsAdvancing(Mesh mesh, MeshWirePoint current, 
      MeshWirePoint end, MeshWirePoint candidate, RhinoViewport viewport)
    {
      // The current mesh point position, end point, and candidate 
      // advancing mesh position have all been projected onto the screen
      // at this point. On screen they appear as a triangle ABC. The vectors
      // AB and AC are in the same direction of the angle between AB and AC
      // is 0 degrees. Compute the dot product to determine if they're
      // the same direction.
      Point2d A = viewport.WorldToClient(current.Point);
      Point2d B = viewport.WorldToClient(end.Point);
      Point2d C = viewport.WorldToClient(candidate.Point);

      // Strictly positive means C lies within 90 degrees of the on-screen direction from A to B.
      // E.g. A(0,0), B(10,0), C(1,5) gives 10, which counts as advancing; a C at A's screen
      // position gives 0 and is rejected.
      if ((B - A) * (C - A) > 0)
      {
        return true;
      }

      return false;
    }

    internal static bool IsFrontFace(Mesh mesh, int fi, RhinoViewport viewport)
    {
      if (viewport.IsParallelProjection)
      {
        Vector3d faceNormal = Utilities.FaceNormal(mesh, fi, true);
        // A face counts as front only when its normal opposes the view direction; a face edge-on
        // to the view (product 0) counts as back.
        if (viewport.CameraDirection * faceNormal >= 0)
        {
          return false;
        }

        return true;
      }

      if (viewport.IsPerspectiveProjection)
      {
        Vector3d faceNormal = Utilities.FaceNormal(mesh, fi, true);
        // In perspective the view direction is taken per face, from the camera to the face centre.
        if ((mesh.Faces.GetFaceCenter(fi) - viewport.CameraLocation) * faceNormal >= 0)
        {
          return false;
        }

        return true;
      }

      throw new NotImplementedException("MeshWirePoint.IsFrontFace not implemented for this projection");
    }

    internal static int[] ConnectedFaces(Mesh mesh, MeshWirePoint mwp)
    {
      MeshVertexPoint vp = mwp as MeshVertexPoint;
      if (vp != null)
      {
        return mesh.TopologyVertices.ConnectedFaces(vp.TopVertexIndex);
      }

      MeshEdgePoint ep = mwp as MeshEdgePoint;
      if (ep != null)
      {
        return mesh.TopologyEdges.GetConnectedFaces(ep.EdgeIndex);
      }

      throw new ArgumentException("Unsupported mesh wire point type");
    }

    /// <summary>
    /// Every pair of equal entries is added, so a face repeated in either list appears more than
    /// once.
    /// </summary>
    internal static int[] CommonFaceIndices(Mesh mesh, MeshWirePoint a, MeshWirePoint b)
    {
      List<int> commonFaceIndex = new List<int>();
      int[] connectedFacesA = ConnectedFaces(mesh, a);
      int[] connectedFacesB = ConnectedFaces(mesh, b);
      if (connectedFacesA != null && connectedFacesB != null)
      {
        foreach (int fi in connectedFacesA)
        {
          foreach (int bfi in connectedFacesB)
          {
            if (fi == bfi)
            {
              commonFaceIndex.Add(fi);
            }
          }
        }
      }

      return commonFaceIndex.ToArray();
    }

    /// <summary>
    /// Walks from start toward end across front faces, one step per pass. Each step adds a vertex
    /// on the route plane or a route-plane crossing of an edge, provided it advances on screen. The
    /// output holds only these intermediate points, not start or end. Returns true only when the
    /// walk reaches a face shared with end.
    /// </summary>
    internal static bool Fill(Mesh mesh, MeshWirePoint start, 
      MeshWirePoint end, RhinoViewport viewport,
      out List<MeshWirePoint> meshEdgePoints)
    {
      meshEdgePoints = new List<MeshWirePoint>();
      MeshWirePoint current = start;

      Plane routePlane;
      // The return value is not checked here. An invalid plane ends the walk only when a step is
      // needed.
      CreateRoutePlane(mesh, start, end, viewport, out routePlane);
      for (;;)
      {
        // find the common faces of this mesh wire point and the end point.
        // If they share a face then we are at the end of the fill and
        // the fill terminates on the route plane
        int[] commonFaces = MeshWirePoint.CommonFaceIndices(mesh, current, end);
        // When both ends are vertex points, any shared face ends the walk.
        if (commonFaces.Length > 0 && current is MeshVertexPoint && end is MeshVertexPoint)
        {
          // if they share one or more vertices then we can terminate
          return true;
        }
        else if(commonFaces.Length == 1)
        {
          // if there is exactly 1 common face then we can terminate
          //
          // HOWEVER the algorithm here is currently pretty stupid since
          // it only fills a single face at a time which does not provide
          // for many possibilities for the end result
          return true;
        }
        else if(commonFaces.Length == 0)
        {
          if(!routePlane.IsValid)
            return false;

          bool vertexFound = false;
          // find the first visible face
          foreach (int fi in MeshWirePoint.ConnectedFaces(mesh, current))
          {
            if (MeshWirePoint.IsFrontFace(mesh, fi, viewport))
            {
              // get the vertices of the face
              foreach (int fvi in mesh.Faces.GetTopologicalVertices(fi))
              {
                // ignore topological vertices already on the mesh polyline
                MeshVertexPoint vp = current as MeshVertexPoint;
                if (vp == null || vp.TopVertexIndex != fvi)
                {
                  if(meshEdgePoints.Find(x =>
                    {
                      MeshVertexPoint mvp = x as MeshVertexPoint;
                      return (mvp != null) && (mvp.TopVertexIndex == fvi);
                    }) == null)
                  {
                    Point3d pt = Utilities.TopVertexPoint(mesh, fvi);
                    // Absolute tolerance in model units.
                    if (Math.Abs(routePlane.DistanceTo(pt)) < 1e-5)
                    {
                      MeshVertexPoint cvp = new MeshVertexPoint() { Point = pt, TopVertexIndex = fvi };
                      if (IsAdvancing(mesh, current, end, cvp, viewport))
                      {
                        current = cvp;
                        current.IsIntermediate = true;
                        meshEdgePoints.Add(current);
                        vertexFound = true;
                      }
                    }
                    // Only the first advancing vertex is taken per step.
                    if (vertexFound)
                      break;
                  }
                }
              }
            }
            if (vertexFound)
              break;
          }
          
          // if we've not added a vertex from a mesh then look for edges that intersect 
          if (!vertexFound)
          {
            bool edgeFound = false;
            // find the first visible face
            foreach (int fi in MeshWirePoint.ConnectedFaces(mesh, current))
            {
              if (MeshWirePoint.IsFrontFace(mesh, fi, viewport))
              {
                // get the edges of the face
                foreach (int fei in mesh.TopologyEdges.GetEdgesForFace(fi))
                {
                  // ignore edges already on the mesh polyline
                  MeshEdgePoint ep = current as MeshEdgePoint;
                  if (ep == null || ep.EdgeIndex != fei)
                  {
                    if(meshEdgePoints.Find(x =>
                      {
                        MeshEdgePoint mep = x as MeshEdgePoint;
                        return (mep != null) && mep.EdgeIndex == fei;
                      }) == null)
                    {
                      IndexPair tvs = mesh.TopologyEdges.GetTopologyVertices(fei);
                      MeshVertexPoint vp = current as MeshVertexPoint;
                      // Edges touching the current vertex are skipped, since they meet the plane
                      // at that vertex.
                      if (vp == null || (tvs[0] != vp.TopVertexIndex && tvs[1] != vp.TopVertexIndex))
                      {
                        double t;
                        Line L = mesh.TopologyEdges.EdgeLine(fei);
                        if (L.IsValid && Rhino.Geometry.Intersect.Intersection.LinePlane(L, routePlane, out t))
                        {
                          // The open interval leaves out edge ends; vertices on the plane are
                          // handled by the vertex pass.
                          if (t > 0 && t < 1)
                          {
                            Point3d intx = L.PointAt(t);
                            MeshEdgePoint cep = new MeshEdgePoint() { Point = intx, EdgeIndex = fei };
                            if (IsAdvancing(mesh, current, end, cep, viewport))
                            {
                              current = cep;
                              current.IsIntermediate = true;
                              meshEdgePoints.Add(current);
                              edgeFound = true;
                            }
                          }
                        }
                        if (edgeFound)
                          break;
                      }
                    }
                  }
                }
              }
              if (edgeFound)
                break;
            }

            // No vertex or edge advances, so the walk fails.
            if (!edgeFound)
            {
              break;
            }
          }
        }
        else
        {
          // Two or more shared faces without both ends being vertices is not handled, and the walk
          // fails.
          return false;
        }
      }

      return false;
    }
  }

  class MeshEdgePoint : MeshWirePoint
  {
    public int EdgeIndex { get; set; }
  }

  class MeshVertexPoint : MeshWirePoint
  {
    public int TopVertexIndex { get; set; }
  }

  class InsertPointGetPoint : GetMeshEdgePoint
  {
    public InsertPointGetPoint()
    {
      Points = new List<MeshWirePoint>();
    }

    public List<MeshWirePoint> Points { get; set; }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      // draw dynamic chalk
      foreach (var point in Points)
      {
        e.Display.DrawPoint(point.Point, System.Drawing.Color.AliceBlue);
      }

      // draw polyline
      for (int i = 0; i < Points.Count - 1; i++)
      {
        // Consecutive points are joined in list order, so n points draw n-1 segments.
        e.Display.DrawLine(new Line(Points[i].Point, Points[i + 1].Point), System.Drawing.Color.AliceBlue);
      }

      base.OnDynamicDraw(e);
    }

    public MeshWirePoint ClosestMeshWirePoint
    {
      get
      {
        // Throws below unless a closest mesh and a valid closest edge index are set.
        if (ClosestPoint.IsValid && null != ClosestMeshObject)
        {
          Mesh mesh = ClosestMeshObject.MeshGeometry;
          if ((null != mesh) && ClosestEdgeIndex >= 0 && ClosestEdgeIndex < mesh.TopologyEdges.Count)
          {
            IndexPair ip = mesh.TopologyEdges.GetTopologyVertices(ClosestEdgeIndex);
            Point3d[] pts = new Point3d[] {
              Utilities.TopVertexPoint(mesh, ip[0]),
              Utilities.TopVertexPoint(mesh, ip[1]) };

            for (int i = 0; i < 2; i++)
            {
              // Within 1e-4 of an edge end, the point snaps to that topology vertex; otherwise it
              // stays on the edge.
              if (pts[i].DistanceTo(ClosestPoint) < 1e-4)
              {
                return new MeshVertexPoint() { Point = pts[i], TopVertexIndex = ip[i] };
              }
            }

            return new MeshEdgePoint() { Point = ClosestPoint, EdgeIndex = ClosestEdgeIndex };
          }
        }

        throw new Exception("InsertPointGetPoint.ClosestMeshWirePoint called in invalid state");
      }
    }
  }
}
