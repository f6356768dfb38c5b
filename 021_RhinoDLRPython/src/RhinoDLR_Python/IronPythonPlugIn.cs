using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RhinoDLR_Python
{
  /// <summary>
  /// The Python plug-in: its folders (settings, user scripts, samples, the Python library beside the assembly), the
  /// search paths scripts import from, the debugger, and the callback the editor sets to learn when a run ends.
  /// </summary>
  public class IronPythonPlugIn : Rhino.PlugIns.PlugIn
  {
    internal static IronPythonPlugIn thePlugIn;
    EventHandler m_command_complete;

    public IronPythonPlugIn()
    {
      thePlugIn = this;
    }

    internal Debugger Debugger { get; } = new Debugger();

    public string ConfigDirectory()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Name);
    }

    public string UserScriptDirectory()
    {
      return Path.Combine(ConfigDirectory(), "scripts");
    }

    public string SamplesDirectory()
    {
      return Path.Combine(UserScriptDirectory(), "samples");
    }

    /// <summary>The Python library that ships with the plug-in, beside its assembly.</summary>
    public string LibDirectory()
    {
      return Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Lib");
    }

    /// <summary>The sample scripts are not part of this tree: the folder is made, and no file is written.</summary>
    public void WriteSamplesTo(string folder)
    {
      Directory.CreateDirectory(folder);
    }

    /// <summary>The folders the user added (in the options), then the user script folder and the library.</summary>
    public string[] SearchPaths
    {
      get
      {
        var paths = new List<string>(UserSearchPaths);
        paths.Add(UserScriptDirectory());
        paths.Add(LibDirectory());
        return paths.Distinct().ToArray();
      }
    }

    public string[] UserSearchPaths
    {
      get
      {
        string paths;
        return Settings.TryGetString("SearchPaths", out paths) && paths.Length > 0 ? paths.Split(Path.PathSeparator) : new string[0];
      }
      set { Settings.SetString("SearchPaths", string.Join(Path.PathSeparator.ToString(), value)); }
    }

    public string ScriptLastSavedOrOpenedDirectory
    {
      get
      {
        string dir;
        return Settings.TryGetString("LastDirectory", out dir) ? dir : null;
      }
      set { Settings.SetString("LastDirectory", value); }
    }

    public bool UseOnlineHelpForRhinoScriptSyntax
    {
      get { return Settings.GetBool("UseOnlineHelp", true); }
      set { Settings.SetBool("UseOnlineHelp", value); }
    }

    /// <summary>Whether open scripts are watched for changes made outside the editor.</summary>
    public bool WatchFiles
    {
      get { return Settings.GetBool("WatchFiles", true); }
      set
      {
        if (value == WatchFiles) return;
        Settings.SetBool("WatchFiles", value);
        OnWatchFilesChanged?.Invoke(value);
      }
    }

    public event Action<bool> OnWatchFilesChanged;

    public void SetCommandCompleteCallback(EventHandler callback)
    {
      m_command_complete = callback;
    }

    public void FireCommandCompleteCallback()
    {
      m_command_complete?.Invoke(this, EventArgs.Empty);
    }
  }
}
