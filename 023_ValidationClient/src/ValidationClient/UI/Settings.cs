/*
 * Stores string settings as named values under one per-user registry key. Saving creates the key
 * if needed, while reads and deletes swallow any failure, and a missing key or value reads back as
 * null.
 */
using Microsoft.Win32;

namespace ValidationClient.UI
{
  public static class Settings
  {
    #region Registry Base Key
    static readonly string SettingsRegistryKey = string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0\\LicenseValidation", "7");
    #endregion

    #region Base Key methods
    public static void SaveSetting(string name, string value) 
    {
      // CreateSubKey opens the key or creates it, so the first save works on a fresh profile.
      using (var key = Registry.CurrentUser.CreateSubKey(SettingsRegistryKey))
      {
        if (key != null)
          key.SetValue(name, value);
      }
    }
    public static void DeleteSetting(string name) 
    { 
      try
      {
        using (var key = Registry.CurrentUser.CreateSubKey(SettingsRegistryKey))
        {
          if (key != null)
          {
            try
            {
              // Deleting a value that does not exist throws, which the empty catch ignores.
              key.DeleteValue(name);
            }
            catch { }
          }
        }
      }
      catch { }
    }
    public static string GetSetting(string name) 
    { 
      try
      {
        using (var key = Registry.CurrentUser.OpenSubKey(SettingsRegistryKey))
        {
          if (key == null)
            return null;

          // A value stored with a non-string type makes this cast throw, and the catch turns that
          // into null.
          return (string)key.GetValue(name);
        }
      }
      catch
      {
        return null;
      }
    }
    #endregion
  }
}
