// Stand-in for the host's translation of WinForms texts (RhinoWindows.WindowsLocalization): the host runs in English,
// the language the texts are written in, so they are kept as they are.
using System.Windows.Forms;

namespace RhinoWindows.WindowsLocalization
{
  public static class WinFormExtensions
  {
    public static void LocalizeControl(Control control) { }
    public static void LocalizeForm(this Form form) { }
  }
}
