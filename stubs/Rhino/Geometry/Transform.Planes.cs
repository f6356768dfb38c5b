// Stand-in for the host's plane-to-plane transformation (Transform.PlaneToPlane) and its matrix by row and column.
namespace Rhino.Geometry
{
  public partial struct Transform
  {
    /// <summary>Takes the first plane's origin and axes onto the second's.</summary>
    public static Transform PlaneToPlane(Plane plane0, Plane plane1)
    {
      Vector3d[] a = { plane0.XAxis, plane0.YAxis, plane0.ZAxis }, b = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
      var m = new Matrix(4, 4);
      for (var r = 0; r < 3; r++)
        for (var c = 0; c < 3; c++)
          for (var k = 0; k < 3; k++)
            m[r, c] += Component(b[k], r) * Component(a[k], c);
      var xform = FromMatrix(m);
      var moved = xform * plane0.Origin;
      xform.M03 = plane1.Origin.X - moved.X;
      xform.M13 = plane1.Origin.Y - moved.Y;
      xform.M23 = plane1.Origin.Z - moved.Z;
      return xform;
    }

    /// <summary>
    /// Unlike RhinoCommon, which throws IndexOutOfRangeException for a bad row or column, this stub
    /// never rejects an index: it reads and writes by row * 4 + column, so row 1, column -1 reaches
    /// M03 and any key above 14 reaches M33.
    /// </summary>
    public double this[int row, int column]
    {
      get
      {
        switch (row * 4 + column)
        {
          case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
          case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
          case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
          case 12: return M30; case 13: return M31; case 14: return M32; default: return M33;
        }
      }
      set
      {
        switch (row * 4 + column)
        {
          case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
          case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
          case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
          case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break;
        }
      }
    }

    static double Component(Vector3d v, int i) => i == 0 ? v.X : i == 1 ? v.Y : v.Z;

    /// <summary>The 3x3 part of the matrix (the rest identity).</summary>
    static Transform FromMatrix(Matrix m)
    {
      var xform = Identity;
      for (var r = 0; r < 3; r++)
        for (var c = 0; c < 3; c++)
          xform[r, c] = m[r, c];
      return xform;
    }
  }
}
