// Stand-in for the host's material (Rhino.DocObjects.Material) and the document's material table.
using System.Collections.Generic;
using System.Drawing;

namespace Rhino.DocObjects
{
  public partial class Material
  {
    public string Name { get; set; }
    public Color DiffuseColor { get; set; } = Color.White;
    public double Transparency { get; set; }
    public int Index { get; internal set; } = -1;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class MaterialTable
  {
    readonly List<Material> m_materials = new List<Material>();
    internal MaterialTable() { }

    public int Count => m_materials.Count;
    public Material this[int index] => m_materials[index];

    public int Add(Material material)
    {
      material.Index = m_materials.Count;
      m_materials.Add(material);
      return material.Index;
    }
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
