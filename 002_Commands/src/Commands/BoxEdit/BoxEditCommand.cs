/*
 * Registers the BoxEdit panel with Rhino when the command object is constructed, and opens, closes
 * or toggles that panel when run. Interactive runs simply open the panel. Other runs ask a Visible
 * option on the command line and compare the choice with the panel's current visibility, so a
 * panel is only opened or closed when its state actually changes.
 */
#pragma warning disable 1591

using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Eto.Drawing;
using Eto.Forms;
using System.Collections.Generic;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Collections;

namespace Commands.Commands.BoxEdit
{
  #region BoxEditCommand

	public class BoxEditCommand : Rhino.Commands.Command
	{
		public BoxEditCommand()
    {
			// Rhino only creates one instance of each command class defined in a
			// plug-in, so it is safe to store a refence in a static property.
			Instance = this;

      // Registration happens in the constructor, so the panel id used by both run paths is already
      // known to Rhino.
      Rhino.UI.Panels.RegisterPanel(PlugIn, typeof(BoxEditPanel), Rhino.UI.Localization.LocalizeString("BoxEdit", 403), Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.BoxEditIco));
		}

    public static BoxEditCommand Instance { get; private set; }

		///<returns>The command name as it appears on the Rhino command list.</returns>
		public override string EnglishName => Rhino.UI.LOC.COMMANDNAME("BoxEdit");
    
    Rhino.Commands.Result RunCommandLine(bool bVisible)
    {
      var options = new List<Rhino.UI.LocalizeStringPair>
      {
        Rhino.UI.Localization.LocalizeCommandOptionValue("Yes", 209),
        Rhino.UI.Localization.LocalizeCommandOptionValue("No", 210),
        Rhino.UI.Localization.LocalizeCommandOptionValue("Toggle", 211)
      };

      // Default list entry mirrors the current state: Yes (0) when the panel is visible, No (1)
      // when it is not.
      int listValue = (bVisible ? 0 : 1);
      var go = new GetOption();
      go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Choose BoxEdit option", 873));
      go.AddOptionList(Rhino.UI.Localization.LocalizeCommandOptionName("Visible", 181), options, listValue);
      var res = go.Get();
      // Any result other than picking the option cancels without touching the panel.
      if (res == Rhino.Input.GetResult.Option)
      {
        var opt = go.Option();
        if (null == opt)
          return Rhino.Commands.Result.Failure;
        listValue = opt.CurrentListOptionIndex;
        switch (listValue)
        {
          case 0: //Yes
            {
              if (!bVisible)
              {
                Rhino.UI.Panels.OpenPanel(BoxEditPanel.PanelId);
              }
            }
            break;
          case 1: //No
            {
              if (bVisible)
              {
                Rhino.UI.Panels.ClosePanel(BoxEditPanel.PanelId);
              }
            }
            break;
          // Toggle flips the current state; e.g. a visible panel is closed and a hidden one
          // opened.
          default: //toggle
            {
              if (bVisible)
              {
                Rhino.UI.Panels.ClosePanel(BoxEditPanel.PanelId);
              }
              else
              {
                Rhino.UI.Panels.OpenPanel(BoxEditPanel.PanelId);
              }
            }
            break;
        }
      }
      else
      {
        return Rhino.Commands.Result.Cancel;
      }
      return Rhino.Commands.Result.Success;
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      bool bVisible = Rhino.UI.Panels.IsPanelVisible(BoxEditPanel.PanelId, true);
      // Non-interactive runs go through the command-line option, which is the only path that can
      // close the panel.
      if (RunMode.Interactive != mode)
        return RunCommandLine(bVisible);

      Rhino.UI.Panels.OpenPanel(BoxEditPanel.PanelId);
      return Rhino.Commands.Result.Success;
		}
	}
  #endregion
}

#pragma warning restore 1591
