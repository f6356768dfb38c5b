using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// The "Plug-ins" page of the options: the plug-in manager panel.
  /// </summary>
  class PluginManagerPage : OptionsDialogPage
  {
    PluginManagerPanel m_panel;

    public PluginManagerPage() : base(Localization.LocalizeString("Plug-ins", 1314))
    {
    }

    public override object PageControl => m_panel ?? (m_panel = new PluginManagerPanel());

    public override System.Drawing.Image PageImage => CommandsPlugIn.GetImage("plugins.png");

    public override void OnHelp()
    {
      RhinoHelp.Show("options/plug-ins.htm");
    }
  }

  /// <summary>
  /// One row of the plug-in manager: a plug-in as the host reports it.
  /// </summary>
  public class PluginInformation : Rhino.UI.ViewModel
  {
    bool m_enabled;
    string m_loaded_string;
    Image m_icon_image;

    public Guid Id { get; set; }
    public string Name { get; set; }
    public PlugInType Type { get; set; }
    public bool Loaded { get; set; }
    public PlugInInfo Info { get; set; }
    public List<string> Commands { get; set; } = new List<string>();
    public Image IconTypeImage { get; set; }

    public string LoadedString
    {
      get { return m_loaded_string; }
      set { SetProperty(value, ref m_loaded_string); }
    }

    public bool Enabled
    {
      get { return m_enabled; }
      set { SetProperty(value, ref m_enabled); }
    }

    public Image IconImage
    {
      get { return m_icon_image; }
      set { SetProperty(value, ref m_icon_image); }
    }

    /// <summary>Takes the state of a freshly read row of the same plug-in.</summary>
    public void Update(PluginInformation other)
    {
      if (other == null)
        return;
      Info = other.Info;
      Commands = other.Commands;
      Loaded = other.Loaded;
      LoadedString = other.LoadedString;
      Enabled = other.Enabled;
      IconImage = other.IconImage;
    }
  }

  /// <summary>
  /// Details of the plug-in in the data context: name, version, organization, description, file
  /// and command count.
  /// </summary>
  class PluginInfoPanel : Panel
  {
    /// <summary>The plug-in shown; null shows nothing.</summary>
    public PluginInformation PluginInfo
    {
      get { return DataContext as PluginInformation; }
      set { DataContext = value; }
    }

    /// <summary>The search text whose matching commands the panel points out.</summary>
    public string SelectedCommand { get; private set; }

    public void Refresh() => UpdateBindings(BindingUpdateMode.Destination);

    public void SelectCommand(string text) => SelectedCommand = text;

    /// <summary>The plug-in's details and commands in a dialog of their own.</summary>
    public void ShowPluginPropertiesDialog()
    {
      if (PluginInfo == null)
        return;
      var commands = new TextArea { ReadOnly = true, Text = string.Join(Environment.NewLine, PluginInfo.Commands), Height = 150 };
      var dialog = new Dialog { Title = PluginInfo.Name, Content = new TableLayout(new PluginInfoPanel { PluginInfo = PluginInfo }, commands) };
      dialog.ShowModal(this);
    }

    public PluginInfoPanel()
    {
      var layout = new TableLayout { Padding = new Padding(4), Spacing = new Size(6, 4) };
      AddRow(layout, Localization.LocalizeString("Name:", 1322), (PluginInformation p) => p.Name);
      AddRow(layout, Localization.LocalizeString("Version:", 1323), (PluginInformation p) => p.Info == null ? "" : p.Info.Version);
      AddRow(layout, Localization.LocalizeString("Organization:", 1325), (PluginInformation p) => p.Info == null ? "" : p.Info.Organization);
      AddRow(layout, Localization.LocalizeString("Description:", 1326), (PluginInformation p) => p.Info == null ? "" : p.Info.Description);
      AddRow(layout, Localization.LocalizeString("File name:", 1327), (PluginInformation p) => p.Info == null ? "" : p.Info.FileName);
      AddRow(layout, Localization.LocalizeString("Commands:", 1328), (PluginInformation p) => p.Commands.Count.ToString());
      layout.Rows.Add(null);
      Content = layout;
    }

    static void AddRow(TableLayout layout, string caption, Func<PluginInformation, string> text)
    {
      var value = new Label();
      value.TextBinding.BindDataContext(Binding.Delegate(text));
      layout.Rows.Add(new TableRow(new Label { Text = caption }, new TableCell(value, true)));
    }
  }
}
