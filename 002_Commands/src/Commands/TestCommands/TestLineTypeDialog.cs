/*
 * A hidden command that opens a modal dialog holding a LineTypeGridView for the active document.
 * The by-parent and by-layer linetypes are added to the grid as items, in that order. The dialog's
 * default button is disabled, and the command returns Success however the dialog is closed.
 */
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Eto.Drawing;
using Eto.Forms;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestLineTypeDialog : Rhino.Commands.Command
  {
    private static TestLineTypeDialog _instance;

    public TestLineTypeDialog()
    {
      _instance = this;
    }

    ///<summary>The only instance of this command.</summary>
    public static TestLineTypeDialog Instance
    {
      get { return _instance; }
    }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName
    {
      get { return "TestLineTypeDialog"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      LineTypeGridView lineTypeView = new LineTypeGridView(doc);
      // Both special linetypes are looked up by the names the linetype table reports, and each is
      // added to the grid under that same name.
      Linetype byLayerType = doc.Linetypes.FindName(doc.Linetypes.ByLayerLinetypeName);
      Linetype byParentType = doc.Linetypes.FindName(doc.Linetypes.ByParentLinetypeName);
      lineTypeView.AddLineTypeItem(byParentType, doc.Linetypes.ByParentLinetypeName);
      lineTypeView.AddLineTypeItem(byLayerType, doc.Linetypes.ByLayerLinetypeName);

      CommandDialog dialog = new CommandDialog()
      {
        DefaultButton = { Enabled = false },
        Title = "Linetype",
        MinimumSize = new Eto.Drawing.Size(300, 150),
        Size = new Eto.Drawing.Size(300, 300),
        Content = lineTypeView
      };

      dialog.ShowModal();
      return Result.Success;
    }
  }
}
