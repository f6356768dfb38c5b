// Stand-in for the host's view table (Rhino.DocObjects.Tables.ViewTable): whether views redraw; the stand-in host has
// no views to draw.
namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.ViewTable m_views;
    public DocObjects.Tables.ViewTable Views => m_views ?? (m_views = new DocObjects.Tables.ViewTable());
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ViewTable
  {
    public bool RedrawEnabled { get; set; } = true;
    public void Redraw() { }
  }
}
