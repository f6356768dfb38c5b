/*
 * Keeps Rhino settings in the macOS user defaults instead of in files, using two key schemes.
 * Whole XML settings files are kept as one UTF-8 string under a key built from the file's path
 * below the Rhinoceros folder (WriteSettings, ReadSettings, DeleteSettingsFile). Single setting
 * values are kept under dotted keys built from "User.", an optional plug-in or command section,
 * the owner chain of PersistentSettings keys and the value name. Those values are converted
 * between SettingValue strings and native plist types on write (WriteValue) and read
 * (GetPlistValueHelper, DirectReadValue). Enumeration and deletion both start from KeysForPlugIn,
 * which scans the whole defaults dictionary and filters by prefix.
 */
using Foundation;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.IO;
using System.Text;

namespace RhinoMac.Runtime
{
  /// <summary>
  /// ISettingsService implementation backed by NSUserDefaults; it holds no per-instance state
  /// beyond constant properties, so calls can come in any order.
  /// </summary>
  class SettingsService : ISettingsService
  {
    #region WriteDictionaryTest
    /// <summary>
    /// Splits a settings file name into the folder part below the first "Rhinoceros" folder and the
    /// bare file name. Example: "/a/Rhinoceros/Plug-ins/Foo/settings.xml" gives folder
    /// "/a/Rhinoceros/Plug-ins/Foo", path "Plug-ins/Foo" and name "settings". A file directly
    /// inside Rhinoceros fails, because its folder has no separator after "Rhinoceros".
    /// </summary>
    bool TryParseFileName(string fileName, out string path, out string name)
    {
      path = name = null;
      if (string.IsNullOrWhiteSpace(fileName))
        return false;
      var folder = Path.GetDirectoryName(fileName);
      if (string.IsNullOrWhiteSpace(folder))
        return false;

      // The separator is part of the search text, so "Rhinoceros" must be a whole folder name
      // followed by more path; the match is case-insensitive.
      var rhinocerosIndex = folder.IndexOf("Rhinoceros" + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
      if (rhinocerosIndex < 0)
        return false;
      path = folder.Substring(rhinocerosIndex + "Rhinoceros".Length + 1);
      name = Path.GetFileNameWithoutExtension(fileName);
      return !string.IsNullOrWhiteSpace(path) && !string.IsNullOrWhiteSpace(name);
    }

    /// <summary>
    /// Builds the defaults key for a whole settings file, or null when the name cannot be parsed.
    /// With the example above and '/' as the macOS separator, "settings.xml.Plug-ins/Foo/settings"
    /// becomes "settings.xml.plug-ins.foo.settings" after lowercasing and replacing ':' with '_'
    /// and spaces and separators with '.'.
    /// </summary>
    private string KeyFromFileName(string fileName)
    {
      if(!TryParseFileName(fileName, out string path, out string name))
        return null;
      // The two '.' arguments are inserted literally, so the prefix is always "settings.xml.".
      string combinedKeyPath = string.Format("settings{0}xml{1}{2}/{3}", '.', '.', path, name);
      var encoded = combinedKeyPath.ToLower(SettingValue.ParseCulture).Replace(':', '_').Replace(' ', '.').Replace(Path.DirectorySeparatorChar, '.');
      return encoded;
    }


    /// <summary>
    /// Trying to see if it is easier to use NSMutableDictionaries for settings instead 
    /// of NSStrings
    /// </summary>
    public NSMutableDictionary DictionaryFromPath(string fileName, out string rootKey, out NSMutableDictionary rootDictionary)
    {
      // Maps a file path onto nested mutable dictionaries. Tokens up to and including the first
      // "rhinoceros" (any case) are skipped. The next non-blank token names the root key
      // "settings.dictionary.<token>", and each later token descends into a child dictionary,
      // creating it when absent. Example: ".../Rhinoceros/Settings/foo.xml" returns
      // root["foo.xml"] under key "settings.dictionary.Settings". The result is null when no
      // "rhinoceros" token exists or nothing follows it.
      rootDictionary = null;
      rootKey = null;

      // Both slash kinds are split so Windows-style and macOS-style paths give the same tokens.
      var tokens = fileName?.Split(new char[] { '/', '\\' });
      if (tokens == null) return null;


      // find rhinoceros index
      int processed = -1;
      NSMutableDictionary current = null;

      foreach (var t in tokens)
      {
        if (processed < 0)
        {
          // Only the first matching token switches to processing; later "rhinoceros" tokens are
          // treated as ordinary path parts.
          if (string.Compare("rhinoceros", t, StringComparison.OrdinalIgnoreCase) == 0)
            processed = 0;
          continue;
        }
        if (string.IsNullOrWhiteSpace(t))
          continue;

        // create a new root dictionary from userdefaults dictionary
        if (processed == 0)
        {
          rootKey = "settings.dictionary." + t;
          rootDictionary = new NSMutableDictionary();
          // The root is a new mutable dictionary seeded with whatever is already stored under the
          // key, so existing entries survive when the root is written back.
          var previous = NSUserDefaults.StandardUserDefaults.DictionaryForKey(rootKey);
          if (previous != null)
          {
            rootDictionary.SetValuesForKeysWithDictionary(previous.MutableCopy() as NSDictionary);
          }
          current = rootDictionary;
          processed = 1;
        }
        else
        {
          if (rootDictionary == null)
            continue;
          var key = new NSString(t);
          // A child that is missing, or that is not a mutable dictionary, is replaced by a new
          // empty dictionary attached under the token.
          var value = current.ValueForKey(key) as NSMutableDictionary;
          if (value == null)
          {
            // create the dictionary
            value = new NSMutableDictionary();
            current.Add(key, value);
          }
          current = value;
        }

      }

      return current;
    }

    /// <summary>
    /// Updates a "counter" entry in the leaf dictionary for the file: absent gives 0, a number n
    /// gives n+1, and any other type gives -1. The whole root is then stored back under its root
    /// key and synchronized, since only the root is a defaults entry.
    /// </summary>
    void WriteDictionaryTest(string fileName)
    {
      var leaf = DictionaryFromPath(fileName, out string rootKey, out NSMutableDictionary root);
      if (leaf == null || root == null)
        return;

      var key = new NSString("counter");

      var value = leaf.ValueForKey(key);
      if (value == null)
      {
        leaf.SetValueForKey(new NSNumber(0), key);
      }
      else
      {
        if (value is NSNumber number)
        {
          leaf.SetValueForKey(new NSNumber(number.Int32Value + 1), key);
        }
        else
        {
          // huh - just override with a counter
          leaf.SetValueForKey(new NSNumber(-1), key);
        }
      }

      // The counter out of the root, and place It back in userdefaults
      NSUserDefaults.StandardUserDefaults[rootKey] = root;

      // Syncing does write to disk
      NSUserDefaults.StandardUserDefaults.Synchronize();
    }
    #endregion

    /// <summary>
    /// This is the entry point for testing purposes.
    /// </summary>
    public void TestHarness()
    {
    }

    /// <summary>
    /// The settings service at this time does not support settings
    /// that are shared among aall users for the machine
    /// </summary>
    public bool SupportsAllUsers
    {
      // Every setting is read from and written to the current user's defaults only.
      get { return false; }
    }


    /// <summary>
    /// On mac, the NSUserDefaults manage assigning new values between classes
    /// so this should be the same as RaiseChangedEventAfterWriting for Mac
    /// </summary>
    public bool UseFileWatchers => false;

    /// <summary>
    /// Tells callers to raise their changed events themselves after a write, as no file watcher
    /// will report it.
    /// </summary>
    public bool RaiseChangedEventAfterWriting => true;


    /// <summary>
    /// Only called when a user has modified a setting that needs to be rewritten
    /// to a file. settings files will be XML
    /// </summary>
    /// <param name="isShuttingDown"></param>
    /// <param name="stream"></param>
    /// <param name="fileName"></param>
    /// <param name="writing"></param>
    /// <returns></returns>
    public bool WriteSettings(bool isShuttingDown, Stream stream, string fileName, Action<bool, bool> writing)
    {
      // The writing callback gets (isShuttingDown, false) before the copy and (isShuttingDown,
      // true) after it or after a failure. A file name that yields no key returns false before
      // either call.
      try
      {
        var key = KeyFromFileName(fileName);
        if(string.IsNullOrEmpty(key))
          return false;

        writing?.Invoke(isShuttingDown, false);

        using (var ms = new MemoryStream())
        {
          // The stream is rewound so the whole content is copied even if it was just written and
          // left positioned at its end; this needs a seekable stream.
          stream.Seek(0, SeekOrigin.Begin);
          stream.CopyTo(ms);
          var value = stream == null ? null : Encoding.UTF8.GetString(ms.ToArray());
          // The entire file is kept as one string value; a null value is stored as an empty string
          // so the key still exists.
          NSUserDefaults.StandardUserDefaults?.SetString(value ?? string.Empty, key);
          NSUserDefaults.StandardUserDefaults?.Synchronize();
          writing?.Invoke(isShuttingDown, true);
        }
        return true;
      }
      catch (Exception x)
      {
        HostUtils.ExceptionReport(x);
        writing?.Invoke(isShuttingDown, true);
        return false;
      }
    }

    /// <summary>
    /// Only called when the fileName is deemed to be an XML file
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public Stream ReadSettings(string fileName)
    {
      // Reverse of WriteSettings: the string under the file's key is turned back into a UTF-8
      // MemoryStream. A missing or whitespace-only string returns null, and the caller owns and
      // disposes any returned stream.
      Stream rc = null;
      try
      {
        var key = KeyFromFileName(fileName);
        if(string.IsNullOrEmpty(key))
          return null;

        var settingsString = NSUserDefaults.StandardUserDefaults.StringForKey(key);
        if (!string.IsNullOrWhiteSpace(settingsString))
        {
          rc = new MemoryStream(Encoding.UTF8.GetBytes(settingsString ?? string.Empty));
        }
      }
      catch (Exception x)
      {
        rc?.Dispose();
        rc = null;
        HostUtils.ExceptionReport(x);
      }
      return rc;
    }

    #region Plist Tests
    /// <summary>
    /// Announces that single values are kept as plist keys rather than only as whole XML strings.
    /// </summary>
    public bool SupportsPlist => true;
    bool UseDefaultsPlist => false;
    bool WriteDefaultValues => false;

    /// <summary>
    /// With UseDefaultsPlist false this returns the shared standard defaults, which must not be
    /// disposed; every dispose in this class is guarded by the same flag so only a per-call suite
    /// instance would be released.
    /// </summary>
    NSUserDefaults RhinoUserDefaults
    {
      get
      {
        if (!UseDefaultsPlist)
          return Foundation.NSUserDefaults.StandardUserDefaults;
        return new NSUserDefaults("com.teltera.rhinoceros.defaults.plist", NSUserDefaultsType.SuiteName);
      }
    }

    /// <summary>
    /// Chooses which section KeyPrefixFromPlugInId appends after the root or plug-in part of a key.
    /// </summary>
    enum KeyPrefixType
    {
      Root,
      Settings,
      Command,
    }

    /// <summary>
    /// Construct the prefix for a settings key value.
    /// </summary>
    /// <param name="plugInId"></param>
    /// <param name="keyPrefixType"></param>
    /// <param name="isPlugIn"></param>
    /// <returns></returns>
    string KeyPrefixFromPlugInId(Guid plugInId, KeyPrefixType keyPrefixType, out bool isPlugIn)
    {
      // we have a specific plug-in, either the host or a specific plug-in
      isPlugIn = plugInId != Guid.Empty && plugInId != RhinoApp.CurrentRhinoId;
      // Empty or host ids give "User."; any other id gives "User.Plug-Ins.<guid>." with the Guid
      // in its default hyphenated form. Examples for plug-in G: Root "User.Plug-Ins.G.", Settings
      // "User.Plug-Ins.G.Settings.", Command "User.Plug-Ins.G.Command Defaults."; for the host,
      // Settings stays "User." and Command is "User.Command Defaults.". Every result ends with
      // '.'.
      var rootKey = isPlugIn
        ? string.Format("{0}.{1}.{2}.", RootKey, PlugInsRootPrefix, plugInId)
        : RootKey + ".";

      switch (keyPrefixType)
      {
        case KeyPrefixType.Root:
          break;
        case KeyPrefixType.Settings:
          if (isPlugIn)
            rootKey += PlugInSettingsPrefix + ".";
          break;
        case KeyPrefixType.Command:
          rootKey += CommandSettingsPrefix + ".";
          break;
      }
      return rootKey;
    }

    /// <summary>
    /// Never yields Root, so value keys always carry the section that fits their settings.
    /// </summary>
    KeyPrefixType KeyPrefixTypeFromSettings(PersistentSettings persistentSettings)
    {
      return persistentSettings.IsCommandsSettings
        ? KeyPrefixType.Command
        : KeyPrefixType.Settings;
    }

    /// <summary>
    /// Lists every key in the defaults' dictionary representation that belongs to the given id.
    /// Keys containing ".Plug-Ins." count as plug-in keys and are kept only for plug-in ids, so a
    /// host request with prefix "User." skips "User.Plug-Ins.G.Settings.x". A key must also start
    /// with the root prefix and, when given, with the filter. Any exception yields an empty list.
    /// </summary>
    List<string> KeysForPlugIn(Guid plugInId, string filter = null)
    {
      var plist = RhinoUserDefaults;
      try
      {
        var rootKey = KeyPrefixFromPlugInId(plugInId, KeyPrefixType.Root, out bool needsPlugIn);

        using (var dictionary = plist.ToDictionary())
        {
          var useFilter = !string.IsNullOrWhiteSpace(filter);
          var list = new List<string>();

          // This is a hard-coded assumption used to categorize all
          // plug-in path keys below plug-ins. Some of them could be
          // a subdir of plug-ins (like webbrowser), if they slip through
          // we need to be able to circumvent the test. Perhaps by
          // building the string in two parts?
          var testKey = "." + PlugInsRootPrefix + ".";

          foreach (var pair in dictionary)
          {
            // I think it's safe to assume everything should be an NSString
            if (!(pair.Key is NSString nsKey)) continue;
            var keyString = nsKey.ToString();
            // compare the existence of testKey with the plug-in flag


            var keyForRootPlugIns = keyString.IndexOf(testKey, StringComparison.Ordinal) > 0;
            var categoryMatched = needsPlugIn == keyForRootPlugIns;

            if (!categoryMatched) continue;
            if (!keyString.StartsWith(rootKey, StringComparison.Ordinal)) continue;
            if (useFilter && !keyString.StartsWith(filter, StringComparison.Ordinal)) continue;
            list.Add(keyString);
          }
          return list;
        }
      }
      catch (Exception)
      {
        return new List<string>();
      }
      finally
      {
        if (UseDefaultsPlist)
          plist?.Dispose();
      }
    }


    /// <summary>
    /// Walks from this node up through its Owner chain, putting each outer key in front, joined by
    /// '.'. The innermost key is taken even when empty, and empty outer keys are skipped. Example:
    /// host settings "Grid" under an unnamed owner give "User.Grid". With no path the bare prefix
    /// ending in '.' is returned, which is why callers trim trailing dots before adding their own.
    /// Parent must be set.
    /// </summary>
    string PlistKeyFromPersistentSettings(PersistentSettings persistentSettings)
    {
      if (persistentSettings == null)
        return null;

      string path = null;
      for (var ps = persistentSettings; ps != null; ps = ps.Owner)
      {
        if (null == path)
          path = ps.Key;
        else if (!string.IsNullOrEmpty(ps.Key))
          path = ps.Key + "." + path;
      }

      var rootKey = KeyPrefixFromPlugInId(persistentSettings.Parent.PlugInId, KeyPrefixTypeFromSettings(persistentSettings), out _) ?? persistentSettings.Parent.PlugInId.ToString();

      if(!string.IsNullOrEmpty(path))
        rootKey += path;
      return rootKey;
    }

    /// <summary>
    /// Same owner walk as for settings, starting at the value's parent, then the value name is
    /// added. Example: value "Size" in "Grid" of plug-in G gives
    /// "User.Plug-Ins.G.Settings.Grid.Size"; an empty path gives prefix plus name, such as
    /// "User.Size". Returns null when the value or its plug-in settings is missing.
    /// </summary>
    string PlistKeyFromSettingValue(SettingValue value, out PersistentSettings settings, out PlugInSettings plugInSettings)
    {
      settings = value?.Parent;
      plugInSettings = settings?.Parent;

      if (value == null || plugInSettings == null)
        return null;
      string path = null;
      for (var ps = value?.Parent; ps != null; ps = ps.Owner)
      {
        if (null == path)
          path = ps.Key;
        else if (!string.IsNullOrEmpty(ps.Key))
          path = ps.Key + "." + path;
      }

      var rootKey = KeyPrefixFromPlugInId(plugInSettings.PlugInId, KeyPrefixTypeFromSettings(value?.Parent), out _) ?? plugInSettings.PlugInId.ToString();

      return string.IsNullOrEmpty(path) ? rootKey + value.Name : rootKey  + path + "." + value.Name;

    }

    // These are here to swap out the encoding/decoding if need be
    string EncodeKey(string key) => key;
    string DecodeKey(string key) => key;


    // All settings live under this key
    string RootKey => "User";
    // Command section
    string CommandSettingsPrefix => "Command Defaults";
    // plugins always live under this section
    string PlugInsRootPrefix => "Plug-Ins";
    // Plug-in settings always live under here
    string PlugInSettingsPrefix => "Settings";
    // moved these here just for organization. Perhaps they can move to settingvalue.cs 
    bool WriteValue(NSUserDefaults plist, string plistKey, SettingValue value, bool writeDefaultValue)
    {

      // A value equal to its default is removed rather than stored, so reads fall back to the
      // in-code default. Only an exception from that removal makes the method return false.
      if (!writeDefaultValue && value.ValueSameAsDefault)
      {
        try
        {
          plist.RemoveObject(plistKey);
          return true;
        }
        catch (Exception)
        {
          return false;
        }
      }

      // Typed values are parsed from ValueString; a type match whose text does not parse, such as
      // int "abc", drops through to the string branches below.
      var type = value.RuntimeType;
      var success = false;

      // Write to the appropriate plist type

      // Some of these settings values come in as typed values, but for the most part
      // they are all strings that need to be parsed into their appropriate types
      if (typeof (bool) == type)
      {
        if (SettingValue.TryGetBool(value.ValueString, out bool b))
        {
          plist.SetBool(b, plistKey);
          success = true;
        }
      }
      else if (typeof (int) == type)
      {
        if (SettingValue.TryGetInteger(value.ValueString, out int i))
        {
          plist.SetInt(i, plistKey);
          success = true;
        }
      }
      else if (typeof (double) == type)
      {
        if (SettingValue.TryGetDouble(value.ValueString, out double d))
        {
          plist.SetDouble(d, plistKey);
          success = true;
        }
      }
      else if (typeof (Rectangle) == type)
      {
        if (SettingValue.TryGetRectangle(value.ValueString, out Rectangle rectangle))
        {
          // let's try using the TLRB string
          plist.SetString(SettingValue.RectangleToTLRBString(rectangle), new NSString(plistKey));
          success = true;
        }
      }


      // Untyped or unparsed text is checked for the "<list" and "<dictionary" markers of the
      // serialized forms and stored as a native array or dictionary; anything else is stored as a
      // plain string.
      if (!success)
      {

        // Arrays, dictionaries, or special key/value hash
        var sourceString = value.ValueString;
        if (!string.IsNullOrEmpty(sourceString))
        {
          if (sourceString.Contains("<list"))
          {
            if (SettingValue.TryGetStringList(value, sourceString, null, out string[] parts))
            {
              plist.SetValueForKey(NSArray.FromStrings(parts), new NSString(plistKey));
              success = true;
            }
          }
          else if (sourceString.Contains("<dictionary"))
          {
            if (SettingValue.TryGetStringDictionary(sourceString, out KeyValuePair<string, string>[] dictionary))
            {
              // Keys and values go into parallel arrays in the same order, since
              // FromObjectsAndKeys pairs them by index and takes values first.
              var keys = new string[dictionary.Length];
              var values = new string[dictionary.Length];
              var i = 0;
              foreach (var pair in dictionary)
              {
                keys[i] = pair.Key;
                values[i] = pair.Value;
                i++;
              }

              plist.SetValueForKey(NSDictionary.FromObjectsAndKeys(values, keys), new NSString(plistKey));
              success = true;
            }
          }
        }

        if (!success)
        {
          // Fall through to a string if every other type fails.
          plist.SetString(sourceString ?? "", plistKey);
        }
        // Every path through this branch ends with something stored, so it always reports success.
        success = true;
      }

      return success;
    }

    /// <summary>
    /// Stores an int array as an NSArray of NSNumber under the key; this is the shape
    /// GetIntArrayValue reads for Color, Size, Point and Rectangle. The capacity given is only a
    /// size hint.
    /// </summary>
    static void SetNumberArray(NSUserDefaults plist, string key, params int[] values)
    {
      using (var nsKey = new NSString(key))
      {
        var nsArray = new NSMutableArray(new nuint((uint)values.Length));
        foreach (var v in values)
        {
          nsArray.Add(new NSNumber(v));
        }
        plist.SetValueForKey(nsArray, nsKey);
      }
    }

    /// <summary>
    /// Double counterpart of the int version, matching what GetDoubleArrayValue reads for Point3d.
    /// </summary>
    static void SetNumberArray(NSUserDefaults plist, string key, params double[] values)
    {
      using (var nsKey = new NSString(key))
      {
        var nsArray = new NSMutableArray(new nuint((uint)values.Length));
        foreach (var v in values)
        {
          nsArray.Add(new NSNumber(v));
        }
        plist.SetValueForKey(nsArray, nsKey);
      }
    }

    // moved these here just for organization. Perhaps they can move to persistentsettings.cs 
    bool WritePersistentSettings(NSUserDefaults plist, string prefix, PersistentSettings persistentSettings, bool writeDefaultValues)
    {
      // Writes each value at prefix plus key, then recurses into children with prefix plus child
      // key plus '.', so the prefix must end with '.'. Results of single writes are not collected;
      // null settings count as success.
      var dictionary = persistentSettings?.Settings;
      if (null == dictionary)
        return true;

      foreach (var pair in dictionary)
      {
        WriteValue(plist, prefix + EncodeKey(pair.Key), pair.Value, writeDefaultValues);
      }

      if (null != persistentSettings.Children)
      {
        foreach (var child in persistentSettings.Children)
        {
          WritePersistentSettings(plist, prefix + EncodeKey(child.Key) + ".", child.Value, writeDefaultValues);
        }
      }

      return true;
    }

    /// <summary>
    /// Writes all of the settings to the file name
    /// </summary>
    /// <param name="isShuttingDown"></param>
    /// <param name="persistentSettings"></param>
    /// <param name="commandSettings"></param>
    /// <param name="writing"></param>
    /// <returns></returns>
    public bool WriteToPlist(bool isShuttingDown, PersistentSettings persistentSettings, Dictionary<string, PersistentSettings> commandSettings, Action<bool, bool> writing)
    {
      // Announces the start and end of a write through the callback and flushes the defaults with
      // Synchronize; single values reach the defaults through SetValue as they change.
      NSUserDefaults preferences = null;

      try
      {
        if (null == persistentSettings)
          return false;
        writing?.Invoke(isShuttingDown, false);

        preferences = this.RhinoUserDefaults;
        preferences.Synchronize();
        writing?.Invoke(isShuttingDown, true);
        return true;
      }
      catch (System.Exception ex)
      {
        HostUtils.ExceptionReport(ex);
        writing?.Invoke(isShuttingDown, true);
        return false;
      }
      finally
      {
        if (UseDefaultsPlist)
          preferences?.Dispose();
      }
    }

    public bool TryParseSettingsValue(  SettingValue settingValue)
    {
      var rc = settingValue.RuntimeType == typeof(string);
      return false;
    }

    /// <summary>
    /// The in-memory string is updated first, so a value with no plist key (no plug-in settings)
    /// still changes; keyed values are then written, and with WriteDefaultValues false a value
    /// equal to its default is removed from the defaults instead.
    /// </summary>
    public void SetValue(SettingValue settingValue, string value)
    {
      // always set the string value
      settingValue.ValueString = value;

      var plistKey = PlistKeyFromSettingValue(settingValue, out _, out _);
      if (!string.IsNullOrEmpty(plistKey))
      {
        settingValue.ValueString = value;

        WriteValue(RhinoUserDefaults, plistKey, settingValue, WriteDefaultValues);
      }
    }

    public void OnAddSettingValue(SettingValue settingValue)
    {
      // When a new SettingValue is registered, a value already kept in the defaults replaces its
      // initial string; when none exists the in-code default stays.
      var plistKey = PlistKeyFromSettingValue(settingValue, out _, out _);
      if (string.IsNullOrEmpty(plistKey))
        return;
      using (var key = new NSString(plistKey))
      using (var valueObject = RhinoUserDefaults.ValueForKey(key))
      {
        // Let plist set the proper value - otherwise leave it alone
        if( null != valueObject)
          GetPlistValue(settingValue);
      }
    }

    public void EnumeratePlistKeys(PersistentSettings persistentSettings, Dictionary<string, SettingValue> settingValueDictionary)
    {
      // The sync flag is cleared before scanning, so this runs once per flag set.
      if (!(persistentSettings?.SyncKeys == true))
        return;

      persistentSettings.SyncKeys = false;

      // Trimming and re-adding gives exactly one trailing '.', whether or not the settings key had
      // a path part.
      var iterationRoot = PlistKeyFromPersistentSettings(persistentSettings).TrimEnd('.') + ".";
      var rootLength = iterationRoot.Length;
      var keys = KeysForPlugIn(persistentSettings.Parent.PlugInId, iterationRoot);
      foreach (var plistKey in keys)
      {
        // Only direct leaves are read. Example with root "User.Grid." (length 10):
        // "User.Grid.Size" has no further dot, so "Size" is read; "User.Grid.Snap.On" has a dot at
        // 14, so it belongs to a child and is skipped.
        var index = plistKey.IndexOf('.', rootLength);
        if (index > rootLength)
          continue;

        var settingsKey = plistKey.Substring(rootLength);
        // Values already loaded in memory are not overwritten from the defaults.
        if (settingValueDictionary.ContainsKey(settingsKey)) continue;

        DirectReadValue(RhinoUserDefaults, plistKey, ref persistentSettings, settingsKey);
      }
    }

    public void EnumeratePlistChildKeys(PersistentSettings persistentSettings, Dictionary<string, PersistentSettings> settingValueDictionary)
    {
      // Mirror of EnumeratePlistKeys for child sections, again run once per flag set.
      if (!(persistentSettings?.SyncChildKeys == true))
        return;
      persistentSettings.SyncChildKeys = false;

      var iterationRoot = PlistKeyFromPersistentSettings(persistentSettings).TrimEnd('.') + ".";
      var rootLength = iterationRoot.Length;
      var keys = KeysForPlugIn(persistentSettings.Parent.PlugInId, iterationRoot);
      foreach (var plistKey in keys)
      {
        // Keys with no further dot (index -1) are direct values and are skipped; for
        // "User.Grid.Snap.On" the child name is "Snap". AddChild is called once per matching key,
        // so a child with several values is passed several times.
        var index = plistKey.IndexOf('.', rootLength);
        if (index < rootLength)
          continue;

        var settingsKey = plistKey.Substring(rootLength, index - rootLength);
        persistentSettings.AddChild(settingsKey);
      }
    }

    /// <summary>
    /// Called when RhinoSettings.TryGetValue was not able to find the value requested.
    /// This is not called for GetValue + existing value of GetValue + new value - only
    /// the GetValue version of the call
    /// </summary>
    /// <param name="persistentSettings"></param>
    /// <param name="key"></param>
    /// <param name="newSettingValue"></param>
    public void TryGetPlistValue(PersistentSettings persistentSettings, string key, Func<string, SettingValue> newSettingValue)
    {
      // Builds "<settings key>.<key>"; the helper calls newSettingValue only when the defaults
      // actually hold that key, so no SettingValue is made for absent keys.
      var iterationRoot = PlistKeyFromPersistentSettings(persistentSettings);
      if (string.IsNullOrEmpty(iterationRoot))
        return;
      var plistKey = iterationRoot.TrimEnd('.') + "." + key;
      GetPlistValueHelper(plistKey, key, null, newSettingValue);
    }

    public string GetPlistValue(SettingValue settingValue)
    {
      // Without a plist key the current in-memory string is returned unchanged.
      var plistKey = PlistKeyFromSettingValue(settingValue, out _, out _);
      if (!string.IsNullOrEmpty(plistKey))
      {
        return GetPlistValueHelper(plistKey, settingValue.Name, settingValue, null);
      }

      return settingValue.ValueString;
    }

    /// <summary>
    /// Reads the object stored at fullPath and converts it into the SettingValue's string form by
    /// native type and the value's RuntimeType, then returns that string. A missing object returns
    /// the current string, or null when a value was to be created.
    /// </summary>
    string GetPlistValueHelper(string fullPath, string key, SettingValue settingValue, Func<string, SettingValue> newSettingValue)
    {
      try
      {
        using (var nsKey = new NSString(fullPath))
        using (var valueObject = RhinoUserDefaults.ValueForKey(nsKey))
        {
          if (null == valueObject)
            return settingValue?.ValueString;

          // the settingValue is set when asking for an existing value - 
          // but we text it for being null so that we can construct it
          // when sending down 
          settingValue = settingValue ??  (newSettingValue?.Invoke(key));

          if (null == settingValue)
            return null;

          // Strings are taken as-is, except Rectangle, which WriteValue stores as a TLRB string;
          // if that text does not parse the old string stays.
          if (valueObject is NSString stringValue)
          {
            if (settingValue.RuntimeType == typeof(Rectangle))
            {
              if (SettingValue.TryGetRectangleTLRB(stringValue, out Rectangle rectangle))
              {
                settingValue.ValueString = SettingValue.RectangleToString(rectangle);
              }
            }
            else
            {
              settingValue.ValueString = stringValue;
            }
            return settingValue.ValueString;
          }
          else if (valueObject is NSNumber numberValue)
          {
            // NSNumber carries no declared type here, so bool and int are chosen by RuntimeType
            // and every other type is formatted as a double.
            if (settingValue.RuntimeType == typeof(bool))
              settingValue.ValueString = SettingValue.BoolToString(numberValue.BoolValue);
            else if (settingValue.RuntimeType == typeof(int))
              settingValue.ValueString = SettingValue.IntegerToString(numberValue.Int32Value);
            else
              settingValue.ValueString = SettingValue.DoubleToString(numberValue.DoubleValue);
            return settingValue.ValueString;
          }
          else if (valueObject is NSData dataValue)
          {
            // Data is decoded only for Color values; other types keep their current string.
            if (settingValue.RuntimeType == typeof(Color))
            {
              MacPlatformService.TryGetColor(dataValue, out Color color);
              settingValue.ValueString = SettingValue.ColorToString(color);
            }

            return settingValue.ValueString;
          }
          else if (valueObject is NSDictionary dictionary)
          {
            // A stored dictionary changes the value's RuntimeType to KeyValuePair<string,
            // string>[] so later reads and writes treat it as a dictionary.
            var kvArray = new KeyValuePair<string, string>[dictionary.Count];
            var i = 0;
            foreach (var pair in dictionary)
            {
              kvArray[i++] = new KeyValuePair<string, string>(pair.Key.ToString(), pair.Value.ToString());
            }

            settingValue.ValueString = PersistentSettingsConverter.ToString(kvArray);
            settingValue.RuntimeType = kvArray.GetType();

            return settingValue.ValueString;
          }
          else if (valueObject is NSArray array)
          {
            // Untyped or string[] values become string lists; elements that come back null become
            // empty strings so the array length matches the stored count.
            if (settingValue.RuntimeType == null || typeof(string[]) == settingValue.RuntimeType)
            {
              var stringArray = new string[array.Count];
              for (nuint i = 0, count = array.Count; i < count; i++)
              {
                stringArray[(uint)i] = array.GetItem<NSString>(i)?.ToString() ?? string.Empty;
              }
              settingValue.ValueString = PersistentSettingsConverter.ToString(stringArray);
              settingValue.RuntimeType = stringArray.GetType();
            }
            else if (settingValue.RuntimeType == typeof(Color))
            {
              // Colors use four ints in ARGB order and rectangles four ints as left, top, right,
              // bottom; a shorter or non-numeric array leaves the string unchanged.
              var values = GetIntArrayValue(array, 4);
              if (values != null)
                settingValue.ValueString = SettingValue.ColorToString(Color.FromArgb(values[0], values[1], values[2], values[3]));
            }
            else if (settingValue.RuntimeType == typeof(Size))
            {
              var values = GetIntArrayValue(array, 2);
              if (values != null)
                settingValue.ValueString = SettingValue.SizeToString(new Size(values[0], values[1]));
            }
            else if (settingValue.RuntimeType == typeof(Point))
            {
              var values = GetIntArrayValue(array, 2);
              if (values != null)
                settingValue.ValueString = SettingValue.PointToString(new Point(values[0], values[1]));
            }
            else if (settingValue.RuntimeType == typeof(Rectangle))
            {
              var values = GetIntArrayValue(array, 4);
              if (values != null)
                settingValue.ValueString = SettingValue.RectangleToString(Rectangle.FromLTRB(values[0], values[1], values[2], values[3]));
            }
            else if (settingValue.RuntimeType == typeof(Point3d))
            {
              var values = GetDoubleArrayValue(array, 3);
              if (values != null)
                settingValue.ValueString = SettingValue.Point3dToString(new Point3d(values[0], values[1], values[2]));
            }

            return settingValue.ValueString;
          }

          // Any other object type is kept through its ToString form.
          settingValue.ValueString = valueObject.ToString();
          return settingValue.ValueString;
        }

      }
      catch (Exception x)
      {
        for (var ex = x; ex != null; ex = ex.InnerException)
        {
        }
      }
      // After an exception the value's current string is returned.
      return settingValue.ValueString;
    }


    /// <summary>
    /// Collects the first requiredLength NSNumber elements, skipping other objects and ignoring
    /// extras. Example with length 4: [1,"x",2,3,4] gives {1,2,3,4}, while [1,"x",2,3] finds only
    /// three numbers and gives null.
    /// </summary>
    static int[] GetIntArrayValue(NSArray array, uint requiredLength)
    {
      if (null == array || array.Count < requiredLength)
        return null;

      var a = new int[requiredLength];
      var index = 0;
      for (nuint i = 0; i < array.Count && index < requiredLength; i++)
      {
        if (array.GetItem<NSObject>(i) is NSNumber number)
        {
          a[index++] = number.Int32Value;
        }
      }
      return index == requiredLength ? a : null;
    }


    /// <summary>
    /// Same collection rule as GetIntArrayValue but reading each number as a double.
    /// </summary>
    static double[] GetDoubleArrayValue(NSArray array, uint requiredLength)
    {
      if (null == array || array.Count < requiredLength)
        return null;

      var a = new double[requiredLength];
      var index = 0;
      for (nuint i = 0; i < array.Count && index < requiredLength; i++)
      {
        if (array.GetItem<NSObject>(i) is NSNumber number)
        {
          a[index++] = number.DoubleValue;
        }
      }
      return index == requiredLength ? a : null;
    }

    /// <summary>
    /// Loads a key the in-memory settings do not know yet through the typed setter that matches its
    /// stored object. Returns false only when the key holds nothing.
    /// </summary>
    bool DirectReadValue(NSUserDefaults plist, string plistKey, ref PersistentSettings persistentSettings, string settingsKey)
    {
      var valueObject = plist.ValueForKey(new NSString(plistKey));
      if (valueObject == null)
        return false;

      if (valueObject is NSString sValue)
      {
        persistentSettings.SetString(settingsKey, sValue);
      }
      else if (valueObject is NSNumber nValue)
      {
        // Booleans and other numbers share the NSNumber type, so the backing CoreFoundation class
        // name is what tells them apart; non-boolean numbers are stored as strings.
        if (nValue.Class.Name.Equals("__NSCFBoolean", StringComparison.Ordinal))
        {
          persistentSettings.SetBool(settingsKey, nValue.BoolValue);
        }
        else
        {
          persistentSettings.SetString(settingsKey, nValue.ToString());
        }
      }
      else if (valueObject is NSData dValue)
      {
        // Data that does not decode as a color is skipped, though the method still returns true.
        if (MacPlatformService.TryGetColor(dValue, out Color color))
        {
          persistentSettings.SetColor(settingsKey, color);
        }
      }
      else if (valueObject is NSDictionary dictionary)
      {
        var kvArray = new KeyValuePair<string, string>[dictionary.Count];
        var i = 0;
        foreach (var pair in dictionary)
        {
          kvArray[i++] = new KeyValuePair<string, string>(pair.Key.ToString(), pair.Value.ToString());
        }
        persistentSettings.SetStringDictionary(settingsKey, kvArray);
      }
      else if (valueObject is NSArray array)
      {
        var stringArray = new string[array.Count];
        for (nuint i = 0, count = array.Count; i < count; i++)
        {
          stringArray[(uint)i] = array.GetItem<NSString>(i)?.ToString() ?? string.Empty;
        }
        persistentSettings.SetStringList(settingsKey, stringArray);
      }
      else
      {
        persistentSettings.SetString(settingsKey, valueObject.ToString());
      }
      return true;
    }

    public bool ReadFromPlist(Guid plugInId, ref PersistentSettings persistentSettings, Func<string, PersistentSettings> commandSettings)
    {
      return true;
    }

    /// <summary>
    /// Is this a settings file for a plug-in - based upon the file name?
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="plugInId"></param>
    /// <param name="isPlugIn"></param>
    /// <param name="isWindowsPositions"></param>
    /// <returns></returns>
    bool TryGetPlugInIdFromFileName(string fileName, out Guid plugInId, out bool isPlugIn, out bool isWindowsPositions)
    {
      // Finds which plug-in a settings file belongs to: "window_positions" anywhere in the name
      // sets that flag, and a "Plug-ins" folder (any case) marks a plug-in whose Guid sits in the
      // first parentheses after it. Example: ".../Plug-ins/Foo (G)/settings.xml" gives G. Other
      // files map to the host id.
      plugInId = Guid.Empty;
      isPlugIn = false;
      isWindowsPositions = false;
      int startPos;

      try
      {
        if (string.IsNullOrEmpty(fileName))
          return false;

        isWindowsPositions = fileName.IndexOf("window_positions", StringComparison.OrdinalIgnoreCase) >= 0;

        startPos = fileName.IndexOf("Plug-ins" + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        isPlugIn = startPos >= 0;
        if (isPlugIn)
        {
          startPos = startPos + "Plug-ins".Length + 1;
          var parenStart = fileName.IndexOf('(', startPos);
          // With no '(' both indexes are -1, and with no ')' the end is -1, so either case fails
          // the next test.
          var parenEnd = parenStart < 0 ? parenStart : fileName.IndexOf(')', parenStart + 1);

          if (parenEnd <= parenStart)
            return false;
          // A malformed Guid throws and is caught, returning false; the two flags may already be
          // set at that point.
          plugInId = new Guid(fileName.Substring(parenStart + 1, parenEnd - parenStart - 1));
        }
        else
        {
          plugInId = RhinoApp.CurrentRhinoId;
        }

        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Builds an old-to-new key map from an embedded text resource. Only lines starting with a
    /// quote are read; example: "Old.Key" "New.Key" trims to Old.Key" "New.Key and splits into
    /// Old.Key, a space and New.Key, giving the pair. A missing resource or a duplicate key ends
    /// the read and returns the entries collected so far.
    /// </summary>
    Dictionary<string, string> TryGetSettingsRemap()
    {
      var dictionary = new Dictionary<string, string>();
      try
      {
        using (var stream = GetType().Assembly.GetManifestResourceStream("RhinoMac.Resources.settings_remap.txt"))
        {
          using (var reader = new StreamReader(stream))
          {
            string line = null;
            while ((line = reader.ReadLine()) != null)
            {
              line = line.Trim();
              if (string.IsNullOrEmpty(line) || !line.StartsWith("\"", StringComparison.Ordinal)) continue;
              line = line.Trim('"');
              var lineParts = line.Split('"');
              if (null != lineParts && lineParts.Length >= 3)
              {
                dictionary.Add(lineParts[0], lineParts[2]);
              }
            }
          }
        }

        return dictionary;
      }
      catch
      {
        return dictionary;
      }
    }


    /// <summary>
    /// Removes one stored value at "&lt;settings key&gt;.&lt;key&gt;" and flushes; failures are
    /// ignored so a missing key does nothing.
    /// </summary>
    public void DeleteItem(PersistentSettings persistentSettings, string key)
    {
      NSUserDefaults preferences = null;
      try
      {
        preferences = RhinoUserDefaults;
        var plistPath = PlistKeyFromPersistentSettings(persistentSettings).TrimEnd('.') + "." + key;
        preferences.RemoveObject(plistPath);
        preferences.Synchronize();
      }
      catch (Exception)
      {
        // ignored
      }
      finally
      {
        if (UseDefaultsPlist)
          preferences?.Dispose();
      }
    }

    /// <summary>
    /// Removes every stored key under the child section; the trailing '.' keeps sibling names that
    /// share a start, such as "Snap2" next to "Snap", from matching. Synchronize runs only if
    /// something was removed.
    /// </summary>
    public void DeleteChild(PersistentSettings persistentSettings, string key)
    {
      var preferences = RhinoUserDefaults;
      try
      {
        var allKeys = KeysForPlugIn(persistentSettings.Parent.PlugInId);
        var pathWithKey = PlistKeyFromPersistentSettings(persistentSettings).TrimEnd('.') + "." + key + ".";
        var removed = 0;
        foreach (var itr in allKeys)
        {
          if (itr.StartsWith(pathWithKey, StringComparison.Ordinal))
          {
            preferences.RemoveObject(itr);
            removed++;
          }
        }

        if (removed > 0)
          preferences.Synchronize();
      }
      catch (Exception)
      {
        // ignored
      }
      finally
      {
        if (UseDefaultsPlist)
          preferences?.Dispose();
      }
    }

    /// <summary>
    /// Removes every key KeysForPlugIn reports for the id; for the host id this is every "User."
    /// key outside the Plug-Ins section.
    /// </summary>
    void DeletePlugInKeys(Guid plugInId)
    {
      var preferences = RhinoUserDefaults;
      try
      {
        var allKeys = KeysForPlugIn(plugInId);

        foreach (var keyToRemove in allKeys)
        {
          preferences.RemoveObject(keyToRemove);
        }

        if (allKeys.Count > 0)
          preferences.Synchronize();
      }
      catch (Exception)
      {
        // ignored
      }
      finally
      {
        if (UseDefaultsPlist)
          preferences?.Dispose();
      }
    }

    /// <summary>
    /// Clears both stores for a settings file: the plug-in's single-value keys, kept for window
    /// position files, and then the whole-file string key. A non-plug-in file maps to the host id,
    /// so its per-value host keys are removed as well.
    /// </summary>
    public void DeleteSettingsFile(string fileName)
    {
      if (TryGetPlugInIdFromFileName(fileName, out Guid plugInId, out bool isPlugIn, out bool isWindowsPositions))
      {
        if (!isWindowsPositions)
          DeletePlugInKeys(plugInId);
      }

      var key = KeyFromFileName(fileName);
      if(string.IsNullOrEmpty(key))
        return;

      NSUserDefaults.StandardUserDefaults.RemoveObject(key);
      NSUserDefaults.StandardUserDefaults?.Synchronize();
    }
    #endregion
  }
}
