/*
 * Reduces the segment count of picked polyline curves within a tolerance, either replacing each
 * one or adding the reduced copy. A single Copy toggle is offered at both the pick and the
 * tolerance prompts. The toggle and the tolerance are stored in settings however the command ends.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.Commands
{
  public class ReducePolylineCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "ReducePolyline";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = Result.Cancel;
      bool copy = Settings.GetBool("Copy", false);
      double tolerance = Settings.GetDouble("Tolerance", doc.ModelAbsoluteTolerance);

      var toggle_copy_caption = LOC.CON("Copy");
      var toggle_copy = new OptionToggle(copy, LOC.COV("No"), LOC.COV("Yes"));

      var go = new GetObject();
      go.SetCommandPrompt(LOC.STR("Select polylines to reduce"));
      go.AddOptionToggle(toggle_copy_caption, ref toggle_copy);
      go.GeometryFilter = ObjectType.Curve;
      // Choosing the Copy option repeats the pick; the loop ends on any other result.
      while (GetResult.Option == go.GetMultiple(1, 0))
      {
        copy = toggle_copy.CurrentValue;
      }

      if (go.Result() == GetResult.Object && go.ObjectCount > 0)
      {
        var gn = new GetNumber();
        gn.SetCommandPrompt(LOC.STR("Reduction tolerance"));
        gn.SetDefaultNumber(tolerance);
        // True makes the limit strict, so the tolerance must be greater than zero.
        gn.SetLowerLimit(0.0, true);
        gn.AddOptionToggle(toggle_copy_caption, ref toggle_copy);

        while (GetResult.Option == gn.Get())
        {
          copy = toggle_copy.CurrentValue;
        }

        if (gn.Result() == GetResult.Number)
        {
          // Failure once a tolerance is given; it becomes Success only if at least one polyline
          // actually lost segments.
          rc = Result.Failure;
          tolerance = gn.Number();

          for (int i  = 0; i < go.ObjectCount; ++i)
          {
            var curve = go.Object(i).Curve();
            // Curves that are not polylines are skipped silently.
            if (curve.TryGetPolyline(out var polyline))
            {
              if (polyline.ReduceSegments(tolerance) > 0)
              {
                rc = Result.Success;
                if (copy)
                {
                  doc.Objects.AddPolyline(polyline);
                }
                else
                {
                  doc.Objects.Replace(go.Object(i).ObjectId, polyline);
                }
              }
            }
          }

          doc.Views.Redraw();
        }
      }

      Settings.SetBool("Copy", copy);
      Settings.SetDouble("Tolerance", tolerance);

      return rc;
    }
  }
}
