namespace RhinoSplash
{
  partial class LicensePanel
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicensePanel));
      this.btnValidateNow = new System.Windows.Forms.Button();
      this.imgGreenCheck = new System.Windows.Forms.PictureBox();
      this.labelTitle = new System.Windows.Forms.Label();
      this.labelSubtitle = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.btnILoveRhino = new System.Windows.Forms.Button();
      this.btnEnterLicense = new System.Windows.Forms.Button();
      this.btnEvaluateRhino = new System.Windows.Forms.Button();
      this.labelTrademark = new System.Windows.Forms.Label();
      this.linkOpenSource = new System.Windows.Forms.LinkLabel();
      this.clock1 = new RhinoSplash.Clock();
      ((System.ComponentModel.ISupportInitialize)(this.imgGreenCheck)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnValidateNow
      // 
      this.btnValidateNow.BackColor = System.Drawing.Color.FromArgb(200, 0, 0);
      this.btnValidateNow.FlatAppearance.BorderColor = System.Drawing.Color.DarkRed;
      this.btnValidateNow.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(200, 0, 0);
      this.btnValidateNow.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(230, 0, 0);
      resources.ApplyResources(this.btnValidateNow, "btnValidateNow");
      this.btnValidateNow.ForeColor = System.Drawing.Color.White;
      this.btnValidateNow.Name = "btnValidateNow";
      this.btnValidateNow.UseVisualStyleBackColor = false;
      this.btnValidateNow.Click += new System.EventHandler(this.btnValidateNow_Click);
      // 
      // imgGreenCheck
      // 
      this.imgGreenCheck.Image = global::RhinoSplash.Properties.Resources.ValidationComplete;
      resources.ApplyResources(this.imgGreenCheck, "imgGreenCheck");
      this.imgGreenCheck.Name = "imgGreenCheck";
      this.imgGreenCheck.TabStop = false;
      // 
      // labelTitle
      // 
      this.labelTitle.AutoEllipsis = true;
      resources.ApplyResources(this.labelTitle, "labelTitle");
      this.labelTitle.ForeColor = System.Drawing.Color.Green;
      this.labelTitle.Name = "labelTitle";
      // 
      // labelSubtitle
      // 
      resources.ApplyResources(this.labelSubtitle, "labelSubtitle");
      this.labelSubtitle.Name = "labelSubtitle";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 1, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.imgGreenCheck, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.clock1, 0, 1);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
      this.tableLayoutPanel3.Controls.Add(this.labelTitle, 0, 0);
      this.tableLayoutPanel3.Controls.Add(this.labelSubtitle, 0, 1);
      this.tableLayoutPanel3.Controls.Add(this.btnILoveRhino, 0, 2);
      this.tableLayoutPanel3.Controls.Add(this.btnEnterLicense, 0, 3);
      this.tableLayoutPanel3.Controls.Add(this.btnEvaluateRhino, 0, 4);
      this.tableLayoutPanel3.Controls.Add(this.labelTrademark, 0, 5);
      this.tableLayoutPanel3.Controls.Add(this.linkOpenSource, 0, 6);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // btnILoveRhino
      // 
      this.btnILoveRhino.BackColor = System.Drawing.Color.FromArgb(200, 0, 0);
      this.btnILoveRhino.FlatAppearance.BorderColor = System.Drawing.Color.DarkRed;
      this.btnILoveRhino.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(200, 0, 0);
      this.btnILoveRhino.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(230, 0, 0);
      resources.ApplyResources(this.btnILoveRhino, "btnILoveRhino");
      this.btnILoveRhino.ForeColor = System.Drawing.Color.White;
      this.btnILoveRhino.Image = global::RhinoSplash.Properties.Resources.Heart3;
      this.btnILoveRhino.Name = "btnILoveRhino";
      this.btnILoveRhino.UseVisualStyleBackColor = false;
      this.btnILoveRhino.Click += new System.EventHandler(this.btnILoveRhino_Click);
      // 
      // btnEnterLicense
      // 
      this.btnEnterLicense.BackColor = System.Drawing.Color.WhiteSmoke;
      this.btnEnterLicense.FlatAppearance.BorderColor = System.Drawing.Color.Gainsboro;
      this.btnEnterLicense.FlatAppearance.MouseDownBackColor = System.Drawing.Color.WhiteSmoke;
      this.btnEnterLicense.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gainsboro;
      resources.ApplyResources(this.btnEnterLicense, "btnEnterLicense");
      this.btnEnterLicense.Image = global::RhinoSplash.Properties.Resources.Key;
      this.btnEnterLicense.Name = "btnEnterLicense";
      this.btnEnterLicense.UseVisualStyleBackColor = false;
      this.btnEnterLicense.Click += new System.EventHandler(this.btnEnterLicense_Click);
      // 
      // btnEvaluateRhino
      // 
      this.btnEvaluateRhino.BackColor = System.Drawing.Color.WhiteSmoke;
      this.btnEvaluateRhino.FlatAppearance.BorderColor = System.Drawing.Color.Gainsboro;
      this.btnEvaluateRhino.FlatAppearance.MouseDownBackColor = System.Drawing.Color.WhiteSmoke;
      this.btnEvaluateRhino.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gainsboro;
      resources.ApplyResources(this.btnEvaluateRhino, "btnEvaluateRhino");
      this.btnEvaluateRhino.Image = global::RhinoSplash.Properties.Resources.GreenCheckForButton;
      this.btnEvaluateRhino.Name = "btnEvaluateRhino";
      this.btnEvaluateRhino.UseVisualStyleBackColor = false;
      this.btnEvaluateRhino.Click += new System.EventHandler(this.btnEvaluateRhino_Click);
      // 
      // labelTrademark
      // 
      resources.ApplyResources(this.labelTrademark, "labelTrademark");
      this.labelTrademark.ForeColor = System.Drawing.Color.Gray;
      this.labelTrademark.Name = "labelTrademark";
      // 
      // linkOpenSource
      // 
      this.linkOpenSource.ActiveLinkColor = System.Drawing.Color.Firebrick;
      resources.ApplyResources(this.linkOpenSource, "linkOpenSource");
      this.linkOpenSource.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.linkOpenSource.LinkColor = System.Drawing.Color.Gray;
      this.linkOpenSource.Name = "linkOpenSource";
      this.linkOpenSource.TabStop = true;
      this.linkOpenSource.VisitedLinkColor = System.Drawing.Color.Gray;
      this.linkOpenSource.Click += new System.EventHandler(this.openSource_LinkClicked);
      // 
      // clock1
      // 
      resources.ApplyResources(this.clock1, "clock1");
      this.clock1.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
      this.clock1.Name = "clock1";
      this.clock1.OutlineColor = System.Drawing.Color.FromArgb(64, 64, 64);
      this.clock1.PercentFull = 12;
      // 
      // LicensePanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Controls.Add(this.btnValidateNow);
      this.Name = "LicensePanel";
      this.Load += new System.EventHandler(this.LicensePanel_Load);
      ((System.ComponentModel.ISupportInitialize)(this.imgGreenCheck)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.Button btnValidateNow;
    private System.Windows.Forms.PictureBox imgGreenCheck;
    private System.Windows.Forms.Label labelTitle;
    private System.Windows.Forms.Label labelSubtitle;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private System.Windows.Forms.Label labelTrademark;
    private Clock clock1;
    private System.Windows.Forms.LinkLabel linkOpenSource;
    private System.Windows.Forms.Button btnILoveRhino;
    private System.Windows.Forms.Button btnEnterLicense;
    private System.Windows.Forms.Button btnEvaluateRhino;
  }
}
