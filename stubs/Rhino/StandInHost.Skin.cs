// Stand-in only: the host's start with a skin. The splash is shown on a thread of its own (the skin's ShowSplash keeps
// it until the splash closes), then the host checks its licence, loads its plug-ins (telling the skin of each), ends
// its start (RhinoApp.Initialized), asks the skin to hide its splash and goes on once the splash's thread has ended.
// The host's about box is the skin's help screen.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    static Skin g_skin;
    static Thread g_splash;

    /// <summary>Creates the assembly's skin and shows its splash; returns the skin, or null when the assembly has none or a skin is already running.</summary>
    public static Skin StartSkin(Assembly assembly)
    {
      Start();
      var type = assembly.GetTypes().FirstOrDefault(t => typeof(Skin).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
      if (g_skin != null || type == null) return null;
      // The main window is made on the host's own thread, which runs what InvokeOnUiThread hands it.
      _ = RhinoWindows.RhinoWinApp.MainWindow;
      g_skin = (Skin)Activator.CreateInstance(type);
      var before = Application.OpenForms.Cast<Form>().ToList();
      var thread = g_splash = new Thread(g_skin.ShowSplash) { IsBackground = true, Name = "Splash" };
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      // The host goes on once the splash window is up (or ShowSplash has returned without one).
      for (var waited = 0; waited < 10000 && thread.IsAlive; waited += 15)
      {
        if (Application.OpenForms.Cast<Form>().Any(f => !before.Contains(f) && f.InvokeRequired)) break;
        Thread.Sleep(15);
      }
      return g_skin;
    }

    /// <summary>The host's licence check at start: with its licence client beside it, it asks for its own licence; then it tells the skin.</summary>
    public static void CheckLicense()
    {
      if (ZooClient != null)
        GetLicense();
      g_skin?.OnLicenseCheckCompleted();
    }

    /// <summary>The end of the host's start: the plug-ins are loaded, the host is initialized, the splash goes.</summary>
    public static void EndStart()
    {
      g_skin?.OnEndLoadAtStartPlugIns();
      RaiseInitialized();
      g_skin?.HideSplash();
      // Mono's X11 driver cannot run message loops on two threads at once (a scroll on one waits for an X event that
      // the other's loop may take, for good), so a window the splash still shows (a new user's usage-statistics
      // notice, which nobody answers here) closes with it.
      var closed = new System.Collections.Generic.HashSet<Form>();
      while (g_splash != null && !g_splash.Join(50))
        foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.InvokeRequired && f.Visible && closed.Add(f)).ToList())
          form.BeginInvoke(new Action(form.Close));
    }

    /// <summary>What the host's about box does with a skin: shows the skin's help screen. False without a skin.</summary>
    internal static bool ShowSkinHelp()
    {
      if (g_skin == null) return false;
      g_skin.ShowHelp();
      return true;
    }
  }
}
