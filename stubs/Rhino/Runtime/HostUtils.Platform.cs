// Stand-in for the host's platform start and services (Rhino.Runtime.HostUtils): acting as the Mac host, the host
// loads the Mac platform assembly beside it, runs its start and asks its service locator for every platform service;
// otherwise it has no platform services and callers take their fallbacks.
using System;
using System.IO;
using System.Reflection;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    static IPlatformServiceLocator g_locator;

    /// <summary>The platform's service of type T, or null.</summary>
    public static T GetPlatformService<T>() where T : class =>
      StandInHost.ActAsMac ? (g_locator ?? (g_locator = StandInHost.CreateFromAssemblyBeside<IPlatformServiceLocator>("RhinoMac.dll"))).GetService<T>() : null;

    /// <summary>The Mac host's start: the platform assembly's initialization sets up Eto and the platform services.</summary>
    internal static void StartMacPlatform() =>
      Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(HostUtils).Assembly.Location), "RhinoMac.dll"))
        .GetType("RhinoMac.Runtime.Initialization", true).GetMethod("Start").Invoke(null, null);

    /// <summary>Called by the platform's start; the stand-in host is started already.</summary>
    public static void InitializeRhinoCommon() => StandInHost.Start();

    public static void DebugString(string msg) => System.Diagnostics.Debug.WriteLine(msg);
    public static void ExceptionReport(Exception ex) => Console.Error.WriteLine(ex);

    public static string OperatingSystemInstallationType => GetPlatformService<IOperatingSystemInformation>()?.InstallationType;
    public static string OperatingSystemEdition => GetPlatformService<IOperatingSystemInformation>()?.Edition;
    public static string OperatingSystemProductName => GetPlatformService<IOperatingSystemInformation>()?.ProductName;
    public static string OperatingSystemVersion => GetPlatformService<IOperatingSystemInformation>()?.Version;
    public static string OperatingSystemBuildNumber => GetPlatformService<IOperatingSystemInformation>()?.BuildNumber;
  }

  public static partial class StandInHost
  {
    /// <summary>
    /// Stand-in only: act as the Mac host (set before the host starts, or STANDIN_HOST_PLATFORM=mac): the host runs the
    /// Mac platform's start instead of the plain Eto platform and takes its platform services from the Mac locator.
    /// </summary>
    public static bool ActAsMac { get; set; } =
      string.Equals(Environment.GetEnvironmentVariable("STANDIN_HOST_PLATFORM"), "mac", StringComparison.OrdinalIgnoreCase);
  }

  public static partial class Analytics
  {
    /// <summary>The stand-in host has no usage-statistics user.</summary>
    public static Guid UserId => Guid.Empty;
  }

  public static partial class Interop
  {
    static readonly System.Collections.Generic.Dictionary<IntPtr, object> g_controllers = new System.Collections.Generic.Dictionary<IntPtr, object>();

    public static void RegisterRhinoWindowController(IntPtr controller, object viewModel) => g_controllers[controller] = viewModel;
    public static void RegisterRhinoViewController(IntPtr controller, object view) => g_controllers[controller] = view;
  }
}
