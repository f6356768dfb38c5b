// Stand-in for more of the host's display (Rhino.Display): annotations, curves, dots, boxes, sprites and text drawn by
// conduits and getters (the stand-in draws nothing), viewport kinds and spaces, the view's id and document, display
// bitmaps, and mouse callbacks (the stand-in has no mouse, so they are never called).
using System;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public enum ViewportType { StandardModelingViewport = 0, PageViewMainViewport = 1, DetailViewport = 2 }

  public enum ActiveSpace { None = 0, ModelSpace = 1, PageSpace = 2 }

  public partial class DisplayConduit
  {
    public ActiveSpace SpaceFilter { get; set; }
  }

  public partial class DisplayPipelineAttributes
  {
    public Color ObjectColor { get; set; } = Color.Black;
  }

  public partial class DisplayPipeline
  {
    /// <summary>Raised when views draw their foreground; the stand-in host draws no views.</summary>
    public static event EventHandler<DrawEventArgs> DrawForeground;

    public void DrawCurve(Curve curve, Color color) { }
    public void DrawCurve(Curve curve, Color color, int thickness) { }
    public void DrawDottedLine(Point3d from, Point3d to, Color color) { }
    public void DrawDot(TextDot dot, Color dotColor, Color textColor, Color borderColor) { }
    public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) { }
    public void DrawBox(BoundingBox box, Color color, int thickness) { }
    public void DrawBox(Box box, Color color, int thickness) { }
    public void DrawAnnotation(AnnotationBase annotation, Color color) { }
    public void DrawAnnotationArrowhead(Arrowhead arrowhead, Transform xform, Color color) { }
    public void DrawText(TextEntity text, Color color, Transform xform) { }
    public void DrawText(TextEntity text, Color color, double scale) { }
    public void DrawSprite(DisplayBitmap bitmap, Point3d worldLocation, float size, Color blendColor, bool sizeInWorldSpace) { }
    public void DrawBitmap(DisplayBitmap bitmap, int left, int top) { }
  }

  /// <summary>An image made ready for drawing in views.</summary>
  public class DisplayBitmap : IDisposable
  {
    public DisplayBitmap(Bitmap bitmap) { Size = bitmap.Size; }
    public Size Size { get; }
    public void Dispose() { }
  }

  public partial class RhinoViewport
  {
    readonly Guid m_id = Guid.NewGuid();
    public Guid Id => m_id;
    public ViewportType ViewportType => ViewportType.StandardModelingViewport;
  }

  public partial class RhinoView
  {
    public Guid ActiveViewportID => ActiveViewport.Id;
    public RhinoDoc Document => RhinoDoc.ActiveDoc;
  }

  public class MouseCallbackEventArgs : EventArgs
  {
    internal MouseCallbackEventArgs(RhinoView view, System.Drawing.Point point) { View = view; ViewportPoint = point; }
    public RhinoView View { get; }
    public System.Drawing.Point ViewportPoint { get; }
    public bool Cancel { get; set; }
  }

  public abstract class MouseCallback
  {
    public bool Enabled { get; set; }
    protected virtual void OnMouseMove(MouseCallbackEventArgs e) { }
    protected virtual void OnMouseDown(MouseCallbackEventArgs e) { }
    protected virtual void OnMouseUp(MouseCallbackEventArgs e) { }
  }
}

namespace Rhino.ApplicationSettings
{
  public static partial class AppearanceSettings
  {
    public static Color FeedbackColor { get; set; } = Color.Black;
  }
}

namespace Rhino.Geometry
{
  public partial struct Box
  {
    /// <summary>The box as a closed brep of six faces, held by its twelve edges.</summary>
    public Brep ToBrep()
    {
      var box = this;
      Point3d C(int i) => box.PointAt(i & 1, (i >> 1) & 1, (i >> 2) & 1);
      var edges = new[] { (0, 1), (2, 3), (4, 5), (6, 7), (0, 2), (1, 3), (4, 6), (5, 7), (0, 4), (1, 5), (2, 6), (3, 7) };
      return Brep.FromEdges(Array.ConvertAll(edges, e => (Curve)new LineCurve(C(e.Item1), C(e.Item2))), 6);
    }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid AddBox(Box box) => box.IsValid ? AddBrep(box.ToBrep()) : Guid.Empty;
  }
}
