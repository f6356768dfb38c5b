/*
 * Provides a Rhino command with two behaviours. When run interactively it opens or restores a
 * Python script editor window. When run from a script or macro it reads one line at a ">>>" prompt
 * and runs it either as a .py file path or as inline Python code. The scripted path reuses one
 * PythonScriptScope across runs and sends output to the editor when that window is visible, or to
 * the Rhino command line otherwise. It can also attach the debugger to the editor. Both paths
 * switch viewport redraw back on if a script left it off.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using RhinoPython;
using ScriptEditor.Forms;

namespace RhinoDLR_Python
{
  [Guid("eca7249f-23ab-4e2f-a493-01f45bece851"), CommandStyle(Style.ScriptRunner)]
  public class EditPythonScriptCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("EditPythonScript"); }
    }

    protected override Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Interactive runs only show the editor; the command-complete callback is fired only after
      // scripted runs.
      if (mode == Rhino.Commands.RunMode.Interactive)
        return RunInteractive(doc);

      Result rc = RunScripted(doc);
      IronPythonPlugIn.thePlugIn.FireCommandCompleteCallback();
      return rc;
    }

    PythonScriptScope m_scriptscope;
    ScriptForm m_RunScriptForm;

    private Result RunScripted(Rhino.RhinoDoc doc)
    {
      GetString gs = new GetString();
      gs.SetCommandPrompt(">>>");
      // Debugging defaults to On, but it only takes effect when an editor form already exists.
      OptionToggle debug = new OptionToggle(true, "Off", "On");
      gs.AddOptionToggle("Debugging", ref debug);
      // Clicking the Debugging option returns Option, so the loop prompts again; the user can flip
      // the toggle any number of times before entering a string.
      while (gs.Get() == GetResult.Option)
      {
      }
      if (gs.CommandResult() != Result.Success)
        return gs.CommandResult();
      var cmd = gs.StringResult();
      
      // The scope is created once per command instance and reused, so Python state from earlier
      // scripted runs carries over; search paths are set only when the scope is created.
      if (m_scriptscope == null)
      {
        m_scriptscope = new PythonScriptScope();
        m_scriptscope.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
      }

      // For example, "(print 1)" becomes "print 1", and "()" becomes an empty string, which is
      // then skipped.
      if (cmd.StartsWith("(") && cmd.EndsWith(")"))
      {
        // entering a command parameter into the command line often comes out with () around the value. removing that
        cmd = cmd.Substring(1, cmd.Length - 2);
      }
      
      cmd = cmd.Trim();

      // Empty or whitespace-only input runs nothing, but the redraw restore below still happens.
      if (!string.IsNullOrEmpty(cmd))
      {
        if (m_RunScriptForm != null && m_RunScriptForm.Visible)
        {
          m_scriptscope.Output = m_RunScriptForm.WriteOutput;
        }
        else
        {
          m_scriptscope.Output = RhinoApp.Write;
        }

        string filename = null;
        // Text counts as a file only if it ends in .py, ignoring case, and that file exists;
        // anything else is run as inline code with a newline appended.
        if (cmd.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase) && System.IO.File.Exists(cmd))
        {
          filename = cmd;
        }
        else
        {
          cmd += "\n";
        }
        m_scriptscope.SetupScriptContext(doc);

        // Records whether this run attached the debugger, so the finally block detaches only what
        // was set up here.
        bool attach_debug = false;
        try
        {
          Host.OnBeginScript();

          if (debug.CurrentValue && m_RunScriptForm != null)
          {
            attach_debug = IronPythonPlugIn.thePlugIn.Debugger.SetupDebugging(m_RunScriptForm, true);
          }

          if (filename != null)
          {
            m_scriptscope.ExecuteFile(filename);
          }
          else
          {
            m_scriptscope.ExecuteScript(cmd);
          }
        }
        catch (IronPython.Runtime.Exceptions.SystemExitException)
        {
          if (m_RunScriptForm != null)
            m_RunScriptForm.SetDebuggingOff();
          RhinoApp.Exit();
        }
        catch (Exception ex)
        {
          // While the debugger is stopped at a break, errors go to the standalone exception form;
          // otherwise a visible editor shows them inline.
          if (m_RunScriptForm != null && m_RunScriptForm.DebuggingState != StepResult.Break)
          {
            if (m_RunScriptForm.Visible)
              m_RunScriptForm.ShowException(ex);
            else
              ExceptionForm.ShowException(ex);
          }
          else
          {
            ExceptionForm.ShowException(ex);
          }
        }
        finally
        {
          // Runs on success and on both catch paths, so OnEndScript is always paired with
          // OnBeginScript.
          if (attach_debug)
          {
            IronPythonPlugIn.thePlugIn.Debugger.SetupDebugging(null, false);
          }
          Host.OnEndScript();
        }

        if (m_RunScriptForm != null)
          m_RunScriptForm.SetDebuggingOff();
      }

      // A script may have turned redraw off; switching it back on and redrawing keeps the views
      // from staying frozen.
      if (!doc.Views.RedrawEnabled)
      {
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
      }

      return Result.Success;
    }

    private void OnAppClosing(object sender, EventArgs e)
    {
      SaveModifiedFilesDialog.RequestSaveAllModified(true);
    }

    private Result RunInteractive(Rhino.RhinoDoc doc)
    {
      // When Rhino closes, the handler asks the user to save all modified editor files.
      RhinoApp.Closing += this.OnAppClosing;
      Host.SetupScriptContext(doc, this);

      ShowEditor();
     
      
      if (!doc.Views.RedrawEnabled)
      {
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
      }

      return Result.Success;
    }



    void ShowEditor()
    {
      // Creates the form when there is none or it was disposed, shows it if hidden, and restores
      // it if minimized; a visible, normal window is left as it is.
      if (m_RunScriptForm == null || m_RunScriptForm.IsDisposed)
      {
        m_RunScriptForm = new ScriptForm();
        m_RunScriptForm.Show(Win32Wrapper.MainWindow);
      }
      else if (!m_RunScriptForm.Visible)
      {
        m_RunScriptForm.Show(Win32Wrapper.MainWindow);
      }
      else if (m_RunScriptForm.WindowState == FormWindowState.Minimized)
      {
        m_RunScriptForm.WindowState = FormWindowState.Normal;
      }
      var bounds = m_RunScriptForm.Bounds;
      // Check that the editor is visible on a screen - if it is not visible, 
      // move it to a position where it is definitely visible.
      var intersection = System.Drawing.Rectangle.Intersect(Screen.GetBounds(bounds), bounds);
      // For example, an 800-pixel-wide window at x=1910 on a single 1920-pixel screen overlaps by
      // only 10 pixels, which is under 20, so it is moved to (100,100).
      if (intersection.IsEmpty || intersection.Width < 20 || intersection.Height < 20)
      {
        m_RunScriptForm.SetDesktopLocation(100, 100);
      }
    }


  }
}
