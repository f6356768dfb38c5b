// Stand-in for the host's standard layouts (Rhino.UI.Controls.RhinoNestedTableLayout, RhinoNestedStackLayout,
// RhinoIndentedTableLayout, RhinoPanelTableLayout, RhinoScrollableDialogPanel): plain Eto layouts with the host's
// spacing and padding.
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class RhinoNestedTableLayout : TableLayout
  {
    public RhinoNestedTableLayout(RhinoLayout.SpacingType spacingType) { Spacing = RhinoLayout.Spacing(spacingType); }
  }

  public class RhinoIndentedTableLayout : TableLayout
  {
    public RhinoIndentedTableLayout(RhinoLayout.SpacingType spacingType)
    {
      Spacing = RhinoLayout.Spacing(spacingType);
      Padding = new Padding(RhinoLayout.Padding(RhinoLayout.PaddingType.Default).Left, 0, 0, 0);
    }
  }

  public class RhinoNestedStackLayout : StackLayout
  {
    public RhinoNestedStackLayout(RhinoLayout.SpacingType spacingType)
    {
      Spacing = RhinoLayout.Spacing(spacingType).Height;
      HorizontalContentAlignment = HorizontalAlignment.Stretch;
    }
  }

  public class RhinoPanelTableLayout : TableLayout
  {
    public RhinoPanelTableLayout()
    {
      Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.Default);
      Spacing = RhinoLayout.Spacing();
    }
  }

  public class RhinoScrollableDialogPanel : Scrollable
  {
    public RhinoScrollableDialogPanel(RhinoLayout.PaddingType paddingType)
    {
      Padding = RhinoLayout.Padding(paddingType);
      Border = BorderType.None;
    }
  }
}
