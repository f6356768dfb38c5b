// Stand-in for the host's named views (Rhino.DocObjects.Tables.NamedViewTable, ViewInfo): a named camera kept in the
// document. The stand-in's commands save none, so the table starts and stays empty.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public class ViewInfo
  {
    public string Name { get; set; }
    public ViewportInfo Viewport { get; set; } = new ViewportInfo();
  }
}

namespace Rhino.DocObjects.Tables
{
  public class NamedViewTable : IEnumerable<ViewInfo>
  {
    readonly List<ViewInfo> m_views = new List<ViewInfo>();
    public int Count => m_views.Count;
    public ViewInfo this[int index] => m_views[index];
    public IEnumerator<ViewInfo> GetEnumerator() => m_views.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.NamedViewTable m_named_views;
    public DocObjects.Tables.NamedViewTable NamedViews => m_named_views ?? (m_named_views = new DocObjects.Tables.NamedViewTable());
  }
}
