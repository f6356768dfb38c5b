/*
 * Provides a Rhino command that runs a Python file or inline Python code. Interactive runs pick a
 * .py file in a dialog that opens in the last used folder, and the first interactive run also
 * writes sample scripts. Scripted runs read text at a prompt that offers the previous value as a
 * default and a ResetEngine option. They strip surrounding parentheses and quotes, then try to
 * resolve dotted names such as a.b.c to files under the plug-in search paths. Execution goes
 * through a PythonScriptScope kept on the command instance. Errors are shown in a message box, and
 * redraw is switched back on afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using RhinoPython;
using Rhino.UI;

namespace RhinoDLR_Python
{
  [System.Runtime.InteropServices.Guid("BFE3F21F-66B1-4c7d-8B1F-EB8BC93507E7"), CommandStyle(Style.ScriptRunner)]
  public class RunPythonScriptCommand : Rhino.Commands.Command
  {

    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("RunPythonScript"); }
    }

    string m_codeToExecute;
    bool m_samples_created;
    RhinoPython.PythonScriptScope m_script;

    protected override Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // The begin and end calls bracket the whole helper, including prompting and file selection,
      // not only execution.
      Host.OnBeginScript();
      Result rc = RunCommandHelper(doc, mode);
      Host.OnEndScript();
      IronPythonPlugIn.thePlugIn.FireCommandCompleteCallback();

      if (!doc.Views.RedrawEnabled)
      {
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
      }

      return rc;
    }


    private Result RunCommandHelper(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      HostUtils.DebugString("RunPythonScript [start]");
      // Samples are written only on the first interactive run of this command instance.
      if (!m_samples_created && mode == Rhino.Commands.RunMode.Interactive)
      {
        string sample_folder = Path.Combine(IronPythonPlugIn.thePlugIn.UserScriptDirectory(), "samples");
        IronPythonPlugIn.thePlugIn.WriteSamplesTo(sample_folder);
        m_samples_created = true;
      }
      // No search paths are set here because the execution step sets them on every run.
      if (m_script == null)
        m_script = new PythonScriptScope();

      if (mode == Rhino.Commands.RunMode.Interactive)
      {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.InitialDirectory = IronPythonPlugIn.thePlugIn.ScriptLastSavedOrOpenedDirectory ?? IronPythonPlugIn.thePlugIn.UserScriptDirectory();
        dialog.Title = "Run python script";
        dialog.Filter = "Python Script (*.py)|*.py";
        if (!dialog.ShowOpenDialog())
          return Result.Cancel;
        // The remembered folder is updated only when the chosen file lies outside the folder the
        // dialog opened in.
        if (System.IO.Path.GetDirectoryName(dialog.FileName) != (IronPythonPlugIn.thePlugIn.ScriptLastSavedOrOpenedDirectory ?? IronPythonPlugIn.thePlugIn.UserScriptDirectory()))
        {
          IronPythonPlugIn.thePlugIn.ScriptLastSavedOrOpenedDirectory = System.IO.Path.GetDirectoryName(dialog.FileName);
        }
        m_codeToExecute = dialog.FileName;
      }
      else
      {
        GetString gs = new GetString();
        gs.SetCommandPrompt("Python Script");
        gs.AddOption("ResetEngine");
        // Because m_codeToExecute is kept across runs, accepting nothing lets Enter rerun the
        // previous value shown as the default.
        gs.AcceptNothing(true);
        if (!string.IsNullOrEmpty(m_codeToExecute))
          gs.SetCommandPromptDefault(m_codeToExecute);
        GetResult result;
        // Each ResetEngine choice shuts down the host, replaces the scope and prompts again; a
        // cancel or escape returns that result immediately.
        while(true)
        {
          result = gs.Get();
          if (gs.CommandResult() != Result.Success)
            return gs.CommandResult();
          if (result != GetResult.Option)
            break;
          // Reset Engine requested
          Host.ShutDown();
          m_script = new PythonScriptScope();
          m_script.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
        }

        // When nothing is entered, the result is not String, so the previous value is kept.
        if (result == GetResult.String)
          m_codeToExecute = gs.StringResult().Trim();
        if (string.IsNullOrEmpty(m_codeToExecute))
          return Result.Cancel;
        // For example, ("my script") loses its parentheses here and its quotes in the next step,
        // leaving my script.
        if (m_codeToExecute.StartsWith("(") && m_codeToExecute.EndsWith(")"))
        {
          // entering a command parameter into the command line often comes out with () around the value. removing that
          m_codeToExecute = m_codeToExecute.Substring(1, m_codeToExecute.Length - 2);
          m_codeToExecute = m_codeToExecute.Trim();
        }
        if (m_codeToExecute.StartsWith("\"") && m_codeToExecute.EndsWith("\""))
        {
          // entering a command parameter into the command line often comes out with quotes around the value. removing that
          m_codeToExecute = m_codeToExecute.Substring(1, m_codeToExecute.Length - 2);
          m_codeToExecute = m_codeToExecute.Trim();
        }
        // Only single-line text with no invalid path characters is tried as a file name; anything
        // else goes straight to execution.
        if (m_codeToExecute.IndexOf('\n') == -1 && m_codeToExecute.IndexOfAny(Path.GetInvalidPathChars()) == -1)
        {
          string filename_to_test_for = m_codeToExecute;
          if (!filename_to_test_for.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase))
            filename_to_test_for = m_codeToExecute + ".py";
          var paths = new List<string>(IronPythonPlugIn.thePlugIn.SearchPaths);
          foreach (string search_path in paths)
          {
            string search_for = filename_to_test_for;
            string find_folder = search_path;
            // For example, tools.mesh.fix becomes tools.mesh.fix.py. If P/tools and P/tools/mesh
            // are folders but P/tools/mesh/fix is not, the loop stops with the folder P/tools/mesh
            // and the name fix.py. A name with no dot, or one starting with a dot, stops the loop
            // at once.
            while( true )
            {
              int idx = search_for.IndexOf('.');
              if (idx < 1)
                break;
              string new_dir = search_for.Substring(0, idx);
              string dir_to_test = Path.Combine(find_folder, new_dir);
              if( !Directory.Exists(dir_to_test) )
                break;
              find_folder = dir_to_test;
              search_for = search_for.Substring(idx+1);
            }
            search_for = Path.Combine(find_folder, search_for);
            // The first search path with a matching file wins; if none matches, the typed text is
            // kept unchanged.
            if (File.Exists(search_for))
            {
              m_codeToExecute = search_for;
              break;
            }
          }
        }

      }

      if (string.IsNullOrEmpty(m_codeToExecute))
        return Result.Cancel;

      m_script.Output = RhinoApp.Write;
      bool filename_provided = false;
      // Any value ending in .py is run as a file, whether it came from the dialog, a resolved
      // search or the typed text.
      if (m_codeToExecute.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase))
      {
        filename_provided = true;
      }
      else
      {
        // Inline code gets a trailing newline before it is run.
        m_codeToExecute += "\n";
      }
      try
      {
        m_script.SetupScriptContext(doc);
        if (filename_provided)
        {
          HostUtils.DebugString("Executing File");
          var start_folder = Path.GetDirectoryName(m_codeToExecute);
          var paths = new List<string>(IronPythonPlugIn.thePlugIn.SearchPaths);
          // The script's own folder is placed first, so its neighbouring modules are found before
          // anything on the plug-in paths.
          paths.Insert(0, start_folder);
          m_script.SetSearchPaths(paths);
          m_script.ExecuteFile(m_codeToExecute);
        }
        else
        {
          HostUtils.DebugString("Executing Script (no file)");
          m_script.SetSearchPaths(IronPythonPlugIn.thePlugIn.SearchPaths);
          m_script.ExecuteScript(m_codeToExecute);
        }
      }
      catch (Exception ex)
      {
        // The message and Python stack trace are shown in a modal box, and the command still
        // returns Success.
        string stack_trace = PythonScriptScope.GetStackTrace(ex);
        Rhino.UI.Dialogs.ShowMessage(string.Format("Message: {0}\n\n{1}",
                                                 ex.Message,
                                                 stack_trace),
                                                 "Exception Occured",
                                                 ShowMessageButton.OK,
                                                 ShowMessageIcon.Exclamation);
      }
      return Result.Success;
    }
  }
}
