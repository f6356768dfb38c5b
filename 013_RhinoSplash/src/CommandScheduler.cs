using System;
using System.Collections.Generic;
using System.Diagnostics;
using Rhino;

namespace RhinoSplash
{
  /// <summary>
  /// Holds what the user picks on the splash (a file to open, a template, a command) until Rhino is initialized, then
  /// runs it on Rhino's UI thread; once Rhino is initialized, a pick runs at once. Every pick raises
  /// RhinoCommandEnqueued. After the queue has run, the splash closes if a close was scheduled (a file or template was
  /// picked), else it is enabled again.
  /// </summary>
  internal sealed class CommandScheduler
  {
    readonly Queue<Action> m_queue = new Queue<Action>();
    readonly object m_lock = new object();
    bool m_close_splash;

    CommandScheduler() {}
    private static readonly CommandScheduler instance = new CommandScheduler();
    public static CommandScheduler Instance { get { return instance; } }

    public event Action RhinoCommandEnqueued;

    public void RunScript(string script)
    {
      Enqueue(() => RhinoApp.RunScript(script, false));
    }

    public void OpenFile(string filename)
    {
      SplashController.SetFileToOpen(filename);
      ScheduleCloseSplash();
      RunScript(string.Format("_-Open \"{0}\"", filename));
    }

    public void OpenTemplateFile(string filename)
    {
      ScheduleCloseSplash();
      RunScript(string.Format("_-New \"{0}\"", filename));
    }

    public void ShowOpenDialog()
    {
      SplashController.ShowFileOpenDialog();
    }

    public void ScheduleCloseSplash()
    {
      m_close_splash = true;
    }

    public void ChangeLicenseKey()
    {
      Enqueue(() => RhinoApp.ChangeLicenseKey(RhinoApp.CurrentRhinoId));
    }

    /// <summary>Runs the installer the update service downloaded, and closes Rhino so it can be replaced.</summary>
    public void InstallUpdatesAndRestart()
    {
      var installer = SplashController.Data.RhinoInstallerPath;
      if (string.IsNullOrEmpty(installer))
        return;
      ScheduleCloseSplash();
      Enqueue(() =>
      {
        Process.Start(installer);
        RhinoApp.Exit();
      });
    }

    void Enqueue(Action command)
    {
      lock (m_lock)
        m_queue.Enqueue(command);
      RhinoCommandEnqueued?.Invoke();
      if (SplashController.RhinoIsInitialized)
        RhinoApp.InvokeOnUiThread(new Action(ExecuteCommandQueue));
    }

    public void ExecuteCommandQueue()
    {
      while (true)
      {
        Action command;
        lock (m_lock)
        {
          if (m_queue.Count == 0)
            break;
          command = m_queue.Dequeue();
        }
        command();
      }
      if (m_close_splash)
      {
        m_close_splash = false;
        SplashController.HideView();
      }
      else
      {
        SplashController.EnableSplash();
      }
    }
  }
}
