// Stand-in for the PDF library's functions (Xfinium.Pdf.PdfFunctions): the exponential and stitching functions that
// give a shading its colours, evaluated here as the PDF format defines them.
using System;
using System.Collections.Generic;

namespace Xfinium.Pdf.PdfFunctions
{
  public abstract class PdfFunction
  {
    public double[] Domain { get; set; } = { 0, 1 };

    internal double Clip(double t) => Math.Max(Domain[0], Math.Min(Domain[1], t));

    /// <summary>The value at t, taken from the given piece (see Breaks) where the function has pieces.</summary>
    internal abstract double[] Evaluate(double t, int piece);

    /// <summary>The inputs between which the function is a single piece, first and last included.</summary>
    internal virtual List<double> Breaks() => new List<double> { Domain[0], Domain[1] };
  }

  public class PdfExponentialFunction : PdfFunction
  {
    public double Exponent { get; set; } = 1;
    public double[] C0 { get; set; } = { 0 };
    public double[] C1 { get; set; } = { 1 };

    internal override double[] Evaluate(double t, int piece)
    {
      var x = Math.Pow(Clip(t), Exponent);
      var result = new double[C0.Length];
      for (int i = 0; i < result.Length; i++)
        result[i] = C0[i] + x * (C1[i] - C0[i]);
      return result;
    }
  }

  public class PdfStitchingFunction : PdfFunction
  {
    public List<PdfFunction> Functions { get; } = new List<PdfFunction>();
    public double[] Bounds { get; set; } = new double[0];
    public double[] Encode { get; set; }

    internal override double[] Evaluate(double t, int k)
    {
      t = Clip(t);
      var low = k == 0 ? Domain[0] : Bounds[k - 1];
      var high = k == Bounds.Length ? Domain[1] : Bounds[k];
      var e0 = Encode[2 * k];
      var e1 = Encode[2 * k + 1];
      var s = high > low ? e0 + (t - low) * (e1 - e0) / (high - low) : e0;
      return Functions[k].Evaluate(s, 0);
    }

    internal override List<double> Breaks()
    {
      var breaks = new List<double> { Domain[0] };
      breaks.AddRange(Bounds);
      breaks.Add(Domain[1]);
      return breaks;
    }
  }
}
