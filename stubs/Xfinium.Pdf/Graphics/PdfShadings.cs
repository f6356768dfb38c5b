// Stand-in for the PDF library's axial and radial shadings (Xfinium.Pdf.Graphics): each piece of the colour function
// is painted over its own band: an axial one as a two-colour PDFsharp gradient on a strip across the axis, a radial
// one as rings of solid colour.
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using Xfinium.Pdf.PdfFunctions;

namespace Xfinium.Pdf.Graphics
{
  public abstract class PdfShading
  {
    /// <summary>Half the width of an axial strip, in points: wider than any page.</summary>
    protected const double Reach = 100000;

    public PdfColor StartColor { get; set; }
    public PdfColor EndColor { get; set; }
    public PdfFunction Function { get; set; }
    public PdfRgbColorSpace ColorSpace { get; set; }

    /// <summary>Paints the shading over the current clip.</summary>
    internal abstract void Paint(XGraphics graphics);

    /// <summary>Pieces of the shading: where each starts and ends along it (0 to 1) and its colours there.</summary>
    protected IEnumerable<(double S0, double S1, XColor C0, XColor C1)> Bands()
    {
      if (Function == null)
      {
        yield return (0, 1, StartColor.ToXColor(), EndColor.ToXColor());
        yield break;
      }
      var breaks = Function.Breaks();
      var d0 = Function.Domain[0];
      var d1 = Function.Domain[1];
      for (int i = 0; i + 1 < breaks.Count; i++)
      {
        var t0 = breaks[i];
        var t1 = breaks[i + 1];
        if (t1 > t0)
          yield return ((t0 - d0) / (d1 - d0), (t1 - d0) / (d1 - d0), ToXColor(Function.Evaluate(t0, i)), ToXColor(Function.Evaluate(t1, i)));
      }
    }

    static XColor ToXColor(double[] rgb)
    {
      int Channel(double c) => (int)Math.Round(255 * Math.Max(0, Math.Min(1, c)));
      return XColor.FromArgb(Channel(rgb[0]), Channel(rgb[1]), Channel(rgb[2]));
    }
  }

  public class PdfAxialShading : PdfShading
  {
    public PdfPoint StartPoint { get; set; }
    public PdfPoint EndPoint { get; set; }

    internal override void Paint(XGraphics graphics)
    {
      var a = StartPoint.ToXPoint();
      var axis = EndPoint.ToXPoint() - a;
      if (axis.Length == 0)
        return;
      var across = new XVector(-axis.Y, axis.X) * (Reach / axis.Length);
      foreach (var band in Bands())
      {
        var p0 = a + axis * band.S0;
        var p1 = a + axis * band.S1;
        var brush = new XLinearGradientBrush(p0, p1, band.C0, band.C1);
        graphics.DrawPolygon(brush, new[] { p0 + across, p1 + across, p1 - across, p0 - across }, XFillMode.Winding);
      }
    }
  }

  public class PdfRadialShading : PdfShading
  {
    /// <summary>The start circle is the point at its centre; the end circle has the given radius.</summary>
    public PdfPoint StartCircleCenter { get; set; }
    public PdfPoint EndCircleCenter { get; set; }
    public double EndCircleRadius { get; set; }

    /// <summary>Rings of solid colour per piece of the function (PDFsharp paints no radial gradient), outermost first.</summary>
    internal override void Paint(XGraphics graphics)
    {
      const int Steps = 32;
      var c0 = StartCircleCenter.ToXPoint();
      var move = EndCircleCenter.ToXPoint() - c0;
      var bands = new List<(double S0, double S1, XColor C0, XColor C1)>(Bands());
      bands.Reverse();
      foreach (var band in bands)
      {
        for (int k = Steps; k > 0; k--)
        {
          var f = (double)k / Steps;
          var s = band.S0 + (band.S1 - band.S0) * f;
          var r = EndCircleRadius * s;
          var center = c0 + move * s;
          var mid = f - 0.5 / Steps;
          var color = XColor.FromArgb((int)(band.C0.R + (band.C1.R - band.C0.R) * mid), (int)(band.C0.G + (band.C1.G - band.C0.G) * mid),
            (int)(band.C0.B + (band.C1.B - band.C0.B) * mid));
          graphics.DrawEllipse(new XSolidBrush(color), center.X - r, center.Y - r, 2 * r, 2 * r);
        }
      }
    }
  }
}
