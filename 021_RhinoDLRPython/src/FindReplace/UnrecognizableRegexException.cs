/*
 * Signals a pattern the Regex constructor rejected; RegexCache wraps that ArgumentException,
 * reusing its message and keeping it as the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace FindReplace
{
  [Serializable]
  public class UnrecognizableRegexException : ArgumentException
  {
    public UnrecognizableRegexException()
      : base(@"The provided regular exception is not recognizable.") { }

    protected UnrecognizableRegexException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    public UnrecognizableRegexException(Exception innerException)
      : base(innerException.Message, innerException) { }
  }
}
