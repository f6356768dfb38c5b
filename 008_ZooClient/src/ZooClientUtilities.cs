/*
 * Implements the host-facing licence interface by delegating to the ClientManager singleton. Calls
 * that drive the licence wizard first wrap the host's parameters in a LicenseUiModel whose
 * callbacks (server ping, cloud login and logout, user name) point back at the manager.
 * ValidateLicense and ShowExpiringLicense also preload the licence file stored for the product's
 * id and build type. The remaining members pass their arguments straight to the manager or to the
 * ValidationClient dialogs.
 */
using System;
using Rhino.PlugIns;
using Rhino.Runtime;
using ValidationClient.UI.Models;
using ZooCommon;

namespace ZooClient
{
  /// <summary>
  /// The licence client as the host sees it (the host loads ZooClient.dll and takes the first exported
  /// IZooClientUtilities): each call builds the wizard's model for the product and hands it to the ClientManager.
  /// </summary>
  public class ZooClientUtilities : IZooClientUtilities
  {
    /// <summary>
    /// Evaluated on each access, so calls always reach whatever TheManager is at that moment.
    /// </summary>
    static ClientManager Manager => ClientManager.TheManager;

    /// <summary>
    /// A parent window that is not an Eto control becomes null. The user-name callback is a lambda,
    /// so it reads the name when invoked rather than when the model is built.
    /// </summary>
    static LicenseUiModel CreateUiModel(ZooClientParameters parameters) => new LicenseUiModel(parameters)
    {
      ParentWindow = parameters.ParentWindow as Eto.Forms.Control,
      CanPingZooServer = ClientManager.CanPingZooServer,
      GetCloudZooLoggedInUserName = () => Manager.LoggedInUserName,
      CloudZooLogoutAction = Manager.LogoutOfCloudZoo,
      CloudZooLoginAsync = Manager.LoginToCloudZooAsync
    };

    /// <summary>The model with the product's licence file on this computer, whether or not it is usable.</summary>
    static LicenseUiModel CreateUiModelWithStoredLicense(ZooClientParameters parameters)
    {
      var model = CreateUiModel(parameters);
      // The header serves only to locate the file, which is keyed by product id and build type.
      var header = new ZooLicenseHeader { ProductId = parameters.LicenseGuid, BuildType = (LicenseBuildType)parameters.ProductBuildType };
      // When Read gives null, the model keeps its own default licence.
      model.License = ZooLicense.Read(ZooClientSettings.LicensePath(header)) ?? model.License;
      return model;
    }

    public bool GetLicense(ZooClientParameters parameters) => Manager.GetLicense(CreateUiModel(parameters));

    public bool AskUserForLicense(ZooClientParameters parameters) => Manager.AskUserForLicense(CreateUiModel(parameters));

    /// <summary>Runs the online validation of the product's stored licence; true when the licence now verifies as usable.</summary>
    public bool ValidateLicense(ZooClientParameters parameters)
    {
      var model = CreateUiModelWithStoredLicense(parameters);
      Manager.RunLicenseValidationProcess(model);
      // The licence data is read from the model after the validation process has run on it.
      var data = model.License.Data;
      // An empty validation code returns false without calling VerifyLicenseKey; otherwise only
      // ValidateResult.Good counts as valid.
      return !string.IsNullOrEmpty(data.ValidationCode) &&
        parameters.VerifyLicenseKey(data.ProductLicense, data.ValidationCode, data.ValidationCodeInstallDate, false, out _) == ValidateResult.Good;
    }

    public bool ShowExpiringLicense(ZooClientParameters parameters)
    {
      var model = CreateUiModelWithStoredLicense(parameters);
      return ValidationClient.UI.Dialogs.ShowExpiringLicenseForm(model, model.ParentWindow);
    }

    public bool ShowLicenseExpired(ZooClientParameters parameters, Mode mode)
    {
      // The dialog's result code is not passed back; only its boolean return is.
      var result = 0;
      return ValidationClient.UI.Dialogs.ShowRhinoExpiredMessage(mode, parameters.ParentWindow as Eto.Forms.Control, ref result);
    }

    public void ShowBuyLicenseUi(Guid productId) => ValidationClient.UI.Dialogs.ShowBuyLicenseUi(productId);

    public bool ReturnLicense(string productPath, Guid productId) => Manager.ReturnLicense(productPath, productId);
    public bool CheckOutLicense(Guid productId) => Manager.CheckOutLicense(productId);
    public bool CheckInLicense(Guid productId) => Manager.CheckInLicense(productId);
    public bool ConvertLicense(Guid productId) => Manager.ConvertLicense(productId);
    public bool DeleteLicense(Guid productId) => Manager.DeleteLicense(productId);
    public bool IsCheckOutEnabled() => Manager.IsCheckOutEnabled();
    public int GetLicenseType(Guid productId) => Manager.GetLicenseType(productId);
    public LicenseStatus[] GetLicenseStatus() => Manager.GetLicenseStatus();
    public LicenseStatus GetOneLicenseStatus(Guid productId) => Manager.GetOneLicenseStatus(productId);
    public bool GetRegisteredOwnerInfo(Guid productId, ref string registeredOwner, ref string registeredOrganization) =>
      Manager.GetRegisteredOwnerInfo(productId, ref registeredOwner, ref registeredOrganization);
    public bool LoginToCloudZoo() => Manager.LoginToCloudZoo();
    public bool LogoutOfCloudZoo() => Manager.LogoutOfCloudZoo();
    public string LoggedInUserName => Manager.LoggedInUserName;
  }
}
