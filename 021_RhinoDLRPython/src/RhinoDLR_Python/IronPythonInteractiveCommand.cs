/*
 * Runs a hidden command that starts an interactive IronPython read-eval loop on the Rhino command
 * line. It prepares the shared host with a copy of the plug-in search paths and sends output to
 * the command line. It then runs a PythonCommandLine over an InteractiveConsole until the session
 * ends. Each input line is collected through the console's InputLog event, and exceptions are
 * printed rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using IronPython.Hosting;
using Microsoft.Scripting.Runtime;
using RhinoPython;

namespace RhinoDLR_Python
{
  [Guid("c2c63d65-16f0-4a19-a49e-c5536bd5fdaa"), CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class IronPythonInteractiveCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return "TestInteractivePython"; }
    }

    List<string> m_recorded_input;
    protected override Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Cleared on every run so the record covers only this session; RecordInput creates the list
      // on the first line, so it stays null if nothing is typed.
      m_recorded_input = null;

      // A copy is passed so the host gets its own list rather than the plug-in's collection.
      var paths = new List<string>(IronPythonPlugIn.thePlugIn.SearchPaths);
      Host.SetupScriptContext(doc, this, paths);
      Host.SetOutput(RhinoApp.Write);

      RhinoApp.WriteLine("[BEGIN Python Interactive]");
      RhinoApp.WriteLine("  - 'quit' or escape to exit");
      RhinoApp.WriteLine("  - 'options' for options dialog");
      PythonCommandLine commandLine = new PythonCommandLine();

      InteractiveConsole console = new InteractiveConsole();
      console.InputLog += this.RecordInput;

      var consoleOptions = new PythonConsoleOptions();
      
      try
      {
        // This call blocks until the interactive session ends.
        commandLine.Run(Host.Engine, console, consoleOptions);
      }
      catch (Exception ex)
      {
        RhinoApp.WriteLine("Exception occured");
        RhinoApp.WriteLine(ex.ToString());
      }
    

      // Reached whether the session ended normally or with a caught exception, and the command
      // always reports Success.
      RhinoApp.WriteLine("[END Python Interactive]");
      GC.Collect();
      return Result.Success;
    }

    private void RecordInput(string line)
    {
      if (m_recorded_input == null)
        m_recorded_input = new List<string>();
      m_recorded_input.Add(line);
    }
  }
}
