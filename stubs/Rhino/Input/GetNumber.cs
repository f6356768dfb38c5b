// Stand-in for the host's number getters (Rhino.Input.Custom.GetNumber, GetInteger): a typed number within the
// limits, Enter for the default where one is set.
using System.Globalization;

namespace Rhino.Input.Custom
{
  public class GetNumber : GetBaseClass
  {
    double m_default = RhinoMath.UnsetValue, m_lower = double.MinValue, m_upper = double.MaxValue;
    bool m_strict_lower, m_strict_upper;

    public void SetDefaultNumber(double defaultNumber) { m_default = defaultNumber; }
    public void SetLowerLimit(double lowerLimit, bool strictlyGreaterThan) { m_lower = lowerLimit; m_strict_lower = strictlyGreaterThan; }
    public void SetUpperLimit(double upperLimit, bool strictlyLessThan) { m_upper = upperLimit; m_strict_upper = strictlyLessThan; }

    public GetResult Get()
    {
      var accept_nothing = AcceptsNothing;
      var has_default = m_default != RhinoMath.UnsetValue;
      if (has_default) AcceptsNothing = true;
      try
      {
        while (true)
        {
          var rc = GetInput(word => double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out m_number) ? GetResult.Number : (GetResult?)null);
          if (rc == GetResult.Nothing && has_default && !accept_nothing) { m_number = m_default; return SetResult(GetResult.Number); }
          if (rc != GetResult.Number) return rc;
          if ((m_strict_lower ? m_number <= m_lower : m_number < m_lower) || (m_strict_upper ? m_number >= m_upper : m_number > m_upper))
          {
            RhinoApp.WriteLine("The number is out of range.");
            continue;
          }
          return rc;
        }
      }
      finally
      {
        AcceptsNothing = accept_nothing;
      }
    }
  }

  public class GetInteger : GetBaseClass
  {
    int m_lower = int.MinValue, m_upper = int.MaxValue;

    public void SetLowerLimit(int lowerLimit, bool strictlyGreaterThan) { m_lower = strictlyGreaterThan ? lowerLimit + 1 : lowerLimit; }
    public void SetUpperLimit(int upperLimit, bool strictlyLessThan) { m_upper = strictlyLessThan ? upperLimit - 1 : upperLimit; }

    public new int Number() => (int)m_number;
    GetResult SetNumber(int value) { m_number = value; return GetResult.Number; }

    public GetResult Get()
    {
      while (true)
      {
        var rc = GetInput(word => int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? SetNumber(i) : (GetResult?)null);
        if (rc == GetResult.Number && (Number() < m_lower || Number() > m_upper))
        {
          RhinoApp.WriteLine("The number is out of range.");
          continue;
        }
        return rc;
      }
    }
  }
}
