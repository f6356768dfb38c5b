// Stand-in for the host's layer table (Rhino.DocObjects.Tables.LayerTable): a document starts with one layer, the
// current one.
namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.LayerTable m_layers;
    public DocObjects.Tables.LayerTable Layers => m_layers ?? (m_layers = new DocObjects.Tables.LayerTable());
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class LayerTable : RhinoDocCommonTable<Layer>
  {
    internal LayerTable() { Append(new Layer { Name = "Default" }); }

    public int CurrentLayerIndex { get; set; }
  }
}
