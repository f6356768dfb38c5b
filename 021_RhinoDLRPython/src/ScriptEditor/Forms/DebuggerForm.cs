/*
 * Shows one shared tool window when a Python script pauses. It displays the source file with the
 * caret on the paused line, together with the frame's variables. It then blocks the caller on a
 * Rhino command-line string prompt until a toolbar button or the F5, F10 or F11 key records a
 * StepResult. That handler also sends an empty line with a return, which ends the prompt, and the
 * recorded result is returned. Static fields hold the single form, the current frame, and the
 * window bounds saved on closing, which are reused when a new form is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Rhino;
using Rhino.Input.Custom;

using IronPython.Runtime.Exceptions;

using RhinoDLR_Python;

namespace ScriptEditor.Forms
{
	class DebuggerForm : Form
	{
		/// <summary>
		/// Bounds saved when the form closes and applied the next time a new form is created; this
		/// stays Empty until the first close.
		/// </summary>
		static Rectangle m_previous = Rectangle.Empty;
		static TraceBackFrame m_frame;
		static DebuggerForm m_dbg_form;
		StepResult m_result;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.SplitContainer m_splitcontainer;
		private System.Windows.Forms.ToolStrip m_toolstrip;
		private ScriptEditor.Controls.DebugVariableList m_variables;
		private ICSharpCode.TextEditor.TextEditorControl m_text_editor;

		/// <summary>
		/// Closes and forgets the shared form only while it is visible; a hidden form keeps its
		/// reference. Closing runs FormClosing, which stores the bounds.
		/// </summary>
		public static void KillDebugDialog()
		{
			if (null != m_dbg_form)
			{
				if (m_dbg_form.Visible)
				{
					m_dbg_form.Close();
					m_dbg_form = null;
				}
			}
		}

		// called (perhaps) from other threads
		public static StepResult ShowDebugDialog(TraceBackFrame frame, string path, int line)
		{
			bool form_reused = false;

			// A disposed form, such as one the user closed, is replaced; a live one is reused and
			// only made visible again.
			if (m_dbg_form == null || m_dbg_form.IsDisposed)
			{
				m_dbg_form = new DebuggerForm();
				if (!m_previous.IsEmpty)
				{
					m_dbg_form.StartPosition = FormStartPosition.Manual;
					m_dbg_form.Location = new Point(m_previous.X, m_previous.Y);
					m_dbg_form.Size = m_previous.Size;
				}
			}
			else
			{
				form_reused = true;
			}

			m_dbg_form.LoadSource(path, line);
			m_dbg_form.Text = path;
			m_dbg_form.m_variables.SetTracebackFrame(frame);
			m_frame = frame;

			if (form_reused)
				m_dbg_form.Visible = true;
			else
				m_dbg_form.Show(Win32Wrapper.MainWindow);

			m_dbg_form.Focus();

			// this is the trick used in the old Debug code to block
			// for a user command while a C# dialog is visible
			GetString gs = new GetString();
			gs.SetCommandPrompt("<python debug>");
			// Accepting nothing lets the empty line with a return, sent by every step handler, end
			// Get without any typed input. Transparent commands are turned off while the prompt
			// waits.
			gs.AcceptNothing(true);
			gs.EnableTransparentCommands(false);
			// Get blocks until the prompt ends. m_result is not reset before this call, so if the
			// prompt ends some other way, the last recorded choice is returned.
			gs.Get();

			return m_dbg_form.m_result;
		}

		public DebuggerForm()
		{
			InitializeComponent();
		}

		void LoadSource(string path, int line)
		{
			if (m_text_editor.FileName != path)
			{
				m_text_editor.LoadFile(path);
				m_text_editor.Document.ReadOnly = true; // open as read-only
			}

			// adjust displayed line by -1 so that 1st line is numbered 0
			line--;
			ICSharpCode.TextEditor.TextLocation position = new ICSharpCode.TextEditor.TextLocation(0, line);
			m_text_editor.ActiveTextAreaControl.Caret.Position = position;
		}

		void DebuggerForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			m_previous = new Rectangle(this.Location, this.Size);
		}

		void m_tsbContinue_Click(object sender, EventArgs e)
		{
			// Each button stores its choice and sends an empty line with a return to the command
			// line, which ends the GetString waiting in ShowDebugDialog.
			m_result = StepResult.Continue;
			Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
		}

		void m_tsbStepInto_Click(object sender, EventArgs e)
		{
			m_result = StepResult.StepIn;
			Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
		}

		void m_tsbStepOver_Click(object sender, EventArgs e)
		{
			m_result = StepResult.StepOver;
			Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
		}

		void m_tsbStepOut_Click(object sender, EventArgs e)
		{
			m_result = StepResult.StepOut;
			Rhino.RhinoApp.SendKeystrokes(String.Empty, true);

		}

		void m_tsbStop_Click(object sender, EventArgs e)
		{
			m_result = StepResult.Break;
			Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
		}

		void DebuggerForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// F5, F10 and F11 map to Continue, Step Over and Step In; Step Out and Stop are
			// reachable only from the toolbar.
			if (e.KeyCode == Keys.F5)
			{
				m_result = StepResult.Continue;
				Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
			}
			if (e.KeyCode == Keys.F10)
			{
				m_result = StepResult.StepOver;
				Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
			}
			if (e.KeyCode == Keys.F11)
			{
				m_result = StepResult.StepIn;
				Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
			}
		}

		void DebuggerForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
				m_result = StepResult.Continue;
				// KeyPreview gives the form these keys first, and marking them handled keeps them
				// from reaching the focused child control.
				e.Handled = true;
				Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
			}
			if (e.KeyCode == Keys.F10)
			{
				m_result = StepResult.StepOver;
				e.Handled = true;
				Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
			}
			if (e.KeyCode == Keys.F11)
			{
				m_result = StepResult.StepIn;
				e.Handled = true;
				Rhino.RhinoApp.SendKeystrokes(String.Empty, true);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds five toolbar buttons wired to the step handlers. Below them is a horizontal split
		/// with the source editor on top and the variable list in the fixed lower panel. It also
		/// turns on KeyPreview so the form's key handlers see the function keys.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.ToolStripButton m_tsbContinue;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DebuggerForm));
			this.m_toolstrip = new System.Windows.Forms.ToolStrip();
			this.m_splitcontainer = new System.Windows.Forms.SplitContainer();
			this.m_text_editor = new ICSharpCode.TextEditor.TextEditorControl();
			this.m_variables = new ScriptEditor.Controls.DebugVariableList();
			m_tsbContinue = new System.Windows.Forms.ToolStripButton();
			System.Windows.Forms.ToolStripButton m_tsbStepInto = new System.Windows.Forms.ToolStripButton();
			System.Windows.Forms.ToolStripButton m_tsbStepOver = new System.Windows.Forms.ToolStripButton();
			System.Windows.Forms.ToolStripButton m_tsbStepOut = new System.Windows.Forms.ToolStripButton();
			System.Windows.Forms.ToolStripButton m_tsbStop = new System.Windows.Forms.ToolStripButton();
			this.m_toolstrip.SuspendLayout();
			this.m_splitcontainer.Panel1.SuspendLayout();
			this.m_splitcontainer.Panel2.SuspendLayout();
			this.m_splitcontainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_tsbContinue
			// 
			m_tsbContinue.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbContinue.Image")));
			m_tsbContinue.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			m_tsbContinue.ImageTransparentColor = System.Drawing.Color.Magenta;
			m_tsbContinue.Name = "m_tsbContinue";
			m_tsbContinue.Size = new System.Drawing.Size(80, 24);
			m_tsbContinue.Text = "Continue";
			m_tsbContinue.ToolTipText = "Continue [F5]";
			m_tsbContinue.Click += new System.EventHandler(this.m_tsbContinue_Click);
			// 
			// m_tsbStepInto
			// 
			m_tsbStepInto.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStepInto.Image")));
			m_tsbStepInto.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			m_tsbStepInto.ImageTransparentColor = System.Drawing.Color.Magenta;
			m_tsbStepInto.Name = "m_tsbStepInto";
			m_tsbStepInto.Size = new System.Drawing.Size(78, 24);
			m_tsbStepInto.Text = "Step Into";
			m_tsbStepInto.ToolTipText = "Step Into [F11]";
			m_tsbStepInto.Click += new System.EventHandler(this.m_tsbStepInto_Click);
			// 
			// m_tsbStepOver
			// 
			m_tsbStepOver.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStepOver.Image")));
			m_tsbStepOver.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			m_tsbStepOver.ImageTransparentColor = System.Drawing.Color.Magenta;
			m_tsbStepOver.Name = "m_tsbStepOver";
			m_tsbStepOver.Size = new System.Drawing.Size(82, 24);
			m_tsbStepOver.Text = "Step Over";
			m_tsbStepOver.ToolTipText = "Step Over [F10]";
			m_tsbStepOver.Click += new System.EventHandler(this.m_tsbStepOver_Click);
			// 
			// m_tsbStepOut
			// 
			m_tsbStepOut.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStepOut.Image")));
			m_tsbStepOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			m_tsbStepOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			m_tsbStepOut.Name = "m_tsbStepOut";
			m_tsbStepOut.Size = new System.Drawing.Size(77, 24);
			m_tsbStepOut.Text = "Step Out";
			m_tsbStepOut.Click += new System.EventHandler(this.m_tsbStepOut_Click);
			// 
			// m_tsbStop
			// 
			m_tsbStop.Image = ((System.Drawing.Image)(resources.GetObject("m_tsbStop.Image")));
			m_tsbStop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			m_tsbStop.ImageTransparentColor = System.Drawing.Color.Magenta;
			m_tsbStop.Name = "m_tsbStop";
			m_tsbStop.Size = new System.Drawing.Size(55, 24);
			m_tsbStop.Text = "Stop";
			m_tsbStop.Click += new System.EventHandler(this.m_tsbStop_Click);
			// 
			// m_toolstrip
			// 
			this.m_toolstrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				m_tsbContinue,
				m_tsbStepInto,
				m_tsbStepOver,
				m_tsbStepOut,
				m_tsbStop});
			this.m_toolstrip.Location = new System.Drawing.Point(0, 0);
			this.m_toolstrip.Name = "m_toolstrip";
			this.m_toolstrip.Size = new System.Drawing.Size(638, 27);
			this.m_toolstrip.TabIndex = 3;
			this.m_toolstrip.Text = "toolStrip1";
			// 
			// m_splitcontainer
			// 
			this.m_splitcontainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_splitcontainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.m_splitcontainer.Location = new System.Drawing.Point(0, 28);
			this.m_splitcontainer.Name = "m_splitcontainer";
			this.m_splitcontainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// m_splitcontainer.Panel1
			// 
			this.m_splitcontainer.Panel1.Controls.Add(this.m_text_editor);
			// 
			// m_splitcontainer.Panel2
			// 
			this.m_splitcontainer.Panel2.Controls.Add(this.m_variables);
			this.m_splitcontainer.Size = new System.Drawing.Size(638, 594);
			this.m_splitcontainer.SplitterDistance = 332;
			this.m_splitcontainer.TabIndex = 4;
			// 
			// m_text_editor
			// 
			this.m_text_editor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_text_editor.IsReadOnly = false;
			this.m_text_editor.LineViewerStyle = ICSharpCode.TextEditor.Document.LineViewerStyle.FullRow;
			this.m_text_editor.Location = new System.Drawing.Point(0, 0);
			this.m_text_editor.Name = "m_text_editor";
			this.m_text_editor.Size = new System.Drawing.Size(638, 332);
			this.m_text_editor.TabIndex = 0;
			this.m_text_editor.Text = "m_text_editor";
			// 
			// m_variables
			// 
			this.m_variables.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_variables.Location = new System.Drawing.Point(0, 0);
			this.m_variables.Name = "m_variables";
			this.m_variables.Size = new System.Drawing.Size(638, 258);
			this.m_variables.TabIndex = 0;
			// 
			// DebuggerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(638, 624);
			this.Controls.Add(this.m_toolstrip);
			this.Controls.Add(this.m_splitcontainer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(360, 140);
			this.Name = "DebuggerForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Script Debug";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DebuggerForm_FormClosing);
			this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.DebuggerForm_PreviewKeyDown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DebuggerForm_KeyDown);
			this.m_toolstrip.ResumeLayout(false);
			this.m_toolstrip.PerformLayout();
			this.m_splitcontainer.Panel1.ResumeLayout(false);
			this.m_splitcontainer.Panel2.ResumeLayout(false);
			this.m_splitcontainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
