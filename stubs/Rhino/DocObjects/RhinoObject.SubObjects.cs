// Stand-in for the host's sub-object selection (Rhino.DocObjects.RhinoObject): parts of an object (mesh faces, edges,
// vertices) selected on their own, as a sub-object pick leaves them.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    readonly List<ComponentIndex> m_sub_selection = new List<ComponentIndex>();

    internal bool HasSubSelection => m_sub_selection.Count > 0;
    internal void ClearSubSelection() => m_sub_selection.Clear();

    /// <summary>Selects or unselects one part; returns 1 when the part is selected afterwards, else 0.</summary>
    public int SelectSubObject(ComponentIndex componentIndex, bool select, bool syncHighlight, bool persistentSelect)
    {
      if (componentIndex.IsUnset) return Select(select);
      if (select && !m_sub_selection.Contains(componentIndex)) m_sub_selection.Add(componentIndex);
      if (!select) m_sub_selection.Remove(componentIndex);
      return select ? 1 : 0;
    }

    public int SelectSubObject(ComponentIndex componentIndex, bool select, bool syncHighlight) =>
      SelectSubObject(componentIndex, select, syncHighlight, true);

    public int Select(bool on, bool syncHighlight) => Select(on);

    public bool IsSubObjectSelected(ComponentIndex componentIndex) => m_sub_selection.Contains(componentIndex);

    /// <summary>The selected parts, or null when none is.</summary>
    public ComponentIndex[] GetSelectedSubObjects() => m_sub_selection.Count > 0 ? m_sub_selection.ToArray() : null;
  }
}
