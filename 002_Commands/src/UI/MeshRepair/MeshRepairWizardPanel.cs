/*
 * Shared base for mesh repair wizard pages: it keeps the view model passed in, names the help
 * page, and fixes layout spacing at 4.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI.MeshRepair
{
  abstract class MeshRepairWizardPanel : Panel, IHelp
  {
    protected MeshRepairWizardPanel(ViewModels.MeshRepairWizardViewModel dataContext)
    {
      ViewModel = dataContext;
    }

    public static int Spacing
    {
      get { return 4; }
    }

    protected ViewModels.MeshRepairWizardViewModel ViewModel { get; }
    public string HelpUrl => "commands/meshrepair.htm";

    public static Size SpacingSize = new Size(Spacing, Spacing);
  }
}
