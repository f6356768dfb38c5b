// Stand-in for more of the host's dimension style (Rhino.DocObjects.DimensionStyle): named copies and disposal; and
// the model file reader's styles (Rhino.FileIO.File3dm.ReadDimensionStyles), which the stand-in host cannot read.
using System;

namespace Rhino.DocObjects
{
  public partial class DimensionStyle : IDisposable
  {
    /// <summary>A copy under another name and id, as a child of the given parent (Guid.Empty for none).</summary>
    public DimensionStyle Duplicate(string newName, Guid newId, Guid newParentId)
    {
      var rc = Duplicate();
      rc.Name = newName;
      rc.Id = newId;
      rc.Index = -1;
      rc.ParentId = newParentId;
      return rc;
    }

    public void Dispose() { }
  }
}

namespace Rhino.FileIO
{
  public static partial class File3dm
  {
    /// <summary>The stand-in host reads no model files: no styles.</summary>
    public static DocObjects.DimensionStyle[] ReadDimensionStyles(string path) => null;
  }
}
