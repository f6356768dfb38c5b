using System;

namespace SolbeLor
{
  /// <summary>
  /// Stability levels of the updates.
  /// </summary>
  [Serializable]
  public enum StabilityLevel : int
  {
    /// <summary>
    /// Lower values mean less stable; gaps leave room for new levels between them.
    /// </summary>
    Unknown = 0,
    Concept = 25,
    Trunk = 50,
    Daily = 100,
    CustomerRequested = 110,
    Weekly = 125,
    ReleaseCandidate = 200,
    Stable = 300
  }
}
