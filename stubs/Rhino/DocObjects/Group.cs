// Stand-in for the host's groups (Rhino.DocObjects.Group) and the document's group table: named groups found by name.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public partial class Group
  {
    public string Name { get; internal set; }
    public int Index { get; internal set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class GroupTable
  {
    readonly List<Group> m_groups = new List<Group>();
    internal GroupTable() { }

    public int Count => m_groups.Count;
    public Group this[int index] => m_groups[index];

    /// <summary>The group's index, or RhinoMath.UnsetIntIndex when no group has the name.</summary>
    public int Find(string groupName)
    {
      var index = m_groups.FindIndex(g => string.Equals(g.Name, groupName, StringComparison.OrdinalIgnoreCase));
      return index < 0 ? RhinoMath.UnsetIntIndex : index;
    }

    /// <summary>The new group's index, or -1 when the name is taken.</summary>
    public int Add(string groupName)
    {
      if (Find(groupName) != RhinoMath.UnsetIntIndex) return -1;
      m_groups.Add(new Group { Name = groupName, Index = m_groups.Count });
      return m_groups.Count - 1;
    }
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.GroupTable m_groups;
    public DocObjects.Tables.GroupTable Groups => m_groups ?? (m_groups = new DocObjects.Tables.GroupTable());
  }
}
