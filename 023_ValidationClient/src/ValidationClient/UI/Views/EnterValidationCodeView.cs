/*
 * Shows the manual validation step: a link that opens the validation web page, a box bound to the
 * license's ValidationCode, and a link that switches back to automatic validation.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using ValidationClient.Views;
using ValidationClient.UI.ViewModels;

namespace ValidationClient.UI.Views
{
  public class EnterValidationCodeView : Panel
  {
    // VIEWMODEL
    private EnterValidationCode m_step;

    internal EnterValidationCodeView(EnterValidationCode step)
    {
      m_step = step;

      var restartValidationButton = new WrappingLinkLabel
      {
        Text = Rhino.UI.Localization.LocalizeString("Or, restart this validation wizard.", 426)
      };

      
      // Restarting clears the ManualValidationInProgress setting, which otherwise makes the
      // license validation form open straight onto this step, and then pushes a ConnectToServer
      // step.
      restartValidationButton.Click+= onGetValidationCodeAutomatically;


      var validateButton = new WrappingLinkLabel
      {
        Text = "https://validation.example/validate"
      };

      var validatingCodeTextbox = new TextBox
      {
        Size = new Size(280, -1),
      };

      // The binding uses the default two-way mode against the data context, which must be an
      // EnterValidationCode.
      validatingCodeTextbox.TextBinding.BindDataContext((EnterValidationCode r) => r.UiModel.License.Data.ValidationCode, (r, val) => r.UiModel.License.Data.ValidationCode = val);


      validateButton.Click+= (object sender, EventArgs e) =>
      {
        // Opens the link's own text, so changing the displayed address also changes where the link
        // goes.
        Application.Instance.Open(validateButton.Text);
      };


      Content = new TableLayout(
        new TableRow[] {
        new TableLayout(
          // Left / Right border
          new TableRow(
            // Validation link
            new TableCell(TableLayout.AutoSized(validateButton))
              ),

          new TableRow(
            // Label and account textbox
            new TableCell(TableLayout.AutoSized(validatingCodeTextbox))
              ),

          new TableRow(
            // Start over link
            new TableCell(TableLayout.AutoSized(restartValidationButton,new Padding(30)))),
          null)
        });

  }
    private void onGetValidationCodeAutomatically(object sender, EventArgs e)
    {
      Settings.DeleteSetting("ManualValidationInProgress");
      m_step.Controller.Push(new ConnectToServer(m_step.UiModel));
    }
  }
}
