// Stand-in for the host's camera of a viewport (Rhino.DocObjects.ViewportInfo): a camera location, direction and up,
// parallel or perspective, and a frustum (left, right, bottom, top on the near plane; near and far distances along the
// direction). The camera frame and the world-to-camera transform are computed exactly.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class ViewportInfo
  {
    Point3d m_location = new Point3d(0, 0, 100);
    Vector3d m_direction = -Vector3d.ZAxis, m_up = Vector3d.YAxis;
    bool m_parallel = true;
    double m_left = -20, m_right = 20, m_bottom = -20, m_top = 20, m_near = 0.1, m_far = 1000;
    double m_target_distance = RhinoMath.UnsetValue;

    public ViewportInfo() { }

    public ViewportInfo(Display.RhinoViewport rhinoViewport) : this(rhinoViewport.Camera) { Id = rhinoViewport.Id; }

    public ViewportInfo(ViewportInfo other)
    {
      Id = other.Id;
      m_location = other.m_location; m_direction = other.m_direction; m_up = other.m_up; m_parallel = other.m_parallel;
      m_left = other.m_left; m_right = other.m_right; m_bottom = other.m_bottom; m_top = other.m_top;
      m_near = other.m_near; m_far = other.m_far; m_target_distance = other.m_target_distance;
    }

    /// <summary>A parallel camera looking down -Z from the location, its frustum from the location's x and y over the width and down the height.</summary>
    internal static ViewportInfo TopView(Point3d location, double width, double height) =>
      new ViewportInfo { m_location = location, m_left = 0, m_right = width, m_bottom = -height, m_top = 0, m_near = 1, m_far = 2 * location.Z };

    public Guid Id { get; internal set; } = Guid.Empty;
    public bool IsValid => m_location.IsValid && !CameraZ.IsZero && !CameraX.IsZero && m_left < m_right && m_bottom < m_top && m_near > 0 && m_near < m_far;
    public bool IsParallelProjection => m_parallel;
    public bool IsPerspectiveProjection => !m_parallel;
    public Point3d CameraLocation => m_location;
    public Vector3d CameraDirection => m_direction;
    public Vector3d CameraUp => m_up;

    public Vector3d CameraZ { get { var z = -m_direction; z.Unitize(); return z; } }
    public Vector3d CameraY { get { var z = CameraZ; var y = m_up - (m_up * z) * z; y.Unitize(); return y; } }
    public Vector3d CameraX => Vector3d.CrossProduct(CameraY, CameraZ);

    public double FrustumLeft => m_left;
    public double FrustumRight => m_right;
    public double FrustumBottom => m_bottom;
    public double FrustumTop => m_top;
    public double FrustumNear => m_near;
    public double FrustumFar => m_far;

    public bool SetCameraLocation(Point3d location) { m_location = location; return location.IsValid; }
    public bool SetCameraDirection(Vector3d direction) { if (direction.IsZero) return false; m_direction = direction; return true; }
    public bool SetCameraUp(Vector3d up) { if (up.IsZero) return false; m_up = up; return true; }

    public bool SetFrustum(double left, double right, double bottom, double top, double nearDistance, double farDistance)
    {
      if (!(left < right && bottom < top && nearDistance > 0 && nearDistance < farDistance)) return false;
      m_left = left; m_right = right; m_bottom = bottom; m_top = top; m_near = nearDistance; m_far = farDistance;
      return true;
    }

    /// <summary>New near and far distances; a perspective frustum keeps its angles (its near rectangle is rescaled).</summary>
    public bool SetFrustumNearFar(double nearDistance, double farDistance, double minNearDistance, double minNearOverFar, double targetDistance)
    {
      nearDistance = Math.Max(nearDistance, minNearDistance);
      if (!(nearDistance > 0 && nearDistance < farDistance)) return false;
      if (!m_parallel)
      {
        var s = nearDistance / m_near;
        m_left *= s; m_right *= s; m_bottom *= s; m_top *= s;
      }
      m_near = nearDistance; m_far = farDistance;
      if (RhinoMath.IsValidDouble(targetDistance) && targetDistance > 0) m_target_distance = targetDistance;
      return true;
    }

    /// <summary>The distance from the camera to its target; unset when none was given, unless the frustum's middle may stand in.</summary>
    public double TargetDistance(bool useFrustumCenterFallback) =>
      RhinoMath.IsValidDouble(m_target_distance) ? m_target_distance : useFrustumCenterFallback ? 0.5 * (m_near + m_far) : RhinoMath.UnsetValue;

    public bool ChangeToParallelProjection(bool symmetricFrustum)
    {
      if (!m_parallel)
      {
        // The parallel view shows the section of the perspective frustum at the target.
        var s = TargetDistance(true) / m_near;
        m_left *= s; m_right *= s; m_bottom *= s; m_top *= s;
      }
      m_parallel = true;
      if (symmetricFrustum) MakeSymmetric();
      return true;
    }

    /// <summary>A perspective of the lens length (mm on a 35 mm film, 24 mm high) aimed at the target distance.</summary>
    public bool ChangeToPerspectiveProjection(double targetDistance, bool symmetricFrustum, double lensLength)
    {
      if (!(targetDistance > 0) || !(lensLength > 0)) targetDistance = TargetDistance(true);
      var aspect = (m_right - m_left) / (m_top - m_bottom);
      var half_h = m_near * 12 / (lensLength > 0 ? lensLength : 50);
      m_left = -half_h * aspect; m_right = half_h * aspect; m_bottom = -half_h; m_top = half_h;
      m_parallel = false;
      m_target_distance = targetDistance;
      if (symmetricFrustum) MakeSymmetric();
      return true;
    }

    void MakeSymmetric()
    {
      var w = 0.5 * (m_right - m_left); var h = 0.5 * (m_top - m_bottom);
      m_left = -w; m_right = w; m_bottom = -h; m_top = h;
    }

    /// <summary>World to camera (x right, y up, z toward the viewer, origin at the camera) and back.</summary>
    public Transform GetXform(CoordinateSystem sourceSystem, CoordinateSystem destinationSystem)
    {
      if (sourceSystem == destinationSystem) return Transform.Identity;
      Vector3d x = CameraX, y = CameraY, z = CameraZ;
      var o = (Vector3d)m_location;
      var to_camera = new Transform(1.0)
      {
        M00 = x.X, M01 = x.Y, M02 = x.Z, M03 = -(x * o),
        M10 = y.X, M11 = y.Y, M12 = y.Z, M13 = -(y * o),
        M20 = z.X, M21 = z.Y, M22 = z.Z, M23 = -(z * o)
      };
      if (sourceSystem == CoordinateSystem.World && destinationSystem == CoordinateSystem.Camera) return to_camera;
      if (sourceSystem == CoordinateSystem.Camera && destinationSystem == CoordinateSystem.World)
        return new Transform(1.0)
        {
          M00 = x.X, M01 = y.X, M02 = z.X, M03 = o.X,
          M10 = x.Y, M11 = y.Y, M12 = z.Y, M13 = o.Y,
          M20 = x.Z, M21 = y.Z, M22 = z.Z, M23 = o.Z
        };
      throw new NotSupportedException("The stand-in camera maps between world and camera coordinates only.");
    }

    /// <summary>The corners of the frustum's near rectangle in world coordinates: bottom-left, bottom-right, top-left, top-right.</summary>
    public Point3d[] GetNearPlaneCorners()
    {
      var to_world = GetXform(CoordinateSystem.Camera, CoordinateSystem.World);
      return new[]
      {
        to_world * new Point3d(m_left, m_bottom, -m_near), to_world * new Point3d(m_right, m_bottom, -m_near),
        to_world * new Point3d(m_left, m_top, -m_near), to_world * new Point3d(m_right, m_top, -m_near)
      };
    }

    /// <summary>Keeps the direction and aims at the box's centre from far enough that the box fills the frustum.</summary>
    internal bool ZoomBoundingBox(BoundingBox box)
    {
      if (!box.IsValid) return false;
      var radius = Math.Max(0.5 * box.Diagonal.Length, RhinoMath.SqrtEpsilon);
      var aspect = (m_right - m_left) / (m_top - m_bottom);
      var distance = m_parallel ? 2 * radius : radius * 2 * m_near / Math.Min(m_right - m_left, m_top - m_bottom) + radius;
      m_location = box.Center - CameraDirectionUnit * distance;
      m_target_distance = distance;
      if (m_parallel)
      {
        m_near = radius * 0.5; m_far = 3 * radius;
        m_left = -radius * Math.Max(aspect, 1); m_right = -m_left; m_bottom = -radius * Math.Max(1 / aspect, 1); m_top = -m_bottom;
      }
      else
      {
        var s = (distance - radius) / m_near;
        m_near *= s; m_left *= s; m_right *= s; m_bottom *= s; m_top *= s;
        m_far = distance + 2 * radius;
      }
      return true;
    }

    Vector3d CameraDirectionUnit { get { var d = m_direction; d.Unitize(); return d; } }
  }
}
