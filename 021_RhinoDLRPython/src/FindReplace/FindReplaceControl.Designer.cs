namespace FindReplace
{
  partial class FindReplaceControl
  {
    #region Component Designer generated code

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.TextBox replaceText;
    private System.Windows.Forms.RadioButton dirUp;
    private System.Windows.Forms.RadioButton dirDown;
    private System.Windows.Forms.GroupBox dirGroup;
    private System.Windows.Forms.Label replaceLabel;
    private System.Windows.Forms.GroupBox useGroup;
    private System.Windows.Forms.RadioButton useText;
    private System.Windows.Forms.RadioButton useRegex;
    private System.Windows.Forms.Button replaceButton;
    private System.Windows.Forms.CheckBox replaceAll;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private System.Windows.Forms.ErrorProvider warningProvider;
    private System.Windows.Forms.Label endLabel;
    internal System.Windows.Forms.Button findButton;
    private System.Windows.Forms.ErrorProvider infoProvider;
    internal System.Windows.Forms.TextBox findText;
    private System.Windows.Forms.Label infoLabel;
    private System.Windows.Forms.Label notFoundLabel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label findLabel;
    private System.Windows.Forms.GroupBox optionsGroup;
    private System.Windows.Forms.CheckBox matchWord;
    private System.Windows.Forms.CheckBox matchCase;
    private System.Windows.Forms.HelpProvider helpProvider;
    private System.Windows.Forms.CheckBox multiline;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        global::System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindReplaceControl));
        this.findText = new System.Windows.Forms.TextBox();
        this.findButton = new System.Windows.Forms.Button();
        this.replaceText = new System.Windows.Forms.TextBox();
        this.dirUp = new System.Windows.Forms.RadioButton();
        this.dirDown = new System.Windows.Forms.RadioButton();
        this.dirGroup = new System.Windows.Forms.GroupBox();
        this.replaceLabel = new System.Windows.Forms.Label();
        this.useGroup = new System.Windows.Forms.GroupBox();
        this.multiline = new System.Windows.Forms.CheckBox();
        this.useRegex = new System.Windows.Forms.RadioButton();
        this.useText = new System.Windows.Forms.RadioButton();
        this.replaceButton = new System.Windows.Forms.Button();
        this.replaceAll = new System.Windows.Forms.CheckBox();
        this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.endLabel = new System.Windows.Forms.Label();
        this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.infoLabel = new System.Windows.Forms.Label();
        this.notFoundLabel = new System.Windows.Forms.Label();
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.optionsGroup = new System.Windows.Forms.GroupBox();
        this.matchWord = new System.Windows.Forms.CheckBox();
        this.matchCase = new System.Windows.Forms.CheckBox();
        this.panel1 = new System.Windows.Forms.Panel();
        this.findLabel = new System.Windows.Forms.Label();
        this.helpProvider = new System.Windows.Forms.HelpProvider();
        this.dirGroup.SuspendLayout();
        this.useGroup.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
        this.tableLayoutPanel1.SuspendLayout();
        this.optionsGroup.SuspendLayout();
        this.panel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // findText
        // 
        this.findText.Dock = System.Windows.Forms.DockStyle.Fill;
        this.helpProvider.SetHelpString(this.findText, "The text to be searched.");
        this.findText.Location = new System.Drawing.Point(86, 3);
        this.findText.Name = "findText";
        this.helpProvider.SetShowHelp(this.findText, true);
        this.findText.Size = new System.Drawing.Size(150, 20);
        this.findText.TabIndex = 0;
        this.findText.TextChanged += new System.EventHandler(this.findText_TextChanged);
        this.findText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.findText_KeyDown);
        // 
        // findButton
        // 
        this.findButton.Dock = System.Windows.Forms.DockStyle.Right;
        this.findButton.Location = new System.Drawing.Point(242, 3);
        this.findButton.Name = "findButton";
        this.findButton.Size = new System.Drawing.Size(61, 22);
        this.findButton.TabIndex = 0;
        this.findButton.TabStop = false;
        this.findButton.Text = "&Find";
        this.findButton.UseVisualStyleBackColor = true;
        this.findButton.Click += new System.EventHandler(this.findButton_Click);
        // 
        // replaceText
        // 
        this.replaceText.Dock = System.Windows.Forms.DockStyle.Fill;
        this.helpProvider.SetHelpString(this.replaceText, "The replacement text. If \'Use\' is set to Regular Expressions, then the use of specia" +
        "l replacement patterns is possible.  (Shift+F1 to visit the external help page)");
        this.replaceText.Location = new System.Drawing.Point(86, 31);
        this.replaceText.Name = "replaceText";
        this.helpProvider.SetShowHelp(this.replaceText, true);
        this.replaceText.Size = new System.Drawing.Size(150, 20);
        this.replaceText.TabIndex = 1;
        this.replaceText.TextChanged += new System.EventHandler(this.replaceText_TextChanged);
        this.replaceText.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.replaceText_HelpRequested);
        // 
        // dirUp
        // 
        this.dirUp.AutoSize = true;
        this.helpProvider.SetHelpString(this.dirUp, "Research and replacement happen upward.");
        this.dirUp.Location = new System.Drawing.Point(6, 18);
        this.dirUp.Name = "dirUp";
        this.helpProvider.SetShowHelp(this.dirUp, true);
        this.dirUp.Size = new System.Drawing.Size(39, 17);
        this.dirUp.TabIndex = 3;
        this.dirUp.TabStop = true;
        this.dirUp.Text = "&Up";
        this.dirUp.UseVisualStyleBackColor = true;
        this.dirUp.CheckedChanged += new System.EventHandler(this.dirUp_CheckedChanged);
        // 
        // dirDown
        // 
        this.dirDown.AutoSize = true;
        this.dirDown.Checked = true;
        this.helpProvider.SetHelpString(this.dirDown, "Research and replacement happen downward.");
        this.dirDown.Location = new System.Drawing.Point(6, 38);
        this.dirDown.Name = "dirDown";
        this.helpProvider.SetShowHelp(this.dirDown, true);
        this.dirDown.Size = new System.Drawing.Size(53, 17);
        this.dirDown.TabIndex = 4;
        this.dirDown.TabStop = true;
        this.dirDown.Text = "&Down";
        this.dirDown.UseVisualStyleBackColor = true;
        this.dirDown.CheckedChanged += new System.EventHandler(this.dirDown_CheckedChanged);
        // 
        // dirGroup
        // 
        this.dirGroup.Controls.Add(this.dirUp);
        this.dirGroup.Controls.Add(this.dirDown);
        this.dirGroup.Dock = System.Windows.Forms.DockStyle.Top;
        this.dirGroup.Location = new System.Drawing.Point(6, 59);
        this.dirGroup.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
        this.dirGroup.Name = "dirGroup";
        this.dirGroup.Size = new System.Drawing.Size(74, 62);
        this.dirGroup.TabIndex = 9;
        this.dirGroup.TabStop = false;
        this.dirGroup.Text = "Direction";
        // 
        // replaceLabel
        // 
        this.replaceLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this.replaceLabel.AutoSize = true;
        this.replaceLabel.Location = new System.Drawing.Point(11, 35);
        this.replaceLabel.Margin = new System.Windows.Forms.Padding(0);
        this.replaceLabel.Name = "replaceLabel";
        this.replaceLabel.Size = new System.Drawing.Size(72, 13);
        this.replaceLabel.TabIndex = 0;
        this.replaceLabel.Text = "Replace with:";
        this.replaceLabel.Click += new System.EventHandler(this.replaceLabel_Click);
        // 
        // useGroup
        // 
        this.tableLayoutPanel1.SetColumnSpan(this.useGroup, 2);
        this.useGroup.Controls.Add(this.multiline);
        this.useGroup.Controls.Add(this.useRegex);
        this.useGroup.Controls.Add(this.useText);
        this.useGroup.Dock = System.Windows.Forms.DockStyle.Top;
        this.useGroup.Location = new System.Drawing.Point(242, 59);
        this.useGroup.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
        this.useGroup.Name = "useGroup";
        this.useGroup.Size = new System.Drawing.Size(152, 62);
        this.useGroup.TabIndex = 10;
        this.useGroup.TabStop = false;
        this.useGroup.Text = "Use";
        // 
        // multiline
        // 
        this.multiline.AutoSize = true;
        this.multiline.Location = new System.Drawing.Point(62, 18);
        this.multiline.Name = "multiline";
        this.multiline.Size = new System.Drawing.Size(64, 17);
        this.multiline.TabIndex = 9;
        this.multiline.Text = "Multiline";
        this.multiline.UseVisualStyleBackColor = true;
        this.multiline.CheckedChanged += new System.EventHandler(this.multiline_CheckedChanged);
        // 
        // useRegex
        // 
        this.useRegex.AutoSize = true;
        this.helpProvider.SetHelpString(this.useRegex, "Search using Regular Expressions. (Shift+F1 to visit the external help page)");
        this.useRegex.Location = new System.Drawing.Point(9, 38);
        this.useRegex.Name = "useRegex";
        this.helpProvider.SetShowHelp(this.useRegex, true);
        this.useRegex.Size = new System.Drawing.Size(121, 17);
        this.useRegex.TabIndex = 8;
        this.useRegex.TabStop = true;
        this.useRegex.Text = "Regular &Expressions";
        this.useRegex.UseVisualStyleBackColor = true;
        this.useRegex.CheckedChanged += new System.EventHandler(this.useRegex_CheckedChanged);
        this.useRegex.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.useRegex_HelpRequested);
        // 
        // useText
        // 
        this.useText.AutoSize = true;
        this.useText.Checked = true;
        this.helpProvider.SetHelpString(this.useText, "Uses plain text for search and substitutions.");
        this.useText.Location = new System.Drawing.Point(9, 18);
        this.useText.Name = "useText";
        this.helpProvider.SetShowHelp(this.useText, true);
        this.useText.Size = new System.Drawing.Size(46, 17);
        this.useText.TabIndex = 7;
        this.useText.TabStop = true;
        this.useText.Text = "&Text";
        this.useText.UseVisualStyleBackColor = true;
        this.useText.CheckedChanged += new System.EventHandler(this.useText_CheckedChanged);
        // 
        // replaceButton
        // 
        this.replaceButton.Dock = System.Windows.Forms.DockStyle.Right;
        this.replaceButton.Location = new System.Drawing.Point(242, 31);
        this.replaceButton.Name = "replaceButton";
        this.replaceButton.Size = new System.Drawing.Size(61, 22);
        this.replaceButton.TabIndex = 0;
        this.replaceButton.TabStop = false;
        this.replaceButton.Text = "&Replace";
        this.replaceButton.UseVisualStyleBackColor = true;
        this.replaceButton.Click += new System.EventHandler(this.replaceButton_Click);
        // 
        // replaceAll
        // 
        this.replaceAll.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.replaceAll.AutoSize = true;
        this.helpProvider.SetHelpString(this.replaceAll, @"Activates the replacement of every occurrence within selected or whole text. If there is some active selection, replacements are made only within it.");
        this.replaceAll.Location = new System.Drawing.Point(312, 33);
        this.replaceAll.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
        this.replaceAll.Name = "replaceAll";
        this.helpProvider.SetShowHelp(this.replaceAll, true);
        this.replaceAll.Size = new System.Drawing.Size(79, 17);
        this.replaceAll.TabIndex = 2;
        this.replaceAll.Text = "Replace &all";
        this.replaceAll.UseVisualStyleBackColor = true;
        this.replaceAll.CheckedChanged += new System.EventHandler(this.replaceAll_CheckedChanged);
        // 
        // errorProvider
        // 
        this.errorProvider.ContainerControl = this;
        // 
        // warningProvider
        // 
        this.warningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
        this.warningProvider.ContainerControl = this;
        this.warningProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("warningProvider.Icon")));
        // 
        // endLabel
        // 
        this.endLabel.AutoSize = true;
        this.endLabel.Location = new System.Drawing.Point(3, 3);
        this.endLabel.Name = "endLabel";
        this.endLabel.Size = new System.Drawing.Size(26, 13);
        this.endLabel.TabIndex = 19;
        this.endLabel.Text = "End";
        this.endLabel.Visible = false;
        // 
        // infoProvider
        // 
        this.infoProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
        this.infoProvider.ContainerControl = this;
        this.infoProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("infoProvider.Icon")));
        // 
        // infoLabel
        // 
        this.infoLabel.AutoSize = true;
        this.infoLabel.Location = new System.Drawing.Point(2, 3);
        this.infoLabel.Name = "infoLabel";
        this.infoLabel.Size = new System.Drawing.Size(10, 13);
        this.infoLabel.TabIndex = 22;
        this.infoLabel.Text = ".";
        this.infoLabel.Visible = false;
        // 
        // notFoundLabel
        // 
        this.notFoundLabel.AutoSize = true;
        this.notFoundLabel.Location = new System.Drawing.Point(3, 3);
        this.notFoundLabel.Name = "notFoundLabel";
        this.notFoundLabel.Size = new System.Drawing.Size(40, 13);
        this.notFoundLabel.TabIndex = 100;
        this.notFoundLabel.Text = "Absent";
        this.notFoundLabel.Visible = false;
        // 
        // tableLayoutPanel1
        // 
        this.tableLayoutPanel1.ColumnCount = 4;
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 67F));
        this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 94F));
        this.tableLayoutPanel1.Controls.Add(this.useGroup, 2, 2);
        this.tableLayoutPanel1.Controls.Add(this.optionsGroup, 1, 2);
        this.tableLayoutPanel1.Controls.Add(this.replaceAll, 3, 1);
        this.tableLayoutPanel1.Controls.Add(this.replaceLabel, 0, 1);
        this.tableLayoutPanel1.Controls.Add(this.findText, 1, 0);
        this.tableLayoutPanel1.Controls.Add(this.replaceText, 1, 1);
        this.tableLayoutPanel1.Controls.Add(this.findButton, 2, 0);
        this.tableLayoutPanel1.Controls.Add(this.replaceButton, 2, 1);
        this.tableLayoutPanel1.Controls.Add(this.panel1, 3, 0);
        this.tableLayoutPanel1.Controls.Add(this.findLabel, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this.dirGroup, 0, 2);
        this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        this.tableLayoutPanel1.RowCount = 3;
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 71F));
        this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.tableLayoutPanel1.Size = new System.Drawing.Size(400, 128);
        this.tableLayoutPanel1.TabIndex = 23;
        // 
        // optionsGroup
        // 
        this.optionsGroup.Controls.Add(this.matchWord);
        this.optionsGroup.Controls.Add(this.matchCase);
        this.optionsGroup.Dock = System.Windows.Forms.DockStyle.Top;
        this.optionsGroup.Location = new System.Drawing.Point(86, 59);
        this.optionsGroup.Name = "optionsGroup";
        this.optionsGroup.Size = new System.Drawing.Size(150, 62);
        this.optionsGroup.TabIndex = 10;
        this.optionsGroup.TabStop = false;
        this.optionsGroup.Text = "Options";
        // 
        // matchWord
        // 
        this.matchWord.AutoSize = true;
        this.helpProvider.SetHelpString(this.matchWord, "If checked, the start and the end of the searched string must appear at a word/pun" +
        "ctuation transition.");
        this.matchWord.Location = new System.Drawing.Point(6, 22);
        this.matchWord.Name = "matchWord";
        this.helpProvider.SetShowHelp(this.matchWord, true);
        this.matchWord.Size = new System.Drawing.Size(119, 17);
        this.matchWord.TabIndex = 5;
        this.matchWord.Text = "Match &Whole Word";
        this.matchWord.UseVisualStyleBackColor = true;
        this.matchWord.CheckedChanged += new System.EventHandler(this.matchWord_CheckedChanged);
        // 
        // matchCase
        // 
        this.matchCase.AutoSize = true;
        this.matchCase.Checked = true;
        this.matchCase.CheckState = System.Windows.Forms.CheckState.Checked;
        this.helpProvider.SetHelpString(this.matchCase, "If checked, capitalization influences search results.");
        this.matchCase.Location = new System.Drawing.Point(6, 39);
        this.matchCase.Name = "matchCase";
        this.helpProvider.SetShowHelp(this.matchCase, true);
        this.matchCase.Size = new System.Drawing.Size(83, 17);
        this.matchCase.TabIndex = 6;
        this.matchCase.Text = "Match &Case";
        this.matchCase.UseVisualStyleBackColor = true;
        this.matchCase.CheckedChanged += new System.EventHandler(this.matchCase_CheckedChanged);
        // 
        // panel1
        // 
        this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.panel1.Controls.Add(this.notFoundLabel);
        this.panel1.Controls.Add(this.infoLabel);
        this.panel1.Controls.Add(this.endLabel);
        this.panel1.Location = new System.Drawing.Point(309, 3);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(88, 22);
        this.panel1.TabIndex = 0;
        // 
        // findLabel
        // 
        this.findLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
        this.findLabel.AutoSize = true;
        this.findLabel.Location = new System.Drawing.Point(53, 7);
        this.findLabel.Margin = new System.Windows.Forms.Padding(0);
        this.findLabel.Name = "findLabel";
        this.findLabel.Size = new System.Drawing.Size(30, 13);
        this.findLabel.TabIndex = 0;
        this.findLabel.Text = "Find:";
        this.findLabel.Click += new System.EventHandler(this.findLabel_Click);
        // 
        // FindReplaceControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanel1);
        this.Name = "FindReplaceControl";
        this.Size = new System.Drawing.Size(400, 128);
        this.dirGroup.ResumeLayout(false);
        this.dirGroup.PerformLayout();
        this.useGroup.ResumeLayout(false);
        this.useGroup.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.optionsGroup.ResumeLayout(false);
        this.optionsGroup.PerformLayout();
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion
  }
}
