// Stand-in for the PDF library's path (Xfinium.Pdf.Graphics.PdfPath): subpaths of lines and cubic Beziers, kept as a
// PDFsharp graphics path.
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public class PdfPath
  {
    internal readonly XGraphicsPath Path = new XGraphicsPath();
    XPoint? m_current;
    XPoint m_subpath_start;

    public void StartSubpath(double x, double y)
    {
      Path.StartFigure();
      m_current = m_subpath_start = new XPoint(x, y);
    }

    public void AddLineTo(double x, double y)
    {
      var to = new XPoint(x, y);
      if (m_current.HasValue)
        Path.AddLine(m_current.Value, to);
      else
        m_subpath_start = to;
      m_current = to;
    }

    public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
    {
      var end = new XPoint(x3, y3);
      Path.AddBezier(m_current ?? new XPoint(x1, y1), new XPoint(x1, y1), new XPoint(x2, y2), end);
      m_current = end;
    }

    /// <summary>Lines from the current point through the points; without a current point the first point starts the subpath.</summary>
    public void AddPolyLineTo(PdfPoint[] points)
    {
      foreach (var p in points)
        AddLineTo(p.X, p.Y);
    }

    /// <summary>A closed subpath of its own through the points.</summary>
    public void AddPolygon(PdfPoint[] points)
    {
      var xpoints = new XPoint[points.Length];
      for (int i = 0; i < points.Length; i++)
        xpoints[i] = points[i].ToXPoint();
      Path.AddPolygon(xpoints);
      m_current = m_subpath_start = xpoints[0];
    }

    public void CloseSubpath()
    {
      Path.CloseFigure();
      m_current = m_subpath_start;
    }

    internal XGraphicsPath WithFillMode(PdfFillMode mode)
    {
      Path.FillMode = mode == PdfFillMode.EvenOdd ? XFillMode.Alternate : XFillMode.Winding;
      return Path;
    }
  }
}
