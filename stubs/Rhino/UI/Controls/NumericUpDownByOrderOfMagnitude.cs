// Stand-in for the host's order-of-magnitude number box (Rhino.UI.Controls.NumericUpDownByOrderOfMagnitude): a number
// box whose value is a power of ten that other boxes step by; SetBaseValue shows the starting one.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public partial class NumericUpDownByOrderOfMagnitude
  {
    public void SetBaseValue(double value) { Value = value; }
  }
}
