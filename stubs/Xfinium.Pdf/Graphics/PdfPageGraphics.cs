// Stand-in for the PDF library's page drawing surface (Xfinium.Pdf.Graphics.PdfPageGraphics): each call is drawn on
// the page by a PDFsharp XGraphics, in points from the page's top-left corner.
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public class PdfPageGraphics
  {
    readonly PdfFixedDocument m_document;
    readonly PdfPage m_page;
    readonly Stack<XGraphicsState> m_states = new Stack<XGraphicsState>();
    XGraphics m_graphics;

    internal PdfPageGraphics(PdfFixedDocument document, PdfPage page)
    {
      m_document = document;
      m_page = page;
    }

    /// <summary>Opened at the first drawing call, once the page has its size.</summary>
    XGraphics Graphics => m_graphics ?? (m_graphics = XGraphics.FromPdfPage(m_page.Page, XGraphicsPdfPageOptions.Append));

    /// <summary>Ends the drawing so far (the document is being saved).</summary>
    internal void Close()
    {
      m_graphics?.Dispose();
      m_graphics = null;
      m_states.Clear();
    }

    public void Compress()
    {
      m_document.Compressed = true;
    }

    public void SaveGraphicsState() => m_states.Push(Graphics.Save());

    public void RestoreGraphicsState()
    {
      if (m_states.Count > 0)
        Graphics.Restore(m_states.Pop());
    }

    public void MultiplyTransform(double m11, double m12, double m21, double m22, double dx, double dy) =>
      Graphics.MultiplyTransform(new XMatrix(m11, m12, m21, m22, dx, dy));

    public void SetClip(PdfPath path) => SetClip(path, PdfFillMode.Nonzero);
    public void SetClip(PdfPath path, PdfFillMode fillMode) => Graphics.IntersectClip(path.WithFillMode(fillMode));

    public void DrawPath(PdfPen pen, PdfPath path) => DrawPath(pen, null, path);
    public void DrawPath(PdfBrush brush, PdfPath path) => DrawPath(null, brush, path);
    public void DrawPath(PdfBrush brush, PdfPath path, PdfFillMode fillMode) => Draw(null, brush, path.WithFillMode(fillMode));
    public void DrawPath(PdfPen pen, PdfBrush brush, PdfPath path) => Draw(pen, brush, path.WithFillMode(PdfFillMode.Nonzero));

    public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
    {
      var xpen = PdfPen.ToXPen(pen);
      if (xpen != null)
        Graphics.DrawLine(xpen, x1, y1, x2, y2);
    }

    public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height) => DrawRectangle(null, brush, x, y, width, height);
    public void DrawRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
    {
      var path = new XGraphicsPath();
      path.AddRectangle(x, y, width, height);
      Draw(pen, brush, path);
    }

    /// <summary>The corners are quarter ellipses of the given width and height.</summary>
    public void DrawRoundRectangle(PdfBrush brush, double x, double y, double width, double height, double cornerWidth, double cornerHeight) =>
      DrawRoundRectangle(null, brush, x, y, width, height, cornerWidth, cornerHeight);
    public void DrawRoundRectangle(PdfPen pen, PdfBrush brush, double x, double y, double width, double height, double cornerWidth, double cornerHeight)
    {
      var path = new XGraphicsPath();
      path.AddRoundedRectangle(x, y, width, height, cornerWidth, cornerHeight);
      Draw(pen, brush, path);
    }

    public void DrawEllipse(PdfPen pen, PdfBrush brush, double x, double y, double width, double height)
    {
      var path = new XGraphicsPath();
      path.AddEllipse(x, y, width, height);
      Draw(pen, brush, path);
    }

    void Draw(PdfPen pen, PdfBrush brush, XGraphicsPath path)
    {
      var xpen = PdfPen.ToXPen(pen);
      var xbrush = PdfBrush.ToXBrush(brush);
      if (xpen != null || xbrush != null)
        Graphics.DrawPath(xpen, xbrush, path);
    }

    public void DrawImage(PdfImage image, double x, double y, double width, double height) => DrawImage(image, x, y, width, height, 0);

    /// <summary>The image is turned by the angle (degrees, clockwise on the page) about its top-left corner.</summary>
    public void DrawImage(PdfImage image, double x, double y, double width, double height, double rotation)
    {
      var state = Graphics.Save();
      Graphics.RotateAtTransform(rotation, new XPoint(x, y));
      Graphics.DrawImage(image.Image, x, y, width, height);
      Graphics.Restore(state);
    }

    /// <summary>
    /// Text in the appearance's font, filled with its brush (or its pen's colour when it has no brush), aligned to the
    /// layout's point and turned about it.
    /// </summary>
    public void DrawString(string text, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout)
    {
      var brush = PdfBrush.ToXBrush(appearance.Brush) ?? PdfBrush.ToXBrush(new PdfBrush(appearance.Pen?.Color));
      if (brush == null || string.IsNullOrEmpty(text))
        return;
      var format = new XStringFormat
      {
        Alignment = layout.HorizontalAlign == PdfStringHorizontalAlign.Center ? XStringAlignment.Center :
          layout.HorizontalAlign == PdfStringHorizontalAlign.Right ? XStringAlignment.Far : XStringAlignment.Near,
        LineAlignment = layout.VerticalAlign == PdfStringVerticalAlign.Top ? XLineAlignment.Near :
          layout.VerticalAlign == PdfStringVerticalAlign.Middle ? XLineAlignment.Center :
          layout.VerticalAlign == PdfStringVerticalAlign.Bottom ? XLineAlignment.Far : XLineAlignment.BaseLine
      };
      var state = Graphics.Save();
      Graphics.RotateAtTransform(layout.Rotation, new XPoint(layout.X, layout.Y));
      Graphics.DrawString(text, appearance.Font.ToXFont(), brush, new XRect(layout.X, layout.Y, 0, 0), format);
      Graphics.Restore(state);
    }

    public void DrawShading(PdfShading shading) => shading.Paint(Graphics);
  }
}
