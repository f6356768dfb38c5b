// Stand-in for the host's fonts, text alignments and dimension styles (Rhino.DocObjects) and the document's dimension
// style table.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public enum TextHorizontalAlignment
  {
    Left = 0,
    Center = 1,
    Right = 2,
    Auto = 3
  }

  public enum TextVerticalAlignment
  {
    Top = 0,
    MiddleOfTop = 1,
    BottomOfTop = 2,
    Middle = 3,
    MiddleOfBottom = 4,
    Bottom = 5,
    BottomOfBoundary = 6
  }

  public partial class Font
  {
    public enum FontWeight { Unset = 0, Thin = 1, Ultralight = 2, Light = 3, Normal = 4, Medium = 5, Semibold = 6, Bold = 7, Ultrabold = 8, Heavy = 9 }
    public enum FontStyle { Unset = 0, Upright = 1, Italic = 2, Oblique = 3 }

    public Font(string familyName, FontWeight weight, FontStyle style, bool underlined, bool strikethrough)
    {
      FamilyName = familyName;
      Bold = weight >= FontWeight.Semibold;
      Italic = style == FontStyle.Italic || style == FontStyle.Oblique;
      Underlined = underlined;
      Strikeout = strikethrough;
    }

    public string FamilyName { get; }
    public bool Bold { get; }
    public bool Italic { get; }
    public bool Underlined { get; }
    public bool Strikeout { get; }
  }

  public partial class DimensionStyle
  {
    public Guid Id { get; internal set; }
    public int Index { get; internal set; } = -1;
    public Font Font { get; set; }
    public double DimensionScale { get; set; } = 1.0;
    public TextHorizontalAlignment TextHorizontalAlignment { get; set; }
    public TextVerticalAlignment TextVerticalAlignment { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class DimStyleTable
  {
    readonly List<DimensionStyle> m_styles = new List<DimensionStyle>();
    internal DimStyleTable() { }

    public int Count => m_styles.Count;
    public DimensionStyle this[int index] => m_styles[index];

    public int Add(DimensionStyle dimstyle, bool reference)
    {
      dimstyle.Id = Guid.NewGuid();
      dimstyle.Index = m_styles.Count;
      m_styles.Add(dimstyle);
      return dimstyle.Index;
    }

    public DimensionStyle Find(Guid id, bool ignoreDeleted) => m_styles.Find(s => s.Id == id);
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.DimStyleTable m_dim_styles;
    public DocObjects.Tables.DimStyleTable DimStyles => m_dim_styles ?? (m_dim_styles = new DocObjects.Tables.DimStyleTable());
  }
}
