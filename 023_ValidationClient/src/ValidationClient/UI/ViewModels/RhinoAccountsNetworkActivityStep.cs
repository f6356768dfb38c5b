/*
 * Wizard step that shows progress while a sign-in and add-license operation runs. OnShown cancels
 * any earlier run, creates a fresh cancellation source and starts LoginAndAddLicenseAsync with its
 * token. Back cancels that token. If the browser does not open, a link hides itself and reveals a
 * read-only text area with the URL to copy.
 */
using Eto.Forms;
using static TelteRa.Network.AsyncHttpServer;
using Rhino;
using Rhino.UI;
using RhinoCerveza.Validation;
using System;
using System.Threading;
using ValidationClient.UI.Models;
using ValidationClient.UI.Views;
using ZooCommon;

namespace ValidationClient.UI.ViewModels
{
  partial class RhinoAccountsNetworkActivityStep : BaseValidationStep
  {
    /// <summary>
    /// Replaced on each OnShown; Back cancels whichever source is current.
    /// </summary>
    CancellationTokenSource cancellationTokenSource;
    ProgressBar progressBar = new ProgressBar { Indeterminate = true };
    Label progressLabel = new Label { };
    Label descriptionLabel = new Label { };
    LinkButton browserDidntOpenButton = new LinkButton { };
    /// <summary>
    /// Transparent, read-only and hidden until the user clicks the browser link.
    /// </summary>
    TextArea URLLabel = new TextArea { BackgroundColor = new Eto.Drawing.Color(0, 0, 0, 0), Visible = false, ReadOnly = true };

    public RhinoAccountsNetworkActivityStep(LicenseUiModel uiModel) : base(uiModel)
    {
      Title = Localization.LocalizeString("Rhino Account", 480);
      progressLabel.TextAlignment = TextAlignment.Center;
      descriptionLabel.TextAlignment = TextAlignment.Center;
      browserDidntOpenButton.Text = Localization.LocalizeString("My Browser Didn't Open...", 481);
      browserDidntOpenButton.Click += BrowserDidntOpen_Click;
      BackButtonText = DefaultBackButtonText;
    }
    void BrowserDidntOpen_Click(object sender, EventArgs e)
    {
      browserDidntOpenButton.Visible = false;
      URLLabel.Visible = true;
      descriptionLabel.Text = Localization.LocalizeString("Copy and paste the link below in your browser:", 483);
    }

    public override void OnShown()
    {
      // A repeated show cancels the previous run, if it is still active, before starting another.
      if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
        cancellationTokenSource.Cancel();
      cancellationTokenSource = new CancellationTokenSource();
      // Started without awaiting, so OnShown returns at once while the operation runs.
      LoginAndAddLicenseAsync(cancellationTokenSource.Token);
    }

    public override bool OnBackButtonClicked()
    {
      // Dereferences the source directly, so OnShown must have run first.
      cancellationTokenSource.Cancel();
      return true;
    }

    public override Control GetMainContent()
    {
      // Two empty string rows add space above the progress label; the link button sits in a nested
      // row between empty cells.
      return new TableLayout(new TableRow[]
      {
        "",
        "",
        progressLabel,
        progressBar,
        descriptionLabel,
        new TableLayout(new []{  new TableRow(null, browserDidntOpenButton, null)}),
        URLLabel
      })
      { Spacing = new Eto.Drawing.Size(10, 10) };
    }
  }
}
