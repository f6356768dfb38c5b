// Stand-in for the host's command base (Rhino.Commands): commands the host registers and runs by name.
using System;

namespace Rhino.Commands
{
  public enum Result
  {
    Success = 0,
    Cancel = 1,
    Nothing = 2,
    Failure = 3,
    UnknownCommand = 4,
    CancelModelessDialog = 5,
    ExitRhino = 0x0fffffff
  }

  public enum RunMode
  {
    Interactive = 0,
    Scripted = 1
  }

  public abstract partial class Command
  {
    PersistentSettings m_settings;

    public abstract string EnglishName { get; }
    /// <summary>
    /// LocalName always returns the English name here; Rhino looks up a translated name by default.
    /// </summary>
    public virtual string LocalName => EnglishName;
    public Guid Id => GetType().GUID;
    public PlugIns.PlugIn PlugIn { get; internal set; }
    public PersistentSettings Settings => m_settings ?? (m_settings = new PersistentSettings());

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    internal Result Run(RhinoDoc doc, RunMode mode)
    {
      g_running.Push(this);
      var rc = Result.Failure;
      try { RaiseBeginCommand(doc); return rc = RunCommand(doc, mode); }
      finally { RaiseEndCommand(doc, rc); g_running.Pop(); }
    }
  }
}
