/*
 * Hidden, transparent test command that subtracts a second picked curve from a first using
 * Curve.CreateBooleanDifference at the model absolute tolerance. Each resulting curve is added to
 * the document and selected. SelectInput runs two separate GetObject prompts that fill the two
 * ObjRef outputs in order, and only the second pick may be a reference object.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Examples_RhinoCommon
{
  [CommandStyle(Style.Hidden | Style.Transparent)]
  public class TestCurveBooleanInRhinoCommonCommand : Command
  {
    public override string EnglishName => "TestCurveBooleanInRhinoCommon";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef objRef0;
      Rhino.DocObjects.ObjRef objRef1;
      var rc = SelectInput(doc, out objRef0, out objRef1);
      if (rc != Result.Success)
        return rc;

      doc.Objects.UnselectAll();
      // Clears the selection and redraws so that only the result curves appear selected.
      doc.Views.Redraw();

      // Order matters: the first curve is the one subtracted from, and the second is removed from
      // it.
      var curves = Curve.CreateBooleanDifference(objRef0.Curve(), objRef1.Curve(), doc.ModelAbsoluteTolerance);

      foreach (var curve in curves)
      {
        var id = doc.Objects.AddCurve(curve);
        doc.Objects.Select(id);
      }
      doc.Views.Redraw();

      return rc;
    }


    private Result SelectInput(RhinoDoc doc, out Rhino.DocObjects.ObjRef curveRef0, out Rhino.DocObjects.ObjRef curveRef1)
    {
      curveRef0 = null;
      curveRef1 = null;

      // Pass 0 fills curveRef0 and pass 1 fills curveRef1; a non-success result at either prompt
      // stops immediately.
      for (int i = 0; i < 2; i++)
      {
        var go = new GetObject();
        go.EnablePreSelect(false, true); // Turn off preselection (hot tracking)
        go.SubObjectSelect = true;  // allow selecting edges and isocurves
        if (i > 0) // second input
        {
          // The second prompt keeps the existing selection instead of clearing it before the pick.
          go.DeselectAllBeforePostSelect = false;
          go.ReferenceObjectSelect = true;
        }
        else
        {
          go.ReferenceObjectSelect = false;
        }
        go.SetCommandPrompt(i == 0 ? "Pick first curve" : "Pick second curve");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
        go.Get();
        if (go.CommandResult() != Result.Success)
        {
          return go.CommandResult();
        }
        else // store selected curve object
        {
          Curve curve;
          if (i == 0)
          {
            curveRef0 = go.Object(0);
            curveRef0.Object().Select(false);
            curve = curveRef0.Curve();
          }
          else
          {
            curveRef1 = go.Object(0);
            curve = curveRef1.Curve();
          }

          // If either pick yields no curve, both references are cleared before returning.
          if(curve == null )
          {
            curveRef0 = null;
            curveRef1 = null;
            return go.CommandResult();
          }
        }
      }

      return Result.Success;
    }
  }
}
