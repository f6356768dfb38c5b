using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Rhino.Runtime.RhinoAccounts;
using TelteRa.RhinoAccounts;

namespace TelteRa.CloudZoo
{
  /// <summary>The version of the cloud licence service's interface that is spoken.</summary>
  public enum CloudZooVersion
  {
    V1
  }

  /// <summary>A licence lease the cloud licence service gave this computer for one product.</summary>
  public class LeaseToken
  {
    public string Id { get; set; }
    public Guid ProductId { get; set; }
    public string ProductTitle { get; set; }
    public string ProductVersion { get; set; }
    public string ProductType { get; set; }
    public string GroupId { get; set; }
    public string BorrowerId { get; set; }
    public DateTime? Iat { get; set; }
    public DateTime? Exp { get; set; }
    public DateTime? RenewableUntil { get; set; }
    /// <summary>Why the last refresh failed, or null when it did not.</summary>
    public ExceptionInfo LastUpdateExceptionInfo { get; set; }
  }

  /// <summary>An exception as it can be kept and shown later: its type, message and data.</summary>
  public class ExceptionInfo
  {
    public ExceptionInfo(Exception e)
    {
      Type = e.GetType();
      Message = e.Message;
      Data = new Dictionary<string, object>();
      foreach (var key in e.Data.Keys)
        Data[key.ToString()] = e.Data[key];
    }

    public Type Type { get; }
    public string Message { get; }
    public Dictionary<string, object> Data { get; }
  }

  /// <summary>How far a cloud licence task has got, for the progress modal.</summary>
  public class ProgressInfo
  {
    public ProgressInfo(ProgressState state, Dictionary<object, object> metadata, string description)
    {
      State = state;
      Metadata = metadata ?? new Dictionary<object, object>();
      Description = description;
    }

    public ProgressState State { get; }
    public Dictionary<object, object> Metadata { get; }
    public string Description { get; }
  }

  public class OnLeaseChangedArgs : EventArgs
  {
    public OnLeaseChangedArgs(LeaseToken leaseToken, OpenIDConnectToken openIdToken) { LeaseToken = leaseToken; OpenIDToken = openIdToken; }
    public LeaseToken LeaseToken { get; }
    public OpenIDConnectToken OpenIDToken { get; }
  }

  public class OnLeaseUpdateFailedArgs : EventArgs
  {
    public OnLeaseUpdateFailedArgs(LeaseToken leaseToken) { LeaseToken = leaseToken; }
    public LeaseToken LeaseToken { get; }
  }

  public class OnLeaseRemotelyVoidedArgs : EventArgs
  {
    public OnLeaseRemotelyVoidedArgs(LeaseToken leaseToken, ExceptionInfo exceptionInfo) { LeaseToken = leaseToken; ExceptionInfo = exceptionInfo; }
    public LeaseToken LeaseToken { get; }
    public ExceptionInfo ExceptionInfo { get; }
  }

  public class OnLeaseVoidedArgs : EventArgs
  {
    public OnLeaseVoidedArgs(Guid productId, string productTitle, string productVersion) { ProductId = productId; ProductTitle = productTitle; ProductVersion = productVersion; }
    public Guid ProductId { get; }
    public string ProductTitle { get; }
    public string ProductVersion { get; }
  }

  /// <summary>The cloud licence service refused a request; Data["Error"] holds its error code, Data["Description"] its text.</summary>
  [Serializable]
  public class TelteRaCloudZooServerException : TelteRaCloudZooException
  {
    public TelteRaCloudZooServerException(string message, Exception innerException) : base(message, innerException) { }
    public TelteRaCloudZooServerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  /// <summary>The request needs a login that this computer does not have.</summary>
  [Serializable]
  public class TelteRaCloudZooMissingAuthTokenException : TelteRaCloudZooException
  {
    public TelteRaCloudZooMissingAuthTokenException(Exception innerException = null)
      : base(global::Rhino.UI.Localization.LocalizeString("You are not logged in to your Rhino Account.", 7), innerException) { }
    public TelteRaCloudZooMissingAuthTokenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  /// <summary>The cloud licence service could not be reached.</summary>
  [Serializable]
  public class TelteRaCloudZooServerNotReachableException : TelteRaCloudZooException
  {
    public TelteRaCloudZooServerNotReachableException(Exception innerException = null)
      : base(global::Rhino.UI.Localization.LocalizeString("The license server could not be reached. Check your internet connection.", 8), innerException) { }
    public TelteRaCloudZooServerNotReachableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
