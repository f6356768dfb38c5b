using System;
using System.Collections.ObjectModel;
using System.Linq;
using Rhino;
using Rhino.Runtime;

namespace Commands.ViewModels
{
  /// <summary>
  /// The "Advanced" options: every setting the loaded plug-ins keep, by its full name, with a
  /// search filter. An edited value is written to its setting at once.
  /// </summary>
  class EditOptionsViewModel : Rhino.UI.ViewModel
  {
    string m_filter = "";

    public class SettingItem : Rhino.UI.ViewModel
    {
      string m_value;

      internal SettingItem(PersistentSettings settings, string path, string key, string value)
      {
        Settings = settings;
        Name = path + key;
        Key = key;
        m_value = value;
      }

      internal PersistentSettings Settings { get; }
      internal string Key { get; }
      public string Name { get; }

      public string Value
      {
        get { return m_value; }
        set
        {
          if (SetProperty(value, ref m_value))
            Settings.SetString(Key, m_value);
        }
      }
    }

    public ObservableCollection<SettingItem> Settings { get; } = new ObservableCollection<SettingItem>();

    public ObservableCollection<SettingItem> FilteredSettings { get; } = new ObservableCollection<SettingItem>();

    public string Filter
    {
      get { return m_filter; }
      set
      {
        if (SetProperty(value ?? "", ref m_filter))
          ApplyFilter();
      }
    }

    /// <summary>
    /// Rereads the settings each time the page becomes active; always allows the activation.
    /// </summary>
    public bool OnActivate(bool active)
    {
      if (active)
        Reload();
      return true;
    }

    void Reload()
    {
      Settings.Clear();
      foreach (var plugin in StandInHost.PlugIns)
        Add(plugin.Settings, plugin.Name + ".");
      ApplyFilter();
    }

    void Add(PersistentSettings settings, string path)
    {
      foreach (var kv in settings.Settings.OrderBy(kv => kv.Key))
        Settings.Add(new SettingItem(settings, path, kv.Key, kv.Value.ValueString));
      foreach (var child in settings.Children.OrderBy(kv => kv.Key))
        Add(child.Value, path + child.Key + ".");
    }

    void ApplyFilter()
    {
      FilteredSettings.Clear();
      foreach (var item in Settings.Where(s => s.Name.IndexOf(m_filter, StringComparison.OrdinalIgnoreCase) >= 0))
        FilteredSettings.Add(item);
    }
  }
}
