/*
 * Builds the lines of a VBScript Do...Loop from its public fields, which a DoLoopFrontEnd panel
 * loads and edits.
 */
using System;

namespace Syntax.Snippets
{
  /// <summary>
  /// A Do...Loop, optionally counting its iterations in a variable and leaving after a number of them.
  /// </summary>
  class DoLoopSnippet : AbstractRhinoSnippet
  {
    public bool m_IterationCounter = true;
    public bool m_EnableFailSafe = true;
    public int m_FailSafeThreshold = 1000;
    public string m_VariableName = "intCount";

    public override string Category { get { return "Flow"; } }

    public override string Description { get { return "Do...Loop with an iteration counter and fail-safe"; } }

    public override string Name { get { return "Do loop"; } }

    public override bool RefactorSnippetSource()
    {
      // Clearing first lets each rebuild replace the lines instead of appending to them.
      m_Source.Clear();
      if (m_IterationCounter)
        m_Source.Add(String.Format("{0} = 0", m_VariableName));
      m_Source.Add("Do");
      m_Source.Add("'<Add loop code>");
      if (m_IterationCounter)
      {
        m_Source.Add(String.Format("{0} = {0} + 1", m_VariableName));
        // The fail-safe needs the counter, so it is written only inside this branch. With the
        // defaults the loop ends with "intCount = intCount + 1", "If intCount >= 1000 Then Exit
        // Do" and "Loop".
        if (m_EnableFailSafe)
          m_Source.Add(String.Format("If {0} >= {1} Then Exit Do", m_VariableName, m_FailSafeThreshold));
      }
      m_Source.Add("Loop");
      return true;
    }

    public override BaseSnippetControl SnippetFrontend()
    {
      ScriptEditor.Controls.DoLoopFrontEnd fe = new ScriptEditor.Controls.DoLoopFrontEnd();
      fe.LoadSnippet(this);
      return fe;
    }
  }
}
