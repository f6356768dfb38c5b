// Stand-in for more of the host's document (Rhino.DocObjects, Rhino.RhinoDoc): layer colour and state, the current
// layer, object decorations (arrowheads on curves), more of an object reference (the curve and parameter at the pick
// point, block parts, detail views), detail view objects, runtime data kept per document, materials' reflectivity and
// render materials, block instances without attributes, and the relative tolerance.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectDecoration { None = 0, StartArrowhead = 8, EndArrowhead = 16, BothArrowhead = 24 }

  public partial class ObjectAttributes
  {
    public ObjectDecoration ObjectDecoration { get; set; }
  }

  public partial class Layer
  {
    public Color Color { get; set; } = Color.Black;
    public bool IsDeleted { get; internal set; }
    public bool IsReference { get; set; }
  }

  public partial class ObjRef
  {
    /// <summary>Where the object was picked (Point3d.Unset when it was named without a point).</summary>
    public Point3d SelectionPoint() => m_selection_point;
    internal Point3d m_selection_point = Point3d.Unset;

    /// <summary>The curve, and the parameter at the pick point (at its start when there is none).</summary>
    public Curve CurveParameter(out double parameter)
    {
      parameter = RhinoMath.UnsetValue;
      var curve = Curve();
      if (curve == null) return null;
      if (!m_selection_point.IsValid || !curve.ClosestPoint(m_selection_point, out parameter))
        parameter = curve.Domain.T0;
      return curve;
    }

    /// <summary>The block instance the object was picked inside; the stand-in picks no block parts.</summary>
    public RhinoObject InstanceDefinitionPart() => null;

    /// <summary>The detail view the pick went through; the stand-in has no page views, so 0.</summary>
    public uint SelectionViewDetailSerialNumber() => 0;
  }

  public partial class DetailViewObject : RhinoObject
  {
    internal DetailViewObject(RhinoDoc doc, GeometryBase geometry) : base(doc, geometry, null) { }
    public Transform WorldToPageTransform => Transform.Identity;
  }

  public partial class Material
  {
    public double Reflectivity { get; set; }
  }

  public partial class RhinoObject
  {
    public Render.RenderMaterial RenderMaterial { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class LayerTable
  {
    public Layer CurrentLayer => this[CurrentLayerIndex];
  }

  public partial class ObjectTable
  {
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) => AddInstanceObject(instanceDefinitionIndex, instanceXform, null);
  }

  /// <summary>Values plug-ins keep with a document for the session, by key.</summary>
  public class RuntimeDocumentDataTable
  {
    readonly Dictionary<object, object> m_values = new Dictionary<object, object>();
    readonly RhinoDoc m_doc;
    internal RuntimeDocumentDataTable(RhinoDoc doc) { m_doc = doc; }

    /// <summary>The value under the key, made by newT (and kept) the first time.</summary>
    public T GetValue<T>(object key, Func<RhinoDoc, T> newT) where T : class
    {
      if (!m_values.TryGetValue(key, out var value))
        m_values[key] = value = newT(m_doc);
      return value as T;
    }

    public bool TryGetValue<T>(object key, out T value) where T : class
    {
      value = m_values.TryGetValue(key, out var v) ? v as T : null;
      return value != null;
    }
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    DocObjects.Tables.RuntimeDocumentDataTable m_runtime_data;
    public DocObjects.Tables.RuntimeDocumentDataTable RuntimeData => m_runtime_data ?? (m_runtime_data = new DocObjects.Tables.RuntimeDocumentDataTable(this));
    public double ModelRelativeTolerance { get; set; } = 0.01;
  }
}

namespace Rhino.Render
{
  public partial class RenderMaterial
  {
    public RhinoDoc DocumentAssoc { get; set; }

    /// <summary>A hash of the material's settings, changing when they do.</summary>
    public uint RenderHash => (uint)((SimulatedMaterial?.DiffuseColor.ToArgb() ?? 0) ^ (SimulatedMaterial?.Reflectivity.GetHashCode() ?? 0) ^ (Name ?? "").GetHashCode());

    public static RenderMaterial CreateBasicMaterial(DocObjects.Material material) => new RenderMaterial { Name = material?.Name, SimulatedMaterial = material };
  }

  public partial class RenderMaterialTable
  {
    readonly List<RenderMaterial> m_materials = new List<RenderMaterial>();
    public int Count => m_materials.Count;
    public RenderMaterial this[int index] => m_materials[index];

    public bool Add(RenderMaterial material)
    {
      if (material == null || m_materials.Contains(material)) return false;
      m_materials.Add(material);
      return true;
    }
  }
}
