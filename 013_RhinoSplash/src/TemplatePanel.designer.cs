namespace RhinoSplash
{
  partial class TemplatePanel
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplatePanel));
      this.labelTemplates = new System.Windows.Forms.Label();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.TemplateList = new RhinoSplash.IconView();
      this.SelectTemplatePanel = new System.Windows.Forms.Panel();
      this.labelTitle = new System.Windows.Forms.Label();
      this.labelNotes = new System.Windows.Forms.Label();
      this.tableLayoutPanel1.SuspendLayout();
      this.SelectTemplatePanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelTemplates
      // 
      resources.ApplyResources(this.labelTemplates, "labelTemplates");
      this.labelTemplates.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
      this.labelTemplates.Name = "labelTemplates";
      // 
      // openFileDialog1
      // 
      this.openFileDialog1.FileName = "openFileDialog1";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.TemplateList, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.SelectTemplatePanel, 1, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // TemplateList
      // 
      resources.ApplyResources(this.TemplateList, "TemplateList");
      this.TemplateList.Name = "TemplateList";
      // 
      // SelectTemplatePanel
      // 
      this.SelectTemplatePanel.BackColor = System.Drawing.Color.Transparent;
      this.SelectTemplatePanel.Controls.Add(this.labelTitle);
      this.SelectTemplatePanel.Controls.Add(this.labelNotes);
      resources.ApplyResources(this.SelectTemplatePanel, "SelectTemplatePanel");
      this.SelectTemplatePanel.Name = "SelectTemplatePanel";
      this.SelectTemplatePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SelectTemplatePanel_Paint);
      // 
      // labelTitle
      // 
      resources.ApplyResources(this.labelTitle, "labelTitle");
      this.labelTitle.AutoEllipsis = true;
      this.labelTitle.Name = "labelTitle";
      // 
      // labelNotes
      // 
      resources.ApplyResources(this.labelNotes, "labelNotes");
      this.labelNotes.Name = "labelNotes";
      // 
      // TemplatePanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Controls.Add(this.labelTemplates);
      this.Name = "TemplatePanel";
      this.Load += new System.EventHandler(this.TemplatePanel_Load);
      this.VisibleChanged += new System.EventHandler(this.TemplatePanel_VisibleChanged);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.SelectTemplatePanel.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label labelTemplates;
    public IconView TemplateList;
    private System.Windows.Forms.OpenFileDialog openFileDialog1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Panel SelectTemplatePanel;
    private System.Windows.Forms.Label labelTitle;
    private System.Windows.Forms.Label labelNotes;
  }
}
