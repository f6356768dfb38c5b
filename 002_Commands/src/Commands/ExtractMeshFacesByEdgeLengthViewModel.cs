namespace Commands.Commands
{
  static class ExtractMeshFacesByEdgeLengthViewModel
  {
    /// <summary>
    /// The step for a value's number box: the power of ten at the value's leading digit (0.35 gives
    /// 0.1, 12 gives 10); 1 for zero.
    /// </summary>
    public static double GetIncrement(double value)
    {
      value = System.Math.Abs(value);
      if (value < Rhino.RhinoMath.ZeroTolerance)
        return 1.0;
      return System.Math.Pow(10, System.Math.Floor(System.Math.Log10(value)));
    }
  }
}
