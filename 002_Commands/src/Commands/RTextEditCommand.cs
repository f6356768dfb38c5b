/*
 * Lets the user pick one text object and edit it in a modal text panel. The custom getter limits
 * picking to text, and the view model is built in edit mode for that single object. The handler on
 * the dialog's Closed event commits the edit, or discards it when the text is blank. Views are
 * redrawn after the dialog returns.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI.ViewModels;
using Rhino.UI.Controls;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.Commands
{
  class TextGetObject : GetObject
  {
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      TextObject textObject = rhObject as TextObject;
      TextEntity textEntity = geometry as TextEntity;

      // Only objects that are both a TextObject and carry TextEntity geometry can be picked; other
      // annotations such as dimensions fail this test even though the annotation filter lets them
      // through.
      if (null == textObject || null == textEntity)
        return false;

      return base.CustomGeometryFilter(rhObject, geometry, componentIndex);
    }
  }

  public class RTextEditCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("RTextEdit");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      TextGetObject go = new TextGetObject();
      go.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Text to edit", 80));
      go.GeometryFilter = ObjectType.Annotation;
      Rhino.Input.GetResult get_rc = go.Get();
      // Escape ends the command as Cancel, while any other non-object result counts as Failure.
      if (get_rc == Rhino.Input.GetResult.Cancel)
        return Result.Cancel;
      if (get_rc != Rhino.Input.GetResult.Object)
        return Result.Failure;
      ObjRef obj_ref = go.Object(0);
      if (obj_ref == null)
        return Result.Failure;
      if (obj_ref.Object() is not TextObject text_object)
        return Result.Failure;
      TextEntity text_entity = text_object.TextGeometry;

      if (text_entity == null)
        return Result.Failure;

      // The view model takes an array, so the single picked object is wrapped in a one-element
      // array.
      TextObject[] objectArray = (new[] { text_object });
      var viewModel = new RTextViewModel(doc, objectArray, Cep.Edit);
      RTextPanel rtextPanel = new RTextPanel(true, false, false);
      rtextPanel.SetDataContext(viewModel);
      CommandDialog commandDialog = new CommandDialog
      {
        Title = Rhino.UI.Localization.LocalizeString("Edit Text", 81),
        MinimumSize = HostUtils.RunningOnOSX ? new Eto.Drawing.Size(397, 500) : new Eto.Drawing.Size(327, 400),
        Resizable = true,
        Content = rtextPanel
      };
      commandDialog.AbortButton.Text = Rhino.UI.Localization.LocalizeString("Close", 82);
      commandDialog.HelpButtonClick += (sender, args) => RhinoHelp.Show("commands/text.htm");
      // Closing is where the edit is settled: blank or whitespace text sets the result to Cancel
      // and throws away the previewed changes, while any other text is committed.
      commandDialog.Closed += (sender, args) =>
      {
        if (String.IsNullOrWhiteSpace(viewModel.TextString))
        {
          commandDialog.Result = Result.Cancel;
          RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("Can't commit an empty string.  Reverting back to original", 1502));

          viewModel.CancelPreviewAndDiscardUncommittedChanges();
        }
        else
        {
          viewModel.CommitTextString();
        }
      };
      Result result = commandDialog.ShowModal(RhinoEtoApp.MainWindow);
      // Redraw so the viewport shows either the committed text or the restored original.
      doc.Views.Redraw();
      return result;
    }
  }
}
