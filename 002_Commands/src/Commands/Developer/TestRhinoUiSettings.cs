/*
 * Registers a settings panel as a system panel and opens it. The command stores a flag in its
 * persistent settings once registration happens, so the constructor registers the panel again in
 * later sessions without the command being run. The static Instance lets other panels register it
 * when needed.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestRhinoUiSettings : Command
  {
    /// <summary>
    /// Guards against registering twice in the same session; the persisted flag only decides
    /// whether the constructor registers at startup.
    /// </summary>
    bool m_panel_registered;
    
    public TestRhinoUiSettings()
    {
      Instance = this;
      
      if (PanelPrviouslyRegistered)
        RegisterPanel();
    }

    internal static TestRhinoUiSettings Instance { get; private set; }

    bool PanelPrviouslyRegistered
    {
      get => Settings.GetBool("PanelPrviouslyRegistered", false);
      set => Settings.SetBool("PanelPrviouslyRegistered", value);
    }

    public override string EnglishName => "TestRhinoUiSettings";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RegisterPanel();
      Panels.OpenPanel(typeof(RhinoUiSettingsPanel).GUID);

      return Result.Success;
    }

    internal void RegisterPanel()
    {
      if (m_panel_registered)
        return;

      Panels.RegisterPanel(PlugIn, typeof(RhinoUiSettingsPanel), Localization.LocalizeString("Rhino UI Settings", 1292), CommandsPlugIn.GetIcon("ico_gear_hot.ico"), PanelType.System);
      PanelPrviouslyRegistered = m_panel_registered = true;
    }
  }
}
