// Stand-in for more of the host's layers (Rhino.DocObjects.Layer plot colour and weight, parent and full path;
// LayerTable.Add, FindByFullPath) and the object attributes that take them from the layer
// (plot colour and weight, linetype sources, the colour an object is drawn in, leaving all groups). A layer's full
// path is its parents' names and its own, joined by "::".
using System;
using System.Drawing;
using System.Linq;

namespace Rhino.DocObjects
{
  public enum ObjectPlotColorSource { PlotColorFromLayer = 0, PlotColorFromObject = 1, PlotColorFromDisplay = 2, PlotColorFromParent = 3 }
  public enum ObjectPlotWeightSource { PlotWeightFromLayer = 0, PlotWeightFromObject = 1, PlotWeightFromParent = 3 }
  public enum ObjectLinetypeSource { LinetypeFromLayer = 0, LinetypeFromObject = 1, LinetypeFromParent = 3 }

  public partial class Layer
  {
    internal Tables.LayerTable Table { get; set; }

    public Color PlotColor { get; set; } = Color.Black;
    public double PlotWeight { get; set; }
    public Guid ParentLayerId { get; set; } = Guid.Empty;

    public string FullPath
    {
      get
      {
        var parent = Table?.FirstOrDefault(l => l.Id == ParentLayerId && ParentLayerId != Guid.Empty);
        return parent == null ? Name : parent.FullPath + "::" + Name;
      }
    }

    /// <summary>Not empty, no surrounding spaces, none of the characters a layer path or the host reserves.</summary>
    public static bool IsValidName(string name) =>
      !string.IsNullOrWhiteSpace(name) && name.Trim() == name && !name.Contains("::") && name.IndexOfAny(new[] { '{', '}', '[', ']', '"', '\r', '\n', '\t' }) < 0;
  }

  public partial class ObjectAttributes
  {
    public ObjectPlotColorSource PlotColorSource { get; set; }
    public Color PlotColor { get; set; } = Color.Black;
    public ObjectPlotWeightSource PlotWeightSource { get; set; }
    public double PlotWeight { get; set; }
    public ObjectLinetypeSource LinetypeSource { get; set; }

    public void RemoveFromAllGroups() { m_groups = new int[0]; }

    /// <summary>The object's own colour, or its layer's.</summary>
    public Color DrawColor(RhinoDoc document) =>
      ColorSource == ObjectColorSource.ColorFromObject || document == null || LayerIndex < 0 || LayerIndex >= document.Layers.Count
        ? ObjectColor : document.Layers[LayerIndex].Color;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class LayerTable
  {
    /// <summary>The new layer's index; -1 when its name is not valid or its full path is taken.</summary>
    public int Add(Layer layer)
    {
      if (layer == null || !Layer.IsValidName(layer.Name)) return -1;
      layer.Table = this;
      if (FindByFullPath(layer.FullPath, -1) >= 0) return -1;
      return Append(layer);
    }

    public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
      this.FirstOrDefault(l => string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;
  }
}
