// Stand-in for the host's document (Rhino.RhinoDoc and Rhino.DocObjects): an objects table that really holds objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino
{
  public partial class RhinoDoc
  {
    static RhinoDoc g_active;
    public static RhinoDoc ActiveDoc => g_active ?? (g_active = new RhinoDoc());

    public RhinoDoc()
    {
      Objects = new DocObjects.Tables.ObjectTable(this);
      g_documents.Add(this);
    }

    public DocObjects.Tables.ObjectTable Objects { get; }
  }
}

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectType : uint
  {
    None = 0,
    Point = 1,
    PointSet = 2,
    Curve = 4,
    Surface = 8,
    Brep = 0x10,
    Mesh = 0x20,
    SubD = 0x40000,
    MeshVertex = 0x01000000,
    MeshEdge = 0x02000000,
    MeshFace = 0x04000000,
    Light = 0x100,
    Annotation = 0x200,
    InstanceDefinition = 0x800,
    InstanceReference = 0x1000,
    TextDot = 0x2000,
    Grip = 0x4000,
    Detail = 0x8000,
    Hatch = 0x10000,
    MorphControl = 0x20000,
    ClipPlane = 0x80000,
    PolysrfFilter = 0x20000000,
    Extrusion = 0x40000000,
    AnyObject = 0xFFFFFFFF
  }

  public partial class ObjectAttributes
  {
    public string Name { get; set; }
    public ObjectAttributes Duplicate()
    {
      var rc = (ObjectAttributes)MemberwiseClone();
      rc.CopyUserData();
      return rc;
    }
  }

  public partial class RhinoObject
  {
    internal RhinoObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes)
    {
      Document = doc;
      Geometry = geometry;
      Attributes = attributes ?? new ObjectAttributes();
      Id = Guid.NewGuid();
    }

    public Guid Id { get; internal set; }
    public RhinoDoc Document { get; internal set; }
    public GeometryBase Geometry { get; internal set; }
    public ObjectAttributes Attributes { get; internal set; }
    public ObjectType ObjectType => Geometry.ObjectType;
    public bool IsDeleted { get; internal set; }
    internal bool Selected { get; set; }
    public int IsSelected(bool checkSubObjects) => Selected ? 2 : 0;
    public int Select(bool on) { if (on && (IsHidden || IsLocked)) return 0; Selected = on; if (!on) ClearSubSelection(); return on ? 1 : 0; }
  }

  public class MeshObject : RhinoObject
  {
    internal MeshObject(RhinoDoc doc, Mesh mesh, ObjectAttributes attributes) : base(doc, mesh, attributes) { }
    public Mesh MeshGeometry => (Mesh)Geometry;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly RhinoDoc m_doc;
    readonly List<RhinoObject> m_objects = new List<RhinoObject>();
    internal ObjectTable(RhinoDoc doc) { m_doc = doc; }

    public RhinoDoc Document => m_doc;
    public int Count => m_objects.Count(o => !o.IsDeleted);

    internal Guid Add(RhinoObject obj)
    {
      m_objects.Add(obj);
      return obj.Id;
    }

    public Guid AddMesh(Mesh mesh) => AddMesh(mesh, null);
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(new MeshObject(m_doc, mesh.DuplicateMesh(), attributes?.Duplicate()));

    public RhinoObject FindId(Guid id) => m_objects.FirstOrDefault(o => o.Id == id && !o.IsDeleted);

    public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => this.Where(o => o.Selected);

    public int UnselectAll()
    {
      var n = 0;
      foreach (var o in this.Where(o => o.Selected || o.HasSubSelection)) { o.Select(false); n++; }
      return n;
    }

    public IEnumerator<RhinoObject> GetEnumerator() => m_objects.Where(o => !o.IsDeleted).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
