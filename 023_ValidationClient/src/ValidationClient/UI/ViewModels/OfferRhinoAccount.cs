/*
 * Wizard step titled License Location whose page is an OfferRhinoAccountView bound to this step,
 * with a Back button.
 */
using System.Collections.Generic;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using RhinoCerveza.Validation;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;

namespace ValidationClient.UI.ViewModels
{
  class OfferRhinoAccount : BaseValidationStep
  {
    Control m_content;

    List<string> m_parts = new List<string>();

    public OfferRhinoAccount(LicenseUiModel uiModel) : base(uiModel)
    {
      this.Title = Localization.LocalizeString("License Location", 471);

      this.BackButtonText = DefaultBackButtonText;

    }

    public override Control GetMainContent()
    {
      // Builds the view on the first call and returns that same instance on every later call.
      return m_content ?? (m_content = new OfferRhinoAccountView(this));
    }
  }
}
