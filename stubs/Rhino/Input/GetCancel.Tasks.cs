// Stand-in for more of the host's wait on background work (Rhino.Input.Custom.GetCancel): its cancellation token and
// progress for the tasks (the stand-in host has no Escape key, so the token is never cancelled, and progress is not
// shown), and waiting on several tasks, telling TaskCompleted about each as it ends, on the waiting thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Rhino.Input.Custom
{
  public class TaskCompleteEventArgs : EventArgs
  {
    internal TaskCompleteEventArgs(Task task, RhinoDoc doc) { Task = task; Doc = doc; }
    public Task Task { get; }
    public RhinoDoc Doc { get; }
    /// <summary>Set by a handler that changed the document, so the views are redrawn.</summary>
    public bool Redraw { get; set; }
  }

  public partial class GetCancel
  {
    readonly CancellationTokenSource m_cancel = new CancellationTokenSource();

    public CancellationToken Token => m_cancel.Token;
    public bool ProgressReporting { get; set; }
    public IProgress<double> Progress { get; } = new Progress<double>();

    public event EventHandler<TaskCompleteEventArgs> TaskCompleted;

    /// <summary>Success when every task ran to its end, Cancel when one was cancelled, else Failure.</summary>
    public Commands.Result WaitAll(IEnumerable<Task> tasks, RhinoDoc doc)
    {
      var pending = tasks.ToList();
      var redraw = false;
      while (pending.Count > 0)
      {
        var done = pending[Task.WaitAny(pending.ToArray())];
        pending.Remove(done);
        var e = new TaskCompleteEventArgs(done, doc);
        TaskCompleted?.Invoke(this, e);
        redraw |= e.Redraw;
      }
      if (redraw) doc?.Views.Redraw();
      var all = tasks.ToList();
      return all.Any(t => t.IsCanceled) ? Commands.Result.Cancel : all.Any(t => t.IsFaulted) ? Commands.Result.Failure : Commands.Result.Success;
    }
  }
}
