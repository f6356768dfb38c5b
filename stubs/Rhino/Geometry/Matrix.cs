// Stand-in for the host's dense matrix (Rhino.Geometry.Matrix): products, transpose and inversion by Gauss-Jordan.
using System;

namespace Rhino.Geometry
{
  public partial class Matrix
  {
    double[,] m_m;

    public Matrix(int rowCount, int columnCount) { m_m = new double[rowCount, columnCount]; }

    public int RowCount => m_m.GetLength(0);
    public int ColumnCount => m_m.GetLength(1);
    public double this[int row, int column] { get => m_m[row, column]; set => m_m[row, column] = value; }

    public Matrix Duplicate() => new Matrix(0, 0) { m_m = (double[,])m_m.Clone() };

    public bool Transpose()
    {
      var t = new double[ColumnCount, RowCount];
      for (var r = 0; r < RowCount; r++)
        for (var c = 0; c < ColumnCount; c++)
          t[c, r] = m_m[r, c];
      m_m = t;
      return true;
    }

    /// <summary>Inverts a square matrix in place; false when a pivot is not larger than the tolerance.</summary>
    public bool Invert(double zeroTolerance)
    {
      var n = RowCount;
      if (n != ColumnCount) return false;
      var a = (double[,])m_m.Clone();
      var inv = new double[n, n];
      for (var i = 0; i < n; i++) inv[i, i] = 1;
      for (var col = 0; col < n; col++)
      {
        var pivot = col;
        for (var r = col + 1; r < n; r++)
          if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col])) pivot = r;
        if (Math.Abs(a[pivot, col]) <= zeroTolerance) return false;
        for (var c = 0; c < n; c++)
        {
          (a[col, c], a[pivot, c]) = (a[pivot, c], a[col, c]);
          (inv[col, c], inv[pivot, c]) = (inv[pivot, c], inv[col, c]);
        }
        var d = a[col, col];
        for (var c = 0; c < n; c++) { a[col, c] /= d; inv[col, c] /= d; }
        for (var r = 0; r < n; r++)
        {
          if (r == col) continue;
          var f = a[r, col];
          if (f == 0) continue;
          for (var c = 0; c < n; c++) { a[r, c] -= f * a[col, c]; inv[r, c] -= f * inv[col, c]; }
        }
      }
      m_m = inv;
      return true;
    }

    public static Matrix operator *(Matrix a, Matrix b)
    {
      if (a.ColumnCount != b.RowCount) throw new ArgumentException("Matrix sizes do not match");
      var rc = new Matrix(a.RowCount, b.ColumnCount);
      for (var r = 0; r < a.RowCount; r++)
        for (var c = 0; c < b.ColumnCount; c++)
        {
          double s = 0;
          for (var k = 0; k < a.ColumnCount; k++) s += a[r, k] * b[k, c];
          rc[r, c] = s;
        }
      return rc;
    }
  }
}
