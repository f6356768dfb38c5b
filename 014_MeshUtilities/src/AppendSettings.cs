using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using RhinoMath = Rhino.RhinoMath;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Drawing;
using Rhino.Geometry.Intersect;

namespace MeshUtilities
{
  /// <summary>
  /// A single lazily created static instance holds these values, so they carry over between runs of
  /// the command. The defaults are quad polygons, edge mode off, edge mode reset on and a weld
  /// angle of 180 degrees.
  /// </summary>
  class AppendCommandSettings
  {
    private static AppendCommandSettings _instance;
    private bool _chain_mode_enabled;
    private AppendPolygonType _polygon_type = AppendPolygonType.Quad;
    private bool _edge_mode_enabled;
    private bool _edge_mode_reset = true;
    private double _weld_angle = 180;

    private AppendCommandSettings()
    {
    }

    public static AppendCommandSettings Instance
    {
      get
      {
        if (_instance == null) {
          _instance = new AppendCommandSettings();
        }
        return _instance;
      }
    }

    public AppendPolygonType PolygonType
    {
      get { return _polygon_type; }
      set { _polygon_type = value; }
    }

    public bool ChainModeEnabled
    {
      get { return _chain_mode_enabled; }
      set { _chain_mode_enabled = value; }
    }

    public bool EdgeModeEnabled
    {
      get { return _edge_mode_enabled; }
      set { _edge_mode_enabled = value; }
    }

    public bool EdgeModeReset
    {
      get { return _edge_mode_reset; }
      set { _edge_mode_reset = value; }
    }

    public double WeldAngleDeg
    {
      get { return _weld_angle; }
      set { _weld_angle = value; }
    }
  }

  class AppendEvent
  {
    public AppendEventType Type { get; set; }
    public AppendMode Mode { get; set; }
  }

  class PickedPoint
  {
    public Point3d _point;
    public Vector3d _normal;
    public ObjRef _objRef;
  }

  class AddedPoint
  {
    public AppendMode _mode;
    public PickedPoint _input;

    public int _vi;
    public int _fi;
    public int _ngi;
  }

  class QuadEndHelper
  {
    private Point3d _pt0;
    private Point3d _pt1;

    public QuadEndHelper(Point3d pt0, Point3d pt1)
    {
      _pt0 = pt0;
      _pt1 = pt1;
    }

    /// <summary>
    /// Returns whether the last two selected points will produce
    /// a quad that has a flipped first corner
    /// </summary>
    /// <param name="pt2">point 2 on outer edge</param>
    /// <param name="pt3">point 3 on outer edge</param>
    /// <returns></returns>
    public bool NeedsFlip(Point3d pt2, Point3d pt3)
    {
      // v0 is the turn at corner pt1 and v1 the turn at corner pt3. A quad that does not cross
      // itself turns the same way at both corners, so these two normals point the same way.
      Vector3d v0 = Vector3d.CrossProduct(_pt1 - _pt0, pt2 - _pt1);
      Vector3d v1 = Vector3d.CrossProduct(pt3 - pt2, _pt0 - pt3);

      double dot = v0 * v1;
      // A negative dot means the corners turn opposite ways, so the order pt0, pt1, pt2, pt3
      // crosses itself. Example: (0,0,0), (1,0,0), (0,1,0), (1,1,0) gives v0 = (0,0,1) and v1 =
      // (0,0,-1), dot -1, so a flip is reported. A zero dot from a collinear corner counts as no
      // flip.
      if (dot < 0) {
        return true;
      }
      return false;
    }
  }

  class AppendNgonHelper
  {
    // polyline with xyz points - for now there are no snapping
    // points, all points are added
    private List<Point3d> _points;

    public AppendNgonHelper(IEnumerable<Point3d> points)
    {
      _points = new List<Point3d>(points);
    }

    public AppendNgonHelper(IEnumerable<Point3d> firstPoints, Point3d lastPt)
    {
      _points = new List<Point3d>(firstPoints);
      _points.Add(lastPt);
    }

    /// <summary>
    /// _points[0] is read before any check, so an empty list throws.
    /// </summary>
    public bool NeedsFlip()
    {
      Polyline poly = new Polyline();
      poly.AddRange(_points);
      // close the polyline for the flip check
      poly.Add(_points[0]);
      // Zero-length segments are removed, so repeated consecutive picks collapse before the test.
      // If the result is invalid or open, no flip is reported.
      poly.DeleteShortSegments(0.0);
      if (!poly.IsValid || !poly.IsClosed) {
        return false;
      }

      // If collapsing duplicates shifted the first two points, the tested corner would no longer
      // match the picked order, so no flip is reported.
      if (poly[0] != _points[0]) {
        return false;
      }

      if (poly[1] != _points[1]) {
        return false;
      }

      QuadEndHelper helper = new QuadEndHelper(poly[0], poly[1]);
      // check against the last 2 points, prior to the closing points
      return helper.NeedsFlip(poly[2], poly[poly.Count - 2]);
    }
  }

  class AppendConduit : DisplayConduit
  {
    public AppendConduit(Mesh mesh, List<PickedPoint> pickedPoints)
    {
      Mesh = mesh;
      PickedPoints = pickedPoints;
      CurrentPoint = Point3d.Unset;
      CurrentLine = Line.Unset;
    }

    public Point3d CurrentPoint { get; set; }
    public Line CurrentLine { get; set; }
    public Mesh Mesh { get; set; }
    private List<PickedPoint> PickedPoints { get; set; }

    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
      // The mesh and every picked point are included so the preview is not clipped. The cursor
      // point is not included.
      e.BoundingBox.Union(Mesh.GetBoundingBox(false));
      foreach (var point in PickedPoints) {
        e.BoundingBox.Union(point._point);
      }
      base.CalculateBoundingBox(e);
    }

    protected override void DrawOverlay(DrawEventArgs e)
    {
      var mesh_color = Color.Black;
      var preview_color = Color.White;
      var line_color = Color.LightYellow;

      foreach (var face in Mesh.Faces) {
        e.Display.DrawMeshWires(Mesh, mesh_color);
      }

      if (PickedPoints.Count == 1) {
        e.Display.DrawLine(PickedPoints[0]._point, CurrentPoint, preview_color);
      } else if (PickedPoints.Count > 1) {
        e.Display.DrawLine(PickedPoints[0]._point, PickedPoints[1]._point, preview_color);

        if (CurrentPoint.IsValid) {
          // an edge mode 3-point optional quad must always draw the diagonal between two of the edge points
          if (PickedPoints.Count == 2) {
            e.Display.DrawLine(CurrentPoint, PickedPoints[0]._point, preview_color);
            e.Display.DrawLine(CurrentPoint, PickedPoints[1]._point, preview_color);
          } else {
            bool need_flip = false;
            // The flip test runs only in edge mode or for quads. Other polygon types are always
            // drawn in pick order.
            if (AppendCommandSettings.Instance.EdgeModeEnabled || AppendCommandSettings.Instance.PolygonType == AppendPolygonType.Quad) {
              // need a list of points - in the proper order, for flip test below.
              // for this helper, the points are purely xyz coordinates
              var ngon = new AppendNgonHelper(PickedPoints.ConvertAll(p => p._point), CurrentPoint);
              need_flip = ngon.NeedsFlip();
            }

            // A flip swaps the first two picks. The outline then runs p1, p0, p2, ..., last pick,
            // cursor and back to p1, which undoes the crossing the test found.
            if (need_flip) {
              e.Display.DrawLine(PickedPoints[1]._point, PickedPoints[0]._point, preview_color);
              e.Display.DrawLine(PickedPoints[0]._point, PickedPoints[2]._point, preview_color);

              for (int i = 2; i < PickedPoints.Count - 1; i++) {
                e.Display.DrawLine(PickedPoints[i]._point, PickedPoints[i + 1]._point, preview_color);
              }

              e.Display.DrawLine(PickedPoints[PickedPoints.Count - 1]._point, CurrentPoint, preview_color);
              e.Display.DrawLine(CurrentPoint, PickedPoints[1]._point, preview_color);
            } else {
              for (int i = 0; i < PickedPoints.Count - 1; i++) {
                e.Display.DrawLine(PickedPoints[i]._point, PickedPoints[i + 1]._point, preview_color);
              }

              e.Display.DrawLine(PickedPoints[PickedPoints.Count - 1]._point, CurrentPoint, preview_color);
              e.Display.DrawLine(CurrentPoint, PickedPoints[0]._point, preview_color);
            }
          }
        }
      }

      // An edge snap draws the edge; otherwise the cursor point is marked.
      if (CurrentLine.IsValid) {
        e.Display.DrawLine(CurrentLine, line_color);
      } else {
        e.Display.DrawActivePoint(CurrentPoint);
      }

      base.DrawOverlay(e);
    }
  }

  class AppendGetPoint : GetPoint
  {
    private RhinoDoc _doc;

    public AppendGetPoint(RhinoDoc doc)
    {
      _doc = doc;
      Conduit = null;
      EdgeMode = false;
      ChainMode = false;

      EdgeLine = Line.Unset;
      EdgeObjRef = null;
      ReTopoPoint = Point3d.Unset;
      RetopoNormal = Vector3d.Unset;
      ReTopoObjRef = null;
      IsSnap = false;
      SnapPointToObjectMap = null;
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    public AppendConduit Conduit { get; set; }
    public bool EdgeMode { get; set; }
    public bool ChainMode { get; set; }
    public Line EdgeLine { get; private set; }
    public ObjRef EdgeObjRef { get; private set; }
    public Point3d ReTopoPoint { get; set; }
    public Vector3d RetopoNormal { get; private set; }
    public ObjRef ReTopoObjRef { get; set; }
    public bool IsSnap { get; set; }
    /// <summary>
    /// Used to match snap points with their owner mesh, which is then accounted for in the polygon vertex index for append.
    /// </summary>
    public Dictionary<Point3d, ObjRef> SnapPointToObjectMap { get; set; }


    private bool FindClosestEdge(Mesh mesh, Line frustumLine, out Line closestLine, ref double closestLineDistance, out int edgeIndex)
    {
      edgeIndex = -1;
      closestLine = Line.Unset;

      // boundary edge segments will have a single face that connects to it
      int edge_count = mesh.TopologyEdges.Count;
      for (int ei = 0; ei < edge_count; ei++) {
        int[] connected_faces = mesh.TopologyEdges.GetConnectedFaces(ei);
        // Only edges with at most one connected face are tested, so interior edges never snap.
        if (connected_faces.Length > 1) {
          continue;
        }

        var topology_line = mesh.TopologyEdges.EdgeLine(ei);
        double line_param;
        double frustum_param;
        // Both lines are treated as finite segments with zero tolerance. The closest approach must
        // lie within the mesh edge and the frustum line.
        if (Intersection.LineLine(topology_line, frustumLine, out line_param, out frustum_param, 0, true)) {
          var line_pt = topology_line.PointAt(line_param);
          var frustum_pt = frustumLine.PointAt(frustum_param);
          var dist = line_pt.DistanceTo(frustum_pt);
          // closestLineDistance is passed by reference and shared across calls. A later mesh wins
          // only with a strictly closer edge.
          if (dist < closestLineDistance) {
            closestLineDistance = dist;
            closestLine = topology_line;
            edgeIndex = ei;
          }
        }
      }

      // closestLine is reset at the top of each call. This returns true only when this mesh beat
      // the distance passed in.
      return closestLine.IsValid;
    }

    /// <summary>
    /// Returns the objects of the given type whose bounding box meets the bounding box of the line.
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="objectIds"></param>
    /// <param name="line"></param>
    /// <param name="filter"></param>
    /// <returns></returns>
    internal static List<RhinoObject> IntersectDocLine(RhinoDoc doc, List<Guid> objectIds, Line line, ObjectType filter)
    {
      var interior_objs = new List<RhinoObject>();
      // This is only a bounding-box test, so listed objects may still miss the line. Null
      // objectIds means every object of the given type.
      foreach (var rhinoObject in doc.Objects.FindByObjectType(filter)) {
        if (objectIds != null && !objectIds.Contains(rhinoObject.Id)) {
          continue;
        }
        if (rhinoObject.Geometry == null) {
          continue;
        }
        if (BoundingBox.Intersection(rhinoObject.Geometry.GetBoundingBox(false), line.BoundingBox).IsValid) {
          interior_objs.Add(rhinoObject);
        }
      }
      return interior_objs;
    }

    public static IntersectionEvent FindMatchingIntersectionEvent(CurveIntersections intersectionEvents, Point3d point)
    {
      foreach (var e in intersectionEvents) {
        // Returns the first event whose PointA lies within 1e-6 of the point, or null when none
        // does.
        if (e.PointA.EpsilonEquals(point, 1e-6)) {
          return e;
        }
      }
      return null;
    }

    public static bool CalculateGeometryIntersectionPoint(RhinoDoc doc, List<Guid> objectIds, System.Drawing.Point window_pt, RhinoViewport viewport,
      out ObjRef isect_obj_ref, out Point3d isect_pt, out Vector3d isect_n)
    {
      isect_obj_ref = null;
      isect_pt = Point3d.Unset;
      isect_n = Vector3d.Unset;

      Line frustumLine;
      // Returns false when the window point gives no view ray, with the outputs left Unset and
      // null.
      if (!viewport.GetFrustumLine(window_pt.X, window_pt.Y, out frustumLine)) {
        return false;
      }

      RhinoObject[] entities = null;
      entities = IntersectDocLine(doc, objectIds, frustumLine,
        ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD).ToArray();

      var intersection_points = new List<Point3d>();
      var intersection_normals = new List<Vector3d>();
      var intersection_objs = new List<RhinoObject>();

      foreach (var rhinoObject in entities) {
        if (objectIds != null && !objectIds.Contains(rhinoObject.Id)) {
          continue;
        }
        var surfaceObject = rhinoObject as SurfaceObject;
        if (surfaceObject != null && surfaceObject.SurfaceGeometry != null) {
          var ccx = Intersection.CurveSurface(new LineCurve(frustumLine), surfaceObject.SurfaceGeometry, 0, 0);
          foreach (var e in ccx) {
            // only interested in point events
            if (!e.IsPoint) {
              continue;
            }
            intersection_points.Add(e.PointA);
            double u, v;
            e.SurfacePointParameter(out u, out v);
            intersection_normals.Add(surfaceObject.SurfaceGeometry.NormalAt(u, v));
            intersection_objs.Add(rhinoObject);
          }
        } else {
          var brepObject = rhinoObject as BrepObject;
          if (brepObject != null && brepObject.BrepGeometry != null) {
            var crv = new LineCurve(frustumLine);
            foreach (var face in brepObject.BrepGeometry.Faces) {
              Curve[] overlap;
              Point3d[] pts;
              // CurveBrepFace gives points that respect the face trims. CurveSurface on the
              // untrimmed surface supplies the uv needed for the normal. Points with no event
              // within 1e-6 are dropped.
              if (Intersection.CurveBrepFace(crv, face, 0, out overlap, out pts)) {
                var ccx = Intersection.CurveSurface(crv, face.UnderlyingSurface(), 0, 0);
                foreach (var pt in pts) {
                  var e = FindMatchingIntersectionEvent(ccx, pt);
                  if (e == null) {
                    continue;
                  }
                  intersection_points.Add(pt);
                  double u, v;
                  e.SurfacePointParameter(out u, out v);
                  intersection_normals.Add(face.NormalAt(u, v));
                  intersection_objs.Add(rhinoObject);
                }
              }
            }
          } else {
            var meshObject = rhinoObject as MeshObject;
            if (meshObject != null && meshObject.MeshGeometry != null) {
              int[] faceIndices;
              Point3d[] intersections = Intersection.MeshLine(meshObject.MeshGeometry, frustumLine, out faceIndices);
              for (int i = 0; i < intersections.Length; ++i) {
                Point3d pt = intersections[i];
                intersection_points.Add(pt);
                // The normal comes from the face index that MeshLine returns alongside each point.
                intersection_normals.Add(Utilities.FaceNormal(meshObject.MeshGeometry, faceIndices[i], true));
                intersection_objs.Add(rhinoObject);
              }
            }
          }
        }
      }

      if (intersection_points.Count > 0) {
        double closest_distance = double.MaxValue;
        Point3d closest_point = Point3d.Unset;
        Vector3d closest_normal = Vector3d.Unset;
        RhinoObject closest_object = null;
        for (int i = 0; i < intersection_points.Count; i++) {
          var point = intersection_points[i];
          // Squared distance keeps the same order as true distance without a square root. On a tie
          // the earlier hit is kept.
          var distance = viewport.CameraLocation.DistanceToSquared(point);
          if (distance < closest_distance) {
            closest_distance = distance;
            closest_point = point;
            closest_normal = intersection_normals[i];
            closest_object = intersection_objs[i];
          }
        }
        isect_obj_ref = new ObjRef(closest_object);
        isect_pt = closest_point;
        isect_n = closest_normal;
      }
      return intersection_points.Count > 0;
    }

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      // These are cleared on every move so that a hit from an earlier cursor position never
      // carries over to the next pick.
      ReTopoObjRef = null;
      ReTopoPoint = Point3d.Unset;
      RetopoNormal = Vector3d.Unset;
      IsSnap = false;

      if (Conduit != null) {
        // mouse move in edge mode will show the edge topology
        Conduit.CurrentPoint = e.Point;
        Conduit.CurrentLine = Line.Unset;
        EdgeLine = Line.Unset;
        if (EdgeMode) {
          Line frustum_line;
          e.Viewport.GetFrustumLine(e.WindowPoint.X, e.WindowPoint.Y, out frustum_line);

          // The crossing window is 20 by 20 pixels, centred on the cursor.
          var screenStart = new Point2d(e.WindowPoint.X, e.WindowPoint.Y);
          var screenEnd = new Point2d(screenStart - new Point2d(10, 10));
          var screenEnd2 = new Point2d(screenStart + new Point2d(10, 10));

          // order is important - do existing mesh objects first
          var reTopoMesheSelection = _doc.Objects.FindByCrossingWindowRegion(e.Viewport, screenEnd, screenEnd2, true,
            ObjectType.Mesh);
          // One running distance is shared by every existing mesh and then the working mesh, so
          // the closest boundary edge overall wins.
          double closestLineDistance = double.MaxValue;
          foreach (var rhinoMesh in reTopoMesheSelection) {
            var meshObj = rhinoMesh as MeshObject;
            if (meshObj != null) {
              // ignore the working mesh being used for the suggest retopo mesh being generated
              if (!RetopoSettings.Instance.RetopoSnapEnabled ||
                  (RetopoSettings.Instance.RetopoObjectIds.Count == 0) ||
                  !RetopoSettings.Instance.RetopoObjectIds.Contains(meshObj.Id)) {
                Line edgeLine;
                int edgeIndex;
                if (meshObj.MeshGeometry != null) {
                  if (FindClosestEdge(meshObj.MeshGeometry, frustum_line, out edgeLine, ref closestLineDistance, out edgeIndex)) {
                    Conduit.CurrentLine = edgeLine;
                    EdgeLine = edgeLine;
                    EdgeObjRef = new ObjRef(rhinoMesh);
                    EdgeObjRef.SetSelectionComponent(new ComponentIndex(ComponentIndexType.MeshTopologyEdge, edgeIndex));
                    IsSnap = true;
                  }
                }
              }
            }
          }

          // now do the new mesh being used for the eventual retopo mesh output
          Line Line;
          int Index;
          // The working mesh is tested last with the same running distance. It replaces an
          // existing-mesh edge only when strictly closer.
          if (FindClosestEdge(Conduit.Mesh, frustum_line, out Line, ref closestLineDistance, out Index)) {
            Conduit.CurrentLine = Line;
            EdgeLine = Line;

            // important: empty out the obj ref because when snapping occurs it is possible for a user
            // to snap first to an existing mesh topology near a new boundary point... wait a millisecond
            // or two then snap right back to the working retopo mesh to continue a chain. if the obj ref
            // was still set that means the retopo mesh would still be deleted...
            EdgeObjRef = null;
          }
        } else {
          var pointOnObject = PointOnObject();
          // When Rhino gives no object snap, the view ray is intersected with the retopo objects
          // instead, and the hit becomes the previewed point.
          if (pointOnObject == null) {
            if (RetopoSettings.Instance.RetopoSnapEnabled) {
              List<Guid> objectIds = RetopoSettings.Instance.RetopoObjectIds.Count > 0
                ? RetopoSettings.Instance.RetopoObjectIds
                : null; // null == ignore geometry filtering
              ObjRef or;
              Point3d pt2;
              Vector3d v2;
              if (CalculateGeometryIntersectionPoint(_doc, objectIds, e.WindowPoint, e.Viewport, out or, out pt2,
                out v2)) {
                ReTopoObjRef = or;
                ReTopoPoint = pt2;
                RetopoNormal = v2;
                Conduit.CurrentPoint = pt2;
              }
            }
          } else {
            IsSnap = true;
          }
        }
      }

      base.OnMouseMove(e);
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
    }
  }
}
