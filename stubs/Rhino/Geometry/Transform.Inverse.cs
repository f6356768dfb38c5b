// Stand-in for the host's transform inverse (Rhino.Geometry.Transform.TryGetInverse): Gauss-Jordan elimination with
// partial pivoting on the 4x4 matrix.
using System;

namespace Rhino.Geometry
{
  public partial struct Transform
  {
    public bool TryGetInverse(out Transform inverseTransform)
    {
      var a = new double[4, 8];
      var m = Values;
      for (var r = 0; r < 4; r++)
      {
        for (var c = 0; c < 4; c++) a[r, c] = m[4 * r + c];
        a[r, 4 + r] = 1.0;
      }
      for (var c = 0; c < 4; c++)
      {
        var pivot = c;
        for (var r = c + 1; r < 4; r++)
          if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c])) pivot = r;
        if (Math.Abs(a[pivot, c]) < 1e-12)
        {
          inverseTransform = Identity;
          return false;
        }
        for (var k = 0; k < 8; k++) { var t = a[c, k]; a[c, k] = a[pivot, k]; a[pivot, k] = t; }
        var d = a[c, c];
        for (var k = 0; k < 8; k++) a[c, k] /= d;
        for (var r = 0; r < 4; r++)
        {
          if (r == c || a[r, c] == 0.0) continue;
          var f = a[r, c];
          for (var k = 0; k < 8; k++) a[r, k] -= f * a[c, k];
        }
      }
      inverseTransform = new Transform
      {
        M00 = a[0, 4], M01 = a[0, 5], M02 = a[0, 6], M03 = a[0, 7],
        M10 = a[1, 4], M11 = a[1, 5], M12 = a[1, 6], M13 = a[1, 7],
        M20 = a[2, 4], M21 = a[2, 5], M22 = a[2, 6], M23 = a[2, 7],
        M30 = a[3, 4], M31 = a[3, 5], M32 = a[3, 6], M33 = a[3, 7]
      };
      return true;
    }
  }
}
