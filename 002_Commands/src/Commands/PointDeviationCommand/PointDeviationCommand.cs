/*
 * Builds a Rhino command that measures how far a set of test points lies from chosen curves,
 * surfaces, polysurfaces or meshes, storing both in a per-document view model. RunCommand drives
 * the sequence: it resets the model, then GetPoints turns each picked object into points through
 * ConvertSelectedGeometry. GetCurvesAndSurfaces then collects target ids, the panel is opened if
 * needed, and the model tests and applies. In scripted mode, command-line option loops write back
 * into the same model and reapply after each change. The constructor registers the panel type only
 * while Instance is still null.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using static Rhino.UI.Localization;
using Commands.Commands.PointDeviationCommand;

namespace Commands.Commands.PointDeviationCommand
{
  public class PointDeviationCommand : Command
  {
    /// <summary>
    /// Appends the points for one picked object to data.InputPoints according to its object type. A
    /// point adds one location, a grip its current location, a point cloud each of its points and a
    /// mesh each vertex. Types with no case here add nothing.
    /// </summary>
    void ConvertSelectedGeometry(PointDeviationViewModel data, ObjRef obj)
    {
      var type = obj.Object().ObjectType;
      switch (type)
      {
        case ObjectType.Point:
          var point = obj.Point();
          if (null != point)
            data.InputPoints.Add(point.Location);
          break;
        case ObjectType.Grip:
          var grip = obj.Object() as GripObject;
          if (null != grip)
            data.InputPoints.Add(grip.CurrentLocation);
          break;
        case ObjectType.PointSet:
          var pointcloud = obj.PointCloud();
          if (null != pointcloud)
          {
            var pointCount = pointcloud.Count;
            for (var i = 0; i < pointCount; i++)
            {
              data.InputPoints.Add(pointcloud[i].Location);
            }
          }
          break;
        case ObjectType.Mesh:
          var mesh = obj.Mesh();
          if (null != mesh)
          {
            var vcount = mesh.Vertices.Count;
            for (var i = 0; i < vcount; i++)
            {
              data.InputPoints.Add(mesh.Vertices[i]);
            }
          }
          break;
        // Breps and extrusions share this branch and contribute the vertices of their analysis
        // meshes rather than their exact geometry.
        case ObjectType.Brep:
        case ObjectType.Extrusion:
          var rhobj = obj.Object();
          if (null != rhobj)
          {
            var meshes = rhobj.GetMeshes(MeshType.Analysis);
            // With no analysis mesh yet, one is built with the document's analysis meshing
            // parameters and read again. If that still yields none, the object adds no points.
            if (null == meshes || 0 == meshes.Length)
            {
              rhobj.CreateMeshes(MeshType.Analysis, data.Document.GetAnalysisMeshingParameters(), false);
              meshes = rhobj.GetMeshes(MeshType.Analysis);
            }
            if (null != meshes && 0 < meshes.Length)
            {
              var meshcount = meshes.Length;
              // Every vertex of every analysis mesh is added, so a brep meshed into two pieces of
              // 50 vertices each adds 100 points.
              for (var i = 0; i < meshcount; i++)
              {
                var vcount = meshes[i].Vertices.Count;
                for (var j = 0; j < vcount; j++)
                {
                  data.InputPoints.Add(meshes[i].Vertices[j]);
                }
              }
            }
          }
          break;
      }
    }

    /// <summary>
    /// Collects the ids of the objects to measure against into data.Objects. It returns true when
    /// that list is non-empty after the pick, so a failed or cancelled pick returns false unless
    /// the list already held ids.
    /// </summary>
    bool GetCurvesAndSurfaces(PointDeviationViewModel data)
    {
      if (null == data)
        return false;

      var go = new GetObject();
      go.SetCommandPrompt(LocalizeString("Select curves, surfaces, polysurfaces, or meshes to test", 86));
      go.AcceptNothing(false);
      go.SubObjectSelect = false;
      go.GroupSelect = true;
      // Preselected objects are not accepted, so targets must be picked after the prompt.
      go.EnablePreSelect(false, true);
      go.DeselectAllBeforePostSelect = false;
      go.GeometryFilter = ObjectType.Curve | ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh;
      // At least one object is required, with no upper limit.
      var rc = go.GetMultiple(1, 0);

      if (rc == GetResult.Object)
      {
        var objrefCount = go.ObjectCount;
        for (var i = 0; i < objrefCount; i++)
        {
          // The id is added before the null check on the object, and each picked target is then
          // deselected.
          data.Objects.Add(go.Object(i).Object().Id);
          // Changed selection state to make it consistent with Dib
          if (go.Object(i).Object() != null)
            go.Object(i).Object().Select(false);
        }
      }
      if (data.Document != null)
        data.Document.Views.Redraw();
      return data.Objects.Count > 0;
    }
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("PointDeviation"); }
    }

    /// <summary>
    /// The only instance of this command.
    /// </summary>
    internal static PointDeviationCommand Instance { get; private set; }
    /// <summary>
    /// Instance is overwritten on every construction, but the panel is registered only on the first
    /// one.
    /// </summary>
    public PointDeviationCommand()
    {
      // panels only get registered once
      if (Instance == null)
        Panels.RegisterPanel(PlugIn, typeof(PointDeviationPanel), LocalizeString("Point Deviation", 1262), Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.PointDeviationIco));

      Instance = this;
    }


    /// <summary>
    /// Second-level prompt for the good, bad and ignore distances. Each pass that does not end in
    /// Cancel, including the final Enter, copies all three values into the model, recomputes and
    /// applies, so the display follows every edit. The loop stops on the first result other than
    /// Option, and that result is returned so the caller can detect Cancel.
    /// </summary>
    static GetResult PointDeviationCommandLine2(PointDeviationViewModel model)
    {
      var gd = new GetOption();
      gd.SetCommandPrompt(LocalizeString("Deviations", 220));
      gd.AcceptNothing(true);
      var goodpoint = new OptionDouble(model.GoodDistance);
      gd.AddOptionDouble(LocalizeCommandOptionName("GoodPoint", 674), ref goodpoint, LocalizeString("Good point", 221));
      var badpoint = new OptionDouble(model.BadDistance);
      gd.AddOptionDouble(LocalizeCommandOptionName("BadPoint", 677), ref badpoint, LocalizeString("Bad point", 222));
      var ignore = new OptionDouble(model.IgnoreDistance);
      gd.AddOptionDouble(LocalizeCommandOptionName("Ignore", 678), ref ignore, LocalizeString("Ignore", 223));
      var rc = GetResult.Option;
      while (GetResult.Option == rc)
      {
        rc = gd.Get();

        if (GetResult.Cancel != rc)
        {
          model.GoodDistance = goodpoint.CurrentValue;
          model.BadDistance = badpoint.CurrentValue;
          model.IgnoreDistance = ignore.CurrentValue;
          model.UpdateValues();
          model.Apply();
        }
      }
      return rc;
    }

    /// <summary>
    /// Options are rebuilt on every pass because HairScale and MakeHairPermanent are offered only
    /// while ShowHair is on. Switching DisplayHair on therefore shows them on the next pass.
    /// </summary>
    static GetResult PointDeviationCommandLine(ref bool bShowDeviationOptions, PointDeviationViewModel model)
    {
      var rc = GetResult.Option;
      while (GetResult.Option == rc)
      {
        var go = new GetOption();
        go.SetCommandPrompt(LocalizeString("PointDeviation Options", 224));
        go.AcceptNothing(true);
        var proximityAngle = new OptionDouble(model.ProximityAngle);
        go.AddOptionDouble(LocalizeCommandOptionName("ProximityAngle", 679), ref proximityAngle, LocalizeString("Proximity angle", 225));
        var showHair = new OptionToggle(model.ShowHair, LocalizeCommandOptionValue("No", 870), LocalizeCommandOptionValue("Yes", 871));
        go.AddOptionToggle(LocalizeCommandOptionName("DisplayHair", 680), ref showHair);
        var hairScale = new OptionDouble(model.HairScale);
        var createLines = new OptionToggle(model.CreateLines, LocalizeCommandOptionValue("No", 872), LocalizeCommandOptionValue("Yes", 874));
        if (model.ShowHair)
        {
          go.AddOptionDouble(LocalizeCommandOptionName("HairScale", 681), ref hairScale, LocalizeString("Hair scale", 226));
          go.AddOptionToggle(LocalizeCommandOptionName("MakeHairPermanent", 682), ref createLines);
        }

        var idxDev = go.AddOption(LocalizeCommandOptionName("Deviations", 685));

        rc = go.Get();

        // Choosing Deviations runs the nested prompt. A cancel there cancels this loop too;
        // otherwise rc stays Option and this prompt returns.
        if (GetResult.Option == rc && go.Option().Index == idxDev)
        {
          bShowDeviationOptions = true;
          var rc2 = PointDeviationCommandLine2(model);
          if (GetResult.Cancel == rc2)
            rc = GetResult.Cancel;
        }

        // hairScale and createLines are written back even when they were not offered, in which
        // case they still hold the model values they were built from.
        if (GetResult.Cancel != rc)
        {
          model.ShowHair = showHair.CurrentValue;
          model.CreateLines = createLines.CurrentValue;
          model.ProximityAngle = proximityAngle.CurrentValue;
          model.HairScale = hairScale.CurrentValue;
          model.UpdateValues();
          model.Apply();
        }
      }
      return rc;
    }

    /// <summary>
    /// Prompts Yes, No or Toggle for panel visibility, with the current state shown in the prompt.
    /// Toggle closes the panel if bVisible is true and opens it otherwise. It returns false on
    /// cancel or any unrecognised option, and GetPoints aborts when that happens.
    /// </summary>
    bool RunVisibilityCommandLine(bool bVisible)
    {
      var value = bVisible ? LocalizeString("Yes", 439) : LocalizeString("No", 440);
      var prompt = string.Format(LocalizeString("Visible<{0}>", 438), value);
      var go = new GetOption();
      go.SetCommandPrompt(prompt);
      var optYes = go.AddOption(LocalizeCommandOptionName("Yes", 671));
      var optNo = go.AddOption(LocalizeCommandOptionName("No", 672));
      var optToggle = go.AddOption(LocalizeCommandOptionName("Toggle", 673));
      go.Get();
      if (go.CommandResult() != Result.Success)
        return false;

      var option = go.Option();
      if (option.Index == optYes)
        Panels.OpenPanel(PointDeviationPanel.PanelId);
      else if (option.Index == optNo)
        Panels.ClosePanel(PointDeviationPanel.PanelId);
      else if (option.Index == optToggle)
      {
        if (bVisible)
          Panels.ClosePanel(PointDeviationPanel.PanelId);
        else
          Panels.OpenPanel(PointDeviationPanel.PanelId);
      }
      else
        return false;
      return true;
    }

    /// <summary>
    /// Asks for test points and extracts them with ConvertSelectedGeometry. A Visible option lets
    /// the user open or close the panel before picking.
    /// </summary>
    bool GetPoints(PointDeviationViewModel data)
    {
      if (null == data)
        return false;

      var go = new GetObject();
      go.SetCommandPrompt(LocalizeString("Select points or objects from which to extract points to test", 253));
      go.AcceptNothing(false);
      go.SubObjectSelect = false;
      go.GroupSelect = true;
      go.GeometryFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Brep | ObjectType.Mesh | ObjectType.Grip;

      // Only points, point clouds and grips are deselected after picking; picked breps and meshes
      // keep their selection state.
      var filter = ObjectType.PointSet | ObjectType.Point | ObjectType.Grip;
      var rc = GetResult.Option;
      while (GetResult.Option == rc)
      {
        // Options are cleared and re-added on each pass so the Visible label reflects the panel
        // state after a change.
        go.ClearCommandOptions();
        go.AddOption(LocalizeCommandOptionName("Visible", 444), Panels.IsPanelVisible(PointDeviationPanel.PanelId, true) ? LocalizeCommandOptionValue("Yes", 445) : LocalizeCommandOptionValue("No", 446));
        rc = go.GetMultiple(1, 0);

        if (GetResult.Option == rc)
        {
          if (!RunVisibilityCommandLine(Panels.IsPanelVisible(PointDeviationPanel.PanelId, true)))
            return false;
        }
      }

      // Any ending other than picked objects, such as a cancel, returns false.
      if (GetResult.Object != rc)
        return false;


      for (var i = 0; i < go.ObjectCount; i++)
      {
        if (null != go.Object(i))
        {
          ConvertSelectedGeometry(data, go.Object(i));
          // Change selection state to make it consistent with Dib
          if (null != go.Object(i).Object())
          {
            if (0 != (filter & go.Object(i).Object().ObjectType))
              go.Object(i).Object().Select(false);
          }
        }
      }

      if (data.Document != null)
        data.Document.Views.Redraw();
      // True only when points were extracted. For example, picking only a brep whose analysis mesh
      // could not be built returns false.
      return data.InputPoints.Count > 0;
    }

    /// <summary>
    /// RunCommand is the only method that absolutely must be overridden.
    /// This method is the starting point for plug-in behavior.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        // The model is per document and is reset before each run, so earlier points and targets do
        // not carry over.
        var data = PointDeviationViewModel.FromDocument(doc);
        if (null == data) return Result.Failure;
        data.Reset();

        // On a failed or cancelled pick the selection is cleared before returning Cancel.
        if (!GetPoints(data))
        {
          doc.Objects.UnselectAll();
          doc.Views.Redraw();
          return Result.Cancel;
        }

        if (data.InputPoints != null && data.InputPoints.Count == 0)
          return Result.Success;

        if (!GetCurvesAndSurfaces(data))
        {
          doc.Objects.UnselectAll();
          doc.Views.Redraw();
          return Result.Cancel;
        }

        var panel = PointDeviationPanel.FromDocument(doc.RuntimeSerialNumber);
        // open the panel if it hasn't been opened before or it is hidden
        if (RunMode.Interactive == mode && null == panel || !Panels.IsPanelVisible(PointDeviationPanel.PanelId, true))
        {
          Panels.OpenPanel(PointDeviationPanel.PanelId);
          if (null == panel)
            panel = PointDeviationPanel.FromDocument(doc.RuntimeSerialNumber);
          // If opening the panel still produced no panel instance, the command fails.
          if (null == panel)
            return Result.Failure;
        }

        // The first test and apply happen before any scripted options, so results exist as soon as
        // both picks succeed.
        data.TestPoints();
        data.Apply();
        panel?.SetMode(false, true);

        Result rc = Result.Cancel;
        // Scripted runs continue with the option loop; if it did not end in Cancel, the points are
        // retested, applied and finished. Only an Enter ending yields Success; any other ending
        // returns Cancel.
        if (RunMode.Scripted == mode)
        {
          bool bShowDeviationOptions = false;
          var getrc = PointDeviationCommandLine(ref bShowDeviationOptions, data);
          if (GetResult.Cancel != getrc)
          {
            data.TestPoints();
            data.Apply();
            data.Finish(false, "RunCommand");
          }
          if (null != panel)
            panel.SetMode(true, true);
          if (GetResult.Nothing == getrc)
            rc = Result.Success;
        }
        else
          rc = Result.Success;
        return rc;
      }
      catch (System.Exception)
      {
        return Result.Failure;
      }
    }
  }
}
