/*
 * Provides the Eto content of the elevation options dialog. It has no event handlers: each control
 * binds to a Make2DProperties property through the DataContext it inherits from the dialog, so
 * toggling a box or typing a name updates the model directly. The visible layout is a header, an
 * object-properties radio list, four output checkboxes, then a separator and a layer name text
 * box. The clipping-plane checkbox is enabled only when the command found clipping planes tied to
 * the viewport.
 */
using System;
using System.Reflection;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Localization = Rhino.UI.Localization;

namespace Commands.Commands.Make2DCommand
{
  public class ElevationPanel : Panel
  {
    private static readonly Assembly g_assembly = typeof(ElevationPanel).Assembly;
    public ElevationPanel(bool isClippingPlanes)
    {
      var optionsLabel = new LabelSeparator { Text = Localization.LocalizeString("Output options", g_assembly, 780) };

      // These English strings are passed to LocalizeString as the text to translate, each with its
      // own numeric id.
      const string showTangents = "Create tangent edges";
      const string showHiddenLines = "Create hidden lines";
      const string showProjection = "Create scene silhouette";
      const string useClippingPlanes = "Ignore clippingplanes";

      var elevLabelSeparator = new LabelSeparator { Text = Localization.LocalizeString("Elevation name", g_assembly, 786) };
      var tangetEdgesBox = new CheckBox()
      {
        Text = Localization.LocalizeString(showTangents, g_assembly, 788)
      };
      tangetEdgesBox.CheckedBinding.BindDataContext((Make2DProperties m) => m.ShowTangents);
      var hiddenLinesBox = new CheckBox
      {
        Text = Localization.LocalizeString(showHiddenLines, g_assembly, 789)
      };
      hiddenLinesBox.CheckedBinding.BindDataContext((Make2DProperties m) => m.CreateHidden);
      var projectedBox = new CheckBox
      {
        Text = Localization.LocalizeString(showProjection, g_assembly, 790)
      };
      projectedBox.CheckedBinding.BindDataContext((Make2DProperties m) => m.CreateSceneSilhouette);
      // This box is disabled when no clipping planes are tied to the viewport, though its binding
      // still holds the model value.
      var useclippingPlanesBox = new CheckBox
      {
        Text = Localization.LocalizeString(useClippingPlanes, g_assembly, 791),
        Enabled = isClippingPlanes
      };
      useclippingPlanesBox.CheckedBinding.BindDataContext((Make2DProperties m) => m.CreateClippingPlaneIntersections);

      var layerName = new TextBox();
      // The text box is bound in both directions to LayerName, so the name typed here is the one
      // the command later saves.
      layerName.BindDataContext(c => c.Text, (Make2DProperties m) => m.LayerName);

      var preview = new ImageView
      {
        Size = new Eto.Drawing.Size(70, 80)
      };
      preview.BindDataContext(c => c.Image, (Make2DProperties m) => m.PreviewBitmap);

      // The two radio items are the localized choices whose selected value binds to
      // OutputProperties.
      var choices = new RadioButtonList
      {
        Orientation = Orientation.Vertical,
        Spacing = MinimumSize,
        Items =
        {
          Localization.LocalizeString("From input", g_assembly, 877),
          Localization.LocalizeString("By layer", g_assembly, 878)
        }
      };

      choices.SelectedValueBinding.BindDataContext((Make2DProperties m) => m.OutputProperties);

      // The stacked layout stretches its children horizontally. The radio list sits in a nested
      // table with a blank first cell, which indents it under the "Object properties" row.
      Content = new StackLayout()
      {
        HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Stretch,
        Items =
        {
          optionsLabel,
          new TableLayout
          {
            Padding = 10,
            Rows =
            {
              new TableRow(Localization.LocalizeString("Object properties", g_assembly, 879)),
              new TableLayout()
              {
                Padding = 5,
                Rows =
                {
                  new TableRow("   ",choices)
                }
              },
              new TableRow(tangetEdgesBox),
              new TableRow(hiddenLinesBox),
              new TableRow(projectedBox),
              new TableRow(useclippingPlanesBox)
            }
          },
          elevLabelSeparator,
          new TableLayout
          {
            Padding = 10,
            Rows =
            {
              new TableRow(layerName)
            }
          },
        }
      };
    }
  }
}
