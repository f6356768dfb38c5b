// Stand-in for the host's view table (Rhino.DocObjects.Tables.ViewTable): whether views redraw, kept; the stand-in
// host draws no views.
namespace Rhino.DocObjects.Tables
{
  public partial class ViewTable
  {
    public bool RedrawEnabled { get; set; } = true;
  }
}
