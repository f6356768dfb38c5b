using System;
using System.Globalization;

namespace Syntax.Snippets
{
  /// <summary>
  /// A For...Next loop from a start to a stop value. A loop with fractional steps can be made to reach its stop value
  /// for certain, by running to half a step past it.
  /// </summary>
  class ForNextSnippet : AbstractRhinoSnippet
  {
    public bool m_IsInteger = true;
    public bool m_EnsureLastIteration;
    public double m_StartValue = 0;
    public double m_EndValue = 10;
    public double m_StepValue = 1;
    public string m_VariableName = "i";

    public override string Category { get { return "Flow"; } }

    public override string Description { get { return "For...Next loop"; } }

    public override string Name { get { return "For loop"; } }

    private static string Number(double value)
    {
      return value.ToString("R", CultureInfo.InvariantCulture);
    }

    public override bool RefactorSnippetSource()
    {
      double stop = m_EndValue;
      if (!m_IsInteger && m_EnsureLastIteration)
        stop += 0.5 * m_StepValue;

      string line = String.Format("For {0} = {1} To {2}", m_VariableName, Number(m_StartValue), Number(stop));
      if (m_StepValue != 1)
        line += " Step " + Number(m_StepValue);

      m_Source.Clear();
      m_Source.Add(line);
      m_Source.Add("'<Add loop code>");
      m_Source.Add("Next");
      return true;
    }

    public override BaseSnippetControl SnippetFrontend()
    {
      ScriptEditor.Controls.ForNextFrontEnd fe = new ScriptEditor.Controls.ForNextFrontEnd();
      fe.LoadSnippet(this);
      return fe;
    }
  }
}
