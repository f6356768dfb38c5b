/*
 * Exports Rhino views to PDF files. WriteFile shows the native print dialog and turns each chosen
 * print layout into a ViewCaptureSettings. It adds each one as a page to a PdfDocumentWriter and
 * writes the file. PdfPageWriter is a ViewCaptureWriter whose overrides receive paths, bitmaps,
 * text, clip regions, shapes and gradient hatches, and it turns each into Xfinium drawing calls on
 * one PdfPageGraphics. Each PdfPageWriter keeps its own FontCache, so strings on that page share
 * font objects. The settings of the first page of an export are kept in a static field and passed
 * back to the dialog on the next export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.PlugIns;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Runtime;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.PdfFunctions;
using Rhino.Commands;

namespace ExportPDF
{
  /// <summary>
  /// Registers one PDF file type and performs the export; GetPlugInObject returns a new
  /// PdfDocumentWriter on every call.
  /// </summary>
  public class ExportPdfPlugIn : FileExportPlugIn
  {
    /// <summary>
    /// Static, so it lives across exports for the whole session; while it is null the dialog is
    /// handed IntPtr.Zero instead of seed settings.
    /// </summary>
    static ViewCaptureSettings _savedSettings;
    public override object GetPlugInObject()
    {
      return new PdfDocumentWriter();
    }
    protected override FileTypeList AddFileTypes(FileWriteOptions options)
    {
      return new FileTypeList("PDF (*.pdf)", "pdf");
    }

    /// <summary>
    /// Runs in this order: dialog, count check, writer creation, one page per print info, release
    /// of the native array, then the file write.
    /// </summary>
    protected override Rhino.PlugIns.WriteFileResult WriteFile(string filename, int index, Rhino.RhinoDoc doc, Rhino.FileIO.FileWriteOptions options)
    {
      IntPtr pSettings = IntPtr.Zero;
      if (null != _savedSettings)
        pSettings = Rhino.Runtime.Interop.NativeNonConstPointer(_savedSettings);

      string title = Rhino.UI.Localization.LocalizeString("Export PDF", 1);
      bool selectedObjectsOnly = options.WriteSelectedObjectsOnly;
      // A zero pointer is reported as Cancel, which keeps it apart from the Failure results that
      // follow.
      IntPtr pPrintInfoArray = UnsafeNativeMethods.RhinoPrintExportDialog_Show2(title, selectedObjectsOnly, pSettings);
      if (IntPtr.Zero == pPrintInfoArray)
        return WriteFileResult.Cancel;

      int count = UnsafeNativeMethods.CRhinoPrintInfoArray_Count(pPrintInfoArray);
      if( count<1 )
        return WriteFileResult.Failure;

      // The as-cast gives null when the factory returns some other writer type, and that is
      // reported as Failure.
      PdfDocumentWriter pdfWriter = Rhino.FileIO.FilePdf.Create() as PdfDocumentWriter;
      if (null == pdfWriter)
        return WriteFileResult.Failure;

      for (int i = 0; i < count; i++)
      {
        IntPtr pPrintInfo = UnsafeNativeMethods.CRhinoPrintInfoArray_Item(pPrintInfoArray, i);
        ViewCaptureSettings settings = Rhino.Runtime.Interop.ViewCaptureFromPointer(pPrintInfo);
        pdfWriter.AddPage(settings);
        if (0 == i)
          _savedSettings = settings;  // use to seed the settings dialog the next time the print command is run
      }

      // Deleted only after the loop, because every item pointer read above is taken from this
      // array.
      UnsafeNativeMethods.CRhinoPrintInfoArray_Delete(pPrintInfoArray);

      pdfWriter.Write(filename);

      return WriteFileResult.Success;
    }
  }

  /// <summary>
  /// Holds one PdfUnicodeTrueTypeFont for each face name and style pair, so repeated text in the
  /// same font reuses one PDF font object.
  /// </summary>
  class FontCache
  {
    Dictionary<string, PdfUnicodeTrueTypeFont> _fonts = new Dictionary<string, PdfUnicodeTrueTypeFont>();

    public PdfUnicodeTrueTypeFont GetFont(string name, float heightEm, System.Drawing.FontStyle style)
    {
      // The height is left out of the key, so "Arial:Bold" at 8pt and at 12pt map to the same
      // cached object.
      string key = string.Format("{0}:{1}", name, style);
      PdfUnicodeTrueTypeFont pdfFont = null;
      if (!_fonts.TryGetValue(key, out pdfFont))
      {
        pdfFont = null;
        try
        {
          using( var net_font = new System.Drawing.Font(name, heightEm, style, System.Drawing.GraphicsUnit.Point))
          {
            pdfFont = new PdfUnicodeTrueTypeFont(net_font, true);
          }
        }
        catch (Exception)
        {
          // If building the requested face throws, an Arial font with the same height and style is
          // used instead and is cached under the requested key, so later calls skip the failing
          // face.
          var font_name = "Arial";
          using( var net_font = new System.Drawing.Font(font_name, heightEm, style, System.Drawing.GraphicsUnit.Point))
          {
            pdfFont = new PdfUnicodeTrueTypeFont(net_font, true);
          }
        }
        _fonts[key] = pdfFont;
      }

      if (null != pdfFont)
      {
        // One cached object serves every height and style request under its key, so size and style
        // flags are set again on every call; a caller gets the values from its own call, and they
        // last until the next call for that key.
        pdfFont.Size = heightEm;
        pdfFont.Bold = style.HasFlag(System.Drawing.FontStyle.Bold);
        pdfFont.Italic = style.HasFlag(System.Drawing.FontStyle.Italic);
        pdfFont.Underline = style.HasFlag(System.Drawing.FontStyle.Underline);
        pdfFont.Strikethrough = style.HasFlag(System.Drawing.FontStyle.Strikeout);
      }
      return pdfFont;
    }
  }

  class PdfPageWriter : ViewCaptureWriter
  {
    readonly PdfPageGraphics m_graphics;
    bool m_graphics_saved;
    /// <summary>
    /// Only R, G and B are copied, so the alpha of the input color does not reach the PDF.
    /// </summary>
    public static PdfColor ToPdfColor(System.Drawing.Color c)
    {
      return new PdfRgbColor(c.R, c.G, c.B);
    }

    FontCache _fonts = new FontCache();
    /// <summary>
    /// The base class receives dpi and page size, and pushing the crop rectangle here sets up the
    /// first clip before any drawing arrives.
    /// </summary>
    public PdfPageWriter(PdfPageGraphics graphics, double dpi, System.Drawing.Size pageSize, System.Drawing.PointF topLeft, System.Drawing.SizeF cropSize)
      :base(dpi, pageSize)
    {
      m_graphics = graphics;
      // add a clipping rectangle so that nothing draws outside of the page
      PushClipPath(new System.Drawing.RectangleF(topLeft, cropSize));
    }

    /// <summary>
    /// Turns tagged path points into a PdfPath and returns null for fewer than two points. A Bezier
    /// tag consumes three entries: with [Start A, Bezier c1, Bezier c2, Bezier E], at i=1 it reads
    /// c1, c2 and E, leaves i at 3, and the loop then moves on to 4.
    /// </summary>
    PdfPath DrawPathHelper(PathPoint[] points)
    {
      if (null == points || points.Length < 2)
        return null;
      PdfPath path = new PdfPath();
      for (int i = 0; i < points.Length; i++)
      {
        if (PointType.Start == points[i].PointType)
          path.StartSubpath(points[i].Location.X, points[i].Location.Y);
        else if (PointType.Bezier == points[i].PointType)
        {
          var before = points[i - 1].Location;
          // The post-increments move i forward here, so the for loop's own increment skips past
          // the consumed control points.
          var cp1 = points[i++].Location;
          var cp2 = points[i++].Location;
          var after = points[i].Location;

          path.AddBezierTo(cp1.X, cp1.Y, cp2.X, cp2.Y, after.X, after.Y);
          // A Bezier segment whose end point carries the close tag also closes the subpath,
          // because that entry is not visited again by the loop.
          if (points[i].PointType == PointType.EndCloseFigure)
            path.CloseSubpath();
        }
        else if (PointType.LineTo == points[i].PointType)
        {
          var before = points[i - 1].Location;
          var after = points[i].Location;

          path.AddLineTo(after.X, after.Y);
        }
        else if( PointType.EndCloseFigure == points[i].PointType )
          path.CloseSubpath();
      }
      return path;
    }

    /// <summary>
    /// Three cases: an empty brush color gives outline only, a missing or zero-width pen gives fill
    /// only, and otherwise both are drawn.
    /// </summary>
    protected override void DrawPath(PathPoint[] points, Pen pen, System.Drawing.Color brushColor)
    {
      PdfPath path = DrawPathHelper(points);
      if (null == path)
        return;

      // The default is a colorless, zero-width pen; it is replaced only when a pen with positive
      // width is supplied.
      PdfPen outlinePen = new PdfPen(null, 0.0);
      if (null != pen && pen.Width > 0.0f)
        outlinePen = new PdfPen(ToPdfColor(pen.Color), pen.Width);

      if( System.Drawing.Color.Empty == brushColor )
      {
        m_graphics.DrawPath(outlinePen, path);
        return;
      }

      PdfBrush brush = new PdfBrush(ToPdfColor(brushColor));
      if( null==pen || 0.0f == pen.Width )
      {
        // no border or outline drawing
        m_graphics.DrawPath(brush, path);
      }
      else
      {
        m_graphics.DrawPath(outlinePen, brush, path);
      }
      
    }

    /// <summary>
    /// The matrix is multiplied onto the current transform and the image is drawn at its pixel
    /// size, so the matrix alone places and scales it on the page; save and restore keep that
    /// transform from affecting later drawing.
    /// </summary>
    protected override void DrawBitmap(System.Drawing.Bitmap bitmap, double m11, double m12, double m21, double m22, double dx, double dy)
    {
      if (null == m_graphics || null == bitmap)
        return;

      using (var ms = new System.IO.MemoryStream())
      {
        m_graphics.SaveGraphicsState();
        m_graphics.MultiplyTransform(m11, m12, m21, m22, dx, dy);
        // The bitmap is re-encoded as JPEG in memory, so whatever the bitmap holds reaches the PDF
        // only as JPEG data.
        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
        // Save leaves the stream at its end, so it is rewound before PdfJpegImage reads it.
        ms.Position = 0;

        var img = new PdfJpegImage(ms);
        m_graphics.DrawImage(img, 0, 0, bitmap.Width, bitmap.Height);
        m_graphics.RestoreGraphicsState();
      }
    }

    protected override void DrawScreenText(string text, System.Drawing.Color textColor, double x, double y, float angleDegrees, int horizontalAlignment, float heightPoints, Rhino.DocObjects.Font onfont)
    {
      if (null == m_graphics || string.IsNullOrWhiteSpace(text))
        return;

      // Each style flag of the Rhino font is added to the GDI+ style, which is both the FontCache
      // key and the source of the PDF font's style flags.
      System.Drawing.FontStyle net_style = System.Drawing.FontStyle.Regular;
      if (onfont.Bold)
        net_style |= System.Drawing.FontStyle.Bold;
      if (onfont.Italic)
        net_style |= System.Drawing.FontStyle.Italic;
      if (onfont.Strikeout)
        net_style |= System.Drawing.FontStyle.Strikeout;
      if (onfont.Underlined)
        net_style |= System.Drawing.FontStyle.Underline;

      PdfUnicodeTrueTypeFont pdfFont = _fonts.GetFont(onfont.LogfontName, heightPoints, net_style);

      PdfBrush pdfBrush = new PdfBrush(ToPdfColor(textColor));

      PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions(pdfFont, null, pdfBrush);

      PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
      // The angle is passed with its sign flipped.
      layout.Rotation = -angleDegrees;
      layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
      // 1 gives center, 2 gives right, and any other value stays left.
      if (1 == horizontalAlignment)
        layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
      if( 2 == horizontalAlignment )
        layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
    
      layout.VerticalAlign = PdfStringVerticalAlign.Baseline;
      
      layout.X = x;
      layout.Y = y;

      m_graphics.DrawString(text, appearance, layout);
    }

    /// <summary>
    /// Restoring the state saved by the previous call before saving a new one means each clip
    /// replaces the previous one instead of intersecting with it, and it leaves at most one saved
    /// state open from this method.
    /// </summary>
    protected override void SetClipPath(PathPoint[] points)
    {
      if (null == m_graphics)
        return;

      if( m_graphics_saved )
        m_graphics.RestoreGraphicsState();
      PdfPath path = DrawPathHelper(points);
      m_graphics.SaveGraphicsState();
      m_graphics_saved = true;

      m_graphics.SetClip(path);
    }

    /// <summary>
    /// Fewer than two points draws nothing. The polygon is closed and filled with the even-odd
    /// rule, so regions where the outline crosses itself are left unfilled.
    /// </summary>
    protected override void FillPolygon(System.Drawing.PointF[] points, System.Drawing.Color fillColor)
    {
      if (null == m_graphics || null == points || points.Length < 2)
        return;
      PdfPath path = new PdfPath();
      var pts = new PdfPoint[points.Length];
      for (int i = 0; i < points.Length; i++)
      {
        pts[i] = new PdfPoint(points[i].X, points[i].Y);
      }
      path.AddPolygon(pts);
      path.CloseSubpath();

      var pdf_fill_color = ToPdfColor(fillColor);
      var pdf_brush = new PdfBrush(pdf_fill_color);
      m_graphics.DrawPath(pdf_brush, path, PdfFillMode.EvenOdd);
    }

    /// <summary>
    /// The ellipse is set by its bounding box; for example, diameter 10 at center (50,50) gives r=5
    /// and a box at (45,45) with size 10 by 10.
    /// </summary>
    protected override void DrawCircle(System.Drawing.PointF center, float diameter, System.Drawing.Color fillColor, float strokeWidth, System.Drawing.Color strokeColor)
    {
      if (null == m_graphics )
        return;

      double r = diameter * 0.5;

      var pdf_fill_color = ToPdfColor(fillColor);
      var pdf_fill = new PdfBrush(pdf_fill_color);
      // With no positive stroke width the pen gets a null color, so only the fill shows.
      PdfColor pdf_stroke_color = null;
      if( strokeWidth > 0.0f )
        pdf_stroke_color = ToPdfColor(strokeColor);
      var pdf_stroke = new PdfPen(pdf_stroke_color, strokeWidth);
      m_graphics.DrawEllipse(pdf_stroke, pdf_fill, center.X - r, center.Y - r, diameter, diameter);
    }

    protected override void DrawRectangle(System.Drawing.RectangleF rect, System.Drawing.Color fillColor, float strokeWidth, System.Drawing.Color strokeColor, float cornerRadius)
    {
      if (null == m_graphics)
        return;

      var pdf_fill_color = ToPdfColor(fillColor);
      var pdf_fill = new PdfBrush(pdf_fill_color);
      PdfColor pdf_stroke_color = ToPdfColor(strokeColor);
      // A zero or negative width gives no pen, and that chooses the fill-only overloads below.
      var pdf_stroke = (0.0f >= strokeWidth) ? null : new PdfPen(pdf_stroke_color, strokeWidth);

      if (cornerRadius > 0.0f)
      {
        // The round-rectangle calls take the corner ellipse size, so radius 3 becomes 6.
        double diameter = cornerRadius * 2.0;

        if( null != pdf_stroke )
          m_graphics.DrawRoundRectangle(pdf_stroke, pdf_fill, rect.Left, rect.Top, rect.Width, rect.Height, diameter, diameter);
        else
          m_graphics.DrawRoundRectangle(pdf_fill, rect.Left, rect.Top, rect.Width, rect.Height, diameter, diameter);
      }
      else
      {
        if (null != pdf_stroke)
          m_graphics.DrawRectangle(pdf_stroke, pdf_fill, rect.Left, rect.Top, rect.Width, rect.Height);
        else
          m_graphics.DrawRectangle(pdf_fill, rect.Left, rect.Top, rect.Width, rect.Height);
      }
    }

    /// <summary>
    /// Builds a clip path from the hatch curves in screen space scaled by pointScale, builds a
    /// color function from the gradient stops, and paints an axial or radial shading inside that
    /// clip between a save and a restore.
    /// </summary>
    protected override void DrawGradientHatch(DisplayPipeline pipeline, Hatch hatch, System.Drawing.Color[] gradientColors, float[] gradientStops,
      Point3d gradientPoint1, Point3d gradientPoint2, bool linearGradient, System.Drawing.Color boundaryColor, double pointScale)
    {
      Curve[] curves = hatch.Get3dCurves(true);
      if (curves.Length < 1)
        return;

      Curve boundary = curves[0];
      // Hatch curves are mapped from world to screen coordinates; the control vertices are then
      // multiplied by pointScale to get PDF units.
      Transform xform = pipeline.Viewport.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);
      boundary.Transform(xform);
      CurveOrientation orientation = boundary.ClosedCurveOrientation();
      // The outer boundary is made counterclockwise and, below, inner curves are made clockwise,
      // so the outer boundary and the holes run in opposite directions.
      if (CurveOrientation.Clockwise == orientation)
        boundary.Reverse();

      // Each curve is converted to cubic Bezier pieces with tolerances of 0.1; the four control
      // vertices of each piece map straight onto one PdfPath Bezier segment.
      BezierCurve[] beziers = BezierCurve.CreateCubicBeziers(boundary, 0.1, 0.1);
      var boundary_path = new PdfPath();
      for (int i = 0; i < beziers.Length; i++)
      {
        var bezier = beziers[i];
        var pts = new Point2d[4];
        for (int j = 0; j < 4; j++)
        {
          pts[j] = bezier.GetControlVertex2d(j);
          pts[j].X *= pointScale;
          pts[j].Y *= pointScale;
        }
        if( 0==i )
          boundary_path.StartSubpath(pts[0].X, pts[0].Y);
        boundary_path.AddBezierTo(pts[1].X, pts[1].Y, pts[2].X, pts[2].Y, pts[3].X, pts[3].Y);
      }

      // The first curve is the boundary. Any other closed curves are for interior holes.
      curves = hatch.Get3dCurves(false);
      foreach (var c in curves)
      {
        c.Transform(xform);
        orientation = c.ClosedCurveOrientation();
        if (CurveOrientation.CounterClockwise == orientation)
          c.Reverse();

        beziers = BezierCurve.CreateCubicBeziers(c, 0.1, 0.1);
        for (int i = 0; i < beziers.Length; i++)
        {
          var bezier = beziers[i];
          var pts = new Point2d[4];
          for (int j = 0; j < 4; j++)
          {
            pts[j] = bezier.GetControlVertex2d(j);
            pts[j].X *= pointScale;
            pts[j].Y *= pointScale;
          }
          if (0 == i)
            boundary_path.StartSubpath(pts[0].X, pts[0].Y);
          boundary_path.AddBezierTo(pts[1].X, pts[1].Y, pts[2].X, pts[2].Y, pts[3].X, pts[3].Y);
        }
        boundary_path.CloseSubpath();
      }

      var stitching_function = new PdfStitchingFunction();
      stitching_function.Domain = new double[] { 0, 1 };
      // One linear function is added for each pair of neighboring colors, interpolating RGB scaled
      // to 0 to 1.
      int color_count = gradientColors.Length - 1;
      for (int i = 0; i < color_count; i++)
      {
        var f = new PdfExponentialFunction();
        var c0 = gradientColors[i];
        var c1 = gradientColors[i + 1];
        f.Exponent = 1;
        f.Domain = new double[] { 0, 1 };
        f.C0 = new double[] { c0.R / 255.0, c0.G / 255.0, c0.B / 255.0 };
        f.C1 = new double[] { c1.R / 255.0, c1.G / 255.0, c1.B / 255.0 };
        stitching_function.Functions.Add(f);
      }

      // With three colors and stops {0, 0.4, 1}, color_count is 2, bounds becomes {0.4} and encode
      // becomes {0,1,0,1}, so each sub-function spans its whole 0 to 1 domain between its bounds.
      var bounds = new double[color_count - 1];
      var encode = new double[color_count * 2];
      for( int i=0; i<color_count; i++)
      {
        if (i < bounds.Length)
          bounds[i] = gradientStops[i + 1];
        encode[2 * i] = 0;
        encode[2 * i + 1] = 1;
      }
      stitching_function.Bounds = bounds;
      stitching_function.Encode = encode;

      m_graphics.SaveGraphicsState();
      //Set clipping path.
      m_graphics.SetClip(boundary_path, PdfFillMode.EvenOdd);

      // scale the points into PDF space
      gradientPoint1.X *= pointScale;
      gradientPoint1.Y *= pointScale;
      gradientPoint1.Z = 0.0;
      gradientPoint2.X *= pointScale;
      gradientPoint2.Y *= pointScale;
      gradientPoint2.Z = 0.0;

      PdfShading shading;
      if (linearGradient)
      {
        var pdfShading = new PdfAxialShading();
        shading = pdfShading;
        // Start point of the first axial in shading coordinates.
        pdfShading.StartPoint = new PdfPoint(gradientPoint1.X, gradientPoint1.Y);
        // End point of the first axial in shading coordinates.
        pdfShading.EndPoint = new PdfPoint(gradientPoint2.X, gradientPoint2.Y);

        var startColor = ToPdfColor(gradientColors[0]);
        var endColor = ToPdfColor(gradientColors[gradientColors.Length - 1]);
        // With exactly two colors, plain start and end colors are used instead of the stitching
        // function.
        if (color_count < 2)
        {
          pdfShading.StartColor = startColor;
          pdfShading.EndColor = endColor;
        }
        else
        {
          pdfShading.Function = stitching_function;
          pdfShading.ColorSpace = new PdfRgbColorSpace();
        }
      }
      else
      {
        var pdfShading = new PdfRadialShading();
        // Both circles share gradientPoint1 as center, and the end radius is the scaled distance
        // to gradientPoint2, which gives a gradient spreading outward from one point.
        pdfShading.StartCircleCenter = new PdfPoint(gradientPoint1.X, gradientPoint1.Y);
        pdfShading.EndCircleCenter = pdfShading.StartCircleCenter;
        pdfShading.EndCircleRadius = (gradientPoint2 - gradientPoint1).Length;
        shading = pdfShading;
        var startColor = ToPdfColor(gradientColors[0]);
        if( color_count < 2)
        {
          pdfShading.StartColor = startColor;
          pdfShading.EndColor = ToPdfColor(gradientColors[gradientColors.Length - 1]);
        }
        else
        {
          pdfShading.Function = stitching_function;
          pdfShading.ColorSpace = new PdfRgbColorSpace();
        }
      }

      // The shading covers only the clip set above; restoring the state removes that clip before
      // the next drawing call.
      m_graphics.DrawShading(shading);
      m_graphics.RestoreGraphicsState();


    }
  }
}
