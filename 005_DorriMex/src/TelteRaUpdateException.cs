/*
 * The update service's exceptions derive from this type, which carries the standard constructors
 * plus the serialization one.
 */
using System;

namespace DorriMex
{
  /// <summary>
  /// Base of the update service's own exceptions.
  /// </summary>
  [Serializable]
  public class TelteRaUpdateException : Exception
  {
    public TelteRaUpdateException() { }
    public TelteRaUpdateException(string message) : base(message) { }
    public TelteRaUpdateException(string message, Exception inner) : base(message, inner) { }
    /// <summary>
    /// Needed so that [Serializable] instances can be rebuilt from serialized data.
    /// </summary>
    protected TelteRaUpdateException(
     System.Runtime.Serialization.SerializationInfo info,
     System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }
}
