/*
 * Declares four exception types that share the TelteRaUpdateException base, so a catch of that
 * base handles all of them. Each distinct type also lets callers catch its own case separately.
 * Every type carries the usual constructor set: empty, message, message with inner exception, and
 * the serialization form. The [Serializable] attribute plus that protected constructor let an
 * instance be serialized and rebuilt.
 */
using System;
using System.Runtime.Serialization;

namespace DorriMex
{
  [Serializable]
  public class ProductNotValidException : TelteRaUpdateException
  {
    public ProductNotValidException() { }
    public ProductNotValidException(string message) : base(message) { }
    public ProductNotValidException(string message, Exception inner) : base(message, inner) { }
    /// <summary>
    /// Rebuilds the exception from SerializationInfo during deserialization, passing everything to
    /// the base class.
    /// </summary>
    protected ProductNotValidException(
     System.Runtime.Serialization.SerializationInfo info,
     System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }

  [Serializable]
  public class DownloadJobNotValidException : TelteRaUpdateException
  {
    public DownloadJobNotValidException() { }
    public DownloadJobNotValidException(string message) : base(message) { }
    public DownloadJobNotValidException(string message, Exception inner) : base(message, inner) { }
    protected DownloadJobNotValidException(
     System.Runtime.Serialization.SerializationInfo info,
     System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }

  [Serializable]
  public class JobNotFoundException : TelteRaUpdateException
  {
    public JobNotFoundException() { }
    public JobNotFoundException(string message) : base(message) { }
    public JobNotFoundException(string message, Exception inner) : base(message, inner) { }
    protected JobNotFoundException(
     System.Runtime.Serialization.SerializationInfo info,
     System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }

  [Serializable]
  public class JobInProgressException : TelteRaUpdateException
  {
    public JobInProgressException() { }
    public JobInProgressException(string message) : base(message) { }
    public JobInProgressException(string message, Exception inner) : base(message, inner) { }
    protected JobInProgressException(
     System.Runtime.Serialization.SerializationInfo info,
     System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }
}
