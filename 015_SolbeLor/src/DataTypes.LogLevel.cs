using System;

namespace SolbeLor
{
  /// <summary>
  /// Logging levels available to the updater.
  /// </summary>
  [Serializable]
  public enum LogLevel : int
  {
    /// <summary>
    /// Unknown is zero, so an unset level deserializes as Unknown.
    /// </summary>
    Unknown,
    None,
    Exception,
    Error,
    Warning,
    Success,
    Debug
  }
}
