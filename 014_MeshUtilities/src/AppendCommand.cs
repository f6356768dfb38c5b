/*
 * Lets the user draw new mesh faces point by point as triangles, quads or n-gons, and then merges
 * them into chosen meshes. RunCommand loops on a custom point getter. Each pass rebuilds the
 * options and snapping, reads one input, and adds picks to MyPickedPoints until a polygon is
 * complete. The polygon's vertices then go into MyAppendMesh, and addedPoints records them with
 * their face or ngon index so Undo can take the polygon back out. The conduit holds the same mesh
 * and picked-point list to draw progress. On finish the new faces are oriented, combined with the
 * chosen meshes, welded and added to the document, and the chosen meshes are deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;

namespace MeshUtilities
{
  /// <summary>
  /// Rhino command that drives the interactive append loop. It keeps no state between runs apart
  /// from the AppendCommandSettings and RetopoSettings singletons it reads and writes.
  /// </summary>
  public class AppendCommand : Rhino.Commands.Command
  {
    public AppendCommand()
    {
    }

    public override string EnglishName
    {
      // The command name is the plug-in's shared prefix followed by "Append".
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "Append"; }
    }

    /// <summary>
    /// Does a linear scan with exact Point3d equality, so only identical coordinates match, such as
    /// a snap onto an already picked point. RunCommand uses a match to refuse a duplicate vertex,
    /// or to close an n-gon once three or more points exist.
    /// </summary>
    private bool HasPoint(Point3d pt, List<PickedPoint> points)
    {
      foreach (PickedPoint p in points)
      {
        if (p._point == pt)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Prompts for meshes and fills the caller's list in place. If objects are picked, the list is
    /// replaced with only the refs whose object is a MeshObject and Success is returned. Enter
    /// clears the list and also returns Success, which means there are no targets. Cancel returns
    /// Cancel and leaves the list unchanged, and any other result returns Failure.
    /// </summary>
    private Rhino.Commands.Result GetMeshesToAppendTo(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode, ref List<Rhino.DocObjects.ObjRef> meshObjRefs)
    {
      using (GetObject go = new GetObject())
      {
        go.SetCommandPrompt("Select meshes to append to");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
        go.AcceptNothing(true);
        // A maximum of zero means any number of meshes may be picked, and AcceptNothing lets Enter
        // choose none.
        Rhino.Input.GetResult goResult = go.GetMultiple(0, 0);
        if (goResult == Rhino.Input.GetResult.Object)
        {
          meshObjRefs.Clear();
          foreach (Rhino.DocObjects.ObjRef goRef in go.Objects())
          {
            if (goRef.Object() is Rhino.DocObjects.MeshObject)
            {
              meshObjRefs.Add(goRef);
            }
          }
          return Rhino.Commands.Result.Success;
        }
        else if (goResult == Rhino.Input.GetResult.Cancel)
        {
          return Rhino.Commands.Result.Cancel;
        }
        else if (goResult == Rhino.Input.GetResult.Nothing)
        {
          meshObjRefs.Clear();
          return Rhino.Commands.Result.Success;
        }
      }
      return Rhino.Commands.Result.Failure;
    }

    /// <summary>
    /// Returns Cancel at once if the license check fails. Otherwise it runs the pick loop until
    /// Cancel or a finishing input, and returns Success in both cases. Only a finished run writes a
    /// mesh to the document.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      if (!ELBETOLicenseCheck.CheckLicense())
      {
        return Rhino.Commands.Result.Cancel;
      }

      // If there are selected mesh to append to, this list will contain them
      List<Rhino.DocObjects.ObjRef> appendObjectRefs = new List<Rhino.DocObjects.ObjRef>();
      // If there are selected meshes to append to, this list will contain their meshes
      List<Rhino.Geometry.Mesh> appendMeshes = new List<Rhino.Geometry.Mesh>();
      // If there are selected meshes to append to, this list will contain their naked points
      List<Point3d> appendNakedPoints = new List<Point3d>();

      // The underlying mesh we're customizing
      Rhino.Geometry.Mesh MyAppendMesh = new Rhino.Geometry.Mesh();

      // Points of the polygon in progress, in pick order. This list is cleared after each polygon
      // is committed, on Undo, and when the edge, chain or polygon-type options change.
      List<PickedPoint> MyPickedPoints = new List<PickedPoint>();

      // Every vertex committed to MyAppendMesh, in order. Each entry holds its mesh vertex index
      // and either a face index (_fi) or an ngon index (_ngi). Undo removes trailing entries that
      // share the same index.
      List<AddedPoint> addedPoints = new List<AddedPoint>();

      List<AppendEvent> events = new List<AppendEvent>();

      // Custom conduit used to draw the mesh and cursor
      AppendConduit MyConduit = new AppendConduit(MyAppendMesh, MyPickedPoints);
      // The conduit keeps references to MyAppendMesh and MyPickedPoints, so changes made to them
      // in the loop show up on redraw. When Undo replaces the mesh, the conduit's Mesh property
      // must be reassigned.
      MyConduit.Enabled = true;

      // With the reset setting on, every launch starts with FromEdge turned off, whatever it was
      // last time.
      if (AppendCommandSettings.Instance.EdgeModeReset)
      {
        AppendCommandSettings.Instance.EdgeModeEnabled = false;
      }

      // Option list of strings that we currently use when polygon
      // type option is changing
      const string PolygonTriangleOption = "Triangle";
      const string PolygonQuadOption = "Quad";
      const string PolygonNgonOption = "Ngon";

      // The list order must match the numeric values of AppendPolygonType. The current type is
      // cast to int as the selected index, and the chosen index is cast back to the enum when the
      // option changes.
      List<string> PolygonOptionsList = new List<string>();
      PolygonOptionsList.Add(PolygonTriangleOption);
      PolygonOptionsList.Add(PolygonQuadOption);
      PolygonOptionsList.Add(PolygonNgonOption);

      // appendObjectRefs = objects to append to
      // MyPickedPoints = picked points
      // MyAppendMesh = mesh being appended

      // Whether EdgeMode is currently operating
      var EdgeModeToggle = new OptionToggle(AppendCommandSettings.Instance.EdgeModeEnabled, "No", "Yes");
      // Whether EdgeMode is a chain of quads
      var ChainModeToggle = new OptionToggle(AppendCommandSettings.Instance.ChainModeEnabled, "No", "Yes");
      // Whether the user desires the mode to reset each time the command 
      // is launched
      var EdgeModeResetToggle = new OptionToggle(AppendCommandSettings.Instance.EdgeModeReset, "No", "Yes");
      // Weld angle option
      var WeldAngleOption = new OptionDouble(AppendCommandSettings.Instance.WeldAngleDeg, 0.0, 180.0);

      var RetopoSnapEnabled = new OptionToggle(RetopoSettings.Instance.RetopoSnapEnabled, "Off", "On");
      var RetopoOffset = new OptionDouble(RetopoSettings.Instance.RetopoOffset);

      using (AppendGetPoint pointGetter = new AppendGetPoint(doc))
      {
        pointGetter.Conduit = MyConduit;

        bool finishCommand = false;
        bool abortCommand = false;
        // Each pass takes one input. Cancel sets abortCommand, and a non-point, non-option,
        // non-undo result such as Enter with fewer than three picked points sets finishCommand.
        while (!finishCommand && !abortCommand)
        {
          // The options are rebuilt every pass because which ones appear depends on the current
          // toggles. Indices of options that are not shown stay -1, so they can never match
          // OptionIndex().
          pointGetter.ClearCommandOptions();

          int selectMeshesToAppendOptionIndex = -1;
          if (appendObjectRefs.Count == 0)
          {
            selectMeshesToAppendOptionIndex = pointGetter.AddOption("SelectMeshesToAppendTo");
          }

          int polygonTypeOptionIndex = pointGetter.AddOptionList(
            "PolygonType",
            PolygonOptionsList,
            (int)AppendCommandSettings.Instance.PolygonType);

          int edgeModeOptionIndex = pointGetter.AddOptionToggle("FromEdge", ref EdgeModeToggle);

          int chainModeOptionIndex = -1;
          int edgeModeResetOptionIndex = -1;
          // Chain and FromEdgeReset are offered only while FromEdge is on, and Chain is offered
          // only when the polygon type is Quad.
          if (EdgeModeToggle.CurrentValue)
          {
            if (AppendCommandSettings.Instance.PolygonType == AppendPolygonType.Quad)
            {
              chainModeOptionIndex = pointGetter.AddOptionToggle("Chain", ref ChainModeToggle);
            }

            edgeModeResetOptionIndex = pointGetter.AddOptionToggle("FromEdgeReset", ref EdgeModeResetToggle);
          }

          int weldAngleOptionIndex = pointGetter.AddOptionDouble("WeldAngle", ref WeldAngleOption, "Weld angle in degrees");

          const string AutoPullOption = "AutoPull";
          int autoPullOptionIndex = pointGetter.AddOptionToggle(AutoPullOption, ref RetopoSnapEnabled);

          const string AutoPullOffsetOption = "AutoPullOffset";
          const string AutoPullObjectsOption = "AutoPullObjects";
          int autoPullOffsetOption = -1;
          int autoPullObjectsOption = -1;
          if (RetopoSnapEnabled.CurrentValue)
          {
            autoPullOffsetOption = pointGetter.AddOptionDouble(AutoPullOffsetOption, ref RetopoOffset);
            autoPullObjectsOption = pointGetter.AddOption(AutoPullObjectsOption);
          }

          // Undo is offered only when there is an in-progress point or a committed polygon to
          // remove.
          if (MyPickedPoints.Count > 0 || addedPoints.Count > 0)
          {
            pointGetter.AcceptUndo(true);
          }
          else
          {
            pointGetter.AcceptUndo(false);
          }

          pointGetter.ClearConstraints();

          // When AutoPull is on, picks are constrained to the getter's target plane.
          if (RetopoSnapEnabled.CurrentValue)
          {
            pointGetter.ConstrainToTargetPlane();
          }

          // Chain mode needs FromEdge, Chain and Quad all to be set. For example, FromEdge and
          // Chain on with Triangle selected gives Edge mode.
          AppendMode currentMode = AppendMode.Point;
          if (EdgeModeToggle.CurrentValue && ChainModeToggle.CurrentValue && AppendCommandSettings.Instance.PolygonType == AppendPolygonType.Quad)
          {
            currentMode = AppendMode.Chain;
          }
          else if (EdgeModeToggle.CurrentValue)
          {
            currentMode = AppendMode.Edge;
          }

          pointGetter.ClearConstructionPoints();
          Rhino.Input.GetResult res;
          // Only the first pick of a polygon in Edge or Chain mode selects an edge. Object, ortho
          // and tab snapping are turned off for it. Once points exist, the remaining picks are
          // ordinary points.
          if (currentMode == AppendMode.Chain && MyPickedPoints.Count == 0)
          {
            // choose only edges, no ortho, no tab, no object snaps
            pointGetter.PermitObjectSnap(false);
            pointGetter.EdgeMode = true;
            pointGetter.PermitOrthoSnap(false);
            pointGetter.PermitTabMode(false);
          }
          else if (currentMode == AppendMode.Edge && MyPickedPoints.Count == 0)
          {
            // choose only edges, no ortho, no tab, no object snaps
            pointGetter.PermitObjectSnap(false);
            pointGetter.EdgeMode = true;
            pointGetter.PermitOrthoSnap(false);
            pointGetter.PermitTabMode(false);
          }
          else
          {
            pointGetter.PermitObjectSnap(true);
            pointGetter.EdgeMode = false;

            // allow constraints from edge points or previously picked points
            foreach (AddedPoint addedPoint in addedPoints)
            {
              pointGetter.AddConstructionPoint(addedPoint._input._point);
            }

            foreach (Point3d nakedPoint in appendNakedPoints)
            {
              pointGetter.AddConstructionPoint(nakedPoint);
            }

            if (MyPickedPoints.Count > 0)
            {
              // Enable ortho snap when stuff has already been picked
              pointGetter.PermitOrthoSnap(true);
              pointGetter.PermitTabMode(true);
              pointGetter.PermitFromOption(true);
              // Uses the last picked point as the base point, so ortho and tab constraints are
              // measured from it.
              pointGetter.SetBasePoint(MyPickedPoints[MyPickedPoints.Count-1]._point, false);
            }
            else
            {
              pointGetter.PermitOrthoSnap(false);
              pointGetter.PermitTabMode(false);
              pointGetter.PermitFromOption(false);
            }
          }

          pointGetter.AcceptNothing(true);
          res = pointGetter.Get();

          // Invalidate current cursor point.
          MyConduit.CurrentPoint = Point3d.Unset; // unset current end point

          bool ngonFinish = false;

          // If we're able to finish an n-gon with a right-click, then do so
          // at any point here.
          if (res == Rhino.Input.GetResult.Nothing && MyPickedPoints.Count >= 3)
          {
            if (currentMode == AppendMode.Chain)
            {
              MyPickedPoints.Clear();
            }
            ngonFinish = true;
          }
          // Cancel ends the loop, and the block after the loop then skips adding anything to the
          // document.
          if (res == Rhino.Input.GetResult.Cancel)
          {
            abortCommand = true;
          }
          else if (res == Rhino.Input.GetResult.Point || ngonFinish)
          {

            if (res == Rhino.Input.GetResult.Point)
            {
              if (pointGetter.EdgeMode)
              {
                // A valid edge pick adds both ends of the edge, From and then To, as the polygon's
                // first two points. They carry no normal.
                Line line = pointGetter.EdgeLine;
                if (line.IsValid)
                {
                  if (currentMode == AppendMode.Chain)
                  {
                    events.Add(new AppendEvent()
                    {
                      Type = AppendEventType.ChainStart,
                      Mode = currentMode
                    });
                  }
                  else
                  {
                    events.Add(new AppendEvent()
                    {
                      Type = AppendEventType.EdgePick,
                      Mode = currentMode
                    });
                  }
                  MyPickedPoints.Add(new PickedPoint()
                  {
                    _objRef = pointGetter.EdgeObjRef,
                    _point = pointGetter.EdgeLine.From,
                    _normal = Vector3d.Unset
                  });
                  MyPickedPoints.Add(new PickedPoint()
                  {
                    _objRef = pointGetter.EdgeObjRef,
                    _point = pointGetter.EdgeLine.To,
                    _normal = Vector3d.Unset
                  });
                }
              }
              else
              {
                events.Add(new AppendEvent()
                {
                  Type = AppendEventType.PointPick,
                  Mode = currentMode
                });

                ObjRef objRef = null;
                Point3d retopoSnappedPoint = Point3d.Unset;
                Vector3d retopoNormal = Vector3d.Unset;

                // If the retopo snap produced an object, a point and a normal, the point is moved
                // along the normal by the offset. For example, with offset 2 the stored point is
                // the snapped point plus twice the normal. The normal is kept for the final
                // orientation check. Otherwise the plain pick and its object are used.
                if (null != pointGetter.ReTopoObjRef &&
                  pointGetter.ReTopoPoint != Point3d.Unset &&
                  pointGetter.RetopoNormal != Vector3d.Unset)
                {
                  objRef = pointGetter.ReTopoObjRef;
                  retopoSnappedPoint = pointGetter.ReTopoPoint + RetopoOffset.CurrentValue * pointGetter.RetopoNormal;
                  retopoNormal = pointGetter.RetopoNormal;
                }
                else
                {
                  objRef = pointGetter.PointOnObject();
                  retopoSnappedPoint = pointGetter.Point();
                  retopoNormal = Vector3d.Unset;
                }

                // A repeated point is never added again. With three or more points, re-picking
                // one, such as the first point of a pentagon, closes the polygon. With fewer than
                // three, the pick is ignored.
                if (!HasPoint(retopoSnappedPoint, MyPickedPoints))
                {
                  MyPickedPoints.Add(new PickedPoint()
                  {
                    _objRef = objRef,
                    _point = retopoSnappedPoint,
                    _normal = retopoNormal
                  });
                }
                else if (MyPickedPoints.Count >= 3)
                {
                  ngonFinish = true;
                }
              }
            }

            // Triangle and Quad types close automatically at three and four points. The Ngon type
            // closes only through a repeated pick or Enter.
            if (AppendCommandSettings.Instance.PolygonType == AppendPolygonType.Triangle &&
                MyPickedPoints.Count == 3)
            {
              // Picking third point completes operation
              ngonFinish = true;
            }
            else if (AppendCommandSettings.Instance.PolygonType == AppendPolygonType.Quad &&
              MyPickedPoints.Count == 4)
            {
              // Picking fourth point completes operation
              ngonFinish = true;
            }

            if (ngonFinish)
            {
              List<int> newMeshTopologyVertices = null;

              // Marks where this polygon's entries start in addedPoints, so they can be tagged
              // with the new face or ngon index later.
              int initialAddedPointsCount = addedPoints.Count;

              // A triangle is stored as four indices with the last one repeated, for example new
              // vertices 10, 11 and 12 give [10, 11, 12, 12]. AddFace with equal third and fourth
              // indices then makes a triangle.
              if (MyPickedPoints.Count == 3)
              {
                newMeshTopologyVertices = new List<int>(4);
                foreach (PickedPoint pickedPoint in MyPickedPoints)
                {
                  AddedPoint newPoint = new AddedPoint()
                  {
                    _input = pickedPoint,
                    _mode = currentMode
                  };
                  newPoint._vi = MyAppendMesh.Vertices.Add(pickedPoint._point);
                  newPoint._ngi = newPoint._fi = -1;
                  addedPoints.Add(newPoint);
                  newMeshTopologyVertices.Add(newPoint._vi);
                }
                // add in the closing vertex
                newMeshTopologyVertices.Add(newMeshTopologyVertices[2]);
              }
              else if (MyPickedPoints.Count == 4 &&
                AppendCommandSettings.Instance.PolygonType == AppendPolygonType.Quad)
              {
                newMeshTopologyVertices = new List<int>(4);
                foreach (PickedPoint pickedPoint in MyPickedPoints)
                {
                  AddedPoint newPoint = new AddedPoint()
                  {
                    _input = pickedPoint,
                    _mode = currentMode
                  };
                  newPoint._vi = MyAppendMesh.Vertices.Add(pickedPoint._point);
                  newPoint._ngi = newPoint._fi = -1;
                  addedPoints.Add(newPoint);
                  newMeshTopologyVertices.Add(newPoint._vi);
                }
              }
              else if (MyPickedPoints.Count >= 4)
              {
                // For Ngon, start the created vertices off
                // with the vertex at the beginning
                newMeshTopologyVertices = new List<int>(MyPickedPoints.Count);
                foreach (PickedPoint pickedPoint in MyPickedPoints)
                {
                  AddedPoint newPoint = new AddedPoint()
                  {
                    _input = pickedPoint,
                    _mode = currentMode
                  };
                  newPoint._vi = MyAppendMesh.Vertices.Add(pickedPoint._point);
                  newPoint._ngi = newPoint._fi = -1;
                  addedPoints.Add(newPoint);
                  newMeshTopologyVertices.Add(newPoint._vi);
                }
              }

              if (newMeshTopologyVertices != null)
              {
                // thisAddedPointsCount is the addedPoints index of this polygon's first vertex.
                // For example, 6 earlier entries plus 5 new ones gives 11 - 5 = 6.
                int thisPointCount = MyPickedPoints.Count;
                int thisAddedPointsCount = addedPoints.Count - thisPointCount;
                bool isNgon = (thisPointCount > 4);
                // Holds the mesh vertex indices of the first two picked points, which are the ends
                // of the picked edge in Edge and Chain modes. Chain mode uses this pair to find
                // that edge again in the combined mesh.
                IndexPair lineIdx = new IndexPair(
                  addedPoints[thisAddedPointsCount]._vi,
                  addedPoints[thisAddedPointsCount+1]._vi);
                int newFaceOrNgon = -1;

                if (isNgon)
                {
                  bool needsFlip = false;

                  // Check if we need to flip the points
                  if (AppendCommandSettings.Instance.EdgeModeEnabled ||
                    AppendCommandSettings.Instance.PolygonType == AppendPolygonType.Quad)
                  {
                    AppendNgonHelper helper = new AppendNgonHelper(MyPickedPoints.ConvertAll<Point3d>(np => np._point));
                    needsFlip = helper.NeedsFlip();
                  }

                  // Okay, we need to undo what we've done and
                  // go all crazy to create an ngon on this
                  // mesh.
                  MyAppendMesh.Vertices.Count = addedPoints[thisAddedPointsCount]._vi;

                  // Builds a closed polyline from the picked points. When a flip is needed, the
                  // first two points are swapped, so P0..P4 becomes P1, P0, P2, P3, P4, P1.
                  Polyline poly = new Polyline();

                  if (needsFlip)
                  {
                    // Put second vertex first
                    poly.Add(MyPickedPoints[1]._point);
                    // Put in first vertex second
                    poly.Add(MyPickedPoints[0]._point);
                    for (int i = 2; i < MyPickedPoints.Count; i++)
                    {
                      poly.Add(MyPickedPoints[i]._point);
                    }
                    poly.Add(MyPickedPoints[1]._point); // for good measure
                  }
                  else
                  {
                    for (int i = 0; i < MyPickedPoints.Count; i++)
                    {
                      poly.Add(MyPickedPoints[i]._point);
                    }
                    poly.Add(MyPickedPoints[0]._point); // for good measure
                  }
                  // Triangulates the closed polyline. The patch is rejected if it is null,
                  // invalid, or has a different vertex count from the picked points, for example
                  // if interior vertices were added. In that case this polygon's addedPoints
                  // entries and the picked points are dropped and the loop starts its next pass.
                  Mesh tempPatchMesh = Mesh.CreatePatch(poly, doc.ModelAngleToleranceRadians, null, null, null, null, false, 1);
                  string patchLog;
                  if (null == tempPatchMesh ||
                    !tempPatchMesh.IsValidWithLog(out patchLog) ||
                    tempPatchMesh.Vertices.Count != MyPickedPoints.Count)
                  {
                    addedPoints.RemoveRange(thisAddedPointsCount, thisPointCount);
                    MyPickedPoints.Clear();
                    RhinoApp.WriteLine("Failed to create Ngon.");
                    continue;
                  }

                  // Ok at this point if something is going to be flipped
                  // it's already been fixed up so we don't have to do
                  // any logic about which direction the points on each edge
                  // are going - they're already in the appropriate orientation
                  Vector3d firstEdgeVector = poly[1] - poly[0];
                  Vector3d lastEdgeVector = poly[poly.Count-2] - poly[0];

                  Vector3d cross = Vector3d.CrossProduct(firstEdgeVector, lastEdgeVector);
                  MeshFace firstNewMeshFace = tempPatchMesh.Faces[0];
                  Vector3d firstNewMeshFaceComputed = 
                    (tempPatchMesh.Vertices[firstNewMeshFace.B] - 
                    tempPatchMesh.Vertices[firstNewMeshFace.A]);
                  lastEdgeVector = (tempPatchMesh.Vertices[firstNewMeshFace.C] - 
                    tempPatchMesh.Vertices[firstNewMeshFace.A]);
                  Vector3d firstNewMeshFaceCrossNormalDir = 
                    Vector3d.CrossProduct(firstNewMeshFaceComputed, lastEdgeVector);

                  if ((cross * firstNewMeshFaceCrossNormalDir) < 0.0)
                  {
                    tempPatchMesh.Flip(true, true, true);
                  }

                  // For each picked point, finds the nearest patch vertex, stopping early on an
                  // exact match. The array is indexed by patch vertex and holds the addedPoints
                  // index of the picked point found for it.
                  int[] pointNgonVerticesMatchingPickedPoints = new int[MyPickedPoints.Count];

                  for (int pi = 0; pi < MyPickedPoints.Count; pi++)
                  {
                    int ads = thisAddedPointsCount + pi;
                    Point3d adsp = addedPoints[ads]._input._point;
                    double closestDist = Double.MaxValue;
                    int closestIndex = -1;
                    for (int pvi = 0; pvi < tempPatchMesh.Vertices.Count; pvi++)
                    {
                      double thisDist = adsp.DistanceTo(tempPatchMesh.Vertices[pvi]);
                      if (thisDist < closestDist)
                      {
                        closestDist = thisDist;
                        closestIndex = pvi;
                        if (thisDist == 0.0)
                        {
                          break;
                        }
                      }
                    }
                    if (closestIndex >= 0 && closestIndex < pointNgonVerticesMatchingPickedPoints.Length)
                    {
                      pointNgonVerticesMatchingPickedPoints[closestIndex] = ads;
                    }
                    else
                    {
                      addedPoints.RemoveRange(thisAddedPointsCount, thisPointCount);
                      MyPickedPoints.Clear();
                    }
                  }

                  // Swaps each entry in this polygon's range of addedPoints with the entry
                  // recorded for the patch vertex at the same position.
                  for (int i = 0; i < pointNgonVerticesMatchingPickedPoints.Length; i++)
                  {
                    int ads = thisAddedPointsCount + i;
                    AddedPoint ap = addedPoints[ads];
                    addedPoints[ads] = addedPoints[pointNgonVerticesMatchingPickedPoints[i]];
                    addedPoints[pointNgonVerticesMatchingPickedPoints[i]] = ap;
                  }

                  // Groups every patch face into a single ngon. If no ngon results, the polygon is
                  // discarded the same way as a failed patch.
                  int ngonFaceCount = tempPatchMesh.Faces.Count;
                  List<int> ngonFaceIndices = new List<int>(ngonFaceCount);
                  for (int i = 0; i < ngonFaceCount; i++)
                  {
                    ngonFaceIndices.Add(i);
                  }
                  NgonTool nt = new NgonTool(tempPatchMesh);
                  MeshNgon outNgon;
                  nt.CreateNgonFromFaces(ngonFaceIndices, out outNgon);
                  if (outNgon == null)
                  {
                    addedPoints.RemoveRange(thisAddedPointsCount, thisPointCount);
                    MyPickedPoints.Clear();
                    RhinoApp.WriteLine("Failed to create Ngon.");
                    continue;
                  }
                  tempPatchMesh.Ngons.AddNgon(outNgon);
                  // The patch's normals, face normals and texture coordinates are cleared before
                  // it is appended. The combined mesh's normals are computed after the loop.
                  tempPatchMesh.Normals.Clear();
                  tempPatchMesh.FaceNormals.Clear();
                  tempPatchMesh.TextureCoordinates.Clear();

                  // The patch holds one ngon, so the current ngon count is the index it takes once
                  // appended after the existing ngons.
                  newFaceOrNgon = MyAppendMesh.Ngons.Count;
                  MyAppendMesh.Append(tempPatchMesh);
                }
                else if (thisPointCount == 4)
                {
                  // Decide whether any points need to be flipped.
                  AppendNgonHelper helper = new AppendNgonHelper(MyPickedPoints.ConvertAll<Point3d>(np => np._point));
                  if (helper.NeedsFlip())
                  {
                    newFaceOrNgon = MyAppendMesh.Faces.AddFace(
                      newMeshTopologyVertices[1],
                      newMeshTopologyVertices[0],
                      newMeshTopologyVertices[2],
                      newMeshTopologyVertices[3]);
                  }
                  else
                  {
                    newFaceOrNgon = MyAppendMesh.Faces.AddFace(
                      newMeshTopologyVertices[0],
                      newMeshTopologyVertices[1],
                      newMeshTopologyVertices[2],
                      newMeshTopologyVertices[3]);
                  }
                }
                else
                {
                  // Triangle case, using the four-entry list with the repeated closing index.
                  newFaceOrNgon = MyAppendMesh.Faces.AddFace(
                    newMeshTopologyVertices[0],
                    newMeshTopologyVertices[1],
                    newMeshTopologyVertices[2],
                    newMeshTopologyVertices[3]);
                }

                MyPickedPoints.Clear();

                string log;
                // An invalid mesh raises an exception, which ends the command without adding
                // anything.
                if (!MyAppendMesh.IsValidWithLog(out log))
                {
                  throw new Exception("Invalid mesh: " + log);
                }

                // Tags this polygon's entries with the new face or ngon index. Undo depends on
                // these tags to find the entries to remove.
                for (int i = initialAddedPointsCount; i < addedPoints.Count; i++)
                {
                  if (isNgon)
                  {
                    addedPoints[i]._ngi = newFaceOrNgon;
                  }
                  else
                  {
                    addedPoints[i]._fi = newFaceOrNgon;
                  }
                }

                // make sure the new edge is part of the list of picked edges
                if (currentMode == AppendMode.Chain)
                {
                  // Chain mode combines a copy of the drawn mesh with every target mesh, so a
                  // naked edge can be searched across both. Each ObjectId is appended only once,
                  // and each map is remapped against its original mesh.
                  Mesh source = MyAppendMesh.DuplicateMesh();
                  // Map the appended mesh's data back onto the original
                  Dictionary<Guid, Utilities.MeshComponentMap> meshGuidIdxToOldIdx = new Dictionary<Guid, Utilities.MeshComponentMap>();
                  Dictionary<Guid, Mesh> originalMeshes = new Dictionary<Guid, Mesh>();
                  foreach (ObjRef objRef in appendObjectRefs)
                  {
                    Mesh appendTo = objRef.Mesh();
                    if (appendTo != null && !meshGuidIdxToOldIdx.ContainsKey(objRef.ObjectId))
                    {
                      Utilities.MeshComponentMap map;
                      Utilities.MeshComponentMap ovi;
                      Utilities.AppendMesh(ref source, appendTo, out map, out ovi);
                      meshGuidIdxToOldIdx.Add(objRef.ObjectId, ovi);
                      originalMeshes.Add(objRef.ObjectId, appendTo);
                    }
                  }

                  foreach (System.Guid key in meshGuidIdxToOldIdx.Keys)
                  {
                    Utilities.MeshComponentMap map = meshGuidIdxToOldIdx[key];
                    Mesh originalMesh = originalMeshes[key];
                    map.RemapEdgesAndTopVertices(originalMesh, source);
                  }

                  // Uses the drawn mesh's vertex indices directly in source to look up topology
                  // vertices. The pair gives the picked edge.
                  IndexPair switchedLinePointIndices = new IndexPair(
                    source.TopologyVertices.TopologyVertexIndex(lineIdx[0]),
                    source.TopologyVertices.TopologyVertexIndex(lineIdx[1]));
                  // Find the next edge to start used
                  int newLastPointVi = addedPoints[addedPoints.Count - 1]._vi;
                  int newTopologyVertexIndex = source.TopologyVertices.TopologyVertexIndex(newLastPointVi);
                  int oldEdgeIndex = source.TopologyEdges.GetEdgeIndex(
                    switchedLinePointIndices[0], switchedLinePointIndices[1]);
                  int newEdgeIndex = source.TopologyEdges.GetEdgeIndex(
                    switchedLinePointIndices[0], newTopologyVertexIndex);

                  int queryVertex = switchedLinePointIndices[0];
                  if (newEdgeIndex < 0)
                  {
                    newEdgeIndex = source.TopologyEdges.GetEdgeIndex(
                      switchedLinePointIndices[1], newTopologyVertexIndex);
                    queryVertex = switchedLinePointIndices[1];
                  }
                  if (newEdgeIndex < 0)
                  {
                    throw new Exception("Failed to find next chain edge");
                  }

                  // Picks the first edge at queryVertex that has exactly one face and is neither
                  // the picked edge nor the new side. That edge is the naked edge the chain
                  // continues along.
                  int nextEdgeIndexToUse = -1;
                  int[] checkEdges = source.TopologyVertices.ConnectedEdges(queryVertex);
                  for (int i = 0; i < checkEdges.Length; i++)
                  {
                    int ce = checkEdges[i];
                    if (ce != newEdgeIndex && 
                      ce != oldEdgeIndex && 
                      source.TopologyEdges.GetConnectedFaces(ce).Length == 1)
                    {
                      // Found an edge for the next branch of chain!
                      nextEdgeIndexToUse = ce;
                      break;
                    }
                  }
                  if (nextEdgeIndexToUse >= 0)
                  {
                    // Seeds the next quad with three points: the shared vertex, the far end of the
                    // next edge, and the new corner. The next single pick then makes four points
                    // and completes the quad. If no edge is found, the list stays empty and the
                    // chain stops.
                    MyPickedPoints.Add(
                      new PickedPoint()
                      {
                        _objRef = new ObjRef(Guid.Empty),
                        _point = Utilities.TopVertexPoint(source, queryVertex)
                      });
                    MyPickedPoints.Add(
                      new PickedPoint()
                      {
                        _objRef = new ObjRef(Guid.Empty),
                        _point = Utilities.TopVertexPoint(source,
                          Utilities.OtherTopVertexIndex(source,
                            nextEdgeIndexToUse,
                            queryVertex))
                      });
                    MyPickedPoints.Add(
                      new PickedPoint()
                      {
                        _objRef = new ObjRef(Guid.Empty),
                        _point = Utilities.TopVertexPoint(source, newTopologyVertexIndex)
                      });
                  }
                }
              }
            }
          }
          else if (res == Rhino.Input.GetResult.Option)
          {
            if (pointGetter.OptionIndex() == selectMeshesToAppendOptionIndex)
            {
              // After selecting, each target is deselected. Success, including an empty selection,
              // rebuilds the target mesh list and their naked vertex points.
              Rhino.Commands.Result getMeshesResult = GetMeshesToAppendTo(doc, mode, ref appendObjectRefs);

              foreach (Rhino.DocObjects.ObjRef refObj in appendObjectRefs)
              {
                if (refObj != null)
                {
                  Rhino.DocObjects.RhinoObject rhinoObject = refObj.Object();
                  if (rhinoObject != null)
                  {
                    rhinoObject.Select(false, true);
                  }
                }
              }

              if (getMeshesResult == Rhino.Commands.Result.Success || getMeshesResult == Rhino.Commands.Result.Nothing)
              {
                appendMeshes.Clear();
                appendNakedPoints.Clear();
                foreach (Rhino.DocObjects.ObjRef objRef in appendObjectRefs)
                {
                  appendMeshes.Add(objRef.Mesh());
                  AppendNakedVertexPoints(objRef.Mesh(), ref appendNakedPoints);
                }
              }
            }
            else if (pointGetter.OptionIndex() == autoPullOptionIndex)
            {
              // Each option change is written to its settings singleton, so the choice carries
              // over to later runs.
              RetopoSettings.Instance.RetopoSnapEnabled = RetopoSnapEnabled.CurrentValue;
            }
            else if (pointGetter.OptionIndex() == autoPullOffsetOption)
            {
              RetopoSettings.Instance.RetopoOffset = RetopoOffset.CurrentValue;
            }
            else if (pointGetter.OptionIndex() == autoPullObjectsOption)
            {              
              RetopoSettings.SelectRetopoObjects(doc, mode, false, true);
            }
            else if (pointGetter.OptionIndex() == chainModeOptionIndex)
            {
              // Changing Chain, FromEdge or the polygon type drops the points picked so far,
              // because they may not suit the new mode.
              AppendCommandSettings.Instance.ChainModeEnabled = ChainModeToggle.CurrentValue;
              if (MyPickedPoints.Count > 0)
              {
                MyPickedPoints.Clear();
              }              
            }
            else if (pointGetter.OptionIndex() == edgeModeResetOptionIndex)
            {
              AppendCommandSettings.Instance.EdgeModeReset = EdgeModeResetToggle.CurrentValue;
            }
            else if (pointGetter.OptionIndex() == edgeModeOptionIndex)
            {
              AppendCommandSettings.Instance.EdgeModeEnabled = EdgeModeToggle.CurrentValue;
              if (MyPickedPoints.Count > 0)
              {
                MyPickedPoints.Clear();
              }
            }
            else if (pointGetter.OptionIndex() == weldAngleOptionIndex)
            {
              AppendCommandSettings.Instance.WeldAngleDeg = WeldAngleOption.CurrentValue;
            }
            else if (pointGetter.OptionIndex() == polygonTypeOptionIndex)
            {
              int currentListOptionIndex = pointGetter.Option().CurrentListOptionIndex;
              if ((int)AppendCommandSettings.Instance.PolygonType != currentListOptionIndex)
              {
                AppendCommandSettings.Instance.PolygonType = (AppendPolygonType)currentListOptionIndex;
                if (MyPickedPoints.Count > 0)
                {
                  MyPickedPoints.Clear();
                }
              }
            }
          }
          else if (res == Rhino.Input.GetResult.Undo)
          {
            // Undo first discards the polygon in progress. Otherwise it removes the last committed
            // face or ngon together with its trailing addedPoints entries. The vertices of that
            // polygon stay in the mesh.
            if (MyPickedPoints.Count > 0)
            {
              MyPickedPoints.Clear();
            }
            else if (addedPoints.Count > 0)
            {
              int faceIndex = addedPoints[addedPoints.Count - 1]._fi;
              int ngonIndex = addedPoints[addedPoints.Count - 1]._ngi;
              if (faceIndex >= 0)
              {
                while (addedPoints.Count > 0 && addedPoints[addedPoints.Count - 1]._fi == faceIndex)
                {
                  addedPoints.RemoveAt(addedPoints.Count - 1);
                }
                MyAppendMesh.Faces.RemoveAt(faceIndex);
              }
              else if (ngonIndex >= 0)
              {
                while (addedPoints.Count > 0 && addedPoints[addedPoints.Count - 1]._ngi == ngonIndex)
                {
                  addedPoints.RemoveAt(addedPoints.Count - 1);
                }
                // Collects the ngon's faces before removing it, then deletes those faces.
                uint[] ngonFaceIndexList = MyAppendMesh.Ngons[ngonIndex].FaceIndexList();
                List<int> ngonFaceIndices = new List<int>(ngonFaceIndexList.Length);
                for (int i = 0; i < ngonFaceIndexList.Length; i++)
                {
                  ngonFaceIndices.Add((int)ngonFaceIndexList[i]);
                }
                MyAppendMesh.Ngons.RemoveNgons(new int[] { ngonIndex });
                MyAppendMesh.Faces.DeleteFaces(ngonFaceIndices);
              }
              // Once no faces remain, a fresh mesh replaces the old one, dropping leftover
              // vertices, and the conduit is pointed at the new mesh.
              if (MyAppendMesh.Faces.Count == 0)
              {
                MyAppendMesh = new Mesh();
                MyConduit.Mesh = MyAppendMesh;
              }
            }
          }
          else
          {
            // Any other result, such as Enter with fewer than three points, ends the loop and
            // keeps the drawn faces.
            finishCommand = true;
          }
        }

        // Done with commands
        MyConduit.Enabled = false;

        if (abortCommand)
        {
          // Do nothing
        }
        else
        {
          // Converts the weld angle to radians, for example 30 degrees gives about 0.5236.
          double weldAngleRad = WeldAngleOption.CurrentValue / 180.0 * Math.PI;

          // Makes the face orientation consistent before normals are computed for the orientation
          // check below.
          MeshFaceAutoOrient.Orient(new MeshGeometry(MyAppendMesh), 0);

          MyAppendMesh.FaceNormals.ComputeFaceNormals();
          MyAppendMesh.Normals.ComputeNormals();

          // Also orient the incoming mesh
          // We use the normal data we found if the fellow is an edge
          foreach (AddedPoint addedPoint in addedPoints)
          {
            if (addedPoint._input._normal.IsValid)
            {
              Vector3d existingNormal = addedPoint._input._normal;
              Vector3d proposedNormal = Utilities.FaceNormal(MyAppendMesh, addedPoint._fi >= 0 ? addedPoint._fi : (int)MyAppendMesh.Ngons[addedPoint._ngi].FaceIndexList()[0], true);
              if ((existingNormal * proposedNormal) < 0.0)
              {
                MyAppendMesh.Flip(true, true, true);
                break;
              }
            }
          }
          // The drawn mesh is copied first, so its faces occupy indices 0 to Faces.Count-1 in
          // newMesh. Each target mesh is appended after them and then deleted. The attributes come
          // from the last target with geometry, or from the document defaults.
          Mesh newMesh = MyAppendMesh.DuplicateMesh();

          ObjectAttributes attr = null;
          foreach (ObjRef objRef in appendObjectRefs)
          {
            MeshObject mo = objRef.Object() as MeshObject;
            if (mo != null)
            {
              if (mo.MeshGeometry != null)
              {
                newMesh.Append(mo.MeshGeometry);
                attr = objRef.Object().Attributes.Duplicate();
              }
              doc.Objects.Delete(objRef.ObjectId, true);
            }
          }

          if (null == attr)
          {
            attr = doc.CreateDefaultAttributes();
          }

          // Face normals are dropped when their count no longer matches the face count after the
          // targets are appended.
          if (newMesh.FaceNormals.Count != newMesh.Faces.Count)
          {
            newMesh.FaceNormals.Clear();
          }

          // Orienting and welding are limited to the drawn faces at the start of newMesh. Edges
          // between n-gons may be welded as well.
          MeshFaceAutoOrient.Orient(
            new MeshGeometry(newMesh), Utilities.ListFromRange(0, MyAppendMesh.Faces.Count-1));

          MeshWelder welder = new MeshWelder(newMesh, 
            Utilities.ListFromRange(0, MyAppendMesh.Faces.Count-1), 
            weldAngleRad);
          welder.AllowNgonEdgeWeld = true;
          welder.Execute();
          // The result is added as a new object and left selected.
          System.Guid newMeshId = doc.Objects.AddMesh(newMesh, attr);
          doc.Objects.Select(newMeshId);
        }
      }

      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Marks the topology vertices that lie on any edge with exactly one face, then appends their
    /// points in topology-vertex order. A vertex shared by two naked edges is added only once. The
    /// caller's list is appended to, not cleared.
    /// </summary>
    private void AppendNakedVertexPoints(Mesh mesh, ref List<Point3d> nakedPoints)
    {
      bool[] topVertexCovered = new bool[mesh.TopologyVertices.Count];
      for (int eil = 0; eil < mesh.TopologyEdges.Count; eil++)
      {
        if (1 == mesh.TopologyEdges.GetConnectedFaces(eil).Length)
        {
          IndexPair tvs = mesh.TopologyEdges.GetTopologyVertices(eil);
          topVertexCovered[tvs[0]] = true;
          topVertexCovered[tvs[1]] = true;
        }
      }
      for (int tvi = 0; tvi < mesh.TopologyVertices.Count; tvi++)
      {
        if (topVertexCovered[tvi])
        {
          nakedPoints.Add(Utilities.TopVertexPoint(mesh, tvi));
        }
      }
    }
  }
}
