/*
 * Presents one DimensionStyle to the annotation style panels as bindable properties. The
 * constructor duplicates the given style, and every setter edits that private copy through Set or
 * one of the alignment helpers; both mark the model Modified and raise PropertyChanged. Properties
 * derived from other settings are raised by hand after the setter that feeds them. Nothing reaches
 * the document until UpdateStyleTable adds or modifies the style there. OnDimensionStyleTableEvent
 * pulls outside changes into the copy only while it has no edits of its own. The document is found
 * again from its runtime serial number each time it is needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.UI;
using Rhino.UI.Annotations;
using Commands.ViewModels;
using static Rhino.DocObjects.DimensionStyle;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// One annotation style on the style pages. Edits go to a working copy of the document's style
  /// and mark the model Modified; UpdateStyleTable writes the copy to the document (adding it when
  /// it is new). Every settable property raises PropertyChanged for the bound panels.
  /// </summary>
  class StyleViewModel : BaseViewModel
  {
    /// <summary>
    /// An entry of the zero-suppression lists. Id is the enum member's name, the same text that
    /// LengthSuppressionOption and LengthAlternateSuppressionOption return and parse, so a list
    /// keyed by Id selects the style's current setting.
    /// </summary>
    public class ZeroSuppressionOption
    {
      public ZeroSuppressionOption(ZeroSuppression value, string description)
      {
        Value = value;
        Description = description;
      }
      public ZeroSuppression Value { get; }
      public string Id => Value.ToString();
      public string Description { get; }
    }

    /// <summary>
    /// Localized display text for each leader content angle style, built once for the type and
    /// shared by every style model.
    /// </summary>
    public static Dictionary<LeaderContentAngleStyle, string> LeaderContentAlignmentDescriptions { get; } = new Dictionary<LeaderContentAngleStyle, string>
    {
      { LeaderContentAngleStyle.Horizontal, Localization.LocalizeString("Horizontal", 1059) },
      { LeaderContentAngleStyle.Aligned, Localization.LocalizeString("Aligned", 1060) },
      { LeaderContentAngleStyle.Rotated, Localization.LocalizeString("Rotated", 1061) }
    };

    /// <summary>
    /// Localized display text for each center mark style, built once and shared like the table
    /// above.
    /// </summary>
    public static Dictionary<CenterMarkStyle, string> CentermarkStyleDescriptions { get; } = new Dictionary<CenterMarkStyle, string>
    {
      { CenterMarkStyle.None, Localization.LocalizeString("None", 1062) },
      { CenterMarkStyle.Mark, Localization.LocalizeString("Mark", 1063) },
      { CenterMarkStyle.MarkAndLines, Localization.LocalizeString("Mark and lines", 1064) }
    };

    /// <summary>
    /// Localized display text for each leader curve style, built once and shared like the tables
    /// above.
    /// </summary>
    public static Dictionary<LeaderCurveStyle, string> LeaderCurveStyleDescriptions { get; } = new Dictionary<LeaderCurveStyle, string>
    {
      { LeaderCurveStyle.None, Localization.LocalizeString("None", 1065) },
      { LeaderCurveStyle.Polyline, Localization.LocalizeString("Polyline", 1066) },
      { LeaderCurveStyle.Spline, Localization.LocalizeString("Spline", 1067) }
    };

    /// <summary>The preview is this many times as high as it is wide.</summary>
    public static double PreviewHeightScale => 0.5;

    /// <summary>
    /// Runtime serial number of the document, or 0 when the model was built without one; the model
    /// keeps no reference to the document itself.
    /// </summary>
    readonly uint m_doc_sn;
    /// <summary>
    /// Private working copy of the style. All setters edit it, and it is what UpdateStyleTable
    /// writes to the document.
    /// </summary>
    readonly DimensionStyle m_style;
    bool m_is_current;
    /// <summary>
    /// Factor entered in the Scale all sizes dialog. It is reset to 1 before each showing and is
    /// not a setting of the style.
    /// </summary>
    double m_length_scale = 1.0;
    /// <summary>
    /// Blocks offered for user block arrows. The arrow block index properties are positions in this
    /// list, so replacing the list changes which block an index names.
    /// </summary>
    Collection<InsertInstanceOptions> m_arrow_blocks = new Collection<InsertInstanceOptions>();
    /// <summary>
    /// Stays null until CreatePreviewBitmap is called with a width of at least 1.
    /// </summary>
    Eto.Drawing.Bitmap m_preview;

    /// <summary>
    /// Duplicating the style keeps edits off the document's own style until UpdateStyleTable. A
    /// null doc gives serial number 0 and makes the style count as new. So does a style whose id is
    /// not in the document's table.
    /// </summary>
    public StyleViewModel(RhinoDoc doc, DimensionStyle style)
    {
      m_doc_sn = doc?.RuntimeSerialNumber ?? 0;
      m_style = style.Duplicate();
      IsNewStyle = doc == null || doc.DimStyles.FindId(style.Id) == null;
    }

    /// <summary>
    /// Resolved from the serial number on every call, so it is null when the model was built
    /// without a document.
    /// </summary>
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);
    /// <summary>
    /// Hands out the working copy itself. Changes made through it raise no PropertyChanged and do
    /// not set Modified.
    /// </summary>
    public DimensionStyle DimensionStyleGet => m_style;

    /// <summary>The style for a caller that changes it: the model counts as modified.</summary>
    public DimensionStyle DimensionStyleSet
    {
      // The getter itself sets Modified, so just reading this property marks the model as edited
      // even if the caller changes nothing. UpdateStyleTable will then write the style.
      get
      {
        Modified = true;
        return m_style;
      }
    }
    /// <summary>
    /// Id of the working copy. UpdateStyleTable, DeleteStyleFromDocument and
    /// OnDimensionStyleTableEvent all match the document's style by it.
    /// </summary>
    public Guid Id => m_style.Id;
    public bool IsNewStyle { get; private set; }
    /// <summary>
    /// False for reference styles, so bound panels can disable editing for them.
    /// </summary>
    public bool AllowPanelEdit => !m_style.IsReference;
    public bool DataContextIsChaning { get; set; }

    public event EventHandler<EventArgs> NameChanged;
    public event EventHandler<EventArgs> IsCurrentStyleChanged;
    public event EventHandler<EventArgs> PreviewBitmapChanged;

    public string Name
    {
      get { return m_style.Name; }
      set
      {
        // Returning on an unchanged name keeps the model unmodified and avoids raising NameChanged
        // when a binding writes back the same text.
        if (value == m_style.Name)
          return;
        m_style.Name = value;
        // Changed gets the name Name from CallerMemberName, so PropertyChanged for Name is raised
        // before the separate NameChanged event.
        Changed();
        NameChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public bool IsCurrentStyle
    {
      get { return m_is_current; }
      set
      {
        // Uses SetProperty rather than Set, so choosing the current style does not mark the model
        // Modified. The event fires only when SetProperty reports a change.
        if (SetProperty(value, ref m_is_current))
          IsCurrentStyleChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>Sets a style setting, marks the model modified and tells the bindings.</summary>
    void Set<T>(T value, Func<T> get, Action<T> set, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      // Compares with object.Equals on the boxed values, so writing the same number or enum back
      // from a binding changes nothing and does not mark the model modified. The getter lambda
      // usually reads the public property, so its conversion (for example ARGB to an Eto colour)
      // is applied before the comparison.
      if (Equals(get(), value))
        return;
      set(value);
      // propertyName comes from CallerMemberName of the public setter. Setters that parse a string
      // first pass it explicitly, because their lambdas target the style directly.
      Changed(propertyName);
    }

    /// <summary>
    /// Every edit path ends here, so Modified is already true when PropertyChanged handlers run.
    /// </summary>
    void Changed([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      Modified = true;
      RaisePropertyChanged(propertyName);
    }

    // Font and text
    public string FontName { get => m_style.Font?.LogfontName; set => Set(value, () => FontName, v => m_style.Font = new Font(v, FontBold ? Font.FontWeight.Bold : Font.FontWeight.Normal, Font.FontStyle.Upright, false, false)); }
    /// <summary>
    /// Both font setters rebuild the Font from a face name and a weight, always upright and with
    /// the last two flags false. Each setter reads the other property, so changing one keeps the
    /// other. With no font yet, FontBold falls back to the Arial face.
    /// </summary>
    public bool FontBold { get => m_style.Font?.Bold ?? false; set => Set(value, () => FontBold, v => m_style.Font = new Font(FontName ?? "Arial", v ? Font.FontWeight.Bold : Font.FontWeight.Normal, Font.FontStyle.Upright, false, false)); }
    /// <summary>
    /// ScaledTextHeight is derived from TextHeight, so it is raised by hand. This happens even when
    /// Set found no change.
    /// </summary>
    public double TextHeight { get => m_style.TextHeight; set { Set(value, () => TextHeight, v => m_style.TextHeight = v); RaisePropertyChanged(nameof(ScaledTextHeight)); } }
    public double TextGap { get => m_style.TextGap; set => Set(value, () => TextGap, v => m_style.TextGap = v); }
    public bool DrawForward { get => m_style.DrawForward; set => Set(value, () => DrawForward, v => m_style.DrawForward = v); }
    public double ModelSpaceScale { get => m_style.DimensionScale; set { Set(value, () => ModelSpaceScale, v => m_style.DimensionScale = v); RaisePropertyChanged(nameof(ScaledTextHeight)); } }
    /// <summary>
    /// Text height times model space scale, formatted with up to four decimals in the current
    /// culture. For example, height 2.5 and scale 10 give "25", and height 0.125 and scale 0.5 give
    /// "0.0625".
    /// </summary>
    public string ScaledTextHeight => (m_style.TextHeight * m_style.DimensionScale).ToString("0.####", CultureInfo.CurrentCulture);
    /// <summary>
    /// Bound by the scale dialog. SetProperty leaves Modified alone because this is not a style
    /// setting.
    /// </summary>
    public double LengthScale { get => m_length_scale; set => SetProperty(value, ref m_length_scale); }

    // Mask: None, background colour, mask colour
    public List<string> MaskTypeList { get; } = new List<string> { Localization.LocalizeString("None", 1068), Localization.LocalizeString("Background color", 1069), Localization.LocalizeString("Mask color", 1070) };
    /// <summary>
    /// Index into MaskTypeList, built from two style settings: 0 when the mask is off, 1 when the
    /// mask uses the background colour, and 2 when it uses the mask colour.
    /// </summary>
    public int SelectedMaskTypeIndex
    {
      get => !m_style.DrawTextMask ? 0 : m_style.MaskColorSource == MaskType.BackgroundColor ? 1 : 2;
      set
      {
        // Index 0 turns the mask off and also sets the colour source to background; only index 2
        // selects MaskColor. The two dependent booleans are raised afterwards because they are
        // computed from the index.
        Set(value, () => SelectedMaskTypeIndex, v => { m_style.DrawTextMask = v > 0; m_style.MaskColorSource = v == 2 ? MaskType.MaskColor : MaskType.BackgroundColor; });
        RaisePropertyChanged(nameof(MaskTypeIsNotNone));
        RaisePropertyChanged(nameof(MaskTypeIsMaskColor));
      }
    }
    public bool MaskTypeIsNotNone => SelectedMaskTypeIndex != 0;
    public bool MaskTypeIsMaskColor => SelectedMaskTypeIndex == 2;
    /// <summary>
    /// Converts between System.Drawing and Eto colours through a packed ARGB integer in both
    /// directions.
    /// </summary>
    public Eto.Drawing.Color EtoMaskColor { get => Eto.Drawing.Color.FromArgb(m_style.MaskColor.ToArgb()); set => Set(value, () => EtoMaskColor, v => m_style.MaskColor = System.Drawing.Color.FromArgb(v.ToArgb())); }
    public double MaskOffset { get => m_style.MaskOffset; set => Set(value, () => MaskOffset, v => m_style.MaskOffset = v); }

    // Text alignment
    public bool TextHorizontalToView { get => m_style.DimTextOrientation == TextOrientation.InView; set => Set(value, () => TextHorizontalToView, v => m_style.DimTextOrientation = v ? TextOrientation.InView : TextOrientation.InPlane); }
    /// <summary>
    /// Radio-style flags: only a true write does anything. A false write is ignored, so a bound
    /// radio button being cleared does not move the alignment.
    /// </summary>
    public bool TextHorizontalAlignmentIsLeft { get => m_style.TextHorizontalAlignment == TextHorizontalAlignment.Left; set { if (value) SetTextHorizontal(TextHorizontalAlignment.Left); } }
    public bool TextHorizontalAlignmentIsCenter { get => m_style.TextHorizontalAlignment == TextHorizontalAlignment.Center; set { if (value) SetTextHorizontal(TextHorizontalAlignment.Center); } }
    public bool TextHorizontalAlignmentIsRight { get => m_style.TextHorizontalAlignment == TextHorizontalAlignment.Right; set { if (value) SetTextHorizontal(TextHorizontalAlignment.Right); } }
    public bool TextVerticalAlignmentIsTop { get => m_style.TextVerticalAlignment == TextVerticalAlignment.Top; set { if (value) SetTextVertical(TextVerticalAlignment.Top); } }
    public bool TextVerticalAlignmentIsMiddle { get => m_style.TextVerticalAlignment == TextVerticalAlignment.Middle; set { if (value) SetTextVertical(TextVerticalAlignment.Middle); } }
    public bool TextVerticalAlignmentIsBottom { get => m_style.TextVerticalAlignment == TextVerticalAlignment.Bottom; set { if (value) SetTextVertical(TextVerticalAlignment.Bottom); } }

    /// <summary>
    /// Unlike Set, there is no equality check, so choosing the current alignment again still marks
    /// the model modified. Changed raises the Left name and the next two lines raise the others,
    /// because all three getters depend on this one setting.
    /// </summary>
    void SetTextHorizontal(TextHorizontalAlignment value)
    {
      m_style.TextHorizontalAlignment = value;
      Changed(nameof(TextHorizontalAlignmentIsLeft));
      RaisePropertyChanged(nameof(TextHorizontalAlignmentIsCenter));
      RaisePropertyChanged(nameof(TextHorizontalAlignmentIsRight));
    }

    /// <summary>
    /// Same pattern for the vertical setting, raising Top, Middle and Bottom.
    /// </summary>
    void SetTextVertical(TextVerticalAlignment value)
    {
      m_style.TextVerticalAlignment = value;
      Changed(nameof(TextVerticalAlignmentIsTop));
      RaisePropertyChanged(nameof(TextVerticalAlignmentIsMiddle));
      RaisePropertyChanged(nameof(TextVerticalAlignmentIsBottom));
    }

    // Dimension lines
    public bool DimHorizontalToView { get => m_style.DimTextOrientation == TextOrientation.InView; set { Set(value, () => DimHorizontalToView, v => m_style.DimTextOrientation = v ? TextOrientation.InView : TextOrientation.InPlane); RaisePropertyChanged(nameof(notDimHorizontalToView)); } }
    /// <summary>
    /// Inverse flag for enabling controls, raised by DimHorizontalToView. DimHorizontalToView and
    /// TextHorizontalToView both read and write DimTextOrientation.
    /// </summary>
    public bool notDimHorizontalToView => !DimHorizontalToView;
    public TextLocation DimTextLocation { get => m_style.DimTextLocation; set => Set(value, () => DimTextLocation, v => m_style.DimTextLocation = v); }
    public LeaderContentAngleStyle DimTextAlignment { get => m_style.DimTextAngleType; set => Set(value, () => DimTextAlignment, v => m_style.DimTextAngleType = v); }
    /// <summary>
    /// Radial dimensions keep their own orientation, text location and angle settings, separate
    /// from the linear ones above.
    /// </summary>
    public bool DimRadialHorizontalToView { get => m_style.DimRadialTextOrientation == TextOrientation.InView; set { Set(value, () => DimRadialHorizontalToView, v => m_style.DimRadialTextOrientation = v ? TextOrientation.InView : TextOrientation.InPlane); RaisePropertyChanged(nameof(notDimRadialHorizontalToView)); } }
    public bool notDimRadialHorizontalToView => !DimRadialHorizontalToView;
    public TextLocation DimRadialTextLocation { get => m_style.DimRadialTextLocation; set => Set(value, () => DimRadialTextLocation, v => m_style.DimRadialTextLocation = v); }
    public LeaderContentAngleStyle DimRadialTextAlignment { get => m_style.DimRadialTextAngleType; set => Set(value, () => DimRadialTextAlignment, v => m_style.DimRadialTextAngleType = v); }
    public double DimensionLineExtension { get => m_style.DimensionLineExtension; set => Set(value, () => DimensionLineExtension, v => m_style.DimensionLineExtension = v); }
    public double ExtensionLineExtension { get => m_style.ExtensionLineExtension; set => Set(value, () => ExtensionLineExtension, v => m_style.ExtensionLineExtension = v); }
    public double ExtensionLineOffset { get => m_style.ExtensionLineOffset; set => Set(value, () => ExtensionLineOffset, v => m_style.ExtensionLineOffset = v); }
    public double FixedExtensionLength { get => m_style.FixedExtensionLength; set => Set(value, () => FixedExtensionLength, v => m_style.FixedExtensionLength = v); }
    /// <summary>
    /// FixedLengthExtension switches the fixed length on; FixedExtensionLength holds the length
    /// used then.
    /// </summary>
    public bool FixedLengthExtension { get => m_style.FixedExtensionLengthOn; set => Set(value, () => FixedLengthExtension, v => m_style.FixedExtensionLengthOn = v); }
    public double BaselineSpacing { get => m_style.BaselineSpacing; set => Set(value, () => BaselineSpacing, v => m_style.BaselineSpacing = v); }
    public double CentermarkSize { get => m_style.CenterMarkSize; set => Set(value, () => CentermarkSize, v => m_style.CenterMarkSize = v); }
    public CenterMarkStyle CentermarkStyle { get => m_style.CenterMarkType; set => Set(value, () => CentermarkStyle, v => m_style.CenterMarkType = v); }
    public bool SuppressExtension1 { get => m_style.SuppressExtensionLine1; set => Set(value, () => SuppressExtension1, v => m_style.SuppressExtensionLine1 = v); }
    public bool SuppressExtension2 { get => m_style.SuppressExtensionLine2; set => Set(value, () => SuppressExtension2, v => m_style.SuppressExtensionLine2 = v); }

    // Arrows: a user block arrow takes its block from ArrowBlockList
    public double ArrowSize { get => m_style.ArrowLength; set => Set(value, () => ArrowSize, v => m_style.ArrowLength = v); }
    public double LeaderArrowSize { get => m_style.LeaderArrowLength; set => Set(value, () => LeaderArrowSize, v => m_style.LeaderArrowLength = v); }
    /// <summary>
    /// Each arrow type setter also raises its block-list enabled flag, which is computed from the
    /// type.
    /// </summary>
    public ArrowType ArrowheadType1 { get => m_style.ArrowType1; set { Set(value, () => ArrowheadType1, v => m_style.ArrowType1 = v); RaisePropertyChanged(nameof(ArrowBlockList1Enabled)); } }
    public ArrowType ArrowheadType2 { get => m_style.ArrowType2; set { Set(value, () => ArrowheadType2, v => m_style.ArrowType2 = v); RaisePropertyChanged(nameof(ArrowBlockList2Enabled)); } }
    public ArrowType LeaderArrowheadType { get => m_style.LeaderArrowType; set { Set(value, () => LeaderArrowheadType, v => m_style.LeaderArrowType = v); RaisePropertyChanged(nameof(LeaderArrowBlockListEnabled)); } }
    /// <summary>
    /// The empty setters let a two-way binding write without effect. The value always comes from
    /// whether the arrow type is UserBlock.
    /// </summary>
    public bool ArrowBlockList1Enabled { get => ArrowheadType1 == ArrowType.UserBlock; set { } }
    public bool ArrowBlockList2Enabled { get => ArrowheadType2 == ArrowType.UserBlock; set { } }
    public bool LeaderArrowBlockListEnabled { get => LeaderArrowheadType == ArrowType.UserBlock; set { } }

    public Collection<InsertInstanceOptions> ArrowBlockList
    {
      get { return m_arrow_blocks; }
      // A null list is replaced by an empty collection, so BlockIndex and BlockId need no null
      // check.
      set { SetProperty(value ?? new Collection<InsertInstanceOptions>(), ref m_arrow_blocks); }
    }

    /// <summary>
    /// Position of the block with this id, or -1 when it is not listed, which includes Guid.Empty
    /// for no block. With the list [A, B, C], id B gives 1.
    /// </summary>
    int BlockIndex(Guid id) => m_arrow_blocks.ToList().FindIndex(b => b.Id == id);
    /// <summary>
    /// An index outside the list, such as -1 from a cleared selection, gives Guid.Empty, so the
    /// style then has no arrow block.
    /// </summary>
    Guid BlockId(int index) => index >= 0 && index < m_arrow_blocks.Count ? m_arrow_blocks[index].Id : Guid.Empty;
    /// <summary>
    /// Set compares the index of the style's current block with the new index. When the current
    /// block is not listed, both are -1 for a cleared selection and nothing is written.
    /// </summary>
    public int ArrowBlockListSelectedIndex1 { get => BlockIndex(m_style.ArrowBlockId1); set => Set(value, () => ArrowBlockListSelectedIndex1, v => m_style.ArrowBlockId1 = BlockId(v)); }
    public int ArrowBlockListSelectedIndex2 { get => BlockIndex(m_style.ArrowBlockId2); set => Set(value, () => ArrowBlockListSelectedIndex2, v => m_style.ArrowBlockId2 = BlockId(v)); }
    public int LeaderArrowBlockListSelectedIndex { get => BlockIndex(m_style.LeaderArrowBlockId); set => Set(value, () => LeaderArrowBlockListSelectedIndex, v => m_style.LeaderArrowBlockId = BlockId(v)); }

    // Length units
    public List<DimensionLengthDisplayInfo> DimensionLengthDisplayInfos { get; } = DimensionLengthDisplayInfo.All;
    /// <summary>
    /// Exposed as the enum member's name for the drop-down key. Text that does not parse is ignored
    /// and raises nothing.
    /// </summary>
    public string PrimaryDimensionLengthDisplay
    {
      get => m_style.DimensionLengthDisplay.ToString();
      set
      {
        if (!Enum.TryParse(value, out LengthDisplay display))
          return;
        // The property name is passed explicitly because Set gets the parsed enum and a lambda
        // that reads the style directly. Resolutions and zero-suppression choices depend on the
        // display, so they are raised afterwards.
        Set(display, () => m_style.DimensionLengthDisplay, v => m_style.DimensionLengthDisplay = v, nameof(PrimaryDimensionLengthDisplay));
        RaisePropertyChanged(nameof(PrimaryLinearResolutions));
        RaisePropertyChanged(nameof(PrimaryDimensionLengthDisplayCanBeZeroSuppressed));
        RaisePropertyChanged(nameof(ZeroSuppressionOptions));
      }
    }
    /// <summary>
    /// Mirror of the primary display for alternate units. It also refreshes the combined flag that
    /// depends on AltUnitsDisplay.
    /// </summary>
    public string AltDimensionLengthDisplay
    {
      get => m_style.AlternateDimensionLengthDisplay.ToString();
      set
      {
        if (!Enum.TryParse(value, out LengthDisplay display))
          return;
        Set(display, () => m_style.AlternateDimensionLengthDisplay, v => m_style.AlternateDimensionLengthDisplay = v, nameof(AltDimensionLengthDisplay));
        RaisePropertyChanged(nameof(AlternateLinearResolutions));
        RaisePropertyChanged(nameof(AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay));
        RaisePropertyChanged(nameof(AltZeroSuppressionOptions));
      }
    }
    public double LengthFactor { get => m_style.LengthFactor; set => Set(value, () => LengthFactor, v => m_style.LengthFactor = v); }
    /// <summary>
    /// Index into PrimaryLinearResolutions. With a decimal display, 3 means 0.001; with a
    /// fractional display, 3 means 1/8.
    /// </summary>
    public int LengthResolution { get => m_style.LengthResolution; set => Set(value, () => LengthResolution, v => m_style.LengthResolution = v); }
    public double LengthRoundOff { get => m_style.Roundoff; set => Set(value, () => LengthRoundOff, v => m_style.Roundoff = v); }
    public string Prefix { get => m_style.Prefix; set => Set(value, () => Prefix, v => m_style.Prefix = v); }
    public string Suffix { get => m_style.Suffix; set => Set(value, () => Suffix, v => m_style.Suffix = v); }
    /// <summary>
    /// Rebuilt on each get, so the list always follows the current display.
    /// </summary>
    public List<string> PrimaryLinearResolutions => Resolutions(m_style.DimensionLengthDisplay);
    public List<string> AlternateLinearResolutions => Resolutions(m_style.AlternateDimensionLengthDisplay);
    public bool PrimaryDimensionLengthDisplayCanBeZeroSuppressed => !IsFractional(m_style.DimensionLengthDisplay);
    public List<ZeroSuppressionOption> ZeroSuppressionOptions => SuppressionOptions(m_style.DimensionLengthDisplay);
    /// <summary>
    /// Stored and read as the enum member's name, matching ZeroSuppressionOption.Id. Unparsable
    /// text is ignored.
    /// </summary>
    public string LengthSuppressionOption { get => m_style.ZeroSuppress.ToString(); set { if (Enum.TryParse(value, out ZeroSuppression z)) Set(z, () => m_style.ZeroSuppress, v => m_style.ZeroSuppress = v, nameof(LengthSuppressionOption)); } }
    /// <summary>
    /// The combined alternate flag depends on this switch, so it is raised by hand.
    /// </summary>
    public bool AltUnitsDisplay { get => m_style.AlternateUnitsDisplay; set { Set(value, () => AltUnitsDisplay, v => m_style.AlternateUnitsDisplay = v); RaisePropertyChanged(nameof(AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay)); } }
    public double AltLengthFactor { get => m_style.AlternateLengthFactor; set => Set(value, () => AltLengthFactor, v => m_style.AlternateLengthFactor = v); }
    public int AltLengthResolution { get => m_style.AlternateLengthResolution; set => Set(value, () => AltLengthResolution, v => m_style.AlternateLengthResolution = v); }
    public double AltLengthRoundOff { get => m_style.AlternateRoundoff; set => Set(value, () => AltLengthRoundOff, v => m_style.AlternateRoundoff = v); }
    public string AltPrefix { get => m_style.AlternatePrefix; set => Set(value, () => AltPrefix, v => m_style.AlternatePrefix = v); }
    public string AltSuffix { get => m_style.AlternateSuffix; set => Set(value, () => AltSuffix, v => m_style.AlternateSuffix = v); }
    /// <summary>
    /// True only when alternate units are shown and their display is not fractional.
    /// </summary>
    public bool AltDimensionLengthDisplayCanBeZeroSuppressedAntAltUnitsDisplay => AltUnitsDisplay && !IsFractional(m_style.AlternateDimensionLengthDisplay);
    public List<ZeroSuppressionOption> AltZeroSuppressionOptions => SuppressionOptions(m_style.AlternateDimensionLengthDisplay);
    public string LengthAlternateSuppressionOption { get => m_style.AlternateZeroSuppress.ToString(); set { if (Enum.TryParse(value, out ZeroSuppression z)) Set(z, () => m_style.AlternateZeroSuppress, v => m_style.AlternateZeroSuppress = v, nameof(LengthAlternateSuppressionOption)); } }
    public bool AlternateBelowLine { get => m_style.AlternateBelowLine; set => Set(value, () => AlternateBelowLine, v => m_style.AlternateBelowLine = v); }
    /// <summary>
    /// Nullable for binding. A null write is ignored and leaves the format as it is.
    /// </summary>
    public StackDisplayFormat? StackFormat { get => m_style.StackFractionFormat; set { if (value.HasValue) Set(value.Value, () => m_style.StackFractionFormat, v => m_style.StackFractionFormat = v, nameof(StackFormat)); } }
    public double StackHeightScale { get => m_style.StackHeightScale; set => Set(value, () => StackHeightScale, v => m_style.StackHeightScale = v); }

    /// <summary>
    /// The two inch-fraction displays count as fractional, and every other display as decimal.
    /// Resolutions below uses this to build eight entries: 1, 1/2 up to 1/128 for fractional
    /// displays, or 1, 0.1 down to 0.0000001 for decimal ones.
    /// </summary>
    static bool IsFractional(LengthDisplay display) => display == LengthDisplay.InchesFractional || display == LengthDisplay.FeetAndInches;

    /// <summary>The resolutions a display offers: powers of ten, or fractions of an inch.</summary>
    static List<string> Resolutions(LengthDisplay display) =>
      Enumerable.Range(0, 8).Select(i => IsFractional(display) ? (i == 0 ? "1" : "1/" + (1 << i)) : i == 0 ? "1" : "0." + new string('0', i - 1) + "1").ToList();

    /// <summary>
    /// None comes first in every list. Feet-and-inches gets feet and inch choices; every other
    /// display, including fractional inches, gets leading and trailing choices. A new list is built
    /// on each call.
    /// </summary>
    static List<ZeroSuppressionOption> SuppressionOptions(LengthDisplay display)
    {
      var rc = new List<ZeroSuppressionOption> { new ZeroSuppressionOption(ZeroSuppression.None, Localization.LocalizeString("None", 1071)) };
      if (display == LengthDisplay.FeetAndInches)
      {
        rc.Add(new ZeroSuppressionOption(ZeroSuppression.SuppressZeroFeet, Localization.LocalizeString("Suppress zero feet", 1072)));
        rc.Add(new ZeroSuppressionOption(ZeroSuppression.SuppressZeroInches, Localization.LocalizeString("Suppress zero inches", 1073)));
        rc.Add(new ZeroSuppressionOption(ZeroSuppression.SuppressZeroFeetAndZeroInches, Localization.LocalizeString("Suppress zero feet and inches", 1075)));
      }
      else
      {
        rc.Add(new ZeroSuppressionOption(ZeroSuppression.SuppressLeading, Localization.LocalizeString("Suppress leading", 1076)));
        rc.Add(new ZeroSuppressionOption(ZeroSuppression.SuppressTrailing, Localization.LocalizeString("Suppress trailing", 1077)));
        rc.Add(new ZeroSuppressionOption(ZeroSuppression.SuppressLeadingAndTrailing, Localization.LocalizeString("Suppress leading and trailing", 1078)));
      }
      return rc;
    }

    // Angular units
    public AngleDisplayFormat AngleFormat { get => m_style.AngleFormat; set => Set(value, () => AngleFormat, v => m_style.AngleFormat = v); }
    /// <summary>
    /// Seven entries, from 1 down to 0.000001. AngleResolution is an index into them.
    /// </summary>
    public List<string> AngleResolutions { get; } = Enumerable.Range(0, 7).Select(i => i == 0 ? "1" : "0." + new string('0', i - 1) + "1").ToList();
    public int AngleResolution { get => m_style.AngleResolution; set => Set(value, () => AngleResolution, v => m_style.AngleResolution = v); }
    public double AngleRoundOff { get => m_style.AngleRoundoff; set => Set(value, () => AngleRoundOff, v => m_style.AngleRoundoff = v); }
    /// <summary>
    /// Takes the enum directly, unlike the length suppression properties, which go through member
    /// names.
    /// </summary>
    public ZeroSuppression AngleZeroSuppress { get => m_style.AngleZeroSuppress; set => Set(value, () => AngleZeroSuppress, v => m_style.AngleZeroSuppress = v); }

    // Leaders
    public LeaderCurveStyle LeaderCurveStyle { get => m_style.LeaderCurveType; set => Set(value, () => LeaderCurveStyle, v => m_style.LeaderCurveType = v); }
    public bool LeaderHasLanding { get => m_style.LeaderHasLanding; set => Set(value, () => LeaderHasLanding, v => m_style.LeaderHasLanding = v); }
    public double LeaderLandingLength { get => m_style.LeaderLandingLength; set => Set(value, () => LeaderLandingLength, v => m_style.LeaderLandingLength = v); }
    /// <summary>
    /// Also raises its inverse flag, which is used for enabling controls.
    /// </summary>
    public bool LeaderHorizontalToView { get => m_style.LeaderTextOrientation == TextOrientation.InView; set { Set(value, () => LeaderHorizontalToView, v => m_style.LeaderTextOrientation = v ? TextOrientation.InView : TextOrientation.InPlane); RaisePropertyChanged(nameof(notLeaderHorizontalToView)); } }
    public bool notLeaderHorizontalToView => !LeaderHorizontalToView;
    /// <summary>
    /// Leader alignment flags follow the radio pattern of the text alignment flags: a false write
    /// is ignored.
    /// </summary>
    public bool LeaderHorizontalAlignmentIsLeft { get => m_style.LeaderTextHorizontalAlignment == TextHorizontalAlignment.Left; set { if (value) SetLeaderHorizontal(TextHorizontalAlignment.Left); } }
    public bool LeaderHorizontalAlignmentIsCenter { get => m_style.LeaderTextHorizontalAlignment == TextHorizontalAlignment.Center; set { if (value) SetLeaderHorizontal(TextHorizontalAlignment.Center); } }
    public bool LeaderHorizontalAlignmentIsRight { get => m_style.LeaderTextHorizontalAlignment == TextHorizontalAlignment.Right; set { if (value) SetLeaderHorizontal(TextHorizontalAlignment.Right); } }
    /// <summary>
    /// Vertical attachment is a single enum rather than radio flags, so it uses Set and its
    /// equality check.
    /// </summary>
    public TextVerticalAlignment LeaderAttachStyle { get => m_style.LeaderTextVerticalAlignment; set => Set(value, () => LeaderAttachStyle, v => m_style.LeaderTextVerticalAlignment = v); }
    public LeaderContentAngleStyle LeaderTextAlignment { get => m_style.LeaderContentAngleType; set => Set(value, () => LeaderTextAlignment, v => m_style.LeaderContentAngleType = v); }

    /// <summary>
    /// Same as SetTextHorizontal, but for the leader setting. There is no equality check, and all
    /// three leader flags are raised.
    /// </summary>
    void SetLeaderHorizontal(TextHorizontalAlignment value)
    {
      m_style.LeaderTextHorizontalAlignment = value;
      Changed(nameof(LeaderHorizontalAlignmentIsLeft));
      RaisePropertyChanged(nameof(LeaderHorizontalAlignmentIsCenter));
      RaisePropertyChanged(nameof(LeaderHorizontalAlignmentIsRight));
    }

    // Tolerance
    public ToleranceDisplayFormat ToleranceFormat { get => m_style.ToleranceFormat; set => Set(value, () => ToleranceFormat, v => m_style.ToleranceFormat = v); }
    /// <summary>
    /// The tolerance panel steps this from 0 to 8.
    /// </summary>
    public int ToleranceResolution { get => m_style.ToleranceResolution; set => Set(value, () => ToleranceResolution, v => m_style.ToleranceResolution = v); }
    public double ToleranceUpperValue { get => m_style.ToleranceUpperValue; set => Set(value, () => ToleranceUpperValue, v => m_style.ToleranceUpperValue = v); }
    public double ToleranceLowerValue { get => m_style.ToleranceLowerValue; set => Set(value, () => ToleranceLowerValue, v => m_style.ToleranceLowerValue = v); }
    public double ToleranceHeightScale { get => m_style.ToleranceHeightScale; set => Set(value, () => ToleranceHeightScale, v => m_style.ToleranceHeightScale = v); }

    // Preview
    public Eto.Drawing.Bitmap PreviewBitmap => m_preview;
    /// <summary>
    /// 0 while no preview exists.
    /// </summary>
    public int PreviewWidth => m_preview?.Width ?? 0;

    /// <summary>A fresh preview image of the given width; the stand-in display draws no annotation into it.</summary>
    public void CreatePreviewBitmap(int width)
    {
      // A width below 1 removes the preview. Height is width times PreviewHeightScale, with a
      // minimum of 1: width 300 gives 150, and width 1 gives 0, raised to 1. Nothing is raised
      // here; RaisePreviewBitmapChangedEvent is the separate step that tells bindings and
      // PreviewBitmapChanged listeners.
      m_preview = width < 1 ? null : new Eto.Drawing.Bitmap(width, Math.Max(1, (int)(width * PreviewHeightScale)), Eto.Drawing.PixelFormat.Format32bppRgba);
    }

    public void RaisePreviewBitmapChangedEvent()
    {
      RaisePropertyChanged(nameof(PreviewBitmap));
      PreviewBitmapChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Takes every setting of the source style except its name and id.</summary>
    public void CopyFrom(DimensionStyle source)
    {
      // A null source is ignored. Any setting may change, so PropertyChanged is raised with an
      // empty name rather than one name per setting.
      if (source == null)
        return;
      m_style.CopyFrom(source);
      Modified = true;
      RaisePropertyChanged(string.Empty);
    }

    /// <summary>
    /// Asks for a factor (the "Scale all sizes" button) and multiplies every length of the style.
    /// </summary>
    public void ScaleCurrentStyle(Control parent)
    {
      // Reset to 1 so each showing starts with no scaling. The dialog's data context is this
      // model, so it edits LengthScale directly.
      LengthScale = 1.0;
      var dlg = new Rhino.UI.Forms.CommandDialog { Title = Localization.LocalizeString("Scale all sizes", 101), DataContext = this, Content = new ScaleLengthsDlg() };
      // Cancelling, or a factor of zero or less, or exactly 1, leaves the style untouched and the
      // model unmodified.
      if (dlg.ShowModal(parent) != Rhino.Commands.Result.Success || LengthScale <= 0 || LengthScale == 1.0)
        return;
      m_style.ScaleLengthValues(LengthScale);
      Modified = true;
      RaisePropertyChanged(string.Empty);
    }

    /// <summary>Writes the style to the document: added when new, else modified. True when written.</summary>
    public bool UpdateStyleTable()
    {
      var doc = Document;
      if (doc == null)
        return false;
      // A new style is added as a separate duplicate, so the table does not share the working
      // copy. A negative index from Add leaves the model new and unchanged. After a successful
      // add, later calls take the Modify path below.
      if (IsNewStyle)
      {
        if (doc.DimStyles.Add(m_style.Duplicate(), false) < 0)
          return false;
        IsNewStyle = false;
        Modified = false;
        return true;
      }
      // An existing style with no edits is not written, and the call returns false.
      if (!Modified)
        return false;
      // Modified is cleared only when the write succeeds, so a failed write is tried again on the
      // next call.
      var rc = doc.DimStyles.Modify(m_style, m_style.Id, true);
      if (rc)
        Modified = false;
      return rc;
    }

    public void DeleteStyleFromDocument()
    {
      // Looks the style up by id. Nothing happens without a document, or when the style was never
      // added.
      var style = Document?.DimStyles.FindId(Id);
      if (style != null)
        Document.DimStyles.Delete(style.Index, true);
    }

    /// <summary>A change made to the document's style elsewhere is taken unless this model has edits of its own.</summary>
    public void OnDimensionStyleTableEvent(object sender, DimStyleTableEventArgs args)
    {
      // Events for other styles, events without a new state, and events arriving while this model
      // has unsaved edits are all ignored, so local edits win over outside changes.
      if (args.NewState == null || args.NewState.Id != Id || Modified)
        return;
      m_style.CopyFrom(args.NewState);
      // The name is set separately from CopyFrom, so a rename elsewhere shows here too. Modified
      // is left unset, because the copy now matches the document.
      m_style.Name = args.NewState.Name;
      RaisePropertyChanged(string.Empty);
    }
  }
}
