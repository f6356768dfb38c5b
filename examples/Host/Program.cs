// The host example: does the host's part and no more. It loads the plug-in assemblies named on the command line, or
// else every plug-in assembly beside it, and the component libraries among them (ComponentHost.cs), with the splash of
// a skin among them shown meanwhile, then hands each line typed on standard input to RhinoApp.RunScript and prints the
// ids of the objects the line added; at the end of the input it exits as the host does (RhinoApp.Exit).
using System;
using System.Collections.Generic;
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
    var assemblies = new List<Assembly>();
    foreach (var path in paths)
    {
      try
      {
        var assembly = Assembly.LoadFrom(Path.GetFullPath(path));
        if (assembly.GetReferencedAssemblies().Any(a => a.Name == "Rhino"))
          assemblies.Add(assembly);
      }
      catch (BadImageFormatException)
      {
      }
    }
    // A skin among them shows its splash while the host starts: the licence check, each plug-in loaded, the end.
    foreach (var assembly in assemblies)
      if (StandInHost.StartSkin(assembly) != null)
        break;
    StandInHost.CheckLicense();
    StandInHost.LoadPlugIn(typeof(Program).Assembly);
    foreach (var assembly in assemblies)
    {
      var plugin = StandInHost.LoadPlugIn(assembly);
      if (plugin != null)
        RhinoApp.WriteLine("Loaded {0}", plugin.Name);
      var library = ComponentHostPlugIn.LoadLibrary(assembly);
      if (library != null)
        RhinoApp.WriteLine("Loaded component library {0}", library);
    }
    StandInHost.EndStart();
    RhinoApp.CommandLineInput = new MessageLoopReader(Console.In);
    string line;
    while ((line = RhinoApp.CommandLineInput.ReadLine()) != null)
    {
      // The ids of the objects a line adds are printed, so later lines can pick them (or their parts) by id.
      var before = new HashSet<Guid>(RhinoDoc.ActiveDoc.Objects.Select(o => o.Id));
      RhinoApp.RunScript(line, true);
      foreach (var obj in RhinoDoc.ActiveDoc.Objects.Where(o => !before.Contains(o.Id)))
        RhinoApp.WriteLine("Added <{0}> {1}", obj.Id, obj.ObjectType);
    }
    RhinoApp.Exit();
    return 0;
  }
}
