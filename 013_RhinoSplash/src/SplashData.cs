/*
 * Gathers what a splash screen shows and acts on: template and recent file lists, file icons,
 * file-type filters, update status, and news and tips feeds. The template, favorite, news and tips
 * lists are built on first request and kept in fields, while the recent file list is rebuilt on
 * every read. Update status and the feed fallback download both go to an update service on the
 * local machine through a ClientChannel that is created, used and disposed within one call. Feeds
 * are fetched over HTTP from a server address resolved through ServerSettings and turned into
 * LinkData entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Drawing;
using SolbeLor;
using TelteRa.Network;
using Rhino;
using ApplicationSettings = Rhino.ApplicationSettings;

namespace RhinoSplash
{
  internal sealed class SplashData
  {
    private List<string> m_template_files;
    private List<string> m_favorite_templates;
    private List<string> m_recent_files;
    /// <summary>
    /// Each list field stays null until its property or Get method first builds it.
    /// </summary>
    private List<LinkData> m_news_items;
    private List<LinkData> m_tips_items;
    private readonly IconCache m_icon_cache = new IconCache();
    private readonly TemplateFileUsageCounter m_template_usage = new TemplateFileUsageCounter();
    /// <summary>
    /// Raised only by BeginIsUpdateAvailable, on the thread that calls that method.
    /// </summary>
    public event Action UpdateIsAvailable;

    public SplashData() {}
    /// <summary>
    /// Created during type initialization. The public constructor still lets code make separate
    /// instances with their own caches.
    /// </summary>
    private static readonly SplashData instance = new SplashData();
    public static SplashData Instance { get { return instance; } }

    /// <summary>
    /// After the first call the null check returns at once, so later changes to the folder or to
    /// usage counts are not picked up. Usage-ranked templates come first, then each .3dm file in
    /// the template folder that is not already listed. The listed check is an exact, case-sensitive
    /// string match.
    /// </summary>
    void InitializeTemplateFiles()
    {
      if (m_template_files != null) return;

      m_template_files = new List<string>();
      m_template_usage.Load();
      m_template_files.AddRange(m_template_usage.TopTenTemplates);

      // A missing or empty folder setting, or a folder that does not exist, leaves only the
      // usage-ranked entries.
      var folder = ApplicationSettings.FileSettings.TemplateFolder;
      if (string.IsNullOrEmpty(folder))
        return;
      if (!Directory.Exists(folder))
        return;

      var files = Directory.GetFiles(folder, "*.3dm");
      foreach (var file in files)
      {
        if (File.Exists(file) && !m_template_files.Contains(file))
          m_template_files.Add(file);
      }
    }

    /// <summary>
    /// Built once from the usage counter's top ten. Counts added later through
    /// IncrementTemplateUsage do not change a list that has already been built.
    /// </summary>
    public List<string> FavoriteTemplateFiles
    {
      get
      {
        if (m_favorite_templates == null)
        {
          m_template_usage.Load();
          m_favorite_templates = new List<string>(m_template_usage.TopTenTemplates);

        }

        return m_favorite_templates;
      }
    }

    public List<string> TemplateFiles
    {
      get
      {
        InitializeTemplateFiles();
        return m_template_files;
      }
    }
    /// <summary>
    /// Unlike the template list, this has no guard. Each call replaces m_recent_files with a new
    /// list that holds only the paths that still exist on disk.
    /// </summary>
    void InitializeRecentFileList()
    {
      m_recent_files = new List<string>();
      string[] filenames = ApplicationSettings.FileSettings.RecentlyOpenedFiles();
      foreach (string file in filenames)
      {
        if (File.Exists(file))
          m_recent_files.Add(file);
      }
    }

    /// <summary>
    /// Returns a fresh list on each read, so a list taken earlier is not updated.
    /// </summary>
    public List<string> RecentFiles
    {
      get
      {
        InitializeRecentFileList();
        return m_recent_files;
      }
    }
    public Image GetFileIcon(string filename)
    {
      return m_icon_cache.IconFromFilename(filename, IconCache.IconSize.Small);
    }

    public static string TelteRaUpdateRegistryKey { get { return @"Software\TelteRa\TelteRaUpdate"; } }

    /// <summary>
    /// Reads the updates toolbar's flag each time and does not call GetUpdateStatus.
    /// </summary>
    public bool IsUpdateAvailable { get { return Toolbars.Updates.CheckForUpdates.IsUpdateAvailable; } }
    public string RhinoInstallerPath { get; set; }

    /// <summary>
    /// Counts processes whose name matches the current bitness, including this process when its
    /// name matches, so a lone session gives 1.
    /// </summary>
    public int CountRunningRhinoProcesses()
    {
      var name = Environment.Is64BitProcess ? "Rhino" : "Rhino4";
      var processes = Process.GetProcessesByName(name);
      return processes.Length;
    }

    /// <summary>
    /// Reads the numeric file version of the process's first module. Null comes back when there is
    /// no version info or no file version string. File parts 5, 12, 0 and 3 give Version 5.12.0.3.
    /// </summary>
    public Version RhinoVersion
    {
      get
      {
        var process = Process.GetCurrentProcess();
        var module = process.Modules[0];
        var version_info = module.FileVersionInfo;
        if (version_info == null || version_info.FileVersion == null)
          return null;
        var version = new Version(
          version_info.FileMajorPart, //Major,
          version_info.FileMinorPart, //Minor,
          version_info.FileBuildPart, //Build,
          version_info.FilePrivatePart //Revision
          );
        return version;
      }
    }

    /// <summary>
    /// Returns null for an installation type with no edition mapping, or when any step of the
    /// service call throws. Otherwise it returns the service's status after storing its installer
    /// path in RhinoInstallerPath.
    /// </summary>
    public ProductUpdateStatus GetUpdateStatus()
    {
      var platform = Environment.Is64BitProcess ? Platform.Win64 : Platform.Win32;
      var edition = Edition.None;
      // Installation types not listed in these cases leave Edition.None.
      switch (RhinoApp.InstallationType)
      {
        case ApplicationSettings.Installation.Beta:
        case ApplicationSettings.Installation.BetaLab:
          edition = Edition.WIP;
          break;
        case ApplicationSettings.Installation.Commercial:
        case ApplicationSettings.Installation.Educational:
        case ApplicationSettings.Installation.EducationalLab:
        case ApplicationSettings.Installation.NotForResale:
        case ApplicationSettings.Installation.NotForResaleLab:
        case ApplicationSettings.Installation.Evaluation:
        case ApplicationSettings.Installation.Corporate:
        case ApplicationSettings.Installation.EvaluationTimed:
          edition = Edition.Release;
          break;
      }
      if (edition == Edition.None)
      {
        Trace.WriteLine("IsUpdateAvaliableEx returning false; Edition == " + edition);
        return null;
      }
      // Get the language identifier from Rhino's settings.
      var language_identifier = ApplicationSettings.AppearanceSettings.LanguageIdentifier;
      var culture = new System.Globalization.CultureInfo(language_identifier);

      // Weekly stays when the key is missing, the value is empty, or the value does not parse.
      var stability_level = StabilityLevel.Weekly;
      // See if there's a local hive setting for stability level
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TelteRaUpdateRegistryKey, false))
      {
        if (key != null)
        {
          string level = (string)key.GetValue("StabilityLevel");

          if (!string.IsNullOrEmpty(level))
          {
            // Spaces are removed before parsing. A value that does not parse leaves the
            // Weekly default.
            level = level.Replace(" ", "");
            StabilityLevel parsed;
            // This Enum.TryParse overload is case-sensitive, so after spaces are removed only an
            // exact member name replaces the default.
            if (Enum.TryParse(level, out parsed))
              stability_level = parsed;
          }
        }
      }
      try
      {
        // The channel is disposed when the using block ends, including when an exception is
        // thrown.
        using (var channel = new ClientChannel())
        {
          Trace.WriteLine("IsUpdateAvaliableEx() Connecting to TelteRaUpdate service.");
          channel.Create("localhost");
          Trace.WriteLine("IsUpdateAvaliableEx() calling channel.RegisterProduct()");
          // Registration and the status query pass the same arguments, and RhinoVersion is read
          // again for each call.
          channel.RegisterProduct(
            CallerId.ForCurrentUser(),
            new Guid("00000000-0000-0000-0000-000000000000"),
            RhinoVersion,
            platform,
            edition,
            culture,
            stability_level);
          Trace.WriteLine("IsUpdateAvaliableEx() calling channel.GetUpdateStatus()");
          var result = channel.GetUpdateStatus(
            CallerId.ForCurrentUser(),
            new Guid("00000000-0000-0000-0000-000000000000"),
            RhinoVersion,
            platform,
            edition,
            culture,
            stability_level);
          Trace.WriteLine("IsUpdateAvaliableEx() setting RhinoInstallerPath to " + result.InstallerPath);
          // The installer path is stored even when the result reports no update.
          this.RhinoInstallerPath = result.InstallerPath;
          Trace.WriteLine(string.Format("IsUpdateAvaliableEx() received data: {0}", result));
          Trace.WriteLine(string.Format("IsUpdateAvaliableEx() returning {0}.", result.IsUpdateAvailable));
          return result;
        }

      }
      catch (Exception ex)
      {
        Trace.WriteLine("IsUpdateAvailableEx() threw following exception:");
        Trace.Write(ex);
      }
      return null;
    }

    /// <summary>
    /// Runs synchronously on the caller's thread. With no handler attached it skips the update
    /// check entirely.
    /// </summary>
    public void BeginIsUpdateAvailable()
    {
      if (UpdateIsAvailable != null)
        if (IsUpdateAvailable)
          UpdateIsAvailable();
    }

    /// <summary>
    /// Counts the use in memory and then calls Save on the usage counter.
    /// </summary>
    public void IncrementTemplateUsage(string filename)
    {
      m_template_usage.IncrementCounter(filename);
      m_template_usage.Save();
    }

    /// <summary>
    /// Opens the specified link (filename or URL) in a new window/process.
    /// </summary>
    /// <param name="URL">File path or URL to open in default program.</param>
    public void OpenLink(string URL)
    {
      // Null or empty input does nothing.
      if (string.IsNullOrEmpty(URL))
        return;

      try
      {
        // Process.Start on the .NET Framework uses shell execution by default, so the system opens
        // a file path or URL with its associated program.
        Process.Start(URL);
      }
      catch (Exception ex)
      {
        // A Win32Exception from the first launch is swallowed, with no retry and no message. Any
        // other exception leads to one retry with IExplore.exe, and if that also fails, a message
        // box shows the exception text.
        if (ex.GetType().ToString() != "System.ComponentModel.Win32Exception")
        {
          // For some reason on some systems we can't launch a webpage;
          // so we'll try to explicitly open this one in Internet Explorer as backup
          try
          {
            Process.Start(
              new ProcessStartInfo("IExplore.exe", URL)
              );
          }
          catch (Exception newEx)
          {
            System.Windows.Forms.MessageBox.Show("Failed to open document in default browser:" + newEx.ToString());
          }
        }
      }

    }

    /// <summary>
    /// Returns a list of information about filetypes in Rhino. 
    /// String is in the format "Title For Filter|*.jpg;*.bmp"
    /// Rhino 3dm must be first; then worksession; then alphabetical order.
    /// </summary>
    public static List<string> GetSupportedFileTypes()
    {
      List<string> descriptions = new List<string>();
      List<string> exts = new List<string>();

      // Reads plug-in registrations from the local-machine hive under the version 7 key.
      var path = string.Format(@"Software\TelteRa\Rhinoceros\{0}.0\Plug-ins", 7);
      var pi_key = Registry.LocalMachine.OpenSubKey(path);
      if (pi_key != null)
      {
        foreach (string plugin in pi_key.GetSubKeyNames())
        {
          var plugin_key = pi_key.OpenSubKey(plugin);
          if (plugin_key == null)
            continue;

          // A missing or non-integer Type value skips the plug-in, and so does any value other
          // than pi_type_fileio.
          var pi_type = plugin_key.GetValue("Type") as int?;
          if (!pi_type.HasValue)
            continue;
          
          const int pi_type_fileio = 4;
          if (pi_type.Value != pi_type_fileio)
            continue;
          
          var fileio_key = pi_key.OpenSubKey(plugin + @"\FileTypes");
          if (fileio_key == null)
            continue;

          // Each string value is one filter: its name is the description and its data is the
          // extension list. Both are added together, so descriptions[i] always pairs with exts[i].
          foreach (string valname in fileio_key.GetValueNames())
          {
            if (!(fileio_key.GetValue(valname) is string))
              continue;
            
            string supported_types = (string)fileio_key.GetValue(valname);
            supported_types = supported_types.Replace("$DisplayOptionsDialog$", "");
            descriptions.Add(valname);
            
            string[] split = supported_types.Split(";".ToCharArray());
            var types_sb = new System.Text.StringBuilder();
            foreach (string type in split)
            {
              // TrimStart strips any leading run of '*' and '.' characters, so '3ds', '.3ds' and
              // '*.3ds' all become '*.3ds'.
              string str = type.TrimStart("*.".ToCharArray());
              str = "*." + str;
              
              if(types_sb.Length > 0)
                types_sb.Append(";");
              
              types_sb.Append(str);
            }
            exts.Add(types_sb.ToString());
          }
        }
      }

      var all_exts_sb = new System.Text.StringBuilder();
      foreach(var ext in exts)
      {
          if (all_exts_sb.Length > 0)
            all_exts_sb.Append(";");
          all_exts_sb.Append(ext);
      }
      // The combined pattern has the native 3dm, 3dx and rws extensions appended after the plug-in
      // patterns.
      all_exts_sb.Append(";*.3dm;*.3dx;*.rws");

      var types = new List<string>();
      for (int i = 0; i < exts.Count; i++)
        types.Add(descriptions[i] + "|" + exts[i]);
      
      // Sorts the plug-in filters by their full "description|pattern" string using the default
      // comparer. The three fixed entries are then each inserted at index 0, so the final order is
      // All Supported, 3D Models, Worksession, then the sorted plug-in filters.
      types.Sort();
      types.Insert(0, Rhino.UI.Localization.LocalizeString("Rhino Worksession", 15) + "|*.rws");
      types.Insert(0, Rhino.UI.Localization.LocalizeString("Rhino 3D Models", 21) + "|*.3dm;*.3dx");
      types.Insert(0, Rhino.UI.Localization.LocalizeString("All Supported Files", 22) + " (*.*)|" + all_exts_sb);

      return types;
    }

    /// <summary>
    /// Escapes the whole URL twice, so ':' becomes '%3A' and then '%253A'. The result is appended
    /// as a single path segment after bits_cache on the address that ServerSettings returns.
    /// </summary>
    private static string BitsCacheUrl(string url)
    {
      string escaped = Uri.EscapeDataString(Uri.EscapeDataString(url));
      return ServerSettings.Address("http://store.splashvendor.example") + "/bits_cache/" + escaped;
    }

    /// <summary>
    /// US English keeps 'en' without consulting the culture's language name.
    /// </summary>
    private static string TwoLetterLangName()
    {
      string lang2 = "en";
      var culture = new System.Globalization.CultureInfo(ApplicationSettings.AppearanceSettings.LanguageIdentifier);
      // Takes the language of the culture: "de-DE" gives "de" and "en-GB" gives "en". Chinese gives
      // "cn", the name its feeds go by.
      if (culture.Name != "en-US")
        lang2 = culture.TwoLetterISOLanguageName == "zh" ? "cn" : culture.TwoLetterISOLanguageName;
      return lang2.ToLower();
    }

    /// <summary>
    /// Reads at most 16 feed items. A non-OK HTTP reply falls back to a download through the update
    /// service. Exceptions from the request itself are not caught here; they reach the callers'
    /// catch blocks.
    /// </summary>
    async System.Threading.Tasks.Task<List<LinkData>> GetLinkDataAsync(string url)
    {
      var http = Proxy.CreateHttpClient();
      System.ServiceModel.Syndication.SyndicationFeed feed = null;
      // The feed's server is reached at the address its name is given in the host's server settings.
      var uri = new Uri(url);
      var response = await http.GetAsync(ServerSettings.Address(uri.GetLeftPart(UriPartial.Authority)) + uri.PathAndQuery);
      // Both parse paths ignore DTDs and set no XmlResolver on the reader.
      if (response.StatusCode == System.Net.HttpStatusCode.OK)
      {
        feed = System.ServiceModel.Syndication.SyndicationFeed.Load(new System.Xml.XmlTextReader(new StringReader(await response.Content.ReadAsStringAsync())) { XmlResolver = null, DtdProcessing = System.Xml.DtdProcessing.Ignore });
      }
      else
      {
        // download the file explicitly
        var bits_cache_url = BitsCacheUrl(url);
        var downloaded = DownloadFile(bits_cache_url);
        // A blank path, or a path whose file no longer exists, ends with null, the same as a
        // failed fetch.
        if (string.IsNullOrWhiteSpace(downloaded) || !File.Exists(downloaded))
          return null;
        using (var reader = new StreamReader(downloaded))
        {
          feed = System.ServiceModel.Syndication.SyndicationFeed.Load(new System.Xml.XmlTextReader(reader) { XmlResolver = null, DtdProcessing = System.Xml.DtdProcessing.Ignore });
        }
        
      }

      if (feed != null)
      {
        List<LinkData> collection = new List<LinkData>();

        int count = 0;
        foreach (var currentItem in feed.Items)
        {
          // count is compared before it is incremented: items 0 through 15 pass, and the 17th item
          // triggers the break.
          if (count++ > 15) break; // too many items, and doesn't fit onscreen.

          LinkData data = new LinkData();

          for (int i = 0; i < currentItem.Links.Count; i++)
          {
            // Only 'alternate' links with an absolute http or https address become entries, so an
            // item without such a link adds nothing.
            if (currentItem.Links[i].RelationshipType == "alternate")
            {
              var link_uri = currentItem.Links[i].Uri;
              if (link_uri == null || !link_uri.IsAbsoluteUri ||
                  (link_uri.Scheme != Uri.UriSchemeHttp && link_uri.Scheme != Uri.UriSchemeHttps))
                continue;
              data.Url = link_uri.ToString();
              data.Label = currentItem.Title.Text;
              data.ToolTip = currentItem.Title.Text;
              collection.Add(data);
            }
          }
        }
        return collection;
      }
      return null;
    }

    /// <summary>
    /// English selects the forum tag feed, Chinese its own feed, and other languages a blog feed
    /// named by language code. Any exception gives null.
    /// </summary>
    async System.Threading.Tasks.Task<List<LinkData>> InitializeNewsItemsAsync()
    {
      try
      {
        string url = "http://blog.splashsite.example/feeds/posts/default";
        string lang = TwoLetterLangName();
        if (lang == "en")
        {
          url = @"https://forum.splashvendor.example/tags/wip-win-splash.rss";
        }
        else if (lang == "cn")
          url = "http://blog.cn.splashsite.example/?feed=rss2";
        else
          url = string.Format("http://blog.{0}.splashsite.example/feeds/posts/default", lang);
        return await GetLinkDataAsync(url);
      }
      catch { }
      return null;
    }
    /// <summary>
    /// Source information for oft-updated News Items this is expected to contain.
    /// Ultimately parsed into a list of Labels and URLs.
    /// </summary>
    public async System.Threading.Tasks.Task<List<LinkData>> GetNewsItemsAsync()
    {

      // A null result is not kept, so after a failure the next call fetches again. A non-null
      // list, even an empty one, is kept for the life of the instance.
      if (m_news_items == null)
        m_news_items = await InitializeNewsItemsAsync();
      return m_news_items;
    }

    /// <summary>
    /// Asks the local update service to fetch the file with a four-hour timeout and returns the
    /// local path it gives back. Failures go to HostUtils.ExceptionReport and return null.
    /// </summary>
    private string DownloadFile(string remotePath)
    {
      try
      {
        using (var channel = new ClientChannel())
        {
          Trace.WriteLine("IsUpdateAvaliableEx() Connecting to TelteRaUpdate service.");
          channel.Create("localhost");
          Trace.WriteLine("IsUpdateAvaliableEx() calling channel.DownloadFile()");
          return channel.DownloadFile(remotePath, new TimeSpan(4, 0, 0));
        }
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
      return null;
    }

    /// <summary>
    /// Non-English languages switch to a language-specific tips feed. Errors and caching follow the
    /// same pattern as the news feed.
    /// </summary>
    async System.Threading.Tasks.Task<List<LinkData>> InitializeTipsItemsAsync()
    {
      try
      {
        var url = "http://tips.splashsite.example/feeds/posts/default";
        var lang = TwoLetterLangName();
        if (lang != "en")
        {
          if(lang == "cn")
            url = "http://tips.cn.splashsite.example/?feed=rss2";
          else
            url = string.Format("http://tips.{0}.splashsite.example/feeds/posts/default", lang);
        }
        return await GetLinkDataAsync(url);
      }
      catch { }
      return null;
    }
    public async System.Threading.Tasks.Task<List<LinkData>> GetTipsItemsAsync()
    {
      if (m_tips_items == null)
        m_tips_items = await InitializeTipsItemsAsync();
      return m_tips_items;
    }
  }
}
