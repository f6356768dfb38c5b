/*
 * Rebuilds a mesh so that a path of points the user traces across it becomes vertices and edges.
 * RunCommand picks a mesh with SelectMesh, then collects wire points with PickPoints, which
 * numbers them in path order. Split copies every face into a new mesh, adds the path points as
 * vertices, and re-triangulates each face with the recursive Tessellate. Each path segment that
 * crosses a face is passed in as a diagonal, and the faces made on each side of it are recorded.
 * Split also returns a new-to-source face map and the edges that must bound ngons. NgonTool,
 * optional retopo snapping and object replacement then finish the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Collections;

namespace MeshUtilities
{
  /// <summary>
  /// The constructor stores each new instance in the static _instance, and Instance returns the
  /// last one constructed.
  /// </summary>
  public class InsertPointCommand : Command
  {
    static InsertPointCommand _instance;
    public InsertPointCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the InsertPointCommand command.</summary>
    public static InsertPointCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      // The command name is the plug-in's prefix followed by "InsertPoint".
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "InsertPoint"; }
    }

    /// <summary>
    /// Prompts for a single mesh object. Returns Success with the object, Cancel if the user
    /// cancels, and Failure otherwise. The out value is null whenever the result is not Success.
    /// </summary>
    private Result SelectMesh(RhinoDoc doc, out MeshObject meshObjectOut)
    {
      using (GetObject go = new GetObject())
      {
        go.SetCommandPrompt("Select mesh");
        go.GeometryFilter = ObjectType.Mesh;
        GetResult rc = go.Get();
        if (rc == GetResult.Object)
        {
          MeshObject meshObject;
          // The geometry filter limits picks to meshes, but the cast is still checked, and a pick
          // that is not a MeshObject gives Failure.
          if (null != (meshObject = go.Object(0).Object() as MeshObject))
          {
            meshObjectOut = meshObject;
            return Result.Success;
          }
          meshObjectOut = null;
          return Result.Failure;
        }
        else if (rc == GetResult.Cancel)
        {
          meshObjectOut = null;
          return Result.Cancel;
        }
      }
      meshObjectOut = null;
      return Result.Failure;
    }

    /// <summary>
    /// Runs a pick loop with points constrained to the mesh, and gp.Points grows with each pick.
    /// Enter ends the loop and hands back the list. Cancel returns Cancel with points left null.
    /// Undo removes the last pick together with the points filled in before it.
    /// </summary>
    private Result PickPoints(RhinoDoc doc, RunMode mode, MeshObject meshObject, out List<MeshWirePoint> points)
    {
      points = null;
      using (InsertPointGetPoint gp = new InsertPointGetPoint())
      {
        // Both options are created once, outside the loop, so values the user sets survive each
        // rebuild of the option list. They start from the stored RetopoSettings.
        OptionToggle retopoSnapOption = new OptionToggle(RetopoSettings.Instance.RetopoSnapEnabled, "Off", "On");
        OptionDouble retopoOffsetOption = new OptionDouble(RetopoSettings.Instance.RetopoOffset);
        gp.Mesh = meshObject.MeshGeometry;
        gp.Document = null;
        gp.Constrain(meshObject.MeshGeometry, true);
        gp.ClosestMeshObject = meshObject;
        gp.SetCommandPrompt("Select first point on mesh edge");
        // Enter is accepted as the finishing input. Undo stays off until a first point exists,
        // because there is nothing to remove before that.
        gp.AcceptNothing(true);
        gp.AcceptUndo(false);
        while (true)
        {
          // The indices are reset to -1 on each pass. An option that was not added this round
          // therefore cannot match the index of the option the user picked.
          int retopoSnapOptionIndex = -1;
          int retopoOffsetOptionIndex = -1;
          int loadRetopoOptionIndex = -1;
          // Options are rebuilt on every pass because the offset and object options appear only
          // while AutoPull is on.
          gp.ClearCommandOptions();
          retopoSnapOptionIndex = gp.AddOptionToggle("AutoPull", ref retopoSnapOption);
          if (retopoSnapOption.CurrentValue)
          {
            retopoOffsetOptionIndex = gp.AddOptionDouble("AutoPullOffset", ref retopoOffsetOption);
            loadRetopoOptionIndex = gp.AddOption("AutoPullObjects");
          }

          // Construction points are rebuilt from the current wire, so they stay in step after an
          // undo.
          gp.ClearConstructionPoints();
          foreach(MeshWirePoint wp in gp.Points)
          {
            gp.AddConstructionPoint(wp.Point);
          }

          GetResult rc = gp.Get();
          if (rc == GetResult.Point)
          {
            if (!gp.ClosestPoint.IsValid)
              throw new Exception("Invalid point picked");
            if (gp.Points.Count == 0) // first point
            {
              gp.SetCommandPrompt("Select next point on mesh edge");
              gp.AcceptUndo(true);
              // The first pick is stored as is and enables undo. Later picks are joined to the
              // previous point.
              gp.Points.Add(gp.ClosestMeshWirePoint);
            }
            else
            {
              // find all the mesh points between ClosestPoint and the previous point on the wire and insert them
              List<MeshWirePoint> intermediatePoints;
              // Fill finds the wire points between the previous point and the new pick, using the
              // active viewport. If it fails, the new pick is dropped and only a message is
              // printed.
              if (MeshWirePoint.Fill(gp.Mesh, gp.Points[gp.Points.Count - 1], gp.ClosestMeshWirePoint, gp.View().ActiveViewport, out intermediatePoints))
              {
                if (intermediatePoints.Count > 0)
                foreach (MeshWirePoint newPoint in intermediatePoints)
                  gp.Points.Add(newPoint);

                // The picked point goes in after its intermediates, which keeps the list in path
                // order.
                gp.Points.Add(gp.ClosestMeshWirePoint);
              }
              else
              {
                RhinoApp.WriteLine("Could not connect to previous point");
              }
            }
          }
          else if (rc == GetResult.Cancel)
          {
            return Result.Cancel;
          }
          else if (rc == GetResult.Nothing)
          {
            points = gp.Points;
            // the index value of the mesh wire points is used during the split operation
            for (int i = 0; i < points.Count; i++)
              points[i].Index = i;
            break;
          }
          else if (rc == GetResult.Undo)
          {
            if (gp.Points == null || gp.Points.Count == 0)
              throw new Exception("Invalid state for undo");
            // pop off the last wire point and everything inbetween
            while (gp.Points.Count >= 1)
            {
              gp.Points.RemoveAt(gp.Points.Count - 1);
              if (gp.Points.Count == 0)
                break;
              if (gp.Points[gp.Points.Count - 1].IsIntermediate == false)
                break;
            }
            // With the list empty, the prompt and the undo setting go back to their first-point
            // state.
            if (gp.Points.Count == 0)
            {
              // just popped the first one
              gp.SetCommandPrompt("Select first point on mesh edge");
              gp.AcceptUndo(false);
            }
          }
          else if (rc == GetResult.Option && retopoSnapOptionIndex == gp.Option().Index)
          {
            // Option changes are written straight to the shared RetopoSettings instance, so they
            // outlast this command.
            RetopoSettings.Instance.RetopoSnapEnabled = retopoSnapOption.CurrentValue;
          }
          else if (rc == GetResult.Option && retopoOffsetOptionIndex == gp.Option().Index)
          {
            RetopoSettings.Instance.RetopoOffset = retopoOffsetOption.CurrentValue;
          }
          else if (rc == GetResult.Option && loadRetopoOptionIndex == gp.Option().Index)
          {
            RetopoSettings.SelectRetopoObjects(doc, mode, false, true);
          }
          else
          {
            // Any other get result ends picking with Failure.
            return Result.Failure;
          }
        }
      }
      return Result.Success;
    }

    /// <summary>
    /// Adds faces to mesh that cover the loop vis (mesh vertex indices in loop order), so that
    /// every diagonal ends up as a face edge. New face indices are appended to addedFis, and
    /// vertices created where diagonals cross are added to addedVis. Each diagonal's left and right
    /// lists receive the faces made on each side. Cases are tried in order: validation, a diagonal
    /// lying on a side, a triangle, a quad, no diagonals, one diagonal, several diagonals.
    /// </summary>
    private bool Tessellate(Mesh sourceMesh, int sourceFaceIndex, Mesh mesh, Vector3d normal, List<int> vis, List<PolygonDiagonal> diagonals, List<int> addedFis, HashSet<int> addedVis, out string error)
    {
      // The loop is projected onto a plane through its average point with the given normal. The
      // result is invalid when two consecutive projected points nearly coincide.
      ConvexPlanarPolygon polygon = new ConvexPlanarPolygon(mesh, normal, vis);
      if (!polygon._isValid)
      {
        error = polygon._error;
        return false;
      }
      for (int i = 0; i < diagonals.Count; ++i)
      {
        PolygonDiagonal diag = diagonals[i];
        // Checks each diagonal for equal ends and for a repeat among the later diagonals, in
        // either direction, before any face is added.
        if (diag[0] == diag[1])
        {
          error = "Tessellation failure: degenerate diagonal indices";
          return false;
        }
        // no other diagonal can exist between these two points twice
        for (int j = i + 1; j < diagonals.Count; ++j)
        {
          PolygonDiagonal diag2 = diagonals[j];
          if ((diag[0] == diag2[0] && diag[1] == diag2[1]))
          {
            error = "Tessellation failure: duplicate diagonal indices";
            return false;
          }
          if (diag[0] == diag2[1] && diag[1] == diag2[0])
          {
            error = "Tessellation failure: duplicate diagonal indices";
            return false;
          }
        }
      }
      foreach(PolygonDiagonal d in diagonals)
      {
        // Both ends of every diagonal must be vertices of this loop. Otherwise
        // GetSubPolygonVertexIndices and ProjectedVertexPoint could not locate them.
        if (!vis.Contains(d[0]) || !vis.Contains(d[1]))
        {
          error = "Tessellation failure: invalid diagonal indices";
          return false;
        }
      }

      // In case we encounter a diagonal contained in an edge, simply drop this diagonal and tessellate
      for (int i = 0; i < diagonals.Count; ++i)
      {
        bool bSameOrientation;
        if (polygon.IsOnEdge(diagonals[i], out bSameOrientation, 0.000001))
        {
          List<PolygonDiagonal> trimmedDiagonals = new List<PolygonDiagonal>(diagonals);
          trimmedDiagonals.Remove(diagonals[i]);
          // Confirms that List.Remove dropped exactly one entry.
          if (trimmedDiagonals.Count + 1 != diagonals.Count)
          {
            error = "Tessellation failure: failed to remove diagonal on polygon edge";
            return false;
          }
          List<int> fis = new List<int>();
          if (!Tessellate(sourceMesh, sourceFaceIndex, mesh, normal, vis, trimmedDiagonals, fis, addedVis, out error))
            return false;
          if (bSameOrientation)
            diagonals[i].RightFaceIndices.AddRange(fis);
          else
            diagonals[i].LeftFaceIndices.AddRange(fis);
          addedFis.AddRange(fis);
          return true;
        }
      }

      // Try to generate a new triangle
      if (vis.Count == 3)
      {
        // A face normal is added only when the normals were index-aligned with the faces before
        // this face was added, so that alignment is kept.
        int fi = mesh.Faces.AddFace(vis[0], vis[1], vis[2]);
        if (mesh.FaceNormals.Count == mesh.Faces.Count - 1)
          mesh.FaceNormals.AddFaceNormal(normal);
        addedFis.Add(fi);

        // There should not be a diagonal remaining
        if (diagonals.Count > 0)
        {
          error = "Diagonal on a 3 vertex polygon";
          return false;
        }
        else
        {
          error = null;
          return true;
        }
      }

      // If there are no diagonals, we can add the quad as long as it's convex else we perform a split
      if (vis.Count == 4 && diagonals.Count == 0)
      {
        // 0.99π is about 178.2 degrees. A quad with a corner that flat gets a diagonal from that
        // corner to the opposite one, for example from vis[1] to vis[3]. The diagonal is appended
        // to the list passed in, so the caller sees it too. The code then falls through to the
        // one-diagonal case, which makes two triangles.
        if (polygon._vertexAngleMax > (Math.PI * 0.99))
        {
          // get ready for diagonal insertion
          int viI = vis[polygon._vertexAngleMaxIndex];
          int viJ = vis[(polygon._vertexAngleMaxIndex + 2) % vis.Count];
          diagonals.Add(new PolygonDiagonal(viI, viJ, new List<int>(), new List<int>()));
        }
        else
        {
          // The test is on the largest vertex angle only. A quad below the limit is added as a
          // single face.
          int fi = mesh.Faces.AddFace(vis[0], vis[1], vis[2], vis[3]);
          if (mesh.FaceNormals.Count == mesh.Faces.Count - 1)
            mesh.FaceNormals.AddFaceNormal(normal);
          addedFis.Add(fi);
          error = null;
          return true;
        }
      }

      // If we have no diagonals, generate at least 1 pair of split polygons from vertices in vis.
      if (diagonals.Count == 0)
      {
        // Reached with at least five vertices and no diagonals. Candidate diagonals run from the
        // widest-angle vertex to each non-adjacent vertex; for example, with six vertices and the
        // widest vertex at 0, the candidates end at 2, 3 and 4. The split chosen is the one where
        // both halves are valid and convex and the smaller of their minimum angles is largest.
        double bestSubPolygonVertexAngle = -1.0;
        List<int>[] bestSubVIs = null;
        for (int i = 0; i < vis.Count - 3; ++i)
        {
          int viI = vis[polygon._vertexAngleMaxIndex];
          int viJ = vis[(polygon._vertexAngleMaxIndex + i + 2) % vis.Count];
          List<int>[] subPolyVis;
          string subPolyErr;
          if (polygon.GetSubPolygonVertexIndices(viI, viJ, out subPolyVis, out subPolyErr))
          {
            ConvexPlanarPolygon polyA = new ConvexPlanarPolygon(mesh, normal, subPolyVis[0]);
            ConvexPlanarPolygon polyB = new ConvexPlanarPolygon(mesh, normal, subPolyVis[1]);
            if (polyA._isValid && polyB._isValid && polyA._isConvex && polyB._isConvex && bestSubPolygonVertexAngle < Math.Min(polyA._vertexAngleMin, polyB._vertexAngleMin))
            {
              bestSubPolygonVertexAngle = Math.Min(polyA._vertexAngleMin, polyB._vertexAngleMin);
              bestSubVIs = subPolyVis;
            }
          }
        }

        // No valid diagonals found
        if (bestSubVIs == null)
        {
          error = string.Format("Tessellation failure: could not split polygon with {0} vertices", vis.Count);
          return false;
        }

        // Both halves are tessellated with no diagonals, and their faces go straight into
        // addedFis.
        if (!Tessellate(sourceMesh, sourceFaceIndex, mesh, normal, bestSubVIs[0], new List<PolygonDiagonal>(), addedFis, addedVis, out error))
          return false;
        if (!Tessellate(sourceMesh, sourceFaceIndex, mesh, normal, bestSubVIs[1], new List<PolygonDiagonal>(), addedFis, addedVis, out error))
          return false;

        error = null;
        return true;
      }

      // Pick sub polygons based on incoming diagonal, we pick the sub polygon on the left and right
      if (diagonals.Count == 1)
      {
        List<int>[] subVisLhs;
        // The loop is cut at the diagonal's ends. The first part is treated as the left side and
        // the second as the right, and the faces from each are recorded on the diagonal.
        if (!polygon.GetSubPolygonVertexIndices(diagonals[0].I, diagonals[0].J, out subVisLhs, out error))
          return false;

        List<int> fisLhs = new List<int>();
        if (!Tessellate(sourceMesh, sourceFaceIndex, mesh, normal, subVisLhs[0], new List<PolygonDiagonal>(), fisLhs, addedVis, out error))
          return false;
        addedFis.AddRange(fisLhs);
        diagonals[0].LeftFaceIndices.AddRange(fisLhs);

        List<int> fisRhs = new List<int>();
        if (!Tessellate(sourceMesh, sourceFaceIndex, mesh, normal, subVisLhs[1], new List<PolygonDiagonal>(), fisRhs, addedVis, out error))
          return false;
        addedFis.AddRange(fisRhs);
        diagonals[0].RightFaceIndices.AddRange(fisRhs);

        return true;
      }

      // With several diagonals, the loop is split along the first one. The others go to whichever
      // half contains both of their ends. Any diagonal with ends in both halves crosses the first
      // one, and a vertex is added at the crossing.
      int diagonalIndex = 0;
      int[] diagonalVis = new []{diagonals[diagonalIndex].I, diagonals[diagonalIndex].J};
      List<int>[] subVis;
      if (!polygon.GetSubPolygonVertexIndices(diagonalVis[0], diagonalVis[1], out subVis, out error))
        return false;

      // The 3D line is used to place the new vertex. Its projection onto the plane is used to find
      // where the two diagonals cross.
      Line diagLine = new Line(Utilities.VertexPoint(mesh, diagonalVis[0]), Utilities.VertexPoint(mesh, diagonalVis[1]));
      Line projectedDiagLine = new Line(polygon.ProjectedVertexPoint(diagonalVis[0]), polygon.ProjectedVertexPoint(diagonalVis[1]));

      // Split diagonals into 3 categories, lhs, rhs, and split in prepartion of recursion
      List<KeyValuePair<int, Point3d>> splitDiagonalVis = new List<KeyValuePair<int, Point3d>>();
      List<PolygonDiagonal>[] newDiagonals = new[] { new List<PolygonDiagonal>(), new List<PolygonDiagonal>() };
      for (int i = 0; i < diagonals.Count; ++i)
      {
        if (i == diagonalIndex)
          continue;

        // Diagonal is contained in one of the sub polygons
        if (subVis[0].Contains(diagonals[i].I) && subVis[0].Contains(diagonals[i].J))
        {
          newDiagonals[0].Add(diagonals[i]);
          continue;
        }
        else if (subVis[1].Contains(diagonals[i].I) && subVis[1].Contains(diagonals[i].J))
        {
          newDiagonals[1].Add(diagonals[i]);
          continue;
        }

        // Not fully contained a sub polygon means it intersects the current diagonal and requires a new vertex
        Line line = new Line(Utilities.VertexPoint(mesh, diagonals[i].I), Utilities.VertexPoint(mesh, diagonals[i].J));
        Line projectedLine = new Line(polygon.ProjectedVertexPoint(diagonals[i].I), polygon.ProjectedVertexPoint(diagonals[i].J));

        double projectedDiagLineParam;
        double projectedLineParam;
        if (!Intersection.LineLine(projectedDiagLine, projectedLine, out projectedDiagLineParam, out projectedLineParam))
        {
          throw new NotImplementedException("Non intersecting diagonals not implemented.");
        }

        // The crossing has to fall strictly inside the first diagonal, away from its ends by 1e-6
        // of its length.
        if (projectedDiagLineParam <= 0.000001)
        {
          throw new NotImplementedException("Diagonal close to other diagonal not implemented");
        }

        if (projectedDiagLineParam >= 1.0 - 0.000001)
        {
          throw new NotImplementedException("Diagonal close to other diagonal not implemented");
        }

        // The two 3D diagonals need not meet, so the new vertex is the midpoint of the points on
        // each at the crossing parameters found in the plane. The projected midpoint is kept only
        // for sorting.
        Point3d sharedPoint = 0.5 * (diagLine.PointAt(projectedDiagLineParam) + line.PointAt(projectedLineParam));
        Point3d projectedSharedPoint = 0.5 * (projectedDiagLine.PointAt(projectedDiagLineParam) + projectedLine.PointAt(projectedLineParam));
        int sharedVi = Utilities.AddNewMeshVertex(sourceMesh, mesh, sourceFaceIndex, sharedPoint);
        splitDiagonalVis.Add(new KeyValuePair<int, Point3d>(sharedVi, projectedSharedPoint));
        addedVis.Add(sharedVi);

        // The crossing diagonal is cut at the new vertex, and each piece goes to the half holding
        // its old end. Both pieces share the original's left and right list objects, so faces
        // recorded on the pieces also land on the original.
        if (subVis[0].Contains(diagonals[i].I) && subVis[1].Contains(diagonals[i].J))
        {
          newDiagonals[0].Add(new PolygonDiagonal(diagonals[i].I, sharedVi, diagonals[i].LeftFaceIndices, diagonals[i].RightFaceIndices));
          newDiagonals[1].Add(new PolygonDiagonal(sharedVi, diagonals[i].J, diagonals[i].LeftFaceIndices, diagonals[i].RightFaceIndices));
        }
        else if (subVis[1].Contains(diagonals[i].I) && subVis[0].Contains(diagonals[i].J))
        {
          newDiagonals[1].Add(new PolygonDiagonal(diagonals[i].I, sharedVi, diagonals[i].LeftFaceIndices, diagonals[i].RightFaceIndices));
          newDiagonals[0].Add(new PolygonDiagonal(sharedVi, diagonals[i].J, diagonals[i].LeftFaceIndices, diagonals[i].RightFaceIndices));
        }
        else
        {
          throw new Exception("Tessellation failure: diagonal vertex index missing from split polygon");
        }
      }

      // Sort the new diagonal indices along the split diagonal and insert them via constructing updated indices for lhs and rhs split sub polys
      splitDiagonalVis.Sort((KeyValuePair<int, Point3d> x, KeyValuePair<int, Point3d> y) => projectedDiagLine.ClosestParameter(x.Value).CompareTo(projectedDiagLine.ClosestParameter(y.Value)));
      List<int> sortedVis = splitDiagonalVis.ConvertAll((t) => t.Key);
      for(int i = 0; i < 2; ++i)
      {
        string insertError;
        if (!Utilities.InsertBetween(subVis[i], diagonalVis[0], diagonalVis[1], sortedVis, out insertError))
        {
          error = string.Format("Tessellation failure: {0}", insertError);
          return false;
        }
      }

      // Recurse and update the present diagonal
      List<int> fisA = new List<int>();
      // Faces from the first half are recorded on the left of the first diagonal, and faces from
      // the second half on its right.
      if (!Tessellate(sourceMesh, sourceFaceIndex, mesh, normal, subVis[0], newDiagonals[0], fisA, addedVis, out error))
        return false;
      addedFis.AddRange(fisA);
      diagonals[diagonalIndex].LeftFaceIndices.AddRange(fisA);

      List<int> fisB = new List<int>();
      if (!Tessellate(sourceMesh, sourceFaceIndex, mesh, normal, subVis[1], newDiagonals[1], fisB, addedVis, out error))
        return false;
      addedFis.AddRange(fisB);
      diagonals[diagonalIndex].RightFaceIndices.AddRange(fisB);
      
      return true;
    }

    /// <summary>
    /// Builds meshOut from scratch: wire points are grouped by edge and by corner, then each source
    /// face is rebuilt. The face's corners and edge points become a vertex loop, and path segments
    /// crossing the face become diagonals for Tessellate. The method also fills faceMap, collects
    /// edges that must bound ngons, and converts the touched vertices to topology vertices. A face
    /// that fails to tessellate is reported and skipped, and the method still returns true.
    /// </summary>
    private bool Split(Mesh meshIn, out Mesh meshOut, List<MeshWirePoint> points, out List<int> faceMap, out List<int> forcedNgonBoundaryEdges, out HashSet<int> accessedTopVertexIndices)
    {
      HashSet<int> accessedVertexIndices = new HashSet<int>();
      faceMap = new List<int>();
      // Bit j of a face's entry is set when the face lies left of diagonal j of its source face.
      // Only the first 32 diagonals are recorded.
      List<uint> ngonSideData = new List<uint>(); // each face has 1 uint right, there can be no more than 32 sides per ngon in the current update

      meshOut = new Mesh();
      // Maps each meshIn vertex to its copy in meshOut, holding -1 until the vertex is copied.
      int[] vertexCorrespondenceIndices = new int[meshIn.Vertices.Count];
      Utilities.Fill(vertexCorrespondenceIndices, -1);
      // Edge points are grouped by topology edge and corner points by topology vertex. Wire points
      // of any other type are not grouped.
      List<MeshEdgePoint>[] edgeWirePoints = new List<MeshEdgePoint>[meshIn.TopologyEdges.Count];
      foreach (MeshWirePoint wirePoint in points)
      {
        if (wirePoint is MeshEdgePoint)
        {
          MeshEdgePoint mep = (MeshEdgePoint)wirePoint;
          if (edgeWirePoints[mep.EdgeIndex] == null)
            edgeWirePoints[mep.EdgeIndex] = new List<MeshEdgePoint>();
          edgeWirePoints[mep.EdgeIndex].Add(mep);
        }
      }

      List<MeshVertexPoint>[] vertexWirePoints = new List<MeshVertexPoint>[meshIn.TopologyVertices.Count];
      foreach (MeshWirePoint wirePoint in points)
      {
        if (wirePoint is MeshVertexPoint)
        {
          MeshVertexPoint mvp = (MeshVertexPoint)wirePoint;
          if (vertexWirePoints[mvp.TopVertexIndex] == null)
            vertexWirePoints[mvp.TopVertexIndex] = new List<MeshVertexPoint>();
          vertexWirePoints[mvp.TopVertexIndex].Add(mvp);
        }
      }

      for (int i = 0; i < edgeWirePoints.Length; ++i)
      {
        if (edgeWirePoints[i] != null)
        {
          // get point(s) and assign point(s) a new vertex index
          List<int> newVertexIndex = new List<int>();
          IndexPair topEdgeIndexPair = meshIn.TopologyEdges.GetTopologyVertices(i);

          int[] connectedFaces = meshIn.TopologyEdges.GetConnectedFaces(i);
          // On an edge shared by two faces that give the same vertex index pair, each edge point
          // gets one new vertex used by both faces, so the faces stay joined. Other edge points
          // get a vertex per face in the per-face pass.
          if (connectedFaces.Length == 2)
          {
            // vertices change
            IndexPair viA = Utilities.VertexIndices(meshIn, connectedFaces[0], topEdgeIndexPair[0], topEdgeIndexPair[1]);
            IndexPair viB = Utilities.VertexIndices(meshIn, connectedFaces[1], topEdgeIndexPair[0], topEdgeIndexPair[1]);

            bool sameWindingOrder = viA[0] == viB[0] && viA[1] == viB[1];
            if (sameWindingOrder)
            {
              foreach (MeshEdgePoint wirePoint in edgeWirePoints[i])
              {
                // A new vertex made on this edge within 0.00001 of the point is reused, so
                // coincident wire points share one vertex.
                if (wirePoint.NewVertexIndex(connectedFaces[0]) == -1 && wirePoint.NewVertexIndex(connectedFaces[1]) == -1)
                {
                  int ivertexIndex = -1;
                  for (int k = 0; k < newVertexIndex.Count; ++k)
                  {
                    if (Utilities.VertexPoint(meshOut, newVertexIndex[k]).DistanceTo(wirePoint.Point) < 0.00001)
                    {
                      ivertexIndex = newVertexIndex[k];
                    }
                  }
                  if (ivertexIndex == -1)
                  {
                    ivertexIndex = Utilities.AddNewMeshVertex(meshIn, meshOut, connectedFaces[0], wirePoint.Point);
                    newVertexIndex.Add(ivertexIndex);
                  }

                  wirePoint.SetNewVertexIndex(connectedFaces[0], ivertexIndex);
                  wirePoint.SetNewVertexIndex(connectedFaces[1], ivertexIndex);
                  accessedVertexIndices.Add(ivertexIndex);
                }
                else
                {
                  if (wirePoint.NewVertexIndex(connectedFaces[0]) != -1 || wirePoint.NewVertexIndex(connectedFaces[1]) != -1)
                    throw new Exception("One of the faces already has own vertex. This should not happen.");
                }
              }
            }
          }
        }
      }

      int failedTessellations = 0;
      for (int i = 0; i < meshIn.Faces.Count; ++i)
      {
        // The loop built below takes edge j as running from corner j−1 to corner j.
        int[] oldEdgeIndices = meshIn.TopologyEdges.GetEdgesForFace(i);
        int iWirePoints = 0;
        List<MeshEdgePoint>[] edgePoints = new List<MeshEdgePoint>[oldEdgeIndices.Length];
        for (int j = 0; j < oldEdgeIndices.Length; j++) // iterate through each edge of the face
        {
          edgePoints[j] = edgeWirePoints[oldEdgeIndices[j]];
          if (edgePoints[j] == null)
            edgePoints[j] = new List<MeshEdgePoint>();
          iWirePoints += edgePoints[j].Count;
          List<int> newVertexIndex = new List<int>();
          foreach (MeshEdgePoint wirePoint in edgePoints[j])
          {
            // Edge points with no vertex yet for this face get one here. Reuse within 0.00001
            // applies only among points on the same edge of this face.
            if (-1 == wirePoint.NewVertexIndex(i))
            {
              int ivertexIndex = -1;
              for (int k = 0; k < newVertexIndex.Count; ++k)
              {
                if (Utilities.VertexPoint(meshOut, newVertexIndex[k]).DistanceTo(wirePoint.Point) < 0.00001)
                {
                  ivertexIndex = newVertexIndex[k];
                }
              }

              if (ivertexIndex == -1)
              {
                ivertexIndex = Utilities.AddNewMeshVertex(meshIn, meshOut, i, wirePoint.Point);
                newVertexIndex.Add(ivertexIndex);
              }

              wirePoint.SetNewVertexIndex(i, ivertexIndex);
              accessedVertexIndices.Add(ivertexIndex);
            }
          }
        }

        MeshFace meshface = meshIn.Faces[i];
        int n = meshface.IsQuad ? 4 : 3;
        // Gathers every wire point that touches this face, on its edges or at its corners, as
        // candidate diagonal ends.
        List<MeshWirePoint> vis = new List<MeshWirePoint>();
        {
          foreach (List<MeshEdgePoint> edgeWPts in edgePoints)
            vis.AddRange(edgeWPts);
          for (int j = 0; j < n; ++j)
          {
            int originalVertexIndex = meshface[j];
            var ovi = meshIn.TopologyVertices.TopologyVertexIndex(originalVertexIndex);
            if (vertexWirePoints[ovi] != null)
              vis.AddRange(vertexWirePoints[ovi]);
          }
        }

        // Each corner is copied once. Normals and texture coordinates are copied only when meshIn
        // has one per vertex, which keeps them aligned with the vertices.
        for (int j = 0; j < n; j++)
        {
          int originalVertexIndex = meshface[j];
          if (vertexCorrespondenceIndices[originalVertexIndex] == -1)
          {
            vertexCorrespondenceIndices[originalVertexIndex] = meshOut.Vertices.Count;
            meshOut.Vertices.Add(Utilities.VertexPoint(meshIn, originalVertexIndex));
            if (meshIn.Normals.Count == meshIn.Vertices.Count)
              meshOut.Normals.Add(meshIn.Normals[originalVertexIndex]);
            if (meshIn.TextureCoordinates.Count == meshIn.Vertices.Count)
              meshOut.TextureCoordinates.Add(meshIn.TextureCoordinates[originalVertexIndex]);
          }

          // Wire points at this corner take the copied corner vertex as their vertex for this
          // face.
          var ovi = meshIn.TopologyVertices.TopologyVertexIndex(originalVertexIndex);
          if (vertexWirePoints[ovi] != null)
          {
            foreach (MeshVertexPoint wirePoint in vertexWirePoints[ovi])
            {
              wirePoint.SetNewVertexIndex(i, vertexCorrespondenceIndices[originalVertexIndex]);
              accessedVertexIndices.Add(vertexCorrespondenceIndices[originalVertexIndex]);
            }
          }
        }

        // Builds the face boundary loop. For each edge, its points are ordered by
        // Utilities.SortedList from the previous corner, and then the corner is appended. For
        // example, a triangle c0,c1,c2 with points p,q on edge 1 gives [c0, p, q, c1, c2]. An
        // index already in the loop is not added twice.
        List<int> loop = new List<int>();
        for (int j = 0; j < n; j++)
        {
          Point3d vertexBefore = Utilities.VertexPoint(meshOut, vertexCorrespondenceIndices[meshface[(j + n - 1) % n]]);
          List<MeshEdgePoint> sortedPts = Utilities.SortedList(edgePoints[j], vertexBefore);
          for (int k = 0; k < sortedPts.Count; k++)
          {
            if (!loop.Contains(sortedPts[k].NewVertexIndex(i)))
              loop.Add(sortedPts[k].NewVertexIndex(i));
          }
          loop.Add(vertexCorrespondenceIndices[meshface[j]]);
        }

        // Two wire points of this face that are neighbours on the path (their Index values differ
        // by one) become a diagonal, unless their vertices are already adjacent in the loop, since
        // then the path already follows the boundary.
        List<PolygonDiagonal> diags = new List<PolygonDiagonal>();
        for (int k = 0; k < vis.Count; ++k)
        {
          for (int j = k + 1; j < vis.Count; ++j)
          {
            MeshWirePoint wpA = vis[k];
            MeshWirePoint wpB = vis[j];
            if (wpA.Index == wpB.Index + 1 || wpA.Index + 1 == wpB.Index)
            {
              if (!Utilities.Consecutive(loop, wpA.NewVertexIndex(i), wpB.NewVertexIndex(i)))
                diags.Add(new PolygonDiagonal(wpA.NewVertexIndex(i), wpB.NewVertexIndex(i), new List<int>(), new List<int>()));
            }
          }
        }

        List<int> fis = new List<int>();

        // PlanarPolygon requires this normal to have unit length within 1e-6.
        Vector3d sourceMeshFaceNormal = Utilities.FaceNormal(meshIn, i, true);

        string error;
        // On failure, fis still holds any faces made before the error, and they are mapped below.
        if (!Tessellate(meshIn, i, meshOut, sourceMeshFaceNormal, loop, diags, fis, accessedVertexIndices, out error))
        {
          RhinoApp.WriteLine(error);
          ++failedTessellations;
        }

        // Extend map from new face index to original face index
        foreach (int fi in fis)
        {
          while (faceMap.Count < fi + 1)
            faceMap.Add(i);
          faceMap[fi] = i;
        }

        // Example: a face left of diags[0] but not of diags[1] stores binary 01, which is 1.
        foreach (int fi in fis)
        {
          while (ngonSideData.Count < fi + 1)
            ngonSideData.Add(0);

          // the bit values indicate if the ngon edge is on the left or right respectively
          ngonSideData[fi] = 0;
          uint bitVal = 1;
          for (int j = 0; j < Math.Min(32, diags.Count); ++j)
          {
            if (diags[j].LeftFaceIndices.Contains(fi))
              ngonSideData[fi] |= bitVal;
            bitVal *= 2;
          }
        }
      }

      // find NgonBoundary edges
      forcedNgonBoundaryEdges = new List<int>();
      // Two new faces from the same source face with different side bits lie on opposite sides of
      // some diagonal, so the edge between them is forced to be an ngon boundary.
      for (int i = 0; i < meshOut.TopologyEdges.Count; ++i)
      {
        bool addEdge = false;
        int[] connectedFaces = meshOut.TopologyEdges.GetConnectedFaces(i);
        if (connectedFaces.Length == 2)
        {
          int sourceFaceIndex0 = faceMap[connectedFaces[0]];
          int sourceFaceIndex1 = faceMap[connectedFaces[1]];
          if (sourceFaceIndex0 == sourceFaceIndex1)
          {
            // if faces are from the same ngon, add boundaryedge to list
            uint face0Sides = ngonSideData[connectedFaces[0]];
            uint face1Sides = ngonSideData[connectedFaces[1]];

            if (face0Sides != face1Sides)
            {
              forcedNgonBoundaryEdges.Add(i);
              addEdge = true;
            }
          }

          // cull new facet boundaries along "split to a single point edges"
          if (!addEdge)
          {
            int ei = Utilities.ConnectingEdge(meshIn, sourceFaceIndex0, sourceFaceIndex1);
            if (ei >= 0 && ei < meshIn.TopologyEdges.Count)
            {
              IndexPair topVertexIndexPair = meshIn.TopologyEdges.GetTopologyVertices(ei);
              if (vertexWirePoints[topVertexIndexPair[0]] != null && vertexWirePoints[topVertexIndexPair[1]] != null)
              {
                for(int j = 0; j < vertexWirePoints[topVertexIndexPair[0]].Count; j++)
                {
                  for (int k = 0; k < vertexWirePoints[topVertexIndexPair[1]].Count; k++)
                  {
                    if (
                      vertexWirePoints[topVertexIndexPair[0]][j].Index == vertexWirePoints[topVertexIndexPair[1]][k].Index + 1 ||
                      vertexWirePoints[topVertexIndexPair[1]][k].Index == vertexWirePoints[topVertexIndexPair[0]][j].Index + 1 )
                    {
                      forcedNgonBoundaryEdges.Add(i);
                      addEdge = true;
                      break;
                    }
                  }
                  if (addEdge)
                    break;
                }
              }
            }
          }
        }
      }

      // Vertex indices in meshOut are converted to topology vertex indices for the snapping step.
      accessedTopVertexIndices = new HashSet<int>();
      foreach (int vi in accessedVertexIndices)
      {
        int topVi = meshOut.TopologyVertices.TopologyVertexIndex(vi);
        accessedTopVertexIndices.Add(topVi);
      }

      return true;
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The command returns Cancel when the license check fails.
      if (!ELBETOLicenseCheck.CheckLicense())
        return Result.Cancel;

      Result rc = SelectMesh(doc, out MeshObject meshObject);
      if (rc != Result.Success)
        return rc;

      doc.Objects.UnselectAll(false);
      rc = PickPoints(doc, mode, meshObject, out List<MeshWirePoint> points);
      if (rc != Result.Success)
        return rc;
      // If no points were picked, the document is left unchanged and the result is Nothing.
      if (meshObject != null && meshObject.MeshGeometry != null && points != null && points.Count > 0)
      {
        Mesh meshIn = meshObject.MeshGeometry;
        Mesh meshOut;
        List<int> faceMap;
        List<int> forcedNgonBoundaryEdges;
        HashSet<int> accessedTopVertexIndices;
        if (!Split(meshIn, out meshOut, points, out faceMap, out forcedNgonBoundaryEdges, out accessedTopVertexIndices))
          return Result.Failure;

        NgonTool ngonTool = new NgonTool(meshOut);
        string error, warning;

        // An ngon failure aborts before the document is touched. A warning is printed, and the
        // command carries on.
        if (!ngonTool.DoNgons(meshIn, faceMap, forcedNgonBoundaryEdges, out error, out warning))
        {
          RhinoApp.WriteLine(error);
          return Result.Failure;
        }
        else
        {
          if (warning != null)
            RhinoApp.WriteLine(warning);
        }

        string outstr;
        // Snaps only the touched topology vertices to the geometry of the stored retopo objects,
        // using the stored offset. Ids that no longer resolve to an object are skipped.
        if (RetopoSettings.Instance.RetopoSnapEnabled)
        {
          List<GeometryBase> snapGeo = new List<GeometryBase>();
          foreach(Guid id in RetopoSettings.Instance.RetopoObjectIds)
          {
            RhinoObject ro = doc.Objects.FindId(id);
            if (ro != null)
            {
              GeometryBase geo = ro.Geometry;
              if (geo != null)
                snapGeo.Add(geo);
            }
          }

          double offsetDistance = RetopoSettings.Instance.RetopoOffset;
          if (!Utilities.RetopoSnap(meshOut, accessedTopVertexIndices, snapGeo, offsetDistance, out error))
          {
            RhinoApp.WriteLine(error);
            return Result.Failure;
          }
        }

        if (!meshOut.IsValidWithLog(out outstr))
          return Result.Failure;

        // Replacing the geometry keeps the original object's id.
        if (!doc.Objects.Replace(meshObject.Id, meshOut))
          return Result.Failure;

        doc.Views.Redraw();
        return Result.Success;
      }
      return Result.Nothing;
    }

    /// <summary>
    /// Holds a loop of mesh vertex indices and their 3D points. It also holds a plane through the
    /// points' average with the given normal, and each point's plane coordinates stored as (u, v,
    /// 0). The constructor throws on a null mesh, a normal not of unit length within 1e-6, fewer
    /// than three indices, or an index that is out of range or repeated.
    /// </summary>
    internal class PlanarPolygon
    {
      public Mesh _mesh;
      public List<int> _vertexIndices;
      public List<Point3d> _vertexPoints;
      public Plane _plane;
      public List<Point3d> _projectedVertexPoints;

      public PlanarPolygon(Mesh mesh, Vector3d planeNormal, List<int> vertexIndices)
      {
        if (null == mesh)
          throw new ArgumentException("Planar polygon constructor: mesh parameter is null");
        if (planeNormal.Length < 1.0 - 0.000001 || planeNormal.Length > 1.0 + 0.000001)
          throw new ArgumentException("Planar polygon constructor: invalid plane normal parameter");
        if (vertexIndices == null || vertexIndices.Count < 3)
          throw new ArgumentException("Planar polygon constructor: invalid vertex index list parameter");

        for (int i = 0; i < vertexIndices.Count; ++i)
        {
          int vi = vertexIndices[i];
          if (vi < 0 || vi >= mesh.Vertices.Count)
            throw new ArgumentException("Planar polygon constructor: invalid vertex index");

          for (int j = i + 1; j < vertexIndices.Count; ++j)
          {
            int vj = vertexIndices[j];
            if (vi == vj)
              throw new ArgumentException("Planar polygon constructor: duplicate vertex indices");
          }
        }

        _mesh = mesh;
        _vertexIndices = new List<int>(vertexIndices);
        _vertexPoints = new List<Point3d>();
        _vertexIndices.ForEach((int vi) => { _vertexPoints.Add(Utilities.VertexPoint(_mesh, vi)); });
        // Putting the origin at the average keeps the projected coordinates centred near zero.
        _plane = new Plane(Utilities.Average(_vertexPoints), planeNormal);
        if (!_plane.IsValid)
          throw new System.Exception("Planar polygon constructor: plane invalid");

        _projectedVertexPoints = new List<Point3d>();
        foreach (Point3d pt in _vertexPoints)
        {
          double u, v;
          if (!_plane.ClosestParameter(pt, out u, out v))
            throw new Exception("Planar polygon constructor: could not project point to plane");
          // Setting z to zero lets later 2D tests compare turning direction against the Z axis.
          _projectedVertexPoints.Add(new Point3d(u, v, 0.0));
        }
      }

      /// <summary>
      /// Walks the loop and switches the target list at each diagonal end; both ends are added to
      /// both lists. For example, loop [a,b,c,d,e] with diagonal (b,d) gives [a,b,d,e] and [b,c,d].
      /// Which part comes first depends on loop position, not on the order of the ends.
      /// </summary>
      public bool GetSubPolygonVertexIndices(int diagonalVertexIndex0, int diagonalVertexIndex1, out List<int>[] subVis, out string error)
      {
        int subIndex = 0;
        subVis = new[] { new List<int>(), new List<int>() };
        // Add in all vertices to the sub polygons
        for (int i = 0; i < _vertexIndices.Count; ++i)
        {
          if (_vertexIndices[i] == diagonalVertexIndex0 || _vertexIndices[i] == diagonalVertexIndex1)
          {
            subVis[0].Add(_vertexIndices[i]);
            subVis[1].Add(_vertexIndices[i]);
            subIndex = 1 - subIndex;
          }
          else
          {
            subVis[subIndex].Add(_vertexIndices[i]);
          }
        }

        error = null;
        return true;
      }

      internal void AddToDoc(RhinoDoc doc)
      {
        List<Point3d> pts = new List<Point3d>(_vertexPoints);
        // Repeating the first point closes the polyline.
        pts.Add(pts[0]);
        doc.Objects.AddPolyline(pts);
      }
    }

    /// <summary>
    /// Adds a degeneracy check, a convexity flag, an interior angle per vertex, and the minimum and
    /// maximum angles with their indices. If two consecutive projected points are closer than
    /// ZeroTolerance, _isValid stays false with _error set, and the angle fields keep their
    /// defaults.
    /// </summary>
    internal class ConvexPlanarPolygon : PlanarPolygon
    {
      public bool _isValid;
      public bool _isConvex = true;
      public string _error;

      public double[] _vertexAngles;
      public double _vertexAngleMin;
      public double _vertexAngleMax;
      public int _vertexAngleMinIndex = -1;
      public int _vertexAngleMaxIndex = -1;

      public ConvexPlanarPolygon(Mesh mesh, Vector3d planeNormal, List<int> vertexIndices)
        : base(mesh, planeNormal, vertexIndices)
      {
        // For each run of three projected points with a clear bend, a negative Z component of
        // Utilities.Normal marks the polygon as not convex.
        for (int i = 0; i < _vertexIndices.Count; ++i)
        {
          Point3d pt0 = _projectedVertexPoints[i];
          Point3d pt1 = _projectedVertexPoints[(i + 1) % _projectedVertexPoints.Count];
          Point3d pt2 = _projectedVertexPoints[(i + 2) % _projectedVertexPoints.Count];

          if (pt0.DistanceTo(pt1) < RhinoMath.ZeroTolerance)
          {
            _error = "Convex planar polygon constructor: polygon degenerate";
            _isValid = false;
            return;
          }

          // Vertices are stored as floats, so a straight corner, such as a wire point on an edge,
          // lies off the line through its neighbours by their rounding; only a clearer bend is tested.
          Line l = new Line(pt0, pt2);
          Point3d ptClosest = l.ClosestPoint(pt1, false);
          // The tolerance grows with the plane's distance from the world origin and with the
          // corner's span. For example, an origin 1000 units away and a span of 2 give 1e-6 ×
          // 1003, about 0.001.
          if (ptClosest.DistanceTo(pt1) > 1e-6 * (1.0 + _plane.Origin.DistanceTo(Point3d.Origin) + pt0.DistanceTo(pt2)))
          {
            if (Utilities.Normal(pt0, pt1, pt2) * Vector3d.ZAxis < 0.0)
              _isConvex = false;
          }
        }

        _vertexAngles = new double[_vertexIndices.Count];
        for (int i = 0; i < _vertexIndices.Count; ++i)
        {
          Point3d pt0 = _projectedVertexPoints[i];
          Point3d pt1 = _projectedVertexPoints[(i + 1) % _projectedVertexPoints.Count];
          Point3d pt2 = _projectedVertexPoints[(i + 2) % _projectedVertexPoints.Count];
          Vector3d v1 = pt0 - pt1;
          Vector3d v2 = pt2 - pt1;
          if (!v1.Unitize() || !v2.Unitize())
            throw new Exception("Convex planar polygon constructor: degeneracy check passed through degenerate edge");
          // The angle is stored at the middle vertex. Acos gives a value from 0 to π, so a square
          // corner is π/2 and a straight corner is π.
          _vertexAngles[(i + 1) % _projectedVertexPoints.Count] = Math.Acos(v1 * v2);
        }

        _vertexAngleMin = _vertexAngles[0];
        _vertexAngleMinIndex = 0;
        _vertexAngleMax = _vertexAngles[0];
        _vertexAngleMaxIndex = 0;
        // If two angles tie, the first index is kept.
        for (int i = 1; i < _vertexAngles.Length; ++i)
        {
          if (_vertexAngles[i] < _vertexAngleMin)
          {
            _vertexAngleMin = _vertexAngles[i];
            _vertexAngleMinIndex = i;
          }
          if (_vertexAngles[i] > _vertexAngleMax)
          {
            _vertexAngleMax = _vertexAngles[i];
            _vertexAngleMaxIndex = i;
          }
        }
        _isValid = true;
      }

      /// <summary>
      /// Linear lookup by mesh vertex index. It throws if the vertex is not in this loop.
      /// </summary>
      public Point3d ProjectedVertexPoint(int vertexIndex)
      {
        for (int i = 0; i < _vertexIndices.Count; ++i)
        {
          if (_vertexIndices[i] == vertexIndex)
            return _projectedVertexPoints[i];
        }

        throw new ArgumentException("Given mesh vertex is not part of this polygon");
      }

      internal int SelectBestDiagonal(List<PolygonDiagonal> diagonals)
      {
        if (diagonals.Count == 0)
          throw new ArgumentException("Empty diagonal list");

        if (diagonals.Count == 1)
          return 0;

        throw new NotImplementedException("SelectBestDiagonal is not implemented");
      }

      internal bool IsOnEdge(PolygonDiagonal diagonal, out bool bSameOrientation, double tolerance)
      {
        int vi0 = _vertexIndices.IndexOf(diagonal.I);
        int vi1 = _vertexIndices.IndexOf(diagonal.J);
        if (vi0 < 0 || vi1 < 0)
          throw new ArgumentException("Invalid diagonal");

        Line line = new Line(_vertexPoints[vi0], _vertexPoints[vi1]);

        bool inSameOrientation = true;
        for (int i = vi0; i != vi1; i = (i + 1) % _vertexIndices.Count)
        {
          Point3d pt = line.ClosestPoint(_vertexPoints[i], true);
          if (pt.DistanceTo(_vertexPoints[i]) > tolerance)
          {
            inSameOrientation = false;
            break;
          }
        }
        if (inSameOrientation)
        {
          bSameOrientation = true;
          return true;
        }

        bool inOppositeOrientation = true;
        for (int i = vi1; i != vi0; i = (i + 1) % _vertexIndices.Count)
        {
          Point3d pt = line.ClosestPoint(_vertexPoints[i], true);
          if (pt.DistanceTo(_vertexPoints[i]) > tolerance)
          {
            inOppositeOrientation = false;
            break;
          }
        }
        if (inOppositeOrientation)
        {
          bSameOrientation = false;
          return true;
        }

        bSameOrientation = false;
        return false;
      }
    }

    /// <summary>
    /// Stores the two vertex indices and the left and right face lists. The lists are kept by
    /// reference, so diagonals built from the same lists share recorded faces.
    /// </summary>
    internal class PolygonDiagonal
    {
      private IndexPair _vertexIndices;
      private List<int> _leftFis;
      private List<int> _rightFis;

      public PolygonDiagonal(int viI, int viJ, List<int> leftFis, List<int> rightFis)
      {
        if (leftFis == null || rightFis == null)
          throw new ArgumentException("Null face lists passed to PolygonDiagonal constructor");

        I = viI;
        J = viJ;
        _leftFis = leftFis;
        _rightFis = rightFis;
      }

      public int I
      {
        get { return _vertexIndices.I; }
        set { _vertexIndices.I = value; }
      }
      public int J
      {
        get { return _vertexIndices.J; }
        set { _vertexIndices.J = value; }
      }
      public int this[int index]
      {
        get { return _vertexIndices[index]; }
        set { _vertexIndices[index] = value; }
      }
      public List<int> LeftFaceIndices
      {
        get { return _leftFis; }
      }
      public List<int> RightFaceIndices
      {
        get { return _rightFis; }
      }
    }

  }
}
