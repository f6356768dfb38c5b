// Stand-in for the host's material (Rhino.DocObjects.Material) and the document's material table.
using System.Drawing;

namespace Rhino.DocObjects
{
  public partial class Material : ModelComponent
  {
    public Color DiffuseColor { get; set; } = Color.White;
    public double Transparency { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class MaterialTable : RhinoDocCommonTable<Material>
  {
    internal MaterialTable() { }
    public int Add(Material material) => Append(material);
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.MaterialTable m_materials;
    public DocObjects.Tables.MaterialTable Materials => m_materials ?? (m_materials = new DocObjects.Tables.MaterialTable());
  }
}
