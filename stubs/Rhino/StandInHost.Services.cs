// Stand-in only: how the host finds the services it takes from assemblies shipped beside it (the licence client,
// the accounts manager): the first exported, non-abstract implementer, made with its parameterless constructor.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    internal static T CreateFromAssemblyBeside<T>(string fileName) where T : class
    {
      var path = Path.Combine(Path.GetDirectoryName(typeof(StandInHost).Assembly.Location), fileName);
      if (!File.Exists(path))
        return null;
      var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == Path.GetFileNameWithoutExtension(fileName)) ?? Assembly.LoadFrom(path);
      var type = assembly.GetExportedTypes().FirstOrDefault(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t));
      return type == null ? null : (T)Activator.CreateInstance(type);
    }
  }
}
