// Stand-in for the host's unit-parsing number box events (Rhino.UI.Controls.NumericUpDownWithUnitParsing.TextChangingDone,
// SteppingDone): raised when typed text is committed and when a step ends; nothing is typed or stepped here unless a
// caller commits a value with CommitValue.
using System;

namespace Rhino.UI.Controls
{
  public partial class NumericUpDownWithUnitParsing
  {
    public event EventHandler TextChangingDone;
    public event EventHandler SteppingDone;

    /// <summary>Stand-in only: sets the value as typed text would, then tells TextChangingDone.</summary>
    public void CommitValue(double value)
    {
      Value = value;
      TextChangingDone?.Invoke(this, EventArgs.Empty);
    }
  }
}
