using Rhino.Geometry;

namespace MeshUtilities
{
  // Stores a component index and optional associated data.
  class BevelFaceRoot
  {
    public ComponentIndex _ci;
    public int[] _data;

    /// <summary>
    /// data defaults to null and is stored as given, so readers must allow a null array.
    /// </summary>
    public BevelFaceRoot(ComponentIndexType componentType, int componentIndex, int[] data = null)
    {
      _ci = new ComponentIndex(componentType, componentIndex);
      _data = data;
    }
  }
}
