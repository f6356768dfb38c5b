// Stand-in for the host's view and viewport (Rhino.Display.RhinoView, RhinoViewport) and the document's view table: one
// top view with a parallel projection looking down -Z, 1000 pixels to the unit, window y pointing down. Nothing is
// drawn; Redraw does nothing.
using System;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class RhinoViewport
  {
    internal const double PixelsPerUnit = 1000;
    const double Depth = 1e6;

    /// <summary>The camera (see RhinoViewport.Camera.cs): the top view's unless the projection was set.</summary>
    internal DocObjects.ViewportInfo Camera { get; } = DocObjects.ViewportInfo.TopView(new Point3d(0, 0, Depth), 800 / PixelsPerUnit, 600 / PixelsPerUnit);

    public Point2d WorldToClient(Point3d worldPoint) => new Point2d(worldPoint.X * PixelsPerUnit, -worldPoint.Y * PixelsPerUnit);

    internal Point3d ClientToWorld(double x, double y) => new Point3d(x / PixelsPerUnit, -y / PixelsPerUnit, 0);

    /// <summary>The line through the view, from near to far, under the given window point.</summary>
    public bool GetFrustumLine(double screenX, double screenY, out Line worldLine)
    {
      var p = ClientToWorld(screenX, screenY);
      worldLine = new Line(new Point3d(p.X, p.Y, Depth), new Point3d(p.X, p.Y, -Depth));
      return true;
    }
  }

  public partial class RhinoView
  {
    internal static readonly RhinoView Top = new RhinoView();
    public RhinoViewport ActiveViewport { get; } = new RhinoViewport();
    public RhinoViewport MainViewport => ActiveViewport;
    public void Redraw() { }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ViewTable
  {
    public Display.RhinoView ActiveView => Display.RhinoView.Top;
    public void Redraw() { }
  }
}
