/*
 * A hidden command that stores a yes/no choice under the EnableETOLinetypes setting key. The
 * static ShowEtoLinetypes flag takes its value from that key only in the constructor. A choice
 * saved by RunCommand is therefore not seen in the flag until a new instance is constructed, hence
 * the restart note in the prompt.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Eto.Forms;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestEnableETOLinetypesOptions : Rhino.Commands.Command
  {
    public static bool ShowEtoLinetypes = false;
    private static TestEnableETOLinetypesOptions _instance;

    public TestEnableETOLinetypesOptions()
    {
      _instance = this;
      ShowEtoLinetypes = GetEtoLinetypesVisibleState();
    }

    ///<summary>The only instance of this command.</summary>
    public static TestEnableETOLinetypesOptions Instance
    {
      get { return _instance; }
    }

    public bool GetEtoLinetypesVisibleState()
    {
      return Settings.GetBool("EnableETOLinetypes", false);
    }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName
    {
      get { return "TestEnableETOLinetypesOptions"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool enableETOLinetypes = Settings.GetBool("EnableETOLinetypes", false);
      OptionToggle enableToggle = new OptionToggle(enableETOLinetypes, "No", "Yes");
      GetOption go = new GetOption();
      go.SetCommandPrompt("Enable ETO Linetypes Options panel? (Requires Restart)");
      go.AddOptionToggle("Enable", ref enableToggle);
      go.Get();
      // Only picking the Enable option, which flips the toggle, writes the setting; every other
      // result cancels and leaves it untouched.
      if (go.Result() != GetResult.Option)
        return Result.Cancel;
      Settings.SetBool("EnableETOLinetypes", enableToggle.CurrentValue);
      return Result.Success;
    }
  }
}
