// Stand-in for the host's block definitions and instances (Rhino.DocObjects.InstanceDefinition, InstanceObject,
// Rhino.Geometry.InstanceReferenceGeometry), the document's definition table and the objects table's instances. A
// definition keeps its geometry as given, as objects outside the objects table.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Geometry
{
  public partial class InstanceReferenceGeometry : GeometryBase
  {
    public InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform) { ParentIdefId = instanceDefinitionId; Xform = transform; }
    public Guid ParentIdefId { get; }
    public Transform Xform { get; private set; }
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.InstanceReference;
    public override GeometryBase Duplicate() => new InstanceReferenceGeometry(ParentIdefId, Xform);
  }
}

namespace Rhino.DocObjects
{
  public partial class InstanceDefinition : ModelComponent
  {
    internal RhinoObject[] m_objects;
    public string Description { get; internal set; }
    public RhinoObject[] GetObjects() => (RhinoObject[])m_objects.Clone();
  }

  public partial class InstanceObject : RhinoObject
  {
    internal InstanceObject(RhinoDoc doc, InstanceReferenceGeometry geometry, ObjectAttributes attributes) : base(doc, geometry, attributes) { }
    public InstanceDefinition InstanceDefinition => Document.InstanceDefinitions.FirstOrDefault(d => d.Id == ((InstanceReferenceGeometry)Geometry).ParentIdefId);
    public Transform InstanceXform => ((InstanceReferenceGeometry)Geometry).Xform;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class InstanceDefinitionTable : RhinoDocCommonTable<InstanceDefinition>
  {
    readonly RhinoDoc m_doc;
    internal InstanceDefinitionTable(RhinoDoc doc) { m_doc = doc; }

    /// <summary>The new definition's index, or -1 when the name is taken or there is no geometry.</summary>
    public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      var objects = DefinitionObjects(geometry, attributes);
      if (objects.Length == 0 || Find(name) != null)
        return -1;
      return Append(new InstanceDefinition { Name = name, Description = description, m_objects = objects });
    }

    public InstanceDefinition Find(string instanceDefinitionName) => FindName(instanceDefinitionName);

    /// <summary>
    /// The flag for deleted definitions is ignored in this stub; in the host, true keeps a deleted
    /// definition from being found.
    /// </summary>
    public int InstanceDefinitionIndex(Guid instanceId, bool ignoreDeletedInstanceDefinitions) =>
      this.FirstOrDefault(d => d.Id == instanceId)?.Index ?? -1;
  }

  public partial class ObjectTable
  {
    /// <summary>An instance of the definition at the index, placed by the transform; Guid.Empty for no definition.</summary>
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
    {
      var definitions = m_doc.InstanceDefinitions;
      if (instanceDefinitionIndex < 0 || instanceDefinitionIndex >= definitions.Count)
        return Guid.Empty;
      return Add(new InstanceObject(m_doc, new InstanceReferenceGeometry(definitions[instanceDefinitionIndex].Id, instanceXform), attributes?.Duplicate()));
    }
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.InstanceDefinitionTable m_instance_definitions;
    public DocObjects.Tables.InstanceDefinitionTable InstanceDefinitions => m_instance_definitions ?? (m_instance_definitions = new DocObjects.Tables.InstanceDefinitionTable(this));
  }
}
