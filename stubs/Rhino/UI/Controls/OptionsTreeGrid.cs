// Stand-in for the host's options grid (Rhino.UI.Controls.OptionsTreeGridView and its items) and dialog layout
// (RhinoDialogTableLayout): a tree grid of captions and values in sections; each item keeps the value it is given.
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class OptionsTreeGridView : TreeGridView
  {
    public OptionsTreeGridView()
    {
      Columns.Add(new GridColumn { HeaderText = "Name", DataCell = new TextBoxCell { Binding = Binding.Delegate((OptionsTreeGridItem i) => i.Text) } });
      Columns.Add(new GridColumn { HeaderText = "Value", Editable = true, DataCell = new TextBoxCell { Binding = Binding.Delegate((OptionsTreeGridItem i) => i.ValueText) } });
    }
  }

  public abstract class OptionsTreeGridItem : TreeGridItem
  {
    protected OptionsTreeGridItem(string text) { Text = text; Expanded = true; }
    public string Text { get; }
    public abstract string ValueText { get; }
  }

  public class OptionsTreeGridSeparatorItem : OptionsTreeGridItem
  {
    public OptionsTreeGridSeparatorItem(string text) : base(text) { }
    public override string ValueText => "";
  }

  public class OptionsTreeGridTextItem : OptionsTreeGridItem
  {
    public OptionsTreeGridTextItem(string text) : base(text) { }
    public string Value { get; set; } = "";
    public override string ValueText => Value;
  }

  public class OptionsTreeGridDoubleItem : OptionsTreeGridItem
  {
    public OptionsTreeGridDoubleItem(string text) : base(text) { }
    public double Value { get; set; }
    public override string ValueText => Value.ToString(System.Globalization.CultureInfo.CurrentCulture);
  }

  public class OptionsTreeGridBoolItem : OptionsTreeGridItem
  {
    public OptionsTreeGridBoolItem(string text) : base(text) { }
    public bool Value { get; set; }
    public override string ValueText => Value ? "Yes" : "No";
  }

  public class OptionsTreeGridColorItem : OptionsTreeGridItem
  {
    public OptionsTreeGridColorItem(string text) : base(text) { }
    public System.Drawing.Color Value { get; set; }
    public override string ValueText => Value.Name;
  }

  public class OptionsTreeGridButtonItem : OptionsTreeGridItem
  {
    public OptionsTreeGridButtonItem(string text) : base(text) { }
    public string Value { get; set; } = "";
    public override string ValueText => Value;
  }

  public class RhinoDialogTableLayout : TableLayout
  {
    public RhinoDialogTableLayout() : this(true) { }
    public RhinoDialogTableLayout(bool sizeToContent)
    {
      SizeToContent = sizeToContent;
      Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Dialog);
      Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Layout);
    }
    public bool SizeToContent { get; }
  }
}
