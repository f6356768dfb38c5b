/*
 * Independent hidden developer commands. One adds a line and an aligned linear dimension along it,
 * and one prints the Arial typefaces that Eto and Rhino each report. One sets the annotation RTF
 * font apply mode from an option list, and one forces a garbage collection. One assigns a new red
 * basic render material to a picked object. One writes a 3dm file to the desktop that holds a
 * block of ten line curves and one instance of it.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class DimTestAcCommand : Command
  {
    public override string EnglishName
    {
      get { return "TestRndAc"; }
    }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Crossing the Z axis with the line direction gives an in-plane perpendicular for the Y axis.
      var z_axis = Vector3d.ZAxis;

      Point3d pnt1 = new Point3d(1, 1, 0);
      Point3d pnt2 = new Point3d(110, 120, 0);

      Line li = new Line(pnt1, pnt2);
      doc.Objects.AddLine(li);

      // pnt3 is the line's midpoint, here (55.5, 60.5, 0), and it becomes the point that places
      // the dimension line.
      Point3d pnt3 = new Point3d((pnt2.X + pnt1.X) / 2, (pnt2.Y + pnt1.Y) / 2, 0);

      // Origin and all three axes are assigned below, so the default-constructed plane is only a
      // starting value.
      Plane plane = new Plane();
      plane.Origin = pnt1;

      // The X axis follows the line direction, so with Aligned set the dimension measures along
      // the line rather than horizontally. Z cross X gives the Y axis of a right-handed plane.
      Vector3d xAxis = pnt2 - pnt1;
      // The cross product is taken before unitizing; with a direction of (109, 119, 0) it gives
      // (-119, 109, 0), which keeps its direction after unitizing.
      Vector3d yAxis = Vector3d.CrossProduct(z_axis, xAxis);
      xAxis.Unitize();
      yAxis.Unitize();
      plane.XAxis = xAxis;
      plane.YAxis = yAxis;
      plane.ZAxis = Vector3d.ZAxis;

      // Definition points are coordinates on the dimension's plane, so the world points are
      // taken to the plane's parameters.
      Point2d ToPlane(Point3d world) { plane.ClosestParameter(world, out double s, out double t); return new Point2d(s, t); }
      // Traced: def1 is (0, 0). def2 is about (161.4, 0), the line length sqrt(109² + 119²). def3
      // is about (80.7, 0). All three lie on the plane's X axis, so the dimension line sits on the
      // drawn line.
      Point2d def1 = ToPlane(pnt1);
      Point2d def2 = ToPlane(pnt2);
      Point2d def3 = ToPlane(pnt3);

      LinearDimension linearDims = new LinearDimension(plane, def1, def2, def3);
      linearDims.Aligned = true;

      Guid LD = doc.Objects.AddLinearDimension(linearDims);

      // The view is redrawn only when the dimension was added; the command reports Success either
      // way.
      if (LD != Guid.Empty)
      {
        doc.Views.Redraw();
        return Result.Success;
      }

      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class FontTestAcCommand : Command
  {
    public override string EnglishName => "TestFontAc";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Action<string> fnWriteLine = s => RhinoApp.WriteLine(s);
      // SelectMany flattens each matching family into its typefaces, so one line is printed per
      // typeface rather than per family.
      var eto_ff1 = Eto.Drawing.Fonts.AvailableFontFamilies.Where(ff => ff.Name.Contains("Arial"))
        .SelectMany(ff => ff.Typefaces);
      fnWriteLine($"Eto:\r\n====");
      foreach (var ff1 in eto_ff1.Where(ff => ff.Family.Name.Contains("Arial")))
        fnWriteLine($"family: *{ff1.Family.Name}*, typeface: *{ff1.Name}*, bold:{ff1.Bold}, weight: {ff1.FontStyle}");

      // The Rhino list is filtered on the same substring and printed in a matching format, so the
      // two lists can be compared line by line.
      var rhino_ff1 = Rhino.DocObjects.Font.InstalledFonts().Where(ff => ff.FamilyName.Contains("Arial"));
      fnWriteLine("Rhino:\r\n======");
      foreach (var ff2 in rhino_ff1)
        fnWriteLine($"family: *{ff2.FamilyName}*, typeface: *{ff2.FaceName}*, bold:{ff2.Bold}, weight:{ff2.Weight}");

      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class AnnotationTextFontApplyOptionsCommand : Command
  {
    public override string EnglishName => "TestRtfApplyModes";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gof = new GetOption();

      gof.SetCommandPrompt("Rtf Font Apply Mode");

      // The option is named after the property, and the property's current value is the initially
      // selected entry.
      gof.AddOptionEnumList(nameof(Rhino.UI.ViewModels.AnnotationViewModel.RtfFontApplyMode), Rhino.UI.ViewModels.AnnotationViewModel.RtfFontApplyMode);

      // The prompt repeats while the user keeps picking the option; Enter, Escape or any other
      // result ends the loop, and the command still returns Success.
      while (gof.Get() == GetResult.Option)
      {
        var op = gof.Option();
        // The chosen list position is cast straight to the enum. The value is stored on the type
        // itself, so it persists after the command ends.
        if (op != null)
          Rhino.UI.ViewModels.AnnotationViewModel.RtfFontApplyMode =
            (Rhino.UI.ViewModels.RtfFontApplyModes) op.CurrentListOptionIndex;
      }

      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class TestManageNativePtr : Command
  {
    public override string EnglishName => "TestManageNativePtr";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var rc = Result.Success;
      GC.Collect();
      // Waiting for pending finalizers after the collection means objects found unreachable have
      // been finalized before the command continues.
      GC.WaitForPendingFinalizers();

      RhinoApp.WriteLine("Under construction.");
      return rc;
    }

  }

  [CommandStyle(Style.Hidden)]
  public class TestVelnefen2 : Command
  {
    public override string EnglishName => "TestVelnefen2";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      ObjRef objref;
      // The second argument is false, so pressing Enter without picking an object does not count
      // as a result.
      var gr = RhinoGet.GetOneObject("Select object", false, ObjectType.AnyObject, out objref);
      if (gr == Result.Success)
      {
        var mat = new Rhino.DocObjects.Material();
        mat.DiffuseColor = System.Drawing.Color.Red;
        mat.Reflectivity = 0.5;
        var render_mat = Rhino.Render.RenderMaterial.CreateBasicMaterial(mat);
        // The material is associated with the document before it is added to the document's render
        // material table.
        render_mat.DocumentAssoc = doc;
        var hash1 = render_mat.RenderHash;

        doc.RenderMaterials.Add(render_mat);

        var hash2 = render_mat.RenderHash;
        var obj = objref.Object();
        obj.RenderMaterial = render_mat;
        // CommitChanges writes the modified object, now carrying the render material, back to the
        // document.
        obj.CommitChanges();

        return Result.Success;
      }
      return Result.Cancel;
    }
  }

  [CommandStyle(Style.Hidden)]
  public class TestBuzzy : Command
  {
    public override string EnglishName => "TestBuzzy";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      const int version = 6;
      var desktop_path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
      var path = Path.Combine(desktop_path, "TestAddInstanceReferenceGeometry.3dm");
      Result rc;
      using (var file = new File3dm())
      {
        // The file takes the document's units and tolerances, so the written geometry has the same
        // size and accuracy meaning.
        file.Settings.ModelUnitSystem = doc.ModelUnitSystem;
        file.Settings.ModelAbsoluteTolerance = doc.ModelAbsoluteTolerance;
        file.Settings.ModelRelativeTolerance = doc.ModelRelativeTolerance;
        file.Settings.ModelAngleToleranceRadians = doc.ModelAngleToleranceRadians;

        var layer = new Layer {Name = "Default", Color = System.Drawing.Color.Black};
        file.AllLayers.Add(layer);

        // The new layer is the last entry in the file's layer table, so Count - 1 is its index.
        var attribs = new ObjectAttributes {LayerIndex = file.AllLayers.Count -1 };

        var curves = new List<Curve>();
        var attributes = new List<ObjectAttributes>();
        // Builds ten vertical unit lines at x = 0 through 9, each running from y = 0 to y = 1.
        for (int i = 0; i <  10; i++)
        {
          var curve = new LineCurve(new Point3d(i, 0, 0), new Point3d(i, 1, 0));
          curves.Add(curve);
          // Each curve gets its own copy of the attributes, so the two lists are the same length
          // and pair up by index.
          attributes.Add(attribs.Duplicate());
        }
        var idef = file.AllInstanceDefinitions.Add("Test", "Sam's test", Point3d.Origin, curves, attributes);
        // The definition's base point is the origin, so an identity transform places the instance
        // exactly where its curves were defined.
        file.Objects.AddInstanceObject(idef, Transform.Identity);
        // Write returns a bool, which is mapped to Success or Failure; the using block disposes
        // the File3dm afterwards.
        rc = file.Write(path, version) ? Result.Success : Result.Failure;
      }
      return rc;
    }
  }
}
