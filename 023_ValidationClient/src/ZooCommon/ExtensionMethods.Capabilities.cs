using System;

namespace ZooCommon
{
  static partial class ExtensionMethods
  {
    /// <summary>
    /// The licence client's own record of a product's capabilities, the part it keeps with a licence. It is nested
    /// here, where it is converted, so that it never hides the host's LicenseCapabilities from the files that use both.
    /// </summary>
    [Flags]
    internal enum LicenseCapabilities
    {
      NoCapabilities = 0,
      CanBePurchased = 1,
      CanBeSpecified = 2,
      CanBeEvaluated = 4,
      EvaluationIsExpired = 8
    }
  }
}
