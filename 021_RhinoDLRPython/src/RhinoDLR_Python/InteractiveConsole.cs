/*
 * Connects a DLR interactive shell to Rhino's command line: input comes from a Rhino string prompt
 * and output goes to Rhino's command-line window. ReadLine returns null to end the session, opens
 * the options dialog on "options", and reports other lines to InputLog subscribers before
 * returning them.
 */
using System;
using System.IO;
using Microsoft.Scripting.Hosting.Shell;
using Style = Microsoft.Scripting.Hosting.Shell.Style;
using Microsoft.Scripting.Runtime;
using Microsoft.Scripting.Utils;

using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Commands;

namespace RhinoDLR_Python
{
    /// <summary>
    /// A basic <see cref="Microsoft.Scripting.Hosting.Shell.IConsole"/> implementation.
    /// </summary>
    class InteractiveConsole : IConsole
    {
        private TextWriter _output;
        private TextWriter _errorOutput;
        public event Action<string> InputLog;

        /// <summary>
        /// Gets or sets the <see cref="TextWriter"/> used for output.
        /// </summary>
        public TextWriter Output
        {
            get { return _output; }
            set {
                // A null writer is rejected here, so the getter never returns a null that was set
                // through this property.
                ContractUtils.RequiresNotNull(value, "value");
                _output = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextWriter"/> used for error output.
        /// </summary>
        public TextWriter ErrorOutput
        {
            get { return _errorOutput; }
            set {
                ContractUtils.RequiresNotNull(value, "value");
                _errorOutput = value;
            }
        }
        
        /// <summary>
        /// Read a line of input from the Prompt.
        /// Return null to indicate that EOF is seen.
        /// </summary>
        public virtual string ReadLine(int autoIndentSize)
        {
            GetString gs = new GetString();
            gs.SetCommandPrompt(">>>");
            gs.AcceptNothing(true);
            // A literal string keeps spaces, so a whole line of Python arrives as one result.
            gs.GetLiteralString();

            // Escape or any other non-success result returns null, which the shell treats as EOF.
            if (gs.CommandResult() != Result.Success)
                return null;

            string s = gs.StringResult();
            if (s == "quit" || s == "exit")
                return null;
            else if (s == "options")
            {
                OptionsForm.ShowOptionsDialog(Win32Wrapper.MainWindow);
                // Returning an empty line keeps the shell loop going without running "options" as
                // code or logging it.
                return "";
            }
            else if (InputLog != null)
            {
                // Only lines other than quit, exit and options reach InputLog.
                InputLog(s);
            }
            return s;
        }

        public virtual void Write(string text, Style style)
        {
            // Out, Warning and Error all print the same way; any other style prints nothing.
            switch (style)
            {
                case Style.Out:
                    RhinoApp.Write(text);
                    break;

                case Style.Warning:
                    RhinoApp.Write(text);
                    break;

                case Style.Error:
                    RhinoApp.Write(text);
                    break;
            }
        }

        public void WriteLine(string text, Style style)
        {
            // Going through Write keeps the same style handling for whole lines.
            Write(text + Environment.NewLine, style);
        }

        public void WriteLine()
        {
            Write(Environment.NewLine, Style.Out);
        }
    }
}
