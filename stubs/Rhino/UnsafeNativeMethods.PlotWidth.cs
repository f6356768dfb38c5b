// Stand-in for the host's print widths (Rhino.UI.RhinoPlotWidthType, RhinoGetPlotWidthArgs and the native
// CRhinoPlotWidth_* calls): a width in millimetres, or one of the named kinds (by layer, by parent, varies, default,
// no print, hairline), with its display text; the host's list of widths is the ISO pen series.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Runtime.InteropWrappers;

namespace Rhino.UI
{
  public enum RhinoPlotWidthType { Width = 0, ByLayer = 1, ByParent = 2, Varies = 3, Default = 4, NoPrint = 5, Hairline = 6 }

  [Flags]
  public enum RhinoGetPlotWidthArgs { None = 0, ByLayer = 1, ByParent = 2, Varies = 4, Default = 8, NoPrint = 16, Hairline = 32, Widths = 64, ALL = 127 }
}

public static partial class UnsafeNativeMethods
{
  public enum PlotWidtConstruction { Empty = 0, Width = 1, WidthAndType = 2 }

  static readonly double[] g_iso_widths = { 0.13, 0.18, 0.25, 0.35, 0.5, 0.7, 1.0, 1.4, 2.0 };
  const double Hairline = 1e-4;

  static string PlotWidthText(Rhino.UI.RhinoPlotWidthType type, double width)
  {
    switch (type)
    {
      case Rhino.UI.RhinoPlotWidthType.ByLayer: return "By Layer";
      case Rhino.UI.RhinoPlotWidthType.ByParent: return "By Parent";
      case Rhino.UI.RhinoPlotWidthType.Varies: return "Varies";
      case Rhino.UI.RhinoPlotWidthType.Default: return "Default";
      case Rhino.UI.RhinoPlotWidthType.NoPrint: return "No Print";
      case Rhino.UI.RhinoPlotWidthType.Hairline: return "Hairline";
    }
    return width.ToString("0.###", CultureInfo.InvariantCulture);
  }

  public static Rhino.UI.RhinoPlotWidthType CRhinoPlotWidth_TypeFromWidth(double width) =>
    width < 0 ? Rhino.UI.RhinoPlotWidthType.NoPrint : width == 0 ? Rhino.UI.RhinoPlotWidthType.Default :
    width <= Hairline ? Rhino.UI.RhinoPlotWidthType.Hairline : Rhino.UI.RhinoPlotWidthType.Width;

  /// <summary>An empty width keeps the type given; a width construction takes its type from the width; width and type keep both.</summary>
  public static void CRhinoPlotWidth_Construct(PlotWidtConstruction arg, ref Rhino.UI.RhinoPlotWidthType type, ref double width, IntPtr text)
  {
    if (arg == PlotWidtConstruction.Width) type = CRhinoPlotWidth_TypeFromWidth(width);
    else if (arg == PlotWidtConstruction.Empty) width = 0;
    StringWrapper.SetStringOnPointer(text, PlotWidthText(type, width));
  }

  /// <summary>Reads a width from its text: a named kind or a number of millimetres.</summary>
  public static bool CRhinoPlotWidth_FromString(string value, ref Rhino.UI.RhinoPlotWidthType type, ref double width, IntPtr text)
  {
    foreach (Rhino.UI.RhinoPlotWidthType t in Enum.GetValues(typeof(Rhino.UI.RhinoPlotWidthType)))
      if (t != Rhino.UI.RhinoPlotWidthType.Width && string.Equals(PlotWidthText(t, 0).Replace(" ", ""), (value ?? "").Replace(" ", ""), StringComparison.OrdinalIgnoreCase))
      {
        type = t;
        width = 0;
        StringWrapper.SetStringOnPointer(text, PlotWidthText(t, 0));
        return true;
      }
    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var w) || w <= 0) return false;
    width = w;
    type = CRhinoPlotWidth_TypeFromWidth(w);
    StringWrapper.SetStringOnPointer(text, PlotWidthText(type, w));
    return true;
  }

  public static Rhino.UI.RhinoGetPlotWidthArgs CRhinoPlotWidth_AllButBy() =>
    Rhino.UI.RhinoGetPlotWidthArgs.ALL & ~(Rhino.UI.RhinoGetPlotWidthArgs.ByLayer | Rhino.UI.RhinoGetPlotWidthArgs.ByParent);

  public static bool CRhinoPlotWidth_GetTypeString(Rhino.UI.RhinoPlotWidthType type, IntPtr text)
  {
    if (type == Rhino.UI.RhinoPlotWidthType.Width) return false;
    StringWrapper.SetStringOnPointer(text, PlotWidthText(type, 0));
    return true;
  }

  static void AddWidth(IntPtr types, IntPtr values, IntPtr texts, Rhino.UI.RhinoPlotWidthType type, double width)
  {
    SimpleArray<int>.FromPointer(types).Add((int)type);
    SimpleArray<double>.FromPointer(values).Add(width);
    SimpleArray<string>.FromPointer(texts).Add(PlotWidthText(type, width));
  }

  /// <summary>The named kinds the arguments ask for, then the ISO widths; returns how many.</summary>
  public static int CRhinoPlotWidth_GetDefaultWidthsEx(Rhino.UI.RhinoGetPlotWidthArgs args, bool quietly, IntPtr types, IntPtr values, IntPtr texts)
  {
    var count = 0;
    var kinds = new[]
    {
      (Rhino.UI.RhinoGetPlotWidthArgs.ByLayer, Rhino.UI.RhinoPlotWidthType.ByLayer), (Rhino.UI.RhinoGetPlotWidthArgs.ByParent, Rhino.UI.RhinoPlotWidthType.ByParent),
      (Rhino.UI.RhinoGetPlotWidthArgs.Varies, Rhino.UI.RhinoPlotWidthType.Varies), (Rhino.UI.RhinoGetPlotWidthArgs.Default, Rhino.UI.RhinoPlotWidthType.Default),
      (Rhino.UI.RhinoGetPlotWidthArgs.NoPrint, Rhino.UI.RhinoPlotWidthType.NoPrint), (Rhino.UI.RhinoGetPlotWidthArgs.Hairline, Rhino.UI.RhinoPlotWidthType.Hairline)
    };
    foreach (var (flag, type) in kinds)
      if ((args & flag) != 0) { AddWidth(types, values, texts, type, 0); count++; }
    if ((args & Rhino.UI.RhinoGetPlotWidthArgs.Widths) != 0)
      foreach (var w in g_iso_widths) { AddWidth(types, values, texts, Rhino.UI.RhinoPlotWidthType.Width, w); count++; }
    return count;
  }

  /// <summary>A text file of widths, one a line (a named kind or millimetres).</summary>
  public static bool CRhinoPlotWidth_ReadPlotWidthFile(string fileName, bool quietly, IntPtr types, IntPtr values, IntPtr texts)
  {
    if (!File.Exists(fileName)) return false;
    foreach (var line in File.ReadAllLines(fileName).Select(l => l.Trim()).Where(l => l.Length > 0))
    {
      var type = Rhino.UI.RhinoPlotWidthType.Width;
      var width = 0.0;
      using (var holder = new StringHolder())
        if (CRhinoPlotWidth_FromString(line, ref type, ref width, holder.NonConstPointer()))
          AddWidth(types, values, texts, type, width);
    }
    return true;
  }
}
