using System;
using System.Threading;
using System.Threading.Tasks;
using Rhino.UI;
using ValidationClient.UI.Models;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  partial class RhinoAccountsNetworkActivityStep
  {
    /// <summary>
    /// Logs in to the online account through the licence client (the browser opens; its address is offered when it
    /// does not), then closes the wizard with the account as the licence's place, so the licence client asks the
    /// account for a lease. A failed login shows the error step; a cancelled one stays here.
    /// </summary>
    async void LoginAndAddLicenseAsync(CancellationToken cancellationToken)
    {
      progressLabel.Text = Localization.LocalizeString("Logging in to your Rhino Account...", 482);
      var progress = new Progress<Tuple<string, string>>(p =>
      {
        descriptionLabel.Text = p.Item1;
        URLLabel.Text = p.Item2 ?? "";
        browserDidntOpenButton.Visible = p.Item2 != null && !URLLabel.Visible;
      });
      try
      {
        if (UiModel.CloudZooLoginAsync == null)
          throw new InvalidOperationException(Localization.LocalizeString("Logging in is not available.", 484));
        await UiModel.CloudZooLoginAsync(cancellationToken, progress);
        UiModel.Registration.Save();
        UiModel.License.NodeType = LicenseNodeType.LoanedOutToYou;
        UiModel.SkipLoginPrompt = true;
        UiModel.Result = LicenseUiModelResult.CloudZoo;
        Controller.Close();
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception e)
      {
        Controller.Push(new ErrorStep(UiModel, e.Message, e.GetType().FullName, 0, ErrorStep.DefaultSupportContact));
      }
    }
  }
}
