// Stand-in for the host's Windows UI helpers (RhinoWindows.Forms): forms and user controls get the system's message
// font (the host's UI font); the host's UI colours.
using System.Drawing;
using System.Windows.Forms;

namespace RhinoWindows.Forms
{
  public static class FormUtilities
  {
    public static void Initialize(Form form) => form.Font = SystemFonts.MessageBoxFont;
    public static void InitializeUserControl(UserControl control) => control.Font = SystemFonts.MessageBoxFont;
  }

  public static class UiColors
  {
    public static Color Border => Color.DarkGray;
    public static Color UpdatesAvailableBackground => Color.FromArgb(255, 250, 230);
  }
}
