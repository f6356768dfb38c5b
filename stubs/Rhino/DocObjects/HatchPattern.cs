// Stand-in for the host's hatch patterns (Rhino.DocObjects.HatchPattern) and the document's hatch pattern table.
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public enum HatchPatternFillType
  {
    Solid = 0,
    Lines = 1,
    Gradient = 2
  }

  public partial class HatchPattern
  {
    public string Name { get; set; }
    public HatchPatternFillType FillType { get; set; }
    public int Index { get; internal set; } = -1;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class HatchPatternTable
  {
    readonly List<HatchPattern> m_patterns = new List<HatchPattern>();
    internal HatchPatternTable() { }

    public int Count => m_patterns.Count;
    public HatchPattern this[int index] => m_patterns[index];

    public int Add(HatchPattern pattern)
    {
      pattern.Index = m_patterns.Count;
      m_patterns.Add(pattern);
      return pattern.Index;
    }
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
