using System.ComponentModel;
using System.Windows.Forms;
namespace ScriptEditor.Controls
{
    partial class NestedArrayFrontEnd
    {

        //UserControl overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Required by the WinForms Designer
        private IContainer components;
        //NOTE: The following procedure is required by the WinForms Designer
        //It can be modified using the WinForms Designer.  
        //Do not modify it using the code editor.
        private TableLayoutPanel tblControls;
        private CheckBox chkFullIteration;
        private TextBox txtArrayVariable;
        private Label lblArrayVariable;
        private Label lblIterationA;
        private Label lblIterationB;
        private TextBox txtVariableA;
        private TextBox txtVariableB;
        private CheckBox chkPreventSimilar;
        private void InitializeComponent()
        {
            this.tblControls = new System.Windows.Forms.TableLayoutPanel();
            this.chkPreventSimilar = new System.Windows.Forms.CheckBox();
            this.txtVariableB = new System.Windows.Forms.TextBox();
            this.txtVariableA = new System.Windows.Forms.TextBox();
            this.lblIterationB = new System.Windows.Forms.Label();
            this.lblIterationA = new System.Windows.Forms.Label();
            this.lblArrayVariable = new System.Windows.Forms.Label();
            this.txtArrayVariable = new System.Windows.Forms.TextBox();
            this.chkFullIteration = new System.Windows.Forms.CheckBox();
            this.tblControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblControls
            // 
            this.tblControls.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tblControls.ColumnCount = 2;
            this.tblControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.0625F));
            this.tblControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.9375F));
            this.tblControls.Controls.Add(this.chkPreventSimilar, 0, 4);
            this.tblControls.Controls.Add(this.txtVariableB, 1, 2);
            this.tblControls.Controls.Add(this.txtVariableA, 1, 1);
            this.tblControls.Controls.Add(this.lblIterationB, 0, 2);
            this.tblControls.Controls.Add(this.lblIterationA, 0, 1);
            this.tblControls.Controls.Add(this.lblArrayVariable, 0, 0);
            this.tblControls.Controls.Add(this.txtArrayVariable, 1, 0);
            this.tblControls.Controls.Add(this.chkFullIteration, 0, 3);
            this.tblControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblControls.Location = new System.Drawing.Point(0, 0);
            this.tblControls.Name = "tblControls";
            this.tblControls.RowCount = 6;
            this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblControls.Size = new System.Drawing.Size(341, 139);
            this.tblControls.TabIndex = 3;
            // 
            // chkPreventSimilar
            // 
            this.chkPreventSimilar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkPreventSimilar.Location = new System.Drawing.Point(4, 114);
            this.chkPreventSimilar.Name = "chkPreventSimilar";
            this.chkPreventSimilar.Size = new System.Drawing.Size(142, 19);
            this.chkPreventSimilar.TabIndex = 16;
            this.chkPreventSimilar.Text = "Prevent similar";
            this.chkPreventSimilar.UseVisualStyleBackColor = true;
            this.chkPreventSimilar.CheckedChanged += new System.EventHandler(this.ChangedEvent);
            // 
            // txtVariableB
            // 
            this.txtVariableB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtVariableB.Location = new System.Drawing.Point(153, 60);
            this.txtVariableB.Name = "txtVariableB";
            this.txtVariableB.Size = new System.Drawing.Size(184, 22);
            this.txtVariableB.TabIndex = 14;
            this.txtVariableB.Text = "j";
            this.txtVariableB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtVariableB.TextChanged += new System.EventHandler(this.ChangedEvent);
            // 
            // txtVariableA
            // 
            this.txtVariableA.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtVariableA.Location = new System.Drawing.Point(153, 32);
            this.txtVariableA.Name = "txtVariableA";
            this.txtVariableA.Size = new System.Drawing.Size(184, 22);
            this.txtVariableA.TabIndex = 13;
            this.txtVariableA.Text = "i";
            this.txtVariableA.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtVariableA.TextChanged += new System.EventHandler(this.ChangedEvent);
            // 
            // lblIterationB
            // 
            this.lblIterationB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblIterationB.Location = new System.Drawing.Point(4, 57);
            this.lblIterationB.Name = "lblIterationB";
            this.lblIterationB.Size = new System.Drawing.Size(142, 27);
            this.lblIterationB.TabIndex = 12;
            this.lblIterationB.Text = "Inner loop variable";
            this.lblIterationB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblIterationA
            // 
            this.lblIterationA.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblIterationA.Location = new System.Drawing.Point(4, 29);
            this.lblIterationA.Name = "lblIterationA";
            this.lblIterationA.Size = new System.Drawing.Size(142, 27);
            this.lblIterationA.TabIndex = 11;
            this.lblIterationA.Text = "Outer loop variable";
            this.lblIterationA.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblArrayVariable
            // 
            this.lblArrayVariable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblArrayVariable.Location = new System.Drawing.Point(4, 1);
            this.lblArrayVariable.Name = "lblArrayVariable";
            this.lblArrayVariable.Size = new System.Drawing.Size(142, 27);
            this.lblArrayVariable.TabIndex = 4;
            this.lblArrayVariable.Text = "Array variable";
            this.lblArrayVariable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtArrayVariable
            // 
            this.txtArrayVariable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtArrayVariable.Location = new System.Drawing.Point(153, 4);
            this.txtArrayVariable.Name = "txtArrayVariable";
            this.txtArrayVariable.Size = new System.Drawing.Size(184, 22);
            this.txtArrayVariable.TabIndex = 10;
            this.txtArrayVariable.Text = "<YourArrayVariable>";
            this.txtArrayVariable.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtArrayVariable.TextChanged += new System.EventHandler(this.ChangedEvent);
            // 
            // chkFullIteration
            // 
            this.chkFullIteration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkFullIteration.Location = new System.Drawing.Point(4, 88);
            this.chkFullIteration.Name = "chkFullIteration";
            this.chkFullIteration.Size = new System.Drawing.Size(142, 19);
            this.chkFullIteration.TabIndex = 15;
            this.chkFullIteration.Text = "Complete comparison";
            this.chkFullIteration.UseVisualStyleBackColor = true;
            this.chkFullIteration.CheckedChanged += new System.EventHandler(this.ChangedEvent);
            // 
            // NestedArrayFrontEnd
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.tblControls);
            this.Name = "NestedArrayFrontEnd";
            this.Size = new System.Drawing.Size(341, 139);
            this.tblControls.ResumeLayout(false);
            this.tblControls.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
