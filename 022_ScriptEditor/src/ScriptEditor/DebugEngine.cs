using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ScriptEditor.Controls;

namespace ScriptEditor
{
  /// <summary>
  /// The state a debug run starts from: whether the automatic per-line points stop the script, whether the engine
  /// takes breakpoint calls at all, and the variable values cached from the last stop.
  /// </summary>
  class DebugEngine
  {
    private readonly System.Collections.Generic.Dictionary<string, object> m_cache = new System.Collections.Generic.Dictionary<string, object>();
    private DebugVariableList.DebuggingContinuationFlag? m_continuation;

    public bool BreakOnAutoPoints { get; set; }

    public bool EngineEnabled { get; set; }

    public void ClearDebugCache()
    {
      m_cache.Clear();
    }

    /// <summary>
    /// A breakpoint call of the running script, with the names and values (arrays, or Null for none) of its globals,
    /// locals, parameters and members in turn. While the engine is enabled a user breakpoint stops, and an automatic
    /// point while BreakOnAutoPoints: the editor shows the values and marks the line, and the script waits there
    /// until the variable list tells how to go on.
    /// </summary>
    public void Stop(bool autoPoint, int line, object[] variables)
    {
      if (!EngineEnabled || (autoPoint && !BreakOnAutoPoints)) return;

      DebugVariableList list = EditScriptPlugIn.ThePlugIn.MainForm.ShowDebugStop(line);
      List<string>[] names = new List<string>[4];
      List<object>[] values = new List<object>[4];
      for (int i = 0; i < 4; i++)
      {
        names[i] = Items(variables[2 * i]).ConvertAll(Convert.ToString);
        values[i] = Items(variables[2 * i + 1]);
        for (int j = 0; j < names[i].Count; j++)
          m_cache[names[i][j]] = values[i][j];
      }
      list.RegisterGlobals(names[0], values[0]);
      list.RegisterLocals(names[1], values[1]);
      list.RegisterParameters(names[2], values[2]);
      list.RegisterMembers(names[3], values[3]);

      m_continuation = null;
      list.ContinueDebugging += ContinueDebuggingEvent;
      while (m_continuation == null)
      {
        Application.DoEvents();
        Thread.Sleep(10);
      }
      list.ContinueDebugging -= ContinueDebuggingEvent;
      list.Visible = false;

      // Step into: stop at the next automatic point; run: at the next breakpoint; run to end: nowhere.
      BreakOnAutoPoints = m_continuation == DebugVariableList.DebuggingContinuationFlag.StepToNextStatement;
      EngineEnabled = m_continuation != DebugVariableList.DebuggingContinuationFlag.RunToEndOfScript;
    }

    private static List<object> Items(object array)
    {
      return new List<object>(array as object[] ?? new object[0]);
    }

    private void ContinueDebuggingEvent(DebugVariableList.DebuggingContinuationFlag DebugMode)
    {
      m_continuation = DebugMode;
    }
  }
}
