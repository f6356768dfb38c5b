/*
 * Extrudes selected mesh faces, edges and ngons, then replaces each affected mesh in the document
 * with its extruded version. Components come from the current selection, from an interactive pick,
 * or from the EdgeLoop option. When FullVersion is set, an ExtrudeGetPoint loop lets the user
 * choose the direction, the WCS/UVN basis and the base point before a distance is given by a point
 * or a number. Otherwise a fixed translation is applied. ExtrudeCommandSettings keeps the
 * direction and basis between runs. Each result is validated before replacement, and failures are
 * counted and printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace MeshUtilities
{
  /// <summary>
  /// Lazily created singleton that keeps the last chosen direction and basis, so later runs of the
  /// command start from them.
  /// </summary>
  internal class ExtrudeCommandSettings
  {
    static ExtrudeCommandSettings _instance;

    /// <summary>
    /// Private constructor, so the shared Instance is the only way to get settings.
    /// </summary>
    ExtrudeCommandSettings()
    {
    }

    public static ExtrudeCommandSettings Instance
    {
      get
      {
        if(_instance == null)
        {
          _instance = new ExtrudeCommandSettings();
        }
        return _instance;
      }
    }

    /// <summary>
    /// False means the WCS basis and true means UVN, matching the off/on labels of the toggle built
    /// in RunCommand.
    /// </summary>
    bool _uvnMode;
    public bool UvnMode
    {
      get { return _uvnMode; }
      set { _uvnMode = value; }
    }

    ExtrudeDirection _direction;
    public ExtrudeDirection Direction
    {
      get { return _direction; }
      set { _direction = value; }
    }
  }

  /// <summary>
  /// The constructor stores the constructed command in a static field that Instance returns.
  /// </summary>
  public class ExtrudeCommand : Command
  {
    static ExtrudeCommand _instance;

    public ExtrudeCommand()
    {
      _instance = this;
    }

    public static ExtrudeCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "Extrude"; }
    }

    /// <summary>
    /// Public static switch that selects the interactive distance path or the fixed-translation
    /// path below.
    /// </summary>
    public static bool FullVersion = true;
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Returns before any selection is read or prompted when the license check fails.
      if(!ELBETOLicenseCheck.CheckLicense())
        return Result.Cancel;

      MeshSubObjectSelection meshSubObjectSelection = null;

      // check if user has pre-selected mesh sub objects
      var preselMeshSubObjects = new List<ObjRef>();
      // Each face of a whole selected mesh object becomes its own ObjRef with a MeshFace
      // component. Lights and grips are excluded by the two false arguments.
      foreach (RhinoObject rhObj in doc.Objects.GetSelectedObjects(false, false))
      {
        MeshObject mo = rhObj as MeshObject;
        if (mo != null)
        {
          var mesh = mo.MeshGeometry;
          if (mesh != null)
          {
            for (int fi = 0; fi < mesh.Faces.Count; fi++)
            {
              var objRef = new ObjRef(rhObj);
              objRef.SetSelectionComponent(new ComponentIndex(ComponentIndexType.MeshFace, fi));
              preselMeshSubObjects.Add(objRef);
            }
          }
        }
      }

      // Sub-object selections on any mesh in the document are merged here, but only when whole
      // mesh objects were preselected.
      if(preselMeshSubObjects.Count > 0)
      {
        foreach (var rhObj in doc.Objects)
        {
          if (rhObj is MeshObject)
          {
            var cis = rhObj.GetSelectedSubObjects();
            if (cis != null)
            {
              foreach (var ci in cis)
              {
                var objRef = new ObjRef(rhObj);
                objRef.SetSelectionComponent(ci);
                preselMeshSubObjects.Add(objRef);
              }
            }
          }
        }

        // Topology edges, faces and ngons are the accepted component kinds.
        meshSubObjectSelection = new MeshSubObjectSelection(preselMeshSubObjects, new ComponentIndexType[] { ComponentIndexType.MeshTopologyEdge, ComponentIndexType.MeshFace, ComponentIndexType.MeshNgon });
      }
      else
      {
      
        using (GetObject go = new GetObject())
        {
          go.SetCommandPrompt("Select faces and edges to extrude");
          go.GeometryFilter = ObjectType.MeshEdge | ObjectType.MeshFace;
          go.SubObjectSelect = true;
          int option_index = go.AddOption("EdgeLoop");

          // Requires at least one pick and sets no upper limit.
          GetResult res = go.GetMultiple(1, 0);
          if (res == GetResult.Option)
          {
            // Only an Object result from the edge-loop picker proceeds. Its selection then holds
            // topology edges only.
            if (option_index == go.Option().Index)
            {
              var meshEdges = new List<ObjRef>();
              res = GetNgonEdgeLoop.Get(doc, mode, meshEdges, false, 25.0);
              if (res == GetResult.Object)
              {
                meshSubObjectSelection = new MeshSubObjectSelection(meshEdges, ComponentIndexType.MeshTopologyEdge);
              }
              else
              {
                return Result.Cancel;
              }
            }
            else
            {
              return Result.Cancel;
            }
          }
          else if(res != GetResult.Object)
          {
            return Result.Cancel;
          }
          else
          {
            meshSubObjectSelection = new MeshSubObjectSelection(go.Objects(), new ComponentIndexType[] { ComponentIndexType.MeshTopologyEdge, ComponentIndexType.MeshFace, ComponentIndexType.MeshNgon });
          }
          doc.Objects.UnselectAll();
        }
      }

      if(FullVersion)
      {
        // The list index is cast straight to ExtrudeDirection when the option is set, so this
        // order must match the enum values.
        List<string> extrudeDirectionList = new List<string>()
        {
          ExtrudeDirection.Free.ToString(),
          ExtrudeDirection.X.ToString(),
          ExtrudeDirection.Y.ToString(),
          ExtrudeDirection.Z.ToString()
        };

        Dictionary<Guid, Mesh> extrudedMeshes = new Dictionary<Guid, Mesh>();

        OptionToggle uvnOption = new OptionToggle(ExtrudeCommandSettings.Instance.UvnMode, "WCS", "UVN");

        using (var gpc = new ExtrudeGetPoint(doc, meshSubObjectSelection,
          ExtrudeCommandSettings.Instance.Direction, uvnOption.CurrentValue))
        {
          // The start point defaults to the centre of the selection's bounding box and also serves
          // as the base point for dynamic dragging.
          var bbox = meshSubObjectSelection.BoundingBox(doc);
          gpc.StartPoint = bbox.Center;
          gpc.SetBasePoint(gpc.StartPoint, true);

          GetResult getDistResult;
          int listOptIndex;
          int basePtOptIndex;
          // Options are cleared and added again on every pass. Option picks continue the loop, and
          // any other result ends it.
          for (;;)
          {
            gpc.ClearCommandOptions();
            gpc.SetCommandPrompt("Extrusion distance");
            gpc.AddOptionToggle("Basis", ref uvnOption);
            listOptIndex = gpc.AddOptionList("Direction", extrudeDirectionList, (int)ExtrudeCommandSettings.Instance.Direction);
            basePtOptIndex = gpc.AddOption("SetBasePoint");
            // A typed number is taken as the distance. A typed zero is refused.
            gpc.AcceptNumber(true, false);

            // For an axis direction the picked point is held to the line through the start point
            // along that axis. Free leaves it unconstrained.
            if(gpc.Direction != ExtrudeDirection.Free)
            {
              gpc.Constrain(gpc.StartPoint, (gpc.StartPoint + gpc.DirectionVector));
            }
            else
            {
              gpc.ClearConstraints();
            }

            getDistResult = gpc.Get();

            if (getDistResult == GetResult.Option)
            {
              if(gpc.OptionIndex() == listOptIndex)
              {
                int listItemIndex = gpc.Option().CurrentListOptionIndex;
                gpc.Direction = (ExtrudeDirection)listItemIndex;
                ExtrudeCommandSettings.Instance.Direction = (ExtrudeDirection)listItemIndex;
              }
              else if(gpc.OptionIndex() == basePtOptIndex)
              {
                // If the nested pick does not return a point, the start point stays unchanged.
                using (var gp = new GetPoint())
                {
                  gp.SetCommandPrompt("BasePoint");
                  GetResult bpr = gp.Get();
                  if (bpr == GetResult.Point)
                  {
                    gpc.StartPoint = gp.Point();
                    gpc.SetBasePoint(gpc.StartPoint, true);
                  }
                }
              }
              else
              {
                // The only remaining option is Basis. Because it was added by ref, uvnOption has
                // already switched value by this point.
                gpc.UvnMode = uvnOption.CurrentValue;
                ExtrudeCommandSettings.Instance.UvnMode = uvnOption.CurrentValue;
              }
            }
            else
            {
              break;
            }
          }

          if (getDistResult == GetResult.Point)
          {
            if(!gpc.StartPoint.IsValid)
            {
              throw new Exception("Invalid base point");
            }

            // The transformation for the current point has been calculated by the time
            // we get here
            extrudedMeshes = gpc.ExtrudedMeshes();
          }
          else if(getDistResult == GetResult.Number)
          {
            // The typed number is turned into a translation along the chosen axis, with Free using
            // Z. For example, X with 2 gives (2,0,0).
            extrudedMeshes = gpc.ExtrudedMeshes();
          }
          else if(getDistResult == GetResult.Cancel)
          {
            return Result.Cancel;
          }
          else
          {
            return Result.Failure;
          }
        }

        // The count starts with the selected objects that have no result. With 3 objects and 2
        // results it starts at 1.
        int failCount = meshSubObjectSelection.ObjectComponenIndices.Count - extrudedMeshes.Count;
        foreach (KeyValuePair<Guid, Mesh> kv in extrudedMeshes)
        {
          // validate the new mesh
          string reason;
          // A null or invalid mesh is counted as a failure and the original object is left
          // untouched.
          if (kv.Value == null || !kv.Value.IsValidWithLog(out reason))
          {
            failCount++;
            continue;
          }

          // replace the existing mesh in the document
          if (!doc.Objects.Replace(kv.Key, kv.Value))
          {
            failCount++;
          }
        }

        if (0 < failCount)
        {
          RhinoApp.WriteLine("Failed extrude on {0} object(s)", failCount);
        }
      }
      else
      {
        // create the extruded meshes
        int failCount = 0;
        // Every selected object is moved 0.5 units along world Z in the WCS basis, with no user
        // input.
        foreach (KeyValuePair<Guid, List<ComponentIndex>> kv in meshSubObjectSelection.ObjectComponenIndices)
        {
          Guid id = kv.Key;
          List<ComponentIndex> cil = kv.Value;

          // Ids that do not resolve to a mesh object are skipped and not counted as failures.
          MeshObject mo = doc.Objects.FindId(id) as MeshObject;
          if (mo != null)
          {
            Mesh newMesh;
            var extruder = new MeshExtruder(mo.MeshGeometry, cil);
            extruder.Transform = Transform.Translation(0, 0, 0.5);
            extruder.UVN = false;
            extruder.ExtrudedMesh(out newMesh);

            if (newMesh != null)
            {
              // validate the new mesh
              string reason;
              if (!newMesh.IsValidWithLog(out reason))
              {
                failCount++;
                continue;
              }

              // replace the existing mesh in the document
              if (!doc.Objects.Replace(id, newMesh))
              {
                failCount++;
              }
            }
            else
            {
              failCount++;
            }
          }
        }

        if (0 < failCount)
        {
          RhinoApp.WriteLine("Failed extrude on {0} object(s)", failCount);
        }
      }
      // Success is returned even when some objects failed. Those failures are only reported on the
      // command line.
      return Result.Success;
    }
  }
}
