// Stand-in for the node editor's document (Grasshopper.Kernel.GH_Document) and its file watcher: the document holds
// components, computes the expired ones in a solution, and runs solutions scheduled by its objects (at once after a
// solution that scheduled them, after the delay otherwise). One lock orders solutions and schedules from any thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Grasshopper.Kernel
{
  public delegate void GH_ScheduleDelegate(GH_Document doc);

  public class GH_SolutionEventArgs : EventArgs
  {
    internal GH_SolutionEventArgs(IList<GH_Component> solved) { Solved = solved; }
    /// <summary>Stand-in only: the components computed in the solution.</summary>
    public IList<GH_Component> Solved { get; }
  }

  public class GH_Document
  {
    readonly object m_lock = new object();
    readonly List<GH_DocumentObject> m_objects = new List<GH_DocumentObject>();
    readonly List<GH_ScheduleDelegate> m_callbacks = new List<GH_ScheduleDelegate>();
    int m_delay;
    Timer m_timer;
    bool m_solving;

    public IList<GH_DocumentObject> Objects { get { lock (m_lock) return m_objects.ToList(); } }
    public event EventHandler<GH_SolutionEventArgs> SolutionEnd;

    /// <summary>Adds the object expired; with update, solves at once.</summary>
    public bool AddObject(GH_DocumentObject obj, bool update)
    {
      lock (m_lock)
      {
        obj.m_document = this;
        m_objects.Add(obj);
        (obj as GH_ActiveObject)?.ExpireSolution(false);
      }
      if (update)
        NewSolution(false);
      return true;
    }

    public void NewSolution(bool expireAllObjects)
    {
      lock (m_lock)
      {
        if (m_solving)
          return;
        m_solving = true;
        try
        {
          if (expireAllObjects)
            foreach (var o in m_objects.OfType<GH_ActiveObject>()) o.ExpireSolution(false);
          while (true)
          {
            var callbacks = m_callbacks.ToList();
            m_callbacks.Clear();
            m_timer?.Dispose();
            m_timer = null;
            foreach (var callback in callbacks) callback(this);
            var solved = m_objects.OfType<GH_Component>().Where(c => c.m_expired).ToList();
            foreach (var c in solved) c.ComputeData();
            SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(solved));
            if (m_callbacks.Count == 0)
              break;
            Thread.Sleep(m_delay);
          }
        }
        finally
        {
          m_solving = false;
        }
      }
    }

    /// <summary>Runs the callback, then a solution, after the delay in milliseconds.</summary>
    public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
    {
      lock (m_lock)
      {
        m_delay = m_callbacks.Count == 0 && m_timer == null ? delay : Math.Min(m_delay, delay);
        if (callback != null)
          m_callbacks.Add(callback);
        if (m_solving)
          return;
        if (m_timer == null)
          m_timer = new Timer(_ => NewSolution(false), null, m_delay, Timeout.Infinite);
        else
          m_timer.Change(m_delay, Timeout.Infinite);
      }
    }
  }

  [Flags]
  public enum GH_FileWatcherEvents
  {
    Changed = 1,
    Created = 2,
    Deleted = 4,
    Renamed = 8,
    All = 15
  }

  public delegate void GH_FileWatcherHandler(GH_FileWatcher sender, string filename, WatcherChangeTypes change);

  /// <summary>Tells a handler when one file changes.</summary>
  public sealed class GH_FileWatcher : IDisposable
  {
    readonly FileSystemWatcher m_watcher;
    DateTime? m_seen;

    /// <summary>Events are handled one at a time, and only for a change since the last one seen (or since the watch began).</summary>
    GH_FileWatcher(string path, GH_FileWatcherEvents events, GH_FileWatcherHandler handler)
    {
      var full = Path.GetFullPath(path);
      m_watcher = new FileSystemWatcher(Path.GetDirectoryName(full), Path.GetFileName(full));
      m_seen = WriteTime(full);
      Action<string, WatcherChangeTypes> raise = (file, change) =>
      {
        lock (m_watcher)
        {
          var now = WriteTime(full);
          if (now == m_seen) return;
          m_seen = now;
          handler(this, file, change);
        }
      };
      FileSystemEventHandler changed = (s, e) => raise(e.FullPath, e.ChangeType);
      if (events.HasFlag(GH_FileWatcherEvents.Changed)) m_watcher.Changed += changed;
      if (events.HasFlag(GH_FileWatcherEvents.Created)) m_watcher.Created += changed;
      if (events.HasFlag(GH_FileWatcherEvents.Deleted)) m_watcher.Deleted += changed;
      if (events.HasFlag(GH_FileWatcherEvents.Renamed)) m_watcher.Renamed += (s, e) => raise(e.FullPath, e.ChangeType);
    }

    static DateTime? WriteTime(string path) => File.Exists(path) ? File.GetLastWriteTimeUtc(path) : (DateTime?)null;

    public static GH_FileWatcher CreateFileWatcher(string path, GH_FileWatcherEvents events, GH_FileWatcherHandler handler) =>
      new GH_FileWatcher(path, events, handler);

    public bool Active { get => m_watcher.EnableRaisingEvents; set => m_watcher.EnableRaisingEvents = value; }
    /// <summary>Kept; there is no UI thread here, so the handler runs on the watcher's thread either way.</summary>
    public bool InvokeOnDefaultThread { get; set; }
    public void Dispose() => m_watcher.Dispose();
  }
}
