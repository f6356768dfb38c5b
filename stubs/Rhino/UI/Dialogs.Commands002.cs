// Stand-in for more of the host's dialogs and panels (Rhino.UI.Dialogs.ShowAboutDialog, ShowListBox,
// RhinoUiSettingsPanel, Panels by type): the about box is the skin's help screen, or printed; a list box reads the
// typed item (its text, or its first word) from the command line; the settings panel shows the host's appearance
// settings.
using System;
using System.Collections;
using System.Linq;
using Eto.Forms;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.UI
{
  public static partial class Dialogs
  {
    /// <summary>The host's about box: the skin's help screen when a skin runs (unless a simple box is asked for), else its name, version and build, printed.</summary>
    public static void ShowAboutDialog(bool forceSimpleDialog)
    {
      if (!forceSimpleDialog && Rhino.Runtime.StandInHost.ShowSkinHelp())
        return;
      RhinoApp.WriteLine("Stand-in host {0} (build {1}){2}", RhinoApp.Version, RhinoApp.VersionControlRevision, forceSimpleDialog ? "" : " - plug-ins: " + string.Join(", ", Rhino.Runtime.StandInHost.PlugIns.Select(p => p.Name)));
    }

    /// <summary>The item typed (whole, or its first word); null when cancelled or when nothing matches.</summary>
    public static object ShowListBox(string title, string message, IList items) => ShowListBox(title, message, items, null);

    public static object ShowListBox(string title, string message, IList items, object selectedItem)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(message);
      if (gs.Get() != GetResult.String) return null;
      var typed = gs.StringResult();
      return items.Cast<object>().FirstOrDefault(i => string.Equals(i?.ToString(), typed, StringComparison.OrdinalIgnoreCase)) ??
             items.Cast<object>().FirstOrDefault(i => string.Equals(i?.ToString().Split(' ')[0], typed, StringComparison.OrdinalIgnoreCase));
    }
  }

  public static partial class Panels
  {
    public static void ClosePanel(Type panelType) => ClosePanel(panelType.GUID);
    public static bool OpenPanel(Type panelType, bool makeSelectedPanel) => OpenPanel(panelType.GUID, makeSelectedPanel);
    public static bool OpenPanel(Guid dockBarId, Type panelType, bool makeSelectedPanel) => OpenPanel(panelType.GUID, makeSelectedPanel);
  }

  /// <summary>The host's panel of its appearance settings.</summary>
  [System.Runtime.InteropServices.Guid("9E1F5B0A-3C27-4C55-8B0C-1A2C6E3D4F05")]
  public class RhinoUiSettingsPanel : Panel
  {
    public RhinoUiSettingsPanel()
    {
      var echo = new CheckBox { Text = "Echo prompts to the command history", Checked = ApplicationSettings.AppearanceSettings.EchoPromptsToHistoryWindow };
      echo.CheckedChanged += (s, e) => ApplicationSettings.AppearanceSettings.EchoPromptsToHistoryWindow = echo.Checked == true;
      Content = new TableLayout(echo, null);
    }
  }
}
