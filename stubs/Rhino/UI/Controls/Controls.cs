// Stand-in for the host's Eto controls (Rhino.UI.Controls): plain Eto controls with the host's extra members. Toggle
// buttons are check boxes with a picture kind; the annotation drop-downs list their enum's values; the unit-parsing
// number box is a numeric stepper in the view model's units; layout sizes are the host's standard ones.
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;

namespace Rhino.UI.Controls
{
  public enum ToggleButtonType
  {
    None, Bold, Italic, Underline, AlignLeft, AlignCenter, AlignRight, AlignTop, AlignMiddle, AlignBottom,
    LeftAlign, CenterAlign, RightAlign
  }

  public class ToggleButton : CheckBox
  {
    public ToggleButtonType ButtonType { get; set; }
  }

  public class ImageButton : Button
  {
  }

  public class AnnotationArrowheadControl : EnumDropDown<DimensionStyle.ArrowType>
  {
  }

  /// <summary>A horizontal rule between layout rows.</summary>
  public class Divider : Drawable
  {
    public Divider() { Height = 2; }
  }

  /// <summary>A label followed by a rule.</summary>
  public class LabelSeparator : Panel
  {
    readonly Label m_label = new Label();
    public LabelSeparator() { Content = new TableLayout(new TableRow(m_label, new TableCell(new Divider(), true))); }
    public string Text { get => m_label.Text; set => m_label.Text = value; }
  }

  public class PanelWithBorder : Panel
  {
    public int BorderThickness { get; set; }
    public Color BorderColor { get; set; } = Colors.Gray;
  }

  public enum NumericUpDownWithUnitParsingUpdateMode
  {
    LostFocus,
    TextChangeAndLostFocus
  }

  public partial class NumericUpDownWithUnitParsing : NumericStepper
  {
    public NumericUpDownWithUnitParsing() { }
    public NumericUpDownWithUnitParsing(bool parseUnits) { ParseUnits = parseUnits; }

    public bool ParseUnits { get; }
    public bool ShowStepper { get; set; } = true;
    public UnitSystem UnitSystem { get; set; } = UnitSystem.Millimeters;

    /// <summary>When typed text reaches Value; a stepper set from code updates at once either way.</summary>
    public NumericUpDownWithUnitParsingUpdateMode ValueUpdateMode { get; set; }

    /// <summary>Shows and reads values in the view model's length units.</summary>
    public void UseViewModelUnits(ViewModel viewModel)
    {
      if (viewModel == null) return;
      UnitSystem = viewModel.UnitSystem;
      DecimalPlaces = viewModel.DistanceDisplayPrecision;
    }

    /// <summary>The document's units and its distance display mode (decimal).</summary>
    public static void GetFormatUnitSystem(RhinoDoc doc, out UnitSystem unitSystem, out DistanceDisplayMode displayMode)
    {
      unitSystem = doc?.ModelUnitSystem ?? UnitSystem.Millimeters;
      displayMode = DistanceDisplayMode.Decimal;
    }
  }

  public partial class NumericUpDownByOrderOfMagnitude : NumericStepper
  {
  }

  public static class RhinoLayout
  {
    public enum PaddingType { Default, Control, Dialog }
    public enum SpacingType { Default, Layout, Control }
    public enum WidthControlType { Default, Narrow, Wide }

    public static Padding Padding(PaddingType type) => type == PaddingType.Dialog ? new Padding(10) : new Padding(type == PaddingType.Control ? 4 : 8);
    public static Size Spacing() => Spacing(SpacingType.Default);
    public static Size Spacing(SpacingType type) => type == SpacingType.Layout ? new Size(6, 6) : new Size(4, 4);
    public static int FixedWidth(WidthControlType type) => type == WidthControlType.Narrow ? 60 : type == WidthControlType.Wide ? 200 : 120;
    public static Label NewLabel(string text) => new Label { Text = text, VerticalAlignment = VerticalAlignment.Center };
    public static LabelSeparator NewLabelSeparator(string text) => new LabelSeparator { Text = text };
  }
}
