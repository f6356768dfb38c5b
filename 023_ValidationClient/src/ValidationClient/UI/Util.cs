/*
 * Collects small helpers: debug output to the Rhino command line and trace listeners, registry
 * string lookups that fall back from the current user to the machine hive, and a conversion from
 * System.Drawing fonts to Eto fonts. DebugLine is gated by the Debug property, while Log is gated
 * by a registry setting that it reads on every call.
 */
using System;
using System.Diagnostics;
using Rhino;
using Rhino.Runtime;
using Microsoft.Win32;
using Eto.Drawing;

namespace ValidationClient.UI
{
  static class Util
  {
    public static bool Debug { get; set; }
    /// <summary>
    /// Trace listeners can throw, and any such failure is dropped so that writing a log line cannot
    /// break the caller.
    /// </summary>
    private static void SafeTrace(string msg)
    {
      try
      {
        Trace.WriteLine(msg);
      }
      catch { }
    }

    public static void DebugLine(string s, params object[] args)
    {
      if (!Debug)
        return;

      string cpart = ">>> ";
      string indent = "               ";
      // Continuation lines of a multi-line message get a fifteen-space indent so they stand apart
      // from the prefix.
      s = s.Replace("\r\n", "\r\n" + indent);

      // A params call with no extra arguments passes an empty array, not null, so formatting still
      // runs in that case. The else branch is reached only when null is passed explicitly.
      if (args != null)
      {
        RhinoApp.WriteLine(String.Format(cpart + s, args));
        SafeTrace(String.Format(cpart + s, args));
      }
      else
      {
        RhinoApp.WriteLine(cpart + s);
        SafeTrace(cpart + s);
      }
    }

    public static void Log(string format, params object[] args)
    {
      var v = ValidationClient.UI.Settings.GetSetting("Debug");
      if (String.IsNullOrEmpty(v))
        return;
      // Only the first character counts after lowercasing, so values such as 1, Yes or True enable
      // logging, while 0, false or anything else leaves it off.
      v = v.ToLowerInvariant();
      char c = v[0];
      if (c != '1' && c != 'y' && c != 't')
        return;

      var s = format;
      if (args != null)
        s = String.Format(format, args);
      SafeTrace(s);
    }

    public static string GetRegistryString(string valueName)
    {
      // mac has no registry
      if (HostUtils.RunningOnOSX)
        return null;

      const string regkey = "Software\\TelteRa\\Registration";
      // A non-empty current-user value wins. A missing or empty value there falls through to the
      // local-machine hive, and any registry error ends in null.
      try
      {
        // check for CURRENT_USER info
        var currentKey = Registry.CurrentUser.OpenSubKey(regkey);
        if (currentKey != null)
        {
          var s = currentKey.GetValue(valueName) as string;
          if (!String.IsNullOrEmpty(s))
            return s;
        }

        // check for LOCAL_MACHINE info
        currentKey = Registry.LocalMachine.OpenSubKey(regkey);
        if (currentKey != null)
        {
          var s = currentKey.GetValue(valueName) as string;
          if (!String.IsNullOrEmpty(s))
            return s;
        }
      }
      catch { }

      return null;
    }

    public static void SetRegistryString(string value, string data)
    {
      if (HostUtils.RunningOnOSX)
        return;

      // An empty value is never written, so existing data is not overwritten with nothing.
      if (String.IsNullOrEmpty(data))
        return;

      const string regkey = "Software\\TelteRa\\Registration";
      // Each hive is written in its own try block, so a failure writing the machine hive still
      // lets the current-user write run.
      try
      {
        // set data in local machine
        var local_machine_key = Registry.LocalMachine.CreateSubKey(regkey);
        if (local_machine_key != null)
        {
          local_machine_key.SetValue(value, data);
          local_machine_key.Close();
        }
      }
      catch { }

      try
      {
        // set data in current user
        var current_user_key = Registry.CurrentUser.CreateSubKey(regkey);
        if (current_user_key != null)
        {
          current_user_key.SetValue(value, data);
          current_user_key.Close();
        }
      }
      catch { }
    }
    /// <summary>
    /// Bold and Italic map onto FontStyle flags, Underline and Strikeout map onto FontDecoration
    /// flags, and the size carries over in points.
    /// </summary>
    internal static Eto.Drawing.Font ToEto(this System.Drawing.Font font)
    {
      FontStyle style = FontStyle.None;
      if (font.Bold)
        style |= FontStyle.Bold;
      if (font.Italic)
        style |= FontStyle.Italic;

      FontDecoration decoration = FontDecoration.None;
      if (font.Underline)
        decoration |= FontDecoration.Underline;
      if (font.Strikeout)
        decoration |= FontDecoration.Strikethrough;

      return new Font(font.FontFamily.Name, font.SizeInPoints, style, decoration);
    }
  }
}
