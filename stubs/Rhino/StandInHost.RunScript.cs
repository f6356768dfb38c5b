// Stand-in for the host's RunScript command: "-_RunScript ( text )" hands the text in the parentheses to the host's
// VBScript engine (RhinoWindows.Runtime.HostUtils, a stand-in that runs nothing).
using Rhino.Commands;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    class RunScriptCommand : Command
    {
      public override string EnglishName => "RunScript";
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        var script = GetText("Script to run");
        if (script == null) return Result.Cancel;
        if (script.StartsWith("(") && script.EndsWith(")")) script = script.Substring(1, script.Length - 2).Trim();
        return RhinoWindows.Runtime.HostUtils.RunRhinoScript(script) ? Result.Success : Result.Failure;
      }
    }
  }
}
