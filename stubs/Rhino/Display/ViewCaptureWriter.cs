// Stand-in for the host's view capture renderer (Rhino.Display.ViewCaptureWriter). The host renders the page's view
// and hands the writer what it draws; the stand-in hands it the document's curves, hatches and text (the selected
// ones when the settings say so), projected in parallel on the plane of the page's view and fitted into the page's
// drawn area, in black or the object's own colour.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  public enum PointType
  {
    Start,
    LineTo,
    Bezier,
    EndCloseFigure
  }

  public struct PathPoint
  {
    public PathPoint(PointF location, PointType pointType) { Location = location; PointType = pointType; }
    public PointF Location { get; }
    public PointType PointType { get; }
  }

  public class Pen
  {
    public Color Color { get; set; }
    public float Width { get; set; }
  }

  public abstract class ViewCaptureWriter
  {
    /// <summary>Width of curves on the page, in points.</summary>
    const float LineWidth = 0.5f;
    /// <summary>Share of the drawn area the objects' extents fill.</summary>
    const double Fill = 0.9;

    /// <summary>The views of the host's standard layout, in the native dialog's order: direction of view and up.</summary>
    static readonly (Vector3d Direction, Vector3d Up)[] g_standard_views =
    {
      (-Vector3d.ZAxis, Vector3d.YAxis),                        // Top
      (Vector3d.YAxis, Vector3d.ZAxis),                         // Front
      (-Vector3d.XAxis, Vector3d.ZAxis),                        // Right
      (new Vector3d(1, 1, -1) / Math.Sqrt(3), new Vector3d(1, 1, 2) / Math.Sqrt(6)) // Perspective, drawn in parallel
    };

    readonly double m_points_per_dot;
    readonly List<RectangleF> m_clips = new List<RectangleF>();

    /// <summary>Drawing goes to a page of the given size in points, of a capture at the given dots per inch.</summary>
    protected ViewCaptureWriter(double dpi, Size pageSize)
    {
      m_points_per_dot = 72.0 / dpi;
    }

    /// <summary>Limits the drawing to the rectangle (in points) from the start of Draw on.</summary>
    public void PushClipPath(RectangleF rect)
    {
      m_clips.Add(rect);
    }

    /// <summary>Draws the page whose native settings (a print info) the pointer gives.</summary>
    public void Draw(IntPtr settingsPointer)
    {
      var settings = ViewCaptureSettings.FromPointer(settingsPointer);
      var objects = RhinoDoc.ActiveDoc.Objects.Where(o => !settings.DrawSelectedObjectsOnly || o.IsSelected(false) > 0).ToList();
      var view = g_standard_views[settings.ViewIndex % g_standard_views.Length];
      var xform = Fit(settings, view.Direction, view.Up, objects);
      var dots_per_unit = Math.Sqrt(xform.M00 * xform.M00 + xform.M01 * xform.M01 + xform.M02 * xform.M02);

      foreach (var clip in m_clips)
        SetClipPath(new[]
        {
          new PathPoint(new PointF(clip.Left, clip.Top), PointType.Start),
          new PathPoint(new PointF(clip.Right, clip.Top), PointType.LineTo),
          new PathPoint(new PointF(clip.Right, clip.Bottom), PointType.LineTo),
          new PathPoint(new PointF(clip.Left, clip.Bottom), PointType.LineTo),
          new PathPoint(new PointF(clip.Left, clip.Top), PointType.EndCloseFigure)
        });

      foreach (var obj in objects)
      {
        var color = obj.Attributes.ColorSource == ObjectColorSource.ColorFromObject ? obj.Attributes.ObjectColor : Color.Black;
        switch (obj.Geometry)
        {
          case Curve curve:
            var path = CurvePath(curve, xform);
            if (path.Length > 1)
              DrawPath(path, new Pen { Color = color, Width = LineWidth }, Color.Empty);
            break;
          case Hatch hatch:
            // One polygon through the outer boundary and each hole, filled even-odd.
            var loops = hatch.Get3dCurves(true).Concat(hatch.Get3dCurves(false)).Select(c => c.SamplePoints().Select(p => ToPage(xform * p)).ToList()).ToList();
            var polygon = new List<PointF>();
            foreach (var loop in loops)
            {
              polygon.AddRange(loop);
              if (polygon.Count > loop.Count)
                polygon.Add(loops[0][0]);
            }
            FillPolygon(polygon.ToArray(), color);
            break;
          case TextEntity text:
            var style = RhinoDoc.ActiveDoc.DimStyles.Find(text.DimensionStyleId, true);
            var origin = xform * text.Plane.Origin;
            var along = xform * (text.Plane.Origin + text.Plane.XAxis) - origin;
            var at = ToPage(origin);
            // Screen y runs down, so the angle from the screen x axis is measured against -y.
            var angle = (float)(Math.Atan2(-along.Y, along.X) * 180 / Math.PI);
            var height = (float)((style?.DimensionScale ?? 1.0) * dots_per_unit * m_points_per_dot);
            DrawScreenText(text.PlainText, color, at.X, at.Y, angle, (int)(style?.TextHorizontalAlignment ?? TextHorizontalAlignment.Left), height,
              style?.Font ?? new DocObjects.Font("Arial", DocObjects.Font.FontWeight.Normal, DocObjects.Font.FontStyle.Upright, false, false));
            break;
        }
      }
    }

    PointF ToPage(Point3d screen) => new PointF((float)(screen.X * m_points_per_dot), (float)(screen.Y * m_points_per_dot));

    /// <summary>The curve on the page: lines where its spans are straight, cubic Beziers elsewhere.</summary>
    PathPoint[] CurvePath(Curve curve, Transform xform)
    {
      var onScreen = curve.DuplicateCurve();
      onScreen.Transform(xform);
      var spans = BezierCurve.CreateCubicBeziers(onScreen, 0.5, 0.1);
      var path = new List<PathPoint>();
      foreach (var span in spans)
      {
        var p = Enumerable.Range(0, 4).Select(i => ToPage(span.GetControlVertex3d(i))).ToArray();
        if (path.Count == 0)
          path.Add(new PathPoint(p[0], PointType.Start));
        if (IsStraight(p))
          path.Add(new PathPoint(p[3], PointType.LineTo));
        else
          path.AddRange(new[] { new PathPoint(p[1], PointType.Bezier), new PathPoint(p[2], PointType.Bezier), new PathPoint(p[3], PointType.Bezier) });
      }
      if (curve.IsClosed && path.Count > 1)
        path[path.Count - 1] = new PathPoint(path[path.Count - 1].Location, PointType.EndCloseFigure);
      return path.ToArray();
    }

    /// <summary>The inner control points lie at a third and two thirds of the chord.</summary>
    static bool IsStraight(PointF[] p)
    {
      bool Near(PointF a, double x, double y) => Math.Abs(a.X - x) + Math.Abs(a.Y - y) < 1e-3;
      return Near(p[1], (2 * p[0].X + p[3].X) / 3, (2 * p[0].Y + p[3].Y) / 3) && Near(p[2], (p[0].X + 2 * p[3].X) / 3, (p[0].Y + 2 * p[3].Y) / 3);
    }

    /// <summary>
    /// World to page dots: a parallel projection along the view direction, scaled and centred so the objects' extents
    /// fill the drawn area, with y down the page.
    /// </summary>
    static Transform Fit(ViewCaptureSettings settings, Vector3d direction, Vector3d up, List<RhinoObject> objects)
    {
      var right = Vector3d.CrossProduct(direction, up);
      var points = objects.SelectMany(o => WorldPoints(o.Geometry)).ToList();
      double U(Point3d p) => (Vector3d)p * right;
      double V(Point3d p) => (Vector3d)p * up;
      double u0 = 0, u1 = 0, v0 = 0, v1 = 0;
      if (points.Count > 0)
      {
        u0 = points.Min(U); u1 = points.Max(U);
        v0 = points.Min(V); v1 = points.Max(V);
      }
      var crop = settings.CropRectangle;
      var scale = Math.Min(u1 > u0 ? crop.Width / (u1 - u0) : double.MaxValue, v1 > v0 ? crop.Height / (v1 - v0) : double.MaxValue);
      scale = scale == double.MaxValue ? 1.0 : scale * Fill;
      double cx = crop.Left + crop.Width / 2.0, cy = crop.Top + crop.Height / 2.0;
      return new Transform
      {
        M00 = scale * right.X, M01 = scale * right.Y, M02 = scale * right.Z, M03 = cx - scale * (u0 + u1) / 2,
        M10 = -scale * up.X, M11 = -scale * up.Y, M12 = -scale * up.Z, M13 = cy + scale * (v0 + v1) / 2,
        M20 = -direction.X, M21 = -direction.Y, M22 = -direction.Z,
        M33 = 1
      };
    }

    static IEnumerable<Point3d> WorldPoints(GeometryBase geometry)
    {
      switch (geometry)
      {
        case Curve curve: return curve.SamplePoints();
        case Hatch hatch: return hatch.Get3dCurves(true).SelectMany(c => c.SamplePoints());
        case TextEntity text: return new[] { text.Plane.Origin };
        default: return Enumerable.Empty<Point3d>();
      }
    }

    protected abstract void DrawPath(PathPoint[] points, Pen pen, Color brushColor);
    protected abstract void DrawBitmap(Bitmap bitmap, double m11, double m12, double m21, double m22, double dx, double dy);
    protected abstract void DrawScreenText(string text, Color textColor, double x, double y, float angleDegrees, int horizontalAlignment, float heightPoints, DocObjects.Font onfont);
    protected abstract void SetClipPath(PathPoint[] points);
    protected abstract void FillPolygon(PointF[] points, Color fillColor);
    protected abstract void DrawCircle(PointF center, float diameter, Color fillColor, float strokeWidth, Color strokeColor);
    protected abstract void DrawRectangle(RectangleF rect, Color fillColor, float strokeWidth, Color strokeColor, float cornerRadius);
    protected abstract void DrawGradientHatch(DisplayPipeline pipeline, Hatch hatch, Color[] gradientColors, float[] gradientStops,
      Point3d gradientPoint1, Point3d gradientPoint2, bool linearGradient, Color boundaryColor, double pointScale);
  }
}
