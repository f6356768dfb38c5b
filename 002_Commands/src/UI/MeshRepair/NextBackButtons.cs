/*
 * Builds the row of Back, Next and Finish buttons at the bottom of a wizard page, wiring each
 * button to the matching view-model command.
 */
using Commands.ViewModels;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI.MeshRepair
{
  class NextBackButtons : Panel
  {
    /// <summary>
    /// Only Back and Next take the enabled flags; Finish is left in its default state, whatever the
    /// caller passes.
    /// </summary>
    public NextBackButtons(MeshRepairWizardViewModel dataContext, bool isBackEnabled, bool isNextEnabled)
    {
      StackLayout buttonStackLayout = new StackLayout
      {
        Padding = 0,
        Spacing = MeshRepairWizardPanel.Spacing,
        Orientation = Orientation.Horizontal,
        HorizontalContentAlignment = HorizontalAlignment.Center,      
        Items =
        {
          null,
          new Button { Text = Localization.LocalizeString("Back", 1230),Command = dataContext.BackCommand, Enabled = isBackEnabled},
          new Button { Text = Localization.LocalizeString("Next", 1231),Command = dataContext.NextCommand, Enabled = isNextEnabled},
          new Button { Text = Localization.LocalizeString("Finish", 1232),Command = dataContext.FinishCommand}
        }
      };

      Content = buttonStackLayout;
    }
  }
}
