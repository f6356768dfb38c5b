/*
 * A WinForms editor for a ForNextSnippet's loop settings: the integer flag, the
 * ensure-last-iteration flag, the start, stop and step values, and the variable name. LoadSnippet
 * attaches a snippet, copies its fields into the controls through TransposeBackEndData, then runs
 * UpdateUI. After that, every edit fires ChangedEvent, which adjusts the controls and writes their
 * values back to the snippet. The methods share m_Snippet.
 */
using Syntax.Snippets;
using System;
using System.Windows.Forms;
using QWhale.Common;

using System.Drawing;

namespace ScriptEditor.Controls
{
  class ForNextFrontEnd: Syntax.Snippets.BaseSnippetControl
  {
    #region Constructors
    public ForNextFrontEnd()
    {
      InitializeComponent();
    }
    #endregion
    #region Members
    /// <summary>
    /// The snippet that edits are written to. It is null while TransposeBackEndData fills the
    /// controls, so their change events fail inside TransposeFrontEndData's try and leave the
    /// source untouched.
    /// </summary>
    protected Syntax.Snippets.ForNextSnippet m_Snippet = new Syntax.Snippets.ForNextSnippet();
    #endregion
    #region Base overrides
    public override void TransposeBackEndData()
    {
      // Kept in a local so the reference can be restored on both the success and failure paths.
      Syntax.Snippets.ForNextSnippet l_Snippet = m_Snippet;
      try
      {
        // Each control assignment below raises ChangedEvent, so the snippet is detached until
        // every field is set. If a value is outside a field's Minimum or Maximum, the setter
        // throws and the catch gives the snippet back.
        m_Snippet = null;

        chkIntegerLoop.Checked = l_Snippet.m_IsInteger;
        chkEnsureLastIteration.Checked = l_Snippet.m_EnsureLastIteration;
        numStart.Value = System.Convert.ToDecimal(l_Snippet.m_StartValue);
        numStop.Value = System.Convert.ToDecimal(l_Snippet.m_EndValue);
        numStep.Value = System.Convert.ToDecimal(l_Snippet.m_StepValue);
        txtIterationVariable.Text = l_Snippet.m_VariableName;

        m_Snippet = l_Snippet;
      }
      catch (System.Exception)
      {
        m_Snippet = l_Snippet;
      }
    }
    /// <summary>
    /// If a step throws, whether from a null m_Snippet or a conversion, earlier fields stay written
    /// and OnSnippetSourceChanged is skipped.
    /// </summary>
    public override void TransposeFrontEndData()
    {
      try
      {
        m_Snippet.m_IsInteger = chkIntegerLoop.Checked;
        m_Snippet.m_EnsureLastIteration = chkEnsureLastIteration.Checked;
        m_Snippet.m_StartValue = System.Convert.ToDouble(numStart.Value);
        m_Snippet.m_EndValue = System.Convert.ToDouble(numStop.Value);
        m_Snippet.m_StepValue = System.Convert.ToDouble(numStep.Value);
        m_Snippet.m_VariableName = txtIterationVariable.Text;

        m_Snippet.OnSnippetSourceChanged();
      }
      catch (System.Exception)
      {
      }
    }
    public override void UpdateUI()
    {
      try
      {
        // The ensure-final-iteration option can only be edited when integer incrementation is off.
        chkEnsureLastIteration.Enabled = (!chkIntegerLoop.Checked);
        
        if (chkIntegerLoop.Checked)
        {
          numStart.DecimalPlaces = 0;
          numStop.DecimalPlaces = 0;
          numStep.DecimalPlaces = 0;

          // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.7 becomes 4. Each changed
          // Value raises ValueChanged again, but the rounded values are already whole, so the
          // nested passes change nothing further.
          numStart.Value = System.Convert.ToInt32(numStart.Value);
          numStop.Value = System.Convert.ToInt32(numStop.Value);
          numStep.Value = System.Convert.ToInt32(numStep.Value);
        }
        else
        {
          numStart.DecimalPlaces = 5;
          numStop.DecimalPlaces = 5;
          numStep.DecimalPlaces = 5;
        }

        HighlightControl(txtIterationVariable);

        // The spinner step is 1% of the start-to-stop span. For example, start 0 and stop 50 give
        // 0.5. Equal start and stop give 0.
        double l_NewIncrement = 0.01 * System.Math.Abs((double)(numStart.Value - numStop.Value));
        numStep.Increment = System.Convert.ToDecimal(l_NewIncrement);
      }
      catch (System.Exception)
      {
      }
    }
    #endregion
    #region Methods
    /// <summary>
    /// The order matters: assign the snippet first, then fill the controls from it, then apply the
    /// integer and enablement rules.
    /// </summary>
    public void LoadSnippet(ForNextSnippet iSnippet)
    {
      m_Snippet = iSnippet;
      TransposeBackEndData();
      UpdateUI();
    }
    #endregion
    #region Event handling
    /// <summary>
    /// UpdateUI runs first so integer rounding is applied before the values are copied into the
    /// snippet.
    /// </summary>
    private void ChangedEvent(object sender, System.EventArgs e)
    {
      UpdateUI();
      TransposeFrontEndData();
    }
    #endregion
    #region GUI
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tblControls = new System.Windows.Forms.TableLayoutPanel();
      this.lblIterationVariable = new System.Windows.Forms.Label();
      this.numStep = new System.Windows.Forms.NumericUpDown();
      this.numStop = new System.Windows.Forms.NumericUpDown();
      this.lblStopValue = new System.Windows.Forms.Label();
      this.chkEnsureLastIteration = new System.Windows.Forms.CheckBox();
      this.chkIntegerLoop = new System.Windows.Forms.CheckBox();
      this.numStart = new System.Windows.Forms.NumericUpDown();
      this.lblStartValue = new System.Windows.Forms.Label();
      this.txtIterationVariable = new System.Windows.Forms.TextBox();
      this.lblStep = new System.Windows.Forms.Label();
      this.tblControls.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numStep)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numStop)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numStart)).BeginInit();
      this.SuspendLayout();
      // 
      // tblControls
      // 
      this.tblControls.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
      this.tblControls.ColumnCount = 2;
      this.tblControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 63.34521F));
      this.tblControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.65479F));
      this.tblControls.Controls.Add(this.lblIterationVariable, 0, 2);
      this.tblControls.Controls.Add(this.numStep, 1, 5);
      this.tblControls.Controls.Add(this.numStop, 1, 4);
      this.tblControls.Controls.Add(this.lblStopValue, 0, 4);
      this.tblControls.Controls.Add(this.chkEnsureLastIteration, 0, 1);
      this.tblControls.Controls.Add(this.chkIntegerLoop, 0, 0);
      this.tblControls.Controls.Add(this.numStart, 1, 3);
      this.tblControls.Controls.Add(this.lblStartValue, 0, 3);
      this.tblControls.Controls.Add(this.txtIterationVariable, 1, 2);
      this.tblControls.Controls.Add(this.lblStep, 0, 5);
      this.tblControls.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tblControls.Location = new System.Drawing.Point(0, 0);
      this.tblControls.Name = "tblControls";
      this.tblControls.RowCount = 7;
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tblControls.Size = new System.Drawing.Size(282, 158);
      this.tblControls.TabIndex = 2;
      // 
      // lblIterationVariable
      // 
      this.lblIterationVariable.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblIterationVariable.Location = new System.Drawing.Point(4, 53);
      this.lblIterationVariable.Name = "lblIterationVariable";
      this.lblIterationVariable.Size = new System.Drawing.Size(170, 25);
      this.lblIterationVariable.TabIndex = 9;
      this.lblIterationVariable.Text = "Iteration variable";
      this.lblIterationVariable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // numStep
      // 
      this.numStep.Dock = System.Windows.Forms.DockStyle.Fill;
      this.numStep.Location = new System.Drawing.Point(181, 134);
      this.numStep.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
      this.numStep.Minimum = new decimal(new int[] {
            1410065408,
            2,
            0,
            -2147483648});
      this.numStep.Name = "numStep";
      this.numStep.Size = new System.Drawing.Size(97, 20);
      this.numStep.TabIndex = 8;
      this.numStep.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.numStep.ThousandsSeparator = true;
      this.numStep.ValueChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // numStop
      // 
      this.numStop.Dock = System.Windows.Forms.DockStyle.Fill;
      this.numStop.Location = new System.Drawing.Point(181, 108);
      this.numStop.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
      this.numStop.Minimum = new decimal(new int[] {
            1410065408,
            2,
            0,
            -2147483648});
      this.numStop.Name = "numStop";
      this.numStop.Size = new System.Drawing.Size(97, 20);
      this.numStop.TabIndex = 6;
      this.numStop.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.numStop.ThousandsSeparator = true;
      this.numStop.ValueChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // lblStopValue
      // 
      this.lblStopValue.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblStopValue.Location = new System.Drawing.Point(4, 105);
      this.lblStopValue.Name = "lblStopValue";
      this.lblStopValue.Size = new System.Drawing.Size(170, 25);
      this.lblStopValue.TabIndex = 5;
      this.lblStopValue.Text = "Stop value";
      this.lblStopValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // chkEnsureLastIteration
      // 
      this.chkEnsureLastIteration.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkEnsureLastIteration.Location = new System.Drawing.Point(4, 30);
      this.chkEnsureLastIteration.Name = "chkEnsureLastIteration";
      this.chkEnsureLastIteration.Size = new System.Drawing.Size(170, 19);
      this.chkEnsureLastIteration.TabIndex = 3;
      this.chkEnsureLastIteration.Text = "Ensure final iteration";
      this.chkEnsureLastIteration.UseVisualStyleBackColor = true;
      this.chkEnsureLastIteration.CheckedChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // chkIntegerLoop
      // 
      this.chkIntegerLoop.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkIntegerLoop.Location = new System.Drawing.Point(4, 4);
      this.chkIntegerLoop.Name = "chkIntegerLoop";
      this.chkIntegerLoop.Size = new System.Drawing.Size(170, 19);
      this.chkIntegerLoop.TabIndex = 2;
      this.chkIntegerLoop.Text = "Integer incrementation";
      this.chkIntegerLoop.UseVisualStyleBackColor = true;
      this.chkIntegerLoop.CheckedChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // numStart
      // 
      this.numStart.Dock = System.Windows.Forms.DockStyle.Fill;
      this.numStart.Location = new System.Drawing.Point(181, 82);
      this.numStart.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
      this.numStart.Minimum = new decimal(new int[] {
            1410065408,
            2,
            0,
            -2147483648});
      this.numStart.Name = "numStart";
      this.numStart.Size = new System.Drawing.Size(97, 20);
      this.numStart.TabIndex = 0;
      this.numStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.numStart.ThousandsSeparator = true;
      this.numStart.ValueChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // lblStartValue
      // 
      this.lblStartValue.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblStartValue.Location = new System.Drawing.Point(4, 79);
      this.lblStartValue.Name = "lblStartValue";
      this.lblStartValue.Size = new System.Drawing.Size(170, 25);
      this.lblStartValue.TabIndex = 4;
      this.lblStartValue.Text = "Start value";
      this.lblStartValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtIterationVariable
      // 
      this.txtIterationVariable.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtIterationVariable.Location = new System.Drawing.Point(181, 56);
      this.txtIterationVariable.Name = "txtIterationVariable";
      this.txtIterationVariable.Size = new System.Drawing.Size(97, 20);
      this.txtIterationVariable.TabIndex = 10;
      this.txtIterationVariable.Text = "i";
      this.txtIterationVariable.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.txtIterationVariable.TextChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // lblStep
      // 
      this.lblStep.AutoSize = true;
      this.lblStep.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblStep.Location = new System.Drawing.Point(4, 131);
      this.lblStep.Name = "lblStep";
      this.lblStep.Size = new System.Drawing.Size(170, 25);
      this.lblStep.TabIndex = 11;
      this.lblStep.Text = "Step value";
      this.lblStep.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // ForNextFrontEnd
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.tblControls);
      this.Name = "ForNextFrontEnd";
      this.Size = new System.Drawing.Size(282, 158);
      this.tblControls.ResumeLayout(false);
      this.tblControls.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numStep)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numStop)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numStart)).EndInit();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Disposed in Dispose(bool) when it is not null.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox txtIterationVariable;
    private System.Windows.Forms.Label lblStartValue;
    private System.Windows.Forms.NumericUpDown numStart;
    private System.Windows.Forms.CheckBox chkIntegerLoop;
    private System.Windows.Forms.CheckBox chkEnsureLastIteration;
    private System.Windows.Forms.Label lblStopValue;
    private System.Windows.Forms.NumericUpDown numStop;
    private System.Windows.Forms.NumericUpDown numStep;
    private System.Windows.Forms.Label lblIterationVariable;
    private System.Windows.Forms.Label lblStep;
    private System.Windows.Forms.TableLayoutPanel tblControls;
    #endregion
    #endregion
  }
}
