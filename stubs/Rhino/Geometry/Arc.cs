// Stand-in for the host's arcs, cones and cylinders (Rhino.Geometry.Arc, ArcCurve, Cone, Cylinder, Extrusion and the
// breps made from them): arcs are exact (a plane, radius and angle); cone and cylinder breps and cylinder extrusions
// hold their edges (rims and seam), which also give their bounds; nothing is meshed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial struct Arc
  {
    public Plane Plane;
    public double Radius;
    public double AngleRadians;

    public Arc(Plane plane, double radius, double angleRadians) { Plane = plane; Radius = radius; AngleRadians = angleRadians; }
    public Arc(Circle circle, double angleRadians) : this(circle.Plane, circle.Radius, angleRadians) { }

    /// <summary>The arc from start through interior to end; invalid when the points are in one line.</summary>
    public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
    {
      this = default(Arc);
      var circle = Circle.TryFitCircleTT(startPoint, pointOnInterior, endPoint);
      if (!circle.IsValid) return;
      Radius = circle.Radius;
      var ccw = new Plane(circle.Center, startPoint - circle.Center, Vector3d.CrossProduct(circle.Plane.ZAxis, startPoint - circle.Center));
      double Angle(Plane plane, Point3d p)
      {
        plane.ClosestParameter(p, out var u, out var v);
        var a = Math.Atan2(v, u);
        return a < 0 ? a + 2 * Math.PI : a;
      }
      // When the interior point lies the other way round, the arc runs counter-clockwise about the flipped normal.
      if (Angle(ccw, pointOnInterior) > Angle(ccw, endPoint))
        ccw = new Plane(circle.Center, startPoint - circle.Center, -Vector3d.CrossProduct(circle.Plane.ZAxis, startPoint - circle.Center));
      Plane = ccw;
      AngleRadians = Angle(ccw, endPoint);
    }

    public bool IsValid => Radius > RhinoMath.ZeroTolerance && AngleRadians > RhinoMath.ZeroTolerance && AngleRadians <= 2 * Math.PI + RhinoMath.ZeroTolerance && Plane.IsValid;
    public bool IsCircle => Math.Abs(AngleRadians - 2 * Math.PI) <= RhinoMath.ZeroTolerance;
    public Point3d Center => Plane.Origin;
    public Interval AngleDomain => new Interval(0, AngleRadians);
    public double Length => Radius * AngleRadians;
    public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));
    public Point3d StartPoint => PointAt(0);
    public Point3d MidPoint => PointAt(AngleRadians / 2);
    public Point3d EndPoint => PointAt(AngleRadians);

    /// <summary>A deformable copy: a NURBS curve of the degree through the given number of points spread along the arc,
    /// each reached at its control point's Greville parameter (the average of the knots it spans).</summary>
    public NurbsCurve ToNurbsCurve(int degree, int cvCount)
    {
      if (!IsValid || cvCount < 2) return null;
      var arc = this;
      var points = Enumerable.Range(0, cvCount).Select(i => arc.PointAt(arc.AngleRadians * i / (cvCount - 1))).ToList();
      var curve = Curve.CreateControlPointCurve(points, degree);
      var t = Enumerable.Range(0, cvCount).Select(i => Enumerable.Range(i, curve.Degree).Average(k => curve.Knots[k])).ToList();
      // Each control point moves by what its point misses until none misses: the curve there is a totally positive
      // average of the control points, so this converges.
      while (true)
      {
        var miss = points.Select((p, i) => p - curve.PointAt(t[i])).ToList();
        if (miss.Max(v => v.Length) <= RhinoMath.SqrtEpsilon * Radius) return curve;
        for (var i = 0; i < cvCount; i++) curve.Points[i] = curve.Points[i].Location + miss[i];
      }
    }
  }

  public partial struct Circle
  {
    public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }
    public Circle(Plane plane, Point3d center, double radius) : this(plane, radius) { Plane.Origin = center; }

    public Point3d Center => Plane.Origin;
    public Vector3d Normal => Plane.ZAxis;
    public double Diameter => 2 * Radius;
    public double Circumference => 2 * Math.PI * Radius;
    public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));

    public NurbsCurve ToNurbsCurve(int degree, int cvCount) => new Arc(this, 2 * Math.PI).ToNurbsCurve(degree, cvCount);

    /// <summary>The circle through three points; invalid when they are in one line.</summary>
    internal static Circle TryFitCircleTT(Point3d a, Point3d b, Point3d c)
    {
      Vector3d ab = b - a, ac = c - a;
      var n = Vector3d.CrossProduct(ab, ac);
      var n2 = n * n;
      if (n2 <= RhinoMath.ZeroTolerance) return default(Circle);
      var center = a + (Vector3d.CrossProduct(n, ab) * (ac * ac) + Vector3d.CrossProduct(ac, n) * (ab * ab)) * (0.5 / n2);
      return new Circle(new Plane(center, a - center, Vector3d.CrossProduct(n, a - center)), center.DistanceTo(a));
    }
  }

  public partial class ArcCurve : Curve
  {
    Arc m_arc;

    public ArcCurve(Arc arc) { m_arc = arc; }
    public ArcCurve(Circle circle) : this(new Arc(circle, 2 * Math.PI)) { }

    public Arc Arc => m_arc;
    public double Radius => m_arc.Radius;
    public bool IsCompleteCircle => m_arc.IsCircle;

    internal override double DomainStart => 0;
    internal override double DomainEnd => m_arc.AngleRadians;
    internal override Point3d Evaluate(double t) => m_arc.PointAt(t);
    public override bool IsValid => m_arc.IsValid;
    public override bool IsClosed => m_arc.IsCircle;

    public override bool Transform(Transform xform)
    {
      var rim = xform * m_arc.Plane.PointAt(m_arc.Radius, 0);
      if (!m_arc.Plane.Transform(xform)) return false;
      m_arc.Radius = m_arc.Plane.Origin.DistanceTo(rim);
      return true;
    }

    public override bool Reverse()
    {
      var end = m_arc.EndPoint;
      var plane = m_arc.Plane;
      m_arc.Plane = new Plane(plane.Origin, end - plane.Origin, Vector3d.CrossProduct(-plane.ZAxis, end - plane.Origin));
      return true;
    }

    public override Curve DuplicateCurve() => new ArcCurve(m_arc);
  }

  /// <summary>A cone with its apex at the plane's origin and its base circle at Height along the plane's z axis.</summary>
  public partial struct Cone
  {
    public Plane Plane;
    public double Height;
    public double Radius;

    public Cone(Plane plane, double height, double radius) { Plane = plane; Height = height; Radius = radius; }

    public bool IsValid => Plane.IsValid && Math.Abs(Height) > RhinoMath.ZeroTolerance && Radius > RhinoMath.ZeroTolerance;
    public Point3d ApexPoint => Plane.Origin;
    public Point3d BasePoint => Plane.Origin + Plane.ZAxis * Height;
    public Vector3d Axis => Plane.ZAxis;
    public double AngleInRadians() => Math.Atan(Radius / Math.Abs(Height));
    public Circle BaseCircle => new Circle(new Plane(BasePoint, Plane.XAxis, Plane.YAxis), Radius);

    /// <summary>The cone's surface (and base disk when capped) as a brep holding its edges: the base rim and the seam.</summary>
    public Brep ToBrep(bool capBottom)
    {
      if (!IsValid) return null;
      return Brep.FromEdges(new Curve[] { new ArcCurve(BaseCircle), new LineCurve(ApexPoint, BaseCircle.PointAt(0)) }, capBottom ? 2 : 1);
    }
  }

  public partial struct Cylinder
  {
    public Cylinder(Circle baseCircle, double height)
    {
      BasePlane = baseCircle.Plane;
      Radius = baseCircle.Radius;
      Height1 = 0;
      Height2 = height;
    }

    public Plane BasePlane;
    public double Radius;
    public double Height1, Height2;

    public bool IsValid => BasePlane.IsValid && Radius > RhinoMath.ZeroTolerance && Math.Abs(Height2 - Height1) > RhinoMath.ZeroTolerance;
    public Point3d Center => BasePlane.Origin;
    public Vector3d Axis => BasePlane.ZAxis;
    public double TotalHeight => Height2 - Height1;
    public Circle CircleAt(double height) => new Circle(new Plane(BasePlane.Origin + BasePlane.ZAxis * height, BasePlane.XAxis, BasePlane.YAxis), Radius);

    internal Curve[] Edges() => new Curve[] { new ArcCurve(CircleAt(Height1)), new ArcCurve(CircleAt(Height2)), new LineCurve(CircleAt(Height1).PointAt(0), CircleAt(Height2).PointAt(0)) };
  }

  public partial class Brep
  {
    /// <summary>The brep's face count; a brep made from planar curves has one face.</summary>
    public int FaceCount => m_face_count > 0 ? m_face_count : 1;
    int m_face_count;

    /// <summary>A brep of a surface of revolution, held by its edges.</summary>
    internal static Brep FromEdges(Curve[] edges, int faceCount) => new Brep { m_loops = edges, m_face_count = faceCount };

    public static Brep CreateFromCylinder(Cylinder cylinder, bool capBottom, bool capTop) =>
      cylinder.IsValid ? FromEdges(cylinder.Edges(), 1 + (capBottom ? 1 : 0) + (capTop ? 1 : 0)) : null;

    public static Brep CreateFromCone(Cone cone, bool capBottom) => cone.ToBrep(capBottom);
  }

  /// <summary>A profile swept straight along a path, held by its end profiles and seam.</summary>
  public partial class Extrusion : Surface
  {
    Curve[] m_edges;
    bool m_cap_bottom, m_cap_top;

    public static Extrusion CreateCylinderExtrusion(Cylinder cylinder, bool capBottom, bool capTop) =>
      cylinder.IsValid ? new Extrusion { m_edges = cylinder.Edges(), m_cap_bottom = capBottom, m_cap_top = capTop } : null;

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Extrusion;
    public bool IsCappedAtBottom => m_cap_bottom;
    public bool IsCappedAtTop => m_cap_top;
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(m_edges.SelectMany(c => c.SamplePoints()));
    public override GeometryBase Duplicate() => new Extrusion { m_edges = m_edges.Select(c => c.DuplicateCurve()).ToArray(), m_cap_bottom = m_cap_bottom, m_cap_top = m_cap_top };
    public override Point3d PointAt(double u, double v) => m_edges[2].PointAt(v);
    public override Vector3d NormalAt(double u, double v) => Vector3d.Unset;
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v) { u = 0; return m_edges[2].ClosestPoint(testPoint, out v); }
    public override bool Transform(Transform xform) => m_edges.All(c => c.Transform(xform));
    public Brep ToBrep() => Brep.FromEdges(m_edges.Select(c => c.DuplicateCurve()).ToArray(), 1 + (m_cap_bottom ? 1 : 0) + (m_cap_top ? 1 : 0));
  }
}
