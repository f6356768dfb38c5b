/*
 * Applies a slide to selected edges of mesh objects. In the interactive path,
 * SlideGetMeshEdgePoint previews the slide while the offset mode, smoothness and retopology snap
 * options are changed and saved; a picked point or a typed number fixes the amount. Each slid
 * geometry is validated and may be snapped to retopology objects through its top vertices. It is
 * then written over its source object, and failures are counted and reported. When FullVersion is
 * false, each object is slid once with a fixed proportional amount of 0.25 and no smoothness.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using System.Collections.Generic;
using Rhino.Geometry;

namespace MeshUtilities
{
  public class SlideCommand : Command
  {
    static SlideCommand _instance;
    public SlideCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the SlideCommand command.</summary>
    public static SlideCommand Instance
    {
      get { return _instance; }
    }

    /// <summary>
    /// Chooses between the interactive slide and the fixed, non-interactive slide.
    /// </summary>
    public static bool FullVersion = true;

    public override string EnglishName
    {
      get { return MeshUtilitiesPlugIn.CommandNamePrefix + "Slide"; }
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // checkout license
      if (!ELBETOLicenseCheck.CheckLicense())
      {
        return Rhino.Commands.Result.Cancel;
      }
      MeshSubObjectSelection selection = null;
      // Unlike bridging, naked edges are not required, and the edge selection settings are kept in
      // SlideCommandSettings.
      var rc = Utilities.GetMeshEdges(doc, mode, ref selection, new Utilities.GetMeshEdgesParameters { Prompt = "Select edges to slide", OnlyManifold = true, OnlyNaked = false, AllowPreSelection = true, GetMeshEdgesSettings = SlideCommandSettings.Instance.GetMeshEdgesSettings });
      if (rc != Rhino.Input.GetResult.Object)
        return Rhino.Commands.Result.Cancel;

      if (FullVersion)
      {
        Dictionary<Guid, IGeometry> slidedGeometry = new Dictionary<Guid, IGeometry>();
        Dictionary<Guid, HashSet<int>> slidedTopVertices = new Dictionary<Guid, HashSet<int>>();
        OptionToggle offsetMode = new OptionToggle(SlideCommandSettings.Instance.Proportional, "Absolute", "Proportional");
        OptionDouble smoothness = new OptionDouble(SlideCommandSettings.Instance.Smoothness, 0, 1);
        OptionToggle snapToggle = new OptionToggle(RetopoSettings.Instance.RetopoSnapEnabled, "Off", "On");
        OptionDouble snapOffset = new OptionDouble(RetopoSettings.Instance.RetopoOffset);
        // The getter starts from a slide amount of 0.5 and the saved offset mode and smoothness.
        using (SlideGetMeshEdgePoint gp = new SlideGetMeshEdgePoint(doc, selection, offsetMode.CurrentValue, 0.5, smoothness.CurrentValue))
        {
          gp.SetCommandPrompt("Slide amount. Select point");
          gp.AcceptNumber(true, false);
          var result = GetResult.Option;
          // The loop runs only while an option is picked. Options are rebuilt each pass because
          // RetopoOffset and RetopoObjects exist only while RetopoSnap is on, and indexes of
          // options not added stay -1.
          while (result == GetResult.Option)
          {
            int idxOffsetMode = -1;
            int idxSmoothness = -1;
            int idxSnapToggle = -1;
            int idxSnapOffset = -1;
            int idxSnapSelect = -1;
            gp.ClearCommandOptions();
            idxOffsetMode = gp.AddOptionToggle("OffsetMode", ref offsetMode);
            idxSmoothness = gp.AddOptionDouble("Smoothness", ref smoothness);
            idxSnapToggle = gp.AddOptionToggle("RetopoSnap", ref snapToggle);
            if (snapToggle.CurrentValue)
            {
              idxSnapOffset = gp.AddOptionDouble("RetopoOffset", ref snapOffset);
              idxSnapSelect = gp.AddOption("RetopoObjects");
            }
            // Values are pushed into the getter before Get so the preview uses them.
            gp.ProportionalOffset = offsetMode.CurrentValue;
            gp.Smoothness = smoothness.CurrentValue;
            result = gp.Get();
            if (result == GetResult.Option && idxSnapToggle == gp.Option().Index)
              RetopoSettings.Instance.RetopoSnapEnabled = snapToggle.CurrentValue;
            else if (result == GetResult.Option && idxSnapOffset == gp.Option().Index)
              RetopoSettings.Instance.RetopoOffset = snapOffset.CurrentValue;
            else if (result == GetResult.Option && idxSnapSelect == gp.Option().Index)
              RetopoSettings.SelectRetopoObjects(doc, mode, false, true);
            else if (result == GetResult.Option && idxOffsetMode == gp.Option().Index)
              SlideCommandSettings.Instance.Proportional = offsetMode.CurrentValue;
            else if (result == GetResult.Option && idxSmoothness == gp.Option().Index)
              SlideCommandSettings.Instance.Smoothness = smoothness.CurrentValue;
          }
          // A picked point and a typed number both take the slid geometry the getter computed.
          if (result == GetResult.Point)
          {
            slidedGeometry = gp.SlidedMeshes();
            slidedTopVertices = gp.SlidedTopVertices();
          }
          else if (result == GetResult.Number)
          {
            slidedGeometry = gp.SlidedMeshes();
            slidedTopVertices = gp.SlidedTopVertices();
          }
          else if (result == GetResult.Cancel)
            return Rhino.Commands.Result.Cancel;
          else
            return Rhino.Commands.Result.Failure;
        }
        // Objects for which the getter returned no geometry count as failures from the start;
        // three selected objects and two results start the count at 1.
        int numFailed = selection.ObjectComponenIndices.Count - slidedGeometry.Count;
        foreach (KeyValuePair<Guid, IGeometry> pair in slidedGeometry)
        {
          string log;
          if (!pair.Value.IsValidWithLog(out log))
          {
            numFailed++;
            continue;
          }

          HashSet<int> topVertices;
          // Snapping needs both the setting turned on and top vertices recorded for this object.
          if (RetopoSettings.Instance.RetopoSnapEnabled && slidedTopVertices.TryGetValue(pair.Key, out topVertices))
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
            double retopoOffset = RetopoSettings.Instance.RetopoOffset;
            string logRetopoSnap;
            if (!Utilities.RetopoSnap(pair.Value, topVertices, snapObjects, retopoOffset, out logRetopoSnap))
            {
              RhinoApp.WriteLine("Retopo snap failed: {0}", logRetopoSnap);
              // A snap failure ends the command at once, and objects already replaced earlier in
              // this loop stay replaced.
              return Rhino.Commands.Result.Failure;
            }
          }
          if (!pair.Value.ReplaceObject(doc, pair.Key))
            numFailed++;
        }
        if (0 < numFailed)
          RhinoApp.WriteLine("Failed slide on {0} object(s)", numFailed);
      }
      else // NOT FullVersion
      {
        int numFailed = 0;
        foreach (KeyValuePair<Guid, List<ComponentIndex>> keyValuePair in selection.ObjectComponenIndices)
        {
          Guid id = keyValuePair.Key;
          List<ComponentIndex> componentIndices = keyValuePair.Value;
          RhinoObject rhinoObject = doc.Objects.FindId(id);
          IGeometry geometry = Geometry.FromObject(rhinoObject);
          if (geometry != null)
          {
            // Component indices are reduced to their plain indices for the Slider.
            Slider slider = new Slider(geometry, componentIndices.ConvertAll<int>((ci) => ci.Index));
            slider.Proportional = true;
            slider.Amount = 0.25;       // in cmd less can be more
            slider.Smoothness = 0;      // in cmd ppl make sure they know what they are doing...
            string log;
            if (slider.Process())
            {
              // A result that fails validation is counted as a failure and leaves the document
              // object unchanged.
              if(!slider.ResultMesh.IsValidWithLog(out log))
              {
                numFailed++;
                continue;
              }
              bool success = slider.ResultMesh.ReplaceObject(doc, id);
              if(!success)
                numFailed++;
            }
            else
              numFailed++;
          }
        }
        if (0 < numFailed)
          RhinoApp.WriteLine("Failed slide on {0} object(s)", numFailed);
      }
      return Rhino.Commands.Result.Success;
    }
  }
}
