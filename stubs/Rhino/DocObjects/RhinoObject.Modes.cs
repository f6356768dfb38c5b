// Stand-in for the host's object modes (Rhino.DocObjects.ObjectMode, ObjectAttributes.Mode, RhinoObject.IsLocked and
// IsHidden, ObjectTable.Lock/Unlock/Hide/Show): a locked or hidden object cannot be picked.
using System;

namespace Rhino.DocObjects
{
  public enum ObjectMode
  {
    Normal = 0,
    Hidden = 1,
    Locked = 2,
    InstanceDefinitionObject = 3
  }

  public partial class ObjectAttributes
  {
    public ObjectMode Mode { get; set; }
  }

  public partial class RhinoObject
  {
    public bool IsLocked => Attributes.Mode == ObjectMode.Locked;
    public bool IsHidden => Attributes.Mode == ObjectMode.Hidden;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public bool Lock(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Locked);
    public bool Unlock(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Normal, ObjectMode.Locked);
    public bool Hide(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Hidden);
    public bool Show(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Normal, ObjectMode.Hidden);

    /// <summary>Sets the mode (of an object in the mode given as "from", when one is given); a hidden or locked object is unselected.</summary>
    bool SetMode(Guid objectId, ObjectMode mode, ObjectMode? from = null)
    {
      var obj = FindId(objectId);
      if (obj == null || (from.HasValue && obj.Attributes.Mode != from.Value)) return false;
      obj.Attributes.Mode = mode;
      if (mode != ObjectMode.Normal) obj.Select(false);
      return true;
    }
  }
}
