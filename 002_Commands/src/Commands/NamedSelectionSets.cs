using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Opens the named selection sets panel. Holds the panel's one grid and its sets, which every
  /// row of the panel reads and changes through the grid's selected row.
  /// </summary>
  public class NamedSelectionSets : Rhino.Commands.Command
  {
    public NamedSelectionSets()
    {
      Panels.RegisterPanel(PlugIn, typeof(global::Commands.UI.NamedSelectionSetsPanel), "Named Selection Sets", null);
    }

    public static GridView Grid { get; } = new GridView();

    public static FilterCollection<global::Commands.UI.NamedSelectionSetItem> SelectionSetCollection { get; set; } = new FilterCollection<global::Commands.UI.NamedSelectionSetItem>();

    public override string EnglishName => LOC.COMMANDNAME("NamedSelectionSets");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Panels.OpenPanel(global::Commands.UI.NamedSelectionSetsPanel.PanelId);
      return Result.Success;
    }
  }
}
