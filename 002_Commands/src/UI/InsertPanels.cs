/*
 * Builds the dialog content for inserting blocks and the dialog for editing a block definition.
 * InsertPanel binds each of its controls to an InsertCommandViewModel through the data context, so
 * it shows values only once a caller sets that context. BlockPropertiesPanel instead binds its
 * fields straight to the view model's CommandArgs object. The returned dialog also carries the
 * view model as its data context.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Forms;
using Commands.ViewModels;

namespace Commands.UI
{
  /// <summary>
  /// The Insert dialog's content, bound to an InsertCommandViewModel: the block to insert, insert
  /// as block, grouped objects or objects, and the insertion point, scale and rotation prompts.
  /// </summary>
  class InsertPanel : Panel
  {
    /// <summary>
    /// distanceDisplayPrecision sets the decimal places of the scale stepper, e.g. 3 shows a scale
    /// of 1 as 1.000.
    /// </summary>
    public InsertPanel(string previewDisplayMode, string previewProjection, int distanceDisplayPrecision)
    {
      var blocks = new ListBox { Height = 150 };
      blocks.BindDataContext(c => c.DataStore, (InsertCommandViewModel m) => m.Blocks);
      // The selected value is cast to InsertInstanceOptions; a selection of any other type, or no
      // selection, gives SelectedBlock a null value.
      blocks.SelectedValueBinding.Convert(v => v as InsertInstanceOptions, v => v).BindDataContext((InsertCommandViewModel m) => m.SelectedBlock);

      var insert_as = new RadioButtonList { Orientation = Orientation.Vertical };
      insert_as.Items.Add(Localization.LocalizeString("Block instance", 1371));
      insert_as.Items.Add(Localization.LocalizeString("Group", 1372));
      insert_as.Items.Add(Localization.LocalizeString("Individual objects", 1373));
      // InsertAs is the index of the chosen button in the order added: 0 block instance, 1 group,
      // 2 individual objects. Reordering the items changes what each index means.
      insert_as.SelectedIndexBinding.BindDataContext((InsertCommandViewModel m) => m.InsertAs);

      var point = new CheckBox { Text = Localization.LocalizeString("Prompt for insertion point", 1374) };
      point.CheckedBinding.BindDataContext((InsertCommandViewModel m) => m.PromptInsertionPoint);
      var scale_prompt = new CheckBox { Text = Localization.LocalizeString("Prompt for scale", 1376) };
      scale_prompt.CheckedBinding.BindDataContext((InsertCommandViewModel m) => m.PromptScale);
      // A minimum of 0 keeps the uniform scale from going negative; no maximum is set.
      var scale = new NumericStepper { DecimalPlaces = distanceDisplayPrecision, MinValue = 0 };
      scale.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.UniformScale);
      var rotation_prompt = new CheckBox { Text = Localization.LocalizeString("Prompt for rotation", 1377) };
      rotation_prompt.CheckedBinding.BindDataContext((InsertCommandViewModel m) => m.PromptRotation);
      // The rotation has no limits, so values above 360 or below 0 pass through to
      // RotationDegrees.
      var rotation = new NumericStepper { DecimalPlaces = 2 };
      rotation.ValueBinding.BindDataContext((InsertCommandViewModel m) => m.RotationDegrees);

      // Only the block list row scales, so extra dialog height goes to the list.
      Content = new TableLayout
      {
        Padding = new Padding(6),
        Spacing = new Size(6, 6),
        Rows =
        {
          new TableRow(blocks) { ScaleHeight = true },
          insert_as,
          point,
          new TableRow(scale_prompt, scale),
          new TableRow(rotation_prompt, rotation)
        }
      };
    }
  }

  /// <summary>
  /// The block properties dialog: name, description, link and linked-file update settings.
  /// </summary>
  static class BlockPropertiesPanel
  {
    public static CommandDialog CreateDialog(BlockPropertiesViewModel viewModel, bool readOnlyName)
    {
      // These fields bind to the args object itself, not to the data context, so they keep editing
      // args even if the dialog's DataContext changes.
      var args = viewModel.CommandArgs;
      // readOnlyName leaves the name visible but not editable.
      var name = new TextBox { ReadOnly = readOnlyName };
      name.TextBinding.Bind(args, a => a.BlockName);
      var description = new TextArea { Height = 60 };
      description.TextBinding.Bind(args, a => a.BlockDescription);
      var url = new TextBox();
      url.TextBinding.Bind(args, a => a.Url);
      var url_description = new TextBox();
      url_description.TextBinding.Bind(args, a => a.UrlDescription);
      // Each dropdown lists the values of its enum and writes the chosen one back to args.
      var update = new EnumDropDown<InstanceDefinitionUpdateType>();
      update.SelectedValueBinding.Bind(args, a => a.UpdateType);
      var layers = new EnumDropDown<InstanceDefinitionLayerStyle>();
      layers.SelectedValueBinding.Bind(args, a => a.LayerStyle);
      // The view model becomes the dialog's data context, so data-context bindings inside the
      // dialog resolve against it.
      return new CommandDialog
      {
        Title = Localization.LocalizeString("Block Definition Properties", 1378),
        DataContext = viewModel,
        Content = new TableLayout
        {
          Padding = new Padding(6),
          Spacing = new Size(6, 6),
          Rows =
          {
            new TableRow(new Label { Text = Localization.LocalizeString("Name:", 1379) }, name),
            new TableRow(new Label { Text = Localization.LocalizeString("Description:", 1380) }, description),
            new TableRow(new Label { Text = Localization.LocalizeString("URL:", 1381) }, url),
            new TableRow(new Label { Text = Localization.LocalizeString("URL description:", 1382) }, url_description),
            new TableRow(new Label { Text = Localization.LocalizeString("Update type:", 1383) }, update),
            new TableRow(new Label { Text = Localization.LocalizeString("Layers:", 1384) }, layers)
          }
        }
      };
    }
  }
}
