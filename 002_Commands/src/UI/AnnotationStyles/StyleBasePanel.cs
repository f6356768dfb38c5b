/*
 * Serves as the base class for the annotation style editor panels. It exposes the StyleViewModel
 * held in the DataContext and provides factory helpers that give labels, check boxes and numeric
 * steppers a common look and width. Each derived panel chooses through the constructor whether it
 * disables itself for styles that do not allow edits.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;

namespace Commands.UI.AnnotationStyles
{
  internal abstract class StyleBasePanel : Panel
  {
    protected StyleBasePanel(bool disableIfNotSafeToModify)
    {
      // When asked, the panel turns itself off for styles whose view model does not allow panel
      // edits. It turns itself back on when given a style that allows them.
      if (disableIfNotSafeToModify)
      {
        // Runs on every DataContext change; a context that is not a StyleViewModel leaves Enabled
        // as it was.
        DataContextChanged += (sender, args) =>
        {
          var vm = DataContext as StyleViewModel;
          if (vm != null)
          {
            Enabled = vm.AllowPanelEdit;
          }
        };
      }
    }

    public StyleViewModel StyleViewModel
    {
      get { return DataContext as StyleViewModel; }
    }

    protected Label NewEditControlLabel(string text)
    {
      var control = new Label()
      {
        Text = text,
        VerticalAlignment = VerticalAlignment.Center
      };
      // On macOS labels are right-aligned so they sit against their edit control.
      if (HostUtils.RunningOnOSX)
        control.TextAlignment = TextAlignment.Right;
      return control;
    }
    protected TableLayout WrapControlsInTableLayout(params TableCell[] cells)
    {
      var tl = new TableLayout
      {
        Padding = new Padding(0),
        Spacing = StandardLayout.Spacing,
        Rows = {new TableRow(cells)}
      };
      return tl;
    }
    protected NumericStepper NewNumericStepper(int decimalPlaces, double increment)
    {
      // Every stepper gets the same width from StylePanel.EditWidth, so the edit columns line up
      // across panels.
      return new NumericStepper
      {
        DecimalPlaces = decimalPlaces,
        Increment = increment,
        Width = StylePanel.EditWidth
      };
    }
    protected NumericStepper NewNumericStepper(int decimalPlaces, double increment, double min)
    {
      var control = NewNumericStepper(decimalPlaces, increment);
      control.MinValue = min;
      return control;
    }
    protected NumericStepper NewNumericStepper(int decimalPlaces, double increment, double minMalue, double maxValue)
    {
      // Builds on the two-argument overload so decimals and width stay consistent, then sets both
      // bounds.
      var control = NewNumericStepper(decimalPlaces, increment);
      control.MinValue = minMalue;
      control.MaxValue = maxValue;
      return control;
    }
    protected CheckBox NewCheckBox(string text, bool threeState = false)
    {
      return new CheckBox
      {
        Text = text,
        ThreeState = threeState
      };
    }
  }
}
