// Stand-in for the host's render materials (Rhino.Render): a render material made from a document material, and the
// document's render material table, which only counts the changes begun and not yet ended.
namespace Rhino.Render
{
  public abstract partial class RenderContent
  {
    public enum ChangeContexts
    {
      UI = 0,
      Drop = 1,
      Program = 2,
      Ignore = 3,
      Tree = 4,
      Undo = 5,
      UpdateFromRender = 6,
      Serialize = 7,
      RealTimeUI = 8
    }

    public string Name { get; set; }
  }

  public partial class RenderMaterial : RenderContent
  {
    internal DocObjects.Material SimulatedMaterial { get; private set; }

    public static RenderMaterial CreateImportedMaterial(DocObjects.Material material, RhinoDoc doc, bool reference) =>
      new RenderMaterial { Name = material.Name, SimulatedMaterial = material };
  }
}

namespace Rhino.Render
{
  public partial class RenderMaterialTable
  {
    internal RenderMaterialTable() { }
    internal int ChangeDepth { get; private set; }
    public bool BeginChange(RenderContent.ChangeContexts changeContext) { ChangeDepth++; return true; }
    public bool EndChange() { if (ChangeDepth == 0) return false; ChangeDepth--; return true; }
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    Render.RenderMaterialTable m_render_materials;
    public Render.RenderMaterialTable RenderMaterials => m_render_materials ?? (m_render_materials = new Render.RenderMaterialTable());
  }
}
