using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZooCommon;

namespace ZooClient
{
  /// <summary>
  /// The licences this computer holds, as read from the licence folder (a checked-out seat is read from its
  /// check-out file), with the time each file was read.
  /// </summary>
  class ClientLicenseTable : IEnumerable<ZooLicense>
  {
    readonly List<ZooLicense> m_licenses = new List<ZooLicense>();
    readonly Dictionary<string, DateTime> m_read_times = new Dictionary<string, DateTime>();

    public void LoadAllLicenses()
    {
      lock (m_licenses)
      {
        m_licenses.Clear();
        var folder = ZooClientSettings.LicenseFolder();
        if (!Directory.Exists(folder))
          return;
        foreach (var path in Directory.GetFiles(folder, "*.lic").Where(p => !Path.GetFileName(p).StartsWith("checkout_")))
        {
          var license = ZooLicense.Read(path);
          if (license == null)
            continue;
          var checkout = ZooLicense.Read(ZooClientSettings.LicenseCheckoutPath(license.Header));
          if (checkout != null)
            license = checkout;
          m_read_times[Path.GetFileName(path)] = File.GetLastWriteTimeUtc(path);
          Replace(license);
        }
      }
    }

    /// <summary>
    /// The licence of the product and build type; a licence whose build type is not known yet (a lease, or a seat not
    /// yet loaned by the Zoo server) matches any.
    /// </summary>
    public ZooLicense FindLicense(Guid productId, int buildType)
    {
      lock (m_licenses)
        return m_licenses.FirstOrDefault(l => l.Header.ProductId == productId &&
          (l.IsCloudZoo() || l.Header.BuildType == Rhino.PlugIns.LicenseBuildType.Unsupported || (int)l.Header.BuildType == buildType));
    }

    public ZooLicense FindLicenseByProductId(Guid productId)
    {
      lock (m_licenses)
        return m_licenses.FirstOrDefault(l => l.Header.ProductId == productId);
    }

    public ZooLicense FindLoanedOutLicense(Guid productId)
    {
      lock (m_licenses)
        return m_licenses.FirstOrDefault(l => l.Header.ProductId == productId && l.IsNetworkLoanedOut());
    }

    public ZooLicense FindCheckedOutLicense(Guid productId)
    {
      lock (m_licenses)
        return m_licenses.FirstOrDefault(l => l.Header.ProductId == productId && l.IsNetworkCheckedOut());
    }

    /// <summary>The licence read again from its file when the file changed since it was read, else null.</summary>
    public ZooLicense ReloadLicenseByFileDate(string clientFileName)
    {
      var path = Path.Combine(ZooClientSettings.LicenseFolder(), clientFileName);
      if (!File.Exists(path))
        return null;
      var written = File.GetLastWriteTimeUtc(path);
      lock (m_licenses)
      {
        if (m_read_times.TryGetValue(clientFileName, out var read) && read >= written)
          return null;
        var license = ZooLicense.Read(path);
        if (license == null)
          return null;
        m_read_times[clientFileName] = written;
        Replace(license);
        return license;
      }
    }

    /// <summary>Puts the licence in place of the one held for the same product and build type.</summary>
    public bool ReplaceLicense(ZooLicense license)
    {
      if (license == null)
        return false;
      lock (m_licenses)
        Replace(license);
      return true;
    }

    void Replace(ZooLicense license)
    {
      m_licenses.RemoveAll(l => l.Header.ProductId == license.Header.ProductId && (l.Header.BuildType == license.Header.BuildType || l.IsCloudZoo() || license.IsCloudZoo()));
      m_licenses.Add(license);
    }

    public void Remove(ZooLicense license) => RemoveLicense(license);

    public bool RemoveLicense(ZooLicense license)
    {
      lock (m_licenses)
        return license != null && m_licenses.Remove(license);
    }

    public int LoanedOutLicenseCount()
    {
      lock (m_licenses)
        return m_licenses.Count(l => l.IsNetworkLoanedOut());
    }

    public int CheckedOutLicenseCount()
    {
      lock (m_licenses)
        return m_licenses.Count(l => l.IsNetworkCheckedOut());
    }

    public void Clear()
    {
      lock (m_licenses)
        m_licenses.Clear();
    }

    public IEnumerator<ZooLicense> GetEnumerator()
    {
      lock (m_licenses)
        return m_licenses.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
