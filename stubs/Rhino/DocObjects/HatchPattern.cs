// Stand-in for the host's hatch patterns (Rhino.DocObjects.HatchPattern) and the document's hatch pattern table.
namespace Rhino.DocObjects
{
  public enum HatchPatternFillType
  {
    Solid = 0,
    Lines = 1,
    Gradient = 2
  }

  public partial class HatchPattern : ModelComponent
  {
    public HatchPatternFillType FillType { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class HatchPatternTable : RhinoDocCommonTable<HatchPattern>
  {
    internal HatchPatternTable() { }
    public int Add(HatchPattern pattern) => Append(pattern);
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.HatchPatternTable m_hatch_patterns;
    public DocObjects.Tables.HatchPatternTable HatchPatterns => m_hatch_patterns ?? (m_hatch_patterns = new DocObjects.Tables.HatchPatternTable());
  }
}
