// Stand-in for the host's wait on a background task (Rhino.Input.Custom.GetCancel): waits until the task ends; the
// stand-in host has no Escape key, so only the task's own cancellation token cancels it.
using System;
using System.Threading.Tasks;

namespace Rhino.Input.Custom
{
  public partial class GetCancel : GetBaseClass
  {
    /// <summary>Success when the task ran to its end, Cancel when it was cancelled, Failure when it threw.</summary>
    public Commands.Result Wait(Task task, RhinoDoc doc)
    {
      try
      {
        task.Wait();
      }
      catch (AggregateException)
      {
      }
      return task.IsCanceled ? Commands.Result.Cancel : task.IsFaulted ? Commands.Result.Failure : Commands.Result.Success;
    }
  }
}
