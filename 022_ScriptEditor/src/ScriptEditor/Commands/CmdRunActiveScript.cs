using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using ScriptEditor.Controls;

namespace ScriptEditor.Commands
{
  /// <summary>
  /// Runs the editor's active script.
  /// </summary>
  [Guid("0C7D4A6E-2B9F-4F3C-8E51-6A1D3B9E7C22")]
  public class CmdRunActiveScript : Command
  {
    public override string EnglishName { get { return "RunActiveScript"; } }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (FileServer.ScriptServer == null || Model.Documents.ActiveDocument == null)
      {
        RhinoApp.WriteLine("No active script. Open one with EditScript.");
        return Result.Nothing;
      }
      return FileServer.ScriptServer.RunScript() ? Result.Success : Result.Failure;
    }
  }
}
