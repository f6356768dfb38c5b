/*
 * Builds the Licenses page of the options dialog and the view models behind its list of licenses.
 * OptionsDialogPages creates one page and adds it to the supplied list. The page creates its panel
 * only when first asked and calls InitLicenseList on it each time the page becomes active.
 * LicenseCollection rebuilds itself from LicenseUtils.GetLicenseStatus, leaving out two product
 * ids, and wraps each remaining status in a License. Each License turns its status into display
 * strings, an icon and button-enabled flags. Its click handlers call LicenseUtils or RhinoApp,
 * then replace or edit Status and call Redraw so bound controls read the new values.
 */
using System.Collections.Generic;
using Rhino.Runtime;
using Commands.UI;
using Rhino.PlugIns;
using Rhino.UI;
using Eto.Drawing;
using Rhino;
using System.Collections.ObjectModel;
using System;
using Rhino.UI.Controls;

namespace Commands.ViewModels
{
  class LicenseOptionsViewModel : Rhino.UI.ViewModel
  {
    private LicenseCollection m_licenses;
    /// <summary>
    /// Created on first read and reused afterwards; the collection keeps this view model as its
    /// Parent.
    /// </summary>
    public LicenseCollection LicenseCollection => m_licenses ?? (m_licenses = new LicenseCollection(this));

    /// <summary>
    /// Holds the page made by the latest OptionsDialogPages call; each call replaces it with a new
    /// page.
    /// </summary>
    private static LicenseOptionsPage g_page;
    internal static void OptionsDialogPages(List<OptionsDialogPage> pages)
    {
      g_page = new LicenseOptionsPage();
      pages.Add(g_page);
    }

    class LicenseOptionsPage : OptionsDialogPage
    {
      private LicenseOptionsPanel m_license_panel;
      public LicenseOptionsPage() : base("Licenses")
      {

      }

      public override string LocalPageTitle => Localization.LocalizeString("Licenses", this, 33);

      /// <summary>
      /// The panel is built on the first request only, so until then the null-conditional call in
      /// OnActivate does nothing.
      /// </summary>
      public override object PageControl => m_license_panel ?? (m_license_panel = new LicenseOptionsPanel());

      public override void OnHelp()
      {
        RhinoHelp.Show("options/licenses.htm");
      }

      private System.Drawing.Image m_page_image;
      public override System.Drawing.Image PageImage => m_page_image ?? (m_page_image = CommandsPlugIn.GetImage("licenses.png"));

      /// <summary>
      /// Refreshes the license list each time the page is activated; deactivation leaves the list
      /// as it is.
      /// </summary>
      public override bool OnActivate(bool active)
      {
        if (active)
        {
          m_license_panel?.InitLicenseList();
        }
        return true;
      }
    }
  }

  class LicenseCollection : ObservableCollection<License>
  {
    public LicenseOptionsViewModel Parent { get; private set; }

    public LicenseCollection(LicenseOptionsViewModel parent)
    {
      Parent = parent;
    }

    /// <summary>
    /// Clears first so repeated calls don't duplicate entries; a null result from GetLicenseStatus
    /// leaves the collection empty.
    /// </summary>
    public void Initialize()
    {
      this.Clear();
      var statuses = LicenseUtils.GetLicenseStatus();
      if (statuses == null)
        return;
      foreach (var status in statuses)
      {
        // Statuses whose product id equals either of these two build constants never appear in the
        // list.
        if (status.ProductId == RhinoBuildConstants.LICENSE_GUID_V6_WIP || status.ProductId == RhinoBuildConstants.LICENSE_GUID_THIS_VERSION)
          continue;
        Add(new License(this, status));
      }
    }
  }

  class License : ViewModel
  {
    public LicenseStatus Status { get; private set; }
    public LicenseCollection Parent { get; private set; }
    /// <summary>
    /// Shared fallback icon, loaded once by the first License constructed; Windows and other
    /// platforms load different resources.
    /// </summary>
    static Image g_default_image;

    public License(LicenseCollection parent, LicenseStatus status)
    {
      if (g_default_image == null)
        g_default_image = HostUtils.RunningOnWindows
          ? Icon.FromResource("Commands.Resources.unloaded_plugin.png", (System.Reflection.Assembly)null)
          : Icon.FromResource("Commands.Resources.rhino.png", (System.Reflection.Assembly)null);
      Status = status;
      Parent = parent;
    }

    public bool IsValid => Status != null;

    /// <summary>
    /// Off Windows, or with no status, the fallback is returned; on Windows a status icon is
    /// converted to Eto when present, otherwise the fallback is used.
    /// </summary>
    public Image ProductIcon
    {
      get
      {
        if (IsValid && HostUtils.RunningOnWindows)
        {
          return Status.ProductIcon != null ? Status.ProductIcon.ToEto(true) : g_default_image;
        }
        return g_default_image;
      }
    }

    public string LicenseTitle => IsValid && !string.IsNullOrEmpty(Status.LicenseTitle)
      ? Status.LicenseTitle
      : Localization.LocalizeString("<Unknown Product>", 75);

    /// <summary>
    /// Non-cloud types with a serial show "Serial Number: X". CloudZoo with a serial shows "Unique
    /// ID: X" only while the lease is valid, otherwise an empty string. No status or an empty
    /// serial shows the serial label with an unknown placeholder.
    /// </summary>
    public string SerialNumber
    {
      get
      {
        if (IsValid && !string.IsNullOrEmpty(Status.SerialNumber))
        {
          if (Status.LicenseType != Rhino.PlugIns.LicenseType.CloudZoo)
            return string.Format(Localization.LocalizeString("Serial Number: {0}", 14), Status.SerialNumber);
          return Status.CloudZooLeaseIsValid
            ? string.Format(Localization.LocalizeString("Unique ID: {0}", 474), Status.SerialNumber)
            : "";
        }
        return string.Format(Localization.LocalizeString("Serial Number: {0}", 14), Localization.LocalizeString("<Unknown>", 76));
      }
    }

    public string LicenseType
    {
      get
      {
        if (IsValid)
        {
          switch (Status.LicenseType)
          {
            case Rhino.PlugIns.LicenseType.CloudZoo:
              // An invalid lease returns only the lease message and skips the account details
              // built below.
              if (!Status.CloudZooLeaseIsValid)
                return string.Format(Localization.LocalizeString("Your Lease is no longer valid.", 589), Status.ExpirationDate - DateTime.Now);
              var ret = Localization.LocalizeString("Rhino Accounts License", 541);
              if (!string.IsNullOrWhiteSpace(Status.RegisteredOwner))
                ret += "\n" + string.Format(Localization.LocalizeString("In use by: {0}", 590), Status.RegisteredOwner);
              // The organization is added only when an owner is also shown, so it follows the
              // owner line, e.g. "In use by: A (B)".
              if (!string.IsNullOrWhiteSpace(Status.RegisteredOrganization) &&
                  !string.IsNullOrWhiteSpace(Status.RegisteredOwner))
                ret += string.Format(Localization.LocalizeString(" ({0})", 592), Status.RegisteredOrganization);
              // The lease expiry is optional; when present it is converted to local time and added
              // on its own line.
              if (Status.CloudZooLeaseExpiration != null)
                ret += "\n" + string.Format(Localization.LocalizeString("Offline access until: {0}", 591),
                         Status.CloudZooLeaseExpiration.Value.ToLocalTime());
              return ret;
            case Rhino.PlugIns.LicenseType.Network:
              return Localization.LocalizeString("Zoo: License Released", 15);
            case Rhino.PlugIns.LicenseType.NetworkCheckedOut:
              // Only the short date of the check-out expiry is shown; with no expiry the license
              // is reported as checked out indefinitely.
              if (Status.CheckOutExpirationDate.HasValue)
              {
                var local = Status.CheckOutExpirationDate.Value;
                return string.Format(Localization.LocalizeString("Zoo: License Checked Out Until {0}", 16),
                  local.ToShortDateString());
              }
              return Localization.LocalizeString("Zoo: License Checked Out Indefinitely", 17);
            case Rhino.PlugIns.LicenseType.NetworkLoanedOut:
              return Localization.LocalizeString("Zoo: License In Use", 18);
            case Rhino.PlugIns.LicenseType.Standalone:
              return Localization.LocalizeString("Standalone License", 19);
            default:
              return Localization.LocalizeString("Unknown license type", 20);
          }
        }
        return Localization.LocalizeString("Unknown license type", 20);
      }
    }

    /// <summary>
    /// The code treats a non-null product icon as the sign that the plug-in is loaded.
    /// </summary>
    public bool IsPlugInLoaded => IsValid && Status.ProductIcon != null;

    public bool IsEvaluation => IsValid && Status.BuildType == LicenseBuildType.Evaluation;

    public bool IsStandalone => IsValid && Status.LicenseType == Rhino.PlugIns.LicenseType.Standalone;

    public bool IsNetworkLoanedOut => IsValid && Status.LicenseType == Rhino.PlugIns.LicenseType.NetworkLoanedOut;

    public bool IsNetworkCheckedOut => IsValid && Status.LicenseType == Rhino.PlugIns.LicenseType.NetworkCheckedOut;

    public string BuyButtonText => Localization.LocalizeString("Buy a license", this, 73);

    public bool BuyButtonEnabled => IsEvaluation;

    public string CheckOutButtonText => Localization.LocalizeString("Check Out", this, 11);

    /// <summary>
    /// Check-out and check-in each need their own network state and a non-evaluation build, so at
    /// most one of the two is enabled at a time.
    /// </summary>
    public bool CheckOutButtonEnabled => IsNetworkLoanedOut && !IsEvaluation;

    public string CheckInButtonText => Localization.LocalizeString("Check In", this, 12);

    public bool CheckInButtonEnabled => IsNetworkCheckedOut && !IsEvaluation;

    public string ChangeButtonText => Localization.LocalizeString("Change your license key", this, 607);

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so a CloudZoo license enables the button whatever its
    /// serial. Other types need a status, a non-empty serial, and Standalone or NetworkLoanedOut.
    /// </summary>
    public bool ChangeButtonEnabled => IsValid 
                                       && !string.IsNullOrEmpty(Status.SerialNumber) 
                                       && (IsStandalone || IsNetworkLoanedOut) 
                                       || Status.LicenseType == Rhino.PlugIns.LicenseType.CloudZoo;

    public void BuyButtonClicked()
    {
      if (!IsValid || !IsEvaluation)
        return;
      LicenseUtils.ShowBuyLicenseUi(Status.ProductId);
    }

    /// <summary>
    /// After a successful check-out the status is fetched again rather than edited in place; a null
    /// re-fetch keeps the old status and skips the redraw.
    /// </summary>
    public void CheckOutButtonClicked()
    {
      if (!IsValid || !IsNetworkLoanedOut)
        return;
      if (!LicenseUtils.CheckOutLicense(Status.ProductId))
        return;
      var s = LicenseUtils.GetOneLicenseStatus(Status.ProductId);
      if (s == null)
        return;
      Status = s;
      Redraw();
    }

    public void CheckInButtonClicked()
    {
      if (!IsValid || !IsNetworkCheckedOut)
        return;
      if (!LicenseUtils.CheckInLicense(Status.ProductId)) 
        return;
      // Check-in edits the existing status's type instead of fetching a new status, then redraws,
      // which enables Check Out again and disables Check In.
      Status.LicenseType = Rhino.PlugIns.LicenseType.NetworkLoanedOut;
      Redraw();
    }

    public void ChangeButtonClicked()
    {
      if (!IsValid) return;
      var changed = false;
      // The two Rhino product ids go through the Rhino license prompt, which is passed whether the
      // current license is not CloudZoo; any other product changes its key through its plug-in id.
      if (Status.ProductId == RhinoBuildConstants.LICENSE_GUID_THIS_VERSION ||
          Status.ProductId == RhinoBuildConstants.LICENSE_GUID_PREV_VERSION)
      {
        changed = RhinoApp.AskUserForRhinoLicense(Status.LicenseType != Rhino.PlugIns.LicenseType.CloudZoo, null);
      }
      else
      {
        changed = RhinoApp.ChangeLicenseKey(Status.PluginId);
      }

      // Nothing is refreshed or announced unless a change is reported; the confirmation appears
      // only after a non-null status was fetched and redrawn.
      if (!changed) return;
      var s = LicenseUtils.GetOneLicenseStatus(Status.ProductId);
      if (s == null) return;
      Status = s;
      Redraw();
      Dialogs.ShowMessage(
        Localization.LocalizeString("Your license has been changed.", 87),
        Localization.LocalizeString("Licenses", 88), ShowMessageButton.OK, ShowMessageIcon.Information);
    }

    /// <summary>
    /// Raises change notifications for the display and enabled-state properties after Status
    /// changes; the button texts and the Is* flags are not raised.
    /// </summary>
    protected void Redraw()
    {
      RaisePropertyChanged(() => ProductIcon);
      RaisePropertyChanged(() => LicenseTitle);
      RaisePropertyChanged(() => SerialNumber);
      RaisePropertyChanged(() => LicenseType);
      RaisePropertyChanged(() => BuyButtonEnabled);
      RaisePropertyChanged(() => CheckOutButtonEnabled);
      RaisePropertyChanged(() => CheckInButtonEnabled);
      RaisePropertyChanged(() => ChangeButtonEnabled);
    }
  }
}
