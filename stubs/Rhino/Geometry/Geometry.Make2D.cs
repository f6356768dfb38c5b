// Stand-in for more of the host's geometry and input members the drawing commands use: the world YZ plane and a
// plane's flip, 2-D vector arithmetic, vector components by index, a polyline's box, an arc about a centre, an
// object's geometry copy, a getter's snap point and pick view, the status bar's distance (kept), and arrows and arcs
// drawn (as nothing).
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Geometry
{
  public partial struct Plane
  {
    public static Plane WorldYZ => new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);

    /// <summary>Swaps the X and Y axes, so the normal points the other way.</summary>
    public bool Flip()
    {
      var x = XAxis;
      XAxis = YAxis;
      YAxis = x;
      ZAxis = -ZAxis;
      return true;
    }
  }

  public partial struct Vector2d
  {
    public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);
    public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
  }

  public partial struct Vector3d
  {
    public Vector3d(Vector3d vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }
    public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;
  }

  public partial class Polyline
  {
    public BoundingBox BoundingBox => new BoundingBox(this);
  }

  public partial struct Arc
  {
    /// <summary>The arc on the plane moved to the centre, from the plane's X axis through the angle.</summary>
    public Arc(Plane plane, Point3d center, double radius, double angleRadians) : this(plane, radius, angleRadians) { Plane.Origin = center; }
  }
}

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    public GeometryBase DuplicateGeometry() => Geometry?.Duplicate();
  }
}

namespace Rhino.Input.Custom
{
  public partial class GetPoint
  {
    public void AddSnapPoint(Point3d point) => AddSnapPoints(new[] { point });
  }

  public partial class GetObject
  {
    /// <summary>The view the objects were picked in: the stand-in's one view.</summary>
    public RhinoView View() => RhinoView.Top;
  }
}

namespace Rhino.UI
{
  public static partial class StatusBar
  {
    internal static double DistancePane { get; private set; }
    public static void SetDistancePane(double distance) => DistancePane = distance;
  }
}

namespace Rhino.Display
{
  public partial class DisplayPipeline
  {
    public void DrawArrow(Line line, Color color) { }
    public void DrawArc(Arc arc, Color color) { }
  }
}
