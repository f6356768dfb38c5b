/*
 * Builds a wizard page with a read-only text area, six checkboxes and Repair/Undo buttons bound to
 * the view model, laid out per platform.
 */
using System.Linq.Expressions;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI;
using Commands.ViewModels;

namespace Commands.UI.MeshRepair
{
	class MeshRepairPanel1 : MeshRepairWizardPanel
	{
		public MeshRepairPanel1(MeshRepairWizardViewModel dataContext)
			: base(dataContext)
		{
			DataContext = dataContext;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var textArea = new TextArea { ReadOnly = true };
			textArea.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.TextAreaText, DualBindingMode.TwoWay);

			var degeneratedFacesButton = new CheckBox();
			degeneratedFacesButton.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.DegenerateFacesText, DualBindingMode.OneWay);
			degeneratedFacesButton.BindDataContext(r => r.Checked, (MeshRepairWizardViewModel m) => m.DegererateFacesChecked, DualBindingMode.TwoWay);

			var zeroLengthEdgesButton = new CheckBox();
			zeroLengthEdgesButton.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.ZeroLengthEdgesText, DualBindingMode.OneWay);
			zeroLengthEdgesButton.BindDataContext(r => r.Checked, (MeshRepairWizardViewModel m) => m.ZeroLengthEdgesChecked, DualBindingMode.TwoWay);

			var duplicateFacesButton = new CheckBox();
			duplicateFacesButton.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.DuplicateFacesText, DualBindingMode.OneWay);
			duplicateFacesButton.BindDataContext(r => r.Checked, (MeshRepairWizardViewModel m) => m.DuplicateFacesChecked, DualBindingMode.TwoWay);

			var nonManifoldEdgesButton = new CheckBox();
			nonManifoldEdgesButton.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.NonManifoldEdgesText, DualBindingMode.OneWay);
			nonManifoldEdgesButton.BindDataContext(r => r.Checked, (MeshRepairWizardViewModel m) => m.NonManifoldEdgesChecked, DualBindingMode.TwoWay);

			var inconsistentNormalsButton = new CheckBox();
			inconsistentNormalsButton.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.InconsistentNormalsText, DualBindingMode.OneWay);
			inconsistentNormalsButton.BindDataContext(r => r.Checked, (MeshRepairWizardViewModel m) => m.InconsistentNormalsChecked, DualBindingMode.TwoWay);

			var disjointPiecesButton = new CheckBox();
			disjointPiecesButton.TextBinding.BindDataContext((MeshRepairWizardViewModel m) => m.DisjointPiecesText, DualBindingMode.OneWay);
			disjointPiecesButton.BindDataContext(r => r.Checked, (MeshRepairWizardViewModel m) => m.DisjointChecked, DualBindingMode.TwoWay);

			var repairButton = new Button { Text = Localization.LocalizeString("Repair", 1219), Command = ViewModel.RepairMeshCommand };
			repairButton.BindDataContext(c => c.Enabled, (MeshRepairWizardViewModel m) => m.RepairMeshBtnEnabled);

			var undoButton = new Button { Text = Localization.LocalizeString("Undo", 1220), Command = ViewModel.UndoCommand };
			undoButton.BindDataContext(c => c.Enabled, (MeshRepairWizardViewModel m) => m.UndoButtonEnabled);

			if (HostUtils.RunningOnOSX)
			{
				var layout = new TableLayout();
				layout.Spacing = SpacingSize;

				layout.Rows.Add(new TableRow { ScaleHeight = true, Cells = { textArea } });
				layout.Rows.Add(new StackLayout
				{
					Padding = new Padding(0),
					HorizontalContentAlignment = HorizontalAlignment.Stretch,
					Spacing = 8,
					Items =
					{
						degeneratedFacesButton,
						zeroLengthEdgesButton,
						duplicateFacesButton,
						nonManifoldEdgesButton,
						inconsistentNormalsButton,
						disjointPiecesButton,
						new TableLayout
						{
							Rows =
							{
								new TableRow(
									new TableCell(repairButton, true),
									new TableCell(undoButton, true))
							}
						}
					},
				});
				layout.Rows.Add(new TableRow { Cells = { new NextBackButtons(ViewModel, false, true) } });

				Content = layout;
			}
			else if (HostUtils.RunningOnWindows)
			{
				var layout = new TableLayout();
				layout.Spacing = SpacingSize;

				layout.Rows.Add(new TableRow { ScaleHeight = true, Cells = { textArea } });
				layout.Rows.Add(new StackLayout
				{
					Padding = new Padding(0),
					HorizontalContentAlignment = HorizontalAlignment.Stretch,
					Spacing = 8,
					Items =
					{
						degeneratedFacesButton,
						zeroLengthEdgesButton,
						duplicateFacesButton,
						nonManifoldEdgesButton,
						inconsistentNormalsButton,
						disjointPiecesButton,
						repairButton,
						undoButton,
						new Label(),
					},
				});
				layout.Rows.Add(new TableRow { Cells = { new NextBackButtons(ViewModel, false, true) } });

				Content = layout;
			}
		}
	}
}
