// Stand-in for the host's text engine: glyph outlines of a text in an installed font (System.Drawing's paths,
// flattened to polylines), scaled so that a capital letter is the text height, in the text's own coordinates (x along
// the baseline, y up, lines below one another); and the host's text-to-geometry (TextEntity.CreateCurves,
// CreateSurfaces, CreatePolySurfaces, CreateExtrusions), which places the outlines on the text's plane.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Rhino.Geometry
{
  static class TextGlyphs
  {
    internal struct Size2 { public double Width, Height; }

    static FontFamily Family(string face) =>
      FontFamily.Families.FirstOrDefault(f => string.Equals(f.Name, face, StringComparison.OrdinalIgnoreCase)) ?? FontFamily.GenericSansSerif;

    static System.Drawing.FontStyle Style(bool bold, bool italic) =>
      (bold ? System.Drawing.FontStyle.Bold : 0) | (italic ? System.Drawing.FontStyle.Italic : 0);

    /// <summary>The closed outlines of the text's glyphs, each a closed point list, for a capital height of the given size.</summary>
    internal static List<List<Point3d>> Outlines(string text, string face, bool bold, bool italic, double height, double spacing = 0)
    {
      var rc = new List<List<Point3d>>();
      if (string.IsNullOrEmpty(text) || height <= 0) return rc;
      var family = Family(face);
      var style = Style(bold, italic);
      if (!family.IsStyleAvailable(style)) style = System.Drawing.FontStyle.Regular;
      const float em = 100f;
      float cap;
      using (var h = new GraphicsPath())
      {
        h.AddString("H", family, (int)style, em, PointF.Empty, StringFormat.GenericTypographic);
        cap = h.GetBounds().Height;
      }
      if (cap <= 0) return rc;
      var scale = height / cap;
      var line_height = family.GetLineSpacing(style) * em / family.GetEmHeight(style);
      var lines = text.Replace("\r", "").Split('\n');
      for (var l = 0; l < lines.Length; l++)
      {
        float x = 0;
        foreach (var ch in lines[l])
        {
          using (var path = new GraphicsPath())
          {
            path.AddString(ch.ToString(), family, (int)style, em, new PointF(x, l * line_height), StringFormat.GenericTypographic);
            path.Flatten(new System.Drawing.Drawing2D.Matrix(), 0.25f);
            var points = path.PathPoints;
            var types = path.PathTypes;
            List<Point3d> contour = null;
            for (var i = 0; i < points.Length; i++)
            {
              if ((types[i] & 0x7) == 0) { contour = new List<Point3d>(); rc.Add(contour); }
              // The path's y runs down from the top of the line; the outline's runs up from the first baseline.
              contour.Add(new Point3d(points[i].X * scale, (cap - points[i].Y) * scale, 0));
              if ((types[i] & 0x80) != 0 && contour.Count > 0 && contour[0].DistanceTo(contour[contour.Count - 1]) > 0) contour.Add(contour[0]);
            }
            // The next glyph starts past this one's ink (a space is a third of the em).
            x += ch == ' ' ? em / 3 : Math.Max(path.GetBounds().Right - x, em / 10) + em / 20;
            x += (float)(spacing / scale);
          }
        }
      }
      rc.RemoveAll(c => c.Count < 4);
      return rc;
    }

    /// <summary>The width of the widest line and the height of all lines, at the given capital height.</summary>
    internal static Size2 Measure(string text, string face, bool bold, bool italic, double height)
    {
      var outlines = Outlines(text, face, bold, italic, height);
      if (outlines.Count == 0) return new Size2();
      var box = new BoundingBox(outlines.SelectMany(c => c));
      return new Size2 { Width = box.Max.X - Math.Min(0, box.Min.X), Height = box.Max.Y - box.Min.Y };
    }
  }

  public partial class TextEntity
  {
    /// <summary>The outlines of the glyphs, as closed polylines on the text's plane.</summary>
    public Curve[] CreateCurves(DocObjects.DimensionStyle dimstyle, bool allowOpen, double smallCapsScale = 1.0, double spacing = 0.0)
    {
      var plane = Plane;
      var height = TextHeight;
      return TextGlyphs.Outlines(PlainTextWithFields, FontFace, IsBold, IsItalic, height, spacing)
        .Select(c => (Curve)new PolylineCurve(c.Select(p => plane.PointAt(p.X, p.Y)))).ToArray();
    }

    /// <summary>Planar faces bounded by the glyph outlines (holes inside letters kept).</summary>
    public Brep[] CreateSurfaces(DocObjects.DimensionStyle dimstyle, double smallCapsScale = 1.0, double spacing = 0.0) =>
      Brep.CreatePlanarBreps(CreateCurves(dimstyle, false, smallCapsScale, spacing), RhinoMath.SqrtEpsilon) ?? new Brep[0];

    /// <summary>Solids of the glyphs raised by the height along the plane's normal, held by their edges.</summary>
    public Brep[] CreatePolySurfaces(DocObjects.DimensionStyle dimstyle, double height, double smallCapsScale = 1.0, double spacing = 0.0) =>
      CreateExtrusions(dimstyle, height, smallCapsScale, spacing).Select(e => e.ToBrep()).ToArray();

    public Extrusion[] CreateExtrusions(DocObjects.DimensionStyle dimstyle, double height, double smallCapsScale = 1.0, double spacing = 0.0)
    {
      var up = Plane.ZAxis * height;
      return CreateCurves(dimstyle, false, smallCapsScale, spacing).Select(c => Extrusion.Create(c, up, true)).ToArray();
    }
  }

  public partial class Extrusion
  {
    /// <summary>The profile swept straight along the vector, capped at both ends or not.</summary>
    internal static Extrusion Create(Curve profile, Vector3d path, bool cap)
    {
      var top = profile.DuplicateCurve();
      top.Transform(Geometry.Transform.Translation(path));
      return new Extrusion { m_edges = new[] { profile.DuplicateCurve(), top, new LineCurve(profile.PointAtStart, profile.PointAtStart + path) }, m_cap_bottom = cap, m_cap_top = cap };
    }
  }
}
