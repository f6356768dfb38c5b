// Stand-in for the host's parameter interval (Rhino.Geometry.Interval).
namespace Rhino.Geometry
{
  public partial struct Interval
  {
    public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
    public double T0 { get; set; }
    public double T1 { get; set; }
    public double Min => System.Math.Min(T0, T1);
    public double Max => System.Math.Max(T0, T1);
    public double Length => T1 - T0;
    public double ParameterAt(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);
    public double NormalizedParameterAt(double intervalParameter) => T1 != T0 ? (intervalParameter - T0) / (T1 - T0) : 0;
  }
}
