// Stand-in for the host's object attributes (Rhino.DocObjects.ObjectAttributes): colour, material, layer, draw order
// and group membership.
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects
{
  public enum ObjectColorSource
  {
    ColorFromLayer = 0,
    ColorFromObject = 1,
    ColorFromMaterial = 2,
    ColorFromParent = 3
  }

  public enum ObjectMaterialSource
  {
    MaterialFromLayer = 0,
    MaterialFromObject = 1,
    MaterialFromParent = 3
  }

  public partial class ObjectAttributes
  {
    // Replaced, never changed in place, so duplicates made by MemberwiseClone stay apart.
    int[] m_groups = new int[0];

    public ObjectColorSource ColorSource { get; set; }
    public ObjectMaterialSource MaterialSource { get; set; }
    public Color ObjectColor { get; set; } = Color.Black;
    public int MaterialIndex { get; set; } = -1;
    public int LayerIndex { get; set; }
    public int DisplayOrder { get; set; }

    public int GroupCount => m_groups.Length;
    public int[] GetGroupList() => m_groups.Length > 0 ? (int[])m_groups.Clone() : null;
    public void AddToGroup(int groupIndex)
    {
      if (!m_groups.Contains(groupIndex))
        m_groups = m_groups.Concat(new[] { groupIndex }).ToArray();
    }
  }
}
