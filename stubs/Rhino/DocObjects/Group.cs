// Stand-in for the host's groups (Rhino.DocObjects.Group) and the document's group table: named groups found by name.
namespace Rhino.DocObjects
{
  public partial class Group : ModelComponent
  {
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class GroupTable : RhinoDocCommonTable<Group>
  {
    internal GroupTable() { }

    /// <summary>The group's index, or RhinoMath.UnsetIntIndex when no group has the name.</summary>
    public int Find(string groupName) => FindName(groupName)?.Index ?? RhinoMath.UnsetIntIndex;

    /// <summary>The new group's index, or -1 when the name is taken.</summary>
    public int Add(string groupName) => FindName(groupName) != null ? -1 : Append(new Group { Name = groupName });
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
