// Stand-in for the host application's static API (Rhino.RhinoApp): text goes to standard output, scripts run
// through the stand-in's command line (CommandLine.cs).
using System;
using System.IO;

namespace Rhino
{
  public static partial class RhinoApp
  {
    static RhinoApp()
    {
      Runtime.StandInHost.Start();
    }

    /// <summary>
    /// Stand-in only: where typed answers come from once a script runs out of words. The host example sets
    /// this to standard input; left null, a prompt with nothing left to read is cancelled.
    /// </summary>
    public static TextReader CommandLineInput { get; set; }

    public static void Write(string message) => Console.Write(message);
    public static void Write(string format, params object[] args) => Console.Write(format, args);
    public static void WriteLine() => Console.WriteLine();
    public static void WriteLine(string message) => Console.WriteLine(message);
    public static void WriteLine(string format, params object[] args) => Console.WriteLine(format, args);

    /// <summary>The main window's handle once the host has made its main window, else zero.</summary>
    public static IntPtr MainWindowHandle() => RhinoWindows.RhinoWinApp.MainWindowHandle;

    public static bool RunScript(string script, bool echo) => Runtime.CommandLine.RunScript(script, echo);
  }
}
