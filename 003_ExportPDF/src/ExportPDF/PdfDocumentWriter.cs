/*
 * Builds a PDF with the Xfinium library from Rhino print output by implementing the FilePdf
 * drawing callbacks. Each AddPage appends a page whose media box is its dot size divided by the
 * dpi times 72. It records that dpi under the new 1-based page number and returns that number. The
 * draw methods take that number, index Pages with it minus one, and convert dot coordinates to
 * points using the recorded dpi, or 300 when none was recorded. Write raises the pre-write event
 * and then saves the whole document, so pages and drawing must be added before it.
 */
using Rhino.Display;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using System.Collections.Generic;
using Rhino.DocObjects;
using System.Drawing;
using Rhino.FileIO;
using System.IO;

namespace ExportPDF
{
  class PdfDocumentWriter : FilePdf
  {
    public PdfFixedDocument Document { get; private set; }
    /// <summary>
    /// Dpi of each page keyed by the 1-based page number that AddPage returns; the draw calls read
    /// it to turn dots into points.
    /// </summary>
    Dictionary<int, double> m_page_dpis = new Dictionary<int, double>();
    /// <summary>
    /// Shared font lookup: each text call asks it for a font by name, height and style.
    /// </summary>
    FontCache _fonts = new FontCache();

    public PdfDocumentWriter()
    {
      Document = new PdfFixedDocument();
    }

    public override int AddPage(ViewCaptureSettings settings)
    {
      const float PointsPerInch = 72.0f;

      if (settings is null)
      {
        throw new System.ArgumentNullException(nameof(settings));
      }
      if (!settings.IsValid)
      {
        throw new System.ArgumentException("settings is not valid", nameof(settings));
      }

      var page = Document.Pages.Add();

      int width = settings.MediaSize.Width;
      int height = settings.MediaSize.Height;
      double dpi = settings.Resolution;

      // For example, a media width of 2550 dots at 300 dpi is 8.5 inches, which gives a media box
      // 612 points wide.
      float pagewidth = (float)((width / dpi) * PointsPerInch);
      float pageheight = (float)((height / dpi) * PointsPerInch);

      page.MediaBox = new Xfinium.Pdf.Graphics.PdfStandardRectangle(0, 0, pagewidth, pageheight);

      // The crop rectangle is in dots like the media size. Its left and top become the drawing
      // origin in points, and its width and height become the crop size.
      var crop = settings.CropRectangle;
      pagewidth = (float)((crop.Left / dpi) * PointsPerInch); pageheight = (float)((crop.Top / dpi) * PointsPerInch);
      var pt = new System.Drawing.PointF(pagewidth, pageheight);
      var cropsize = new System.Drawing.SizeF((float)((crop.Width / dpi) * PointsPerInch), (float)((crop.Height / dpi) * PointsPerInch));

      var graphics = page.Graphics;
      {
        // The page size given to the page writer is truncated to whole points, while the media box
        // above keeps float precision.
        PdfPageWriter writer = new PdfPageWriter(graphics, dpi, new System.Drawing.Size((int)((width / dpi) * PointsPerInch), (int)((height / dpi) * PointsPerInch)), pt, cropsize);

        {
          // The page writer draws from the native capture settings, so it gets the settings
          // object's native pointer. The page content is compressed once drawing ends.
          nint p = Rhino.Runtime.Interop.NativeNonConstPointer(settings);
          writer.Draw(p);
          graphics.Compress();

          // After the add, Pages.Count equals the new page's 1-based number, which is both the dpi
          // key and the value the draw methods expect.
          m_page_dpis[Document.Pages.Count] = dpi;

          return Document.Pages.Count;
        }
      }
    }

    ///<summary>Create a blank page with the specified size.</summary>
    public override int AddPage(int widthInDots, int heightInDots, int dotsPerInch)
    {
      // Only the media box is set; any content comes from later draw calls that use the returned
      // number.
      var page = Document.Pages.Add();

      var width = widthInDots;
      var height = heightInDots;
      double dpi = dotsPerInch;

      float pagewidth = (float)((width / dpi) * 72.0);
      float pageheight = (float)((height / dpi) * 72.0);

      page.MediaBox = new Xfinium.Pdf.Graphics.PdfStandardRectangle(0, 0, pagewidth, pageheight);

      m_page_dpis[Document.Pages.Count] = dpi;

      return Document.Pages.Count;
    }

    /// <summary>
    /// Converts dots to points as value / dpi * 72, so 150 dots at 300 dpi is 36 points.
    /// </summary>
    static double ToPoints(double value, double dpi)
    {
      const double PointsPerInch = 72.0;
      return (value / dpi) * PointsPerInch;
    }

    public override void DrawText(int pageNumber, string text, double x, double y, float heightPoints, Rhino.DocObjects.Font onfont, Color fillColor, Color strokeColor, float strokeWidth, float angleDegrees, TextHorizontalAlignment horizontalAlignment, TextVerticalAlignment verticalAlignment)
    {
      // Page numbers are 1-based, so page 1 is Pages[0].
      var graphics = Document.Pages[pageNumber - 1].Graphics;

      // The text height arrives in points and is used as given, while x and y below are in dots
      // and get converted.
      var heightpoints = heightPoints;

      // The Rhino font flags are merged into one System.Drawing style value for the font cache.
      var style = System.Drawing.FontStyle.Regular;

      if (onfont.Bold) { style |= System.Drawing.FontStyle.Bold; }
      if (onfont.Italic) { style |= System.Drawing.FontStyle.Italic; }
      if (onfont.Strikeout) { style |= System.Drawing.FontStyle.Strikeout; }
      if (onfont.Underlined) { style |= System.Drawing.FontStyle.Underline; }

      PdfUnicodeTrueTypeFont font = this._fonts.GetFont(onfont.LogfontName, heightpoints, style);

      PdfBrush fillbrush = null;
      PdfPen strokepen = null;

      // An empty or transparent color leaves the brush or pen null, so that part of the text is
      // not painted.
      if (!fillColor.IsEmpty && fillColor != Color.Transparent)
      {
        fillbrush = new PdfBrush(PdfPageWriter.ToPdfColor(fillColor));
      }

      if (strokeWidth > 0 && !strokeColor.IsEmpty && strokeColor != Color.Transparent)
      {
        strokepen = new PdfPen(PdfPageWriter.ToPdfColor(strokeColor), strokeWidth);
      }

      var strappopts = new PdfStringAppearanceOptions(font, strokepen, fillbrush);

      var strlayopts = new PdfStringLayoutOptions();

      // The angle's sign is flipped before it reaches the layout options.
      strlayopts.Rotation = -angleDegrees;

      strlayopts.HorizontalAlign = PdfStringHorizontalAlign.Left;
      if (horizontalAlignment == TextHorizontalAlignment.Center)
      {
        strlayopts.HorizontalAlign = PdfStringHorizontalAlign.Center;
      }
      if (horizontalAlignment == TextHorizontalAlignment.Right)
      {
        strlayopts.HorizontalAlign = PdfStringHorizontalAlign.Right;
      }

      strlayopts.VerticalAlign = PdfStringVerticalAlign.Bottom;
      strlayopts.VerticalAlign = PdfStringVerticalAlign.Top;
      if (verticalAlignment == TextVerticalAlignment.Bottom)
      {
        strlayopts.VerticalAlign = PdfStringVerticalAlign.Bottom;
      }

      if (verticalAlignment == TextVerticalAlignment.Middle)
      {
        strlayopts.VerticalAlign = PdfStringVerticalAlign.Middle;
      }

      // A page with no recorded dpi falls back to 300.
      if (!m_page_dpis.TryGetValue(pageNumber, out var dpi))
      {
        dpi = 300.0;// default
      }

      strlayopts.X = ToPoints(x, dpi);
      strlayopts.Y = ToPoints(y, dpi);

      graphics.DrawString(text, strappopts, strlayopts);
    }

    public override void DrawPolyline(int pageNumber, PointF[] polyline, Color fillColor, Color strokeColor, float strokeWidth)
    {
      var graphics = Document.Pages[pageNumber - 1].Graphics;

      if (!m_page_dpis.TryGetValue(pageNumber, out var dpi))
      {
        dpi = 300.0;// default
      }

      // The stroke width and every point are converted from dots in place, so the caller's array
      // holds points afterward.
      strokeWidth = (float)ToPoints(strokeWidth, dpi);

      for (int i = 0; i < polyline.Length; i++)
      {
        polyline[i].X = (float)ToPoints(polyline[i].X, dpi);
        polyline[i].Y = (float)ToPoints(polyline[i].Y, dpi);
      }

      PdfPen strokepen = null;

      if (strokeWidth > 0 && !strokeColor.IsEmpty && strokeColor != Color.Transparent)
      {
        strokepen = new PdfPen(PdfPageWriter.ToPdfColor(strokeColor), strokeWidth);
      }

      // Fewer than two points throws, but only after the conversion above has already run.
      if (polyline.Length < 2)
      {
        throw new System.ArgumentException("polyline.Length is less than 2");
      }
      else if (polyline.Length == 2)
      {
        // line
        if (!(strokepen is null))
        {
          // A two-point polyline becomes a single line. It is drawn only when a pen exists, and
          // the fill color is ignored.
          graphics.DrawLine(strokepen, polyline[0].X, polyline[0].Y, polyline[1].X, polyline[1].Y);
        }
      }
      else
      {
        // poly line path
        PdfPath path = new PdfPath();
        var pdfpoints = new PdfPoint[polyline.Length];
        for (int i = 0; i < polyline.Length; i++)
        {
          pdfpoints[i] = new PdfPoint(polyline[i].X, polyline[i].Y);
        }
        // Three or more points form a path, which DrawPath strokes with the pen and fills with the
        // brush.
        path.AddPolyLineTo(pdfpoints);

        PdfBrush fillbrush = null;
        if (!fillColor.IsEmpty && fillColor != Color.Transparent)
        {
          fillbrush = new PdfBrush(PdfPageWriter.ToPdfColor(fillColor));
        }

        graphics.DrawPath(strokepen, fillbrush, path);
      }
    }

    public override void DrawBitmap(int pageNumber, Bitmap bitmap, float left, float top, float width, float height, float rotationInDegrees)
    {
      var graphics = Document.Pages[pageNumber - 1].Graphics;

      if (!m_page_dpis.TryGetValue(pageNumber, out var dpi))
      {
        dpi = 300.0;// default
      }
      // Position and size are converted to points, while the rotation is passed through in degrees
      // unchanged.
      var image = new PdfImage(bitmap);

      left = (float)ToPoints(left, dpi);
      top = (float)ToPoints(top, dpi);
      width = (float)ToPoints(width, dpi);
      height = (float)ToPoints(height, dpi);

      graphics.DrawImage(image, left, top, width, height, rotationInDegrees);
    }

    public override object PdfDocumentImplementation()
    {
      // Exposes the underlying Xfinium document to callers.
      return Document;
    }

    public override void Write(string filename)
    {
      // The pre-write event is raised before Save, so its handlers run before the file is written.
      FirePreWriteEvent();
      Document.Save(filename);
    }

    public override void Write(Stream stream)
    {
      FirePreWriteEvent();
      Document.Save(stream);
    }
  }
}
