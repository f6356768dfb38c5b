using System;
using System.Runtime.Serialization;
using System.Text;

namespace SolbeLor
{
  /// <summary>
  /// This object contains information about the latest check for updates
  /// for a product. Note that all items in this structure represent the status for
  /// stable update branch regardless of the value of the StabilityLevel parameter
  /// given to GetUpdateStatus().
  /// </summary>
  [DataContract]
  public class ProductUpdateStatus
  {
    /// <summary>
    /// The Guid used to uniquely identify the product.
    /// </summary>
    [DataMember]
    public Guid ProductID { get; set; }

    /// <summary>
    /// Date and time when the last check was run.
    /// </summary>
    [DataMember]
    public DateTime LastCheckDate { get; set; }

    /// <summary>
    /// The result of the most recent automatic check for updates.
    /// </summary>
    [DataMember]
    public string LastCheckResult { get; set; }

    /// <summary>
    /// The server resource used for the update.
    /// </summary>
    [DataMember]
    public Uri LastCheckUri { get; set; }

    /// <summary>
    /// True if an update is available.
    /// </summary>
    [DataMember]
    public bool IsUpdateAvailable { get; set; }

    /// <summary>
    /// The version of the update which is available. This shouldn't
    /// be considered a valid installation version until IsUpdateAvailable is true.
    /// </summary>
    [DataMember]
    public Version AvailableVersion { get; set; }

    /// <summary>
    /// True if an update is here and it is still being obtained by
    /// the UpdateClient.
    /// </summary>
    [DataMember]
    public bool IsUpdateDownloading { get; set; }

    /// <summary>
    /// The version of the update which is downloading. This shouldn't be considered
    /// a valid installation version until IsUpdateAvailable is true.
    /// </summary>
    [DataMember]
    public Version DownloadingVersion { get; set; }


    /// <summary>
    /// The percent of the updating downloading which has completed.
    /// </summary>
    [DataMember]
    public double DownloadPercentComplete { get; set; }

    /// <summary>
    /// Get the local file path for the update. This will be valid only
    /// if IsUpdateAvailable is true.
    /// </summary>
    [DataMember]
    public string InstallerPath { get; set; }

    /// <summary>
    /// Return a string representation of this structure.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Every field ends with "', ", so the output always ends with a trailing separator.
      StringBuilder sb = new StringBuilder();
      LogToStringBuilder(sb, "ProductID", ProductID);
      LogToStringBuilder(sb, "IsUpdateAvailable", IsUpdateAvailable);
      LogToStringBuilder(sb, "AvailableVersion", AvailableVersion);
      LogToStringBuilder(sb, "InstallerPath", InstallerPath);
      LogToStringBuilder(sb, "LastCheckDate", LastCheckDate);
      LogToStringBuilder(sb, "LastCheckResult", LastCheckResult);
      LogToStringBuilder(sb, "LastCheckUri", LastCheckUri);
      LogToStringBuilder(sb, "IsUpdateDownloading", IsUpdateDownloading);
      LogToStringBuilder(sb, "DownloadingVersion", DownloadingVersion);
      LogToStringBuilder(sb, "DownloadPercentComplete", DownloadPercentComplete);
      return sb.ToString();
    }

    /// <summary>
    /// Nulls print as "(null)" so a missing value can be told apart from an empty string.
    /// </summary>
    private static void LogToStringBuilder(StringBuilder sb, string Title, object value)
    {
      sb.Append(Title).Append("='");
      if (value == null)
        sb.Append("(null)");
      else
        sb.Append(value.ToString());
      sb.Append("', ");
    }
  }
}
