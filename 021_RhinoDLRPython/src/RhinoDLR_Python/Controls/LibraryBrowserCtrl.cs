/*
 * Shows a lazily filled tree of scripting libraries: Python builtins, rhinoscriptsyntax (one child
 * per .py file in the plug-in's lib/rhinoscript folder when any exist), scriptcontext, and the
 * RhinoCommon and Eto assemblies. Each top-level node starts with a "Loading..." child, so it has
 * an expand button. Expanding a package that is neither built nor building runs Package.Build on a
 * BackgroundWorker. Progress callbacks rewrite the placeholder text, and on completion the
 * placeholder is replaced by a sorted copy of the package's item tree. Node Tags hold the Package
 * or ModuleItem, and node Names hold package names for Find. Selection raises PostHelpString with
 * the item's doc, and double-clicking a rhinoscript method opens help through the parent
 * ScriptForm.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RhinoWindows.Forms;
using IronPython.Runtime;
using Rhino.UI;
using System.IO;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RhinoDLR_Python.Controls
{
    /// <summary>
    /// Each node's Tag is either the Package it was created for (top-level and nested rhinoscript
    /// nodes) or the ModuleItem it displays; the handlers below dispatch on that Tag.
    /// </summary>
    internal sealed class LibraryBrowserCtrl : UserControl
    {
        #region Local class members

        private IContainer components;
        private FlickerFreeTreeView m_TreeView;

        /// <summary>
        /// Values are indices into the ImageList built in OnLoad, so their order must match the
        /// order in which images are added there; for example MethodSet = 10 is the eleventh image
        /// added, MethodSet.ico.
        /// </summary>
        private enum IconType
        {
            Python = 0,
            DotNet = 1,
            Package = 2,
            Module = 3,
            Function = 4,
            Enum = 5,
            Unknown = 6,
            Info = 7,
            Property = 8,
            Event = 9,
            MethodSet = 10,
        };

        /// <summary>
        /// Called in OnLoad with "Explorer" so the native tree view is drawn with the Explorer
        /// visual style instead of the classic look.
        /// </summary>
        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

        #endregion
        public LibraryBrowserCtrl()
        {
            InitializeComponent();
            DoubleBuffered = true;
            // Nodes are added on Load rather than here, so the DesignMode check in OnLoad can keep
            // the designer from building packages and loading assemblies.
            Load += OnLoad;

            //
            // The process of icons is worthy of a note.
            //
            // It seems to be better (looking) if you only show one icon in the
            // treeview, so it turns out you will have to use the same ImageList for
            // each node. Since there are two ImageList's that describes the nodes 
            // (one for the normal and one for the selected state) you will have to
            // define the icon index in each node, but the ImageLists are single.
            //
            m_TreeView.ImageIndex = -1;
            m_TreeView.SelectedImageIndex = -1;
        }
        private void OnLoad(object sender, EventArgs e)
        {
            // Under the designer the control stays empty and keeps the designer ImageList from
            // InitializeComponent.
            if (DesignMode)
                return;

            // Add all the modules to the treeview
            BuiltInPythonModule builtins = new BuiltInPythonModule();
            // Becomes the top-level rhinoscriptsyntax node either way; only its children differ,
            // depending on whether per-file packages were found.
            RhinoScriptPackage rhinoscript = new RhinoScriptPackage("rhinoscriptsyntax", "rhinoscriptsyntax");
            RhinoScriptPackage[] rhinoscripts = GetRhinoScryptSyntaxPackages();
            Package rhinoscriptcontext = new RhinoScriptPackage("scriptcontext", "scriptcontext");
            Assembly rhinoCommonAssembly = typeof(Rhino.RhinoApp).Assembly;
            DotNetModule rhinoCommon = new DotNetModule("Rhino", "RhinoCommon", rhinoCommonAssembly);
            Assembly etoAssembly = typeof(Eto.Forms.Dialog).Assembly;
            DotNetModule etoModules = new DotNetModule("Eto", "Eto", etoAssembly);

            AddModuleToTreeView(builtins, true, null);
            // With no .py files found, rhinoscriptsyntax gets a placeholder and is built on demand
            // like the other packages.
            if (rhinoscripts.Length == 0)
                AddModuleToTreeView(rhinoscript, true, null);
            else
            {
                // State is set to Built and no placeholder is added; the node's children are the
                // per-file packages, each with its own placeholder and its own on-demand build.
                rhinoscript.State = ModuleState.Built;
                TreeNode node = AddModuleToTreeView(rhinoscript, false, null);
                foreach (RhinoScriptPackage item in rhinoscripts)
                {
                    AddModuleToTreeView(item, true, node);
                }
            }
            AddModuleToTreeView(rhinoscriptcontext, true, null);
            AddModuleToTreeView(rhinoCommon, true, null);
            AddModuleToTreeView(etoModules, true, null);

            m_TreeView.ShowLines = false;
            // Reading Handle forces creation of the native window, which SetWindowTheme needs.
            SetWindowTheme(m_TreeView.Handle, "Explorer", null);

            // Icon edge is 16 logical pixels scaled by the current DPI, used for both the
            // ImageList size and each loaded bitmap.
            int size = Dpi.ScaleInt(16);
            ImageList list = new ImageList()
            {
                ImageSize = new Size(size, size)
            };
            // Images must be added in IconType order (Python 0 through MethodSet 10); the
            // resulting list replaces the one assigned in InitializeComponent.
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Python.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Assembly.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Package.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Module.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Function.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Enum.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Unknown.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Info.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Property.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.Event.ico", size));
            list.Images.Add(DrawingUtilities.LoadBitmapWithScaleDown("RhinoDLR_Python.Resources.MethodSet.ico", size));

            m_TreeView.ImageList = list;
        }

        /// <summary>
        /// Builds one package per .py file in the plug-in's lib/rhinoscript folder, named by the
        /// file name without extension (e.g. "selection.py" gives "selection"). A missing folder or
        /// one with no usable files yields an empty array, which sends OnLoad down its single-node
        /// path.
        /// </summary>
        private RhinoScriptPackage[] GetRhinoScryptSyntaxPackages()
        {
            string rhinoscriptlib = Path.Combine(IronPythonPlugIn.thePlugIn.LibDirectory(), "rhinoscript");
            if (string.IsNullOrEmpty(rhinoscriptlib) || !Directory.Exists(rhinoscriptlib))
                return new RhinoScriptPackage[] { };

            var result = new System.Collections.Generic.List<RhinoScriptPackage>();
            var pyfiles = Directory.GetFiles(rhinoscriptlib, "*.py");
            foreach (var path in pyfiles)
            {
                string filename = Path.GetFileNameWithoutExtension(path);
                // The package initializer is not listed as a child, whatever its casing.
                if (string.Equals(filename, "__init__", StringComparison.OrdinalIgnoreCase))
                    continue;
                result.Add(new RhinoScriptPackage(filename, filename));
            }

            if (result.Count <= 0)
                return new RhinoScriptPackage[] { };
            return result.ToArray();
        }

        /// <summary>
        /// Creates a node whose Text and Name are the package name (the event handlers find nodes
        /// by Name) and whose Tag is the package itself; with root null it is top-level, otherwise
        /// it becomes a child of root. The italic "Loading..." child added when addEmpty is true
        /// gives the node an expand button. OnModuleItemAdded rewrites it as Nodes[0], and
        /// RunWorkerCompleted clears it.
        /// </summary>
        private TreeNode AddModuleToTreeView(Package module, bool addEmpty, TreeNode root)
        {
            TreeNode node = new TreeNode
            {
                Text = module.Name,
                Name = module.Name,
                Tag = module
            };

            // Assemblies get the DotNet icon, nested helper packages get MethodSet, and other
            // top-level packages get Python.
            int index = (int)IconType.Python;
            // Assemblies get the DotNet icon; among Python packages only nested ones (root given)
            // get MethodSet.
            if (module is DotNetModule)
                index = (int)IconType.DotNet;
            else
                if (root != null)
                    index = (int)IconType.MethodSet;

            node.ImageIndex = index;
            node.SelectedImageIndex = index;

            if (root == null)
                m_TreeView.Nodes.Add(node);

            if (addEmpty)
            {
                TreeNode empty = new TreeNode("Loading...")
                {
                    ImageIndex = (int)IconType.Info,
                    SelectedImageIndex = (int)IconType.Info,
                    NodeFont = new Font(m_TreeView.Font, FontStyle.Italic)
                };
                node.Nodes.Add(empty);
            }

            if (root != null)
                root.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Registered through SetItemAddedCallback before a build starts. It may arrive off the UI
        /// thread, so it marshals itself with Invoke before touching the tree.
        /// </summary>
        private void OnModuleItemAdded(object sender, ModuleItemAddedEventArgs e)
        {
            int count = e.Package.Count;
            // Throttles updates: every 10th item while the count is below 100, then every 40th;
            // e.g. counts 30 and 120 update, 35 and 130 do not. Checking before Invoke means
            // skipped items never block on the UI thread.
            int step = (count < 100) ? 10 : 40;
            if (count % step != 0)
                return;

            if (m_TreeView.InvokeRequired)
            {
                EventHandler<ModuleItemAddedEventArgs> itemadded = OnModuleItemAdded;
                // Invoke blocks the reporting thread until this handler reruns on the UI thread
                // with the same arguments.
                m_TreeView.Invoke(itemadded, new object[] { sender, e });
                return;
            }

            var item = e.Item;

            // Searches top-level nodes only, so nested rhinoscript file packages get no progress
            // text; the Tag comparison picks this exact package object among nodes with the same
            // name.
            TreeNode[] nodes = m_TreeView.Nodes.Find(e.Package.Name, false);
            if (nodes != null && nodes.Length > 0)
            {
                TreeNode root = null;
                for (int i = 0; i < nodes.Length; i++)
                {
                    if (nodes[i].Tag == e.Package)
                    {
                        root = nodes[i];
                        break;
                    }
                }

                // Only an expanded node is touched; its first child is still the placeholder here,
                // and it is rewritten to "Loading " plus the item name.
                if (root != null && root.IsExpanded)
                {
                    m_TreeView.BeginUpdate();
                    root.Nodes[0].Text = string.Format("Loading {0}", item.Name);
                    m_TreeView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Returns the selected node's text only while the tree has focus and the node sits at
        /// least two levels below a root whose path starts with "rhinoscript"; e.g.
        /// "rhinoscriptsyntax\selection\GetObject" returns "GetObject", while
        /// "rhinoscriptsyntax\selection" returns null.
        /// </summary>
        public string SelectedRhinoScriptNode()
        {
            if (!m_TreeView.Focused)
                return null;

            TreeNode node = m_TreeView.SelectedNode;
            if (null == node || !node.FullPath.StartsWith("rhinoscript"))
                return null;

            if (node.FullPath.Split('\\').Length - 1 < 2)
                return null;

            return node.Text;
        }

        /// <summary>
        /// Sorts nulls first, then by the numeric ModuleItemType so items group by kind, then by
        /// ordinal name; e.g. two functions "Add" and "add" order as "Add" first, since 'A' (65) is
        /// less than 'a' (97).
        /// </summary>
        private static int CompareModuleItems(ModuleItem a, ModuleItem b)
        {
            if (a == null || b == null)
            {
                if (a != null) return 1;
                if (b != null) return -1;
                return 0;
            }

            int type1 = (int)a.Type;
            int type2 = (int)b.Type;

            if (type1 > type2) return 1;
            if (type1 < type2) return -1;

            return string.CompareOrdinal(a.Name, b.Name);
        }

        /// <summary>
        /// Recursively mirrors the ModuleItem tree under node, sorting each Children list in place
        /// first, so the package's own lists end up sorted too; leaf items and null items add
        /// nothing.
        /// </summary>
        private void BuildTreeView(TreeNode node, ModuleItem item)
        {
            if (item == null)
                return;
            if (item.Children.Count == 0)
                return;

            item.Children.Sort(CompareModuleItems);
            foreach (ModuleItem child in item.Children)
            {
                TreeNode child_node = new TreeNode();
                child_node.Text = child.Name;
                child_node.Tag = child;

                int icon = 0;
                // Any ModuleItemType without its own case falls to the Unknown icon; the Info and
                // MethodSet icons are never chosen here.
                switch (child.Type)
                {
                    case ModuleItemType.Package:
                        icon = (int)IconType.Package;
                        break;
                    case ModuleItemType.Module:
                        icon = (int)IconType.Module;
                        break;
                    case ModuleItemType.Function:
                        icon = (int)IconType.Function;
                        break;
                    case ModuleItemType.Enum:
                        icon = (int)IconType.Enum;
                        break;
                    case ModuleItemType.Property:
                        icon = (int)IconType.Property;
                        break;
                    case ModuleItemType.Event:
                        icon = (int)IconType.Event;
                        break;
                    default:
                        icon = (int)IconType.Unknown;
                        break;
                }

                child_node.ImageIndex = icon;
                child_node.SelectedImageIndex = icon;

                node.Nodes.Add(child_node);
                this.BuildTreeView(child_node, child);
            }
        }

        /// <summary>
        /// Runs after DoWork; on error or cancellation the node keeps its placeholder. Unlike the
        /// progress handler, it searches all levels, so nested rhinoscript packages are rebuilt
        /// too.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reading Result when Error is set would throw, so this check must come first.
            if (e.Error != null || e.Cancelled)
                return;
            Package module = e.Result as Package;
            if (module == null)
                return;

            if (m_TreeView.InvokeRequired)
            {
                EventHandler<RunWorkerCompletedEventArgs> completed = RunWorkerCompleted;
                m_TreeView.Invoke(completed, new object[] { this, e });
                return;
            }

            TreeNode[] nodes = m_TreeView.Nodes.Find(module.Name, true);
            if (module != null && nodes != null && nodes.Length > 0)
            {
                TreeNode root = null;
                for (int i = 0; i < nodes.Length; i++)
                {
                    if (nodes[i].Tag == module)
                    {
                        root = nodes[i];
                        break;
                    }
                }

                if (root != null)
                {
                    // Clearing removes every child, placeholder included, and leaves the node with
                    // nothing to show expanded, so the earlier expanded state is captured and
                    // restored after the rebuild.
                    bool expand = root.IsExpanded;
                    // Suppresses redraws while a possibly large subtree is inserted.
                    m_TreeView.BeginUpdate();
                    root.Nodes.Clear();
                    BuildTreeView(root, module.Root);
                    if (expand) root.Expand();
                    m_TreeView.EndUpdate();
                }
            }
        }

        private void m_TreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter toggles expansion of the selected node, but only when it has children.
            if (e.KeyCode == Keys.Return && m_TreeView.SelectedNode.Nodes.Count > 0)
            {
                if (!m_TreeView.SelectedNode.IsExpanded)
                    m_TreeView.SelectedNode.Expand();
                else
                    m_TreeView.SelectedNode.Collapse();
            }
        }

        /// <summary>
        /// Raised on each selection with the item's doc string, or with null when the node holds no
        /// ModuleItem (a package node or placeholder) or the item has no package.
        /// </summary>
        public event Action<string> PostHelpString;

        private void m_TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (PostHelpString != null)
            {
                ModuleItem module = e.Node.Tag as ModuleItem;
                if (module == null)
                {
                    PostHelpString(null);
                    return;
                }

                Package package = module.Package;
                if (package == null)
                {
                    PostHelpString(null);
                    return;
                }

                // The doc is looked up on the owning package, keyed by the item's Path.
                string doc = package.Doc(module.Path);
                PostHelpString(doc);
            }
        }

        /// <summary>
        /// Locates the package by the node's text and starts a background build unless it is
        /// already built or building; the expansion itself goes ahead, so the placeholder shows
        /// while the build runs.
        /// </summary>
        private void m_TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            Package package = Package.FindPackageByName(e.Node.Text);
            if (package == null)
                return;

            if (!package.IsBuilt && !package.IsBuilding)
            {
                package.SetItemAddedCallback(OnModuleItemAdded);
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += DoWork;
                worker.RunWorkerCompleted += RunWorkerCompleted;
                worker.RunWorkerAsync(package);
            }
        }

        /// <summary>
        /// Runs on a worker thread; any exception from Build surfaces as Error in
        /// RunWorkerCompleted, and the package is passed back as Result.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            Package module = e.Argument as Package;
            if (module != null)
            {
                module.Build();
                e.Result = module;
            }
        }

        /// <summary>
        /// Succeeds only for a focused selection exactly three levels deep under a root starting
        /// with "rhinoscript"; e.g. "rhinoscriptsyntax\selection\GetObject" gives module
        /// "selection" and method "GetObject". On false, both outputs stay null.
        /// </summary>
        public bool GetSelectedMethod(out string module, out string method)
        {
            module = null;
            method = null;

            if (!m_TreeView.Focused)
                return false;

            TreeNode node = m_TreeView.SelectedNode;
            if (null == node || !node.FullPath.StartsWith("rhinoscript"))
                return false;

            string[] path = node.FullPath.Split('\\');
            if (path.Length != 3)
                return false;

            module = path[1];
            method = path[2];
            return true;
        }

        /// <summary>
        /// Acts only on a rhinoscript method node inside a ScriptForm; the plug-in setting chooses
        /// between online help for that method and the local CHM help file.
        /// </summary>
        private void TreeViewDoubleClick(object sender, MouseEventArgs e)
        {
            string module, method;
            if (this.GetSelectedMethod(out module, out method))
            {
                ScriptForm form = ParentForm as ScriptForm;
                if (form != null)
                {
                    if (IronPythonPlugIn.thePlugIn.UseOnlineHelpForRhinoScriptSyntax)
                    {
                        form.ShowOnlineHelp(module, method);
                    }
                    else
                    {
                        form.ShowHelpChm();
                    }
                }
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the designer ImageList with ten keyed images and image index 0; at runtime the
        /// constructor resets the indices to -1, and OnLoad swaps in its own list.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LibraryBrowserCtrl));
            this.m_images_icons = new System.Windows.Forms.ImageList(this.components);
            this.m_TreeView = new FlickerFreeTreeView();
            SuspendLayout();
            //
            // m_images_icons
            //
            this.m_images_icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_images_icons.ImageStream")));
            this.m_images_icons.Images.AddRange(global::RhinoDLR_Python.Properties.Resources.BlankImages(10)); // the icon art is missing: blank placeholders
            this.m_images_icons.TransparentColor = System.Drawing.Color.Transparent;
            this.m_images_icons.Images.SetKeyName(0, "python_package.ico");
            this.m_images_icons.Images.SetKeyName(1, "assembly_icon.png");
            this.m_images_icons.Images.SetKeyName(2, "package_icon.gif");
            this.m_images_icons.Images.SetKeyName(3, "module_icon.gif");
            this.m_images_icons.Images.SetKeyName(4, "function_icon.gif");
            this.m_images_icons.Images.SetKeyName(5, "enum_icon.gif");
            this.m_images_icons.Images.SetKeyName(6, "unknown_icon.gif");
            this.m_images_icons.Images.SetKeyName(7, "info_icon.png");
            this.m_images_icons.Images.SetKeyName(8, "property.png");
            this.m_images_icons.Images.SetKeyName(9, "event.png");
            //
            // m_TreeView
            //
            m_TreeView.Dock = DockStyle.Fill;
            this.m_TreeView.ImageIndex = 0;
            this.m_TreeView.ImageList = this.m_images_icons;
            this.m_TreeView.Location = new System.Drawing.Point(0, 0);
            this.m_TreeView.Name = "m_TreeView";
            this.m_TreeView.SelectedImageIndex = 0;
            this.m_TreeView.Size = new System.Drawing.Size(195, 376);
            this.m_TreeView.TabIndex = 1;
            this.m_TreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_TreeView_BeforeExpand);
            this.m_TreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_TreeView_AfterSelect);
            this.m_TreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_TreeView_KeyDown);
            this.m_TreeView.MouseDoubleClick += TreeViewDoubleClick;
            //
            // LibraryBrowserCtrl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(this.m_TreeView);
            Name = "LibraryBrowserCtrl";
            Size = new Size(195, 376);
            ResumeLayout(false);
        }

        /// <summary>
        /// Created with the components container, so it is disposed with this control even after
        /// OnLoad stops using it.
        /// </summary>
        public ImageList m_images_icons;

        #endregion
    }
}
