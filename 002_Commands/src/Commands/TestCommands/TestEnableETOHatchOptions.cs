/*
 * A hidden command that stores a yes/no choice under the EnableETOHatches setting key. The static
 * ShowEtoHatches flag is read from that key only when the command is constructed. A value saved by
 * RunCommand therefore reaches the flag only when a new instance is built, which matches the
 * restart note in the prompt.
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
  public class TestEnableETOHatchOptions : Rhino.Commands.Command
  {
    public static bool ShowEtoHatches = false;
    private static TestEnableETOHatchOptions _instance;

    public TestEnableETOHatchOptions()
    {
      _instance = this;
      ShowEtoHatches = GetEtoHatchesVisibleState();
    }

    ///<summary>The only instance of this command.</summary>
    public static TestEnableETOHatchOptions Instance
    {
      get { return _instance; }
    }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName
    {
      get { return "TestEnableETOHatchOptions"; }
    }

    public bool GetEtoHatchesVisibleState()
    {
      return Settings.GetBool("EnableETOHatches", false);
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool enableETOHatches = Settings.GetBool("EnableETOHatches", false);
      OptionToggle enableToggle = new OptionToggle(enableETOHatches, "No", "Yes");
      GetOption go = new GetOption();
      go.SetCommandPrompt("Enable ETO Hatches Options panel? (Requires Restart)");
      go.AddOptionToggle("Enable", ref enableToggle);
      go.Get();
      // Saving happens only when the Enable option is clicked, which flips the toggle; Enter,
      // Escape or any other result returns Cancel and leaves the setting as it was.
      if (go.Result()!=GetResult.Option)
        return Result.Cancel;
      Settings.SetBool("EnableETOHatches", enableToggle.CurrentValue);
      return Result.Success;
    }
  }
}
