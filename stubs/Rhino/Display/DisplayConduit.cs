// Stand-in for the host's display (Rhino.Display): conduits, the drawing pipeline and draw events. The stand-in host
// renders nothing, so conduits are never asked to draw and every Draw call draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  public enum PointStyle
  {
    Simple = 0,
    ControlPoint = 1,
    ActivePoint = 2,
    X = 3,
    RoundSimple = 4,
    RoundControlPoint = 5,
    RoundActivePoint = 6
  }

  public partial class DisplayConduit
  {
    /// <summary>
    /// Only a flag in this stub: setting it hooks nothing up, whereas in Rhino enabling a conduit
    /// makes views call its overrides.
    /// </summary>
    public bool Enabled { get; set; }
    protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) { }
    protected virtual void PreDrawObjects(DrawEventArgs e) { }
    protected virtual void PreDrawObject(DrawObjectEventArgs e) { }
    protected virtual void PostDrawObjects(DrawEventArgs e) { }
    protected virtual void DrawForeground(DrawEventArgs e) { }
    protected virtual void DrawOverlay(DrawEventArgs e) { }
  }

  public partial class DisplayMaterial
  {
    public Color Diffuse { get; set; }
    public double Transparency { get; set; }
  }

  public partial class DisplayPipelineAttributes
  {
    public MeshDisplayAttributes MeshSpecificAttributes { get; } = new MeshDisplayAttributes();

    public class MeshDisplayAttributes
    {
      public Color AllMeshWiresColor { get; set; } = Color.Black;
    }
  }

  public partial class DisplayPipeline
  {
    public DisplayPipelineAttributes DisplayPipelineAttributes { get; } = new DisplayPipelineAttributes();
    /// <summary>
    /// These are fixed answers here; in Rhino they report the pass being drawn.
    /// </summary>
    public bool IsDynamicDisplay => false;
    public bool DrawingWires => true;
    public bool DrawingSurfaces => false;
    /// <summary>
    /// Every draw call has an empty body, unlike Rhino, which draws into the view.
    /// </summary>
    public void DrawPoint(Point3d point, Color color) { }
    public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }
    public void DrawActivePoint(Point3d point) { }
    public void DrawLine(Line line, Color color) { }
    public void DrawLine(Line line, Color color, int thickness) { }
    public void DrawLine(Point3d from, Point3d to, Color color) { }
    public void DrawLine(Point3d from, Point3d to, Color color, int thickness) { }
    public void DrawLines(IEnumerable<Line> lines, Color color) { }
    public void DrawPolyline(IEnumerable<Point3d> polyline, Color color) { }
    public void DrawArrow(Line line, Color color, double screenSize, double relativeSize) { }
    public void DrawArrowHead(Point3d tip, Vector3d direction, Color color, double screenSize, double worldSize) { }
    public void DrawMeshWires(Mesh mesh, Color color) { }
    public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { }
  }

  public partial class DrawEventArgs : EventArgs
  {
    internal DrawEventArgs(RhinoViewport viewport) { Viewport = viewport; }
    public DisplayPipeline Display { get; } = new DisplayPipeline();
    public RhinoViewport Viewport { get; }
    public RhinoDoc RhinoDoc => RhinoDoc.ActiveDoc;
  }

  public partial class DrawObjectEventArgs : DrawEventArgs
  {
    internal DrawObjectEventArgs(RhinoViewport viewport, RhinoObject rhinoObject) : base(viewport) { RhinoObject = rhinoObject; }
    public RhinoObject RhinoObject { get; }
    public bool DrawObject { get; set; } = true;
  }

  public partial class CalculateBoundingBoxEventArgs : DrawEventArgs
  {
    internal CalculateBoundingBoxEventArgs(RhinoViewport viewport) : base(viewport) { }
    public BoundingBox BoundingBox { get; private set; } = BoundingBox.Empty;
    public void IncludeBoundingBox(BoundingBox box) { var b = BoundingBox; b.Union(box); BoundingBox = b; }
  }
}
