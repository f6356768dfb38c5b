/*
 * Runs a quad remeshing command in two ways: interactively it lets the user pick breps, meshes,
 * polysurfaces or SubDs, treats any curves already selected as guide curves, and hands both to a
 * semi-modal options dialog; in scripted mode it prompts for each setting on the command line
 * instead. Both paths end the same way, by passing the picked objects to the view model's
 * SetSelectedObjects and then calling ApplyButtonClick, so the settings must be in place before
 * that call. Settings are read and written through the view model and its EngineSettings, backed
 * by the command's persistent settings.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using QuadRemesh.EngineClasses;
using QuadRemesh.UI;
using Rhino.DocObjects;

namespace QuadRemesh
{
  public class QuadRemeshCmd : Command
  {
    public bool StartUpResetValues { get; set; }

    public QuadRemeshCmd()
    {
      // Records the instance Rhino creates so it can be reached through the static Instance
      // property.
      Instance = this;
      StartUpResetValues = true;
    }

    ///<summary>The only instance of the QuadRemeshCmd command.</summary>
    public static QuadRemeshCmd Instance { get; private set; }

    public override string EnglishName
    {
      get { return "QuadRemesh"; }
    }


    /// <summary>
    /// Rhino passes RunMode.Scripted when the command runs from a script or by its dash-prefixed
    /// name, and that path never opens the dialog.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (mode == RunMode.Scripted)
      {
        return ScriptedMode(doc);
      }

      return InteractiveMode(doc);
    }

    private Result InteractiveMode(RhinoDoc doc)
    {
      // Captures the preselection before any prompt changes it, so curves picked beforehand can
      // later serve as guide curves.
      var selectedObjects = doc.Objects.GetSelectedObjects(false, false).ToArray();
      var foundGuides = selectedObjects.Where(c => c.ObjectType == ObjectType.Curve).Select(c => c.Id).ToList();
      // The false argument deselects the curves, which keeps them out of the object prompt below;
      // its filter could not accept curves anyway.
      doc.Objects.Select(foundGuides, false);

      // Redraws so the viewport shows the curves as deselected before prompting.
      doc.Views.Redraw();

      var go = new GetObject();
      go.SetCommandPrompt(LOC.STR("Select objects to quad mesh"));
      go.GeometryFilter = ObjectType.Brep | ObjectType.Mesh | ObjectType.PolysrfFilter |
                           ObjectType.SubD;
      go.EnablePressEnterWhenDonePrompt(true);
      go.SubObjectSelect = false;
      go.GroupSelect = true;
      go.GetMultiple(1, 0);

      // Any outcome other than picked objects, such as Escape, cancels without opening the dialog.
      if (go.Result() != GetResult.Object)
      {
        return Result.Cancel;
      }

      var dialog = new QuadRemeshDialogUi(doc, Settings);
      dialog.Title = LOC.STR("Quad Remesh Detailed Options");

      // The null-conditional calls skip all view model work if the dialog has no view model.
      dialog.Vm?.SetSelectedObjects(go.Objects().Select(c => c.Object()).ToList());

      if (foundGuides.Any())
      {
        // Reuses the array captured before deselection, since the document's selection no longer
        // holds the curves.
        var selectedCurves = selectedObjects?.Where(c => c.ObjectType == ObjectType.Curve).ToList();
        dialog.Vm?.SetSelectedGuideCurves(selectedCurves);
      }

      // Any result other than Success counts as a cancel, and the view model is told so before
      // returning.
      if (dialog.ShowSemiModal(doc, RhinoEtoApp.MainWindow) != Result.Success)
      {
        dialog.Vm?.DialogCancelled();

        return Result.Cancel;
      }

      // Only a successful dialog reaches the apply step.
      dialog.Vm?.ApplyButtonClick();

      return Result.Success;
    }

    private Result ScriptedMode(RhinoDoc doc)
    {
      var vm = new QuadRemesherViewModel(doc) {PersistentSettings = Settings};
      var settings = vm.EngineSettings;

      string offString = LOC.STR("Off");
      string onString = LOC.STR("On");

      // Each option object is seeded from the current settings, so the prompt starts from the last
      // persisted values.
      var getTargetQuadCount = new OptionInteger(settings.TargetQuadCount);
      // The option bounds keep AdaptiveSize between 1 and 100.
      var getAdaptiveSize = new OptionDouble(settings.AdaptiveSize, 1, 100);
      var getAdaptiveQuadCount = new OptionToggle(settings.AdaptiveQuadCount, offString, onString);
      var getDetectHardEdges = new OptionToggle(settings.DetectHardEdges, offString, onString);
      var getUseIndexedNormals = new OptionToggle(settings.UseIndexedNormals, offString, onString);
      var getToSubD = new OptionToggle(vm.ConvertToSubD, offString, onString);
      var getInterpSubD = new OptionToggle(vm.InterpolateSubD, offString, onString);

      var brepListValues = new[]
        {LOC.STR("None"), LOC.STR("Smart"), LOC.STR("Strict")};

      var getBrepValue = settings.UseBrepFacesMode;

      var symmetryIndex = vm.SymmetrySelectedIndex;

      var editTargetEdgeLength = new OptionDouble(settings.TargetEdgeLength, 0, double.MaxValue);
      // The axis string is split into three toggles by letter: for example "XZ" turns X and Z on
      // and leaves Y off.
      var editSymmetryXValue = settings.SymmetryAxis.Contains("X");
      var editSymmetryYValue = settings.SymmetryAxis.Contains("Y");
      var editSymmetryZValue = settings.SymmetryAxis.Contains("Z");

      var getSymmetryX = new OptionToggle(editSymmetryXValue, offString, onString);
      var getSymmetryY = new OptionToggle(editSymmetryYValue, offString, onString);
      var getSymmetryZ = new OptionToggle(editSymmetryZValue, offString, onString);

      var go = new GetObject();
      go.SetCommandPrompt(LOC.STR("Select objects to quad mesh"));
      go.GeometryFilter = ObjectType.Brep | ObjectType.Mesh | ObjectType.PolysrfFilter |
                             ObjectType.SubD;
      go.GroupSelect = true;
      // A maximum of -1 stops as soon as one object is picked, unlike the 0 (until Enter) used in
      // interactive mode.
      go.GetMultiple(1, -1);

      if (go.Result() != GetResult.Object)
      {
        return Result.Cancel;
      }

      var gopt = new GetOption();
      gopt.SetCommandPrompt(LOC.STR("Choose re-meshing option"));
      gopt.AddOptionInteger(LOC.STR("TargetQuadCount"), ref getTargetQuadCount);
      gopt.AddOptionDouble(LOC.STR("AdaptiveSize"), ref getAdaptiveSize);
      gopt.AddOptionToggle(LOC.STR("AdaptQuadCount"), ref getAdaptiveQuadCount);
      gopt.AddOptionDouble(LOC.STR("TargetEdgeLength"), ref editTargetEdgeLength);
      gopt.AddOptionToggle(LOC.STR("DetectEdges"), ref getDetectHardEdges);
      // The list option has no ref holder, so its choice is tracked in getBrepValue by the loop
      // below.
      gopt.AddOptionList(LOC.STR("SurfaceFaceMode"), brepListValues, getBrepValue);
      gopt.AddOptionToggle(LOC.STR("Symmetry_X"), ref getSymmetryX);
      gopt.AddOptionToggle(LOC.STR("Symmetry_Y"), ref getSymmetryY);
      gopt.AddOptionToggle(LOC.STR("Symmetry_Z"), ref getSymmetryZ);
      gopt.AddOptionToggle(LOC.STR("ToSubD"), ref getToSubD);
      gopt.AddOptionToggle(LOC.STR("InterpSubD"), ref getInterpSubD);
      // With nothing accepted, pressing Enter ends the loop with GetResult.Nothing rather than
      // Cancel, so the settings are still applied.
      gopt.AcceptNothing(true);

      // Each option click returns Option and loops again; toggle, integer and double holders
      // update themselves, only the list needs manual tracking.
      while (true)
      {
        gopt.Get();
        if (gopt.Result() != GetResult.Option)
        {
          break;
        }

        // Option indices count from 1 in the order added, so 6 is SurfaceFaceMode; adding or
        // moving an option ahead of it changes which option this catches.
        if (gopt.OptionIndex() == 6 /*<- !! Literal option index*/)
        {
          getBrepValue = gopt.Option().CurrentListOptionIndex;
        }
      }

      // Only an explicit cancel aborts here; Enter falls through to applying the settings.
      if (gopt.Result() == GetResult.Cancel)
      {
        return Result.Cancel;
      }

      // Values go back partly into EngineSettings directly and partly through view model
      // properties, such as DetectHardEdges, the three symmetry toggles and the SubD options.
      settings.TargetQuadCount = getTargetQuadCount.CurrentValue;
      settings.AdaptiveQuadCount = getAdaptiveQuadCount.CurrentValue;
      vm.DetectHardEdges = getDetectHardEdges.CurrentValue;
      settings.AdaptiveSize = getAdaptiveSize.CurrentValue;
      settings.UseIndexedNormals = getUseIndexedNormals.CurrentValue;
      settings.UseBrepFacesMode = getBrepValue;
      vm.SymmetryX = getSymmetryX.CurrentValue;
      vm.SymmetryY = getSymmetryY.CurrentValue;
      vm.SymmetryZ = getSymmetryZ.CurrentValue;
      vm.TargetEdgeLength = editTargetEdgeLength.CurrentValue;
      vm.ConvertToSubD = getToSubD.CurrentValue;
      vm.InterpolateSubD = getInterpSubD.CurrentValue;

      // Objects are set only after all settings, matching the order of the interactive path, and
      // ApplyButtonClick then starts the apply step as the dialog's button would.
      vm.SetSelectedObjects(go.Objects().Select(c => c.Object()).ToList());
      vm.ApplyButtonClick();

      return Result.Success;
    }
  }
}
