using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QWhale.Editor.TextSource;
using QWhale.Editor;
namespace ScriptEditor.Controls
{
    public partial class HeaderOptionsPage
    {
        public HeaderOptionsPage()
            : base()
        {

            //This call is required by the WinForms Designer.
            InitializeComponent();
        }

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
        private ImageList HeaderIcons;
        private QWhale.Editor.TextSource.TextSource HeaderSource;
        private SyntaxEdit HeaderEditor;
        private ToolStrip ToolStrip1;
        private ToolStripButton DateTagToolstripButton;
        private ToolStripButton TimeTagToolstripButton;
        private ToolStripSeparator ToolStripSeparator2;
        private ToolStripButton DefaultHeaderToolstripButton;
        private ToolStripDropDownButton SpecialCharsToolstripButton;
        private ToolStripMenuItem CopyrightSymbolToolStripMenuItem;
        private ToolStripMenuItem TrademarkSymbolToolStripMenuItem;
        private ToolStripMenuItem RegisteredToolStripMenuItem;
        private ToolStripMenuItem BulletSymbolToolStripMenuItem;
        private ToolStripMenuItem EllipsisToolStripMenuItem;
        private ToolStripMenuItem NumeroSignToolStripMenuItem;
        //NOTE: The following procedure is required by the WinForms Designer
        //It can be modified using the WinForms Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HeaderOptionsPage));
            this.HeaderIcons = new System.Windows.Forms.ImageList(this.components);
            this.HeaderSource = new QWhale.Editor.TextSource.TextSource(this.components);
            this.HeaderEditor = new QWhale.Editor.SyntaxEdit(this.components);
            this.ToolStrip1 = new System.Windows.Forms.ToolStrip();
            this.DateTagToolstripButton = new System.Windows.Forms.ToolStripButton();
            this.TimeTagToolstripButton = new System.Windows.Forms.ToolStripButton();
            this.SpecialCharsToolstripButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.CopyrightSymbolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TrademarkSymbolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RegisteredToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BulletSymbolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EllipsisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NumeroSignToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.DefaultHeaderToolstripButton = new System.Windows.Forms.ToolStripButton();
            this.ToolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // HeaderIcons
            // 
            this.HeaderIcons.Images.AddRange(Properties.Resources.BlankImages(3));
            this.HeaderIcons.TransparentColor = System.Drawing.Color.Magenta;
            this.HeaderIcons.Images.SetKeyName(0, "");
            this.HeaderIcons.Images.SetKeyName(1, "");
            this.HeaderIcons.Images.SetKeyName(2, "");
            // 
            // HeaderEditor
            // 
            this.HeaderEditor.BackColor = System.Drawing.SystemColors.Window;
            this.HeaderEditor.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.HeaderEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HeaderEditor.Font = new System.Drawing.Font("Courier New", 10F);
            this.HeaderEditor.Gutter.LineNumbersForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.HeaderEditor.Gutter.Options = (QWhale.Editor.GutterOptions.Margin | (QWhale.Editor.GutterOptions.OutliningMode | QWhale.Editor.GutterOptions.LineNumbers));
            this.HeaderEditor.ImeMode = System.Windows.Forms.ImeMode.On;
            this.HeaderEditor.Location = new System.Drawing.Point(0, 46);
            this.HeaderEditor.Name = "HeaderEditor";
            this.HeaderEditor.Size = new System.Drawing.Size(373, 206);
            this.HeaderEditor.Source = this.HeaderSource;
            this.HeaderEditor.TabIndex = 3;
            // 
            // ToolStrip1
            // 
            this.ToolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            this.ToolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.DateTagToolstripButton,
			this.TimeTagToolstripButton,
			this.SpecialCharsToolstripButton,
			this.ToolStripSeparator2,
			this.DefaultHeaderToolstripButton});
            this.ToolStrip1.Location = new System.Drawing.Point(0, 0);
            this.ToolStrip1.Name = "ToolStrip1";
            this.ToolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ToolStrip1.Size = new System.Drawing.Size(373, 46);
            this.ToolStrip1.TabIndex = 5;
            this.ToolStrip1.Text = "barTools";
            // 
            // DateTagToolstripButton
            // 
            this.DateTagToolstripButton.Image = ((System.Drawing.Image)(Properties.Resources.BlankImages(1)[0]));
            this.DateTagToolstripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DateTagToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DateTagToolstripButton.Name = "DateTagToolstripButton";
            this.DateTagToolstripButton.Size = new System.Drawing.Size(35, 43);
            this.DateTagToolstripButton.Text = "Date";
            this.DateTagToolstripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.DateTagToolstripButton.Click += new System.EventHandler(this.DateTagClickEvent);
            // 
            // TimeTagToolstripButton
            // 
            this.TimeTagToolstripButton.Image = ((System.Drawing.Image)(Properties.Resources.BlankImages(1)[0]));
            this.TimeTagToolstripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TimeTagToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TimeTagToolstripButton.Name = "TimeTagToolstripButton";
            this.TimeTagToolstripButton.Size = new System.Drawing.Size(38, 43);
            this.TimeTagToolstripButton.Text = "Time";
            this.TimeTagToolstripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.TimeTagToolstripButton.Click += new System.EventHandler(this.TimeTagClickEvent);
            // 
            // SpecialCharsToolstripButton
            // 
            this.SpecialCharsToolstripButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.CopyrightSymbolToolStripMenuItem,
			this.TrademarkSymbolToolStripMenuItem,
			this.RegisteredToolStripMenuItem,
			this.BulletSymbolToolStripMenuItem,
			this.EllipsisToolStripMenuItem,
			this.NumeroSignToolStripMenuItem});
            this.SpecialCharsToolstripButton.Image = ((System.Drawing.Image)(Properties.Resources.BlankImages(1)[0]));
            this.SpecialCharsToolstripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SpecialCharsToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SpecialCharsToolstripButton.Name = "SpecialCharsToolstripButton";
            this.SpecialCharsToolstripButton.Size = new System.Drawing.Size(88, 43);
            this.SpecialCharsToolstripButton.Text = "Special chars";
            this.SpecialCharsToolstripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // CopyrightSymbolToolStripMenuItem
            // 
            this.CopyrightSymbolToolStripMenuItem.Name = "CopyrightSymbolToolStripMenuItem";
            this.CopyrightSymbolToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.CopyrightSymbolToolStripMenuItem.Text = "Copyright symbol";
            this.CopyrightSymbolToolStripMenuItem.Click += new System.EventHandler(this.CopyrightSymbolClickEvent);
            // 
            // TrademarkSymbolToolStripMenuItem
            // 
            this.TrademarkSymbolToolStripMenuItem.Name = "TrademarkSymbolToolStripMenuItem";
            this.TrademarkSymbolToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.TrademarkSymbolToolStripMenuItem.Text = "Trademark symbol";
            this.TrademarkSymbolToolStripMenuItem.Click += new System.EventHandler(this.TrademargSymbolClickEvent);
            // 
            // RegisteredToolStripMenuItem
            // 
            this.RegisteredToolStripMenuItem.Name = "RegisteredToolStripMenuItem";
            this.RegisteredToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.RegisteredToolStripMenuItem.Text = "Registered symbol";
            this.RegisteredToolStripMenuItem.Click += new System.EventHandler(this.RegisteredClickEvent);
            // 
            // BulletSymbolToolStripMenuItem
            // 
            this.BulletSymbolToolStripMenuItem.Name = "BulletSymbolToolStripMenuItem";
            this.BulletSymbolToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.BulletSymbolToolStripMenuItem.Text = "Bullet symbol";
            this.BulletSymbolToolStripMenuItem.Click += new System.EventHandler(this.BulletSymbolClickEvent);
            // 
            // EllipsisToolStripMenuItem
            // 
            this.EllipsisToolStripMenuItem.Name = "EllipsisToolStripMenuItem";
            this.EllipsisToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.EllipsisToolStripMenuItem.Text = "Ellipsis";
            this.EllipsisToolStripMenuItem.Click += new System.EventHandler(this.EllipsisClickEvent);
            // 
            // NumeroSignToolStripMenuItem
            // 
            this.NumeroSignToolStripMenuItem.Name = "NumeroSignToolStripMenuItem";
            this.NumeroSignToolStripMenuItem.Size = new System.Drawing.Size(173, 22);
            this.NumeroSignToolStripMenuItem.Text = "Numero sign";
            this.NumeroSignToolStripMenuItem.Click += new System.EventHandler(this.NumeroSignClickEvent);
            // 
            // ToolStripSeparator2
            // 
            this.ToolStripSeparator2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.ToolStripSeparator2.Name = "ToolStripSeparator2";
            this.ToolStripSeparator2.Size = new System.Drawing.Size(6, 46);
            // 
            // DefaultHeaderToolstripButton
            // 
            this.DefaultHeaderToolstripButton.Image = ((System.Drawing.Image)(Properties.Resources.BlankImages(1)[0]));
            this.DefaultHeaderToolstripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DefaultHeaderToolstripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DefaultHeaderToolstripButton.Name = "DefaultHeaderToolstripButton";
            this.DefaultHeaderToolstripButton.Size = new System.Drawing.Size(49, 43);
            this.DefaultHeaderToolstripButton.Text = "Default";
            this.DefaultHeaderToolstripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.DefaultHeaderToolstripButton.Click += new System.EventHandler(this.DefaultHeaderClickEvent);
            // 
            // HeaderOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.HeaderEditor);
            this.Controls.Add(this.ToolStrip1);
            this.Name = "MonkeyHeaderOptionsPage";
            this.Size = new System.Drawing.Size(373, 252);
            this.Load += new System.EventHandler(this.LoadEvent);
            this.ToolStrip1.ResumeLayout(false);
            this.ToolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
