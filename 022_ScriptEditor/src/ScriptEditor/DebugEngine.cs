namespace ScriptEditor
{
  /// <summary>
  /// The state a debug run starts from: whether the automatic per-line points stop the script, whether the engine
  /// takes breakpoint calls at all, and the variable values cached from the last stop.
  /// </summary>
  class DebugEngine
  {
    private readonly System.Collections.Generic.Dictionary<string, object> m_cache = new System.Collections.Generic.Dictionary<string, object>();

    public bool BreakOnAutoPoints { get; set; }

    public bool EngineEnabled { get; set; }

    public void ClearDebugCache()
    {
      m_cache.Clear();
    }
  }
}
