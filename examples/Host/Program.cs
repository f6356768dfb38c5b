// The host example: does the host's part and no more. It loads the plug-in assemblies named on the command line, or
// else every plug-in assembly beside it, then hands each line typed on standard input to RhinoApp.RunScript.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Runtime;

static class Program
{
  static int Main(string[] args)
  {
    var dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
    var paths = args.Length > 0 ? args : Directory.GetFiles(dir, "*.dll");
    foreach (var path in paths)
    {
      Assembly assembly;
      try
      {
        assembly = Assembly.LoadFrom(Path.GetFullPath(path));
        if (!assembly.GetReferencedAssemblies().Any(a => a.Name == "Rhino"))
          continue;
      }
      catch (BadImageFormatException)
      {
        continue;
      }
      var plugin = StandInHost.LoadPlugIn(assembly);
      if (plugin != null)
        RhinoApp.WriteLine("Loaded {0}", plugin.Name);
    }
    RhinoApp.CommandLineInput = new MessageLoopReader(Console.In);
    string line;
    while ((line = RhinoApp.CommandLineInput.ReadLine()) != null)
      RhinoApp.RunScript(line, true);
    return 0;
  }
}
