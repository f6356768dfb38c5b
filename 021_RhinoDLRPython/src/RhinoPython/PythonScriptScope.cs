using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace RhinoPython
{
  /// <summary>
  /// A "__main__" module that scripts run in, one after the other, on the shared engine; its names live on between
  /// runs until the engine is reset. Each run uses this scope's search paths, output and document.
  /// </summary>
  class PythonScriptScope
  {
    ScriptEngine m_engine;
    ScriptScope m_scope;
    List<string> m_search_paths = new List<string>();
    Rhino.RhinoDoc m_doc;

    public Action<string> Output { get; set; }

    public void SetSearchPaths(IEnumerable<string> paths)
    {
      m_search_paths = new List<string>(paths);
    }

    public void SetupScriptContext(Rhino.RhinoDoc doc)
    {
      m_doc = doc;
    }

    public void ExecuteFile(string path)
    {
      Execute(Host.Engine.CreateScriptSourceFromFile(path, Encoding.UTF8, SourceCodeKind.Statements), path);
    }

    public void ExecuteScript(string code)
    {
      Execute(Host.Engine.CreateScriptSourceFromString(code, SourceCodeKind.Statements), null);
    }

    void Execute(ScriptSource source, string path)
    {
      var engine = Host.Engine;
      if (m_scope == null || m_engine != engine)
      {
        m_engine = engine;
        m_scope = engine.CreateScope();
        m_scope.SetVariable("__name__", "__main__");
      }
      if (path != null)
        m_scope.SetVariable("__file__", path);
      engine.SetSearchPaths(m_search_paths);
      Host.SetOutput(Output);
      Host.SetupScriptContext(m_doc ?? Rhino.RhinoDoc.ActiveDoc, null);
      source.Execute(m_scope);
    }

    /// <summary>
    /// The Python frames an exception passed through, most recent last, one line each:
    /// <c>line 3, in name, "path"</c>; a syntax error gives its own line and file.
    /// </summary>
    public static string GetStackTrace(Exception ex)
    {
      var sb = new StringBuilder();
      var syntax = ex as SyntaxErrorException;
      if (syntax != null)
        sb.AppendLine(string.Format("  line {0}, \"{1}\"", syntax.Line, syntax.SourcePath));
      var frames = Host.Engine.GetService<ExceptionOperations>().GetStackFrames(ex);
      foreach (var frame in frames.Reverse())
        sb.AppendLine(string.Format("  line {0}, in {1}, \"{2}\"", frame.GetFileLineNumber(), frame.GetMethodName(), frame.GetFileName()));
      return sb.Length == 0 ? "" : "Traceback:\n" + sb;
    }
  }
}
