// Stand-in for more of the host's hatch patterns (Rhino.DocObjects.HatchPattern): the pattern's families of parallel
// dashed lines, the host's default patterns, preview lines in a rectangle, and patterns read from a .pat file (the
// common "*NAME, description" / "angle, x, y, dx, dy, dashes..." text format; model files are not read).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class HatchPattern : IDisposable
  {
    internal readonly List<(double Angle, Point2d Base, Vector2d Offset, double[] Dashes)> Lines = new List<(double, Point2d, Vector2d, double[])>();

    public string Description { get; set; }
    public bool IsReference { get; set; }
    public bool IsDeleted { get; internal set; }
    public bool IsSystemComponent { get; internal set; }
    public bool NameIsLocked => IsSystemComponent;

    /// <summary>
    /// Empty in this stub, which holds only managed data; the host's pattern frees its native copy
    /// when it is disposed.
    /// </summary>
    public void Dispose() { }

    static HatchPattern Make(string name, HatchPatternFillType type, params (double, double, double, double, double)[] lines)
    {
      var rc = new HatchPattern { Name = name, FillType = type };
      foreach (var (angle, x, y, dx, dy) in lines)
        rc.Lines.Add((RhinoMath.ToRadians(angle), new Point2d(x, y), new Vector2d(dx, dy), new double[0]));
      return rc;
    }

    /// <summary>
    /// Every default line here is continuous (no dashes), so Dash gives the same lines as Hatch1
    /// and Plus the same as Grid; the host's Dash and Plus patterns are made of dashed lines.
    /// </summary>
    public static class Defaults
    {
      public static HatchPattern Solid => Make("Solid", HatchPatternFillType.Solid);
      public static HatchPattern Hatch1 => Make("Hatch1", HatchPatternFillType.Lines, (45, 0, 0, 0, 0.125));
      public static HatchPattern Hatch2 => Make("Hatch2", HatchPatternFillType.Lines, (45, 0, 0, 0, 0.125), (135, 0, 0, 0, 0.125));
      public static HatchPattern Hatch3 => Make("Hatch3", HatchPatternFillType.Lines, (45, 0, 0, 0, 0.125), (45, 0, 0.03, 0, 0.125));
      public static HatchPattern Dash => Make("Dash", HatchPatternFillType.Lines, (45, 0, 0, 0, 0.125));
      public static HatchPattern Grid => Make("Grid", HatchPatternFillType.Lines, (0, 0, 0, 0, 0.25), (90, 0, 0, 0, 0.25));
      public static HatchPattern Grid60 => Make("Grid60", HatchPatternFillType.Lines, (0, 0, 0, 0, 0.25), (60, 0, 0, 0, 0.25), (120, 0, 0, 0, 0.25));
      public static HatchPattern Plus => Make("Plus", HatchPatternFillType.Lines, (0, 0, 0, 0, 0.25), (90, 0, 0, 0, 0.25));
      public static HatchPattern Squares => Make("Squares", HatchPatternFillType.Lines, (0, 0, 0, 0, 0.125), (90, 0, 0, 0, 0.125));
    }

    /// <summary>
    /// The pattern's lines across a width-by-height rectangle (x to the right, y down from 0), turned by the angle; a
    /// solid fill gives none.
    /// </summary>
    public Line[] CreatePreviewGeometry(int width, int height, double angle)
    {
      var rc = new List<Line>();
      var size = Math.Max(width, height);
      if (FillType != HatchPatternFillType.Lines || size <= 0) return rc.ToArray();
      foreach (var (a, _, offset, _) in Lines)
      {
        var spacing = Math.Max(offset.Length, 1e-3) * size / 2;
        var t = a + angle;
        var dir = new Vector3d(Math.Cos(t), Math.Sin(t), 0);
        var normal = new Vector3d(-dir.Y, dir.X, 0);
        var center = new Point3d(width / 2.0, -height / 2.0, 0);
        for (var k = -(int)(size / spacing) - 1; k <= (int)(size / spacing) + 1; k++)
        {
          var p = center + normal * (k * spacing);
          rc.Add(new Line(p - dir * size, p + dir * size));
        }
      }
      return rc.ToArray();
    }

    /// <summary>The patterns in a .pat file; null when the file has none or cannot be read.</summary>
    public static HatchPattern[] ReadFromFile(string filename, bool quiet)
    {
      if (!File.Exists(filename) || !string.Equals(Path.GetExtension(filename), ".pat", StringComparison.OrdinalIgnoreCase)) return null;
      var rc = new List<HatchPattern>();
      HatchPattern current = null;
      foreach (var raw in File.ReadAllLines(filename))
      {
        var line = raw.Split(';')[0].Trim();
        if (line.Length == 0) continue;
        if (line.StartsWith("*"))
        {
          var parts = line.Substring(1).Split(new[] { ',' }, 2);
          current = new HatchPattern { Name = parts[0].Trim(), Description = parts.Length > 1 ? parts[1].Trim() : "", FillType = HatchPatternFillType.Lines };
          rc.Add(current);
          continue;
        }
        var v = line.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
        if (current == null || v.Length < 5 || v.Take(5).Any(double.IsNaN)) continue;
        current.Lines.Add((RhinoMath.ToRadians(v[0]), new Point2d(v[1], v[2]), new Vector2d(v[3], v[4]), v.Skip(5).ToArray()));
      }
      return rc.Count > 0 ? rc.ToArray() : null;
    }
  }

  public partial class Linetype
  {
    public bool IndexIsLocked => Index == 0;
    public bool NameIsLocked => Index == 0;

    /// <summary>Resets the linetype to an unnamed continuous line.</summary>
    public void Default()
    {
      Name = null;
      SetSegments(new double[0]);
    }

    /// <summary>The linetypes in a .lin file ("*NAME,description" then "A,dash,gap,..."); null when none can be read.</summary>
    public static Linetype[] ReadFromFile(string path)
    {
      if (!File.Exists(path)) return null;
      var rc = new List<Linetype>();
      string name = null;
      foreach (var raw in File.ReadAllLines(path))
      {
        var line = raw.Split(';')[0].Trim();
        if (line.StartsWith("*")) { name = line.Substring(1).Split(',')[0].Trim(); continue; }
        if (name == null || !line.StartsWith("A", StringComparison.OrdinalIgnoreCase)) continue;
        var values = line.Split(',').Skip(1).Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToList();
        if (values.Count == 0 || values.Any(double.IsNaN)) { name = null; continue; }
        var lt = new Linetype { Name = name };
        foreach (var value in values) lt.AppendSegment(Math.Abs(value), value >= 0);
        rc.Add(lt);
        name = null;
      }
      return rc.Count > 0 ? rc.ToArray() : null;
    }
  }

  public partial class Layer
  {
    public int LinetypeIndex { get; set; } = -1;
  }

  public partial class ObjectAttributes
  {
    public int LinetypeIndex { get; set; } = -1;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class HatchPatternTable
  {
    public HatchPattern FindName(string name) => base.FindName(name);

    public bool Delete(HatchPattern pattern) => pattern != null && Delete(pattern.Index, true);

    /// <summary>Gives the pattern at the index the name, description, fill and lines of the one passed.</summary>
    public bool Modify(HatchPattern hatchPattern, int hatchPatternIndex, bool quiet)
    {
      if (hatchPattern == null || hatchPatternIndex < 0 || hatchPatternIndex >= Count) return false;
      var target = this[hatchPatternIndex];
      target.Name = hatchPattern.Name;
      target.Description = hatchPattern.Description;
      target.FillType = hatchPattern.FillType;
      target.Lines.Clear();
      target.Lines.AddRange(hatchPattern.Lines);
      return true;
    }

    public bool Delete(int index, bool quiet)
    {
      if (index < 0 || index >= Count || this[index].IsSystemComponent) return false;
      this[index].IsDeleted = true;
      return true;
    }
  }
}
