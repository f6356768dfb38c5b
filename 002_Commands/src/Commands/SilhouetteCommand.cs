/*
 * Computes view-dependent silhouette curves for the selected surfaces, polysurfaces, meshes and
 * block instances, then adds them to the document. RunCommand collects the objects and the
 * InternalEdges toggle, which is persisted in the command settings. It captures the tolerances and
 * a ViewportInfo of the active viewport, then starts one background task per object. GetCancel
 * waits for all tasks while letting Esc cancel them through its token, and OnTaskCompleted adds
 * and selects each finished task's curves. CreateSilhouettes does the per-object work, exploding
 * block instances into transformed visible pieces before computing.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Commands.Commands
{
  public class SilhouetteCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("Silhouette");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Select mesh and/or surface objects
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select surfaces, extrusions, or meshes to silhouette", 9));
      go.GeometryFilter = ObjectType.PolysrfFilter | ObjectType.Surface | ObjectType.Mesh | ObjectType.InstanceReference;
      // With group select on, picking one member of a group selects the whole group.
      go.GroupSelect = true;

      // internal creases optional
      bool include_creases = Settings.GetBool("InternalEdges", true);
      // The initial toggle value comes from the saved setting and defaults to true on first use.
      OptionToggle otInternalEdges = new OptionToggle(include_creases, Localization.LocalizeCommandOptionValue("No", 13), Localization.LocalizeCommandOptionValue("Yes", 14));
      go.AddOptionToggle(Localization.LocalizeCommandOptionName("InternalEdges", 12), ref otInternalEdges);

      // Changing the toggle makes GetMultiple return Option, so the prompt repeats. Any other
      // result ends the loop and is judged through CommandResult.
      for (; ; )
      {
        // Requires at least one object; 0 as the maximum means there is no upper limit.
        GetResult gres = go.GetMultiple(1, 0);
        if (gres == GetResult.Option)
        {
          // someone selected an option
          continue;
        }
        break;
      }

      if (go.CommandResult() != Result.Success)
      {
        return go.CommandResult();
      }

      double tol = doc.ModelAbsoluteTolerance;
      double angletol = doc.ModelAngleToleranceRadians;

      var view = doc.Views.ActiveView;
      if (view is null)
      {
        return Result.Failure;
      }
      // All tasks share this one ViewportInfo, built before any task starts.
      var viewport = new ViewportInfo(view.ActiveViewport);
      if (viewport.IsValid == false)
      {
        return Result.Failure;
      }

      include_creases = otInternalEdges.CurrentValue;
      // The toggle is saved only after a successful selection and a valid view, so a cancelled run
      // leaves the stored default unchanged.
      Settings.SetBool("InternalEdges", include_creases);

      // Clears the existing selection so that only the new silhouette curves end up selected.
      doc.Objects.UnselectAll();
      RhinoApp.WriteLine(Localization.LocalizeString("Creating silhouettes", 10));

      var tasks = new List<Task<IEnumerable<Silhouette>>>();
      GetCancel gc = new GetCancel();
      gc.SetCommandPrompt(Localization.LocalizeString("Creating silhouettes... Press Esc to cancel", 11));
      var objrefs = go.Objects();
      for(int i=0; i<objrefs.Length; i++)
      {
        // Copying the element into a loop-local makes each lambda capture its own ObjRef rather
        // than the shared loop index.
        var objref = objrefs[i];
        // Passing gc.Token to Task.Run keeps a task from running if it is cancelled before it
        // starts. The same token is also passed on into Silhouette.Compute.
        var task = Task.Run(() => CreateSilhouettes(objref, viewport, tol, angletol, include_creases, gc.Token), gc.Token);
        tasks.Add(task);
      }

      gc.TaskCompleted += OnTaskCompleted;
      var rc = gc.WaitAll(tasks, doc);

      // The ObjRefs are disposed only after WaitAll returns, because the tasks use them.
      foreach (var objref in objrefs)
      {
        objref.Dispose();
      }

      return rc;
    }

    private static void OnTaskCompleted(object sender, TaskCompleteEventArgs e)
    {
      // Faulted or cancelled tasks are skipped, and a null result (the object could not be
      // resolved) adds nothing.
      if (e.Task is Task<IEnumerable<Silhouette>> task && task.Status == TaskStatus.RanToCompletion)
      {
        var silhouettes = task.Result;
        if (silhouettes != null)
        {
          foreach (var silhouette in silhouettes)
          {
            var id = e.Doc.Objects.AddCurve(silhouette.Curve);
            e.Doc.Objects.Select(id);
          }
          e.Redraw = true;
        }
      }
    }
    private static IEnumerable<Silhouette> CreateSilhouettes(ObjRef objref, ViewportInfo viewport, double tolerance, double angleTolerance, bool includeCreases, CancellationToken cancelToken)
    {
      var rhinoobject = objref.Object();
      if (rhinoobject == null)
      {
        return null;
      }
      // Boundary is always computed, and Crease is added only when the toggle is on.
      var styles = SilhouetteType.Boundary;
      if (includeCreases)
      {
        // Creases are computed with the Crease style added to Boundary.
        styles |= SilhouetteType.Crease;
      }

      GeometryBase geometry;
      if (rhinoobject is InstanceObject instanceobject)
      {
        var idef = instanceobject.InstanceDefinition;
        if (idef == null)
        {
          return null;
        }
        var silhouettes = new List<Silhouette>();
        // Explode returns pieces and xforms as parallel arrays, so xforms[i] places pieces[i].
        instanceobject.Explode(quiet: true, out var pieces, out var attributes, out var xforms);
        for (int i = 0; i < pieces.Length; i++)
        {
          if (!pieces[i].Visible)
          {
            continue;
          }
          geometry = pieces[i].Geometry;
          // Pieces of other geometry types, such as curves or points, produce no silhouette.
          switch (geometry)
          {
            case Mesh _:
            case Extrusion _:
            case Surface _:
            case Brep _:
              // Moves the piece into its placed position before computing, so the silhouettes line
              // up with the instance in the model.
              geometry.Transform(xforms[i]);
              silhouettes.AddRange(Silhouette.Compute(geometry, styles, viewport, tolerance, angleTolerance, null, cancelToken));
              break;
          }
        }
        return silhouettes;
      }

      // Non-instance objects are computed directly from the referenced geometry without any
      // transform.
      geometry = objref.Geometry();
      return Silhouette.Compute(geometry, styles, viewport, tolerance, angleTolerance, null, cancelToken);
    }
  }
}
