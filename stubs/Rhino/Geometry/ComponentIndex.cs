// Stand-in for the host's component index (Rhino.Geometry.ComponentIndex): a part of an object (a mesh face, edge,
// vertex …) named by its type and index.
namespace Rhino.Geometry
{
  public enum ComponentIndexType
  {
    InvalidType = 0,
    BrepVertex = 1,
    BrepEdge = 2,
    BrepFace = 3,
    BrepTrim = 4,
    BrepLoop = 5,
    MeshVertex = 11,
    MeshTopologyVertex = 12,
    MeshTopologyEdge = 13,
    MeshFace = 14,
    MeshNgon = 15,
    SubdVertex = 71,
    SubdEdge = 72,
    SubdFace = 73
  }

  public partial struct ComponentIndex
  {
    public ComponentIndex(ComponentIndexType type, int index) { ComponentIndexType = type; Index = index; }
    public ComponentIndexType ComponentIndexType { get; }
    public int Index { get; }
    public static ComponentIndex Unset => new ComponentIndex(ComponentIndexType.InvalidType, -1);
    public bool IsUnset => ComponentIndexType == ComponentIndexType.InvalidType;
    public static bool operator ==(ComponentIndex a, ComponentIndex b) => a.ComponentIndexType == b.ComponentIndexType && a.Index == b.Index;
    public static bool operator !=(ComponentIndex a, ComponentIndex b) => !(a == b);
    public override bool Equals(object obj) => obj is ComponentIndex c && c == this;
    public override int GetHashCode() => ((int)ComponentIndexType * 397) ^ Index;
    public override string ToString() => ComponentIndexType + " " + Index;
  }
}
