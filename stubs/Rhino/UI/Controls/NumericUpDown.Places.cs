// Stand-in for more of the host's numeric controls (Rhino.UI.Controls): the document's distance display mode for the
// unit-parsing stepper; the order-of-magnitude stepper steps by the power of ten of its base value (the value starts
// there).
using System;

namespace Rhino.UI.Controls
{
  public partial class NumericUpDownWithUnitParsing
  {
    /// <summary>Shows lengths as the document's distance display mode says (the stand-in's documents show decimals).</summary>
    public bool UseDistanceDisplayMode { get; set; }
  }

  public partial class NumericUpDownByOrderOfMagnitude
  {
    public void SetBaseValue(double value)
    {
      Value = value;
      Increment = Math.Abs(value) > 0 ? Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value)))) : 1;
    }
  }
}
