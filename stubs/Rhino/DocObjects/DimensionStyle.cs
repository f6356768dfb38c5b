// Stand-in for the host's dimension styles (Rhino.DocObjects.DimensionStyle) and the document's dimension style table.
using System;
using System.Linq;

namespace Rhino.DocObjects
{
  public partial class DimensionStyle : ModelComponent
  {
    public Font Font { get; set; }
    public double DimensionScale { get; set; } = 1.0;
    public TextHorizontalAlignment TextHorizontalAlignment { get; set; }
    public TextVerticalAlignment TextVerticalAlignment { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class DimStyleTable : RhinoDocCommonTable<DimensionStyle>
  {
    // A document starts with its default style, as the host's do.
    internal DimStyleTable() { EnsureDefault(); }
    public int Add(DimensionStyle dimstyle, bool reference) => Append(dimstyle);
    public DimensionStyle Find(Guid id, bool ignoreDeleted) => this.FirstOrDefault(s => s.Id == id);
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
