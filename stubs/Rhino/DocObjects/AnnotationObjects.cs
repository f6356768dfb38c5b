// Stand-in for the host's annotation document objects (Rhino.DocObjects.AnnotationObjectBase, TextObject, LeaderObject,
// TextDotObject and the dimension objects), the objects' runtime serial numbers, and the object table's additions and
// replacements for them.
using System;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    static uint g_next_serial_number;

    /// <summary>A number for the object, given as it is made, that lasts as long as the session.</summary>
    public uint RuntimeSerialNumber { get; } = ++g_next_serial_number;

    public static RhinoObject FromRuntimeSerialNumber(uint serialNumber) =>
      serialNumber == 0 ? null : RhinoDoc.ActiveDoc.Objects.FirstOrDefault(o => o.RuntimeSerialNumber == serialNumber);

    /// <summary>
    /// A fixed false in this stub, unlike Rhino, where it is true for objects that belong to a
    /// block (instance) definition rather than to the model.
    /// </summary>
    public bool IsInstanceDefinitionGeometry => false;
  }

  public partial class AnnotationObjectBase : RhinoObject
  {
    internal AnnotationObjectBase(RhinoDoc doc, AnnotationBase annotation, ObjectAttributes attributes) : base(doc, annotation, attributes) { }
    public AnnotationBase AnnotationGeometry => (AnnotationBase)Geometry;
    public string DisplayText => AnnotationGeometry.PlainTextWithFields;
  }

  public partial class TextObject : AnnotationObjectBase
  {
    internal TextObject(RhinoDoc doc, TextEntity text, ObjectAttributes attributes) : base(doc, text, attributes) { }
    public TextEntity TextGeometry => (TextEntity)Geometry;
  }

  public partial class LeaderObject : AnnotationObjectBase
  {
    internal LeaderObject(RhinoDoc doc, Leader leader, ObjectAttributes attributes) : base(doc, leader, attributes) { }
    public Leader LeaderGeometry => (Leader)Geometry;
  }

  public partial class DimensionObject : AnnotationObjectBase
  {
    internal DimensionObject(RhinoDoc doc, Dimension dimension, ObjectAttributes attributes) : base(doc, dimension, attributes) { }
  }

  public partial class LinearDimensionObject : DimensionObject
  {
    internal LinearDimensionObject(RhinoDoc doc, LinearDimension dimension, ObjectAttributes attributes) : base(doc, dimension, attributes) { }
    public LinearDimension LinearDimensionGeometry => (LinearDimension)Geometry;
  }

  public partial class AngularDimensionObject : DimensionObject
  {
    internal AngularDimensionObject(RhinoDoc doc, AngularDimension dimension, ObjectAttributes attributes) : base(doc, dimension, attributes) { }
    public AngularDimension AngularDimensionGeometry => (AngularDimension)Geometry;
  }

  public partial class OrdinateDimensionObject : DimensionObject
  {
    internal OrdinateDimensionObject(RhinoDoc doc, OrdinateDimension dimension, ObjectAttributes attributes) : base(doc, dimension, attributes) { }
    public OrdinateDimension OrdinateDimensionGeometry => (OrdinateDimension)Geometry;
  }

  public partial class RadialDimensionObject : DimensionObject
  {
    internal RadialDimensionObject(RhinoDoc doc, RadialDimension dimension, ObjectAttributes attributes) : base(doc, dimension, attributes) { }
    public RadialDimension RadialDimensionGeometry => (RadialDimension)Geometry;
  }

  public partial class TextDotObject : RhinoObject
  {
    internal TextDotObject(RhinoDoc doc, TextDot dot, ObjectAttributes attributes) : base(doc, dot, attributes) { }
    public TextDot TextDotGeometry => (TextDot)Geometry;
  }

  public partial class ObjRef
  {
    public TextDot TextDot() => Geometry() as TextDot;
    public TextEntity TextEntity() => Geometry() as TextEntity;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public Guid AddText(TextEntity text) => Add(text, null);
    public Guid AddText(TextEntity text, ObjectAttributes attributes) => Add(text, attributes);
    public Guid AddText(string text, Plane plane, double height, string fontName, bool bold, bool italic)
    {
      var entity = TextEntity.Create(text, plane, m_doc.DimStyles.Current, false, 0, 0);
      entity.TextHeight = height;
      entity.SetFacename(true, fontName);
      entity.SetBold(bold);
      entity.SetItalic(italic);
      return Add(entity, null);
    }

    public Guid AddTextDot(TextDot dot) => Add(dot, null);
    public Guid AddTextDot(string text, Point3d location) => Add(new TextDot(text, location), null);
    public Guid AddLinearDimension(LinearDimension dimension) => Add(dimension, null);
    public Guid AddLinearDimension(LinearDimension dimension, ObjectAttributes attributes) => Add(dimension, attributes);
    public Guid AddLeader(Leader leader) => Add(leader, null);
    public Guid AddLeader(string text, Plane plane, System.Collections.Generic.IEnumerable<Point2d> points) =>
      Add(Leader.Create(text, plane, m_doc.DimStyles.Current, points.Select(p => plane.PointAt(p.X, p.Y)).ToArray()), null);

    public RhinoObject Find(uint runtimeSerialNumber) => this.FirstOrDefault(o => o.RuntimeSerialNumber == runtimeSerialNumber);

    public bool Replace(ObjRef objref, TextDot dot) => objref != null && Replace(objref.ObjectId, dot);
    public bool Replace(Guid objectId, TextDot dot) => Replace(objectId, (GeometryBase)dot);
    public bool Replace(Guid objectId, TextEntity text) => Replace(objectId, (GeometryBase)text);
    public bool Replace(Guid objectId, Leader leader) => Replace(objectId, (GeometryBase)leader);

    /// <summary>Replaces the geometry and the attributes together.</summary>
    public bool Replace(Guid objectId, GeometryBase geometry, ObjectAttributes attributes)
    {
      if (!Replace(objectId, geometry)) return false;
      return attributes == null || ModifyAttributes(objectId, attributes, true);
    }
  }
}
