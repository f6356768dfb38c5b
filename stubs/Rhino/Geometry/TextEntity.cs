// Stand-in for the host's text annotation (Rhino.Geometry.TextEntity): the text, its plane and its dimension style
// (kept by the annotation base, Annotation.cs).
using System;

namespace Rhino.Geometry
{
  public partial class TextEntity : AnnotationBase
  {
    public bool IsValid => !string.IsNullOrEmpty(PlainText) && Plane.IsValid;

    public override GeometryBase Duplicate() => (TextEntity)MemberwiseClone();

    /// <summary>Text on the plane, turned about the plane's normal by the rotation in radians.</summary>
    public static TextEntity Create(string text, Plane plane, DocObjects.DimensionStyle style, bool wrapped, double rectWidth, double rotationRadians)
    {
      double c = Math.Cos(rotationRadians), s = Math.Sin(rotationRadians);
      return new TextEntity
      {
        PlainText = text,
        Plane = new Plane(plane.Origin, plane.XAxis * c + plane.YAxis * s, plane.YAxis * c - plane.XAxis * s),
        DimensionStyleId = style?.Id ?? Guid.Empty
      };
    }
  }
}
