/*
 * Counts document openings in the plug-in settings and sends the lifetime total to analytics when
 * the application closes. The hidden command prints every stored setting.
 */
using System;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.Commands
{
  [CommandStyle(Style.Hidden)]
  public class TestStatisticsCommand : Command
  {
    public TestStatisticsCommand()
    {
      Rhino.RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
      Rhino.RhinoApp.Closing += RhinoApp_Closing;
    }

    private void RhinoApp_Closing(object sender, EventArgs e)
    {
      var opened_count = 0;
      // Nothing is sent if no document was ever opened, since the key is written only on an
      // opening.
      if( Settings.TryGetInteger("DocumentOpenCount", out opened_count) )
      {
        Analytics.Send("app", "file", "lifetime_opened", (uint)opened_count);
      }
    }

    private void RhinoDoc_BeginOpenDocument(object sender, Rhino.DocumentOpenEventArgs e)
    {
      // The count defaults to 0, so the first opening stores 1.
      var opened_count = Settings.GetInteger("DocumentOpenCount", 0);
      opened_count += 1;
      Settings.SetInteger("DocumentOpenCount", opened_count);
    }

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("TestStatistics"); }
    }

    protected override Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      foreach (var key in Settings.Keys)
      {
        Rhino.RhinoApp.WriteLine("{0}: {1}", key, Settings.GetString(key));
      }
      return Result.Success;
    }
  }
}
