/*
 * A hidden command opens a non-modal Eto form whose constructor creates and enables a display
 * conduit. While enabled, the conduit draws a unit circle at the world origin as each object is
 * about to be drawn.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestEtoFormWithConduit : Rhino.Commands.Command
  {
    class TestDisplayConduit : DisplayConduit
    {
      protected override void PreDrawObject(DrawObjectEventArgs e)
      {
        e.Display.DrawCircle(new Circle(Point3d.Origin, 1), default(System.Drawing.Color));
      }
    }

    class ConduitForm : Form
    {
      TestDisplayConduit m_conduit;
      public ConduitForm()
      {
        m_conduit = new TestDisplayConduit {Enabled = true};
      }
    }

    public override string EnglishName => "TestEtoFormWithConduit";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var window = new ConduitForm();
      // Show returns without waiting for the form to close, so the command ends while the form and
      // its conduit remain alive.
      window.Show();
      return Result.Success;
    }
  }
}
