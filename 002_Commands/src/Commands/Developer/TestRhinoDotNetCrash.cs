/*
 * Opens a modeless form with one button whose Click handler throws an exception, so host handling
 * of exceptions raised in UI event handlers can be observed. Show returns at once, so the command
 * reports Success before any click, and the throw happens later from the event.
 */
using System;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Style = Rhino.Commands.Style;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestRhinoDotNetCrash : Command
  {
    public override string EnglishName => "TestRhinoDotNetCrash";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Button button = new Button
      {
        Text = "Crash Now!",
        Width = 300,
        Height = 100
      };
      button.Click += (sender, args) => { throw new Exception("RhinoDotNetCrash test");};
      Form m_dialog = new Form
      {
        Content = new TableLayout
        {
          Padding = new Padding(20),
          Rows = { button }
        }
      };
      m_dialog.Show();

      return Result.Success;
    }
  }
}
