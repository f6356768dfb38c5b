// Stand-in for the host's layer table (Rhino.DocObjects.Tables.LayerTable): a document starts with one layer, the
// current one.
using System.Collections.Generic;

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
  public partial class LayerTable
  {
    readonly List<Layer> m_layers = new List<Layer> { new Layer { Name = "Default" } };
    internal LayerTable() { }

    public int Count => m_layers.Count;
    public Layer this[int index] => m_layers[index];
    public int CurrentLayerIndex { get; set; }
  }
}
