// Stand-in for more of the host's object table (Rhino.DocObjects.Tables.ObjectTable): objects by type and by filter,
// and changing an object's attributes; RhinoObject.CommitChanges keeps attributes set on the object itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    /// <summary>The object's attributes and geometry are held in place, so there is nothing more to write.</summary>
    public bool CommitChanges() => !IsDeleted;
  }

  public class ObjectEnumeratorSettings
  {
    public ObjectType ObjectTypeFilter { get; set; } = ObjectType.AnyObject;
    public bool SelectedObjectsFilter { get; set; }
    public bool HiddenObjects { get; set; }
    public bool LockedObjects { get; set; } = true;
    public bool NormalObjects { get; set; } = true;
    public bool ReferenceObjects { get; set; } = true;
    public bool DeletedObjects { get; set; }
    public string NameFilter { get; set; }
    // The stand-in document holds no reference objects, lights or phantoms, so these choose nothing.
    public bool ActiveObjects { get; set; } = true;
    public bool IncludeLights { get; set; }
    public bool IncludePhantoms { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter) => FindByObjectType(typeFilter);

    public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings) => FindByFilter(settings);

    public RhinoObject[] FindByFilter(ObjectEnumeratorSettings filter) =>
      this.Where(o => (o.ObjectType & filter.ObjectTypeFilter) != 0 &&
                      (o.IsHidden ? filter.HiddenObjects : o.IsLocked ? filter.LockedObjects : filter.NormalObjects) &&
                      (!filter.SelectedObjectsFilter || o.IsSelected(false) > 0) &&
                      (filter.NameFilter == null || string.Equals(o.Attributes.Name, filter.NameFilter, StringComparison.OrdinalIgnoreCase)))
          .ToArray();

    public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
    {
      var obj = FindId(objectId);
      if (obj == null || newAttributes == null) return false;
      obj.Attributes = newAttributes.Duplicate();
      return true;
    }

    public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet) => obj != null && ModifyAttributes(obj.Id, newAttributes, quiet);
    public bool ModifyAttributes(ObjRef objref, ObjectAttributes newAttributes, bool quiet) => objref != null && ModifyAttributes(objref.ObjectId, newAttributes, quiet);
  }
}
