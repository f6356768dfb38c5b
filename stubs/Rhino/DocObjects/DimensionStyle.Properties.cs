// Stand-in for the rest of the host's dimension style (Rhino.DocObjects.DimensionStyle): the text, line, arrow,
// unit, tolerance and leader settings an annotation style holds, with the host's defaults, and copying one style's
// settings to another.
using System;
using System.Drawing;

namespace Rhino.DocObjects
{
  public enum TextOrientation { InPlane = 0, InView = 1 }

  public partial class DimensionStyle
  {
    public enum ArrowType { None = 0, UserBlock = 1, SolidTriangle = 2, Dot = 3, Tick = 4, ShortTriangle = 5, OpenArrow = 6, Rectangle = 7, LongTriangle = 8, LongerTriangle = 9 }
    public enum LengthDisplay { ModelUnits = 0, Millmeters = 3, Centimeters = 4, Meters = 5, Kilometers = 6, InchesDecimal = 7, InchesFractional = 1, FeetDecimal = 8, FeetAndInches = 2, Miles = 9 }
    public enum ZeroSuppression { None = 0, SuppressLeading = 1, SuppressTrailing = 2, SuppressLeadingAndTrailing = 3, SuppressZeroFeet = 4, SuppressZeroInches = 8, SuppressZeroFeetAndZeroInches = 12 }
    public enum AngleDisplayFormat { DecimalDegrees = 0, DegMinSec = 1, Radians = 2, Grads = 3 }
    public enum StackDisplayFormat { None = 0, StackHorizontal = 1, StackDiagonal = 2 }
    public enum TextLocation { AboveDimLine = 0, InDimLine = 1, BelowDimLine = 2, InLine = InDimLine }
    public enum LeaderContentAngleStyle { Horizontal = 0, Aligned = 1, Rotated = 2 }
    public enum LeaderCurveStyle { None = 0, Polyline = 1, Spline = 2 }
    public enum CenterMarkStyle { None = 0, Mark = 1, MarkAndLines = 2 }
    public enum MaskType { BackgroundColor = 0, MaskColor = 1 }
    public enum ToleranceDisplayFormat { None = 0, Symmetrical = 1, Deviation = 2, Limits = 3 }

    public DimensionStyle() { Font = new Font("Arial"); }

    public bool IsReference { get; set; }
    public bool IsDeleted { get; set; }
    public Guid ParentId { get; set; }
    public bool IsChild => ParentId != Guid.Empty;

    public double TextHeight { get; set; } = 1.0;
    public double TextGap { get; set; } = 0.25;
    public bool DrawForward { get; set; } = true;
    public bool DrawTextMask { get; set; }
    public MaskType MaskColorSource { get; set; }
    public Color MaskColor { get; set; } = Color.White;
    public double MaskOffset { get; set; }
    public TextOrientation DimTextOrientation { get; set; }
    public TextOrientation DimRadialTextOrientation { get; set; }
    public TextOrientation LeaderTextOrientation { get; set; }
    public TextLocation DimTextLocation { get; set; }
    public TextLocation DimRadialTextLocation { get; set; }
    public LeaderContentAngleStyle DimTextAngleType { get; set; }
    public LeaderContentAngleStyle DimRadialTextAngleType { get; set; }
    public LeaderContentAngleStyle LeaderContentAngleType { get; set; }
    public double DimensionLineExtension { get; set; }
    public double ExtensionLineExtension { get; set; } = 0.5;
    public double ExtensionLineOffset { get; set; } = 0.5;
    public double FixedExtensionLength { get; set; } = 1.0;
    public bool FixedExtensionLengthOn { get; set; }
    public double BaselineSpacing { get; set; } = 3.0;
    public double CenterMarkSize { get; set; } = 1.0;
    public CenterMarkStyle CenterMarkType { get; set; } = CenterMarkStyle.Mark;
    public bool SuppressExtensionLine1 { get; set; }
    public bool SuppressExtensionLine2 { get; set; }
    public double ArrowLength { get; set; } = 1.0;
    public ArrowType ArrowType1 { get; set; } = ArrowType.SolidTriangle;
    public ArrowType ArrowType2 { get; set; } = ArrowType.SolidTriangle;
    public ArrowType LeaderArrowType { get; set; } = ArrowType.SolidTriangle;
    public Guid ArrowBlockId1 { get; set; }
    public Guid ArrowBlockId2 { get; set; }
    public Guid LeaderArrowBlockId { get; set; }
    public double LeaderArrowLength { get; set; } = 1.0;
    public LengthDisplay DimensionLengthDisplay { get; set; }
    public double LengthFactor { get; set; } = 1.0;
    public int LengthResolution { get; set; } = 2;
    public double Roundoff { get; set; }
    public string Prefix { get; set; } = "";
    public string Suffix { get; set; } = "";
    public ZeroSuppression ZeroSuppress { get; set; }
    public bool AlternateUnitsDisplay { get; set; }
    public LengthDisplay AlternateDimensionLengthDisplay { get; set; } = LengthDisplay.InchesDecimal;
    public double AlternateLengthFactor { get; set; } = 1.0;
    public int AlternateLengthResolution { get; set; } = 2;
    public double AlternateRoundoff { get; set; }
    public string AlternatePrefix { get; set; } = " [";
    public string AlternateSuffix { get; set; } = "]";
    public ZeroSuppression AlternateZeroSuppress { get; set; }
    public bool AlternateBelowLine { get; set; }
    public StackDisplayFormat StackFractionFormat { get; set; } = StackDisplayFormat.StackHorizontal;
    public double StackHeightScale { get; set; } = 0.7;
    public AngleDisplayFormat AngleFormat { get; set; }
    public int AngleResolution { get; set; } = 2;
    public double AngleRoundoff { get; set; }
    public ZeroSuppression AngleZeroSuppress { get; set; }
    public LeaderCurveStyle LeaderCurveType { get; set; } = LeaderCurveStyle.Polyline;
    public bool LeaderHasLanding { get; set; }
    public double LeaderLandingLength { get; set; } = 1.0;
    public TextHorizontalAlignment LeaderTextHorizontalAlignment { get; set; }
    public TextVerticalAlignment LeaderTextVerticalAlignment { get; set; } = TextVerticalAlignment.Middle;
    public ToleranceDisplayFormat ToleranceFormat { get; set; }
    public int ToleranceResolution { get; set; } = 4;
    public double ToleranceUpperValue { get; set; }
    public double ToleranceLowerValue { get; set; }
    public double ToleranceHeightScale { get; set; } = 1.0;
    public int AlternateToleranceResolution { get; set; } = 4;

    /// <summary>A separate style with the same settings, name and id.</summary>
    public DimensionStyle Duplicate() => (DimensionStyle)MemberwiseClone();

    /// <summary>Takes every setting of the source except its name, id and index.</summary>
    public void CopyFrom(DimensionStyle source)
    {
      if (source == null) return;
      var name = Name;
      var id = Id;
      var index = Index;
      foreach (var p in typeof(DimensionStyle).GetProperties())
        if (p.CanWrite && p.GetSetMethod() != null && p.DeclaringType == typeof(DimensionStyle))
          p.SetValue(this, p.GetValue(source));
      Name = name;
      Id = id;
      Index = index;
    }

    /// <summary>Multiplies every length of the style by the factor.</summary>
    public void ScaleLengthValues(double scale)
    {
      TextHeight *= scale; TextGap *= scale; MaskOffset *= scale;
      DimensionLineExtension *= scale; ExtensionLineExtension *= scale; ExtensionLineOffset *= scale;
      FixedExtensionLength *= scale; BaselineSpacing *= scale; CenterMarkSize *= scale;
      ArrowLength *= scale; LeaderArrowLength *= scale; LeaderLandingLength *= scale;
    }
  }
}
