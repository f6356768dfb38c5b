// Stand-in for the host's installation and account members (Rhino.RhinoApp): the installation type follows the
// host's licence as its licence client reports it (none without a licence), the signed-in user is the licence
// client's, with no picture.
using System.Drawing;
using Rhino.ApplicationSettings;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static Installation InstallationType
    {
      get
      {
        var license = HostLicense;
        if (license == null) return Installation.Undefined;
        switch (license.BuildType)
        {
          case PlugIns.LicenseBuildType.Release: return Installation.Commercial;
          case PlugIns.LicenseBuildType.Trial: return license.ExpirationDate.HasValue ? Installation.EvaluationTimed : Installation.Evaluation;
          default: return Installation.Undefined;
        }
      }
    }

    public static string InstallationTypeString => InstallationType.ToString();

    public static string LoggedInUserName => Runtime.LicenseUtils.LoggedInUserName;
    public static bool UserIsLoggedIn => !string.IsNullOrEmpty(LoggedInUserName);
    public static Image LoggedInUserAvatar => null;
  }
}

namespace Rhino.ApplicationSettings
{
  public enum Installation
  {
    Undefined = 0,
    Commercial,
    Educational,
    EducationalLab,
    NotForResale,
    NotForResaleLab,
    Beta,
    BetaLab,
    Evaluation,
    Corporate,
    EvaluationTimed
  }
}
