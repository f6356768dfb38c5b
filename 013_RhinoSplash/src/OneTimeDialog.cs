using System;
using System.Windows.Forms;
using Microsoft.Win32;
using RhinoWindows.Forms;

namespace RhinoSplash
{
  /// <summary>
  /// This is the base class for dialogs that occur in response to a specific user
  /// preference setting.
  /// If the user does not want to see the dialog anymore, then a registry entry will
  /// already exist (by default, UI definitions are set to false) and therefore the 
  /// one-time dialog won't be shown.
  /// </summary>
  partial class OneTimeDialog : Form
  {
    public bool HasBeenShown
    {
      get
      {
        // The flag is named after the runtime type, so each subclass is tracked separately.
        string mydefinition = GetType().ToString();

        using (var key = Registry.CurrentUser.OpenSubKey(@"Software\TelteRa\Rhinoceros\5.0\Global Options\Privacy"))
        {
          if (key == null)
            return false;
          // Any non-empty string value counts as shown.
          if (string.IsNullOrEmpty(key.GetValue(mydefinition + " Shown") as string))
            return false;
          return true;
        }
      }

      set
      {
        string mydefinition = GetType().ToString();

        using (var key = Registry.CurrentUser.CreateSubKey(@"Software\TelteRa\Rhinoceros\5.0\Global Options\Privacy"))
        {
          if (key == null)
            return;
          if (value)
          {
            key.SetValue(mydefinition + " Shown", "yes");
          }
          else
          {
            // Passing false means an absent value is not an error.
            key.DeleteValue(mydefinition + " Shown", false);
          }
        }
      }
    }

    public OneTimeDialog()
    {
      FormUtilities.Initialize(this);
      InitializeComponent();
    }

    protected override void OnShown(EventArgs e)
    {
      // Recorded when the dialog first appears, before base handlers run, whatever the user then
      // does.
      HasBeenShown = true;
      base.OnShown(e);
    }
  }
}
