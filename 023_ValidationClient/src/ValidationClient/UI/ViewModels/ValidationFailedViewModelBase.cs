/*
 * Base step for validation failures that keeps the server's error response for use by subclasses.
 * Next closes the wizard with an undefined result, Back returns to ConnectToServer, and the link
 * opens the support page in the default browser. Two protected handlers support a cloud sign-in.
 * Both close the wizard with a CloudZoo result, a skipped login prompt and a new license of type
 * LoanedOutToYou; the second first runs the model's logout action, if one is set.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.Views;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
    internal class ValidationFailedViewModelBase : BaseValidationStep
    {
        protected ValidationErrorResponse ErrorResponse { get; set; }

        public ValidationFailedViewModelBase(LicenseUiModel uiModel, ValidationErrorResponse errorResponse) : base(uiModel)
        {
            Title = string.Format(Localization.LocalizeString("Validation Failed", 149), uiModel.ZooClientParameters.ProductTitle);
            NextButtonText = Localization.LocalizeString("Close", 62);
            LinkText = Localization.LocalizeString("Contact support...", 503);

            ErrorResponse = errorResponse;
        }

        public override void OnLinkClicked()
        {
            System.Diagnostics.Process.Start("https://www.vendor.example/support");
        }

        public override bool OnNextButtonClicked()
        {
            UiModel.Result = LicenseUiModelResult.Undefined;
            Controller.Close();
            return false;
        }

        public override bool OnBackButtonClicked()
        {
            Controller.Push(new ConnectToServer(UiModel));
            return true;
        }

        protected void OnLoginButtonClicked(object sender, EventArgs e)
        {
            UiModel.Result = LicenseUiModelResult.CloudZoo;
            UiModel.SkipLoginPrompt = true;
            // The previous license object is replaced, not changed, before the wizard closes.
            UiModel.License = new ZooLicense();
            UiModel.License.NodeType = LicenseNodeType.LoanedOutToYou;
            Controller.Close();
        }

        protected void OnLoginAsSomeoneElseClicked(object sender, EventArgs e)
        {
            // Without a logout action this behaves exactly like OnLoginButtonClicked.
            if (UiModel.CloudZooLogoutAction != null)
                UiModel.CloudZooLogoutAction();
            OnLoginButtonClicked(sender, e);
        }

        protected BulletListLayout CreateBulletListLayout()
        {
            return new BulletListLayout
            {
                Padding = 5,
                Spacing = new Size(5, 5),
            };
        }
    }
}
