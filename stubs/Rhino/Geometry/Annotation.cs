// Stand-in for the host's annotations (Rhino.Geometry.AnnotationBase, Leader, TextDot, the dimensions, Arrowhead): an
// annotation is its text on a plane with its style; the text's size comes from the glyph outlines of its font
// (TextGlyphs.cs). A leader is its points on the plane; a dimension its definition points on the plane. Each makes
// its own kind of document object.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  public enum AnnotationType { Unset = 0, Aligned = 1, Angular = 2, Diameter = 3, Radius = 4, Rotated = 5, Ordinate = 6, ArcLen = 7, CenterMark = 8, Text = 9, Leader = 10, Angular3pt = 11 }

  public abstract partial class AnnotationBase : GeometryBase
  {
    double m_text_height = RhinoMath.UnsetValue;
    string m_font_face;
    bool? m_bold, m_italic;

    public override ObjectType ObjectType => ObjectType.Annotation;
    public virtual AnnotationType AnnotationType => AnnotationType.Text;
    public Plane Plane { get; set; } = Plane.WorldXY;
    public string PlainText { get; set; } = "";
    public string RichText { get => PlainText; set => PlainText = value; }
    public string TextFormula => PlainText;
    public Guid DimensionStyleId { get; set; }
    /// <summary>The turn of the plane about its normal, from the plane's x axis unturned (world x, or the horizontal
    /// along the plane): one thing with the plane, which setting it turns.</summary>
    public double TextRotationRadians
    {
      get
      {
        var plane = Plane;
        var x = Math.Abs(plane.ZAxis.Z) > 1 - RhinoMath.ZeroTolerance ? Vector3d.XAxis : Vector3d.CrossProduct(Vector3d.ZAxis, plane.ZAxis);
        return Math.Atan2(Vector3d.CrossProduct(x, plane.XAxis) * plane.ZAxis, x * plane.XAxis);
      }
      set
      {
        var plane = Plane;
        plane.Transform(Geometry.Transform.Rotation(value - TextRotationRadians, plane.ZAxis, plane.Origin));
        Plane = plane;
      }
    }
    public bool TextIsWrapped { get; set; }
    public double FormatWidth { get; set; }

    /// <summary>The text with its fields ("%&lt;...&gt;%") computed from the document.</summary>
    public string PlainTextWithFields => RhinoApp.ParseTextField(PlainText, null, null);

    internal DimensionStyle Style => RhinoDoc.ActiveDoc.DimStyles.FindId(DimensionStyleId) ?? RhinoDoc.ActiveDoc.DimStyles.Current;

    public double TextHeight
    {
      get => m_text_height != RhinoMath.UnsetValue ? m_text_height : Style.TextHeight;
      set => m_text_height = value;
    }

    internal string FontFace => m_font_face ?? Style.Font?.FamilyName ?? "Arial";
    internal bool IsBold => m_bold ?? Style.Font?.Bold ?? false;
    internal bool IsItalic => m_italic ?? Style.Font?.Italic ?? false;

    public bool SetFacename(bool allRuns, string facename) { m_font_face = facename; return true; }
    public bool SetBold(bool set) { m_bold = set; return true; }
    public bool SetItalic(bool set) { m_italic = set; return true; }

    public DimensionStyle GetDimensionStyle(DimensionStyle parentDimStyle) =>
      RhinoDoc.ActiveDoc.DimStyles.FindId(DimensionStyleId) ?? parentDimStyle;

    /// <summary>The width of the longest line of the text at its height, from its glyphs.</summary>
    public double TextModelWidth => TextGlyphs.Measure(PlainTextWithFields, FontFace, IsBold, IsItalic, TextHeight).Width;

    /// <summary>Breaks the text into lines no wider than FormatWidth (at word ends).</summary>
    public bool WrapText()
    {
      if (FormatWidth <= 0) return false;
      var lines = new List<string>();
      foreach (var paragraph in PlainText.Split('\n'))
      {
        var line = "";
        foreach (var word in paragraph.Split(' '))
        {
          var candidate = line.Length == 0 ? word : line + " " + word;
          if (line.Length > 0 && TextGlyphs.Measure(candidate, FontFace, IsBold, IsItalic, TextHeight).Width > FormatWidth)
          {
            lines.Add(line);
            line = word;
          }
          else line = candidate;
        }
        lines.Add(line);
      }
      PlainText = string.Join("\n", lines);
      return true;
    }

    /// <summary>From the text's own coordinates (x along the baseline, height 1 per unit of scale) to the world.</summary>
    public Transform GetTextTransform(double textscale, DimensionStyle dimstyle) =>
      Geometry.Transform.PlaneToPlane(Plane.WorldXY, Plane) * Geometry.Transform.Rotation(TextRotationRadians, Point3d.Origin) * Geometry.Transform.Scale(Point3d.Origin, textscale);

    /// <summary>The style's scale when model-space scaling is on, else 1.</summary>
    public static double GetDimensionScale(RhinoDoc doc, DimensionStyle dimstyle, Display.RhinoViewport viewport) =>
      doc != null && dimstyle != null && doc.ModelSpaceAnnotationScalingEnabled ? dimstyle.DimensionScale : 1.0;

    public override bool Transform(Transform xform)
    {
      var plane = Plane;
      var rc = plane.Transform(xform);
      Plane = plane;
      return rc;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      var size = TextGlyphs.Measure(PlainTextWithFields, FontFace, IsBold, IsItalic, TextHeight);
      var plane = Plane;
      return new BoundingBox(new[] { plane.Origin, plane.PointAt(size.Width, 0), plane.PointAt(0, size.Height), plane.PointAt(size.Width, size.Height) }.Concat(ExtraPoints()));
    }

    internal virtual IEnumerable<Point3d> ExtraPoints() => Enumerable.Empty<Point3d>();

    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new AnnotationObjectBase(doc, this, attributes);
  }

  public partial class TextEntity
  {
    public override AnnotationType AnnotationType => AnnotationType.Text;
    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new TextObject(doc, this, attributes);
  }

  /// <summary>Text at the end of a polyline (or curve) of points on the leader's plane.</summary>
  public partial class Leader : AnnotationBase
  {
    Point2d[] m_points = new Point2d[0];

    public override AnnotationType AnnotationType => AnnotationType.Leader;

    public static Leader Create(string text, Plane plane, DimensionStyle dimstyle, Point3d[] points)
    {
      if (points == null || points.Length < 2) return null;
      var leader = new Leader { PlainText = text ?? "", Plane = plane, DimensionStyleId = dimstyle?.Id ?? Guid.Empty };
      leader.Points3D = points;
      return leader;
    }

    public Point2d[] Points2D { get => (Point2d[])m_points.Clone(); set => m_points = (Point2d[])(value ?? new Point2d[0]).Clone(); }

    /// <summary>The points in the world; setting them projects them to the plane.</summary>
    public Point3d[] Points3D
    {
      get { var plane = Plane; return m_points.Select(p => plane.PointAt(p.X, p.Y)).ToArray(); }
      set
      {
        var plane = Plane;
        m_points = value.Select(p => { plane.ClosestParameter(p, out var u, out var v); return new Point2d(u, v); }).ToArray();
      }
    }

    public Curve Curve => new PolylineCurve(Points3D);

    public override GeometryBase Duplicate() { var rc = (Leader)MemberwiseClone(); rc.m_points = (Point2d[])m_points.Clone(); return rc; }
    internal override IEnumerable<Point3d> ExtraPoints() => Points3D;
    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new LeaderObject(doc, this, attributes);
  }

  public partial class TextDot : GeometryBase
  {
    public TextDot(string text, Point3d location) { Text = text; Point = location; }

    public string Text { get; set; }
    public string SecondaryText { get; set; }
    public Point3d Point { get; set; }
    public int FontHeight { get; set; } = 14;
    public string FontFace { get; set; } = "Arial";

    public override ObjectType ObjectType => ObjectType.TextDot;
    public override GeometryBase Duplicate() => (TextDot)MemberwiseClone();
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Point, Point);
    public override bool Transform(Transform xform) { Point = xform * Point; return true; }
    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new TextDotObject(doc, this, attributes);
  }

  /// <summary>A dimension: definition points on its plane and the distance or angle it measures.</summary>
  public abstract partial class Dimension : AnnotationBase
  {
    public abstract double NumericValue { get; }

    /// <summary>Dimensions hold values only, so a copy of the fields is a full copy.</summary>
    public override GeometryBase Duplicate() => (Dimension)MemberwiseClone();

    /// <summary>The measured value as the style writes it; the text "&lt;&gt;" stands for it.</summary>
    public string GetDistanceDisplayText(UnitSystem unitsystem, DimensionStyle style)
    {
      var value = NumericValue * (style ?? Style).LengthFactor;
      return value.ToString("F" + (style ?? Style).LengthResolution, System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  public partial class LinearDimension : Dimension
  {
    public LinearDimension() { }

    public LinearDimension(Plane dimensionPlane, Point2d extensionLine1End, Point2d extensionLine2End, Point2d pointOnDimensionLine)
    {
      Plane = dimensionPlane;
      ExtensionLine1End = extensionLine1End;
      ExtensionLine2End = extensionLine2End;
      DimensionLinePoint = pointOnDimensionLine;
    }

    public Point2d ExtensionLine1End { get; set; }
    public Point2d ExtensionLine2End { get; set; }
    public Point2d DimensionLinePoint { get; set; }
    public bool Aligned { get; set; }
    public override AnnotationType AnnotationType => Aligned ? AnnotationType.Aligned : AnnotationType.Rotated;

    /// <summary>The first definition point in the world.</summary>
    public Point3d Arrowhead1End => Plane.PointAt(ExtensionLine1End.X, ExtensionLine1End.Y);
    public Point3d Arrowhead2End => Plane.PointAt(ExtensionLine2End.X, ExtensionLine2End.Y);

    /// <summary>Aligned: the distance between the points; else along the plane's x axis.</summary>
    public override double NumericValue => Aligned ? Arrowhead1End.DistanceTo(Arrowhead2End) : Math.Abs(ExtensionLine2End.X - ExtensionLine1End.X);

    internal override IEnumerable<Point3d> ExtraPoints() => new[] { Arrowhead1End, Arrowhead2End, Plane.PointAt(DimensionLinePoint.X, DimensionLinePoint.Y) };
    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new LinearDimensionObject(doc, this, attributes);
  }

  public partial class AngularDimension : Dimension
  {
    public Point2d CenterPoint { get; set; }
    public Point2d DefPoint1 { get; set; }
    public Point2d DefPoint2 { get; set; }
    public override AnnotationType AnnotationType => AnnotationType.Angular;
    public override double NumericValue
    {
      get
      {
        var a = Math.Atan2(DefPoint1.Y - CenterPoint.Y, DefPoint1.X - CenterPoint.X);
        var b = Math.Atan2(DefPoint2.Y - CenterPoint.Y, DefPoint2.X - CenterPoint.X);
        var d = RhinoMath.ToDegrees(b - a);
        return d < 0 ? d + 360 : d;
      }
    }
    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new AngularDimensionObject(doc, this, attributes);
  }

  public partial class OrdinateDimension : Dimension
  {
    public Point2d DefPoint { get; set; }
    public Point2d LeaderPoint { get; set; }
    public bool MeasuresX { get; set; } = true;
    public override AnnotationType AnnotationType => AnnotationType.Ordinate;
    public override double NumericValue => MeasuresX ? DefPoint.X : DefPoint.Y;
    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new OrdinateDimensionObject(doc, this, attributes);
  }

  public partial class RadialDimension : Dimension
  {
    public Point2d CenterPoint { get; set; }
    public Point2d RadiusPoint { get; set; }
    public bool IsDiameterDimension { get; set; }
    public override AnnotationType AnnotationType => IsDiameterDimension ? AnnotationType.Diameter : AnnotationType.Radius;
    public override double NumericValue => (IsDiameterDimension ? 2 : 1) * new Point3d(CenterPoint.X, CenterPoint.Y, 0).DistanceTo(new Point3d(RadiusPoint.X, RadiusPoint.Y, 0));
    internal override RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => new RadialDimensionObject(doc, this, attributes);
  }

  /// <summary>An arrowhead drawn at a leader's or dimension's end: its kind, or the block drawn for it.</summary>
  public partial class Arrowhead
  {
    public Arrowhead(DimensionStyle.ArrowType arrowType, Guid blockId) { ArrowType = arrowType; BlockId = blockId; }
    public DimensionStyle.ArrowType ArrowType { get; }
    public Guid BlockId { get; }
  }

  public abstract partial class GeometryBase
  {
    /// <summary>The document object for geometry of this kind, or null for a plain one.</summary>
    internal virtual RhinoObject CreateDocumentObject(RhinoDoc doc, ObjectAttributes attributes) => null;
  }
}
