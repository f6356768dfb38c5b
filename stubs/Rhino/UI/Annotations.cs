// Stand-in for the host's annotation UI helpers (Rhino.UI.Annotations): the English names of units, text locations,
// stacking formats, angle formats and leader attachments, the installed fonts as family quartets, and the length
// display choices of a style.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using static Rhino.DocObjects.DimensionStyle;

namespace Rhino.UI.Annotations
{
  public static class Conversions
  {
  }

  public class ZeroSuppressControl : Eto.Forms.EnumDropDown<ZeroSuppression>
  {
  }

  public class UnitSystemNamesDict : Dictionary<UnitSystem, string>
  {
    public UnitSystemNamesDict()
    {
      foreach (UnitSystem u in System.Enum.GetValues(typeof(UnitSystem)))
        if (u != UnitSystem.Unset)
          Add(u, u == UnitSystem.None ? "No units" : u.ToString());
    }
  }

  public static class Names
  {
    public static Dictionary<AngleDisplayFormat, string> AngularUnitDescriptions { get; } = new Dictionary<AngleDisplayFormat, string>
    {
      { AngleDisplayFormat.DecimalDegrees, "Decimal degrees" }, { AngleDisplayFormat.DegMinSec, "Degrees minutes seconds" },
      { AngleDisplayFormat.Radians, "Radians" }, { AngleDisplayFormat.Grads, "Grads" }
    };

    public static Dictionary<TextVerticalAlignment, string> LeaderAttachStyleDescriptions { get; } = new Dictionary<TextVerticalAlignment, string>
    {
      { TextVerticalAlignment.Top, "Top" }, { TextVerticalAlignment.Middle, "Middle" }, { TextVerticalAlignment.Bottom, "Bottom" }
    };
  }

  public static class TextLocationDict
  {
    public static Dictionary<TextLocation, string> Location { get; } = new Dictionary<TextLocation, string>
    {
      { TextLocation.AboveDimLine, "Above line" }, { TextLocation.InDimLine, "In line" }, { TextLocation.BelowDimLine, "Below line" }
    };
  }

  public static class StackFormatDict
  {
    public static Dictionary<StackDisplayFormat, string> DisplayFormats { get; } = new Dictionary<StackDisplayFormat, string>
    {
      { StackDisplayFormat.None, "Not stacked" }, { StackDisplayFormat.StackHorizontal, "Horizontal" }, { StackDisplayFormat.StackDiagonal, "Diagonal" }
    };
  }

  /// <summary>A font family with its regular, bold, italic and bold-italic faces, by the family's name.</summary>
  public class AnnotationFontQuartet
  {
    public AnnotationFontQuartet(string name) { QuartetName = name; }
    public string QuartetName { get; }
    public override string ToString() => QuartetName;
  }

  public static class Functions
  {
    /// <summary>The fonts installed on the machine, by family name.</summary>
    public static List<AnnotationFontQuartet> FontQuartets =>
      FontFamily.Families.Select(f => new AnnotationFontQuartet(f.Name)).ToList();
  }

  public class DimensionLengthDisplayInfo
  {
    public DimensionLengthDisplayInfo(LengthDisplay display, string description)
    {
      DimensionLengthDisplay = display;
      LocalizedDescription = description;
    }
    public LengthDisplay DimensionLengthDisplay { get; }
    public string DimensionLengthDisplayName => DimensionLengthDisplay.ToString();
    public string LocalizedDescription { get; }

    /// <summary>Every length display a style offers.</summary>
    public static List<DimensionLengthDisplayInfo> All => new List<DimensionLengthDisplayInfo>
    {
      new DimensionLengthDisplayInfo(LengthDisplay.ModelUnits, "Model units"),
      new DimensionLengthDisplayInfo(LengthDisplay.Millmeters, "Millimeters"),
      new DimensionLengthDisplayInfo(LengthDisplay.Centimeters, "Centimeters"),
      new DimensionLengthDisplayInfo(LengthDisplay.Meters, "Meters"),
      new DimensionLengthDisplayInfo(LengthDisplay.Kilometers, "Kilometers"),
      new DimensionLengthDisplayInfo(LengthDisplay.InchesDecimal, "Decimal inches"),
      new DimensionLengthDisplayInfo(LengthDisplay.InchesFractional, "Fractional inches"),
      new DimensionLengthDisplayInfo(LengthDisplay.FeetDecimal, "Decimal feet"),
      new DimensionLengthDisplayInfo(LengthDisplay.FeetAndInches, "Feet and inches"),
      new DimensionLengthDisplayInfo(LengthDisplay.Miles, "Miles")
    };
  }
}
