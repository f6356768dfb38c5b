// Stand-in for the host's number box that reads typed lengths (Rhino.UI.Controls.NumericUpDownWithUnitParsing): a plain
// Eto numeric stepper; units are not parsed.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public enum NumericUpDownWithUnitParsingUpdateMode
  {
    LostFocus,
    TextChangeAndLostFocus
  }

  public class NumericUpDownWithUnitParsing : NumericStepper
  {
    public NumericUpDownWithUnitParsing() { }
    public NumericUpDownWithUnitParsing(bool parseUnits) { }

    /// <summary>When typed text reaches Value; a stepper set from code updates at once either way.</summary>
    public NumericUpDownWithUnitParsingUpdateMode ValueUpdateMode { get; set; }
  }
}
