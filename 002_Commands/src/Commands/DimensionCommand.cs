/*
 * Runs a shared edit loop for dimension objects of one kind. The user picks one or more objects,
 * and a modal dialog, bound to a view model built from them, lets the user change their
 * properties. On Modify, each picked object is replaced with geometry built from the model's
 * current state. Subclasses supply the prompt, dialog title, help page, view model and panel, and
 * the generic arguments fix the types that the picks and the replacements are cast to. The loop
 * repeats until a pick is cancelled, so several batches can be edited in one run.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.ViewModels;
using Rhino.UI.Forms;

namespace Commands.Commands
{

  public partial class DimensionGetObject<TObject, TGeometry> : GetObject
    where TObject : RhinoObject
    where TGeometry : AnnotationBase
  {
  }

  /// <summary>
  /// TObject is the document object type collected from the pick, and TGeometry is the annotation
  /// geometry written back on replace.
  /// </summary>
  public abstract class DimensionEditCommand<TObject, TGeometry> : Command
    where TObject : RhinoObject
    where TGeometry : AnnotationBase
  {
    protected abstract string CommandPrompt { get; }
    protected abstract string DialogTitle { get; }
    protected abstract string HelpLink { get; }

    /// <summary>
    /// Called once per loop pass with the freshly picked objects; the returned model both feeds the
    /// dialog and builds the replacement geometry.
    /// </summary>
    internal abstract Rhino.UI.ViewModels.AnnotationViewModel AnnotationViewModel(RhinoDoc doc, TObject[] annotations);
    internal abstract Rhino.UI.Controls.AnnotationPanel AnnotationPanel { get; }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Get one or more annotation objects to edit
      var go = new DimensionGetObject<TObject, TGeometry>();
      go.SetCommandPrompt(this.CommandPrompt);

      // Each pass handles one pick, edit and replace cycle. Only a cancelled or failed pick leaves
      // the loop; a cancelled dialog just starts a new pick.
      while (true)
      {
        // A minimum of 1 and a maximum of 0 means at least one object with no upper limit.
        var obj_result = go.GetMultiple(1, 0);
        if (obj_result == GetResult.Option)
          continue;
        if (obj_result != GetResult.Object)
          return Result.Cancel;
        if (go.CommandResult() != Result.Success)
          return go.CommandResult();

        var annotations = new TObject[go.ObjectCount];
        for (int i = 0; i < go.ObjectCount; i++)
        {
          TObject obj = go.Object(i).Object() as TObject;
          if (obj != null)
            annotations[i] = obj;
        }

        // Since we compare a list of properties to decide which panel to
        // open, all the objects must be dimension objects of the same type,
        // and any set of angular or linear dimensions can use the same
        // panel and dialog.
        DimensionGetObject<TObject, TGeometry>.ReCheckSelectedObjects(annotations);

        var model = AnnotationViewModel(doc, annotations);
        // Read once per pass, so the panel that gets the two-column flag is the same instance that
        // goes into the dialog.
        var panel = AnnotationPanel;
        panel.TwoColumnLayout = true;

        var win = new CommandDialog
        {
          Title = this.DialogTitle,
          DataContext = model,
          Content = panel,
          Padding = new Eto.Drawing.Padding(6),
          MinimumSize = new Eto.Drawing.Size(220, 390),
          Resizable = true
        };
        var helpbutton = new Eto.Forms.Button
        {
          Text = Localization.LocalizeString ("Help", 75)
        };
        helpbutton.Click += (sender, args) => Rhino.UI.RhinoHelp.Show(HelpLink);
        win.AbortButton.Text = Localization.LocalizeString ("Cancel", 68);
        win.OkButton.Text = Localization.LocalizeString ("Modify", 357);
        win.CommandButtonsRow = new Eto.Forms.StackLayout
        {
          Orientation = Eto.Forms.Orientation.Horizontal,
          Spacing = 6,
          HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Right,
          VerticalContentAlignment = Eto.Forms.VerticalAlignment.Center,
          Items =
            {
              helpbutton,
              new Eto.Forms.StackLayout(win.OkButton, win.AbortButton) { Orientation = Eto.Forms.Orientation.Horizontal, Spacing = 6 }
            }
        };

        var rc = win.ShowModal(RhinoEtoApp.MainWindow);
        if (rc != Result.Success)
          continue;

        // Each picked object is replaced in turn with a new annotation built from the model's
        // current state, and it keeps its own attributes.
        for (int i=0; i<go.ObjectCount; i++)
        {
          TObject objPrevious = go.Object(i).Object() as TObject;
          TGeometry geoNew = model.CreateCurrentAnnotation() as TGeometry;
          ObjectAttributes attr = objPrevious.Attributes;
          doc.Objects.Replace(objPrevious.Id, geoNew, attr);
        }
        doc.Views.Redraw();
      }
    }
  }
}
