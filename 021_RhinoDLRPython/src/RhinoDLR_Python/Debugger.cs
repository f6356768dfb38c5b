/*
 * Drives breakpoints and stepping for IronPython scripts through the engine's trace hook.
 * SetupDebugging installs TracebackFunction only when debugging is requested and some open
 * document has breakpoints; otherwise it installs null. The engine then reports call, line and
 * return events to TracebackFunction, which decides from m_result, the command the form returned
 * at the last stop, whether to stop here. Call depth is counted for step over and step out. Each
 * stop hands control to ScriptForm.DebugBreakpoint, whose answer sets the next mode.
 */
using System;
using IronPython.Hosting;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting.Hosting;
using System.Collections.Generic;
using ScriptEditor.Model;
using IronPython.Compiler;

namespace RhinoDLR_Python
{
  class Debugger
  {
    /// <summary>
    /// Active document at setup; code run from the temporary script path is mapped back to it.
    /// </summary>
    Guid m_scriptIdAtStart = Guid.Empty;
    StepResult m_result = StepResult.NotDebugging;
    ScriptForm m_debugger_form;
    /// <summary>
    /// Call nesting counted since a step over or step out began.
    /// </summary>
    int m_calldepth = 0;

    public bool SetupDebugging(ScriptForm debugger_form, bool enable)
    {
      // Resets per run so no step command from an earlier run carries over.
      m_scriptIdAtStart = Guid.Empty;
      m_result = StepResult.NotDebugging;

      TracebackDelegate tb = null;
      m_debugger_form = debugger_form;

      if (enable)
      {
        // If there are no breakpoints set, don't enable debugging
        enable = false;
        List<ScriptDocument> open_docs = Documents.OpenDocuments;

        for (int i = 0; i < open_docs.Count; i++)
        {
          int[] breakpoints = open_docs[i].GetBreakPointLines();
          if (breakpoints != null && breakpoints.Length > 0)
          {
            enable = true;
            break;
          }
        }
      }
      
      if (enable)
      {
        tb = new TracebackDelegate(TracebackFunction);
        m_scriptIdAtStart = Documents.ActiveDocumentId;
      }
      
      if (m_debugger_form != null)
        m_debugger_form.SetupDebugging(enable);

      // A null delegate clears any earlier hook; the return value tells whether tracing was
      // installed.
      Python.SetTrace(RhinoPython.Host.Engine, tb);
      return (tb != null);
    }

    TracebackDelegate TracebackFunction(TraceBackFrame frame, string result, object payload)
    {
      // Returns null instead of a delegate to itself, so this callback gives no further stops.
      if (StepResult.RunToEnd == m_result || m_debugger_form == null)
        return null;

      // Only step over and step out use the depth, so other modes restart it at zero.
      if (StepResult.StepOut != m_result && StepResult.StepOver != m_result)
        m_calldepth = 0;

      bool break_here = false;

      String filename = frame.f_code.co_filename;
      int lNumber = (int)(frame.f_lineno);

      if (m_result == StepResult.Continue || m_result == StepResult.NotDebugging)
      {
        if (result == "line")
        {
          // Find out which document this is associated with.
          Guid script_id = Documents.FindScript(filename);
          
          // A selected part of a script runs from the temporary path and matches no document, so
          // it is charged to the start document while that document is still open.
          if(Guid.Empty==script_id && (filename==ScriptDocument.TempScriptPath))
          {
            // Special case for selected portion of inline script
            ScriptDocument startDocument = Documents.DocumentFromId(m_scriptIdAtStart);
            if (startDocument != null && startDocument.Id == m_scriptIdAtStart)
            {
              script_id = m_scriptIdAtStart;
            }
          }

          ScriptDocument doc = Documents.DocumentFromId(script_id);
          
          if (doc != null)
          {
            int[] breakpointLines = doc.GetBreakPointLines();
            if (breakpointLines != null)
            {
              
              for (int i = 0; i < breakpointLines.Length; i++)
              {                
                if (breakpointLines[i] == lNumber){
                  break_here = true;
                  break;
                }
              }
            }
          }
        }
      }
      else if (StepResult.StepIn == m_result)
      {
        // Step in stops at the very next line event in any frame.
        if (result == "line")
        {
          break_here = true;
        }
      }
      else if (StepResult.StepOver == m_result)
      {
        // Lines inside called functions are skipped while depth is above zero. Example: stepping
        // over a line that calls f raises the depth to 1, f's lines pass, and f's return lowers it
        // to 0, which switches to step in so the caller's next line stops.
        if (result == "line" && m_calldepth == 0)
        {
          break_here = true;
        }
        if (result == "call")
        {
          m_calldepth++;
        }
        if (result == "return")
        {
          m_calldepth--;
          if (m_calldepth < 1)
          {
            m_result = StepResult.StepIn;
          }
        }
      }
      else if (StepResult.StepOut == m_result)
      {
        if (result == "line" && m_calldepth == 0)
        {
          break_here = true;
        }
        if(result == "call")
        {
          m_calldepth++;
        }
        if(result == "return")
        {
          m_calldepth--;
          // Once the frame stepped out of has returned, stepping goes on as step in, so it breaks on
          // the caller's next line.
          if (m_calldepth < 1)
            m_result = StepResult.StepIn;
        }
      }

      if (break_here)
      {
        // The form's answer becomes the mode for the events that follow.
        m_result = m_debugger_form.DebugBreakpoint(frame, filename, lNumber, m_scriptIdAtStart);
        if (StepResult.StepOut == m_result)
        {
          // m_calldepth = 1 because we have to count the current return event
          m_calldepth = 1;
        }
        if (m_result == StepResult.Break)
        {
          // Throwing out of the trace callback aborts the running script.
          throw new System.ApplicationException("!!!Break Python Script!!!");
        }
      }
      
      // Returns a fresh delegate to itself so tracing goes on for the following events.
      return new TracebackDelegate(TracebackFunction);;
    }
  }
}
