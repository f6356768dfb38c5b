// Stand-in for the package manager's client (Yak.YakClient and its package and version lists): the package server is a
// local folder of .yak archives (zip files holding a manifest.yml with name, version, authors, description, url and
// icon); installing unpacks one into <PackageFolder>/<name>/<version>, replacing any other installed version, and the
// installed list is read back from the manifests there. The source folder is STANDIN_PACKAGE_SOURCE.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Yak
{
  public class ApiException : Exception
  {
    public ApiException(int statusCode, string message) : base(message) { StatusCode = statusCode; }
    public int StatusCode { get; }
  }

  public class Package
  {
    public string Name { get; set; }
    public string Version { get; set; }
    public string Url { get; set; }
  }

  public class Version
  {
    public string Number { get; set; }
    public string Description { get; set; }
    public string Authors { get; set; }
    public string HomepageUrl { get; set; }
    public string IconUrl { get; set; }
    public bool Prerelease { get; set; }
    public DateTime CreatedAt { get; set; }
    internal string Archive { get; set; }
  }

  public class YakClient
  {
    /// <summary>Where the packages on offer are: the folder named by STANDIN_PACKAGE_SOURCE.</summary>
    public static string Source => Environment.GetEnvironmentVariable("STANDIN_PACKAGE_SOURCE") ?? string.Empty;

    public YakClient()
    {
      Package = new PackageList(this);
      Version = new VersionList(this);
    }

    public string PackageFolder { get; set; }
    public PackageList Package { get; }
    public VersionList Version { get; }

    /// <summary>The installed packages, one per manifest found under the package folder.</summary>
    public IEnumerable<Package> List()
    {
      if (string.IsNullOrEmpty(PackageFolder) || !Directory.Exists(PackageFolder))
        return new Package[0];
      return Directory.GetFiles(PackageFolder, "manifest.yml", SearchOption.AllDirectories)
        .Select(f => Manifest.Read(File.ReadAllText(f)))
        .Select(m => new Package { Name = m.Get("name"), Version = m.Get("version"), Url = m.Get("url") })
        .ToList();
    }

    public async Task Install(string name, string version, IProgress<string> progress)
    {
      var found = (await Version.GetAll(name)).FirstOrDefault(v => v.Number == version)
        ?? throw new ApiException(404, $"Version {version} of {name} not found");
      progress?.Report($"Installing {name} {version}...");
      var folder = Path.Combine(PackageFolder, name);
      if (Directory.Exists(folder))
        Directory.Delete(folder, true);
      ZipFile.ExtractToDirectory(found.Archive, Path.Combine(folder, version));
      progress?.Report($"Installed {name} {version}");
    }

    /// <summary>Every version of every archive in the source folder, with its manifest.</summary>
    internal IEnumerable<(Manifest manifest, Version version)> Archives()
    {
      if (string.IsNullOrEmpty(Source) || !Directory.Exists(Source))
        yield break;
      foreach (var file in Directory.GetFiles(Source, "*.yak"))
      {
        using (var zip = ZipFile.OpenRead(file))
        {
          var entry = zip.GetEntry("manifest.yml");
          if (entry == null) continue;
          Manifest m;
          using (var reader = new StreamReader(entry.Open()))
            m = Manifest.Read(reader.ReadToEnd());
          var number = m.Get("version");
          yield return (m, new Version
          {
            Number = number,
            Description = m.Get("description"),
            Authors = string.Join(", ", m.List("authors")),
            HomepageUrl = m.Get("url"),
            IconUrl = m.Get("icon"),
            Prerelease = number.Contains("-"),
            CreatedAt = File.GetLastWriteTimeUtc(file),
            Archive = file
          });
        }
      }
    }
  }

  public class PackageList
  {
    readonly YakClient m_client;
    internal PackageList(YakClient client) { m_client = client; }

    /// <summary>One entry per package name on offer, in name order.</summary>
    public Task<Package[]> GetAll() => Task.Run(() => m_client.Archives()
      .GroupBy(a => a.manifest.Get("name"))
      .OrderBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
      .Select(g => new Package { Name = g.Key, Url = g.First().manifest.Get("url") })
      .ToArray());
  }

  public class VersionList
  {
    readonly YakClient m_client;
    internal VersionList(YakClient client) { m_client = client; }

    /// <summary>The package's versions, newest first; a name the source does not hold is a 404.</summary>
    public Task<Version[]> GetAll(string name) => Task.Run(() =>
    {
      var versions = m_client.Archives().Where(a => a.manifest.Get("name") == name).Select(a => a.version)
        .OrderByDescending(v => ReleaseNumber(v.Number)).ThenBy(v => v.Prerelease).ToArray();
      if (versions.Length == 0)
        throw new ApiException(404, $"Package {name} not found");
      return versions;
    });

    public Task<Stream> GetIconAsStream(string name, string version) => Task.Run(() =>
    {
      var found = m_client.Archives().FirstOrDefault(a => a.manifest.Get("name") == name && a.version.Number == version).version;
      if (found?.IconUrl == null)
        throw new ApiException(404, $"No icon for {name} {version}");
      using (var zip = ZipFile.OpenRead(found.Archive))
      {
        var copy = new MemoryStream();
        using (var icon = zip.GetEntry(found.IconUrl)?.Open() ?? throw new ApiException(404, $"No icon for {name} {version}"))
          icon.CopyTo(copy);
        copy.Position = 0;
        return (Stream)copy;
      }
    });

    static System.Version ReleaseNumber(string number)
    {
      var release = number.Split('-')[0];
      return System.Version.TryParse(release.Contains(".") ? release : release + ".0", out var v) ? v : new System.Version(0, 0);
    }
  }

  /// <summary>The plain "key: value" and "- item" lines of a package manifest.</summary>
  class Manifest
  {
    readonly Dictionary<string, List<string>> m_values = new Dictionary<string, List<string>>();

    public static Manifest Read(string text)
    {
      var m = new Manifest();
      List<string> current = null;
      foreach (var raw in text.Split('\n'))
      {
        var line = raw.TrimEnd('\r');
        if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
        if (line.TrimStart().StartsWith("- ") && current != null)
        {
          current.Add(Unquote(line.TrimStart().Substring(2)));
          continue;
        }
        var colon = line.IndexOf(':');
        if (colon < 0 || char.IsWhiteSpace(line[0])) continue;
        current = new List<string>();
        var value = line.Substring(colon + 1).Trim();
        if (value.Length > 0) current.Add(Unquote(value));
        m.m_values[line.Substring(0, colon).Trim()] = current;
      }
      return m;
    }

    static string Unquote(string s) => s.Length > 1 && (s[0] == '"' || s[0] == '\'') && s[s.Length - 1] == s[0] ? s.Substring(1, s.Length - 2) : s.Trim();

    public string Get(string key) => m_values.TryGetValue(key, out var v) && v.Count > 0 ? v[0] : null;
    public IEnumerable<string> List(string key) => m_values.TryGetValue(key, out var v) ? v : Enumerable.Empty<string>();
  }
}
