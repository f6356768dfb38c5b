// Stand-in for the host's block definition kinds (Rhino.DocObjects.InstanceDefinitionUpdateType, InstanceDefinitionLayerStyle).
namespace Rhino.DocObjects
{
  public enum InstanceDefinitionUpdateType
  {
    Static = 0,
    Embedded = 1,
    LinkedAndEmbedded = 2,
    Linked = 3
  }

  public enum InstanceDefinitionLayerStyle
  {
    None = 0,
    Active = 1,
    Reference = 2
  }
}
