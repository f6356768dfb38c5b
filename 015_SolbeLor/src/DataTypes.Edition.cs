using System;

namespace SolbeLor
{
  /// <summary>
  /// Available editions that the updater can test for.
  /// </summary>
  [Serializable]
  public enum Edition : int
  {
    /// <summary>
    /// Values are spaced so new editions can be inserted without renumbering.
    /// </summary>
    None = 0,
    Release = 100,
    Evaluation = 200,
    EvaluationTimed = 250,
    Beta = 300,
    WIP = 400
  }
}
