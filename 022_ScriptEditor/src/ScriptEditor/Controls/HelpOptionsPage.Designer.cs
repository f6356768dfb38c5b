namespace ScriptEditor.Controls
{
    partial class HelpOptionsPage
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label Label1;
        private System.Windows.Forms.Label Label2;
        private CollapseContainer CollapseContainer1;
        private System.Windows.Forms.Panel pnlCustomHelp;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel3;
        private System.Windows.Forms.TextBox txtCustomHelpTag;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Panel Panel2;
        private System.Windows.Forms.TextBox txtCustomHelpFile;
        private System.Windows.Forms.Button btnBrowseForCustomHelpFile;
        private CollapseContainer CollapseContainer2;
        private System.Windows.Forms.Panel pnlMSDNOptions;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel2;
        private System.Windows.Forms.Button btnDefaultMSDNHelp;
        private System.Windows.Forms.LinkLabel lnkTestMSDNUrl;
        private System.Windows.Forms.TextBox txtMSDNHelpUrl;
        private System.Windows.Forms.Panel pnlRhinoScriptCHMOptions;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
        private System.Windows.Forms.Button btnDefaultRhinoScriptHelpFileLocation;
        private System.Windows.Forms.Panel Panel1;
        private System.Windows.Forms.TextBox txtRhinoScriptHelpPath;
        private System.Windows.Forms.Button btnBrowseForRhinoScriptHelp;
        private CollapseContainer CollapseContainer3;
    
        /// <summary> Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        
        /// <summary> Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.Label1 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.CollapseContainer1 = new CollapseContainer();
            this.pnlCustomHelp = new System.Windows.Forms.Panel();
            this.TableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.txtCustomHelpTag = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.Panel2 = new System.Windows.Forms.Panel();
            this.txtCustomHelpFile = new System.Windows.Forms.TextBox();
            this.btnBrowseForCustomHelpFile = new System.Windows.Forms.Button();
            this.CollapseContainer2 = new CollapseContainer();
            this.pnlMSDNOptions = new System.Windows.Forms.Panel();
            this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btnDefaultMSDNHelp = new System.Windows.Forms.Button();
            this.lnkTestMSDNUrl = new System.Windows.Forms.LinkLabel();
            this.txtMSDNHelpUrl = new System.Windows.Forms.TextBox();
            this.CollapseContainer3 = new CollapseContainer();
            this.pnlRhinoScriptCHMOptions = new System.Windows.Forms.Panel();
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnDefaultRhinoScriptHelpFileLocation = new System.Windows.Forms.Button();
            this.Panel1 = new System.Windows.Forms.Panel();
            this.txtRhinoScriptHelpPath = new System.Windows.Forms.TextBox();
            this.btnBrowseForRhinoScriptHelp = new System.Windows.Forms.Button();
            this.CollapseContainer1.SuspendLayout();
            this.pnlCustomHelp.SuspendLayout();
            this.TableLayoutPanel3.SuspendLayout();
            this.Panel2.SuspendLayout();
            this.CollapseContainer2.SuspendLayout();
            this.pnlMSDNOptions.SuspendLayout();
            this.TableLayoutPanel2.SuspendLayout();
            this.CollapseContainer3.SuspendLayout();
            this.pnlRhinoScriptCHMOptions.SuspendLayout();
            this.TableLayoutPanel1.SuspendLayout();
            this.Panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Label1
            // 
            this.Label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.Label1.Location = new System.Drawing.Point(3, 80);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(307, 20);
            this.Label1.TabIndex = 2;
            // 
            // Label2
            // 
            this.Label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.Label2.Location = new System.Drawing.Point(3, 176);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(307, 20);
            this.Label2.TabIndex = 3;
            // 
            // CollapseContainer1
            // 
            this.CollapseContainer1.Collapsed = false;
            this.CollapseContainer1.Content = this.pnlCustomHelp;
            this.CollapseContainer1.Controls.Add(this.pnlCustomHelp);
            this.CollapseContainer1.CornerRadius = 4;
            this.CollapseContainer1.DisplayTitle = true;
            this.CollapseContainer1.Dock = System.Windows.Forms.DockStyle.Top;
            this.CollapseContainer1.Location = new System.Drawing.Point(3, 196);
            this.CollapseContainer1.Name = "CollapseContainer1";
            this.CollapseContainer1.Padding = new System.Windows.Forms.Padding(8, 18, 8, 8);
            this.CollapseContainer1.Size = new System.Drawing.Size(307, 74);
            this.CollapseContainer1.TabIndex = 5;
            this.CollapseContainer1.Title = "Custom help";
            // 
            // pnlCustomHelp
            // 
            this.pnlCustomHelp.Controls.Add(this.TableLayoutPanel3);
            this.pnlCustomHelp.Controls.Add(this.Panel2);
            this.pnlCustomHelp.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCustomHelp.Location = new System.Drawing.Point(8, 18);
            this.pnlCustomHelp.Name = "pnlCustomHelp";
            this.pnlCustomHelp.Size = new System.Drawing.Size(291, 48);
            this.pnlCustomHelp.TabIndex = 6;
            // 
            // TableLayoutPanel3
            // 
            this.TableLayoutPanel3.ColumnCount = 2;
            this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.73771F));
            this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.26229F));
            this.TableLayoutPanel3.Controls.Add(this.txtCustomHelpTag, 1, 0);
            this.TableLayoutPanel3.Controls.Add(this.lblInfo, 0, 0);
            this.TableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel3.Location = new System.Drawing.Point(0, 20);
            this.TableLayoutPanel3.Name = "TableLayoutPanel3";
            this.TableLayoutPanel3.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.TableLayoutPanel3.RowCount = 1;
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel3.Size = new System.Drawing.Size(291, 28);
            this.TableLayoutPanel3.TabIndex = 3;
            // 
            // txtCustomHelpTag
            // 
            this.txtCustomHelpTag.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCustomHelpTag.Enabled = false;
            this.txtCustomHelpTag.Location = new System.Drawing.Point(165, 6);
            this.txtCustomHelpTag.Name = "txtCustomHelpTag";
            this.txtCustomHelpTag.Size = new System.Drawing.Size(123, 20);
            this.txtCustomHelpTag.TabIndex = 3;
            this.txtCustomHelpTag.Text = "Custom help...";
            this.txtCustomHelpTag.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblInfo
            // 
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInfo.Location = new System.Drawing.Point(3, 3);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(156, 25);
            this.lblInfo.TabIndex = 4;
            this.lblInfo.Text = "Menu tag";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Panel2
            // 
            this.Panel2.Controls.Add(this.txtCustomHelpFile);
            this.Panel2.Controls.Add(this.btnBrowseForCustomHelpFile);
            this.Panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.Panel2.Location = new System.Drawing.Point(0, 0);
            this.Panel2.Name = "Panel2";
            this.Panel2.Size = new System.Drawing.Size(291, 20);
            this.Panel2.TabIndex = 2;
            // 
            // txtCustomHelpFile
            // 
            this.txtCustomHelpFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtCustomHelpFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.txtCustomHelpFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCustomHelpFile.Location = new System.Drawing.Point(0, 0);
            this.txtCustomHelpFile.Name = "txtCustomHelpFile";
            this.txtCustomHelpFile.Size = new System.Drawing.Size(271, 20);
            this.txtCustomHelpFile.TabIndex = 0;
            this.txtCustomHelpFile.TextChanged += new System.EventHandler(this.CustomHelpTextBoxTextChangedEvent);
            // 
            // btnBrowseForCustomHelpFile
            // 
            this.btnBrowseForCustomHelpFile.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnBrowseForCustomHelpFile.Location = new System.Drawing.Point(271, 0);
            this.btnBrowseForCustomHelpFile.Name = "btnBrowseForCustomHelpFile";
            this.btnBrowseForCustomHelpFile.Size = new System.Drawing.Size(20, 20);
            this.btnBrowseForCustomHelpFile.TabIndex = 0;
            this.btnBrowseForCustomHelpFile.Text = "…";
            this.btnBrowseForCustomHelpFile.UseVisualStyleBackColor = true;
            this.btnBrowseForCustomHelpFile.Click += new System.EventHandler(this.BrowseCustomHelpButtonClickEvent);
            // 
            // CollapseContainer2
            // 
            this.CollapseContainer2.Collapsed = false;
            this.CollapseContainer2.Content = this.pnlMSDNOptions;
            this.CollapseContainer2.Controls.Add(this.pnlMSDNOptions);
            this.CollapseContainer2.CornerRadius = 4;
            this.CollapseContainer2.DisplayTitle = true;
            this.CollapseContainer2.Dock = System.Windows.Forms.DockStyle.Top;
            this.CollapseContainer2.Location = new System.Drawing.Point(3, 100);
            this.CollapseContainer2.Name = "CollapseContainer2";
            this.CollapseContainer2.Padding = new System.Windows.Forms.Padding(8, 18, 8, 8);
            this.CollapseContainer2.Size = new System.Drawing.Size(307, 76);
            this.CollapseContainer2.TabIndex = 6;
            this.CollapseContainer2.Title = "Online MSDN help options";
            // 
            // pnlMSDNOptions
            // 
            this.pnlMSDNOptions.Controls.Add(this.TableLayoutPanel2);
            this.pnlMSDNOptions.Controls.Add(this.txtMSDNHelpUrl);
            this.pnlMSDNOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlMSDNOptions.Location = new System.Drawing.Point(8, 18);
            this.pnlMSDNOptions.Name = "pnlMSDNOptions";
            this.pnlMSDNOptions.Size = new System.Drawing.Size(291, 50);
            this.pnlMSDNOptions.TabIndex = 7;
            // 
            // TableLayoutPanel2
            // 
            this.TableLayoutPanel2.ColumnCount = 2;
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.73771F));
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.26229F));
            this.TableLayoutPanel2.Controls.Add(this.btnDefaultMSDNHelp, 1, 0);
            this.TableLayoutPanel2.Controls.Add(this.lnkTestMSDNUrl, 0, 0);
            this.TableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel2.Location = new System.Drawing.Point(0, 20);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 1;
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel2.Size = new System.Drawing.Size(291, 30);
            this.TableLayoutPanel2.TabIndex = 4;
            // 
            // btnDefaultMSDNHelp
            // 
            this.btnDefaultMSDNHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDefaultMSDNHelp.Location = new System.Drawing.Point(165, 3);
            this.btnDefaultMSDNHelp.Name = "btnDefaultMSDNHelp";
            this.btnDefaultMSDNHelp.Size = new System.Drawing.Size(123, 24);
            this.btnDefaultMSDNHelp.TabIndex = 0;
            this.btnDefaultMSDNHelp.Text = "Default";
            this.btnDefaultMSDNHelp.UseVisualStyleBackColor = true;
            this.btnDefaultMSDNHelp.Click += new System.EventHandler(this.DefaultMSDNHelpLocationButtonClick);
            // 
            // lnkTestMSDNUrl
            // 
            this.lnkTestMSDNUrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lnkTestMSDNUrl.Location = new System.Drawing.Point(3, 0);
            this.lnkTestMSDNUrl.Name = "lnkTestMSDNUrl";
            this.lnkTestMSDNUrl.Size = new System.Drawing.Size(156, 30);
            this.lnkTestMSDNUrl.TabIndex = 1;
            this.lnkTestMSDNUrl.TabStop = true;
            this.lnkTestMSDNUrl.Text = "Test url";
            this.lnkTestMSDNUrl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lnkTestMSDNUrl.Click += new System.EventHandler(this.MSDNLinkURLClickEvent);
            // 
            // txtMSDNHelpUrl
            // 
            this.txtMSDNHelpUrl.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtMSDNHelpUrl.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.AllUrl;
            this.txtMSDNHelpUrl.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtMSDNHelpUrl.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.txtMSDNHelpUrl.Location = new System.Drawing.Point(0, 0);
            this.txtMSDNHelpUrl.Name = "txtMSDNHelpUrl";
            this.txtMSDNHelpUrl.Size = new System.Drawing.Size(291, 20);
            this.txtMSDNHelpUrl.TabIndex = 1;
            this.txtMSDNHelpUrl.Text = "http://www.somethingorother.com";
            this.txtMSDNHelpUrl.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // CollapseContainer3
            // 
            this.CollapseContainer3.Collapsed = false;
            this.CollapseContainer3.Content = this.pnlRhinoScriptCHMOptions;
            this.CollapseContainer3.Controls.Add(this.pnlRhinoScriptCHMOptions);
            this.CollapseContainer3.CornerRadius = 4;
            this.CollapseContainer3.DisplayTitle = true;
            this.CollapseContainer3.Dock = System.Windows.Forms.DockStyle.Top;
            this.CollapseContainer3.Location = new System.Drawing.Point(3, 3);
            this.CollapseContainer3.Name = "CollapseContainer3";
            this.CollapseContainer3.Padding = new System.Windows.Forms.Padding(8, 18, 8, 8);
            this.CollapseContainer3.Size = new System.Drawing.Size(307, 77);
            this.CollapseContainer3.TabIndex = 8;
            this.CollapseContainer3.Title = "RhinoScript help options";
            // 
            // pnlRhinoScriptCHMOptions
            // 
            this.pnlRhinoScriptCHMOptions.Controls.Add(this.TableLayoutPanel1);
            this.pnlRhinoScriptCHMOptions.Controls.Add(this.Panel1);
            this.pnlRhinoScriptCHMOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRhinoScriptCHMOptions.Location = new System.Drawing.Point(8, 18);
            this.pnlRhinoScriptCHMOptions.Name = "pnlRhinoScriptCHMOptions";
            this.pnlRhinoScriptCHMOptions.Size = new System.Drawing.Size(291, 51);
            this.pnlRhinoScriptCHMOptions.TabIndex = 7;
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.ColumnCount = 2;
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.73771F));
            this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.26229F));
            this.TableLayoutPanel1.Controls.Add(this.btnDefaultRhinoScriptHelpFileLocation, 1, 0);
            this.TableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel1.Location = new System.Drawing.Point(0, 20);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 1;
            this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel1.Size = new System.Drawing.Size(291, 31);
            this.TableLayoutPanel1.TabIndex = 3;
            // 
            // btnDefaultRhinoScriptHelpFileLocation
            // 
            this.btnDefaultRhinoScriptHelpFileLocation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDefaultRhinoScriptHelpFileLocation.Location = new System.Drawing.Point(165, 3);
            this.btnDefaultRhinoScriptHelpFileLocation.Name = "btnDefaultRhinoScriptHelpFileLocation";
            this.btnDefaultRhinoScriptHelpFileLocation.Size = new System.Drawing.Size(123, 25);
            this.btnDefaultRhinoScriptHelpFileLocation.TabIndex = 0;
            this.btnDefaultRhinoScriptHelpFileLocation.Text = "Default";
            this.btnDefaultRhinoScriptHelpFileLocation.UseVisualStyleBackColor = true;
            this.btnDefaultRhinoScriptHelpFileLocation.Click += new System.EventHandler(this.DefaultRSHelpFileLocationButtonClick);
            // 
            // Panel1
            // 
            this.Panel1.Controls.Add(this.txtRhinoScriptHelpPath);
            this.Panel1.Controls.Add(this.btnBrowseForRhinoScriptHelp);
            this.Panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.Panel1.Location = new System.Drawing.Point(0, 0);
            this.Panel1.Name = "Panel1";
            this.Panel1.Size = new System.Drawing.Size(291, 20);
            this.Panel1.TabIndex = 2;
            // 
            // txtRhinoScriptHelpPath
            // 
            this.txtRhinoScriptHelpPath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtRhinoScriptHelpPath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.txtRhinoScriptHelpPath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRhinoScriptHelpPath.Location = new System.Drawing.Point(0, 0);
            this.txtRhinoScriptHelpPath.Name = "txtRhinoScriptHelpPath";
            this.txtRhinoScriptHelpPath.Size = new System.Drawing.Size(271, 20);
            this.txtRhinoScriptHelpPath.TabIndex = 0;
            this.txtRhinoScriptHelpPath.Text = "<RhinoScript.chm>";
            // 
            // btnBrowseForRhinoScriptHelp
            // 
            this.btnBrowseForRhinoScriptHelp.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnBrowseForRhinoScriptHelp.Location = new System.Drawing.Point(271, 0);
            this.btnBrowseForRhinoScriptHelp.Name = "btnBrowseForRhinoScriptHelp";
            this.btnBrowseForRhinoScriptHelp.Size = new System.Drawing.Size(20, 20);
            this.btnBrowseForRhinoScriptHelp.TabIndex = 0;
            this.btnBrowseForRhinoScriptHelp.Text = "…";
            this.btnBrowseForRhinoScriptHelp.UseVisualStyleBackColor = true;
            this.btnBrowseForRhinoScriptHelp.Click += new System.EventHandler(this.BrowseForRSHelpButtonClickEvent);
            // 
            // HelpOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.CollapseContainer1);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.CollapseContainer2);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.CollapseContainer3);
            this.Name = "HelpOptionsPage";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(313, 278);
            this.Load += new System.EventHandler(this.LoadEvent);
            this.CollapseContainer1.ResumeLayout(false);
            this.pnlCustomHelp.ResumeLayout(false);
            this.TableLayoutPanel3.ResumeLayout(false);
            this.TableLayoutPanel3.PerformLayout();
            this.Panel2.ResumeLayout(false);
            this.Panel2.PerformLayout();
            this.CollapseContainer2.ResumeLayout(false);
            this.pnlMSDNOptions.ResumeLayout(false);
            this.pnlMSDNOptions.PerformLayout();
            this.TableLayoutPanel2.ResumeLayout(false);
            this.CollapseContainer3.ResumeLayout(false);
            this.pnlRhinoScriptCHMOptions.ResumeLayout(false);
            this.TableLayoutPanel1.ResumeLayout(false);
            this.Panel1.ResumeLayout(false);
            this.Panel1.PerformLayout();
            this.ResumeLayout(false);
        }
        
        #endregion
    }
}
