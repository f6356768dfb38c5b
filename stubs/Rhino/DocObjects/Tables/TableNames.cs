// Stand-in for the host's unused-name helpers of the document tables (GroupTable.GetUnusedGroupName,
// DimStyleTable.GetUnusedStyleName): the base name with the first number no component has yet.
namespace Rhino.DocObjects.Tables
{
  public abstract partial class RhinoDocCommonTable<T>
  {
    internal string UnusedName(string root)
    {
      for (var i = 1; ; i++)
        if (FindName(root + " " + i.ToString("D2")) == null)
          return root + " " + i.ToString("D2");
    }
  }

  public partial class GroupTable
  {
    public string GetUnusedGroupName() => UnusedName("Group");
  }
}
