/*
 * Builds the arrowhead panel, which has type and block choices for both dimension ends and an
 * arrow size, then, below a divider, the leader arrowhead type, block and size. Every editor is
 * bound two-way to a StyleViewModel. The three block lists all take the view model's
 * ArrowBlockList as their items, and each stores its own selected index, with its Enabled state
 * read from a separate view-model flag. The panel keeps one piece of state of its own, the last
 * index of the first block list, which it uses to carry a user's choice in that list over to the
 * second list.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using static Rhino.DocObjects.DimensionStyle;

namespace Commands.UI.AnnotationStyles
{
  internal class ArrowPanel : StyleBasePanel
  {
    NumericStepper m_size_up_down;
    DropDown m_arrow_block_dropdown1;
    AnnotationArrowheadControl m_arrowhead_control_1;
    DropDown m_arrow_block_dropdown2;
    AnnotationArrowheadControl m_arrowhead_control_2;
    DropDown m_leader_arrow_block_dropdown;
    AnnotationArrowheadControl m_leader_arrowhead_control;
    NumericStepper m_leader_size_up_down;
    /// <summary>
    /// The index the first block list held after its previous change, starting at -1, meaning no
    /// selection. The change handler compares it with the second list's index to decide whether to
    /// copy a new choice across.
    /// </summary>
    int m_arrow_block_index1 = -1;

    public ArrowPanel() : base(true)
    {
      InitializeComponents();
    }

    private void InitializeComponents()
    {
      m_size_up_down = new NumericStepper { DecimalPlaces=3, Increment=0.1 };
      m_size_up_down.BindDataContext(c => c.Value, (StyleViewModel m) => m.ArrowSize, DualBindingMode.TwoWay);

      m_arrow_block_dropdown1 = new DropDown();
      m_arrow_block_dropdown1.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.ArrowBlockList, DualBindingMode.TwoWay);
      m_arrow_block_dropdown1.SelectedIndexBinding.BindDataContext<StyleViewModel>(m => m.ArrowBlockListSelectedIndex1, DualBindingMode.TwoWay);
      m_arrow_block_dropdown1.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.ArrowBlockList1Enabled, DualBindingMode.TwoWay, false, false);
      // A selection made by the user in the first block list is copied to the second while both
      // lists showed the same block, so picking a block for arrowhead 1 also sets arrowhead 2.
      // Changing list 2 does not change list 1.
      m_arrow_block_dropdown1.SelectedIndexChanged += (sender, args) =>
      {
        // HasFocus limits the copy to changes the user makes in the list, so an index that arrives
        // through the binding does not alter list 2. Example: both lists on index 2, and the user
        // picks 5 in list 1, so list 2 also becomes 5; had list 2 been on 3, it would stay on 3.
        if (m_arrow_block_dropdown1.HasFocus && m_arrow_block_dropdown2.SelectedIndex == m_arrow_block_index1)
          m_arrow_block_dropdown2.SelectedIndex = m_arrow_block_dropdown1.SelectedIndex;
        // This is stored after the comparison above, so that check always sees the index list 1
        // held before the current change.
        m_arrow_block_index1 = m_arrow_block_dropdown1.SelectedIndex;
      };

      m_arrowhead_control_1 = new AnnotationArrowheadControl();
      m_arrowhead_control_1.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.ArrowheadType1, DualBindingMode.TwoWay);

      m_arrow_block_dropdown2 = new DropDown();
      // List 2 uses the same item source as list 1, so equal indices mean the same block, which
      // the copy in list 1's handler relies on.
      m_arrow_block_dropdown2.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.ArrowBlockList, DualBindingMode.TwoWay);
      m_arrow_block_dropdown2.SelectedIndexBinding.BindDataContext<StyleViewModel>(m => m.ArrowBlockListSelectedIndex2, DualBindingMode.TwoWay);
      m_arrow_block_dropdown2.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.ArrowBlockList2Enabled, DualBindingMode.TwoWay, false, false);

      m_arrowhead_control_2 = new AnnotationArrowheadControl();
      m_arrowhead_control_2.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.ArrowheadType2, DualBindingMode.TwoWay);

      m_leader_arrow_block_dropdown = new DropDown();
      // The leader list also shares ArrowBlockList, but it is not part of the copy between lists 1
      // and 2, so its index changes only through its own binding.
      m_leader_arrow_block_dropdown.BindDataContext(c => c.DataStore, (StyleViewModel m) => m.ArrowBlockList, DualBindingMode.TwoWay);
      m_leader_arrow_block_dropdown.SelectedIndexBinding.BindDataContext<StyleViewModel>(m => m.LeaderArrowBlockListSelectedIndex, DualBindingMode.TwoWay);
      m_leader_arrow_block_dropdown.BindDataContext(c => c.Enabled, (StyleViewModel m) => m.LeaderArrowBlockListEnabled, DualBindingMode.TwoWay, false, false);     

      m_leader_arrowhead_control = new AnnotationArrowheadControl();
      m_leader_arrowhead_control.SelectedValueBinding.BindDataContext<StyleViewModel>(m => m.LeaderArrowheadType, DualBindingMode.TwoWay);

      m_leader_size_up_down = NewNumericStepper(3, 0.1);
      m_leader_size_up_down.MaximumDecimalPlaces = 6;  // Use larger number
      m_leader_size_up_down.ValueBinding.BindDataContext<StyleViewModel>(m => m.LeaderArrowSize, DualBindingMode.TwoWay);

      // The layout puts arrowhead 1, arrowhead 2 and arrow size above the divider, and the leader
      // arrowhead and leader size below it.
      Content = new TableLayout()
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Padding(0),
        Rows =
        {
          new TableRow(
            NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Arrowhead 1:", this, 1006)),
            m_arrowhead_control_1,
            m_arrow_block_dropdown1,
            null),

          new TableRow(
            NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Arrowhead 2:", this, 1007)),
            m_arrowhead_control_2,
            m_arrow_block_dropdown2,
            null),

          new TableRow(
            NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Arrow size:", this, 1008)),
            m_size_up_down,
            null),

          new Divider(),

          new TableRow(
            NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Leader arrowhead:", this, 21)),
            m_leader_arrowhead_control,
            m_leader_arrow_block_dropdown,
            null),

          new TableRow(
            NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Leader arrow size:", this, 22)),
            m_leader_size_up_down,
            null),

          null
        }
      };
    }
  }
}
