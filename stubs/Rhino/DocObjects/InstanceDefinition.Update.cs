// Stand-in for the host's block definition kinds (Rhino.DocObjects.InstanceDefinitionLayerStyle).
namespace Rhino.DocObjects
{
  public enum InstanceDefinitionLayerStyle
  {
    None = 0,
    Active = 1,
    Reference = 2
  }
}
