// Stand-in for the host's render registrations (Rhino.Render.FactoryBase, RenderContent.RegisterContent,
// CustomRenderMeshProvider.RegisterProviders): a plug-in hands over its assembly's render content classes and mesh
// providers; the stand-in host renders nothing, so it only counts the classes it was given.
using System;
using System.Linq;
using System.Reflection;
using Rhino.PlugIns;

namespace Rhino.Render
{
  public static class FactoryBase
  {
    public static void Register(PlugIn plugin) { }
  }

  public abstract partial class RenderContent
  {
    /// <summary>The number of concrete render content classes in the plug-in's assembly.</summary>
    public static Type[] RegisterContent(PlugIn plugin) =>
      plugin.Assembly.GetTypes().Where(t => typeof(RenderContent).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
  }

  public abstract class CustomRenderMeshProvider
  {
    public static Guid[] RegisterProviders(Assembly assembly, Guid pluginId) =>
      assembly.GetTypes().Where(t => typeof(CustomRenderMeshProvider).IsAssignableFrom(t) && !t.IsAbstract).Select(t => t.GUID).ToArray();
  }
}
