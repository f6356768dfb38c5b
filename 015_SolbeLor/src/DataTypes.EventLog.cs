using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolbeLor
{
  /// <summary>
  /// Non-thread-safe collection of event logs.
  /// </summary>
  public class EventLogCollection : List<EventLogLine>
  {
  }

  /// <summary>
  /// Information associated with a single event log line.
  /// </summary>
  [DataContract]
  public class EventLogLine
  {
    [DataMember]
    public DateTime UtcDate { get; set; }
    [DataMember]
    public LogLevel LogLevel { get; set; }
    [DataMember]
    public string Message { get; set; }
    [DataMember]
    public Version ServiceVersion { get; set; }
    [DataMember]
    public Guid HostId { get; set; }
    [DataMember]
    public Guid UserId { get; set; }
    [DataMember]
    public string UserEmail { get; set; }
  }

}
