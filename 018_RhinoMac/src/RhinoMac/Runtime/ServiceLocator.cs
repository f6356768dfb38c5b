/*
 * Resolves platform services by the type requested. A new instance is created on each call, and
 * the zoo client is loaded by reflection from an assembly beside this one.
 */
using System;
using Rhino.Runtime;
using RhinoMac.Localization;
using System.Reflection;
using RhinoMac.Controls;
using Rhino;
using System.IO;

namespace RhinoMac.Runtime
{
  public class ServiceLocator : IPlatformServiceLocator
  {
    public T GetService<T>() where T : class
    {
      Type type = typeof(T);

      // The checks run in order and the first match wins. A check matches when T is the class
      // itself or any of its bases or interfaces, so T = object already returns a
      // LocalizationUtils.
      if (type.IsAssignableFrom(typeof(LocalizationUtils)))
      {
        return new LocalizationUtils() as T;
      }

      if (type.IsAssignableFrom(typeof(DialogServices)))
      {
        return new DialogServices() as T;
      }

      if (type.IsAssignableFrom(typeof(PanelsServices)))
      {
        return new PanelsServices() as T;
      }

      if (type.IsAssignableFrom(typeof(StackedDialogPageService)))
      {
        return new StackedDialogPageService() as T;
      }

      if (type.IsAssignableFrom(typeof(IZooClientUtilities)))
      {
        return GetZooClientInterface() as T;
      }

      if (type.IsAssignableFrom(typeof(ISettingsService)))
      {
        return new SettingsService() as T;
      }

      if (type.IsAssignableFrom(typeof(MacOperatingSystemInformation)))
      {
        return new MacOperatingSystemInformation() as T;
      }

      // Any unrecognized type yields null.
      return default(T);
    }

    static Rhino.Runtime.IZooClientUtilities GetZooClientInterface()
    {
      Type zcType = typeof(IZooClientUtilities);

      string asmLocPath = typeof(ServiceLocator).Assembly.Location;
      // ZooClient.dll is expected in the same directory as this assembly.
      string asmLoadPath = Path.Combine(Path.GetDirectoryName(asmLocPath), "ZooClient.dll");
      Assembly zcAsm = Assembly.LoadFrom(asmLoadPath);
      Type[] types = zcAsm.GetExportedTypes();

      foreach (Type type in types)
      {
        // The first exported non-abstract type that implements the interface is created with its
        // parameterless constructor. If none is found, the method returns null.
        if (!type.IsAbstract && zcType.IsAssignableFrom(type))
        {
          Rhino.Runtime.IZooClientUtilities theZCU = Activator.CreateInstance(type) as Rhino.Runtime.IZooClientUtilities;
          return theZCU;
        }
      }

      return null;
    }
  }
}
