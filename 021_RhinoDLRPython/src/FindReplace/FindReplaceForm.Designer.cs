namespace FindReplace
{
  internal class FindReplaceForm : System.Windows.Forms.Form
  {
    private readonly SearchProvider _state;
    internal readonly FindReplaceControl findReplaceControl;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    public FindReplaceForm(SearchProvider state)
    {
      _state = state;
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      findReplaceControl = new FindReplaceControl(_state);
      this.SuspendLayout();
      findReplaceControl.Dock = System.Windows.Forms.DockStyle.Fill;
      findReplaceControl.Location = new System.Drawing.Point(0, 0);
      findReplaceControl.Name = "findReplaceControl";
      findReplaceControl.Size = new System.Drawing.Size(360, 41);
      findReplaceControl.TabIndex = 0;
      this.ResumeLayout(false);
      this.Controls.Add(findReplaceControl);
      this.PerformLayout();
      this.AcceptButton = findReplaceControl.findButton;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    // Initializes the form designer.
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(404, 130);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(600, 400);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(420, 164);
      this.Name = "FindReplaceForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Text = "Find and Replace";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
