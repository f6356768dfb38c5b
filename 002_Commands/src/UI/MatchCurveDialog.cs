/*
 * Shows a resizable, always-on-top form of options for matching curve ends, with every control
 * bound to a MatchCurveViewModel read from the form's DataContext. Two radio lists choose the
 * continuity to match and the end condition to preserve. Four check boxes set the average, join,
 * merge and perpendicular-to-edge flags. Change handlers keep join and merge from both staying on
 * and enable merge only at position continuity. OK and Cancel both just close the form, so the
 * settings that remain are whatever the bindings have written to the view model.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.Commands;
using Rhino.Input.Custom;

namespace Commands.UI
{
    /// <summary>
    /// Dialog box for the "Match" command
    /// </summary>
    class MatchCurveDialog : Form
    {
        /// <summary>
        /// Kept as fields so the arbitration methods can reach them; of these, only m_merge_check
        /// is used outside the constructor.
        /// </summary>
        private CheckBox m_merge_check;
        private CheckBox m_join_check;
        private CheckBox m_perp_check;
        private CheckBox m_average_check;
        /// <summary>
        /// Constructor that defines the dialog box.
        /// </summary>
        public MatchCurveDialog()
        {
            WindowStyle = WindowStyle.Default;
            Resizable = true;
            Topmost = true;

            // Both radio lists share this label map; None only appears in the preserve list,
            // because the continuity list filters it out.
            var typeLabels = new Dictionary<NurbsCurve.NurbsCurveEndConditionType, string>()
            {
                { NurbsCurve.NurbsCurveEndConditionType.None, Localization.LocalizeString("Nothing", 479) },
                { NurbsCurve.NurbsCurveEndConditionType.Position, Localization.LocalizeString("Position", 480) },
                { NurbsCurve.NurbsCurveEndConditionType.Tangency, Localization.LocalizeString("Tangency", 481) },
                { NurbsCurve.NurbsCurveEndConditionType.Curvature, Localization.LocalizeString("Curvature", 482) }
            };

            var cont_label = new Label { Text = Localization.LocalizeString("Continuity", 483), TextAlignment = TextAlignment.Left };
            var cont_radio = new EnumRadioButtonList<NurbsCurve.NurbsCurveEndConditionType>()
            {
                Orientation = Orientation.Vertical,
                GetText = v => typeLabels[v],
            };
            cont_radio.AddValue += (sender, e) =>
                {
                    // Keeps None out of the continuity choices, so only Position, Tangency and
                    // Curvature can be selected there.
                    e.ShouldAdd = e.Value != NurbsCurve.NurbsCurveEndConditionType.None;
                };
            cont_radio.SelectedValueBinding.BindDataContext((ViewModels.MatchCurveViewModel m) => m.Continuous);
            // Each new continuity value re-evaluates whether merging is allowed.
            cont_radio.SelectedValueChanged += (sender, e) =>
                {
                    ContinuityChanged();
                };

            var preserve_label = new Label { Text = Localization.LocalizeString("Preserve", 484), TextAlignment = TextAlignment.Left };
            var preserve_radio = new EnumRadioButtonList<NurbsCurve.NurbsCurveEndConditionType>()
            {
                Orientation = Orientation.Vertical,
                GetText = v => typeLabels[v],
            };
            preserve_radio.SelectedValueBinding.BindDataContext((ViewModels.MatchCurveViewModel m) => m.Preserve);

            var options_label = new Label { Text = Localization.LocalizeString("Options", 485), TextAlignment = TextAlignment.Left };
            m_average_check = new CheckBox { Text = Localization.LocalizeString("Average", 486) };
            m_average_check.CheckedBinding.BindDataContext((ViewModels.MatchCurveViewModel m) => m.Average);
            m_join_check = new CheckBox { Text = Localization.LocalizeString("Join curves", 487) };
            m_join_check.CheckedBinding.BindDataContext((ViewModels.MatchCurveViewModel m) => m.Join);
            // JoinChanged and MergeChanged arbitrate in opposite directions, each clearing the
            // other flag when both are set.
            m_join_check.CheckedChanged += (sender, e) =>
                {
                    JoinChanged();
                };
            m_merge_check = new CheckBox { Text = Localization.LocalizeString("Merge curves", 488) };
            m_merge_check.CheckedBinding.BindDataContext((ViewModels.MatchCurveViewModel m) => m.Merge);
            m_merge_check.CheckedChanged += (sender, e) =>
                {
                    MergeChanged();
                };
            m_perp_check = new CheckBox { Text = Localization.LocalizeString("Perpendicular to edge", 489) };
            m_perp_check.CheckedBinding.BindDataContext((ViewModels.MatchCurveViewModel m) => m.PerpToEdge);

            var ok_button = new Button { Text = Localization.LocalizeString("OK", 490) };
            // OK and Cancel run the same Close call, so the form itself makes no distinction
            // between them.
            ok_button.Click += (sender, e) => { Close(); };
            var cancel_button = new Button { Text = Localization.LocalizeString("Cancel", 491) };
            cancel_button.Click += (sender, e) => { Close(); };

            // A single-column table in which each label and control gets its own row, ending with
            // a nested table that holds the two buttons.
            var layout = new TableLayout
            {
                Padding = new Padding(7),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow {Cells = {cont_label}},
                    new TableRow {Cells = {cont_radio}},

                    new TableRow {Cells = {preserve_label}},
                    new TableRow {Cells = {preserve_radio}},

                    new TableRow {Cells = {options_label}},
                    new TableRow {Cells = {m_average_check}},
                    new TableRow {Cells = {m_join_check}},
                    new TableRow {Cells = {m_merge_check}},
                    new TableRow {Cells = {m_perp_check}},
                    new TableRow
                    {
                        Cells =
                        {
                            new TableLayout
                            {
                                Spacing = new Size(5, 5),
                                Rows =
                                {
                                    new TableRow
                                    {
                                        // Empty cells sit on both sides of OK and Cancel in the
                                        // button row.
                                        Cells =
                                        {
                                            null, ok_button, cancel_button, null
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
            Content = layout;
        }

        /// <summary>
        /// Arbitrates the join and merge check boxes
        /// </summary>
        public void JoinChanged()
        {
            // Does nothing unless the DataContext is a MatchCurveViewModel.
            var vm = DataContext as ViewModels.MatchCurveViewModel;
            if (vm != null)
            {
                // If both flags are true when join changes, merge is the one cleared, so join
                // keeps its value.
                if (vm.Join && vm.Merge)
                    vm.Merge = false;
            }
        }

        /// <summary>
        /// Arbitrates the join and merge check boxes
        /// </summary>
        public void MergeChanged()
        {
            var vm = DataContext as ViewModels.MatchCurveViewModel;
            if (vm != null)
            {
                // Mirrors JoinChanged: when both flags are true after a merge change, join is the
                // one cleared.
                if (vm.Join && vm.Merge)
                    vm.Join = false;
            }
        }

        /// <summary>
        /// Arbitrate the dependent check boxes to deal with continuity changes
        /// </summary>
        public void ContinuityChanged()
        {
            var vm = DataContext as ViewModels.MatchCurveViewModel;
            if (vm != null)
            {
                // Merge is enabled only when continuity is Position. For Tangency or Curvature the
                // box is disabled, but its bound Merge value is left unchanged.
                m_merge_check.Enabled =
                    vm.Continuous == NurbsCurve.NurbsCurveEndConditionType.Position;
            }
        }

    }
}
