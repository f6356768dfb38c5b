/*
 * Builds the Make2D options dialog body as one table of controls, each bound to a property of the
 * Make2DProperties data context, so edits go straight into the model and model changes show in the
 * controls. The panel reads and writes no settings itself.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Localization = Rhino.UI.Localization;

namespace Commands.Commands.Make2DCommand
{
  /// <summary>
  /// The "2-D Drawing Options" dialog content, bound to a Make2DProperties data context: layout,
  /// the view to draw, the object properties of the output, what is drawn, and the output layer
  /// name. Clipping plane intersections are offered only when the document has clipping planes.
  /// </summary>
  class Make2DPanel : Panel
  {
    static readonly Assembly g_assembly = typeof(Make2DPanel).Assembly;

    public Make2DPanel(bool isClippingPlanes)
    {
      // Each layout value's label uses its own localization id, 1334 plus the enum's integer
      // value.
      var layout = new EnumRadioButtonList<LayoutStyle>
      {
        Orientation = Orientation.Vertical,
        GetText = v => Localization.LocalizeString(LayoutText(v), g_assembly, 1334 + (int)v)
      };
      layout.SelectedValueBinding.BindDataContext((Make2DProperties m) => m.LayoutStyle);

      var views = new DropDown();
      // The drop-down's items come from ViewNames and its selection from ViewIndex, so the chosen
      // index is a position in that same list.
      views.BindDataContext(c => c.DataStore, (Make2DProperties m) => m.ViewNames);
      views.SelectedIndexBinding.BindDataContext((Make2DProperties m) => m.ViewIndex);

      var properties = new EnumRadioButtonList<OutputProperties>
      {
        Orientation = Orientation.Vertical,
        GetText = v => Localization.LocalizeString(PropertiesText(v), g_assembly, 1338 + (int)v)
      };
      properties.SelectedValueBinding.BindDataContext((Make2DProperties m) => m.OutputProperties);

      var clipping = Check("Create clipping plane intersections", 1341, m => m.CreateClippingPlaneIntersections);
      // Without clipping planes the box is greyed out but still bound, so it shows the stored
      // value and the user cannot change it.
      clipping.Enabled = isClippingPlanes;

      var layer_name = new TextBox();
      layer_name.TextBinding.BindDataContext((Make2DProperties m) => m.LayerName);

      var preview = new ImageView { Size = new Size(70, 80) };
      // The 70 by 80 size matches the bitmap PreviewBitmap creates, and the image rebinds when a
      // LayoutStyle change raises a PreviewBitmap notice.
      preview.BindDataContext(c => c.Image, (Make2DProperties m) => m.PreviewBitmap);

      // Rows run top to bottom in dialog order, and the closing null row takes up any spare height
      // so the controls stay at the top.
      Content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(6, 6),
        Rows =
        {
          new LabelSeparator { Text = Localization.LocalizeString("Layout", g_assembly, 1342) },
          new TableRow(layout, preview),
          new TableRow(new Label { Text = Localization.LocalizeString("View", g_assembly, 1343) }, views),
          new LabelSeparator { Text = Localization.LocalizeString("Object properties", g_assembly, 879) },
          properties,
          new LabelSeparator { Text = Localization.LocalizeString("Options", g_assembly, 1344) },
          Check("Create hidden lines", 789, m => m.CreateHidden),
          Check("Show tangent edges", 788, m => m.ShowTangents),
          Check("Create scene silhouette", 790, m => m.CreateSceneSilhouette),
          clipping,
          Check("Show viewport rectangle", 1345, m => m.ShowViewRectangle),
          Check("Group output", 1346, m => m.CreateGroup),
          Check("Register with previous drawings of the view", 1347, m => m.RegisterWithPrevious),
          new LabelSeparator { Text = Localization.LocalizeString("Layer name", g_assembly, 1348) },
          layer_name,
          null
        }
      };
    }

    static string LayoutText(LayoutStyle style)
    {
      switch (style)
      {
        case LayoutStyle.CPlane: return "CPlane";
        case LayoutStyle.Us4View: return "4-View (US)";
        case LayoutStyle.Eu4View: return "4-View (EU)";
        // Any value not named above, such as the default ViewProjection, gets the current-view
        // label.
        default: return "Current view";
      }
    }

    static string PropertiesText(OutputProperties properties)
    {
      switch (properties)
      {
        case OutputProperties.ByOutputLayers: return "By output layers";
        case OutputProperties.MaintainSourceLayers: return "Maintain source layers";
        default: return "From input objects";
      }
    }

    static CheckBox Check(string text, int id, Expression<Func<Make2DProperties, bool>> property)
    {
      var check = new CheckBox { Text = Localization.LocalizeString(text, g_assembly, id) };
      // Eto check boxes hold a nullable bool, so the conversion wraps the model's bool and stores
      // a null state as false, so the model never receives null.
      check.CheckedBinding.BindDataContext(Binding.Property(property).Convert(v => (bool?)v, v => v ?? false));
      return check;
    }
  }
}
