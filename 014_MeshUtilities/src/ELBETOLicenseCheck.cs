/*
 * Exposes a license check that, as written, always reports success.
 */
using Rhino;

namespace MeshUtilities
{
  class ELBETOLicenseCheck
  {
    internal static bool CheckLicense() { return true; } 
  }
}
