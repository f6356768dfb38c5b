// Stand-in only: what the host does at start and when it loads a plug-in assembly (create the plug-in, load it,
// register its commands and file types), and the host's built-in commands that macros use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Input.Custom;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
  public static partial class StandInHost
  {
    static readonly List<Command> g_commands = new List<Command>();
    static readonly List<PlugIn> g_plugins = new List<PlugIn>();
    static bool g_started;

    /// <summary>Initializes the Eto platform and registers the built-in commands, once.</summary>
    public static void Start()
    {
      if (g_started) return;
      g_started = true;
      if (ActAsMac) HostUtils.StartMacPlatform(); else EtoPlatform.Initialize();
      ReportWindowErrors();
      g_commands.AddRange(new Command[] { new ExportCommand(), new ImportCommand(), new SelAllCommand(), new SelNoneCommand(), new SelIdCommand(), new BuiltInBlockEditCommand(), new RunScriptCommand() });
      g_commands.AddRange(VisibilityCommands());
      g_commands.Add(new ValidateLicenseCommand());
    }

    public static IReadOnlyList<PlugIn> PlugIns => g_plugins;

    /// <summary>Creates and loads the assembly's plug-in and registers its commands; returns the plug-in, or null.</summary>
    public static PlugIn LoadPlugIn(Assembly assembly)
    {
      Start();
      var existing = g_plugins.FirstOrDefault(p => p.GetType().Assembly == assembly);
      if (existing != null) return existing;
      var type = assembly.GetTypes().FirstOrDefault(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
      if (type == null) return null;
      var plugin = (PlugIn)Activator.CreateInstance(type);
      g_skin?.OnBeginLoadPlugIn(plugin.Name);
      foreach (var t in assembly.GetTypes().Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
      {
        var command = (Command)Activator.CreateInstance(t);
        command.PlugIn = plugin;
        g_commands.Add(command);
      }
      plugin.RunCreateCommands();
      var message = "";
      if (plugin.Load(ref message) != LoadReturnCode.Success)
      {
        RhinoApp.WriteLine("Unable to load {0}: {1}", plugin.Name, message);
        return null;
      }
      g_plugins.Add(plugin);
      return plugin;
    }

    internal static Command FindCommand(string name) =>
      g_commands.LastOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>The loaded plug-in of the kind whose file types hold the extension, and the index of that file type; null when none does.</summary>
    static T FindFilePlugIn<T>(string extension, Func<T, FileTypeList> fileTypes, out FileTypeList types, out int index) where T : PlugIn
    {
      foreach (var p in g_plugins.OfType<T>())
      {
        types = fileTypes(p);
        index = types.IndexOf(extension);
        if (index >= 0) return p;
      }
      types = null;
      index = -1;
      return null;
    }

    /// <summary>The loaded export plug-in that writes files with the extension, and the index of that file type; null when none does.</summary>
    internal static FileExportPlugIn FindExporter(string extension, FileWriteOptions options, out FileTypeList types, out int index) =>
      FindFilePlugIn<FileExportPlugIn>(extension, p => p.FileTypes(options), out types, out index);

    /// <summary>The loaded import plug-in that reads files with the extension, and the index of that file type; null when none does.</summary>
    internal static FileImportPlugIn FindImporter(string extension, FileReadOptions options, out FileTypeList types, out int index) =>
      FindFilePlugIn<FileImportPlugIn>(extension, p => p.FileTypes(options), out types, out index);

    /// <summary>What the Options button beside a file type in the host's Export dialog does.</summary>
    public static void ShowExportOptions(string extension) =>
      FindExporter(extension, new FileWriteOptions(), out var types, out var index)?.OptionsDialog(types.Types[index].Description, extension);

    /// <summary>What the host's "reset message boxes" option does for every file export plug-in.</summary>
    public static void ResetMessageBoxes()
    {
      foreach (var p in g_plugins.OfType<FileExportPlugIn>()) p.ResetMessages();
    }

    static string GetText(string prompt)
    {
      var gs = new GetString();
      gs.SetCommandPrompt(prompt);
      return gs.Get() == Input.GetResult.String ? gs.StringResult() : null;
    }

    class ExportCommand : Command
    {
      public override string EnglishName => "Export";
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        var filename = GetText("Name of the file to export");
        if (filename == null) return Result.Cancel;
        var options = new FileWriteOptions
        {
          SuppressDialogBoxes = mode == RunMode.Scripted,
          WriteSelectedObjectsOnly = doc.Objects.GetSelectedObjects(false, false).Any()
        };
        var extension = Path.GetExtension(filename);
        var p = FindExporter(extension, options, out _, out var index);
        if (p == null)
        {
          RhinoApp.WriteLine("No export plug-in writes {0} files.", extension);
          return Result.Failure;
        }
        var rc = p.Write(Path.GetFullPath(filename), index, doc, options);
        if (rc == WriteFileResult.Success) RhinoApp.WriteLine("Exported {0}", filename);
        return rc == WriteFileResult.Success ? Result.Success : rc == WriteFileResult.Cancel ? Result.Cancel : Result.Failure;
      }
    }

    class ImportCommand : Command
    {
      public override string EnglishName => "Import";
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        var filename = GetText("Name of the file to import");
        if (filename == null) return Result.Cancel;
        var options = new FileReadOptions { BatchMode = mode == RunMode.Scripted, ImportMode = true };
        var extension = Path.GetExtension(filename);
        var p = FindImporter(extension, options, out _, out var index);
        if (p == null)
        {
          RhinoApp.WriteLine("No import plug-in reads {0} files.", extension);
          return Result.Failure;
        }
        if (!File.Exists(filename)) { RhinoApp.WriteLine("File not found: {0}", filename); return Result.Failure; }
        var ok = false;
        try { ok = p.Read(Path.GetFullPath(filename), index, doc, options); }
        catch (Exception e) { RhinoApp.WriteLine(e.Message); }
        RhinoApp.WriteLine(ok ? "Imported {0}" : "Unable to import {0}", filename);
        return ok ? Result.Success : Result.Failure;
      }
    }

    class SelAllCommand : Command
    {
      public override string EnglishName => "SelAll";
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        foreach (var o in doc.Objects) o.Select(true);
        return Result.Success;
      }
    }

    class SelNoneCommand : Command
    {
      public override string EnglishName => "SelNone";
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        doc.Objects.UnselectAll();
        return Result.Success;
      }
    }

    class SelIdCommand : Command
    {
      public override string EnglishName => "SelId";
      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
        // An id selects the object; "<id>/f3", "/e3", "/v3" selects that part of a mesh.
        var text = GetText("Object id to select");
        if (text == null || !DocObjects.ObjRef.TryParse(doc, text, out var obj, out var part) || obj == null) return Result.Nothing;
        obj.SelectSubObject(part, true, true);
        return Result.Success;
      }
    }
  }
}
