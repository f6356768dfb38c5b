/*
 * Offers a choice between adding the license to an online account and keeping it on this computer
 * only, with a link to further guidance. Choosing the account pushes a network-activity step onto
 * the controller. The local choice asks for confirmation, then saves the registration, records a
 * Standalone result on the shared UI model and closes the controller.
 */
using System;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  internal class OfferRhinoAccountView : Panel
  {
    OfferRhinoAccount m_step;

    public OfferRhinoAccountView(OfferRhinoAccount step)
    {
      m_step = step;

      var layout = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Center,

        Spacing = 10
      };
      StackLayout whatHappened = new StackLayout
      {
        Orientation = Orientation.Horizontal,
        HorizontalContentAlignment = HorizontalAlignment.Left,
        Spacing = 0
      };
      // Two empty text items act as vertical space above the prompt.
      layout.Items.Add("");
      layout.Items.Add("");

      layout.Items.Add(Localization.LocalizeString("To use your license anywhere:", 488));


      var loginButton = new Button
      {
        Text = Localization.LocalizeString("Add To Your Rhino Account", 490),
      };
      loginButton.Click += LoginButton_Click;
      // Expand is false, so the centred button takes no extra vertical space in the stack.
      layout.Items.Add(new StackLayoutItem(loginButton, HorizontalAlignment.Center, false));

      layout.Items.Add("or");

      var thisComputerOnlyButton = new Button
      {
        Text = Localization.LocalizeString("Use Only on This Computer", 504)
      };
      thisComputerOnlyButton.Click += SingleComputerButton_Click;
      layout.Items.Add(thisComputerOnlyButton);

      var learnMoreLink = new WrappingLinkLabel
      {
        Text = Localization.LocalizeString("Help me decide...", 489)
      };
      learnMoreLink.Click += LearnMoreLink_Click;

      layout.Items.Add(learnMoreLink);


      Content = layout;
    }

    void SingleComputerButton_Click(object sender, EventArgs e)
    {
      // The controller is passed as the owner; if it is not a Dialog, the cast yields null. Any
      // answer other than Yes leaves everything unchanged and the page stays open.
      var result = MessageBox.Show(m_step.Controller as Dialog, Localization.LocalizeString("To use this license on another computer in the future, you will first need to remove it from this computer.\r\n\r\nAre you sure you want to use your license only on this computer?", 478),
        Localization.LocalizeString("This computer only?", 479), MessageBoxButtons.YesNo, MessageBoxType.Warning, MessageBoxDefaultButton.Default);
      if (DialogResult.Yes == result)
      {
        // Saving comes before setting the result and closing, so the registration is stored before
        // the caller sees Standalone.
        m_step.UiModel.Registration.Save();
        m_step.UiModel.Result = LicenseUiModelResult.Standalone;
        m_step.Controller.Close();
      }
    }

    void LearnMoreLink_Click(object sender, EventArgs e)
    {
      // Opens the guidance page with the system's default handler.
      System.Diagnostics.Process.Start("https://www.cadvendor.example/go/about-accounts");
    }

    void ThisComputerOnlyLabel_Click(object sender, EventArgs e)
    {
      m_step.UiModel.Registration.Save();
      m_step.UiModel.Result = LicenseUiModelResult.Standalone;
      m_step.Controller.Close();
    }

    void LoginButton_Click(object sender, EventArgs e)
    {
      m_step.Controller.Push(new RhinoAccountsNetworkActivityStep(m_step.UiModel));
    }
  }
}
