// Stand-in for the host's shape getters (Rhino.Input.Custom.GetArc, GetCircle, GetCone, GetCylinder): typed points
// and numbers in the host's order. A circle: centre, then radius (a number, a point on it, or Enter for the default
// size; a diameter in diameter mode). An arc: centre, start, then the end point or the angle in degrees. A cone:
// centre of the base, radius, then the apex point or the height. A cylinder: centre of the base, radius, then the
// end point or the height (on both sides with BothSides). Shapes lie in planes parallel to world XY; a vertical
// constraint keeps the axis along z. The options are typed as usual.
using System;
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public enum ConeConstraint { None = 0, Vertical = 1, AroundCurve = 2 }
  public enum CylinderConstraint { None = 0, Vertical = 1, AroundCurve = 2 }

  /// <summary>What the shape getters share: the typed points and the radius, with their options.</summary>
  public abstract class GetShapeBase
  {
    public double DefaultSize { get; set; } = 1.0;
    public bool InDiameterMode { get; set; }
    public bool AllowDeformable { get; set; }
    public bool Deformable { get; set; }
    public int DeformablePointCount { get; set; } = 10;
    public int DeformableDegree { get; set; } = 3;

    protected OptionToggle m_diameter, m_deformable;
    OptionInteger m_point_count, m_degree;

    protected virtual void AddOptions(GetBaseClass getter)
    {
      m_diameter = new OptionToggle(InDiameterMode, "No", "Yes");
      getter.AddOptionToggle("Diameter", ref m_diameter);
      if (!AllowDeformable) return;
      m_deformable = new OptionToggle(Deformable, "No", "Yes");
      m_point_count = new OptionInteger(DeformablePointCount, 3, 1000);
      m_degree = new OptionInteger(DeformableDegree, 1, 11);
      getter.AddOptionToggle("Deformable", ref m_deformable);
      getter.AddOptionInteger("PointCount", ref m_point_count);
      getter.AddOptionInteger("Degree", ref m_degree);
    }

    protected virtual void ReadOptions()
    {
      InDiameterMode = m_diameter.CurrentValue;
      if (!AllowDeformable) return;
      Deformable = m_deformable.CurrentValue;
      DeformablePointCount = m_point_count.CurrentValue;
      DeformableDegree = m_degree.CurrentValue;
    }

    /// <summary>Reads a point (or, where allowed, a number or Enter); options are taken on the way.</summary>
    protected Result Ask(string prompt, bool numberToo, out Point3d point, out double number)
    {
      point = Point3d.Unset;
      number = RhinoMath.UnsetValue;
      while (true)
      {
        var gp = new GetPoint();
        gp.SetCommandPrompt(prompt);
        AddOptions(gp);
        gp.AcceptNumber(numberToo, false);
        gp.AcceptNothing(numberToo);
        var rc = gp.Get();
        ReadOptions();
        switch (rc)
        {
          case GetResult.Option: continue;
          case GetResult.Point: point = gp.Point(); return Result.Success;
          case GetResult.Number: number = gp.Number(); return Result.Success;
          case GetResult.Nothing: return Result.Nothing;
          default: return Result.Cancel;
        }
      }
    }

    /// <summary>Asks for the radius about the centre: a number, a point on the rim, or Enter for DefaultSize.</summary>
    protected Result AskRadius(Point3d center, out double radius)
    {
      radius = 0;
      var rc = Ask(InDiameterMode ? "Diameter" : "Radius", true, out var point, out var number);
      if (rc == Result.Cancel) return rc;
      if (rc == Result.Nothing) radius = DefaultSize;
      else if (point.IsValid) radius = new Point3d(point.X, point.Y, center.Z).DistanceTo(center) * (InDiameterMode ? 2 : 1);
      else radius = number;
      if (InDiameterMode) radius /= 2;
      if (radius <= RhinoMath.ZeroTolerance) return Result.Failure;
      DefaultSize = InDiameterMode ? 2 * radius : radius;
      return Result.Success;
    }

    /// <summary>
    /// Always world XY directions here, unlike the host, which lays circles, arcs and the bases of
    /// cones and cylinders in the active construction plane.
    /// </summary>
    protected static Plane Horizontal(Point3d origin) => new Plane(origin, Vector3d.XAxis, Vector3d.YAxis);
  }

  public class GetCircle : GetShapeBase
  {
    public Result Get(out Circle circle)
    {
      circle = default(Circle);
      var rc = Ask("Center of circle", false, out var center, out _);
      if (rc != Result.Success) return rc;
      rc = AskRadius(center, out var radius);
      if (rc != Result.Success) return rc;
      circle = new Circle(Horizontal(center), radius);
      return Result.Success;
    }
  }

  public class GetArc : GetShapeBase
  {
    public double DefaultRadius { get => DefaultSize; set => DefaultSize = value; }

    public Result Get(out Arc arc)
    {
      arc = default(Arc);
      var rc = Ask("Center of arc", false, out var center, out _);
      if (rc != Result.Success) return rc;
      rc = Ask("Start of arc", false, out var start, out _);
      if (rc != Result.Success) return rc;
      start = new Point3d(start.X, start.Y, center.Z);
      var radius = start.DistanceTo(center);
      if (radius <= RhinoMath.ZeroTolerance) return Result.Failure;
      rc = Ask("End point or angle", true, out var end, out var degrees);
      if (rc != Result.Success) return rc == Result.Nothing ? Result.Cancel : rc;
      var plane = new Plane(center, start - center, Vector3d.CrossProduct(Vector3d.ZAxis, start - center));
      double angle;
      if (end.IsValid)
      {
        plane.ClosestParameter(end, out var u, out var v);
        angle = Math.Atan2(v, u);
        if (angle <= 0) angle += 2 * Math.PI;
      }
      else angle = RhinoMath.ToRadians(degrees);
      arc = new Arc(plane, radius, angle);
      DefaultRadius = radius;
      return arc.IsValid ? Result.Success : Result.Failure;
    }
  }

  public class GetCone : GetShapeBase
  {
    OptionToggle m_cap;

    public ConeConstraint ConeConstraint { get; set; } = ConeConstraint.Vertical;
    public bool Cap { get; set; } = true;
    public double Height { get; set; } = 10;
    public double BaseAngleDegrees { get; set; } = 60;
    public double ApexAngleDegrees { get; set; } = 60;
    /// <summary>
    /// AllowInputAngle, BaseAngleDegrees and ApexAngleDegrees are only kept here and no angle is
    /// ever read, unlike the host, where the cone can also be given by an angle.
    /// </summary>
    public bool AllowInputAngle { get; set; }

    protected override void AddOptions(GetBaseClass getter)
    {
      base.AddOptions(getter);
      m_cap = new OptionToggle(Cap, "No", "Yes");
      getter.AddOptionToggle("Cap", ref m_cap);
    }

    protected override void ReadOptions()
    {
      base.ReadOptions();
      Cap = m_cap.CurrentValue;
    }

    public Result Get(out Cone cone)
    {
      cone = default(Cone);
      var rc = Ask("Base of cone", false, out var center, out _);
      if (rc != Result.Success) return rc;
      rc = AskRadius(center, out var radius);
      if (rc != Result.Success) return rc;
      rc = Ask("End of cone", true, out var end, out var height);
      if (rc == Result.Cancel) return rc;
      if (rc == Result.Nothing) height = Height;
      Point3d apex;
      // Only Vertical changes anything here, for the cylinder below as well: AroundCurve acts like
      // None, taking the end point freely with no curve asked for, unlike the host, which builds
      // the shape around a picked curve.
      if (end.IsValid && ConeConstraint != ConeConstraint.Vertical) apex = end;
      else apex = center + Vector3d.ZAxis * (end.IsValid ? end.Z - center.Z : height);
      var axis = center - apex;
      if (axis.Length <= RhinoMath.ZeroTolerance) return Result.Failure;
      Height = (apex - center).Length;
      cone = new Cone(new Plane(apex, axis), axis.Length, radius);
      return Result.Success;
    }
  }

  public class GetCylinder : GetShapeBase
  {
    OptionToggle m_cap, m_both_sides;

    public CylinderConstraint CylinderConstraint { get; set; } = CylinderConstraint.Vertical;
    public bool Cap { get; set; } = true;
    public bool BothSidesOption { get; set; }
    public double Height { get; set; } = 5;

    protected override void AddOptions(GetBaseClass getter)
    {
      base.AddOptions(getter);
      m_cap = new OptionToggle(Cap, "No", "Yes");
      m_both_sides = new OptionToggle(BothSidesOption, "No", "Yes");
      getter.AddOptionToggle("Cap", ref m_cap);
      getter.AddOptionToggle("BothSides", ref m_both_sides);
    }

    protected override void ReadOptions()
    {
      base.ReadOptions();
      Cap = m_cap.CurrentValue;
      BothSidesOption = m_both_sides.CurrentValue;
    }

    public Result Get(out Cylinder cylinder)
    {
      cylinder = default(Cylinder);
      var rc = Ask("Base of cylinder", false, out var center, out _);
      if (rc != Result.Success) return rc;
      rc = AskRadius(center, out var radius);
      if (rc != Result.Success) return rc;
      rc = Ask("End of cylinder", true, out var end, out var height);
      if (rc == Result.Cancel) return rc;
      if (rc == Result.Nothing) height = Height;
      var axis = end.IsValid && CylinderConstraint != CylinderConstraint.Vertical ? end - center : Vector3d.ZAxis * (end.IsValid ? end.Z - center.Z : height);
      if (axis.Length <= RhinoMath.ZeroTolerance) return Result.Failure;
      Height = axis.Length;
      cylinder = new Cylinder(new Circle(new Plane(center, axis), radius), axis.Length);
      if (BothSidesOption) cylinder.Height1 = -axis.Length;
      return Result.Success;
    }
  }
}
