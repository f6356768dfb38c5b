// Stand-in for the host's custom document objects (Rhino.DocObjects.Custom.CustomMeshObject, ObjectTable.AddRhinoObject):
// an object class of a plug-in's own, added to the document as made; the stand-in host draws nothing, so OnDraw is
// never called.
using System;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    protected virtual void OnDuplicate(RhinoObject source) { }
    protected virtual void OnDraw(DrawEventArgs e) { }

    /// <summary>A copy of the object (same kind, geometry copied), told where it came from.</summary>
    internal RhinoObject DuplicateObject()
    {
      var copy = (RhinoObject)MemberwiseClone();
      copy.Geometry = Geometry?.Duplicate();
      copy.Attributes = Attributes.Duplicate();
      copy.OnDuplicate(this);
      return copy;
    }
  }
}

namespace Rhino.DocObjects.Custom
{
  public abstract class CustomMeshObject : MeshObject
  {
    protected CustomMeshObject() : this(new Mesh()) { }
    protected CustomMeshObject(Mesh mesh) : base(null, mesh, null) { }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    /// <summary>Adds an object made by a plug-in; false when it already belongs to a document.</summary>
    public bool AddRhinoObject(Custom.CustomMeshObject meshObject)
    {
      if (meshObject == null || meshObject.Document != null) return false;
      meshObject.Document = m_doc;
      Add(meshObject);
      return true;
    }
  }
}
