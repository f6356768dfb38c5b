/*
 * Bridges selected naked manifold mesh edges with a new strip of faces. The user picks edges until
 * EdgeBridger accepts the selection. An EdgeBridgerGetSettings prompt then previews the bridge
 * while the segments, join, weld angle, smoothness and retopology snap options are changed and
 * saved in BridgeCommandSettings and RetopoSettings. Pressing Enter takes the previewed mesh,
 * which may be snapped to retopology objects, and then orients it, recomputes its normals and
 * welds it. The result is added either alone or joined with the source meshes, which are deleted.
 * Object snap is forced on with point snapping during the command and restored in a finally block.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.ApplicationSettings;
using Rhino.Input.Custom;
using System.Collections.Generic;
using System;

namespace MeshUtilities
{
  public class BridgeCommand : Command
  {
    /// <summary>
    /// Set by the constructor, so Instance returns the most recently constructed command.
    /// </summary>
    static BridgeCommand _instance;
    public BridgeCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the BridgeCommand command.</summary>
    public static BridgeCommand Instance
    {
      get { return _instance; }
    }

    /// <summary>
    /// Chooses the interactive bridging path; when false, a valid selection only leads to the snap
    /// settings being restored and Success being returned.
    /// </summary>
    public static bool FullVersion = true;

    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "Bridge"; }
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // checkout license
      if (!ELBETOLicenseCheck.CheckLicense())
      {
        return Rhino.Commands.Result.Cancel;
      }

      EdgeBridger bridger = null;
      // Repeats the edge pick until EdgeBridger validates it. A failed validation prints its log
      // and asks again, while any pick result other than an object cancels the command.
      while(true)
      {
        MeshSubObjectSelection selection = null;
        var rc = MeshUtilities.Utilities.GetMeshEdges(doc, mode, ref selection, new Utilities.GetMeshEdgesParameters { Prompt = "Select edges to bridge", OnlyManifold = true, OnlyNaked = true, AllowPreSelection = true });
        if (rc != Rhino.Input.GetResult.Object)
          return Rhino.Commands.Result.Cancel;
        bridger = new EdgeBridger(doc, selection);
        string strLog;
        if (bridger.ValidateSelection(out strLog))
          break;
        RhinoApp.WriteLine(strLog);
        bridger = null;
      }
      // The original snap state is saved here and put back in the finally block, so cancelled or
      // failed runs leave the user's snap settings as they were.
      bool originalOsnap = ModelAidSettings.Osnap;
      ModelAidSettings.Osnap = true;  // turn on osnap so use can easily move bridge edge to other edge
      var originalModes = ModelAidSettings.OsnapModes;
      ModelAidSettings.OsnapModes |= OsnapModes.Point;

      try
      {
        if (FullVersion)
        {
          Mesh mesh = null;
          HashSet<int> bridgeTopVertices = null;
          // Each option starts from the saved settings; segments are at least 1, the weld angle is
          // 0 to 180 degrees and smoothness is 0 to 1.
          OptionInteger segs = new OptionInteger(BridgeCommandSettings.Instance.Segments, true, 1);
          OptionToggle join = new OptionToggle(BridgeCommandSettings.Instance.JoinOutput, "No", "Yes");
          OptionDouble weldAngle = new OptionDouble(BridgeCommandSettings.Instance.WeldAngleDeg, 0, 180);
          OptionDouble smoothness = new OptionDouble(BridgeCommandSettings.Instance.Smoothness, 0.0, 1.0);
          OptionToggle retopoSnap = new OptionToggle(RetopoSettings.Instance.RetopoSnapEnabled, "Off", "On");
          OptionDouble retopoOffset = new OptionDouble(RetopoSettings.Instance.RetopoOffset);
          using (EdgeBridgerGetSettings gp = new EdgeBridgerGetSettings(bridger, join.CurrentValue, weldAngle.CurrentValue))
          {
            gp.SetCommandPrompt("Bridge options");
            gp.AcceptNothing(true);
            var rc = GetResult.Option;
            // Options are rebuilt on each pass because RetopoOffset and RetopoObjects appear only
            // while RetopoSnap is on, so option indexes shift; indexes of options not added stay
            // -1 and never match.
            while (true)
            {
              int idxRetopoToggle = -1;
              int idxRetopoDouble = -1;
              int idxRetopoSelect = -1;
              gp.ClearCommandOptions();
              int idxSegs = gp.AddOptionInteger("Segments", ref segs);
              int idxJoin = gp.AddOptionToggle("JoinOutput", ref join);
              int idxWeld = gp.AddOptionDouble("WeldAngle", ref weldAngle, "Weld angle in degrees");
              int idxSmoothness = gp.AddOptionDouble("Smoothness", ref smoothness);
              idxRetopoToggle = gp.AddOptionToggle("RetopoSnap", ref retopoSnap);
              if (retopoSnap.CurrentValue)
              {
                idxRetopoDouble = gp.AddOptionDouble("RetopoOffset", ref retopoOffset);
                idxRetopoSelect = gp.AddOption("RetopoObjects");
              }
              // Pushing the current values into the getter before Get lets its setters update the
              // bridger, so the dynamic preview shows them.
              gp.Segments = segs.CurrentValue;
              gp.JoinOutput = join.CurrentValue;
              gp.WeldAngleDeg = weldAngle.CurrentValue;
              gp.Smoothness = smoothness.CurrentValue;
              // An option pick saves the changed value and loops again; a picked point goes to the
              // bridger's click handler and loops again; any other result leaves the loop.
              rc = gp.Get();
              if (rc == GetResult.Option && idxRetopoToggle == gp.Option().Index)
                RetopoSettings.Instance.RetopoSnapEnabled = retopoSnap.CurrentValue;
              else if (rc == GetResult.Option && idxRetopoDouble == gp.Option().Index)
                RetopoSettings.Instance.RetopoOffset = retopoOffset.CurrentValue;
              else if (rc == GetResult.Option && idxRetopoSelect == gp.Option().Index)
                RetopoSettings.SelectRetopoObjects(doc, mode, false, true);
              else if (rc == GetResult.Option && idxSegs == gp.Option().Index)
                BridgeCommandSettings.Instance.Segments = segs.CurrentValue;
              else if (rc == GetResult.Option && idxJoin == gp.Option().Index)
                BridgeCommandSettings.Instance.JoinOutput = join.CurrentValue;
              else if (rc == GetResult.Option && idxWeld == gp.Option().Index)
                BridgeCommandSettings.Instance.WeldAngleDeg = weldAngle.CurrentValue;
              else if (rc == GetResult.Option && idxSmoothness == gp.Option().Index)
                BridgeCommandSettings.Instance.Smoothness = smoothness.CurrentValue;
              else if (rc != GetResult.Option)
              {
                if (rc != GetResult.Point)
                  break;
                bridger.OnClick(gp.Point());
              }
            }
            // Enter (Nothing) accepts the previewed bridge, Cancel stops, and any other ending
            // result is reported as Failure.
            if (rc == GetResult.Cancel)
              return Rhino.Commands.Result.Cancel;
            if (rc == GetResult.Nothing)
            {
              mesh = Geometry.GetMesh(bridger.BridgeMesh);
              bridgeTopVertices = bridger.BridgeTopVertices;
            }
            else
              return Rhino.Commands.Result.Failure;
          }
          // A null or invalid bridge is only reported and still returns Success, so nothing is
          // added to the document.
          if (mesh == null)
          {
            RhinoApp.WriteLine("Bridging created null mesh");
            return Rhino.Commands.Result.Success;
          }
          else
          {
            string log;
            if(!mesh.IsValidWithLog(out log))
            {
              RhinoApp.WriteLine("Bridging created invalid mesh");
              return Rhino.Commands.Result.Success;
            }
          }

          // Snapping moves the bridge's top vertices toward the retopology objects that still
          // resolve in the document, using RetopoOffset; ids that no longer resolve are skipped.
          if (RetopoSettings.Instance.RetopoSnapEnabled)
          {
            List<GeometryBase> snapObjects = new List<GeometryBase>();
            foreach (Guid id in RetopoSettings.Instance.RetopoObjectIds)
            {
              RhinoObject obj = doc.Objects.FindId(id);
              if (obj != null)
              {
                GeometryBase geometry = obj.Geometry;
                if (geometry != null)
                  snapObjects.Add(geometry);
              }
            }
            double snapOffset = RetopoSettings.Instance.RetopoOffset;
            string log;
            if (!Utilities.RetopoSnap(mesh, bridgeTopVertices, snapObjects, snapOffset, out log))
            {
              RhinoApp.WriteLine("Retopo snap failed: {0}", log);
              return Rhino.Commands.Result.Failure;
            }
          }

          // Degrees to radians for the welder; for example 30 degrees gives 30 / 180 * π ≈ 0.5236.
          double weldAngleRad = weldAngle.CurrentValue / 180.0 * Math.PI;
          // orient bridge mesh outward so that when it is added to doc, and
          // added to other mesh faces are consistent, and the weld normals are correct
          MeshUtilities.MeshFaceAutoOrient.Orient(new MeshGeometry(mesh), 0);

          // make sure face and vertex normals are recomputed
          mesh.FaceNormals.ComputeFaceNormals();
          mesh.Normals.ComputeNormals();

          // see if we should join output mesh with source mesh
          if (join.CurrentValue)
          {
            // The copy of the bridge comes first, so the bridge faces keep indices 0 to
            // Faces.Count-1 and each source mesh is appended after them; a 12-face bridge keeps
            // faces 0 to 11.
            Mesh joinTarget = mesh.DuplicateMesh();
            foreach (Guid id in bridger.ObjectIds)
            {
              MeshObject meshObj = doc.Objects.FindId(id) as MeshObject;
              if (meshObj != null)
              {
                if (meshObj.MeshGeometry != null)
                  joinTarget.Append(meshObj.MeshGeometry);
                // Each source mesh object found is deleted once its geometry is appended, so the
                // joined result takes its place.
                doc.Objects.Delete(id, true);
              }
            }

            // make sure mesh normals do not zero length
            if (joinTarget.FaceNormals.Count != joinTarget.Faces.Count)
              joinTarget.FaceNormals.Clear();
            // Orientation and welding are given only the bridge face range within the joined mesh.
            MeshUtilities.MeshFaceAutoOrient.Orient(new MeshGeometry(joinTarget), Utilities.ListFromRange(0, mesh.Faces.Count-1));
            MeshWelder welder = new MeshWelder(joinTarget, Utilities.ListFromRange(0, mesh.Faces.Count-1), weldAngleRad);
            welder.Execute();
            // A failed add only prints a message; the source objects have already been deleted by
            // this point.
            if (doc.Objects.AddMesh(joinTarget) == Guid.Empty)
              RhinoApp.WriteLine("Bridged mesh could not be added to document");
          }
          else
          {
            // weld bridge mesh normals
            MeshWelder welder = new MeshWelder(mesh, Utilities.ListFromRange(0, mesh.Faces.Count-1), weldAngleRad);
            welder.Execute();

            if (doc.Objects.AddMesh(mesh) == Guid.Empty)
              RhinoApp.WriteLine("Bridged mesh could not be added to document");
          }
        }
      }
      finally
      {
        ModelAidSettings.Osnap = originalOsnap;
        ModelAidSettings.OsnapModes = originalModes;
      }
      return Rhino.Commands.Result.Success;
    }
  }
}
