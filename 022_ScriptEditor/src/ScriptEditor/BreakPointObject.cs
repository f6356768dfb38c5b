using System.Runtime.InteropServices;

namespace ScriptEditor
{
  /// <summary>
  /// What the plug-in hands a script that asks the host for its object (Rhino.GetPlugInObject with the plug-in's
  /// id): the breakpoint calls of a debug run, each passed to the debug engine as a stop.
  /// </summary>
  [ComVisible(true)]
  public class BreakPointObject
  {
    public void BreakPoint(bool autoPoint, int line, object globalNames, object globals, object localNames, object locals, object parameterNames, object parameters, object memberNames, object members)
    {
      EditScriptPlugIn.ThePlugIn.DebugEngine.Stop(autoPoint, line, new[] { globalNames, globals, localNames, locals, parameterNames, parameters, memberNames, members });
    }
  }
}
