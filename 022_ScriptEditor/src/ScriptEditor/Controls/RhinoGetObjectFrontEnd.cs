/*
 * Edits a RhinoGetObjectSnippet through a WinForms panel. LoadSnippet copies the snippet's fields
 * into the controls, and each later control change copies them back and raises the snippet's
 * change notification. The filter list maps item captions to object type flags through FilterFlag,
 * so captions and switch cases must agree. TransposeBackEndData detaches the snippet while it sets
 * controls, because those assignments fire the same handlers that write back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syntax.Snippets;

namespace ScriptEditor.Controls
{
    class RhinoGetObjectFrontEnd : BaseSnippetControl
    {

        public RhinoGetObjectFrontEnd()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null until LoadSnippet; while null, TransposeFrontEndData throws on its first access and
        /// the exception is swallowed, so nothing is written.
        /// </summary>
        protected RhinoGetObjectSnippet m_Snippet;

        private System.ComponentModel.IContainer components;
        private CheckBox chkSelectGroups;
        private CheckBox chkSelectMultiple;
        private CheckBox chkSelectResult;
        private CheckBox chkEnablePreselection;
        private TextBox txtPrompt;
        private Label lblPrompt;
        private Label Label4;
        private TextBox txtVariable;
        private TableLayoutPanel TableLayoutPanel1;
        private Label Label2;
        private CheckBox chkAllObjects;
        private ColumnHeader colType;
        private ListView lstFilter;
        private GroupBox grpFilter;

        public override void TransposeBackEndData()
        {
            try
            {
                var snippet = m_Snippet;
                // Setting Checked or Text below fires ChangeEvent and FilterListItemCheckedEvent;
                // with the field cleared those write-backs fail harmlessly instead of storing
                // half-loaded control values into the snippet.
                m_Snippet = null;

                chkAllObjects.Checked = snippet.m_Filter == RhinoGetObjectSnippet.ObjectType.All;
                foreach (ListViewItem itm in lstFilter.Items)
                    itm.Checked = (snippet.m_Filter & FilterFlag(itm.Text)) != 0;
                chkSelectResult.Checked = snippet.m_Select;
                chkSelectMultiple.Checked = snippet.m_AllowMultiple;
                chkSelectGroups.Checked = snippet.m_PickEntireGroups;
                chkEnablePreselection.Checked = snippet.m_AllowPreselect;
                txtPrompt.Text = snippet.m_Prompt;
                txtVariable.Text = snippet.m_ResultVariable;

                // Reattached only after every control holds the snippet's values, so later edits
                // write a consistent state.
                m_Snippet = snippet;
            }
            catch(Exception) { }
        }

        public override void TransposeFrontEndData()
        {
            try
            {
                m_Snippet.m_Select = chkSelectResult.Checked;
                m_Snippet.m_AllowMultiple = chkSelectMultiple.Checked;
                m_Snippet.m_PickEntireGroups = chkSelectGroups.Checked;
                m_Snippet.m_AllowPreselect = chkEnablePreselection.Checked;
                m_Snippet.m_Prompt = txtPrompt.Text;
                m_Snippet.m_ResultVariable = txtVariable.Text;

                // Starts from All; when the filter is enabled each checked item's flag is ORed in,
                // and with no item checked the value stays All.
                m_Snippet.m_Filter = RhinoGetObjectSnippet.ObjectType.All;
                if (!chkAllObjects.Checked)
                {
                    foreach(ListViewItem itm in lstFilter.Items)
                    {
                        RhinoGetObjectSnippet.ObjectType iFlag = FilterFlag(itm.Text);
                        if (itm.Checked)
                            m_Snippet.m_Filter |= iFlag;
                    }
                }

                // Raised once, after all fields are updated.
                m_Snippet.OnSnippetSourceChanged();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The object type of a filter list item; All for a text it does not know.
        /// </summary>
        private static RhinoGetObjectSnippet.ObjectType FilterFlag(string text)
        {
            RhinoGetObjectSnippet.ObjectType iFlag = RhinoGetObjectSnippet.ObjectType.All;
            // Cases must match the ListViewItem captions built in InitializeComponent exactly,
            // e.g. "Cage objects" maps to Cage.
            switch(text)
            {
            case "Points":
                iFlag = RhinoGetObjectSnippet.ObjectType.Point;
                break;
            case "Pointclouds":
                iFlag = RhinoGetObjectSnippet.ObjectType.PointCloud;
                break;
            case "Grips":
                iFlag = RhinoGetObjectSnippet.ObjectType.Grip;
                break;
            case "Curves":
                iFlag = RhinoGetObjectSnippet.ObjectType.Curve;
                break;
            case "Surfaces":
                iFlag = RhinoGetObjectSnippet.ObjectType.Surface;
                break;
            case "Polysurfaces":
                iFlag = RhinoGetObjectSnippet.ObjectType.Polysurface;
                break;
            case "Meshes":
                iFlag = RhinoGetObjectSnippet.ObjectType.Mesh;
                break;
            case "Blocks":
                iFlag = RhinoGetObjectSnippet.ObjectType.Block;
                break;
            case "Morph objects":
                iFlag = RhinoGetObjectSnippet.ObjectType.Morph;
                break;
            case "Cage objects":
                iFlag = RhinoGetObjectSnippet.ObjectType.Cage;
                break;
            case "Annotations":
                iFlag = RhinoGetObjectSnippet.ObjectType.Annotation;
                break;
            case "Text dots":
                iFlag = RhinoGetObjectSnippet.ObjectType.TextDot;
                break;
            case "Hatches":
                iFlag = RhinoGetObjectSnippet.ObjectType.Hatch;
                break;
            case "Lights":
                iFlag = RhinoGetObjectSnippet.ObjectType.Light;
                break;
            case "Phantoms":
                iFlag = RhinoGetObjectSnippet.ObjectType.Phantom;
                break;
            case "Detail views":
                iFlag = RhinoGetObjectSnippet.ObjectType.Detail;
                break;
            case "Clipping planes":
                iFlag = RhinoGetObjectSnippet.ObjectType.ClippingPlane;
                break;
            }
            return iFlag;
        }

        public override void UpdateUI()
        {
            try
            {
                // The list is only editable when "Disable filter" is unchecked, and "Select
                // groups" only when multiple selection is on.
                lstFilter.Enabled = !chkAllObjects.Checked;
                chkSelectGroups.Enabled = chkSelectMultiple.Checked;
                HighlightControl(txtVariable);
            }
            catch(Exception) { }
        }

        public void LoadSnippet(RhinoGetObjectSnippet iSnippet)
        {
            // Fields first, then enable states, since UpdateUI reads the check boxes that
            // TransposeBackEndData sets.
            m_Snippet = iSnippet;
            TransposeBackEndData();
            UpdateUI();
        }

        private void ChangeEvent(object sender, EventArgs e)
        {
            // Enable states are refreshed before the write-back so they reflect the check box that
            // just changed.
            UpdateUI();
            TransposeFrontEndData();
        }

        private void FilterListItemCheckedEvent(object sender, ItemCheckedEventArgs e)
        {
            // A list check only changes the filter flags, so no enable state needs refreshing.
            TransposeFrontEndData();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the panel; every handler is attached after its control's initial value is set,
        /// so construction itself fires no ChangeEvent before a snippet is loaded.
        /// </summary>
        private void InitializeComponent()
        {
            ListViewGroup groupGeometry = new ListViewGroup("Geometry", HorizontalAlignment.Left);
            ListViewGroup groupDrafting = new ListViewGroup("Drafting", HorizontalAlignment.Left);
            ListViewGroup groupDisplay = new ListViewGroup("Display", HorizontalAlignment.Left);
            ListViewItem itemPoints = new ListViewItem("Points");
            ListViewItem itemPointclouds = new ListViewItem("Pointclouds");
            ListViewItem itemGrips = new ListViewItem("Grips");
            ListViewItem itemCurves = new ListViewItem("Curves");
            ListViewItem itemSurfaces = new ListViewItem("Surfaces");
            ListViewItem itemPolysurfaces = new ListViewItem("Polysurfaces");
            ListViewItem itemMeshes = new ListViewItem("Meshes");
            ListViewItem itemCages = new ListViewItem("Cage objects");
            ListViewItem itemMorphs = new ListViewItem("Morph objects");
            ListViewItem itemLights = new ListViewItem("Lights");
            ListViewItem itemClippingPlanes = new ListViewItem("Clipping planes");
            ListViewItem itemDetails = new ListViewItem("Detail views");
            ListViewItem itemPhantoms = new ListViewItem("Phantoms");
            ListViewItem itemTextDots = new ListViewItem("Text dots");
            ListViewItem itemHatches = new ListViewItem("Hatches");
            ListViewItem itemAnnotations = new ListViewItem("Annotations");
            ListViewItem itemBlocks = new ListViewItem("Blocks");
            this.grpFilter = new GroupBox();
            this.lstFilter = new ListView();
            this.colType = new ColumnHeader();
            this.chkAllObjects = new CheckBox();
            this.Label2 = new Label();
            this.TableLayoutPanel1 = new TableLayoutPanel();
            this.txtVariable = new TextBox();
            this.Label4 = new Label();
            this.lblPrompt = new Label();
            this.txtPrompt = new TextBox();
            this.chkEnablePreselection = new CheckBox();
            this.chkSelectResult = new CheckBox();
            this.chkSelectMultiple = new CheckBox();
            this.chkSelectGroups = new CheckBox();
            this.grpFilter.SuspendLayout();
            this.TableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // grpFilter
            //
            this.grpFilter.Controls.Add(this.lstFilter);
            this.grpFilter.Controls.Add(this.chkAllObjects);
            this.grpFilter.Dock = DockStyle.Top;
            this.grpFilter.Location = new Point(0, 115);
            this.grpFilter.Name = "grpFilter";
            this.grpFilter.Padding = new Padding(7);
            this.grpFilter.Size = new Size(383, 255);
            this.grpFilter.TabIndex = 10;
            this.grpFilter.TabStop = false;
            this.grpFilter.Text = "Filter options";
            //
            // lstFilter
            //
            this.lstFilter.Activation = ItemActivation.OneClick;
            this.lstFilter.Alignment = ListViewAlignment.Left;
            this.lstFilter.AutoArrange = false;
            this.lstFilter.CheckBoxes = true;
            this.lstFilter.Columns.AddRange(new ColumnHeader[] { this.colType });
            this.lstFilter.Dock = DockStyle.Fill;
            this.lstFilter.GridLines = true;
            groupGeometry.Header = "Geometry";
            groupGeometry.Name = "Geometry";
            groupDrafting.Header = "Drafting";
            groupDrafting.Name = "Drafting";
            groupDisplay.Header = "Display";
            groupDisplay.Name = "Display";
            this.lstFilter.Groups.AddRange(new ListViewGroup[] { groupGeometry, groupDrafting, groupDisplay });
            this.lstFilter.HeaderStyle = ColumnHeaderStyle.None;
            itemPoints.Group = groupGeometry;
            itemPoints.StateImageIndex = 0;
            itemPointclouds.Group = groupGeometry;
            itemPointclouds.StateImageIndex = 0;
            itemGrips.Group = groupGeometry;
            itemGrips.StateImageIndex = 0;
            itemCurves.Group = groupGeometry;
            itemCurves.StateImageIndex = 0;
            itemSurfaces.Group = groupGeometry;
            itemSurfaces.StateImageIndex = 0;
            itemPolysurfaces.Group = groupGeometry;
            itemPolysurfaces.StateImageIndex = 0;
            itemMeshes.Group = groupGeometry;
            itemMeshes.StateImageIndex = 0;
            itemCages.Group = groupGeometry;
            itemCages.StateImageIndex = 0;
            itemMorphs.Group = groupGeometry;
            itemMorphs.StateImageIndex = 0;
            itemLights.Group = groupDisplay;
            itemLights.StateImageIndex = 0;
            itemClippingPlanes.Group = groupDisplay;
            itemClippingPlanes.StateImageIndex = 0;
            itemDetails.Group = groupDisplay;
            itemDetails.StateImageIndex = 0;
            itemPhantoms.Group = groupDisplay;
            itemPhantoms.StateImageIndex = 0;
            itemTextDots.Group = groupDrafting;
            itemTextDots.StateImageIndex = 0;
            itemHatches.Group = groupDrafting;
            itemHatches.StateImageIndex = 0;
            itemAnnotations.Group = groupDrafting;
            itemAnnotations.StateImageIndex = 0;
            itemBlocks.Group = groupDisplay;
            itemBlocks.StateImageIndex = 0;
            this.lstFilter.Items.AddRange(new ListViewItem[] {
                itemPoints, itemPointclouds, itemGrips, itemCurves, itemSurfaces, itemPolysurfaces,
                itemMeshes, itemCages, itemMorphs, itemLights, itemClippingPlanes, itemDetails,
                itemPhantoms, itemTextDots, itemHatches, itemAnnotations, itemBlocks });
            this.lstFilter.LabelWrap = false;
            this.lstFilter.Location = new Point(7, 45);
            this.lstFilter.Name = "lstFilter";
            this.lstFilter.Size = new Size(369, 203);
            this.lstFilter.TabIndex = 0;
            this.lstFilter.TileSize = new Size(100, 50);
            this.lstFilter.UseCompatibleStateImageBehavior = false;
            this.lstFilter.View = View.Details;
            this.lstFilter.ItemChecked += new ItemCheckedEventHandler(this.FilterListItemCheckedEvent);
            //
            // colType
            //
            this.colType.Text = "Object type";
            this.colType.Width = 200;
            //
            // chkAllObjects
            //
            this.chkAllObjects.Checked = true;
            this.chkAllObjects.CheckState = CheckState.Checked;
            this.chkAllObjects.Dock = DockStyle.Top;
            this.chkAllObjects.Location = new Point(7, 20);
            this.chkAllObjects.Name = "chkAllObjects";
            this.chkAllObjects.Size = new Size(369, 25);
            this.chkAllObjects.TabIndex = 1;
            this.chkAllObjects.Text = "Disable filter";
            this.chkAllObjects.UseVisualStyleBackColor = true;
            this.chkAllObjects.CheckedChanged += new EventHandler(this.ChangeEvent);
            //
            // Label2
            //
            this.Label2.Dock = DockStyle.Top;
            this.Label2.Location = new Point(0, 107);
            this.Label2.Name = "Label2";
            this.Label2.Size = new Size(383, 8);
            this.Label2.TabIndex = 11;
            //
            // TableLayoutPanel1
            //
            this.TableLayoutPanel1.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            this.TableLayoutPanel1.ColumnCount = 2;
            this.TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45.73171f));
            this.TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 54.26829f));
            this.TableLayoutPanel1.Controls.Add(this.txtVariable, 1, 1);
            this.TableLayoutPanel1.Controls.Add(this.Label4, 0, 1);
            this.TableLayoutPanel1.Controls.Add(this.lblPrompt, 0, 0);
            this.TableLayoutPanel1.Controls.Add(this.txtPrompt, 1, 0);
            this.TableLayoutPanel1.Controls.Add(this.chkEnablePreselection, 0, 2);
            this.TableLayoutPanel1.Controls.Add(this.chkSelectResult, 1, 2);
            this.TableLayoutPanel1.Controls.Add(this.chkSelectMultiple, 0, 3);
            this.TableLayoutPanel1.Controls.Add(this.chkSelectGroups, 1, 3);
            this.TableLayoutPanel1.Dock = DockStyle.Top;
            this.TableLayoutPanel1.Location = new Point(0, 0);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 5;
            this.TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            this.TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            this.TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.TableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.TableLayoutPanel1.Size = new Size(383, 107);
            this.TableLayoutPanel1.TabIndex = 12;
            //
            // txtVariable
            //
            this.txtVariable.Dock = DockStyle.Fill;
            this.txtVariable.Location = new Point(178, 32);
            this.txtVariable.Name = "txtVariable";
            this.txtVariable.Size = new Size(201, 22);
            this.txtVariable.TabIndex = 13;
            this.txtVariable.Text = "strObjectID";
            this.txtVariable.TextAlign = HorizontalAlignment.Center;
            this.txtVariable.TextChanged += new EventHandler(this.ChangeEvent);
            //
            // Label4
            //
            this.Label4.Dock = DockStyle.Fill;
            this.Label4.Location = new Point(4, 29);
            this.Label4.Name = "Label4";
            this.Label4.Size = new Size(167, 27);
            this.Label4.TabIndex = 16;
            this.Label4.Text = "Result variable";
            this.Label4.TextAlign = ContentAlignment.MiddleLeft;
            //
            // lblPrompt
            //
            this.lblPrompt.Dock = DockStyle.Fill;
            this.lblPrompt.Location = new Point(4, 1);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new Size(167, 27);
            this.lblPrompt.TabIndex = 15;
            this.lblPrompt.Text = "Prompt";
            this.lblPrompt.TextAlign = ContentAlignment.MiddleLeft;
            //
            // txtPrompt
            //
            this.txtPrompt.Dock = DockStyle.Fill;
            this.txtPrompt.Location = new Point(178, 4);
            this.txtPrompt.Name = "txtPrompt";
            this.txtPrompt.Size = new Size(201, 22);
            this.txtPrompt.TabIndex = 11;
            this.txtPrompt.Text = "Select something";
            this.txtPrompt.TextChanged += new EventHandler(this.ChangeEvent);
            //
            // chkEnablePreselection
            //
            this.chkEnablePreselection.Checked = true;
            this.chkEnablePreselection.CheckState = CheckState.Checked;
            this.chkEnablePreselection.Dock = DockStyle.Fill;
            this.chkEnablePreselection.Location = new Point(4, 60);
            this.chkEnablePreselection.Name = "chkEnablePreselection";
            this.chkEnablePreselection.Size = new Size(167, 19);
            this.chkEnablePreselection.TabIndex = 0;
            this.chkEnablePreselection.Text = "Enable preselection";
            this.chkEnablePreselection.UseVisualStyleBackColor = true;
            this.chkEnablePreselection.CheckedChanged += new EventHandler(this.ChangeEvent);
            //
            // chkSelectResult
            //
            this.chkSelectResult.Checked = true;
            this.chkSelectResult.CheckState = CheckState.Checked;
            this.chkSelectResult.Dock = DockStyle.Fill;
            this.chkSelectResult.Location = new Point(178, 60);
            this.chkSelectResult.Name = "chkSelectResult";
            this.chkSelectResult.Size = new Size(201, 19);
            this.chkSelectResult.TabIndex = 1;
            this.chkSelectResult.Text = "Select result";
            this.chkSelectResult.UseVisualStyleBackColor = true;
            this.chkSelectResult.CheckedChanged += new EventHandler(this.ChangeEvent);
            //
            // chkSelectMultiple
            //
            this.chkSelectMultiple.Dock = DockStyle.Fill;
            this.chkSelectMultiple.Location = new Point(4, 86);
            this.chkSelectMultiple.Name = "chkSelectMultiple";
            this.chkSelectMultiple.Size = new Size(167, 19);
            this.chkSelectMultiple.TabIndex = 17;
            this.chkSelectMultiple.Text = "Select multiple objects";
            this.chkSelectMultiple.UseVisualStyleBackColor = true;
            this.chkSelectMultiple.CheckedChanged += new EventHandler(this.ChangeEvent);
            //
            // chkSelectGroups
            //
            this.chkSelectGroups.AutoSize = true;
            this.chkSelectGroups.Checked = true;
            this.chkSelectGroups.CheckState = CheckState.Checked;
            this.chkSelectGroups.Dock = DockStyle.Fill;
            this.chkSelectGroups.Location = new Point(178, 86);
            this.chkSelectGroups.Name = "chkSelectGroups";
            this.chkSelectGroups.Size = new Size(201, 19);
            this.chkSelectGroups.TabIndex = 18;
            this.chkSelectGroups.Text = "Select groups";
            this.chkSelectGroups.UseVisualStyleBackColor = true;
            this.chkSelectGroups.CheckedChanged += new EventHandler(this.ChangeEvent);
            //
            // RhinoGetObjectFrontEnd
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.grpFilter);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.TableLayoutPanel1);
            this.Name = "RhinoGetObjectFrontEnd";
            this.Size = new Size(383, 372);
            this.grpFilter.ResumeLayout(false);
            this.TableLayoutPanel1.ResumeLayout(false);
            this.TableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
