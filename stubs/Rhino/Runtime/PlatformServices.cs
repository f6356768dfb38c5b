// Stand-in for the host's platform services (Rhino.Runtime.IPlatformServiceLocator and the service interfaces it
// hands out): the host asks the platform assembly's locator for each service. Only the members the host stand-in
// calls are declared.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public interface IPlatformServiceLocator
  {
    T GetService<T>() where T : class;
  }

  /// <summary>Where the platform keeps the settings (the host's settings files go to it when it supports that).</summary>
  public interface ISettingsService
  {
    bool SupportsPlist { get; }
    void SetValue(SettingValue settingValue, string value);
    void TryGetPlistValue(PersistentSettings persistentSettings, string key, Func<string, SettingValue> newSettingValue);
    void DeleteItem(PersistentSettings persistentSettings, string key);
    void DeleteChild(PersistentSettings persistentSettings, string key);
  }

  public interface IOperatingSystemInformation
  {
    string InstallationType { get; }
    string Edition { get; }
    string ProductName { get; }
    string Version { get; }
    string BuildNumber { get; }
  }
}

namespace Rhino.UI
{
  public interface IDialogService
  {
    bool ShowColorDialog(object parent, ref Rhino.Display.Color4f color, bool allowAlpha, Dialogs.OnColorChangedEvent colorCallback);
  }

  public interface IPanelsService
  {
    bool SupportedType(Type type, out string exceptionMessage);
  }

  /// <summary>Turns option and property pages into native page windows; nothing in the host stand-in shows pages.</summary>
  public interface IStackedDialogPageService
  {
  }
}
