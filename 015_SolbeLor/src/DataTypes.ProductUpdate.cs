using System;
using System.Runtime.Serialization;
using System.Text;

namespace SolbeLor
{
  /// <summary>
  /// Describe available updates for a Rhino application.
  /// </summary>
  [DataContract]
  public class ProductUpdate
  {
    /// <summary>
    /// If there is an update available, this is the full local path to the update file.
    /// </summary>
    [DataMember]
    public string InstallerPath { get; set; }

    /// <summary>
    /// If there is an update available, this is the version number of the update.
    /// </summary>
    [DataMember]
    public Version Version { get; set; }

    /// <summary>
    /// Return a string representation of this update.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Null members are appended as nothing, giving for example "Version='', InstallerPath=''".
      StringBuilder sb = new StringBuilder();
      sb.Append("Version='").Append(Version).Append("', ");
      sb.Append("InstallerPath='").Append(InstallerPath).Append("'");
      return sb.ToString();
    }
  }
}
