// Stand-in only: what the host does with an exception thrown in a window's event handler (a WinForms window of a
// plug-in): it reports it and goes on, where WinForms left alone would close every window.
using System.Windows.Forms;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    static void ReportWindowErrors()
    {
      Application.ThreadException += (s, e) => HostUtils.ExceptionReport(e.Exception);
    }
  }
}
