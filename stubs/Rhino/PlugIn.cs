// Stand-in for the host's plug-in base classes (Rhino.PlugIns): the host creates them, loads them and asks the file
// plug-ins for their file types.
using System;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
  public enum LoadReturnCode
  {
    Success = 1,
    ErrorShowDialog = 0,
    ErrorNoDialog = -1
  }

  public enum WriteFileResult
  {
    Cancel = -1,
    Failure = 0,
    Success = 1
  }

  public abstract partial class PlugIn
  {
    PersistentSettings m_settings;

    public PersistentSettings Settings => m_settings ?? (m_settings = new PersistentSettings(Id));
    public string Name => GetType().Assembly.GetName().Name;
    /// <summary>
    /// The stub takes the id from the assembly's module version id, which changes with each build;
    /// the host takes a plug-in's id from the Guid attribute of its assembly.
    /// </summary>
    public Guid Id => GetType().Assembly.ManifestModule.ModuleVersionId;

    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

    internal LoadReturnCode Load(ref string errorMessage) => OnLoad(ref errorMessage);
  }

  public abstract class FileExportPlugIn : PlugIn
  {
    protected abstract FileTypeList AddFileTypes(FileWriteOptions options);
    protected abstract WriteFileResult WriteFile(string filename, int index, RhinoDoc doc, FileWriteOptions options);
    protected virtual void DisplayOptionsDialog(IntPtr parent, string description, string extension) { }
    protected virtual void ResetMessageBoxes() { }

    internal FileTypeList FileTypes(FileWriteOptions options) => AddFileTypes(options);
    internal WriteFileResult Write(string filename, int index, RhinoDoc doc, FileWriteOptions options) => WriteFile(filename, index, doc, options);
    /// <summary>
    /// The stub passes no parent window, while the host gives the dialog its main window handle.
    /// </summary>
    internal void OptionsDialog(string description, string extension) => DisplayOptionsDialog(IntPtr.Zero, description, extension);
    internal void ResetMessages() => ResetMessageBoxes();
  }

  public abstract class FileImportPlugIn : PlugIn
  {
    protected abstract FileTypeList AddFileTypes(FileReadOptions options);
    protected abstract bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options);
    protected virtual void DisplayOptionsDialog(IntPtr parent, string description, string extension) { }

    internal FileTypeList FileTypes(FileReadOptions options) => AddFileTypes(options);
    internal bool Read(string filename, int index, RhinoDoc doc, FileReadOptions options) => ReadFile(filename, index, doc, options);
    internal void OptionsDialog(string description, string extension) => DisplayOptionsDialog(IntPtr.Zero, description, extension);
  }
}
