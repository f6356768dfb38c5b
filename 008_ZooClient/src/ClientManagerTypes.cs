using System;
using System.Globalization;

namespace ZooClient
{
  /// <summary>What is wrong with a licence found on this computer.</summary>
  enum ClientLicenseError
  {
    LicenseOk,
    LicenseInvalid,
    LicenseExpired,
    LicenseCheckOutInvalid,
    LicenseCheckOutExpired
  }

  class ClientLicenseErrorData
  {
    public ClientLicenseError Error { get; set; } = ClientLicenseError.LicenseOk;
  }

  /// <summary>The user chose to stop looking for a licence.</summary>
  class GetLicenseCanceledException : Exception
  {
    public GetLicenseCanceledException() : base("Getting a license was canceled.") { }
  }

  /// <summary>The culture the licence messages are written in, from the host's language id.</summary>
  class ZooCultureInfo
  {
    public CultureInfo Culture { get; private set; } = CultureInfo.CurrentUICulture;

    public int LCID => Culture.LCID;

    public void SetCulture(int languageId)
    {
      try
      {
        Culture = CultureInfo.GetCultureInfo(languageId);
      }
      catch (CultureNotFoundException)
      {
        Culture = CultureInfo.InvariantCulture;
      }
    }
  }
}
