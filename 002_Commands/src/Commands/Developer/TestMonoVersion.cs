/*
 * Prints the Mono runtime build string on macOS and a notice on other platforms.
 */
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Input;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle( Style.ScriptRunner)]
  public class TestMonoVersion : Command
  {
    public override string EnglishName => "TestMonoVersion";

    /// <summary>
    /// The __Internal library name binds the entry point inside the host process, and it is only
    /// called when running on macOS.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "mono_get_runtime_build_info")] 
    public static extern string GetMonoVersion();
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        RhinoApp.WriteLine(GetMonoVersion());
      else
        RhinoApp.WriteLine("Not running on Mac");

      return Result.Success;
    }
  }
}
