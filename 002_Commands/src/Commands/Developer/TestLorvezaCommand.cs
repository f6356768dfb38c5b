/*
 * Adds a 10-unit box mesh as a custom mesh object that draws its bounding box in a color that
 * cycles red, blue, green across runs of the command.
 */
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.DocObjects.Custom;
using Rhino.Display;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestLorvezaCommand : Command
  {
    public override string EnglishName => "TestLorveza";

    public class MyMeshObject : CustomMeshObject
    {
      private Color _color = Color.White;
      public MyMeshObject(Mesh m, Color c) : base(m)
      {
        _color = c;
      }

      /// <summary>
      /// Leaves the color white until OnDuplicate copies it from a source of the same type.
      /// </summary>
      public MyMeshObject()
      {
        
      }

      protected override void OnDuplicate(RhinoObject source)
      {
        var src = source as MyMeshObject;
        if (src != null)
          _color = src._color;
        base.OnDuplicate(source);
      }

      protected override void OnDraw(DrawEventArgs e)
      {
        // Draws the box outline at thickness 2 before the base mesh drawing. An invalid box is
        // skipped.
        var bbox = this.Geometry.GetBoundingBox(true);
        if (bbox.IsValid)
          e.Display.DrawBox(bbox, _color, 2);
        base.OnDraw(e);
      }
    }

    int _runCount;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var mesh = Mesh.CreateFromBox(new BoundingBox(Point3d.Origin, new Point3d(10, 10, 10)), 2, 2, 2);
      var colors = new[] {Color.Red, Color.Blue, Color.Green};
      // _runCount lives on the command instance, so runs 0, 1, 2 and 3 pick Red, Blue, Green and
      // Red.
      var color = colors[_runCount++ % colors.Length];
      var mymesh = new MyMeshObject(mesh, color);
      doc.Objects.AddRhinoObject(mymesh);
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
