/*
 * Builds two nested VBScript For loops over one array from its public fields, which a
 * NestedArrayFrontEnd panel loads and edits.
 */
using System;

namespace Syntax.Snippets
{
  /// <summary>
  /// Two nested loops over one array that visit pairs of its items: each pair once, or (complete comparison) every
  /// ordered pair, optionally without an item paired with itself.
  /// </summary>
  class NestedArrayLoopSnippet : AbstractRhinoSnippet
  {
    public bool m_FullIteration;
    public bool m_PreventSimilar = true;
    public string m_ArrayName = "arrValues";
    public string m_IterationVariableA = "i";
    public string m_IterationVariableB = "j";

    public override string Category { get { return "Flow"; } }

    public override string Description { get { return "Nested loops comparing the items of an array"; } }

    public override string Name { get { return "Nested array loop"; } }

    public override bool RefactorSnippetSource()
    {
      string a = m_IterationVariableA, b = m_IterationVariableB, arr = m_ArrayName;
      // The If guard matters only with full iteration, since the a + 1 start already keeps the two
      // indexes apart.
      bool prevent = m_FullIteration && m_PreventSimilar;

      m_Source.Clear();
      m_Source.Add(String.Format("For {0} = 0 To UBound({1})", a, arr));
      // Without full iteration the inner loop starts at a + 1, so each unordered pair comes once;
      // for UBound 2 that is (0,1), (0,2), (1,2). With it, the inner loop starts at 0 and visits
      // all nine ordered pairs.
      m_Source.Add(String.Format("For {0} = {1} To UBound({2})", b, m_FullIteration ? "0" : a + " + 1", arr));
      if (prevent)
        m_Source.Add(String.Format("If {0} <> {1} Then", a, b));
      m_Source.Add(String.Format("'<Compare {0}({1}) with {0}({2})>", arr, a, b));
      if (prevent)
        m_Source.Add("End If");
      m_Source.Add("Next");
      m_Source.Add("Next");
      return true;
    }

    public override BaseSnippetControl SnippetFrontend()
    {
      ScriptEditor.Controls.NestedArrayFrontEnd fe = new ScriptEditor.Controls.NestedArrayFrontEnd();
      fe.LoadSnippet(this);
      return fe;
    }
  }
}
