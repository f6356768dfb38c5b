// Stand-in for the PDF library's colours, pens, brushes, points and rectangles (Xfinium.Pdf.Graphics).
using PdfSharp.Drawing;

namespace Xfinium.Pdf.Graphics
{
  public abstract class PdfColor
  {
    internal abstract XColor ToXColor();
  }

  public class PdfRgbColor : PdfColor
  {
    readonly byte m_r, m_g, m_b;
    public PdfRgbColor(byte r, byte g, byte b) { m_r = r; m_g = g; m_b = b; }
    internal override XColor ToXColor() => XColor.FromArgb(m_r, m_g, m_b);
  }

  public class PdfRgbColorSpace
  {
  }

  public class PdfPen
  {
    public PdfPen(PdfColor color, double width) { Color = color; Width = width; }
    public PdfColor Color { get; set; }
    public double Width { get; set; }

    /// <summary>A pen without a colour strokes nothing.</summary>
    internal static XPen ToXPen(PdfPen pen) => pen?.Color == null ? null : new XPen(pen.Color.ToXColor(), pen.Width);
  }

  public class PdfBrush
  {
    public PdfBrush(PdfColor color) { Color = color; }
    public PdfColor Color { get; set; }

    internal static XBrush ToXBrush(PdfBrush brush) => brush?.Color == null ? null : new XSolidBrush(brush.Color.ToXColor());
  }

  public class PdfPoint
  {
    public PdfPoint(double x, double y) { X = x; Y = y; }
    public double X { get; set; }
    public double Y { get; set; }
    internal XPoint ToXPoint() => new XPoint(X, Y);
  }

  /// <summary>A rectangle given by two corners, in points.</summary>
  public class PdfStandardRectangle
  {
    public PdfStandardRectangle(double left, double bottom, double right, double top)
    {
      Left = left; Bottom = bottom; Right = right; Top = top;
    }
    public double Left { get; }
    public double Bottom { get; }
    public double Right { get; }
    public double Top { get; }
  }

  public enum PdfFillMode
  {
    Nonzero,
    EvenOdd
  }
}
