// Stand-in for the host's object table edits and searches (Rhino.DocObjects.Tables.ObjectTable): add any geometry,
// replace an object's geometry under the same id, delete, select, and find objects by type or by a window on the
// stand-in's top view.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    /// <summary>A document object of the geometry's kind (a plain one for kinds the stand-in has no class for).</summary>
    RhinoObject NewObject(GeometryBase geometry, ObjectAttributes attributes)
    {
      switch (geometry)
      {
        case Mesh mesh: return new MeshObject(m_doc, mesh, attributes);
        case Curve curve: return new CurveObject(m_doc, curve, attributes);
        case Brep brep: return new BrepObject(m_doc, brep, attributes);
        case Surface surface: return new SurfaceObject(m_doc, surface, attributes);
        case InstanceReferenceGeometry instance: return new InstanceObject(m_doc, instance, attributes);
      }
      return geometry.CreateDocumentObject(m_doc, attributes) ?? new RhinoObject(m_doc, geometry, attributes);
    }

    public Guid Add(GeometryBase geometry) => Add(geometry, null);
    public Guid AddLine(Line line) => Add(new LineCurve(line), null);

    public RhinoObject Find(Guid id) => FindId(id);

    /// <summary>A new object with the same id and attributes takes the old one's place; the old one is kept as deleted.</summary>
    public bool Replace(Guid objectId, GeometryBase geometry)
    {
      var old = FindId(objectId);
      if (old == null || geometry == null) return false;
      var replacement = NewObject(geometry.Duplicate(), old.Attributes);
      replacement.Id = old.Id;
      replacement.Selected = old.Selected;
      old.IsDeleted = true;
      m_objects.Add(replacement);
      ReplayHistory(objectId);
      return true;
    }

    public bool Replace(Guid objectId, Mesh mesh) => Replace(objectId, (GeometryBase)mesh);
    public bool Replace(ObjRef objref, Mesh mesh) => objref != null && Replace(objref.ObjectId, mesh);

    public bool Delete(Guid objectId, bool quiet)
    {
      var obj = FindId(objectId);
      if (obj == null) return false;
      obj.Select(false);
      obj.IsDeleted = true;
      return true;
    }

    public bool Delete(ObjRef objref, bool quiet) => objref != null && Delete(objref.ObjectId, quiet);
    public bool Delete(RhinoObject obj, bool quiet) => obj != null && Delete(obj.Id, quiet);

    public bool Select(Guid objectId) => Select(objectId, true);
    public bool Select(Guid objectId, bool select)
    {
      var obj = FindId(objectId);
      if (obj == null) return false;
      obj.Select(select);
      return true;
    }

    public int UnselectAll(bool ignorePersistentSelections) => UnselectAll();

    public IEnumerable<T> GetObjectsByType<T>() where T : RhinoObject => this.OfType<T>().ToList();

    public RhinoObject[] FindByObjectType(ObjectType typeFilter) => this.Where(o => (o.ObjectType & typeFilter) != 0).ToArray();

    /// <summary>Objects of the type whose bounds, seen in the view, meet the window (or lie inside it).</summary>
    public RhinoObject[] FindByCrossingWindowRegion(Display.RhinoViewport viewport, Point2d screen1, Point2d screen2, bool inside, ObjectType filter)
    {
      double x0 = Math.Min(screen1.X, screen2.X), x1 = Math.Max(screen1.X, screen2.X);
      double y0 = Math.Min(screen1.Y, screen2.Y), y1 = Math.Max(screen1.Y, screen2.Y);
      return FindByObjectType(filter).Where(o =>
      {
        var bb = o.Geometry.GetBoundingBox(false);
        if (!bb.IsValid) return false;
        var a = viewport.WorldToClient(bb.Min);
        var b = viewport.WorldToClient(bb.Max);
        return Math.Max(a.X, b.X) >= x0 && Math.Min(a.X, b.X) <= x1 && Math.Max(a.Y, b.Y) >= y0 && Math.Min(a.Y, b.Y) <= y1;
      }).ToArray();
    }
  }
}
