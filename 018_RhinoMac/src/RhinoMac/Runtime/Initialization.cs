/*
 * Sets up the managed side of the Mac application once. It initializes RhinoCommon and the UI
 * runtime, creates the Eto Mac platform, applies its styles, attaches an Eto application and
 * installs the Mac platform service. It also hooks handlers for managed exceptions that reach
 * native code and for document close. A fatal marshaled exception is written to the crash report
 * along with the loaded assemblies, grouped by directory. Reported exceptions can go to Raygun,
 * capped at 100, unless user defaults turn usage statistics off.
 */
using AppKit;
using Eto;
using Foundation;
using Mindscape.Raygun4Net;
using ObjCRuntime;
using RhinoMac.Controls;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Runtime;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace RhinoMac.Runtime
{
  public static class Initialization
  {
    #region start
    /// <summary>
    /// Makes Start idempotent. It is set before any step runs, so if a later step throws, further
    /// calls still return at once and do not retry.
    /// </summary>
    static bool g_runtime_initialized;
    /// <summary>
    /// Counts the reports that got past the opt-out check. It is incremented before the cap test,
    /// so it keeps rising past 100.
    /// </summary>
    static int g_exceptions_reported;
    /// <summary>
    /// Created lazily on the first report and reused for all later ones.
    /// </summary>
    static RaygunClient g_raygun_client;

    public static void Start()
    {
      if (g_runtime_initialized)
        return;
      g_runtime_initialized = true;

      HostUtils.DebugString("Attempt to initialize MonoMac");
      HostUtils.InitializeRhinoCommon();
      Rhino.UI.Runtime.Initialization.Initialize();
      Eto.Mac.Platform etoPlatform = new Eto.Mac.Platform();
      EtoStyles.Apply(etoPlatform);
      Rhino.UI.Runtime.EtoStyles.Apply(etoPlatform);
      AsyncDebug.Register(etoPlatform);
      new Eto.Forms.Application(etoPlatform).Attach();
      ContentUICreator.SetCppHooks();

      // A single instance goes to both providers, so the two see the same service object.
      var service = new MacPlatformService();
      PlatformServiceProvider.Service = service;
      PlatformServiceProviderExtension.Service = service;

      // Runs when a managed exception would cross into Objective-C code.
      ObjCRuntime.Runtime.MarshalManagedException += Runtime_MarshalManagedException;
      RhinoDoc.CloseDocument += OnCloseDocument;
    }

    static void OnCloseDocument(object sender, DocumentEventArgs e)
    {
      // Async since this event is fired before document actually closes

      GC.Collect();
      // Collects once now, then again one second later from the UI queue, so the second pass comes
      // after the close has finished.
      GC.WaitForPendingFinalizers();
      Eto.Forms.Application.Instance.AsyncInvoke(() =>
      {
        Thread.Sleep(1000);
        GC.Collect();
        GC.WaitForPendingFinalizers();
      });
    }

    static void Runtime_MarshalManagedException(object sender, MarshalManagedExceptionEventArgs args)
    {
      // The exception text always comes first; the assembly list is added only when it is
      // non-empty.
      var text = new StringBuilder(string.Format("[ERROR] FATAL UNHANDLED EXCEPTION: {0}\n[END ERROR]", args.Exception));
      var assemblies = GetLoadedAssemblies();
      if (!string.IsNullOrEmpty(assemblies))
        text.Append("\n\n[LOADED ASSEMBLIES]\n" + assemblies + "\n[END LOADED ASSEMBLIES]");
      Eto.Mac.CrashReporter.Write(text.ToString());
      // Abort ends the process once the crash report has been written.
      args.ExceptionMode = MarshalManagedExceptionMode.Abort;
    }

    static string GetStackTrace()
    {
      // Skipping two frames drops this method's frame and its caller's, so the trace starts one
      // level higher. It returns null when no frames remain.
      var trace = new StackTrace(2);
      if (trace.FrameCount == 0)
        return null;
      return trace.ToString();
    }

    static string GetLoadedAssemblies()
    {
      var text = new StringBuilder();
      try
      {
        string bundlePath = NSBundle.MainBundle.BundlePath;
        // Assemblies under the bundled Mono framework get a null path and are left out of the
        // listing.
        string monoPath = Path.Combine(bundlePath, "Contents/Frameworks/RhCore.framework/Versions", "Current", "Frameworks", "Mono64Rhino.framework/");
        string resourcesPath = Path.Combine(bundlePath, "Contents/Frameworks/RhCore.framework/Versions", "Current", "Resources/");
        // A location under the "A" resources folder is rewritten to the "Current" one, so both are
        // grouped together. For example, .../Versions/A/Resources/Foo.dll becomes
        // .../Versions/Current/Resources/Foo.dll, with path resourcesPath and name "Foo.dll".
        string resourcesAPath = Path.Combine(bundlePath, "Contents/Frameworks/RhCore.framework/Versions", "A", "Resources/");
        var infos = AppDomain.CurrentDomain.GetAssemblies().Select(assembly =>
        {
          // Dynamic assemblies have no file location, so Location is not read for them.
          string loc = assembly.IsDynamic ? null : assembly.Location;
          string path;
          string name;
          if (loc != null)
          {
            if (loc.StartsWith(monoPath))
            {
              path = null;
              name = null;
            }
            else
            {
              if (loc.StartsWith(resourcesAPath))
                loc = resourcesPath + loc.Substring(resourcesAPath.Length);
              if (loc.StartsWith(resourcesPath))
                path = resourcesPath;
              else if (loc.StartsWith(bundlePath))
                path = bundlePath;
              else
                path = Path.GetDirectoryName(loc) + Path.DirectorySeparatorChar;
              if (loc.StartsWith(path))
                name = loc.Substring(path.Length);
              else
                name = loc;
            }
          }
          else
          {
            // Dynamic assemblies are grouped under this pseudo-heading and listed by full name.
            path = "dynamic/unknown";
            name = assembly.FullName;
          }
          return new AssemblyInfo { Assembly = assembly, Path = path, Name = name };
        });
        var groups = infos.GroupBy(r => r.Path);
        // Each group prints its heading and then tab-indented names, with a blank line between
        // groups. The null-keyed group is skipped.
        foreach (var group in groups.Where(r => r.Key != null))
        {
          if (text.Length > 0)
            text.AppendLine();
          text.AppendLine(group.Key);
          foreach (var info in group)
          {
            text.Append("\t");
            text.AppendLine(info.Name);
          }
        }
      } catch (Exception ex)
      {
        // A failure is written into the returned text instead of being thrown, because this runs
        // inside the fatal-exception handler.
        text.Append("Error listing loaded assemblies: ");
        text.Append(ex.ToString());
      }
      return text.ToString();
    }
    #endregion

    #region report exceptions
    /// <summary>
    /// Path is the grouping key, and a null Path hides the entry.
    /// </summary>
    struct AssemblyInfo
    {
      public System.Reflection.Assembly Assembly;
      public string Name;
      public string Path;
    }

    static void ExceptionReporter(string source, Exception ex)
    {
      // Raygun doesn't tell the user anything about the reporting process when MRUsageStatisticsDisabled is true
      if (NSUserDefaults.StandardUserDefaults.BoolForKey("MRUsageStatisticsDisabled"))
        return;

      g_exceptions_reported++;
      // At most 100 reports are sent per process; the rest are dropped silently.
      if (g_exceptions_reported > 100)
        return;

      try
      {
        if (null == g_raygun_client)
        {
          // The user id is attached only when its string form is non-blank.
          g_raygun_client = new RaygunClient("YOUR_RAYGUN_API_KEY");
          g_raygun_client.ApplicationVersion = Rhino.RhinoApp.Version.ToString();
          System.Guid userInfo = Rhino.Runtime.Analytics.UserId;
          string userInfoString = userInfo.ToString();
          if (!String.IsNullOrWhiteSpace(userInfoString))
            g_raygun_client.User = userInfoString;
        }
        // Errors from creating the client or sending the report are written to debug output
        // instead of propagating.
        g_raygun_client.SendInBackground(ex);
      } catch (Exception reporter_exception)
      {
        Rhino.Runtime.HostUtils.DebugString(reporter_exception.ToString());
      }
    }
    #endregion
  }
}
