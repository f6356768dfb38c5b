/*
 * A hidden command that shows a modal dialog holding three stacked table layouts, each with three
 * rows of a text box and a check box, all carrying explicit TabIndex values so keyboard tab order
 * can be compared with visual order. The outer layouts are numbered 2, 1, 0 from top to bottom, so
 * the bottom layout comes first in index order. Inside each layout, text boxes take 0 to 2 and
 * check boxes 3 to 5. The bottom layout's first text box is kept in a field so it can be focused
 * once the panel has loaded.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Forms;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  /// <summary>
  /// Style.Hidden keeps the command out of command-name autocompletion, so it has to be typed in
  /// full.
  /// </summary>
  [CommandStyle(Style.Hidden)]
  public class TestEtoTabIndex : Command
  {
    public override string EnglishName =>
      "TestEtoTabIndex";

    class MyPanel : Panel
    {
      /// <summary>
      /// Kept as a field because the LoadComplete handler needs this exact text box after the
      /// layout tree has been built.
      /// </summary>
      readonly TextBox m_first_control;

      public MyPanel()
      {
        // Its index of 0 matches the first text box of the other layouts; it sits in the bottom
        // layout, which itself has index 0.
        m_first_control = new TextBox{TabIndex = 0};
        // With text boxes at 0 to 2 and check boxes at 3 to 5, honoured indices move tab down the
        // text column and then down the check column, rather than across each row.
        Content = new TableLayout
        {
          Rows =
          {
            new TableRow
            (
              new TableLayout
              {
                Rows =
                {
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 0}), new CheckBox{Text = "Row 1", TabIndex = 3}
                  ),
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 1}), new CheckBox{Text = "Row 2", TabIndex = 4}
                  ),
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 2}), new CheckBox{Text = "Row 3", TabIndex = 5}
                  ),
                },
                TabIndex = 2
              }
            ),
            new TableRow
            (
              new TableLayout
              {
                Rows =
                {
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 0}), new CheckBox{Text = "Row 1", TabIndex = 3}
                  ),
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 1}), new CheckBox{Text = "Row 2", TabIndex = 4}
                  ),
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 2}), new CheckBox{Text = "Row 3", TabIndex = 5}
                  ),
                },
                TabIndex = 1,
              }
            ),
            new TableRow
            (
              new TableLayout
              {
                Rows =
                {
                  new TableRow
                  (
                    new TableCell(m_first_control), new CheckBox{Text = "Row 1", TabIndex = 3}
                  ),
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 1}), new CheckBox{Text = "Row 2", TabIndex = 4}
                  ),
                  new TableRow
                  (
                    new TableCell(new TextBox{TabIndex = 2}), new CheckBox{Text = "Row 3", TabIndex = 5}
                  ),
                },
                TabIndex = 0,
              }
            ),
            null,
          }
        };

        // Focus waits for LoadComplete, when the panel is inside the dialog, rather than being set
        // while the constructor is still building controls.
        LoadComplete += (sender, args) =>
          m_first_control.Focus();
      } 
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var box = new CommandDialog
      {
        Title = "TestEtoTabIndex",
        Content = new MyPanel()
      };
      // ShowModal blocks until the dialog closes, and the Result it returns becomes the command's
      // result.
      return box.ShowModal(RhinoEtoApp.MainWindow);
    }
  }
}
