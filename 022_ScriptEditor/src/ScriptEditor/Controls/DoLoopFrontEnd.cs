/*
 * A panel for editing a do-loop snippet: one checkbox turns on iteration counting, a second turns
 * on a fail-safe, a number box sets the fail-safe threshold, and a text box names the iteration
 * variable. LoadSnippet keeps the snippet, copies its fields into the controls, and then sets
 * which controls are enabled. After that, every edit goes through ChangedEvent. It first refreshes
 * the enabled states and then writes all four values back into the same snippet object, which it
 * marks as changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syntax.Snippets;

namespace ScriptEditor.Controls
{
  class DoLoopFrontEnd : BaseSnippetControl
  {
    #region Front-End Controls

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox txtIterationVariable;
    private System.Windows.Forms.CheckBox chkCountIterations;
    private System.Windows.Forms.CheckBox chkEnableFailSafe;
    private System.Windows.Forms.Label lblIterationVariable;
    private System.Windows.Forms.NumericUpDown numFailSafeThreshold;
    private System.Windows.Forms.TableLayoutPanel tblControls;

    public DoLoopFrontEnd()
    {
      InitializeComponent();
    }

    #endregion

    // -----------------------------------
    // Initialize class-level storage
    // for snippet reference
    // -----------------------------------
    protected Syntax.Snippets.DoLoopSnippet m_Snippet = new DoLoopSnippet();

    public override void TransposeBackEndData()
    {
      // -------------------------------------------------------
      // Bridges back-end code and front-end code
      //  by pulling values (or any information) from back-end
      //  into the front-end.
      // -------------------------------------------------------

      // -----------------------
      // Copy class data to
      // local storage
      // -----------------------
      DoLoopSnippet lSnippet = this.m_Snippet;
      try
      {
        // Setting the control values below raises ChangedEvent, which calls TransposeFrontEndData;
        // while this is null that call throws on its first line and its empty catch swallows the
        // error, so fields not yet copied into the controls are not overwritten with stale control
        // values.
        m_Snippet = null;

        // -----------------------
        // Map snippet data to
        // the user control
        // -----------------------
        chkCountIterations.Checked = lSnippet.m_IterationCounter;
        chkEnableFailSafe.Checked = lSnippet.m_EnableFailSafe;
        // The value must lie between the control's Minimum of 1 and its Maximum, or the setter
        // throws, so a smaller threshold is shown as the Minimum.
        numFailSafeThreshold.Value = Math.Max(numFailSafeThreshold.Minimum, Convert.ToDecimal(lSnippet.m_FailSafeThreshold));
        txtIterationVariable.Text = lSnippet.m_VariableName;

        // -----------------------
        // Return data refs
        // to class
        // -----------------------
        m_Snippet = lSnippet;
      }
      catch
      {
        // If mapping fails partway, the reference is still restored so later edits reach the
        // snippet, though some controls may show old values.
        m_Snippet = lSnippet;
      }
    }
    public override void TransposeFrontEndData()
    {
      // ------------------------------------------------------
      // Bridges front-end code and back-end code
      //  by pushing values (or any information) from the
      //  front-end event handlers into the back-end.
      // ------------------------------------------------------
      try
      {
        // -----------------------
        // Copy user-defined text
        // box changes to the back-
        // end (class):
        // -----------------------
        m_Snippet.m_IterationCounter = chkCountIterations.Checked;
        m_Snippet.m_EnableFailSafe = chkEnableFailSafe.Checked;
        // The number box can hold values above the int range, and Convert.ToInt32 would throw on
        // them, so the value is capped at int.MaxValue first.
        m_Snippet.m_FailSafeThreshold = Convert.ToInt32(Math.Min(numFailSafeThreshold.Value, int.MaxValue));
        m_Snippet.m_VariableName = txtIterationVariable.Text;

        // -----------------------
        // Mark snippet as changed:
        // -----------------------
        m_Snippet.OnSnippetSourceChanged();

      }
      catch
      {
      }
    }

    public override void UpdateUI()
    {
      // -----------------------
      // This bridges code and
      // will alter the state
      // of a user-defined
      // control
      // -----------------------
      try
      {
        chkEnableFailSafe.Enabled = chkCountIterations.Checked;
        // The threshold is editable only when the fail-safe box is both enabled and checked;
        // unchecking Count iterations therefore disables it even while the fail-safe stays
        // checked.
        numFailSafeThreshold.Enabled = (chkEnableFailSafe.Enabled && chkEnableFailSafe.Checked);
        txtIterationVariable.Enabled = chkCountIterations.Checked;

        HighlightControl(txtIterationVariable);
      }
      catch
      {
      }
    }


    public void LoadSnippet(DoLoopSnippet iSnippet)
    {
      // The controls must be filled before UpdateUI, because the enabled states are derived from
      // the checkbox values just loaded.
      this.m_Snippet = iSnippet;
      TransposeBackEndData();
      UpdateUI();
    }


    #region GUI Event handler hooks

    private void ChangedEvent(object sender, EventArgs e)
    {
      // Enabled states are refreshed before the values are pushed, and all four values are written
      // back on every change, not just the one that fired.
      UpdateUI();
      TransposeFrontEndData();
    }

    #endregion

    #region Visual Studio Form Designer Code

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.tblControls = new System.Windows.Forms.TableLayoutPanel();
      this.numFailSafeThreshold = new System.Windows.Forms.NumericUpDown();
      this.lblIterationVariable = new System.Windows.Forms.Label();
      this.chkEnableFailSafe = new System.Windows.Forms.CheckBox();
      this.chkCountIterations = new System.Windows.Forms.CheckBox();
      this.txtIterationVariable = new System.Windows.Forms.TextBox();
      this.tblControls.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numFailSafeThreshold)).BeginInit();
      this.SuspendLayout();
      // 
      // tblControls
      // 
      this.tblControls.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
      this.tblControls.ColumnCount = 2;
      this.tblControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 53.39806F));
      this.tblControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 46.60194F));
      this.tblControls.Controls.Add(this.numFailSafeThreshold, 1, 1);
      this.tblControls.Controls.Add(this.lblIterationVariable, 0, 2);
      this.tblControls.Controls.Add(this.chkEnableFailSafe, 0, 1);
      this.tblControls.Controls.Add(this.chkCountIterations, 0, 0);
      this.tblControls.Controls.Add(this.txtIterationVariable, 1, 2);
      this.tblControls.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tblControls.Location = new System.Drawing.Point(0, 0);
      this.tblControls.Name = "tblControls";
      this.tblControls.RowCount = 4;
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tblControls.Size = new System.Drawing.Size(278, 81);
      this.tblControls.TabIndex = 3;
      // 
      // numFailSafeThreshold
      // 
      this.numFailSafeThreshold.Dock = System.Windows.Forms.DockStyle.Fill;
      this.numFailSafeThreshold.Location = new System.Drawing.Point(151, 30);
      this.numFailSafeThreshold.Maximum = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
      this.numFailSafeThreshold.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numFailSafeThreshold.Name = "numFailSafeThreshold";
      this.numFailSafeThreshold.Size = new System.Drawing.Size(123, 20);
      this.numFailSafeThreshold.TabIndex = 11;
      this.numFailSafeThreshold.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.numFailSafeThreshold.ThousandsSeparator = true;
      this.numFailSafeThreshold.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this.numFailSafeThreshold.ValueChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // lblIterationVariable
      // 
      this.lblIterationVariable.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblIterationVariable.Location = new System.Drawing.Point(4, 53);
      this.lblIterationVariable.Name = "lblIterationVariable";
      this.lblIterationVariable.Size = new System.Drawing.Size(140, 25);
      this.lblIterationVariable.TabIndex = 9;
      this.lblIterationVariable.Text = "Iteration variable";
      this.lblIterationVariable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // chkEnableFailSafe
      // 
      this.chkEnableFailSafe.Checked = true;
      this.chkEnableFailSafe.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkEnableFailSafe.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkEnableFailSafe.Location = new System.Drawing.Point(4, 30);
      this.chkEnableFailSafe.Name = "chkEnableFailSafe";
      this.chkEnableFailSafe.Size = new System.Drawing.Size(140, 19);
      this.chkEnableFailSafe.TabIndex = 3;
      this.chkEnableFailSafe.Text = "Iteration fail-safe";
      this.chkEnableFailSafe.UseVisualStyleBackColor = true;
      this.chkEnableFailSafe.CheckedChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // chkCountIterations
      // 
      this.chkCountIterations.Checked = true;
      this.chkCountIterations.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkCountIterations.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkCountIterations.Location = new System.Drawing.Point(4, 4);
      this.chkCountIterations.Name = "chkCountIterations";
      this.chkCountIterations.Size = new System.Drawing.Size(140, 19);
      this.chkCountIterations.TabIndex = 2;
      this.chkCountIterations.Text = "Count iterations";
      this.chkCountIterations.UseVisualStyleBackColor = true;
      this.chkCountIterations.CheckedChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // txtIterationVariable
      // 
      this.txtIterationVariable.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtIterationVariable.Location = new System.Drawing.Point(151, 56);
      this.txtIterationVariable.Name = "txtIterationVariable";
      this.txtIterationVariable.Size = new System.Drawing.Size(123, 20);
      this.txtIterationVariable.TabIndex = 10;
      this.txtIterationVariable.Text = "intCount";
      this.txtIterationVariable.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.txtIterationVariable.TextChanged += new System.EventHandler(this.ChangedEvent);
      // 
      // DoLoopFrontEnd
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.tblControls);
      this.Name = "DoLoopFrontEnd";
      this.Size = new System.Drawing.Size(278, 81);
      this.tblControls.ResumeLayout(false);
      this.tblControls.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numFailSafeThreshold)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
  }
}
