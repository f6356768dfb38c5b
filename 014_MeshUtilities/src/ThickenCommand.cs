/*
 * Replaces each selected mesh object with a thickened copy. After a check that can cancel the run,
 * the user picks one or more meshes. With FullVersion true, an interactive prompt started at the
 * selection's bounding-box center returns result meshes keyed by object id. Otherwise every mesh
 * is thickened by one unit through Thickener. Valid results replace their sources, and all
 * failures are reported as one count.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace MeshUtilities
{
  public class ThickenCommand : Command
  {
    static ThickenCommand _instance;
    public ThickenCommand()
    {
      _instance = this;
    }
    ///<summary>The only instance of the ThickenCommand command.</summary>
    public static ThickenCommand Instance
    {
      get { return _instance; }
    }
    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "Thicken"; }
    }

    /// <summary>
    /// Public static switch: true runs the interactive branch, false the fixed one-unit branch.
    /// </summary>
    public static bool FullVersion = true;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!ELBETOLicenseCheck.CheckLicense())
      {
        return Result.Cancel;
      }

      List<ObjRef> references = null;
      using (GetObject go = new GetObject())
      {
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
        // GetMultiple(1,0) requires at least one mesh and sets no upper limit; any outcome other
        // than picked objects cancels.
        if (go.GetMultiple(1,0) != GetResult.Object)
          return Result.Cancel;
        references = new List<ObjRef>(go.Objects());
      }
      if (null == references || references.Count == 0)
        return Result.Cancel;

      if( FullVersion )
      { 
        //find bounding box center of all the object
        BoundingBox bb = BoundingBox.Empty;
        foreach (ObjRef objRef in references)
        {
          Mesh mesh = objRef.Mesh();
          if (null != mesh)
            bb.Union(mesh.GetBoundingBox(false));
        }
        // BoundingBox.Empty stays invalid until a mesh is unioned in, so the origin is used only
        // when no reference yields a mesh.
        Point3d basePoint = bb.IsValid ? bb.Center : Point3d.Origin;

        Dictionary<Guid, Mesh> thickenedMeshes = new Dictionary<Guid, Mesh>();

        // The stored setting gives the initial state; true maps to Vector3d.Zero and false to
        // Vector3d.Unset as the direction handed to the getter.
        OptionToggle toggle = new OptionToggle(ThickenCommandSettings.Instance.FixedDirection, "VertexNormal", "Normal");

        using (ThickenGetPoint gp = new ThickenGetPoint(doc, references, basePoint, 0, toggle.CurrentValue ? Vector3d.Zero : Vector3d.Unset))
        {
          gp.SetCommandPrompt("Thicken amount. Select point");
          gp.AddOptionToggle("Basis", ref toggle);
          int setBasePointIndex = gp.AddOption("SetBasePoint");
          // Typed numbers are accepted, zero included, but pressing Enter with no input is not.
          gp.AcceptNumber(true, false);

          GetResult res = GetResult.Option;
          // Each option returns GetResult.Option, so the prompt repeats until a point, a number or
          // another result ends it. Base point and direction are reapplied before every Get so
          // that a toggle or a new base point takes effect.
          while (res == GetResult.Option)
          {
            gp.SetBasePoint(gp.ReferencePoint, true);
            gp.Direction = toggle.CurrentValue ? Vector3d.Zero : Vector3d.Unset;
            res = gp.Get();
            if (res == GetResult.Option && gp.OptionIndex() == setBasePointIndex)
            {
              using (GetPoint throwAway = new GetPoint())
              {
                throwAway.SetCommandPrompt("BasePoint");
                if (throwAway.Get() == GetResult.Point)
                {
                  gp.ReferencePoint = throwAway.Point();
                  gp.SetBasePoint(gp.ReferencePoint, true);
                }
              }
            }
            // The toggle is saved on every option pass, so it persists even if the command is
            // later cancelled.
            ThickenCommandSettings.Instance.FixedDirection = toggle.CurrentValue;
          }

          // A picked point and a typed number both take the meshes the getter already holds; any
          // other non-cancel result, such as Nothing, returns Failure.
          if (res == GetResult.Point)
          {
            thickenedMeshes = gp.ThickenedMeshes();
          }
          else if (res == GetResult.Number)
          {
            thickenedMeshes = gp.ThickenedMeshes();
          }
          else if (res == GetResult.Cancel)
          {
            return Result.Cancel;
          }
          else
          {
            return Result.Failure;
          }
        }

        // Meshes missing from the result are already counted as failures; null, invalid or
        // unreplaceable meshes are added below.
        int failCount = references.Count - thickenedMeshes.Count;
        foreach (KeyValuePair<Guid, Mesh> pair in thickenedMeshes)
        {
          string rhinoObjectLogEntry;
          if (null == pair.Value || !pair.Value.IsValidWithLog(out rhinoObjectLogEntry))
          {
            failCount++;
          }
          else if (!doc.Objects.Replace(pair.Key, pair.Value))
          {
            failCount++;
          }
        }

        if (0 < failCount)
        {
          RhinoApp.WriteLine("Failed thicken on {0} object(s)", failCount);
        }
      }
      else
      {
        int failCount = 0;
        foreach (ObjRef r in references)
        {
          Guid id = r.ObjectId;
          // References that are not mesh objects are skipped without adding to failCount.
          MeshObject meshObj = r.Object() as MeshObject;
          if (meshObj == null)
            continue;
          // A zero direction makes Thickener offset along the unitized sum of the vertex normals.
          Thickener t = new Thickener(meshObj.MeshGeometry) { Amount = 1, Direction = Vector3d.Zero };
          Mesh resultMesh;
          t.Result(out resultMesh);
          if (null != resultMesh)
          {
            string rhinoObjectLogEntry;
            if (!resultMesh.IsValidWithLog(out rhinoObjectLogEntry))
            {
              failCount++;
            }
            else if (!doc.Objects.Replace(id, resultMesh))
            {
              failCount++;
            }
          }
          else
          {
            failCount++;
          }
        }

        if (0 < failCount)
        {
          RhinoApp.WriteLine("Failed thicken on {0} object(s)", failCount);
        }
      }

      // Success is returned even when some objects failed; failures show only in the command-line
      // message.
      return Result.Success;
    }
  }
}
