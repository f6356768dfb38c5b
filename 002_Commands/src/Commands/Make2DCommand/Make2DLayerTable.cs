using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;

namespace Commands.Commands.Make2DCommand
{
  /// <summary>
  /// The layers the drawing goes on, made when first asked for and found again on later runs:
  /// under the layer named in the properties, "Visible" and "Hidden" each hold "Curves",
  /// "Tangents", "Clipping Plane Intersections" and (visible) "Scene Silhouette", "Annotations"
  /// and "Dots"; the view rectangle has its own layer. With MaintainSourceLayers, each output goes
  /// one level deeper, on a copy of its source layer's path and look (colour, plot colour and
  /// weight, linetype).
  /// </summary>
  class Make2DLayerTable
  {
    static readonly System.Reflection.Assembly g_assembly = typeof(Make2DLayerTable).Assembly;

    readonly RhinoDoc m_doc;
    readonly Make2DProperties m_properties;
    readonly Dictionary<(int, HiddenLineCurveOutputType), int> m_indices = new Dictionary<(int, HiddenLineCurveOutputType), int>();

    public Make2DLayerTable(RhinoDoc doc, Make2DProperties properties)
    {
      m_doc = doc;
      m_properties = properties;
    }

    public bool CreateHidden => m_properties.CreateHidden;
    public bool ShowTangents => m_properties.ShowTangents;

    /// <summary>
    /// The index of the layer for output of the kind from the source layer; -1 for a kind that
    /// is not output or a layer that cannot be made.
    /// </summary>
    public int GetLayerIndex(int layertable_index, HiddenLineCurveOutputType ctyp)
    {
      var path = TypePath(ctyp);
      if (path == null)
        return -1;
      var per_source = m_properties.OutputProperties == OutputProperties.MaintainSourceLayers && ctyp != HiddenLineCurveOutputType.Rectangle &&
                       layertable_index >= 0 && layertable_index < m_doc.Layers.Count;
      var key = (per_source ? layertable_index : -1, ctyp);
      if (m_indices.TryGetValue(key, out var index))
        return index;

      index = -1;
      var parent = Guid.Empty;
      foreach (var name in path)
        index = FindOrAdd(name, ref parent, null);
      if (per_source)
      {
        // The source layer's path below the output layer, each level looking like its source.
        var chain = new List<Layer>();
        for (var source = m_doc.Layers[layertable_index]; source != null; source = FindLayer(source.ParentLayerId))
          chain.Insert(0, source);
        foreach (var source in chain)
          index = FindOrAdd(source.Name, ref parent, source);
      }
      m_indices[key] = index;
      return index;
    }

    Layer FindLayer(Guid id)
    {
      if (id == Guid.Empty)
        return null;
      foreach (var layer in m_doc.Layers)
        if (layer.Id == id)
          return layer;
      return null;
    }

    /// <summary>The layer of the name under the parent, made (looking like the source, if any) when missing.</summary>
    int FindOrAdd(string name, ref Guid parent, Layer source)
    {
      var parent_layer = FindLayer(parent);
      var full_path = parent_layer == null ? name : parent_layer.FullPath + "::" + name;
      var index = m_doc.Layers.FindByFullPath(full_path, -1);
      if (index < 0)
      {
        var layer = new Layer { Name = name, ParentLayerId = parent };
        if (source != null)
        {
          layer.Color = source.Color;
          layer.PlotColor = source.PlotColor;
          layer.PlotWeight = source.PlotWeight;
          layer.LinetypeIndex = source.LinetypeIndex;
        }
        else if (name == Hidden)
        {
          // Hidden lines are dashed where the document has the Hidden linetype.
          var hidden = m_doc.Linetypes.FindName("Hidden");
          if (hidden != null)
            layer.LinetypeIndex = hidden.Index;
        }
        index = m_doc.Layers.Add(layer);
        if (index < 0)
          return -1;
      }
      parent = m_doc.Layers[index].Id;
      return index;
    }

    static string Visible => Localization.LocalizeString("Visible", g_assembly, 1324);
    static string Hidden => Localization.LocalizeString("Hidden", g_assembly, 1325);

    /// <summary>The names from the top output layer down to the one for the kind; null for kinds not output.</summary>
    string[] TypePath(HiddenLineCurveOutputType ctyp)
    {
      string group, name;
      switch (ctyp)
      {
        case HiddenLineCurveOutputType.VisibleLine: group = Visible; name = Localization.LocalizeString("Curves", g_assembly, 1326); break;
        case HiddenLineCurveOutputType.HiddenLine: group = Hidden; name = Localization.LocalizeString("Curves", g_assembly, 1326); break;
        case HiddenLineCurveOutputType.VisibleTangent: group = Visible; name = Localization.LocalizeString("Tangents", g_assembly, 1327); break;
        case HiddenLineCurveOutputType.HiddenTangent: group = Hidden; name = Localization.LocalizeString("Tangents", g_assembly, 1327); break;
        case HiddenLineCurveOutputType.VisibleCutPlane: group = Visible; name = Localization.LocalizeString("Clipping Plane Intersections", g_assembly, 1328); break;
        case HiddenLineCurveOutputType.HiddenCutPlane: group = Hidden; name = Localization.LocalizeString("Clipping Plane Intersections", g_assembly, 1328); break;
        case HiddenLineCurveOutputType.VisibleSceneSilhouette: group = Visible; name = Localization.LocalizeString("Scene Silhouette", g_assembly, 1329); break;
        case HiddenLineCurveOutputType.Annotation: group = Visible; name = Localization.LocalizeString("Annotations", g_assembly, 1330); break;
        case HiddenLineCurveOutputType.Dot: group = Visible; name = Localization.LocalizeString("Dots", g_assembly, 1331); break;
        case HiddenLineCurveOutputType.Point: group = Visible; name = Localization.LocalizeString("Points", g_assembly, 1332); break;
        case HiddenLineCurveOutputType.Rectangle: return new[] { m_properties.LayerName, Localization.LocalizeString("View Rectangle", g_assembly, 1333) };
        default: return null;
      }
      return new[] { m_properties.LayerName, group, name };
    }
  }
}
