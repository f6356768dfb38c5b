using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace ScriptEditor.Commands
{
  /// <summary>
  /// Opens the script editor. Scripted (-EditScript) it asks for a script file to open in it; Enter opens none.
  /// </summary>
  [Guid("5B1E7C0A-4E0B-4A7E-9C43-2E7E8C4A2F11")]
  public class CmdEditScript : Command
  {
    public override string EnglishName { get { return "EditScript"; } }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string path = null;
      if (mode == RunMode.Scripted)
      {
        GetString gs = new GetString();
        gs.SetCommandPrompt("Script file to open");
        gs.AcceptNothing(true);
        if (gs.Get() == GetResult.Cancel) return Result.Cancel;
        path = gs.StringResult();
      }

      EditScriptPlugIn.ThePlugIn.ShowEditor();
      if (string.IsNullOrEmpty(path)) return Result.Success;
      return Model.Documents.OpenDocument(path) != null ? Result.Success : Result.Failure;
    }
  }
}
