/*
 * Builds a small form for a dimension style. The style name and model space scale are edited
 * through two-way bindings to the StyleViewModel data context. The adjusted text height from the
 * view model is shown as plain text. A button asks the view model to scale the current style.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Panel for editing the name and scale of a dimension style and finally scaling all
  /// the sizes of the current dimension style.
  /// </summary>
  class StyleNameAndScalePanel : StyleBasePanel
  {
    [SuppressMessage("ReSharper", "PublicConstructorInNonPublicClass", Justification = "Only used by this library at runtime")]
    public StyleNameAndScalePanel() : base(true)
    {
      var styleNameLabel = NewEditControlLabel(Localization.LocalizeString("Style name:", this, 1046));
      var styleNameTextBox = new TextBox();
      styleNameTextBox.TextBinding.BindDataContext((StyleViewModel m) => m.Name);

      var modelSpaceScaleLabel = NewEditControlLabel(Localization.LocalizeString("Model space scale:", 969));
      var modelSpaceScaleNUD = NewNumericStepper(4, 0.1, 0.0001);
      modelSpaceScaleNUD.BindDataContext(c => c.Value, (StyleViewModel m) => m.ModelSpaceScale);

      var scaledTextHeightLabel = NewEditControlLabel(Localization.LocalizeString("Adjusted text height:", 970));
      var scaledTextHeightText = new Label { VerticalAlignment = VerticalAlignment.Center };
      // A Label cannot be edited, so this binding only carries ScaledTextHeight from the view
      // model into the text.
      scaledTextHeightText.BindDataContext(c => c.Text, (StyleViewModel m) => m.ScaledTextHeight);

      var scaleButton = new Button { Text = Localization.LocalizeString("Scale all sizes", 101) };
      // The null-conditional call makes the click do nothing while StyleViewModel is null;
      // otherwise the panel passes itself to ScaleCurrentStyle.
      scaleButton.Click += (object sender, EventArgs args) => StyleViewModel?.ScaleCurrentStyle(this);

      var content = new TableLayout();
      content.Padding = 0;
      content.Spacing = global::Commands.UI.AnnotationStyles.StandardLayout.Spacing;
      // Row 0
      content.Rows.Add(new TableRow(styleNameLabel, styleNameTextBox));

      // Row 1
      content.Rows.Add(new TableRow(modelSpaceScaleLabel, modelSpaceScaleNUD));


      content.Rows.Add(new TableRow(scaledTextHeightLabel, scaledTextHeightText));
      // The empty filler row sits between the fields and the button, so the scale button ends up
      // as the bottom row.
      content.Rows.Add(null); // the filler
      content.Rows.Add(new TableRow(scaleButton));

      Content = content;
    }
  }
}
