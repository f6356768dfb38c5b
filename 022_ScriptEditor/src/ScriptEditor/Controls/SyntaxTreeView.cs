/*
 * Shows a searchable tree of syntax library entries. On load it fills the inner TreeView from each
 * SyntaxTree of the plug-in's syntax server, and registers each tree as an item for the advanced
 * search dialog. Typing in the search box finds nodes whose text contains any typed word and
 * prefers the shortest one. That node is marked with highlight colors and kept in HLCache_Node,
 * and the arrow keys then move the mark through the visible nodes. Nodes can be dragged out as
 * their source text, inserted into the active script from the context menu, or opened for help.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Syntax;
using ScriptEditor.Model;
using FileServer;
using ScriptEditor.Forms;

namespace ScriptEditor.Controls
{
    /// <summary>
    /// User control for displaying a library tree of objects and methods
    /// </summary>
    class SyntaxTreeView : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Node currently painted with highlight colors by a search. The search box's arrow-key
        /// handling starts from it and does nothing while it is null.
        /// </summary>
        private TreeNode HLCache_Node = null;
    	private System.ComponentModel.IContainer components;
        private Panel pnlSearch;
        private TextBox txtLibrarySearch;
        private ContextMenu mnuContext;
        private MenuItem mnuHelp;
        private MenuItem mnuInsert;
        private MenuItem MenuItem3;
        private MenuItem mnuExpandAll;
        private MenuItem mnuCollapseAll;
        private Label lblSep;
        /// <summary>
        /// Gates the ItemDrag handler; when false, dragging a node starts no drag operation.
        /// </summary>
        private bool m_bAllowDrag = true;
        public TreeView tvwLibrary;
        public Button btnAdvancedSearch;

        /// <summary>
        /// Items handed to the advanced search dialog. AddItem keeps each item in the list at most
        /// once.
        /// </summary>
        private readonly List<IActiveTreeItem> m_items = new List<IActiveTreeItem>();

        /// <summary>
        /// TextChanged and KeyDown of the search box are wired in InitializeComponent; the focus
        /// handlers are added here after it has run.
        /// </summary>
        public SyntaxTreeView()
            : base()
        {
            //This call is required by the Windows.Forms Designer.
            InitializeComponent();

            //Hook up the focus handlers of the search box
            txtLibrarySearch.LostFocus += LibrarySearchTextBoxLostFocusEvent;
            txtLibrarySearch.GotFocus += LibrarySearchTextBoxGotFocusEvent;
        }

        [Category("Behavior")]
        public bool AllowDrag
        {
            get { return this.m_bAllowDrag; }
            set { this.m_bAllowDrag = value; }
        }

        /// <summary>
        /// Enabled drag and drop onto this tree view
        /// </summary>
        [Category("Behavior")]
        public override bool AllowDrop
        {
            // Forwarded to the inner tree view, so drops are accepted by the tree rather than by
            // the surrounding user control.
            get { return tvwLibrary.AllowDrop; }
            set { tvwLibrary.AllowDrop = value; }
        }

        /// <summary>
        /// Determines if the search box is enabled
        /// </summary>
        [Category("Appearance")]
        public bool SearchBox
        {
            get { return txtLibrarySearch.Visible; }
            // Hides or shows only the text box and its separator label; the panel and the advanced
            // search button stay as they are.
            set
            {
                txtLibrarySearch.Visible = value;
                txtLibrarySearch.Enabled = value;
                lblSep.Visible = value;

                // Clear any highlighted node
                this.ResetHLCacheNode();
            }
        }

        #region Public Methods
        /// <summary>
        /// Collapse all the expanded nodes
        /// </summary>
        public void CollapseAllNodes()
        {
            this.tvwLibrary.CollapseAll();
        }
        
        /// <summary>
        /// Expands all the collapsed nodes
        /// </summary>
        public void ExpandAllNodes()
        {
            this.tvwLibrary.ExpandAll();
        }

        /// <summary>
        /// Inserts the item's VBSSource into the active document as a block, then runs SmartFormat
        /// on the text editor's selection. Returns false and changes nothing when the item is null,
        /// when there is no active document, or when the source is null or empty.
        /// </summary>
        protected bool InsertSnippetSource(IActiveTreeItem item)
        {
            if (item == null)
                return false;

            ScriptDocument document = Documents.ActiveDocument;
            if (document == null)
                return false;

            string str = item.VBSSource;
            if (string.IsNullOrEmpty(str))
                return false;

            // The block is passed as two lines, the source followed by an empty string.
            string[] x = {str, ""};
            document.m_source.InsertBlock(x, true);
            ScriptServer.TextEditor.Selection.SmartFormat();
            return true;
        }
        #endregion

        #region private Methods
        /// <summary>
        /// Sets the icons of nodes, which have children nodes
        /// </summary>
        private void SetExpandedCollapsedLibraryNodeIcon(TreeNode node)
        {
            // There are no children nodes, leave the icon as it is
            if (node.Nodes.Count == 0)
                return;

            // The icon depends only on depth: level 0 gets image 1, level 1 gets image 2, and any
            // deeper level gets image 3. Nodes without children keep whatever icon they had.
            switch (node.Level)
            {
                case 0: node.ImageIndex = 1; break;
                case 1: node.ImageIndex = 2; break;
                default: node.ImageIndex = 3; break;
            }

            // Do not process children nodes
            return;
        }
        
        /// <summary>
        /// Depth-first hit test that selects the first node whose bounds contain the point.
        /// Children of a collapsed node are skipped, so only visible rows can be hit.
        /// </summary>
        private bool SelectNodeByCoordinate(TreeNode iNode, Point iPos)
        {
            if (iNode.Bounds.Contains(iPos))
            {
                iNode.TreeView.SelectedNode = iNode;
                return true;
            }

            // If no children, stop looking, return false
            if ((iNode.Nodes.Count == 0) || !iNode.IsExpanded)
                return false;

            // Loop through the children
            foreach (TreeNode child in iNode.Nodes)
            {
                if (SelectNodeByCoordinate(child, iPos))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Restores the colors of the previous mark before painting the new node. The tree's
        /// selection is cleared, so with HideSelection off only the searched node stands out.
        /// EnsureVisible expands its parents and scrolls it into view.
        /// </summary>
        private void SetHLCacheNode(TreeNode nNode)
        {
            this.ResetHLCacheNode();

            nNode.BackColor = SystemColors.Highlight;
            nNode.ForeColor = SystemColors.HighlightText;
            nNode.TreeView.SelectedNode = null;

            this.HLCache_Node = nNode;
            nNode.EnsureVisible();
        }

        /// <summary>
        /// Only the colors are restored; the field keeps its reference, so arrow keys in the search
        /// box still navigate from this node.
        /// </summary>
        private void ResetHLCacheNode()
        {
            if (this.HLCache_Node == null)
                return;

            this.HLCache_Node.BackColor = this.tvwLibrary.BackColor;
            this.HLCache_Node.ForeColor = this.tvwLibrary.ForeColor;
        }
        #endregion

        #region public Search Methods
        /// <summary>
        /// Collects every node of a tree whose text contains any of the given sections.
        /// </summary>
        /// <param name="iSections">A list of individual words to search for, any of them may match.</param>
        /// <param name="iBaseNode">The top node of the tree to start searching in</param>
        /// <param name="iMatchList">A list of all the possible matching nodes.</param>
        /// <param name="iTextList">A list of the length of each of the nodes.</param>
        public static void FindAllMatchingNodes(string[] iSections, TreeNode iBaseNode, List<TreeNode> iMatchList, List<int> iTextList)
        {
            // A node matches when any one section occurs in its text, compared ordinally and
            // ignoring case. The break keeps a node from being added once per matching section, so
            // both lists grow together and stay index-aligned.
            foreach (string curText in iSections)
            {
                if (iBaseNode.Text.IndexOf(curText, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    iMatchList.Add(iBaseNode);
                    iTextList.Add(iBaseNode.Text.Length);
                    break;
                }
            }

            if (iBaseNode.GetNodeCount(false) == 0)
                return;

            // Pre-order walk, so parents come before their children in the result lists.
            foreach (TreeNode childNode in iBaseNode.Nodes)
            {
                FindAllMatchingNodes(iSections, childNode, iMatchList, iTextList);
            }

            return;
        }
        
        /// <summary>
        /// Handy function for searching a tree of a set of sections. This is the fastest serarch, but doesn't actually
        /// find the best matching candidate, just the only best candidate.
        /// </summary>
        /// <param name="SearchString">A list of individual words to search for, all must be matched.</param>
        /// <param name="iBaseNode">The top node of the tree to start searching in</param>
        public static TreeNode FindFirstMatchingNode(string SearchString, TreeNode iBaseNode)
        {
            // Unlike FindAllMatchingNodes, every section must occur. The node text is upper-cased
            // invariantly while the sections are used as given. An empty SearchString splits into
            // one empty section, which IndexOf finds at 0, so the base node itself is returned.
            string[] Sections = SearchString.Split(" ".ToCharArray());

            bool bFoundMatch = true;
            // Check 0 sections first b/c it matches everything
            foreach (string curText in Sections)
            {
                if ((iBaseNode.Text.ToUpperInvariant().IndexOf(curText) == -1))
                {
                    bFoundMatch = false;
                    break;
                }
            }

            // Found the match!!
            if (bFoundMatch)
                return iBaseNode;

            // Search the children nodes.
            if (iBaseNode.GetNodeCount(false) == 0)
                return null;

            // Loop through the children.
            foreach (TreeNode childNode in iBaseNode.Nodes)
            {
                // Returns the first hit in pre-order; siblings after it are not examined.
                TreeNode retVal = FindFirstMatchingNode(SearchString, childNode);
                if (retVal != null)
                    return retVal;
            }

            // Nothing found
            return null;
        }

        /// <summary>
        /// Similar to FindFirstMatchingNode except only returns complete word matches.
        /// IE the search "ManualPrint" will not match the first in "ManualPrintline"
        /// </summary>
        public static TreeNode FindFirstExactMatch(string SearchString, TreeNode iBaseNode)
        {
            // Whole-text comparison ignoring case, so "ManualPrint" matches only a node whose
            // entire text is "manualprint" in any casing.
            if (iBaseNode.Text.ToUpperInvariant() == SearchString.ToUpper())
                return iBaseNode;

            // Search the children nodes.
            if (iBaseNode.GetNodeCount(false) == 0)
                return null;

            // Loop through the children.
            foreach (TreeNode childNode in iBaseNode.Nodes)
            {
                TreeNode retVal = FindFirstExactMatch(SearchString, childNode);
                if (retVal != null)
                    return retVal;
            }

            // Nothing found
            return null;
        }

        /// <summary>
        /// Add an item to the list
        /// </summary>
        public void AddItem(IActiveTreeItem iItem)
        {
            // Removing first keeps the list free of duplicates; re-adding an existing item moves
            // it to the end.
            RemoveItem(iItem);
            m_items.Add(iItem);
        }

        /// <summary>
        /// Remove an item from the list
        /// </summary>
        public void RemoveItem(IActiveTreeItem iItem)
        {
            if (!m_items.Contains(iItem))
                return;

            m_items.Remove(iItem);
        }
        #endregion

        #region Library UI Event handlers
        private void LoadEvent(object sender, System.EventArgs e)
        {
            // Outside the designer, the sample nodes created in InitializeComponent are cleared
            // before the real trees are appended.
            if (!DesignMode)
            {
                tvwLibrary.Nodes.Clear();
            }
            if (!DesignMode)
            {
                try
                {
                    tvwLibrary.BeginUpdate();

                    // Each tree both appends its nodes to the view and is registered in m_items,
                    // which the advanced search dialog later receives.
                    foreach (Syntax.SyntaxTree tree in EditScriptPlugIn.ThePlugIn.SyntaxServer.m_Trees)
                    {
                        tree.AppendToTree(tvwLibrary);
                        AddItem(tree);
                    }

                    // Collapse all the main trees
                    CollapseAllNodes();

                    // Expand the initial nodes
                    foreach (TreeNode mainTree in tvwLibrary.Nodes)
                        mainTree.Expand();

                    
                    tvwLibrary.EndUpdate();
                }
                catch(Exception) {}
            }
        }

        private void LibraryTreeViewItemDragEvent(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            if (!this.m_bAllowDrag)
                return;

            //Get the original string.
            string data = null;
            // Only nodes whose Tag is an IActiveTreeItem with non-empty VBSSource can be dragged;
            // the payload is that source as a plain string.
            TreeNode item = e.Item as TreeNode;
            if (item != null)
            {
                IActiveTreeItem titem = item.Tag as IActiveTreeItem;
                if (titem != null)
                    data = titem.VBSSource;
            }

		    if (string.IsNullOrEmpty(data))
                return;

            //Make sure we have a dummy newline, else the text will jam together on an insert
            if (!data.EndsWith("\n"))
            {
                data = data + "\n";
            }

            //Init the drag and drop
            this.DoDragDrop(data, DragDropEffects.Move);
        }

        private void LibraryMouseDoubleClickEvent(object sender, System.Windows.Forms.MouseEventArgs e)
        {
		    TreeNode node = tvwLibrary.SelectedNode;
            if (node != null)
            {
                // Double-click opens help only for SyntaxMember tags, while the Help menu accepts
                // any IActiveTreeItem.
                SyntaxMember smember = node.Tag as SyntaxMember;
                if (smember != null)
                    smember.DisplayHelp();
            }
        }

        private void LibraryTreeViewAfterCollapseEvent(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            SetExpandedCollapsedLibraryNodeIcon(e.Node);
        }

        private void LibraryTreeViewAfterExpandEvent(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            SetExpandedCollapsedLibraryNodeIcon(e.Node);
        }

        private void LibraryMouseDownEvent(object sender, MouseEventArgs e)
        {
            // The cursor's screen position is converted to tree coordinates. Any button, including
            // the right one, selects the node under the pointer, so the context menu commands then
            // act on that node.
            Point tMousePos = tvwLibrary.PointToClient(Cursor.Position);

            foreach (TreeNode mainTree in tvwLibrary.Nodes)
            {
                if(SelectNodeByCoordinate(mainTree, tMousePos))
                    break;
            }
        }

        private void HelpMenuClickEvent(object sender, System.EventArgs e)
        {
            // Help and Insert both read the current selection, which LibraryMouseDownEvent has
            // just set to the node under the pointer.
            TreeNode cNode = tvwLibrary.SelectedNode;
            if (cNode != null)
            {
                IActiveTreeItem item = cNode.Tag as IActiveTreeItem;
                if (item != null)
                    item.DisplayHelp();
            }
        }

        private void MenuInsertClickEvent(object sender, System.EventArgs e)
        {
            TreeNode cNode = tvwLibrary.SelectedNode;
            if (cNode != null)
            {
                IActiveTreeItem item = cNode.Tag as IActiveTreeItem;
                if (item != null)
                    InsertSnippetSource(item);
            }
        }

        private void ExpandAllMenuClickEvent(object sender, System.EventArgs e)
        {
            ExpandAllNodes();
        }

        private void CollapseAllMenuClickEvent(object sender, System.EventArgs e)
        {
            CollapseAllNodes();
        }

        private void LibrarySearchTextBoxGotFocusEvent(object sender, System.EventArgs e)
        {
            // "<Search>" serves as a grey placeholder; it is cleared on focus only if it is still
            // showing, so typed text survives a refocus.
            if (this.txtLibrarySearch.Text == "<Search>")
                this.txtLibrarySearch.Text = "";
            this.txtLibrarySearch.ForeColor = SystemColors.WindowText;
        }

        private void LibrarySearchTextBoxLostFocusEvent(object sender, System.EventArgs e)
        {
            // Leaving the box always restores the placeholder, which discards the typed query and
            // removes the highlight colors. Setting Text here raises TextChanged, which ignores
            // the placeholder.
            this.txtLibrarySearch.Text = "<Search>";
            this.txtLibrarySearch.ForeColor = SystemColors.ControlDark;
            this.ResetHLCacheNode();
        }

        private void LibrarySearchTextBoxKeyDownEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(HLCache_Node == null)
                return;

            TreeNode nNode;
            switch (e.KeyCode)
            {
                case Keys.Down:
                    // Down and Up move to the neighbouring visible row, not just to siblings.
                    nNode = HLCache_Node.NextVisibleNode;
                    break;
                case Keys.Right:
                    // Right expands first, so the next visible node is the first child when there
                    // is one. Left collapses first, so the previous visible node is the row above,
                    // which is not necessarily the parent.
                    this.HLCache_Node.Expand();
                    nNode = HLCache_Node.NextVisibleNode;
                    break;
                case Keys.Up:
                    nNode = HLCache_Node.PrevVisibleNode;
                    break;
                case Keys.Left:
                    this.HLCache_Node.Collapse();
                    nNode = HLCache_Node.PrevVisibleNode;
                    break;
                default:
                    return;
            }

            if (nNode == null)
                return;
            SetHLCacheNode(nNode);
            this.tvwLibrary.Update();
        }

        /// <summary>
        /// Search handling for typing in the box
        /// </summary>
        private void LibrarySearchTextBoxTextChangedEvent(object sender, System.EventArgs e)
        {
            // Empty text and the placeholder are ignored, so clearing the box leaves the previous
            // mark in place.
            if (string.IsNullOrEmpty(this.txtLibrarySearch.Text) || this.txtLibrarySearch.Text == "<Search>")
                return;

            var matchList = new List<TreeNode>();
            var textList = new List<int>();
            string upperText = this.txtLibrarySearch.Text.ToUpperInvariant();

            // Sections are split on spaces with empties removed, so "  msg   box " gives ["MSG",
            // "BOX"].
            string[] Sections = upperText.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if ((Sections == null) || (Sections.Length == 0))
                return;

            //Find all the matches in our tree.
            foreach (TreeNode mainTree in this.tvwLibrary.Nodes)
            {
                FindAllMatchingNodes(Sections, mainTree, matchList, textList);
            }

            if (matchList.Count == 0)
                return;

            //Sort the matches by the length of their text, try to get as close to the wanted match as we can.
            TreeNode[] shortestMatches = matchList.ToArray();
            // Sorts a copy of the length list and reorders the matches with it, shortest text
            // first. Array.Sort is not stable, so matches of equal length can come out in any
            // order.
            Array.Sort(textList.ToArray(), shortestMatches);
            // Prefers the shortest match whose text starts with the typed first letter in upper
            // case. For "msg box", with matches "ShowMessageBox" (14) and "MsgBox" (6), "MsgBox"
            // sorts first and starts with "M", so it is marked. If no match starts with that
            // letter, the overall shortest is used.
            foreach (TreeNode cur in shortestMatches)
            {
                if (cur.Text.StartsWith(upperText[0].ToString()))
                {
                    this.SetHLCacheNode(cur);
                    this.tvwLibrary.Update();
                    return;
                }
            }

            this.SetHLCacheNode(shortestMatches[0]);
            this.tvwLibrary.Update();
        }

        /// <summary>
        /// Load up the advanced search window & highlight the choice(if any)
        /// </summary>
        private void AdvancedSearchButtonClickEvent(object sender, System.EventArgs e)
        {
            var dlg = new GroupLibraryAdvancedSearch();
            // The dialog works on the registered items, not on the tree nodes. Its choice is then
            // located in the tree by its text.
            dlg.SetBaseItems(m_items);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Formatting with "{0}" turns a null result into an empty string. An empty string
                // can only match a node with empty text.
                string curSearch = string.Format("{0}", dlg.SelectedResult());

                // Top-level trees are searched in order and the first exact match wins; if none
                // matches, or the dialog is cancelled, the mark is unchanged.
                foreach (TreeNode mainNode in this.tvwLibrary.Nodes)
                {
                    TreeNode matchNode = FindFirstExactMatch(curSearch, mainNode);
                    if (matchNode != null)
                    {
                        this.SetHLCacheNode(matchNode);
                        this.tvwLibrary.Update();
                        return;
                    }
                }
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit dispose; the child
            // controls are released by the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node6");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node0", 1, 1, new System.Windows.Forms.TreeNode[] {
            treeNode1});
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Node5");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Node1", 2, 2, new System.Windows.Forms.TreeNode[] {
            treeNode3});
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Node2", 3, 3);
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Node3");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Node0", 0, 0, new System.Windows.Forms.TreeNode[] {
            treeNode2,
            treeNode4,
            treeNode5,
            treeNode6});
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.txtLibrarySearch = new System.Windows.Forms.TextBox();
            this.btnAdvancedSearch = new System.Windows.Forms.Button();
            this.mnuContext = new System.Windows.Forms.ContextMenu();
            this.mnuHelp = new System.Windows.Forms.MenuItem();
            this.mnuInsert = new System.Windows.Forms.MenuItem();
            this.MenuItem3 = new System.Windows.Forms.MenuItem();
            this.mnuExpandAll = new System.Windows.Forms.MenuItem();
            this.mnuCollapseAll = new System.Windows.Forms.MenuItem();
            this.lblSep = new System.Windows.Forms.Label();
            this.tvwLibrary = new System.Windows.Forms.TreeView();
            this.pnlSearch.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSearch
            // 
            this.pnlSearch.BackColor = System.Drawing.SystemColors.Window;
            this.pnlSearch.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlSearch.Controls.Add(this.txtLibrarySearch);
            this.pnlSearch.Controls.Add(this.btnAdvancedSearch);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSearch.Location = new System.Drawing.Point(0, 0);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.pnlSearch.Size = new System.Drawing.Size(262, 22);
            this.pnlSearch.TabIndex = 24;
            // 
            // txtLibrarySearch
            // 
            this.txtLibrarySearch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtLibrarySearch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLibrarySearch.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.txtLibrarySearch.Location = new System.Drawing.Point(5, 0);
            this.txtLibrarySearch.Name = "txtLibrarySearch";
            this.txtLibrarySearch.Size = new System.Drawing.Size(231, 13);
            this.txtLibrarySearch.TabIndex = 20;
            this.txtLibrarySearch.Text = "<Search>";
            this.txtLibrarySearch.TextChanged += new System.EventHandler(this.LibrarySearchTextBoxTextChangedEvent);
            this.txtLibrarySearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LibrarySearchTextBoxKeyDownEvent);
            // 
            // btnAdvancedSearch
            // 
            this.btnAdvancedSearch.BackColor = System.Drawing.SystemColors.Window;
            this.btnAdvancedSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnAdvancedSearch.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnAdvancedSearch.FlatAppearance.BorderSize = 0;
            this.btnAdvancedSearch.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Window;
            this.btnAdvancedSearch.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.btnAdvancedSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdvancedSearch.Location = new System.Drawing.Point(236, 0);
            this.btnAdvancedSearch.Name = "btnAdvancedSearch";
            this.btnAdvancedSearch.Size = new System.Drawing.Size(22, 18);
            this.btnAdvancedSearch.TabIndex = 0;
            this.btnAdvancedSearch.UseVisualStyleBackColor = false;
            this.btnAdvancedSearch.Click += new System.EventHandler(this.AdvancedSearchButtonClickEvent);
            // 
            // mnuContext
            // 
            this.mnuContext.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuHelp,
            this.mnuInsert,
            this.MenuItem3,
            this.mnuExpandAll,
            this.mnuCollapseAll});
            // 
            // mnuHelp
            // 
            this.mnuHelp.DefaultItem = true;
            this.mnuHelp.Index = 0;
            this.mnuHelp.Text = "Help...";
            this.mnuHelp.Click += new System.EventHandler(this.HelpMenuClickEvent);
            // 
            // mnuInsert
            // 
            this.mnuInsert.Index = 1;
            this.mnuInsert.Text = "Insert into script";
            this.mnuInsert.Click += new System.EventHandler(this.MenuInsertClickEvent);
            // 
            // MenuItem3
            // 
            this.MenuItem3.Index = 2;
            this.MenuItem3.Text = "-";
            // 
            // mnuExpandAll
            // 
            this.mnuExpandAll.Index = 3;
            this.mnuExpandAll.Text = "Expand all";
            this.mnuExpandAll.Click += new System.EventHandler(this.ExpandAllMenuClickEvent);
            // 
            // mnuCollapseAll
            // 
            this.mnuCollapseAll.Index = 4;
            this.mnuCollapseAll.Text = "Collapse all";
            this.mnuCollapseAll.Click += new System.EventHandler(this.CollapseAllMenuClickEvent);
            // 
            // lblSep
            // 
            this.lblSep.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSep.Location = new System.Drawing.Point(0, 22);
            this.lblSep.Name = "lblSep";
            this.lblSep.Size = new System.Drawing.Size(262, 5);
            this.lblSep.TabIndex = 25;
            // 
            // tvwLibrary
            // 
            this.tvwLibrary.BackColor = System.Drawing.Color.White;
            this.tvwLibrary.ContextMenu = this.mnuContext;
            this.tvwLibrary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwLibrary.HideSelection = false;
            this.tvwLibrary.Indent = 20;
            this.tvwLibrary.Location = new System.Drawing.Point(0, 27);
            this.tvwLibrary.Name = "tvwLibrary";
            treeNode1.ImageIndex = 3;
            treeNode1.Name = "";
            treeNode1.Text = "Node6";
            treeNode2.ImageIndex = 1;
            treeNode2.Name = "";
            treeNode2.SelectedImageIndex = 1;
            treeNode2.Text = "Node0";
            treeNode3.ImageIndex = 3;
            treeNode3.Name = "";
            treeNode3.Text = "Node5";
            treeNode4.ImageIndex = 2;
            treeNode4.Name = "";
            treeNode4.SelectedImageIndex = 2;
            treeNode4.Text = "Node1";
            treeNode5.ImageIndex = 3;
            treeNode5.Name = "";
            treeNode5.SelectedImageIndex = 3;
            treeNode5.Text = "Node2";
            treeNode6.ImageIndex = 3;
            treeNode6.Name = "";
            treeNode6.Text = "Node3";
            treeNode7.ImageIndex = 0;
            treeNode7.Name = "Node0";
            treeNode7.SelectedImageIndex = 0;
            treeNode7.Text = "Node0";
            this.tvwLibrary.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode7});
            this.tvwLibrary.Size = new System.Drawing.Size(262, 338);
            this.tvwLibrary.TabIndex = 26;
            this.tvwLibrary.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.LibraryTreeViewAfterCollapseEvent);
            this.tvwLibrary.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.LibraryTreeViewAfterExpandEvent);
            this.tvwLibrary.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.LibraryTreeViewItemDragEvent);
            this.tvwLibrary.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.LibraryMouseDoubleClickEvent);
            this.tvwLibrary.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LibraryMouseDownEvent);
            // 
            // SyntaxTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvwLibrary);
            this.Controls.Add(this.lblSep);
            this.Controls.Add(this.pnlSearch);
            this.Name = "SyntaxTreeView";
            this.Size = new System.Drawing.Size(262, 365);
            this.Load += new System.EventHandler(this.LoadEvent);
            this.pnlSearch.ResumeLayout(false);
            this.pnlSearch.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
