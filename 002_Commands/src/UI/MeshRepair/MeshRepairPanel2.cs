/*
 * Builds the second wizard page: read-only text, repair and help buttons, an undo button placed
 * per platform, then navigation.
 */
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;
using Rhino.UI;

namespace Commands.UI.MeshRepair
{
  class MeshRepairPanel2 : MeshRepairWizardPanel
  {
    public MeshRepairPanel2(MeshRepairWizardViewModel dataContext) : base(dataContext)
    {
      DataContext = dataContext;
      InitializeComponent();
    }

    void InitializeComponent()
    {
      TextArea t = new TextArea();
      t.ReadOnly = true;
      t.TextBinding.BindDataContext<MeshRepairWizardViewModel>(m => m.TextAreaText);

      CheckBox chkUnify = new CheckBox();
      chkUnify.TextBinding.BindDataContext<MeshRepairWizardViewModel>(m => m.P2ChkUnifyMeshNormalsTxt, DualBindingMode.OneWay);
      chkUnify.BindDataContext<MeshRepairWizardViewModel, bool?>(c => c.Checked, m => m.P2ChkUnifyMeshNormalsChecked);

      var p2DeleteFaces = new Button { Text = Localization.LocalizeString("Delete Faces", 1221), Command = ViewModel.P2DeleteFacesCmd };
      var p2PatchFace = new Button { Text = Localization.LocalizeString("Patch Face", 1222), Command = ViewModel.P2PatchFaceCmd };
      var p2FillHole = new Button { Text = Localization.LocalizeString("Fill Hole", 1223), Command = ViewModel.P2FillHoleCmd };
      var p2FillAllHoles = new Button { Text = Localization.LocalizeString("Fill All Holes", 1224), Command = ViewModel.P2FillAllHolesCmd };
      var p2SplitEdges = new Button { Text = Localization.LocalizeString("Split Edge", 1225), Command = ViewModel.P2SplitEdgeCmd };
      var p2SwapEdges = new Button { Text = Localization.LocalizeString("Swap Edge", 1226), Command = ViewModel.P2SwapEdgeCmd };
      var p2RebuildFaces = new Button { Text = Localization.LocalizeString("Rebuild Mesh", 1227), Command = ViewModel.P2RebuildMeshCmd };
      var p2MatchEdges = new Button { Text = Localization.LocalizeString("Match Edges", 1228), Command = ViewModel.P2MergeMeshEdgeCmd };


      TableLayout tlAdvancedButtons = new TableLayout
      {
        Spacing = SpacingSize,
        Rows =
        {
          new TableRow(new TableCell(p2MatchEdges, true), new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1568), Command = ViewModel.P2HelpCmd0}, false)),
          new TableRow(p2DeleteFaces, new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1569),Command = ViewModel.P2HelpCmd1}, false)),
          new TableRow(p2PatchFace, new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1570), Command = ViewModel.P2HelpCmd2}, false)),
          new TableRow(p2FillHole, new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1571),Command = ViewModel.P2HelpCmd3}, false)),
          new TableRow(p2FillAllHoles, new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1572), Command = ViewModel.P2HelpCmd4}, false)),
          new TableRow(p2SplitEdges, new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1573),Command = ViewModel.P2HelpCmd5}, false)),
          new TableRow(p2SwapEdges, new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1574),Command = ViewModel.P2HelpCmd6}, false)),
          new TableRow(p2RebuildFaces, new TableCell(new Button { Text = Localization.LocalizeString("Help...", 1575),Command = ViewModel.P2HelpCmd7}, false)),
          new TableRow (chkUnify)
        }
      };
      TableRow undobutton = new TableRow(new TableCell(new Button { Text = Localization.LocalizeString("Undo", 1576), Command = ViewModel.UndoCommand }, false));

      TableRow buttonRow = new TableRow(new TableCell(new NextBackButtons(ViewModel, true, false)));

      TableLayout tlOuter = new TableLayout()
      {
        Spacing = SpacingSize,
        Rows =
        {
          new TableRow(t){ScaleHeight = true},
          new Label {Text = Localization.LocalizeString("Advanced Repair Tools", 1229)},
          tlAdvancedButtons
        }
      };

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        tlAdvancedButtons.Rows.Add(undobutton);
      }
      else if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        tlOuter.Rows.Add(undobutton);
        tlOuter.Rows.Add(new Label());

      }
      tlOuter.Rows.Add(buttonRow);


      Content = tlOuter;
    }
  }
}
