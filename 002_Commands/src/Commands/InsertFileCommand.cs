/*
 * Registers two hidden commands, InsertFile and InsertBlock, that forward to InsertCommand's
 * static entry points so the shared insert dialog runs with a file or a named block already
 * chosen.
 */
using System;
using System.Text;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;

namespace Commands.Commands
{
  [CommandStyle(Style.Hidden)]
  public class InsertFileSecretCommand : Command
  {
    public override string EnglishName => "InsertFile";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return InsertCommand.InsertFileCommand(doc);
    }
  }

  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
  public class InsertBlockSecretCommand: Command
  {
    public override string EnglishName => "InsertBlock";

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      if (null == doc)
        return Result.Failure;
      string block_name = string.Empty;
      // A cancelled or failed prompt returns its own result unchanged.
      Result rc = RhinoGet.GetString(LOC.STR("Block to insert", this.GetType().Assembly), false, ref block_name);
      if (rc != Result.Success)
        return rc;
      // A blank answer fails here before any lookup; a name with no matching block fails inside
      // InsertBlockCommand.
      if (String.IsNullOrWhiteSpace(block_name))
        return Result.Failure;
      return InsertCommand.InsertBlockCommand(doc, block_name);
    }
  }
}
