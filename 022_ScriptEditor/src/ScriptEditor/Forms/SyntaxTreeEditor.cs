/*
 * A Windows Forms editor for a syntax tree made of categories that hold members, kept in m_Tree
 * and saved to or loaded from *.syntaxml files through SyntaxTree.Write and Read, with an XMLLog
 * the user may view afterwards. The TreeView is only a view: each structural change edits the
 * model lists first, then RebuildTree repopulates the view from the model and marks the tree
 * unsaved. Selecting a node hands its item to the PropertyGrid for editing. Before a new tree, an
 * opened file or a user close replaces the current tree, a save prompt runs if the tree is unsaved
 * and has at least one category. Other tabs show generated source and a compile result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ScriptEditor.Forms
{
    class SyntaxTreeEditor : Form
    {
        // fields
        private Syntax.SyntaxTree m_Tree;
        /// <summary>
        /// Starts true so an empty editor never prompts; RebuildTree and property edits clear it,
        /// and UI_SaveTree sets it again after writing.
        /// </summary>
        private bool m_Saved = true;

        // designer fields
        private IContainer components;
        private TreeView tvwTree;
        private GroupBox grpItemEditor;
        private PropertyGrid gridProperties;
        private ToolStrip tlbNavigation;
        private ToolStripButton btnNewCategory;
        private ToolStripButton btnDeleteItem;
        private ToolStripButton btnMoveUp;
        private ToolStripButton btnMoveDown;
        private ToolStripSeparator ToolStripSeparator5;
        private ToolStripSeparator ToolStripSeparator6;
        private Label lblPath;
        private ToolStripButton btnAttemptCompile;
        private TabControl tabFields;
        private TabPage tabTree;
        private TabPage tabSource;
        private Splitter Splitter1;
        private ToolStripSeparator ToolStripSeparator7;
        private TabPage tabBuildLog;
        private TextBox txtTreeSource;
        private TextBox txtCompileLog;
        private ToolStripButton btnNewTree;
        private ToolStripButton btnOpen;
        private ToolStripButton btnSave;
        private ToolStripButton btnSaveAs;
        private ToolStripButton btnNewMember;
        private ImageList imgSyntaxTree;
        private ToolStripButton SortButton;

        // constructors
        public SyntaxTreeEditor()
        {
            // m_Tree stays null here until the user creates, opens or adds to a tree, so every
            // handler checks it first.
            InitializeComponent();
        }

        // housekeeping
        private void UI_CreateNewTree()
        {
            // Prompt only when something would be lost; a Cancel, or a failed save after Yes,
            // leaves the current tree in place.
            if (IsCurrentTreeVulnerable)
            {
                if (!UI_SaveChangesPrompt())
                    return;
            }
            // The tree gets a Name but no Path, so the first save goes through the Save As dialog.
            m_Tree = new Syntax.SyntaxTree();
            m_Tree.Name = "untitled";

            // Clearing first keeps nodes of the previous tree out of the view, because
            // AppendToTree adds to whatever nodes are already there.
            tvwTree.Nodes.Clear();
            m_Tree.AppendToTree(tvwTree);
            tvwTree.ExpandAll();

            FixPathLabel();
        }
        /// <summary>
        /// Returns true only if the tree was written, which lets the save prompt tell a finished
        /// save from a cancelled dialog.
        /// </summary>
        private bool UI_SaveTree()
        {
            // early bail outs
            if (m_Tree == null)
                return false;
            // A null path is normalised to empty so the length test below applies to both.
            if (m_Tree.Path == null)
                m_Tree.Path = "";
            if (m_Tree.Path.Length == 0)
                return UI_SaveTreeAs();
            // A path whose folder no longer exists falls back to Save As instead of trying to
            // write there.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(m_Tree.Path)))
                return UI_SaveTreeAs();

            Syntax.XMLLog log = new Syntax.XMLLog();
            Syntax.SyntaxTree.Write(m_Tree.Path, m_Tree, log);

            FixPathLabel();
            UI_OfferLog(log, "saving");

            // The tree is marked saved once Write returns and the log prompt closes, whatever the
            // log holds.
            m_Saved = true;
            return true;
        }
        /// <summary>
        /// Offers the current path as the default file name, then stores the chosen path and reuses
        /// UI_SaveTree for the write; that call now sees a non-empty path, so it writes rather than
        /// looping back, unless the chosen folder is missing.
        /// </summary>
        private bool UI_SaveTreeAs()
        {
            if (m_Tree == null)
                return false;
            if (m_Tree.Path == null)
                m_Tree.Path = "";

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "Save Script Syntax Tree definition";
            dlg.Filter = "Script Syntax Tree Definition (*.syntaxml)|*.syntaxml";
            dlg.FileName = m_Tree.Path;
            // Cancelling returns false, which makes UI_SaveChangesPrompt abort the pending new,
            // open or close.
            if (dlg.ShowDialog() != DialogResult.OK)
                return false;

            m_Tree.Path = dlg.FileName;
            return UI_SaveTree();
        }
        private void UI_OpenNewTree()
        {
            if (IsCurrentTreeVulnerable)
            {
                if (!UI_SaveChangesPrompt())
                    return;
            }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Open Script Syntax Tree definition";
            dlg.Filter = "Script Syntax Tree Definition (*.syntaxml)|*.syntaxml";
            if (dlg.ShowDialog() != DialogResult.OK)
                return;

            Syntax.XMLLog log = new Syntax.XMLLog();
            Syntax.SyntaxTree newTree = Syntax.SyntaxTree.Read(dlg.FileName, log);
            // The log is offered before the null check, so the user can read why a load failed.
            UI_OfferLog(log, "loading");

            // A failed read leaves the current tree and view untouched.
            if (newTree == null)
                return;

            m_Tree = newTree;
            tvwTree.Nodes.Clear();
            m_Tree.AppendToTree(tvwTree);
            tvwTree.ExpandAll();

            FixPathLabel();
        }
        /// <summary>
        /// Used by the closing handler; false cancels the close.
        /// </summary>
        private bool UI_IsOKToCloseEditor()
        {
            if (IsCurrentTreeVulnerable)
            {
                if (!UI_SaveChangesPrompt())
                    return false;
            }
            return true;
        }
        private void UI_OfferLog(Syntax.XMLLog iLog, string description)
        {
            // An empty log produces no message box at all.
            if (iLog.Count <= 0)
                return;
            // Example: a log with 5 entries, 3 messages, 2 warnings and no errors shows those four
            // counts and asks Yes/No; anything but Yes skips the viewer.
            if (MessageBox.Show(string.Format("The {0} log contains {1} entries:\n", description, iLog.Count) +
                string.Format(" {0} messages\n", iLog.MessageCount) +
                string.Format(" {0} warnings\n", iLog.WarningCount) +
                string.Format(" {0} errors\n\n", iLog.ErrorCount) +
                "Would you like to view the log?",
                "Script Syntax Tree Editor",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            SyntaxLogViewer viewer = new SyntaxLogViewer();
            viewer.LoadLog(iLog);
            viewer.ShowDialog();
        }
        /// <summary>
        /// True only when a tree exists, has unsaved changes and holds at least one category; an
        /// unsaved tree with no categories is dropped without asking.
        /// </summary>
        private bool IsCurrentTreeVulnerable
        {
            get
            {
                if (m_Tree == null)
                    return false;
                if (m_Saved)
                    return false;
                if (m_Tree.Categories.Count == 0)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Yes saves and returns the save result, No returns true to go on without saving, and
        /// Cancel or closing the box returns false.
        /// </summary>
        private bool UI_SaveChangesPrompt()
        {
            DialogResult res = MessageBox.Show(
                string.Format("Save changes to Syntax Tree \"{0}\"?", m_Tree.Name),
                "Save?",
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question);

            if (res == DialogResult.Yes)
                return UI_SaveTree();
            if (res == DialogResult.No)
                return true;
            return false;
        }
        /// <summary>
        /// Shows the tree path in angle brackets; a tree with no path yet shows "&lt;&gt;". m_Tree
        /// must not be null here.
        /// </summary>
        private void FixPathLabel()
        {
            lblPath.Text = string.Format("<{0}>", m_Tree.Path);
        }
        /// <summary>
        /// Rebuilds the whole view from the model and tries to keep the scroll position by
        /// remembering the model object behind the top visible node.
        /// </summary>
        private void RebuildTree()
        {
            TreeNode topNode = tvwTree.TopNode;
            // The object in the old node's Tag is kept because the node itself is discarded by
            // Clear below.
            object topTag = topNode == null ? null : topNode.Tag;

            // BeginUpdate and EndUpdate hold repainting until the rebuild and scroll restore are
            // done.
            tvwTree.BeginUpdate();
            tvwTree.Nodes.Clear();
            m_Tree.AppendToTree(tvwTree);

            if (topTag != null)
            {
                // Only items implementing IActiveTreeItem can report their new TreeNode, so others
                // leave the view at its default scroll position.
                Syntax.IActiveTreeItem itm = topTag as Syntax.IActiveTreeItem;
                if (itm != null)
                    tvwTree.TopNode = itm.TreeNode;
            }

            tvwTree.EndUpdate();
            // Every structural change passes through here, so this is where the tree becomes
            // unsaved.
            m_Saved = false;
        }
        private void AddCategory()
        {
            // Adding to an empty editor creates a tree on the spot, named differently from the one
            // made by the New button.
            if (m_Tree == null)
            {
                m_Tree = new Syntax.SyntaxTree();
                m_Tree.Name = "NewSyntaxTree";
            }

            Syntax.SyntaxCategory category = new Syntax.SyntaxCategory(m_Tree);
            category.Name = "NewCategory";
            m_Tree.Categories.Add(category);

            RebuildTree();
            // The new category is selected only if it got a tree node during the rebuild.
            if (category.IsTreeNodeAvailable)
                tvwTree.SelectedNode = category.TreeNode;
        }
        private void AddMember()
        {
            if (m_Tree == null)
            {
                m_Tree = new Syntax.SyntaxTree();
                m_Tree.Name = "NewSyntaxTree";
            }

            // if there are no categories, create one first
            Syntax.SyntaxCategory category;
            // A member needs a parent category; the new one is selected so FindActiveCategory
            // below picks it.
            if (m_Tree.Categories.Count == 0)
            {
                category = new Syntax.SyntaxCategory(m_Tree);
                category.Name = "NewCategory";
                m_Tree.Categories.Add(category);

                RebuildTree();
                tvwTree.SelectedNode = category.TreeNode;
            }

            // add member to correct category
            category = FindActiveCategory();
            if (category == null)
                return;

            Syntax.SyntaxMember member = new Syntax.SyntaxMember(category);
            member.Name = "_unnamed_";
            category.Members.Add(member);

            RebuildTree();
            // Selecting the new member also loads it into the property grid through the
            // AfterSelect handler.
            tvwTree.SelectedNode = member.TreeNode;
        }
        /// <summary>
        /// Returns the category of the selected node, walking up through parents until a node
        /// tagged with a SyntaxCategory is found. With nothing selected, or no category among the
        /// ancestors, the last category is returned and selected. Example: with a member under
        /// category B selected, its parent node carries B, so B is returned.
        /// </summary>
        private Syntax.SyntaxCategory FindActiveCategory()
        {
            // Returns null only when there is no tree or it has no categories.
            if (m_Tree == null || m_Tree.Categories.Count == 0)
                return null;

            TreeNode itm = tvwTree.SelectedNode;
            if (itm == null)
            {
                Syntax.SyntaxCategory category = m_Tree.Categories[m_Tree.Categories.Count - 1];
                tvwTree.SelectedNode = category.TreeNode;
                return category;
            }

            while (true)
            {
                if (itm.Tag is Syntax.SyntaxCategory)
                    return (Syntax.SyntaxCategory)itm.Tag;

                itm = itm.Parent;
                if (itm == null)
                {
                    Syntax.SyntaxCategory category = m_Tree.Categories[m_Tree.Categories.Count - 1];
                    tvwTree.SelectedNode = category.TreeNode;
                    return category;
                }
            }
        }

        // event handling
        private void FormClosingEvent(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user is checked; other close reasons skip the save
            // prompt.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (!UI_IsOKToCloseEditor())
                    e.Cancel = true;
            }
        }
        private void NewTreeButtonClickEvent(object sender, EventArgs e)
        {
            UI_CreateNewTree();
        }
        private void OpenButtonClickEvent(object sender, EventArgs e)
        {
            UI_OpenNewTree();
        }
        private void SaveButtonClickEvent(object sender, EventArgs e)
        {
            UI_SaveTree();
        }
        /// <summary>
        /// Save As acts on whichever tab is shown; the cases match the tab captions set in
        /// InitializeComponent, so renaming a tab there stops its case from matching.
        /// </summary>
        private void SaveAsButtonClickEvent(object sender, EventArgs e)
        {
            if (tabFields.SelectedTab == null)
            {
                // With no tab selected this falls back to a plain save of the tree.
                UI_SaveTree();
                return;
            }

            switch (tabFields.SelectedTab.Text)
            {
                case "Syntax Tree":
                    UI_SaveTreeAs();
                    break;

                case "Source":
                    // The default file name is built from the tree name, e.g. a tree named "Core"
                    // suggests "Core_Source.vb".
                    SaveFileDialog srcDlg = new SaveFileDialog();
                    srcDlg.Title = "Script Syntax Editor";
                    srcDlg.FileName = string.Format("{0}_Source.vb", m_Tree == null ? "untitled" : m_Tree.Name);
                    srcDlg.Filter = "VB.NET Source Files (*.vb)|*.vb";
                    if (srcDlg.ShowDialog() != DialogResult.OK)
                        return;

                    System.IO.StreamWriter srcSw = new System.IO.StreamWriter(srcDlg.FileName);
                    // Writes the text currently in the Source tab, which was generated when that
                    // tab was last selected.
                    srcSw.Write(txtTreeSource.Text);
                    srcSw.Close();
                    break;

                case "Build Log":
                    SaveFileDialog logDlg = new SaveFileDialog();
                    logDlg.Title = "Script Syntax Editor";
                    logDlg.FileName = string.Format("{0}_BuildLog.txt", m_Tree == null ? "untitled" : m_Tree.Name);
                    logDlg.Filter = "Text Files (*.txt)|*.txt";
                    if (logDlg.ShowDialog() != DialogResult.OK)
                        return;

                    System.IO.StreamWriter logSw = new System.IO.StreamWriter(logDlg.FileName);
                    // Writes whatever text the build log box holds at this moment.
                    logSw.Write(txtCompileLog.Text);
                    logSw.Close();
                    break;
            }
        }

        private void NewCategoryButtonClickEvent(object sender, EventArgs e)
        {
            AddCategory();
        }
        private void NewMemberClickEvent(object sender, EventArgs e)
        {
            AddMember();
        }
        /// <summary>
        /// Deletes the selected category or member after a confirmation; only Yes deletes, and No
        /// and Cancel both do nothing.
        /// </summary>
        private void DeleteItemClickEvent(object sender, EventArgs e)
        {
            TreeNode node = tvwTree.SelectedNode;
            if (node == null || node.Tag == null)
                return;

            if (node.Tag is Syntax.SyntaxCategory)
            {
                if (MessageBox.Show(
                    "Are you sure you want to delete\nthe entire category?",
                    "Script Syntax Tree Editor",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Removing a category removes its members with it, since they live in its
                    // Members list.
                    m_Tree.Categories.Remove((Syntax.SyntaxCategory)node.Tag);
                    RebuildTree();
                    // Selection is cleared because the deleted item's node no longer exists after
                    // the rebuild.
                    tvwTree.SelectedNode = null;
                }
            }
            else if (node.Tag is Syntax.SyntaxMember)
            {
                if (MessageBox.Show(
                    "Are you sure you want to delete\nthis procedure definition?",
                    "Script Syntax Tree Editor",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The member is removed from every category, so the parent does not need to be
                    // found first.
                    foreach (Syntax.SyntaxCategory category in m_Tree.Categories)
                        category.Members.Remove((Syntax.SyntaxMember)node.Tag);

                    RebuildTree();
                    tvwTree.SelectedNode = null;
                }
            }
        }
        /// <summary>
        /// Moves the selected item one place up by removing it and reinserting it at the index
        /// before; example: index 2 becomes 1, and index 0 is reinserted at 0, so the first item
        /// stays first.
        /// </summary>
        private void MoveUpButtonClickEvent(object sender, EventArgs e)
        {
            TreeNode node = tvwTree.SelectedNode;
            if (node == null || node.Tag == null)
                return;

            if (node.Tag is Syntax.SyntaxCategory)
            {
                Syntax.SyntaxCategory category = (Syntax.SyntaxCategory)node.Tag;
                int idx = m_Tree.Categories.IndexOf(category);
                if (idx < 0)
                    return;

                m_Tree.Categories.Remove(category);
                m_Tree.Categories.Insert(Math.Max(idx - 1, 0), category);
                RebuildTree();
                tvwTree.SelectedNode = category.TreeNode;
            }
            else if (node.Tag is Syntax.SyntaxMember)
            {
                Syntax.SyntaxMember member = (Syntax.SyntaxMember)node.Tag;
                // Only the first category holding the member is changed, and the method returns
                // right after.
                foreach (Syntax.SyntaxCategory category in m_Tree.Categories)
                {
                    if (!category.Members.Contains(member))
                        continue;

                    int idx = category.Members.IndexOf(member);
                    if (idx < 0)
                        return;

                    category.Members.Remove(member);
                    category.Members.Insert(Math.Max(idx - 1, 0), member);
                    RebuildTree();
                    tvwTree.SelectedNode = member.TreeNode;
                    return;
                }
            }
        }
        /// <summary>
        /// Moves the selected item one place down by removing it and reinserting it one index
        /// later, capped at the shortened list length. Example with three categories: index 1 is
        /// removed, Count becomes 2, and it goes back at Min(2, 2) = 2, the end; index 2 goes back
        /// at Min(3, 2) = 2 and stays last.
        /// </summary>
        private void MoveDownButtonClickEvent(object sender, EventArgs e)
        {
            TreeNode node = tvwTree.SelectedNode;
            if (node == null || node.Tag == null)
                return;

            if (node.Tag is Syntax.SyntaxCategory)
            {
                Syntax.SyntaxCategory category = (Syntax.SyntaxCategory)node.Tag;
                int idx = m_Tree.Categories.IndexOf(category);
                if (idx < 0)
                    return;

                m_Tree.Categories.Remove(category);
                m_Tree.Categories.Insert(Math.Min(idx + 1, m_Tree.Categories.Count), category);
                RebuildTree();
                tvwTree.SelectedNode = category.TreeNode;
            }
            else if (node.Tag is Syntax.SyntaxMember)
            {
                Syntax.SyntaxMember member = (Syntax.SyntaxMember)node.Tag;
                foreach (Syntax.SyntaxCategory category in m_Tree.Categories)
                {
                    if (!category.Members.Contains(member))
                        continue;

                    int idx = category.Members.IndexOf(member);
                    if (idx < 0)
                        return;

                    category.Members.Remove(member);
                    // The same cap applies within the member's category, so the last member stays
                    // last.
                    category.Members.Insert(Math.Min(idx + 1, category.Members.Count), member);
                    RebuildTree();
                    tvwTree.SelectedNode = member.TreeNode;
                    return;
                }
            }
        }
        /// <summary>
        /// Sorts the content of the category found the same way as for new members, so with nothing
        /// selected the last category is sorted.
        /// </summary>
        private void SortButton_Click(object sender, EventArgs e)
        {
            Syntax.SyntaxCategory category = FindActiveCategory();
            if (category == null)
                return;

            category.SortContent();
            RebuildTree();
        }

        private void AttemptCompileButtonClickEvent(object sender, EventArgs e)
        {
            // With no tree loaded, the Source tab is shown instead, and its handler displays the
            // no-tree text.
            if (m_Tree == null)
            {
                tabFields.SelectedTab = tabSource;
                return;
            }

            // The result only chooses the first line written to the build log box; that text
            // replaces the box's previous content.
            if (Syntax.CustomSyntaxCompiler.CompileSyntaxTree(m_Tree, true, ""))
                txtCompileLog.Text = "Source successfully compiled:\n";
            else
                txtCompileLog.Text = "Source could not be compiled:\n";

            // Changing the tab here raises SelectedIndexChanged, which updates the toolbar buttons
            // for the Build Log tab.
            tabFields.SelectedTab = tabBuildLog;
        }
        private void TabFieldsSelectedIndexChangedEvent(object sender, EventArgs e)
        {
            // Tree-editing buttons are enabled only on the Syntax Tree tab; on Source and Build
            // Log only compile and Save As stay on, and Save As then saves that tab's text.
            switch (tabFields.SelectedTab.Text)
            {
                case "Syntax Tree":
                    btnAttemptCompile.Enabled = true;
                    btnDeleteItem.Enabled = true;
                    btnMoveDown.Enabled = true;
                    btnMoveUp.Enabled = true;
                    btnNewCategory.Enabled = true;
                    btnNewTree.Enabled = true;
                    btnOpen.Enabled = true;
                    btnSave.Enabled = true;

                    btnSaveAs.Enabled = true;
                    break;

                case "Source":
                case "Build Log":
                    btnAttemptCompile.Enabled = true;
                    btnDeleteItem.Enabled = false;
                    btnMoveDown.Enabled = false;
                    btnMoveUp.Enabled = false;
                    btnNewCategory.Enabled = false;
                    btnNewTree.Enabled = false;
                    btnOpen.Enabled = false;
                    btnSave.Enabled = false;

                    btnSaveAs.Enabled = true;
                    break;
            }

            // The source text is regenerated from the model each time the Source tab is entered,
            // so it always reflects the latest edits.
            if (tabFields.SelectedTab == tabSource)
                txtTreeSource.Text = m_Tree == null ? "<source cannot be displayed, no tree loaded>" : m_Tree.DotNETSource();
        }

        /// <summary>
        /// After a property edit the item refreshes its own tree node, so the view updates without
        /// a full rebuild, and the tree becomes unsaved.
        /// </summary>
        private void GridPropertiesPropertyValueChangedEvent(object s, PropertyValueChangedEventArgs e)
        {
            if (gridProperties.SelectedObject is Syntax.IActiveTreeItem)
            {
                Syntax.IActiveTreeItem itm = (Syntax.IActiveTreeItem)gridProperties.SelectedObject;
                itm.UpdateTreeNode();

                m_Saved = false;
            }
        }
        private void TreeViewBeforeLabelEditEvent(object sender, NodeLabelEditEventArgs e)
        {
            // Every label edit is cancelled before it starts, so the tree view never allows
            // in-place renaming and names are changed through the property grid.
            e.CancelEdit = true;
        }
        private void TreeViewAfterLabelEditEvent(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node.Tag == null)
                return;

            // An empty or null label is refused, so an item never gets an empty name this way.
            if (string.IsNullOrEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }

            Syntax.IActiveTreeItem iat = e.Node.Tag as Syntax.IActiveTreeItem;
            if (iat != null)
                iat.Name = e.Label;
        }
        /// <summary>
        /// The grid is cleared first, so a node whose Tag does not implement IXMLCapableData leaves
        /// it empty instead of showing the previous item.
        /// </summary>
        private void TreeViewAfterSelectEvent(object sender, TreeViewEventArgs e)
        {
            gridProperties.SelectedObject = null;

            Syntax.IXMLCapableData iData = e.Node.Tag as Syntax.IXMLCapableData;
            if (iData == null)
                return;

            // The item puts itself into the grid, which decides which object the grid edits.
            iData.RegisterWithPropertyGrid(gridProperties);
        }

        // designer
        protected override void Dispose(bool disposing)
        {
            // Releases the designer-created components, including the image list, along with the
            // form.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls and wires all event handlers. The image list's index order (0 null
        /// item, 1 and 2 category states, 3 member) is what node image indices refer to, and the
        /// tab captions "Syntax Tree", "Source" and "Build Log" are the strings the tab and Save As
        /// handlers switch on.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SyntaxTreeEditor));
            tvwTree = new TreeView();
            imgSyntaxTree = new ImageList(components);
            grpItemEditor = new GroupBox();
            gridProperties = new PropertyGrid();
            tlbNavigation = new ToolStrip();
            btnNewTree = new ToolStripButton();
            btnOpen = new ToolStripButton();
            btnSave = new ToolStripButton();
            btnSaveAs = new ToolStripButton();
            ToolStripSeparator7 = new ToolStripSeparator();
            btnNewCategory = new ToolStripButton();
            btnNewMember = new ToolStripButton();
            btnDeleteItem = new ToolStripButton();
            ToolStripSeparator5 = new ToolStripSeparator();
            btnMoveUp = new ToolStripButton();
            btnMoveDown = new ToolStripButton();
            ToolStripSeparator6 = new ToolStripSeparator();
            btnAttemptCompile = new ToolStripButton();
            lblPath = new Label();
            tabFields = new TabControl();
            tabTree = new TabPage();
            Splitter1 = new Splitter();
            tabSource = new TabPage();
            txtTreeSource = new TextBox();
            tabBuildLog = new TabPage();
            txtCompileLog = new TextBox();
            SortButton = new ToolStripButton();
            grpItemEditor.SuspendLayout();
            tlbNavigation.SuspendLayout();
            tabFields.SuspendLayout();
            tabTree.SuspendLayout();
            tabSource.SuspendLayout();
            tabBuildLog.SuspendLayout();
            SuspendLayout();

            // tvwTree
            tvwTree.Dock = DockStyle.Fill;
            tvwTree.ImageIndex = 0;
            tvwTree.ImageList = imgSyntaxTree;
            tvwTree.LabelEdit = true;
            tvwTree.Location = new Point(0, 5);
            tvwTree.Name = "tvwTree";
            tvwTree.SelectedImageIndex = 0;
            tvwTree.Size = new Size(790, 295);
            tvwTree.TabIndex = 1;
            tvwTree.AfterLabelEdit += TreeViewAfterLabelEditEvent;
            tvwTree.AfterSelect += TreeViewAfterSelectEvent;
            tvwTree.BeforeLabelEdit += TreeViewBeforeLabelEditEvent;

            // imgSyntaxTree
            imgSyntaxTree.ImageStream = (ImageListStreamer)resources.GetObject("imgSyntaxTree.ImageStream");
            imgSyntaxTree.TransparentColor = Color.Transparent;
            imgSyntaxTree.Images.SetKeyName(0, "NullItem.png");
            imgSyntaxTree.Images.SetKeyName(1, "ClosedCategory.png");
            imgSyntaxTree.Images.SetKeyName(2, "OpenCategory.png");
            imgSyntaxTree.Images.SetKeyName(3, "Member_32bit.png");

            // grpItemEditor
            grpItemEditor.Controls.Add(gridProperties);
            grpItemEditor.Dock = DockStyle.Bottom;
            grpItemEditor.Location = new Point(0, 306);
            grpItemEditor.Name = "grpItemEditor";
            grpItemEditor.Size = new Size(790, 206);
            grpItemEditor.TabIndex = 0;
            grpItemEditor.TabStop = false;

            // gridProperties
            gridProperties.BackColor = SystemColors.Window;
            gridProperties.Dock = DockStyle.Fill;
            gridProperties.HelpVisible = false;
            gridProperties.Location = new Point(3, 16);
            gridProperties.Name = "gridProperties";
            gridProperties.Size = new Size(784, 187);
            gridProperties.TabIndex = 0;
            gridProperties.ToolbarVisible = false;
            gridProperties.PropertyValueChanged += GridPropertiesPropertyValueChangedEvent;

            // tlbNavigation
            tlbNavigation.GripStyle = ToolStripGripStyle.Hidden;
            tlbNavigation.Items.AddRange(new ToolStripItem[] {
                btnNewTree, btnOpen, btnSave, btnSaveAs, ToolStripSeparator7,
                btnNewCategory, btnNewMember, btnDeleteItem, ToolStripSeparator5,
                btnMoveUp, btnMoveDown, SortButton, ToolStripSeparator6, btnAttemptCompile });
            tlbNavigation.Location = new Point(0, 0);
            tlbNavigation.Name = "tlbNavigation";
            tlbNavigation.RenderMode = ToolStripRenderMode.System;
            tlbNavigation.Size = new Size(798, 25);
            tlbNavigation.TabIndex = 4;
            tlbNavigation.Text = "ToolStrip1";

            // btnNewTree
            btnNewTree.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnNewTree.Image = (Image)resources.GetObject("btnNewTree.Image");
            btnNewTree.ImageTransparentColor = Color.Magenta;
            btnNewTree.Name = "btnNewTree";
            btnNewTree.Size = new Size(23, 22);
            btnNewTree.Text = "New";
            btnNewTree.ToolTipText = "New Syntax Tree";
            btnNewTree.Click += NewTreeButtonClickEvent;

            // btnOpen
            btnOpen.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnOpen.Image = (Image)resources.GetObject("btnOpen.Image");
            btnOpen.ImageTransparentColor = Color.Magenta;
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new Size(23, 22);
            btnOpen.Text = "Open...";
            btnOpen.ToolTipText = "Open Syntax Tree...";
            btnOpen.Click += OpenButtonClickEvent;

            // btnSave
            btnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnSave.Image = (Image)resources.GetObject("btnSave.Image");
            btnSave.ImageTransparentColor = Color.Magenta;
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(23, 22);
            btnSave.Text = "Save";
            btnSave.ToolTipText = "Save Syntax Tree";
            btnSave.Click += SaveButtonClickEvent;

            // btnSaveAs
            btnSaveAs.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnSaveAs.Image = (Image)resources.GetObject("btnSaveAs.Image");
            btnSaveAs.ImageTransparentColor = Color.Magenta;
            btnSaveAs.Name = "btnSaveAs";
            btnSaveAs.Size = new Size(23, 22);
            btnSaveAs.Text = "Save As...";
            btnSaveAs.ToolTipText = "Save Content As...";
            btnSaveAs.Click += SaveAsButtonClickEvent;

            // ToolStripSeparator7
            ToolStripSeparator7.Name = "ToolStripSeparator7";
            ToolStripSeparator7.Size = new Size(6, 25);

            // btnNewCategory
            btnNewCategory.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnNewCategory.Image = (Image)resources.GetObject("btnNewCategory.Image");
            btnNewCategory.ImageTransparentColor = Color.Magenta;
            btnNewCategory.Name = "btnNewCategory";
            btnNewCategory.Size = new Size(23, 22);
            btnNewCategory.Text = "ToolStripButton1";
            btnNewCategory.ToolTipText = "Create a new category";
            btnNewCategory.Click += NewCategoryButtonClickEvent;

            // btnNewMember
            btnNewMember.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnNewMember.Image = (Image)resources.GetObject("btnNewMember.Image");
            btnNewMember.ImageTransparentColor = Color.Magenta;
            btnNewMember.Name = "btnNewMember";
            btnNewMember.Size = new Size(23, 22);
            btnNewMember.Text = "ToolStripButton1";
            btnNewMember.ToolTipText = "Create a new member";
            btnNewMember.Click += NewMemberClickEvent;

            // btnDeleteItem
            btnDeleteItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnDeleteItem.Image = (Image)resources.GetObject("btnDeleteItem.Image");
            btnDeleteItem.ImageTransparentColor = Color.Magenta;
            btnDeleteItem.Name = "btnDeleteItem";
            btnDeleteItem.Size = new Size(23, 22);
            btnDeleteItem.Text = "ToolStripButton2";
            btnDeleteItem.ToolTipText = "Delete selected item";
            btnDeleteItem.Click += DeleteItemClickEvent;

            // ToolStripSeparator5
            ToolStripSeparator5.Name = "ToolStripSeparator5";
            ToolStripSeparator5.Size = new Size(6, 25);

            // btnMoveUp
            btnMoveUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnMoveUp.Image = (Image)resources.GetObject("btnMoveUp.Image");
            btnMoveUp.ImageTransparentColor = Color.Magenta;
            btnMoveUp.Name = "btnMoveUp";
            btnMoveUp.Size = new Size(23, 22);
            btnMoveUp.Text = "ToolStripButton3";
            btnMoveUp.ToolTipText = "Move item up";
            btnMoveUp.Click += MoveUpButtonClickEvent;

            // btnMoveDown
            btnMoveDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnMoveDown.Image = (Image)resources.GetObject("btnMoveDown.Image");
            btnMoveDown.ImageTransparentColor = Color.Magenta;
            btnMoveDown.Name = "btnMoveDown";
            btnMoveDown.Size = new Size(23, 22);
            btnMoveDown.Text = "ToolStripButton4";
            btnMoveDown.ToolTipText = "Move item down";
            btnMoveDown.Click += MoveDownButtonClickEvent;

            // ToolStripSeparator6
            ToolStripSeparator6.Name = "ToolStripSeparator6";
            ToolStripSeparator6.Size = new Size(6, 25);

            // btnAttemptCompile
            btnAttemptCompile.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnAttemptCompile.Image = (Image)resources.GetObject("btnAttemptCompile.Image");
            btnAttemptCompile.ImageTransparentColor = Color.Magenta;
            btnAttemptCompile.Name = "btnAttemptCompile";
            btnAttemptCompile.Size = new Size(23, 22);
            btnAttemptCompile.Text = "ToolStripButton1";
            btnAttemptCompile.ToolTipText = "Attempt Compile";
            btnAttemptCompile.Click += AttemptCompileButtonClickEvent;

            // lblPath
            lblPath.Dock = DockStyle.Top;
            lblPath.ForeColor = SystemColors.ControlDark;
            lblPath.Location = new Point(0, 25);
            lblPath.Name = "lblPath";
            lblPath.Size = new Size(798, 30);
            lblPath.TabIndex = 5;
            lblPath.Text = "<path of *.syntaxml file>";
            lblPath.TextAlign = ContentAlignment.MiddleLeft;

            // tabFields
            tabFields.Controls.Add(tabTree);
            tabFields.Controls.Add(tabSource);
            tabFields.Controls.Add(tabBuildLog);
            tabFields.Dock = DockStyle.Fill;
            tabFields.Location = new Point(0, 55);
            tabFields.Name = "tabFields";
            tabFields.SelectedIndex = 0;
            tabFields.Size = new Size(798, 538);
            tabFields.TabIndex = 6;
            tabFields.SelectedIndexChanged += TabFieldsSelectedIndexChangedEvent;

            // tabTree
            tabTree.Controls.Add(tvwTree);
            tabTree.Controls.Add(Splitter1);
            tabTree.Controls.Add(grpItemEditor);
            tabTree.Location = new Point(4, 22);
            tabTree.Name = "tabTree";
            tabTree.Padding = new Padding(0, 5, 0, 0);
            tabTree.Size = new Size(790, 512);
            tabTree.TabIndex = 0;
            tabTree.Text = "Syntax Tree";
            tabTree.UseVisualStyleBackColor = true;

            // Splitter1
            Splitter1.Dock = DockStyle.Bottom;
            Splitter1.Location = new Point(0, 300);
            Splitter1.Name = "Splitter1";
            Splitter1.Size = new Size(790, 6);
            Splitter1.TabIndex = 4;
            Splitter1.TabStop = false;

            // tabSource
            tabSource.Controls.Add(txtTreeSource);
            tabSource.Location = new Point(4, 22);
            tabSource.Name = "tabSource";
            tabSource.Padding = new Padding(0, 5, 0, 0);
            tabSource.Size = new Size(790, 512);
            tabSource.TabIndex = 1;
            tabSource.Text = "Source";
            tabSource.UseVisualStyleBackColor = true;

            // txtTreeSource
            txtTreeSource.BackColor = SystemColors.Window;
            txtTreeSource.Dock = DockStyle.Fill;
            txtTreeSource.Location = new Point(0, 5);
            txtTreeSource.Multiline = true;
            txtTreeSource.Name = "txtTreeSource";
            txtTreeSource.ReadOnly = true;
            txtTreeSource.ScrollBars = ScrollBars.Both;
            txtTreeSource.Size = new Size(790, 507);
            txtTreeSource.TabIndex = 0;
            txtTreeSource.Text = "<Resulting Source>";
            txtTreeSource.WordWrap = false;

            // tabBuildLog
            tabBuildLog.Controls.Add(txtCompileLog);
            tabBuildLog.Location = new Point(4, 22);
            tabBuildLog.Name = "tabBuildLog";
            tabBuildLog.Padding = new Padding(0, 5, 0, 0);
            tabBuildLog.Size = new Size(790, 512);
            tabBuildLog.TabIndex = 2;
            tabBuildLog.Text = "Build Log";
            tabBuildLog.UseVisualStyleBackColor = true;

            // txtCompileLog
            txtCompileLog.Dock = DockStyle.Fill;
            txtCompileLog.Location = new Point(0, 5);
            txtCompileLog.Multiline = true;
            txtCompileLog.Name = "txtCompileLog";
            txtCompileLog.ReadOnly = true;
            txtCompileLog.ScrollBars = ScrollBars.Both;
            txtCompileLog.Size = new Size(790, 507);
            txtCompileLog.TabIndex = 1;
            txtCompileLog.Text = "<no compilation log available yet>";
            txtCompileLog.WordWrap = false;

            // SortButton
            SortButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            SortButton.Image = (Image)resources.GetObject("SortButton.Image");
            SortButton.ImageTransparentColor = Color.Magenta;
            SortButton.Name = "SortButton";
            SortButton.Size = new Size(83, 22);
            SortButton.Text = "Sort Category";
            SortButton.Click += SortButton_Click;

            // SyntaxTreeEditor
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(798, 593);
            Controls.Add(tabFields);
            Controls.Add(lblPath);
            Controls.Add(tlbNavigation);
            Name = "SyntaxTreeEditor";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Syntax Tree Editor";
            FormClosing += FormClosingEvent;

            grpItemEditor.ResumeLayout(false);
            tlbNavigation.ResumeLayout(false);
            tlbNavigation.PerformLayout();
            tabFields.ResumeLayout(false);
            tabTree.ResumeLayout(false);
            tabSource.ResumeLayout(false);
            tabSource.PerformLayout();
            tabBuildLog.ResumeLayout(false);
            tabBuildLog.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
